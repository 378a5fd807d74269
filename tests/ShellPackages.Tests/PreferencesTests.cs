using System;
using System.Linq;
using System.Windows.Forms;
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
            _ = ShellHost.Instance; // the shell, whose registry root (LocalRegistry) the page reads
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
