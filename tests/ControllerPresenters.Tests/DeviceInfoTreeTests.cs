/*
 * Opens a Micro850 configuration, adds an expansion module with a product code that no module
 * package holds, and refreshes a DeviceInfoTree into a new TreeView. The first slot under the
 * expansion I/O node must show that module, with text other than the presenter's empty-slot text,
 * yet it must list no page nodes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerPresenters.Tests
{
    // The controller's device tree (136) over the Micro850 configuration.
    public class DeviceInfoTreeTests
    {
        [Fact]
        public void First_refresh_shows_an_expansion_module_that_has_no_pages()
        {
            var info = Micro850.OpenConfiguration(Micro850.NewFolder());
            var expansion = info.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);
            // A module whose profile no module package holds: its slot shows it, but it lists no pages.
            expansion.AddExpansionModule(new Dictionary<string, object>
            {
                { IOObjectExpansion.ConfigKeyModuleID, ExpansionIOConfig.GetNEOModuleID(1) }, { IOObjectExpansion.ConfigKeyVendorID, 1 },
                { IOObjectExpansion.ConfigKeyProductType, 10 }, { IOObjectExpansion.ConfigKeyProductCode, 999 }, { IOObjectExpansion.ConfigKeySeriesRev, 257 },
                { IOObjectExpansion.ConfigKeyNumberOfOutputChannels, 0 }, { IOObjectExpansion.ConfigKeyNumberOfInputChannels, 0 },
                { IOObjectExpansion.ConfigKeySizeOfIOData, 0 }, { IOObjectExpansion.ConfigKeyData, new byte[0] },
            });
            var tree = new DeviceInfoTree();

            using (var treeView = new TreeView())
            {
                // This first Refresh fills the given TreeView from the device info, including the
                // module added above.
                tree.Refresh(treeView);

                // Nodes[0] is the first slot, the one addressed by GetNEOModuleID(1).
                Assert.Equal(0, tree.ExpansionIONode.Nodes[0].Nodes.Count);
                Assert.NotEqual(ExpansionIOPresenter.Instance.EmptyStr, tree.ExpansionIONode.Nodes[0].Text);
            }
        }
    }
}
