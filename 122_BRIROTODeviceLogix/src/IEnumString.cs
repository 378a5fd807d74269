namespace BRIROTO.DeviceLogix
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Enumerates Strings.
    /// </summary>
    [ComVisibleAttribute(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000101-0000-0000-C000-000000000046")]
    public interface IEnumString
    {
        /// <summary>
        /// Fetches the specified number of items in the enumeration sequence.
        /// </summary>
        /// <param name="celt">The celt.</param>
        /// <param name="rgelt">The RGELT.</param>
        /// <param name="pceltFetched">The pcelt fetched.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        int Next(
        uint celt,
        [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 0)] string[] rgelt,
        out uint pceltFetched);

        /// <summary>
        /// Skips the specified number of elements in the enumeration sequence.
        /// </summary>
        /// <param name="celt">The celt.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        int Skip(
            uint celt);

        /// <summary>
        /// Resets the enumeration sequence to the beginning.
        /// </summary>
        /// <returns>HResult</returns>
        [PreserveSig]
        int Reset();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <param name="ppEnum">The pp enum.</param>
        void Clone(
        out IEnumString ppEnum);
    }
}
