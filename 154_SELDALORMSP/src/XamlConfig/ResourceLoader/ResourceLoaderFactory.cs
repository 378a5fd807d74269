/*
 * Gives the file-loader base the category name that PkgResourceLoader's export attribute uses. It
 * passes null as the second base argument, names the executing assembly as the catalog assembly
 * and returns an empty catalog directory.
 */
using SELDALOR.VersionControlFramework;

using System.Xml.Serialization;
using System.Reflection;

using Logger=SELDALOR.Logger;

namespace SELDALOR.MSP.XamlConfig.ResourceLoader
{
    public class ResourceLoaderFactory: FileLoaderManager
    {
        public const string CategoryName = "ResourceLoaderFactory";

        public ResourceLoaderFactory() : base(CategoryName, null)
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
