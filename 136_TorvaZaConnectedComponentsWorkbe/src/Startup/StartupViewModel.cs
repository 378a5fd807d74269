using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using System;
using System.Diagnostics.CodeAnalysis;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using StringComparison = System.StringComparison;

#if MOCK
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.Mock;
#endif

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Startup
{
    #region Startup
    public class StartupViewModel : SystemStatusUpdater
    {
        private byte RunPowerModeLocal;
        private byte OverrideFaultOnPowerUpLocal;
        private SystemStatus offlineSystemStatus;
        private bool isDiagnoseButtonEnable;
        private MiscellaneousConfiguration2 miscellaneousConfiguration2;
        protected ICCWShellUtilities CCWShellUtilities = null;

        public StartupViewModel()
        {
            Initialize();
        }

        public StartupViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController, ICCWShellUtilities ccwShellUtils)
            : base(deviceInfo, connectedController)
        {
            if (ccwShellUtils != null)
            {
                CCWShellUtilities = ccwShellUtils;
            }
            else
            {
                CCWShellUtilities =  CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (CCWShellUtilities == null)
                {
                    Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }

            Initialize();
        }

        RelayCommand showDiagnosticAction = null;

        public RelayCommand ShowDiagnosticAction
        {
            get
            {
                if (showDiagnosticAction == null)
                {
                    showDiagnosticAction = new RelayCommand((param) =>
                    {
                        ShowDiagnoseControl();
                    });
                }

                return showDiagnosticAction;
            }
        }

        public byte RunPowerUp
        {
            get
            {
                if (IsOnline)
                    RunPowerModeLocal = offlineSystemStatus.RunOnPowerUp;
                else
                    RunPowerModeLocal = SystemStatus.RunOnPowerUp;
                return RunPowerModeLocal;
            }
            set
            {
                if (value != SystemStatus.RunOnPowerUp)
                {
                    SystemStatus.RunOnPowerUp = value;
                    RunPowerModeLocal = value;
                    this.OnPropertyChanged("RunPowerUp");
                }
            }
        }

        public System.Guid GetTargetPageId()
        {
            if (IsLcdConfigured())
            {
                return SuperTDBConstants.CAT_LCDModule;
            }
            else if (IsControllerEmbeddedMemoryCardConfigured())
            {
                return SuperTDBConstants.CAT_SDCard;
            }
            else if (IsRtcPluginConfigured())
            {
                return SuperTDBConstants.CAT_UPInstance;
            }
            return Guid.Empty;
        }

        private bool IsLcdConfigured()
        {
            return MemoryPage.Equals(PresentationAndUIRes.LCDModuleCaption, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsControllerEmbeddedMemoryCardConfigured()
        {
            return (SuperTDB.Instance.IsMicro820 && MemoryPage.Equals(PresentationAndUIRes.DeviceInfoTreeSDCardCaption, StringComparison.OrdinalIgnoreCase));
        }

        private bool IsRtcPluginConfigured()
        {
            return (MemoryPage.Equals(PresentationAndUIRes.MEMBAKPluginCaption, StringComparison.OrdinalIgnoreCase)
                    || MemoryPage.Equals(PresentationAndUIRes.MEMBAKRTC2PluginCaption, StringComparison.OrdinalIgnoreCase)
                    || (SuperTDB.Instance.IsSdCardPlugInSupported && MemoryPage.Equals(PresentationAndUIRes.SdRtcPluginCaption, StringComparison.OrdinalIgnoreCase)));
        }

        private bool IsSdRtcPluggedIn()
        {
            ushort pluginCatalogID = UPConfigPresenter.Instance.GetValue(UPConfigPresenter.Instance.PluginPhysicalIDProp, 0/*index*/, PPICDConstants.COMMSChannelID_INVALID);
            return (SuperTDB.Instance.IsSdCardPlugInSupported && PPICDConstants.IsUpSdCard(pluginCatalogID));
        }

        private bool IsMembakrtcPluggedIn()
        {
            ushort pluginCatalogID = UPConfigPresenter.Instance.GetValue(UPConfigPresenter.Instance.PluginPhysicalIDProp, 0/*index*/, PPICDConstants.COMMSChannelID_INVALID);
            return PPICDConstants.IsUpMembakrtc(pluginCatalogID);
        }

        private bool IsMembakrtc2PluggedIn()
        {
            ushort pluginCatalogID = UPConfigPresenter.Instance.GetValue(UPConfigPresenter.Instance.PluginPhysicalIDProp, 0/*index*/, PPICDConstants.COMMSChannelID_INVALID);
            return PPICDConstants.IsUpMembakrtc2(pluginCatalogID);
        }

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

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            this.IsDiagnoseButtonEnable = this.IsOnline && this.ConnectedControllerInstance.Debugging;
        }

        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            base.OnDebugModeChanged(sender, e);
            IsDiagnoseButtonEnable = IsOnline && ConnectedControllerInstance.Debugging;
        }

        public byte OverrideFaultOnPowerUp
        {
            get
            {
                if (IsOnline)
                    OverrideFaultOnPowerUpLocal = offlineSystemStatus.OverrideFaultOnPowerUp;
                else
                    OverrideFaultOnPowerUpLocal = SystemStatus.OverrideFaultOnPowerUp;
                return OverrideFaultOnPowerUpLocal;
            }
            set
            {
                if (value == SystemStatus.OverrideFaultOnPowerUp)
                    return;
                else
                {
                    SystemStatus.OverrideFaultOnPowerUp = value;
                    OverrideFaultOnPowerUpLocal = value;
                    OnPropertyChanged("OverrideFaultOnPowerUp");
                }
            }
        }

        public bool IsMemoryModulePresent
        {
            get
            {
                return IsMicro810() || IsMicro820() || IsMemBakRTCPluginPresent();
            }
        }

        public bool StopControllerStatus
        {
            get
            {
                return !RestartControllerStatus;
            }
            set
            {
                RestartControllerStatus = !value;
                OnPropertyChanged("StopControllerStatus");
            }
        }

        public bool RestartControllerStatus
        {
            get
            {
                if (miscellaneousConfiguration2 == null)
                    return true;
                return miscellaneousConfiguration2.HardFaultAutoRestart;
            }
            set
            {
                if (miscellaneousConfiguration2 == null)
                    return;

                if (miscellaneousConfiguration2.HardFaultAutoRestart == value)
                    return;

                miscellaneousConfiguration2.HardFaultAutoRestart = value;
                OnPropertyChanged("RestartControllerStatus");
            }
        }

        public bool IsHardFaultConfigShown
        {
            get
            {
                return (SuperTDB.Instance.IsHardFaultOccureSupported && !IsSimualtor);
            }
        }

        public bool IsMemoryModuleConfigVisible
        {
            get
            {
                if (IsSimualtor)
                {
                    return false;
                }
                return IsMemoryModulePresent;
            }
        }

        public bool IsMemoryModuleNotPresentLabelVisible
        {
            get
            {
                if (IsSimualtor)
                {
                    return false;
                }
                return !IsMemoryModulePresent;
            }
        }

        public string MemoryPage
        {
            get
            {
                if (IsMicro810())
                    return PresentationAndUIRes.LCDModuleCaption;
                else if (IsMicro820())
                    return PresentationAndUIRes.DeviceInfoTreeSDCardCaption;
                else if (IsSdRtcPluggedIn())
                    return PresentationAndUIRes.SdRtcPluginCaption;
                else if (IsMembakrtcPluggedIn())
                    return PresentationAndUIRes.MEMBAKPluginCaption;
                else if (IsMembakrtc2PluggedIn())
                    return PresentationAndUIRes.MEMBAKRTC2PluginCaption;
                else
                    return String.Empty;
            }
        }

        public string MemoryType
        {
            get
            {
                if (this.DeviceInfoInstance.Controller.IsMicro810())
                    return PresentationAndUIRes.LCDModuleCaption;
                else if (this.DeviceInfoInstance.Controller.IsMicro820())
                    return PresentationAndUIRes.DeviceInfoTreeSDCardCaption;
                else if (this.DeviceInfoInstance.Controller.IsMicro830() ||
                         this.DeviceInfoInstance.Controller.IsMicro850() ||
                         this.DeviceInfoInstance.Controller.IsMicro870() )
                    return PresentationAndUIRes.ControllerCtrlMemoryModuleCaption;
                return String.Empty;
            }
        }

        public string DiagnoseToolTipMessage
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnoseButtonTextCaption, this.MemoryType);
            }
        }

        public string OverrideFaultOnPowerUpProjectValue
        {
            get
            {
                if (OverrideFaultOnPowerUpLocal == 1)
                    return (PresentationAndUIRes.StartupClearFault);

                return (PresentationAndUIRes.StartupDoNotClearFault);
            }
        }

        public string RunPowerUpProjectValue
        {
            get
            {
                if (RunPowerModeLocal == 0)
                    return (PresentationAndUIRes.StartupLastPowerDownMode);

                return (PresentationAndUIRes.StartupRemoteRunMode);
            }
        }

        public string OverrideFaultOnPowerUpLabel
        {
            get
            {
                if (this.SystemStatus != null)
                {
                    if (this.SystemStatus.OverrideFaultOnPowerUp == 1)
                    {
                        return (PresentationAndUIRes.StartupClearFault);
                    }
                    else
                    {
                        return (PresentationAndUIRes.StartupDoNotClearFault);
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string RunPowerUpLabel
        {
            get
            {
                if (this.SystemStatus != null)
                {
                    if (this.SystemStatus.RunOnPowerUp == 0)
                    {
                        return (PresentationAndUIRes.StartupLastPowerDownMode);
                    }
                    else
                    {
                        return (PresentationAndUIRes.StartupRemoteRunMode);
                    }
                }
                else
                {
                    return  string.Empty;
                }
            }
        }

        public override void ShowDiagnoseControl()
        {
            CommonDiagnoseFunction.DiagnoseSelectedPortType = DiagnosePortType.Embedded;
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            base.ShowDiagnoseControl();
        }

        public bool IsMemBakRTCPluginPresent()
        {
            bool isMemBakRTCPluginPresent = false;
            if (this.DeviceInfoInstance.Controller != null)
            {
                isMemBakRTCPluginPresent = PPICDConstants.IsUPRealTimeClock(UPConfigPresenter.Instance.GetValue(UPConfigPresenter.Instance.PluginPhysicalIDProp, 0/*index*/, PPICDConstants.COMMSChannelID_INVALID));
            }

            return isMemBakRTCPluginPresent;
        }

        public bool IsMicro810()
        {
            return (this.DeviceInfoInstance.Controller != null) &&
                   (this.DeviceInfoInstance.Controller.IsMicro810());
        }

        public bool IsMicro820()
        {
            return (this.DeviceInfoInstance.Controller != null) &&
                   (this.DeviceInfoInstance.Controller.IsMicro820());
        }

        public bool IsMicro830()
        {
            return (this.DeviceInfoInstance.Controller != null) &&
                   (this.DeviceInfoInstance.Controller.IsMicro830());
        }

        public bool IsMicro850()
        {
            return (this.DeviceInfoInstance.Controller != null) &&
                   (this.DeviceInfoInstance.Controller.IsMicro850());
        }

        public bool IsMicro870()
        {
            return (this.DeviceInfoInstance.Controller != null) &&
                   (this.DeviceInfoInstance.Controller.IsMicro870());
        }

        #region VirtualMethods
        public virtual void UpdateDataObjects()
        {
            SetEnableDirtyMonitor(false);
            CallSystemStatusObjectChanged(null, null);
            UpdateMiscellanous2ConfigObject();
            SetEnableDirtyMonitor(true);
        }

        public SystemStatus GetSystemStatusObject()
        {
            return offlineSystemStatus;
        }

        void UpdateMiscellanous2ConfigObject()
        {
            if (this.DeviceInfoInstance == null)
                return;
            miscellaneousConfiguration2 = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_MiscellaneousConfig2, PPICDConstants.COMMSChannelID_INVALID) as MiscellaneousConfiguration2;
            if (miscellaneousConfiguration2 == null)
                return;
            NotifyPropertyChanged("StopControllerStatus");
            NotifyPropertyChanged("RestartControllerStatus");
        }


        void SetOfflineSystemStatusObject()
        {
            if (this.DeviceInfoInstance != null)
            {
                offlineSystemStatus = DeviceInfoInstance.FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile);
            }
        }

        void Initialize()
        {
            IsSystemStatusObjectChanged += new EventHandler(CallSystemStatusObjectChanged);
            SetOfflineSystemStatusObject();

            //Get Miscellanous Configuration2 object.
            UpdateMiscellanous2ConfigObject();
        }

        void CallSystemStatusObjectChanged(object sender, EventArgs e)
        {
            if (IsOnline)
            {
                SetOfflineSystemStatusObject();
                NotifyPropertyChanged("OverrideFaultOnPowerUpLabel");
                NotifyPropertyChanged("RunPowerUpLabel");
            }
        }

        protected override void OnUploadingModeChanged(object sender, EventArgs e)
        {
            base.OnUploadingModeChanged(sender, e);
            if (IsUploadingFinished)
            {
                NotifyPropertyChanged("OverrideFaultOnPowerUp");
                NotifyPropertyChanged("RunPowerUp");
                NotifyPropertyChanged("StopControllerStatus");
                NotifyPropertyChanged("RestartControllerStatus");
            }
        }
        #endregion
        public override void CleanUp()
        {
            try
            {
                this.IsSystemStatusObjectChanged -= new EventHandler(CallSystemStatusObjectChanged);
            }
            catch (Exception ex)
            {
                Logger.Error("Error in cleaning up StartUpViewModel class: " + ex.Message);
            }
            finally
            {
                base.CleanUp();
            }
        }

        protected override void OnRmdModeChanged(object sender, RmdModeChangedEventArgs args)
        {
            IsViewEditable = !IsOnline && !IsInRmdMode();
            ControllerIsOnlineChanged(this, EventArgs.Empty);
            OnControllerStateChanged(this, EventArgs.Empty);
            OnDebugModeChanged(this, EventArgs.Empty);
            OnBuildModeChanged(this, EventArgs.Empty);
            OnDownloadingModeChanged(this, EventArgs.Empty);
            // Notify the UI that permision has changed 
            NotifyPropertyChanged("IsControlEnabled");
        }
    }
    #endregion
}
