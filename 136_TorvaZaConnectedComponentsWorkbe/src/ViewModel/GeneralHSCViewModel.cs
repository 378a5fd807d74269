namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using SELDALOR.Micro800.Globalization;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// This class is used to provide the HSC instruction's model.
    /// </summary>
    public class GeneralHSCViewModel : CCWViewModelBase
    {
        #region private constants
        /// <summary>
        /// The slot number fills the placeholder, so slot 2 gives "IO_P2_DI_00"; inputs B and Z and
        /// the output follow the same pattern.
        /// </summary>
        private static readonly string inputAFormat = "IO_P{0}_DI_00";
        private static readonly string inputBFormat = "IO_P{0}_DI_01";
        private static readonly string inputZFormat = "IO_P{0}_DI_02";
        private static readonly string outputFormat = "IO_P{0}_DO_00";
        private const int FilterAIndex = 0;                     // The index of InputFilterA.
        private const int FilterBIndex = 1;                     // The index of InputFilterB.
        private const int FilterZIndex = 2;                     // The index of InputFilterZ.
        /// <summary>
        /// Column span used by the view's separator when the instruction counter fields are hidden.
        /// </summary>
        private const int InputSeparatorSpanForFBAxis = 2;
        /// <summary>
        /// Wider span used when the instruction mode shows its extra counter columns.
        /// </summary>
        private const int InputSeparatorSpanForHscInstruction = 5;
        #endregion

        #region private fields
        private MotionHSCViewModel _motionHscViewModel; // The ViewModel of the HSC Pulse Output by FB or UDFB

        private HscInstructionViewModel _hscInstructionViewModel; // The ViewModel of the HSC instruction.

        private List<HscVMEntry> _hscEntries = new List<HscVMEntry>(); // The list of values that will fill the combo box.

        private HscVMEntry _hscInstructionEntry;

        private HscVMEntry _hscMotionEntry;

        private HscVMEntry _hscUdfbEntry;

        private HscVMEntry _currentHscEntry = new HscVMEntry(); // Points to the current entry that the combo box is pointing at.

        /// <summary>
        /// Each instance keeps its own working mode, so view models of different slots do not
        /// overwrite each other's mode.
        /// </summary>
        private eMotionHscMode _currentWorkingMode = eMotionHscMode.UserDefineFBModeWithPulseTrain; // Current working mode of the HSC, which will be defined by the current selected ViewModel.

        /// <summary>
        /// Use this to check if the InputFilter should be listening for changes or not
        /// </summary>
        private bool _isCompletedInitialize;

        #endregion
        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralHSCViewModel"/> class.
        /// </summary>
        public GeneralHSCViewModel()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralHSCViewModel"/> class.
        /// </summary>
        public GeneralHSCViewModel(int slot)
            : base()
        {
            Slot = slot;
            InitializeViewModel();
            InitializeHscEntries();
            // A stored instruction mode is replaced by the feedback axis mode (or the user-defined
            // block mode on Micro820) when this controller does not support the instruction mode,
            // so the combo box is never asked to select an entry that was not created.
            if (GetInitializeWorkingMode() == eMotionHscMode.HSCInstructionMode && !SuperTDB.Instance.IsHscInstructionModeSupported)
            {
                _currentWorkingMode = SuperTDB.Instance.IsMicro820 ? eMotionHscMode.UserDefineFBModeWithPulseTrain : eMotionHscMode.MotionHSCModeWithPulseTrain;
            }
            else
            {
                _currentWorkingMode = GetInitializeWorkingMode();
            }
            // Must run after the working mode is settled, because the entry is chosen from that
            // mode, and before the initialize flag is set, so the selection does not reset filters
            // or rewrite the port configuration.
            InitializeDefaultHscEntry();
            // From here on, changing the entry clears the input filters and updates the universal
            // port configuration.
            _isCompletedInitialize = true;
            SetEnableDirtyMonitor(true);
        }

        #endregion

        #region public property
        /// <summary>
        /// Gets or sets the slot number.
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        /// Gets or sets the working mode of the HSC.
        /// </summary>
        [BindableAttribute(true)]
        public eMotionHscMode CurrentWorkingMode
        {
            get
            {
                return _currentWorkingMode;
            }

            set
            {
                // Setting the same mode again is ignored, so counter data is only reset on a real
                // change.
                if (_currentWorkingMode != value)
                {
                    _currentWorkingMode = value;
                    if (_hscInstructionViewModel != null)
                    {
                        // Any mode change restores the counters to their defaults; leaving the
                        // instruction mode also disables them.
                        _hscInstructionViewModel.ResetHscInstructionData();
                        if (_currentWorkingMode != eMotionHscMode.HSCInstructionMode)
                        {
                            _hscInstructionViewModel.DisableHsccounters();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current entry of the entries list.
        /// </summary>
        public HscVMEntry CurrentHscEntry
        {
            get
            {
                return _currentHscEntry;
            }

            set
            {
                if (_currentHscEntry != value)
                {
                    _currentHscEntry = value;
                    NotifyPropertyChanged("CurrentHscEntry");
                    // The working mode must follow the entry before the filters, port configuration,
                    // axis availability and the mode flags below are updated, since all of them read
                    // it.
                    UpdateWorkingMode();
                    // Filters are cleared only when the newly chosen mode uses them and only after
                    // construction, so a stored configuration is not wiped on load.
                    if (IsInputFilterEnabled && _isCompletedInitialize)
                    {
                        InputFilterAValue = 0;
                        InputFilterBValue = 0;
                        InputFilterZValue = 0;
                        OnPropertyChanged("InputFilterAValue");
                        OnPropertyChanged("InputFilterBValue");
                        OnPropertyChanged("InputFilterZValue");
                    }
                    if (_isCompletedInitialize)
                    {
                        UpdateUPConfigHscMode();
                    }
                    UpdateFeedbackAxisSelectionStatus();
                    NotifyPropertyChanged("IsFBAxisMode");
                    NotifyPropertyChanged("IsUDFBMode");
                    NotifyPropertyChanged("IsHscCountMode");
                    NotifyPropertyChanged("IsInputFilterEnabled");
                    NotifyPropertyChanged("SeparatorLengthSpan");
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of HSC entries.
        /// </summary>
        public List<HscVMEntry> HscEntries
        {
            get
            {
                return _hscEntries;
            }

            set
            {
                _hscEntries = value;
            }
        }

        /// <summary>
        /// Gets or sets the HSC motion view model
        /// </summary>
        public MotionHSCViewModel MotionHscVM
        {
            get
            {
                return _motionHscViewModel;
            }
            set
            {
                _motionHscViewModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the HSC instruction view model
        /// </summary>
        public HscInstructionViewModel HscInstructionVM
        {
            get
            {
                return _hscInstructionViewModel;
            }
            set
            {
                _hscInstructionViewModel = value;
            }
        }

        /// <summary>
        /// Gets a value indicating IsFBAxisMode or not.
        /// </summary>
        public bool IsFBAxisMode
        {
            get
            {
                // The mode flags are derived from the working mode, not from the selected entry,
                // so they change only after UpdateWorkingMode has run.
                return CurrentWorkingMode == eMotionHscMode.MotionHSCModeWithPulseTrain;
            }
        }

        /// <summary>
        /// Gets the span of the separator
        /// </summary>
        public int SeparatorLengthSpan
        {
            get
            {
                if (IsHscCountMode)
                {
                    return InputSeparatorSpanForHscInstruction;
                }
                else
                {
                    return InputSeparatorSpanForFBAxis;
                }
            }
        }

        /// <summary>
        /// Gets the hotkey of associate axis button.
        /// </summary>
        public Key Key
        {
            get
            {
                var converter = new KeyValueSerializer();
                // The hotkey text comes from a resource string; an unparsable or non-key result
                // falls back to Key.None.
                object key = converter.ConvertFromString(PresentationAndUIRes.HotKeyForAssociateAxis, null);
                if (key == null)
                {
                    return System.Windows.Input.Key.None;
                }

                System.Windows.Input.Key? keyValue = key as System.Windows.Input.Key?;
                if (!keyValue.HasValue)
                {
                    return System.Windows.Input.Key.None;
                }

                return keyValue.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Gets a value indicating IsHscCountMode or not.
        /// </summary>
        public bool IsHscCountMode
        {
            get
            {
                return CurrentWorkingMode == eMotionHscMode.HSCInstructionMode;
            }
        }

        /// <summary>
        /// Gets a value indicating IsUdfbMode or not.
        /// </summary>
        public bool IsUDFBMode
        {
            get
            {
                return CurrentWorkingMode == eMotionHscMode.UserDefineFBModeWithPulseTrain;
            }
        }
       
        /// <summary>
        /// Gets a value indicating whether the plugin mode add button should be enable.
        /// </summary>
        public bool IsPluginModeEnable
        {
            get
            {
                // True only when more than one mode is offered to choose from.
                return HscEntries.Count > 1;
            }
        }

       /// <summary>
       /// Gets a value indicating whether the InputFilter should be enable
       /// </summary>
        public bool IsInputFilterEnabled
        {
            get
            {
                // Filters apply to the instruction and feedback axis modes and to any other mode
                // except the user-defined block.
                bool inputFilterResult = (uint)CurrentWorkingMode != (uint)eMotionHscMode.UserDefineFBModeWithPulseTrain;
                return inputFilterResult;
            }
        }

        /// <summary>
        /// Gets or sets the input filter of A.
        /// </summary>
        public byte InputFilterAValue
        {
            get
            {
                // Index 0, 1 and 2 of the port data bytes hold the A, B and Z filters; 0 is
                // returned when no port object exists for the slot.
                return GetCorrespondInputFilterValue(FilterAIndex);
            }

            set
            {
                SetCorrespondInputFilterValue(value, FilterAIndex);
                OnPropertyChanged("InputFilterAValue");
            }
        }

        /// <summary>
        /// Gets or sets the input filter of B.
        /// </summary>
        public byte InputFilterBValue
        {
            get
            {
                return GetCorrespondInputFilterValue(FilterBIndex);
            }

            set
            {
                SetCorrespondInputFilterValue(value, FilterBIndex); 
                OnPropertyChanged("InputFilterBValue");
            }
        }

        /// <summary>
        /// Gets or sets the input filter of Z.
        /// </summary>
        public byte InputFilterZValue
        {
            get
            {
                return GetCorrespondInputFilterValue(FilterZIndex);
            }

            set
            {
                SetCorrespondInputFilterValue(value, FilterZIndex);
                OnPropertyChanged("InputFilterZValue");
            }
        }

        /// <summary>
        /// Gets the content of Input A in Word Banner component.
        /// </summary>
        public string InputAInput
        {
            get
            {
                return string.Format(inputAFormat, Slot);
            }
        }

        /// <summary>
        /// Gets the content of Input B in Word Banner component.
        /// </summary>
        public string InputBInput
        {
            get
            {
                return string.Format(inputBFormat, Slot);
            }
        }

        /// <summary>
        /// Gets the content of Input Z in Word Banner component.
        /// </summary>
        public string InputZInput
        {
            get
            {
                return string.Format(inputZFormat, Slot);
            }
        }

        /// <summary>
        /// Gets the content of Output in Word Banner component.
        /// </summary>
        public string PhysicalOutput
        {
            get
            {
                return string.Format(outputFormat, Slot);
            }
        }

        /// <summary>
        /// Get the CIP device info for this controller
        /// </summary>
        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfoInstance;
        }
        #endregion
        
        #region private methods
        private void InitializeViewModel()
        {
            // Micro820 has no feedback axis, so no motion view model is made and MotionHscVM stays
            // null.
            if (!SuperTDB.Instance.IsMicro820) // In case of Micro820 we do not include the axis control support
            {
                _motionHscViewModel = new MotionHSCViewModel(Slot);
            }

            if (SuperTDB.Instance.IsHscInstructionModeSupported)
            {
                _hscInstructionViewModel = new HscInstructionViewModel(Slot);
            }
        }

        /// <summary>
        /// Initilize the HSC entries.
        /// </summary>
        private void InitializeHscEntries()
        {
            // Clearing first keeps a second call from adding duplicate entries.
            _hscEntries.Clear();

            if (SuperTDB.Instance.IsHscInstructionModeSupported)
            {
                _hscInstructionEntry = new HscVMEntry()
                {
                    DisplayMessage = PresentationAndUIRes.HSCWorkModeInstructionCaption,
                    ViewModel = _hscInstructionViewModel
                };

                _hscEntries.Add(_hscInstructionEntry);
                _hscInstructionEntry.IsComboBoxItemEnabled = true;
            }

            // Micro820 gets the user-defined block entry on a supported revision even without
            // FB_UDFB support, but never the feedback axis entry.
            if (SuperTDB.Instance.CurrentControllerSupportHSCMode == eControllerSupportHSCMode.FB_UDFB ||
                (SuperTDB.Instance.IsMicro820 && SuperTDB.Instance.IsCCWRevisionSupportedHSC)) //Added the additional case for Micro820 since we don't have Feedback axis on there
            {
                if (!SuperTDB.Instance.IsMicro820)
                {
                    _hscMotionEntry = new HscVMEntry()
                    {
                        DisplayMessage = PresentationAndUIRes.HSCWorkModeFBCaption,
                        ViewModel = MotionHscVM
                    };

                    _hscEntries.Add(_hscMotionEntry);
                    if (MotionHscVM != null)
                    {
                        // The feedback axis entry stays selectable only while another axis can
                        // still be added.
                        if (!MotionHscVM.MotHscFile.CanAddFBAxis)
                        {
                            _hscMotionEntry.IsComboBoxItemEnabled = false;
                        }
                        else
                        {
                            _hscMotionEntry.IsComboBoxItemEnabled = true;
                        }
                    }
                }

                _hscUdfbEntry = new HscVMEntry()
                {
                    DisplayMessage = PresentationAndUIRes.HSCWorkModeHSCCaption,
                    ViewModel = new HSCUdfbViewModel()
                };

                _hscEntries.Add(_hscUdfbEntry);
                _hscUdfbEntry.IsComboBoxItemEnabled = true;
            }
        }

        private void InitializeDefaultHscEntry()
        {
            if (CurrentWorkingMode == eMotionHscMode.HSCInstructionMode)
            {
                CurrentHscEntry = _hscInstructionEntry;
            }
            else if (CurrentWorkingMode == eMotionHscMode.MotionHSCModeWithPulseTrain)
            {
                CurrentHscEntry = _hscMotionEntry;
            }
            else if (CurrentWorkingMode == eMotionHscMode.UserDefineFBModeWithPulseTrain)
            {
                CurrentHscEntry = _hscUdfbEntry;
            }
            else
            {
                // Unknown modes fall back to the instruction entry, which is null when that mode
                // is unsupported.
                CurrentHscEntry = _hscInstructionEntry;
            }
        }

        /// <summary>
        /// Get the current working mode
        /// </summary>
        /// <returns>The current working mode</returns>
        private eMotionHscMode GetInitializeWorkingMode()
        {
            // The motion record takes precedence over the instruction record; with neither, the
            // user-defined block mode is the default.
            if (MotionHscInfo != null)
            {
                return MotionHscInfo.MotionHSCApplicationMode;
            }
            else if (HscInstructionInfo != null)
            {
                return HscInstructionInfo.HSCApplicationMode;
            }

            return eMotionHscMode.UserDefineFBModeWithPulseTrain;
        }

        /// <summary>
        /// Update the HSC working mode.
        /// </summary>
        private void UpdateWorkingMode()
        {
            // The type of the entry's view model decides the mode, so any view model other than
            // the motion or instruction one means the user-defined block.
            if (_currentHscEntry.ViewModel is MotionHSCViewModel)
            {
                CurrentWorkingMode = eMotionHscMode.MotionHSCModeWithPulseTrain;
            }
            else if (_currentHscEntry.ViewModel is HscInstructionViewModel)
            {
                CurrentWorkingMode = eMotionHscMode.HSCInstructionMode;
            }
            else
            {
                CurrentWorkingMode = eMotionHscMode.UserDefineFBModeWithPulseTrain;
            }

            UpdateHscApplicationWorkingMode();
            UpdateCipFileWorkingMode();
        }
      
        /// <summary>
        /// Update the working mode.
        /// </summary>
        private void UpdateCipFileWorkingMode()
        {
            // The new mode is written into both stored records so the counters and axes of this
            // slot are rebuilt or removed to match.
            if (HscInstructionVM != null && HscInstructionVM.CurrentHscInstructionInfo != null)
            {
                HscInstructionVM.CurrentHscInstructionInfo.HSCApplicationMode = CurrentWorkingMode;
                HscInstructionVM.UpdateHscCounterStatus();
            }

            if (MotionHscVM != null && MotionHscVM.CurrentHscInfo != null)
            {
                MotionHscVM.CurrentHscInfo.MotionHSCApplicationMode = CurrentWorkingMode;
                MotionHscVM.UpdateAxisStatus();
            }
        }

        private void UpdateHscApplicationWorkingMode()
        {
            if (MotionHscInfo != null)
            {
                MotionHscInfo.MotionHSCApplicationMode = CurrentWorkingMode;
            }
        }      

        private MotionHSCApplicationCIP MotionHscApplicationCipObject
        {
            get
            {
                return GetDeviceInfo().FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
            }
        }
      
        private HSCInstructionsCIP HscInstructionCipObject
        {
            get
            {
                return GetDeviceInfo().FindObject<HSCInstructionsCIP>(SuperTDBConstants.GUID_HSCInstructionCIP);
            }
        }
       
        private MotionHSCInfo MotionHscInfo
        {
            get
            {
                // The device is searched on each read; null means this slot has no stored record.
                if (MotionHscApplicationCipObject != null)
                {
                    return MotionHscApplicationCipObject.ConfiguredMotionHSC.FirstOrDefault(x => x.SlotID == Slot);
                }

                return null;
            }
        }

        private HSCInstructionInfo HscInstructionInfo
        {
            get
            {
                if (HscInstructionCipObject != null)
                {
                    return HscInstructionCipObject.HscInstructionInfos.FirstOrDefault(x => x.SlotID == Slot);
                }

                return null;
            }
        }

        /// <summary>
        /// Update the selection of FeedbackAxis.
        /// </summary>
        private void UpdateFeedbackAxisSelectionStatus()
        {
            // While the feedback axis mode is active its entry is disabled once all axes are
            // taken; in other modes it is re-enabled when an axis is free again, so leaving the
            // mode frees its axis.
            if (CurrentWorkingMode == eMotionHscMode.MotionHSCModeWithPulseTrain)
            {
                // If all axis have been occupied, disable the combobox item.
                if (MotionHscVM != null && !MotionHscVM.MotHscFile.CanAddFBAxis)
                {
                    _hscMotionEntry.IsComboBoxItemEnabled = false;
                }
            }
            else
            {
                if (MotionHscVM != null && _hscMotionEntry != null && MotionHscVM.MotHscFile.CanAddFBAxis)
                {
                    _hscMotionEntry.IsComboBoxItemEnabled = true;
                }
            }
        }

        /// <summary>
        /// Get the input filter value of the corresponding index.
        /// </summary>
        /// <param name="filterIndex">The index of filter.</param>
        /// <returns>The input filter value.</returns>
        private byte GetCorrespondInputFilterValue(int filterIndex)
        {
            IOObjectUP matchingObject = FindSpecificSlotUPIOObject();

            if (matchingObject != null)
            {
                return matchingObject.DataElement.Data[filterIndex];
            }

            return 0;
        }

        /// <summary>
        /// Set the corresponding InputFilter value.
        /// </summary>
        /// <param name="inputValue">The value want to set.</param>
        /// <param name="filterIndex">The corresponding InputFilter index.</param>
        private void SetCorrespondInputFilterValue(byte inputValue, int filterIndex)
        {
            IOObjectUP matchingObject = FindSpecificSlotUPIOObject();

            if (matchingObject == null)
            {
                return;
            }

            // Writing is skipped when the value is unchanged, so the data is not marked modified
            // needlessly.
            if (matchingObject.DataElement.Data[filterIndex] == inputValue)
            {
                return;
            }

            matchingObject.DataElement.Data[filterIndex] = inputValue;
        }

        /// <summary>
        /// Find the specific IOUP module of current slot.
        /// </summary>
        /// <returns>The specific IOUP module or null if it doesn't exist.</returns>
        private IOObjectUP FindSpecificSlotUPIOObject()
        {
            IOConfig obj = DeviceInfo.Instance.FindObject<IOConfig>(cfgObj => cfgObj.GetGuid() == SuperTDBConstants.GUID_IOConfig);

            if (obj != null)
            {
                // Modules are indexed from zero while slots start at one, so slot 1 maps to module
                // 0.
                return obj.FindModule(IOObjectStructureElement.eIOType.uP, (ushort)(this.Slot - 1)) as IOObjectUP;
            }

            return null;
        }

        /// <summary>
        /// Update the universal port config object.
        /// </summary>
        public void UpdateUPConfigHscMode()
        {
            UniversalPortConfig upConfig = GetDeviceInfo().FindObject<UniversalPortConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_UPConfig);
            if (upConfig != null)
            {
                // The port configuration takes the zero-based module index, one less than the
                // slot.
                upConfig.ChangeHSCModuleMode((ushort)(this.Slot - 1), CurrentWorkingMode);
            }
        }
        #endregion
    }
}
