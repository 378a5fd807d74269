// Example: the DPI drive's device page (155 DpiDevicePage) in a window over the simulated DPI drive at
// AB_ETH-1\127.0.0.3 (FENLERO_SIM_DEVICES='AB_ETH-1\127.0.0.3:DPI'; the catalog files in /Fenlevio/MELVIZA/Config2/
// as for DriveModel). The host's FormActionManager opens the fault view (039) and the properties (046) of port 0;
// the parameter editor (140) of P3 opens as the DPI parameter list opens it, with the host. Pass a folder to save
// a picture of the screen there.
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
using BRIROTO.GUI.Faults.DpiFaults;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.DpiMainPage;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor;
using BRIROTO.GUI.Properties.DpiProperties;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Parameters;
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
        ResultInfo open = connection.Open(@"AB_ETH-1\127.0.0.3");
        if (!open.IsSuccess) { Console.WriteLine("open: " + open.ErrorMessage.WholeMessage); return 2; }
        var created = new CommNodeCreator().CreateNode(new LongTaskData(null), null, connection, Guid.Empty, ForceReloadOptions.DoNotForce);
        if (!created.ResultInfo.IsSuccess) { Console.WriteLine("node: " + created.ResultInfo.ErrorMessage.WholeMessage); return 2; }
        var node = (IDpiNode)created.ResponseData;
        // a fault in the simulated drive's queue, as the drive would log it
        FenleRo.Driver.SimulatedDevice device;
        FenleRo.Driver.SimulatedNetwork.TryGetDevice(@"AB_ETH-1\127.0.0.3", out device);
        device.DpiDrive.Faults.Add(new FenleRo.Driver.SimulatedDpiFault { Code = 12, Text = "HW OverCurrent", Time = DateTime.Now });

        var window = new Form { Text = "DPI drive", StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(420, 560) };
        var host = new DeviceWindowHost(window);
        var port = new ModulePort(0, true, node.Ports[0], node, host);
        var page = new DpiDevicePage { Dock = DockStyle.Fill };
        window.Controls.Add(page);
        page.CurrentModulePort = port;
        window.Show();
        Application.DoEvents();
        Console.WriteLine("device page: " + page.DeviceText);

        Console.WriteLine("faults view " + host.CreateActionView(0, 1, typeof(DpiFaults), port, page.DeviceText, false));
        Place(new Point(420, 0), new Size(560, 420));
        var faults = Application.OpenForms.Cast<Form>().Last().Controls.Find("gridFaults", true).OfType<DataGridView>().Single();
        foreach (DataGridViewRow row in faults.Rows)
            Console.WriteLine("  fault {0}: {1} {2}", row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value);
        Console.WriteLine("properties view " + host.CreateActionView(0, 1, typeof(DpiProperties), port, page.DeviceText, false));
        Place(new Point(0, 560), Size.Empty);

        var parameter = node.PrimaryModule.Data_GetValue<IDpiParameterClass>().Parameters[3];
        var editor = new DpiParameterEditorForm(parameter, null, host) { StartPosition = FormStartPosition.Manual };
        editor.Show(window);
        Place(new Point(700, 420), Size.Empty);
        Console.WriteLine("parameter editor: " + editor.Text);

        if (args.Length > 0)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            using (var bitmap = new Bitmap(screen.Width, screen.Height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
                bitmap.Save(Path.Combine(args[0], "dpi-screens.png"), ImageFormat.Png);
            }
        }
        editor.Close();
        host.CloseAllActionViews(0, true);
        window.Close();
        connection.Dispose();
        return 0;
    }

    // The last window opened, moved (and sized) where the picture shows it beside the others.
    static void Place(Point location, Size size)
    {
        Form form = Application.OpenForms.Cast<Form>().Last();
        form.Location = location;
        if (!size.IsEmpty) form.Size = size;
        for (int i = 0; i < 20; i++) Application.DoEvents();
    }
}
