/*
 * View model for one configured user interrupt, plus small helper types for group lists and
 * events. An Interrupt is built from an interrupt entry and the interrupt configuration objects.
 * It resolves the entry's type, group and assigned program, then splits the entry's
 * comma-separated value and writes each part into a property through _propertyMapping and
 * reflection. Most setters also append text to a shared StringBuilder, so the parameter tooltip
 * depends on the order in which values are set, and every rebuild must clear it first. A rename of
 * the assigned POU triggers the same rebuild.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.UserInterrupt
{
    using Micro800InterruptData = SELDALOR.BridgedObjects.BridgedInterruptData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.ComponentModel;

    using SELDALOR.CCWShellUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Logger;

    /// <summary>
    /// Pairs a group's display caption with its short name. ToString returns the full caption, so a
    /// control that shows items by ToString displays that caption.
    /// </summary>
    public class InterruptTypeGroup
    {
        public string FullName { get; private set; }

        public string Name { get; private set; }

        public InterruptTypeGroup(string fullName, string name)
        {
            this.FullName = fullName;
            this.Name = name;
        }

        public override string ToString()
        {
            return this.FullName;
        }
    }

    /// <summary>
    /// Carries an interrupt entry together with its EII edge flag to event handlers.
    /// </summary>
    public class InterruptEventArgs : EventArgs
    {
        public bool EiiEdgeConfigured;
        public Micro800InterruptData.InterruptEntry InterruptEntry { get; set; }

        public InterruptEventArgs(Micro800InterruptData.InterruptEntry interruptEntry, bool eiiEdgeConfigured)
        {
            this.InterruptEntry = interruptEntry;
            this.EiiEdgeConfigured = eiiEdgeConfigured;
        }
    }

    #region Interrupt

    public class Interrupt : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Same format as EmbeddedInputConverter: input 3 appears in the tooltip as IO_EM_DI_03.
        /// </summary>
        private const string _embeddedInputPrefix = "IO_EM_DI_{0:D2}";
        private const char _separator = ',';
        #endregion

        #region Fields

        private static CCWLogger logger;

        private string _selectedInterruptTypeGroup;
        private string _selectedProgramEntry;
        private string _selectedInterruptType;
        private int _selectedEmbeddedInput;
        private bool _isExpanded;
        private bool _isAutoStart;
        private bool _isOverflowMask;
        private bool _isUnderflowMask;
        private bool _isHighPresetMask;
        private bool _isLowPresetMask;
        private int _setPoint;
        private bool _isFunctionEnabled;
        private bool _pendingUserInterrupt;
        private bool _lostUserInterrupt;
        private bool _executingUserInterrupt;
        private bool _eiiEdgeConfigured;

        #endregion

        #region Properties
        /// <summary>
        /// The logger is created on first use from the declaring type and then shared by all
        /// instances.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        protected static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        /// <summary>
        /// Maps each field name of an interrupt type to the property that LoadInterrupt sets by
        /// reflection. A field name missing here throws KeyNotFoundException, which LoadInterrupt
        /// catches and logs.
        /// </summary>
        private readonly Dictionary<string, string> _propertyMapping = new Dictionary<string, string>
                {
                    {"AS", "IsAutoStart"},
                    {"MV", "IsOverflowMask"},
                    {"MN", "IsUnderflowMask"},
                    {"MH", "IsHighPresetMask"},
                    {"ML", "IsLowPresetMask"},
                    {"IS", "SelectedEmbeddedInput"},
                    {"SP", "SetPoint"},
                    {"ENABLED", "IsFunctionEnabled"},
                    {"PE", "PendingUserInterrupt"},
                    {"LS", "LostUserInterrupt"},
                    {"EX", "ExecutingUserInterrupt"}
                };

        public Micro800DeviceDetailsDataModel.UserInterruptObjects ConfigObj { get; private set; }
        /// <summary>
        /// POU whose rename events trigger a rebuild. It is null when no POU of the resource
        /// matches the entry's POU number.
        /// </summary>
        private ZalveLia.Acf.Control.IAcfPou acfPou { get; set; }

        public Micro800InterruptData.InterruptEntry InterruptEntry { get; private set; }

        public string SelectedInterruptTypeGroup
        {
            get
            {
                return _selectedInterruptTypeGroup;
            }
            set
            {
                if (value != _selectedInterruptTypeGroup)
                {
                    _selectedInterruptTypeGroup = value;
                    // The four Is*InterruptTypeSelected values are computed from this string, so
                    // their change is announced together with it.
                    this.OnPropertyChanged("SelectedInterruptTypeGroup");
                    this.OnPropertyChanged("IsUpmInterruptTypeSelected");
                    this.OnPropertyChanged("IsStiInterruptTypeSelected");
                    this.OnPropertyChanged("IsHscInterruptTypeSelected");
                    this.OnPropertyChanged("IsEiiInterruptTypeSelected");
                }
            }
        }

        public string SelectedProgramEntry
        {
            get
            {
                return _selectedProgramEntry;
            }
            set
            {
                // A null value is ignored and leaves the previous selection in place; the same
                // holds for SelectedInterruptType.
                if (value != null && !value.Equals(_selectedProgramEntry))
                {
                    _selectedProgramEntry = value;
                    this.OnPropertyChanged("SelectedProgramEntry");
                }
            }
        }

        public string SelectedInterruptType
        {
            get
            {
                return _selectedInterruptType;
            }
            set
            {
                if (value != null && !value.Equals(_selectedInterruptType))
                {
                    _selectedInterruptType = value;
                    this.OnPropertyChanged("SelectedInterruptType");
                }
            }
        }

        public string SelectedInterruptId
        {
            get
            {
                // Empty when there is no entry; otherwise the entry's instance number as text.
                return this.InterruptEntry == null ? string.Empty : this.InterruptEntry.InterruptInstance.ToString();
            }
        }

        public int SelectedEmbeddedInput
        {
            get
            {
                return _selectedEmbeddedInput;
            }
            set
            {
                // This raises a change even for an equal value. The tooltip fragment is appended
                // on every set, so setting the input twice lists it twice.
                _selectedEmbeddedInput = value;
                this.OnPropertyChanged("SelectedEmbeddedInput");
                _parameterToolTipStringBuilder.Append(String.Format(_embeddedInputPrefix, value) + _separator + " ");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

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
                    this.OnPropertyChanged("IsAutoStart");
                }

                // The label is appended on every true assignment, changed or not, and is never
                // removed here; only a rebuild that clears the builder drops it. The four mask
                // setters below follow the same rule.
                if (value)
                {
                    _parameterToolTipStringBuilder.Append(PresentationAndUIRes.AutoStartLabel + _separator + " ");
                }
            }
        }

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
                    this.OnPropertyChanged("IsOverflowMask");
                }

                if (value)
                {
                    _parameterToolTipStringBuilder.Append(PresentationAndUIRes.OverflowMaskLabel + _separator + " ");
                }
            }
        }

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
                    this.OnPropertyChanged("IsUnderflowMask");
                }

                if (value)
                {
                    _parameterToolTipStringBuilder.Append(PresentationAndUIRes.UnderflowMaskLabel + _separator + " ");
                }
            }
        }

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
                    this.OnPropertyChanged("IsHighPresetMask");
                }

                if (value)
                {
                    _parameterToolTipStringBuilder.Append(PresentationAndUIRes.HighPresetMaskLabel + _separator + " ");
                }
            }
        }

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
                    this.OnPropertyChanged("IsLowPresetMask");
                }

                if (value)
                {
                    _parameterToolTipStringBuilder.Append(PresentationAndUIRes.LowPresetMaskLabel + _separator + " ");
                }
            }
        }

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
                    this.OnPropertyChanged("SetPoint");
                }

                // Appended for every value, zero included, using the set-point label format filled
                // with the value and the unit.
                _parameterToolTipStringBuilder.Append(String.Format(PresentationAndUIRes.SetPointLabel, value, PresentationAndUIRes.InterruptSetPointUnit) + _separator + " ");
            }
        }

        public bool IsFunctionEnabled
        {
            get
            {
                return _isFunctionEnabled;
            }
            set
            {
                // The enable flag and the three status flags below only raise change notifications
                // and add nothing to the tooltip.
                if (value != _isFunctionEnabled)
                {
                    _isFunctionEnabled = value;
                    this.OnPropertyChanged("IsFunctionEnabled");
                }
            }
        }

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
                    this.OnPropertyChanged("PendingUserInterrupt");
                }
            }
        }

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
                    this.OnPropertyChanged("LostUserInterrupt");
                }
            }
        }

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
                    this.OnPropertyChanged("ExecutingUserInterrupt");
                }
            }
        }

        /// <summary>
        /// During a build this collects tooltip fragments in order: first
        /// SetInterruptEntryPropertyValues, then the parameter setters, then EiiEdgeConfigured.
        /// Every fragment except the edge text ends with a comma and a space.
        /// </summary>
        private readonly StringBuilder _parameterToolTipStringBuilder = new StringBuilder();

        public string ParameterToolTipValue
        {
            get
            {
                // Trims the trailing space first and then trailing commas, so "P, A, " becomes "P,
                // A".
                var result = _parameterToolTipStringBuilder.ToString().TrimEnd().TrimEnd(_separator);
                return result;
            }
        }

        /// <summary>
        /// Set from the entry by LoadInterrupt.
        /// </summary>
        public int InterruptInstance { get; set; }

        /// <summary>
        /// This Boolean Function will return true when the user selects EII. false for everything else.
        /// </summary>
        public bool IsEiiInterruptTypeSelected
        {
            get
            {
                // The selected group only has to occur somewhere within the EII caption, because
                // Contains is a substring test. The three checks below work the same way.
                return !string.IsNullOrEmpty(SelectedInterruptTypeGroup) && PresentationAndUIRes.InterruptEIIFullNameCaption.Contains(SelectedInterruptTypeGroup);
            }
        }

        /// <summary>
        /// This Boolean Function will return true when the user selects STI. false for everything else.
        /// </summary>
        public bool IsStiInterruptTypeSelected
        {
            get
            {
                return !string.IsNullOrEmpty(SelectedInterruptTypeGroup) && PresentationAndUIRes.InterruptSTIFullNameCaption.Contains(SelectedInterruptTypeGroup);
            }
        }

        /// <summary>
        /// This Boolean Function will return true when the user selects HSC. false for everything else.
        /// </summary>
        public bool IsHscInterruptTypeSelected
        {
            get
            {
                return !string.IsNullOrEmpty(SelectedInterruptTypeGroup) && PresentationAndUIRes.InterruptHSCFullNameCaption.Contains(SelectedInterruptTypeGroup);
            }
        }

        /// <summary>
        /// This Boolean Function will return true when the user selects UPM. false for everything else.
        /// </summary>
        public bool IsUpmInterruptTypeSelected
        {
            get
            {
                return !string.IsNullOrEmpty(SelectedInterruptTypeGroup) && PresentationAndUIRes.InterruptUPMUIFullNameCaption.Contains(SelectedInterruptTypeGroup);
            }
        }

        public bool EiiEdgeConfigured
        {
            get
            {
                return this._eiiEdgeConfigured;
            }

            set
            {
                _eiiEdgeConfigured = value;
                OnPropertyChanged("EIIEdgeConfigured");

                // Edge text is added only when the group is EII, so the group must be set before
                // this property. The text is appended with no separator, so it must be the last
                // fragment.
                if (this.IsEiiInterruptTypeSelected)
                {
                    _parameterToolTipStringBuilder.Append(PresentationAndUIRes.EdgeTriggerOnLabelText);
                    if (value == true)
	                {
		                this._parameterToolTipStringBuilder.Append(PresentationAndUIRes.EmbeddedIORisingRangeValue) ;

	                }

                    else
                    {
                        this._parameterToolTipStringBuilder.Append(PresentationAndUIRes.EmbeddedIOFallingRangeValue);
                    }

                }


                // Announced whether or not edge text was added, since earlier setters may already
                // have changed the tooltip during a rebuild.
                OnPropertyChanged("ParameterToolTipValue");

            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The order matters. The entry values set the group first, which
        /// IsEiiInterruptTypeSelected needs, and they put the program name first in the tooltip.
        /// LoadInterrupt then fills the parameters, and the edge flag goes last. interruptEntry
        /// must not be null, because its POU number is read here.
        /// </summary>
        public Interrupt(UserInterruptObjects configObjects, Micro800InterruptData.InterruptEntry interruptEntry, bool eiiEdgeConfigured)
        {
            this.ConfigObj = configObjects;
            this.InterruptEntry = interruptEntry;
            this.SetInterruptEntryPropertyValues();
            this.LoadInterrupt(this.InterruptEntry);

            acfPou = GetSpeficAcfPou(InterruptEntry.PouNumber);
            if (acfPou != null)
            {
                acfPou.PropertyChanged += acfPou_PropertyChanged;
            }
            this.EiiEdgeConfigured = eiiEdgeConfigured;
        }

        /// <summary>
        /// Same build as the constructor above, but the edge flag is read from the element's
        /// EIIEdgeConfigure mask at the bit for SelectedEmbeddedInput, which is why it follows
        /// LoadInterrupt. With a null element the flag stays false and no edge text is added.
        /// </summary>
        public Interrupt(UserInterruptObjects configObjects, Micro800InterruptData.InterruptEntry interruptEntry, EmbeddedIOConfigElement embeddedIoConfigElement)
        {
            this.ConfigObj = configObjects;
            this.InterruptEntry = interruptEntry;
            this.SetInterruptEntryPropertyValues();
            this.LoadInterrupt(this.InterruptEntry);
            acfPou = GetSpeficAcfPou(InterruptEntry.PouNumber);
            if (acfPou != null)
            {
                acfPou.PropertyChanged += acfPou_PropertyChanged;
            }
            if (embeddedIoConfigElement != null)
            {
                this.EiiEdgeConfigured = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.BitMath.BitIsSet(embeddedIoConfigElement.EIIEdgeConfigure, SelectedEmbeddedInput);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the resource's POU whose Id, as a 64-bit value, equals pouNumber. It returns
        /// null when the resource has no POU list or no POU matches.
        /// </summary>
        private ZalveLia.Acf.Control.IAcfPou GetSpeficAcfPou(long pouNumber)
        {
            var pous = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.AcfUtil.GetResourcePous(Micro800Utility.GetMicro800Resource());
            if (pous == null)
            {
                return null;
            }

            var allPous = pous.Cast<ZalveLia.Acf.Control.IAcfPou>().ToList();
            return allPous.Find(x => x.Id.ToInt64().Equals(pouNumber));
        }

        private void SetInterruptEntryPropertyValues()
        {
            // Without config objects or an entry nothing is set, and the tooltip gets no program
            // fragment.
            if (this.ConfigObj == null || this.InterruptEntry == null)
            {
                return;
            }

            // The interrupt type is matched by its Number against the entry's instance number.
            // With no match, the group, type and program stay as they were.
            var interrupt = ConfigObj.InterruptTypes.Find(type => type.Number.Equals(this.InterruptEntry.InterruptInstance));
            if (interrupt == null)
            {
                return;
            }

            this.SelectedInterruptTypeGroup = GetGroupFullName(interrupt.GetGroup());
            this.SelectedInterruptType = interrupt.Name;

            this.SelectedProgramEntry = this.ConfigObj.PouNameAssignedTo(this.InterruptEntry);
            // The program name is the first tooltip fragment, so this method must run before
            // LoadInterrupt.
            this._parameterToolTipStringBuilder.Append(this.SelectedProgramEntry + _separator + " ");
        }

        private void acfPou_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a rename matters. The program list is refreshed and everything is rebuilt from
            // the entry. The edge flag is then assigned to itself, because the rebuild cleared its
            // tooltip text.
            if (e.PropertyName.Equals("Name"))
            {
                this.ConfigObj.UpdateProgramsWhenNameChanges(Micro800Utility.GetMicro800Resource());
                ReloadInterrupt();
                EiiEdgeConfigured = _eiiEdgeConfigured;
                this.OnPropertyChanged("ParameterToolTipValue");
            }
        }

        private void LoadInterrupt(Micro800InterruptData.InterruptEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            Micro800InterruptData.InterruptType interruptType = this.ConfigObj.GetInterruptType(entry);
            if (interruptType == null)
            {
                return;
            }

            // An entry without a value keeps the property defaults.
            if (entry.Value == null)
            {
                return;
            }

            try
            {
                this.InterruptInstance = entry.InterruptInstance;
                // Each comma-separated part belongs to the type field at the same position, so the
                // two counts must match; otherwise no parameter is set.
                string[] parameters = entry.Value.Split(',');

                if (parameters.Length == interruptType.Fields.Count)
                {
                    int index1 = 0;

                    foreach (Micro800InterruptData.Fields field in interruptType.Fields)
                    {
                        PropertyInfo property = this.GetType().GetProperty(_propertyMapping[field.Name]);
                        if (property != null)
                        {
                            // Convert.ChangeType parses the text to the property's type: for
                            // example, "100" for field SP sets SetPoint to 100. The setter then
                            // appends its tooltip fragment.
                            property.SetValue(this, Convert.ChangeType(parameters[index1++], property.PropertyType), null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed parse or an unknown field ends the loop. Properties set before it keep
                // their values, and the error is only logged.
                Logger.ErrorFormat("Error while loading interrupt instance: {0}", ex.Message);
            }
        }

        public string GetGroupFullName(string groupName)
        {
            // For example, group "STI" reads resource key InterruptSTIFullNameCaption.
            // ResourceManager.GetString returns null for a missing key.
            string key = "Interrupt" + groupName + "FullNameCaption";
            return PresentationAndUIRes.ResourceManager.GetString(key, PresentationAndUIRes.Culture);
        }

        public void RefreshDataContext(bool eiiConfigureEdge)
        {
            // The rebuild runs first so the group is known before the edge flag adds its text.
            ReloadInterrupt();
            this.EiiEdgeConfigured = eiiConfigureEdge;
        }

        private void ReloadInterrupt()
        {
            // Clearing first stops each rebuild from appending a second copy of every fragment.
            _parameterToolTipStringBuilder.Clear();
            SetInterruptEntryPropertyValues();
            LoadInterrupt(InterruptEntry);
        }

        /// <summary>
        /// Clears the edge bit for SelectedEmbeddedInput in the device's embedded I/O config
        /// element. It returns quietly if the I/O config, the embedded I/O or the element is
        /// missing, and it does not change this object's EiiEdgeConfigured or tooltip.
        /// </summary>
        public void ResetEdgeTrigger()
        {

            var info = CCWSingleton.Instance.GetDeviceInfo();

            var ioConfigObject = info.FindObject(SuperTDBConstants.GUID_IOConfig, 0xffff) as IOConfig;
            if (ioConfigObject == null)
            {
                return;
            }

            var embeddedInput = ioConfigObject.EmbeddedIO;

            if (embeddedInput == null)
            {
                return;
            }

            var elem = embeddedInput.ConfigElement;
            if (elem != null)
            {
                elem.EIIEdgeConfigure = BitMath.SetBit(elem.EIIEdgeConfigure, this.SelectedEmbeddedInput, false);
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // No event is raised when nothing is subscribed.
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, e);
            }
        }
        #endregion
    }

    #endregion
    }
