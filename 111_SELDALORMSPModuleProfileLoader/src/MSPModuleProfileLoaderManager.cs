using System.Reflection;
using SELDALOR.VersionControlFramework;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    /// <summary>
    /// Provides single instance for whole loader directory
    /// </summary>
    public class MSPModuleProfileLoaderManager : FileLoaderManager
    {
        /// <summary>
        /// Must match the Category in the FileLoaderExport attribute on the loaders, or the manager
        /// will not find them.
        /// </summary>
        public const string categoryName = "MSPModuleProfileLoader";

        /// <summary>
        /// Private constructor for class. This class will be used as a Singleton.
        /// </summary>
        private MSPModuleProfileLoaderManager()
            : base(categoryName, null)
        {
        }

        /// <summary>
        /// The static constructor runs once per AppDomain, so every caller shares one manager.
        /// </summary>
        static MSPModuleProfileLoaderManager()
        {
            Instance = new MSPModuleProfileLoaderManager();
        }

        /// <summary>
        /// Gets a singleton reference to the FileLoaderManager.
        /// </summary>
        /// <value>Module profile loader manager instance.</value>
        public static FileLoaderManager Instance { get; private set; }

        /// <summary>
        /// Returns the assembly this is loading files from. This is used so tests can load files.
        /// The default behavior is just to return the current assembly.
        /// </summary>
        /// <returns>The executing assembly</returns>
        protected override Assembly GetCatalogAssembly()
        {
            // Tests can override this to load catalogs from another assembly.
            return Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// Returns a string pointing to the directory of this catalog relative to the root. This is used
        /// to set the path for the the catalog when using the AssemblyCatalog
        /// </summary>
        /// <returns>Empty String</returns>
        protected override string GetCatalogDirectory()
        {
            // Empty means the catalog sits at the root of the assembly.
            return string.Empty;
        }
    }
}
