namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Supported kinds of embedded input types in 19.02 software.
    /// </summary>
    public enum EmbededTerminalType : int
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
        OSSDWithoutTestPulse = 0x70,

        // Names the editor uses. Inputs: the three input kinds that an SMF pin maps to, and the
        // bits that mark a safety input. Outputs: the test-pulse bits and the three test sources.
        NotUsed = NotConfigured,
        COM0 = InputNC,
        COM1 = InputNO,
        COM2 = InputSingleWire,
        EStop = InputNC,
        SafetyStop = InputNO,
        Fixed = InputNC,
        Test1 = TestOutputA,
        Test12 = TestOutputB,
        Test1234 = TestOutputC,
        TestSourceA = TestOutputA,
        TestSourceB = TestOutputB,
        TestSourceC = TestOutputC,
        MAT = SingleWireSafetyOutput,
        EmbeddedMutingLamp = OSSDWithoutTestPulse,
        EmbeddedMutingSignalLamp = OSSDWithTestpulse,
        /// <summary>
        /// The user's "None" choice; it never reaches the params, which are one byte.
        /// </summary>
        NONE = 0x100
    }
}
