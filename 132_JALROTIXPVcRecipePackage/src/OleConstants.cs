namespace JALROTIX.PVcRecipePackage
{
    /// <summary>
    /// The OLE command status codes the recipe tool window returns, as unsigned values (the
    /// interop package gives them as Microsoft.VisualStudio.OLE.Interop.Constants ints).
    /// </summary>
    internal static class OleConstants
    {
        public static readonly uint OLECMDERR_E_NOTSUPPORTED = 0x80040100;
        public static readonly uint OLECMDERR_E_UNKNOWNGROUP = 0x80040104;
    }
}
