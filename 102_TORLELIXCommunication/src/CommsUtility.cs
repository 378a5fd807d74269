using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Threading;

using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ServicesProvider;
using TORLELIX.Utility;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using TORLELIX.ModelInterface.Common;

namespace TORLELIX.Communication
{
    /// <summary>
    /// Finds the FenleRo browser, opens unconnected messaging to a device and reads its firmware
    /// revision and protection state.
    /// </summary>
    public sealed class CommsUtility : IDisposable
    {
        #region Constants
        private const uint IdentityClassCode = 0x01;
        private const uint AuthenticationObjClassCode = 0x89;

        private const uint InstanceNumber = 0x01;
        private const uint RevisionBytesCount = 0x02;

        private const byte ProtectedState = 0x01;
        #endregion

        #region Init
        [DllImport("user32.dll", SetLastError = true)]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool turnOn);

        private static BELMEMEXLogger logger_;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static BELMEMEXLogger Logger
        {
            get 
            {
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger_; 
            }
        }
        #endregion
      
        /// <summary>
        /// Gets the FenleRo browser and creates its connection
        /// </summary>
        private CommBrowser GetFenleRoBrowser()
        {
            ReadOnlyCollection<CommBrowser> commBrowserList = CommBrowser.GetBrowserList();

            foreach (CommBrowser commBrowser in commBrowserList)
            {
                // The browser is matched by its exact type name with an ordinal comparison, so any
                // other browser in the list is skipped.
                if (String.Equals(commBrowser.ToString(), "BRIROTO.Comm.FenleRo.FenleRoCommBrowser", StringComparison.Ordinal))
                {
                    // Each call closes the previous connection, creates a new one and replaces the
                    // field, so the connection later opened and closed is the one from the most
                    // recent lookup.
                    CloseUcmmconnection();
                    commDriverUcmm_ = commBrowser.CreateComm();

                    return commBrowser;
                }
            }

            // When no FenleRo browser exists, the connection field keeps its previous value.
            return null;
        }

        private CommConnection commDriverUcmm_;
        private bool disposed_;

        /// <summary>
        /// Shows the browser and returns the path of the selected device
        /// </summary>
        public string BrowseForDevice()
        {
            CommBrowser browser = GetFenleRoBrowser();
            if (browser == null)
            {
                throw new NullReferenceException("Unable to find FenleRo Browser");
            }

            string strPath = null;
            var tmpDependencyList = GetCatalogDependencyList();
            if (tmpDependencyList != null)
            {
                // The browse dialog is shown on the UI dispatcher thread and this call blocks
                // until the user closes it.
                UIDispatcher.Invoke(() =>
                {
                    ResponseMessage<string> response = browser.Browse(MainWindowWrapper.GetMainWindow(), tmpDependencyList);
                    // Brings the main window back to the front after the dialog closes.
                    SwitchToThisWindow(ShellUtils.MainWindowHandle(), true);
                    if (response != null && response.ResponseData != null)
                    {
                        strPath = response.ResponseData.ToString();
                    }
                });
            }

            // Null when no profile manager is registered, the user cancels, or the browser returns
            // no data.
            return strPath;
        }
  
