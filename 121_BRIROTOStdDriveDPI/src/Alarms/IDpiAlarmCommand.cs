using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// Writing a DpiAlarmService value through this clears the alarms or the alarm queue.
    /// </summary>
    public interface IDpiAlarmCommand :  IWritableValue<DpiAlarmService>
    {
        /// <summary>
        /// This object owns the Alarm Command data
        /// </summary>
        IDpiAlarms Owner { get; }
    }
}
