using System.Windows.Forms;

namespace JALROTIX.PVcSettingsPackage.Security
{
    /// <summary>
    /// A dialog of two labelled entries (the second a password) with OK and Cancel; OK closes it only when Accept
    /// takes the entries.
    /// </summary>
    public abstract class TwoEntryDialog : Form
    {
        protected readonly TextBox First = new TextBox { Width = 180 };
        protected readonly TextBox Second = new TextBox { UseSystemPasswordChar = true, Width = 180 };

        protected TwoEntryDialog(string title, string firstLabel, bool firstIsPassword, string secondLabel)
        {
            Text = title;
            First.UseSystemPasswordChar = firstIsPassword;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.Controls.Add(new Label { Text = firstLabel, AutoSize = true });
            table.Controls.Add(First);
            table.Controls.Add(new Label { Text = secondLabel, AutoSize = true });
            table.Controls.Add(Second);
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => { if (Accept()) DialogResult = DialogResult.OK; };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(320, 110);
        }

        /// <summary>Whether OK takes the entries; when not, the dialog says why and stays open.</summary>
        protected abstract bool Accept();
    }

    /// <summary>
    /// Asks for a user's new password twice; OK is accepted only when both entries match.
    /// </summary>
    public class ResetPasswordDialog : TwoEntryDialog
    {
        public ResetPasswordDialog(string userName)
            : base(PVcSettingsPkgStrRes.PasswordReset + " - " + userName, PVcSettingsPkgStrRes.MaskedPassword, true, PVcSettingsPkgStrRes.Confirm)
        {
        }

        /// <summary>The new password; valid once the dialog returned OK.</summary>
        public string Password
        {
            get { return First.Text; }
        }

        protected override bool Accept()
        {
            if (First.Text != Second.Text)
            {
                MessageBox.Show(PVcSettingsPkgStrRes.PasswordAndConfirmPasswordNotMatch, PVcSettingsPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
    }
}
