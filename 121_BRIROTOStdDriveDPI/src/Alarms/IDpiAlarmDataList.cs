using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;


namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// Maps one ushort to another. The translator fills it through ReadAlarmDataList.
    /// </summary>
    public interface IDpiAlarmDataList : IReadableValue<Dictionary<ushort, ushort>>
    {
        /// <summary>
        /// This object owns the Alarm Data List
        /// </summary>
        IDpiAlarms Owner { get; }
    }
}
