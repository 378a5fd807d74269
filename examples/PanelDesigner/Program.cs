// Plays the designer's part for the panel libraries: "validate" checks tag addresses (048),
// "bridge" creates an application with a screen and a tag through the bridge (074) over the engine
// stand-in and reads them back, "devices" lists the panel devices and their properties (129),
// "editor" opens a device's colour property editor from a property grid in a form, "settings"
// changes a terminal setting through the settings package's view model (068) and reads it back,
// "recipes" creates a recipe with two ingredients through the recipe editor's view models (132),
// "transfer" downloads an application file to the terminal stand-in on 127.0.0.1 (090).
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

static class Program
{
    class Provider : IServiceProvider
    {
        public object Local;
        public object GetService(Type t) { return t == typeof(SPVcBridgeServicesLocal) ? Local : null; }
    }

    [STAThread]
    static int Main(string[] args)
    {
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
                provider.Local = local;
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
                IPVcSettingsManager settings = StartBridge();
                var runtime = new VMRunTimeSettingService { m_Service = settings };
                Console.WriteLine("brightness: {0}", runtime.Brightness);
                runtime.Brightness = 60;
                var stored = new JALROTIX.CommonLibrary.Runtime.SettingsManager.ApplicationConfigService();
                settings.GetRuntimeProperties(ref stored);
                Console.WriteLine("brightness set to 60, read back: {0}", stored.Brightness);
                return 0;
            case "recipes":
                PVcBridgeServices recipeBridge = StartBridge();
                var editor = new RecipeViewModel(recipeBridge, recipeBridge);
                var recipe = new RecipeVM(editor, editor.CreateRecipe());
                recipe.AddIngredient();
                recipe.AddIngredient();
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
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "App1.cha"), "{\"ApplicationName\":\"App1\"}");
                using (var terminal = new PVcTerminalSimulator.Terminal())
                {
                    bool ok = new JALROTIX.PVcFileTransferLibrary.PVcFileTransfer().DownloadAppToPVc(terminal.Address, folder, "App1", null);
                    PVcTerminalSimulator.TerminalApplication app = terminal.WaitForApplication("App1", 10000);
                    Console.WriteLine("download to {0}: {1}; the terminal holds App1: {2} bytes", terminal.Address, ok, app == null ? 0 : app.File.Length);
                }
                return 0;
            case "devices":
                foreach (PanelDeviceInfo info in DeviceManager.PanelDeviceInfo.Values)
                {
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
                form.Shown += (s, e) =>
                {
                    OpenEditor(form, rectangle, "BackColor");
                    form.Close();
                };
                Application.Run(form);
                return 0;
        }
        Console.WriteLine("usage: PanelDesigner validate|bridge|devices|editor|settings|recipes|transfer");
        return 2;
    }

    /// <summary>Starts the engine and the bridge services over it, with a new application open.</summary>
    static PVcBridgeServices StartBridge()
    {
        var provider = new Provider();
        var local = new PVcBridgeServicesLocal(provider);
        provider.Local = local;
        ((IPVcLocalServices)local).StartBridge();
        var bridge = new PVcBridgeServices(provider);
        int appId;
        ((IPVcApplicationManager)bridge).CreateNewApplication(out appId);
        return bridge;
    }

    /// <summary>Opens the grid editor of a property; a timer reports the dialog and closes it.</summary>
    static void OpenEditor(Form owner, object component, string property)
    {
        PropertyDescriptor p = TypeDescriptor.GetProperties(component)[property];
        var editor = (UITypeEditor)p.GetEditor(typeof(UITypeEditor));
        var timer = new Timer { Interval = 1000 };
        timer.Tick += (ts, te) =>
        {
            timer.Stop();
            foreach (Form open in Application.OpenForms)
                if (open != owner)
                {
                    Console.WriteLine("{0} editor of {1}: {2} \"{3}\" with {4} controls", editor.GetType().Name, p.DisplayName, open.GetType().Name, open.Text, open.Controls.Count);
                    open.Close();
                    break;
                }
        };
        timer.Start();
        editor.EditValue(null, null, p.GetValue(component));
    }
}
