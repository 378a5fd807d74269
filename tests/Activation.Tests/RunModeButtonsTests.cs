using System;
using System.ComponentModel.Design;
using System.IO;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.RunModeDownload;
using SELDALOR.RunModeDownload.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using VsShellHost;
using Xunit;
using ZalveLia.VisualStudio.Util;

namespace Activation.Tests
{
    /// <summary>
    /// The run-mode toolbar and commands behind the refusing licence, with a Micro850 of firmware 8
    /// open, which has the run-mode feature: only the licence keeps them away.
    /// </summary>
    public class RunModeButtonsTests
    {
        public RunModeButtonsTests()
        {
            GC.KeepAlive(ShellHost.Instance); // the shell is there first, as in the workbench
            string folder = Path.Combine(Path.GetTempPath(), "Activation.Tests");
            Directory.CreateDirectory(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            ((DeviceInfo)DeviceInfo.Instance).Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")),
                "Controller", Path.Combine(folder, "Controller.cfg"));
            Assert.True(RmdFacade.IsRmdFeatureExistingInDevice());
        }

        [Fact]
        public void TheRunModeToolbarIsHidden()
        {
            var toolbar = new ShellObject();
            toolbar.Values["Visible"] = true;
            var proffer = new ShellObject();
            proffer.Values["FindCommandBar"] = toolbar.GetTransparentProxy();
            // The shell's global services as the host hands them in: the command bars it proffers.
            VsServiceUtils.GlobalProvider = new ServiceContainer();
            ((ServiceContainer)VsServiceUtils.GlobalProvider).AddService(typeof(EnvDTE.IVsProfferCommands), (c, t) => proffer.GetTransparentProxy());
            try
            {
                RmdFacade.UpdateRmdModeButtonStatus(null);
                Assert.Equal(false, toolbar.Values["Visible"]);
            }
            finally
            {
                VsServiceUtils.GlobalProvider = null;
            }
        }

        [Fact]
        public void TheEnterAcceptAndCancelCommandsAreNotVisible()
        {
            // The shell with the feature matrix package (025) and the run-mode feature the Micro800 package registers;
            // 070's package sited there adds its commands (the command set and ids of its command table).
            ((IVsPackage)new SELDALOR.FeatureMatrix.FeatureMatrixPackage()).SetSite(ShellHost.Instance);
            var features = (SELDALOR.FeatureMatrix.ICcwFeatureMatrixService)Package.GetGlobalService(typeof(SELDALOR.FeatureMatrix.ICcwFeatureMatrixService));
            features.Register(new SELDALOR.Micro800Feature.RmdFeature(DeviceInfo.Instance, new ZalveLia.Acf.Core.Rights.AcfFeatureMatrix()));
            var package = new RunModeDownloadVsxPackage();
            Assert.Equal(0, ((IVsPackage)package).SetSite(ShellHost.Instance));
            var commands = (OleMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
            foreach (int id in new[] { RmdConst.cmdidEnterRmdMode, RmdConst.cmdidAccept, RmdConst.cmdidCancel })
            {
                var command = (OleMenuCommand)commands.FindCommand(new CommandID(new Guid("B02AC670-F446-41f4-9AA9-9E392A8A1A1C"), id));
                Assert.True(command.Visible);
                _ = command.OleStatus; // the shell's status query
                Assert.False(command.Visible);
            }
        }
    }
}
