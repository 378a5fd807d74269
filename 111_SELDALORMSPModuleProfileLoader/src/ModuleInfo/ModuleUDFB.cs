/*
 * Wraps the UDFB library name from a ModuleInstance; it can be set only inside this assembly.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    class ModuleUDFB : IModuleUDFB
    {
        #region IModuleUDFB Members

        public string UDFBLibrary
        {
            get;
            internal set;
        }

        #endregion
    }
}
