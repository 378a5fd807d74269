/*
 * Drives a controller's memory card panel for WPF binding: load-at-startup settings, read-only
 * memory module status captions, and backup/restore commands. Settings move between the view, the
 * live SystemStatus and a separate offlineSystemStatus reference, which
 * SetOfflineSystemStatusMemoryValues keeps in step so choices persist across online/offline
 * switches. Each command first raises ConfirmAction, whose handler sets IsOperationAllowed; only
 * then does it call the MemoryModule, raise ActionComplete and reset the gate. Mode-change
 * overrides from the base class funnel into UpdateSDCardActions or DisableSDCardActions, which
 * decide which buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SELDALOR.UI.Framework;
using System.Windows.Input;
using System.Windows;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using System.Windows.Media;
using SELDALOR.Micro800Controller;
using System.Windows.Controls;
using System.Drawing;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SysConsts = SELDALOR.Micro800.Globalization.PresentationAndUIRes;
using SELDALOR.CommsUtility;
using System.Windows.Forms;
using UserMessageBox = System.Windows.Forms.MessageBox;
using SELDALOR.CCWShellUtilities;
using CCWMessageBox = SELDALOR.UI.Framework.CCWMessageBox;
using Microsoft.VisualStudio.Shell.Interop;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard
{
    /// <summary>
    /// Derives from SystemStatusUpdater, whose overridable hooks (upload, online, debug, program
    /// mode, RMD mode, status and memory module object changes) are what trigger every
    /// recomputation in this class; nothing here polls.
    /// </summary>
    public class SDCardViewModel : SystemStatusUpdater
    {
        /// <summary>
        /// Instance IDs handed to the asynchronous memory module calls; WholeOpInsID is the one
        /// passed to AsyncBackup and AsyncRestore for whole-card operations.
        /// </summary>
        private const ushort WholeOpInsID = 0x145, PartialInsID = 0x146, FautlogInsID = 0x147;
        /// <summary>
        /// Project-side SystemStatus reference. While online, the LoadEthernetSettings and
        /// IncludeLogicalValues getters read it instead of the live SystemStatus. It stays null
        /// until SetOfflineSystemStatusObject or UpdateDataObjects finds a status file object, so
        /// it can be null early in the life of the view model.
        /// </summary>
        private SystemStatus offlineSystemStatus;
        /// <summary>
        /// Compared case-insensitively with the identity object's assigned name in
        /// SetRestoreWarningVisibility.
        /// </summary>
        private const string Micro820 = "Micro820";
        /// <summary>
        /// Index into the universal port config's Modules collection that IsSdRtcConfigured
        /// inspects.
        /// </summary>
        private const int SdRtcModuleTargetSlot = 0;

        // IDEAS00644520 - Right-Left arrow support to diagnose buttons
        private bool isDiagnoseButtonEnable = false;

        #region Properties

        //Values used for backup/restore operation

        public enum ActionIdNum
        {
            /// <summary>
            /// Identifies the running command: OnConfirmAction picks its prompt text by this value,
            /// and OnActionComplete uses RestoreWhole to decide whether to drop the connection
            /// afterwards.
            /// </summary>
            BackupWhole = 0,
            BackupFaultLog,
            RestoreWhole,
            RestoreFaultLog,
            RestorePartial
        }

        /// <summary>
        /// Indicates whether user wants to load ethernet settings from sd card.
        /// </summary>
        private bool _loadEthernetSettings;

        /// <summary>
        /// Gets or sets a value indicating whether is ethernet settings available.
        /// </summary>
        private bool _isEthernetSettingsAvailable;

        /// <summary>
        /// Return value of overall SD card availability;
        /// The query includes: Memory module presence and Controller online or not
        /// </summary>
        bool sDCardAvailableValue;

        /// <summary>
        /// Gets or sets a value indicating whether include logical values.
        /// </summary>
        private bool _includeLogicalValues;

        /// <summary>
        /// Backing field for ShowRestoreWarning, recomputed by SetRestoreWarningVisibility whenever
        /// the load operation is written or data objects are refreshed.
        /// </summary>
        private bool _showRestoreWarning;
        #endregion

        #region Button Commands
        /// <summary>
        /// Setting up the ShowDiagnosticAction Action and Command Pattern for Show diagnostic button
        /// </summary>
        RelayCommand showDiagnosticAction;

        /// <summary>
        /// Setting up the BackupWholeAction Action and Command Pattern for Local program Backup Whole button
        /// </summary>
        RelayCommand backupWholeAction;

        /// <summary>
        /// Setting up the RestoreWholeAction Action and Command Pattern for Local program Restore Whole button
        /// </summary>
        ICommand restoreWholeAction;

        /// <summary>
        /// Setting up the BackupFaultLogAction Action and Command Pattern for Local program BackupFaultLog button
        /// </summary>
        ICommand backupFaultLogAction;


        /// <summary>
        /// Setting up the RestoreFaultLogAction Action and Command Pattern for Local program RestoreFaultLog button
        /// </summary>
        ICommand restoreFaultLogAction;
        #endregion

        /// <summary>
        /// The field target puts NonSerialized on the compiler-generated delegate field, so
        /// subscribers are not carried along if the view model is serialized. OnActionComplete
        /// raises this with the integer result of the memory module call.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<SDCardActionEventArgs> ActionComplete;
        /// <summary>
        /// Raised by OnConfirmAction right before each operation; the command reads
        /// IsOperationAllowed immediately after, so a handler that leaves it false cancels the
        /// operation.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<SDCardActionEventArgs> ConfirmAction;
        #region Member Vars
        /// <summary>
        /// Gate for the commands. Each command resets it to false after an allowed run, so every
        /// operation needs its own fresh confirmation.
        /// </summary>
        bool isOperationAllowed = false;
        /// <summary>
        /// Availability flags bound to the action buttons. UpdateSDCardActions recomputes the two
        /// whole-card flags; DisableSDCardActions clears all four. In this class the fault log
        /// flags are only ever assigned false.
        /// </summary>
        bool m_IsBackupWholeActionAvailable = false;
        bool m_IsRestoreWholeActionAvailable = false;
        bool showRestoreInformation = false;
        bool m_IsRestoreFaultLogActionAvailable = false;
        bool m_IsBackupFaultLogActionAvailable = false;
        /// <summary>
        /// Starts at LoadNothing; GetMemoryModuleSettings replaces it from the LoadAlways and
        /// MMLoadOnError flags of the status object it is given.
        /// </summary>
        private LoadMemoryOperation _selectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;
        /// <summary>
        /// Holds the not-present text only while online with no module present; empty otherwise.
        /// </summary>
        private string memoryCardStatusMessage = string.Empty;
        #endregion

        /// <summary>
        /// Subscribes the built-in confirmation prompt, then caches the offline status object. If
        /// DeviceInfoInstance is still null at this point, offlineSystemStatus stays null until
        /// UpdateDataObjects runs.
        /// </summary>
        public SDCardViewModel()
            : base()
        {
            // This handler is the only place in this class that sets IsOperationAllowed to true;
            // CleanUp removes it again.
            ConfirmAction += new EventHandler<SDCardActionEventArgs>(ConfirmActionInformation);

            //setting offline systemstatus object which is needed in OnSystemStatusObjectChanged for setting online/offline memory module settings
            SetOfflineSystemStatusObject();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one neither subscribes
        /// ConfirmActionInformation nor caches offlineSystemStatus. Commands then proceed only if
        /// another ConfirmAction subscriber sets IsOperationAllowed.
        /// </summary>
        public SDCardViewModel(MemoryModule memObj, IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            this.MemoryModule = memObj;
        }

        /// <summary>
        /// Handles upload state change to get online memory module settings
        /// </summary>
        protected override void OnUploadingModeChanged(object sender, EventArgs e)
        {
            base.OnUploadingModeChanged(sender, e);
            // Acts only once an upload has finished while online. At that point the settings read
            // from the controller are copied into the offline object and then reflected into the
            // selection.
            if (IsOnline && IsUploadingFinished)
            {
                UpdateSystemStatus(null);   /* Need to re-arrive at systemstatus object, because the previous one is dirty */
                SetOfflineSystemStatusMemoryValues();
                // The setter of SelectedLoadMemoryOperation, reached through
                // GetMemoryModuleSettings, writes flags into SystemStatus. Dirty monitoring is
                // switched off around it so those writes are made with monitoring disabled, and it
                // is switched back on afterwards.
                SetEnableDirtyMonitor(false);
                GetMemoryModuleSettings(offlineSystemStatus);
                SetEnableDirtyMonitor(true);
            }
        }

        // IDEAS00644520 - Right-Left arrow support to diagnose buttons
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            // The diagnose button needs both conditions, so going offline or leaving debug mode
            // disables it.
            IsDiagnoseButtonEnable = (IsOnline && ConnectedControllerInstance.Debugging);
        }

        // IDEAS00644520 - Right-Left arrow support to diagnose buttons
        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            base.OnDebugModeChanged(sender, e);
            // Same rule as the online handler, re-evaluated when debug mode toggles.
            IsDiagnoseButtonEnable = (IsOnline && ConnectedControllerInstance.Debugging);
        }

        /// <summary>
        /// An RMD mode change re-runs each base mode handler so that all dependent state, including
        /// toolbar visibility, is recomputed with IsInRmdMode taken into account.
        /// </summary>
        protected override void OnRmdModeChanged(object sender, RmdModeChangedEventArgs args)
        {
            // In RMD mode:
            // a) do not allow any sd card actions
            // b) do not allow edits
            // c) do not allow diagnose
            // d) do not show download/upload/edit/diagnose icons in toolbar (use Show... delegates to eval the RMD mode)

            IsViewEditable = !IsOnline && !IsInRmdMode();
            ControllerIsOnlineChanged(this, EventArgs.Empty);
            OnControllerStateChanged(this, EventArgs.Empty);
            OnDebugModeChanged(this, EventArgs.Empty);
            OnBuildModeChanged(this, EventArgs.Empty);
            OnDownloadingModeChanged(this, EventArgs.Empty);

            // for now, just use existing logic to compute restore/backup enablement
            UpdateSDCardActions();

            // Raised explicitly because the availability setters notify only on an actual value
            // change, and the view must re-query after an RMD switch even when the values are
            // unchanged.
            NotifyPropertyChanged("IsBackupWholeActionAvailable");
            NotifyPropertyChanged("IsRestoreWholeActionAvailable");
        }

        /// <summary>
        /// Removes the handler before base cleanup; the finally makes base.CleanUp run even if the
        /// removal throws. Removing through a new delegate instance still works, because delegate
        /// equality compares target and method.
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                ConfirmAction -= new EventHandler<SDCardActionEventArgs>(ConfirmActionInformation);
            }
            finally
            {
                base.CleanUp();
            }
        }

        #region Properties

        // IDEAS00644520 - Right-Left arrow support to diagnose buttons
        public bool IsDiagnoseButtonEnable
        {
            get
            {
                return isDiagnoseButtonEnable;
            }

            set
            {
                if (value != isDiagnoseButtonEnable)
                {
                    isDiagnoseButtonEnable = value;
                    NotifyPropertyChanged("IsDiagnoseButtonEnable");
                }
            }
        }

        /// <summary>
        /// A replaced status object means module state may differ, so availability and all status
        /// captions are recomputed; LoadMemoryLabel is renotified only while online.
        /// </summary>
        protected override void OnSystemStatusObjectChanged(EventArgs e)
        {
            base.OnSystemStatusObjectChanged(e);
            UpdateSDCardActions();
            RefreshProperties();
            if (IsOnline)
            {
                NotifyPropertyChanged("LoadMemoryLabel");
            }
        }

        /// <summary>
        /// Backup and restore need program mode, so leaving it disables every action and entering
        /// it recomputes them from the module state.
        /// </summary>
        protected override void OnProgramModeChanged(EventArgs e)
        {
            base.OnProgramModeChanged(e);

            if (IsProgramMode)
            {
                UpdateSDCardActions();
            }
            else
            {
                DisableSDCardActions();
            }
        }

        protected override void OnMemoryModuleObjectChanged(EventArgs e)
        {
            base.OnMemoryModuleObjectChanged(e);
            // The status captions read MemoryModule directly, so a new module object only needs
            // renotification.
            RefreshProperties();
        }

        /// <summary>
        /// Sets the offline system status object.
        /// </summary>
        public void SetOfflineSystemStatusObject()
        {
            if (this.DeviceInfoInstance != null)
            {
                // The `as` cast leaves offlineSystemStatus null, rather than throwing, when the
                // found object is not a SystemStatus.
                this.offlineSystemStatus = this.DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_StatusFile, 0xFFFF) as SystemStatus;
            }
        }

        /// <summary>
        /// Update all the visible data objects in the panel while the tab is selected
        /// </summary>
        public virtual void UpdateDataObjects()
        {
            // disable dirty monitoring while refreshing SysStatus
            SetEnableDirtyMonitor(false);

            // Dirty monitoring was switched off just above and is switched back on at the end, so
            // every write made inside, including those through GetMemoryModuleSettings, happens
            // with it disabled.
            if (DeviceInfoInstance != null)
            {
                RefreshMemoryModule();

                /* Refreshing offline systemstatus 
                 * 1. Since UploadingModeChanged is invoked after UpdateDataObjects() the default configuration objects are 
                 *    passed to sdCardInformationUserControl. By this step offline value are in sync.
                 * 2. Too many calls may downgrade the performance. should see any way for optimization if needed.
                 * Ref: ideas id:700481
                 */
                SystemStatus = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_StatusFile, 0xFFFF) as SystemStatus;
                // Offline, both references end up pointing to the same freshly found object;
                // online, offlineSystemStatus keeps the project-side copy and SystemStatus follows
                // the controller.
                if (!IsOnline)
                {
                    this.offlineSystemStatus = this.SystemStatus;
                }
            }

            /* Need to re-arrive at systemstatus object, because the previous one is dirty */
            UpdateSystemStatus(null);
            // The selection is rebuilt from offlineSystemStatus, not SystemStatus: online that is
            // the project copy, offline the same object just found.
            GetMemoryModuleSettings(offlineSystemStatus);
            // Recomputed after the selection is restored, because the warning depends on
            // SelectedLoadMemoryOperation.
            ShowRestoreWarning = SetRestoreWarningVisibility();
            SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// Gets the offline system status object.
        /// </summary>
        public SystemStatus OfflineSystemStatus
        {
            get
            {
                return offlineSystemStatus;
            }
        }

        /// <summary>
        /// True only for controllers reporting IsMicro850, IsMicro870 or IsMicro820, and only while
        /// a load operation other than LoadNothing is selected, so the ethernet option hides when
        /// LoadNothing is chosen.
        /// </summary>
        public bool IsControllerSupportEthernet
        {
            get
            {
                // Micro810 does doesn't support ethernet settings
                return ((DeviceInfoInstance.Controller.IsMicro850() || DeviceInfoInstance.Controller.IsMicro870() || DeviceInfoInstance.Controller.IsMicro820())
                    && (SelectedLoadMemoryOperation != LoadMemoryOperation.LoadNothing));
            }
        }

        /// <summary>
        /// Adds a firmware major revision check against R12_MAJORVERSION on top of
        /// IsControllerSupportEthernet. The revision is read from SuperTDB.Instance, not from
        /// DeviceInfoInstance.
        /// </summary>
        public bool IsAlwaysOverwriteWarningVisible
        {
            get
            {
                // Warning message for Always Overwrite is to be displayed only for versions >= 12 for Micro8xx 
                return (IsControllerSupportEthernet && (SuperTDB.Instance.FWOSRevision.MajorRev >= PPICDConstants.R12_MAJORVERSION));
            }
        }

        /// <summary>
        /// Gets or sets the selected load memory operation.
        /// </summary>
        public LoadMemoryOperation SelectedLoadMemoryOperation
        {
            get
            {
                return _selectedLoadMemoryOperation;
            }

            set
            {
                // The change guard keeps a binding echo of the same value from rewriting the
                // SystemStatus flags.
                if (value != _selectedLoadMemoryOperation)
                {
                    _selectedLoadMemoryOperation = value;
                    OnPropertyChanged("SelectedLoadMemoryOperation");
                    // Both dependent properties read SelectedLoadMemoryOperation, so they are
                    // renotified together with it.
                    OnPropertyChanged("IsControllerSupportEthernet");
                    OnPropertyChanged("IsAlwaysOverwriteWarningVisible");
                    // Pushes the choice into the live SystemStatus flags. This also runs when
                    // GetMemoryModuleSettings sets the property, writing the values just read back
                    // into SystemStatus.
                    SetLoadMemoryModule(SystemStatus);
                }
            }
        }

        /// <summary>
        /// Gets the LoadMemoryOperation values from enumeration.
        /// </summary>
        public IEnumerable<LoadMemoryOperation> LoadMemoryOperationValues
        {
            get
            {
                // Enum.GetValues returns every LoadMemoryOperation member in ascending order of
                // its underlying value, which feeds the selection list.
                return Enum.GetValues(typeof(LoadMemoryOperation)).Cast<LoadMemoryOperation>();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user wants to load ethernet settings from sd card.
        /// </summary>
        public bool LoadEthernetSettings
        {
            get
            {
                // Recomputed from the status object on every read: online from
                // offlineSystemStatus, offline from SystemStatus, inverting
                // IgnoreEthernetSettings. For example, IgnoreEthernetSettings false reads as true.
                _loadEthernetSettings = IsOnline ? (!offlineSystemStatus.IgnoreEthernetSettings) : (!this.SystemStatus.IgnoreEthernetSettings);
                return _loadEthernetSettings;
            }

            set
            {
                // Compares against the value the getter last cached. The setter writes only
                // SystemStatus; the offline copy gets it later through
                // SetOfflineSystemStatusMemoryValues.
                if (value != _loadEthernetSettings)
                {
                    _loadEthernetSettings = value;
                    this.SystemStatus.IgnoreEthernetSettings = !_loadEthernetSettings;
                    OnPropertyChanged("LoadEthernetSettings");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is ethernet settings available.
        /// used to enable/disable load ethernet settings when load always/load on memory error is set as load memory operation
        /// </summary>
        public bool IsEthernetSettingsAvailable
        {
            get
            {
                return _isEthernetSettingsAvailable;
            }

            set
            {
                // Set by SetLoadMemoryModule and GetMemoryModuleSettings: true only for
                // LoadAlways, false for the other two operations.
                if (value != _isEthernetSettingsAvailable)
                {
                    _isEthernetSettingsAvailable = value;
                    OnPropertyChanged("IsEthernetSettingsAvailable");
                }
            }
        }

        public bool SDCardAvailableValue
        {
            // Set by UpdateSDCardActions, true only when a module is present and the controller is
            // online.
            get { return sDCardAvailableValue; }
            set
            {
                if (sDCardAvailableValue != value)
                {
                    sDCardAvailableValue = value;
                    NotifyPropertyChanged("SDCardAvailableValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether include logical value in the sd card.
        /// </summary>
        public bool IncludeLogicalValues
        {
            get
            {
                // Chooses its source the same way as LoadEthernetSettings: the offline copy while
                // online, the live status while offline.
                _includeLogicalValues = IsOnline ? offlineSystemStatus.MMLoadLogicalValue : this.SystemStatus.MMLoadLogicalValue;
                return _includeLogicalValues;
            }

            set
            {
                if (!_includeLogicalValues.Equals(value))
                {
                    _includeLogicalValues = value;
                    // Unlike LoadEthernetSettings, the setter writes both objects, so the offline
                    // copy follows the view immediately.
                    this.SystemStatus.MMLoadLogicalValue = value;
                    this.offlineSystemStatus.MMLoadLogicalValue = value;
                    OnPropertyChanged("IncludeLogicalValues");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is include logical value supported in the current controller.
        /// </summary>
        public bool IsIncludeLogicalValueSupported
        {
            get
            {
                // Requires a controller, a firmware major revision of at least R7_MAJORVERSION,
                // and a controller not reporting IsMicro810. The && short-circuits, so a null
                // controller returns false before its revision is read.
                return DeviceInfoInstance.Controller != null && DeviceInfoInstance.Controller.FWOSRevision.MajorRev >= PPICDConstants.R7_MAJORVERSION && !DeviceInfoInstance.Controller.IsMicro810();
            }
        }

        public string PasswordMismatchValue
        {
            get
            {
                // Returns null when no target version can be derived from the module's program
                // name or there is no SystemStatus. UpdateSDCardActions treats null as no match,
                // which keeps restore disabled.
                if (!(string.IsNullOrEmpty(this.UserProgramTargetVersionValue) || this.SystemStatus == null))
                {
                    // Convert.ToBoolean makes any nonzero value a mismatch: 1 gives the mismatch
                    // text and 0 the match text.
                    if (Convert.ToBoolean(this.SystemStatus.MMPasswordMismatch)/* Since MMPasswordMismatch=0 indicates Match. */)
                    {
                        return SysConsts.MemoryModulePasswordMismatchRangeValue;
                    }
                    else
                    {
                        return SysConsts.MemoryModulePasswordMatchRangeValue;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// This and the next three captions share one pattern: a null MemoryModule or a false flag
        /// shows the disabled text, and only a true flag shows the enabled text.
        /// </summary>
        public string ModeBehaviourValue
        {
            get
            {
                if (MemoryModule != null && MemoryModule.ModeBehavior)
                {
                    return SysConsts.PresentationAndUIEnabledRangeValue;
                }
                else
                {
                    return SysConsts.PresentationAndUIDisabledRangeValue;
                }
            }
        }

        public string FaultOverrideValue
        {
            get
            {
                if (MemoryModule != null && MemoryModule.FaultOverride)
                {
                    return SysConsts.PresentationAndUIEnabledRangeValue;
                }
                else
                {
                    return SysConsts.PresentationAndUIDisabledRangeValue;
                }
            }
        }

        public string LoadAlwaysValue
        {
            get
            {
                // TFS978305 -Fix for code defect on memory module settings
                if (MemoryModule != null && MemoryModule.LoadAlways)
                {
                    return SysConsts.PresentationAndUIEnabledRangeValue;
                }
                else
                {
                    return SysConsts.PresentationAndUIDisabledRangeValue;
                }
            }
        }

        public string LoadAlwaysOnMemoryErrorValue
        {
            get
            {
                if (MemoryModule != null && MemoryModule.LoadOnMemoryError)
                {
                    return SysConsts.PresentationAndUIEnabledRangeValue;
                }
                else
                {
                    return SysConsts.PresentationAndUIDisabledRangeValue;
                }
            }
        }

        public string UserProgramCompatibleValue
        {
            get
            {
                // Empty when no target version is known, so the compatibility text appears only
                // once the module's program name resolves to a product ID.
                if (!string.IsNullOrEmpty(this.UserProgramTargetVersionValue))
                {
                    if (MemoryModule != null && MemoryModule.UserProgramCompatible)
                    {
                        return SysConsts.MemoryModuleIsCompatibleCaption;
                    }
                    else
                    {
                        return SysConsts.MemoryModuleIsNotCompatibleCaption;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public System.Windows.Media.Brush IsUserProgramCompatibleColor
        {
            get
            {
                // RR421715
                if (MemoryModule != null && MemoryModule.UserProgramCompatible)
                {
                    // Default color of Check Box doesn't apply here. So we are putting null here.
                    return null;
                }
                else
                {
                    // A null MemoryModule also falls through to red.
                    return new SolidColorBrush(Colors.Red);
                }
            }
        }

        public string LoadMemoryLabel
        {
            get
            {
                // Reads the live SystemStatus with LoadAlways taking precedence: LoadAlways 1 with
                // MMLoadOnError 1 still gives the LoadAlways name. It returns enum member names,
                // not localized text.
                if (SystemStatus.LoadAlways == 1)
                {
                    return LoadMemoryOperation.LoadAlways.ToString();
                }
                else if (SystemStatus.MMLoadOnError == 1)
                {
                    return LoadMemoryOperation.LoadonmemoryError.ToString();
                }
                else
                {
                    return LoadMemoryOperation.LoadNothing.ToString();
                }
            }
        }

        public string UserProgramTargetVersionValue
        {
            get
            {
                string outputValue = string.Empty;

                if (MemoryModule != null && MemoryModule.UserProgramName != null)
                {
                    // NUL and space characters are trimmed from both ends before the lookup, so
                    // padding around the stored name does not stop a match.
                    char[] trimChars = { '\0', ' ' };
                    CIPProductID productId = SuperTDB.CIPProductIDFromTargetName(MemoryModule.UserProgramName.ToString().Trim(trimChars));
                    // An unrecognised target name yields no product ID, and the caption stays
                    // empty.
                    if (productId != null)
                    {
                        // Only the major revision is shown, as decimal text; for example, revision
                        // 12.x gives "12".
                        outputValue = productId.Revision.MajorRev.ToString();
                    }
                }

                return outputValue;
            }
        }

        /// <summary>
        /// Same lookup as UserProgramTargetVersionValue, returning the product's display name
        /// instead.
        /// </summary>
        public string CatalogIDValue
        {
            get
            {
                string outputValue = string.Empty;

                if (MemoryModule != null && MemoryModule.UserProgramName != null)
                {
                    char[] trimChars = { '\0', ' ' };
                    CIPProductID productId = SuperTDB.CIPProductIDFromTargetName(MemoryModule.UserProgramName.ToString().Trim(trimChars));
                    if (productId != null)
                    {
                        outputValue = productId.DisplayName;
                    }
                }

                return outputValue;
            }
        }

        /// <summary>
        /// This and the caption properties below all format a resource string with GetMemoryType(),
        /// so their wording follows the controller's memory type.
        /// </summary>
        public string MemorySettings
        {
            get
            {
                return string.Format(SysConsts.SettingsLabel, GetMemoryType());
            }
        }

        public string BackupFrom
        {
            get { return string.Format(SysConsts.BackupFromString, GetMemoryType()); }
        }

        public string RestoreTo
        {
            get { return string.Format(SysConsts.RestoreToString, GetMemoryType()); }
        }

        public string RestoreWarning
        {
            get { return string.Format(SysConsts.RestoreOperationMessage, GetMemoryType()); }
        }

        public string MemoryType
        {
            get { return string.Format(SysConsts.MemoryCardProjectInMemoryCaption, GetMemoryType()); }
        }

        public string DiagnoseToolTipMessage
        {
            get
            {
                return string.Format(SysConsts.DiagnoseButtonTextCaption, GetMemoryType());

            }
        }

        public bool ShowRestoreWarning
        {
            get
            {
                return _showRestoreWarning;
            }

            set
            {
                // Notifies on every assignment, even with an unchanged value, unlike the guarded
                // setters.
                this._showRestoreWarning = value;
                this.NotifyPropertyChanged("ShowRestoreWarning");
            }
        }

        #endregion Properties

        /// <summary>
        /// Memories the type of the get.
        /// </summary>
        /// <returns> string value to represent the memory type in different Controller</returns>
        public string GetMemoryType()
        {
            // Checks run in order, so IsMicro810 wins first. The card caption then covers
            // IsMicro820, or any controller with the module configured in the port slot, even an
            // IsMicro830/850/870 one. Any other controller gets an empty string, which the caption
            // properties insert into their format strings.
            if (this.DeviceInfoInstance.Controller.IsMicro810())
            {
                return SysConsts.LCDModuleCaption;
            }
            else if (this.DeviceInfoInstance.Controller.IsMicro820() || IsSdRtcConfigured())
            {
                return SysConsts.DeviceInfoTreeSDCardCaption;
            }
            else if (this.DeviceInfoInstance.Controller.IsMicro830() ||
                    this.DeviceInfoInstance.Controller.IsMicro850() ||
                    this.DeviceInfoInstance.Controller.IsMicro870())
            {
                return SysConsts.ControllerCtrlMemoryModuleCaption;
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks a chain: universal port config, then the module in SdRtcModuleTargetSlot, then the
        /// IO module catalog entries for its module and vendor IDs, then a case-insensitive
        /// comparison of the first entry's catalog name with a fixed catalog name. Any missing link
        /// returns false. It uses DeviceInfo.Instance rather than DeviceInfoInstance.
        /// </summary>
        private bool IsSdRtcConfigured()
        {
            var upConfigInfo = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            if (upConfigInfo == null)
            {
                return false;
            }

            // Only a null entry at slot 0 is treated as no module.
            var upModule = upConfigInfo.Modules[SdRtcModuleTargetSlot];
            if (upModule == null)
            {
                return false;
            }

            var modules = SELDALOR.IOFramework.IOModuleManager.Instance.GetUPIOModules(upModule.ModuleID, upModule.VendorID);
            if (modules == null || !modules.Any())
            {
                return false;
            }

            // Only the first catalog entry returned for the IDs is considered.
            string catalogName = modules.First().CatalogName;
            if (string.IsNullOrWhiteSpace(catalogName))
            {
                return false;
            }

            return catalogName.Equals("2080-SDMEMRTC-SC", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sets the load memory module.
        /// </summary>
        /// <param name="sysStatusobj">The SystemStatus object.</param>
        public void SetLoadMemoryModule(SystemStatus sysStatusobj)
        {
            // Maps the selection onto two flags: LoadAlways gives LoadAlways=1 and
            // MMLoadOnError=0, LoadNothing gives 0 and 0, and LoadonmemoryError gives 0 and 1.
            // Ethernet settings are offered only for LoadAlways.
            if (SelectedLoadMemoryOperation.Equals(LoadMemoryOperation.LoadAlways))
            {
                sysStatusobj.LoadAlways = 1;
                sysStatusobj.MMLoadOnError = 0;
                IsEthernetSettingsAvailable = true;
            }
            else if (SelectedLoadMemoryOperation.Equals(LoadMemoryOperation.LoadNothing))
            {
                sysStatusobj.LoadAlways = 0;
                sysStatusobj.MMLoadOnError = 0;
                IsEthernetSettingsAvailable = false;
            }
            else if (SelectedLoadMemoryOperation.Equals(LoadMemoryOperation.LoadonmemoryError))
            {
                sysStatusobj.LoadAlways = 0;
                sysStatusobj.MMLoadOnError = 1;
                IsEthernetSettingsAvailable = false;
                // Offline, choosing load-on-error turns the load-ethernet option on, and its
                // setter clears IgnoreEthernetSettings in SystemStatus.
                if (!IsOnline)
                {
                    LoadEthernetSettings = true;
                }
            }

            // Then mirrors the flags into offlineSystemStatus when the projects are compatible,
            // and recomputes the restore warning, since both depend on the selection just written.
            SetOfflineSystemStatusMemoryValues();
            ShowRestoreWarning = SetRestoreWarningVisibility();
        }

        /// <summary>
        /// Gets the memory module settings.
        /// </summary>
        /// <param name="sysStatusobj">The SystemStatus object.</param>
        private void GetMemoryModuleSettings(SystemStatus sysStatusobj)
        {
            // null check is needed as it will be called from onsystem status object changed before loading datafile, so here sysstatusobj will be null
            if (sysStatusobj != null)
            {
                // Inverse of SetLoadMemoryModule with the same precedence: LoadAlways 1 wins, then
                // MMLoadOnError 1, otherwise LoadNothing. Setting SelectedLoadMemoryOperation here
                // runs SetLoadMemoryModule, which writes the flags to SystemStatus.
                if (sysStatusobj.LoadAlways == 1)
                {
                    SelectedLoadMemoryOperation = LoadMemoryOperation.LoadAlways;
                    IsEthernetSettingsAvailable = true;
                }
                else if (sysStatusobj.MMLoadOnError == 1)
                {
                    SelectedLoadMemoryOperation = LoadMemoryOperation.LoadonmemoryError;
                    IsEthernetSettingsAvailable = false;

                    //Fix for Fix for WH SDC: Default selection of Check box in Import from SD card window if default setting is LoadOnMemoryError
                    if (!IsOnline)
                    {
                        // Mirrors the offline rule in SetLoadMemoryModule, so a load-on-error
                        // setting read from the object also checks the load-ethernet option.
                        LoadEthernetSettings = true;
                    }
                }
                else
                {
                    SelectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;
                    IsEthernetSettingsAvailable = false;
                }
            }
        }

        /// <summary>
        /// Refreshes properties.
        /// </summary>
        private void RefreshProperties()
        {
            // Only renotifies bindings. The values are computed in the getters, so this must run
            // after MemoryModule or SystemStatus changes.
            NotifyPropertyChanged("SDCardAvailableValue");
            NotifyPropertyChanged("PasswordMismatchValue");
            NotifyPropertyChanged("ModeBehaviourValue");
            NotifyPropertyChanged("FaultOverrideValue");
            NotifyPropertyChanged("LoadAlwaysValue");
            NotifyPropertyChanged("LoadAlwaysOnMemoryErrorValue");
            NotifyPropertyChanged("UserProgramCompatibleValue");
            NotifyPropertyChanged("IsUserProgramCompatibleColor");
            NotifyPropertyChanged("UserProgramTargetVersionValue");
            NotifyPropertyChanged("CatalogIDValue");
            NotifyPropertyChanged("IncludeLogicalValues");
        }

        /// <summary>
        /// Actions the complete information.
        /// </summary>
        /// <param name="actionResult">The action result.</param>
        /// <param name="operation">The operation.</param>
        private void ActionCompleteInformation(int actionResult, string operation)
        {
            string confirmPromptText = string.Empty;
            // Zero means success with an information icon, and any other result is a warning. A
            // failure is worded as caused by uncommitted changes when the connected controller
            // reports such changes, and as a generic failure otherwise. For example, result -1
            // with no uncommitted changes shows the failed text.
            MessageBoxIcon icon = (actionResult == 0) ? MessageBoxIcon.Information : MessageBoxIcon.Warning;

            if (actionResult == 0)
            {
                confirmPromptText = String.Format(SysConsts.MemoryCard_OperationSuccessful, operation);
            }
            else if (ConnectedController.Instance.HaveUncommittedChanges())
            {
                confirmPromptText = String.Format(SysConsts.OperationFailByUncommittedChangeMsg, operation);
            }
            else
            {
                confirmPromptText = String.Format(SysConsts.OperationFailed, operation);
            }

            CCWMessageBox.Show(confirmPromptText, GetMemoryType(), MessageBoxButtons.OK, icon);
        }

        #region Command Operators

        public RelayCommand ShowDiagnosticAction
        {

            get
            {
                // Commands are built lazily on first access and then cached, so bindings always
                // get the same instance.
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

        /// <summary>
        /// Show the diagnose control
        /// </summary>
        public override void ShowDiagnoseControl()
        {
            // Resets the shared static diagnose selection to the USB port with no slot and no
            // module name before the base opens the control.
            CommonDiagnoseFunction.DiagnoseSelectedPortType = DiagnosePortType.UsbPort;
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            CommonDiagnoseFunction.ControllerDiagnosticSelectedModuleName = string.Empty;

            base.ShowDiagnoseControl();
        }

        public RelayCommand BackupWholeAction
        {
            get
            {
                if (backupWholeAction == null)
                {
                    backupWholeAction = new RelayCommand((param) =>
                    {
                        BackupWholeActionCommand();
                    });
                }
                return backupWholeAction;
            }            
        }

        /// <summary>
        /// Backup the memory module using backup whole action
        /// </summary>
        public void BackupWholeActionCommand()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Indication of an error before any attempt to write
            int result = -1;

            CCWViewModelBase.Logger.DebugFormat("Executing BackUpWholeAction.");

            // With the built-in handler subscribed, this shows the Yes/No prompt synchronously.
            // Declining leaves IsOperationAllowed false, and only the cursor change remains.
            OnConfirmAction(0, ActionIdNum.BackupWhole);
            if (IsOperationAllowed)
            {
                // SDC00458813--command timeout issue
                if (IsAsynchronousAction(ActionIdNum.BackupWhole))
                {
                    result = MemoryModule.AsyncBackup(WholeOpInsID);
                }
                else
                {
                    result = MemoryModule.PerformAction(SuperTDBConstants.GUID_Backup);
                }

                // Order: notify subscribers, close the gate, recompute availability, then show the
                // result box.
                OnActionComplete(result, ActionIdNum.BackupWhole);
                IsOperationAllowed = false;
                UpdateSDCardActions();
                ActionCompleteInformation(result, SysConsts.OperationBackup);
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        public ICommand RestoreWholeAction
        {
            get
            {
                if (this.restoreWholeAction == null)
                {
                    this.restoreWholeAction = new RelayCommand((param) =>
                    {
                        RestoreWholeActionCommand();
                    });
                }
                return this.restoreWholeAction;
            }
        }

        /// <summary>
        /// Restore the memory module using restore whole action
        /// </summary>
        public void RestoreWholeActionCommand()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Indication of an error before any attempt to write
            int result = -1;

            CCWViewModelBase.Logger.DebugFormat("Executing RestoreWholeAction.");

            OnConfirmAction(0, ActionIdNum.RestoreWhole);
            if (IsOperationAllowed)
            {
                // BWDC00168189 - restore operation need to invoke suspend scan and resume.
                ConnectedController.Instance.SuspendScan();

                // SDC00458813--command timeout issue
                if (IsAsynchronousAction(ActionIdNum.RestoreWhole))
                {
                    result = MemoryModule.AsyncRestore(WholeOpInsID);
                }
                else
                {
                    result = MemoryModule.PerformAction(SuperTDBConstants.GUID_Restore);
                }

                // Unlike backup, the result box comes before ActionComplete, so the user sees it
                // before OnActionComplete may take the controller offline.
                ActionCompleteInformation(result, SysConsts.OperationRestore);
                // A lost connection is only logged; the flow continues the same way.
                if (!ConnectedController.Instance.IsConnected())
                {
                    CCWViewModelBase.Logger.DebugFormat("Connection lost after restore");
                }
                OnActionComplete(result, ActionIdNum.RestoreWhole);
                IsOperationAllowed = false;
                UpdateSDCardActions();
                // Announces the restored configuration to DeviceInfoInstance; this runs whatever
                // the result of the restore was.
                DeviceInfoInstance.OnConfigurationRestored(new EventArgs());
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        public ICommand BackupFaultLogAction
        {
            get
            {
                if (this.backupFaultLogAction == null)
                {
                    this.backupFaultLogAction = new RelayCommand((param) =>
                    {
                        BackupFaultLogActionCommand();
                    });
                }
                return this.backupFaultLogAction;
            }
        }

        /// <summary>
        /// Backup the memory module using backup fault log action
        /// </summary>
        public void BackupFaultLogActionCommand()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Indication of an error before any attempt to write
            int result = -1;

            CCWViewModelBase.Logger.DebugFormat("Executing BackupFaultLogAction.");

            OnConfirmAction(0, ActionIdNum.BackupFaultLog);
            if (IsOperationAllowed)
            {
                // Fault log operations always use PerformAction, show no result box and do not
                // recompute availability, unlike the whole-card commands.
                result = MemoryModule.PerformAction(SuperTDBConstants.GUID_FaultLog_Backup);
                OnActionComplete(result, ActionIdNum.BackupFaultLog);
                IsOperationAllowed = false;
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        public ICommand RestoreFaultLogAction
        {
            get
            {
                if (this.restoreFaultLogAction == null)
                {
                    this.restoreFaultLogAction = new RelayCommand((param) =>
                    {
                        RestoreFaultLogActionCommand();
                    });
                }
                return this.restoreFaultLogAction;
            }

        }

        /// <summary>
        /// Restore the memory module using restore fault log action
        /// </summary>
        public void RestoreFaultLogActionCommand()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Indication of an error before any attempt to write
            int result = -1;

            CCWViewModelBase.Logger.DebugFormat("Executing RestoreFaultLogAction.");

            OnConfirmAction(0, ActionIdNum.RestoreFaultLog);
            if (IsOperationAllowed)
            {
                // Same shape as the fault log backup, using the fault log restore object GUID.
                result = MemoryModule.PerformAction(SuperTDBConstants.GUID_FaultLog_Restore);
                OnActionComplete(result, ActionIdNum.RestoreFaultLog);
                IsOperationAllowed = false;
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        #endregion Command Operators

        /// <summary>
        /// Determines whether action is Asynchronous based actionID
        /// </summary>
        private bool IsAsynchronousAction(ActionIdNum actionID)
        {
            // Decides by the firmware major revision of the DeviceInfo.Instance controller: 5 or
            // lower returns false, 6 or higher returns true.
            bool retVal = false;
            if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev >= 6)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Memory card status message
        /// </summary>
        public string MemoryCardStatusMessage
        {
            get
            {
                return memoryCardStatusMessage;
            }

            set
            {
                if (value != memoryCardStatusMessage)
                {
                    memoryCardStatusMessage = value;
                    NotifyPropertyChanged("MemoryCardStatusMessage");
                }
            }
        }

        /// <summary>
        /// unified status message for backup & restore
        /// </summary>
        public string MemoryModuleStatusMessage
        {
            get
            {
                // Priority: empty while offline, then module absent, then fault, then not in
                // program mode; the result is empty only when all checks pass.
                if (!this.IsOnline)
                {
                    return string.Empty;
                }

                if (!this.IsMemoryCardPresent)
                {
                    return SysConsts.MemoryModuleNotPresentInformationMessage;
                }

                if (this.IsFaulted)
                {
                    return SysConsts.MemoryModuleBackupRestoreFaultMessage;
                }
                else if (!this.IsProgramMode)
                {
                    return SysConsts.MemoryModuleBackupRestoreProgramModeMessage;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool IsOperationAllowed
        {
            // Raises no change notification; the commands read it directly right after raising
            // ConfirmAction.
            set
            {
                this.isOperationAllowed = value;
            }
            get
            {
                return this.isOperationAllowed;
            }
        }

        public bool IsBackupWholeActionAvailable
        {
            get
            {
                return this.m_IsBackupWholeActionAvailable;
            }
            set
            {
                // Notifies only on a real change, which is why OnRmdModeChanged renotifies this
                // property explicitly.
                if (value != m_IsBackupWholeActionAvailable)
                {
                    this.m_IsBackupWholeActionAvailable = value;
                    NotifyPropertyChanged("IsBackupWholeActionAvailable");
                }
            }
        }

        public bool IsRestoreWholeActionAvailable
        {
            get
            {
                return this.m_IsRestoreWholeActionAvailable;
            }
            set
            {
                if (value != m_IsRestoreWholeActionAvailable)
                {
                    this.m_IsRestoreWholeActionAvailable = value;
                    NotifyPropertyChanged("IsRestoreWholeActionAvailable");
                }
            }
        }

        public bool ShowRestoreInformation
        {
            get
            {
                return this.showRestoreInformation;
            }
            set
            {
                // Notifies on every assignment, so each UpdateSDCardActions call renotifies it.
                this.showRestoreInformation = value;
                NotifyPropertyChanged("ShowRestoreInformation");
            }
        }

        public bool IsRestoreFaultLogActionAvailable
        {
            get
            {
                return this.m_IsRestoreFaultLogActionAvailable;
            }
            set
            {
                if (value != m_IsRestoreFaultLogActionAvailable)
                {
                    this.m_IsRestoreFaultLogActionAvailable = value;
                    NotifyPropertyChanged("IsRestoreFaultLogActionAvailable");
                }
            }
        }

        public bool IsBackupFaultLogActionAvailable
        {
            get

            {
                return this.m_IsBackupFaultLogActionAvailable;
            }
            set
            {
                if (value != m_IsBackupFaultLogActionAvailable)
                {
                    this.m_IsBackupFaultLogActionAvailable = value;
                    NotifyPropertyChanged("IsBackupFaultLogActionAvailable");
                }
            }
        }

        /// <summary>
        /// True only when LoadAlways is selected, an identity object exists, SuperTDB reports
        /// IsMicro820, and the assigned name differs from the Micro820 constant. An assigned name
        /// equal to that constant in any letter case gives false.
        /// </summary>
        private bool SetRestoreWarningVisibility()
        {
            bool retVal = false;
            if (SelectedLoadMemoryOperation.Equals(LoadMemoryOperation.LoadAlways))
            {
                IdentityObject identity  = DeviceInfoInstance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
                if (identity != null && SuperTDB.Instance.IsMicro820)
                {
                    retVal = !identity.Assigned_Name.Equals(Micro820, StringComparison.OrdinalIgnoreCase) ? true : false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Update the enability of Backup/Restore of memory module
        /// </summary>
        public void UpdateSDCardActions()
        {
            // Does nothing when MemoryModule is null, leaving earlier flags and messages in place.
            if (this.MemoryModule != null)
            {
                bool uProgCompatible = this.MemoryModule.UserProgramCompatible;
                bool sdPresent = this.MemoryModule.MemoryModulePresent;
                bool isNotFaulted = !this.IsFaulted;
                // A password match needs a known target version and a SystemStatus; otherwise
                // PasswordMismatchValue is null and restore stays disabled.
                bool isPasswordMatch = (this.PasswordMismatchValue != null && this.PasswordMismatchValue.Equals(SysConsts.MemoryModulePasswordMatchRangeValue));

                // RestoreWhole
                IsRestoreWholeActionAvailable = sdPresent && this.IsOnline && uProgCompatible && isNotFaulted && IsInProgMode && isPasswordMatch && !IsInRmdMode();

                // Shown online in program mode when restore is unavailable for a reason other than
                // a fault or RMD mode, such as no card, an incompatible program or a password
                // mismatch.
                ShowRestoreInformation = this.IsOnline && this.IsProgramMode && !IsRestoreWholeActionAvailable && !IsFaulted && !IsInRmdMode();
                // BackupWhole
                IsBackupWholeActionAvailable = sdPresent && this.IsOnline && isNotFaulted && IsInProgMode && !IsInRmdMode();

                // Needs only a present module and an online controller. The backup flag above also
                // skips the compatibility and password checks that restore requires.
                SDCardAvailableValue = sdPresent && this.IsOnline;

                MemoryCardStatusMessage = GetMemoryCardStatusMessage();
                // MemoryModuleStatusMessage has no setter, so it is renotified explicitly.
                NotifyPropertyChanged("MemoryModuleStatusMessage");
            }
        }  

        /// <summary>
        /// Obtains memory card status message based on the memory module state
        /// </summary>
        private string GetMemoryCardStatusMessage()
        {
            // Set before controller gets offline. MemoryModule needs to be called
            if (!this.IsOnline)
            {
                return string.Empty;
            }

            // A null MemoryModule counts as not present here, although UpdateSDCardActions returns
            // early in that case and never reaches this.
            if (MemoryModule == null || !MemoryModule.MemoryModulePresent)
            {
                return SysConsts.MemoryCardNotPresentInformationMessage;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Disable the Backup/Restore of memory module
        /// </summary>
        void DisableSDCardActions()
        {
            // ShowRestoreInformation, SDCardAvailableValue and MemoryCardStatusMessage are left
            // untouched.
            IsRestoreWholeActionAvailable = false;
            IsBackupWholeActionAvailable = false;
            IsRestoreFaultLogActionAvailable = false;
            IsBackupFaultLogActionAvailable = false;
            NotifyPropertyChanged("MemoryModuleStatusMessage");
        }

        /// <summary>
        /// Does this Sd card MemoryModule go offline on restore action.
        /// </summary>
        private bool DoesGoOffline()
        {
            // Checks the TCP/IP, DF1 and USB link objects in that order and returns true as soon
            // as one matches the current link type. No DeviceInfoInstance, or no match, returns
            // false.
            if (this.DeviceInfoInstance != null)
            {
                ICIPConfigObject cipLinkObject = this.DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_TCPIP, 0xFFFF);

                if (cipLinkObject != null)
                {
                    if (this.DeviceInfoInstance.IsCurrentLinkType(cipLinkObject.GetTypeInfo()))
                    {
                        return true;
                    }
                }

                cipLinkObject = this.DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_DF1, 0xFFFF);

                if (cipLinkObject != null)
                {
                    if (this.DeviceInfoInstance.IsCurrentLinkType(cipLinkObject.GetTypeInfo()))
                    {
                        return true;
                    }
                }

                cipLinkObject = this.DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_USB, 0xFFFF);

                if (cipLinkObject != null)
                {
                    if (this.DeviceInfoInstance.IsCurrentLinkType(cipLinkObject.GetTypeInfo()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the memory offline SystemStatus attribute values paralley, as these attributes needs to persist once user toggles between online/offline mode
        /// </summary>
        private void SetOfflineSystemStatusMemoryValues()
        {
            // Copies five memory fields from the live SystemStatus. It is skipped when there is no
            // offline object or when, online, the project's target revision differs from the
            // controller's.
            if (this.offlineSystemStatus != null && AreProjectsCompatible())
            {
                this.offlineSystemStatus.LoadAlways = SystemStatus.LoadAlways;
                this.offlineSystemStatus.MMLoadOnError = SystemStatus.MMLoadOnError;
                this.offlineSystemStatus.MMPasswordMismatch = SystemStatus.MMPasswordMismatch;
                this.offlineSystemStatus.IgnoreEthernetSettings = SystemStatus.IgnoreEthernetSettings;
                this.offlineSystemStatus.MMLoadLogicalValue = SystemStatus.MMLoadLogicalValue;
                // Both properties read offlineSystemStatus while online, so they are renotified
                // after the copy.
                NotifyPropertyChanged("IncludeLogicalValues");
                NotifyPropertyChanged("LoadEthernetSettings");
            }
        }

        /// <summary>
        /// check whether the current controller version is equal to the target controller version
        /// </summary>
        private bool AreProjectsCompatible()
        {
            // Offline always counts as compatible. Online, the project's revision text from the
            // target name must equal the controller's major revision as decimal text; for example,
            // "12" matches major revision 12.
            if (!IsOnline)
            {
                return true;
            }

            bool retVal = false;
            string targetVersion = GetProjectControllerVersion(CCWCommsUtility.GetIXLTargetName());
            // Without a device or controller the result stays false, so online copying is skipped.
            if (DeviceInfoInstance != null && DeviceInfoInstance.Controller != null)
            {
                retVal = targetVersion.Equals(DeviceInfoInstance.Controller.FWOSRevision.MajorRev.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// return controller revision from given targetname
        /// </summary>
        /// <param name="TargetName">controller targetname</param>
        /// <returns>controller revision</returns>
        public string GetProjectControllerVersion(string TargetName)
        {
            // A null or empty target name returns the NotAvailableContent resource text instead of
            // a revision.
            if (!string.IsNullOrEmpty(TargetName))
            {
                return Micro800FirmwareUtility.GetProjectRevisionFromTargetName(TargetName).ToString();
            }

            return PresentationAndUIRes.NotAvailableContent;
        }

        protected virtual void OnActionComplete(int actionResult, ActionIdNum actionID)
        {
            // Copying the delegate to a local before the null check means an unsubscription
            // between the check and the call cannot null it. ActionDescription is always empty for
            // completion events.
            EventHandler<SDCardActionEventArgs> completeAction = ActionComplete;
            if (completeAction != null)
            {
                completeAction(this, new SDCardActionEventArgs() { ActionResult = actionResult, ActionDescription = string.Empty });
            }

            // Micro800zero BWDC00178970
            if (actionID == ActionIdNum.RestoreWhole && DoesGoOffline())
            {
                // After a whole restore, the controller is taken offline when the current link is
                // TCP/IP, DF1 or USB, whether or not the restore succeeded.
                ConnectedControllerInstance.GoOffline();
            }
        }

        protected virtual void OnConfirmAction(int actionResult, ActionIdNum actionID)
        {
            // With no subscribers nothing is raised and IsOperationAllowed keeps its value, which
            // is false after construction and after every allowed run, so the command is skipped.
            EventHandler<SDCardActionEventArgs> completeAction = ConfirmAction;
            if (completeAction != null)
            {
                string description = string.Empty;

                // RestoreWhole uses the disconnection wording. An action without a case keeps an
                // empty description, which the built-in handler turns into a not-supported
                // message.
                if (actionID == ActionIdNum.BackupWhole)
                {
                    description = string.Format(SysConsts.SDCardMemBackupWholeConfirmationMessage, GetMemoryType());
                }
                else if (actionID == ActionIdNum.BackupFaultLog)
                {
                    description = string.Format(SysConsts.SDCardMemBackupFaultLogConfirmationMessage, GetMemoryType());
                }
                else if (actionID == ActionIdNum.RestoreWhole)
                {
                    description = string.Format(SysConsts.SDCardMemRestoreWholeDisconnectionMessage, GetMemoryType());
                }
                else if (actionID == ActionIdNum.RestoreFaultLog)
                {
                    description = string.Format(SysConsts.SDCardMemRestoreFaultLogConfirmationMessage, GetMemoryType());
                }
                else if (actionID == ActionIdNum.RestorePartial)
                {
                    description = string.Format(SysConsts.SDCardMemRestorePartialConfirmationMessage, GetMemoryType());
                }

                completeAction(this, new SDCardActionEventArgs() { ActionResult = actionResult, ActionDescription = description });
            }
        }

        private void ConfirmActionInformation(Object sender, SDCardActionEventArgs e)
        {
            string confirmPromptText = e.ActionDescription;
            System.Windows.Forms.DialogResult promtResult;
            if (!string.IsNullOrEmpty(confirmPromptText))
            {
                // The title is the memory type caption, so the prompt names the card, module or
                // display the controller uses.
                promtResult = UserMessageBox.Show(confirmPromptText, GetMemoryType(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            else
            {
                promtResult = UserMessageBox.Show(SysConsts.ControllerCtrlOperationNotSupportedMessage, GetMemoryType(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // Only Yes opens the gate. The OK-only not-supported box can never return Yes, so an
            // empty description always cancels the operation.
            if (promtResult == System.Windows.Forms.DialogResult.Yes)
            {
                this.IsOperationAllowed = true;
            }
            else
            {
                this.IsOperationAllowed = false;
            }
        }

        /// <summary>
        /// Payload for both events. ConfirmAction always carries result 0 with prompt text;
        /// ActionComplete carries the memory module's return code, where 0 is treated as success,
        /// with an empty description.
        /// </summary>
        public class SDCardActionEventArgs : EventArgs
        {
            public int ActionResult { get; set; }
            public string ActionDescription { get; set; }
        }
    }
}
