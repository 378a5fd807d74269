using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.PVcAlarmPackage.VM;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcPrjOrgPackage;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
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
            // Writing under LocalMachine needs administrator rights. The packages read
            // InstallLocation from this key.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo"))
                key.SetValue("InstallLocation", Path.Combine(Path.GetTempPath(), "pvc-runtime"));
            ShellHost shell = ShellHost.Instance;
            var bridge = BridgeTests.OpenBridge();
            shell.Add(typeof(SPVcBridgeServices), bridge);
            // The global data service is registered before any package is sited.
            shell.Add(typeof(SPVcGlobalDataService), new JALROTIX.PVcBridgePackage.PVcBridgePackagePackage());
            var tagPackage = new JALROTIX.PVcTagEditorPackage.PVcTagEditorPackagePackage();
            var alarmPackage = new JALROTIX.PVcAlarmPackage.PVcAlarmPackagePackage();
            var prjOrgPackage = new PVcPrjOrgPackagePackage();
            foreach (Package package in new Package[] { new JALROTIX.PVcSettingsPackage.PVcSettingsPackagePackage(),
                new JALROTIX.PVcScreenEditorPackage.PVcScreenEditorPkgPackage(), tagPackage, alarmPackage, prjOrgPackage })
                Assert.Equal(0, ((IVsPackage)package).SetSite(shell));
            var organizer = (IPVcPrjOrgService)Package.GetGlobalService(typeof(SPVcPrjOrgService));

            // A new application starts with one screen, numbered 1.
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
                // Showing the form creates the tree's handles, which the double-clicks below need.
                form.Show();
                TreeView tree = ValidationUITests.Find<TreeView>(form);
                TreeNode application = tree.Nodes.Cast<TreeNode>().Single();
                // The application node's children must appear in exactly this order.
                Assert.Equal(new[] { "Settings", "Tags", "Alarms", "Recipes", "Screens" }, application.Nodes.Cast<TreeNode>().Select(n => n.Name));
                Assert.Equal(screens.Single().DisplayName, application.Nodes["Screens"].Nodes.Cast<TreeNode>().Single().Text);

                foreach (string node in new[] { "Tags", "Alarms" })
                    typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(application.Nodes[node], MouseButtons.Left, 2, 0, 0) });
            }
            // The tool windows belong to their packages, so their grids can be read after the form
            // is gone.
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

                // The node keeps its "number - name" text, 1 and Main.
                Assert.Equal("1 - Main", screen.Text);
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
            // Prepend puts each control ahead of its children, so the search includes the window
            // itself and goes depth-first.
            return control.Controls.Cast<Control>().SelectMany(Descendants).Prepend(control);
        }
    }
}
