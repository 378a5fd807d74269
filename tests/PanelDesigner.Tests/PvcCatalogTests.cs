using System;
using System.Linq;
using System.Reflection;
using JALROTIX.PVcBridgePackage;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcPrjOrgPackage;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using Microsoft.Win32;
using SELDALOR.CatalogService;
using SELDALOR.PVC.Globalization;
using SELDALOR.PVC.vsx;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>
    /// The workbench package's panel catalog (120), created as the device toolbox creates a registered provider, with
    /// the project organizer (032) and the bridge (074) in the shell stand-in: it lists the panel terminals once the
    /// panel software is installed.
    /// </summary>
    [Collection("Shell")]
    public class PvcCatalogTests
    {
        [Fact]
        public void ListsThePanelTerminalsOnlyWhenThePanelSoftwareIsInstalled()
        {
            ShellHost shell = ShellHost.Instance;
            shell.Add(typeof(SPVcBridgeServices), BridgeTests.StartBridge());
            shell.Add(typeof(SPVcGlobalDataService), new PVcBridgePackagePackage());
            shell.Add(typeof(SPVcPrjOrgService), ((IServiceProvider)new PVcPrjOrgPackagePackage()).GetService(typeof(SPVcPrjOrgService)));
            // The catalog type comes from the package's attribute, the way the device toolbox
            // finds a registered provider, not from a direct reference.
            Type catalogType = typeof(PvcVsxPackage).GetCustomAttribute<CcwCatalogServiceAttribute>().CcwCatalogType;
            IDeviceCatalog catalog = (IDeviceCatalog)Activator.CreateInstance(catalogType);

            // This changes a machine-wide registry value, so the old value is read first and put
            // back in the finally block.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo"))
            {
                object installed = key.GetValue("InstallLocation");
                try
                {
                    key.DeleteValue("InstallLocation", false);
                    // With no install location the catalog returns null, not an empty list.
                    Assert.Null(catalog.GetCatalogItems());

                    key.SetValue("InstallLocation", "/opt/pvc");
                    var items = catalog.GetCatalogItems();
                    // 12 items in all: the 3 refresh terminals in one category and 9 in the other.
                    Assert.Equal(12, items.Count);
                    Assert.All(items, i => Assert.Equal(typeof(PvcLibrary), i.CamType));
                    Assert.Equal(new[] { "2711R-T10T", "2711R-T7T", "2711R-T4T" },
                        items.Where(i => i.Category == ShellAndIFRes.PvcRefreshHMICatalogCaption).Select(i => i.Name));
                    Assert.Equal(9, items.Count(i => i.Category == ShellAndIFRes.PvcHMICatalogCaption));
                    Assert.Contains(items, i => i.Name == "2711C-T10C" && i.Category == ShellAndIFRes.PvcHMICatalogCaption);
                }
                finally
                {
                    // If there was no value before, it is removed again rather than left set.
                    if (installed == null) key.DeleteValue("InstallLocation", false); else key.SetValue("InstallLocation", installed);
                }
            }
        }
    }
}
