/*
 * Backs the memory backup module page by combining a real-time clock child model and a memory card
 * child model behind one set of bindable properties and commands. Most properties read straight
 * through to those children, so SetRTCViewModel and SetMemoryCardViewModel must run before the
 * view reads them. Property changes raised by either child come back through
 * OnViewModelPropertyChanged, which re-raises them and the properties that depend on them. The
 * module mismatch properties upload the controller's universal port configuration on each read and
 * compare its slot 0 entry with the project's copy. Online, debug and remote-mode events from the
 * base class refresh the diagnose button and the status texts.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RTC;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using Micro800CommunicationWrapper;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.MemBak
{
    /// <summary>
    /// The base class supplies IsOnline, DeviceInfoInstance, ConnectedControllerInstance and the
    /// controller event handlers overridden below.
    /// </summary>
    public class MemBakViewModel : SystemStatusUpdater
    {
        // Backing Stores
        private RealTimeClockViewModel _rtcViewModel;
        private SDCardViewModel _sdCardViewModel;
        /// <summary>
        /// Cached copy only: the getter of SelectedLoadMemoryOperation overwrites it from the
        /// memory card model on every read.
        /// </summary>
        private LoadMemoryOperation _selectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;
        /// <summary>
        /// True while UpdateDataObjects refreshes the child models, so OnViewModelPropertyChanged
        /// does not force LoadEthernetSettings in response to changes that refresh causes.
        /// </summary>
        private bool _isUpdatingDataObjects;
        private bool _isDiagnoseButtonEnable;
        /// <summary>
        /// Index into the Modules arrays of both the project and the uploaded port configurations;
        /// every module lookup in this class uses it.
        /// </summary>
        private const int RtcModuleTargetSlot = 0;
        private bool _includeLogicalValues = false;
        private bool _loadEthernetSettings = false;

        private RelayCommand showDiagnosticAction;
        private RelayCommand backupWholeAction;
        private RelayCommand restoreWholeAction;

        public MemBakViewModel()
        {
        }

        public MemBakViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
        }

        #region Properties

        #region Inherited Attributes

        public RealTimeClockViewModel RTCViewModel
        {
            get
            {
                return _rtcViewModel;
            }
            // ControllerDateTime reads through this model, so replacing the model raises that
            // change for the view.
            private set
            {
                _rtcViewModel = value;
                this.OnPropertyChanged("ControllerDateTime");
            }
        }

        /// <summary>
        /// Hidden only when the project's slot 0 holds a real-time clock module and the firmware
        /// major revision is at least R12; with no port configuration or an empty slot it stays
        /// visible.
        /// </summary>
        public bool IsRealTimeClockConfigurationVisible
        {
            get
            {
                //PPICD
                UniversalPortConfig upConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
                if (null == upConfig)
                {
                    return true;
                }
                UPModuleConfig upModuleConfig = upConfig.Modules[RtcModuleTargetSlot];
                if (null == upModuleConfig)
                {
                    return true;
                }
                if (PPICDConstants.IsUPRealTimeClock(upModuleConfig.ModuleID)
                    && SuperTDB.Instance.FWOSRevision.MajorRev >= PPICDConstants.R12_MAJORVERSION)
                {
                    return false;
                }
                return true;
            }
        }

        #endregion

        public SDCardViewModel SDCardViewModel
        {
            get
            {
                return _sdCardViewModel;
            }
            private set
            {
                _sdCardViewModel = value;
            }
        }

        public string DiagnoseToolTipMessage
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnoseButtonTextCaption, PresentationAndUIRes.ControllerCtrlMemoryModuleCaption);
            }
        }

        public bool IsDiagnoseButtonEnable
        {
            get
            {
                return this._isDiagnoseButtonEnable;
            }

            set
            {
                if (value != this._isDiagnoseButtonEnable)
                {
                    this._isDiagnoseButtonEnable = value;
                    this.NotifyPropertyChanged("IsDiagnoseButtonEnable");
                }
            }
        }

        #region Laucher Control Bindings

        #region Backup/Restore Tab Bindings

        /// <summary>
        /// These four labels call into SDCardViewModel and throw if SetMemoryCardViewModel has not
        /// set it yet.
        /// </summary>
        public string MemorySettings
        {
            get
            {
                return string.Format(PresentationAndUIRes.SettingsLabel, SDCardViewModel.GetMemoryType());
            }
        }

        public string BackupFrom
        {
            get
            {
                return string.Format(PresentationAndUIRes.BackupFromString, SDCardViewModel.GetMemoryType());
            }
        }

        public string RestoreTo
        {
            get
            {
                return string.Format(PresentationAndUIRes.RestoreToString, SDCardViewModel.GetMemoryType());
            }
        }

        public string RestoreWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.RestoreOperationMessage, SDCardViewModel.GetMemoryType());
            }
        }
        #endregion

        #region RTC Tab Bindings

        public DateTime ControllerDateTime
        {
            get
            {
                return RTCViewModel.ControllerDateTime;
            }
        }

        public bool IsRTCAvailable
        {
            get
            {
                return RTCViewModel.IsRTCAvailable;
            }
        }

        public bool IsRunModeClockChangeConfigurable
        {
            get
            {
                return RTCViewModel.IsRunModeClockChangeConfigurable;
            }
        }

        public bool IsRunModeClockChangeEnabled
        {
            get
            {
                return RTCViewModel.IsRunModeClockChangeEnabled;
            }
            set
            {
                RTCViewModel.IsRunModeClockChangeEnabled = value;
            }
        }

        public string BatteryStatus
        {
            get
            {
                // Offline always shows not available; online, dead is tested before low, so a
                // battery flagged both dead and low reads as dead.
                if (IsOnline)
                {
                    if (RTCViewModel.BatteryDead)
                    {
                        return PresentationAndUIRes.BatteryLevelDead;
                    }
                    else if (RTCViewModel.BatteryLow)
                    {
                        return PresentationAndUIRes.BatteryLevelLow;
                    }
                    else
                    {
                        return PresentationAndUIRes.BatteryLevelNormal;
                    }
                }
                else
                {
                    return PresentationAndUIRes.NotAvailableContent;
                }
            }
        }

        #endregion

        #region Details Tab Bindings

        public string MemoryType
        {
            get
            {
                return string.Format(PresentationAndUIRes.MemoryCardProjectInMemoryCaption, PresentationAndUIRes.ControllerCtrlMemoryModuleCaption);
            }
        }

        public string MemoryModuleStatusMessage
        {
            get
            {
                // Online with the clock available but no memory card gives the card message;
                // online with the clock unavailable gives the module message whatever the card
                // state; offline gives an empty string.
                if (IsOnline && !IsMemoryCardPresent && IsRTCAvailable)
                {
                    return PresentationAndUIRes.MemoryCardNotPresentInformationMessage;
                }
                else if (IsOnline && !IsRTCAvailable)
                {
                    return PresentationAndUIRes.MemoryModuleNotPresentInformationMessage;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string ModuleMismatchMessage
        {
            get
            {
                return GetModuleMismatchMessage();
            }
        }

        //PPICD
        private string GetModuleMismatchMessage()
        {
            // Returns empty when offline, when the upload fails, or when either slot 0 entry is
            // null; otherwise it names the project's module first and the controller's second.
            UniversalPortConfig upConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);

            UPAutoConfig downloadedUPConfig = GetUploadUpConfigObject();

            if (null != upConfig && null != downloadedUPConfig)
            {
                UPModuleConfig ctrlModuleConfig = downloadedUPConfig.Modules[RtcModuleTargetSlot];
                UPModuleConfig prjModuleConfig = upConfig.Modules[RtcModuleTargetSlot];
                if (null != ctrlModuleConfig && null != prjModuleConfig)
                {
                    // A null name from the module manager becomes the unknown-module text, which
                    // is what drives the retry loop below.
                    string ctrlModuleName = IOModuleManager.Instance.GetIOModuleName(ctrlModuleConfig.ModuleID, ctrlModuleConfig.VendorID, ctrlModuleConfig.Revision) ?? PresentationAndUIRes.UPM2080Unknown;
                    int moduleInfoAttemptsCount = 0;
                    // The count starts at 0 and the test is <= 10, so there can be 11 passes of
                    // 100 ms, about 1.1 seconds blocking the reading thread; a name still unknown
                    // after that goes into the message as the unknown text.
                    while (ctrlModuleName.Equals(PresentationAndUIRes.UPM2080Unknown, StringComparison.Ordinal) && moduleInfoAttemptsCount <= 10)
                    {
                        //Give ample time for the module information from 2080-UPM2080 to load. This logic is applicable only to this module. 10 times is an arbitrary number. ctrlModuleName will get loaded within at most 2-3 iteration
                        //to have 2080-MEMBAK-RTC in the name chosen by user if the user has changed the module from 2080-MEMBAK-RTC to 2080-MEMBAK in IOC.
                        System.Threading.Thread.Sleep(100);
                        ++moduleInfoAttemptsCount;//to guarded against infinite loop
                        // Uploads a fresh config on every pass. A failed upload or an empty slot 0
                        // gives the empty message, as at the start.
                        UPAutoConfig newUPConfig = GetUploadUpConfigObject();
                        if (null == newUPConfig || null == newUPConfig.Modules[RtcModuleTargetSlot])
                        {
                            return string.Empty;
                        }
                        UPModuleConfig newCtrlModuleConfig = newUPConfig.Modules[RtcModuleTargetSlot];
                        ctrlModuleName = IOModuleManager.Instance.GetIOModuleName(newCtrlModuleConfig.ModuleID, newCtrlModuleConfig.VendorID, newCtrlModuleConfig.Revision) ?? PresentationAndUIRes.UPM2080Unknown;
                    }

                    // The project name gets no retry, so an unresolved project module shows as the
                    // unknown text.
                    string prjModuleName = IOModuleManager.Instance.GetIOModuleName(prjModuleConfig.ModuleID, prjModuleConfig.VendorID, prjModuleConfig.Revision) ?? PresentationAndUIRes.UPM2080Unknown;
                    return string.Format(PresentationAndUIRes.ModuleMismatchMessage, prjModuleName, ctrlModuleName);
                }
            }
            return string.Empty;
        }

        public bool IsModuleMismatchMessageLabelVisible
        {
            get
            {
                return IsOnline && IsUpModuleMismatch();
            }
        }

        //PPICD
        private bool IsUpModuleMismatch()
        {
            // The project configuration is fetched here but only checked after the uploaded side
            // and its retry loop.
            UniversalPortConfig upConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            // Asked while offline, or when the upload fails, this returns null, and the method
            // then returns false.
            UPAutoConfig downloadedUPConfig = GetUploadUpConfigObject();
            if (null == downloadedUPConfig || null == downloadedUPConfig.Modules[RtcModuleTargetSlot])
            {
                return false;
            }

            UPModuleConfig ctrlModuleConfig = downloadedUPConfig.Modules[RtcModuleTargetSlot];
            string ctrlModuleName = IOModuleManager.Instance.GetIOModuleName(ctrlModuleConfig.ModuleID, ctrlModuleConfig.VendorID, ctrlModuleConfig.Revision) ?? PresentationAndUIRes.UPM2080Unknown;
            int moduleInfoAttemptsCount = 0;
            while (ctrlModuleName.Equals(PresentationAndUIRes.UPM2080Unknown, StringComparison.Ordinal) && moduleInfoAttemptsCount <= 10)
            {
                //Give ample time for the module information from 2080-UPM2080 to load. This logic is applicable only to this module. 10 times is an arbitrary number. ctrlModuleName will get loaded within at most 2-3 iteration
                //to have 2080-MEMBAK-RTC in the name chosen by user if the user has changed the module from 2080-MEMBAK-RTC to 2080-MEMBAK in IOC.
                System.Threading.Thread.Sleep(100);
                ++moduleInfoAttemptsCount;//to guarded against infinite loop
                downloadedUPConfig = GetUploadUpConfigObject();
                if (null == downloadedUPConfig || null == downloadedUPConfig.Modules[RtcModuleTargetSlot])
                {
                    return false;
                }
                ctrlModuleConfig = downloadedUPConfig.Modules[RtcModuleTargetSlot];
                ctrlModuleName = IOModuleManager.Instance.GetIOModuleName(ctrlModuleConfig.ModuleID, ctrlModuleConfig.VendorID, ctrlModuleConfig.Revision) ?? PresentationAndUIRes.UPM2080Unknown;
            }

            // Tested after the retry loop, so a project without a port configuration still waits
            // out the retries when the controller's name is unknown.
            if (null == upConfig)
            {
                return false;
            }

            //2080 in slot1 was previously available but not anymore
            if (downloadedUPConfig.Modules[RtcModuleTargetSlot].ModuleID == PPICDConstants.InvalidUpModuleId)
            {
                return false;
            }

            // On a Micro870, a controller reporting exactly this name is never treated as a
            // mismatch, whatever the project holds.
            if (DeviceInfo.Instance.Controller.IsMicro870() && ctrlModuleName.Equals("2080-MEMBAK-RTC", StringComparison.Ordinal))
            {
                return false;
            }

            // The result rests on UPModuleConfig.Equals between the uploaded and project slot 0
            // entries.
            return !downloadedUPConfig.Modules[RtcModuleTargetSlot].Equals(upConfig.Modules[RtcModuleTargetSlot]);
        }

        //PPICD
        private UPAutoConfig GetUploadUpConfigObject()
        {
            // A new object per call, so each read of the mismatch properties pays for its own
            // upload; IsOnline is tested first, so nothing is uploaded offline and null comes
            // back.
            UPAutoConfig uploadedData = new UPAutoConfig();
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(uploadedData))
            {
                return uploadedData;
            }
            return null;
        }

        #endregion

        #region Load Tab Bindings

        public string ModeBehaviourValue
        {
            get
            {
                return SDCardViewModel.ModeBehaviourValue;
            }
        }

        public string FaultOverrideValue
        {
            get
            {
                return SDCardViewModel.ModeBehaviourValue;
            }
        }

        public string PasswordMismatchValue
        {
            get
            {
                return SDCardViewModel.PasswordMismatchValue;
            }
        }

        public string UserProgramCompatibleValue
        {
            get
            {
                return SDCardViewModel.UserProgramCompatibleValue;
            }
        }

        public string UserProgramTargetVersionValue
        {
            get
            {
                return SDCardViewModel.UserProgramTargetVersionValue;
            }
        }

        public bool IsBackupWholeActionAvailable
        {
            get
            {
                return SDCardViewModel.IsBackupWholeActionAvailable;
            }
        }

        public bool IsRestoreWholeActionAvailable
        {
            get
            {
                return SDCardViewModel.IsRestoreWholeActionAvailable;
            }
        }

        public bool ShowRestoreInformation
        {
            get
            {
                return SDCardViewModel.ShowRestoreInformation;
            }
        }

        public bool IsControllerSupportEthernet
        {
            get
            {
                // True only for Micro850 or Micro870 controllers and only when an operation other
                // than LoadNothing is chosen; reading SelectedLoadMemoryOperation here makes the
                // memory card model's value decide.
                return (DeviceInfoInstance.Controller.IsMicro850() || DeviceInfoInstance.Controller.IsMicro870()) && SelectedLoadMemoryOperation != LoadMemoryOperation.LoadNothing;
            }
        }

        public bool IsAlwaysOverwriteWarningVisible
        {
            get
            {
                // Needs the Ethernet condition above plus a firmware major revision of at least
                // R12.
                return IsControllerSupportEthernet && (SuperTDB.Instance.FWOSRevision.MajorRev >= PPICDConstants.R12_MAJORVERSION);
            }
        }

        public string CatalogIDValue
        {
            get
            {
                return SDCardViewModel.CatalogIDValue;
            }
        }

        public LoadMemoryOperation SelectedLoadMemoryOperation
        {
            get
            {
                // Read through to the memory card model each time, so the cached field follows
                // changes made there.
                _selectedLoadMemoryOperation = SDCardViewModel.SelectedLoadMemoryOperation;

                return _selectedLoadMemoryOperation;
            }
            set
            {
                // Compared with the cached field; the two dependent properties are raised as well
                // because both read this value.
                if (value != _selectedLoadMemoryOperation)
                {
                    _selectedLoadMemoryOperation = value;
                    SDCardViewModel.SelectedLoadMemoryOperation = _selectedLoadMemoryOperation;
                    this.OnPropertyChanged("SelectedLoadMemoryOperation");
                    this.OnPropertyChanged("IsControllerSupportEthernet");
                    this.OnPropertyChanged("IsAlwaysOverwriteWarningVisible");
                }
            }
        }

        public bool IncludeLogicalValues
        {
            get
            {
                // Same read-through as SelectedLoadMemoryOperation: the memory card model holds
                // the real value and this field only mirrors it.
                this._includeLogicalValues = SDCardViewModel.IncludeLogicalValues;

                return this._includeLogicalValues;
            }
            set
            {
                if (this._includeLogicalValues != value)
                {
                    this._includeLogicalValues = value;
                    SDCardViewModel.IncludeLogicalValues = this._includeLogicalValues;
                    this.OnPropertyChanged("IncludeLogicalValues");
                }
            }
        }

        public bool IsIncludeLogicalValueSupported
        {
            get
            {
                return SDCardViewModel.IsIncludeLogicalValueSupported;
            }
        }

        public IEnumerable<LoadMemoryOperation> LoadMemoryOperationValues
        {
            get
            {
                // Every LoadMemoryOperation member, LoadNothing included, for the view's choice
                // list.
                return Enum.GetValues(typeof(LoadMemoryOperation)).Cast<LoadMemoryOperation>();
            }
        }

        public bool LoadEthernetSettings
        {
            get
            {
                // Read-through from the memory card model, so the setter's comparison uses the
                // value last seen here.
                this._loadEthernetSettings = SDCardViewModel.LoadEthernetSettings;

                return this._loadEthernetSettings;
            }
            set
            {
                if (value != this._loadEthernetSettings)
                {
                    this._loadEthernetSettings = value;
                    SDCardViewModel.LoadEthernetSettings = this._loadEthernetSettings;
                    this.OnPropertyChanged("LoadEthernetSettings");
                }
            }
        }

        public bool IsEthernetSettingsAvailable
        {
            get
            {
                return SDCardViewModel.IsEthernetSettingsAvailable;
            }
        }

        #endregion
        #endregion

        #endregion

        #region Actions

        #region Laucher Control Actions

        public RelayCommand ShowDiagnosticAction
        {
            get
            {
                // Each command is built on first read and the same instance is returned
                // afterwards.
                if (null == showDiagnosticAction)
                {
                    showDiagnosticAction = new RelayCommand(param =>
                    {
                        ShowDiagnoseControl();
                    });
                }
                return showDiagnosticAction;
            }
        }

        #region Backup/Restore Tab Actions

        public RelayCommand BackupWholeAction
        {
            get
            {
                if (null == backupWholeAction)
                {
                    backupWholeAction = new RelayCommand(param =>
                    {
                        // The work is delegated to the memory card model; the command is built
                        // without an availability check.
                        SDCardViewModel.BackupWholeActionCommand();
                    });
                }
                return backupWholeAction;
            }
        }

        public RelayCommand RestoreWholeAction
        {
            get
            {
                if (null == restoreWholeAction)
                {
                    restoreWholeAction = new RelayCommand(param =>
                    {
                        SDCardViewModel.RestoreWholeActionCommand();
                    });
                }
                return restoreWholeAction;
            }
        }

        #endregion

        #endregion

        public override void ShowDiagnoseControl()
        {
            // Sets the static diagnose target to the memory backup module, with the invalid
            // channel ID as slot, before handing off to the base class.
            CommonDiagnoseFunction.DiagnoseSelectedPortType = DiagnosePortType.MemBakModule;
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            base.ShowDiagnoseControl();
        }
        #endregion

        #region Private/Protected Methods

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every child change is re-raised under the same name here, so the pass-through
            // bindings on this model update.
            OnPropertyChanged(e.PropertyName);
            // The status and mismatch texts depend on online state and clock availability, so they
            // are raised again; reading the mismatch ones uploads afresh when online.
            if (e.PropertyName.Equals("IsRTCAvailable") || e.PropertyName.Equals("IsOnline"))
            {
                NotifyPropertyChanged("MemoryModuleStatusMessage");
                NotifyPropertyChanged("IsModuleMismatchMessageLabelVisible");
                NotifyPropertyChanged("ModuleMismatchMessage");
            }
            if (e.PropertyName.Equals("IsRunModeClockChangeEnabled"))
            {
                NotifyPropertyChanged("IsRunModeClockChangeEnabled");
            }
            if (e.PropertyName.Equals("SelectedLoadMemoryOperation"))
            {
                // Choosing LoadNothing outside an UpdateDataObjects pass switches
                // LoadEthernetSettings on; during a refresh the flag blocks this so refreshed
                // values are kept.
                if (!this._isUpdatingDataObjects && this.SelectedLoadMemoryOperation == LoadMemoryOperation.LoadNothing)
                {
                    this.LoadEthernetSettings = true;
                    this.NotifyPropertyChanged("SelectedLoadMemoryOperation");
                    this.NotifyPropertyChanged("LoadEthernetSettings");
                }
            }
        }

        #endregion

        #region IMemBakViewModel Members

        public RealTimeClockViewModel GetRTCViewModel()
        {
            return this.RTCViewModel;
        }

        public SDCardViewModel GetSDCardViewModel()
        {
            return this.SDCardViewModel;
        }

        public void SetRTCViewModel(RealTimeClockViewModel vm)
        {
            // The setter raises ControllerDateTime before the handler below is attached.
            this.RTCViewModel = vm;

            if (null != RTCViewModel)
            {
                // From here on, every clock model change reaches OnViewModelPropertyChanged.
                RTCViewModel.PropertyChanged += new PropertyChangedEventHandler(OnViewModelPropertyChanged);
            }
        }

        public void SetMemoryCardViewModel(SDCardViewModel vm)
        {
            this.SDCardViewModel = vm;

            if (null != SDCardViewModel)
            {
                // Memory card changes, including SelectedLoadMemoryOperation, reach
                // OnViewModelPropertyChanged from here on.
                SDCardViewModel.PropertyChanged += new PropertyChangedEventHandler(OnViewModelPropertyChanged);
            }
        }

        public void UpdateDataObjects()
        {
            if (DeviceInfoInstance != null)
            {
                // Set around both child refreshes so OnViewModelPropertyChanged can tell
                // refresh-driven changes from user choices.
                _isUpdatingDataObjects = true;

                if (RTCViewModel != null)
                {
                    RTCViewModel.UpdateDataObjects();
                }

                if (SDCardViewModel != null)
                {
                    SDCardViewModel.UpdateDataObjects();
                }

                _isUpdatingDataObjects = false;
            }
        }

        protected override void ControllerIsOnlineChanged(Object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            // The diagnose button is enabled only when online and the connected controller is
            // debugging; OnDebugModeChanged applies the same rule.
            IsDiagnoseButtonEnable = IsOnline && (ConnectedControllerInstance).Debugging;
            NotifyPropertyChanged("BatteryStatus");
            NotifyPropertyChanged("MemoryModuleStatusMessage");
            NotifyPropertyChanged("IsModuleMismatchMessageLabelVisible");
            NotifyPropertyChanged("ModuleMismatchMessage");
        }

        protected override void OnDebugModeChanged(Object sender, EventArgs e)
        {
            base.OnDebugModeChanged(sender, e);
            IsDiagnoseButtonEnable = IsOnline && (ConnectedControllerInstance).Debugging;
        }

        public override void CleanUp()
        {
            try
            {
                // base.CleanUp sits in finally so it runs even if detaching the handler throws.
                if (RTCViewModel != null)
                {
                    RTCViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnViewModelPropertyChanged);
                }
            }
            finally
            {
                base.CleanUp();
            }
        }

        protected override void OnRmdModeChanged(Object sender, RmdModeChangedEventArgs args)
        {
            // Editable only when offline and not in remote mode.
            IsViewEditable = (!IsOnline && !IsInRmdMode());

            // Each state handler is replayed so everything derived from those states is recomputed
            // for the new mode.
            ControllerIsOnlineChanged(this, EventArgs.Empty);
            OnControllerStateChanged(this, EventArgs.Empty);
            OnDebugModeChanged(this, EventArgs.Empty);
            OnBuildModeChanged(this, EventArgs.Empty);
            OnDownloadingModeChanged(this, EventArgs.Empty);
            // Memory card actions are refreshed first so the two availability notifications that
            // follow read updated values.
            SDCardViewModel.UpdateSDCardActions();
            NotifyPropertyChanged("IsBackupWholeActionAvailable");
            NotifyPropertyChanged("IsRestoreWholeActionAvailable");
        }

        #endregion

    }
}
