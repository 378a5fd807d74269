/*
 * Shows a modal dialog that collects a new user's name, a password typed twice, and whether that
 * password may later be modified. The caller passes in the list of existing users, which is used
 * only to reject duplicate names. Pressing Add, or Enter since Add is the AcceptButton, runs
 * validation. Only when validation passes does the dialog close with DialogResult.OK, and the
 * caller should read UserName, Password and IsPasswordModifiable after that. Cancel or Escape
 * closes it with DialogResult.Cancel through the designer settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using JALROTIX.PVcSettingsPackage.Security.VM;
using JALROTIX.PVcSettingsPackage;

namespace JALROTIX.PVcSettingsPackage.Security
{
    /// <summary>
    /// Provides facility to enter user name and password
    /// </summary>
    public class AddUserDialog : Form
    {
        #region Private Data Members

        /// <summary>
        ///  Container for the dialog components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        ///  Label for user name
        /// </summary>
        private Label label1;

        /// <summary>
        ///  Label for password
        /// </summary>
        private Label label2;

        /// <summary>
        ///  Label for confirm password
        /// </summary>
        private Label label3;

        /// <summary>
        ///  Label for password modification option
        /// </summary>
        private Label label4;

        /// <summary>
        ///  Layout panel holding the input controls
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        ///  Control button to add user
        /// </summary>
        private Button m_AddButton;

        /// <summary>
        ///  Control button for cancel operation
        /// </summary>
        private Button m_CancelButton;

        /// <summary>
        ///  Control Text box to enter confirm password
        /// </summary>
        private TextBox m_ConfirmPasswordText;

        /// <summary>
        ///  Error provider for user name errors
        /// </summary>
        private ErrorProvider m_NameErrProvider;

        /// <summary>
        ///  Control Radio button for No password modification
        /// </summary>
        private RadioButton m_PwdModNoRdo;

        /// <summary>
        ///  Error provider for password errors
        /// </summary>
        private ErrorProvider m_PasswordErrProvider;

        /// <summary>
        ///  Object for VM user
        /// </summary>
        private IList<VMUser> m_User;

        /// <summary>
        ///  Control Text box to enter password text
        /// </summary>
        private TextBox m_PasswordText;

        /// <summary>
        /// Control Radio button for Password modification option
        /// </summary>
        private RadioButton m_PwdModYesRdo;

        /// <summary>
        ///  Control Text box to enter user name text
        /// </summary>
        private TextBox m_UserNameText;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AddUserDialog Class.
        /// </summary>
        /// <param name="user">User list</param>
        public AddUserDialog(IList<VMUser> user)
        {
            // Only the list reference is stored, so IsUserNameExist checks the list's contents as
            // they are at each Add click.
            m_User = user;

            // The text boxes are created inside InitializeComponent, so the MaxLength settings
            // below must come after this call.
            InitializeComponent();

            // Set the maximum characters for texts
            m_UserNameText.MaxLength = UserRightsVM.USER_NAME_MAXLENGTH;
            m_PasswordText.MaxLength = UserRightsVM.USER_PASSWORD_MAXLENGTH;
            // Both password boxes share one limit; a shorter confirmation box would make long
            // passwords impossible to match.
            m_ConfirmPasswordText.MaxLength = UserRightsVM.USER_PASSWORD_MAXLENGTH;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Property to obtain Password
        /// </summary>
        public string Password
        {
            // Returned exactly as typed, with no trimming or case change, unlike UserName.
            get { return m_PasswordText.Text; }
        }

        /// <summary>
        /// Property to obtain user name
        /// </summary>
        public string UserName
        {
            // After a successful Add this is the trimmed, upper-cased name, because ValidateData
            // writes the normalized text back into the box.
            get { return m_UserNameText.Text; }
        }

        /// <summary>
        /// Property to obtain Value for Password modification option
        /// </summary>
        public bool IsPasswordModifiable
        {
            // True unless the No button was chosen; the designer starts the dialog with Yes
            // checked.
            get { return m_PwdModYesRdo.Checked; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Event of Add User button
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguements</param>
        private void m_AddButton_Click(object sender, EventArgs e)
        {
            // On failure the dialog stays open with its error icons showing, so the user can
            // correct the input and press Add again.
            if (ValidateData())
            {
                // ShowDialog returns this value to the caller.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Indicates whether the user name exist already
        /// </summary>
        /// <param name="userName">Name of the user</param>
        /// <returns>true, if name already exist; false otherwith</returns>
        private bool IsUserNameExist(string userName)
        {
            bool result = false;

            for (int index = 0; index < m_User.Count; index++)
            {
                // The third argument ignores case, so a stored name "Admin" blocks a new "ADMIN".
                // Because of this, names already in the list in mixed case still count as
                // duplicates.
                if (String.Compare(m_User[index].Name, userName, true) == 0)
                {
                    result = true;
                    break;
                }
            }

            // Returns false on an empty list, so the first user's name is accepted.
            return result;
        }

        /// <summary>
        /// Validates the user details
        /// </summary>
        /// <returns>true, if user is valid; false otherwith</returns>
        private bool ValidateData()
        {
            bool valid = true;

            // Normalizes the name in place, so "  jsmith " becomes "JSMITH". Input of only spaces
            // becomes empty and fails the blank check below.
            m_UserNameText.Text = m_UserNameText.Text.Trim();
            m_UserNameText.Text = m_UserNameText.Text.ToUpper();

            // Check user name is blank
            if (String.IsNullOrEmpty(m_UserNameText.Text))
            {
                valid = false;
                m_NameErrProvider.SetError(m_UserNameText, PVcSettingsPkgStrRes.UsernameCanNotBeBlank);
            }
            // Check user name is already exist
            else if (IsUserNameExist(m_UserNameText.Text))
            {
                valid = false;
                m_NameErrProvider.SetError(m_UserNameText, PVcSettingsPkgStrRes.UsernameAlreadyExist);
            }
            else
            {
                // Passing null clears any icon left over from an earlier failed attempt.
                m_NameErrProvider.SetError(m_UserNameText, null);
            }

            // Check password and confirm password are same
            if (String.Compare(m_PasswordText.Text, m_ConfirmPasswordText.Text) != 0)
            {
                // The comparison is case-sensitive. Two empty fields count as a match, so an empty
                // password passes this check.
                valid = false;
                m_PasswordErrProvider.SetError(m_ConfirmPasswordText, PVcSettingsPkgStrRes.PasswordAndConfirmPasswordNotMatch);
            }
            else
            {
                m_PasswordErrProvider.SetError(m_ConfirmPasswordText, null);
            }

            // Both the name and the password checks always run, so every problem is flagged in a
            // single click.
            return valid;
        }

        #endregion

        #region windows form designer code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container holds both error providers, so they are disposed here along with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddUserDialog));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_UserNameText = new System.Windows.Forms.TextBox();
            this.m_PasswordText = new System.Windows.Forms.TextBox();
            this.m_ConfirmPasswordText = new System.Windows.Forms.TextBox();
            this.m_PwdModNoRdo = new System.Windows.Forms.RadioButton();
            this.m_AddButton = new System.Windows.Forms.Button();
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.m_NameErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.m_PasswordErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_PwdModYesRdo = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_NameErrProvider)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PasswordErrProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.m_NameErrProvider.SetError(this.label2, resources.GetString("label2.Error"));
            this.m_PasswordErrProvider.SetError(this.label2, resources.GetString("label2.Error1"));
            this.label2.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment1"))));
            this.m_NameErrProvider.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
            this.m_PasswordErrProvider.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding1"))));
            this.label2.Name = "label2";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.m_NameErrProvider.SetError(this.label3, resources.GetString("label3.Error"));
            this.m_PasswordErrProvider.SetError(this.label3, resources.GetString("label3.Error1"));
            this.label3.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment1"))));
            this.m_NameErrProvider.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding"))));
            this.m_PasswordErrProvider.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding1"))));
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.m_NameErrProvider.SetError(this.label4, resources.GetString("label4.Error"));
            this.m_PasswordErrProvider.SetError(this.label4, resources.GetString("label4.Error1"));
            this.label4.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment1"))));
            this.m_NameErrProvider.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding"))));
            this.m_PasswordErrProvider.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding1"))));
            this.label4.Name = "label4";
            // 
            // m_UserNameText
            // 
            this.m_UserNameText.AccessibleDescription = null;
            this.m_UserNameText.AccessibleName = null;
            this.tableLayoutPanel1.SetColumnSpan(this.m_UserNameText, 2);
            resources.ApplyResources(this.m_UserNameText, "m_UserNameText");
            this.m_UserNameText.BackgroundImage = null;
            this.m_PasswordErrProvider.SetError(this.m_UserNameText, resources.GetString("m_UserNameText.Error"));
            this.m_NameErrProvider.SetError(this.m_UserNameText, resources.GetString("m_UserNameText.Error1"));
            this.m_UserNameText.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.m_UserNameText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_UserNameText.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.m_UserNameText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_UserNameText.IconAlignment1"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_UserNameText, ((int)(resources.GetObject("m_UserNameText.IconPadding"))));
            this.m_NameErrProvider.SetIconPadding(this.m_UserNameText, ((int)(resources.GetObject("m_UserNameText.IconPadding1"))));
            this.m_UserNameText.Name = "m_UserNameText";
            // 
            // m_PasswordText
            // 
            this.m_PasswordText.AccessibleDescription = null;
            this.m_PasswordText.AccessibleName = null;
            this.tableLayoutPanel1.SetColumnSpan(this.m_PasswordText, 2);
            resources.ApplyResources(this.m_PasswordText, "m_PasswordText");
            this.m_PasswordText.BackgroundImage = null;
            this.m_PasswordErrProvider.SetError(this.m_PasswordText, resources.GetString("m_PasswordText.Error"));
            this.m_NameErrProvider.SetError(this.m_PasswordText, resources.GetString("m_PasswordText.Error1"));
            this.m_PasswordText.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.m_PasswordText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PasswordText.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.m_PasswordText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PasswordText.IconAlignment1"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_PasswordText, ((int)(resources.GetObject("m_PasswordText.IconPadding"))));
            this.m_NameErrProvider.SetIconPadding(this.m_PasswordText, ((int)(resources.GetObject("m_PasswordText.IconPadding1"))));
            this.m_PasswordText.Name = "m_PasswordText";
            this.m_PasswordText.UseSystemPasswordChar = true;
            // 
            // m_ConfirmPasswordText
            // 
            this.m_ConfirmPasswordText.AccessibleDescription = null;
            this.m_ConfirmPasswordText.AccessibleName = null;
            this.tableLayoutPanel1.SetColumnSpan(this.m_ConfirmPasswordText, 2);
            resources.ApplyResources(this.m_ConfirmPasswordText, "m_ConfirmPasswordText");
            this.m_ConfirmPasswordText.BackgroundImage = null;
            this.m_PasswordErrProvider.SetError(this.m_ConfirmPasswordText, resources.GetString("m_ConfirmPasswordText.Error"));
            this.m_NameErrProvider.SetError(this.m_ConfirmPasswordText, resources.GetString("m_ConfirmPasswordText.Error1"));
            this.m_ConfirmPasswordText.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.m_ConfirmPasswordText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_ConfirmPasswordText.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.m_ConfirmPasswordText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_ConfirmPasswordText.IconAlignment1"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_ConfirmPasswordText, ((int)(resources.GetObject("m_ConfirmPasswordText.IconPadding"))));
            this.m_NameErrProvider.SetIconPadding(this.m_ConfirmPasswordText, ((int)(resources.GetObject("m_ConfirmPasswordText.IconPadding1"))));
            this.m_ConfirmPasswordText.Name = "m_ConfirmPasswordText";
            this.m_ConfirmPasswordText.UseSystemPasswordChar = true;
            // 
            // m_PwdModNoRdo
            // 
            this.m_PwdModNoRdo.AccessibleDescription = null;
            this.m_PwdModNoRdo.AccessibleName = null;
            resources.ApplyResources(this.m_PwdModNoRdo, "m_PwdModNoRdo");
            this.m_PwdModNoRdo.BackgroundImage = null;
            this.m_NameErrProvider.SetError(this.m_PwdModNoRdo, resources.GetString("m_PwdModNoRdo.Error"));
            this.m_PasswordErrProvider.SetError(this.m_PwdModNoRdo, resources.GetString("m_PwdModNoRdo.Error1"));
            this.m_PwdModNoRdo.Font = null;
            this.m_NameErrProvider.SetIconAlignment(this.m_PwdModNoRdo, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PwdModNoRdo.IconAlignment"))));
            this.m_PasswordErrProvider.SetIconAlignment(this.m_PwdModNoRdo, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PwdModNoRdo.IconAlignment1"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_PwdModNoRdo, ((int)(resources.GetObject("m_PwdModNoRdo.IconPadding"))));
            this.m_NameErrProvider.SetIconPadding(this.m_PwdModNoRdo, ((int)(resources.GetObject("m_PwdModNoRdo.IconPadding1"))));
            this.m_PwdModNoRdo.Name = "m_PwdModNoRdo";
            this.m_PwdModNoRdo.UseVisualStyleBackColor = true;
            // 
            // m_AddButton
            // 
            this.m_AddButton.AccessibleDescription = null;
            this.m_AddButton.AccessibleName = null;
            resources.ApplyResources(this.m_AddButton, "m_AddButton");
            this.m_AddButton.BackgroundImage = null;
            this.m_PasswordErrProvider.SetError(this.m_AddButton, resources.GetString("m_AddButton.Error"));
            this.m_NameErrProvider.SetError(this.m_AddButton, resources.GetString("m_AddButton.Error1"));
            this.m_AddButton.Font = null;
            this.m_NameErrProvider.SetIconAlignment(this.m_AddButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_AddButton.IconAlignment"))));
            this.m_PasswordErrProvider.SetIconAlignment(this.m_AddButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_AddButton.IconAlignment1"))));
            this.m_NameErrProvider.SetIconPadding(this.m_AddButton, ((int)(resources.GetObject("m_AddButton.IconPadding"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_AddButton, ((int)(resources.GetObject("m_AddButton.IconPadding1"))));
            this.m_AddButton.Name = "m_AddButton";
            this.m_AddButton.UseVisualStyleBackColor = true;
            this.m_AddButton.Click += new System.EventHandler(this.m_AddButton_Click);
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.AccessibleDescription = null;
            this.m_CancelButton.AccessibleName = null;
            resources.ApplyResources(this.m_CancelButton, "m_CancelButton");
            this.m_CancelButton.BackgroundImage = null;
            this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_PasswordErrProvider.SetError(this.m_CancelButton, resources.GetString("m_CancelButton.Error"));
            this.m_NameErrProvider.SetError(this.m_CancelButton, resources.GetString("m_CancelButton.Error1"));
            this.m_CancelButton.Font = null;
            this.m_NameErrProvider.SetIconAlignment(this.m_CancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_CancelButton.IconAlignment"))));
            this.m_PasswordErrProvider.SetIconAlignment(this.m_CancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_CancelButton.IconAlignment1"))));
            this.m_NameErrProvider.SetIconPadding(this.m_CancelButton, ((int)(resources.GetObject("m_CancelButton.IconPadding"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_CancelButton, ((int)(resources.GetObject("m_CancelButton.IconPadding1"))));
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.UseVisualStyleBackColor = true;
            // 
            // m_NameErrProvider
            // 
            this.m_NameErrProvider.ContainerControl = this;
            resources.ApplyResources(this.m_NameErrProvider, "m_NameErrProvider");
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AccessibleDescription = null;
            this.tableLayoutPanel1.AccessibleName = null;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackgroundImage = null;
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label3, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.m_PwdModNoRdo, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.m_UserNameText, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_PasswordText, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_ConfirmPasswordText, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.label4, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.m_PwdModYesRdo, 2, 3);
            this.m_NameErrProvider.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error"));
            this.m_PasswordErrProvider.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error1"));
            this.tableLayoutPanel1.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment1"))));
            this.m_PasswordErrProvider.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding"))));
            this.m_NameErrProvider.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding1"))));
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.m_NameErrProvider.SetError(this.label1, resources.GetString("label1.Error"));
            this.m_PasswordErrProvider.SetError(this.label1, resources.GetString("label1.Error1"));
            this.label1.Font = null;
            this.m_PasswordErrProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.m_NameErrProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment1"))));
            this.m_NameErrProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.m_PasswordErrProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding1"))));
            this.label1.Name = "label1";
            // 
            // m_PasswordErrProvider
            // 
            this.m_PasswordErrProvider.ContainerControl = this;
            resources.ApplyResources(this.m_PasswordErrProvider, "m_PasswordErrProvider");
            // 
            // m_PwdModYesRdo
            // 
            this.m_PwdModYesRdo.AccessibleDescription = null;
            this.m_PwdModYesRdo.AccessibleName = null;
            resources.ApplyResources(this.m_PwdModYesRdo, "m_PwdModYesRdo");
            this.m_PwdModYesRdo.BackgroundImage = null;
            this.m_PwdModYesRdo.Checked = true;
            this.m_NameErrProvider.SetError(this.m_PwdModYesRdo, resources.GetString("m_PwdModYesRdo.Error"));
            this.m_PasswordErrProvider.SetError(this.m_PwdModYesRdo, resources.GetString("m_PwdModYesRdo.Error1"));
            this.m_PwdModYesRdo.Font = null;
            this.m_NameErrProvider.SetIconAlignment(this.m_PwdModYesRdo, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PwdModYesRdo.IconAlignment"))));
            this.m_PasswordErrProvider.SetIconAlignment(this.m_PwdModYesRdo, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PwdModYesRdo.IconAlignment1"))));
            this.m_PasswordErrProvider.SetIconPadding(this.m_PwdModYesRdo, ((int)(resources.GetObject("m_PwdModYesRdo.IconPadding"))));
            this.m_NameErrProvider.SetIconPadding(this.m_PwdModYesRdo, ((int)(resources.GetObject("m_PwdModYesRdo.IconPadding1"))));
            this.m_PwdModYesRdo.Name = "m_PwdModYesRdo";
            this.m_PwdModYesRdo.TabStop = true;
            this.m_PwdModYesRdo.UseVisualStyleBackColor = true;
            // 
            // AddUserDialog
            // 
            this.AcceptButton = this.m_AddButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.m_CancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_CancelButton);
            this.Controls.Add(this.m_AddButton);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddUserDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.m_NameErrProvider)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PasswordErrProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
