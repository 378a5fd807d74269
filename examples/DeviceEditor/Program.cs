// Plays the Micro800 package's part for the device editor (001): with a Micro850 configuration started from the
// device database, it shows the editor's configuration tree and feature page panel in a window, prints the tree,
// clicks "General" and prints its page (the controller overview) and picture, clicks "Serial Port" and prints the
// page shown for it (the serial port's properties and values); given a file, it saves a picture of the window there.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI;

class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        // The workbench shell stand-in: the editor asks the shell for the open solution (none here).
        VsShellHost.ShellHost shell = VsShellHost.ShellHost.Instance;
        string folder = Path.Combine(Path.GetTempPath(), "DeviceEditor." + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
        CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
        var info = (DeviceInfo)DeviceInfo.Instance;
        info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
        // The package also creates the module keeper of the controller's plug-in and expansion modules.
        new SELDALOR.IOFramework.ModuleKeeper();

        using (var form = new Form { Text = info.Controller.ProductFamilyName, ClientSize = new Size(800, 500) })
        {
            var editor = new Micro800ConfigPropertiesCtrl { Dock = DockStyle.Fill };
            form.Controls.Add(editor);
            form.Show();
            Application.DoEvents();
            var tree = (TreeView)editor.Controls.Find("configPropsTree", true).Single();
            tree.ExpandAll();
            Print(tree.Nodes, "");

            tree.SelectedNode = tree.Nodes.Find("General", true).Single();
            Application.DoEvents();
            Control picture = editor.FeaturePageCtrl.Controls.Find("controllerImagePnl", true).FirstOrDefault();
            Console.WriteLine("Page of General: {0}, picture {1}", editor.FeaturePageCtrl.GetType().Name, picture == null ? null : picture.BackgroundImage.Tag);

            tree.SelectedNode = tree.Nodes.Find("SerialPort", true).Single();
            Application.DoEvents();
            var page = editor.FeaturePageCtrl as FeaturePage;
            Console.WriteLine("Page of {0}:", tree.SelectedNode.Text);
            foreach (ListViewItem item in page == null ? new ListViewItem[0] : page.Properties.Items.Cast<ListViewItem>().ToArray())
            {
                Console.WriteLine("  {0}: {1}", item.Text, item.SubItems[1].Text);
            }
            if (args.Length > 0)
            {
                using (var bitmap = new Bitmap(form.Width, form.Height))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(form.Location, Point.Empty, form.Size);
                    bitmap.Save(args[0]);
                }
            }
            return page == null ? 1 : 0;
        }
    }

    static void Print(TreeNodeCollection nodes, string indent)
    {
        foreach (TreeNode node in nodes)
        {
            Console.WriteLine("{0}{1}", indent, node.Text);
            Print(node.Nodes, indent + "  ");
        }
    }
}
