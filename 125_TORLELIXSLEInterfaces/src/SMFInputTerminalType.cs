using System;

namespace TORLELIX.SLE.Interfaces
{
    [Flags]
    public enum SMFInputTerminalType
    {
        /// <summary>
        /// Bits can be combined. All (0x7F) also covers bit 0x40, which has no named member.
        /// </summary>
        NC = 0x01,
        NO = 0x02,
        SingleWireSafety = 0x04,
        Plugin1 = 0x08,
        Plugin2 = 0x010,
        Modbus = 0x020,
        All = 0x7F,
        // Names the editor uses: T is the single wire input of a pin; COM0-2 the embedded input,
        // multi-function and output terminals; NonControl the terminals without safety control.
        T = SingleWireSafety,
        Sensor = NC | NO | SingleWireSafety,
        COM0 = 0x80,
        COM1 = 0x100,
        COM2 = 0x200,
        NonControl = 0x400
    }
}
