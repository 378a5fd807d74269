// Example: the DPI drive's device page (155 DpiDevicePage) in a window over the simulated DPI drive at
// AB_ETH-1\127.0.0.3 (FENLERO_SIM_DEVICES='AB_ETH-1\127.0.0.3:DPI'; the catalog files in /Fenlevio/MELVIZA/Config2/
// as for DriveModel). The host's FormActionManager opens the fault view (039) and the properties (046) of port 0;
// the parameter editor (140) of P3 opens as the DPI parameter list opens it, with the host. Pass a folder to save
// a picture of the screen there.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.DataModel;
using BRIROTO.GUI.Faults.DpiFaults;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.DpiMainPage;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor;
using BRIROTO.GUI.Properties.DpiProperties;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Parameters;
using static DeviceWindowHost;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        var connection = new FenleRoCommConnection();
        var node = (IDpiNode)OpenDrive(@"AB_ETH-1\127.0.0.3", connection);
        if (node == null) return 2;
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

        SaveScreen(args, "dpi-screens.png");
        editor.Close();
        host.CloseAllActionViews(0, true);
        window.Close();
        connection.Dispose();
        return 0;
    }
}
