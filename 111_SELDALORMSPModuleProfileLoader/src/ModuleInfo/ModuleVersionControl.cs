/*
 * Two minimum versions, MinCCWVersion and MinFWOSVersion, held as System.Version values that only
 * this assembly can set.
 */
using System;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    internal class ModuleVersionControl : IModuleVersionControl
    {
        public Version MinCCWVersion { get; internal set; }

        public Version MinFWOSVersion { get; internal set; }
    }
}
