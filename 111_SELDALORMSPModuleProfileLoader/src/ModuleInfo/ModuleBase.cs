/*
 * Abstract base that holds the eight info parts shared by every module kind. Each part has a
 * public getter and an internal setter, so only code in this assembly can fill it. The loader sets
 * all eight in an object initializer, and each stays null until it is set.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    abstract class ModuleBase :
        IModule
    {
        #region IModule Members

        public IModuleChannel ChannelInfo
        {
            get;
            internal set;
        }

        public IModuleConfigData ConfigDataInfo
        {
            get;
            internal set;
        }

        public IModuleHelpTopic HelpTopicInfo
        {
            get;
            internal set;
        }

        public IModuleIdentity IdentityInfo
        {
            get;
            internal set;
        }

        public IModuleImageResource ImageResourceInfo
        {
            get;
            internal set;
        }

        public IModuleLimit LimitInfo
        {
            get;
            internal set;
        }

        public IModuleUDFB UDFBInfo
        {
            get;
            internal set;
        }

        public IModuleVersionControl VersionControlInfo
        {
            get;
            internal set;
        }

        #endregion
    }
}
