using System;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using VsShellHost;

namespace ControllerPresenters.Tests
{
    // The setup the controller tests share (linked into DeviceEditor.Tests too): a Micro850 configuration.
    internal static class Micro850
    {
        // A new folder for the test's files. The shell stand-in comes first, as in the workbench: it answers for WPF,
        // which doesn't run here (once the SDK has failed to load WPF, Mono doesn't try again).
        public static string NewFolder()
        {
            GC.KeepAlive(ShellHost.Instance);
            GC.KeepAlive(Keeper);
            string folder = Path.Combine(Path.GetTempPath(), "ControllerPresenters.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // The module keeper of the controller's plug-in and expansion modules, which the Micro800 package creates when it
        // loads, before any presenter takes its module manager.
        private static readonly SELDALOR.IOFramework.ModuleKeeper Keeper = new SELDALOR.IOFramework.ModuleKeeper();

        // The bridge manager as the shell registers it, keeping its map files in the folder. It takes the shell's
        // service provider from the DTE it finds when first touched: the workbench's shell always has one.
        public static void KeepMapFiles(string folder)
        {
            if (Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) == null)
                ShellHost.Instance.Add(typeof(EnvDTE.DTE), new Dte());
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
        }

        // The process's one device info, opened on a Micro850 (2080-LC50-24QWB) configuration in the folder.
        public static DeviceInfo OpenConfiguration(string folder)
        {
            KeepMapFiles(folder);
            var info = (DeviceInfo)DeviceInfo.Instance;
            info.Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")), "Controller", Path.Combine(folder, "Controller.cfg"));
            return info;
        }
    }
}
