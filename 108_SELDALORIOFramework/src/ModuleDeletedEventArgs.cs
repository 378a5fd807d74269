using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleDeletedEventArgs
    /// </summary>
    public class ModuleDeletedEventArgs : IOFrameworkEventArgs
    {
        /// <summary>
        /// ModuleDeletedEventArgs
        /// </summary>
        /// <param name="module">module deleted</param>
        public ModuleDeletedEventArgs(IIOModule module)
            : base(module)
        {
            // ModuleID stays 0 when the module is null.
            if (module != null)
                ModuleID = module.ModuleID;
        }

        /// <summary>
        /// deleted module id
        /// </summary>
        public Byte ModuleID { get; private set; }
    }
}
