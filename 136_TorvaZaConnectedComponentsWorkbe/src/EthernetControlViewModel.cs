/*
 * Backs an Ethernet port configuration page for a controller. The view edits an offline TCP/IP
 * object and an offline Ethernet link object found in DeviceInfo, and these are compared against
 * online copies uploaded ad hoc from the connected controller.
 * DeviceInfo.GetEthernetSettingsChange reports whether the two differ, records whether applying
 * the change would drop the connection, and builds a text of the changed items. DownloadSetting
 * uses those results to confirm with the user, download, sync the online copies, save and possibly
 * go offline. While online, scan-manager transactions re-upload interface settings, ACD status and
 * link state, switched on and off by the private auto-updating setters in response to the base
 * class's controller events.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using SELDALOR.ScanManager;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class EthernetControlViewModel : DiagnoseViewModelBase
    {
        #region Member Variables

        /// <summary>
        /// Passed as the instance argument of every DeviceInfo.FindObject lookup in this class; the
        /// objects are located by their GUID.
        /// </summary>
        private const ushort InvalidInstanceId = 0xFFFF;
        /// <summary>
        /// Offline TCP/IP object, found lazily through TcpIPObject and dropped by UpdateDataObjects
        /// so the next access looks it up again.
        /// </summary>
        private TCPIPObject tcpIPObject;
        /// <summary>
        /// Online TCP/IP copy from the last successful upload. It stays null until an upload
        /// succeeds, and UpdateTCPOnlineObject resets it to null once the controller is offline.
        /// </summary>
        private TCPIPObject tcpipOnlineObject;
        /// <summary>
        /// Offline Ethernet link object, found lazily through EthernetLinkOfflineObject and dropped
        /// by UpdateDataObjects.
        /// </summary>
        private EthernetLinkObject ethernetLinkOfflineObject;
        /// <summary>
        /// Online Ethernet link copy, replaced only when an upload succeeds and reset to null by
        /// UpdateEthernetOnlineObject when offline.
        /// </summary>
        private EthernetLinkObject ethernetLinkOnlineObject;
        /// <summary>
        /// Mirrors whether the interface-config transaction is registered with the scan manager;
        /// only the IsTCPIPAutoUpdating setter changes it.
        /// </summary>
        private bool isTCPIPAutoUpdating;
        /// <summary>
        /// Backing fields for the lazily created scan transactions; each instance is reused so
        /// Remove can find the same object that Add registered.
        /// </summary>
        private TCPIPConfigUploadTransaction tcpipconfiguploadTransaction;
        private TCPIPObjectUploadTransaction tcpipobjuploadTransaction;
        private EthernetUploadTransaction uploadEthernetObjTransaction;
        private RelayCommand downloadSettingCommand;
        private RelayCommand uploadSettingCommand;
        /// <summary>
        /// Filled as out values by IsEthernetConfigChanged and IsTCPIPObjectChanged and read by
        /// CheckDownloadableForEthernetLink, so the change checks must run before that method.
        /// </summary>
        private bool ethernetSettingGoOffline;
        private bool tcpIPSettingGoOffline;
        /// <summary>
        /// Mirrors whether the ACD transaction is registered; only the IsACDAutoUpdating setter
        /// changes it.
        /// </summary>
        private bool isACDAutoUpdating;
        private bool isShowPortDisabledImage;
        /// <summary>
        /// AcdFault reading from the previous UpdateACDInformation call; a fault seen on two
        /// consecutive calls shows the error icon.
        /// </summary>
        private bool lastACDStatus;
        private bool showACDErrorIcon;
        private bool isEthernetObjAutoUpdating;
        /// <summary>
        /// Set by the ConfigurationRestored event and consumed by UpdatePortDisabledImage on the
        /// next NewUpload online change.
        /// </summary>
        private bool restoreFromMemoryModule;
        /// <summary>
        /// Whether the Ethernet view is visible, as last reported through UpdatePageShown.
        /// </summary>
        private bool isConfigurationShown;
        private bool isDiagnoseButtonEnable;
        private RelayCommand showDiagnoseAction;
        /// <summary>
        /// Change descriptions written by the change checks; blank means there is nothing to report
        /// in the disconnect prompt.
        /// </summary>
        private string ethernetSettingChangedStr = string.Empty;
        private string tcpIPSettingChangedStr = string.Empty;
        /// <summary>
        /// Lazily found miscellaneous configuration that holds the Modbus TCP and ENIP toggles.
        /// </summary>
        private MiscellaneousConfiguration2 miscConfig;
        protected ICCWShellUtilities CCWShellUtilities;
        #endregion
        #region Initialization

        /// <summary>
        /// Turns on dirty monitoring, then resolves the shell utilities service. If the service
        /// cannot be found it logs and returns early, so the ConfigurationRestored handler is not
        /// attached in that case.
        /// </summary>
        public EthernetControlViewModel()
        {
            SetEnableDirtyMonitor(true);
            if (null == CCWShellUtilities)
            {
                CCWShellUtilities =
                    CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (null == CCWShellUtilities)
                {
                    Logger.Error(@"Unable to get ICCWShellUtilities!");
                    return;
                }
            }
            // Detaching before attaching keeps the handler attached once, even if it was already
            // attached.
            DeviceInfoInstance.ConfigurationRestored -= OnDeviceInfoConfigurationRestored;
            DeviceInfoInstance.ConfigurationRestored += OnDeviceInfoConfigurationRestored;
        }

        #endregion
        /// <summary>
        /// Feature flags from SuperTDB that decide whether the Modbus TCP and ENIP server toggles
        /// appear.
        /// </summary>
        public bool IsShowModbusTcpServer => SuperTDB.Instance.IsModbusTcpServerToggleSupported;
        public bool IsShowEnipTcpServer => SuperTDB.Instance.IsEnipTcpServerSupported;
        #region Properties

        public virtual TCPIPObject TcpIPObject
        {
            get
            {
                // The as cast yields null when the found object is not a TCPIPObject. Because ??
                // only caches non-null results, a failed lookup is retried on the next access.
                return tcpIPObject ?? (tcpIPObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_TCPIP,InvalidInstanceId) as TCPIPObject);
            }
        }
        /// <summary>
        /// Same lazy lookup pattern as TcpIPObject, returning null when the device has no such
        /// object.
        /// </summary>
        public virtual MiscellaneousConfiguration2 MiscConfig => miscConfig ?? (miscConfig = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_MiscellaneousConfig2,InvalidInstanceId) as MiscellaneousConfiguration2);
        public bool ShowACDErrorIcon
        {
            // The stored flag only takes effect while online, so the icon binding reads false
            // offline whatever the field holds.
            get { return IsOnline && showACDErrorIcon; }
            set
            {
                showACDErrorIcon = value;
                NotifyPropertyChanged("ShowACDErrorIcon");
            }
        }

        /// <summary>
        /// A null cache triggers an upload on access. The result can still be null when offline or
        /// when the upload fails, and each later access retries while it stays null.
        /// </summary>
        public virtual TCPIPObject TcpIPOnlineObject
        {
            get
            {
                if (null == tcpipOnlineObject)
                {
                    UploadTCPIPObject();
                }
                return tcpipOnlineObject;
            }
        }

        /// <summary>
        /// Lazily found offline link object; the port-state, autonegotiation, speed and duplex
        /// properties below all read and write it.
        /// </summary>
        public virtual EthernetLinkObject EthernetLinkOfflineObject
        {
            get
            {
                return ethernetLinkOfflineObject ?? (ethernetLinkOfflineObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_EthernetLink,InvalidInstanceId) as EthernetLinkObject);
            }
        }

        /// <summary>
        /// Same upload-on-access behaviour as TcpIPOnlineObject, so the result may be null when
        /// offline or when the upload fails.
        /// </summary>
        public virtual EthernetLinkObject EthernetLinkOnlineObject
        {
            get
            {
                if (null == ethernetLinkOnlineObject)
                {
                    UploadEthernetLinkObject();
                }
                return ethernetLinkOnlineObject;
            }
        }

        /// <summary>
        /// Editable only outside Run mode and when the offline object's capability bits allow DHCP
        /// client.
        /// </summary>
        public bool IsDHCPClientEnabled
        {
            get { return !IsRunMode && TcpIPObject.ConfigCapability.DHCPClient; }
        }

        /// <summary>
        /// Same gate as IsDHCPClientEnabled, but uses the ConfigurationSettable capability bit.
        /// </summary>
        public bool IsConfigSettableEnabled
        {
            get { return !IsRunMode && TcpIPObject.ConfigCapability.ConfigurationSettable; }
        }
        #region Zero Config
        public bool IsViewEnable
        {
            
            // General gate for the page: not in Run mode and not in Rmd mode.
            get { return !IsRunMode && !IsInRmdMode(); }
        }

        public bool IsEthernetConfigEnabled
        {
            // Adds the offline port's Enabled admin state to IsViewEnable's conditions, so the
            // Ethernet settings lock when the port is configured disabled.
            get { return !IsRunMode && !IsInRmdMode() && IsPortStateEnableChecked; }
        }

        #endregion

        #region TCPIPObject related properties
        /// <summary>
        /// Startup method of the offline TCP/IP object; choosing BOOTP while online can start live
        /// address updates.
        /// </summary>
        public TCPIPObject.eStartupConfig StartupConfig
        {
            get { return TcpIPObject.ConfControl.StartupConfig; }
            set
            {
                // Writing the current value returns without notifying, which also avoids touching
                // the scan registration.
                if (TcpIPObject.ConfControl.StartupConfig == value)
                {
                    return;
                }
                TcpIPObject.ConfControl.StartupConfig = value;
                // The scan runs only when online and both the offline and online objects are
                // BOOTP. Short-circuiting means TcpIPOnlineObject, and any upload it triggers, is
                // touched only when the first two conditions hold.
                IsTCPIPAutoUpdating = IsOnline && TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP 
                    && TcpIPOnlineObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP;
                OnPropertyChanged("StartupConfig");
                // In BOOTP the address fields follow the controller, so they are re-read for
                // display.
                if (IsOnline && TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP)
                {
                    NotifyPropertyChanged("IPAddressValue");
                    NotifyPropertyChanged("SubnetMaskValue");
                    NotifyPropertyChanged("GatewayAddressValue");
                }
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                NotifyPropertyChanged("IsStoreStartup");
                NotifyPropertyChanged("IsIPAddressValid");
                NotifyPropertyChanged("IsSubnetMaskValid");
                NotifyPropertyChanged("IsGatewayValid");
            }
        }
        /// <summary>
        /// True only for the Stored startup method, which is the only case where the address fields
        /// are validated.
        /// </summary>
        public bool IsStoreStartup
        {
            get { return StartupConfig == TCPIPObject.eStartupConfig.Stored; }
        }
        /// <summary>
        /// Shown as a dotted string and stored as a uint through Utility's conversions; the setter
        /// compares the converted uint, so text that converts to the same number is a no-op.
        /// </summary>
        public String IPAddressValue
        {
            get { return Utility.ConvertUINTToIPString(TcpIPObject.InterfaceConfiguration.IPAddress); }
            set
            {
                var temp = Utility.ConvertIPStringToUINT(value);
                if (TcpIPObject.InterfaceConfiguration.IPAddress == temp)
                {
                    return;
                }
                TcpIPObject.InterfaceConfiguration.IPAddress = temp;
                OnPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                NotifyPropertyChanged("IPAddressValue");
                // The IP, mask and gateway setters all re-raise all three validity flags, keeping
                // the three indicators in step.
                NotifyPropertyChanged("IsIPAddressValid");
                NotifyPropertyChanged("IsSubnetMaskValid");
                NotifyPropertyChanged("IsGatewayValid");
            }
        }
        /// <summary>
        /// Validation applies only to Stored startup; for example, with BOOTP selected this returns
        /// true without calling VerifyIP.
        /// </summary>
        public bool IsIPAddressValid
        {
            get { return !IsStoreStartup || TcpIPObject.VerifyIP(); }
        }

        /// <summary>
        /// Enabled while online and debugging, as set by the online-change and debug-mode handlers.
        /// </summary>
        public bool IsDiagnoseButtonEnable
        {
            get { return isDiagnoseButtonEnable; }
            set
            {
                if (value != isDiagnoseButtonEnable)
                {
                    isDiagnoseButtonEnable = value;
                    NotifyPropertyChanged("IsDiagnoseButtonEnable");
                }
            }
        }
        public String SubnetMaskValue
        {
            get { return Utility.ConvertUINTToIPString(TcpIPObject.InterfaceConfiguration.NetworkMask); }
            set
            {
                var temp = Utility.ConvertIPStringToUINT(value);
                // Unlike the IP and gateway setters, this one also returns when
                // InterfaceConfiguration is null.
                if (TcpIPObject.InterfaceConfiguration == null || TcpIPObject.InterfaceConfiguration.NetworkMask == temp)
                {
                    return;
                }
                TcpIPObject.InterfaceConfiguration.NetworkMask = temp;
                OnPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                NotifyPropertyChanged("SubnetMaskValue");
                NotifyPropertyChanged("IsIPAddressValid");
                NotifyPropertyChanged("IsSubnetMaskValid");
                NotifyPropertyChanged("IsGatewayValid");
            }
        }
        /// <summary>
        /// Same rule as IsIPAddressValid, using VerifySubnet.
        /// </summary>
        public bool IsSubnetMaskValid
        {
            get { return !IsStoreStartup || TcpIPObject.VerifySubnet(); }
        }
        public String GatewayAddressValue
        {
            get { return Utility.ConvertUINTToIPString(TcpIPObject.InterfaceConfiguration.GatewayAddress); }
            set
            {
                var temp = Utility.ConvertIPStringToUINT(value);
                if (TcpIPObject.InterfaceConfiguration.GatewayAddress == temp)
                {
                    return;
                }
                TcpIPObject.InterfaceConfiguration.GatewayAddress = temp;
                OnPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                NotifyPropertyChanged("GatewayAddressValue");
                NotifyPropertyChanged("IsIPAddressValid");
                NotifyPropertyChanged("IsSubnetMaskValid");
                NotifyPropertyChanged("IsGatewayValid");
            }
        }
        /// <summary>
        /// Same rule as IsIPAddressValid, using VerifyGateway.
        /// </summary>
        public bool IsGatewayValid
        {
            get { return !IsStoreStartup || TcpIPObject.VerifyGateway(); }
        }
        /// <summary>
        /// ACD can be selected only outside Run mode and when the offline capability bits report
        /// AcdCapable.
        /// </summary>
        public bool IsSelectACDEnabled
        {
            get { return !IsRunMode && TcpIPObject.ConfigCapability.AcdCapable; }
        }
        /// <summary>
        /// Writes the offline SelectACD flag. ACD scanning follows the online copy's flag only
        /// after a download, in ApplyTCPIPConfigSetting or TcpIpObjectObjDownloaded.
        /// </summary>
        public bool SelectACDConfigured
        {
            get { return TcpIPObject.SelectACD; }
            set
            {
                if (TcpIPObject.SelectACD != value)
                {
                    TcpIPObject.SelectACD = value;
                    OnPropertyChanged("SelectACDConfigured");
                    NotifyPropertyChanged("IsApplySettingEnabled");
                    NotifyPropertyChanged("CanExecuteDownloadCommand");
                }
            }
        }

        #endregion

        #region EthernetLinkObject related properties
        /// <summary>
        /// The port state radio buttons lock only in Run mode.
        /// </summary>
        public bool IsPortStateButtonEnable
        {
            get { return !IsRunMode; }
        }


        /// <summary>
        /// IsPortStateEnableChecked and IsPortStateDisableChecked are both false when AdminState is
        /// neither Enabled nor Disabled.
        /// </summary>
        public bool IsPortStateEnableChecked
        {
            get { return EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Enabled; }
        }

        public bool IsPortStateDisableChecked
        {
            get { return EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Disabled; }
        }

        /// <summary>
        /// Changing the admin state re-raises every property that depends on
        /// IsPortStateEnableChecked, including the speed and duplex gates.
        /// </summary>
        public EthernetLinkObject.eAdminState PortStateConfig
        {
            get { return EthernetLinkOfflineObject.AdminState; }
            set
            {
                if (EthernetLinkOfflineObject.AdminState != value)
                {
                    EthernetLinkOfflineObject.AdminState = value;
                    OnPropertyChanged("PortStateConfig");
                    NotifyPropertyChanged("IsAutoNegoEnabled");
                    NotifyPropertyChanged("IsSetSpeedDupEnabled");
                    NotifyPropertyChanged("IsApplySettingEnabled");
                    NotifyPropertyChanged("CanExecuteDownloadCommand");
                    NotifyPropertyChanged("IsSetSpeedDuplexVisible");
                    NotifyPropertyChanged("IsEthernetConfigEnabled");
                }
            }
        }
        /// <summary>
        /// Autonegotiation is editable only when the offline port is enabled and the controller is
        /// not in Run mode.
        /// </summary>
        public bool IsAutoNegoEnabled
        {
            get { return IsPortStateEnableChecked && !IsRunMode; }
        }
        /// <summary>
        /// Turning autonegotiation on resets both forced fields to their defaults. Turning it off
        /// resets duplex to its default and seeds speed with Mbps10, so the forced fields always
        /// start from a known value.
        /// </summary>
        public bool AutoNegoConfig
        {
            get { return EthernetLinkOfflineObject.InterfaceControl.ControlBits.Autonegotiate; }
            set
            {
                if (EthernetLinkOfflineObject.InterfaceControl.ControlBits.Autonegotiate == value)
                {
                    return;
                }
                EthernetLinkOfflineObject.InterfaceControl.ControlBits.Autonegotiate = value;
                if (EthernetLinkOfflineObject.InterfaceControl.ControlBits.Autonegotiate)
                {
                    EthernetLinkOfflineObject.InterfaceControl.ControlBits.ForcedDuplexMode =
                        default(EthernetLinkObject.eDuplexMode);
                    EthernetLinkOfflineObject.InterfaceControl.ForcedInfSpeed = default(EthernetLinkObject.eInfSpeed);
                }
                else
                {
                    EthernetLinkOfflineObject.InterfaceControl.ControlBits.ForcedDuplexMode =
                        default(EthernetLinkObject.eDuplexMode);
                    EthernetLinkOfflineObject.InterfaceControl.ForcedInfSpeed = EthernetLinkObject.eInfSpeed.Mbps10;
                }
                OnPropertyChanged("AutoNegoConfig");
                NotifyPropertyChanged("IsSetSpeedDupEnabled");
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                NotifyPropertyChanged("InterfaceSpeedValue");
                NotifyPropertyChanged("DuplexModeValue");
                NotifyPropertyChanged("IsSetSpeedDuplexVisible");
            }
        }
        /// <summary>
        /// Forced speed and duplex are editable only with autonegotiation off and IsAutoNegoEnabled
        /// true, which means port enabled and not in Run mode.
        /// </summary>
        public bool IsSetSpeedDupEnabled
        {
            get { return !AutoNegoConfig && IsAutoNegoEnabled; }
        }


        /// <summary>
        /// Visibility drops the Run mode condition that IsSetSpeedDupEnabled uses, so the fields
        /// can stay visible while locked.
        /// </summary>
        public bool IsSetSpeedDuplexVisible
        {
            get { return !AutoNegoConfig && IsPortStateEnableChecked; }
        }
        public EthernetLinkObject.eInfSpeed InterfaceSpeedValue
        {
            // While autonegotiating this reports Mbps10 regardless of the stored forced speed.
            get { return AutoNegoConfig ? EthernetLinkObject.eInfSpeed.Mbps10 : EthernetLinkOfflineObject.InterfaceControl.ForcedInfSpeed; }
            set
            {
                if (EthernetLinkOfflineObject.InterfaceControl.ForcedInfSpeed == value)
                {
                    return;
                }
                EthernetLinkOfflineObject.InterfaceControl.ForcedInfSpeed = value;
                OnPropertyChanged("InterfaceSpeedValue");
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
            }
        }
        public EthernetLinkObject.eDuplexMode DuplexModeValue
        {
            get { return EthernetLinkOfflineObject.InterfaceControl.ControlBits.ForcedDuplexMode; }
            set
            {
                if (EthernetLinkOfflineObject.InterfaceControl.ControlBits.ForcedDuplexMode == value)
                {
                    return;
                }
                EthernetLinkOfflineObject.InterfaceControl.ControlBits.ForcedDuplexMode = value;
                OnPropertyChanged("DuplexModeValue");
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
            }
        }
        /// <summary>
        /// Apply needs, in order: online, not downloading, valid TCP/IP values, and a difference
        /// from the online copies.
        /// </summary>
        public bool IsApplySettingEnabled
        {
            get
            {
                if (!IsOnline)
                {
                    return false;
                }
                if (IsDownloading)
                {
                    return false;
                }
                // The inactivity timeout check here reads the tcpIPObject field directly instead
                // of going through the lazy TcpIPObject property.
                var tcpipValid = IsIPAddressValid && IsSubnetMaskValid && IsGatewayValid && tcpIPObject.VerifyInactivityTimeout();
                if (!tcpipValid)
                {
                    return false;
                }
                // The change checks also refresh the goOffline flags and change strings. Because
                // || short-circuits, IsTCPIPObjectChanged runs only when the Ethernet link shows
                // no change.
                return IsEthernetConfigChanged() || IsTCPIPObjectChanged();
            }
        }

        /// <summary>
        /// The download button also needs IsViewEnable, so it stays disabled in Run or Rmd mode
        /// even when changes are pending.
        /// </summary>
        public bool CanExecuteDownloadCommand
        {
            get { return IsViewEnable && IsApplySettingEnabled; }
        }

        /// <summary>
        /// Created once on first access; the command parameter is ignored.
        /// </summary>
        public RelayCommand DownloadSettingCommand
        {
            get { return downloadSettingCommand ?? (downloadSettingCommand = new RelayCommand(p => DownloadSetting())); }
        }

        public RelayCommand UploadSettingCommand
        {
            get { return uploadSettingCommand ?? (uploadSettingCommand = new RelayCommand(p => UploadSetting())); }
        }

        public RelayCommand ShowDiagnoseAction
        {
            get
            {
                return showDiagnoseAction ??
                       (showDiagnoseAction = new RelayCommand(p => ShowDiagnoseControl()));
            }
        }

        /// <summary>
        /// Points the shared diagnose selection at the embedded port with an invalid channel ID as
        /// the slot, then lets the base class open the diagnose view.
        /// </summary>
        public override void ShowDiagnoseControl()
        {
            CommonDiagnoseFunction.DiagnoseSelectedPortType = DiagnosePortType.Embedded;
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            base.ShowDiagnoseControl();
        }

        /// <summary>
        /// Toggling inactivity timeout also re-raises InactivityTimeout, so the view re-reads its
        /// value and any validation error.
        /// </summary>
        public bool IsInactivityTimeoutSettingEnabled
        {
            get { return TcpIPObject.InactivityTimeoutEnabled; }
            set
            {
                if (value != TcpIPObject.InactivityTimeoutEnabled)
                {
                    TcpIPObject.InactivityTimeoutEnabled = value;
                    OnPropertyChanged("IsInactivityTimeoutSettingEnabled");
                    NotifyPropertyChanged("InactivityTimeout");
                    NotifyPropertyChanged("CanExecuteDownloadCommand");
                    NotifyPropertyChanged("IsApplySettingEnabled");
                }
            }
        }

        /// <summary>
        /// Unlike most settings here, Modbus TCP is editable only while offline and not in Rmd
        /// mode.
        /// </summary>
        public bool IsModbusTcpEnabled
        {
            get
            {
                return !IsOnline && !IsInRmdMode();
            }
        }

        public bool IsModbusTcpChecked
        {
            get
            {
                // The getter goes through MiscConfig, which performs the lookup, while the setter
                // below reads the miscConfig field and does nothing until that lookup has
                // populated it.
                return MiscConfig != null && MiscConfig.IsEnabledDisModbus;
            }
            set
            {
                if (miscConfig == null || miscConfig.IsEnabledDisModbus == value)
                {
                    return;
                }
                miscConfig.IsEnabledDisModbus = value;
                OnPropertyChanged("IsModbusTcpChecked");
            }
        }

        /// <summary>
        /// Same offline-only gate as IsModbusTcpEnabled.
        /// </summary>
        public bool IsEnipTcpEnabled
        {
            get
            {
                return !IsOnline && !IsInRmdMode();
            }
        }

        /// <summary>
        /// Same getter and setter split as IsModbusTcpChecked, for the ENIP toggle.
        /// </summary>
        public bool IsEnipTcpChecked
        {
            get 
            {
                return MiscConfig != null && MiscConfig.IsEnableDisEnip;
            }
            set
            {
                if (miscConfig == null || miscConfig.IsEnableDisEnip == value)
                {
                    return;
                }
                miscConfig.IsEnableDisEnip = value;
                OnPropertyChanged("IsEnipTcpChecked");
            }
        }
        /// <summary>
        /// Hides the inactivity timeout controls when SuperTDB reports no support.
        /// </summary>
        public bool IsInactivityTimeoutSettingVisible => SuperTDB.Instance.IsEthernetInactivitySupported;
        /// <summary>
        /// Range errors for this value come from GetValidationError; the setter stores any ushort.
        /// </summary>
        public ushort InactivityTimeout
        {
            get { return TcpIPObject.InactivityTimeout; }
            set
            {
                if (tcpIPObject.InactivityTimeout != value)
                {
                    TcpIPObject.InactivityTimeout = value;
                    OnPropertyChanged("InactivityTimeout");
                    NotifyPropertyChanged("CanExecuteDownloadCommand");
                    NotifyPropertyChanged("IsApplySettingEnabled");
                }
            }
        }


        /// <summary>
        /// Pulls online values into the offline objects, link first and then TCP/IP, then marks the
        /// configuration changed and saves.
        /// </summary>
        public void UploadSetting()
        {
            SyncPortSettingSettingWithOnlineValues();
            SyncTCPIPSettingWithOnlineValues();
            NotifyConfigurationChanged();
            DTECommandsUtility.ExecuteSave();
        }

        /// <summary>
        /// Flow: validate addresses, compute both change flags (which also refreshes the goOffline
        /// flags and change texts), confirm with the user, download the changed objects, save, and
        /// drop the connection if required.
        /// </summary>
        public void DownloadSetting()
        {
            var tcpipVerifyFaker = VerifyTCPIPConfig();
            if (!tcpipVerifyFaker)
            {
                return;
            }
            var ethernetConfigChanged = IsEthernetConfigChanged();
            var tcpIPConfigChanged = IsTCPIPObjectChanged();
            bool goOffline;
            // goOffline is true when the Ethernet link carries the current connection and either
            // change would interrupt it.
            if (!CheckDownloadableForEthernetLink(ethernetConfigChanged, tcpIPConfigChanged, out goOffline))
            {
                return;
            }
            // When the offline port is enabled, the link download runs before TCP/IP; when it is
            // disabled, the TCP/IP settings are sent first and the link download that disables the
            // port runs last.
            if (IsPortStateEnableChecked)
            {
                if (ethernetConfigChanged)
                {
                    ApplyEthernetConfigSetting(goOffline);
                }
                if (tcpIPConfigChanged)
                {
                    ApplyTCPIPConfigSetting(goOffline);
                }
            }
            else
            {
                if (tcpIPConfigChanged)
                {
                    ApplyTCPIPConfigSetting(goOffline);
                }
                if (ethernetConfigChanged)
                {
                    ApplyEthernetConfigSetting(goOffline);
                }
            }
            // Saving runs even if an individual download failed, because the apply methods report
            // failures only by message box.
            DTECommandsUtility.ExecuteSave();
            // Going offline runs last, after both downloads and the save.
            if (goOffline)
            {
                ConnectedController.Instance.GoOffline();
            }
        }

        /// <summary>
        /// Setting a new value asks ControllerPresenter to redraw the Ethernet image; writing the
        /// current value does nothing.
        /// </summary>
        public bool ShowPortDisabledImage
        {
            get { return isShowPortDisabledImage; }
            set
            {
                if (isShowPortDisabledImage != value)
                {
                    isShowPortDisabledImage = value;
                    ControllerPresenter.Instance.ChangeEthernetImage(this);
                }
            }
        }


        /// <summary>
        /// Compares the controller's current mode with Run each time it is read; nothing is cached.
        /// </summary>
        public virtual bool IsRunMode
        {
            get { return ControllerMode.Run == ConnectedController.Instance.GetCurrentControllerMode(); }
        }

        /// <summary>
        /// Writes the generated mask without an equality check, so it always notifies.
        /// </summary>
        public void AutoGenerateSubMask()
        {
            TcpIPObject.InterfaceConfiguration.NetworkMask = TcpIPObject.AutoGenerateSubMaskValue();
            OnPropertyChanged("SubnetMaskValue");
            NotifyPropertyChanged("IsApplySettingEnabled");
            NotifyPropertyChanged("CanExecuteDownloadCommand");
            NotifyPropertyChanged("IsIPAddressValid");
            NotifyPropertyChanged("IsSubnetMaskValid");
            NotifyPropertyChanged("IsGatewayValid");
        }
        #endregion
        #endregion
        //Refresh view with Page Shown or not.
        /// <summary>
        /// Refresh data with ethernetView visible or not.
        /// </summary>
        /// <param name="shown">Whether EthernetView is visible.</param>
        public void UpdatePageShown(bool shown)
        {
            // The flag must be set before the two updates, because both read it to decide whether
            // to stop their scans.
            isConfigurationShown = shown;
            UpdateTCPIPPageShown();
            UpdateEthernetPageShown();
        }
        // This would reload data object.
        public void UpdateDataObjects()
        {
            tcpIPObject = null;
            ethernetLinkOfflineObject = null;
            miscConfig = null;
            lastACDStatus = false;
        }

        /// <summary>
        /// When online and shown, refreshes the online TCP/IP copy unless a controller upload is in
        /// progress. If both copies use BOOTP it starts the address scan and copies the live
        /// interface settings into the offline object. Hiding the page stops the scan.
        /// </summary>
        private void UpdateTCPIPPageShown()
        {
            if (IsOnline && isConfigurationShown)
            {
                if (!ConnectedController.Instance.Uploading)
                {
                    UpdateTCPOnlineObject();
                }
                if (TcpIPObject.ConfControl.StartupConfig == TcpIPOnlineObject.ConfControl.StartupConfig
                    && TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP)
                {
                    IsTCPIPAutoUpdating = true;
                    // The copy and full refresh happen only when the interface settings differ,
                    // which avoids re-raising unchanged values.
                    if (!TcpIPOnlineObject.InterfaceConfiguration.Equals(TcpIPObject.InterfaceConfiguration))
                    {
                        TcpIPOnlineObject.InterfaceConfiguration.CopyTo(TcpIPObject.InterfaceConfiguration);
                        RefreshTCPIPProperty();
                    }
                }
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
            }

            if (!isConfigurationShown)
            {
                IsTCPIPAutoUpdating = false;
            }
        }

        /// <summary>
        /// Refreshes the existing online object in place and returns whether the upload succeeded.
        /// Offline, it drops the cached copy and returns false. When the cache is null, the
        /// getter's own upload runs first.
        /// </summary>
        private bool UpdateTCPOnlineObject()
        {
            if (IsOnline)
            {
                return DeviceInfo.AdHocUploadCIPObject(TcpIPOnlineObject);
            }
            tcpipOnlineObject = null;
            return false;
        }

        /// <summary>
        /// Link counterpart of UpdateTCPOnlineObject, with the same in-place refresh and offline
        /// reset.
        /// </summary>
        private bool UpdateEthernetOnlineObject()
        {
            if (IsOnline)
            {
                return DeviceInfo.AdHocUploadCIPObject(EthernetLinkOnlineObject);
            }
            ethernetLinkOnlineObject = null;
            return false;
        }

        /// <summary>
        /// While online this starts the link scan even when the page is hidden, and the following
        /// check then stops it again, so the scan stays on only while the page is shown.
        /// </summary>
        private void UpdateEthernetPageShown()
        {
            if (IsOnline)
            {
                if (!ConnectedController.Instance.Uploading)
                {
                    UploadEthernetLinkObject();
                }
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                IsEthernetObjAutoUpdating = true;
            }
            if (!isConfigurationShown)
            {
                IsEthernetObjAutoUpdating = false;
            }
        }

        /// <summary>
        /// Compares the online copy with the offline object and writes tcpIPSettingGoOffline and
        /// tcpIPSettingChangedStr as side effects.
        /// </summary>
        private bool IsTCPIPObjectChanged()
        {
            return DeviceInfo.GetEthernetSettingsChange(TcpIPOnlineObject, TcpIPObject, out tcpIPSettingGoOffline, out tcpIPSettingChangedStr);
        }

        /// <summary>
        /// Same as IsTCPIPObjectChanged for the link objects, writing the Ethernet flag and text.
        /// </summary>
        private bool IsEthernetConfigChanged()
        {
            return DeviceInfo.GetEthernetSettingsChange(EthernetLinkOnlineObject, EthernetLinkOfflineObject, out ethernetSettingGoOffline, out ethernetSettingChangedStr);
        }

        /// <summary>
        /// Write-only switch for the interface-config scan. Remove before Add keeps a single
        /// registration, and this instance is the argument handed to the transaction's Execute.
        /// </summary>
        private bool IsTCPIPAutoUpdating
        {
            set
            {
                if (value == isTCPIPAutoUpdating)
                {
                    return;
                }
                isTCPIPAutoUpdating = value;
                if (isTCPIPAutoUpdating)
                {
                    ConnectedController.Instance.ScanManager.Remove(tcpipconfigUploadTransaction);
                    ConnectedController.Instance.ScanManager.Add(SELDALOR.ScanManager.ScanManager.SCAN_IP_UPDATE,
                        tcpipconfigUploadTransaction, this);
                }
                else
                {
                    ConnectedController.Instance.ScanManager.Remove(tcpipconfigUploadTransaction);
                }
            }
        }

        /// <summary>
        /// Write-only switch for the ACD detection scan, following the same Remove-then-Add pattern
        /// as IsTCPIPAutoUpdating.
        /// </summary>
        private bool IsACDAutoUpdating
        {
            set
            {
                if (value == isACDAutoUpdating)
                {
                    return;
                }
                isACDAutoUpdating = value;
                if (isACDAutoUpdating)
                {
                    ConnectedController.Instance.ScanManager.Remove(tcpipObjUploadTransaction);
                    ConnectedController.Instance.ScanManager.Add(SELDALOR.ScanManager.ScanManager.SCAN_ACD_DETECT,
                        tcpipObjUploadTransaction, this);
                }
                else
                {
                    ConnectedController.Instance.ScanManager.Remove(tcpipObjUploadTransaction);
                }
            }
        }
        /// <summary>
        /// Write-only switch for the port-setting scan, following the same Remove-then-Add pattern.
        /// </summary>
        private bool IsEthernetObjAutoUpdating
        {
            set
            {
                if (value == isEthernetObjAutoUpdating)
                {
                    return;
                }
                isEthernetObjAutoUpdating = value;
                if (isEthernetObjAutoUpdating)
                {
                    ConnectedController.Instance.ScanManager.Remove(UploadEthernetObjTransaction);
                    ConnectedController.Instance.ScanManager.Add(SELDALOR.ScanManager.ScanManager.SCAN_PORT_SETTING,
                        UploadEthernetObjTransaction, this);
                }
                else
                {
                    ConnectedController.Instance.ScanManager.Remove(UploadEthernetObjTransaction);
                }
            }
        }
        /// <summary>
        /// Hidden from the debugger so that inspecting the view model does not run the getter and
        /// create the transaction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TCPIPConfigUploadTransaction tcpipconfigUploadTransaction
        {
            get { return tcpipconfiguploadTransaction ?? (tcpipconfiguploadTransaction = new TCPIPConfigUploadTransaction()); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TCPIPObjectUploadTransaction tcpipObjUploadTransaction
        {
            get { return tcpipobjuploadTransaction ?? (tcpipobjuploadTransaction = new TCPIPObjectUploadTransaction()); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EthernetUploadTransaction UploadEthernetObjTransaction
        {
            get { return uploadEthernetObjTransaction ?? (uploadEthernetObjTransaction = new EthernetUploadTransaction()); }
        }

        /// <summary>
        /// Scan callback that receives the view model registered with it and refreshes the offline
        /// interface settings from the controller; Name reports the class name.
        /// </summary>
        private class TCPIPConfigUploadTransaction : ScanItemTransaction
        {
            public override string Name { get { return GetType().Name; } }

            public override void Execute(object obj)
            {
                var ethernetControlViewModel = obj as EthernetControlViewModel;
                if (null != ethernetControlViewModel)
                {
                    ethernetControlViewModel.UpdateInterfaceConfig();
                }
            }
        }

        /// <summary>
        /// Scan callback for ACD detection; it passes autoUpdated true, so a first fault seen on a
        /// scan does not show the icon.
        /// </summary>
        private class TCPIPObjectUploadTransaction : ScanItemTransaction
        {
            public override string Name { get { return GetType().Name; } }

            public override void Execute(object obj)
            {
                var ethernetControlViewModel = obj as EthernetControlViewModel;
                if (null != ethernetControlViewModel)
                {
                    ethernetControlViewModel.UpdateACDInformation(true);
                }
            }
        }

        /// <summary>
        /// Scan callback that re-uploads the online link object.
        /// </summary>
        private class EthernetUploadTransaction : ScanItemTransaction
        {
            public override string Name { get { return GetType().Name; } }

            public override void Execute(object obj)
            {
                var ethernetControlViewModel = obj as EthernetControlViewModel;
                if (null != ethernetControlViewModel)
                {
                    ethernetControlViewModel.UploadEthernetLinkObject();
                }
            }
        }

        /// <summary>
        /// Uploads into a fresh object and replaces the cache only on success, so a failed upload
        /// keeps the previous online copy.
        /// </summary>
        private void UploadEthernetLinkObject()
        {
            var tempobj = new EthernetLinkObject();
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(tempobj))
            {
                ethernetLinkOnlineObject = tempobj;
            }
        }

        /// <summary>
        /// Same swap-on-success approach as UploadEthernetLinkObject, for the TCP/IP object.
        /// </summary>
        private void UploadTCPIPObject()
        {
            var tempObj = new TCPIPObject();
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(tempObj))
            {
                tcpipOnlineObject = tempObj;
            }
        }

        /// <summary>
        /// After a successful upload, copies the live interface settings into the offline object
        /// whatever its startup method; the view is notified of the address fields only when the
        /// offline startup method is BOOTP.
        /// </summary>
        private void UpdateInterfaceConfig()
        {
            if (UpdateTCPOnlineObject())
            {
                TcpIPOnlineObject.InterfaceConfiguration.CopyTo(TcpIPObject.InterfaceConfiguration);
                if (TcpIPObject != null && TcpIPObject.ConfControl != null && TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP)
                {
                    NotifyPropertyChanged("IPAddressValue");
                    NotifyPropertyChanged("SubnetMaskValue");
                    NotifyPropertyChanged("GatewayAddressValue");
                }
            }
        }

        /// <summary>
        /// On success, syncing the online copy makes the change check report no link change, which
        /// disables Apply. The port image is updated only when the connection is not about to be
        /// dropped. On failure a warning is shown and nothing is synced.
        /// </summary>
        private void ApplyEthernetConfigSetting(bool goOffline)
        {
            if (DeviceInfo.AdHocDownloadCIPObject(EthernetLinkOfflineObject))
            {
                SyncEthernetLinkAfterDownload();
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
                if (!goOffline)
                {
                    if (ShowPortDisabledImage && EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Enabled)
                    {
                        ShowPortDisabledImage = false;
                    }
                    else if (!ShowPortDisabledImage && EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Disabled)
                    {
                        ShowPortDisabledImage = true;
                    }
                }
            }
            else
            {
                MessageBox.Show(PresentationAndUIRes.EthernetPortDownloadFailMessage, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Mirrors the downloaded link values into the cached online copy field by field, instead
        /// of uploading again.
        /// </summary>
        private void SyncEthernetLinkAfterDownload()
        {
            EthernetLinkOnlineObject.AdminState = EthernetLinkOfflineObject.AdminState;
            EthernetLinkOnlineObject.InterfaceControl.ControlBits.Autonegotiate =
                EthernetLinkOfflineObject.InterfaceControl.ControlBits.Autonegotiate;
            EthernetLinkOnlineObject.InterfaceControl.ControlBits.ForcedDuplexMode =
                EthernetLinkOfflineObject.InterfaceControl.ControlBits.ForcedDuplexMode;
            EthernetLinkOnlineObject.InterfaceControl.ForcedInfSpeed =
                EthernetLinkOfflineObject.InterfaceControl.ForcedInfSpeed;
            EthernetLinkOnlineObject.AdminState = EthernetLinkOfflineObject.AdminState;
        }

        /// <summary>
        /// Mirrors the downloaded TCP/IP values into the online copy. Addresses are copied only for
        /// Stored startup, and the inactivity fields only when SuperTDB reports support.
        /// </summary>
        private void SyncTcpIPObjectAfterDownload()
        {
            TcpIPOnlineObject.ConfControl.StartupConfig = TcpIPObject.ConfControl.StartupConfig;
            if (TcpIPOnlineObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.Stored)
            {
                TcpIPOnlineObject.InterfaceConfiguration.IPAddress = TcpIPObject.InterfaceConfiguration.IPAddress;
                TcpIPOnlineObject.InterfaceConfiguration.NetworkMask = TcpIPObject.InterfaceConfiguration.NetworkMask;
                TcpIPOnlineObject.InterfaceConfiguration.GatewayAddress = TcpIPObject.InterfaceConfiguration.GatewayAddress;
            }
            TcpIPOnlineObject.SelectACD = TcpIPObject.SelectACD;
            if (SuperTDB.Instance.IsEthernetInactivitySupported)
            {
                TcpIPOnlineObject.InactivityTimeoutEnabled = TcpIPObject.InactivityTimeoutEnabled;
                TcpIPOnlineObject.InactivityTimeout = TcpIPObject.InactivityTimeout;
            }
        }

        /// <summary>
        /// Builds a numbered list of invalid fields after a header. For example, an invalid IP and
        /// gateway with a valid mask give items 1 and 2. All valid returns an empty string and the
        /// header is discarded.
        /// </summary>
        private string GetInvalidInterfaceConfigString()
        {
            var errorIndex = 1;
            var verificationResult = true;
            StringBuilder errorsFaker = new StringBuilder();
            errorsFaker.Append( PresentationAndUIRes.TCPIPConigVerifyHeader);
            if (!IsIPAddressValid)
            {
                errorsFaker.Append(string.Format(PresentationAndUIRes.TCPIPConfigIPInvalid, errorIndex));
                errorIndex++;
                verificationResult = false;
            }
            if (!IsSubnetMaskValid)
            {
                errorsFaker.Append(string.Format(PresentationAndUIRes.TCPIPConfigSubnetInvalid, errorIndex));
                errorIndex++;
                verificationResult = false;
            }
            if (!IsGatewayValid)
            {
                errorsFaker.Append(string.Format(PresentationAndUIRes.TCPIPConfigGatewayInvalid, errorIndex));
                // The gateway is the last check, so the index is not advanced here.
                verificationResult = false;
            }
            if (!verificationResult)
            {
                return errorsFaker.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// A blank result means every field is valid; otherwise the list is shown as a warning and
        /// the download stops.
        /// </summary>
        private bool VerifyTCPIPConfig()
        {
            var invalidConfigString = GetInvalidInterfaceConfigString();
            if (String.IsNullOrWhiteSpace(invalidConfigString))
            {
                return true;
            }
            MessageBox.Show(invalidConfigString, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        /// <summary>
        /// Decides whether the download may go ahead and whether it will disconnect. If the
        /// Ethernet link is not the current connection link there is no prompt and goOffline stays
        /// false. With no change text it proceeds silently, although goOffline may still be true.
        /// </summary>
        private bool CheckDownloadableForEthernetLink(bool ethernetConfigChanged, bool tcpIPConfigChanged, out bool goOffline)
        {
            goOffline = false;
            // Identifies the link by the offline object's class code and instance, for comparison
            // with the current connection.
            var linkType = new CIPTypeInfo(EthernetLinkOfflineObject.ClassCode, EthernetLinkOfflineObject.Instance);
            if (!DeviceInfo.Instance.IsCurrentLinkType(linkType))
            {
                return true;
            }
            goOffline = tcpIPSettingGoOffline || ethernetSettingGoOffline;
            if (string.IsNullOrWhiteSpace(tcpIPSettingChangedStr) && string.IsNullOrWhiteSpace(ethernetSettingChangedStr))
            {
                return true;
            }
            // Refuses outright when ControllerPresenter reports all serial ports and the USB port
            // disabled.
            if (ControllerPresenter.Instance.AreAllSerialPortsDisabled() && ControllerPresenter.Instance.IsUsbPortDisabled())
            {
                MessageBox.Show(PresentationAndUIRes.AllPortsDisabledErrorMessage, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            var msg = string.Format(PresentationAndUIRes.EthernetDisconnectionMessage, ConstructMessageForEthernetLink(ethernetConfigChanged, tcpIPConfigChanged)) + PresentationAndUIRes.EthernetDisconnectFooterMessage;
            // Any answer other than No lets the download continue.
            return MessageBox.Show(msg, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.No;
        }


        /// <summary>
        /// Joins the captioned change texts, TCP/IP first; a section is added only when its flag is
        /// set and its text is not blank.
        /// </summary>
        private string ConstructMessageForEthernetLink(bool ethernetConfigChanged, bool tcpIPConfigChanged)
        {
            var changeItems = string.Empty;
            if (tcpIPConfigChanged && (!string.IsNullOrWhiteSpace(tcpIPSettingChangedStr)))
            {
                changeItems += string.Format(PresentationAndUIRes.TCPIPChangedItemsCaption, tcpIPSettingChangedStr);
            }
            if (ethernetConfigChanged && (!string.IsNullOrWhiteSpace(ethernetSettingChangedStr)))
            {
                changeItems += string.Format(PresentationAndUIRes.EthernetPortChangedItemsCaption, ethernetSettingChangedStr);
            }
            return changeItems;
        }

        /// <summary>
        /// On success it syncs the online copy, makes ACD scanning follow SelectACD, and clears a
        /// showing ACD icon when ACD is off. The BOOTP scan decision runs even after a failed
        /// download, but is skipped when the connection will be dropped.
        /// </summary>
        private void ApplyTCPIPConfigSetting(bool goOffline)
        {
            Logger.DebugFormat("Download Ethernet configuration explicitly: START.");
            if (DeviceInfo.AdHocDownloadCIPObject(TcpIPObject))
            {
                SyncTcpIPObjectAfterDownload();
                IsACDAutoUpdating = TcpIPOnlineObject.SelectACD;
                if (!TcpIPOnlineObject.SelectACD && ShowACDErrorIcon)
                {
                    ShowACDErrorIcon = false;
                    ControllerPresenter.Instance.ChangeEthernetImage(this);
                }
                NotifyPropertyChanged("IsApplySettingEnabled");
                NotifyPropertyChanged("CanExecuteDownloadCommand");
            }
            else
            {
                MessageBox.Show(PresentationAndUIRes.TCPIPPresenterApplyActionFailed, PresentationAndUIRes.ConnectedComponentsCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (!goOffline)
            {
                IsTCPIPAutoUpdating = TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP
                    && TcpIPOnlineObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP;
            }
            Logger.DebugFormat("Download Ethernet configuration explicitly: Complete.");
        }


        /// <summary>
        /// Uploads straight into the offline link object, but only when online and a difference
        /// exists. It then refreshes the bindings and redraws the port image from the uploaded
        /// state.
        /// </summary>
        private void SyncPortSettingSettingWithOnlineValues()
        {
            if (IsOnline && IsEthernetConfigChanged() && DeviceInfo.AdHocUploadCIPObject(EthernetLinkOfflineObject))
            {
                RefreshEthernetProperty();
                ShowPortDisabledImage = EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Disabled;
            }
        }

        /// <summary>
        /// Overwrites the offline TCP/IP fields with the freshly uploaded online values. If the
        /// upload fails the offline object is left untouched.
        /// </summary>
        private void SyncTCPIPSettingWithOnlineValues()
        {
            if (!UpdateTCPOnlineObject())
            {
                return;
            }
            TcpIPObject.ConfControl.StartupConfig = TcpIPOnlineObject.ConfControl.StartupConfig;
            TcpIPObject.InterfaceConfiguration.IPAddress = TcpIPOnlineObject.InterfaceConfiguration.IPAddress;
            TcpIPObject.InterfaceConfiguration.NetworkMask = TcpIPOnlineObject.InterfaceConfiguration.NetworkMask;
            TcpIPObject.InterfaceConfiguration.GatewayAddress = TcpIPOnlineObject.InterfaceConfiguration.GatewayAddress;
            TcpIPObject.SelectACD = TcpIPOnlineObject.SelectACD;
            if (SuperTDB.Instance.IsEthernetInactivitySupported)
            {
                TcpIPObject.InactivityTimeoutEnabled = TcpIPOnlineObject.InactivityTimeoutEnabled;
                TcpIPObject.InactivityTimeout = TcpIPOnlineObject.InactivityTimeout;
            }
            RefreshTCPIPProperty();
        }

        /// <summary>
        /// Uploads a deep copy of the online object to read AcdFault. The icon appears when a fault
        /// follows an earlier fault, or on a first fault when SelectACD is set and the call is not
        /// from the scan. It clears when no fault is reported. With an offline object that has
        /// SelectACD set, a scan sees a fault, then a fault again: no icon on the first, icon on
        /// the second.
        /// </summary>
        private void UpdateACDInformation(bool autoUpdated)
        {
            UpdateTCPOnlineObject();
            // Without an online copy only the image is redrawn, and only when offline;
            // lastACDStatus is left as it was.
            if (TcpIPOnlineObject == null)
            {
                if (!IsOnline)
                {
                    ControllerPresenter.Instance.ChangeEthernetImage(this);
                }
                return;
            }
            // Stays false when offline or when the upload fails, which clears any showing icon.
            var currentStatus = false;
            var tempObj = TcpIPOnlineObject.DeepCopy() as TCPIPObject;
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(tempObj) && null != tempObj)
            {
                currentStatus = tempObj.Status.AcdFault;
            }
            if (IsACDErrorShown(tempObj, currentStatus, autoUpdated) && !ShowACDErrorIcon)
            {
                ShowACDErrorIcon = true;
                ControllerPresenter.Instance.ChangeEthernetImage(this);
            }
            else if (!currentStatus && ShowACDErrorIcon)
            {
                ShowACDErrorIcon = false;
                ControllerPresenter.Instance.ChangeEthernetImage(this);
            }
            if (autoUpdated)
            {
                NotifyPropertyChanged("IsApplySettingEnabled");
            }
            // Stored last, so the next call compares against this reading.
            lastACDStatus = currentStatus;
        }

        /// <summary>
        /// True only when ACD is selected and the call was not made by the scan; a null object
        /// gives false.
        /// </summary>
        private bool IsACDShownNotAutoUpdate(TCPIPObject tcpObj, bool isAutoUpdate)
        {
            if (tcpObj == null)
            {
                return false;
            }
            return tcpObj.SelectACD && !isAutoUpdate;
        }

        /// <summary>
        /// A fault counts only when it repeats the previous reading or IsACDShownNotAutoUpdate
        /// allows a first-time display.
        /// </summary>
        private bool IsACDErrorShown(TCPIPObject tcpObj, bool currentStatus, bool isAutoUpdate)
        {
            if (!currentStatus)
            {
                return false;
            }
            return lastACDStatus || IsACDShownNotAutoUpdate(tcpObj, isAutoUpdate);
        }

        /// <summary>
        /// Re-raises the mode-dependent gates and every TCP/IP and link binding after a mode or
        /// state change.
        /// </summary>
        private void Refresh()
        {
            NotifyPropertyChanged("IsViewEnable");
            NotifyPropertyChanged("IsEthernetConfigEnabled");
            NotifyPropertyChanged("CanExecuteDownloadCommand");
            RefreshTCPIPProperty();
            RefreshEthernetProperty();
            NotifyPropertyChanged("IsModbusTcpEnabled");
            NotifyPropertyChanged("IsEnipTcpEnabled");
        }

        /// <summary>
        /// Re-raises every TCP/IP binding, including the Apply and Download gates that depend on
        /// them.
        /// </summary>
        private void RefreshTCPIPProperty()
        {
            NotifyPropertyChanged("IsDHCPClientEnabled");
            NotifyPropertyChanged("StartupConfig");
            NotifyPropertyChanged("IsConfigSettableEnabled");
            NotifyPropertyChanged("IsStoreStartup");
            NotifyPropertyChanged("IsIPAddressValid");
            NotifyPropertyChanged("ShowACDErrorIcon");
            NotifyPropertyChanged("IPAddressValue");
            NotifyPropertyChanged("SubnetMaskValue");
            NotifyPropertyChanged("IsSubnetMaskValid");
            NotifyPropertyChanged("GatewayAddressValue");
            NotifyPropertyChanged("IsGatewayValid");
            NotifyPropertyChanged("IsSelectACDEnabled");
            NotifyPropertyChanged("SelectACDConfigured");
            NotifyPropertyChanged("IsInactivityTimeoutSettingEnabled");
            NotifyPropertyChanged("InactivityTimeout");
            NotifyPropertyChanged("IsApplySettingEnabled");
            NotifyPropertyChanged("CanExecuteDownloadCommand");
        }

        /// <summary>
        /// Re-raises every link binding, including the Apply and Download gates.
        /// </summary>
        private void RefreshEthernetProperty()
        {
            NotifyPropertyChanged("IsPortStateButtonEnable");
            NotifyPropertyChanged("PortStateConfig");
            NotifyPropertyChanged("IsAutoNegoEnabled");
            NotifyPropertyChanged("AutoNegoConfig");
            NotifyPropertyChanged("IsSetSpeedDupEnabled");
            NotifyPropertyChanged("InterfaceSpeedValue");
            NotifyPropertyChanged("IsApplySettingEnabled");
            NotifyPropertyChanged("CanExecuteDownloadCommand");
            NotifyPropertyChanged("DuplexModeValue");
            NotifyPropertyChanged("IsSetSpeedDuplexVisible");
        }

        /// <summary>
        /// The device supports a feature when DeviceInfo holds an object for its GUID.
        /// </summary>
        private bool IsEthernetLinkSupported => DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_EthernetLink,InvalidInstanceId) != null;
        private bool IsTCPIPSupported => DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_TCPIP,InvalidInstanceId) != null;
        private bool IsEthernetSupported => SuperTDB.Instance.IsEthernetSupported;

        /// <summary>
        /// Online, re-uploads the link and shows the disabled image only when the comms
        /// configuration download succeeded and the online port is Disabled. In every other case
        /// the image is cleared.
        /// </summary>
        public void UpdateEthernetPortImage()
        {
            if (IsOnline)
            {
                UploadEthernetLinkObject();
                if (ConnectedController.Instance.DownloadCommsConfigurationSuccess)
                {
                    ShowPortDisabledImage = EthernetLinkOnlineObject.AdminState == EthernetLinkObject.eAdminState.Disabled;
                }
                else
                {
                    ShowPortDisabledImage = false;
                }
            }
            else
            {
                ShowPortDisabledImage = false;
            }
        }

        /// <summary>
        /// Redraws the port image, refreshes the online copy, and runs the link scan exactly while
        /// online.
        /// </summary>
        private void EthernetObjOnlineChanged()
        {
            UpdateEthernetPortImage();
            UpdateEthernetOnlineObject();
            IsEthernetObjAutoUpdating = IsOnline;
            if (!IsOnline && EthernetLinkOnlineObject != null)
            {
                RefreshEthernetProperty();
            }
            NotifyPropertyChanged("IsApplySettingEnabled");
            NotifyPropertyChanged("CanExecuteDownloadCommand");
        }

        /// <summary>
        /// Checks ACD first with autoUpdated false, so on connect a fault with SelectACD set shows
        /// the icon at once. The BOOTP scan starts only when both copies use BOOTP, and going
        /// offline stops both scans.
        /// </summary>
        private void TCPIPObjOnlineChanged()
        {
            UpdateACDInformation(false);
            UpdateTCPOnlineObject();
            if (IsOnline)
            {
                // While online this only ever turns the ACD scan on; it is turned off when going
                // offline or after a download.
                if (TcpIPOnlineObject.SelectACD)
                {
                    IsACDAutoUpdating = true;
                }
                if (TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP
                    && TcpIPOnlineObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP)
                {
                    IsTCPIPAutoUpdating = true;
                    if (!TcpIPOnlineObject.InterfaceConfiguration.Equals(TcpIPObject.InterfaceConfiguration))
                    {
                        TcpIPOnlineObject.InterfaceConfiguration.CopyTo(TcpIPObject.InterfaceConfiguration);
                        RefreshTCPIPProperty();
                    }
                }
                else
                {
                    IsTCPIPAutoUpdating = false;
                }
            }
            else
            {
                IsTCPIPAutoUpdating = false;
                IsACDAutoUpdating = false;
            }
        }

        /// <summary>
        /// After a memory-module restore, the next NewUpload while online draws the image from the
        /// offline admin state. The flag is cleared only along that path.
        /// </summary>
        private void UpdatePortDisabledImage(UserAction currAction)
        {
            if (IsOnline && UserAction.NewUpload == currAction && restoreFromMemoryModule)
            {
                if (EthernetLinkOfflineObject != null)
                {
                    ShowPortDisabledImage = (EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Disabled);
                }
                restoreFromMemoryModule = false;
            }
        }

        #region Event processing
        /// <summary>
        /// Unsubscribes and stops all three scans; finally makes sure the base cleanup runs even if
        /// one of these throws.
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                UnsubscribeEthernetObjectDownloaded();
                IsEthernetObjAutoUpdating = false;
                IsACDAutoUpdating = false;
                IsTCPIPAutoUpdating = false;
            }
            finally
            {
                base.CleanUp();
            }
        }

        /// <summary>
        /// After the base handler runs it returns early when Ethernet is unsupported. Otherwise it
        /// subscribes to download completion only while online, refreshes the bindings, and on
        /// going offline resets the ACD history and raises EthernetPageGoOffline. It then updates
        /// link and TCP/IP state for whichever objects exist.
        /// </summary>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            if (!IsEthernetSupported)
            {
                return;
            }
            if (IsOnline)
            {
                SubscribeEthernetObjectDownloaded();
            }
            else
            {
                UnsubscribeEthernetObjectDownloaded();
            }
            Refresh();
            IsDiagnoseButtonEnable = IsOnline && ConnectedControllerInstance.Debugging;
            if (!IsOnline)
            {
                lastACDStatus = false;
                OnEthernetPageGoOffline(e);
            }
            if (IsEthernetLinkSupported)
            {
                EthernetObjOnlineChanged();
            }
            if (IsTCPIPSupported)
            {
                TCPIPObjOnlineChanged();
            }
            // Only OnlineChange arguments carry the user action that UpdatePortDisabledImage
            // needs.
            var onlineEventArgs = e as OnlineChange;
            if (null != onlineEventArgs)
            {
                UpdatePortDisabledImage(onlineEventArgs.CurrAction);
            }
        }
        /// <summary>
        /// Detaching first keeps the handler attached once across repeated online changes.
        /// </summary>
        private void SubscribeEthernetObjectDownloaded()
        {
            ConnectedController.Instance.IsDownloadDone -= EthernetConfigIsDownloadDone;
            ConnectedController.Instance.IsDownloadDone += EthernetConfigIsDownloadDone;
        }
        /// <summary>
        /// Runs when the controller reports a download as done, syncing TCP/IP first and then the
        /// link.
        /// </summary>
        private void EthernetConfigIsDownloadDone(object sender, EventArgs eventArgs)
        {
            TcpIpObjectObjDownloaded();
            EthernetLinkObjDownloaded();
        }

        private void UnsubscribeEthernetObjectDownloaded()
        {
            ConnectedController.Instance.IsDownloadDone -= EthernetConfigIsDownloadDone;
        }

        /// <summary>
        /// Re-raises bindings after the base handler, then forwards the same arguments through
        /// EthernetPageStateChanged.
        /// </summary>
        protected override void OnControllerStateChanged(object sender, EventArgs e)
        {
            base.OnControllerStateChanged(sender, e);
            Refresh();
            OnEthernetPageStateChanged(e);
        }

        protected override void OnRmdModeChanged(object sender, RmdModeChangedEventArgs e)
        {
            base.OnRmdModeChanged(sender, e);
            Refresh();
        }

        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            base.OnDebugModeChanged(sender, e);
            IsDiagnoseButtonEnable = IsOnline && ConnectedControllerInstance.Debugging;
            Refresh();
        }

        /// <summary>
        /// Apply is disabled while downloading, so both dependent flags are re-raised.
        /// </summary>
        protected override void OnDownloadingModeChanged(object sender, EventArgs e)
        {
            base.OnDownloadingModeChanged(sender, e);
            NotifyPropertyChanged("IsApplySettingEnabled");
            NotifyPropertyChanged("CanExecuteDownloadCommand");
        }

        /// <summary>
        /// Same post-download steps as the success path of ApplyTCPIPConfigSetting, but the BOOTP
        /// scan decision always runs here.
        /// </summary>
        private void TcpIpObjectObjDownloaded()
        {
            SyncTcpIPObjectAfterDownload();
            IsACDAutoUpdating = TcpIPOnlineObject.SelectACD;
            if (!TcpIPOnlineObject.SelectACD && ShowACDErrorIcon)
            {
                ShowACDErrorIcon = false;
                ControllerPresenter.Instance.ChangeEthernetImage(this);
            }
            IsTCPIPAutoUpdating = TcpIPObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP
                && TcpIPOnlineObject.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BOOTP;
        }

        /// <summary>
        /// Unlike ApplyEthernetConfigSetting, the disabled image is shown here only if the comms
        /// configuration download also succeeded.
        /// </summary>
        private void EthernetLinkObjDownloaded()
        {
            SyncEthernetLinkAfterDownload();
            if (ShowPortDisabledImage && EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Enabled)
            {
                ShowPortDisabledImage = false;
            }
            else if (!ShowPortDisabledImage && EthernetLinkOfflineObject.AdminState == EthernetLinkObject.eAdminState.Disabled
                && ConnectedController.Instance.DownloadCommsConfigurationSuccess)
            {
                ShowPortDisabledImage = true;
            }
        }

        #endregion

        #region Data Validation
        /// <summary>
        /// Only InactivityTimeout is validated, producing a message with the object's minimum and
        /// maximum. Every other property returns null, meaning no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = null;
            if (propertyName == "InactivityTimeout")
            {
                if (!tcpIPObject.VerifyInactivityTimeout())
                {
                    error = string.Format(PresentationAndUIRes.TCPIPInactivityTimeoutInvalidRangeMessage, tcpIPObject.MinInactivityTimeout, tcpIPObject.MaxInactivityTimeout);
                }
            }
            return error;
        }
        #endregion

        /// <summary>
        /// Only records the restore; the image update waits for the next online change.
        /// </summary>
        private void OnDeviceInfoConfigurationRestored(object sender, EventArgs eventArgs)
        {
            restoreFromMemoryModule = true;
        }

        #region Events
        /// <summary>
        /// Raised from OnControllerStateChanged after the bindings refresh.
        /// </summary>
        public event EventHandler EthernetPageStateChanged;
        private void OnEthernetPageStateChanged(EventArgs e)
        {
            if (EthernetPageStateChanged != null)
            {
                EthernetPageStateChanged(this, e);
            }
        }

        /// <summary>
        /// Raised when the controller goes offline, before link and TCP/IP state are updated.
        /// </summary>
        public event EventHandler EthernetPageGoOffline;
        private void OnEthernetPageGoOffline(EventArgs e)
        {
            if (EthernetPageGoOffline != null)
            {
                EthernetPageGoOffline(this, e);
            }
        }

        #endregion
    }
}
