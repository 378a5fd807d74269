using System.Linq;
using SynchronizationContext = System.Threading.SynchronizationContext;
using System.Windows.Forms;
using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.Micro800Controller;
using Xunit;

namespace ControllerData.Tests
{
    public class PasswordDialogTests
    {
        // Prompts as the access authentication does; the dialog, once open, gets the text typed
        // and its OK button pressed.
        static bool Prompt(SecureDataProvider provider, string typed)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.OfType<SecurePasswordForm>().FirstOrDefault();
                if (dialog == null || !dialog.Visible)
                    return;
                timer.Stop();
                AllControls(dialog).OfType<TextBox>().First().Text = typed;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            provider.Init(0);
            return provider.Prompt();
        }

        static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void ThePasswordDialogRefusesAnEmptyPasswordAndTakesAGivenOne()
        {
            // The dialog installs a WinForms synchronization context on this thread; the tests that follow
            // on it must not post to a context nobody pumps. (It runs here, apart from the pipe tests: once
            // Mono's WinForms runs in a process, the in-process communication server there stops answering.)
            SynchronizationContext context = SynchronizationContext.Current;
            try
            {
                using (var provider = new ChallengeKeySecurePasswordProvider(Operation.ACCESS_AUTHENTICATION))
                {
                    Assert.False(Prompt(provider, ""));
                    Assert.Null(provider.SecureOldPassword);

                    Assert.True(Prompt(provider, "secret"));
                    Assert.Equal(6, provider.SecureOldPassword.Length);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
