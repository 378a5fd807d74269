using System;
using System.Windows;
using System.Windows.Controls;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Alarms;

namespace BRIROTO.GUI.Faults.DpiFaults
{
    /// <summary>
    /// Provides data that should be common to all DPI devices supporting faults
    /// </summary>
    public interface IDpiFaultsProvider
    {
        /// <summary>
        /// Gets the DPI faults
        /// </summary>
        IDpiFaults Faults
        {
            get;
        }

        /// <summary>
        /// Gets the device help.
        /// </summary>
        /// <value>The device help.</value>
        string DeviceHelp
        {
            get;
        }


        string InfoText
        {
            get;
        }
        /// <summary>
        /// Gets the time zone.
        /// </summary>
        /// <value>The time zone.</value>
        DpiTimeZoneData TimeZone
        {
            get;
        }

    }

    /// <summary>
    /// Provides data that should be common to all DPI devices supporting alarms
    /// </summary>
    public interface IDpiAlarmsProvider
    {
        /// <summary>
        /// Gets the alarms.
        /// </summary>
        /// <value>The alarms.</value>
        IDpiAlarms Alarms
        {
            get;
        }

        /// <summary>
        /// Gets the device help.
        /// </summary>
        /// <value>The device help.</value>
        string DeviceHelp
        {
            get;
        }

    }
}
