/*
 * Declares a local COM interop view of the command bar interface that exposes only its Visible
 * property.
 */
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.CommandBars 
{
  [Guid("D27B4DFE-351C-4AD4-9211-F49BEC19106D"), ComImport, TypeIdentifier]
  public interface CommandBar : _IVsMsoOleAccDispObj, IAccessible
  {
    bool Visible
    {
      [DispId(1610874910)]
      get;
      [param: In]
      [DispId(1610874910)]
      set;
    }
  }
}
