/*
 * Concrete loader exported under the "MSPModuleProfileLoader" category. GetModuleProfiles first
 * caches the feature page layouts, config data definitions and help topic IDs from the profile
 * root, then runs the base load. The per-instance callbacks read those cached collections to
 * resolve help topic names and feature page definitions. Each module becomes a XamlModule that
 * carries the basic info, the feature pages and a product description ID from the type's identity
 * node. Revisions are flagged as formatted.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using SELDALOR.VersionControlFramework;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader.Loader
{
    [FileLoaderExport(Category = "MSPModuleProfileLoader", Name = "XamlModuleProfileLoader", Version = "2.0")]
    class XamlModuleProfileLoader : AbstractModuleProfileLoader, IFileLoader
    {
        /// <summary>
        /// These are set by GetModuleProfiles before the base load runs and are read by the
        /// callbacks; they keep their values until the next call.
        /// </summary>
        private IEnumerable<XElement> moduleFeaturePageLayouts = null;
        private IEnumerable<XElement> helpTopicIds = null;
        private IEnumerable<XElement> configDataDefinitions = null;

        protected override IModule LoadModuleInfo(ModuleBasicInfo basicInfo, XElement moduleProfileEle, XElement moduleInstanceEle, ModuleInstance moduleInstance)
        {
            IModule modInfo = new ModuleInfo.XamlModule()
            {
                ChannelInfo = basicInfo.ChannelInfo,
                ConfigDataInfo = basicInfo.ConfigDataInfo,
                HelpTopicInfo = basicInfo.HelpTopicInfo,
                IdentityInfo = basicInfo.IdentifyInfo,
                ImageResourceInfo = basicInfo.ImageResource,
                LimitInfo = basicInfo.LimitInfo,
                UDFBInfo = basicInfo.UDFBInfo,
                VersionControlInfo = basicInfo.VersionControlInfo,
                FeaturePages = this.ModuleProfileParser.GetFeaturePageDefs(moduleInstanceEle, moduleFeaturePageLayouts, 
                    configDataDefinitions, helpTopicIds),
                ProductDescriptionId = this.GetDescriptionID(moduleProfileEle)
            };
            return modInfo;
        }

        private string GetDescriptionID(XElement moduleProfileEle)
        {
            XElement identityEle = this.ModuleProfileParser.GetIdentityNode(moduleProfileEle);
            return this.ModuleProfileParser.GetModuleDescriptionID(identityEle);
        }

        protected override IModuleHelpTopic LoadModuleHelpTopicInfo(ModuleInstance moduleInstance)
        {
            // The instance's help topic is looked up in the cached topic IDs, so GetModuleProfiles
            // must have filled helpTopicIds first.
            string helpTopicName = this.ModuleProfileParser.GetHelpTopic(moduleInstance.HelpTopic, helpTopicIds);
            
            IModuleHelpTopic helpTopicInfo = new ModuleInfo.ModuleHelpTopic()
            {
                HelpTopic = helpTopicName                
            };
            return helpTopicInfo;
        }

        public override List<IModule> GetModuleProfiles(XElement profileRoot)
        {
            // A null root returns null and leaves the previous moduleProfiles and caches
            // untouched.
            if (profileRoot == null)
                return null;

            // The caches must be filled before LoadModuleProfile, because LoadModuleInfo and
            // LoadModuleHelpTopicInfo read them for every instance.
            this.moduleFeaturePageLayouts = this.ModuleProfileParser.GetFeaturePageLayouts(profileRoot);
            this.configDataDefinitions = this.ModuleProfileParser.GetConfigDataDef(profileRoot);
            this.helpTopicIds = this.ModuleProfileParser.GetHelpTopics(profileRoot);
            this.LoadModuleProfile(profileRoot);
            return moduleProfiles;
        }

        protected override bool RevisionIsFormatted
        {
            get { return true; }
        }
    }
}
