using System.Linq;
using System.Windows.Forms;
using ControllerPresenters.Tests;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

// The device editor's tests share the one DeviceInfo and the WinForms of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceEditor.Tests
{
    public class PlugInModuleTreeTests
    {
        // The editor rebuilds a slot's node this way when a plug-in module of the device database is put in it.
        [Fact]
        public void A_plug_in_module_of_the_device_database_gets_its_configuration_node()
        {
            string folder = Micro850.NewFolder();
            // No project is open in the shell here, so the configuration starts without the shell utilities.
            object shellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWShellUtilities, null);
            Micro850.OpenConfiguration(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWShellUtilities, shellUtilities);
            const ushort trimPot = (ushort)UPModulePhysicalIds.Speciaty_2080_TRIMPOT6;
            Assert.True(SuperTDB.Instance.IsSupportedUPM(1, trimPot, 1));

            var module = new TreeNode("2080-TRIMPOT6") { Name = "Slot0" };
            module.Tag = new DeviceInfoTreeTagUP(0, 1, trimPot, 1, "", SuperTDBConstants.CAT_UPInstance) { Name = "2080-TRIMPOT6" };
            new DeviceInfoTree().AddUPModuleSubnodes(module, 0, 1, trimPot, 1);

            TreeNode configuration = Assert.Single(module.Nodes.Cast<TreeNode>());
            Assert.Equal(PresentationAndUIRes.UpConfiguration, configuration.Text);
        }
    }
}
