using SELDALOR.IOFramework.GenericProfileBasedModule;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Universal port configuration presenter class.
    /// </summary>
    public sealed class UPConfigPresenter : ConfigPresenter
    {
        /// <summary>
        /// Creates the single instance.
        /// </summary>
        static UPConfigPresenter()
        {
            // This is the only instance. The constructor is private, so every consumer shares this
            // presenter and its event subscription.
            Instance = new UPConfigPresenter();
        }

        private UniversalPortConfig _universalPortConfig;
        private UPConfigPresenterTdbProxy _upTdbProxy = new UPConfigPresenterTdbProxy();
        private UPConfigPresenterUPModuleConfigProxy _upModuleConfigProxy = new UPConfigPresenterUPModuleConfigProxy();
        private UPConfigPresenterDeviceInfoProxy _deviceInfoProxy = new UPConfigPresenterDeviceInfoProxy();
        private UPConfigPresenterExtensionsProxy _extensionsProxy = new UPConfigPresenterExtensionsProxy();
        private IUPRevisionChanger _upRevisionChanger = new UPRevisionChanger();
        /// <summary>
        /// Initializes a new instance of the UPConfigPresenter class.
        /// </summary>
        private UPConfigPresenter()
        {
            // The descriptors must exist before the manager is set up. UpdatePropDescriptors,
            // which runs on first config load, skips any descriptor that is still null.
            InitializeProperties();
            InitializeIOModuleManager();
            // The handler is removed before it is added, so the refresh handler is never attached
            // twice, even if construction runs again on the shared device info.
            DeviceInfo.Instance.UPConfigurationRefreshed -= DeviceInfo_UPConfigurationRefreshed;
            DeviceInfo.Instance.UPConfigurationRefreshed += DeviceInfo_UPConfigurationRefreshed;
        }

        /// <summary>
        /// Initialize all proeprities
        /// </summary>
        private void InitializeProperties()
        {
            this.DeleteStr = PresentationAndUIRes.PresentationAndUIDeleteCaption;
            this.EmptyStr = PresentationAndUIRes.PresentationAndUIEmptyCaption;

            this.NumSlotsProp = new PropDescriptor<int>(this)
            {
                Text = PresentationAndUIRes.UPConfigNumSlotsCaption,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(this.NumSlotsProp);

            this.PluginCatalogIDProp = new IndexedPropDescriptor<string>(this)
            {
                Text = PresentationAndUIRes.CatalogIDCaptionWithColon,
                GetMaxIndex = () => NumSlots - 1,
                ValueRangeXfm = (ivList, slot) => _upTdbProxy.GetCompatibleUPModules(slot).Select((id) => new IdentifiedValue(this.PluginCatalogIDProp, id)).ToList(),
            };
            this.SupportedProperties.Add(this.PluginCatalogIDProp);

            this.PluginPhysicalIDProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.UPConfigPluginPhysicalIDCaption,
                GetMaxIndex = () => NumSlots - 1,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(this.PluginPhysicalIDProp);

            this.PluginVenderIDProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.UPConfigPluginVenderIDCaption,
                GetMaxIndex = () => NumSlots - 1,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(this.PluginVenderIDProp);

            this.PluginRevisionProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.UPConfigPluginRevisionCaption,
                GetMaxIndex = () => NumSlots - 1,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(this.PluginRevisionProp);

            this.PluginImageProp = new IndexedPropDescriptor<Image>(this)
            {
                Text = "Plugin Image",
                GetMaxIndex = () => NumSlots - 1,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(this.PluginImageProp);
        }

        /// <summary>
        /// Initialize io module manager.
        /// </summary>
        private void InitializeIOModuleManager()
        {
            var moduleKeeper = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper) as IModuleKeeper;
            if (null != moduleKeeper)
            {
                // If no module keeper service is registered, the manager stays null. Page lookup,
                // image lookup and the framework checks below all dereference it.
                this.IOModuleManager = moduleKeeper.IOModuleMgr;
            }
        }

        /// <summary>
        /// Gets the instance of UPConfigPresenter.
        /// </summary>
        public static UPConfigPresenter Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets number of slot property.
        /// </summary>
        public PropDescriptor<int> NumSlotsProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets identified value property for plugin catalog id.
        /// </summary>
        public IndexedPropDescriptor<string> PluginCatalogIDProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets identified value property for plugin physical id.
        /// </summary>
        public IndexedPropDescriptor<ushort> PluginPhysicalIDProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets identified value property for vender id.
        /// The value is vender id of current universal port module.
        /// </summary>
        public IndexedPropDescriptor<ushort> PluginVenderIDProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets identified value property for revision.
        /// </summary>
        public IndexedPropDescriptor<ushort> PluginRevisionProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets identified value property for Image
        /// </summary>
        public IndexedPropDescriptor<Image> PluginImageProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether the Device supports Upm
        /// </summary>
        public bool IsUpmSupported
        {
            get
            {
                return _upTdbProxy.IsUpmSupport();
            }
        }

        public bool IsAvailable
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the delete string.
        /// </summary>
        public string DeleteStr
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the empty string.
        /// </summary>
        public string EmptyStr
        {
            get;
            private set;
        }

        /// <summary>
        /// The number of slot
        /// </summary>
        private int NumSlots
        {
            get
            {
                var result = 0;

                if (null != this.UniversalPortConfig)
                {
                    // With no config this stays 0. NumSlots - 1 then gives -1 for every indexed
                    // descriptor.
                    result = this.UniversalPortConfig.NumberOfUniversalPort;
                }

                return result;
            }
        }


        /// <summary>
        /// The UniversalPortConfig instance.
        /// </summary>
        private UniversalPortConfig UniversalPortConfig
        {
            get
            {
                if (null == _universalPortConfig)
                {
                    _universalPortConfig = _deviceInfoProxy.FindObjectUniversalPortConfig();
                    if (null != _universalPortConfig)
                    {
                        this.UpdatePropDescriptors();
                        // Lazy load. The first read after a reset fetches the config, resizes the
                        // indexed descriptors to the new slot count and raises a data refresh. This is
                        // why reading this property can fire events and reenter NumSlots.
                        OnDataRefreshed(EventArgs.Empty);
                    }
                }

                // Once disposed, this returns null even though the cached config is kept. Every
                // caller that tests it for null therefore treats a disposed presenter as having no
                // slots.
                if (this.IsDisposed)
                {
                    return null;
                }
                else
                {
                    return _universalPortConfig;
                }
            }
        }


        /// <summary>
        /// Resets the Config objects.
        /// </summary>
        protected override void ResetConfigObjects()
        {
            // Clearing the cache makes the next UniversalPortConfig read fetch again and refresh
            // the descriptors.
            _universalPortConfig = null;
            base.ResetConfigObjects();
        }

        /// <summary>
        /// Get the dictionary of pages of a specified slot Id.
        /// </summary>
        /// <param name="slotId">The specified slot Id.</param>
        public SortedList<int, ModulePageInfo> GetPageList(int slotId)
        {
            SortedList<int, ModulePageInfo> hashList = null;
            UPModuleConfig moduleConfig = this.FindUPModuleConfig(slotId);
            if (null != moduleConfig)
            {
                // Every ID is narrowed to ushort. The page list is picked for the current UI
                // language.
                hashList = this.IOModuleManager.GetModulePageList(
                    (ushort)moduleConfig.UPModule.PhysicalID,
                    (ushort)moduleConfig.UPModule.VendorID,
                    (ushort)moduleConfig.UPModule.ProductType,
                    (ushort)moduleConfig.UPModule.ProductCode,
                    (ushort)moduleConfig.UPModule.ModuleRev,
                    CultureInfo.CurrentUICulture.LCID);
            }

            // Callers always get a list. It is empty when the slot has no config or the manager
            // finds no pages.
            return hashList ?? new SortedList<int, ModulePageInfo>();
        }

        #region PresenterBase Abstract Implementation

        /// <summary>
        /// Obtains the raw value of meta device for the specified PropDescriptor.
        /// </summary>
        /// <param name="propDesc">The specified PropDescriptor.</param>
        /// <returns>The raw value of meta device.</returns>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object result = null;
            bool handled = false;

            if (propDesc == NumSlotsProp)
            {
                // The slot count is answered here. Every other non-indexed property goes to the
                // base class.
                result = NumSlots;
                handled = true;
            }

            if (!handled)
            {
                result = base.GetRawValue(propDesc);
            }

            return result;
        }

        /// <summary>
        /// Change the indexed value of meta device to input new value.
        /// </summary>
        /// <param name="value">The new value.</param>
        /// <param name="initiator">The initiator.</param>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            // This presenter does not accept edits through this path. Module changes must go
            // through ChangeUPModule, which raises the change itself.
            throw new System.InvalidOperationException("Do not support ChangeValue method.");
        }

        /// <summary>
        /// Obtains the indexed raw value of meta device for the specified IndexedPropDescriptor.
        /// </summary>
        /// <param name="propDesc">The specified IndexedPropDescriptor.</param>
        /// <param name="index">The index.</param>
        /// <returns>The indexed raw value of meta device.</returns>
        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            object result = null;
            if (null != UniversalPortConfig)
            {
                IUPModule upObj = null;
                // An out-of-range index leaves upObj null. It does not throw, so the fallbacks
                // below apply.
                if (index >= 0 && index < NumSlots)
                {
                    upObj = UniversalPortConfig.Modules[index].UPModule;
                }

                if (propDesc == PluginCatalogIDProp)
                {
                    // Null checking is required here because upObj may be null if the
                    // number of universal ports which are configured on the controller
                    // device is less than the number of universal ports returned by the
                    // ItemType A75 (on SD Card download the static configuration wasn't
                    // always read and up count could be stuck at a default of 2).
                    result = null != upObj ? upObj.Name : null;
                }
                else if (propDesc == PluginPhysicalIDProp)
                {
                    // Null checking is required here because upObj may be null if the
                    // physical id of the plug-in device configured with the product
                    // configuration (A74) is something that wasn't returned by the
                    // ItemType A075 resulting in a modular issue (reported by DCI #6962)
                    result = null != upObj ? (ushort)upObj.PhysicalID : (ushort)0xFFFF;
                }
                else if (propDesc == PluginVenderIDProp)
                {
                    // Null checking is required here because upObj may be null if the
                    // physical id of the plug-in device configured with the product
                    // configuration (A74) is something that wasn't returned by the
                    // ItemType A075 resulting in a modular issue (reported by DCI #6962)
                    result = null != upObj ? (ushort)upObj.VendorID : (ushort)0;
                }
                else if (propDesc == PluginRevisionProp)
                {
                    // Null checking is required here because upObj may be null if the
                    // physical id of the plug-in device configured with the product
                    // configuration (A74) is something that wasn't returned by the
                    // ItemType A075 resulting in a modular issue (reported by DCI #6962)
                    result = null != upObj ? (ushort)upObj.ModuleRev : (ushort)0;
                }
                else if (propDesc == PluginImageProp && upObj != null)
                {
                    if (_upTdbProxy.IsSupportedUPM((ushort)upObj.VendorID, (ushort)upObj.PhysicalID, (ushort)upObj.ModuleRev))
                    {
                        result = GetImageFromTDB(upObj, result);
                    }
                    else
                    {
                        result = GetImageFromIOFramework(upObj, result);
                    }
                }
            }

            // Null here covers an unknown property, a missing config and a missing image alike,
            // and each of these falls back to the base value.
            if (null == result)
            {
                result = base.GetRawValue(propDesc);
            }

            return result;
        }

        #endregion


        /// <summary>
        /// Get image from ioframework
        /// </summary>
        /// <param name="upm"></param>
        /// <param name="rawValue"></param>
        /// <returns></returns>
        private object GetImageFromIOFramework(IUPModule upm, object rawValue)
        {
            var module = IOModuleManager.GetIOModule((ushort)upm.VendorID, (ushort)upm.PhysicalID, (ushort)upm.ModuleRev);
            if (null != module)
            {
                rawValue = module.ModuleImage;
            }
            else
            {
                // 0xFFFF means nothing is plugged. An empty slot therefore gets no picture, while
                // a plugged module the manager does not know gets the unknown-module picture.
                if (upm.PhysicalID != 0xFFFF)//device physicalID is 0xffff when none is plugged
                {
                    rawValue = PluginImage.Get(PluginImage.UnknownModuleImageName).Image;
                }
            }
            return rawValue;
        }

        /// <summary>
        /// Get image from its TDB xml
        /// </summary>
        /// <param name="upm"></param>
        /// <param name="rawValue"></param>
        /// <returns></returns>
        private object GetImageFromTDB(IUPModule upm, object rawValue)
        {
            // If the module is not valid for the controller's firmware, the unknown-module picture
            // is shown instead of the module's own.
            string moduleName = _upTdbProxy.IsValidUPModuleForFWOS((ushort)upm.VendorID, (ushort)upm.PhysicalID, (ushort)upm.ModuleRev) ? upm.Name : PluginImage.UnknownModuleImageName;
            var image = upm != null ? PluginImage.Get(moduleName) : null;
            if (null != image)
            {
                rawValue = image.Image;
            }
            return rawValue;
        }

        public IUPRevisionChanger UPRevisionChanger
        {
            get
            {
                return _upRevisionChanger;
            }
        }

        /// <summary>
        /// Get the ID of current universal port module.
        /// </summary>
        /// <param name="slot">The slot id</param>
        /// <returns>The ID of current universal port module.</returns>
        internal ushort GetPhysicalID(int slot)
        {
            // ushort.MaxValue is 0xFFFF, the empty marker, so an invalid slot or a missing config
            // reads as empty.
            ushort physicalID = ushort.MaxValue;

            if (0 <= slot && slot < this.NumSlots && null != this.UniversalPortConfig)
            {
                physicalID = this.UniversalPortConfig.Modules[slot].ModuleID;
            }

            return physicalID;
        }

        /// <summary>
        /// Get an empty slot
        /// </summary>
        /// <returns></returns>
        public int? GetEmptyModuleSlot()
        {
            int? freeSlotValue = null;
            // This throws if no config is loaded. It returns the lowest empty slot, or null when
            // every slot is taken.
            var upModuleConfigs = this.UniversalPortConfig.Modules;
            for (int i = 0; i < upModuleConfigs.Length; i++)
            {
                if (this.UniversalPortConfig.Modules[i].ModuleID == 0xFFFF)
                {
                    freeSlotValue = i;
                    break;
                }
            }
            return freeSlotValue;
        }

        /// <summary>
        /// Changes universal port module.
        /// For some operation, we don't need to get suitable revsion.
        /// </summary>
        /// <param name="upModuleObj">The new universal port module object.</param>
        /// <param name="slot">The slot</param>
        /// <param name="getSuitableRevsion">Whether need to get suitable revsion.</param>
        public void ChangeUPModule(IUPModule upModuleObj, int slot, bool getSuitableRevsion = true, bool controllerChange = false)
        {
            if (null == this.UniversalPortConfig)
            {
                return;
            }

            IUPModule resultUpModuleConfig;

            // With getSuitableRevsion set, a module known to the database has its revision
            // replaced by the one chosen for adding. Other modules are kept as given.
            if (getSuitableRevsion)
            {
                resultUpModuleConfig = GetUPModuleWithSuitableRev(upModuleObj);
            }
            else
            {
                resultUpModuleConfig = upModuleObj;
            }

            ushort origPhysicalID = this.GetPhysicalID(slot);
            ushort newPhysicalID = origPhysicalID;
            if (null != resultUpModuleConfig)
            {
                newPhysicalID = (ushort)resultUpModuleConfig.PhysicalID;
            }

            // A null module, whether asked for or given by the revision lookup, means delete the
            // slot. It is also how the delete option is raised below.
            if (null == resultUpModuleConfig)
            {
                this.RemoveUPModule(slot, origPhysicalID, true);
            }
            else if (origPhysicalID == 0xFFFF && newPhysicalID != 0xFFFF)
            {
                this.AddUPModule(resultUpModuleConfig, slot, controllerChange);
            }
            else
            {
                this.ReplaceUPModule(resultUpModuleConfig, slot);
            }

            // A controller change skips the change notification. Only user-driven edits raise a
            // value change against the config object.
            if (!controllerChange)
            {
                this.RaiseChangedValue(GetIdentifiedValue(resultUpModuleConfig, slot), this);
            }
        }

        public bool IsOptionalFeatureSupported(string catalogName, int index)
        {
            return !UPConfigPresenterExtensions.IsCommsOrSpecialtyModule(catalogName, index);
        }

        /// <summary>
        /// Gets the UPModule with the suitable revision for the specified upModuleObj.
        /// </summary>
        /// <param name="upModuleObj"></param>
        /// <returns></returns>
        private IUPModule GetUPModuleWithSuitableRev(IUPModule upModuleObj)
        {
            if (null == upModuleObj)
            {
                return null;
            }

            IUPModule resultUpObj;
            if (this._upTdbProxy.IsSupportedUPM((ushort)upModuleObj.VendorID, (ushort)upModuleObj.PhysicalID, (ushort)upModuleObj.ModuleRev))
            {
                resultUpObj = UniversalPortConfig.UPRevSelector.GetSuitableUPModuleForAdd((ushort)upModuleObj.VendorID, (ushort)upModuleObj.PhysicalID);
            }
            else
            {
                resultUpObj = upModuleObj;
            }
            return resultUpObj;
        }

        /// <summary>
        /// Replaces the universal port module with specified one.
        /// </summary>
        /// <param name="upModuleObj">The new universal port module object.</param>
        /// <param name="slot">The slot id.</param>
        private void ReplaceUPModule(IUPModule upModuleObj, int slot)
        {
            ushort origPhysicalID = this.GetPhysicalID(slot);

            // Removing before adding lets the remove also drop the feedback axis tied to the old
            // module.
            this.RemoveUPModule(slot, origPhysicalID, true);
            this.AddUPModule(upModuleObj, slot, false);
        }

        /// <summary>
        /// Add universal port module with specified proprties.
        /// </summary>
        /// <param name="upModuleObj">The new universal port module object.</param>
        /// <param name="slot">The slot id.</param>
        /// <param name="controllerChange">The controller changed</param> 
        private void AddUPModule(IUPModule upModuleObj, int slot, bool controllerChange = false)
        {
            // The third argument is always true here, so every add is synced with the IO
            // configuration.
            this.UniversalPortConfig.AddUPModule(slot, upModuleObj, true, controllerChange);
        }

        /// <summary>
        /// Remove universal port module
        /// </summary>
        /// <param name="slot">The slot id.</param>
        /// <param name="origPhysicalID">The original physical id.</param>
        /// <param name="bSyncWithIOConfig">Whether it's necessary to sync with IOConfig.</param>
        private void RemoveUPModule(int slot, ushort origPhysicalID, bool bSyncWithIOConfig)
        {
            this.UniversalPortConfig.RemoveUPModule(slot, bSyncWithIOConfig);

            // sync Motion Config
            if (PPICDConstants.IsUPHSC(origPhysicalID))
            {
                MotionConfigPresenter.Instance.RemoveFBAxis((ushort)slot);
            }
        }

        /// <summary>
        /// Raise changed value.
        /// </summary>
        /// <param name="value">The indentified value</param>
        /// <param name="initiator">The initiator instance</param>
        private void RaiseChangedValue(IdentifiedValue value, object initiator)
        {
            // The changed object must be set before the base change event is raised, so listeners
            // see the config that changed.
            this.ChangedCIPObject = this.UniversalPortConfig;
            base.ChangeValue(value, initiator);
        }


        /// <summary>
        /// Get identified value according to provided upmodule object.
        /// </summary>
        /// <param name="upModuleObj">The provided upModule object</param>
        /// <returns>identified value for current upModule.</returns>
        private IdentifiedValue GetIdentifiedValue(IUPModule upModuleObj, int slot)
        {
            IdentifiedValue identifiedValue;
            if (null == upModuleObj)
            {
                // The shared delete option is cloned so that setting the slot index does not
                // change the template.
                identifiedValue = (IdentifiedValue)UPConfigPresenterExtensions.deleteOption.Clone();
                identifiedValue.Index = slot;
            }
            else
            {
                identifiedValue = new IdentifiedValue(this.PluginCatalogIDProp, slot, upModuleObj.Name);
            }

            return identifiedValue;
        }

        public void ChangeUPModuleByIOModule(IIOModule ioModule, int slot)
        {
            var upModuleConfig = _upModuleConfigProxy.GetUPModule(ioModule.VendorID, (UInt16)ioModule.UpModuleID, ioModule.ModuleRevision);
            ChangeUPModule(upModuleConfig, slot, true);
        }

        /// <summary>
        /// Judge whether specified slot is empty.
        /// </summary>
        /// <param name="index">The slot number.</param>
        /// <returns>true if the specified slot is not empty; false otherwise.</returns>
        public bool IsNotEmptySlot(int index)
        {
            bool result = false;

            var upModuleConfigArray = this.UniversalPortConfig.Modules;
            // A negative index is not caught here and throws from the array access.
            if (index >= upModuleConfigArray.Length)
            {
                Debug.Assert(false, "Index should not be larger than UP Modules Count.");
                throw new System.ArgumentException("Index  is out of range!");
            }

            if (0xFFFF != upModuleConfigArray[index].ModuleID)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Judge whether the specified slot is in UDFB mode.
        /// </summary>
        /// <param name="slot">The slot</param>
        /// <returns>true if the specified slot is in UDFB mode; otherwise false.</returns>
        public bool IsConfiguredUDFBMode(int slot)
        {
            bool result = true;

            // UP modules also support motion and HSC functionality.
            // If UP is configured as motion module, 
            // then HSC adapter which array index is same with slot must be in 'pulse output' mode.
            // so set slot + 1 for searching HSC adapter.
            if (SuperTDB.Instance.IsFeedbackMotionSupported)
            {
                var motionApplicationCIP = DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
                if (null != motionApplicationCIP)
                {
                    // If no HSC entry matches, FirstOrDefault gives false. Without feedback motion
                    // support the result stays true.
                    result = motionApplicationCIP.ConfiguredMotionHSC.Where<MotionHSCInfo>((t) => t.SlotID == slot+1).Select((t) =>
                                t.MotionHSCApplicationMode == eMotionHscMode.UDFB).FirstOrDefault();
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Update Prop Descriptors
        /// </summary>
        private void UpdatePropDescriptors()
        {
            if (null != this.PluginCatalogIDProp)
            {
                PluginCatalogIDProp.MaxIndex = NumSlots - 1;
            }
            if (null != this.PluginPhysicalIDProp)
            {
                PluginPhysicalIDProp.MaxIndex = NumSlots - 1;
            }
            if (null != this.PluginImageProp)
            {
                PluginImageProp.MaxIndex = NumSlots - 1;
            }
        }

        /// <summary>
        /// Find UPModule from CCWSerivicesProviders and MetaDevice
        /// </summary>
        /// <param name="slotId">The slot id</param>
        /// <returns>Found UPModule config.</returns>
        private UPModuleConfig FindUPModuleConfig(int slotId)
        {
            UniversalPortConfig universalPortConfig = this._deviceInfoProxy.FindObjectUniversalPortConfig();
            if (null == universalPortConfig)
            {
                return null;
            }

            if (null == universalPortConfig.Modules)
            {
                return null;
            }

            // The slot is not range-checked. This also reads the device info directly rather than
            // the cached config.
            return universalPortConfig.Modules[slotId];
        }

        /// <summary>
        /// Whether the device CatID is UP.
        /// </summary>
        /// <param name="catID"></param>
        /// <returns></returns>
        public bool IsUPCategory(Guid catID)
        {
            return catID == SuperTDBConstants.CAT_UP;
        }

        public bool AllowAddOrReplacePlugin(bool moveOperation, IIOModule module, int index, int? oldIndex, out string errMsg)
        {
            errMsg = string.Empty;
            // Moves and a missing module are always refused before any slot check runs.
            if (moveOperation || null == module)
            {
                return false;
            }

            // Generic IO modules are not allowed on the simulator.
            if (DeviceInfo.Instance.Controller.IsSimulator() && (module is IGenericIOModule))
            {
                return false;
            }

            // This throws if the module has no UP module ID.
            return this.AllowAddPlugin(
                module.VendorID,
                module.UpModuleID.Value,
                module.ModuleRevision,
                index,
                module.CatalogName,
                out errMsg);
        }

        public bool AllowAddPlugin(ushort venderId, ushort upModuleId, ushort moduleRevision, int index, string catalogName, out string errMsg)
        {
            // The database check runs first. Both it and the extension check must pass, and errMsg
            // holds the reason from whichever failed last.
            if (this._upTdbProxy.IsSupportedUPM(venderId, upModuleId, moduleRevision))//to Extended UPM
            {
                return this._upTdbProxy.IsValidUPModule(venderId, upModuleId, moduleRevision, (ushort)index, out errMsg)
                    && this._extensionsProxy.ModuleAllowedOnThisSlot(venderId, upModuleId, moduleRevision, index, catalogName, out errMsg);
            }
            else
            {
                var result = IsSupportByIOFramework(venderId, upModuleId, moduleRevision, out errMsg);
                // The product type and code are passed as 0. errMsg from the framework lookup is
                // passed by ref, so the slot check can replace it.
                return result && IOModuleManager.IsSupportedSlot(upModuleId, venderId, 0, 0, moduleRevision, (ushort)index, out errMsg);
            }
        }

        /// <summary>
        /// Obtains whether support for specified UPM id exists.
        /// </summary>
        /// <param name="venderId">The vender id</param>
        /// <param name="upModuleId">The UPM id</param>
        /// <param name="moduleRevision">The moudle revision.</param>
        /// <param name="errMsg">The err message.</param>
        /// <returns>If support UPM, errMsg store the invalid reason.</returns>
        private bool IsSupportByIOFramework(ushort venderId, ushort upModuleId, ushort moduleRevision, out string errMsg)
        {
            return null != _upModuleConfigProxy.GetIOModule(venderId, upModuleId, moduleRevision, out errMsg);
        }

        /// <summary>
        /// Gets the catalog name of the current UPM.
        /// </summary>
        public string GetCatalogName(ushort venderID, ushort physicalId, ushort revision)
        {
            if (_upTdbProxy.IsSupportedUPM(venderID, physicalId, revision))
            {
                return GetCatalogNameFromSuperTDB(venderID, physicalId, revision);
            }
            else
            {
                return GetCatalogNameFromFramework(venderID, physicalId, revision);
            }
        }

        /// <summary>
        /// Gets the catalog name of the current UPM.
        /// </summary>
        private string GetCatalogNameFromSuperTDB(ushort venderID, ushort physicalId, ushort revision)
        {
            var upModule = _upTdbProxy.GetUPModule(venderID, physicalId, revision);
            if (null == upModule)
            {
                return String.Empty;
            }
            else
            {
                return upModule.Name;
            }
        }

        /// <summary>
        /// Gets the catalog name of the current UPM.
        /// </summary>
        /// <returns></returns>
        private string GetCatalogNameFromFramework(ushort venderID, ushort physicalId, ushort revision)
        {
            string errMsg;
            var iom = _upModuleConfigProxy.GetIOModule(venderID, physicalId, revision, out errMsg);
            if (null == iom)
            {
                return String.Empty;
            }
            else
            {
                return iom.CatalogName;
            }
        }

        /// <summary>
        /// Deals with the refreshment of CIPFBMotion object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeviceInfo_UPConfigurationRefreshed(object sender, EventArgs e)
        {
            var cipFBMotionConfig = this._deviceInfoProxy.FindObjectCIPFBMotion();
            if (null == cipFBMotionConfig)
            {
                return;
            }

            // This brings the feedback axes in line with the slot modes. An axis is created for
            // each HSC slot in feedback mode that has none, and removed from each slot that no
            // longer qualifies.
            for (int i = 0; i < UniversalPortConfig.NumberOfUniversalPort; i++)
            {
                bool fbAxisExist = IsCorrespondFBAxisExist(cipFBMotionConfig, i);
                var upModule = UniversalPortConfig.Modules[i].UPModule;
                if (IsUphscAndFBMode(upModule, i))
                {
                    if (!fbAxisExist)
                    {
                        MotionConfigPresenter.Instance.CreateFBAxis((ushort)i, "");
                    }
                }
                else
                {
                    if (fbAxisExist)
                    {
                        MotionConfigPresenter.Instance.RemoveFBAxis((ushort)i);
                    }
                }
            }
        }

        /// <summary>
        /// Whether the specified UP module is UPHSC and in FB mode.
        /// </summary>
        /// <param name="upModule"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool IsUphscAndFBMode(IUPModule upModule, int index)
        {
            try
            {
                bool result = false;
                if (null != upModule)
                {
                    if (PPICDConstants.IsUPHSC((ushort)upModule.PhysicalID))
                    {
                        var motionHSCApplicationCIP = DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
                        if (null == motionHSCApplicationCIP)
                        {
                            result = false;
                        }
                        else
                        {
                            var hscInfo = motionHSCApplicationCIP.ConfiguredMotionHSC.FirstOrDefault(axis => axis.SlotID == index + 1);
                            if (null == hscInfo)
                            {
                                result = false;
                            }
                            else
                            {
                                // UDFB mode wins over feedback mode. A slot whose entry is in UDFB
                                // mode never gets a feedback axis.
                                result = !IsConfiguredUDFBMode(index) && (hscInfo.MotionHSCApplicationMode == eMotionHscMode.FB);
                            }
                        }
                    }
                }
                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Whether there is the FbAxis connecting to the specified slot in CIPFBMotion.
        /// </summary>
        /// <param name="cipFBMotionConfig"></param>
        /// <param name="slot"></param>
        /// <returns></returns>
        bool IsCorrespondFBAxisExist(CIPFBMotion cipFBMotionConfig, int slot)
        {
            if (!cipFBMotionConfig.ConfiguredFBAxis.Any())
            {
                return false;
            }
            // Axes store SlotID one-based. Slot 0 matches SlotID 1.
            int physicalID = slot + 1;
            return cipFBMotionConfig.ConfiguredFBAxis.Any(fbAxis => fbAxis.SlotID == physicalID);
        }

        /// <summary>
        /// Gets the io module manager.
        /// </summary>
        public IIOModuleManager IOModuleManager
        {
            get;
            private set;
        }
    }
}
