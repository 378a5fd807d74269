using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using log4net;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using BRIROTO.Comm.Message;
using BRIROTO.DeviceLogix.Properties;
using ElnoVan;

namespace BRIROTO.DeviceLogix
{
	/// <summary>
	/// The DeviceLogixPlugin implements the IDeviceLogixAccess interface and enables a client to
	/// access functions of DeviceLogix and associated Editor.
	/// </summary>
    public sealed class DeviceLogixPlugin : IDeviceLogixAccess, IDisposable
	{
		private IDeviceLogixClientInfo m_clientAccess;
		private Guid m_clientId;

        /// <summary>
        /// Constructs an instance of the DeviceLogixPlugin class. This is expected to be called by the base application.
        /// </summary>
        /// <param name="clientInfo">Contains client information required by the DeviceLogix plugin.</param>
        public DeviceLogixPlugin(IDeviceLogixClientInfo clientInfo)
		{
			m_clientAccess = clientInfo;
			// The client is registered before the events are subscribed, so m_clientId is valid by
			// the time any handler or public method uses it.
			m_clientId = DeviceLogixSingleton.Instance.RegisterDlxClient(clientInfo);
			DeviceLogixSingleton.Instance.GlobalEditorOpenChanged += Instance_GlobalEditorOpenChanged;
			// A close on this client's own site is passed to the singleton, so the shared editor
			// state can be updated for every registered client.
			m_clientAccess.ClientSite.EditorOpenChanged += ClientSite_EditorOpenChanged;
			// in case someone else on the client launched editor prior to plugin creation
			m_clientAccess.SetEditorLaunchedState(DeviceLogixSingleton.Instance.IsAnEditorLaunched);
		}
	    private void ClientSite_EditorOpenChanged(object sender, DlxOpenEventArgs e)
        {
            if (!e.IsEditorOpen)
            {
                // Only close transitions are forwarded; opens are not reported to the singleton
                // from here.
                DeviceLogixSingleton.Instance.SetNotifyEditorClosed();
            }
        }
		private void Instance_GlobalEditorOpenChanged(object sender, DlxOpenEventArgs e)
		{
			// The global open state is mirrored to this client whenever any client's editor opens
			// or closes.
			m_clientAccess.SetEditorLaunchedState(e.IsEditorOpen);
		}
        /// <summary>
        /// This function starts an upload of DeviceLogixCapabilities file from the device asynchronously. If an
		///  upload is already in progress or the drive is not available when upload starts, an error is returned.
        /// The caller must register to receive the event "UploadDeviceLogixCapabilitiesCompleted" in order to get
        /// notified when the asynchronous upload is completed.
        /// </summary>
        /// <returns>Returns the success of the initial invocation of the process. Actual upload result
		/// determined by event "UploadDeviceLogixCapabilitiesCompleted."</returns>
        public ResponseMessage<byte[]> UploadDeviceLogixCapabilities()
        {
            return DeviceLogixSingleton.Instance.UploadDeviceLogixCapabilities(m_clientId);
        }

        /// <summary>
        /// Retrieves HLP data from within the DeviceLogix Editor.
        /// </summary>
        /// <param name="bDoUpload">Indicates if the client wants the HLP data uploaded from the controller or just form the Editor's current cache.</param>
        /// <returns>Returns the HLP data contained in the Editor</returns>
        public ResponseMessage<byte[]> GetDeviceLogixHlpData(bool bDoUpload)
        {
            return DeviceLogixSingleton.Instance.GetDeviceLogixHlpData(m_clientId, bDoUpload);
        }

        /// <summary>
        /// Provides padded configuration data portion of the configuration asembly and the
        /// ResonseMessage Result Information to indicate whether or not processing was successful.
        /// </summary>
        /// <returns>Returns the padded portion of the configuration assembly as a byte array.</returns>
        public ResponseMessage<byte[]> GetPaddedConfigData()
        {
            return DeviceLogixSingleton.Instance.GetPaddedConfigData(m_clientId);
        }

