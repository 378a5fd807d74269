using System.Windows.Forms;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;

namespace JALROTIX.PVcSettingsPackage.Security
{
    /// <summary>
    /// Log-in before a secured application opens: the user name and password are checked by the
    /// security manager; the dialog closes with OK only when they are accepted.
    /// </summary>
    public class AuthenticateUserDialog : TwoEntryDialog
    {
        private readonly IPVcSecurityManager m_SecurityManager;
        private readonly int m_AppId;

        public AuthenticateUserDialog(IPVcSecurityManager securityManager, int appId)
            : base(PVcSettingsPkgStrRes.UserAccount, PVcSettingsPkgStrRes.User, false, PVcSettingsPkgStrRes.MaskedPassword)
        {
            m_SecurityManager = securityManager;
            m_AppId = appId;
        }

        protected override bool Accept()
        {
            if (m_SecurityManager.Authenticate(m_AppId, First.Text, Second.Text))
            {
                return true;
            }
            MessageBox.Show(PVcSettingsPkgStrRes.PwdUserNameType, PVcSettingsPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }
}
