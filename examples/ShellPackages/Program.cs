// Plays the workbench shell for its packages, in the shell stand-in (stubs/VsShellHost) with its DTE: hands a clicked
// build error to the build-error manager (006), which executes its command through the DTE; shows the device toolbox
// (040) in a Form over the catalog providers registered by their packages (159, 120, 078), chooses the safety relay and
// answers its revision dialog, the relay catalog (078) adding the relay to the solution's relay project, and saves a
// screenshot; lists the operator-panel package's catalog (120) with the project organizer (032) and the bridge over
// the engine stand-in (074).
//   ShellPackages navigate <subcategory> <code>
//   ShellPackages catalog [screenshot.png]
//   ShellPackages pvc-catalog
// and the drive device manager (159): meets the FenleRo stand-in's simulated DSI drive and lists the drive catalog
// (catalog files first copied to /Fenlevio/MELVIZA/Config2/, as for DriveModel):
//   ShellPackages drives
// and its .dno import (160's add-in hands the file to 159's catalog service): the drive's database written by the
// product, with port 0's user streams added (Accel Time 1 set to 250), imported into the stand-in project:
//   ShellPackages dno
// and the about box's data (019's view model, which its WPF window shows) with no shell: title, edition, serial number:
//   ShellPackages about
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JALROTIX.PVcBridgePackage;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Services;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcPrjOrgPackage;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using SELDALOR.CatalogPackage;
using SELDALOR.CatalogService;
using SELDALOR.PVC.vsx;
using SELDALOR.ZalveLiaBuildErrorManager;
using VsShellHost;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.VsxBase.Utility;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "navigate")
        {
            // the shell's command that opens a project's property pages, in the command set the product names
            Dte dte = new Dte();
            ((DteCommands)dte.Commands).Add("{39D28AF3-E975-4B34-BBE0-7F6FB0E9149A}", 0x1227, "Project.Properties");
            ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
            new ZalveLiaBuildErrorManager().Navigate(new LogErrorTask(args[1], args[2]));
            foreach (Tuple<string, string> command in ((DteCommands)dte.Commands).Executed)
                Console.WriteLine("Error {0}/{1} navigated: {2} {3}", args[1], args[2], command.Item1, command.Item2);
            if (((DteCommands)dte.Commands).Executed.Count == 0)
                Console.WriteLine("No provider navigates error {0}/{1}", args[1], args[2]);
        }
        else if (args.Length >= 1 && args[0] == "catalog")
        {
            // the shell: a solution open with an empty relay project, the host's relay profiles, the packages registered
            // with it and the relay package sited
            AcfProject relayProject = ShellPackagesHost.OpenRelaySolution();
            IPVcLocalServices bridge = StartPanelPackages();

            Form form = new Form { Text = "Device toolbox", Size = new Size(320, 480) };
            DeviceBrowserControl browser = new DeviceBrowserControl(new CcwCatalogManager()) { Dock = DockStyle.Fill };
            form.Controls.Add(browser);
            form.Shown += delegate
            {
                TreeView tree = browser.Controls.Find("TreeView_Catalog", true).OfType<TreeView>().Single();
                tree.ExpandAll();
                foreach (TreeNode category in tree.Nodes) Print(category, "");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == TORLELIX.Vsx.Globalization.GeneralRes.BELMEMEXCatalogName).Nodes[0];
                ShellPackagesHost.AnswerRevisionDialog(true);
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
                foreach (IAcfTreeNode node in relayProject.FindTreeNode(relayProject.CamProject).Nodes)
                    Console.WriteLine("Created in project {0}: {1}", relayProject.Name, node.Caption);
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
            bridge.ShutdownBridge();
        }
        else if (args.Length == 1 && args[0] == "pvc-catalog")
        {
            IPVcLocalServices bridge = StartPanelPackages();
            // The toolbox creates a registered catalog provider from its registration, as here.
            Type catalogType = typeof(PvcVsxPackage).GetCustomAttribute<CcwCatalogServiceAttribute>().CcwCatalogType;
            List<IDeviceCatalogItem> items = ((IDeviceCatalog)Activator.CreateInstance(catalogType)).GetCatalogItems();
            if (items == null)
                Console.WriteLine("No panel terminals: the panel software is not installed (InstallLocation)");
            else
                foreach (IDeviceCatalogItem item in items) Console.WriteLine("{0}: {1}", item.Category, item.Name);
            bridge.ShutdownBridge();
        }
        else if (args.Length >= 1 && args[0] == "drives")
        {
            Drives();
        }
        else if (args.Length == 1 && args[0] == "dno")
        {
            ImportDno(Drives());
        }
        else if (args.Length == 1 && args[0] == "about")
        {
            ShellHost.Instance.ToString(); // WPF's members the SDK reads, handed in before its attributes are read
            var about = new SELDALOR.AboutBox.AboutBoxViewModel();
            Console.WriteLine(about.WindowTitle + ": " + about.ProductName + ", " + about.ProductEdition + ", serial number: " + (about.SerialNumber ?? "none"));
        }
        else
        {
            Console.WriteLine("ShellPackages navigate <subcategory> <code> | catalog [screenshot.png] | pvc-catalog | drives | dno | about");
        }
    }

    static BRIROTO.DataModel.INode Drives()
    {
        var met = ShellPackagesHost.MeetDrive();
        Console.WriteLine("Met online: " + (met.ResultInfo.IsSuccess ? met.ResponseData.Name : met.ResultInfo.ErrorMessage.WholeMessage));
        foreach (IDeviceCatalogItem item in new SELDALOR.DeviceManager.UdcCatalogService().GetCatalogItems())
            Console.WriteLine("Drive catalog: " + item.Name);
        return met.ResponseData;
    }

    static void ImportDno(BRIROTO.DataModel.INode met)
    {
        // the drive's database as the product writes it, with port 0's user streams as the .dno reader reads them
        string path = ShellPackagesHost.MakeDeviceFile(met, 2, 250);
        // the shell's solution with the drive project, and the workbench's style manager
        var library = new SELDALOR.DeviceManager.MelvizaCamLibrary();
        var project = ShellPackagesHost.OpenSolution(library, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), "Project1.sln"));
        ShellHost.Instance.Add(typeof(ZalveLia.Acf.Core.Authoring.IAcfStyleManager), new ZalveLia.Acf.Core.Authoring.AcfStyleManager());
        new SELDALOR.DeviceManager.UdcCatalogService().CreateFromObject(new System.IO.FileInfo(path), typeof(SELDALOR.DeviceManager.MelvizaCamLibrary));
        foreach (SELDALOR.DeviceManager.RADeviceNode node in project.FindTreeNode(library).Nodes)
            Console.WriteLine("Imported {0}: Accel Time 1 = {1}", node.Caption, node.DeviceNodeInfo.RootNode.PrimaryModule.Data_GetValue<BRIROTO.StdDrive.DSI.IDsiParameters>()
                .Parameters[2].InternalValue.SynchronousRead(BRIROTO.BasicObjects.MessagePriority.Normal).ResponseData.Value_Data.Value);
    }

    /// <summary>The panel packages in the shell: the bridge over the engine stand-in, the global data and project organizer services.</summary>
    static IPVcLocalServices StartPanelPackages()
    {
        BridgeProvider provider = new BridgeProvider();
        provider.Local = new PVcBridgeServicesLocal(provider);
        ((IPVcLocalServices)provider.Local).StartBridge();
        ShellHost.Instance.Add(typeof(SPVcBridgeServices), new PVcBridgeServices(provider));
        ShellHost.Instance.Add(typeof(SPVcGlobalDataService), new PVcBridgePackagePackage());
        ShellHost.Instance.Add(typeof(SPVcPrjOrgService), ((IServiceProvider)new PVcPrjOrgPackagePackage()).GetService(typeof(SPVcPrjOrgService)));
        return provider.Local;
    }

    static void Print(TreeNode node, string indent)
    {
        Console.WriteLine(indent + node.Text);
        foreach (TreeNode child in node.Nodes) Print(child, indent + "  ");
    }

    /// <summary>Hands the bridge services their local services, as the bridge package does.</summary>
    class BridgeProvider : IServiceProvider
    {
        public PVcBridgeServicesLocal Local;

        public object GetService(Type serviceType) { return serviceType == typeof(SPVcBridgeServicesLocal) ? Local : null; }
    }
}
