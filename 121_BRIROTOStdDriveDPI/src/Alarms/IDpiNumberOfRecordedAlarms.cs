using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// Count of alarms held in the device queue. The read fails while the queue reset command is
    /// active.
    /// </summary>
    public interface IDpiNumberOfRecordedAlarms : IReadableValue<ushort>
    {
        /// <summary>
        /// This object owns this object.
        /// </summary>
        IDpiAlarms Owner { get; }
    }
}
