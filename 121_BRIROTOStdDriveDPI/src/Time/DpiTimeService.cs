/*
 * Names the time service commands, with codes 0 and 1.
 */
namespace BRIROTO.StdDrive.DPI.Time
{
    public enum DpiTimeService
    {
        NOP                = 0,
        ClearAllTimers     = 1
    }
}
