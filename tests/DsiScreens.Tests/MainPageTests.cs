using System;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.Compare.DsiScreens;
using BRIROTO.GUI.DeviceDetails.DsiDeviceDetails;
using BRIROTO.GUI.DsiResetDevice;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Properties.DsiProperties;
using BRIROTO.GUI.StatusFeedback.DsiStatusFeedback;
using BRIROTO.StdDrive.DSI;
using Xunit;

namespace DsiScreens.Tests
{
    [Collection("simulated DSI drive")]
    public class MainPageTests
    {
        static T Find<T>(Control parent) where T : Control
        {
            // Depth-first: the control itself, then its children in order. Returns null if nothing
            // matches.
            return parent as T ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        // Presses the button of the message box the action shows, as the user would.
        static void Answering(string button, Action action)
        {
            // A forms timer still ticks inside a message box's modal loop, so it can press the
            // button the action is waiting on.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Button b in Application.OpenForms.Cast<Form>().ToList().SelectMany(f => f.Controls.OfType<Button>()).Where(b => b.Text == button))
                {
                    // Stopped before the click, so each call answers only one box.
                    timer.Stop();
                    b.PerformClick();
                }
            };
            timer.Start();
            action();
            timer.Dispose();
        }

        // The main page (024) the catalog names for the drive: its device page over the primary port with the drive's
        // status text, and the page's "..." button opening the extended status (193), its rows fed the drive's status word.
        [Fact]
        public void TheMainPageShowsTheDriveAndOpensItsExtendedStatus()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            // Set on the drive only. The page has to pick it up through its own updates, hence the
            // polling below.
            device.DsiDrive.Faulted = true;
            using (var window = new Form())
            {
                var host = new DeviceWindowHost(window);
                var mainPage = (IMainPage)ObjectCatalog.GetMainPage(node.PrimaryModule.ModuleID).ResponseData;
                mainPage.UdcHost = host;
                mainPage.DeviceRootNode = node;
                var page = (UserControl)Activator.CreateInstance(mainPage.DevicePageType);
                window.Controls.Add(page);
                ((IDevicePage)page).CurrentModulePort = mainPage.ModuleList.Single(p => p.IsPrimary);
                window.Show();
                Assert.Equal("Simulated DSI", ((IDevicePage)page).DeviceText);
                // the page's status text (077), as the drive gives it: faulted
                Control statusText = page.Controls.Find("GUI_StatusText", true).Single();
                // Updates arrive asynchronously. This pumps messages for up to 100 rounds of 20
                // ms, about 2 s.
                for (int i = 0; i < 100 && statusText.Text.Trim() != "Faulted"; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                Assert.Equal("Faulted", statusText.Text.Trim());

                page.Controls.Find("GUI_StatusExtenderButton", true).OfType<Button>().Single().PerformClick();
                Application.DoEvents();
                // The extended status is taken as the last open form, so no other form may open in
                // between.
                Form status = Application.OpenForms.Cast<Form>().Last();
                Assert.StartsWith("Extended Status - Simulated DSI", status.Text);
                // the status word the rows show, as the page's updates read it: the drive is faulted, not ready
                IDsiStatus bits = node.PrimaryModule.Data_GetValue<IDsiDriveNetworkIo>().StatusBits;
                // A null LastRead or a MinValue time stamp means no value has been read yet.
                for (int i = 0; i < 100 && (bits.LastRead == null || bits.LastRead.UtcTimeStamp == DateTime.MinValue); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                // Masked to Faulted and Ready, so that other bits do not matter: the drive must be
                // faulted and not ready.
                Assert.Equal(DsiNetworkStatuses.Faulted, bits.LastRead.Value_Data & (DsiNetworkStatuses.Faulted | DsiNetworkStatuses.Ready));
                // the window grows to hold every row
                Assert.True(status.ClientSize.Height >= Find<DsiStatusFeedback>(status).PreferredSize.Height, status.ClientSize.ToString());
                status.Close();
            }
        }

        // Reset (066): refused, the drive keeps its fault; confirmed, the drive is reset.
        [Fact]
        public void TheResetResetsTheDriveOnlyOnceConfirmed()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            device.DsiDrive.Faulted = true;
            using (var window = new Form())
            {
                var reset = new DsiResetDeviceActionButton { CurrentModulePort = new ModulePort(0, true, node.PrimaryModule, node, new DeviceWindowHost(window)) };
                Assert.True(reset.Supported);
                // Cancel must leave the fault in place. The 300 ms wait gives a reset sent anyway
                // time to reach the drive.
                Answering("Cancel", reset.PerformClick);
                System.Threading.Thread.Sleep(300);
                Assert.True(device.DsiDrive.Faulted);
                Answering("OK", reset.PerformClick);
                // The reset reaches the drive asynchronously: up to 200 waits of 10 ms, 2 s.
                for (int i = 0; i < 200 && device.DsiDrive.Faulted; i++) System.Threading.Thread.Sleep(10);
                Assert.False(device.DsiDrive.Faulted);
            }
        }

