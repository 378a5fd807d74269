using System.Windows.Forms;
using BRIROTO.DataModel;


namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// This interface defines the individual alarm
    /// </summary>
    public interface IDpiAlarm
    {
        /// <summary>
        /// Owner of this Alarm Interface
        /// </summary>
        IDpiAlarms Owner { get; }

        /// <summary>
        /// Full diagnostic read of this alarm. Instance is its key in IDpiAlarms.Alarms.
        /// </summary>
        IDpiAlarmReadFull FullAllInfo { get; }
        ushort Instance { get; }
    }
}
