using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.PVcAlarmPackage.VM;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcPrjOrgPackage;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcScreenEditorPackage;
using JALROTIX.PVcTagEditorPackage.VM;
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
        public void NewPanelProjectShownInTheOrganizerListsItsScreensAndOpensItsTagsAndAlarms()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo"))
                key.SetValue("InstallLocation", Path.Combine(Path.GetTempPath(), "pvc-runtime"));
            ShellHost shell = ShellHost.Instance;
            var bridge = BridgeTests.OpenBridge();
            shell.Add(typeof(SPVcBridgeServices), bridge);
            shell.Add(typeof(SPVcGlobalDataService), new JALROTIX.PVcBridgePackage.PVcBridgePackagePackage());
            var tagPackage = new JALROTIX.PVcTagEditorPackage.PVcTagEditorPackagePackage();
            var alarmPackage = new JALROTIX.PVcAlarmPackage.PVcAlarmPackagePackage();
            var prjOrgPackage = new PVcPrjOrgPackagePackage();
            foreach (Package package in new Package[] { new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage(),
                ScreenEditor(), tagPackage, alarmPackage, prjOrgPackage })
                Assert.Equal(0, ((IVsPackage)package).SetSite(shell));
            var organizer = (IPVcPrjOrgService)Package.GetGlobalService(typeof(SPVcPrjOrgService));

            Assert.True(organizer.CreateNewApplication("2711C-T10C"));
            List<ScreenInfo> screens;
            Assert.True(organizer.GetScreenInfoList(out screens));
            Assert.Equal(1, screens.Single().ScreenNum);
            int tagId, alarmId;
            ((IPVcTagManager)bridge).AddExternalTag(new ExternalTag { DataType = 3 }, out tagId);
            ((IPVcAlarmManager)bridge).AddAlarmConfigSpec(out alarmId);

            using (var form = new Form())
            {
                form.Controls.Add((Control)prjOrgPackage.FindToolWindow(typeof(ProjectOrganizerToolWindow), 0, false).Window);
                form.Show();
                TreeView tree = ValidationUITests.Find<TreeView>(form);
                TreeNode application = tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal(new[] { "Settings", "Tags", "Alarms", "Recipes", "Screens" }, application.Nodes.Cast<TreeNode>().Select(n => n.Name));
                Assert.Equal(screens.Single().DisplayName, application.Nodes["Screens"].Nodes.Cast<TreeNode>().Single().Text);

                foreach (string node in new[] { "Tags", "Alarms" })
                    typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(application.Nodes[node], MouseButtons.Left, 2, 0, 0) });
            }
            Assert.Equal(tagId, Listed(tagPackage.FindToolWindow(typeof(JALROTIX.PVcTagEditorPackage.TagEditorToolWindow), 0, false).Window).OfType<VMExtTag>().Single().GetTagId());
            Assert.Equal(alarmId, Listed(alarmPackage.FindToolWindow(typeof(JALROTIX.PVcAlarmPackage.AlarmToolWindow), 0, false).Window).OfType<VMAlarmConfigSpec>().Single().Id);
        }

        [Fact]
        public void ScreenRenameLeftWithEscapeKeepsTheNodesNumberAndName()
        {
            ShellHost shell = ShellHost.Instance;
            shell.Add(typeof(SPVcBridgeServices), BridgeTests.OpenBridge());
            var globalData = new JALROTIX.PVcBridgePackage.PVcBridgePackagePackage();
            shell.Add(typeof(SPVcGlobalDataService), globalData);
            Assert.Equal(0, ((IVsPackage)new PVcPrjOrgPackagePackage()).SetSite(shell));
            using (var form = new Form())
            {
                var organizer = new ProjectOrganizer(null);
                form.Controls.Add(organizer);
                organizer.InitApplicationNode(new ApplicationInfo(new PVcApplication(globalData) { Name = "App", Platform = PlatformList.FindPlatform("2711C-T10C") }));
                organizer.InitScreenNode(new List<ScreenInfo> { new ScreenInfo { Id = 1, ScreenNum = 1, Name = "Main" } });
                form.Show();
                TreeView tree = ValidationUITests.Find<TreeView>(form);
                TreeNode screen = tree.Nodes[0].Nodes["Screens"].Nodes[0];
                tree.SelectedNode = screen;
                screen.BeginEdit();
                // Nothing typed: the edit ends with no label, as Escape ends it.
                screen.EndEdit(false);

                Assert.Equal("1 - Main", screen.Text);
            }
        }

        // The embedded shell saves into the project's folder: a folder that is gone is a failed save.
        [Fact]
        public void SavingIntoAProjectFolderThatIsGoneFails()
        {
            IPVcSecurityManager security;
            IPVcPrjOrgService organizer = EmbeddedOrganizer(out security);
            string gone = Path.Combine(Path.GetTempPath(), "pvc-gone-" + Guid.NewGuid().ToString("N"));
            AnsweringErrorBoxes(() => Assert.False(organizer.SaveApplication(gone)));
        }

        // Closing a changed application whose save (answered Yes) fails keeps it open: the close is refused.
        [Fact]
        public void ClosingAChangedApplicationWhoseSaveFailsKeepsItOpen()
        {
            IPVcSecurityManager security;
            IPVcPrjOrgService organizer = EmbeddedOrganizer(out security);
            organizer.SetPVcShellEnvironment(PVcShellEnvironment.Standalone);
            var applications = (IPVcApplicationManager)security;
            Assert.True(applications.SaveApplication(string.Empty)); // saved once, so the next save packs into its folder, which is unknown
            Assert.True(applications.SetApplicationModified(true));

            AnsweringErrorBoxes(() => Assert.False(organizer.CloseApplication()), DialogResult.Yes);
            Assert.True(organizer.IsApplicationOpen());
        }

        // While an application is open, another file's properties are not read: it is not reported as one that can be opened.
        [Fact]
        public void AnotherFileIsNotReportedOpenableWhileAnApplicationIsOpen()
        {
            IPVcSecurityManager security;
            IPVcPrjOrgService organizer = EmbeddedOrganizer(out security);
            string maxSupportedVersion;
            AnsweringErrorBoxes(() => Assert.False(organizer.CanOpenApplication("Other", Path.GetTempPath(), out maxSupportedVersion)));
        }

        // A file made with the installed major.minor version (here the open application itself) can be opened.
        [Fact]
        public void AFileOfTheInstalledVersionCanBeOpened()
        {
            IPVcSecurityManager security;
            IPVcPrjOrgService organizer = EmbeddedOrganizer(out security);
            ApplicationInfo application;
            Assert.True(organizer.GetCurrentApplicationInfo(out application));
            string maxSupportedVersion;
            AnsweringErrorBoxes(() => Assert.True(organizer.CanOpenApplication(application.Name, application.Path, out maxSupportedVersion)));
        }

        // A catalog change turns a secured application's design security off while it saves, and back on when the save fails.
        [Fact]
        public void ACatalogChangeWhoseSaveFailsTurnsDesignSecurityBackOn()
        {
            IPVcSecurityManager security;
            IPVcPrjOrgService organizer = EmbeddedOrganizer(out security);
            foreach (var property in new Dictionary<string, object> { { "SessionTimeout", 0 }, { "MaskPasswordEntry", false },
                { "PreferNumeric", false }, { "DefaultRights", "" }, { "DesignEnvironmentSecure", true } })
                Assert.True(security.SetSecuritySessionProperty(property.Key, property.Value));
            organizer.SetApplicationSecure(true);
            Assert.True(((IPVcApplicationManager)security).SetApplicationModified(false)); // nothing to save first
            ApplicationInfo application;
            Assert.True(organizer.GetCurrentApplicationInfo(out application));

            // no project folder is known: the save fails
            AnsweringErrorBoxes(() => Assert.False(organizer.ChangePVcCatalog("2711R-T10T_L", string.Empty, application.Name)));
            var session = new SecuritySession();
            Assert.True(security.GetSecuritySession(ref session));
            Assert.True(session.DesignEnvironmentSecure);
        }

        /// <summary>
        /// A new application in the organizer, which then serves the embedded shell (the application is made before:
        /// that shell's settings editor is WPF).
        /// </summary>
        static IPVcPrjOrgService EmbeddedOrganizer(out IPVcSecurityManager bridge)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo"))
                key.SetValue("InstallLocation", Path.Combine(Path.GetTempPath(), "pvc-runtime"));
            ShellHost shell = ShellHost.Instance;
            var services = BridgeTests.OpenBridge();
            bridge = services;
            shell.Add(typeof(SPVcBridgeServices), services);
            shell.Add(typeof(SPVcGlobalDataService), new JALROTIX.PVcBridgePackage.PVcBridgePackagePackage());
            foreach (Package package in new Package[] { new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage(), ScreenEditor(), new PVcPrjOrgPackagePackage() })
                Assert.Equal(0, ((IVsPackage)package).SetSite(shell));
            var organizer = (IPVcPrjOrgService)Package.GetGlobalService(typeof(SPVcPrjOrgService));
            Assert.True(organizer.CreateNewApplication("2711C-T10C"));
            organizer.SetPVcShellEnvironment(PVcShellEnvironment.CCWEmbedded);
            return organizer;
        }

        /// <summary>
        /// A screen editor package. The shell stand-in closes no document, so a screen editor that the organizer opened
        /// in another test stays open, and the organizer shows its screens there: that editor serves the new package,
        /// as it would serve the shell's one package.
        /// </summary>
        static PVcScreenEditorPkgPackage ScreenEditor()
        {
            var package = new PVcScreenEditorPkgPackage();
            IEnumWindowFrames frames;
            ((IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell))).GetDocumentWindowEnum(out frames);
            var frame = new IVsWindowFrame[1];
            uint fetched;
            while (frames.Next(1, frame, out fetched) == 0)
                if (((WindowFrame)frame[0]).DocData is EditorPane)
                    package.SetScreenEditorServiceProvider((EditorPane)((WindowFrame)frame[0]).DocData);
            return package;
        }

        /// <summary>Runs a step with its message boxes answered (OK unless told), then clears the embedded flag that the organizer sets process-wide.</summary>
        static void AnsweringErrorBoxes(Action step, DialogResult reply = DialogResult.OK)
        {
            EventHandler answer = (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    box.DialogResult = reply;
            };
            Application.Idle += answer;
            try
            {
                step();
            }
            finally
            {
                Application.Idle -= answer;
                JALROTIX.CommonLibrary.Designtime.SystemInfo.m_bCCW = false;
            }
        }

        /// <summary>The items that the grids of a tool window's control list.</summary>
        static IEnumerable<object> Listed(IWin32Window window)
        {
            return Descendants((Control)window).OfType<DataGridView>()
                .SelectMany(grid => grid.Rows.Cast<DataGridViewRow>()).Select(row => row.DataBoundItem);
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(Descendants).Prepend(control);
        }
    }
}
