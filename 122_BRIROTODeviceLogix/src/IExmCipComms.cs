namespace BRIROTO.DeviceLogix
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// This is the interface that will be implemented by the device, it allows exm to transmit CIP messages through the device.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3226839B-6256-4037-A32F-484BA7A849F1")]
    public interface IExmCipComms
    {
        /// <summary>
        /// Transmits a message.
        /// </summary>
        /// <param name="msgId">The message id.</param>
        /// <param name="svcCode">The service code.</param>
        /// <param name="uClass">The class.</param>
        /// <param name="uInstance">The instance.</param>
        /// <param name="attributeIndluded">if set to <c>true</c> [attribute indluded].</param>
        /// <param name="uAttribute">The attribute value.</param>
        /// <param name="reqDataLen">Length of the request data.</param>
        /// <param name="reqData">The request data.</param>
        /// <param name="maxNumRespDataBytes">The maximum num resp data bytes.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult TransmitMessage(
            IntPtr msgId,
            byte svcCode,
            uint uClass,
            uint uInstance,
            int attributeIndluded,
            uint uAttribute,
            ushort reqDataLen,
            IntPtr reqData,
            ushort maxNumRespDataBytes);

        /// <summary>
        /// Transmits a message with no abort when user cancel download.
        /// </summary>
        /// <param name="msgId">The message id.</param>
        /// <param name="svcCode">The service code.</param>
        /// <param name="uClass">The class.</param>
        /// <param name="uInstance">The instance.</param>
        /// <param name="attributeIndluded">if set to <c>true</c> [attribute indluded].</param>
        /// <param name="uAttribute">The attribute value.</param>
        /// <param name="reqDataLen">Length of the request data.</param>
        /// <param name="reqData">The request data.</param>
        /// <param name="maxNumRespDataBytes">The maximum num resp data bytes.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult TransmitMessageNoAbort(
            IntPtr msgId,
            byte svcCode,
            uint uClass,
            uint uInstance,
            int attributeIndluded,
            uint uAttribute,
            ushort reqDataLen,
            IntPtr reqData,
            ushort maxNumRespDataBytes);

        /// <summary>
        /// Handles errors reported to the com client interface.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="severity">Error severity.</param>
        /// <param name="helpFile">The help file.</param>
        /// <param name="topic">The topic.</param>
        /// <param name="url">The URL.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult ReportError(
            [MarshalAs(UnmanagedType.BStr)] string message,
            [MarshalAs(UnmanagedType.BStr)] string errorCode, 
            uint severity,
            [MarshalAs(UnmanagedType.BStr)] string helpFile,
            [MarshalAs(UnmanagedType.BStr)] string topic,
            [MarshalAs(UnmanagedType.BStr)] string url);
    }
}
