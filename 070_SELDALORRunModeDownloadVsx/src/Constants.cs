/*
 * Holds the identifiers the Visual Studio package works with: the GUID of the command bar whose
 * buttons get their icons swapped, the GUID of the command set, and the numeric ID of each command
 * in that set.
 */
namespace SELDALOR.RunModeDownload.Vsx
{
    using System;

    /// <summary>
    /// This class holds constants
    /// </summary>
    static class RmdConst
    {
        /// <summary>
        /// Kept as a string because GetTargetCommandBar parses it into a Guid before searching for
        /// the command bar.
        /// </summary>
        public const string guidCtMenu = "F7D232CD-B8F1-4195-B39A-57B6D2005E14";
        public static readonly Guid guidRMDCmdSet = new Guid("B02AC670-F446-41f4-9AA9-9E392A8A1A1C");
    };

    internal static class PkgCmdIDList
    {
        public const uint cmdidEnterRmdMode = 0x100;
        public const uint cmdidExitRmdMode = 0x101;
        public const uint cmdidEnterTestlogic = 0x102;
        public const uint cmdidExitTestlogic = 0x103;
        public const uint cmdidAccept = 0x104;
        public const uint cmdidCancel = 0x105;
        /// <summary>
        /// The fake IDs repeat the mode commands for a device menu, and Initialize gives each of
        /// them its own query handler.
        /// </summary>
        public const uint fakecmdidEnterRmdMode = 0x106;
        public const uint fakecmdidExitRmdMode = 0x107;

        public const uint fakecmdidEnterTestLogic = 0x108;
        public const uint fakecmdidExitTestLogic = 0x109;
    };
}
