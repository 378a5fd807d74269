// Plays the designer's part for the panel libraries: "validate" checks tag addresses (048),
// "bridge" creates an application with a screen and a tag through the bridge (074) over the engine
// stand-in and reads them back, "devices" lists the panel devices and their properties (129),
// "editor" opens a device's colour property editor from a property grid in a form, "settings"
// changes a terminal setting through the settings package's view model (068) and reads it back,
// "recipes" creates a recipe with two ingredients through the recipe editor's view models (132),
// "transfer" downloads an application file to the terminal stand-in on 127.0.0.1 (090), "tags"
// adds, renames and deletes tags through the tag editor's view model (045), a duplicate name
// refused, "validation" validates an application with one bad tag address in the validation
// package (128) and lists the results, "screens" opens screen 1 in the screen editor (036), adds
// a rectangle, saves the application and reopens it with the rectangle, "project" creates a
// panel project in the project organizer (032) and lists its screens, "comms" saves a changed
// communication setting (068) and reads it back; all in the shell stand-in
// (stubs/VsShellHost).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.PanelDeviceLibrary;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcBridgePackage.Services;
using JALROTIX.PVcSettingsPackage.VM;
using JALROTIX.PVcRecipePackage.ViewModel;
using JALROTIX.PVcValidationLibrary;
using JALROTIX.PVcValidationLibrary.Enumerations;
using JALROTIX.PVcTagEditorPackage.VM;
using JALROTIX.PVcValidationUIPackage;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Data;
using VsShellHost;

static class Program
{
    /// <summary>
    /// Answers only the local bridge services type. Every other type gets null, and so does that
    /// one until Local is set.
    /// </summary>
    class Provider : IServiceProvider
    {
        public object Local;
        public object GetService(Type t) { return t == typeof(SPVcBridgeServicesLocal) ? Local : null; }
    }

