/*
 * Flags for the virtual devices needed: bit 0 is Host and bits 1–14 are Port1–Port14, so Host plus
 * Port2 is 0x0005.
 */
using System;

namespace BRIROTO.StdDrive.DPI
{
    [Flags]
    public enum RequiredVirtualDevices : ushort
    {
        None = 0,
        Host = 1 << 0,
        Port1 = 1 << 1,
        Port2 = 1 << 2,
        Port3 = 1 << 3,
        Port4 = 1 << 4,
        Port5 = 1 << 5,
        Port6 = 1 << 6,
        Port7 = 1 << 7,
        Port8 = 1 << 8,
        Port9 = 1 << 9,
        Port10 = 1 << 10,
        Port11 = 1 << 11,
        Port12 = 1 << 12,
        Port13 = 1 << 13,
        Port14 = 1 << 14,
    }
}
