namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Supported kinds of embedded input types in 19.02 software.
    /// </summary>
    public enum EmbededTerminalType : byte
    {
        /// <summary>
        /// Represents terminals that are not configured.
        /// </summary>
        NotConfigured = 0x00,

        /// <summary>
        /// Represents a normal amber input (Input only).
        /// </summary>
        InputNC = 0x01,

        /// <summary>
        /// Represents a normal green input (Input only.)
        /// </summary>
        InputNO = 0x02,

        /// <summary>
        /// Represents a single wire safety.
        /// </summary>
        InputSingleWire = 0x03,

        /// <summary>
        /// The test outputs use the high nibble, unlike the inputs in the low nibble. The three
        /// kinds are separate values, not flags.
        /// </summary>
        TestOutputA = 0x10,
        TestOutputB = 0x20,
        TestOutputC = 0x30,

        SingleWireSafetyOutput = 0x40,

        // Added since 19.02:
        OSSDWithTestpulse = 0x50,
        /// <summary>
        /// The value 0x60 is not defined in this enum.
        /// </summary>
        OSSDWithoutTestPulse = 0x70
    }
}
