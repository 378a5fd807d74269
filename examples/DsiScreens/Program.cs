// Example: the DSI drive's main page (024 DsiMainPage, as the catalog names it for the drive) over the simulated
// DSI drive at AB_ETH-1\127.0.0.2 (FENLERO_SIM_DEVICES='AB_ETH-1\127.0.0.2:DSI'; the catalog files in
// /Fenlevio/MELVIZA/Config2/ as for DriveModel): its device page in a window, then each screen in turn: the
// extended status (the page's "..." button), the fault view (131) and the properties (118) through the host's
// FormActionManager, the diagnostic items in the diagnostic list's grid (085; the list around it holds a WPF
// drop-down that Mono can't load) (pass a folder to save a picture of them there), and the reset (066) confirmed.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.GUI.DeviceDetails.DsiDeviceDetails;
using BRIROTO.GUI.DiagnosticList.DsiDiagnosticList;
using BRIROTO.GUI.DsiResetDevice;
using BRIROTO.GUI.Faults.DsiFaults;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Properties.DsiProperties;
using BRIROTO.GUI.StatusFeedback.DsiStatusFeedback;
using BRIROTO.StdDrive.DSI;
using static DeviceWindowHost;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        var connection = new FenleRoCommConnection();
        INode node = OpenDrive(@"AB_ETH-1\127.0.0.2", connection);
        if (node == null) return 2;

        // The main page the catalog names for the drive, given the host and the node, as the main page control sets it up.
        var window = new Form { Text = "DSI drive", StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(420, 480) };
        var host = new DeviceWindowHost(window);
        var mainPage = (IMainPage)ObjectCatalog.GetMainPage(node.PrimaryModule.ModuleID).ResponseData;
        mainPage.UdcHost = host;
        mainPage.DeviceRootNode = node;
        ModulePort port = mainPage.ModuleList.Single(p => p.IsPrimary);
        var page = (UserControl)Activator.CreateInstance(mainPage.DevicePageType);
        page.Dock = DockStyle.Fill;
        window.Controls.Add(page);
        ((IDevicePage)page).CurrentModulePort = port;
        window.Show();
        Pump();
        Console.WriteLine("main page: " + mainPage.GetType().Name + ", device page: " + ((IDevicePage)page).DeviceText);

        page.Controls.Find("GUI_StatusExtenderButton", true).OfType<Button>().Single().PerformClick();
        Place(new Point(420, 0), Size.Empty);
        Console.WriteLine("extended status: " + Application.OpenForms.Cast<Form>().Last().Text + ", " + Last<DsiStatusFeedback>().Controls[0].Controls.Count + " status rows");

        Console.WriteLine("faults view " + host.CreateActionView(0, 1, typeof(DsiFaults), port, ((IDevicePage)page).DeviceText, false));
        Place(new Point(600, 0), new Size(560, 300));
        foreach (DataGridViewRow row in Last<DsiFaults>().Controls.Find("gridFaults", true).OfType<DataGridView>().Single().Rows)
            Console.WriteLine("  fault " + string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(c => c.Value)).Trim());

        Console.WriteLine("properties view " + host.CreateActionView(0, 2, typeof(DsiProperties), port, ((IDevicePage)page).DeviceText, false));
        Place(new Point(0, 480), new Size(600, 400));
        var properties = Last<DsiDeviceDetails>();
        Console.Write("  details:" + Environment.NewLine + properties.Text2Print());

        // The diagnostics, offered by their action button: the drive's diagnostic items with their values.
        var diagnosticsButton = new DsiDiagnosticsActionButton { CurrentModulePort = port };
        Console.WriteLine("diagnostics offered: " + diagnosticsButton.Supported);
        IDsiDiagnostics diagnostics = node.PrimaryModule.Data_GetValue<IDsiDiagnostics>();
        foreach (IDsiDiagnosticItem item in diagnostics.Parameters.Values)
            item.InternalValue.SynchronousRead(MessagePriority.Normal);
        var diagnosticsWindow = new Form { Text = "Diagnostics", StartPosition = FormStartPosition.Manual, Location = new Point(600, 600), Size = new Size(420, 200) };
        var grid = new DsiDiagnosticDataGridView { Dock = DockStyle.Fill };
        diagnosticsWindow.Controls.Add(grid);
        diagnosticsWindow.Show();
        grid.Parameters = diagnostics.Parameters.Values.Cast<IDsiParameterItem>().ToList();
        Pump();
        foreach (DataGridViewRow row in grid.Rows)
            Console.WriteLine("  diagnostic " + string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(c => c.Value)).Trim());

        SaveScreen(args, "dsi-screens.png");

        // The reset, confirmed as the user would: the drive's active fault is cleared. The drive's status is read as the
        // extended status shows it: the status word of the drive's network I/O.
        IDsiStatus status = node.PrimaryModule.Data_GetValue<IDsiDriveNetworkIo>().StatusBits;
        Func<string> read = () =>
        {
            ResultInfo result = status.ReadSource.SynchronousRead(MessagePriority.Normal).ResultInfo;
            return result.IsSuccess ? status.LastRead.Value_Data.ToString() : result.ErrorMessage.WholeMessage;
        };
        var reset = new DsiResetDeviceActionButton { CurrentModulePort = port };
        var confirm = new Timer { Interval = 50 };
        confirm.Tick += (s, e) =>
        {
            foreach (Button ok in Application.OpenForms.Cast<Form>().ToList().SelectMany(f => f.Controls.OfType<Button>()).Where(b => b.Text == "OK"))
            {
                confirm.Stop();
                ok.PerformClick();
            }
        };
        confirm.Start();
        Console.Write("reset: drive status " + read());
        reset.PerformClick();
        confirm.Dispose();
        string after = read();
        for (int i = 0; i < 100 && after.Contains("Faulted"); i++) { Pump(); after = read(); }
        Console.WriteLine(", then " + after);

        diagnosticsWindow.Close();
        host.CloseAllActionViews(0, true);
        window.Close();
        connection.Dispose();
        return 0;
    }

    // The control of the given type in the last window opened.
    static T Last<T>(Control parent = null) where T : Control
    {
        parent = parent ?? Application.OpenForms.Cast<Form>().Last();
        return parent as T ?? parent.Controls.Cast<Control>().Select(c => Last<T>(c)).FirstOrDefault(c => c != null);
    }

}
