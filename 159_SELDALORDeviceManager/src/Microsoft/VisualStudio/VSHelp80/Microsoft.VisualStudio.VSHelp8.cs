/*
 * Declares a COM-imported help interface, identified by its GUID, that extends Help with one
 * dispatch method for showing the help topic bound to an F1 keyword.
 */
namespace Microsoft.VisualStudio.VSHelp80
{
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    [System.Runtime.InteropServices.Guid("78413D2D-0492-4A9B-AB25-730633679977")]
    public interface Help2 : Microsoft.VisualStudio.VSHelp.Help
    {
        [System.Runtime.InteropServices.DispId(10)]
        void DisplayTopicFromF1Keyword([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszKeyword);
    }
}
