using System;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using VsShellHost;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.ZalveLia5.DeviceManagement;

namespace ControllerPresenters.Tests
{
    // The setup the controller tests share (linked into DeviceEditor.Tests too): a Micro850 configuration, and the
    // controller project open in the shell.
    internal static class Micro850
    {
        // A new folder for the test's files. The shell stand-in comes first, as in the workbench: it answers for WPF,
        // which doesn't run here (once the SDK has failed to load WPF, Mono doesn't try again).
        public static string NewFolder()
        {
            GC.KeepAlive(ShellHost.Instance);
            string folder = Path.Combine(Path.GetTempPath(), "ControllerPresenters.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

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

        // The controller project open in the shell's solution, with the DTE the bridge manager hands on; gives the
        // resource of the project's Micro850 configuration.
        public static Isa5Resource OpenProject(AcfCamProject project, string folder)
        {
            var resource = project.Add(new Isa5Configuration("Micro850", new Isa5Target("2080-LC50-24QWB"))).Add(new Isa5Resource("RES"));
            var solution = new AcfSolution(Path.Combine(folder, "Controller.sln"));
            solution.Projects.Add(new AcfProject(project));
            ShellHost.Instance.Add(typeof(IAcfSolution), solution);
            var dte = new Dte();
            ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
            KeepMapFiles(folder);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.ApplicationObject, dte);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.Micro800CamLibraryType, project.GetType());
            return resource;
        }
    }
}
