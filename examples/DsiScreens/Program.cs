// Example: the DSI drive's main page (024 DsiMainPage, as the catalog names it for the drive) over the simulated
// DSI drive at AB_ETH-1\127.0.0.2 (FENLERO_SIM_DEVICES='AB_ETH-1\127.0.0.2:DSI'; the catalog files in
// /Fenlevio/MELVIZA/Config2/ as for DriveModel): its device page in a window, then each screen in turn: the
// extended status (the page's "..." button), the fault view (131) and the properties (118) through the host's
// FormActionManager, the diagnostic items in the diagnostic list's grid (085; the list around it holds a WPF
// drop-down that Mono can't load) (pass a folder to save a picture of them there), and the reset (066) confirmed.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.DeviceDetails.DsiDeviceDetails;
using BRIROTO.GUI.DiagnosticList.DsiDiagnosticList;
using BRIROTO.GUI.DsiResetDevice;
using BRIROTO.GUI.Faults.DsiFaults;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Properties.DsiProperties;
using BRIROTO.GUI.StatusFeedback.DsiStatusFeedback;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.StdDriveConnections;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        // The drive connections' id creator where the data model looks for it, then the catalog, as installed.
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
        Directory.CreateDirectory(folder);
        File.Copy(typeof(DpiCommConnection).Assembly.Location, folder + Path.GetFileName(typeof(DpiCommConnection).Assembly.Location), true);
        ObjectCatalog.GetAllNewDevices();

        var connection = new FenleRoCommConnection();
        ResultInfo open = connection.Open(@"AB_ETH-1\127.0.0.2");
        if (!open.IsSuccess) { Console.WriteLine("open: " + open.ErrorMessage.WholeMessage); return 2; }
        var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
        if (!created.ResultInfo.IsSuccess) { Console.WriteLine("node: " + created.ResultInfo.ErrorMessage.WholeMessage); return 2; }
        INode node = created.ResponseData;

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
        foreach (string[] row in Last<DsiFaults>().Rows)
            Console.WriteLine("  fault " + string.Join(" ", row).Trim());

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

        if (args.Length > 0)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            using (var bitmap = new Bitmap(screen.Width, screen.Height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
                bitmap.Save(Path.Combine(args[0], "dsi-screens.png"), ImageFormat.Png);
            }
        }

        // The reset, confirmed as the user would: the drive's active fault is cleared.
        FenleRo.Driver.SimulatedDevice device;
        FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.2", out device);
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
        Console.Write("reset: drive faulted " + device.DsiDrive.Faulted);
        reset.PerformClick();
        confirm.Dispose();
        for (int i = 0; i < 100 && device.DsiDrive.Faulted; i++) Pump();
        Console.WriteLine(", then " + device.DsiDrive.Faulted);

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

    static void Pump()
    {
        for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
    }

    // The last window opened, moved (and sized) where the picture shows it beside the others.
    static void Place(Point location, Size size)
    {
        Form form = Application.OpenForms.Cast<Form>().Last();
        form.Location = location;
        if (!size.IsEmpty) form.Size = size;
        Pump();
    }
}
