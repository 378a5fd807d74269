using System.Linq;
using System.Windows.Forms;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor;
using BRIROTO.StdDrive.DPI.Parameters;
using Xunit;

namespace DpiScreens.Tests
{
    // J140: the editor of a parameter linked to another: the link is removed and a value written;
    // a value past the parameter's maximum is refused.
    public class DpiParameterEditorTests
    {
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ALinkedParameterIsUnlinkedAndSetAndAValuePastItsMaximumIsRefused()
        {
            var drive = SimulatedDpi.Drive;
            drive.Parameters[3].Link = 2;
            var parameters = SimulatedDpi.Node.PrimaryModule.Data_GetValue<IDpiParameterClass>();
            var decel = parameters.Parameters[3];
            Assert.True(decel.Link.SynchronousRead(BRIROTO.BasicObjects.MessagePriority.Normal).ResultInfo.IsSuccess);
            using (var form = new DpiParameterEditorForm(decel, null))
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal("2", Find<TextBox>(form, "textBoxLink").Text);
                Find<TextBox>(form, "textBoxLink").Text = "0";
                // the value tab, as the user goes to it once the link is gone
                var tabs = Find<TabControl>(form, "tabControlHost");
                tabs.SelectedTab = Find<TabPage>(form, "tabPageValue");
                // the editor hooks its value events in OnLoad, once Mono has shown the tab
                for (int i = 0; i < 10; i++) Application.DoEvents();
                var value = Find<TextBox>(form, "textBoxScaledValue");
                var ok = Find<Button>(form, "buttonOK");
                value.Text = "700.0"; // the maximum is 600.0
                Application.DoEvents();
                Assert.False(ok.Enabled);
                value.Text = "25.0";
                Application.DoEvents();
                Assert.True(ok.Enabled);
                ok.PerformClick();
            }
            Assert.Equal(0, drive.Parameters[3].Link);
            Assert.Equal(250, drive.Parameters[3].Value);
        }
    }
}
