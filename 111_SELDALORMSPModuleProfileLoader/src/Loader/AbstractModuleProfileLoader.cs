/*
 * Turns a module-profile XML tree into a list of IModule objects. LoadModuleProfile asks the
 * parser for the module type elements and resets the result list. For each type it reads version
 * info, the instance root and the instances. Each instance is parsed into a ModuleInstance, paired
 * with identity info from its type element, and split into channel, config data, help topic,
 * image, limit and UDFB parts that are gathered in a ModuleBasicInfo. Subclasses supply the help
 * topic part, the revision flag and the final IModule. An element that fails any step is logged
 * and skipped, so one bad element does not stop the load.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using SELDALOR.MSP.ModuleProfileLoader.Parser;
using System;
using SELDALOR.Logger;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader.Loader
{
    abstract class AbstractModuleProfileLoader : IModuleProfileLoader
    {
        /// <summary>
        /// Only identities with this vendor ID skip the company info lookup; every other vendor ID
        /// gets its company info from the parser.
        /// </summary>
        private const ushort OwnVendorId = 1;

        /// <summary>
        /// Null until SetCCWLogger is called; it is passed as is to LogUtilities and to the parser
        /// when the parser is created.
        /// </summary>
        private ICCWLogger logger = null;
        /// <summary>
        /// Replaced with a new list on each LoadModuleProfile call, so results from an earlier load
        /// are not carried over.
        /// </summary>
        protected List<IModule> moduleProfiles = null;
        /// <summary>
        /// If a subclass assigns this before the property is first read, the property returns that
        /// parser instead of creating a ModuleProfileCommParser.
        /// </summary>
        protected IModuleProfileParser moduleProfileParser = null;

        /// <summary>
        /// Passed to the parser's LoadModuleInstance for every instance; how it is used is up to
        /// the parser.
        /// </summary>
        protected abstract bool RevisionIsFormatted { get; }
        public abstract List<IModule> GetModuleProfiles(XElement profileRoot);
        protected abstract IModuleHelpTopic LoadModuleHelpTopicInfo(ModuleInstance moduleInstance);
        /// <summary>
        /// Called last for each instance that has passed every check; the result goes into
        /// moduleProfiles without a null check.
        /// </summary>
        protected abstract IModule LoadModuleInfo(ModuleBasicInfo basicInfo, XElement moduleProfileEle, XElement moduleInstanceEle, ModuleInstance moduleInstance);

        /// <summary>
        /// The parser receives the logger only when it is created, so a logger set after the
        /// ModuleProfileParser property is first read reaches LogUtilities here but not that
        /// parser.
        /// </summary>
        public void SetCCWLogger(ICCWLogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Created on first read and reused afterwards, so every load through this loader shares
        /// one parser.
        /// </summary>
        protected IModuleProfileParser ModuleProfileParser
        {
            get
            {
                if (moduleProfileParser == null)
                {
                    this.moduleProfileParser = new ModuleProfileCommParser(logger);
                }
                return this.moduleProfileParser;
            }
        }

        protected void LoadModuleProfile(XElement moduleInfoRoot)
        {
            IEnumerable<XElement> moduleTypes = this.ModuleProfileParser.GetModuleTypes(moduleInfoRoot);
            // The reset comes after GetModuleTypes, so if that call throws, the previous results
            // remain. If it returns no types, the result is an empty list, not null.
            this.ClearModuleProfiles();
            foreach (XElement moduleTypeRoot in moduleTypes)
            {
                // One version record is built per type element and shared by all instances of that
                // type; without it the whole type is skipped.
                IModuleVersionControl moduleVersion = this.LoadVersionInfo(moduleTypeRoot);
                if (moduleVersion == null)
                {
                    LogUtilities.Error(logger, "Failed to load identity info.");
                    continue;
                }
                // A type with no instance root, or with a null instance collection, is logged and
                // skipped along with all its instances.
                XElement moduleInstanceRoot = this.ModuleProfileParser.GetInstanceRoot(moduleTypeRoot);
                if (moduleInstanceRoot == null)
                {
                    LogUtilities.Error(logger, "Failed to load instancesRoot.");
                    continue;
                }
                IEnumerable<XElement> instances = this.ModuleProfileParser.GetInstances(moduleInstanceRoot);
                if (instances == null)
                {
                    LogUtilities.Error(logger, "Failed to load instances.");
                    continue;
                }
                this.LoadModuleProfileInstance(instances, moduleTypeRoot, moduleVersion);
            }
        }

        private void LoadModuleProfileInstance(IEnumerable<XElement> instances, XElement moduleProfile, IModuleVersionControl moduleVersionControlInfo)
        {
            // Each instance is handled on its own: a failure logs an error and moves on to the
            // next instance, and the instances already added stay in moduleProfiles.
            foreach (XElement instance in instances)
            {
                ModuleInstance modInstance = null;
                if (!this.ModuleProfileParser.LoadModuleInstance(instance, this.RevisionIsFormatted, out modInstance))
                {
                    LogUtilities.Error(logger, "Failed to load instance.");
                    continue;
                }

                // Identity is read from the type element on every instance, because the revision
                // and the default-revision flag come from the instance.
                IModuleIdentity moduleIdentity = this.LoadIdentityInfo(moduleProfile, modInstance);
                if (moduleIdentity == null)
                {
                    LogUtilities.Error(logger, "Failed to load IdentityInfo.");
                    continue;
                }

                // Object initializer members are evaluated in the order written, so
                // LoadModuleHelpTopicInfo, the subclass hook, runs after the channel and config
                // data parts are built.
                ModuleBasicInfo basicInfo = new ModuleBasicInfo()
                {
                    ChannelInfo = this.LoadChannelInfo(modInstance),
                    ConfigDataInfo = this.LoadModuleConfigDataInfo(modInstance),
                    HelpTopicInfo = this.LoadModuleHelpTopicInfo(modInstance),
                    IdentifyInfo = moduleIdentity,
                    ImageResource = this.LoadModuleImageResourceInfo(modInstance),
                    LimitInfo = this.LoadModuleLimitInfo(modInstance),
                    UDFBInfo = this.LoadModuleUdfbInfo(modInstance),
                    VersionControlInfo = moduleVersionControlInfo,
                };

                IModule modInfo = this.LoadModuleInfo(basicInfo, moduleProfile, instance, modInstance);
                moduleProfiles.Add(modInfo);
            }
        }

        private void ClearModuleProfiles()
        {
            moduleProfiles = new List<IModule>();
        }

        /// <summary>
        /// Returns null when the parser reports failure. Otherwise only the minimum CCW version and
        /// the FWOS version are kept; the FWOS version becomes MinFWOSVersion.
        /// </summary>
        private IModuleVersionControl LoadVersionInfo(XElement moduleProfile)
        {
            IModuleVersionControl moduleVersionInfo = null;
            moduleVersionInfo = null;

            Version ccwVersion, fwosVersion, minCCWVersion;

            if (this.ModuleProfileParser.LoadVersionInfo(moduleProfile, out ccwVersion, out fwosVersion, out minCCWVersion))
            {
                moduleVersionInfo = new ModuleInfo.ModuleVersionControl()
                {
                    MinCCWVersion = minCCWVersion,
                    MinFWOSVersion = fwosVersion
                };
            }

            return moduleVersionInfo;
        }

        /// <summary>
        /// Returns null when the parser reports failure, which makes the caller skip the instance.
        /// UpModuleID stays nullable, as the parser gives it.
        /// </summary>
        private IModuleIdentity LoadIdentityInfo(XElement moduleProfile, ModuleInstance moduleInstance)
        {
            IModuleIdentity identity = null;

            ushort? upID = null;
            ushort vendorID, productType, productCode, moduleType;
            String vendorName, moduleProductModuleFamily;

            if (!this.ModuleProfileParser.LoadIdentity(moduleProfile, out upID, out vendorID, out productType, out productCode, 
                out moduleType, out moduleProductModuleFamily, out vendorName))
            {
                return null;
            }

            ICompanyInfo companyInfo = null;
            // Company info is left null for the own vendor ID of 1; for any other vendor ID, the
            // parser's result is stored as it is.
            if (vendorID != OwnVendorId)
            {
                companyInfo = this.ModuleProfileParser.GetCompanyInfo(moduleProfile);
            }

            identity = new ModuleInfo.ModuleIdentity()
            {
                ModuleType = moduleType,
                UpModuleID = upID,
                VendorID = vendorID,
                ProductType = productType,
                ProductCode = productCode,
                ModuleRevision = moduleInstance.Revision,
                VendorName = vendorName,
                CatalogName = moduleProductModuleFamily,
                IsDefaultRevision = moduleInstance.IsDefRev,
                CompanyInfo = companyInfo
            };

            return identity;
        }

        /// <summary>
        /// Channels are matched by exact name, and List.Find returns the first match, so a
        /// duplicate name is ignored. A missing channel gives 0 for both its count and its offset.
        /// </summary>
        private IModuleChannel LoadChannelInfo(ModuleInstance moduleInstance)
        {
            IChannel numOfInputs = moduleInstance.Channels.Find(ch => ch.Name == "NumOfInputs");
            IChannel numOfOutputs = moduleInstance.Channels.Find(ch => ch.Name == "NumOfOutputs");
            IChannel numOfStatus = moduleInstance.Channels.Find(ch => ch.Name == "NumOfStatus");
            IChannel numOfControls = moduleInstance.Channels.Find(ch => ch.Name == "NumOfControls");
            IModuleChannel moduleChannel = new ModuleInfo.ModuleChannel()
            {
                NumOfInputs = (byte)this.GetChannelValue(numOfInputs),
                InputsOffset = (byte)this.GetChannelOffsetPosition(numOfInputs),
                // this part belongs to NumOfInputsConfGrps
                NumOfInputConfigGrps = (byte)moduleInstance.NumOfInputGrps,
                NumOfOutputs = (byte)this.GetChannelValue(numOfOutputs),
                OutputsOffset = (byte)this.GetChannelOffsetPosition(numOfOutputs),
                // this part belongs to NumOfOutputsCOnfGrps
                NumOfOutputConfigGrps = (byte)moduleInstance.NumOfOutputGrps,
                NumOfStatus = (byte)this.GetChannelValue(numOfStatus),
                StatusOffset = (byte)this.GetChannelOffsetPosition(numOfStatus),
                NumOfControls = (byte)this.GetChannelValue(numOfControls),
                ControlOffset = (byte)this.GetChannelOffsetPosition(numOfControls),
                NumOfUnusedInputs = (byte)moduleInstance.NumOfUnusedInputs,
                NumOfUnusedOutputs = (byte)moduleInstance.NumOfUnusedOutputs
            };
            return moduleChannel;
        }

        /// <summary>
        /// A null channel yields 0, which is how a channel missing from the instance turns into a
        /// zero count.
        /// </summary>
        private ushort GetChannelValue(IChannel channel)
        {
            if (channel != null)
                return channel.Value;
            return 0;
        }

        private ushort GetChannelOffsetPosition(IChannel channel)
        {
            if (channel != null)
                return channel.OffsetPosition;
            return 0;
        }

        /// <summary>
        /// NumOfConfigData is the byte count of DefConfigData, or 0 when that list is null. The
        /// bytes are copied into a new list, so later changes to the instance's list do not reach
        /// this part. A null list stays null.
        /// </summary>
        private IModuleConfigData LoadModuleConfigDataInfo(ModuleInstance moduleInstance)
        {
            IModuleConfigData moduleConfigDataInfo = new ModuleInfo.ModuleConfigData()
            {
                CipClass = moduleInstance.CipClass,
                NumOfConfigData = moduleInstance.DefConfigData != null ? (byte)moduleInstance.DefConfigData.Count : (byte)0,
                DefConfigData = moduleInstance.DefConfigData != null ? new List<byte>(moduleInstance.DefConfigData) : null
            };
            return moduleConfigDataInfo;
        }

        private IModuleImageResource LoadModuleImageResourceInfo(ModuleInstance moduleInstance)
        {
            IModuleImageResource moduleImageResource = new ModuleInfo.ModuleImageResource()
            {
                ModuleImageName = moduleInstance.DeviceImageName,
                ModuleIconName = moduleInstance.DeviceIconName
            };
            return moduleImageResource;
        }

        private IModuleLimit LoadModuleLimitInfo(ModuleInstance moduleInstance)
        {
            // UISupport is set to 0 here. The target lists are handed over by reference, so they
            // are shared with the ModuleInstance.
            IModuleLimit moduleLimitInfo = new ModuleInfo.ModuleLimit()
            {
                UISupport = 0,
                TargetFamilies = moduleInstance.TargetFamilies,
                TargetExceptions = moduleInstance.TargetExceptions,
                SupportedSlots = moduleInstance.SupportedSlots,
                MaxNumInSlots = moduleInstance.MaxNumInSlots
            };
            return moduleLimitInfo;
        }

        /// <summary>
        /// Only the UDFB library name is carried over from the instance.
        /// </summary>
        private IModuleUDFB LoadModuleUdfbInfo(ModuleInstance moduleInstance)
        {
            IModuleUDFB udfbInfo = new ModuleInfo.ModuleUDFB()
            {
                UDFBLibrary = moduleInstance.UDFBLibrary
            };
            return udfbInfo;
        }
    }
}