    /// <summary>
    /// Windows Forms dialogs, property editors and the shell's COM objects need a single-threaded
    /// apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        // No argument, or an unknown one, falls through to the usage line and exit code 2.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "validate":
                foreach (string address in new[] { "N7:0", "X9:0" })
                    Console.WriteLine("DF1 SLC 5/05 {0}: {1}", address, ValidationLibrary.ValidateAddress(address, EnumProtocol.DF1, EnumController.SLC_5_05, EnumPVcDataType.INT16, null));
                Console.WriteLine("MODBUS 40001: {0}", ValidationLibrary.ValidateAddress("40001", EnumProtocol.MODBUS, EnumController.MODICON, EnumPVcDataType.INT16, "0,0"));
                return 0;
            case "bridge":
                var provider = new Provider();
                var local = new PVcBridgeServicesLocal(provider);
                // The local services take the provider when they are built, so Local can only be
                // filled in afterwards. It is set before anything else is done with the bridge.
                provider.Local = local;
                // A failed start ends this case with 1 before any application is created.
                if (!((IPVcLocalServices)local).StartBridge())
                    return 1;
                var bridge = new PVcBridgeServices(provider);
                int appId, screenId, tagId, number;
                string name;
                ((IPVcApplicationManager)bridge).CreateNewApplication(out appId);
                ((IPVcScreenManager)bridge).CreateScreen(out screenId);
                ((IPVcScreenManager)bridge).GetScreen(screenId, out name, out number);
                Console.WriteLine("application {0}: screen {1} \"{2}\"", appId, number, name);
                ((IPVcTagManager)bridge).AddExternalTag(new ExternalTag { DataType = 3 }, out tagId);
                ((IPVcTagManager)bridge).SetExternalTagProperty(tagId, "Address", "N7:0");
                List<ExternalTag> tags;
                ((IPVcTagManager)bridge).GetExternalTags(out tags);
                foreach (ExternalTag tag in tags)
                    Console.WriteLine("tag {0} \"{1}\" at {2}", tag.Id, tag.Name, tag.Address);
                ((IPVcLocalServices)local).ShutdownBridge();
                return 0;
            case "settings":
                // as the settings editor does: the engine's runtime settings read, then handed to the view model
                IPVcSettingsManager settings = StartBridge();
                var stored = new JALROTIX.CommonLibrary.Runtime.SettingsManager.ApplicationConfigService();
                // Fills stored with the engine's runtime settings. It is read again after the
                // change to show what the engine then holds.
                settings.GetRuntimeProperties(ref stored);
                // m_Service is set before Initialize hands the view model the settings.
                var runtime = new VMRunTimeSettingService { m_Service = settings };
                runtime.Initialize(stored);
                Console.WriteLine("brightness: {0}, contrast: {1}", runtime.Brightness, runtime.Contrast);
                runtime.Brightness = 60;
                settings.GetRuntimeProperties(ref stored);
                Console.WriteLine("brightness set to 60, read back: {0}", stored.Brightness);
                return 0;
            case "recipes":
                PVcBridgeServices recipeBridge = StartBridge();
                var editor = new RecipeViewModel(recipeBridge, recipeBridge);
                var recipe = new RecipeVM(editor, editor.CreateRecipe());
                recipe.AddIngredient();
                recipe.AddIngredient();
                // A second view model on the same bridge, so the listing comes from the bridge
                // rather than from the editor's own list.
                var reread = new RecipeViewModel(recipeBridge, recipeBridge);
                reread.LoadRuntimeData();
                foreach (RecipeVM read in reread.Recipes)
                {
                    Console.WriteLine("recipe \"{0}\"", read.Name);
                    foreach (IngredientVM ingredient in read.QueryIngredients())
                        Console.WriteLine("    ingredient {0} \"{1}\"", ingredient.Id, ingredient.Name);
                }
                return 0;
            case "transfer":
                string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pvc-transfer");
                System.IO.Directory.CreateDirectory(folder);
                // The folder is fixed, so each run overwrites the same App1.cha.
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "App1.cha"), "{\"ApplicationName\":\"App1\"}");
                using (var terminal = new PVcTerminalSimulator.Terminal())
                {
                    bool ok = new JALROTIX.PVcFileTransferLibrary.PVcFileTransfer().DownloadAppToPVc(terminal.Address, folder, "App1", null);
                    // Waits up to 10 seconds; a null result prints 0 bytes.
                    PVcTerminalSimulator.TerminalApplication app = terminal.WaitForApplication("App1", 10000);
                    Console.WriteLine("download to {0}: {1}; the terminal holds App1: {2} bytes", terminal.Address, ok, app == null ? 0 : app.File.Length);
                }
                return 0;
            case "tags":
                // The tag editor's view model reaches the bridge through the shell's global services.
                ShellHost.Instance.Add(typeof(SPVcBridgeServices), StartBridge());
                var tagEditor = new TagEditorVM();
                tagEditor.InitRuntimeService();
                tagEditor.AddVMExtTag();
                tagEditor.AddVMExtTag();
                // The two tags just added; the indexes assume they are the first two in the list.
                VMExtTag speed = tagEditor.ExternalTags[0], other = tagEditor.ExternalTags[1];
                speed.Name = "Speed";
                // Gives the second tag the name the first already holds. The indexer reads show
                // what each tag ends up with.
                other.Name = "Speed";
                Console.WriteLine("renamed to Speed: \"{0}\" and \"{1}\"", speed["Name"], other["Name"]);
                tagEditor.DeleteVMExtTag(new List<VMExtTag> { speed });
                // A fresh view model, so the tags listed are those the bridge holds after the
                // delete.
                var tagsRead = new TagEditorVM();
                tagsRead.InitRuntimeService();
                foreach (VMExtTag tag in tagsRead.ExternalTags)
                    Console.WriteLine("tag \"{0}\" left after deleting Speed", tag.Name);
                return 0;
            case "comms":
                // The communication editor's metadata (068): the drivers, DH485's schema, its station address changed, saved to the engine stand-in and read back.
                ShellHost.Instance.Add(typeof(SPVcBridgeServices), StartBridge());
                ((IVsPackage)new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage()).SetSite(ShellHost.Instance);
                var drivers = new JALROTIX.PVcSettingsPackage.Communication.CommXmlParser.DriverInfoExtractor();
                drivers.Process();
                drivers.AllDrivers.ForEach(d => Console.WriteLine("driver {0}: {1}", d.Key, d.Description));
                var dh485 = new JALROTIX.PVcSettingsPackage.Communication.CommXmlParser.SchemaParser(JALROTIX.PVcSettingsPackage.Communication.CommXmlParser.EnumCommProtocol.AB_DH485);
                dh485.Process();
                Console.WriteLine("DH485 channel: {0}; models: {1}", string.Join(", ", dh485.CustChannelProperties.ConvertAll(p => p.Name + "=" + p.DefaultValue)), string.Join(", ", dh485.GetValidTypes().ConvertAll(m => m.Value)));
                // Found through the settings package sited above.
                var comms = (JALROTIX.PVcSettingsPackage.ISettingsService)Package.GetGlobalService(typeof(JALROTIX.PVcSettingsPackage.SSettingsService));
                comms.InitializeDefaultComms("allenbradley_dh485");
                // Find returns null when the schema has no StationAddress property, and reading
                // PropPath then throws.
                string station = dh485.CustChannelProperties.Find(p => p.Name == "StationAddress").PropPath;
                // Parsing makes a separate object, so the change only reaches CurCommsconfig once
                // it is serialized back.
                var config = Newtonsoft.Json.Linq.JObject.Parse(JALROTIX.PVcSettingsPackage.Communication.CommsConfigWriter.CurCommsconfig);
                JALROTIX.PVcSettingsPackage.Communication.CommsConfigWriter.SetValueByPropertyPath(station, ref config, 5u);
                JALROTIX.PVcSettingsPackage.Communication.CommsConfigWriter.CurCommsconfig = config.ToString(Newtonsoft.Json.Formatting.None);
                // Arguments are evaluated left to right, so the save has run before the
                // configuration is read back.
                Console.WriteLine("station address 5 saved: {0}, read back: {1}", comms.SaveCommsToRuntime(), JALROTIX.PVcSettingsPackage.Communication.CommsConfigReader.GetCommsConfigFromRuntime());
                Console.WriteLine("StationAddress {0}, CHMIPort {1}", JALROTIX.PVcSettingsPackage.Communication.CommsConfigReader.GetValueByPropertyPath(station, JALROTIX.PVcSettingsPackage.Communication.CommsConfigReader.CurCommsConfig),
                    JALROTIX.PVcSettingsPackage.Communication.CommsConfigReader.GetValueByPropertyName("CHMIPort", JALROTIX.PVcSettingsPackage.Communication.CommsConfigReader.CurCommsConfig));
                return 0;
            case "validation":
                // The settings and validation packages sited in the shell stand-in; one tag has a bad address.
                ShellHost shell = ShellHost.Instance;
                PVcBridgeServices validated = StartBridge();
                // Registered before the settings package is sited and before validation runs.
                shell.Add(typeof(SPVcBridgeServices), validated);
                ((IVsPackage)new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage()).SetSite(shell);
                ((JALROTIX.PVcSettingsPackage.ISettingsService)Package.GetGlobalService(typeof(JALROTIX.PVcSettingsPackage.SSettingsService))).InitializeDefaultComms("df1");
                int badTag;
                ((IPVcTagManager)validated).AddExternalTag(new ExternalTag { DataType = 3 }, out badTag);
                ((IPVcTagManager)validated).SetExternalTagProperty(badTag, "Address", "X9:0");
                var validationPackage = new PVcValidationUIPackagePackage();
                ((IVsPackage)validationPackage).SetSite(shell);
                var validation = (IValidationUIService)Package.GetGlobalService(typeof(SValidationUIService));
                var complete = new System.Threading.ManualResetEvent(false);
                // Subscribed before Validate so that a completion raised during the call isn't
                // missed.
                validation.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.ValidationComplete, (s, e) => complete.Set());
                validation.Validate();
                // Waits at most 10 seconds. The result isn't checked, so after a timeout the grid
                // below may not hold the results yet.
                complete.WaitOne(10000);
                // The results reach the window's grid through its UI thread's message queue.
                Application.DoEvents();
                var results = (Control)validationPackage.FindToolWindow(typeof(ValidationToolWindow), 0, false).Window;
                // The grid's DataSource must be a DataTable with Type, Location, No and
                // Description columns.
                foreach (DataRow row in ((DataTable)Find<DataGridView>(results).DataSource).Rows)
                    Console.WriteLine("{0} | {1} | {2} | {3}", row["Type"], row["Location"], row["No"], row["Description"]);
                return 0;
            case "screens":
                // Plays the installer: the runtime's install folder, where the engine draws the objects.
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo").SetValue("InstallLocation", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pvc-runtime"));
                PVcBridgeServices screensBridge = StartBridge();
                OpenStartupScreen(screensBridge).CreatePanelDevice(DeviceManager.EnumPanelDeviceType.Rectangle, 10, 20, 0, 0, null, 0, true);
                string appName;
                ((IPVcApplicationManager)screensBridge).GetApplicationName(out appName);
                Console.WriteLine("rectangle added to screen 1 of {0}, saved: {1}", appName, ((IPVcApplicationManager)screensBridge).SaveApplication(System.IO.Path.Combine(System.IO.Path.GetTempPath(), appName)));
                // A fresh bridge with no application open, so the rectangle listed below comes
                // from the application saved and opened by name.
                PVcBridgeServices reopened = OpenBridge();
                int reopenedId;
                ((IPVcApplicationManager)reopened).OpenExistingApplication(appName, out reopenedId);
                foreach (Control shown in OpenStartupScreen(reopened).Controls)
                    if (shown is JALROTIX.PVcScreenEditorPackage.PanelDevice)
                    {
                        MetaObject meta = ((JALROTIX.PVcScreenEditorPackage.PanelDevice)shown).MetaObject;
                        Console.WriteLine("reopened: {0} at {1},{2} size {3}x{4}", meta.GetType().Name, meta.AbsX, meta.AbsY, meta.AbsWidth, meta.AbsHeight);
                    }
                return 0;
            case "project":
                // The project organizer (032) with the settings, screen editor, tag editor and alarm
                // packages in the shell stand-in: a new project shown in a form, its tree listed, and
                // its Tags and Alarms nodes opened as a double click opens them.
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo").SetValue("InstallLocation", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pvc-runtime"));
                PVcBridgeServices projectBridge = OpenBridge();
                ShellHost.Instance.Add(typeof(SPVcBridgeServices), projectBridge);
                ShellHost.Instance.Add(typeof(JALROTIX.PVcGlobalDataService.Interfaces.SPVcGlobalDataService), new JALROTIX.PVcBridgePackage.PVcBridgePackagePackage());
                var tagPackage = new JALROTIX.PVcTagEditorPackage.PVcTagEditorPackagePackage();
                var alarmPackage = new JALROTIX.PVcAlarmPackage.PVcAlarmPackagePackage();
                var prjOrgPackage = new JALROTIX.PVcPrjOrgPackage.PVcPrjOrgPackagePackage();
                // All five packages are sited before the organizer service is looked up. The
                // bridge and global data services are added before any of them.
                foreach (Package sited in new Package[] { new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage(),
                    new JALROTIX.PVcScreenEditorPackage.PVcScreenEditorPkgPackage(), tagPackage, alarmPackage, prjOrgPackage })
                    ((IVsPackage)sited).SetSite(ShellHost.Instance);
                var organizer = (JALROTIX.PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService)Package.GetGlobalService(typeof(JALROTIX.PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService));
                Console.WriteLine("new 2711C-T10C project: {0}", organizer.CreateNewApplication("2711C-T10C"));
                int projectTag, projectAlarm;
                ((IPVcTagManager)projectBridge).AddExternalTag(new ExternalTag { DataType = 3 }, out projectTag);
                ((IPVcTagManager)projectBridge).SetExternalTagProperty(projectTag, "Address", "N7:0");
                ((IPVcAlarmManager)projectBridge).AddAlarmConfigSpec(out projectAlarm);
                var organizerForm = new Form { Text = "Project organizer", Width = 300, Height = 500 };
                organizerForm.Controls.Add((Control)prjOrgPackage.FindToolWindow(typeof(JALROTIX.PVcPrjOrgPackage.ProjectOrganizerToolWindow), 0, false).Window);
                organizerForm.Show();
                TreeView tree = Find<TreeView>(organizerForm);
                foreach (TreeNode node in tree.Nodes)
                    Print(node, "");
                // OnNodeMouseDoubleClick is protected, so it is invoked by reflection with a
                // left-button, two-click event, the way a user's double click raises it.
                // Nodes[node] looks up by node name and gives null when the first root has no
                // child of that name.
                foreach (string node in new[] { "Tags", "Alarms" })
                    typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(tree.Nodes[0].Nodes[node], MouseButtons.Left, 2, 0, 0) });
                foreach (Control opened in new[] { (Control)tagPackage.FindToolWindow(typeof(JALROTIX.PVcTagEditorPackage.TagEditorToolWindow), 0, false).Window,
                    (Control)alarmPackage.FindToolWindow(typeof(JALROTIX.PVcAlarmPackage.AlarmToolWindow), 0, false).Window })
                    foreach (DataGridView listing in FindAll<DataGridView>(opened))
                        foreach (DataGridViewRow row in listing.Rows)
                        {
                            // A row bound to neither type prints nothing.
                            var tag = row.DataBoundItem as VMExtTag;
                            var alarm = row.DataBoundItem as JALROTIX.PVcAlarmPackage.VM.VMAlarmConfigSpec;
                            if (tag != null)
                                Console.WriteLine("tag editor lists tag \"{0}\" at {1}", tag.Name, tag.Address);
                            else if (alarm != null)
                                Console.WriteLine("alarm editor lists alarm {0}: trigger \"{1}\", acknowledge {2}", alarm.Id, alarm.TriggerAddress, alarm.AckRequired);
                        }
                return 0;
            case "devices":
                foreach (PanelDeviceInfo info in DeviceManager.PanelDeviceInfo.Values)
                {
                    // Each DesignTimeType needs a constructor that takes one control argument, as
                    // MORectangle's does; otherwise CreateInstance throws.
                    var device = (MetaObject)Activator.CreateInstance(info.DesignTimeType, new UserControl());
                    Console.WriteLine("{0} [{1}] {2}", info.DisplayName, info.Category, info.DeviceName);
                    foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(device))
                        Console.WriteLine("    {0} / {1}", p.Category, p.DisplayName);
                }
                return 0;
            case "editor":
                var rectangle = new MORectangle(new UserControl());
                var form = new Form { Text = "Properties", Width = 400, Height = 500 };
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = rectangle };
                form.Controls.Add(grid);
                // The editor opens only once the form is visible. Closing the form afterwards ends
                // Application.Run.
                form.Shown += (s, e) =>
                {
                    OpenEditor(form, rectangle, "BackColor");
                    form.Close();
                };
                Application.Run(form);
                return 0;
        }
        Console.WriteLine("usage: PanelDesigner validate|bridge|devices|editor|settings|recipes|transfer|tags|validation|screens|project|comms");
        return 2;
    }

    /// <summary>Starts the engine and the bridge services over it, with no application open.</summary>
    static PVcBridgeServices OpenBridge()
    {
        var provider = new Provider();
        var local = new PVcBridgeServicesLocal(provider);
        provider.Local = local;
        ((IPVcLocalServices)local).StartBridge();
        return new PVcBridgeServices(provider);
    }

    /// <summary>
    /// Sites the screen editor package in the shell stand-in, opens its editor as the shell opens a
    /// document (through the registered editor factory) and returns the startup screen it shows.
    /// </summary>
    static JALROTIX.PVcScreenEditorPackage.ScreenDevice OpenStartupScreen(PVcBridgeServices bridge)
    {
        ShellHost.Instance.Add(typeof(SPVcBridgeServices), bridge);
        ((IVsPackage)new JALROTIX.PVcScreenEditorPackage.PVcScreenEditorPkgPackage()).SetSite(ShellHost.Instance);
        var uiShell = (UIShell)Package.GetGlobalService(typeof(SVsUIShell));
        IntPtr view, data;
        string caption;
        Guid cmdUI;
        int flags;
        uiShell.Editors[typeof(JALROTIX.PVcScreenEditorPackage.EditorFactory).GUID].CreateEditorInstance(2, "Screens", null, null, 0, IntPtr.Zero, out view, out data, out caption, out cmdUI, out flags);
        // view holds an IUnknown pointer; GetObjectForIUnknown returns the managed editor pane
        // behind it.
        var editor = (JALROTIX.PVcScreenEditorPackage.EditorPane)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(view);
        ((IPersistFileFormat)editor).Load("Screens", 0, 0);
        // Null when the editor window holds no ScreenDevice.
        return Find<JALROTIX.PVcScreenEditorPackage.ScreenDevice>((Control)editor.Window);
    }

    /// <summary>Starts the engine and the bridge services over it, with a new application open.</summary>
    static PVcBridgeServices StartBridge()
    {
        PVcBridgeServices bridge = OpenBridge();
        int appId;
        ((IPVcApplicationManager)bridge).CreateNewApplication(out appId);
        return bridge;
    }

    /// <summary>
    /// Depth first and lazy: each match is yielded before its own descendants, which are searched
    /// as well.
    /// </summary>
    static IEnumerable<T> FindAll<T>(Control parent) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            if (child is T)
                yield return (T)child;
            foreach (T found in FindAll<T>(child))
                yield return found;
        }
    }

    /// <summary>
    /// Adds four more spaces of indent per tree level.
    /// </summary>
    static void Print(TreeNode node, string indent)
    {
        Console.WriteLine("{0}{1} ({2})", indent, node.Text, node.Name);
        foreach (TreeNode child in node.Nodes)
            Print(child, indent + "    ");
    }

    /// <summary>
    /// Depth first in Controls order. The first match wins, and a matching child comes before its
    /// descendants; null when none is found.
    /// </summary>
    static T Find<T>(Control parent) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            T found = child as T ?? Find<T>(child);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>Opens the grid editor of a property; a timer reports the dialog and closes it.</summary>
    static void OpenEditor(Form owner, object component, string property)
    {
        PropertyDescriptor p = TypeDescriptor.GetProperties(component)[property];
        var editor = (UITypeEditor)p.GetEditor(typeof(UITypeEditor));
        // Started before EditValue, because the dialog the editor opens runs its own message loop
        // on this thread, and this Windows Forms timer still ticks inside it.
        var timer = new Timer { Interval = 1000 };
        timer.Tick += (ts, te) =>
        {
            // Stopped at once so the handler runs only one time.
            timer.Stop();
            // The first open form other than the owner is taken to be the editor's dialog.
            foreach (Form open in Application.OpenForms)
                if (open != owner)
                {
                    Console.WriteLine("{0} editor of {1}: {2} \"{3}\" with {4} controls", editor.GetType().Name, p.DisplayName, open.GetType().Name, open.Text, open.Controls.Count);
                    open.Close();
                    // Closing removes the form from OpenForms, so the loop has to stop before
                    // enumerating any further.
                    break;
                }
        };
        timer.Start();
        editor.EditValue(null, null, p.GetValue(component));
    }
}
