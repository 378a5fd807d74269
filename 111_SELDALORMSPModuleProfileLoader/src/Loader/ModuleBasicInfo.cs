/*
 * Carries the eight per-module info parts that DllModuleProfileLoader.LoadModuleInfo copies one by
 * one into a DllModule. LimitInfo alone has a public getter.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.Loader
{
    internal class ModuleBasicInfo
    {
        internal IModuleChannel ChannelInfo { get; set; }

        internal IModuleConfigData ConfigDataInfo { get; set; }

        internal IModuleHelpTopic HelpTopicInfo { get; set; }

        internal IModuleIdentity IdentifyInfo { get; set; }

        internal IModuleImageResource ImageResource { get; set; }

        public IModuleLimit LimitInfo { get; internal set; }

        internal IModuleUDFB UDFBInfo { get; set; }

        internal IModuleVersionControl VersionControlInfo { get; set; }
    }
}
