// Plays the workbench shell for its packages: hands a clicked build error to the build-error manager (006), and
// shows the device toolbox (040) in a Form with a sample catalog provider, chooses an item and saves a screenshot.
//   ShellPackages navigate <subcategory> <code>
//   ShellPackages catalog [screenshot.png]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SELDALOR.CatalogPackage;
using SELDALOR.CatalogService;
using SELDALOR.ZalveLiaBuildErrorManager;
using ZalveLia.Acf.VsxBase.Utility;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "navigate")
        {
            try
            {
                new ZalveLiaBuildErrorManager().Navigate(new LogErrorTask(args[1], args[2]));
                Console.WriteLine("No provider navigates error {0}/{1}", args[1], args[2]);
            }
            catch (Exception e)
            {
                // The provider asks the shell for its DTE; the SDK's lookup needs WPF, which Mono lacks.
                Console.WriteLine("Error {0}/{1} navigated: {2}", args[1], args[2], e.StackTrace.Contains("ErrorOnNavigation") ? "the provider asked the shell for its DTE" : e.Message);
            }
        }
        else if (args.Length >= 1 && args[0] == "catalog")
        {
            SampleCatalog catalog = new SampleCatalog();
            Form form = new Form { Text = "Device toolbox", Size = new Size(320, 480) };
            DeviceBrowserControl browser = new DeviceBrowserControl(catalog) { Dock = DockStyle.Fill };
            form.Controls.Add(browser);
            form.Shown += delegate
            {
                TreeView tree = browser.Controls.Find("TreeView_Catalog", true).OfType<TreeView>().Single();
                tree.ExpandAll();
                foreach (TreeNode category in tree.Nodes) Print(category, "");
                tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
                Application.DoEvents();
                if (args.Length > 1)
                {
                    using (Bitmap shot = new Bitmap(form.Width, form.Height))
                    {
                        using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(form.Location, Point.Empty, form.Size);
                        shot.Save(args[1]);
                    }
                }
                form.Close();
            };
            Application.Run(form);
        }
        else
        {
            Console.WriteLine("ShellPackages navigate <subcategory> <code> | catalog [screenshot.png]");
        }
    }

    static void Print(TreeNode node, string indent)
    {
        Console.WriteLine(indent + node.Text);
        foreach (TreeNode child in node.Nodes) Print(child, indent + "  ");
    }

    /// <summary>A catalog provider as the shell would find it registered.</summary>
    class SampleCatalog : IDeviceCatalog2
    {
        public event EventHandler<EventArgs> CatalogUpdated;

        public List<IDeviceCatalogItem> GetCatalogItems()
        {
            return new List<IDeviceCatalogItem>
            {
                new DeviceCatalogItem("Controllers/Micro830", "2080-LC30-24QWB", null, null, null),
                new DeviceCatalogItem("Controllers/Micro850", "2080-LC50-24QWB", null, null, null),
                new DeviceCatalogItem("Drives", "PowerFlex 525", null, null, null)
            };
        }

        public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem) { Console.WriteLine("Created from the catalog: " + catalogItem.Name); }
        public bool CanCreateFromCommResponse(BRIROTO.Comm.CommConnection commResponseData) { return false; }
        public void CreateFromCommResponse(BRIROTO.Comm.CommConnection commResponseData) { }
        public void CreateFromObject(object o, Type type) { }
        public Type CamType { get { return null; } }
        public bool CanUseClipboardData(IDataObject clipboardData) { return false; }
        public void SetClipboardData(IDataObject clipboardData) { }
        public void BeginDragEventRaised(ItemDragEventArgs e) { }
        public void EndDragEventRaised(ItemDragEventArgs e) { }
        public void ItemAfterSelectEventRaised(TreeViewEventArgs e) { }
    }
}
