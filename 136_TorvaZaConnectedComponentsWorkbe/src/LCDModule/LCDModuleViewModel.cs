/*
 * Binds the LCD module page of the device configuration to the LCDObject found in device info
 * (presence, pushbutton read, backlight mode and time, contrast) and offers backup and restore of
 * the memory module through the LCD. Status strings and action availability come from the memory
 * module and system status objects held by the SystemStatusUpdater base, and are refreshed when
 * those objects, program mode or upload state change. The load-memory selection lives in an
 * SDCardViewModel that SetMemoryCardViewModel must supply before SelectedLoadMemoryOperation is
 * read, and whose changes are echoed here. Presence is kept in step with the shared LCDPresenter
 * through a ValueChanged handler that UpdateDataObjects attaches and CleanUp removes. Backup and
 * restore ask for confirmation, choose asynchronous or synchronous calls by firmware major
 * revision, and report the result in a message box.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.LCDModule
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using InfoModelBase;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using SELDALOR.CCWShellUtilities;
    using SELDALOR.CommsUtility;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.UI.Framework;
    using System.Windows.Forms;

    /// <summary>
    /// View Model for LCD Module
    /// </summary>
    public class LCDModuleViewModel : SystemStatusUpdater
    {
        /// <summary>
        /// Instance id passed to MemoryModule.AsyncBackup and AsyncRestore when the firmware
        /// revision selects asynchronous mode.
        /// </summary>
        public const ushort WholeOpInsID = 0x145;

        /// <summary>
        /// This is the lower limit of the SDK contrast value that need to be multiplied first before
        /// converting it to percentage
        /// </summary>
        private const int ContrastLowerLimit = 15;

        /// <summary>
        /// This is the upper limit of the SDK contrast value that need to be multiplied first before
        /// converting it to percentage
        /// </summary>
        private const int ContrastUpperLimit = 35;

        /// <summary>
        /// Default value for contrast
        /// </summary>
        private const int ContrastDefaultValue = 50;

        /// <summary>
        /// Default value for backlight
        /// </summary>
        private const int BacklightDefaultValue = 30;

        // Local variable used to store backlight mode
        private BacklightMode _selectedBacklightMode = BacklightMode.Interval;

        /// <summary>
        /// Bindable flag that is true only while the backlight mode is Interval; set both by the
        /// SelectedBacklightMode setter and by UpdateSelectedBacklightMode.
        /// </summary>
        private bool _isTimeIntervalSelected;

        /// <summary>
        /// Local copy only: the getter of SelectedLoadMemoryOperation overwrites it from
        /// SDCardViewModel on every read, so the SD card view model holds the value that counts.
        /// </summary>
        private LoadMemoryOperation _selectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;

        /// <summary>
        /// This command field and the three after it are created on first access by their property
        /// getters and then reused.
        /// </summary>
        private RelayCommand showDiagnosticAction;

        private RelayCommand backupcmd;

        private RelayCommand restorecmd;

        private RelayCommand showLCDVariable;

        /// <summary>
        /// These three flags are recomputed together in UpdateActionAvailability and are only set
        /// from there.
        /// </summary>
        private bool isBackupActionAvailable;

        private bool isRestoreActionAvailable;

        private bool showRestoreInformation;

        /// <summary>
        /// Stays null when FindObject returns nothing or a non-LCDObject; LCDModuleAdded and
        /// PushKeyButtonReadEnable read null as absent and enabled.
        /// </summary>
        private LCDObject LCDObject;

        /// <summary>
        /// Assigned only through SetMemoryCardViewModel.
        /// </summary>
        private SDCardViewModel _sdCardViewModel;

        /// <summary>
        /// Initializes a new instance of the LCDModuleViewModel class.
        /// </summary>
        public LCDModuleViewModel()
        {
            // This constructor looks up no data objects, so LCDObject stays null until
            // UpdateDataObjects runs.
            SetEnableDirtyMonitor(true);
        }

        public LCDModuleViewModel(IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController)
            :base(deviceInfo,connectedController)
        {
            // The as-casts leave LCDObject and SystemStatus null when the device info holds no
            // objects of those types.
            LCDObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_LCDOBJ, 0xffff) as LCDObject;
            SystemStatus = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_StatusFile, 0xffff) as SystemStatus;
        }

        public SDCardViewModel SDCardViewModel
        {
            get { return _sdCardViewModel; }
            private set { _sdCardViewModel = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the LCD module added.
        /// </summary>
        public bool LCDModuleAdded
        {
            get
            {
                // A missing LCD object counts as no module added.
                return (LCDObject != null && LCDObject.LCDPresent);
            }

            set
            {
                // Acting only on a real change keeps the presenter from being told the same
                // presence value twice.
                if (!LCDObject.LCDPresent.Equals(value))
                {
                    LCDObject.LCDPresent = value;
                    // Hands the new presence to the shared LCDPresenter as an IsLCDPresentProp
                    // value, the same property Presenter_ValueChanged filters for.
                    LCDPresenter.Instance.ChangeValue(new IdentifiedValue(LCDPresenter.Instance.IsLCDPresentProp, value), null);

                    // Notify dependent properties
                    OnPropertyChanged("LCDModuleAdded");

                    // Reset all features that depend on the presence of the LCD.
                    if (!value)
                    {
                        // Goes through the setter, so LoadNothing is also written into
                        // SDCardViewModel.
                        SelectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;
                        PushKeyButtonReadEnable = true;

                        //Remove all LCD variables from the UI for FWOS 7 projects.
                        if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev >= PPICDConstants.MICRO810_R7_MAJORVERSION)
                        {
                            // Only firmware at or above the R7 major revision carries LCD
                            // variables, so older projects have none to remove.
                            LCDModuleValidator.RemoveAllLCDVariables();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the pushbutton read enable is enabled
        /// </summary>
        public bool PushKeyButtonReadEnable
        {
            get
            {
                // With no LCD object the pushbutton read is reported as enabled; otherwise
                // PPICDConstants decides from the raw PButtonActive value.
                return (LCDObject == null)
                    || PPICDConstants.IsLCDPushButtonKeyReadEnable(LCDObject.PButtonActive);
            }

            set
            {
                // Convert.ToUInt16 maps true to 1 and false to 0.
                LCDObject.PButtonActive = Convert.ToUInt16(value);
                OnPropertyChanged("PushKeyButtonReadEnable");
            }
        }

        public string ModuleStatusMessage
        {
            get
            {
                // Online with an LCD object only: LCD configured but no memory card gives
                // NotPresent, card present but LCD not configured gives NotAttached, and both or
                // neither give an empty string.
                if (IsOnline && LCDObject != null)
                {
                    if (LCDObject.LCDPresent && !IsMemoryCardPresent)
                    {
                        return ControllerStatusRes.LCDModuleNotPresent;
                    }
                    else if (!LCDObject.LCDPresent && IsMemoryCardPresent)
                    {
                        return ControllerStatusRes.LCDModuleIsNotAttached;
                    }
                }

                return string.Empty;
            }
        }

        public string CatalogIDValue
        {
            get
            {
                string retVal = string.Empty;

                // Empty when no LCD is added, the user program name is null, or the lookup finds
                // no product.
                if (LCDModuleAdded && MemoryModule.UserProgramName != null)
                {
                    // Leading and trailing NUL and space characters are trimmed from the stored
                    // program name before it is used as a target name.
                    char[] str = new char[2] { '\0', ' ' };

                    // Retrieve the catalog number/ProductID of the user program
                    CIPProductID prodIDCodes = SuperTDB.CIPProductIDFromTargetName(MemoryModule.UserProgramName.ToString().Trim(str));
                    if (prodIDCodes != null)
                    {
                        // Retrieve the display name of the product
                        retVal = prodIDCodes.DisplayName;
                    }
                }

                return retVal;
            }
        }

        public string UserProgramTargetVersionValue
        {
            get
            {
                // Holds the major revision of the user program's product as text, or stays empty;
                // UserProgramCompatibleValue and PasswordMismatchValue treat empty as no
                // recognised user program.
                string retVal = string.Empty;

                // If user program name is not empty
                if (LCDModuleAdded && MemoryModule.UserProgramName != null)
                {
                    char[] str = new char[2] { '\0', ' ' };

                    // Retrieve the catalog number/ProductID of the user program
                    CIPProductID prodIDCodes = SuperTDB.CIPProductIDFromTargetName(MemoryModule.UserProgramName.ToString().Trim(str));
                    if (prodIDCodes != null)
                    {
                        // Retrieve the 'compatible' version, if any
                        retVal = prodIDCodes.Revision.MajorRev.ToString();
                    }
                }

                return retVal;
            }
        }

        public string UserProgramCompatibleValue
        {
            get
            {
                // Without an LCD or a recognised user program no compatibility caption is shown.
                if (LCDModuleAdded && !string.IsNullOrEmpty(UserProgramTargetVersionValue))
                {
                    if (MemoryModule.UserProgramCompatible)
                    {
                        return PresentationAndUIRes.MemoryModuleIsCompatibleCaption;
                    }
                    else
                    {
                        return PresentationAndUIRes.MemoryModuleIsNotCompatibleCaption;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string PasswordMismatchValue
        {
            get
            {
                // Returns null rather than empty when not applicable; UpdateActionAvailability
                // reads null as no password match, which keeps restore unavailable.
                if (LCDModuleAdded && !string.IsNullOrEmpty(UserProgramTargetVersionValue) && SystemStatus != null)
                {
                    // Any true or nonzero mismatch value selects the mismatch caption.
                    if (Convert.ToBoolean(SystemStatus.MMPasswordMismatch))
                    {
                        return PresentationAndUIRes.MemoryModulePasswordMismatchRangeValue;
                    }
                    else
                    {
                        return PresentationAndUIRes.MemoryModulePasswordMatchRangeValue;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// FWOS 6 controllers don't support any kind of reading or writing from LCD, so
        /// the UI should not show the actions to be used to read or write LCD variables.
        /// </summary>
        public bool LCDVariableActionVisible
        {
            get
            {
                // Uses the same R7 major revision threshold as IsAsynchronousMode and the variable
                // removal in LCDModuleAdded.
                return DeviceInfoInstance.Controller.FWOSRevision.MajorRev >= PPICDConstants.MICRO810_R7_MAJORVERSION;
            }
        }

        /// <summary>
        /// LCD Variable Read/Write actions can only be performed when device is not online.
        /// </summary>
        public bool LCDVariableActionEnable
        {
            get
            {
                return !IsOnline;
            }
        }

        /// <summary>
        /// These three setters raise their notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsBackupActionAvailable
        {
            get
            {
                return isBackupActionAvailable;
            }

            set
            {
                isBackupActionAvailable = value;
                NotifyPropertyChanged("IsBackupActionAvailable");
            }
        }

        public bool IsRestoreActionAvailable
        {
            get
            {
                return isRestoreActionAvailable;
            }

            set
            {
                isRestoreActionAvailable = value;
                NotifyPropertyChanged("IsRestoreActionAvailable");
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
                this.showRestoreInformation = value;
                NotifyPropertyChanged("ShowRestoreInformation");
            }
        }

        /// <summary>
        /// This caption and the next three fill the LCD module caption into shared memory-card
        /// resource templates.
        /// </summary>
        public string MemorySettings
        {
            get
            {
                return string.Format(PresentationAndUIRes.SettingsLabel, PresentationAndUIRes.LCDModuleCaption);
            }
        }

        public string BackupFrom
        {
            get
            {
                return string.Format(PresentationAndUIRes.BackupFromString, PresentationAndUIRes.LCDModuleCaption);
            }
        }

        public string RestoreTo
        {
            get
            {
                return string.Format(PresentationAndUIRes.RestoreToString, PresentationAndUIRes.LCDModuleCaption);
            }
        }

        public string RestoreWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.RestoreOperationMessage, PresentationAndUIRes.LCDModuleCaption);
            }
        }

        /// <summary>
        /// Returns true if memory module is present, otherwise false.
        /// </summary>
        public bool IsLCDModulePresent
        {
            // Reports memory card presence from the base, not whether the LCD is configured.
            get
            {
                return IsMemoryCardPresent;
            }
        }

        public bool IsTimeIntervalSelected
        {
            get
            {
                return _isTimeIntervalSelected;
            }

            set
            {
                // Notifies only on an actual change.
                if (!value.Equals(_isTimeIntervalSelected))
                {
                    _isTimeIntervalSelected = value;
                    NotifyPropertyChanged("IsTimeIntervalSelected");
                }
            }
        }

        public IEnumerable<LoadMemoryOperation> LoadMemoryOperationValues
        {
            get
            {
                // Lists every enum value for binding, in ascending order of the underlying values.
                return Enum.GetValues(typeof(LoadMemoryOperation)).Cast<LoadMemoryOperation>();
            }
        }

        public IEnumerable<BacklightMode> BacklightModeValues
        {
            get
            {
                return Enum.GetValues(typeof(BacklightMode)).Cast<BacklightMode>();
            }
        }

        /// <summary>
        /// Gets or sets the currently selected Backlight Mode.
        /// </summary>
        public BacklightMode SelectedBacklightMode
        {
            get
            {
                return _selectedBacklightMode;
            }

            set
            {
                // The backing field is updated even when SetBacklightMode finds no LCD object and
                // writes nothing.
                if (value != _selectedBacklightMode)
                {
                    _selectedBacklightMode = value;
                    SetBacklightMode(value);

                    // Check if time interval value is selected
                    IsTimeIntervalSelected = value.Equals(BacklightMode.Interval);

                    OnPropertyChanged("SelectedBacklightMode");
                }
            }
        }

        public LoadMemoryOperation SelectedLoadMemoryOperation
        {
            get
            {
                // This getter has side effects: without an LCD it forces the SD card selection to
                // LoadNothing, and it needs SDCardViewModel to be set.
                if (!LCDModuleAdded)
                {
                    SDCardViewModel.SelectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;
                }

                _selectedLoadMemoryOperation = SDCardViewModel.SelectedLoadMemoryOperation;
                return _selectedLoadMemoryOperation;
            }

            set
            {
                // Compares against the cached field; if SDCardViewModel raises its own change for
                // this property, OnViewModelPropertyChanged raises it here again.
                if (value != _selectedLoadMemoryOperation)
                {
                    _selectedLoadMemoryOperation = value;
                    SDCardViewModel.SelectedLoadMemoryOperation = _selectedLoadMemoryOperation;

                    // inform those interested in changes in the selection
                    OnPropertyChanged("SelectedLoadMemoryOperation");
                }
            }
        }

        public string DiagnoseToolTipMessage
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnoseButtonTextCaption, PresentationAndUIRes.LCDModuleCaption);
            }
        }

        public ushort BacklightTime
        {
            get
            {
                // Raw BKTM value; its range check is done by GetValidationError through
                // LCDModuleValidator.
                return LCDObject.BKTM;
            }

            set
            {
                if (value != LCDObject.BKTM)
                {
                    LCDObject.BKTM = value;
                    OnPropertyChanged("BacklightTime");
                }
            }
        }

        public ushort Contrast
        {
            get
            {
                // Shows the raw CNST value as a percentage, for example raw 25 reads as 50.
                return ComputeContrastIntoPercentage(LCDObject.CNST);
            }

            set
            {
                // Change detection runs in raw units, so 51 and 52 both convert to raw 25 (25.2
                // and 25.4 truncated) and switching between them writes and notifies nothing.
                ushort convertedContrast = ComputeContrastIntoActualRange(value);
                if (LCDObject.CNST != convertedContrast)
                {
                    LCDObject.CNST = Convert.ToUInt16(convertedContrast);
                    OnPropertyChanged("Contrast");
                }
            }
        }
		
        public RelayCommand ShowDiagnosticAction
        {
            get
            {
                if (showDiagnosticAction == null)
                {
                    // Runs this class's ShowDiagnoseControl override, which sets the memory module
                    // diagnose selection first.
                    showDiagnosticAction = new RelayCommand(param => 
                    { 
                        ShowDiagnoseControl();
                    });
                }

                return showDiagnosticAction;
            }
        }

        public System.Windows.Input.ICommand BackupCommand
        {
            get
            {
                if (backupcmd == null)
                {
                    backupcmd = new RelayCommand(param =>
                    {
                        // The int returned by execBackupAction is discarded by the command.
                        this.execBackupAction();
                    });
                }

                return backupcmd;
            }
        }

        public System.Windows.Input.ICommand RestoreCommand
        {
            get
            {
                if (restorecmd == null)
                {
                    restorecmd = new RelayCommand(param =>
                    {
                        this.execRestoreAction();
                    });
                }

                return restorecmd;
            }
        }

        public RelayCommand ShowLCDVariable
        {
            get
            {
                if (showLCDVariable == null)
                {
                    showLCDVariable = new RelayCommand(                    
                        param =>                        
                            {
                                execShowLCDVariable();
                            });
                }

                return showLCDVariable;
            }
        }

    protected override void OnMemoryModuleObjectChanged (EventArgs e)
    {
      base.OnMemoryModuleObjectChanged (e);
      // A new memory module object changes the status strings and the action availability derived
      // from it.
      RefreshProperties ();
    }

    protected override void OnSystemStatusObjectChanged (EventArgs e)
    {
      base.OnSystemStatusObjectChanged (e);
      RefreshProperties ();
    }

    protected override void OnProgramModeChanged (EventArgs e)
    {
      base.OnProgramModeChanged (e);
      // Program mode only affects which actions are available, not the displayed strings.
      UpdateActionAvailability ();
    }

    protected override void OnUploadingModeChanged (object sender, EventArgs e)
    {
      base.OnUploadingModeChanged (sender, e);
      // Refreshes once an upload has finished while still online, when new device data has been
      // read.
      if (IsOnline && IsUploadingFinished)
      {
        this.RefreshProperties ();
      }
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the load operation is forwarded, so bindings here re-read
            // SelectedLoadMemoryOperation from the SD card view model.
            if (e.PropertyName.Equals("SelectedLoadMemoryOperation"))
            {
                this.OnPropertyChanged(e.PropertyName);
            }
        }

        private ushort ComputeContrastIntoPercentage(ushort actualContrast)
        {
            // Maps raw 15..35 onto 0..100 with float division, truncated by the cast: raw 15 gives
            // 0, 25 gives 50, 35 gives 100, 21 gives 30.
            return (ushort)(((actualContrast - ContrastLowerLimit) / (float)(ContrastUpperLimit - ContrastLowerLimit)) * 100);
        }

        private ushort ComputeContrastIntoActualRange(int contrast)
        {            
            // Inverse of the percentage mapping, truncated after adding the lower limit: 0 gives
            // 15, 50 gives 25, 100 gives 35, 33 gives 21.6 and so 21, which reads back as 30.
            return (ushort)((contrast * (ContrastUpperLimit - ContrastLowerLimit)) / (double)100 + ContrastLowerLimit);
        }        

        /// <summary>
        /// Sets the backlight mode.
        /// </summary>
        /// <param name="value"> Backlight mode</param>
        private void SetBacklightMode(BacklightMode value)
        {
            // Without an LCD object no control bits are written.
            if (LCDObject == null)
            {
                return;
            }

            // AlwaysOn sets both bits, Interval sets BACKON and clears BACKTIME, and AlwaysOff
            // clears only BACKON.
            if (value.Equals(BacklightMode.AlwaysOn))
            {
                LCDObject.Control.BACKON = true;
                LCDObject.Control.BACKTIME = true;                
            }
            else if (value.Equals(BacklightMode.AlwaysOff))
            {
                // BACKTIME is left as it was; UpdateSelectedBacklightMode ignores it whenever
                // BACKON is clear.
                LCDObject.Control.BACKON = false;
            }
            else if (value.Equals(BacklightMode.Interval))
            {
                LCDObject.Control.BACKON = true;
                LCDObject.Control.BACKTIME = false;
            }
        }

        /// <summary>
        /// Updates the Selected Backlight Mode
        /// </summary>
        /// <param name="backOn"> Backlight On</param>
        /// <param name="backTime"> Backlight time</param>
        private void UpdateSelectedBacklightMode(bool backOn, bool backTime)
        {
            // Reverses SetBacklightMode: both bits mean AlwaysOn, BACKON alone means Interval,
            // BACKON clear means AlwaysOff whatever BACKTIME holds.
            IsTimeIntervalSelected = false;

            // Writes the backing field directly, so loading from the device neither calls
            // SetBacklightMode nor raises SelectedBacklightMode's notification; only
            // IsTimeIntervalSelected notifies.
            if (backOn && backTime)
            {
                _selectedBacklightMode = BacklightMode.AlwaysOn;
                return;
            }

            if (backOn)
            {
                _selectedBacklightMode = BacklightMode.Interval;
                IsTimeIntervalSelected = true;
                return;
            }

            _selectedBacklightMode = BacklightMode.AlwaysOff;
        }

    /// <summary>
    /// Assign the model provided by the View to the Model property of this View Model
    /// </summary>
    /// <param name="vm"> variable </param>
    public void SetMemoryCardViewModel (SDCardViewModel vm)
    {
      this.SDCardViewModel = vm;
      // The SD card view model loads its own data objects before this view model starts listening
      // to it.
      this.SDCardViewModel.UpdateDataObjects ();
      if (this.SDCardViewModel != null)
      {
        // This subscription is removed again in CleanUp.
        this.SDCardViewModel.PropertyChanged += new PropertyChangedEventHandler (this.OnViewModelPropertyChanged);
      }
    }

    /// <summary>
    /// Refreshes properties based on the changes on the MemoryModuleObject.
    /// </summary>
    private void RefreshProperties()
        {
            // SelectedLoadMemoryOperation is re-read by its bindings, which also syncs the cached
            // selection from the SD card view model.
            NotifyPropertyChanged("ModuleStatusMessage");
            NotifyPropertyChanged("SelectedLoadMemoryOperation");
            NotifyPropertyChanged("PasswordMismatchValue");
            NotifyPropertyChanged("UserProgramCompatibleValue");
            NotifyPropertyChanged("UserProgramTargetVersionValue");
            NotifyPropertyChanged("CatalogIDValue");
            // Runs after the notifications; it recomputes PasswordMismatchValue itself rather than
            // relying on them.
            UpdateActionAvailability ();
        }

        public override void ShowDiagnoseControl()
        {
            // Points the shared diagnose selection at the memory module port, with an invalid
            // channel as slot and no module name, before the base implementation takes over.
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            CommonDiagnoseFunction.DiagnoseSelectedPortType = DiagnosePortType.MemoryModule;
            CommonDiagnoseFunction.ControllerDiagnosticSelectedModuleName = string.Empty;
            base.ShowDiagnoseControl();
        }

    /// <summary>
    /// Return memory model in this View Model
    /// </summary>
    /// <returns> return memory model </returns>
    public MemoryModule GetMemoryModel()
    {
      // The memory module object held by the base class.
      return this.MemoryModule;
    }

    public override void CleanUp ()
    {
      base.CleanUp ();

      // Unsubscribing stops the LCDPresenter singleton from keeping a reference to this view model
      // through its event.
      LCDPresenter.Instance.ValueChanged -= Presenter_ValueChanged;

      if (this.SDCardViewModel != null)
      {
        this.SDCardViewModel.PropertyChanged -= OnViewModelPropertyChanged;
      }
    }

    protected override string GetValidationError (string propertyName)
        {
            string error = null;

            // Only BacklightTime is validated; every other property returns null, meaning no
            // error.
            if (propertyName.Equals("BacklightTime"))
            {
                error = LCDModuleValidator.ValidateBacklightTime(this.BacklightTime);
            }

            return error;
        }

    public virtual void UpdateDataObjects()
    {
      if(this.DeviceInfoInstance != null)
      {
        // Removing before adding leaves exactly one subscription however often this runs; removing
        // a handler that was never added does nothing.
        LCDPresenter.Instance.ValueChanged -= Presenter_ValueChanged;
        LCDPresenter.Instance.ValueChanged += Presenter_ValueChanged;

        // The memory module is refreshed before the LCD and status objects are looked up again.
        RefreshMemoryModule();
        LCDObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_LCDOBJ, 0xffff) as LCDObject;
        if (LCDObject != null)
        {
          // Sets the displayed backlight mode from the bits currently stored in the device object.
          UpdateSelectedBacklightMode(LCDObject.Control.BACKON, LCDObject.Control.BACKTIME);
        }

        SystemStatus = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_StatusFile, 0xffff) as SystemStatus;
      }

      // Runs even when there is no device info instance.
      UpdateSystemStatus(null);
    }

    private void UpdateActionAvailability()
        {
            // Loads the data objects on demand when no memory module is held yet, since the lines
            // below read it.
            if (this.MemoryModule == null)
            {
                UpdateDataObjects();
            }

            bool userProgCompatible = this.MemoryModule.UserProgramCompatible;
            bool memModulePresent = this.MemoryModule.MemoryModulePresent;
            // Password match is taken from the displayed string, compared ordinally ignoring case
            // with the match caption; a null string counts as no match.
            bool PasswordMatch = PasswordMismatchValue != null && PasswordMismatchValue.Equals(PresentationAndUIRes.MemoryModulePasswordMatchRangeValue, StringComparison.OrdinalIgnoreCase);

            // Backup needs a present memory module, online program mode, an LCD added, and no
            // download, build or fault in progress.
            IsBackupActionAvailable = (memModulePresent && IsOnline) && IsProgramMode && this.LCDModuleAdded && !IsDownloading && !IsBuilding && !IsFaulted;
            // Restore needs everything backup needs plus a compatible user program and a matching
            // password.
            IsRestoreActionAvailable = (memModulePresent && IsOnline && userProgCompatible) && IsProgramMode && !IsDownloading && !IsBuilding && this.LCDModuleAdded && PasswordMatch && !IsFaulted;
            // The restore information is shown online in program mode with an LCD added and no
            // fault whenever restore itself is unavailable, for example on a password mismatch.
            ShowRestoreInformation = IsOnline && IsProgramMode && !IsRestoreActionAvailable && !IsFaulted && this.LCDModuleAdded;
        }

        /// <summary>
        /// Handles LCDPreset's value changed event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void Presenter_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Reacts only to the presence property; other presenter values are ignored.
            if ((args != null) && (args.NewValue.PropDesc == LCDPresenter.Instance.IsLCDPresentProp))
            {
                // Availability is recomputed before LCDModuleAdded is announced, so bound buttons
                // and the checkbox update together.
                this.UpdateActionAvailability();                

                this.OnPropertyChanged("LCDModuleAdded");

                // Reset all features that depend on the presence of the LCD.
                if (!this.LCDModuleAdded)
                {
                    this.PushKeyButtonReadEnable = true;
                    // Writes the SD card view model directly instead of going through
                    // SelectedLoadMemoryOperation.
                    SDCardViewModel.SelectedLoadMemoryOperation = LoadMemoryOperation.LoadNothing;
                    // Restores defaults for an absent module: backlight time 30, Interval mode,
                    // and contrast 50 percent, which is raw 25.
                    this.BacklightTime = BacklightDefaultValue;
                    this.SelectedBacklightMode = BacklightMode.Interval;
                    this.Contrast = ContrastDefaultValue; 
                }
            }
        }

        /// <summary>
        /// Backup the LCD module configurations to the selected PC directory.
        /// </summary>
        /// <returns>The status of backup, 0 indicates sucess.</returns>
        private int execBackupAction()
        {
            int result = 0;
            // The wait cursor is set before the confirmation dialog; declining returns 0 right
            // away.
            Cursor.Current = Cursors.WaitCursor;

            if (!ConfirmAction(SDCardViewModel.ActionIdNum.BackupWhole))
            {
                return 0;
            }

            // Firmware at or above the R7 major revision uses the asynchronous call with the
            // whole-operation id, older firmware the synchronous backup action.
            if (this.IsAsynchronousMode())
            {
                result = this.MemoryModule.AsyncBackup(LCDModuleViewModel.WholeOpInsID);
            }
            else
            {
                result = MemoryModule.PerformAction(SuperTDBConstants.GUID_Backup);
            }

            CCWViewModelBase.Logger.DebugFormat("Finished BackUpWholeAction.", new object[0]);

            // The method's own return value is 0 whichever result came back; the outcome reaches
            // the user only through this dialog.
            this.ActionCompleteInformation(result, PresentationAndUIRes.OperationBackup);
            Cursor.Current = Cursors.Default;
            return 0;
            }

        /// <summary>
        /// Manage the error code of backup / restore operation.
        /// </summary>
        /// <param name="actionResult">Error code of backup / restore operation.</param>
        /// <param name="operation">Operation string of Backup/restore</param>
        private void ActionCompleteInformation(int actionResult, string operation)
        {
            string message = string.Empty;
            // Zero means success with an Information icon; any nonzero code gives a Warning with a
            // generic failure message.
            MessageBoxIcon messageBoxIcon = actionResult == 0x0 ? MessageBoxIcon.Information :
                                                        MessageBoxIcon.Warning;
            if (actionResult == 0)
            {
                message = string.Format(PresentationAndUIRes.MemoryCard_OperationSuccessful, operation);
            }
            else
            {
                //  Failure cause if any is identified by the underneath logic layer
                message = string.Format(PresentationAndUIRes.OperationFailed, operation);
            }

            CCWMessageBox.Show(
                message,
                PresentationAndUIRes.LCDModuleCaption,
                MessageBoxButtons.OK,
                messageBoxIcon);
        }

        /// <summary>
        /// Load LCD messages
        /// </summary>
        /// <returns>sucess</returns>
        private int execShowLCDVariable()
        {
            // if it is a System service provider
            if (CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) is ICCWShellUtilities)
            {
                bool symVisible = false;
                bool descVisible = false;
                // Column visibility is read from the shared configuration settings and passed on
                // to the LCD display tool window.
                ConfigPresenterUtilities.GetColumnVisibility(out symVisible, out descVisible);
                // Load LCD messages
                Micro800Utility.ShowLCDDisplayToolWindow(symVisible, descVisible, true);
            }

            // Returns 0 whether or not the tool window was shown.
            return 0;
        }

        /// <summary>
        /// Restore the configurations to the LCD module from the selected PC directory.
        /// </summary>
        /// <returns>The status of backup, 0 indicates sucess.</returns>
        private int execRestoreAction()
        {
            CCWViewModelBase.Logger.DebugFormat("Executing RestoreWholeAction.", new object[0]);
            Cursor.Current = Cursors.WaitCursor;
            // Overwritten by the backup or restore call once the user confirms.
            int result = -1;

            if (!ConfirmAction(SDCardViewModel.ActionIdNum.RestoreWhole))
            {
                return 0;
            }

            // So that there wont be an error either for close or Go Offline
            // Right before asynch restore suspend all LCD status polling
            ConnectedController.Instance.SuspendScan();
            if (this.IsAsynchronousMode())
            {
                result = this.MemoryModule.AsyncRestore(LCDModuleViewModel.WholeOpInsID);
            }
            else
            {
                result = MemoryModule.PerformAction(SuperTDBConstants.GUID_Restore);
            }

            CCWViewModelBase.Logger.DebugFormat("Finished RestoreWholeAction.", new object[0]);

            // Refresh After restore is done so that we can reframe the tree
            // As asynch restore doesnt inititate Import model and populate device tree directly after the restore
            // So Refresh is done explicitly
            if (ConnectedController.Instance.IsOnline)
            {
                // Runs whenever still online, whatever result the restore returned, and before the
                // result dialog.
                ConnectedController.Instance.GoOffline();
            }

            this.ActionCompleteInformation(result, PresentationAndUIRes.OperationRestore);
            Cursor.Current = Cursors.Default;
            // Unlike execBackupAction, the restore result itself is returned.
            return result;
            }

        /// <summary>
        /// Choose Asynchronous mode to backup or restore memory card. If not, Syncrhonous mode will
        /// be chosen.
        /// </summary>
        /// <returns>false, use Synchronous mode. true use Asynchronous Mode.</returns>
        private bool IsAsynchronousMode()
        {
            // Uses the same major revision threshold as LCDVariableActionVisible.
            if (DeviceInfoInstance.Controller.FWOSRevision.MajorRev >= PPICDConstants.MICRO810_R7_MAJORVERSION)
            {
                return true;
            }

            return false;
        } 

        /// <summary>
        /// Display confirm dialog for Backup or Restore action.
        /// </summary>
        /// <param name="id">operation id to display confirmation</param>
        /// <returns>true or false</returns>
        private bool ConfirmAction(SDCardViewModel.ActionIdNum id)
        {
            // get confirm message string.
            string confirmStr = null;
            // Only BackupWhole and RestoreWhole have a message; any other id returns false without
            // showing a dialog.
            switch (id)
            {
                case SDCardViewModel.ActionIdNum.BackupWhole:
                    confirmStr = PresentationAndUIRes.MemoryModuleMemBackupWholeConfirmationMessage;
                    break;
                case SDCardViewModel.ActionIdNum.RestoreWhole:
                    confirmStr = PresentationAndUIRes.MemoryModuleMemRestoreWholeConfirmationMessage;
                    break;
            }

            if (confirmStr == null)
            {
                return false;
            }

            // Only a Yes answer confirms; No or closing the dialog returns false.
            if (MessageBox.Show(confirmStr,
                                PresentationAndUIRes.LCDModuleCaption,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                return true;
            }

            return false;
        }
    }
  }