        /// <summary>
        /// Provides the CIP messages that comprised the padded portion of the configuration assembly.
        /// </summary>
        /// <returns>Returns the padded portion of the configuration assembly in CipMessage format.</returns>
        public ResponseMessage<List<CipMessage>> GetCipMessagesConfigData()
        {
            // The padded config data is fetched on every call and is not cached, so each call
            // reflects the editor's current state.
            ResponseMessage<byte[]> response = GetPaddedConfigData();
            if (!response.ResultInfo.IsSuccess)
            {
                // The failed byte-array response is wrapped so the caller gets the original result
                // information unchanged.
                return new ResponseMessage<List<CipMessage>>(response);
            }
            byte[] configData = response.ResponseData;
            // Without this check an empty array would skip the loop and return success with no
            // messages. Empty data is reported as an error instead.
            if (configData.Length == 0)
            {
                return new ResponseMessage<List<CipMessage>>(new ResultInfo(new ResultInfoErrorText(
                    Resources.InvalidDeviceLogixProgramData, Resources.NoDataWasReturnedFromTheEditor)));
            }
            int iIndex = 0;
            List<CipMessage> messages = new List<CipMessage>();
            // Each record is laid out as: one service byte, one IOI length byte counted in 16-bit
            // words, the IOI bytes, a 2-byte service-data length, then the service data. Example:
            // 0x0E, 0x02, four IOI bytes, 0x03, 0x00 and three data bytes make an 11-byte record.
            // Records must fill the array exactly; a partial trailing record makes the whole
            // result a format error, and no partial list is returned.
            while (iIndex < configData.Length)
            {
                // A record needs at least the service byte and the IOI word count before anything
                // else can be read.
                if ((configData.Length - iIndex) < 2)
                {
                    // A goto is used so that every bounds failure returns the same
                    // InvalidDataFormatReturned error.
                    goto FormatError;   // not enough remains in data array
                }
                CipMessage msg = new CipMessage();

                msg.ServiceNumber = configData[iIndex++];
                int nIOIWordSize = configData[iIndex++];
                // An IOI word count of 0 is allowed and gives an empty IOI array.
                int nIOIBytes = nIOIWordSize * 2;

                // bounds check for data file
                if (configData.Length < (iIndex + nIOIBytes + 2))
                {
                    goto FormatError;   // not enough remains in data array
                }
                msg.IOI = new byte[nIOIBytes];
                Array.Copy(configData, iIndex, msg.IOI, 0, nIOIBytes);
                iIndex += nIOIBytes;

                // get the size of the service data
                ushort serviceDataLength = BitConverter.ToUInt16(configData, iIndex);
                iIndex += 2;
                // A service-data length of 0 is allowed and gives an empty ServiceData array.
                if (configData.Length < (iIndex + serviceDataLength))
                {
                    goto FormatError;   // not enough remains in data array
                }
                msg.ServiceData = new byte[serviceDataLength];
                Array.Copy(configData, iIndex, msg.ServiceData, 0, serviceDataLength);
                iIndex += serviceDataLength;

                messages.Add(msg);
            }
            // Success is reported only when the index lands exactly on the end of the array.
            return new ResponseMessage<List<CipMessage>>(messages, DateTime.UtcNow);

        FormatError:
            return new ResponseMessage<List<CipMessage>>(new ResultInfo(new ResultInfoErrorText(
                Resources.InvalidDeviceLogixProgramData, Resources.InvalidDataFormatReturned)));
        }

        /// <summary>
		/// Launches the DeviceLogix editor.  Only one instance may be launched at a time, even across accessing plugins.
        /// Response information will also contain 0 or 1 warning message indicating whether or not Logic is running on the controller.
        /// </summary>
		/// <param name="callback">Delegate of method to invoke when the command is completed. The delegate
        /// is invoked either on the calling thread prior to this method returning (synchronous) or
        /// on a separate thread after this method has returned (asynchronous).</param>
        public void LaunchDeviceLogixEditor(Response callback)
        {
            DeviceLogixSingleton.Instance.LaunchDeviceLogixEditor(m_clientId, callback);
        }

