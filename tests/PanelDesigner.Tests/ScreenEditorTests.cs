using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Services;
using JALROTIX.PVcScreenEditorPackage;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The screen editor package sited in the shell stand-in, its editor made by its registered factory.</summary>
    [Collection("Shell")]
    public class ScreenEditorTests
    {
        [Fact]
        public void ObjectAddedToAScreenIsThereWhenTheSavedApplicationIsReopened()
        {
            // The install location is set before the bridge starts and points into the temp
            // folder.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\AB\MVR\ApplicationConfigInfo"))
                key.SetValue("InstallLocation", Path.Combine(Path.GetTempPath(), "pvc-runtime"));
            var bridge = BridgeTests.StartBridge();

            ScreenDevice screen = OpenStartupScreen(bridge);
            // The rectangle goes at 10, 20; these coordinates are what the reopened screen is
            // checked against.
            Assert.NotNull(screen.CreatePanelDevice(DeviceManager.EnumPanelDeviceType.Rectangle, 10, 20, 0, 0, null, 0, true));
            string name;
            Assert.True(((IPVcApplicationManager)bridge).GetApplicationName(out name));
            // The application is saved under its own name, and the reopen below uses that same
            // name.
            Assert.True(((IPVcApplicationManager)bridge).SaveApplication(Path.Combine(Path.GetTempPath(), name)));

            // A new bridge, so the device found afterwards can only come from the saved
            // application.
            var reopened = BridgeTests.OpenBridge();
            int appId;
            Assert.True(((IPVcApplicationManager)reopened).OpenExistingApplication(name, out appId));
            // Single: the rectangle is the only device the screen should hold.
            PanelDevice device = OpenStartupScreen(reopened).Controls.OfType<PanelDevice>().Single();
            Assert.Equal(10, device.MetaObject.AbsX);
            Assert.Equal(20, device.MetaObject.AbsY);
        }

        /// <summary>Opens the screen editor as the shell opens a document and shows the startup screen.</summary>
        private static ScreenDevice OpenStartupScreen(PVcBridgeServices bridge)
        {
            ShellHost shell = ShellHost.Instance;
            shell.Add(typeof(SPVcBridgeServices), bridge);
            var package = new PVcScreenEditorPkgPackage();
            // Siting the package returns 0 on success, and it puts the editor factory into the UI
            // shell's editor list used below.
            Assert.Equal(0, ((IVsPackage)package).SetSite(shell));
            var uiShell = (UIShell)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsUIShell));
            IVsEditorFactory factory = uiShell.Editors[typeof(EditorFactory).GUID];
            IntPtr view, data;
            string caption;
            Guid cmdUI;
            int flags;
            // A result of 0 means success; the view pointer that comes out is the editor pane.
            Assert.Equal(0, factory.CreateEditorInstance(2, "Screens", null, null, 0, IntPtr.Zero, out view, out data, out caption, out cmdUI, out flags));
            var editor = (EditorPane)Marshal.GetObjectForIUnknown(view);
            // The startup screen appears only once the "Screens" document is loaded.
            Assert.Equal(0, ((IPersistFileFormat)editor).Load("Screens", 0, 0));
            // The screen control is found by searching the editor window's child controls.
            return ValidationUITests.Find<ScreenDevice>((Control)editor.Window);
        }
    }
}
