namespace BRIROTO.DeviceLogix
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// This is the interface that is implemented by the device library and is used by the plugin to communicate back to the device library.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("34B41A83-25B7-4540-86E1-1FFDB2FC2160")]
    public interface IDlxPlugInSite
    {
        /// <summary>
        /// Gets a reference to the progress dialog. This is done to save resources by using a single progress dialog for the entire session.
        /// </summary>
        /// <param name="progressDlg">The <see cref="IDlxProgressDlg"/> attained from the client side.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetProgressDlg(out IDlxProgressDlg progressDlg);

        /// <summary>
        /// Gets the locale of the application.
        /// </summary>
        /// <param name="lcid">The locale ID that the application is using.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetLocale(out int lcid);

        /// <summary>
        /// Performs an Upload of the device.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult UploadDevice();

        /// <summary>
        /// Performs a Download of the device.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult DownloadDevice();

        /// <summary>
        /// Applies the PropPage changes.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult ApplyPropPageChanges();

        /// <summary>
        /// Gets the config param data.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <param name="configParamData">The config param data.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetConfigParamData(out uint length, IntPtr configParamData);

        /// <summary>
        /// Notify the Host application that the editor has been launched.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult EditorLaunched(int status);

        /// <summary>
        /// Downloads the changes.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult DownloadChanges();

        /// <summary>
        /// Reads the I/O assembly instance IDs.
        /// </summary>
        /// <param name="cnbSize">Size of the cnb.</param>
        /// <param name="pnbSize">Size of the pnb.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult ReadIOAssemblyInfo(out short cnbSize, out short pnbSize);

        /// <summary>
        /// Applies the online edit.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult ApplyOnlineEdit();

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="validate">The validate.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult UpdateData(int validate);

        /// <summary>
        /// Gets the device context.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetDeviceContext([MarshalAs(UnmanagedType.BStr)] out string name);

        /// <summary>
        /// Prompts for read only.
        /// </summary>
        /// <param name="hWndParent">The h WND parent.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult PromptForReadOnly(IntPtr hWndParent);

        /// <summary>
        /// Gets the device key.
        /// </summary>
        /// <param name="deviceKey">The device key.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetDeviceKey(out TOPOLOGY_ASAKEY deviceKey);
    }
}
