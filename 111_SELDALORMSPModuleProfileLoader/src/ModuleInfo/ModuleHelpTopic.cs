/*
 * Wraps one help topic string, which DllModuleProfileLoader copies from ModuleInstance.HelpTopic.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    internal class ModuleHelpTopic : IModuleHelpTopic
    {
        public string HelpTopic { get; internal set; }
    }
}
