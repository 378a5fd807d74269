using SELDALOR.IOFramework;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// .Net Assembly Module Definition Provider
    /// </summary>
    public class DllModuleProfileProvider : IDllModuleProfileProvider
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="profileDir"></param>
        /// <param name="assemblyFullName"></param>
        /// <param name="pageMgrClassName"></param>
        public DllModuleProfileProvider(string profileDir, string assemblyFullName, string pageMgrClassName)
        {
            // Values are stored unchanged; no check is made that the directory, assembly or class
            // exists.
            ProfileDirectory = profileDir;
            AssemblyFullName = assemblyFullName;
            ConfigPageMgrClassName = pageMgrClassName;
        }

        /// <summary>
        /// Profile directory
        /// </summary>
        public string ProfileDirectory
        {
            get;
            private set;
        }

        /// <summary>
        /// assembly name
        /// </summary>
        public string AssemblyFullName
        {
            get;
            private set;
        }

        /// <summary>
        /// config page loader
        /// </summary>
        public string ConfigPageMgrClassName
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Xaml Module Definition Provider
    /// </summary>
    public class XamlModuleProfileProvider : IXamlModuleProfileProvider
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="profileDir"></param>
        /// <param name="profileFullName"></param>
        public XamlModuleProfileProvider(string profileDir, string profileFullName)
        {
            // Values are stored unchanged and not validated.
            ProfileDirectory = profileDir;            
            ProfileFullName = profileFullName;
        }

        /// <summary>
        /// Profile directory
        /// </summary>
        public string ProfileDirectory
        {
            get;
            private set;
        }

        /// <summary>
        /// Profile full name
        /// </summary>
        public string ProfileFullName
        {
            get;
            private set;
        }
    }
}
