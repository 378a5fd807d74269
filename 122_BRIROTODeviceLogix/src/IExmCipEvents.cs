namespace BRIROTO.DeviceLogix
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// This is the interface that will be implemented by the plugin.  It will allow exm to pass errors to be processed by the plugin.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("41B07941-4854-4FFE-A901-9BC66A0DEFCD")]
    public interface IExmCipEvents
    {
        /// <summary>
        /// This call contains the response to a CIP message request that was transmitted to the device from the plugin.
        /// </summary>
        /// <param name="msgId">The message id.</param>
        /// <param name="status">The status result code.</param>
        /// <param name="respDataLen">Length of the response data.</param>
        /// <param name="respDataBuffer">Response data including the general status, extended status size, extended status, and response data.</param>
        /// <param name="cipGenErrorCode">The CIP genral error code.</param>
        /// <param name="cipAddErrorCode">The CIP additional error code.</param>
        /// <param name="errorString">The error string.</param>
        /// <returns>HRESULT</returns>
        [PreserveSig]
        HResult TransmitResponse(
            uint msgId,
            uint status,
            ushort respDataLen,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] respDataBuffer,
            ushort cipGenErrorCode,
            ushort cipAddErrorCode,
            [MarshalAs(UnmanagedType.BStr)] string errorString);
    }
}
