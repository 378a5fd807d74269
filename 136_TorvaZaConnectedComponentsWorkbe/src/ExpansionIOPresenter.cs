/*
 * Exposes the expansion I/O slot configuration to the device data tree through one shared
 * presenter instance, and carries out the add, replace, insert, move, delete and slide edits on
 * it. Values are read through property descriptors whose index is a zero-based slot position,
 * while the configuration itself is addressed by one-based slot IDs, so most lookups add one to
 * the index. Each edit method may first check the module manager's slot rules, then changes the
 * lazily loaded ExpansionIOConfig and records it as the changed CIP object. It then calls the base
 * ChangeValue and may raise an event for a rejected or removed module. A separate group of
 * Validate and Verify methods checks a finished configuration for slot gaps, power supply
 * placement and count, and data size limits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.CCWShellUtilities;
using SELDALOR.IOFramework;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// This class presents the IO Configuration object in the device data tree
    /// </summary>
    public sealed class ExpansionIOPresenter : ConfigPresenter
    {
        /// <summary>
        /// the duration when landing zone is shown
        /// </summary>
        public const int LandingZoneDuration = 5000; // 5000 milliseconds
        
        
        /// <summary>
        /// Number of bits packed into one data word when a module's point count is converted to
        /// words. For example, 20 points become ceiling(20 / 16) = 2 words.
        /// </summary>
        private const int BitCountValue = 16;



        /// <summary>
        /// Backing field for the lazily created logger; it stays null until the Logger getter first
        /// runs.
        /// </summary>
        private static CCWLogger logger;
        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                // MethodInfo.GetCurrentMethod() here is the property getter, so DeclaringType is
                // this presenter class and the logger is named after it.
                if (logger == null)
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                return logger;
            }
        }

        /// <summary>
        /// Expansion IO config
        /// </summary>
        private ExpansionIOConfig expansionIOConfig;
        /// <summary>
        /// IO config
        /// </summary>
        private IOConfig ioConfig;//NPI #1240532.


        /// <summary>
        /// Runs once, before the type is first used, so Instance is never observed as null by
        /// callers.
        /// </summary>
        static ExpansionIOPresenter()
        {
            Instance = new ExpansionIOPresenter();
        }

        /// <summary>
        ///Initializes a new instance of the <see cref="ExpansionIOPresenter"/> class.
        /// </summary>
        private ExpansionIOPresenter()
        {
            // Captions are read from the resource class once, when the singleton is built, and are
            // not refreshed afterwards.
            DeleteStr = PresentationAndUIRes.PresentationAndUIDeleteCaption;
            EmptyStr = PresentationAndUIRes.DeviceInfoTreeExpansionAvailableCaption;

            // Read-only count of expansion slots; GetRawValue answers it from NumSlots, which is
            // read live from SuperTDB.
            NumSlotsProp = new PropDescriptor<int>(this)
            {
                Text = PresentationAndUIRes.ExpansionIONumberofExpansionIOCaption,
                IsReadOnly = true
            };
            this.SupportedProperties.Add(NumSlotsProp);

            // GetMaxIndex is a delegate, so the bound follows the current slot count each time it
            // is asked. For example, with NumNEO of 4 the valid indexes are 0 to 3.
            ExpansionIOCatalogIDProp = new IndexedPropDescriptor<string>(this)
            {
                Text = PresentationAndUIRes.ExpansionIOCatalogIDCaption,
                GetMaxIndex = delegate { return NumSlots - 1; }
            };


            // The image descriptor shares the same live upper bound as the catalog descriptor. Its
            // values come from the indexed GetRawValue, either a module image or the empty-slot
            // image.
            ExpansionIOImageProp = new IndexedPropDescriptor<Image>(this)
            {
                Text = "Expansion IO Image",
                GetMaxIndex = delegate { return NumSlots - 1; },
                IsReadOnly = true
            };
            this.SupportedProperties.Add(ExpansionIOImageProp);
            
            // The module manager comes from a shared service provider. If no keeper is registered,
            // IOModuleManager is left null, and every later slot lookup that uses it depends on
            // this having succeeded.
            var manager = (IModuleKeeper)CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper);
            if (manager != null)
            {
                IOModuleManager = manager.IOModuleMgr;
            }

            // Starts with both landing zone flags false, the same state ResetConfigObjects
            // restores.
            ClearLandingZoneFlag();
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>The singleton instance.</value>
        public static ExpansionIOPresenter Instance { get; private set; }

        /// <summary>
        /// ExpansionIOPresenter_ExpansionIODeleting
        /// </summary>
        public event EventHandler<ExpansionIOChangedEventArgs> ExpansionIODeleting;
        /// <summary>
        /// Expansion IO deleting
        /// </summary>
        /// <param name="e">set e</param>
        public void OnExpansionIODeleting(ExpansionIOChangedEventArgs e)
        {
            // Raised only when at least one handler is attached. It is raised from outside this
            // class, since no method here calls it.
            if (ExpansionIODeleting != null)
                ExpansionIODeleting(this, e);
        }

        /// <summary>
        /// ExpansionIOPresenter_ExpansionIOSliding
        /// </summary>
        public event EventHandler<ExpansionIOChangedEventArgs> ExpansionIOSliding;
        /// <summary>
        /// Expansion IO sliding
        /// </summary>
        /// <param name="e">set e</param>
        public void OnExpansionIOSliding(ExpansionIOChangedEventArgs e)
        {
            // DeleteExpansionIO calls this after a module has been removed. The arguments carry
            // the removed slot's zero-based index and catalog ID.
            if (ExpansionIOSliding != null)
                ExpansionIOSliding(this, e);
        }

        /// <summary>
        /// ExpansionIOPresenter_ExpansionIONotAllowAddOrReplace
        /// </summary>
        public event EventHandler<ExpansionIOChangedEventArgs> ExpansionIONotAllowAddOrReplace;
        /// <summary>
        /// Expansion IO not allowed to add or replace
        /// </summary>
        /// <param name="e">set e</param>
        public void OnExpansionIONotAllowAddOrReplace(ExpansionIOChangedEventArgs e)
        {
            // Raised by AddOrReplaceExpansionIO and MoveExpansionIO after base.ChangeValue when
            // the slot check rejects the edit. ErrorMessage holds the text from the rejecting
            // check.
            if (ExpansionIONotAllowAddOrReplace != null)
                ExpansionIONotAllowAddOrReplace(this, e);
        }
        /// <summary>
        /// this the Num of slots property descriptor
        /// </summary>
        public PropDescriptor<int> NumSlotsProp { get; private set; }

        /// <summary>
        /// this the expansion IO catalog ID of the Micro800 device details
        /// </summary>
        public IndexedPropDescriptor<string> ExpansionIOCatalogIDProp { get; private set; }

        /// <summary>
        /// this the expansion IO image of the Micro800 device details
        /// </summary>
        public IndexedPropDescriptor<Image> ExpansionIOImageProp { get; private set; }


        /// <summary>
        /// Delete string
        /// </summary>
        public string DeleteStr { get; private set; }

        /// <summary>
        /// Empty string
        /// </summary>
        public string EmptyStr { get; private set; }

        /// <summary>
        /// True only when SuperTDB reports one of its two supported target flags.
        /// GetLandingZoneIndex returns null for any other target.
        /// </summary>
        public bool IsSupport
        {
            get 
            {
                // Evaluated on every read, so a change of target on SuperTDB is picked up without
                // resetting this presenter.
                return SuperTDB.Instance.IsMicro850 || SuperTDB.Instance.IsMicro870;
            }
        }

        /// <summary>
        /// whether the Expansion IOConfig is available
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// whether the  landing zone is showing
        /// </summary>
        public bool IsShowLandingZone { get; set; }

        /// <summary>
        /// whether the  landing zone is auto closed
        /// </summary>
        public bool IsAutoClosedLandingZone { get; set; }

        /// <summary>
        /// Slot count is taken live from SuperTDB.NumNEO. It bounds the descriptors, the empty-slot
        /// search and the landing zone.
        /// </summary>
        private int NumSlots
        {
            get { return SuperTDB.Instance.NumNEO; }
        }

        /// <summary>
        /// this the IIOModuleManager for module profile/finding modules, etc
        /// </summary>
        public IIOModuleManager IOModuleManager
        {
            // Assigned only in the constructor, from the module keeper service. Catalog names,
            // images, slot support and module profiles are all resolved through it.
            get;
            private set;
        }

        /// <summary>
        /// Gets the expansion IO config.
        /// </summary>
        /// <value>The expansion IO config.</value>
        public ExpansionIOConfig ExpansionIOConfig
        {
            get
            {
                // Loads the configuration object on first access or after ResetConfigObjects. It
                // then resizes the catalog descriptor and tells listeners the data changed. If the
                // lookup finds nothing, the field stays null, so each later access repeats the
                // lookup and raises the refresh event again.
                if (expansionIOConfig == null)
                {
                    expansionIOConfig = DeviceInfo.Instance.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);
                    UpdatePropDescriptors();
                    this.OnDataRefreshed(EventArgs.Empty);
                }

                return expansionIOConfig;
            }
        }

        /// <summary>
        /// Resets the config objects.
        /// </summary>
        protected override void ResetConfigObjects()
        {
            // Clearing the cached config makes the next ExpansionIOConfig read fetch a fresh
            // object from DeviceInfo. The landing zone flags are cleared too, so no stale landing
            // zone survives a reload.
            expansionIOConfig = null;
            base.ResetConfigObjects();
            ClearLandingZoneFlag();
        }

        /// <summary>
        /// Gets the raw value of a non-indexed property; delegates to the base when not handled here.
        /// </summary>
        /// <param name="propDesc"></param>
        /// <returns></returns>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            // Only NumSlotsProp is answered here. Any other descriptor falls through to the base
            // implementation unchanged.
            object value = null;
            bool isHandled = false;
            if (propDesc == NumSlotsProp)
            {
                value = NumSlots;
                isHandled = true;
            }

            if (!isHandled)
            {
                value = base.GetRawValue(propDesc);
            }
            return value;
        }

        /// <summary>
        /// Gets the raw value of an indexed property; delegates to the base when no value is found.
        /// </summary>
        /// <param name="propDesc"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            // A null value at the end means this override had no answer, and the single-argument
            // base lookup is used instead.
            object value = null;
           
            if (ExpansionIOConfig != null)
            {
                if (propDesc == ExpansionIOCatalogIDProp)
                {
                    // The zero-based index becomes a one-based slot ID. For example, index 0 looks
                    // up slot 1.
                    IOObjectExpansion expansionConfig = ExpansionIOConfig.FindModule((uint)index + 1) as IOObjectExpansion;
                    if (expansionConfig != null)
                    {
                        ExpansionIOConfigElement expensionIOConfigElement = expansionConfig.GetConfigElement() as ExpansionIOConfigElement;
                        if (expensionIOConfigElement != null)
                        {
                            // An occupied slot whose vendor, type, code and revision are not known
                            // to the module manager shows the unknown-module caption rather than
                            // falling back to the base value.
                            if (IOModuleManager.IsModuleSupported(null, expensionIOConfigElement.VendorID, expensionIOConfigElement.ProductType, expensionIOConfigElement.ProductCode, expensionIOConfigElement.SeriesRev))
                            {
                                value = IOModuleManager.GetModuleCatalogFromModuleProfile(null, expensionIOConfigElement.VendorID, expensionIOConfigElement.ProductType, expensionIOConfigElement.ProductCode);
                            }
                            else
                            {
                                value = PresentationAndUIRes.CatalogMgrUnknownModule;
                            }
                        }
                    }
                }
                else if (propDesc == ExpansionIOImageProp)
                {
                    //NPI #1240532, adding different result if the module is empty.
                    IOObjectExpansion expansionConfig = ExpansionIOConfig.FindModule((uint)index + 1) as IOObjectExpansion;
                    if (expansionConfig != null)
                    {
                        // Each occupied slot gets its profile image, even if the profile lookup
                        // returns null, in which case the base fallback below still applies.
                        value = IOModuleManager.GetModuleImageFromModuleProfile(null, expansionConfig.ConfigElement.VendorID, expansionConfig.ConfigElement.ProductType, expansionConfig.ConfigElement.ProductCode, expansionConfig.ConfigElement.SeriesRev);
                    }
                    else
                    {
                        // An empty slot gets the empty-slot image only if some later slot is
                        // occupied. Otherwise the value stays null.
                        value = GetEmptyImage((uint)index+1);
                    }
                }
            }
            //NPI #1240532, don't call GetRawValue(propDesc) if value is not null.
            if (value == null)
            {
                value = base.GetRawValue(propDesc);
            }
           
            return value;
        }

        /// <summary>
        /// Adds the or replace expansion IO.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="initiator">The initiator.</param>
        public void AddOrReplaceExpansionIO(IdentifiedValue newValue, object initiator, IDictionary<string, object> configData, bool isChangeRevision = false)
        {
            // Reads the four identifiers from configData before anything else. Each must be
            // present and boxed as ushort, or the lookup or unboxing throws before any change is
            // made.
            Cursor.Current = Cursors.WaitCursor;

            string errMsg;
            ushort vendorId = (ushort)configData["VendorID"];
            ushort productType = (ushort)configData["ProductType"];
            ushort productCode = (ushort)configData["ProductCode"];
            ushort revision = (ushort)configData["SeriesRev"];

            // A false result here skips the configuration change, but base.ChangeValue still runs
            // and the not-allowed event is raised afterwards with the check's error message.
            bool isAllowed = AllowAddOrReplaceExpansionIO(false, vendorId, productType, productCode, revision, newValue.Index, null, out errMsg);
            if (isAllowed)
            {
            Utility.VerifyParamNotNull(newValue, "value");
            if (newValue.PropDesc == ExpansionIOCatalogIDProp)
            {
                if (!isChangeRevision)
                {
                // For a normal add or replace, a fresh module description is built from the module
                // manager for this slot, and the caller's dictionary is used only for its
                // identifiers. It is formatted with the one-based slot ID, so index 2 writes slot
                // 3.
                var module = IOModuleManager.GetSuitableIOModule(vendorId, productType, productCode, (ushort)newValue.Index);
                    var configDataIn = FormatExpasnionIOConfigData(module, (uint)((ushort)newValue.Index + 1));
                    ExpansionIOConfig.AddExpansionModule(configDataIn);
                    Logger.Debug("Add Expansion IO Module :" + configDataIn);
                }
                else
                {
                    // When only the revision changes, the caller's dictionary is stored as given,
                    // so it must already be in the format AddExpansionModule expects.
                    ExpansionIOConfig.AddExpansionModule(configData);
                    Logger.Debug("Add Expansion IO Module :" + configData);
                }
                // Marks the expansion config as the object the following base ChangeValue call
                // reports as modified.
                ChangedCIPObject = ExpansionIOConfig;
            }
            }

            base.ChangeValue(newValue, initiator);
            Cursor.Current = Cursors.Default;
            if (!isAllowed)
            {
                // Sent after the cursor is restored. CatalogID is the string form of the requested
                // value, so newValue.Value must not be null here.
                OnExpansionIONotAllowAddOrReplace(new ExpansionIOChangedEventArgs()
                {
                    CatalogID = newValue.Value.ToString(),
                    Index = newValue.Index,
                    ErrorMessage = errMsg
                });
            }
        }

        /// <summary>
        /// Insert expansion IO
        /// </summary>
        /// <param name="newValue">new value</param>
        /// <param name="initiator">initiator</param>
        /// <param name="configData">Verdor id, product type, product code and series revision etc</param>
        public void InsertExpansionIO(IdentifiedValue newValue, object initiator, IDictionary<string, object> configData)
        {
            // Unlike AddOrReplaceExpansionIO, this overload runs no slot or power supply check. It
            // stores configData as given through the config's insert operation.
            Cursor.Current = Cursors.WaitCursor;

            Utility.VerifyParamNotNull(newValue, "value");
            if (newValue.PropDesc == ExpansionIOCatalogIDProp)
            {
                ExpansionIOConfig.InsertExpansionIO(configData);
                Logger.Debug("Insert Expansion IO Module :" + configData);
                ChangedCIPObject = ExpansionIOConfig;
            }

            base.ChangeValue(newValue, initiator);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Move expansion IO
        /// </summary>
        /// <param name="oldValue">old value</param>
        /// <param name="newValue">new value</param>
        /// <param name="initiator">initiator</param>
        public void MoveExpansionIO(IdentifiedValue oldValue, IdentifiedValue newValue, object initiator)
        {
            // Only the source module's support for the target slot is checked here.
            // AllowInsertExpansionIO is the method that also checks the modules that would shift.
            Cursor.Current = Cursors.WaitCursor;

            Utility.VerifyParamNotNull(oldValue, "value");
            Utility.VerifyParamNotNull(newValue, "value");

            string errMsg;
            var allowMove = AllowAddOrReplaceExpansionIO(true, null, null, null, null, newValue.Index, oldValue.Index, out errMsg);
            if (allowMove && oldValue.PropDesc == ExpansionIOCatalogIDProp && newValue.PropDesc == ExpansionIOCatalogIDProp)
            {
                // The indexes are passed to MoveExpansionModule as given, without the one-based
                // conversion used by the slot lookups in this class.
                ExpansionIOConfig.MoveExpansionModule((uint)oldValue.Index, (uint)newValue.Index);
                Logger.DebugFormat("Move the expansion IO module from slot {0} to slot {1}", oldValue.Index, newValue.Index);
                ChangedCIPObject = ExpansionIOConfig;
            }

            base.ChangeValue(newValue, initiator);
            Cursor.Current = Cursors.Default;
            if (!allowMove)
            {
                OnExpansionIONotAllowAddOrReplace(new ExpansionIOChangedEventArgs()
                {
                    CatalogID = newValue.Value.ToString(),
                    Index = newValue.Index,
                    ErrorMessage = errMsg
                });
            }
        }

        /// <summary>
        /// Is Expansion IO Replace
        /// </summary>
        /// <param name="index">slot index</param>
        /// <param name="catalogName">catalog name</param>
        public bool IsExpansionIOReplace(int index, ref string catalogName)
        {
            bool isReplace = false;

            // A replace is an edit of an occupied slot. When the slot is empty, the method returns
            // false and leaves catalogName as the caller passed it.
            var targetModule = ExpansionIOConfig.FindModule((uint)index + 1);
            if (targetModule != null)
            {
                isReplace = true;
                var ecConfig = targetModule.GetConfigElement() as ExpansionIOConfigElement;
                // The catalog name is looked up from the module profile by vendor, type and code
                // only, without the revision.
                catalogName = IOModuleManager.GetCatalogNameFromModuleProfile(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode);
            }
            return isReplace;
        }

        /// <summary>
        /// Insert expansion IO
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value</param>
        /// <param name="initiator">initiator</param>
        public void InsertExpansionIO(IdentifiedValue oldValue, IdentifiedValue newValue, object initiator)
        {
            Cursor.Current = Cursors.WaitCursor;

            Utility.VerifyParamNotNull(oldValue, "value");
            Utility.VerifyParamNotNull(newValue, "value");

            if (oldValue.PropDesc == ExpansionIOCatalogIDProp && newValue.PropDesc == ExpansionIOCatalogIDProp)
            {
                // No slot check runs here. Both indexes go to the config's insert operation as
                // given, and ChangeValue is still called if either descriptor is not the catalog
                // descriptor.
                ExpansionIOConfig.InsertExpansionIO((uint)oldValue.Index, (uint)newValue.Index);
                Logger.DebugFormat("Insert the expansion IO module from slot {0} to slot {1}", oldValue.Index, newValue.Index);
                ChangedCIPObject = ExpansionIOConfig;
            }

            base.ChangeValue(newValue, initiator);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Deletes the expansion IO.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="initiator">The initiator.</param>
        public void DeleteExpansionIO(IdentifiedValue value, object initiator)
        {
            Cursor.Current = Cursors.WaitCursor;
			
            ExpansionIOChangedEventArgs e = null;

            if (value.PropDesc == ExpansionIOCatalogIDProp)
            {
                // The catalog ID is read before the module is removed, so the event can report
                // what the slot held.
                string catalogID = ExpansionIOCatalogIDProp.GetCurrValue(value.Index);
                ExpansionIOConfig.DeleteExpansionIOModule((uint)value.Index + 1);

                Logger.DebugFormat("Delete expansion IO module in  slot {0}", value.Index);
                ChangedCIPObject = ExpansionIOConfig;
				// The event arguments are built only for the catalog descriptor. They are raised
				// after base.ChangeValue and after the cursor is reset.
				e = new ExpansionIOChangedEventArgs {Index = value.Index, CatalogID = catalogID};
            }

            base.ChangeValue(value, initiator);
            Cursor.Current = Cursors.Default;

            if (e != null)
            {
                OnExpansionIOSliding(e);
            }
        }

        /// <summary>
        /// Sliding expansion IO
        /// </summary>
        /// <param name="newValue">new value</param>
        /// <param name="initiator">initiator</param>
        public void SlidingExpansionIO(IdentifiedValue newValue, object initiator)
        {
            Cursor.Current = Cursors.WaitCursor;

            Utility.VerifyParamNotNull(newValue, "value");
            if (newValue.PropDesc == ExpansionIOCatalogIDProp)
            {
                // Asks the config to close gaps in the slot sequence. IsSlidingExpansionIO tells
                // the caller beforehand whether that is needed and possible.
                ExpansionIOConfig.SlidingExpansionIO();
                Logger.Debug("Sliding Expansion IO module");
                ChangedCIPObject = ExpansionIOConfig;
            }

            base.ChangeValue(newValue, initiator);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// whether should Sliding Expansion IO
        /// </summary>
        /// <returns>should sliding or not</returns>
        public bool IsSlidingExpansionIO()
        {
            bool result = false;
            if (ExpansionIOConfig.ExpansionIOConfigs.Count != 0)
            {
                // This compares the slot ID of the last list entry with the entry count. With
                // modules in slots 1 and 3 there are two entries but the last slot is 3, so there
                // is a gap and sliding is considered.
                if (ExpansionIOConfig.ExpansionIOConfigs.Last().GetSlotID() != ExpansionIOConfig.ExpansionIOConfigs.Count)
                {
                    result = true;
                }

                if (result)
                {
                    //Sliding validation,check it if the module can move to proper location.
                    for (int i = 0; i < ExpansionIOConfig.ExpansionIOConfigs.Count; i++)
                    {
                        IOObject obj = ExpansionIOConfig.ExpansionIOConfigs[i];
                        // A module whose slot ID is above its list position plus one would move
                        // down to that position. For example, the entry at position 1 sitting in
                        // slot 3 would go to slot 2, so it is checked against zero-based index 1.
                        if (obj.GetSlotID() > i + 1)
                        {
                            ExpansionIOConfigElement ecConfig = obj.GetConfigElement() as ExpansionIOConfigElement;
                            int slotID = i + 1;
                            if (!IOModuleManager.IsSupportedSlot(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev, (ushort)(slotID - 1)))
                            {
                                // A single module that cannot occupy its new slot cancels sliding
                                // for the whole chain.
                                result = false;
                                break;
                            }
                        }
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Determines wether it has already had power supply
        /// </summary>
        public bool HasPowerSupply()
        {
            // Reads the cached field, not the lazy property, so it sees only a configuration that
            // has already been loaded.
            return HasPowerSupply(expansionIOConfig.ExpansionIOConfigs);
        }
        /// <summary>
        /// Determines wether it has already had power supply
        /// </summary>
        public bool HasPowerSupply(IList<IOObject> expansionIOConfigs)
        {
            // A null list counts as having no power supply. An empty list reaches the same false
            // result through the loop.
            if (expansionIOConfigs == null)
            {
                return false;
            }

            foreach (var obj in expansionIOConfigs)
            {
                if (obj is PowerSupplyObjectExpansion)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Get power supply count.
        /// </summary>
        public int GetPowersupplyCount(IList<IOObject> expansionIOConfigs)
        {
            // Counts power supply entries by their runtime type, so duplicates in the list are
            // each counted.
            int retValue=0;
            foreach (var obj in expansionIOConfigs)
            {
                if (obj is PowerSupplyObjectExpansion)
                {
                    retValue++;
                }
            }

            return retValue;
        }
        /// <summary>
        /// Determines power supply is needed 
        /// </summary>
        /// <returns></returns>
        public bool NeedPowerSupply(int index, out string msg)
        {
            msg = string.Empty;
            // Slots before index 4, empty slots and power supply slots never require a supply.
            if (!NeedCheck(index, 4))
            {
                return false;
            }

            
            // Scans the four slots just before the current one. For example, index 5 checks
            // indexes 1 through 4, and a power supply in any of them satisfies the rule.
            for (int i = index - 4; i < index; i++)
            {
                var module = GetIOModule(i);
                if (module != null)
                {
                    if (ExpansionIOUtility.IsExpansionPowerSupply(module.ProductType))
                    {
                        return false;
                    }
                }
            }
            // Reaching here means none of the four preceding slots held a power supply, so the
            // tooltip text is returned with true.
            msg = PresentationAndUIRes.ExpansionIOPresenterNeedPowerSupplyToolTip;
            return true;

        }
        /// <summary>
        /// Determines wether the current module need to be checked
        /// </summary>
        private bool NeedCheck(int index, int limitCount)
        {
            // With limitCount 4, indexes 0 to 3 are never checked.
            if (index < limitCount)
            {
                return false;
            }
            IIOModule currentModule = GetIOModule(index);
            if (currentModule == null || ExpansionIOUtility.IsExpansionPowerSupply(currentModule.ProductType))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the prop descriptors.
        /// </summary>
        private void UpdatePropDescriptors()
        {
            if (ExpansionIOCatalogIDProp != null)
            {
                // Keeps the catalog descriptor's bound in step with the slot count when the config
                // is loaded. The image descriptor relies only on its GetMaxIndex delegate.
                ExpansionIOCatalogIDProp.MaxIndex = NumSlots - 1;
            }
        }

        /// <summary>
        /// Gets the empty image.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private Image GetEmptyImage(uint index)
        {
            Image image = null;
            // Here index is already a one-based slot ID, and the search covers the slots after it.
            // With NumSlots 4, empty slot 2 and a module in slot 3, the empty image is returned.
            // If slots 3 and 4 are also empty, the result is null.
            for (uint i = index + 1; i <= NumSlots; i++)
            {
                if (ExpansionIOConfig.FindModule(i) != null)
                {
                    image = DataAndMetadataRes.ExpansionIO_2085_Empty;
                    break;
                }
            }
            return image;
        }

        /// <summary>
        /// Gets the end module cap image.
        /// </summary>
        /// <returns></returns>
        public Image GetCapImage()
        {
            return DataAndMetadataRes.ExpansionIO_2085_End;
        }

        /// <summary>
        /// Gets the empty module image.
        /// </summary>
        /// <returns></returns>
        public Image GetEmptyImage()
        {
            return DataAndMetadataRes.ExpansionIO_2085_Empty;
        }

        /// <summary>
        /// Gets the module ID from ExpansionIOConfigElement by providing it's index
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns></returns>
        public byte? GetModuleIDByIndex(int index)
        {
            var obj = ExpansionIOConfig.FindModule((uint)index + 1);
            if (obj != null)
            {
                // The config element is cast directly, so a slot holding any other element type
                // throws instead of returning null.
                return (byte)((ExpansionIOConfigElement)obj.GetConfigElement()).ModuleID;
            }
            return null;
        }

        /// <summary>
        /// Gets the empty module index.Returns null,if no empty slot
        /// </summary>
        /// <returns></returns>
        public int? GetEmptyModuleIndex()
        {
            int? index = null;
            // Returns the zero-based index of the lowest free slot. For example, with slots 1 and
            // 2 occupied out of 4, it returns 2.
            for (int i = 0; i < NumSlots; i++)
            {
                var module = ExpansionIOConfig.FindModule((uint)i + 1);
                if (module == null)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Gets the landing zone index.return null when all slot are filled
        /// </summary>
        /// <returns></returns>
        public int? GetLandingZoneIndex()
        {
            if (!IsSupport)
            {
                return null;
            }
            // The last list entry is taken as the highest occupied slot. Its one-based slot ID
            // equals the zero-based index of the next slot, so with the last module in slot 2 of
            // 4, the landing zone index is 2.
            if (ExpansionIOConfig.ExpansionIOConfigs.Count > 0)
            {
                var last = ExpansionIOConfig.ExpansionIOConfigs.Last();
                if (last.GetSlotID() < NumSlots)
                {
                    return last.GetSlotID();
                }
                else
                {
                    // All slots up to NumSlots are filled, so no landing zone is offered.
                    return null;
                }
            }
            // An empty chain puts the landing zone at the first slot.
            return 0;
        }
        
        /// <summary>
        ///Format expasnion IO module ever time for saving to config.xml file.
        /// </summary>
        public IDictionary<string, object> FormatExpasnionIOConfigData(SELDALOR.IOFramework.ModuleSelectedEventArgs e, uint slot)
        {
            // Forwards to the config. The slot argument is the one-based slot ID, as
            // AddOrReplaceExpansionIO passes index + 1.
            return ExpansionIOConfig.FormatExpasnionIOConfigData(e, slot);
        }
           
        
       
        /// <summary>
        ///Format expasnion IO module ever time for saving to config.xml file.
        /// </summary>
        public IDictionary<string, object> FormatExpasnionIOConfigData(IIOModule e, uint slot)
        {
            return ExpansionIOConfig.FormatExpasnionIOConfigData(e, slot);
        }

         
        /// <summary>
        /// Determines if it could insert module
        /// </summary>
        public bool AllowInsertExpansionIO(bool moveOperation, int? oldIndex, int index, IIOModule iomodule)
        {
            // For an empty chain only index 0 is accepted, so a module cannot be placed after a
            // gap.
            bool allowInsert = true;
            //no module in the list
            if (ExpansionIOConfig.ExpansionIOConfigs.Count == 0)
            {
                if (index == 0)
                {
                    allowInsert = true;
                }
                else
                {
                    //prohibit insert at the first slot in the chain
                    allowInsert = false;
                }
            }
            else
            {
                #region For the last slot

                // Rejects an insert when the highest slot is already NumSlots, and rejects any
                // target beyond the slot just after the last module. With the last module in slot
                // 3, index 3 (slot 4) passes and index 4 is refused.
                var last = ExpansionIOConfig.ExpansionIOConfigs.Last().GetSlotID();
                if ((!moveOperation && last == NumSlots) || index > last)
                { allowInsert = false; }
                #endregion
                else
                {
                    string message;
                    if (!moveOperation)
                    {
                         message = string.Empty;
                        // For an insert, the new module's support for the target slot is checked
                        // without a revision. For a move, the module currently at oldIndex is
                        // checked with its revision.
                        allowInsert = IOModuleManager.IsSupportedSlot(null, iomodule.VendorID, iomodule.ProductType, iomodule.ProductCode, (ushort)index, out message);
                    }
                    else
                    {
                        var ecConfig = (ExpansionIOConfigElement)(ExpansionIOConfig.FindModule((uint)oldIndex.Value + 1) as IOObjectExpansion)
                            .GetConfigElement();
                        allowInsert = IOModuleManager.IsSupportedSlot(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev, (ushort)index);
                    }

                    if (!allowInsert)
                    {
                        return allowInsert;
                    }
                    #region InsertOperation

                    // An insert, or a move towards a lower index, pushes later modules up by one
                    // slot, so each of them must also support its new position.
                    if (!moveOperation || (moveOperation && oldIndex > index))
                    {
                        for (int i = ExpansionIOConfig.ExpansionIOConfigs.Count - 1; i >= 0; i--)
                        {
                            // During a move, modules at or after the source slot do not shift, so
                            // they are skipped.
                            if (moveOperation && ExpansionIOConfig.ExpansionIOConfigs[i].GetSlotID() >= oldIndex + 1)
                            {
                                continue;
                            }

                            //if there are lots of modules and current slot is somewhere in the middle
                            if (ExpansionIOConfig.ExpansionIOConfigs[i].GetSlotID() >= index + 1)
                            {
                                var ecConfig = (ExpansionIOConfigElement)ExpansionIOConfig.ExpansionIOConfigs[i].GetConfigElement();
                                int slotID = ExpansionIOConfig.ExpansionIOConfigs[i].GetSlotID() + 1;
                                // slotID - 1 equals the module's current one-based slot ID, which
                                // as a zero-based index is the next slot up. For example, a module
                                // in slot 3 is checked at index 3, which is slot 4.
                                allowInsert = IOModuleManager.IsSupportedSlot(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev, (ushort)(slotID - 1));
                                if (!allowInsert)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A move towards a higher index pulls the modules between the source and
                        // target down by one slot.
                        for (int i = 0; i < ExpansionIOConfig.ExpansionIOConfigs.Count; i++)
                        {
                            if (ExpansionIOConfig.ExpansionIOConfigs[i].GetSlotID() <= oldIndex + 1)
                            {
                                continue;
                            }
                            if (ExpansionIOConfig.ExpansionIOConfigs[i].GetSlotID() <= index + 1)
                            {
                                var ecConfig = (ExpansionIOConfigElement)ExpansionIOConfig.ExpansionIOConfigs[i].GetConfigElement();
                                int slotID = ExpansionIOConfig.ExpansionIOConfigs[i].GetSlotID() - 1;
                                // slotID - 1 is two below the current slot ID, which is the
                                // zero-based index of the slot one lower. For example, with
                                // oldIndex 0 and index 2, the modules in slots 2 and 3 are checked
                                // at indexes 0 and 1.
                                allowInsert = IOModuleManager.IsSupportedSlot(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev, (ushort)(slotID - 1));
                                if (!allowInsert)
                                {
                                    break;
                                }
                            }
                        }

                    }
                        #endregion
                    }
            }
            return allowInsert;
        }

        /// <summary>
        /// Determines if it could add or replace expansion IO
        /// </summary>
        /// <param name="index">the location of expansion model to be added</param>
        /// <param name="venderId">The vender id</param>
        /// <param name="productType">Type of the product</param>
        /// <param name="productCode">The product code</param>
        /// <param name="revision">The revision</param>
        /// <returns><value>true</value>if it could otherwise <value>false</value>.</returns>
        public bool AllowAddOrReplaceExpansionIO(bool moveOperation, ushort? venderId, ushort? productType, ushort? productCode, ushort? revision, int index, int? oldIndex, out string errMsg)
        {
            errMsg = string.Empty;

            if (moveOperation)
            {
                // For a move, the module already at oldIndex is checked against the target index,
                // and the identifier arguments are ignored. oldIndex must have a value, and that
                // slot must hold an expansion object.
                var ecConfig = (ExpansionIOConfigElement)(ExpansionIOConfig.FindModule((uint)oldIndex.Value + 1) as IOObjectExpansion)
                               .GetConfigElement();
                return IOModuleManager.IsSupportedSlot(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev, (ushort)index, out errMsg);
            }

            // For an add, all four identifiers must have values. Because of the short-circuit, the
            // power supply check runs only when the slot check passes, and it then replaces errMsg
            // with its own text.
            return IOModuleManager.IsSupportedSlot(null, venderId.Value, productType.Value, productCode.Value, (ushort)index, out errMsg) && AllowPowerSupply(productType.Value, out errMsg);

        }
        /// <summary>
        /// Refuses a power supply module when the loaded chain already contains one. Any other
        /// product type passes.
        /// </summary>
        private bool AllowPowerSupply(ushort prodType, out string errMsg)
        {

            errMsg = string.Empty;

            // NEOs do not support more than 1 power supply
            if (ExpansionIOUtility.IsExpansionPowerSupply(prodType) && HasPowerSupply())
            {
                errMsg = PresentationAndUIRes.ExpansionModuleOnlySupplyOnePowerSupplyMessage;

                return false;
            }
            return true;

        }
        public IList<IdentifiedValue> GetModuleList(int index)
        {
            IList<IdentifiedValue> moduleList = new List<IdentifiedValue>();
            // Lists the modules offered for a slot, keeping only those the module manager allows
            // at that zero-based index, with revision, and labelling each by its catalog name.
            IList<IIOModule> modules = IOModuleManager.QueryFrameworkModules(Categories.IOBlad, index);
            if (modules != null && modules.Count > 0)
            {
                foreach (IIOModule module in modules)
                {
                    if (IOModuleManager.IsSupportedSlot(module.UpModuleID, module.VendorID, module.ProductType, module.ProductCode, module.ModuleRevision, (ushort)index))
                    {
                        IdentifiedValue item = new IdentifiedValue();
                        item.Index = index;
                        item.Value = module;
                        item.StringRepresentation = module.CatalogName;
                        moduleList.Add(item);
                    }
                }
            }
            return moduleList;
        }

        public bool IsOptionalFeatureSupported(string catalogName, int index)
        {

            // The optional and expansion blade categories are combined with | into one query.
            IList<IdentifiedValue> moduleList = this.GetModuleList(index, Categories.IOBladOptional|Categories.IfmExpansionIOBlade);
            foreach (var v in moduleList)
            {
                if (IsExpansionPowerSupply(v))
                {
                    continue;
                }


                // Power supply entries are ignored. Any other offered module whose catalog name
                // equals catalogName makes the result false, so true means the name is not among
                // the offered modules.
                if (v.StringRepresentation.Equals(catalogName))
                {
                    return false;
                }
            }

            return true;

        }

        private bool IsExpansionPowerSupply(IdentifiedValue value)
        {
            // A value that is not an IIOModule is never treated as a power supply.
            var module= value.Value as IIOModule;
            if (module == null)
            {
                return false;
            }
            return ExpansionIOUtility.IsExpansionPowerSupply(module.ProductType);
            
        }
        public List<IdentifiedValue> GetModuleList(int index, Categories categories)
        {
            var moduleList = new List<IdentifiedValue>();
            IList<IIOModule> modules = IOModuleManager.QueryFrameworkModules(categories, index);
            if (modules!=null&&modules.Any())
            {
                string message = string.Empty;
                foreach (IIOModule module in modules)
                {         
              
                    // Unlike the single-argument overload, this one checks slot support without a
                    // revision and discards the returned message.
                    if (IOModuleManager.IsSupportedSlot(module.UpModuleID, module.VendorID, module.ProductType, module.ProductCode, (ushort)index, out message))
                    {
                        IdentifiedValue item = new IdentifiedValue();
                        item.Index = index;
                        item.Value = module;
                        item.StringRepresentation = module.CatalogName;
                        moduleList.Add(item);
                    }
                }
            }
            return moduleList;
        }

        /// <summary>
        /// Gets the Page List.
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns></returns>
        public SortedList<int, ModulePageInfo> GetPageList( int index)
        {
            SortedList<int, ModulePageInfo> pagesList = null;

            var expansionConfig = ExpansionIOConfig.FindModule((uint)index + 1) as IOObjectExpansion;
            if (expansionConfig != null)
            {
                ExpansionIOConfigElement ecConfig = (ExpansionIOConfigElement)expansionConfig.GetConfigElement();
                // Pages are requested for the module's full identity in the current UI culture.
                pagesList = IOModuleManager.GetModulePageList(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev, CultureInfo.CurrentUICulture.LCID);
            }

            if (pagesList == null)
            {
                // Callers always get a list, and it is empty for an empty slot or an unknown
                // module.
                pagesList = new SortedList<int, ModulePageInfo>();
            }
            return pagesList;
        }

        /// <summary>
        /// Clears the landing zone flag.
        /// </summary>
        private void ClearLandingZoneFlag()
        {
            IsShowLandingZone = false;
            IsAutoClosedLandingZone = false;
        } /// <summary>
        /// Gets the device key.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetDeviceKey(int index)
        {
            // Returns an empty string when the slot is empty or the module manager has no matching
            // module.
            IIOModule module = GetIOModule(index);
            if (module != null)
            {
                return module.DeviceKey;
            }
            return string.Empty;
        }

        private IIOModule GetIOModule(int index)
        {
            // Converts the zero-based index to a slot ID and resolves that slot's stored identity
            // to the module manager's module description. The result is null for an empty slot.
            var expansionConfig = ExpansionIOConfig.FindModule((uint)index + 1) as IOObjectExpansion;
            if (expansionConfig == null)
            {
                return null;
            }

            var ecConfig = (ExpansionIOConfigElement)expansionConfig.GetConfigElement();
            if (ecConfig != null)
            {
                return IOModuleManager.GetIOModule(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev);
            }
            return null;
        }

        private bool IsEmptySlot(int index)
        {
            // A slot counts as empty when it holds no expansion object.
            var expansionConfig = ExpansionIOConfig.FindModule((uint)index + 1) as IOObjectExpansion;
            return expansionConfig == null;
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns the first failure's message. A passing
        /// check leaves msg empty.
        /// </summary>
        public bool ValidateExpansionModule(int index, out string msg)
        {
            //Check Module Contnuiity
            if (!ValidateEpmsContinuity(index, out msg))
            {
                return false;
            }

            //Check Module Level
            if (!ValidateExpansionForFirstSlot(index, out msg))
            {
                return false;
            }

            //check power supply
            string powerSupplyMsg;//NPI#1242514.
            // The power supply check reports through its own variable, and msg is overwritten only
            // when it fails.
            if (NeedPowerSupply(index, out powerSupplyMsg))
            {
                msg = powerSupplyMsg;
                return false;
            }

            //Check Buffer Size
            if (!ValidateExpansionModuleConfigData(index, out msg))
            {
                return false;
            }

            //Check PowerSupply Count
            if (!ValidatePowerSupplyCount(index, out msg))
            {
                return false;
            }

            //Check the num of inputs
            if (!ValidateExpansionInputValue(index, out msg))
            {
                return false;
            }

            //Check the num of outputs
            if (!ValidateExpansionOutputValue(index, out msg))
            {
                return false;
            }

            return true;
        }
        public bool ValidateExpansionForFirstSlot(int index, out string msg)
        {
            msg = string.Empty;
            var module = GetIOModule(index);
            // A power supply in the first slot is rejected, and its catalog name is put into the
            // message.
            if (module != null && index == 0 && ExpansionIOUtility.IsExpansionPowerSupply(module.ProductType))
            {
                msg = string.Format(PresentationAndUIRes.ExpansionModuleCannotAddOnFirstSlotTooltip, module.CatalogName);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check the Module COntinuity
        /// </summary>
        /// <param name="index"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidateEpmsContinuity(int index, out string msg)
        {
            msg = string.Empty;
            var set = Instance.ExpansionIOConfig.ExpansionIOConfigs;
            if (set == null || set.Count == 0)
            {
                return true;
            }
            // Uses the highest slot ID rather than list order to find the end of the chain.
            var max = set.Max(i => i.GetSlotID());

            // Indexes at or after the highest occupied slot always pass. For example, with max
            // slot 4, index 2 (slot 3) fails if empty, while index 3 passes.
            if (index >= max - 1)
            {
                return true;
            }

            if (this.IsEmptySlot(index))
            {
                msg = PresentationAndUIRes.ExpansionIOConfigNotContiguousMessage;
                return false;
            }
            return true;
        }

        public bool ValidateExpansionModuleConfigData(int index, out string msg)
        {
            msg = string.Empty;
            var expansionConfig = ExpansionIOConfig.FindModule((uint)index + 1) as IOObjectExpansion;
            if (expansionConfig == null)
            {
                return true;
            }
            var ecConfig = expansionConfig.GetConfigElement() as ExpansionIOConfigElement;
            if (ecConfig == null)
            {
                return true;
            }
            // The limit applies to this one module's declared data size.
            if (ecConfig.SizeOfIOData > 255)
            {//total data > 255
                msg = PresentationAndUIRes.ExpansionConfigDataCannotExceed255WordsMsessage;
                return false;
            }
            return true;
        }

        public bool ValidatePowerSupplyCount(int index, out string msg)
        {
            msg = string.Empty;

            // note: if the expansion module added is a power supply, the power supply count from the expansionIOConfig is the count before the power supply is added.
            int count = this.GetPowersupplyCount(Instance.expansionIOConfig.ExpansionIOConfigs);

            IIOModule curModule = GetIOModule(index);
            // The rule fails only when the module at index is a power supply and the chain already
            // holds more than one.
            if (curModule != null && ExpansionIOUtility.IsExpansionPowerSupply(curModule.ProductType) && count > 1)
            {
                msg = PresentationAndUIRes.ExpansionModuleOnlySupplyOnePowerSupplyMessage;
                return false;
            }
            return true;
        }

        public bool ValidateExpansionInputValue(int index, out string msg)
        {
            msg = string.Empty;
            IIOModule module = GetIOModule(index);
            if (module == null)
            {
                return true;
            }
            // Words are computed by GetModuleInputWords. For example, a product type 7 module with
            // 40 input points needs ceiling(40 / 16) = 3 words, which passes the limit of 32.
            if (GetModuleInputWords(module) > 32)
            { // CM - 908690 - Was being set to 16/Word and now being changed to 32/Word
                msg = string.Format(PresentationAndUIRes.ExpansionIOPresenterValidateExpansionInputValueMessage, 32);
                return false;
            }
            return true;
        }
        public bool ValidateExpansionOutputValue(int index, out string msg)
        {
            msg = string.Empty;
            IIOModule module = GetIOModule(index);
            if (module == null)
            {
                return true;
            }
            // Same limit and word conversion as the input check, applied to output data.
            if (GetModuleOutputWords(module) > 32)
            {
                msg = string.Format(PresentationAndUIRes.ExpansionIOPresenterValidateExpansionOutputValueMessage, 32);
                return false;
            }
            return true;
        }

        private int GetModuleInputWords(IIOModule module)
        {
            // Only product type 7 counts are converted from points to words. Any other type's
            // count is already taken as words.
            if (module.ProductType == 7)
            {
                return Utility.Int32Parse(Math.Ceiling(module.InputDataCount / (double)BitCountValue).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                return module.InputDataCount;
            }
        }
        private int GetModuleOutputWords(IIOModule module)
        {
            if (module.ProductType == 7)
            {
                return Utility.Int32Parse(Math.Ceiling(module.OutputDataCount / (double)BitCountValue).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                return module.OutputDataCount;
            }
        }

        public bool ValidateExpansionTotalValue(out string msg, out int slotID)
        {
            //analog,1 input + 1 output=1 word,digital,10inputs+ 6 outputs = 2 words

            //Each module is allowed a max Analog=16 & Digital= 32(DigitalIO can be at most only 16 bits as it was understandable before. This restriction 
            //has been now removed and we are allowing upto 32 bits)
            //Total size of the module can not exceed 255
            int words = 0;
            // The 255-word budget shrinks by 2 for every module that carries data.
            int spaceLeft = 255;
            slotID = -1;
            msg = string.Empty;

            // Reads the cached field, so a configuration that has not been loaded passes without
            // being fetched.
            if (expansionIOConfig == null)
            {
                return true;
            }

            foreach (var obj in expansionIOConfig.ExpansionIOConfigs)
            {
                ExpansionIOConfigElement ecConfig = (ExpansionIOConfigElement)(obj.GetConfigElement());

                IIOModule module = IOModuleManager.GetIOModule(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev);
                //Power supply module has no input and output configuration data            
                if (module != null && !ExpansionIOUtility.IsExpansionPowerSupply(module.ProductType))
                {
                    words += GetModuleInputWords(module);
                    words += GetModuleOutputWords(module);
                    spaceLeft -= 2;
                }
            }

            // Example: three data modules of 4 words each give 12 words against 255 - 6 = 249
            // left, which passes. On failure, slotID is the list position of the last entry and
            // the message reports the remaining space.
            if (words > spaceLeft)
            {
                slotID = expansionIOConfig.ExpansionIOConfigs.Count - 1;
                msg = string.Format(PresentationAndUIRes.ExpansionIOPresenterValidateExpansionTotalValueMessage, spaceLeft);
                return false;
            }

            return true;
        }
        //NPI #1240532.Add valid digitalIO number
        public bool VerifyDigitalIONumber(out string errorMessage, out int slotID)
        {
            // Refreshes the cached IO config on every call. The three counting helpers below read
            // that field, so they must run only after this line.
            ioConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_IOConfig) as IOConfig;
            errorMessage = string.Empty;
            slotID = -1;

            int maxDigitalIO = -1;
            // A missing, unparsable or negative target limit skips the check and reports success.
            if (!int.TryParse((Micro800Utility.GetTargetCustomField(Micro800Utility.GetMicro800Target(), "MaxDigitalIOConfigurable")), out maxDigitalIO) || maxDigitalIO < 0)
            {
                return true;
            }

            int digitalIO = 0;
            //embedded io
            digitalIO += GetEmbeddedIONumber();
            //Up IO
            digitalIO += GetUPDigitalIONumber();
            //Expansion IO
            digitalIO += GetExpDigitalIONumber();
            if (digitalIO > maxDigitalIO)
            {
                errorMessage = string.Format(PresentationAndUIRes.DeviceInfoDigitalIOExceedMessage, digitalIO, maxDigitalIO);
                // On failure the last slot index is reported as the location.
                slotID = SuperTDB.Instance.NumNEO - 1;
                return false;
            }
            return true;
        }
        private int GetEmbeddedIONumber()
        {
            int digitalIO = 0;
            // Embedded inputs and outputs are always counted, whatever their type.
            digitalIO += ioConfig.EmbeddedIO.ConfigElement.NumberOfInputChannels;
            digitalIO += ioConfig.EmbeddedIO.ConfigElement.NumberOfOutputChannels;
            return digitalIO;
        }
        private int GetUPDigitalIONumber()
        {
            int digitalIO = 0;
            var upIOConfig = ioConfig.UniversalIO;
            if (upIOConfig != null && upIOConfig.Count > 0)
            {
                foreach (IOObject obj in upIOConfig)
                {
                    var ecConfig = ((UPIOConfigElement)obj.GetConfigElement());

                    // Only product type 7 plug-in modules add their input and output channel
                    // counts.
                    if (ecConfig.ProductType == 7)
                    {
                        digitalIO += ecConfig.NumberOfInputChannels;
                        digitalIO += ecConfig.NumberOfOutputChannels;
                    }
                }
            }
            return digitalIO;
        }
        private int GetExpDigitalIONumber()
        {
            int digitalIO = 0;
            if (expansionIOConfig != null && expansionIOConfig.ExpansionIOConfigs != null)
            {
                foreach (IOObject obj in expansionIOConfig.ExpansionIOConfigs)
                {
                    var ecConfig = ((ExpansionIOConfigElement)(obj.GetConfigElement()));

                    if (ecConfig.ProductType == 7)
                    {
                        // For product type 7 expansion modules, the module profile's input and
                        // output counts are preferred. The stored channel counts are used only
                        // when the profile is not found.
                        var module = IOModuleManager.GetIOModule(null, ecConfig.VendorID, ecConfig.ProductType, ecConfig.ProductCode, ecConfig.SeriesRev);
                        if (module != null)
                        {
                            digitalIO += module.NumOfInputs;
                            digitalIO += module.NumOfOutputs;
                        }
                        else
                        {
                            digitalIO += ecConfig.NumberOfInputChannels;
                            digitalIO += ecConfig.NumberOfOutputChannels;
                        }
                    }
                }
            }
            return digitalIO;
        }
    }
}
