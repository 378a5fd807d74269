namespace TORLELIX.DeviceDetailsView.Helpers
{

    /// <summary>
    /// Mask kinds with fixed numeric values from 0 to 6; keep these values unchanged if they are
    /// stored or compared as numbers.
    /// </summary>
    public enum MaskType
    {
        /// <summary>
        /// Represents Any Mask Type.
        /// </summary>
        Any = 0,

        /// <summary>
        /// Represents Integer Mask Type.
        /// </summary>
        Integer = 1,

        /// <summary>
        /// Represents Single Mask Type.
        /// </summary>
        Single = 2,

        /// <summary>
        /// Represents Safety Relay Name Mask Type.
        /// </summary>
        SafytyRelayName = 3,

        /// <summary>
        /// Represents Byte Mask Type.
        /// </summary>
        Byte = 4,
        /// <summary>
        /// Represents UShort Mask Type.
        /// </summary>
        UShort = 5,

        /// <summary>
        /// Represents UInt Mask Type.
        /// </summary>
        UInt = 6
    }
}
