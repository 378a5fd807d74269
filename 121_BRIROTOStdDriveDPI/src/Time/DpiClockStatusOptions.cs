/*
 * Clock status flags; 0 means neither synchronized nor battery low.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Time
{
    [FlagsAttribute]
    public enum DpiClockStatusOptions
    {
        NoStatus = 0,
        IsSynchronized = 0x0001, 
        BatteryLow = 0x0002
    }
}
