using System;
using System.Windows.Forms;

namespace JALROTIX.PVcSettingsPackage.Security
{
    /// <summary>
    /// Asks for a user's new password twice; OK is accepted only when both entries match.
    /// </summary>
    public class ResetPasswordDialog : Form
    {
        private readonly TextBox m_Password = new TextBox { UseSystemPasswordChar = true, Width = 180 };
        private readonly TextBox m_Confirm = new TextBox { UseSystemPasswordChar = true, Width = 180 };

        public ResetPasswordDialog(string userName)
        {
            Text = PVcSettingsPkgStrRes.PasswordReset + " - " + userName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.Controls.Add(new Label { Text = PVcSettingsPkgStrRes.MaskedPassword, AutoSize = true });
            table.Controls.Add(m_Password);
            table.Controls.Add(new Label { Text = PVcSettingsPkgStrRes.Confirm, AutoSize = true });
            table.Controls.Add(m_Confirm);
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(320, 110);
        }

        /// <summary>The new password; valid once the dialog returned OK.</summary>
        public string Password
        {
            get { return m_Password.Text; }
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (m_Password.Text != m_Confirm.Text)
            {
                MessageBox.Show(PVcSettingsPkgStrRes.PasswordAndConfirmPasswordNotMatch, PVcSettingsPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
