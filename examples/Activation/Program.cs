// Plays the part of the shell at start-up for the activation package (119): the activation client is
// initialized, the licence is checked (the licence stand-in refuses it) and the feature matrix falls back to
// the standard edition, whose name the product then shows. Then, with a Micro850 of firmware 8 open (it has
// the run-mode feature), run-mode change (115, its package 070) stays off behind the refused licence.
using System;
using System.ComponentModel.Design;
using System.IO;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.ActivationPkg;
using SELDALOR.RunModeDownload;
using SELDALOR.RunModeDownload.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using VsShellHost;
using ZalveLia.Acf.Core.Rights;
using ZalveLia.VisualStudio.Util;

namespace ActivationExample
{
    internal static class Program
    {
        private static void Main()
        {
            GC.KeepAlive(ShellHost.Instance); // the shell is there first, as in the workbench
            var service = new ActivationService(null);
            object loader;
            string errMsg;
            bool initialized = service.FTAInit(out loader, null, out errMsg);
            Console.WriteLine("FTAInit: {0} {1}", initialized, errMsg);
            if (initialized)
            {
                Console.WriteLine("Personalized: {0}", service.IsPersonalized());
            }

            // As the package does: a failed initialization drops to the standard edition without a licence check.
            bool licensed = loader != null && service.CheckActivation();
            Console.WriteLine("CheckActivation: {0}", loader == null ? "not run" : licensed.ToString());

            var matrix = new AcfFeatureMatrix();
            if (!licensed)
            {
                FeatureMatrix.ChangeLicenseToStandard(matrix);
            }
            var global = matrix.GetGlobalFeatureMatrix();
            var licence = global.GetLocalFeatureMatrix(global.New(new Guid("2851E0AB-0586-44b9-9200-3D41406E1E06")));
            Console.WriteLine("Licence features: {0}, access {1}, developer edition: {2}", licence.Count,
                licence.FeaturePermissionAccess, FeatureMatrix.IsDeveloperEditionInstall);
            Console.WriteLine("Product: {0}", service.GetProductName());
            Activation.FTADispose(loader);

            RunModeChange(matrix);
        }

        private static void RunModeChange(AcfFeatureMatrix matrix)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ActivationExample");
            Directory.CreateDirectory(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            ((DeviceInfo)DeviceInfo.Instance).Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")),
                "Controller", Path.Combine(folder, "Controller.cfg"));
            Console.WriteLine("Micro850 8.1 has the run-mode feature: {0}", RmdFacade.IsRmdFeatureExistingInDevice());
            Console.WriteLine("RmdFacade.IsDeveloperEdition: {0}, IsRmcSupported: {1}", RmdFacade.IsDeveloperEdition(),
                RmdFacade.GetRmdStatusQuerier().IsRmcSupported());

            // The shell's global services as the host hands them in: the command bars it proffers.
            var toolbar = new ShellObject();
            toolbar.Values["Visible"] = true;
            var proffer = new ShellObject();
            proffer.Values["FindCommandBar"] = toolbar.GetTransparentProxy();
            var services = new ServiceContainer();
            services.AddService(typeof(EnvDTE.IVsProfferCommands), (c, t) => proffer.GetTransparentProxy());
            VsServiceUtils.GlobalProvider = services;
            RmdFacade.UpdateRmdModeButtonStatus(null);
            Console.WriteLine("Run-mode buttons visible: {0}", toolbar.Values["Visible"]);
            VsServiceUtils.GlobalProvider = null;

            // The feature matrix package (025) sited in the shell, with the run-mode feature the Micro800 package
            // registers; then 070's package: its Initialize adds its commands, whose status the shell then asks (the
            // command set and ids of the package's command table).
            ((IVsPackage)new SELDALOR.FeatureMatrix.FeatureMatrixPackage()).SetSite(ShellHost.Instance);
            var features = (SELDALOR.FeatureMatrix.ICcwFeatureMatrixService)Package.GetGlobalService(typeof(SELDALOR.FeatureMatrix.ICcwFeatureMatrixService));
            features.Register(new SELDALOR.Micro800Feature.RmdFeature(DeviceInfo.Instance, matrix));
            var package = new RunModeDownloadVsxPackage();
            ((IVsPackage)package).SetSite(ShellHost.Instance);
            var commands = (OleMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
            var commandSet = new Guid("B02AC670-F446-41f4-9AA9-9E392A8A1A1C");
            foreach (int id in new[] { RmdConst.cmdidEnterRmdMode, RmdConst.cmdidAccept, RmdConst.cmdidCancel })
            {
                var command = (OleMenuCommand)commands.FindCommand(new CommandID(commandSet, id));
                _ = command.OleStatus; // the shell's status query
                Console.WriteLine("command 0x{0:X}: visible {1}", id, command.Visible);
            }
        }
    }
}
