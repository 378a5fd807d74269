namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using SELDALOR.IOFramework.GenericProfileBasedModule;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using SELDALOR.IOFramework;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.UIHelper;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// Class where the objects related to the columns of the Plugin Status are defined.
    /// </summary>
    public class PluginItem : CCWViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// One based slot number
        /// </summary>
        private int _slotNumber;

        /// <summary>
        /// IsOptionalModule value
        /// </summary>
        private bool? isOptional;

        /// <summary>
        /// Catalog id of the installed plugin.
        /// </summary>
        private string _catalogID;

        /// <summary>
        /// Object of IOObjectUP based on plugin installed.
        /// </summary>
        private readonly IOObjectUP _ioObjectUP;

        /// <summary>
        /// Object of IO Config from device info
        /// </summary>
        private IOConfig _ioConfig;

        /// <summary>
        /// Checks whether the Optional Feature is Supported or not.
        /// Set when creating IOObject of IO Config.
        /// If the Plugin is unknown then the Optional Feature is also not supported.
        /// </summary>
        private bool _optionalFeatureSupported;

        /// <summary>
        /// Check if the installed Module is unknown or not.
        /// </summary>
        private bool isUnknownModule;

        /// <summary>
        /// Catalog Vendor ID of the installed plugin.
        /// </summary>
        private readonly ushort catalogVendorID;

        /// <summary>
        /// Catalog module id of installed plugin.
        /// </summary>
        private readonly ushort catalogModuleID;

        /// <summary>
        /// Major Rev of installed plugin
        /// </summary>
        private readonly ushort majorRev;

        /// <summary>
        /// List of values to fill ComboBox
        /// </summary>
        private readonly ObservableCollection<CustomComboBoxViewModel> moduleMissingBehaviorValues;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// The moduleMissingBehaviorValues property is added for binding purposes.
        /// </summary>
        public ObservableCollection<CustomComboBoxViewModel> ModuleMissingBehaviorValues
        {
            get
            {
                // Each read builds a new collection without the "not applicable" entry, so the
                // user can never pick it, while the getter below can still return that entry from
                // the full list.
                return new ObservableCollection<CustomComboBoxViewModel>(moduleMissingBehaviorValues.Where(x => x.DisplayName != PresentationAndUIRes.ModuleMissingBehaviorNotApplicable));
            }
        }

        /// <summary>
        /// Gets the One based number of the plugin installed.
        /// </summary>
        public int SlotNumber
        {
            get
            {
                return _slotNumber;
            }
        }

        /// <summary>
        /// Gets the value of the catalog installed on the universal port.
        /// </summary>
        public string CatalogID
        {
            get
            {
                if (isUnknownModule)
                {
                    return PresentationAndUIRes.PresentationAndUIUnknownValue;
                }
                else
                {
                    return _catalogID;
                }
            }
        }

        /// <summary>
        /// Returns the catalog, or the empty caption if the catalog is empty.
        /// </summary>
        public string CatalogDisplay
        {
            get
            {
                if (string.IsNullOrEmpty(this.CatalogID))
                {
                    return PresentationAndUIRes.PresentationAndUIEmptyCaption;
                }

                return this.CatalogID;
            }
        }

        /// <summary>
        /// Helps in getting and setting the value in both Module Fault and Default controller setting mode.
        /// </summary>
        public CustomComboBoxViewModel SelectedModuleMissingBehavior
        {
            get
            {
                string resultVersion;
                // This lookup repeats the constructor's check on every read, so a generic module
                // whose catalog is not known still counts as supporting the choice; majorRev stays
                // zero for known catalogs.
                var ioModule = SELDALOR.IOFramework.IOModuleManager.Instance.GetIOModule(this.catalogVendorID, this.catalogModuleID, this.majorRev, out resultVersion);
                if (SuperTDB.Instance.IsUPCatalogIDKnown(this.catalogVendorID, this.catalogModuleID) || ioModule is GenericIOModule)
                {
                    // A null isOptional means an empty slot or no matching IO object was found,
                    // and those rows show "not applicable".
                    if (isOptional != null)
                    {
                        // The memory backup and SD card catalogs always show "do not fault", even
                        // when the stored flag is false.
                        if (isOptional.Value == true || IsByDefaultOptionalModule(this.CatalogID))
                        {
                            return moduleMissingBehaviorValues.FirstOrDefault(x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorDoNotFault);
                        }
                        else
                        {
                            return moduleMissingBehaviorValues.FirstOrDefault(x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorFault);
                        }
                    }
                    else
                    {
                        return moduleMissingBehaviorValues.FirstOrDefault(x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorNotApplicable);
                    }
                }
                else
                {
                    return moduleMissingBehaviorValues.FirstOrDefault(x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorNotApplicable);
                }
            }

            set
            {
                // Any value other than the "fault" entry, including null or the "not applicable"
                // entry, is stored as optional (true).
                bool isOptionalNew = value == moduleMissingBehaviorValues.FirstOrDefault(x => x.DisplayName == PresentationAndUIRes.ModuleMissingBehaviorFault) ? false : true;

                isOptional = isOptionalNew;

                // The local flag changes even when there is no IO object to write to, so the row
                // reflects the choice without the device configuration being changed.
                if (_ioConfig != null && _ioObjectUP != null && _ioObjectUP.ConfigElement != null)
                {
                    _ioObjectUP.ConfigElement.IsOptionalModule = isOptionalNew;
                    // The configuration is told it was edited only after the flag is written, so
                    // it sees the new value.
                    DeviceInfo.Instance.EditedConfiguationChanged(_ioConfig);
                }

                // Raises the change notification so the combo box re-reads the getter after the
                // value was written.
                UpdateData();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Plugin Supports the Module Missing Behavior Feature or not.
        /// </summary>
        public bool OptionalFeatureSupported
        {
            get
            {
                // An unknown module never supports the choice, whatever the constructor worked out
                // for the catalog.
                if (isUnknownModule == true)
                {
                    return false;
                }

                return this._optionalFeatureSupported == true ? true : false;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginItem" /> class.
        /// </summary>
        /// <param name="zeroBasedIndex">Zero based index of the plugin.</param>
        public PluginItem(int zeroBasedIndex)
        {
            // Rows are shown one based, so index 0 is slot 1.
            _slotNumber = zeroBasedIndex + 1;

            // This is the object of Universal Port Config from Device List.
            UniversalPortConfig upConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_UPConfig) as UniversalPortConfig;
            // Without the universal port config the row keeps an empty catalog and a null
            // isOptional, which shows "not applicable".
            if (upConfig != null)
            {
                UPModuleConfig module = upConfig.Modules[zeroBasedIndex];
                if (module != null && module.UPModule != null)
                {
                    // Set before the empty-slot check so that an unknown module shows the unknown
                    // caption instead of its catalog.
                    isUnknownModule = string.Equals(module.UPModule.Name, PresentationAndUIRes.UPM2080Unknown) ? true : false;
                }

                // If the plugin is Empty then neither catalog is filled nor Module Missing Behavior work.
                if (module == null || module.ModuleID == 65535)
                {
                    this._catalogID = string.Empty;
                    this.isOptional = null;
                }
                else
                {
                    // Catalog data and Optional Feature Support check.
                    this.catalogVendorID = upConfig.Modules[zeroBasedIndex].VendorID;
                    this.catalogModuleID = upConfig.Modules[zeroBasedIndex].ModuleID;
                    this._catalogID = SuperTDB.Instance.GetUPCatalogID(this.catalogVendorID, this.catalogModuleID);
                    if (SuperTDB.Instance.IsUPCatalogIDKnown(this.catalogVendorID, this.catalogModuleID))
                    {
                        // if the plugin is known then just check if it supports Optional Feature.
                        this._optionalFeatureSupported = UPConfigPresenter.Instance.IsOptionalFeatureSupported(this._catalogID, zeroBasedIndex);
                    }
                    else
                    {
                        // if the Plugin is unknown then check if it is of type Generic IO Module.
                        this.majorRev = upConfig.Modules[zeroBasedIndex].UPModule != null ? (ushort)upConfig.Modules[zeroBasedIndex].UPModule.ModuleRev : (ushort)0;

                        string resultVersion;
                        IIOModule IOModule = SELDALOR.IOFramework.IOModuleManager.Instance.GetIOModule(this.catalogVendorID, this.catalogModuleID, this.majorRev, out resultVersion);
                        GenericIOModule genericIOModule = IOModule as GenericIOModule;
                        if (genericIOModule != null)
                        {
                            // If a generic IO Module it will support Optional Feature and catalog will be current catalog.
                            this._optionalFeatureSupported = true;
                            // A generic module takes its catalog name from the module definition
                            // rather than from the catalog lookup.
                            this._catalogID = genericIOModule.CatalogName;
                        }
                        else
                        {
                            // If Unknown Plugin cannot determine if Optional Feature it support so set it to false.
                            this._optionalFeatureSupported = false;
                        }
                    }
                    
                    if (this._optionalFeatureSupported)
                    {
                        // If the slot is not a valid slot, isOptional stays null even though the
                        // feature is supported, so the row shows "not applicable".
                        if (PPICDConstants.IsValidUPSlot((ushort)zeroBasedIndex))
                        {
                            // Getting Io Object from the Io Config from Device List using Guid.
                            this._ioConfig = DeviceInfo.Instance.FindObject<IOConfig>(x => x.GetGuid() == SuperTDBConstants.GUID_IOConfig);
                            if (this._ioConfig != null)
                            {
                                this._ioObjectUP = this._ioConfig.FindModule(IOObjectStructureElement.eIOType.eUniversalIOPort, zeroBasedIndex) as IOObjectUP;
                            }

                            // Setting the value to IsOptionalModule
                            if (this._ioObjectUP != null)
                            {
                                // This reads the stored device value, so the row opens showing the
                                // current configuration.
                                this.isOptional = this._ioObjectUP.ConfigElement.IsOptionalModule;
                            }
                        }
                    }
                    else
                    {
                        // Modules without the feature are treated as non-optional, but the getter
                        // can still return "not applicable" for them when their catalog is neither
                        // known nor generic.
                        this.isOptional = false;
                    }
                }
            }

            // Default-optional modules get no "fault" entry; for them the setter can never store
            // false through the list.
            if (IsByDefaultOptionalModule(_catalogID))
            {
                this.moduleMissingBehaviorValues = new ObservableCollection<CustomComboBoxViewModel>()
                {
                     new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorDoNotFault, (int)(ModuleMissingBehavior.DoNotFault)),
                     new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorNotApplicable, (int)(ModuleMissingBehavior.NotApplicable)),
                };
            }
            else
            {
                this.moduleMissingBehaviorValues = new ObservableCollection<CustomComboBoxViewModel>()
                {
                    new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorFault, (int)(ModuleMissingBehavior.Fault)),
                    new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorDoNotFault, (int)(ModuleMissingBehavior.DoNotFault)),
	                new CustomComboBoxViewModel(PresentationAndUIRes.ModuleMissingBehaviorNotApplicable, (int)(ModuleMissingBehavior.NotApplicable)),
                };
            }
        }

        #endregion Constructors

        #region Private Methods
        private bool IsByDefaultOptionalModule(string catalogID)
        {
            if (String.IsNullOrWhiteSpace(catalogID))
            {
                return false;
            }

            // Matching is exact and case sensitive, so any other spelling counts as a module that
            // is not optional by default.
            if (catalogID.Equals("2080-MEMBAK-RTC") || catalogID.Equals("2080-MEMBAK-RTC2") || catalogID.Equals("2080-SDMEMRTC-SC"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updatedata for NotifyPropertyChange method
        /// </summary>
        private void UpdateData()
        {
            // Reads the flag back from the IO object so that the local value matches what was
            // stored.
            if (this._ioObjectUP != null)
            {
                this.isOptional = this._ioObjectUP.ConfigElement.IsOptionalModule;
            }

            NotifyPropertyChanged("SelectedModuleMissingBehavior");
        }
        #endregion  Private Methods
    }
}
