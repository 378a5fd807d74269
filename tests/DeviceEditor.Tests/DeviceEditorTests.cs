using System.Linq;
using System.Windows.Forms;
using ControllerPresenters.Tests;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI;
using Xunit;

namespace DeviceEditor.Tests
{
    public class DeviceEditorTests
    {
        [Fact]
        public void EditorShowsTheControllerTreeAndTheSerialPortPage()
        {
            // Gives the editor an open Micro850 configuration to show.
            Micro850.OpenConfiguration(Micro850.NewFolder());
            // The Micro800 package creates the module keeper of the controller's plug-in and expansion modules.
            new ModuleKeeper();

            using (var form = new Form())
            {
                var editor = new Micro800ConfigPropertiesCtrl { Dock = DockStyle.Fill };
                form.Controls.Add(editor);
                form.Show();
                // Showing the form and pumping messages builds the tree before it is searched.
                Application.DoEvents();

                // Searches all child controls. Single asserts there is exactly one tree with that
                // name.
                var tree = (TreeView)editor.Controls.Find("configPropsTree", true).Single();
                TreeNode controller = tree.Nodes["Controller"];
                Assert.Equal("Controller", controller.Text);
                Assert.Equal("Communications", controller.Nodes["Communications"].Text);
                Assert.Equal("Embedded I/O", controller.Nodes["EmbeddedIO"].Text);
                // Plug-In Modules is a root node beside Controller, not one of its children.
                Assert.Equal("Plug-In Modules", tree.Nodes["PlugInModules"].Text);

                // The General page is the controller overview, on the Micro850's picture from the device images.
                tree.SelectedNode = controller.Nodes["General"];
                Application.DoEvents();
                Assert.IsType<Micro800ConfigOverview>(editor.FeaturePageCtrl);
                Control picture = editor.FeaturePageCtrl.Controls.Find("controllerImagePnl", true).Single();
                Assert.Equal("2080-LC50-24QWB (Micro850_24pt_200px)", picture.BackgroundImage.Tag);

                // Selecting a node and pumping messages swaps the feature page.
                tree.SelectedNode = controller.Nodes["Communications"].Nodes["SerialPort"];
                Application.DoEvents();
                var page = Assert.IsType<FeaturePage>(editor.FeaturePageCtrl);
                var serial = SerialPortPresenter.GetInstance(PPICDConstants.COMMSChannelID_EMBD_SERIAL_1);
                // The row is found by the presenter's own label and compared with its value, so
                // the test does not depend on the baud rate itself.
                ListViewItem baudRate = page.Properties.Items.Cast<ListViewItem>().Single(item => item.Text == serial.BaudRateProp.Text);
                Assert.Equal(serial.GetValue(serial.BaudRateProp).StringRepresentation, baudRate.SubItems[1].Text);
                form.Close();
            }
        }
    }
}
