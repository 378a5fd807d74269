using System;

namespace TORLELIX.SLE.Interfaces
{
    [Flags]
    public enum PulseTestingType : byte
    {
        /// <summary>
        /// Flags, so several test-source counts and Disabled can be combined.
        /// </summary>
        OneTestSource = 0x01,
        TwoTestSource = 0x02,
        ThreeTestSource = 0x04,
        Disabled = 0x08
    }
}
