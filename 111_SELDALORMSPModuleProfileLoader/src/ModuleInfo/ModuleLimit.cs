/*
 * Placement limits for a module: target families and exceptions, supported slots and the maximum
 * number in slots, copied from a ModuleInstance.
 */
using System.Collections.Generic;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    class ModuleLimit : IModuleLimit 
    {
        /// <summary>
        /// The loader sets this to 0.
        /// </summary>
        public int UISupport
        {
            get;
            internal set;
        }

        public List<string> TargetFamilies
        {
            get;
            internal set;
        }

        public List<string> TargetExceptions
        {
            get;
            internal set;
        }

        public ushort SupportedSlots
        {
            get;
            internal set;
        }

        public ushort MaxNumInSlots
        {
            get;
            internal set;
        }
    }
}
