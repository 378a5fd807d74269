using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The project organizer with the editor packages, all sited in the shell stand-in.</summary>
    [Collection("Shell")]
    public class ProjectOrganizerTests
    {
        [Fact]
        public void NewPanelProjectOpensWithItsStartupScreenListed()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo"))
                key.SetValue("InstallLocation", Path.Combine(Path.GetTempPath(), "pvc-runtime"));
            ShellHost shell = ShellHost.Instance;
            var bridge = BridgeTests.OpenBridge();
            shell.Add(typeof(SPVcBridgeServices), bridge);
            shell.Add(typeof(SPVcGlobalDataService), new JALROTIX.PVcBridgePackage.PVcBridgePackagePackage());
            foreach (Package package in new Package[] { new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage(),
                new JALROTIX.PVcScreenEditorPackage.PVcScreenEditorPkgPackage(), new JALROTIX.PVcPrjOrgPackage.PVcPrjOrgPackagePackage() })
                Assert.Equal(0, ((IVsPackage)package).SetSite(shell));
            var organizer = (IPVcPrjOrgService)Package.GetGlobalService(typeof(SPVcPrjOrgService));

            Assert.True(organizer.CreateNewApplication("2711C-T10C"));
            List<ScreenInfo> screens;
            Assert.True(organizer.GetScreenInfoList(out screens));
            Assert.Equal(1, screens.Single().ScreenNum);
            Assert.True(organizer.IsApplicationOpen());
        }
    }
}
