using System;
using System.Windows.Forms;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;

namespace JALROTIX.PVcSettingsPackage.Security
{
    /// <summary>
    /// Log-in before a secured application opens: the user name and password are checked by the
    /// security manager; the dialog closes with OK only when they are accepted.
    /// </summary>
    public class AuthenticateUserDialog : Form
    {
        private readonly IPVcSecurityManager m_SecurityManager;
        private readonly int m_AppId;
        private readonly TextBox m_UserName = new TextBox { Width = 180 };
        private readonly TextBox m_Password = new TextBox { UseSystemPasswordChar = true, Width = 180 };

        public AuthenticateUserDialog(IPVcSecurityManager securityManager, int appId)
        {
            m_SecurityManager = securityManager;
            m_AppId = appId;
            Text = PVcSettingsPkgStrRes.UserAccount;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.Controls.Add(new Label { Text = PVcSettingsPkgStrRes.User, AutoSize = true });
            table.Controls.Add(m_UserName);
            table.Controls.Add(new Label { Text = PVcSettingsPkgStrRes.MaskedPassword, AutoSize = true });
            table.Controls.Add(m_Password);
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

        private void OnOk(object sender, EventArgs e)
        {
            if (m_SecurityManager.Authenticate(m_AppId, m_UserName.Text, m_Password.Text))
            {
                DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show(PVcSettingsPkgStrRes.PwdUserNameType, PVcSettingsPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
