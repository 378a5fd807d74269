/*
 * Flags that turn clock roles on; 0x3 enables both.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Time
{
    [FlagsAttribute]
    public enum DpiClockOptionsEnableOptions
    {
        NoOptions = 0,
        Enable_Slave = 0x0001, 
        Enable_Master = 0x0002
    }
}
