/*
 * Configuration data for a module: a list of CIP class numbers, a byte count, and a list of
 * default bytes.
 */
using System.Collections.Generic;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    internal class ModuleConfigData : IModuleConfigData
    {
        public List<ushort> CipClass { get; internal set; }

        public byte NumOfConfigData { get; internal set; }

        public List<byte> DefConfigData { get; internal set; }
    }
}
