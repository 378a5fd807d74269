using System.Linq;
using System.Windows.Forms;
using BRIROTO.GUI.DeviceDetails.DpiDeviceDetails;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Properties.DpiProperties;
using BRIROTO.GUI.Properties.DpiProperties.CommEditControls;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Router;
using DriveGui1.Tests;
using Xunit;

namespace DpiScreens.Tests
{
    // J046: the drive's properties show its identity; its EtherNet/IP address is edited and written.
    public class DpiPropertiesTests
    {
        [Fact]
        public void TheIdentityIsShownAndANewIpAddressIsWrittenToTheDrive()
        {
            var node = (IDpiNode)SimulatedDpi.Node;
            using (var form = new Form())
            {
                var properties = new DpiProperties { Dock = DockStyle.Fill };
                form.Controls.Add(properties);
                // The port is set after the control joins the form and before Show, so the first
                // layout already has the drive.
                properties.CurrentModulePort = new ModulePort(0, true, node.Ports[0], node, new TestHost());
                form.Show();
                Application.DoEvents();
                // Descendants walks the whole control tree, because the details list sits inside
                // nested containers.
                var details = properties.Controls.OfType<Control>().SelectMany(Descendants).OfType<DpiDeviceDetails>().Single()
                    .Controls.OfType<ListView>().Single();
                var shown = string.Join("|", details.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                Assert.Contains("Simulated DPI", shown);
                // The identity values come from the simulated drive.
                Assert.Contains("480V 4.2A", shown);

                var ethernet = properties.Controls.OfType<Control>().SelectMany(Descendants).OfType<EthernetIPEditControl>().Single();
                // the Communications tab, as the user opens it
                var tab = (TabPage)ethernet.Parent;
                ((TabControl)tab.Parent).SelectedTab = tab;
                Application.DoEvents();
                var ip = (IPConfigurationControl)ethernet.Controls.Find("ipAddress", true).Single();
                // The simulated drive starts at 127.0.0.1.
                Assert.Equal("127.0.0.1", string.Join(".", ip.IPAddress.IPAddressByte0, ip.IPAddress.IPAddressByte1, ip.IPAddress.IPAddressByte2, ip.IPAddress.IPAddressByte3));
                ip.IPAddress = new DpiIPv4Address(127, 0, 0, 9, 4);
                ((Button)ethernet.Controls.Find("buttonApply", true).Single()).PerformClick();
                // Apply writes the four address bytes to the drive.
                Assert.Equal(new byte[] { 127, 0, 0, 9 }, SimulatedDpi.Drive.IpAddress);
                // Restores the address of the shared simulated drive for the other tests.
                SimulatedDpi.Drive.IpAddress = new byte[] { 127, 0, 0, 1 };
            }
        }

        /// <summary>
        /// Depth first, with c itself first.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            return new[] { c }.Concat(c.Controls.OfType<Control>().SelectMany(Descendants));
        }
    }
}
