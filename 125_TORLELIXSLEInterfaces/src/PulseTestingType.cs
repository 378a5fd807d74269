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
        Disabled = 0x08,

        /// <summary>
        /// No pulse testing; the names below give the test-source count of each mode
        /// (Reset: A, Pulse: A and B, OSSD: A, B and C).
        /// </summary>
        None = 0x00,
        Reset = OneTestSource,
        Pulse = TwoTestSource,
        OSSD = ThreeTestSource
    }
}
