using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// Provides methods for interpreting DPI enumeration values.
    /// </summary>
    public static class DpiInterpreter
    {
        /// <summary>
        /// Determines if there are differences on the specified port that are compatible with this device.
        /// </summary>
        /// <param name="diff">The value for query.</param>
        /// <returns>True if the port does not contain any diffrences or the device can use (at runtime) the differences in the port.</returns>
        public static bool IsCompatible(this DpiPortDifference diff)
        {
            // Every difference value up to and including 64 counts as compatible and anything
            // above it does not, so the order of the enum values decides the result.
            return (uint)diff <= 64u;
        }

        /// <summary>
        /// Gets whether the device is desclared as being in boot mode.
        /// </summary>
        /// <param name="options">The options to test.</param>
        /// <returns>True if the device is in boot mode, otherwise false.</returns>
        public static bool IsInBootMode(this DpiProductSupportOptions options)
        {
            // True only when the DeviceInBootMode bit is set. Other bits in the options do not
            // affect the result.
            return options.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode);
        }

        /// <summary>
        /// Determines if the device supports international characters in some strings.
        /// </summary>
        /// <param name="options">The options to test.</param>
        /// <returns>True if the device supports international characters, otherwise false.</returns>
        public static bool IsUnicode(this DpiProductExtendedSupportOptions options)
        {
            // Only the InternationalStrings bit is tested, so extended options that lack it read
            // as not Unicode.
            return options.IsBitSetUInt64(DpiProductExtendedSupportOptions.InternationalStrings);
        }
    }
}
