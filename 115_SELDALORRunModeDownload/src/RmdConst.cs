/*
 * Holds the fixed values the run-mode download code shares: the command set GUID, the command ids
 * used with it, a toolbar value, and the byte counts for each predefined memory reservation size.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;


namespace SELDALOR.RunModeDownload
{
    public static class RmdConst
    {
        /// <summary>
        /// The GUID is parsed from the string constant below, which is a compile-time value, so
        /// field order does not matter here.
        /// </summary>
        public static readonly Guid guidRMDCmdSet = new Guid(guidRMDCmdSetString);

        public const string guidRMDCmdSetString = "F7D232CD-B8F1-4195-B39A-57B6D2005E14";

        public const int cmdidEnterRmdMode = 0x100;
        public const int cmdidEnterTestlogic = 0x102;
        public const int cmdidAccept = 0x104;
        public const int cmdidCancel = 0x105;
        public const int ToolbarValue = 4352;

        /// <summary>
        /// Maps each reservation size option to its size in bytes, for example _4K to 4096.
        /// </summary>
        public static Dictionary<RMCReserveSpaceSize, uint> PredefinedRMCMemoryReservationSize = new Dictionary<RMCReserveSpaceSize, uint>
        {
            {RMCReserveSpaceSize._2K, 2048u},
            {RMCReserveSpaceSize._4K, 4096u},
            {RMCReserveSpaceSize._8K, 8192u}
        };
    }
}
