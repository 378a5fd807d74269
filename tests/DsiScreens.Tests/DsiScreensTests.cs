using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Compare.DsiScreens;
using BRIROTO.GUI.DiagnosticList.DsiDiagnosticList;
using BRIROTO.GUI.Faults.DsiFaults;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.ParameterEditor.DsiParameterEditor;
using BRIROTO.GUI.ParameterList.DsiParameterList;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.StdDriveConnections;
using Xunit;

namespace DsiScreens.Tests
{
    // An online DSI node over the FenleRo stand-in's simulated DSI drive at 127.0.0.2 (set up as in
    // tests/DsiDrive.Tests: the drive connections' and the native file's id creators and the DSI catalog level).
    public static class SimulatedDsiDrive
    {
        /// <summary>
        /// One connection serves all the tests. It is opened on first use, and every node is built
        /// over it.
        /// </summary>
        static FenleRoCommConnection s_connection;

        static SimulatedDsiDrive()
        {
            // Set in the static constructor, so it is in place before the first connection opens.
            Environment.SetEnvironmentVariable("FENLERO_SIM_DEVICES", @"AB_ETH-1\127.0.0.1;AB_ETH-1\127.0.0.2:DSI");
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
            Directory.CreateDirectory(folder);
            // The creators are looked up in this folder, so their assemblies are copied there.
            // Passing true overwrites copies left by an earlier run.
            foreach (var creator in new[] { typeof(DpiCommConnection), typeof(BRIROTO.DataModel.NativeFileConnection.NativeFileConnectionV1) })
                File.Copy(creator.Assembly.Location, folder + Path.GetFileName(creator.Assembly.Location), true);
            // CodeBase gives the folder the assembly was loaded from even when it runs from a
            // shadow copy, and the catalog files were deployed there.
            string bin = Path.GetDirectoryName(new Uri(typeof(SimulatedDsiDrive).Assembly.CodeBase).LocalPath);
            // A path rooted at the current drive, where the DSI catalog level is read from.
            Directory.CreateDirectory("/Fenlevio/MELVIZA/Config2/T3/S2/");
            File.Copy(Path.Combine(bin, "DataModelInfo.iux"), "/Fenlevio/MELVIZA/Config2/DataModelInfo.iux", true);
            foreach (string level in Directory.GetFiles(Path.Combine(bin, "Config2/T3/S2")))
                File.Copy(level, "/Fenlevio/MELVIZA/Config2/T3/S2/" + Path.GetFileName(level), true);
            // Runs after the files are copied, so the catalog finds the DSI device.
            ObjectCatalog.GetAllNewDevices();
        }

