using System.Reflection;
using SELDALOR.VersionControlFramework;

using Logger = SELDALOR.Logger;

namespace SELDALOR.MSP.XamlConfig.DataSourceLoader
{
    /// <summary>
    /// Finds the data source loader of a definition file's version, as ResourceLoaderFactory
    /// does for resource files.
    /// </summary>
    public class DataSourceLoaderFactory : FileLoaderManager
    {
        public const string CategoryName = "DataSourceLoaderFactory";

        public DataSourceLoaderFactory() : base(CategoryName, null)
        {
        }

        protected override Assembly GetCatalogAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        protected override string GetCatalogDirectory()
        {
            return string.Empty;
        }
    }
}
