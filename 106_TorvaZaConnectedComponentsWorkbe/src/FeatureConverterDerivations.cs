namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800.Motion;
    using SELDALOR.RunModeDownload;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Shared base for feature converters; each Convert clears outputMsgs first, so a returned list
    /// is only valid until the same converter runs again.
    /// </summary>
    public class FeatureConverterBase: IFeatureConverter
    {
        /// <summary>
        /// Collection to hold the output message to be reported
        /// </summary>
        protected List<OutputMessage> outputMsgs = new List<OutputMessage>();

        /// <summary>
        /// Default method to convert a feature from the original device config to the target device config
        /// </summary>
        /// <param name="feature">feature to be converted</param>
        /// <param name="srcConfig">source config</param>
        /// <param name="destConfig">target config</param>
        /// <returns>list of output message</returns>
        public virtual List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            this.outputMsgs.Clear();

            // by default, try to find the feature from the src config and put it to the target config.
            foreach (Guid cipGuid in feature.CIPGuids)
            {
                // Only the first source object with the given guid is copied; guids with no match
                // are skipped without a message.
                ICIPConfigObject cipObj = srcConfig.CIPObjects.FirstOrDefault((ICIPConfigObject obj) => { return obj.GetGuid() == cipGuid; });
                if (null != cipObj)
                {
                    // Adds the source object itself to the target configuration rather than a new
                    // one.
                    destConfig.CIPObjects.Add(cipObj);
                }
            }

            return this.outputMsgs;
        }

        /// <summary>
        /// Method to convert an embedded feature from the original device config to the target device config
        /// </summary>
        /// <param name="srcFeature">embedded feature to be converted</param>
        /// <param name="destFeature">destination feature which will be converted from the original feature</param>
        /// <param name="srcConfig">source config</param>
        /// <param name="destConfig">target config</param>
        /// <returns>list of output message</returns>
        public virtual List<OutputMessage> Convert(ControllerFeature srcFeature, ControllerFeature destFeature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            this.outputMsgs.Clear();
            return this.outputMsgs;
        }

        /// <summary>
        /// Method to convert a plugin module feature from the original device config to the target device config
        /// </summary>
        /// <param name="feature">plugin module feature to be converted</param>
        /// <param name="slotIndex">slot number where the plugin module installed</param>
        /// <param name="srcConfig">source config</param>
        /// <param name="destConfig">target config</param>
        /// <returns>list of output message</returns>
        public virtual List<OutputMessage> Convert(ControllerFeature feature, int slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            this.outputMsgs.Clear();
            return this.outputMsgs;
        }
    }

    public class UPMMemRTCConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, int slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // Plug-in slot conversion ignores the slot index and falls back to the plain guid copy
            // of the base class.
            return base.Convert(feature, srcConfig, ref destConfig);
        }
    }

    public class StartupConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            this.outputMsgs.Clear();

            // Only the first guid of the feature is used; an empty guid list makes First throw.
            Guid cipGuid = feature.CIPGuids.First();

            SystemStatus sstatus = srcConfig.GetConfigObject(cipGuid) as SystemStatus;
            // The fields are written onto the working configuration object, not onto destConfig.
            SystemStatus sstatus2 = ControllerChangeHelper.GetWorkingConfigObject(cipGuid) as SystemStatus;

            // copy specific fields only
            sstatus2.RunOnPowerUp = sstatus.RunOnPowerUp;
            // Only these startup fields are carried over; every other field of the working object
            // keeps the target model's value.
            sstatus2.OverrideFaultOnPowerUp = sstatus.OverrideFaultOnPowerUp;
            sstatus2.LoadAlways = sstatus.LoadAlways;
            sstatus2.MMLoadOnError = sstatus.MMLoadOnError;
            sstatus2.IgnoreEthernetSettings = sstatus.IgnoreEthernetSettings;
            sstatus2.MMLoadLogicalValue = sstatus.MMLoadLogicalValue;

            return this.outputMsgs;
        }
    }

    public class IdentityConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            Guid guid = feature.CIPGuids.First();
            IdentityObject identityObject = srcConfig.GetConfigObject(guid) as IdentityObject;
            IdentityObject workingIdentityObject = ControllerChangeHelper.GetWorkingConfigObject(guid) as IdentityObject;
            // The identity name comes from the target controller name chosen in the dialog, not
            // from the source identity object.
            workingIdentityObject.Assigned_Name = srcConfig.TargetControllerName;
            workingIdentityObject.Assigned_Description = identityObject.Assigned_Description;

            return outputMsgs;
        }
    }

    public class ConfigurationProvider : IConfigurationProvider
    {
        public List<ICIPConfigObject> GetConfigObjects()
        {
            return ControllerChangeHelper.GetWorkingConfiguration();
        }

        public ControllerTDBInfo GetControllerTDBInfo()
        {
            return new ControllerTDBInfo(TDBInfoProvider.Instance.UniqueKey);
        }

        public string GetResourceName()
        {
            MB_Server modbusConfigObject = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_MODBUSMAP) as MB_Server;
            return modbusConfigObject.Resource.Name;
        }
    }

    /// <summary>
    /// Converter for the UP plugin configurations
    /// </summary>
    public class UPMConfigConverter : FeatureConverterBase
    {
        /// <summary>
        /// Walks every source slot in order and reports each module that cannot be kept as a
        /// warning instead of failing.
        /// </summary>
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            this.outputMsgs.Clear();

            UniversalPortConfig srcUPConfig = srcConfig.GetConfigObject(SuperTDBConstants.GUID_UPConfig) as UniversalPortConfig;
            UniversalPortConfig workingUPConfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            // copy the src UP module to target UP instance
            for (ushort i = 0; i < srcUPConfig.NumberOfUniversalPort; i++)
            {
                UPModuleConfig upIOModule = srcUPConfig.Modules[i];
                ushort moduleID = upIOModule.ModuleID;
                // 0xFFFF in ModuleID marks an empty slot, which produces no message.
                if (moduleID == 0xFFFF) // no module installed in current slot
                {
                    continue;
                }
                string moduleName = srcUPConfig.Modules[i].UPModule.Name;
                // An unknown module name is replaced by the name from the module manager when it
                // has one, so warnings show a readable name.
                if (moduleName.Equals(PresentationAndUIRes.PresentationAndUIUnknownValue))
                {
                    string ModuleName = "";
                    // Get the module name from the connected component, for the unknown value settings
                    ModuleName = GetIOModuleNameFromMSP(upIOModule.ModuleID, upIOModule.VendorID, upIOModule.Revision);
                    if (!string.IsNullOrEmpty(ModuleName))
                    {
                        moduleName = ModuleName;
                    }
                }
                
                // No UP is in target now. Print output message.
                if (i >= workingUPConfig.NumberOfUniversalPort)
                {
                    outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangePlugInModuleFeatureDeleteModuleWarning, moduleName, (i + 1)), MessageType.Warning));
                    continue;
                }

                // convert the module
                this.outputMsgs.AddRange(this.ConvertUPModule(upIOModule, i, srcConfig, ref destConfig));
            }

            // Runs after all modules are converted, so axes removed as a side effect of dropped
            // modules are reported too.
            AddRemovedFBAxisOutputMessage(srcConfig, destConfig);

            return this.outputMsgs;
        }

        /// <summary>
        /// Helper function to find out what axis has been removed while device chagne
        /// </summary>
        /// <param name="srcConfig">Original Controller </param>
        /// <param name="destConfig">Target controller</param>
        /// <returns>void</returns>
        private void AddRemovedFBAxisOutputMessage(ControllerConfiguration srcConfig, ControllerConfiguration destConfig)
        {
            CIPFBMotion srcFbConfig = srcConfig.GetConfigObject(SuperTDBConstants.GUID_CIPFBMotion) as CIPFBMotion;
            CIPFBMotion destFbConfig = destConfig.GetConfigObject(SuperTDBConstants.GUID_CIPFBMotion) as CIPFBMotion;

            // Nothing to report when the source has no motion object; a missing target object or
            // axis list also reports nothing.
            if (null == srcFbConfig)
            {
                return;
            }

            if ((srcFbConfig.ConfiguredFBAxis != null) && (destFbConfig != null))
            {
                if (destFbConfig.ConfiguredFBAxis == null)
                    return;

                string deletedAxes = string.Empty;
                foreach (FBAxis axis in srcFbConfig.ConfiguredFBAxis)
                {
                    // Axes are matched by name only.
                    if (!destFbConfig.ConfiguredFBAxis.Exists((FBAxis ax) => ax.Name == axis.Name))
                        deletedAxes += axis.Name + ", ";
                }

                if (!string.IsNullOrEmpty(deletedAxes))
                {
                    // Strips the trailing ", " left by the loop: "X1, X2, " becomes "X1, X2".
                    char[] trimValues = { ',', ' ' };
                    this.outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeDeleteFBAxisWarningMessage, deletedAxes.TrimEnd(trimValues)), MessageType.Warning));
                }
            }
        }

        /// <summary>
        /// It fetches the IO Module Name from the connected components
        /// </summary>
        /// <param name="upModuleID">Universal Module ID</param>
        /// <param name="vendorID">Vendor ID</param>
        /// <param name="revision">Revision</param>
        /// <returns>IO Module Name</returns>
        private string GetIOModuleNameFromMSP(ushort? upModuleID, ushort vendorID, ushort revision)
        {
            // The provider is cast directly, so a missing or mismatched service throws here.
            object keeperProvider = CCWSingletons.CCWSingleton.Instance.GetServiceProvider(CCWSingletons.CCWSingleton.Provider_IOModuleKeeper);

            var ioModuleKeeper = (SELDALOR.IOFramework.IModuleKeeper)keeperProvider;
            var ioModuleMgr = ioModuleKeeper.IOModuleMgr;

            string ioModuleName = ioModuleMgr.GetIOModuleName(upModuleID, vendorID, revision);

            return ioModuleName;
        }

        /// <summary>
        /// Convert an UP module from the controller configuration
        /// </summary>
        /// <param name="upIOModule">UP module</param>
        /// <param name="slot">slot index within the IO modules</param>
        /// <param name="srcConfig">original controller configuration</param>
        /// <param name="destConfig">target controller configuration</param>
        /// <returns>list of output message</returns>
        private List<OutputMessage> ConvertUPModule(UPModuleConfig upIOModule, int slot, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // The slot's messages are built locally; warnings from AddUPModule go straight into
            // the converter's own list.
            List<OutputMessage> outputMsgs = new List<OutputMessage>();

            // add the UP modules to the target device
            if (this.AddUPModule(upIOModule, slot))
            {
                // get feature id
                string featureId = GetFeatureId(upIOModule);
                ControllerFeature feature = ControllerFeatureManager.Instance.GetUPModuleFeature(featureId);
                if (null != feature)
                {
                    // convert the module
                    string converterId = feature.FeatureConverterId;
                    IFeatureConverter converter = FeatureConverterProvider.GetFeatureConverter(converterId);
                    if (null != converter)
                    {
                        // The module's own converter receives the slot index, and its messages
                        // replace this method's result.
                        return converter.Convert(feature, slot, srcConfig, ref destConfig);
                    }
                }
            }
            return outputMsgs;
        }

        /// <summary>
        /// Retrieves the feature id of the UP module
        /// </summary>
        /// <param name="upIOModule">UP module</param>
        /// <returns>the UP module feature id</returns>
        private string GetFeatureId(UPModuleConfig upIOModule)
        {
            if (null == upIOModule)
            {
                return string.Empty;
            }

            // read UP module name from SuperTDB
            string upModuleName = string.Empty;
            // Supported modules use their own name as feature id; other modules recognised as UP
            // IO share the id "UPIOModule"; anything else yields an empty id.
            if (SuperTDB.Instance.IsSupportedUPM(upIOModule.VendorID, upIOModule.ModuleID, upIOModule.Revision))
            {
                upModuleName = upIOModule.UPModule.Name;
            }
            else if (PPICDConstants.IsUPIO(upIOModule.ModuleID))
            {
                // no UP IO in SuperTDB, just use the name string defined in CCW
                upModuleName = "UPIOModule";
            }

            return upModuleName;
        }
                
        private bool AddUPModule(UPModuleConfig upIOModule, int slot)
        {
            // empty slot
            if (null == upIOModule)
            {
                return false;
            }

            bool isUPMAdded = false;
            string strReason = string.Empty;

            string upModuleName = UPConfigPresenter.Instance.GetCatalogName(upIOModule.VendorID, upIOModule.ModuleID, upIOModule.Revision);
            // The presenter decides whether the target can take the module in this slot; strReason
            // tells how the warning is worded when it cannot.
            if (UPConfigPresenter.Instance.AllowAddPlugin(upIOModule.VendorID, upIOModule.ModuleID, upIOModule.Revision, slot, upModuleName, out strReason))
            {
                // The module is placed in the target slot only when allowed; a refused module is
                // left out of the target.
                UPConfigPresenter.Instance.ChangeUPModule(upIOModule.UPModule, slot, false, true);
                isUPMAdded = true;
            }
            else
            {
                // deleting the modules which are not supported in the destination controller.
                if (string.IsNullOrWhiteSpace(strReason))
                {
                    outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangePlugInModuleNotSupportDeleteModuleWarning, upModuleName, (slot + 1)), MessageType.Warning));    
                }
                else
                {
                    outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangePlugInModuleGeneralDesWarningMessage, (slot + 1), strReason), MessageType.Warning));                       
                }
            }

            return isUPMAdded;
        }
    }
}
