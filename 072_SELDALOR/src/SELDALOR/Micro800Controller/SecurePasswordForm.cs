using System.Drawing;
using System.Windows.Forms;
using SELDALOR.Micro800.Globalization;
using Authentication = SELDALOR.Micro800.AuthenticationProtocol;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The password prompt of the secure operations: the controller's password (access, change,
    /// clear) and a new password typed twice (set, change).
    /// </summary>
    public class SecurePasswordForm : Form
    {
        private readonly TextBox challengeBox_ = PasswordBox();
        private readonly TextBox newBox_ = PasswordBox();
        private readonly TextBox confirmBox_ = PasswordBox();
        /// <summary>
        /// Stays hidden until MakeWarningVisible is called after a failed attempt.
        /// </summary>
        private readonly Label warning_ = new Label { AutoSize = true, ForeColor = Color.Red, Visible = false };
        private readonly bool asksChallenge_;
        private readonly bool asksChange_;

        /// <summary>The window the prompt is shown over; none when not set.</summary>
        public static IWin32Window OwnerWindow { get; set; }

        /// <summary>
        /// Set asks only for the new password, typed twice. Change asks for the current password
        /// and the new one. Clear, and every other operation, asks only for the current password.
        /// </summary>
        public static SecurePasswordForm CreateSecurePasswordPromptForm(Authentication.Operation operation)
        {
            switch (operation)
            {
                case Authentication.Operation.SetPassword:
                    return new SecurePasswordForm(ControllerStatusRes.SecureOperation_SetPwdName, false, true);
                case Authentication.Operation.ChangePassword:
                    return new SecurePasswordForm(ControllerStatusRes.SecureOperation_ChangePwdName, true, true);
                case Authentication.Operation.ClearPassword:
                    return new SecurePasswordForm(ControllerStatusRes.SecureOperation_ClearPwdName, true, false);
                default:
                    return new SecurePasswordForm(ControllerStatusRes.SecureOperation_AccessDeviceName, true, false);
            }
        }

        /// <summary>
        /// Private, so that every form comes from CreateSecurePasswordPromptForm with a matching
        /// set of fields.
        /// </summary>
        private SecurePasswordForm(string caption, bool asksChallenge, bool asksChange)
        {
            asksChallenge_ = asksChallenge;
            asksChange_ = asksChange;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8), Dock = DockStyle.Fill };
            // The warning spans both columns and comes before the fields.
            table.Controls.Add(warning_);
            table.SetColumnSpan(warning_, 2);
            warning_.Text = ControllerStatusRes.SecureWorkflow_WrongPassword_Error;
            // No resource of the product gives the fields' labels: these are chosen here.
            if (asksChallenge)
                AddRow(table, "Password:", challengeBox_);
            if (asksChange)
            {
                AddRow(table, "New password:", newBox_);
                AddRow(table, "Confirm new password:", confirmBox_);
            }
            // A set DialogResult closes the form with that result. AcceptButton answers Enter and
            // CancelButton answers Esc.
            var ok = new Button { Text = PresentationAndUIRes.ButtonOKCaption, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = PresentationAndUIRes.ButtonCancelCaption, DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(table);
        }

        private static TextBox PasswordBox()
        {
            return new TextBox { UseSystemPasswordChar = true, Width = 200 };
        }

        private static void AddRow(TableLayoutPanel table, string label, TextBox box)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(box);
        }

        /// <summary>Shows that an earlier attempt failed.</summary>
        public void MakeWarningVisible()
        {
            warning_.Visible = true;
        }

        public bool HasValidChallengePassword
        {
            // True whenever the form asks for the password, whatever was typed, including nothing.
            get { return asksChallenge_; }
        }

        public string ValidChallengePassword
        {
            get { return HasValidChallengePassword ? challengeBox_.Text : null; }
        }

        /// <summary>The new password is valid when typed twice the same; an empty one is refused by its reader.</summary>
        public bool HasValidChangePassword
        {
            // The comparison is ordinal, so the case of every character must match.
            get { return asksChange_ && newBox_.Text == confirmBox_.Text; }
        }

        public string ValidChangePassword
        {
            // Null when the two boxes differ or the form does not ask for a new password.
            get { return HasValidChangePassword ? newBox_.Text : null; }
        }
    }
}