        /// <summary>
        /// Gets dispatcher from global service
        /// </summary>
        public static Dispatcher UIDispatcher
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(Dispatcher)) as Dispatcher;
            }
        }       

        /// <summary>
        /// Gets device profile manager
        /// </summary>
        public static IDeviceProfileManager ProfileMgr
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceProfileManager)) as IDeviceProfileManager;
            }
        }

        /// <summary>
        /// Gets the key list of dependency object from BELMEMEX catalog
        /// </summary>
        /// <returns>Key list of dependency object</returns>
        public static Dictionary<string, BrowserItemDependency> GetCatalogDependencyList()
        {
            // Without a registered profile manager there is nothing to filter on, so browsing is
            // skipped.
            if (ProfileMgr == null)
            {
                return null;
            }

            List<DeviceUniqueKey> deviceList = ProfileMgr.GetSupportedDevices();

            List<string> tmpKeys = new List<string>();
            foreach (DeviceUniqueKey deviceInfo in deviceList)
            {
                tmpKeys.AddRange(ProfileMgr.GetDependencyKeys(deviceInfo.CatalogID));
            }

            var dependencyInstance = new BELMEMEXBrowserItemDependency();
            // Every key shares one dependency instance. ToDictionary throws if two devices report
            // the same dependency key.
            return tmpKeys.ToDictionary(dependencyKey => dependencyKey, dependencyKey => (BrowserItemDependency)dependencyInstance);
        }

        public CommConnection OpenUcmmconnection(string cipPath)
        {
            // The browser itself is not used here; the lookup is what creates the connection that
            // is opened below.
            CommBrowser browser = GetFenleRoBrowser();
            
            ResultInfo resultInfo = commDriverUcmm_.Open(cipPath);
            if (resultInfo.IsSuccess)
            {
                return commDriverUcmm_;
            }
            // Null means the open failed; the connection object stays in the field and is still
            // closed on dispose.
            return null;
        }

        public void CloseUcmmconnection()
        {
            if (commDriverUcmm_ != null)
            {
                commDriverUcmm_.Close();
            }
        }

        /// <summary>
        /// Gets the target device's firmware revision, ex:PLCInfo's PLC Firmware Version
        /// </summary>
        public int GetUcmmRevisionValue(CommConnection commDriver, out uint revision)
        {
            // Returns 0 on success or when the driver is missing or disconnected; otherwise the
            // status from the failed response.
            int nError = 0;
            revision = 0;

            if (commDriver != null && commDriver.IsConnected)
            {
                OnlineResponseMessage response = SendUcmmMessage(commDriver, 0x0E, IdentityClassCode,
                    InstanceNumber, (uint)IdentityConsts.Revision);

                // Only a two byte reply is accepted; any other length falls through to error
                // handling.
                if (response != null && response.ResultInfo.IsSuccess
                    && response.ResponseData != null && response.ResponseData.Length == RevisionBytesCount)
                {
                    // Low byte is Firmware for major version number and 
                    //High byte is Firmware for minor version number.
                    //But single driver's version use here .
                    revision = response.ResponseData[0];
                    // With a reply of { 5, 12 }, revision is 5.
                    return nError;
                }

                // SendUcmmMessage returns null on an exception or a lost connection; that case is
                // reported with the fallback status.
                nError = (int)ProcessResultInfo(response);
            }

            return nError;
        }

        public int GetUcmmProtectionState(CommConnection commDriver, out bool isProtected)
        {
            int nError = 0;
            isProtected = false;

            if (commDriver != null && commDriver.IsConnected)
            {
                OnlineResponseMessage response = SendUcmmMessage(commDriver, 0x0E, AuthenticationObjClassCode,
                    InstanceNumber, (uint)AuthenticationConsts.State);

                if (response != null && response.ResultInfo.IsSuccess
                    && response.ResponseData != null)
                {
                    // Only a first byte equal to 0x01 counts as protected; any other value leaves
                    // it false.
                    isProtected = (response.ResponseData[0] == ProtectedState);
                    return nError;
                }
                nError = (int)ProcessResultInfo(response);
            }

            return nError;
        }

        /// <summary>
        /// Send ucmm message
        /// </summary>
        public OnlineResponseMessage SendUcmmMessage(CommConnection commDriver, byte serviceCode, uint classCode, uint instanceNum, uint attributeID)
        {
            OnlineResponseMessage responseMessage = new OnlineResponseMessage();
            // A disconnected driver yields null rather than the empty message created above.
            if (commDriver.IsConnected)
            {
                try
                {
                    CipMessage cipMessage = new CipMessage();
                    cipMessage.ServiceNumber = serviceCode;
                    cipMessage.IOI = CipMessage.CreateIoi(classCode, instanceNum, attributeID, true);
                    // Per-message timeout passed to the driver.
                    cipMessage.Timeout = 300;
                    responseMessage = commDriver.SendSynchronous(cipMessage);
                    return responseMessage;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged at debug level and swallowed, and the method returns
                    // null.
                    Logger.DebugFormat("SendMessage exception {0}", ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Process the result info
        /// </summary>
        /// <param name="response"></param>
        private uint ProcessResultInfo(OnlineResponseMessage response)
        {
            // 255 is the fallback when the result is neither a CIP nor an FenleRo result, so
            // callers still see a non-zero error.
            var generalStatus = (uint)byte.MaxValue;
            if (response == null)
            {
                Logger.DebugFormat("SendMessage failed, no response");
                return generalStatus;
            }
            if (response.ResultInfo is CipResultInfo)
            {
                CipResultInfo resultInfo = response.ResultInfo as CipResultInfo;
                Logger.DebugFormat("SendMessage result {0}: {1}", resultInfo.GeneralStatus, resultInfo.ErrorMessage);
                generalStatus = resultInfo.GeneralStatus;
            }
            else if (response.ResultInfo is FenleRoResultInfo)
            {
                FenleRoResultInfo resultInfo = response.ResultInfo as FenleRoResultInfo;
                Logger.DebugFormat("SendMessage result {0}: {1}", resultInfo.ErrorCode, resultInfo.ErrorMessage);
                generalStatus = resultInfo.ErrorCode;
            }
            else
            {
                Logger.DebugFormat("SendMessage failed, ResultInfo: {0}", response.ResultInfo.ToString());
            }

            return generalStatus;
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private void Dispose(bool disposing)
        {
            if (!disposed_)
            {
                if (disposing)
                {
                    // Only closes the connection; the connection object itself is not disposed.
                    CloseUcmmconnection();
                }
            }
            disposed_ = disposing;
        }


    }
}
