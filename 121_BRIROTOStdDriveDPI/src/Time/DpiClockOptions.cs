/*
 * Flag bits for what a clock can do; 0x3 sets both bits.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Time
{
    [FlagsAttribute]
    public enum DpiClockOptions
    {
        NoOptions = 0,
        Slave_Capable = 0x0001, Master_Capable = 0x0002
    }
}
