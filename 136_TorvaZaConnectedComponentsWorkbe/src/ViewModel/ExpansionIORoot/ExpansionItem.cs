/*
 * Presents one expansion I/O slot of the device configuration as a bindable view model. It does
 * this by looking up the slot's config element in the shared ExpansionIOConfig held by DeviceInfo.
 * Refresh copies the module identity from that element, asks the IO module manager whether the
 * module is supported and what its catalog is, and raises property notifications. The item also
 * edits the element in place: edits to the module-missing behaviour and scan interval are written
 * straight back to the element and reported to DeviceInfo and the parent view model. The item
 * subscribes to ConfigurationChanged in its constructor, so CleanUp must be called to detach that
 * handler.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SELDALOR.IOFramework;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UIHelper;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

#endregion

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ExpansionIORoot
{
    [SuppressMessage("ReSharper", "All")]
    public class ExpansionItem: CCWViewModelBase
    {
        #region Data Members

        /// <summary>
        /// Owning view model, called back to revalidate optional status across all slots and to
        /// recompute expansion scan parameters after edits.
        /// </summary>
        protected ExpansionIORootViewModel _parent;
        protected ExpansionIOConfig _expansionIOConfig;
        private IOObject _ioObject;
        private IOObjectExpansion _ioObjectExpansion;

        /// <summary>
        /// Element for this slot found by Refresh; stays null when the slot holds no expansion
        /// object, and most scan properties read through it.
        /// </summary>
        protected ExpansionIOConfigElement _expansionIOConfigElement;
        private ScanPriorityParser scanPriorityParser;

        /// <summary>
        /// Holds exactly three entries (Fault, DoNotFault, NotApplicable), matched by display name
        /// rather than by reference elsewhere.
        /// </summary>
        private ObservableCollection<CustomComboBoxViewModel> _moduleMissingBehaviorValues;

        private bool _optionalFeatureSupported;

        private int _slotNumber;
        private bool? _isOptional;
        private string _catalogID;
        private UInt16 _vendorID;
        private UInt16 _productType;
        private UInt16 _productCode;
        private UInt16 _seriesRev;

        private IIOModuleManager _iioModuleManager;

        #endregion

        #region Constructor

        public bool OptionalStatusValid
        {
            get
            {
                return _expansionIOConfigElement != null && _expansionIOConfigElement.IsOptionalStatusValid;
            }
        }

        public bool? IsOptional
        {
            get
            {
                return _isOptional;
            }

            private set
            {
                _isOptional = value;
                NotifyPropertyChanged("IsOptional");    
            }
        }       

        public ObservableCollection<CustomComboBoxViewModel> ModuleMissingBehaviorValues
        {
            get
            {
                // Builds a new filtered collection on every read so the user can pick only Fault
                // or DoNotFault; NotApplicable is kept in the backing list because the getter of
                // SelectedModuleMissingBehavior can still return it.
                return new ObservableCollection<CustomComboBoxViewModel>(
                    _moduleMissingBehaviorValues.Where(x => x.DisplayName != PresentationAndUIRes.ModuleMissingBehaviorNotApplicable));
            }
        }

        public int SlotNumber
        {
            get
            {
                return _slotNumber;
            }
        }

        /// <summary>
        /// Returns the Catalog Number
        /// </summary>
        public string CatalogID
        {
            get
            {
                return _catalogID;
            }
            private set
            {
                _catalogID = value;
                OnPropertyChanged("CatalogID");
                OnPropertyChanged("CatalogDisplay");
            }
        }

        public string CatalogDisplay
        {
            get
            {
                if (string.IsNullOrEmpty(CatalogID))
                {
                    return PresentationAndUIRes.PresentationAndUIEmptyCaption;
                }
                return CatalogID;
            }
        }

        public CustomComboBoxViewModel SelectedModuleMissingBehavior
        {
            get
            {
                // Maps the stored flag onto an entry: true gives DoNotFault, false gives Fault,
                // and null or an unsupported module gives NotApplicable.
                if (_iioModuleManager != null && _iioModuleManager.IsModuleSupported(null, _vendorID, _productType, _productCode, _seriesRev))
                {
                    if (_isOptional != null)
                    {
                        if (_isOptional == true)
                        {
                            return _moduleMissingBehaviorValues.FirstOrDefault(
                                x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorDoNotFault);
                        }

                        else
                        {
                            return _moduleMissingBehaviorValues.FirstOrDefault(
                                x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorFault);
                        }
                    }
                    return _moduleMissingBehaviorValues.FirstOrDefault(
                                x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorNotApplicable);
                }

                return _moduleMissingBehaviorValues.FirstOrDefault(
                       x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorNotApplicable);
            }
            set
            {
                // Only the Fault entry yields false; any other value, including NotApplicable or
                // null, is treated as optional.
                bool isOptional = value == _moduleMissingBehaviorValues.FirstOrDefault(
                                                                    x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorFault) ? false : true;
                _isOptional = isOptional;

                if (_ioObjectExpansion != null)
                {
                    // Writes through the expansion object's element and marks the configuration
                    // edited before asking the parent to revalidate all slots.
                    _ioObjectExpansion.ConfigElement.IsOptionalModule = isOptional;
                    DeviceInfo.Instance.EditedConfiguationChanged(_expansionIOConfig);
                }
                _parent.UpdateExpansionsOptionalStatusValidity();
            }
        }

        public bool OptionalFeatureSupported
        {
            get
            {
                return _optionalFeatureSupported;
            }
            private set
            {
                _optionalFeatureSupported = value;
                NotifyPropertyChanged("OptionalFeatureSupported");
            }
        }

        public ExpansionItem(int zeroBasedIndex, ExpansionIORootViewModel parent)
        {
            // Slots are one-based, so index 0 becomes slot 1; Refresh matches this against
            // GetSlotID().
            _slotNumber = zeroBasedIndex + 1;
            _parent = parent;
            _moduleMissingBehaviorValues = new ObservableCollection<CustomComboBoxViewModel>
                                            {   new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorFault, (int)ModuleMissingBehaviorValue.Fault),
                                                new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorDoNotFault, (int)ModuleMissingBehaviorValue.DoNotFault),
                                                 new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorNotApplicable, (int)ModuleMissingBehaviorValue.NotApplicable)
                                            };    

            // Kick event listening on Device info
            _expansionIOConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
            if (_expansionIOConfig != null)
            {
                // Keeps the item in sync when the device configuration changes; the handler is
                // removed in CleanUp.
                _expansionIOConfig.ConfigurationChanged += new ExpansionIOConfig.ConfigChangedHandler(ExpansionIOConfig_ConfigurationChanged);
            }

            this.scanPriorityParser = new ScanPriorityParser();
            // Runs before Refresh because the scan-interval getters that Refresh notifies look up
            // entries in AvailableScanIntervals.
            this.InitScanIntervalOption(parent);
            Refresh();
        }

        /// <summary>
        /// Parameterless form leaves AvailableScanIntervals empty and the config null, so
        /// CanConfigScanPriority is false and the scan setters do nothing.
        /// </summary>
        public ExpansionItem()
        {
            this.InitScanIntervalOption();
        }


        private void InitScanIntervalOption(ExpansionIORootViewModel parent = null)
        {
            this.AvailableScanIntervals = new ObservableCollection<CustomComboBoxViewModel>();
            if (parent != null)  // for debug view
            {
                // With a parent the list always has two entries: the "no scan interval" option at
                // PriorityMin, then the parent's current custom interval as the last entry.
                AvailableScanIntervals.Add(new CustomComboBoxViewModel(PresentationAndUIRes.ExpansionIONoScanIntervalCaption, ScanPriority.PriorityMin));
                AvailableScanIntervals.Add(parent.SelectedCustomScanInterval);
            }
        }
        #endregion

        #region Destructor
        public override void CleanUp()
        {
            // Turn off Device info listener
            if (_expansionIOConfig != null)
            {
                // Removing a newly created delegate works because delegate equality compares
                // target and method.
                _expansionIOConfig.ConfigurationChanged -= new ExpansionIOConfig.ConfigChangedHandler(ExpansionIOConfig_ConfigurationChanged);
            }

            // Call parent cleanup
            base.CleanUp();
        }
        #endregion

        #region Methods

        private void Refresh()
        {
            // Resets the catalog and manager first so that, when no supported module is found, the
            // item shows the empty caption.
            CatalogID = string.Empty;
            _iioModuleManager = null;

            if (_expansionIOConfig != null)
            {
                _ioObject = _expansionIOConfig.ExpansionIOConfigs.FirstOrDefault(a => a.GetSlotID() == _slotNumber);

                if (_ioObject != null)
                {
                    _ioObjectExpansion = _ioObject as IOObjectExpansion;

                    if (_ioObjectExpansion != null)
                    {
                        _expansionIOConfigElement = _ioObjectExpansion.GetConfigElement() as ExpansionIOConfigElement;

                        if (_expansionIOConfigElement != null)
                        {
                            _vendorID = _expansionIOConfigElement.VendorID;
                            _productType = _expansionIOConfigElement.ProductType;
                            _productCode = _expansionIOConfigElement.ProductCode;
                            _seriesRev = _expansionIOConfigElement.SeriesRev;


                            IModuleKeeper ioFrameworkService = (IModuleKeeper)CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper);

                            if (ioFrameworkService != null)
                            {
                                _iioModuleManager = ioFrameworkService.IOModuleMgr;
                                if (_iioModuleManager != null && _iioModuleManager.IsModuleSupported(null, _vendorID, _productType, _productCode, _seriesRev))
                                {
                                    CatalogID = _iioModuleManager.GetModuleCatalogFromModuleProfile(null, _vendorID, _productType, _productCode);
                                    // Slot ID is converted back to zero-based for the presenter,
                                    // e.g. slot 3 is passed as 2.
                                    OptionalFeatureSupported = ExpansionIOPresenter.Instance.IsOptionalFeatureSupported(CatalogID, _ioObjectExpansion.GetSlotID() - 1);
                                } // end if                      
                                else
                                {
                                    OptionalFeatureSupported = false;
                                }// end else
                            }
                            IsOptional = _expansionIOConfigElement.IsOptionalModule;
                        }
                    }
                    else
                    {
                        _expansionIOConfigElement = null;
                    }
                }
                else
                {
                    _expansionIOConfigElement = null;
                }
            }
            // Scan-related properties have no backing fields and are derived from the element, so
            // they are re-announced after every refresh.
            this.RefreshScanPriority();
        }

        public void RefreshScanPriority()
        {
            this.NotifyPropertyChanged("AvailableScanIntervals");
            this.NotifyPropertyChanged("SelectedModuleScanInterval");
            this.NotifyPropertyChanged("IsFwSupportScanConfig");
            this.NotifyPropertyChanged("IsModuleSupportScanConfig");
            this.NotifyPropertyChanged("SelectedModuleScanIntervalDisplay");
        }

        /// <summary>
        /// Handles the ConfigurationChanged
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="eventArg"></param>
        void ExpansionIOConfig_ConfigurationChanged(object obj, DeviceConfigurationServiceInterface.NEOConfigChangedEventArgs eventArg)
        {
            // Looks the config up again instead of reusing the cached reference, so the item
            // follows the object DeviceInfo currently holds.
            _expansionIOConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
            Refresh();
            _parent.UpdateExpansionsOptionalStatusValidity();
            _parent.CalculateExpansionScanParam();
        }

        public void NotifyOptionalStatusValidChanged()
        {
            OnPropertyChanged("OptionalStatusValid");
            OnPropertyChanged("SelectedModuleMissingBehavior");
        }

        /// <summary>
        /// Only the missing-behaviour property is validated; an error appears only when the parent
        /// has marked the status invalid and the module supports the optional feature, and a null
        /// IsOptional gives no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (propertyName.Equals("SelectedModuleMissingBehavior"))
            {
                if (!OptionalStatusValid && IsOptional == true && OptionalFeatureSupported)
                {
                    return PresentationAndUIRes.ExpansionInvalidOptionalModuleTooltip;
                }
                if (!OptionalStatusValid && IsOptional == false && OptionalFeatureSupported)
                {
                    return PresentationAndUIRes.ExpansionInvalidRequiredModuleTooltip;
                }
            }
            return null;
        }

        public ObservableCollection<CustomComboBoxViewModel> AvailableScanIntervals { get; private set; }

        private void UpdateAvailableScanIntervals()
        {
            // Replaces the trailing custom entry with the parent's current one; Last() throws if
            // the list is empty, so this needs the two-entry list built with a parent.
            AvailableScanIntervals.Remove(AvailableScanIntervals.Last());
            AvailableScanIntervals.Add(_parent.SelectedCustomScanInterval);
        }
        public void NotifyScanIntervalChanged()
        {
            if (this.CanConfigScanPriority)
            {
                // Captured before the list changes, because after the swap the getter may no
                // longer find a matching entry.
                ScanPriority? oldValue = this.SelectedModuleScanInterval != null ? (ScanPriority)this.SelectedModuleScanInterval.Value : null;
                this.UpdateAvailableScanIntervals();
                // A slot set to "no scan interval" keeps that choice; otherwise, including when
                // nothing matched, it moves to the new custom interval, which writes it back to
                // the element.
                if (oldValue != ScanPriority.PriorityMin)
                {
                    this.SelectedModuleScanInterval = AvailableScanIntervals.Last();
                }
            }
            this.OnPropertyChanged("SelectedModuleScanInterval");
        }
        public CustomComboBoxViewModel SelectedModuleScanInterval
        {
            get
            {
                if (_expansionIOConfigElement != null)
                {
                    // The element stores a raw UInt16 interval; it is converted to a ScanPriority
                    // and matched by value, so the result is null when no entry has that priority.
                    ScanPriority scanPriority = this.scanPriorityParser.UnParse(_expansionIOConfigElement.ScanInterval);
                    return AvailableScanIntervals.FirstOrDefault(i => (ScanPriority)i.Value == scanPriority);
                }
                return null;
            }
            set
            {
                if (_expansionIOConfigElement != null && value != null)
                {
                    _expansionIOConfigElement.ScanInterval = this.scanPriorityParser.ParseScanInterval((ScanPriority)value.Value);
                    // The parent recomputes scan init values before the change is reported to
                    // DeviceInfo, so the edited configuration already carries them.
                    this._parent.CalculateExpansionScanInit();

                    DeviceInfo.Instance.EditedConfiguationChanged(_expansionIOConfig);

                    OnPropertyChanged("SelectedModuleScanInterval");
                    OnPropertyChanged("SelectedModuleScanIntervalDisplay");
                }
            }
        }

        public string SelectedModuleScanIntervalDisplay
        {
            get
            {
                // Shows the not-applicable caption for an empty slot, an interval with no matching
                // entry, or a power supply.
                return _expansionIOConfigElement == null || this.SelectedModuleScanInterval == null || !this.IsModuleSupportScanConfig
                    ? PresentationAndUIRes.ModuleMissingBehaviorNotApplicable : this.SelectedModuleScanInterval.DisplayName;
            }
        }

        public virtual bool IsFwSupportScanConfig 
        {
            get
            {
                return SuperTDB.Instance.IsSkipCounterSupported;
            }
        }
        public virtual bool IsModuleSupportScanConfig
        {
            get
            {
                if (_expansionIOConfigElement == null)
                {
                    return false;
                }
                // Power supply modules, identified by product type, have no scan configuration.
                return !ExpansionIOUtility.IsExpansionPowerSupply(_expansionIOConfigElement.ProductType);
            }
        }

        private bool isScanPriorityParamReadOnly = false;

        public bool IsScanPriorityParamReadOnly
        {
            get
            {
                return isScanPriorityParamReadOnly;
            }
            set
            {
                if (isScanPriorityParamReadOnly != value)
                {
                    isScanPriorityParamReadOnly = value;
                    OnPropertyChanged("IsScanPriorityParamReadOnly");
                }
            }
        }

        public void CalculateScanInit()
        {
            // Refreshes first so the calculation uses the element currently in the configuration.
            this.Refresh();
            if (this.CanConfigScanPriority && _expansionIOConfigElement != null)
            {

                // The init value depends on the whole expansion config, this slot number and the
                // sync-initial flag, not just the chosen priority.
                UInt16 value = this.scanPriorityParser.ParseScanInit(_expansionIOConfig, this.SlotNumber, this.GetCustomScanPriority(), _expansionIOConfig.IsSyncInitial);
                _expansionIOConfigElement.ScanInit = value;
            }
        }


        public void CalculateScanInterval()
        {
            this.Refresh();
            if (this.CanConfigScanPriority && _expansionIOConfigElement != null)
            {

                UInt16 value = this.scanPriorityParser.ParseScanInterval(this.GetCustomScanPriority());
                _expansionIOConfigElement.ScanInterval = value;
            }
        }
        private ScanPriority GetCustomScanPriority()
        {
            // Falls back to the parent's custom interval when the stored interval matches no entry
            // in this slot's list.
            if (this.SelectedModuleScanInterval != null)
            {
                return (ScanPriority)this.SelectedModuleScanInterval.Value;
            }
            return (ScanPriority)this._parent.SelectedCustomScanInterval.Value;
        }

        private bool CanConfigScanPriority
        {
            get
            {
                // Scan settings may be changed only when the config and element exist and both
                // firmware and module support scan configuration.
                if (this._expansionIOConfig == null || this._expansionIOConfigElement == null || !this.IsFwSupportScanConfig || !this.IsModuleSupportScanConfig)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}
