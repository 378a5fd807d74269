using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace IOFramework.Tests
{
    public class ModuleManagerTests
    {
        // The shell is there first, as in the workbench: it hands the SDK its stand-in for WPF before anything asks.
        private readonly VsShellHost.ShellHost shell = VsShellHost.ShellHost.Instance;

        /// <summary>
        /// The module package folder beside the framework's folder holds the digital input modules'
        /// DLL; with a Micro850 project and its module keeper, the manager finds the IQ16, opens its
        /// editor on the module placed in slot 1 (an off-to-on time lands in the slot's
        /// configuration data) and the device catalog lists it.
        /// </summary>
        [Fact]
        public void ModulesToLoad_ModuleIsFoundEditedAndListed()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string packages = Path.Combine(Path.GetDirectoryName(bin), "ModulesToLoad", "IQx");
            Directory.CreateDirectory(packages);
            File.Copy(Path.Combine(bin, "SELDALOR.Expansion.IQx.dll"), Path.Combine(packages, "SELDALOR.Expansion.IQx.dll"), true);

            string folder = Path.Combine(Path.GetTempPath(), "IOFramework.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            var info = (DeviceInfo)DeviceInfo.Instance;
            info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));

            var keeper = new ModuleKeeper();
            Assert.Same(keeper, CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper));
            IIOModule module = keeper.IOModuleMgr.GetIOModule(null, 1, 7, 1144, 257);
            Assert.Equal("2085-IQ16", module.CatalogName);

            var expansion = info.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);
            expansion.AddExpansionModule(expansion.FormatExpasnionIOConfigData(module, 1));
            byte moduleID = (byte)keeper.GetModuleID(1, ModuleType.EXPANSION_DEVICE);
            UserControl editor = keeper.IOModuleMgr.GetModuleEditorControl(moduleID, new Guid("ED2DD4BF-882D-4ae1-9E64-A1AB3BD7374A"));
            using (var form = new Form { ClientSize = new Size(600, 500) })
            {
                editor.Dock = DockStyle.Fill;
                form.Controls.Add(editor);
                form.Show();
                Application.DoEvents();
                ((ComboBox)editor.Controls.Find("cbOffToOn0", true).Single()).SelectedIndex = 3;
                Application.DoEvents();
            }

            Assert.Equal(3, ((IOObjectExpansion)expansion.FindModule(1)).DataElement.Data[0] & 0x0F);
            Assert.Contains(new CCWModuleCatalog().GetCatalogItems(), item => item.Name == "2085-IQ16");
        }
    }
}
