using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.ShellInterop;
using VsShellHost;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// The workbench preferences page (051's Tools > Options page, 007's PreferencesCtrl) in a Form: a
    /// preference changed on it is written under the shell's registry root (VSRegistry, through the
    /// VsShellHost stand-in's global provider) and read back by the next page.
    /// </summary>
    [Collection("Shell")]
    public class PreferencesTests
    {
        /// <summary>Plays the shell's local registry: its user settings root under HKCU.</summary>
        private class LocalRegistry : ILocalRegistry4
        {
            public int RegisterClassObject(ref Guid rclsid, out uint pdwCookie) { pdwCookie = 0; return 0; }
            public int RevokeClassObject(uint dwCookie) { return 0; }
            public int RegisterInterface(ref Guid riid) { return 0; }
            public int GetLocalRegistryRootEx(uint dwRegType, out uint pdwRegRootHandle, out string pbstrRoot)
            {
                pdwRegRootHandle = unchecked((uint)__VsLocalRegistryRootHandle.RegHandle_CurrentUser);
                pbstrRoot = @"Software\Fenlevio\ShellPackagesTests";
                return 0;
            }
        }

        /// <summary>
        /// The options page as the shell creates it, less the SDK's DialogPage constructor: that one needs
        /// the shell's own interop assembly, which comes with the shell and is not served.
        /// </summary>
        private static CCWPreferencesDialog Page()
        {
            return (CCWPreferencesDialog)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CCWPreferencesDialog));
        }

        [Fact]
        public void AChangedPreferenceIsSavedAndReadBack()
        {
            ShellHost.Instance.Add(typeof(SLocalRegistry), new LocalRegistry());
            int chosen;
            using (Form form = new Form())
            {
                PreferencesCtrl page = new PreferencesCtrl(Page()) { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                // upload the datalog files to the project: yes (0) or no (1), the other one than shown
                ComboBox upload = (ComboBox)page.Controls.Find("UploadFilesDlCmb", true).Single();
                chosen = 1 - upload.SelectedIndex;
                upload.SelectedIndex = chosen;
            }

            using (Form form = new Form())
            {
                PreferencesCtrl page = new PreferencesCtrl(Page());
                form.Controls.Add(page);
                form.Show();
                Assert.Equal(chosen, ((ComboBox)page.Controls.Find("UploadFilesDlCmb", true).Single()).SelectedIndex);
            }
        }
    }
}
