/*
 * COM interop declaration of a help interface that displays a topic for an F1 keyword.
 */
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.VSHelp
{
    [TypeIdentifier, Guid("4A791148-19E4-11D3-B86B-00C04F79F802"), ComImport]
    public interface Help
    {
        [DispId(10)]
        void DisplayTopicFromF1Keyword([In, MarshalAs(UnmanagedType.BStr)] string pszKeyword);
    }
}
