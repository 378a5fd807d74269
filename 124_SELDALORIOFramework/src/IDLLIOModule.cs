namespace SELDALOR.IOFramework
{
    using SELDALOR.MSP.ModuleProfileLoader.Base;

    /// <summary>
    /// Implemented by IO module whose profile is packaged in a DLL named CCW plug-in.
    /// </summary>
    public interface IDLLIOModule : IIOModuleEx
    {
        /// <summary>
        /// Gets the module profile assmeby name.
        /// </summary>
        string AssemblyName
        {
            // Name of the plug-in assembly that holds the module profile and its page manager
            // class.
            get;
        }

        /// <summary>
        /// Gets the name of class implements IModuleConfigPageMgr.
        /// </summary>
        string PageMgrClassName
        {
            // Class name of the IModuleConfigPageMgr implementation inside that assembly.
            get;
        }
    }
}
