// Plays the Micro800 package's part for the I/O framework: with the digital input modules' DLL in
// the module package folder (ModulesToLoad beside the framework's folder) and a Micro850 project,
// it creates the module keeper, finds the IQ16 through the module manager, places it in slot 1,
// opens its editor in a form (saved as a picture when a file is given), sets an off-to-on time and
// lists the device catalog.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace IOFramework
{
    internal static class Modules
    {
        internal static int Run(string picture)
        {
            // BaseDirectory ends in a separator, and without the trim GetDirectoryName would
            // return the bin folder itself. For C:\app\bin\ the packages go to
            // C:\app\ModulesToLoad\IQx.
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string packages = Path.Combine(Path.GetDirectoryName(bin), "ModulesToLoad", "IQx");
            Directory.CreateDirectory(packages);
            // Overwrites, so a rerun with the DLL already in place doesn't throw.
            File.Copy(Path.Combine(bin, "SELDALOR.Expansion.IQx.dll"), Path.Combine(packages, "SELDALOR.Expansion.IQx.dll"), true);

            // A new folder on each run, so map files from an earlier run are never read.
            string folder = Path.Combine(Path.GetTempPath(), "IOFramework." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The bridge manager is registered and given the map folder before DeviceInfo is
            // initialized.
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            var info = (DeviceInfo)DeviceInfo.Instance;
            info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));

            var keeper = new ModuleKeeper();
            Console.WriteLine("Controller {0}, firmware {1}, product version {2}", keeper.GetControllerCatalogName(), keeper.GetControllerFWOSVersion(), keeper.GetCCWVersionInfo());
            // A null module ends the run with 1 before anything is placed in a slot.
            IIOModule module = keeper.IOModuleMgr.GetIOModule(null, 1, 7, 1144, 257);
            Console.WriteLine("Module: {0}", module == null ? "none" : module.CatalogName);
            if (module == null)
            {
                return 1;
            }

            var expansion = info.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);
            expansion.AddExpansionModule(expansion.FormatExpasnionIOConfigData(module, 1));
            byte moduleID = (byte)keeper.GetModuleID(1, ModuleType.EXPANSION_DEVICE);
            UserControl editor = keeper.IOModuleMgr.GetModuleEditorControl(moduleID, new Guid("ED2DD4BF-882D-4ae1-9E64-A1AB3BD7374A"));
            using (var form = new Form { Text = editor.Text, ClientSize = new Size(600, 500) })
            {
                editor.Dock = DockStyle.Fill;
                form.Controls.Add(editor);
                form.Show();
                // Lets the shown form create and paint the editor's controls. Single then needs
                // exactly one control named cbOffToOn0, or it throws.
                Application.DoEvents();
                ((ComboBox)editor.Controls.Find("cbOffToOn0", true).Single()).SelectedIndex = 3;
                // Handles the selection change and repaints before the screen is copied.
                Application.DoEvents();
                if (picture != null)
                {
                    using (var bitmap = new Bitmap(form.Width, form.Height))
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        // Copies the screen pixels under the form, frame included, so anything
                        // covering the form ends up in the picture.
                        graphics.CopyFromScreen(form.Location, Point.Empty, form.Size);
                        bitmap.Save(picture);
                    }
                }
            }

            Console.WriteLine("Slot 1 config data: {0}", BitConverter.ToString(((IOObjectExpansion)expansion.FindModule(1)).DataElement.Data));
            // A null catalog lists nothing.
            foreach (var item in new CCWModuleCatalog().GetCatalogItems() ?? new System.Collections.Generic.List<SELDALOR.CatalogService.IDeviceCatalogItem>())
            {
                Console.WriteLine("Catalog: {0}", item.Name);
            }

            return 0;
        }
    }
}
