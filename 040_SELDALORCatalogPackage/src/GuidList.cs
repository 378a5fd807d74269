/*
 * Holds GUID identifiers as string constants, with one also exposed as a parsed Guid value.
 */
using System;

namespace SELDALOR.CatalogPackage
{
    public static class GuidList
    {
        /// <summary>
        /// Kept as const strings so attribute arguments can use them; a Guid cannot be const.
        /// </summary>
        public const string GuidCatalogToolBoxPkgString = "35cc301c-5007-4d71-a8e6-81698cfa26b8";
        public const string GuidCatalogToolBoxCmdSetString = "fe3a5521-98ca-4440-9804-7fc796864c9b";
        public const string GuidCCW_Shell_ViewGlobalPanesCmdSetString = "690D92F2-F48A-4BA7-9FA6-4A5D9A670914";
        public const string GuidToolWindowPersistanceString = "fab60ffe-85d2-458a-a6f1-4ae737557552";

        /// <summary>
        /// Parsed from the string constant above, so both always carry the same identifier.
        /// </summary>
        public static readonly Guid GuidCatalogToolBoxCmdSet = new Guid(GuidCatalogToolBoxCmdSetString);
    };
}
