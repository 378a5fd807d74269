/*
 * Timer descriptor flags in a short. ElapsedTimeClock is 0, which means no bits are set, and
 * SystemTimer aliases SystemTimeClock (0x8).
 */
using System;

namespace BRIROTO.StdDrive.DPI.Time
{
    [FlagsAttribute]
    public enum DpiTimerDescriptorOptions : short
    {
        ElapsedTimeClock      = 0,
        Valid_Data            = 0x0001,
        RealTimeClock         = 0x0002, 
        Valid_SystemTimeData  = 0x0004,
        SystemTimeClock       = 0x0008,
        SystemTimer           = SystemTimeClock
    }
}
