namespace BRIROTO.DeviceLogix
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// Expose device capabilities to the DLX plugin.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("26E71007-E235-4BA8-B8D0-FBCA83C76364")]
    public interface IDlxCapabilities
    {
        /// <summary>
        /// Gets the DeviceLogix capabilities.
        /// </summary>
        /// <param name="section">Specifies a section in the device properties file.</param>
        /// <param name="keyword">Specifies the keyword where the specified enumerator will be assigned.</param>
        /// <param name="enumFields">Returns an interface containing the enumerator for the specified keyword.</param>
        /// <returns>
        /// An <see cref="HResult"/> Code.
        /// </returns>
        [PreserveSig]
        [EditorBrowsable(EditorBrowsableState.Never)]
        HResult GetDeviceLogixCapabilities([MarshalAs(UnmanagedType.BStr)] string section, [MarshalAs(UnmanagedType.BStr)] string keyword, out IEnumString enumFields);

        /// <summary>
        /// Gets the DeviceLogix capabilities as a BLOB.
        /// </summary>
        /// <param name="length">Length of the BLOB.</param>
        /// <param name="dlxCapablilities">BLOB from DeviceIdentity.</param>
        /// <returns>
        /// An <see cref="HResult"/> Code.
        /// </returns>
        [PreserveSig]
        HResult GetDeviceLogixCapabilitiesBlob(out uint length, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] out byte[] dlxCapablilities);
    }
}
