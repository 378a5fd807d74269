/*
 * Shows a simulator controller's Ethernet IP address, subnet mask and gateway as dotted strings,
 * backed by a TCP/IP object uploaded from the connected controller. The object is cached in one
 * field. The TcpIPOnlineObject getter uploads it lazily while online, and the page-shown path
 * re-uploads into it. Going offline or calling UpdateDataObjects clears it, so the next read
 * uploads again. Setters only edit the cached object and raise change notification.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class SimulatorEthernetControlViewModel : DiagnoseViewModelBase
    {
        /// <summary>
        /// Cached upload result. Null means it has not been uploaded yet, the upload failed, or the
        /// controller went offline.
        /// </summary>
        private TCPIPObject tcpipOnlineObject;

        protected ICCWShellUtilities CCWShellUtilities;
        public SimulatorEthernetControlViewModel()
            : base()
        {
            if (CCWShellUtilities == null)
            {
                // Looks up the shell utilities service. If it is missing, the error is logged and
                // construction still completes; no other member of this class reads the field.
                CCWShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (CCWShellUtilities == null)
                {
                    Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }
        }

        public virtual TCPIPObject TcpIPOnlineObject
        {
            get
            {
                // A failed attempt leaves the field null, so while offline or failing, every read
                // retries the upload.
                if (tcpipOnlineObject == null)
                {
                    UploadTCPIPObject();
                }

                return tcpipOnlineObject;
            }
        }

        private void UploadTCPIPObject()
        {
            // A fresh object is uploaded into and kept only on success, so a failed upload never
            // replaces the cache with a partly filled object.
            TCPIPObject tempTCPIPObject = new TCPIPObject();
            if (IsOnline == true && DeviceInfo.AdHocUploadCIPObject(tempTCPIPObject))
            {
                tcpipOnlineObject = tempTCPIPObject;
            }
        }

        private void UpdateTCPIPPageShown()
        {
            // Skips re-uploading while the controller reports an upload in progress, but the three
            // properties are still notified so the view rereads them.
            if (IsOnline && !SELDALOR.Micro800Controller.ConnectedController.Instance.Uploading)
            {
                UpdateTCPOnlineObject();
            }

            RefreshTCPIPProperty();
        }

        private bool UpdateTCPOnlineObject()
        {
            if (IsOnline == true)
            {
                // Reading TcpIPOnlineObject here may itself perform the first upload when the
                // cache is empty; the result then refreshes the cached object in place.
                return DeviceInfo.AdHocUploadCIPObject(TcpIPOnlineObject);
            }
            // Offline, the cache is dropped so the getters show the placeholder until a later
            // upload succeeds.
            tcpipOnlineObject = null;
            return false;
        }

        #region IP Property

        public string IPAddressValue
        {
            get
            {
                // Placeholder shown when no object is cached; the subnet and gateway getters use
                // the same text.
                string ipaddress = " . . . ";
                if (TcpIPOnlineObject != null)
                {
                    ipaddress = Utility.ConvertUINTToIPString(TcpIPOnlineObject.InterfaceConfiguration.IPAddress);
                }
                return ipaddress;
            }
            set
            {
                // Converting first lets the comparison below return early without a notification,
                // e.g. setting the address already stored does nothing.
                uint address = Utility.ConvertIPStringToUINT(value);
                // This setter changes nothing when no TCP/IP object has been uploaded.
                if (TcpIPOnlineObject == null || TcpIPOnlineObject.InterfaceConfiguration.IPAddress == address)
                {
                    return;
                }
                TcpIPOnlineObject.InterfaceConfiguration.IPAddress = address;
                NotifyPropertyChanged("IPAddressValue");
            }
        }

        public string SubnetMaskValue
        {
            get
            {
                string subnetMask = " . . . ";
                if (TcpIPOnlineObject != null)
                {
                    subnetMask = Utility.ConvertUINTToIPString(TcpIPOnlineObject.InterfaceConfiguration.NetworkMask);
                }
                return subnetMask;
            }
            set
            {
                uint subnetMask = Utility.ConvertIPStringToUINT(value);
                if (TcpIPOnlineObject == null || TcpIPOnlineObject.InterfaceConfiguration == null || TcpIPOnlineObject.InterfaceConfiguration.NetworkMask == subnetMask)
                {
                    return;
                }
                TcpIPOnlineObject.InterfaceConfiguration.NetworkMask = subnetMask;
                NotifyPropertyChanged("SubnetMaskValue");
            }
        }

        public string GatewayAddressValue
        {
            get
            {
                string gatewayAddress = " . . . ";
                if (TcpIPOnlineObject != null)
                {
                    gatewayAddress = Utility.ConvertUINTToIPString(TcpIPOnlineObject.InterfaceConfiguration.GatewayAddress);
                }
                return gatewayAddress;
            }
            set
            {
                uint gatewayAddress = Utility.ConvertIPStringToUINT(value);
                if (TcpIPOnlineObject == null || TcpIPOnlineObject.InterfaceConfiguration == null || TcpIPOnlineObject.InterfaceConfiguration.GatewayAddress == gatewayAddress)
                {
                    return;
                }
                TcpIPOnlineObject.InterfaceConfiguration.GatewayAddress = gatewayAddress;
                NotifyPropertyChanged("GatewayAddressValue");
            }
        }

        private void RefreshTCPIPProperty()
        {
            NotifyPropertyChanged("IPAddressValue");
            NotifyPropertyChanged("SubnetMaskValue");
            NotifyPropertyChanged("GatewayAddressValue");
        }
        #endregion

        public void UpdatePageShown()
        {
            this.UpdateTCPIPPageShown();
        }

        public void UpdateDataObjects()
        {
            // Forces the next property read to upload a new object.
            tcpipOnlineObject = null;
        }

        protected override void ControllerIsOnlineChanged(object sender, System.EventArgs e)
        {
            // The base call runs first so IsOnline reflects the new state before the object is
            // refreshed or cleared.
            base.ControllerIsOnlineChanged(sender, e);
            UpdateTCPOnlineObject();
            RefreshTCPIPProperty();
        }
    }
}
