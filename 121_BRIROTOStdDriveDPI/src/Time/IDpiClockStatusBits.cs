/*
 * Read-only clock status flags of one IDpiTimer, with change notice.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiClockStatusBits
        :
            IReadableValue<DpiClockStatusOptions>,
            IChangingValue<DpiClockStatusOptions>,            
            IChangingValue, IUpdateValue
    {
        IDpiTimer Owner { get; }
    }
}