        public static INode OnlineNode()
        {
            if (s_connection == null)
            {
                s_connection = new FenleRoCommConnection();
                Assert.True(s_connection.Open(@"AB_ETH-1\127.0.0.2").IsSuccess);
            }
            // Each call builds a new node, so it sees the drive's state as it is now, including
            // options another test changed.
            var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, s_connection, Guid.Empty, ForceReloadOptions.DoNotForce);
            Assert.True(created.ResultInfo.IsSuccess, created.ResultInfo.ErrorMessage.WholeMessage);
            return created.ResponseData;
        }
    }

    // The screens' tests share the one simulated drive and answer each other's message boxes: one at a time.
    [Collection("simulated DSI drive")]
    public class DsiScreensTests
    {
        static T Find<T>(Control parent, string name) where T : Control
        {
            // Single requires the name to occur exactly once among the nested controls.
            return (T)parent.Controls.Find(name, true).Single();
        }

        // Parameter editor (its value page): a value beyond the maximum is refused, a value in range
        // is written to the drive.
        [Fact]
        public void TheParameterEditorWritesAValueInRangeAndRefusesOneBeyondTheMaximum()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            IDsiParameterItem item = node.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters[3];
            // The value is read so the item holds it before the editor is bound.
            Assert.True(item.InternalValue.SynchronousRead(MessagePriority.Normal).ResultInfo.IsSuccess);
            using (var form = new Form())
            using (var editor = new DsiParameterEditor_Basic())
            {
                form.Controls.Add(editor);
                editor.Item = item;
                form.Show();
                TextBox value = Find<TextBox>(editor, "txtInternalVal");
                // 7000 is beyond the maximum and 250 is within it. Valid follows each change of
                // text.
                value.Text = "7000";
                Assert.False(editor.Valid);
                value.Text = "250";
                Assert.True(editor.Valid);
                ResultInfo written = editor.WriteValue();
                Assert.True(written.IsSuccess, written.ErrorMessage.WholeMessage);
            }
            // Read back after the editor is disposed, so the value comes from the drive and not
            // from the editor.
            var read = item.InternalValue.SynchronousRead(MessagePriority.Normal);
            Assert.True(read.ResultInfo.IsSuccess, read.ResultInfo.ErrorMessage.WholeMessage);
            Assert.Equal(250, read.ResponseData.Value_Data.Value);
        }

        // Faults (131): the drive's fault queue is listed; clearing the queue, once confirmed, empties it.
        [Fact]
        public void TheFaultViewListsTheDrivesFaultQueueAndClearsIt()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            using (var view = new DsiFaults { CurrentModulePort = new ModulePort(0, true, node.PrimaryModule, node, null) })
            {
                var grid = Find<DataGridView>(view, "gridFaults");
                Func<string[]> rows = () => grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value)).Trim()).ToArray();
                // Each row is its cells joined by spaces. The drive starts with two faults.
                Assert.Equal(new[] { "1 3 Power Loss", "2 2 Auxiliary In" }, rows());
                // The confirmation is modal and blocks the click below. A forms timer still ticks
                // inside the modal loop, so it presses OK. ToList copies OpenForms because the
                // click closes a form while the list is walked.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        foreach (Button ok in f.Controls.OfType<Button>().Where(b => b.Text == "OK"))
                        {
                            // Stopped before the click so that a later tick cannot press a second
                            // OK.
                            timer.Stop();
                            ok.PerformClick();
                        }
                };
                timer.Start();
                // the Clear Fault Queue button
                view.Controls.OfType<ToolStrip>().Single().Items[1].PerformClick();
                timer.Dispose();
                Assert.Empty(device.DsiDrive.FaultQueue);
                Assert.Empty(rows());
            }
        }

        // Diagnostics (085): the action button is offered, and the list's grid shows the drive's diagnostic
        // items, each with the value the drive works out from its state.
        [Fact]
        public void TheDiagnosticListShowsTheDrivesDiagnosticItems()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            var button = new DsiDiagnosticsActionButton { CurrentModulePort = new ModulePort(0, true, node.PrimaryModule, node, null) };
            // Offered because the drive reports the diagnostic object; the test that clears
            // SupportOptions checks the opposite.
            Assert.True(button.Supported);
            IDsiDiagnostics diagnostics = node.PrimaryModule.Data_GetValue<IDsiDiagnostics>();
            // Each item is read so that it holds a value before the grid shows it.
            foreach (IDsiDiagnosticItem item in diagnostics.Parameters.Values)
                Assert.True(item.InternalValue.SynchronousRead(MessagePriority.Normal).ResultInfo.IsSuccess);
            using (var form = new Form())
            using (var grid = new DsiDiagnosticDataGridView())
            {
                form.Controls.Add(grid);
                form.Show();
                grid.Parameters = diagnostics.Parameters.Values.Cast<IDsiParameterItem>().ToList();
                var rows = grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
                Assert.Equal(3, rows.Count);
                Assert.StartsWith("1 Fault Count", rows[0]);
                // Compared to the live queue length, because another test in the collection may
                // already have cleared the queue.
                Assert.Equal(device.DsiDrive.FaultQueue.Count.ToString(), ((string)grid.Rows[0].Cells["ValueCol"].Value).Trim());
                Assert.StartsWith("3 Drive Faulted", rows[2]);
            }
        }

        // A drive that doesn't report the diagnostic object has no diagnostic items, and the button is not offered.
        [Fact]
        public void ADriveWithoutTheDiagnosticObjectOffersNoDiagnostics()
        {
            FenleRo.Driver.SimulatedDevice device;
            // The first call opens the shared connection, so the device can be found before its
            // options are changed.
            SimulatedDsiDrive.OnlineNode();
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            // SupportOptions is shared device state, so it is restored in finally and later tests
            // see the diagnostic object again.
            ulong options = device.DsiDrive.SupportOptions;
            device.DsiDrive.SupportOptions = 0;
            try
            {
                // A new node is built after the change, so it reads the options without the
                // diagnostic object.
                INode node = SimulatedDsiDrive.OnlineNode();
                Assert.Empty(node.PrimaryModule.Data_GetValue<IDsiDiagnostics>().Parameters);
                Assert.False(new DsiDiagnosticsActionButton { CurrentModulePort = new ModulePort(0, true, node.PrimaryModule, node, null) }.Supported);
            }
            finally
            {
                device.DsiDrive.SupportOptions = options;
            }
        }

        // Compare (076) against the defaults: a parameter the drive holds away from its default is listed
        // with its value.
        [Fact]
        public void TheParameterCompareListsAValueThatDiffersFromItsDefault()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            FenleRo.Driver.SimulatedDevice device;
            Assert.True(FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device));
            // Set on the simulated drive; the reads below bring the new value into the node.
            device.DsiDrive.Parameters[2].Value = 4321;
            foreach (IDsiParameterItem item in node.PrimaryModule.Data_GetValue<IDsiParameters>().Parameters.Values)
                Assert.True(item.InternalValue.SynchronousRead(MessagePriority.Normal).ResultInfo.IsSuccess);
            DsiParameterCompare compare;
            // With no second module and true, the drive is compared against its defaults.
            Assert.True(DsiParameterCompare.TryCreateParameters(node.PrimaryModule, null, true, out compare));
            Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
            // The lambda calls itself through the variable, so the variable is declared as null
            // first. It yields each control and then all its descendants.
            all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));
            var cells = all(compare).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>())
                .Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
            // Rows only need to contain the name and 4321, so column order and extra cells do not
            // matter.
            Assert.Contains(cells, r => r.Contains("Accel Time 1") && r.Contains("4321"));
        }

        // Parameter list (its grid; the list around it holds a WPF drop-down that Mono can't load):
        // one row per drive parameter, with the value read from the drive.
        [Fact]
        public void TheParameterGridShowsTheDrivesParametersWithTheirValues()
        {
            INode node = SimulatedDsiDrive.OnlineNode();
            IDsiParameters parameters = node.PrimaryModule.Data_GetValue<IDsiParameters>();
            // Only parameter 2's scaled value is read, and its row is the one whose value is
            // checked.
            Assert.True(parameters.Parameters[2].ScaledValue.SynchronousRead(MessagePriority.Normal).ResultInfo.IsSuccess);
            using (var form = new Form())
            using (var grid = new DsiParameterDataGridView())
            {
                form.Controls.Add(grid);
                form.Show();
                grid.Parameters = parameters.Parameters.Values.ToList();
                // The numbers are boxed ushorts. A boxed int 1 would not equal a boxed ushort 1.
                Assert.Equal(new object[] { (ushort)1, (ushort)2, (ushort)3 }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                Assert.Equal("Accel Time 1", ((string)grid.Rows[1].Cells[1].Value).Trim());
                // Matched against the last read text in any cell of the row, whatever scaling made
                // of the value.
                Assert.Contains(parameters.Parameters[2].ScaledValue.LastRead.Value_String, grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value as string));
            }
        }
    }
}
