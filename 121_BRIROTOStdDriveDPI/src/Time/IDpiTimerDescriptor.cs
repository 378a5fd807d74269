/*
 * Read-only descriptor flags of one timer, with change notice and an Owner timer.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimerDescriptor
        :
            IReadableValue<DpiTimerDescriptorOptions>,
            IChangingValue<DpiTimerDescriptorOptions>,            
            IChangingValue, IUpdateValue
    {
        IDpiTimer Owner { get; }
    }
}
