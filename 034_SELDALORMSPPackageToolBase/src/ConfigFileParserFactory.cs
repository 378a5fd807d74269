/*
 * Registers a file-loader catalog under the category name that MSPPackageConfigFileParser is
 * exported with, taking the catalog from the assembly that contains this code;
 * MSPPackageConfigFileLoader keeps one shared instance.
 */
using System.Reflection;
using SELDALOR.VersionControlFramework;

namespace SELDALOR.MSP.PackageToolBase
{
    public class ConfigFileParserFactory : FileLoaderManager
    {
        public const string categoryName = "ConfigFileParserFactory";

        public ConfigFileParserFactory()
            :
            base(categoryName, null)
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
