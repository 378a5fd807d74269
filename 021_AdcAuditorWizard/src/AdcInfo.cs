using System;
using System.Collections.Generic;

namespace AdcAuditorWizard
{
    /// <summary>
    /// ADC (automatic device configuration) usage flags of one port; A_ and B_ are the bits the
    /// enable and fail-on-error columns of AdcConfigControl set and clear.
    /// </summary>
    [Flags]
    internal enum AdcUsageSetting
    {
        None = 0,
        A_AdcEnabled = 1,
        B_AdcFailOnError = 2
    }

    /// <summary>
    /// ADC settings of one port of the drive.
    /// </summary>
    internal class AdcPortInfo
    {
        public int PortNumber { get; set; }

        public AdcUsageSetting Usage { get; set; }

        /// <summary>
        /// True when the port holds a device in the offline configuration; only those ports get a row.
        /// </summary>
        public bool ExistsOffline { get; set; }
    }

    /// <summary>
    /// The offline device access of the drive (the drive-access server), as far as the ADC page
    /// reads it: the device at a port and the name of its configuration DLL.
    /// </summary>
    internal interface IAdcDeviceAccess
    {
        void GetPortDeviceInfo(int port, out int majorID, out int minorID, out int rev, out bool bDLLExists, out string dllName, out string otherInfo);
    }

    /// <summary>
    /// ADC settings of a drive: the ports in port order, the offline device access and whether the
    /// drive is in hard run (then nothing may be changed).
    /// </summary>
    internal class AdcInfo
    {
        public AdcInfo()
        {
            PortInfo = new SortedList<int, AdcPortInfo>();
        }

        public SortedList<int, AdcPortInfo> PortInfo { get; private set; }

        public IAdcDeviceAccess OfflineDA { get; set; }

        public bool IsHardRun { get; set; }
    }
}
