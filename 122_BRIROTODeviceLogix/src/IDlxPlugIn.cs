namespace BRIROTO.DeviceLogix
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// This is the interface that is implemented by the plugin and can be called by the device library.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("52203D0C-6807-49CF-9DB5-19FAE4A300C8")]
    public interface IDlxPlugIn
    {
        /// <summary>
        /// Proposes an identity change. This method allows the host to ask the plugin if an identity change can be performed. The plugin can reject the change if any aspect of it's current configuration makes the
        /// new identity incompatible.
        /// </summary>
        /// <param name="proposedDeviceSite">The proposed new identity referenced by an IDeviceSite.</param>
        /// <returns>
        /// If the proposed identity is compatible with the plugins current configuration, the
        /// method shall return S_IDENTITYCOMPATIBLE. A value of E_IDENTITYINCOMPATIBLE shall
        /// be returned for an incompatible identity change.
        /// </returns>
        [PreserveSig]
        HResult ProposeIdentityChange(IDlxCapabilities proposedDeviceSite);

        /// <summary>
        /// Initiates an identity change. This method will be called when an identity change has
        /// been accepted by IDeviceSite::ChangeIdentity. This method may be called in place of OnOnlineModeSet.
        /// </summary>
        [PreserveSig]
        HResult ChangeIdentity();

        /// <summary>
        /// Sets the online mode for the plugin.
        /// </summary>
        /// <param name="onlineMode">If non-zero then the device is online and cipComms will be valid.</param>
        /// <param name="cipComms">Cip communication interface.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult SetOnlineMode(int onlineMode, IExmCipComms cipComms);

        /// <summary>
        /// Sets the read write mode for the plugin.
        /// </summary>
        /// <param name="policy">READWRITE_POLICY Enum</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult SetReadWriteMode(READWRITE_POLICY policy);

        /// <summary>
        /// Determines if the configuration has changed
        /// </summary>
        /// <returns>HResult where S_OK indicates that the device is dirty.</returns>
        [PreserveSig]
        HResult IsOnlineDirty();

        /// <summary>
        /// Performs an upload of the device.
        /// </summary>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult Upload();

        /// <summary>
        /// Performs a download of the device.
        /// </summary>
        /// <param name="downloadType">Type of device download.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult Download(DownloadType downloadType);

        /// <summary>
        /// Informs the plugin that there have been changes on the property pages.
        /// </summary>
        /// <param name="needDownload">Indicates that the caller would like the plugin to force a download.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult ApplyPropPageChanges(int needDownload);

        /// <summary>
        /// Indicates to the plugin that the user has disregarded any changes on the property pages and informs the plugin of the actions the user has taken.
        /// </summary>
        /// <returns>HResult where S_OK indicates that the plugin has cancelled any changes on the property pages.</returns>
        [PreserveSig]
        HResult CancelPropPageChanges();

        /// <summary>
        /// Returns the configuration.
        /// </summary>
        /// <param name="length">Length of the data BLOB.</param>
        /// <param name="data">Configuration data BLOB.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult GetConfigData(out uint length, out IntPtr data);

        /// <summary>
        /// Gets the padded configuration data.
        /// </summary>
        /// <param name="length">Length of the data BLOB.</param>
        /// <param name="data">Configuration data BLOB.</param>
        /// <returns>HResult where S_OK indicates valid data.</returns>
        [PreserveSig]
        HResult GetPaddedConfigData(out uint length, out IntPtr data);

        /// <summary>
        /// Allows the client to instruct the plugin to keep the configuration in synch with active client objects.
        /// </summary>
        /// <param name="clientInsureConfigInsynch"> TRUE if the plugin should keep the configuration and property pages in synch with those of the client; false to turn off the auto-sync feature.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult ClientInsureConfigurationInSynch(int clientInsureConfigInsynch);

        /// <summary>
        /// Obtain a detailed description of the current configuration.
        /// </summary>
        /// <param name="stream">Description of the device.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult RequestReport(IMfcStream stream);

        /// <summary>
        /// Handle any unverified DLX data when the user is exiting the configuration applet or configuration property page.
        /// </summary>
        /// <param name="handlingOperation">Indicates what operation the plugin should perform with unverified dlx data.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult SaveUnverifiedDataHandling(UnverifiedDataHandling handlingOperation);

        /// <summary>
        /// Get the CIP communications event object.
        /// </summary>
        /// <param name="cipEvents">Communications event object.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult GetCommsEventObject(out IExmCipEvents cipEvents);

        /// <summary>
        /// Adds the device logix page content.
        /// </summary>
        /// <param name="hwndParent">The HWND parent.</param>
        /// <param name="pos">The position.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult AddDeviceLogixPageContent(IntPtr hwndParent, RECT pos);

        /// <summary>
        /// Start the editor.
        /// </summary>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult StartEditor();

        /// <summary>
        /// Brings the editor to foreground.
        /// </summary>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult BringEditorToForeground();

        /// <summary>
        /// Unloads the editor.
        /// </summary>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult UnloadEditor();

        /// <summary>
        /// Instructs the plugin to verify that the current configuration of the device will enable logic on an input module.
        /// </summary>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult VerifyConfig();

        /// <summary>
        /// Shows the device logix page help.
        /// </summary>
        /// <returns>HResult where S_OK Will launch the topic associated context sensitive help topic and returns. E_NOTIMPL Indicates that the plugin should take the default action (i.e. launch the context sensitive help topic for the Java device configuration property page).</returns>
        [PreserveSig]
        HResult ShowDeviceLogixPageHelp();

        /// <summary>
        /// Compares multiple device config streams .
        /// </summary>
        /// <param name="stream1">First device stream.</param>
        /// <param name="stream2">Second device stream.</param>
        /// <param name="compareType">The type of compare we are elxecuting.</param>
        /// <param name="compareResult">The result of the compare.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult CompareMultipleDeviceStream(IMfcStream stream1, IMfcStream stream2, CompareType compareType, out CompareResult compareResult);

        /// <summary>
        /// Compares the device configuration with default value.
        /// </summary>
        /// <returns>
        /// An <see cref="HResult"/> Code.
        /// </returns>
        [PreserveSig]
        HResult CompareDeviceConfigWithDefaultValue();

        /// <summary>
        /// Sets the comm and network override.
        /// </summary>
        /// <param name="flag">The flag.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult SetCommAndNetworkOverride(int flag);

        /// <summary>
        /// Disables the controls on read only.
        /// </summary>
        /// <param name="disableControl">The flag.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult DisableControlsOnReadOnly(int disableControl);

        /// <summary>
        /// Do Legacy configuration load.
        /// </summary>
        /// <param name="clsidOldApplet">The CLSID of the legacy configuration property page.</param>
        /// <param name="stream">The message.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult LoadConfig(IID clsidOldApplet, IMfcStream stream);

        /// <summary>
        /// Tells the plugin if it is ok to use the device factory screen format 
        /// or to use the default screen format in the plugins.
        /// </summary>
        /// <param name="useSFAdrData">The flag.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        HResult UseScreenFormatADRData(int useSFAdrData);

        /// <summary>
        /// Gets the DeviceLogix capabilities as a BLOB.
        /// </summary>
        /// <param name="length">Length of the BLOB.</param>
        /// <param name="dlxCapabilities">OUT Blob from plugins.</param>
        /// <returns>
        /// An <see cref="HResult"/> Code.
        /// </returns>
        [PreserveSig]
        HResult GetDeviceLogixCapabilitiesBlob(out uint length, out IntPtr dlxCapabilities);
    }
}
