/*
 * Hosts the security settings page: WPF controls for idle timeout, password masking, keypad type
 * and design-environment security, and a WinForms DataGridView of users and rights placed in
 * WinformPanel. The constructor builds the WinForms controls, gets the security manager service,
 * fills the timeout combo box and subscribes to project organizer save/close events. It then calls
 * InitializeEditor, which loads the session, moves the timeout onto a preset value, refreshes the
 * WPF controls and builds the grid from UserRightsVM. Each WPF handler sends its change to the
 * service first. It updates the cached session only when the service accepts the change; otherwise
 * UpdateUI puts the controls back to the cached values.
 */
using Microsoft.VisualStudio.Shell;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcSettingsPackage.Security;
using JALROTIX.PVcSettingsPackage.Security.DataGridView;
using JALROTIX.PVcSettingsPackage.Security.VM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using WinForm = System.Windows.Forms;
using DGV = System.Windows.Forms.DataGridView;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Interaction logic for SecurityEditorWPF.xaml
    /// </summary>
    public partial class SecurityEditorWPF : System.Windows.Controls.UserControl
    {
        #region Member Variables

        /// <summary>
        /// Width and minimum width in pixels for every rights column, and the minimum width of the
        /// password reset column.
        /// </summary>
        private const int RIGHTS_DEFAULT_COL_WIDTH = 110;

        /// <summary>
        /// Created in InitalizeWinformComponent, which also wires all of its event handlers, and
        /// placed in WinformPanel through tableLayoutPanel2.
        /// </summary>
        private DGV m_UserGridView;
        private Button m_AddRightButton;
        private Button m_DeleteRightButton;
        private Button m_DeleteUsersButton;
        private Button m_AddUserButton;
        private Label m_DefaultUsersMsg;

        /// <summary>
        /// Null when the bridge service does not implement this interface. In that case the editor
        /// shows a default SecuritySession, and every WPF change falls through to UpdateUI, which
        /// reverts it.
        /// </summary>
        private IPVcSecurityManager m_Service;
        /// <summary>
        /// Local copy of the last settings the service accepted. UpdateUI reads it to restore the
        /// controls when the service rejects a change.
        /// </summary>
        private SecuritySession m_SecuritySession;
        /// <summary>
        /// True while code itself sets WPF control values, so the selection and click handlers
        /// ignore the events those assignments raise and write nothing back to the service.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// Preset timeouts in milliseconds, in ascending order. InitializeEditor depends on that
        /// order when it picks the next larger preset.
        /// </summary>
        private List<IdleTimeoutLength> m_IdleTimeoutLengthList;

        /// <summary>
        /// These instances are replaced by new ones in InitalizeWinformComponent before any use.
        /// </summary>
        private WinForm.TableLayoutPanel tableLayoutPanel1 = new WinForm.TableLayoutPanel();
        private WinForm.TableLayoutPanel tableLayoutPanel2 = new WinForm.TableLayoutPanel();
        #endregion

        #region Constructor
        public SecurityEditorWPF()
        {
            // The WinForms controls must exist before InitializeEditor runs at the end of the
            // constructor, because InitializeEditor builds the grid columns on m_UserGridView.
            InitializeComponent();
            InitalizeWinformComponent();
            // Keeps the combo box handler from pushing a value to the service while ItemsSource is
            // assigned below.
            m_Initializing = true;
            m_Service = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(JALROTIX.PVcBridgePackage.Interfaces.SPVcBridgeServices)) as IPVcSecurityManager;
            m_SecuritySession = new SecuritySession();

            m_IdleTimeoutLengthList = new List<IdleTimeoutLength>();
            // Values are minutes × 60 × 1000; for example, 5 min = 300000 ms. A value of 0 means
            // the timeout is disabled.
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Disabled, 0));
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes5, 300000));
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes10, 600000));
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes15, 900000));
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes20, 1200000));
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes25, 1500000));
            m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes30, 1800000));
            // With these paths, SelectedValue is the int millisecond Value of the chosen
            // IdleTimeoutLength, and the combo box shows its Display text.
            m_IdleTimeoutLenCboBox.ItemsSource = m_IdleTimeoutLengthList;
            m_IdleTimeoutLenCboBox.DisplayMemberPath = "Display";
            m_IdleTimeoutLenCboBox.SelectedValuePath = "Value";

            m_Initializing = false;

            var prjOrgService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(JALROTIX.PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService))
                as IPVcPrjOrgService;
            // Subscribes only when the project organizer service is available. Both handlers
            // discard a pending grid cell edit before the application saves or closes.
            if (prjOrgService != null)
            {
                EventHandler<System.EventArgs> appClosedHandler = OnApplicationClosed;
                EventHandler<EventArgs> appSavedHandler = OnApplicationSaved;

                prjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationClosed, appClosedHandler);
                prjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationSaved, appSavedHandler);
            }

            // Runs last because it needs the service, the preset list and the WinForms grid, all
            // set up above.
            InitializeEditor();
        }
        #endregion Constructor

        public void InitializeEditor()
        {
            if (m_Service != null)
            {
                // The service fills the session passed by ref. Without a service, the default
                // SecuritySession from the constructor stays in place.
                m_Service.GetSecuritySession(ref m_SecuritySession);
                // Negative stored timeouts are treated as 0, which is the "Disabled" preset.
                m_SecuritySession.SessionTimeout = (m_SecuritySession.SessionTimeout < 0) ? 0 : m_SecuritySession.SessionTimeout;

                // Example: 420000 ms (7 min) is not a preset, so the first larger value, 600000,
                // is chosen. For 2000000, no preset is larger, so FirstOrDefault returns 0 and the
                // last preset, 1800000, is used. The chosen value is written back so the service
                // and the combo box agree.
                if (!m_IdleTimeoutLengthList.Select(x => x.Value).Contains(m_SecuritySession.SessionTimeout))
                {
                    // If it is not one of the preset values, find the first item that is bigger than this
                    int tempValue = m_IdleTimeoutLengthList.Select(x => x.Value).FirstOrDefault(y => y > m_SecuritySession.SessionTimeout);
                    m_SecuritySession.SessionTimeout = (tempValue == 0) ? m_IdleTimeoutLengthList.Select(x => x.Value).Last() : tempValue;
                    m_Service.SetSecuritySessionProperty("SessionTimeout", m_SecuritySession.SessionTimeout);
                }
            }
            // UpdateUI runs before the grid is built. Only the WPF controls depend on the session
            // values loaded above.
            UpdateUI();
            InitializeUserGridView();
        }


        /// <summary>
        /// Rebuilds every column from scratch. The grid is unbound while columns change, and
        /// binding Users at the end creates rows for the new column set.
        /// </summary>
        private void InitializeUserGridView()
        {
            m_UserGridView.Columns.Clear();
            m_UserGridView.AutoGenerateColumns = false;
            m_UserGridView.AllowUserToDeleteRows = false;
            m_UserGridView.AllowUserToAddRows = false;
            m_UserGridView.DataSource = null;         

            // Reloads the users and the Rights pairs. In each pair, the key is the header text and
            // the value is the bound property name.
            UserRightsVM.Initialize();

            // Column order is fixed: 0 user name, 1 password reset, 2 password modifiable, then
            // the rights. InitUserGridViewRow0, CellClick and CurrentCellDirtyStateChanged all
            // find cells by these indices.
            DataGridViewTextBoxColumn userNameColumn = new DataGridViewTextBoxColumn();
            userNameColumn.HeaderText = PVcSettingsPkgStrRes.User;
            userNameColumn.DataPropertyName = "Name";
            userNameColumn.MaxInputLength = UserRightsVM.USER_NAME_MAXLENGTH;
            userNameColumn.Width = 100;
            userNameColumn.MinimumWidth = 100;
            userNameColumn.Frozen = true;
            userNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            m_UserGridView.Columns.Add(userNameColumn);

            // This column has no DataPropertyName and shows no bound data. Clicks on it are
            // handled by m_UserGridView_CellClick.
            DataGridViewDisableButtonColumn passwordResetColumn = new DataGridViewDisableButtonColumn();
            passwordResetColumn.HeaderText = PVcSettingsPkgStrRes.PasswordReset;
            passwordResetColumn.Width = 155;
            passwordResetColumn.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
            m_UserGridView.Columns.Add(passwordResetColumn); //passwordResetButtonColumn

            DataGridViewDisableCheckBoxColumn passwordModifiableCol = new DataGridViewDisableCheckBoxColumn();
            passwordModifiableCol.HeaderText = PVcSettingsPkgStrRes.PasswordModifiable;
            passwordModifiableCol.DataPropertyName = "PasswordModifiable";
            passwordModifiableCol.Width = 155;
            passwordModifiableCol.MinimumWidth = 140;
            m_UserGridView.Columns.Add(passwordModifiableCol);

            // The DESIGN right gets a fixed, localized header and no tag, so it can't be deleted.
            // Every other right gets an editable header and USER_RIGHT_COL_TAG.
            // InitUserGridViewRow0 treats column index 3 as the design right, which matches only
            // when DESIGN is the first entry in Rights.
            foreach(KeyValuePair<string, string> right in UserRightsVM.Rights)
            {
                if(right.Key == "DESIGN")
                {
                    DataGridViewDisableCheckBoxColumn designRightsCol = new DataGridViewDisableCheckBoxColumn();
                    designRightsCol.HeaderText = PVcSettingsPkgStrRes.DesignRights;
                    designRightsCol.DataPropertyName = right.Value;
                    designRightsCol.Width = RIGHTS_DEFAULT_COL_WIDTH;
                    designRightsCol.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
                    m_UserGridView.Columns.Add(designRightsCol);
                }
                else
                {
                    DataGridViewEditableCheckBoxColumn userRightCol = new DataGridViewEditableCheckBoxColumn();
                    userRightCol.HeaderText = right.Key;
                    userRightCol.DataPropertyName = right.Value;
                    userRightCol.Width = RIGHTS_DEFAULT_COL_WIDTH;
                    userRightCol.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
                    userRightCol.Tag = USER_RIGHT_COL_TAG;
                    m_UserGridView.Columns.Add(userRightCol);
                }
            }

            // Binding creates one row per user. Per-cell locks set earlier would not carry over to
            // these new rows, so row 0 is locked again right after.
            m_UserGridView.DataSource = UserRightsVM.Users;

            InitUserGridViewRow0();
        }

        /// <summary>
        /// Marks a column as a deletable user right. The delete-right handler and SelectionChanged
        /// check for this tag.
        /// </summary>
        readonly string USER_RIGHT_COL_TAG = "UR_TAG";
       
        /// <summary>
        /// Locks row 0, the designer user, in the first four columns. It expects at least one row
        /// and four columns. It is called after every rebinding and on Loaded, because those rows
        /// get fresh cells without these settings.
        /// </summary>
        private void InitUserGridViewRow0()
        {
            // designer is a service, so designer user's name, password reset, password modifiable and rights are not editable

            for (int ii = 0; ii < 4; ++ii)
            {
                // ReadOnly stops editing of the cell. The Enabled flags set below apply only to
                // the custom cell types and change how those cells act.
                m_UserGridView.Rows[0].Cells[ii].ReadOnly = true;
            }

            // The "as" casts leave the cell unchanged if the column at that index is of another
            // cell type.
            DataGridViewDisableButtonCell passwordResetButton = m_UserGridView.Rows[0].Cells[1] as DataGridViewDisableButtonCell;
            if (passwordResetButton != null)
            {
                passwordResetButton.Enabled = false;
            }

            DataGridViewDisableCheckBoxCell passwordModifiableCheckbox = m_UserGridView.Rows[0].Cells[2] as DataGridViewDisableCheckBoxCell;
            if (passwordModifiableCheckbox != null)
            {
                passwordModifiableCheckbox.Enabled = false;
            }

            DataGridViewDisableCheckBoxCell designRightCheckBox = m_UserGridView.Rows[0].Cells[3] as DataGridViewDisableCheckBoxCell;
            if (designRightCheckBox != null)
            {
                designRightCheckBox.Enabled = false;
            }
        }

        /// <summary>
        /// Copies the cached session into the WPF controls. It is also used to undo a control
        /// change that the service rejected; m_Initializing keeps those assignments from being sent
        /// back.
        /// </summary>
        private void UpdateUI()
        {
            m_Initializing = true;
            // Assume Idle Timeout is one of these seven: Disabled, 5 mins, 10 mins, 15 mins, 20 mins, 25 mins, 30 mins
            try
            {
                // A timeout that matches no preset leaves the combo box without a matching item.
                // Any exception from this assignment is ignored so the remaining controls are
                // still updated.
                m_IdleTimeoutLenCboBox.SelectedValue = m_SecuritySession.SessionTimeout;
            }
            catch (Exception)
            {
            }
            
            // Each option is a pair of radio buttons, so the button matching the cached value is
            // the one set to checked.
            if (m_SecuritySession.MaskPasswordEntry)
            {
                m_MaskPwdEntryTrueRdoBtn.IsChecked = true;
            }
            else
            {
                m_MaskPwdEntryFalseRdoBtn.IsChecked = true;
            }
            if (m_SecuritySession.PreferNumeric)
            {
                m_NumKeypadRdoBtn.IsChecked = true;
            }
            else
            {
                m_AlphaNumKeypadRdoBtn.IsChecked = true;
            }
            m_DesignEnvSecureChkBox.IsChecked = m_SecuritySession.DesignEnvironmentSecure;
            m_Initializing = false;
        }

        /// <summary>
        /// The dialog gets the current Users collection. A user is added only when the dialog
        /// returns OK, and the dialog is disposed either way.
        /// </summary>
        private void m_AddUserButton_Click(object sender, System.EventArgs e)
        {
            AddUserDialog dlg = new AddUserDialog(UserRightsVM.Users);
            if (dlg.ShowDialog() == WinForm.DialogResult.OK)
            {
                UserRightsVM.AddUser(dlg.UserName, dlg.Password, dlg.IsPasswordModifiable);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Removes the bound VMUser of every selected row. SelectionChanged disables this button
        /// whenever row 0 is part of the selection.
        /// </summary>
        private void m_DeleteUsersButton_Click(object sender, System.EventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show(PVcSettingsPkgStrRes.ConfirmDeleteUsers, PVcSettingsPkgStrRes.Confirm,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == WinForm.DialogResult.Yes)
            {
                // Rows are selected through their headers; see m_UserGridView_MouseDown, which
                // switches the grid to row selection for this.
                foreach(var row in m_UserGridView.SelectedRows)
                {
                    VMUser user = (VMUser)((DataGridViewRow)row).DataBoundItem;

                    UserRightsVM.RemoveUser(user);
                }
            }
        }

        /// <summary>
        /// AddRight returns false when no right was added. When it succeeds, the grid is unbound,
        /// the tagged column is added and Users is rebound so rows pick up the new property. Then
        /// row 0 is locked again.
        /// </summary>
        private void m_AddRightButton_Click(object sender, System.EventArgs e)
        {
            string userRightHeader, userRightProperty;
            if (UserRightsVM.AddRight(out userRightHeader, out userRightProperty))
            {
                m_UserGridView.DataSource = null;
                DataGridViewEditableCheckBoxColumn userRightCol = new DataGridViewEditableCheckBoxColumn();
                userRightCol.HeaderText = userRightHeader;
                userRightCol.DataPropertyName = userRightProperty;
                userRightCol.Width = RIGHTS_DEFAULT_COL_WIDTH;
                userRightCol.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
                userRightCol.Tag = USER_RIGHT_COL_TAG;
                int userRightCol_Index = m_UserGridView.Columns.Add(userRightCol);
                m_UserGridView.DataSource = UserRightsVM.Users;

                InitUserGridViewRow0();

                // display the column header name in edit mode
                DataGridViewColumn newColumn = m_UserGridView.Columns[userRightCol_Index];
                // Only an EditableDataGridViewColumnHeaderCell can show the header text box. The
                // new column is scrolled into view and its header opens for editing, so the user
                // can name the right at once.
                EditableDataGridViewColumnHeaderCell headerCell = newColumn.HeaderCell as EditableDataGridViewColumnHeaderCell;
                if (headerCell != null)
                {
                    // grid view will "scroll" to the new column
                    m_UserGridView.FirstDisplayedScrollingColumnIndex = userRightCol_Index;
                    headerCell.ShowHeaderTextBox();
                }    
            }
        }

        /// <summary>
        /// Removes only selected columns that carry USER_RIGHT_COL_TAG and that UserRightsVM agrees
        /// to remove, matched by header text. UpdateUserRights then runs once, and only if at least
        /// one column went away.
        /// </summary>
        private void m_DeleteRightButton_Click(object sender, System.EventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show(PVcSettingsPkgStrRes.ConfirmDeleteRights, PVcSettingsPkgStrRes.Confirm,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == WinForm.DialogResult.Yes)
            {
                bool columnRemoved = false;
                foreach(var column in m_UserGridView.SelectedColumns)
                {
                    string str = ((DataGridViewColumn)column).Tag as string;
                    if (str != null && string.Compare(str, USER_RIGHT_COL_TAG) == 0)
                    {
                        if (UserRightsVM.RemoveRight(((DataGridViewColumn)column).HeaderText))
                        {
                            m_UserGridView.Columns.Remove((DataGridViewColumn)column);
                            columnRemoved = true;
                        }
                    }
                }
                if(columnRemoved)
                {
                    UserRightsVM.UpdateUserRights();
                }                
            }
        }

        #region VisualProperties

        /// <summary>
        /// Keeps Add Right enabled while the right count is at most MAX_RIGHTS. Because this
        /// handler and ColumnAdded fire for every column change, including the full rebuild, the
        /// button state is updated each time.
        /// </summary>
        private void m_UserGridView_ColumnRemoved(object sender, WinForm.DataGridViewColumnEventArgs e)
        {
            m_AddRightButton.Enabled = UserRightsVM.Rights.Count <= UserRightsVM.MAX_RIGHTS;
        }

        private void m_UserGridView_ColumnAdded(object sender, WinForm.DataGridViewColumnEventArgs e)
        {
            m_AddRightButton.Enabled = UserRightsVM.Rights.Count <= UserRightsVM.MAX_RIGHTS;
        }

        /// <summary>
        /// A hit index of -1 means a header area. Clicking a row header switches the grid to row
        /// selection, which the delete-users handler reads. Clicking a column header switches it to
        /// column selection, which the delete-right handler reads.
        /// </summary>
        private void m_UserGridView_MouseDown(object sender, WinForm.MouseEventArgs e)
        {
            var hti = m_UserGridView.HitTest(e.X, e.Y);
            if (hti.ColumnIndex == -1 && hti.RowIndex >= 0)
            {
                if (m_UserGridView.SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
                {
                    m_UserGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                }
            }
            else if (hti.RowIndex == -1 && hti.ColumnIndex >= 0)
            {
                if (m_UserGridView.SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
                {
                    m_UserGridView.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
                }
            }
        }

        /// <summary>
        /// Keeps Add User enabled while the row count is at most MAX_USERS. It is checked again
        /// here and in RowsRemoved whenever binding or deletion changes the rows.
        /// </summary>
        private void m_UserGridView_RowsAdded(object sender, WinForm.DataGridViewRowsAddedEventArgs e)
        {
            m_AddUserButton.Enabled = m_UserGridView.Rows.Count <= UserRightsVM.MAX_USERS;
        }

        private void m_UserGridView_RowsRemoved(object sender, WinForm.DataGridViewRowsRemovedEventArgs e)
        {
            m_AddUserButton.Enabled = m_UserGridView.Rows.Count <= UserRightsVM.MAX_USERS;
        }

        /// <summary>
        /// Both enabling branches give the same result. Delete Users is enabled exactly when at
        /// least one row is selected and row 0, the designer, is not among the selected rows.
        /// </summary>
        private void m_UserGridView_SelectionChanged(object sender, EventArgs e)
        {
            // disable delete user button if no user is selected or designer user is selected or all users are selected
            if (m_UserGridView.SelectedRows.Count >= 2 && !m_UserGridView.SelectedRows.Contains(m_UserGridView.Rows[0]))
            {
                m_DeleteUsersButton.Enabled = true;
            }
            else if(m_UserGridView.SelectedRows.Count == 1 && !m_UserGridView.SelectedRows.Contains(m_UserGridView.Rows[0]))
            {
                m_DeleteUsersButton.Enabled = true;
            }
            else
            {
                m_DeleteUsersButton.Enabled = false;
            }

            // disable delete user right button if a column that does not represent a user right is selected
            bool canRemove = false;
            // One selected right-tagged column is enough to enable Delete Right. The delete
            // handler skips any untagged columns in the same selection.
            foreach (var column in m_UserGridView.SelectedColumns)
            {
                string str = ((DataGridViewColumn)column).Tag as string;
                if (str != null && string.Compare(str, USER_RIGHT_COL_TAG) == 0)
                {
                    canRemove = true;
                    break;
                }
            }
            m_DeleteRightButton.Enabled = canRemove;
        }

        /// <summary>
        /// Column 1 is the password reset button. A RowIndex above 0 excludes both the header row
        /// (-1) and the designer row 0. If UserRightsVM does not accept the new password, an error
        /// box is shown.
        /// </summary>
        private void m_UserGridView_CellClick(object sender, WinForm.DataGridViewCellEventArgs e)
        {
            if(e.ColumnIndex == 1 && e.RowIndex > 0)
            {                
                VMUser user = m_UserGridView.Rows[e.RowIndex].DataBoundItem as VMUser;
                if(user != null)
                {
                    ResetPasswordDialog dlg = new ResetPasswordDialog(user.Name);
                    if(dlg.ShowDialog() == WinForm.DialogResult.OK)
                    {
                        if(!UserRightsVM.ResetUserPassword(user.Id, dlg.Password))
                        {
                            System.Windows.Forms.MessageBox.Show(PVcSettingsPkgStrRes.ResetPasswordFailed, PVcSettingsPkgStrRes.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);                            
                        }
                    }
                    dlg.Dispose();
                }
            }
        }

        /// <summary>
        /// Columns after index 1 hold the check boxes (password modifiable and rights). Committing
        /// on the dirty event sends a click to the bound VMUser right away, without waiting for the
        /// user to leave the cell.
        /// </summary>
        private void m_UserGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            var currentCell = m_UserGridView.CurrentCell;
            if(currentCell.ColumnIndex > 1)
            {
                if (m_UserGridView.IsCurrentCellDirty)
                {
                    m_UserGridView.CommitEdit(WinForm.DataGridViewDataErrorContexts.Commit);
                }
            }            
        }

        private void OnApplicationClosed(object sender, EventArgs args)
        {
            CleanupDirtyGridData();
        }

        private void OnApplicationSaved(object sender, EventArgs args)
        {
            CleanupDirtyGridData();
        }

        /// <summary>
        /// Before a save or close, any edit not yet committed is thrown away. CancelEdit restores
        /// the cell's value and EndEdit leaves edit mode, so half-typed text such as a user name is
        /// not saved.
        /// </summary>
        private void CleanupDirtyGridData()
        {
            if (m_UserGridView.IsCurrentCellDirty)
            {
                m_UserGridView.CancelEdit();
                m_UserGridView.EndEdit();
            }
        }

        /// <summary>
        /// The grid's event handlers are wired here, before InitializeEditor binds data. As a
        /// result, ColumnAdded and RowsAdded already update the button states during the first grid
        /// build.
        /// </summary>
        private void InitalizeWinformComponent()
        {
            tableLayoutPanel1 = new WinForm.TableLayoutPanel();
            tableLayoutPanel2 = new WinForm.TableLayoutPanel();
                        
            m_AddUserButton = new Button();
            m_DeleteUsersButton = new Button();
            m_AddRightButton = new Button();
            m_DeleteRightButton = new Button();            
            m_DefaultUsersMsg = new Label();
            m_UserGridView = new WinForm.DataGridView();
                       
            // m_UserGridView
            m_UserGridView.AllowUserToResizeRows = false;
            m_UserGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(m_UserGridView_CellClick);
            m_UserGridView.SelectionChanged += new System.EventHandler(this.m_UserGridView_SelectionChanged);            
            m_UserGridView.MouseDown += new WinForm.MouseEventHandler(this.m_UserGridView_MouseDown);
            m_UserGridView.RowsAdded += new WinForm.DataGridViewRowsAddedEventHandler(this.m_UserGridView_RowsAdded);
            m_UserGridView.RowsRemoved += new WinForm.DataGridViewRowsRemovedEventHandler(this.m_UserGridView_RowsRemoved);
            m_UserGridView.ColumnAdded += new WinForm.DataGridViewColumnEventHandler(this.m_UserGridView_ColumnAdded);
            m_UserGridView.ColumnRemoved += new WinForm.DataGridViewColumnEventHandler(this.m_UserGridView_ColumnRemoved);
            // couldnt use EditMode property since this would break the ReadOnly column for a row
            m_UserGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.m_UserGridView_CurrentCellDirtyStateChanged);
            // m_AddUserButton
            m_AddUserButton.Text = PVcSettingsPkgStrRes.AddUser;           
            // m_DeleteUsersButton
            m_DeleteUsersButton.Text = PVcSettingsPkgStrRes.DeleteUsers;
            // m_AddRightButton
            m_AddRightButton.Text = PVcSettingsPkgStrRes.AddRight;
            // m_DeleteRightButton
            m_DeleteRightButton.Text = PVcSettingsPkgStrRes.DeleteRight;
            // m_DefaultUsersMsg
            m_DefaultUsersMsg.Text = PVcSettingsPkgStrRes.DefaultUsers;
            m_DefaultUsersMsg.AutoSize = true;
            m_DefaultUsersMsg.Margin = new WinForm.Padding(0, 5, 0, 0);
            
            m_AddUserButton.AutoSize = true;
            m_DeleteUsersButton.AutoSize = true;
            m_AddRightButton.AutoSize = true;
            m_DeleteRightButton.AutoSize = true;
            tableLayoutPanel2.Location = new System.Drawing.Point(3, 46);
            tableLayoutPanel1.Height = 35;            
            tableLayoutPanel2.Height = 200;
            m_UserGridView.Height = 175;
            // Add the event handler for the Click event.
            m_AddUserButton.Click += new System.EventHandler(this.m_AddUserButton_Click);
            m_DeleteUsersButton.Click += new System.EventHandler(this.m_DeleteUsersButton_Click);
            m_AddRightButton.Click += new System.EventHandler(this.m_AddRightButton_Click);
            m_DeleteRightButton.Click += new System.EventHandler(this.m_DeleteRightButton_Click);

            // tableLayoutPanel1
            tableLayoutPanel1.Controls.Add(m_AddUserButton, 0, 0);
            tableLayoutPanel1.Controls.Add(m_DeleteUsersButton, 1, 0);
            // Column 2 of the panel is left empty, which separates the user buttons from the right
            // buttons.
            tableLayoutPanel1.Controls.Add(m_AddRightButton, 3, 0);
            tableLayoutPanel1.Controls.Add(m_DeleteRightButton, 4, 0);
            // tableLayoutPanel2
            tableLayoutPanel2.Controls.Add(m_UserGridView);
            tableLayoutPanel2.Controls.Add(m_DefaultUsersMsg);
            // WinformPanel
            WinformPanel.Controls.Add(tableLayoutPanel1);
            WinformPanel.Controls.Add(tableLayoutPanel2);
        }

        #endregion

        #region WPF_Event_Handlers

        /// <summary>
        /// SelectedValue holds the preset's millisecond value. It is cached only after the service
        /// accepts it; otherwise UpdateUI resets the combo box to the cached timeout.
        /// </summary>
        private void m_IdleTimeoutLenCboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!m_Initializing)
            {
                int lenInMilliseconds = (int)m_IdleTimeoutLenCboBox.SelectedValue;
                if (m_Service != null && m_Service.SetSecuritySessionProperty("SessionTimeout", lenInMilliseconds))
                {
                    m_SecuritySession.SessionTimeout = lenInMilliseconds;
                }
                else
                {
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Same pattern as the other option handlers: write to the service, update the cached flag
        /// on success, and otherwise restore every control from the cache.
        /// </summary>
        private void m_MaskPwdEntryTrueRdoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_Initializing)
            {
                if (m_Service != null && m_Service.SetSecuritySessionProperty("MaskPasswordEntry", true))
                {
                    m_SecuritySession.MaskPasswordEntry = true;
                }
                else
                {
                    UpdateUI();
                }
            }
        }

        private void m_AlphaNumKeypadRdoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_Initializing)
            {
                if (m_Service != null && m_Service.SetSecuritySessionProperty("PreferNumeric", false))
                {
                    m_SecuritySession.PreferNumeric = false;
                }
                else
                {
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// When the service accepts the change, the project organizer is also told to secure or
        /// unsecure the application, but only if that service is available.
        /// </summary>
        private void m_DesignEnvSecureChkBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_Initializing)
            {
                bool isDesignEnvSecure = m_DesignEnvSecureChkBox.IsChecked.Value;
                if (m_Service != null && m_Service.SetSecuritySessionProperty("DesignEnvironmentSecure", isDesignEnvSecure))
                {
                    m_SecuritySession.DesignEnvironmentSecure = isDesignEnvSecure;                    
                    var prjOrgService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(JALROTIX.PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService))
                        as IPVcPrjOrgService;
                    if (prjOrgService != null)
                    {
                        prjOrgService.SetApplicationSecure(isDesignEnvSecure);
                    }
                }
                else
                {
                    UpdateUI();
                }
            }
        }

        private void m_MaskPwdEntryFalseRdoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_Initializing)
            {
                if (m_Service != null && m_Service.SetSecuritySessionProperty("MaskPasswordEntry", false))
                {
                    m_SecuritySession.MaskPasswordEntry = false;
                }
                else
                {
                    UpdateUI();
                }
            }
        }

        private void m_NumKeypadRdoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_Initializing)
            {
                if (m_Service != null && m_Service.SetSecuritySessionProperty("PreferNumeric", true))
                {
                    m_SecuritySession.PreferNumeric = true;
                }
                else
                {
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// The host and WinformPanel follow Host_Grid's width. The inner panels are 20 px narrower
        /// and the grid 25 px narrower; for example, at 800 px they are 780 and 775.
        /// </summary>
        private void Host_Grid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            windowsFormsHost1.Width = (int)Host_Grid.ActualWidth;
            WinformPanel.Width = (int)Host_Grid.ActualWidth;
            tableLayoutPanel1.Width = (int)Host_Grid.ActualWidth - 20;
            tableLayoutPanel2.Width = (int)Host_Grid.ActualWidth - 20;
            m_UserGridView.Width = (int)Host_Grid.ActualWidth - 25;
        }
        /// <summary>
        /// Locks row 0 again once the control has loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if(m_UserGridView != null)
            {
                InitUserGridViewRow0();
            }
        }
        #endregion

        /// <summary>
        /// Item type for the timeout combo box. Display is the shown text, and Value is the timeout
        /// in milliseconds, with 0 meaning disabled.
        /// </summary>
        private class IdleTimeoutLength
        {
            public IdleTimeoutLength(string display, int value)
            {
                Display = display;
                Value = value;
            }

            public string Display { get; set; }

            public int Value { get; set; }
        }
    }
}
