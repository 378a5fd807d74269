/*
 * Holds the numeric command IDs used for the package's grid, layout, zoom, library and language
 * commands, plus one toolbar ID.
 */
namespace JALROTIX.PVcScreenEditorPackage
{
    static class PkgCmdIDList
    {
        /// <summary>
        /// The editor commands share a range starting at 0x100 and are written in hex.
        /// </summary>
        public const uint cmdidShowGrid = 0x100;
        public const uint cmdidAlignLeft = 0x101;
        public const uint cmdidAlignRight = 0x102;
        public const uint cmdidAlignTop = 0x103;
        public const uint cmdidAlignBottom = 0x104;
        public const uint cmdidAlignCenters = 0x105;
        public const uint cmdidAlignMiddles = 0x106;
        public const uint cmdidDistributeHoriz = 0x107;
        public const uint cmdidDistributeVert = 0x108;
        public const uint cmdidBringToFront = 0x109;
        public const uint cmdidSendToBack = 0x110;
        public const uint cmdidBringForward = 0x111;
        public const uint cmdidSendBackward = 0x112;
        public const uint cmdidZoomIn = 0x113;
        public const uint cmdidZoomOut = 0x114;
        public const uint cmdidPVcUDOLib = 0x115;
       
        /// <summary>
        /// The language commands use their own range starting at 0x200, apart from the 0x100-based
        /// editor commands.
        /// </summary>
        public const uint cmdidSetLanguage = 0x200;
        public const uint cmdidGetLanguageList = 0x201;

        /// <summary>
        /// This identifies the layout toolbar rather than a command, so it is a different kind of
        /// ID from the cmdid values above.
        /// </summary>
        public const uint IDM_LAYOUT_TOOLBAR = 0x00000001;
    };
}
