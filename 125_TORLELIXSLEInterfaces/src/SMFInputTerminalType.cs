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
        All = 0x7F
    }
}
