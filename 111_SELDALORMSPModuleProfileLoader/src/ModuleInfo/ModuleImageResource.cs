/*
 * Holds a module's image name and icon name as strings, which only code in this assembly can set.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    internal class ModuleImageResource : IModuleImageResource
    {
        public string ModuleImageName { get; internal set; }

        public string ModuleIconName { get; internal set; }
    }
}
