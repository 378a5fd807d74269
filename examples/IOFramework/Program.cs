// Plays the I/O framework's part for a XAML module package (as its XAML page manager does): loads
// the module profile, then the feature page's texts and data sources over the module's
// configuration data, writes a value and validates it. With "modules" (and a picture file) it runs
// the module manager over the module package folder instead (Modules.cs).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SELDALOR.IOFramework;
using SELDALOR.MSP.ModuleProfileLoader;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using SELDALOR.MSP.Utilities;
using SELDALOR.MSP.XamlConfig.Base;

namespace IOFramework
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "modules")
            {
                return Modules.Run(args.Length > 1 ? args[1] : null);
            }

            string dir = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModuleProfile");
            XElement root = XElement.Load(Path.Combine(dir, "ModuleProfile.xml"));
            var modules = ModuleProfileUtilities.LoadModuleProfile(root, ModuleProfileUtilities.GetProfileFileVersion(null, root));
            var module = modules[0];
            Console.WriteLine("Module {0}, revision {1}", module.IdentityInfo.CatalogName, ModuleProfileUtilities.GenerateRevision(module.IdentityInfo.ModuleRevision));

            var accessor = new IOModuleDataAccessor(module.IdentityInfo.CatalogName, module.ConfigDataInfo.DefConfigData.ToArray());
            string resFile = Path.Combine(dir, "Resources.xml");
            IPkgResMgr resMgr = XamlConfigUtility.GetResourceLoader(resFile).LoadPkgResource(resFile);
            foreach (IPageLayoutDef page in ModuleProfileUtilities.GetPageLayoutDefs(modules))
            {
                string dataFile = Path.Combine(dir, page.ConfigDataDef);
                Console.WriteLine("Page {0} ({1}): {2}", page.FeaturePageName, page.FeaturePageLayout, resMgr.GetString("Title", CultureInfo.CurrentUICulture));
                var dataSources = XamlConfigUtility.GetDataSourceLoader(dataFile).LoadXamlDataSource(dataFile, resMgr, accessor,
                    () => Console.WriteLine("  config data: {0}", BitConverter.ToString((byte[])accessor.GetConfigItemValue(Definitions.IOConfigDataName))), CultureInfo.InvariantCulture);
                foreach (IXamlDataSource dataSource in dataSources)
                {
                    Console.WriteLine("  {0} = {1}", dataSource.Name, dataSource.Value);
                    dataSource.Value = 1200;
                    Console.WriteLine("  {0} = {1}: {2}", dataSource.Name, dataSource.Value, dataSource.Validate());
                }
            }

            return 0;
        }
    }
}
