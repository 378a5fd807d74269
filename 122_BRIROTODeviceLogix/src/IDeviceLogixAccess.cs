namespace BRIROTO.DeviceLogix
{
    using System.Collections.Generic;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm.Message;

    /// <summary>
    /// This is the public device logix interface to use from the device library.
    /// </summary>
    public interface IDeviceLogixAccess
    {
        /// <summary>
        /// Uploads the device logix capabilities.
        /// </summary>
        /// <returns>
        /// Contains the device logix HLP data
        /// </returns>
        ResponseMessage<byte[]> UploadDeviceLogixCapabilities();

        /// <summary>
        /// Gets the device logix HLP data.
        /// </summary>
        /// <param name="bDoUpload">Upload or get DLX data?</param>
        /// <returns>
        /// Contains the device logix HLP data
        /// </returns>
        ResponseMessage<byte[]> GetDeviceLogixHlpData(bool bDoUpload);

        /// <summary>
        /// Gets the padded instance attribute data from the DeviceLogix editor.
        /// </summary>
        /// <returns>A ResponseMessage containing the padded data.</returns>
        ResponseMessage<byte[]> GetPaddedConfigData();

        /// <summary>
        /// Gets the CIP messages config data.
        /// </summary>
        /// <returns>
        /// Contains the list of CIP messages.
        /// </returns>
        ResponseMessage<List<CipMessage>> GetCipMessagesConfigData();

        /// <summary>
        /// Launches the device logix editor.
        /// </summary>
        /// <param name="callback">The callback.</param>
        void LaunchDeviceLogixEditor(Response callback);

        /// <summary>
        /// Sets the CIP message response.
        /// </summary>
        /// <param name="responseData">The response data.</param>
        void SetMessageResponse(MessageResponseData responseData);

        /// <summary>
        /// Compares to target.
        /// </summary>
        /// <param name="targetHlpData">The target HLP data.</param>
        ResponseMessage<CompareResult> CompareToTarget(byte[] targetHlpData);

        /// <summary>
        /// Compares the code in the DLX editor with the code currently running on the device.
        /// </summary>
        ResponseMessage<bool> CompareToDefault();

        /// <summary>
        /// Downloads the device logix HLP data.
        /// </summary>
        /// <param name="hlpData">The HLP data.</param>
        /// <returns>
        /// Results.
        /// </returns>
        ResultInfo DownloadDeviceLogixHlpData(byte[] hlpData);

        /// <summary>
        /// Closes the device logix editor.
        /// </summary>
        /// <returns>A ResultInfo containing the results.</returns>
        ResultInfo CloseDeviceLogixEditor();

        /// <summary>
        /// Verifies the editor configuration.
        /// </summary>
        /// <returns>Results of the verify.</returns>
        ResponseMessage<bool> VerifyEditorConfiguration();
    }
}