        // Compare (076): the drive against a file saved from it, after one parameter changed on the drive:
        // that parameter alone is listed, with the drive's value and the file's.
        [Fact]
        public void TheCompareListsTheParameterChangedSinceTheFileWasSaved()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            Action readAll = () =>
            {
                foreach (IDsiParameterItem item in node.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters.Values)
                    Assert.True(item.InternalValue.SynchronousRead(MessagePriority.Normal).ResultInfo.IsSuccess);
            };
            // All values are read before the save so the file holds the drive's values, and read
            // again after the change so the node holds the new one.
            readAll();
            // A fixed name in the temp folder, overwritten by each run.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DsiCompare" + NativeFileSave.NativeFileExtension);
            new NativeFileSave().Save((Node)node, file);
            var saved = new FileNodeCreator().CreateNode(new LongTaskData(null), file);
            Assert.True(saved.ResultInfo.IsSuccess, saved.ResultInfo.ErrorMessage.WholeMessage);
            ushort before = device.DsiDrive.Parameters[3].Value;
            // Changed on the drive only, so parameter 3 becomes the one value that differs from
            // the file.
            device.DsiDrive.Parameters[3].Value = (ushort)(before + 7);
            readAll();

            DsiParameterCompare compare;
            // false with a file module as the second side. The rows are gathered from every grid
            // inside the control.
            Assert.True(DsiParameterCompare.TryCreateParameters(node.PrimaryModule, saved.ResponseData.PrimaryModule, false, out compare));
            Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
            all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));
            var rows = all(compare).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>())
                .Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
            // the drive's row beside the file's, for parameter 3 only
            Assert.Equal(2, rows.Count);
            Assert.All(rows, r => Assert.StartsWith("3 ", r));
            // rows[0] is the drive's side with the new value, and rows[1] is the file's side with
            // the old one set off by spaces.
            Assert.Contains("Decel Time 1 " + (before + 7), rows[0]);
            Assert.Contains(" " + before + " ", rows[1]);
            System.IO.File.Delete(file);
        }

        // Properties (118): the Details tab (194) shows the drive's identity.
        [Fact]
        public void ThePropertiesShowTheDrivesIdentity()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            using (var window = new Form())
            using (var properties = new DsiProperties())
            {
                window.Controls.Add(properties);
                properties.CurrentModulePort = new ModulePort(0, true, node.PrimaryModule, node, new DeviceWindowHost(window));
                window.Show();
                string details = Find<DsiDeviceDetails>(properties).Text2Print();
                Assert.Contains("Family: Simulated DSI", details);
                Assert.Contains("Configuration: 240V 1.5A", details);
                Assert.Contains("Revision: 1.005", details);
            }
        }
    }
}
