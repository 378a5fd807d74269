/*
 * Read-only clock capability flags, with change notice, belonging to one IDpiTimer.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiClockOptionsBits
        :
            IReadableValue<DpiClockOptions>,
            IChangingValue<DpiClockOptions>,
            IChangingValue, IUpdateValue
    {
        IDpiTimer Owner { get; }
    }
}
