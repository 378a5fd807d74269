using System.Xml.Linq;
using SELDALOR.MSP.XamlConfig.Base;
using SELDALOR.MSP.XamlConfig.DataSourceLoader;
using SELDALOR.MSP.XamlConfig.ResourceLoader;

namespace SELDALOR.MSP.Utilities
{
    /// <summary>
    /// Picks the loader of a package's resource file or data source file by the Version attribute
    /// of the file's root element.
    /// </summary>
    public static class XamlConfigUtility
    {
        public static IPkgResourceLoader GetResourceLoader(string file)
        {
            return new ResourceLoaderFactory().GetFileLoader(GetFileVersion(file)) as IPkgResourceLoader;
        }

        public static IXamlDataSourceLoader GetDataSourceLoader(string file)
        {
            return new DataSourceLoaderFactory().GetFileLoader(GetFileVersion(file)) as IXamlDataSourceLoader;
        }

        private static string GetFileVersion(string file)
        {
            return (string)XElement.Load(file).Attribute("Version");
        }
    }
}
