using SELDALOR.IOFramework;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// provides .Net Assembly Module Definition attribute
    /// </summary>
    public interface IDllModuleProfileProvider : IModuleProfileProvider
    {
        /// <summary>
        /// assembly name
        /// </summary>
        string AssemblyFullName { get; }

        /// <summary>
        /// config page loader
        /// </summary>
        string ConfigPageMgrClassName { get; }
    }
}