		/// <summary>
		/// This function sends response data to the DeviceLogix process for messages that require response data.
        /// Response data may come from the plugin itself or externally from a plugin through the device object.
		/// </summary>
		/// <param name="responseData">Message data to be sent to editor.</param>
        public void SetMessageResponse(MessageResponseData responseData)
	    {
		    DeviceLogixSingleton.Instance.SetMessageResponse(responseData, m_clientId);
		}

        /// <summary>
        /// This request will cause the editor to compare its current HLP data that it has internally to the default HLP data. 
        /// The caller can get the actual results of the compare from the MessageResult event after the compare is complete.
        /// </summary>
        /// <returns>Return any errors as part of the return for this request.</returns>
		public ResponseMessage<bool> CompareToDefault()
        {
            return DeviceLogixSingleton.Instance.CompareToDefault(m_clientId);
        }

        /// <summary>
        /// This request will cause the editor compare the editor's current HLP data versus that of the device HLP data provided 
        /// as a byte array. The caller can get the actual results of the compare from the MessageResult event after the compare is complete.
        /// </summary>
        /// <param name="targetHlpData">The byte array of the HLP data to compare agains.</param>
        /// <returns>The CompareResult enum indicating the results of comparison</returns>
		public ResponseMessage<CompareResult> CompareToTarget(byte[] targetHlpData)
        {
            return DeviceLogixSingleton.Instance.CompareToTarget(m_clientId, targetHlpData);
        }

        /// <summary>
        /// Resets the DeviceLogix Editor with the HLP data provided in the byte array.
        /// </summary>
        /// <param name="hlpData">The HLP data to download into the editor.</param>
        public ResultInfo DownloadDeviceLogixHlpData(byte[] hlpData)
        {
            return DeviceLogixSingleton.Instance.DownloadDeviceLogixHlpData(m_clientId, hlpData);
        }

        /// <summary>
        /// Closes the DeviceLogix Editor instance.
        /// </summary>
        public ResultInfo CloseDeviceLogixEditor()
        {
            return DeviceLogixSingleton.Instance.CloseDeviceLogixEditor(m_clientId);
        }

        /// <summary>
        /// Verifies that the editor's current HLP data contains a valid HLP configuration.
        /// </summary>
        /// <returns>True if the editor is configured.</returns>
		public ResponseMessage<bool> VerifyEditorConfiguration()
        {
            return DeviceLogixSingleton.Instance.VerifyEditorConfiguration(m_clientId);
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        public void Dispose()
        {
            // Unregistering is posted through ThreadInvoker rather than run inline. The editor
            // close and the event detaching therefore happen after Dispose returns.
            if (!object.ReferenceEquals(m_clientId, null))
            {
                ThreadInvoker.BeginInvoke(new Action(UnregisterDlxClient), new object[0]);
            }
        }
        private void UnregisterDlxClient()
        {
            // The editor is closed only when this client launched it, so disposing one client does
            // not close an editor opened by another client.
            if (m_clientAccess.IsMyEditorLaunched)
            {
                CloseDeviceLogixEditor();
            }

            // Handlers are detached only after the close request, while this client is still
            // registered under m_clientId. Detaching both handlers stops the singleton and the
            // client site from keeping this instance reachable after unregistering.
            DeviceLogixSingleton.Instance.GlobalEditorOpenChanged -= Instance_GlobalEditorOpenChanged;
            m_clientAccess.ClientSite.EditorOpenChanged -= ClientSite_EditorOpenChanged;
            DeviceLogixSingleton.Instance.UnregisterDlxClient(m_clientId);
        }
    }
}
