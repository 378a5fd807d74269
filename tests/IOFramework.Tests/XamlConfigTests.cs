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
using Xunit;

namespace IOFramework.Tests
{
    public class XamlConfigTests
    {
        // The shell is there first, as in the workbench: it hands the SDK its stand-in for WPF before anything asks.
        private readonly VsShellHost.ShellHost shell = VsShellHost.ShellHost.Instance;

        // The module profile of the IOFramework example (examples/IOFramework/ModuleProfile).
        private static readonly string ProfileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModuleProfile");

        /// <summary>
        /// Loads the module profile, then its feature page's texts and data sources over the module's configuration
        /// data, as the I/O framework's XAML page manager hands them to the feature page.
        /// </summary>
        [Fact]
        public void XamlModuleProfile_FeaturePageDataReadsAndWritesTheModuleConfigData()
        {
            XElement root = XElement.Load(Path.Combine(ProfileDir, "ModuleProfile.xml"));
            var modules = ModuleProfileUtilities.LoadModuleProfile(root, ModuleProfileUtilities.GetProfileFileVersion(null, root));
            IPageLayoutDef page = ModuleProfileUtilities.GetPageLayoutDefs(modules).Single();
            var accessor = new IOModuleDataAccessor(modules[0].IdentityInfo.CatalogName, modules[0].ConfigDataInfo.DefConfigData.ToArray());
            string resFile = Path.Combine(ProfileDir, "Resources.xml");
            IPkgResMgr resources = XamlConfigUtility.GetResourceLoader(resFile).LoadPkgResource(resFile);
            string dataFile = Path.Combine(ProfileDir, page.ConfigDataDef);
            int changes = 0;
            IXamlDataSource speed = XamlConfigUtility.GetDataSourceLoader(dataFile)
                .LoadXamlDataSource(dataFile, resources, accessor, () => changes++, CultureInfo.InvariantCulture).Single();

            Assert.Equal("Speed", resources.GetAllLocalizedText(CultureInfo.InvariantCulture)["Title"]);
            Assert.Equal("Speed", speed.Name);
            Assert.Equal((ushort)100, speed.Value);
            Assert.Equal(string.Empty, speed.Validate());

            speed.Value = "1200";

            var configData = (byte[])accessor.GetConfigItemValue(Definitions.IOConfigDataName);
            Assert.Equal(1200, BitConverter.ToUInt16(configData, 2));
            Assert.Equal(1, changes);
            Assert.Equal("Speed must be between 0 and 1000.", speed.Validate());
        }

        /// <summary>
        /// The module register refuses a XAML module package that needs a later product and reports why in the
        /// workbench's output pane of module support packages (through the shell utilities' pane code).
        /// </summary>
        [Fact]
        public void ModulePackageForALaterProduct_IsRefusedAndReportedInTheOutputPane()
        {
            var dte = new VsShellHost.Dte();
            VsShellHost.ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
            // The package folder among the module packages beside the framework's folder.
            string package = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)), "ModulesToLoad", "Speed");
            Directory.CreateDirectory(package);
            foreach (string file in Directory.GetFiles(ProfileDir))
                File.Copy(file, Path.Combine(package, Path.GetFileName(file)), true);
            string profile = Path.Combine(package, "ModuleProfile.xml");
            File.WriteAllText(profile, File.ReadAllText(profile).Replace("MinCCWVersion=\"1.0\"", "MinCCWVersion=\"99.0\""));
            try
            {
                Assert.DoesNotContain(new XAMLModuleCatalogParser().GetModules(), m => m.CatalogName == "2080-SPEED");
            }
            finally
            {
                Directory.Delete(package, true);
                // The shell utilities register themselves when first used; no project is open for the other tests.
                TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Instance.AddServiceProvider(
                    TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Provider_CCWShellUtilities, null);
            }

            var pane = ((VsShellHost.DteToolWindows)dte.ToolWindows).DteOutputWindow.OutputWindowPanes.Item(SELDALOR.IOFramework.Globalization.Resource.MSPFeatureTitle);
            Assert.Contains("needs product version 99.0", ((VsShellHost.DteOutputWindowPane)pane).Text);
        }
    }
}
