/*
 * Holds fixed unsigned identifiers, grouped by hexadecimal range, so other code can refer to each
 * value by name instead of repeating the literal.
 */
namespace JALROTIX.PVcPrjOrgPackage
{
    /// <summary>
    /// Helper class that exposes all command IDs used across VS Package.
    /// </summary>
    internal static class PkgCmdIDList
    {
        /// <summary>
        /// This group runs consecutively from 0x101 to 0x106.
        /// </summary>
        public const uint cmdidPVcPrjOrg = 0x101;
        public const uint cmdidPVcDevToolbox = 0x102;
        public const uint cmdidPVcSaveApp = 0x103;
        public const uint cmdidPVcCloseApp = 0x104;
        public const uint cmdidPVcOpenApp = 0x105;
        public const uint cmdidPVcSaveAsApp = 0x106;

        public const uint cmdidPVcNewCatalogList = 0x200;
        /// <summary>
        /// These three names lack the cmdid prefix, and their values are listed out of ascending
        /// order.
        /// </summary>
        public const uint NewPVcAppMenu = 0x1100;
        public const uint DeviceTopLevelMenuPVc = 0x1101;
        public const uint DeviceTopLevelMenu = 0x1000;

        /// <summary>
        /// This run skips 0x5102.
        /// </summary>
        public const uint cmdidPVcValidateApp = 0x5100;
        public const uint cmdidPVcDownloadApp = 0x5101;
        public const uint cmdidPVcExportApp = 0x5103;
        public const uint cmdidPVcGenerateReport = 0x5104;
        public const uint cmdidPVcChangeCatalog = 0x5105;
    }
}
