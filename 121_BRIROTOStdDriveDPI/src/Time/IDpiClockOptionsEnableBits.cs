/*
 * Clock role enable flags for one IDpiTimer; unlike the capability and status bits, these can also
 * be written.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiClockOptionsEnableBits
        :
            IReadableValue<DpiClockOptionsEnableOptions>,
            IChangingValue<DpiClockOptionsEnableOptions>,
            IWritableValue<DpiClockOptionsEnableOptions>, 
            IChangingValue, IUpdateValue
    {
        IDpiTimer Owner { get; }
    }
}
