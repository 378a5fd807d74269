/*
 * A file loader that the FileLoaderExport attribute registers under the MSPModuleProfileLoader
 * category. GetModuleProfiles is its entry point. On a null root it returns null. Otherwise it
 * stores the root's description elements in a field, runs the inherited LoadModuleProfile, and
 * returns the inherited moduleProfiles field. The overrides below build one DllModule. They copy
 * the already parsed basic info parts, add a product description taken from the identity node, and
 * add the profile version from the version info. Because LoadProductDescription reads the stored
 * description field, that field must be filled before LoadModuleProfile runs.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using SELDALOR.MSP.ModuleProfileLoader.ModuleInfo;
using System.Collections.Generic;
using System.Xml.Linq;
using SELDALOR.VersionControlFramework;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader.Loader
{
    [FileLoaderExport(Category = "MSPModuleProfileLoader", Name = "DllModuleProfileLoader", Version = "1.0")]
    internal class DllModuleProfileLoader : AbstractModuleProfileLoader, IFileLoader
    {
        /// <summary>
        /// This field is shared state. GetModuleProfiles replaces it on every call, and
        /// LoadProductDescription reads it.
        /// </summary>
        protected IEnumerable<XElement> moduleProfileDes;

        /// <summary>
        /// All eight parts of basicInfo are copied as they are. Only ProductDescription and
        /// ModuleVersion are read fresh from the moduleProfile element.
        /// </summary>
        protected override IModule LoadModuleInfo(ModuleBasicInfo basicInfo, XElement moduleProfile, XElement moduleInstanceEle, ModuleInstance moduleInstance)
        {
            IDllModule module = new DllModule()
                {
                    ChannelInfo = basicInfo.ChannelInfo,
                    ConfigDataInfo = basicInfo.ConfigDataInfo,
                    HelpTopicInfo = basicInfo.HelpTopicInfo,
                    IdentityInfo = basicInfo.IdentifyInfo,
                    ImageResourceInfo = basicInfo.ImageResource,
                    LimitInfo = basicInfo.LimitInfo,
                    UDFBInfo = basicInfo.UDFBInfo,
                    VersionControlInfo = basicInfo.VersionControlInfo,
                    ProductDescription = LoadProductDescription(moduleProfile),                    
                    ModuleVersion = LoadModuleVersion(moduleProfile)
                };

            return module;
        }

        /// <summary>
        /// Wraps the instance's HelpTopic string in a new ModuleHelpTopic object.
        /// </summary>
        protected override IModuleHelpTopic LoadModuleHelpTopicInfo(ModuleInstance moduleInstance)
        {
            IModuleHelpTopic helpTopic = new ModuleHelpTopic()
            {
                HelpTopic = moduleInstance.HelpTopic
            };

            return helpTopic;
        }

        private string LoadProductDescription(XElement moduleProfile)
        {
            XElement identityNode = ModuleProfileParser.GetIdentityNode(moduleProfile);
            // The lookup needs both the identity node of this profile and the description list
            // stored by GetModuleProfiles.
            string productDesp = ModuleProfileParser.GetModuleDescription(identityNode, this.moduleProfileDes);

            return productDesp;
        }

        private System.Version LoadModuleVersion(XElement moduleProfile)
        {
            System.Version moduleProfileVer = null;
            System.Version minFWOSVer = null;
            System.Version minCCWVer = null;

            // Of the three versions, only the profile version is returned. The minimum firmware
            // and CCW versions are discarded here.
            ModuleProfileParser.LoadVersionInfo(moduleProfile, out moduleProfileVer, out minFWOSVer, out minCCWVer);
            return moduleProfileVer;
        }

        #region IModuleProfileLoader implement

        public override List<IModule> GetModuleProfiles(XElement profileRoot)
        {
            if (profileRoot == null)
            {
                return null;
            }

            // This is set before LoadModuleProfile, so any LoadModuleInfo call made during loading
            // sees the descriptions of this root.
            this.moduleProfileDes = ModuleProfileParser.InitModuleDesList(profileRoot);
            LoadModuleProfile(profileRoot);

            return this.moduleProfiles;
        }

        protected override bool RevisionIsFormatted
        {
            get { return false; }
        }

        #endregion
    }
}
