/*
 * Backs the dialog that creates or edits one Micro800 user interrupt: the user picks an interrupt
 * group, a specific interrupt type, a program (POU) and type-specific options, and Apply writes
 * them back into the shared UserInterruptObjects. The selection lists are recomputed from
 * ConfigObj on every read, and in create mode they hide groups, types and programs that other
 * interrupts already use. Per-type options are stored in the entry's Value as a comma-separated
 * string whose positions follow the interrupt type's Fields. _propertyMapping ties each field name
 * to a property that is read or written by reflection. _haveAppliedSettings tracks unsaved changes
 * through OnPropertyChanged and gates Apply, while IDataErrorInfo validation fills ErrorMessage,
 * which gates both OK and Apply.
 */
using Micro800InterruptData = SELDALOR.BridgedObjects.BridgedInterruptData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using SELDALOR.UIHelper;
using Resources = SELDALOR.Micro800.Globalization.DataAndMetadataRes;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.UserInterrupt
{
    /// <summary>
    /// Works in create mode or edit mode, chosen by the constructor; IsConfiguring records the mode
    /// and changes what the selection lists contain.
    /// </summary>
    public class ConfigureInterruptViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Invalid POU Programm
        /// </summary>
        private const long _invalidPouid = 0L;

        /// <summary>
        /// Name format for embedded inputs
        /// </summary>
        private const string _embeddedInputPrefix = "IO_EM_DI_{0:D2}";

        /// <summary>
        /// Separator
        /// </summary>
        private const char _separator = ',';

        /// <summary>
        /// -1 when creating a new interrupt, otherwise the instance number being edited;
        /// GetPrograms uses it to keep the edited interrupt's own POU selectable.
        /// </summary>
        public int InterruptId;
        /// <summary>
        /// Result of the most recent validation call; each indexer call overwrites it, and OK and
        /// Apply are enabled only while it is null or empty.
        /// </summary>
        public string ErrorMessage;

        /// <summary>
        /// Embedded input that was selected when the entry was last initialized or loaded;
        /// ExecuteApply clears that input's edge bit when the user switches to another input.
        /// </summary>
        private CustomComboBoxViewModel _previousSelectedEmbeddedInput;

        /// <summary>
        /// Function: IOConfig Object
        /// </summary>
        private IOConfig _ioConfigObj;

        /// <summary>
        /// Function: EMII Object
        /// </summary>
        private IOObjectEmbedded _embeddedIoObj;

        /// <summary>
        /// Function: EMII Emei Embeded  IO object
        /// </summary>
        private EmbeddedIOConfigElement _embeddedIoConfigElement;

        /// <summary>
        /// True while InitializeInterruptEntry runs; OnPropertyChanged copies it into
        /// _haveAppliedSettings, so property changes made during setup do not count as unsaved
        /// edits.
        /// </summary>
        private bool _isInitializing;

        private static CCWLogger _logger;

        private InterruptTypeGroup _selectedInterruptTypeGroup;

        private string _selectedInterruptTypeGroupValue;

        private Micro800InterruptData.InterruptType _selectedInterruptType;

        /// <summary>
        /// Function: Interrupt type evenet
        /// </summary>
        private string _selectedInterruptTypeValue;

        private Micro800InterruptData.PouEntry _selectedProgramEntry;

        private bool _isAutoStart;

        private List<CustomComboBoxViewModel> _embeddedInputList;

        private CustomComboBoxViewModel _selectedEmbeddedInput;

        private bool _isOverflowMask;

        private bool _isUnderflowMask;

        private bool _isHighPresetMask;

        private bool _isLowPresetMask;

        private bool _isFunctionEnabled;

        private bool _pendingUserInterrupt;

        private bool _lostUserInterrupt;

        private bool _executingUserInterrupt;

        private int _setPoint;

        private bool _isConfiguring;

        private bool _eiiEdgeConfigure;

        /// <summary>
        /// OK command for this view
        /// </summary>
        private RelayCommand _okCommand;

        /// <summary>
        /// Apply command for this view
        /// </summary>
        private RelayCommand _applyCommand;

        /// <summary>
        /// Create mode. IsConfiguring stays false, so the lists hide used items, and
        /// InitializeInterruptEntry(null) builds a fresh entry from the first free choices.
        /// _haveAppliedSettings is cleared afterwards so Apply is enabled and the new entry can be
        /// stored without any edit.
        /// </summary>
        public ConfigureInterruptViewModel(UserInterruptObjects userInterruptObject)
        {
            ConfigObj = userInterruptObject;
            IsConfiguring = false;
            InterruptId = -1;
            InitializeInterruptEntry(null);
            _haveAppliedSettings = false;
        }

        /// <summary>
        /// Edit mode. IsConfiguring is set before initialization so the lists also include items
        /// already in use, which the edited entry itself needs. If no entry has that number, the
        /// null lookup result sends InitializeInterruptEntry down the create path.
        /// </summary>
        public ConfigureInterruptViewModel(UserInterruptObjects userInterruptObject, int interruptId)
        {
            ConfigObj = userInterruptObject;
            IsConfiguring = true;
            InterruptId = interruptId;
            InitializeInterruptEntry(ConfigObj.GetSpecificEntryInstance(InterruptId));
        }

        /// <summary>
        /// Created on first use and cached in the static field, so all instances share one logger
        /// for this class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger { get { return _logger ?? (_logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType)); } }

        /// <summary>
        /// Function: Event
        /// </summary>
        public event EventHandler<InterruptEventArgs> InterruptListUpdated;

        /// <summary>
        /// Interrupt Config Object
        /// </summary>
        public UserInterruptObjects ConfigObj { get; set; }

        /// <summary>
        /// Function:INterrupt Entry
        /// </summary>
        public Micro800InterruptData.InterruptEntry InterruptEntry { get; private set; }

        /// <summary>
        /// Function: interrupt instance
        /// </summary>
        public int InterruptInstance { get; set; }

        /// <summary>
        /// Program List
        /// </summary>
        public List<Micro800InterruptData.PouEntry> ProgramsList
        {
            get
            {
                // Rebuilt on every read, which also refreshes the POU list from the project
                // through GetPrograms.
                return GetPrograms();
            }
        }

        /// <summary>
        /// Interrupt Type GroupList
        /// </summary>
        public List<InterruptTypeGroup> InterruptTypeGroupList
        {
            get
            {
                // Recomputed on each read; in create mode, groups whose types are all taken are
                // left out.
                return GetInterruptTypeGroupList();
            }
        }

        /// <summary>
        /// Function : Gets interrupt Type list
        /// </summary>
        public List<Micro800InterruptData.InterruptType> InterruptTypeList
        {
            get
            {
                // Recomputed on each read for the current group; null while no group is selected.
                return GetInterruptTypes();
            }
        }

        /// <summary>
        /// Function: Selected Interrupt group
        /// </summary>
        public InterruptTypeGroup SelectedInterruptTypeGroup
        {
            get
            {
                return _selectedInterruptTypeGroup;
            }

            set
            {
                // A new group changes which types and option panels apply, so the dependent list
                // and every Is...InterruptTypeSelected flag are re-announced to the view.
                if (value != _selectedInterruptTypeGroup)
                {
                    _selectedInterruptTypeGroup = value;

                    OnPropertyChanged("SelectedInterruptTypeGroup");
                    OnPropertyChanged("InterruptTypeList");
                    OnPropertyChanged("IsUfrInterruptTypeSelected");
                    OnPropertyChanged("IsUpmInterruptTypeSelected");
                    OnPropertyChanged("IsStiInterruptTypeSelected");
                    OnPropertyChanged("IsHscInterruptTypeSelected");
                    OnPropertyChanged("IsEiiInterruptTypeSelected");

                    // Defaults are picked only in create mode: the group's first available type,
                    // the first available program and, for EII, the first embedded input. In edit
                    // mode these selections stay as they are so LoadInterrupt can set them itself.
                    if (IsConfiguring == false)
                    {
                        SelectedInterruptType = InterruptTypeList != null && InterruptTypeList.Count > 0 ? InterruptTypeList[0] : null;
                        SelectedProgramEntry = ProgramsList != null && ProgramsList.Count > 0 ? ProgramsList[0] : null;

                        if (IsEiiInterruptTypeSelected == true && EmbeddedInputList != null)
                        {
                            SelectedEmbeddedInput = EmbeddedInputList.FirstOrDefault();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Function: interruptGpoupValue
        /// </summary>
        public string SelectedInterruptTypeGroupValue
        {
            get
            {
                return _selectedInterruptTypeGroupValue;
            }

            set
            {
                if (value != _selectedInterruptTypeGroupValue)
                {
                    _selectedInterruptTypeGroupValue = value;
                    OnPropertyChanged("SelectedInterruptTypeGroupValue");
                }
            }
        }

        /// <summary>
        /// Function: selected interrupt type
        /// </summary>
        public Micro800InterruptData.InterruptType SelectedInterruptType
        {
            get
            {
                return _selectedInterruptType;
            }

            set
            {
                // Null is ignored, so a failed lookup cannot clear an existing selection; the
                // comparison uses the type's Equals.
                if (value != null && value.Equals(_selectedInterruptType) == false)
                {
                    _selectedInterruptType = value;
                    OnPropertyChanged("SelectedInterruptType");
                }
            }
        }

        /// <summary>
        /// Function: Interrupt typevalue
        /// </summary>
        public string SelectedInterruptTypeValue
        {
            get
            {
                return _selectedInterruptTypeValue;
            }

            set
            {
                // Same null-ignoring rule as SelectedInterruptType, applied to the display text.
                if (value != null && value.Equals(_selectedInterruptTypeValue) == false)
                {
                    _selectedInterruptTypeValue = value;
                    OnPropertyChanged("SelectedInterruptTypeValue");
                }
            }
        }

        /// <summary>
        /// Function: selected program effect
        /// </summary>
        public Micro800InterruptData.PouEntry SelectedProgramEntry
        {
            get
            {
                return _selectedProgramEntry;
            }

            set
            {
                // Null is ignored, so a program lookup that finds nothing keeps the previous
                // selection.
                if (value != null && value.Equals(_selectedProgramEntry) == false)
                {
                    _selectedProgramEntry = value;
                    OnPropertyChanged("SelectedProgramEntry");
                }
            }
        }

        /// <summary>
        /// Serialized under the AS field name through _propertyMapping.
        /// </summary>
        public bool IsAutoStart
        {
            get
            {
                return _isAutoStart;
            }

            set
            {
                if (value != _isAutoStart)
                {
                    _isAutoStart = value;
                    OnPropertyChanged("IsAutoStart");
                }
            }
        }

        /// <summary>
        /// Built once and cached, with one entry per embedded input counted by
        /// SuperTDB.Instance.NumEII. Each entry is labelled from _embeddedInputPrefix and carries
        /// its number as Value; for example, number 3 gives IO_EM_DI_03 with value 3. A count of
        /// zero leaves the list empty.
        /// </summary>
        public List<CustomComboBoxViewModel> EmbeddedInputList
        {
            get
            {
                if (_embeddedInputList != null)
                {
                    return _embeddedInputList;
                }

                _embeddedInputList = new List<CustomComboBoxViewModel>();
                foreach (int number in Enumerable.Range(0, SuperTDB.Instance.NumEII))
                {
                    _embeddedInputList.Add(new CustomComboBoxViewModel(string.Format(_embeddedInputPrefix, number), number));
                }

                return _embeddedInputList;
            }
        }

        public CustomComboBoxViewModel SelectedEmbeddedInput
        {
            get
            {
                return _selectedEmbeddedInput;
            }

            set
            {
                // Equals is invoked on the incoming value, so callers pass a non-null item.
                if (value.Equals(_selectedEmbeddedInput) == false)
                {
                    _selectedEmbeddedInput = value;
                    OnPropertyChanged("SelectedEmbeddedInput");

                    // For EII, the edge option shown is re-read from the device configuration. The
                    // input's Value is passed to BitMath.BitIsSet as the position within
                    // EIIEdgeConfigure, so choosing input 3 checks position 3.
                    if (IsEiiInterruptTypeSelected && _embeddedIoConfigElement != null)
                    {
                        EiiEdgeConfigure = BitMath.BitIsSet(_embeddedIoConfigElement.EIIEdgeConfigure, (int)SelectedEmbeddedInput.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Serialized under the MV field name.
        /// </summary>
        public bool IsOverflowMask
        {
            get
            {
                return _isOverflowMask;
            }

            set
            {
                if (value != _isOverflowMask)
                {
                    _isOverflowMask = value;
                    OnPropertyChanged("IsOverflowMask");
                }
            }
        }

        /// <summary>
        /// Serialized under the MN field name.
        /// </summary>
        public bool IsUnderflowMask
        {
            get
            {
                return _isUnderflowMask;
            }

            set
            {
                if (value != _isUnderflowMask)
                {
                    _isUnderflowMask = value;
                    OnPropertyChanged("IsUnderflowMask");
                }
            }
        }

        /// <summary>
        /// Serialized under the MH field name.
        /// </summary>
        public bool IsHighPresetMask
        {
            get
            {
                return _isHighPresetMask;
            }

            set
            {
                if (value != _isHighPresetMask)
                {
                    _isHighPresetMask = value;
                    OnPropertyChanged("IsHighPresetMask");
                }
            }
        }

        /// <summary>
        /// Serialized under the ML field name.
        /// </summary>
        public bool IsLowPresetMask
        {
            get
            {
                return _isLowPresetMask;
            }

            set
            {
                if (value != _isLowPresetMask)
                {
                    _isLowPresetMask = value;
                    OnPropertyChanged("IsLowPresetMask");
                }
            }
        }

        /// <summary>
        /// Serialized under the ENABLED field name.
        /// </summary>
        public bool IsFunctionEnabled
        {
            get
            {
                return _isFunctionEnabled;
            }

            set
            {
                if (value != _isFunctionEnabled)
                {
                    _isFunctionEnabled = value;
                    OnPropertyChanged("IsFunctionEnabled");
                }
            }
        }

        /// <summary>
        /// Serialized under the PE field name.
        /// </summary>
        public bool PendingUserInterrupt
        {
            get
            {
                return _pendingUserInterrupt;
            }

            set
            {
                if (value != _pendingUserInterrupt)
                {
                    _pendingUserInterrupt = value;
                    OnPropertyChanged("PendingUserInterrupt");
                }
            }
        }

        /// <summary>
        /// Serialized under the LS field name.
        /// </summary>
        public bool LostUserInterrupt
        {
            get
            {
                return _lostUserInterrupt;
            }

            set
            {
                if (value != _lostUserInterrupt)
                {
                    _lostUserInterrupt = value;
                    OnPropertyChanged("LostUserInterrupt");
                }
            }
        }

        /// <summary>
        /// Serialized under the EX field name.
        /// </summary>
        public bool ExecutingUserInterrupt
        {
            get
            {
                return _executingUserInterrupt;
            }

            set
            {
                if (value != _executingUserInterrupt)
                {
                    _executingUserInterrupt = value;
                    OnPropertyChanged("ExecutingUserInterrupt");
                }
            }
        }

        /// <summary>
        /// Serialized under the SP field name; VerifySetPoint limits it to 0..65535 for HSC
        /// interrupts.
        /// </summary>
        public int SetPoint
        {
            get
            {
                return _setPoint;
            }

            set
            {
                if (value != _setPoint)
                {
                    _setPoint = value;
                    OnPropertyChanged("SetPoint");
                }
            }
        }

        /// <summary>
        /// True in edit mode and after the first Apply; while true, the group, type and program
        /// lists also include entries already in use.
        /// </summary>
        public bool IsConfiguring
        {
            get
            {
                return _isConfiguring;
            }

            private set
            {
                if (_isConfiguring != value)
                {
                    _isConfiguring = value;
                    OnPropertyChanged("IsConfiguring");
                }
            }
        }

        /// <summary>
        /// Is Interrupt selected UFR type
        /// </summary>
        public bool IsUfrInterruptTypeSelected
        {
            get
            {
                // Matches by substring: true when the UFR full-name resource text contains the
                // selected group's FullName, so the result depends on how the resource captions
                // are worded.
                return SelectedInterruptTypeGroup != null && PresentationAndUIRes.InterruptUFRFullNameCaption.Contains(SelectedInterruptTypeGroup.FullName);
            }
        }

        /// <summary>
        /// Is Interrupt selected EII type
        /// </summary>
        public bool IsEiiInterruptTypeSelected
        {
            get
            {
                // Same substring test against the EII caption; this flag drives embedded-input
                // validation and the edge-bit handling in ExecuteApply.
                return SelectedInterruptTypeGroup != null && PresentationAndUIRes.InterruptEIIFullNameCaption.Contains(SelectedInterruptTypeGroup.FullName);
            }
        }

        /// <summary>
        /// Is Interrupt selected STI type
        /// </summary>
        public bool IsStiInterruptTypeSelected
        {
            get
            {
                // Same substring test against the STI caption.
                return SelectedInterruptTypeGroup != null && PresentationAndUIRes.InterruptSTIFullNameCaption.Contains(SelectedInterruptTypeGroup.FullName);
            }
        }

        /// <summary>
        /// Is Interrupt selected HSC type
        /// </summary>
        public bool IsHscInterruptTypeSelected
        {
            get
            {
                // Same substring test against the HSC caption; only when it is true is SetPoint
                // validated.
                return SelectedInterruptTypeGroup != null && PresentationAndUIRes.InterruptHSCFullNameCaption.Contains(SelectedInterruptTypeGroup.FullName);
            }
        }

        /// <summary>
        /// Is Interrupt selected UPM type
        /// </summary>
        public bool IsUpmInterruptTypeSelected
        {
            get
            {
                // Same substring test against the UPM caption.
                return SelectedInterruptTypeGroup != null && PresentationAndUIRes.InterruptUPMUIFullNameCaption.Contains(SelectedInterruptTypeGroup.FullName);
            }
        }

        /// <summary>
        /// Edge option for the selected embedded input. It is not part of the serialized Value;
        /// ExecuteApply writes it into the device's EIIEdgeConfigure bits, and it is passed along
        /// in InterruptEventArgs.
        /// </summary>
        public bool EiiEdgeConfigure
        {
            get
            {
                return _eiiEdgeConfigure;
            }

            set
            {
                if (_eiiEdgeConfigure != value)
                {
                    _eiiEdgeConfigure = value;
                    OnPropertyChanged("EiiEdgeConfigure");
                }
            }
        }

        public RelayCommand OkCommand
        {
            get
            {
                // Created on first read and reused; OK is available whenever the last validation
                // produced no error.
                return _okCommand ?? (_okCommand = new RelayCommand(ExecuteOk, CanExecuteOk));
            }
        }

        public RelayCommand ApplyCommand
        {
            get
            {
                // Created on first read and reused; Apply also requires unapplied changes, which
                // _haveAppliedSettings tracks.
                return _applyCommand ?? (_applyCommand = new RelayCommand(ExecuteApply, CanExecuteApply));
            }
        }

        private void OnInterruptListUpdated(Micro800InterruptData.InterruptEntry interruptEventArgs)
        {
            // Listeners receive the saved entry together with the EII edge setting, because the
            // edge bit is not stored in the entry itself.
            if (InterruptListUpdated != null)
            {
                InterruptListUpdated(this, new InterruptEventArgs(interruptEventArgs, EiiEdgeConfigure));
            }
        }

        /// <param name="parameter"> The parameter.</param>
        /// <returns>  The Can ExecuteOK.</returns>
        private bool CanExecuteOk(object parameter)
        {
            return string.IsNullOrEmpty(ErrorMessage);
        }

        /// <param name="parameter"> The parameter.</param>
        /// <returns>  The Can Execute Apply..</returns>
        private bool CanExecuteApply(object parameter)
        {
            return !_haveAppliedSettings && string.IsNullOrEmpty(ErrorMessage);
        }

        /// <param name="parameter"> The parameter.</param>
        private void ExecuteOk(object parameter)
        {
            // Unapplied edits are applied before closing, so OK right after Apply does not write
            // twice.
            if (!_haveAppliedSettings)
            {
                ExecuteApply(parameter);
            }

            // The view passes its window as the command parameter; any other parameter leaves the
            // dialog open.
            var window = parameter as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        /// <param name="parameter"> Thre parameter.</param>
        private void ExecuteApply(object parameter)
        {
            if (InterruptEntry == null)
            {
                return;
            }

            // Snapshot of the entry before it changes, needed below when the stored entry is this
            // same object and so cannot serve as the before-value.
            var storedEntry = new Micro800InterruptData.InterruptEntry();
            InterruptEntry.CopyTo(storedEntry);

            // Type and program choices go into the entry first, so SaveInterrupt and the lookup
            // below see the new instance number.
            InterruptEntry.InterruptInstance = SelectedInterruptType.Number;
            InterruptEntry.InterruptType = SelectedInterruptType.Name;

            InterruptEntry.PouNumber = SelectedProgramEntry.PouNumber;
            InterruptEntry.AssignedPou = SelectedProgramEntry.Name;

            if (IsEiiInterruptTypeSelected == true)
            {
                // When the user moved to another embedded input, the old input's edge bit is
                // cleared so the setting does not remain on an input this interrupt no longer
                // uses. If no previous input is recorded, the current input's bit is cleared
                // instead, and the next step then overwrites it.
                if (_previousSelectedEmbeddedInput != SelectedEmbeddedInput)
                {
                    _embeddedIoConfigElement.EIIEdgeConfigure = BitMath.SetBit(_embeddedIoConfigElement.EIIEdgeConfigure, _previousSelectedEmbeddedInput != null ? (int)_previousSelectedEmbeddedInput.Value : (int)SelectedEmbeddedInput.Value, false);
                }

                // The selected input's bit then takes the checkbox value; for example, input 2
                // with EiiEdgeConfigure true sets position 2.
                _embeddedIoConfigElement.EIIEdgeConfigure = BitMath.SetBit(_embeddedIoConfigElement.EIIEdgeConfigure, (int)SelectedEmbeddedInput.Value, EiiEdgeConfigure);
            }

            // Serializes the option properties into the entry's Value.
            SaveInterrupt(InterruptEntry);

            // Looks up the stored entry for the possibly changed instance number.
            var tempEntry = ConfigObj.GetSpecificEntryInstance(InterruptEntry.InterruptInstance);

            if (tempEntry != null)
            {
                // Decides whether the project must be cleaned. If the stored entry is this very
                // object, it is compared with the snapshot taken above; otherwise it is compared
                // with the stored copy. Only a difference calls CleanMicro800Project(false).
                if (!InterruptEntry.Equals(ReferenceEquals(tempEntry, InterruptEntry) ? storedEntry : tempEntry))
                {
                    Micro800Utility.CleanMicro800Project(false);
                }

                // Copies the edited values into the stored object that ConfigObj holds.
                InterruptEntry.CopyTo(tempEntry);
            }
            else
            {
                // A new instance number is added as this object and always triggers a clean.
                ConfigObj.InterruptList.Add(InterruptEntry);
                Micro800Utility.CleanMicro800Project(false);
            }

            if (ConfigObj != null)
            {
                // Commits the whole interrupt configuration to the project resource.
                ConfigObj.Commit(Micro800Utility.GetMicro800Resource());
            }

            // After a save the dialog behaves as in edit mode: the lists include the now-used
            // entry, and LoadInterrupt re-selects everything from the stored values.
            IsConfiguring = true;
            LoadInterrupt(InterruptEntry);
            OnInterruptListUpdated(InterruptEntry);
            // Set last because the reload above raises property changes that clear the flag; this
            // disables Apply until the next edit.
            _haveAppliedSettings = true;
        }

        /// <param name="propertyName"> The property name.</param>
        /// <returns> The string.</returns>
        private string GetValidationError(string propertyName)
        {
            // Reset on every call, so only the property just validated decides whether OK and
            // Apply are enabled; any property other than the three below clears an earlier error.
            ErrorMessage = string.Empty;

            if (propertyName == "SelectedEmbeddedInput")
            {
                ErrorMessage = VerifyEmbeddedInput();
            }
            else if (propertyName == "SelectedProgramEntry")
            {
                ErrorMessage = VerifyProgram();
            }
            else if (propertyName == "SetPoint")
            {
                ErrorMessage = VerifySetPoint();
            }

            // Makes WPF re-query CanExecute on commands listening to RequerySuggested, so the
            // buttons follow the new error state.
            CommandManager.InvalidateRequerySuggested();
            return ErrorMessage;
        }

        /// <summary>
        /// Validation for a valid program selection
        /// </summary>
        /// <returns> The string.</returns>
        private string VerifyProgram()
        {
            // Validates the entry held by the dialog, whose POU number is updated from
            // SelectedProgramEntry only during initialization or Apply; with no entry there is
            // nothing to check.
            if (InterruptEntry == null)
            {
                return string.Empty;
            }

            // _invalidPouid (0) marks an entry with no program assigned; the message names the
            // interrupt type.
            if (InterruptEntry.PouNumber == _invalidPouid)
            {
                return string.Format(Resources.UserInterruptInvalidMessage, InterruptEntry.InterruptType);
            }

            // ConfigObj is asked with this entry's instance number and POU number, and a positive
            // answer reports the program as already taken.
            if (ConfigObj.IsPOUUsed(InterruptEntry.InterruptInstance, InterruptEntry.PouNumber))
            {
                return PresentationAndUIRes.InterruptDuplicateProgramMessage;
            }

            return string.Empty;
        }

        /// <summary>
        /// Validation for a valid embedded input selection
        /// </summary>
        /// <returns> The Embedded input.</returns>
        private string VerifyEmbeddedInput()
        {
            if (!IsEiiInterruptTypeSelected)
            {
                return string.Empty;
            }

            var selectedInput = 0;
            // Position of the IS field in the type's field list. If the type has no IS field, this
            // equals the field count and the bounds check below skips every entry. For example,
            // fields AS, IS give index 1, and a stored Value of True,3 yields input 3.
            var fieldIndex = SelectedInterruptType.Fields.TakeWhile(fields => fields.Name != "IS").Count();
            var isEmbeddedInputTypeUsed = false;
            
            // Scans every stored entry of the same group; an input is in use when an entry with a
            // different InterruptInstance holds the same number at that position.
            foreach (var item in ConfigObj.GetSpecificTypeEntryList(SelectedInterruptType.GetGroup()))
            {
                if (item.Value == null)
                {
                    continue;
                }

                var values = item.Value.Split(_separator);
                if (fieldIndex < values.Length)
                {
                    // A value that does not parse leaves selectedInput at 0 for the comparison.
                    int.TryParse(values[fieldIndex], out selectedInput);

                    if ((int)SelectedEmbeddedInput.Value == selectedInput && InterruptEntry.InterruptInstance != item.InterruptInstance)
                    {
                        isEmbeddedInputTypeUsed = true;
                        break;
                    }
                }
            }

            if (isEmbeddedInputTypeUsed == false)
            {
                return string.Empty;
            }

            // After the break, selectedInput holds the clashing number, so the message names that
            // input, e.g. IO_EM_DI_03.
            return string.Format(PresentationAndUIRes.InterruptInputSelectUsedMessage, string.Format(_embeddedInputPrefix, selectedInput));
        }

        /// <summary>
        /// Validation for a valid SetPoint value
        /// </summary>
        /// <returns> The string.</returns>
        private string VerifySetPoint()
        {
            // Only HSC interrupts use a set point.
            if (!IsHscInterruptTypeSelected)
            {
                return string.Empty;
            }

            // The int is turned back into invariant text, and any negative value then contains a
            // minus sign and fails the digits-only pattern.
            Regex digitCheck = new Regex("^[0-9]+$");
            if (digitCheck.IsMatch(SetPoint.ToString(CultureInfo.InvariantCulture)) == false)
            {
                return PresentationAndUIRes.InterruptInvalidSetPointRangeMessage;
            }

            int temp = 0;
            // The accepted range is therefore 0 to 65535: 1200 passes, while 70000 and -5 both get
            // the range message.
            if (int.TryParse(SetPoint.ToString(CultureInfo.InvariantCulture), out temp) && temp < 65536)
            {
                return string.Empty;
            }

            return PresentationAndUIRes.InterruptInvalidSetPointRangeMessage;
        }

        /// <param name="entry"> The entry.</param>
        private void InitializeInterruptEntry(Micro800InterruptData.InterruptEntry entry)
        {
            // Cleared first so an entry from an earlier initialization does not survive; with no
            // ConfigObj, InterruptEntry stays null.
            InterruptEntry = null;

            if (ConfigObj == null)
            {
                return;
            }

            // Property changes from here to the end count as initialization and leave
            // _haveAppliedSettings true.
            _isInitializing = true;

            if (entry == null && InterruptTypeGroupList != null)
            {
                // Create path: selecting the first group also runs the setter's default picks. The
                // option flags are then reset and a fresh entry is filled in.
                SelectedInterruptTypeGroup = InterruptTypeGroupList.Count > 0 ? InterruptTypeGroupList[0] : null;
                InitializeProperties();
                entry = new Micro800InterruptData.InterruptEntry();
                // Takes the first type in the group whose number no existing interrupt uses; if
                // none is free, the setter's earlier choice stays.
                foreach (var type in (from type in InterruptTypeList select new { type, isUsed = ConfigObj.InterruptList.Exists(data => data.InterruptInstance == type.Number) }).Where(a => a.isUsed == false).Select(a => a.type))
                {
                    SelectedInterruptType = type;
                    break;
                }

                if (SelectedInterruptType != null)
                {
                    entry.InterruptInstance = SelectedInterruptType.Number;
                    entry.InterruptType = SelectedInterruptType.Name;
                }

                // Likewise takes the first program not assigned to any existing interrupt.
                foreach (var program in ProgramsList.Where(program => ConfigObj.InterruptList.Exists(data => data.PouNumber == program.PouNumber) == false))
                {
                    SelectedProgramEntry = program;
                    break;
                }

                if (SelectedProgramEntry != null)
                {
                    entry.AssignedPou = SelectedProgramEntry.Name;
                    entry.PouNumber = SelectedProgramEntry.PouNumber;
                }

                InterruptEntry = entry;
            }
            else
            {
                // Edit path: the entry is fetched from ConfigObj by its instance number, and its
                // group, type and program are selected.
                InterruptEntry = ConfigObj.GetSpecificEntryInstance(entry.InterruptInstance);
                LoadInterrupt(InterruptEntry);
            }

            // -1 when no entry could be set up.
            InterruptInstance = InterruptEntry != null ? InterruptEntry.InterruptInstance : -1;

            // Locates the device's IOConfig object; when it is absent, the embedded IO fields stay
            // null and SelectedEmbeddedInput skips its edge-bit read.
            _ioConfigObj = CCWSingleton.Instance.GetDeviceInfo().FindObject(SuperTDBConstants.GUID_IOConfig, 65535) as IOConfig;

            if (_ioConfigObj != null)
            {
                _embeddedIoObj = _ioConfigObj.EmbeddedIO;
                _embeddedIoConfigElement = _embeddedIoObj.ConfigElement;
            }

            // Options are loaded after the embedded IO element is known, so setting
            // SelectedEmbeddedInput here can read the edge bit.
            LoadInterruptParameters(InterruptEntry);
            // Remembers the input at load time for the bit clearing in ExecuteApply.
            _previousSelectedEmbeddedInput = SelectedEmbeddedInput;
            _isInitializing = false;
        }

        /// <param name="interruptEntry"> The interrupt entry.</param>
        private void LoadInterrupt(Micro800InterruptData.InterruptEntry interruptEntry)
        {
            if (interruptEntry != null)
            {
                // The group is found by substring: the first group whose Name appears in the
                // entry's InterruptType text.
                SelectedInterruptTypeGroup = InterruptTypeGroupList != null ? InterruptTypeGroupList.Find(x => interruptEntry.InterruptType.Contains(x.Name)) : null;
                SelectedInterruptTypeGroupValue = SelectedInterruptTypeGroup != null ? SelectedInterruptTypeGroup.FullName : string.Empty;

                // The type is found by matching the entry's instance number against
                // ConfigObj.InterruptTypes and then locating that type in the group's list. The
                // program is matched by the name ConfigObj reports as assigned to the entry.
                SelectedInterruptType = InterruptTypeList != null ? InterruptTypeList.Find(x => x.Equals(ConfigObj.InterruptTypes.Find(type => type.Number == interruptEntry.InterruptInstance))) : null;
                SelectedInterruptTypeValue = SelectedInterruptType != null ? SelectedInterruptType.Name : string.Empty;
                SelectedProgramEntry = ProgramsList != null ? ProgramsList.Find(x => x.Name.Equals(ConfigObj.PouNameAssignedTo(interruptEntry))) : null;
            }
        }

        /// <param name="entry"> The entry.</param>
        private void LoadInterruptParameters(Micro800InterruptData.InterruptEntry entry)
        {
            // Nothing is loaded without an entry, a known type or a stored Value, and the option
            // properties then keep their current values.
            if (entry == null)
            {
                return;
            }

            var interruptType = ConfigObj.GetInterruptType(entry);
            if (interruptType == null)
            {
                return;
            }

            if (entry.Value == null)
            {
                return;
            }

            try
            {
                InterruptInstance = entry.InterruptInstance;
                var parsedValue = entry.Value.Split(_separator);

                // Values are applied only when the stored count matches the type's field count; a
                // mismatched string is ignored rather than partly applied.
                if (parsedValue.Length == interruptType.Fields.Count)
                {
                    var index = 0;
                    foreach (var field in interruptType.Fields)
                    {
                        // Each field name is turned into a property name through _propertyMapping
                        // and set by reflection, so the mapped names must match the property names
                        // exactly. A field name absent from the map throws, and the catch below
                        // logs it.
                        var propertyInfo = GetType().GetProperty(_propertyMapping[field.Name]);
                        if (propertyInfo.PropertyType == typeof(CustomComboBoxViewModel))
                        {
                            int currentSelectionValue;
                            if (Int32.TryParse(parsedValue[index++], out currentSelectionValue))
                            {
                                // Combo-box fields store the input number, which is matched
                                // against EmbeddedInputList by Value.
                                propertyInfo.SetValue(this, EmbeddedInputList.FirstOrDefault(x => (int)x.Value == currentSelectionValue), null);
                            }
                        }
                        else
                        {
                            // Other fields are converted from text to the property type, e.g. True
                            // to a bool, or 1200 to an int for SetPoint.
                            propertyInfo.SetValue(this, Convert.ChangeType(parsedValue[index++], propertyInfo.PropertyType), null);
                        }
                    }
                }

                // Records the loaded input so a later change of input can clear its edge bit.
                if (IsEiiInterruptTypeSelected)
                {
                    _previousSelectedEmbeddedInput = SelectedEmbeddedInput;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, and any properties set before the failure keep their new
                // values.
                Logger.ErrorFormat(@"Error while loading interrupt instance: {0}", ex.Message);
            }
        }

        /// <param name="entry"> The entry.</param>
        private void SaveInterrupt(Micro800InterruptData.InterruptEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            // Without a known interrupt type, Value is left unchanged.
            var interruptType = ConfigObj.GetInterruptType(entry);
            if (interruptType == null)
            {
                return;
            }

            var serializedValue = new StringBuilder();

            // Reads each field's property in field order and joins the results with commas,
            // storing combo-box fields by Value rather than by label. For example, fields AS, MV,
            // SP holding true, false and 1200 give True,False,1200.
            for (var i = 0; i < interruptType.Fields.Count; i++)
            {
                string value = string.Empty;
                if (GetType().GetProperty(_propertyMapping[interruptType.Fields[i].Name]).PropertyType == typeof(CustomComboBoxViewModel))
                {
                    value = ((CustomComboBoxViewModel)GetType().GetProperty(_propertyMapping[interruptType.Fields[i].Name]).GetValue(this, null)).Value.ToString();
                }
                else
                {
                    value = GetType().GetProperty(_propertyMapping[interruptType.Fields[i].Name]).GetValue(this, null).ToString();
                }

                if (i == interruptType.Fields.Count - 1)
                {
                    serializedValue.Append(value);
                }
                else
                {
                    serializedValue.Append(value + _separator);
                }
            }

            // A type without fields still gets a non-empty Value: the text of false.
            if (interruptType.Fields.Count == 0)
            {
                serializedValue.Append(false.ToString());
            }

            entry.Value = serializedValue.ToString();
        }

        /// <summary>
        /// Function: Event Mapping
        /// </summary>
        private readonly Dictionary<string, string> _propertyMapping = new Dictionary<string, string>
                                                                       {
                                                                           { "AS", "IsAutoStart" },
                                                                           { "MV", "IsOverflowMask" },
                                                                           { "MN", "IsUnderflowMask" },
                                                                           { "MH", "IsHighPresetMask" },
                                                                           { "ML", "IsLowPresetMask" },
                                                                           { "IS", "SelectedEmbeddedInput" },
                                                                           { "SP", "SetPoint" },
                                                                           { "ENABLED", "IsFunctionEnabled" },
                                                                           { "PE", "PendingUserInterrupt" },
                                                                           { "LS", "LostUserInterrupt" },
                                                                           { "EX", "ExecutingUserInterrupt" }
                                                                       };

        /// <summary>
        /// Starts true, meaning nothing is pending; any property change outside initialization sets
        /// it false, and ExecuteApply sets it back to true.
        /// </summary>
        private bool _haveAppliedSettings = true;

        /// <summary>
        /// Event is invoked when the property get changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The on Property Changed
        /// </summary>
        /// <param name="propertyName"> The property name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }

            // Every notification doubles as change tracking: outside initialization it marks the
            // settings as not yet applied, which enables Apply.
            _haveAppliedSettings = _isInitializing;
        }

        private void InitializeProperties()
        {
            // Resets each option flag and SetPoint to its default for a new entry; the selections
            // are left to the group setter and the picks that follow.
            IsAutoStart = false;
            IsOverflowMask = false;
            IsUnderflowMask = false;
            IsHighPresetMask = false;
            IsLowPresetMask = false;
            SetPoint = 0;
            IsFunctionEnabled = false;
            PendingUserInterrupt = false;
            LostUserInterrupt = false;
            ExecutingUserInterrupt = false;
        }

        /// <returns> The list.</returns>
        private List<Micro800InterruptData.InterruptType> GetInterruptTypes()
        {
            // Null until a group is chosen.
            if (_selectedInterruptTypeGroup == null)
            {
                return null;
            }

            // Returns the selected group's types; in create mode, types whose number an existing
            // interrupt uses are dropped, and in edit mode all are kept.
            return (from type in ConfigObj.GetSpecificTypelist(SelectedInterruptTypeGroup.Name) select new { type, isUsed = ConfigObj.InterruptList.Exists(data => data.InterruptInstance == type.Number) } into a where IsConfiguring == true || !a.isUsed select a.type).ToList();
        }

        /// <returns> The list.</returns>
        private List<InterruptTypeGroup> GetInterruptTypeGroupList()
        {
            // A group counts as fully used when its stored entry count equals its type count, e.g.
            // 2 entries for 2 types, and such groups are hidden in create mode. Each remaining
            // group is paired with its localized full name.
            return (from groupName in ConfigObj.InterruptGroups select new { groupName, isAllUsed = ConfigObj.GetSpecificTypeEntryList(groupName).Count == ConfigObj.GetSpecificTypelist(groupName).Count } into a where IsConfiguring == true || !a.isAllUsed select new { a, fullName = GetGroupFullName(a.groupName) } into f select new InterruptTypeGroup(f.fullName, f.a.groupName)).ToList();
        }

        /// <summary>
        /// Function: resource manager executing
        /// </summary>
        public string GetGroupFullName(string groupName)
        {
            // Builds the resource key from the group name, e.g. STI gives
            // InterruptSTIFullNameCaption; ResourceManager.GetString returns null when the key
            // does not exist.
            var groupNameKey = @"Interrupt" + groupName + @"FullNameCaption";
            return PresentationAndUIRes.ResourceManager.GetString(groupNameKey, PresentationAndUIRes.Culture);
        }

        /// <returns> The list.</returns>
        private List<Micro800InterruptData.PouEntry> GetPrograms()
        {
            if (ConfigObj == null)
            {
                return null;
            }

            // Refreshes the POU list from the project resource on every call, before filtering.
            ConfigObj.UpdatePrograms(Micro800Utility.GetMicro800Resource());

            var currentPouNumber = _invalidPouid;

            // For a new interrupt, InterruptId is -1, so currentPouNumber stays at _invalidPouid
            // unless an entry with that number exists.
            var instance = ConfigObj.GetSpecificEntryInstance(InterruptId);

            if (instance != null)
            {
                currentPouNumber = instance.PouNumber;
            }

            // Keeps programs that no interrupt uses, plus the one already assigned to the
            // interrupt being edited so it stays selectable.
            return (from entry in ConfigObj.PouList select new { entry, isUsed = ConfigObj.InterruptList.Exists(data => entry.PouNumber == data.PouNumber) } into a where a.isUsed == false || currentPouNumber == a.entry.PouNumber select a.entry).ToList();
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                // No object-level error; validation works per property through the indexer.
                return null;
            }
        }

        /// <summary>
        /// Indexer property that takes in columnName and runs the validations for that property.
        /// </summary>
        /// <param name="columnName"> The column name.</param>
        /// <returns> The string.</returns>
        public string this[string columnName]
        {
            get
            {
                // The binding engine calls this for each bound property name; every call also
                // updates ErrorMessage and the command states.
                return GetValidationError(columnName);
            }
        }

        #endregion IDataErrorInfo Members
    }
}
