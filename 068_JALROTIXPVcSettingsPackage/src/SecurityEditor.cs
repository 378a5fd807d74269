using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JALROTIX.PVcSettingsPackage.Security.VM;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcSettingsPackage.Security.DataGridView;
using JALROTIX.PVcSettingsPackage.Security;

namespace JALROTIX.PVcSettingsPackage
{
	public class SecurityEditor : System.Windows.Forms.UserControl
	{
		private const int RIGHTS_DEFAULT_COL_WIDTH = 90;
		private readonly string USER_RIGHT_COL_TAG = "UR_TAG";

		private IPVcSecurityManager m_Service = null;
		private bool m_Initializing;
		private SecuritySession m_SecuritySession;

		private class IdleTimeoutLength
		{
			public IdleTimeoutLength(string display, int value)
			{
				this.Display = display;
				this.Value = value;
			}

			public string Display { get; set; }
			public int Value { get; set; }
		}
		private List<IdleTimeoutLength> m_IdleTimeoutLengthList;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel m_MainPanel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DataGridView m_UserGridView;
		private System.Windows.Forms.Button m_AddRightButton;
		private System.Windows.Forms.Button m_DeleteRightButton;
		private System.Windows.Forms.Button m_DeleteUsersButton;
		private System.Windows.Forms.Button m_AddUserButton;
		private System.Windows.Forms.GroupBox AppSecurityGrpBox;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton m_NumKeypadRdoBtn;
		private System.Windows.Forms.RadioButton m_AlphaNumKeypadRdoBtn;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton m_MaskPwdEntryFalseRdoBtn;
		private System.Windows.Forms.RadioButton m_MaskPwdEntryTrueRdoBtn;
		private System.Windows.Forms.CheckBox m_DesignEnvSecureChkBox;
		private System.Windows.Forms.ComboBox m_IdleTimeoutLenCboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;

		public SecurityEditor()
		{
			m_Initializing = true;
			InitializeComponent();

			m_Service = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
				typeof(SPVcBridgeServices)) as IPVcSecurityManager;
			m_SecuritySession = new SecuritySession();

			m_IdleTimeoutLengthList = new List<IdleTimeoutLength>();
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Disabled, 0));
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes5, 5 * 60 * 1000));
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes10, 10 * 60 * 1000));
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes15, 15 * 60 * 1000));
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes20, 20 * 60 * 1000));
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes25, 25 * 60 * 1000));
			m_IdleTimeoutLengthList.Add(new IdleTimeoutLength(PVcSettingsPkgStrRes.Minutes30, 30 * 60 * 1000));

			m_IdleTimeoutLenCboBox.DataSource = m_IdleTimeoutLengthList;
			m_IdleTimeoutLenCboBox.DisplayMember = "Display";
			m_IdleTimeoutLenCboBox.ValueMember = "Value";
			m_IdleTimeoutLenCboBox.SelectedIndexChanged += new EventHandler(m_IdleTimeoutLenCboBox_SelectedIndexChanged);
			m_MaskPwdEntryTrueRdoBtn.CheckedChanged += new EventHandler(m_MaskPwdEntryTrueRdoBtn_CheckedChanged);
			m_NumKeypadRdoBtn.CheckedChanged += new EventHandler(m_NumKeypadRdoBtn_CheckedChanged);
			m_DesignEnvSecureChkBox.CheckedChanged += new EventHandler(m_DesignEnvSecureChkBox_CheckedChanged);
			m_Initializing = false;

			m_UserGridView.AllowUserToResizeRows = false;
			m_UserGridView.CellClick += new DataGridViewCellEventHandler(m_UserGridView_CellClick);
			m_UserGridView.SelectionChanged += new EventHandler(m_UserGridView_SelectionChanged);
			m_UserGridView.MouseDown += new MouseEventHandler(m_UserGridView_MouseDown);
			m_UserGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(m_UserGridView_RowsAdded);
			m_UserGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(m_UserGridView_RowsRemoved);
			m_UserGridView.ColumnAdded += new DataGridViewColumnEventHandler(m_UserGridView_ColumnAdded);
			m_UserGridView.ColumnRemoved += new DataGridViewColumnEventHandler(m_UserGridView_ColumnRemoved);
			m_UserGridView.CurrentCellDirtyStateChanged += new EventHandler(m_UserGridView_CurrentCellDirtyStateChanged);

			// Subscribe to Events
			JALROTIX.PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService po_PrjOrgService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
				typeof(SPVcPrjOrgService)) as JALROTIX.PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;

			if (po_PrjOrgService != null)
			{
				EventHandler<EventArgs> AppClosedHandler = new EventHandler<EventArgs>(OnApplicationClosed);
				EventHandler<EventArgs> AppSavedHandler = new EventHandler<EventArgs>(OnApplicationSaved);

				po_PrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationClosedEvent, AppClosedHandler);
				po_PrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationSavedEvent, AppSavedHandler);
			}
	
		}

		private void OnApplicationClosed(object sender, EventArgs args)
		{
			this.CleanupDirtyGridData();
		}

		private void OnApplicationSaved(object sender, EventArgs args)
		{
			this.CleanupDirtyGridData();
		}

		private void CleanupDirtyGridData()
		{
            // Check IsCurrentCellDirty in the grid, because this is EXPENSIVE.
            // DO NOT TOUCH the grid otherwise if we don't need to!
            if (m_UserGridView.IsCurrentCellDirty == true)
            {
                m_UserGridView.CancelEdit();
                m_UserGridView.EndEdit();
            }
		}

		public void InitializeEditor()
		{
			if (m_Service != null)
			{
				m_Service.GetSecuritySession(ref m_SecuritySession);

				m_SecuritySession.SessionTimeout = m_SecuritySession.SessionTimeout < 0 ? 0 : m_SecuritySession.SessionTimeout;
				if (!m_IdleTimeoutLengthList.Select(x => x.Value).Contains(m_SecuritySession.SessionTimeout))
				{
					int timeout = m_IdleTimeoutLengthList.Select(x => x.Value).FirstOrDefault(y => y > m_SecuritySession.SessionTimeout);
					m_SecuritySession.SessionTimeout = timeout == 0 ? m_IdleTimeoutLengthList.Select(x => x.Value).Last() : timeout;
					m_Service.SetSecuritySessionProperty("SessionTimeout", m_SecuritySession.SessionTimeout);
				}
			}

			this.UpdateUI();
			this.InitializeUserGridView();
		}

		private void InitializeUserGridView()
		{
			m_UserGridView.Columns.Clear();
			
			m_UserGridView.AutoGenerateColumns = false;
			m_UserGridView.AllowUserToDeleteRows = false;
			m_UserGridView.AllowUserToAddRows = false;
			m_UserGridView.DataSource = null; // clear to use new user rights

			UserRightsVM.Initialize();

			DataGridViewTextBoxColumn userNameCol = new DataGridViewTextBoxColumn();
			userNameCol.HeaderText = PVcSettingsPkgStrRes.User;
			userNameCol.DataPropertyName = "Name";
			userNameCol.MaxInputLength = UserRightsVM.USER_NAME_MAXLENGTH;
			userNameCol.Width = 100;
			userNameCol.MinimumWidth = 100;
			userNameCol.Frozen = true;
			userNameCol.SortMode = DataGridViewColumnSortMode.NotSortable;
			m_UserGridView.Columns.Add(userNameCol);

			DataGridViewDisableButtonColumn resetPwdCol = new DataGridViewDisableButtonColumn();
			resetPwdCol.HeaderText = PVcSettingsPkgStrRes.PasswordReset;
			resetPwdCol.Width = 110;
			resetPwdCol.MinimumWidth = 110;
			m_UserGridView.Columns.Add(resetPwdCol);

			DataGridViewDisableCheckBoxColumn changePwdCol = new DataGridViewDisableCheckBoxColumn();
			changePwdCol.HeaderText = PVcSettingsPkgStrRes.PasswordModifiable;
			changePwdCol.DataPropertyName = "PasswordModifiable";
			changePwdCol.Width = 140;
			changePwdCol.MinimumWidth = 140;
			m_UserGridView.Columns.Add(changePwdCol);

			foreach (KeyValuePair<string, string> right in UserRightsVM.Rights)
			{
				if (right.Key == "DESIGN")
				{
					DataGridViewDisableCheckBoxColumn designRightCol = new DataGridViewDisableCheckBoxColumn();
					designRightCol.HeaderText = PVcSettingsPkgStrRes.DesignRights;
					designRightCol.DataPropertyName = right.Value;
					designRightCol.Width = RIGHTS_DEFAULT_COL_WIDTH;
					designRightCol.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
					m_UserGridView.Columns.Add(designRightCol);
				}
				else
				{
					DataGridViewEditableCheckBoxColumn col = new DataGridViewEditableCheckBoxColumn();
					col.HeaderText = right.Key;
					col.DataPropertyName = right.Value;
					col.Width = RIGHTS_DEFAULT_COL_WIDTH;
					col.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
					col.Tag = USER_RIGHT_COL_TAG;
					m_UserGridView.Columns.Add(col);
				}
			}
			m_UserGridView.DataSource = UserRightsVM.Users;
			InitUserGridViewRow0();
		}

		private void InitUserGridViewRow0()
		{
			// do not allow Admin deletion, any cell strings modifications
			for (int i = 0; i < 4; i++)
			{
				m_UserGridView.Rows[0].Cells[i].ReadOnly = true;
			}

			// do not allow Admin password reset control
			DataGridViewDisableButtonCell resetBtn = m_UserGridView.Rows[0].Cells[1] as DataGridViewDisableButtonCell;
			if (resetBtn != null)
			{
				resetBtn.Enabled = false;
			}

			// do not allow Admin password modification
			DataGridViewDisableCheckBoxCell pwdChkBox = m_UserGridView.Rows[0].Cells[2] as DataGridViewDisableCheckBoxCell;
			if (pwdChkBox != null)
			{
				pwdChkBox.Enabled = false;
			}

			// do not allow Admin design rights modification
			DataGridViewDisableCheckBoxCell designChkBox = m_UserGridView.Rows[0].Cells[3] as DataGridViewDisableCheckBoxCell;
			if (designChkBox != null)
			{
				designChkBox.Enabled = false;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			InitUserGridViewRow0();
			base.OnLoad(e);
		}

		private void UpdateUI()
		{
			m_Initializing = true;

			try
			{
				m_IdleTimeoutLenCboBox.SelectedValue = m_SecuritySession.SessionTimeout;
			}
			catch (Exception)
			{
			}

			if (m_SecuritySession.MaskPasswordEntry)
			{
				m_MaskPwdEntryTrueRdoBtn.Checked = true;
			}
			else
			{
				m_MaskPwdEntryFalseRdoBtn.Checked = true;
			}

			if (m_SecuritySession.PreferNumeric)
			{
				m_NumKeypadRdoBtn.Checked = true;
			}
			else
			{
				m_AlphaNumKeypadRdoBtn.Checked = true;
			}

			m_DesignEnvSecureChkBox.Checked = m_SecuritySession.DesignEnvironmentSecure;

			m_Initializing = false;
		}

		private void m_IdleTimeoutLenCboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_Initializing)
				return;

			int currSel = (int)m_IdleTimeoutLenCboBox.SelectedValue;
			if (m_Service != null && m_Service.SetSecuritySessionProperty("SessionTimeout", currSel))
			{
				m_SecuritySession.SessionTimeout = currSel;
			}
			else
			{
				UpdateUI();
			}
		}

		private void m_MaskPwdEntryTrueRdoBtn_CheckedChanged(object sender, EventArgs e)
		{
			if (m_Initializing)
				return;

			bool mask = m_MaskPwdEntryTrueRdoBtn.Checked;
			if (m_Service != null && m_Service.SetSecuritySessionProperty("MaskPasswordEntry", mask))
			{
				m_SecuritySession.MaskPasswordEntry = mask;
			}
			else
			{
				UpdateUI();
			}
		}

		private void m_NumKeypadRdoBtn_CheckedChanged(object sender, EventArgs e)
		{
			if (m_Initializing)
				return;

			bool pref = m_NumKeypadRdoBtn.Checked;
			if (m_Service != null && m_Service.SetSecuritySessionProperty("PreferNumeric", pref))
			{
				m_SecuritySession.PreferNumeric = pref;
			}
			else
			{
				UpdateUI();
			}
		}

		private void m_DesignEnvSecureChkBox_CheckedChanged(object sender, EventArgs e)
		{
			if (m_Initializing)
				return;

			bool designSecure = m_DesignEnvSecureChkBox.Checked;

			if (m_Service != null && m_Service.SetSecuritySessionProperty("DesignEnvironmentSecure", designSecure))
			{
				m_SecuritySession.DesignEnvironmentSecure = designSecure;

                // Update Security Information Provider
                IPVcPrjOrgService po_PrjOrgService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

                if (po_PrjOrgService != null)
                {
                    po_PrjOrgService.SetApplicationSecure(designSecure);
                }
			}
			else
			{
				UpdateUI();
			}
		}

		private void m_AddUserButton_Click(object sender, EventArgs e)
		{
			AddUserDialog addUserDialog = new AddUserDialog(UserRightsVM.Users);
			if (addUserDialog.ShowDialog() == DialogResult.OK)
			{
				UserRightsVM.AddUser(addUserDialog.UserName, addUserDialog.Password, addUserDialog.IsPasswordModifiable);
			}
			addUserDialog.Dispose();
		}

		private void m_DeleteUsersButton_Click(object sender, EventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show(PVcSettingsPkgStrRes.ConfirmDeleteUsers, PVcSettingsPkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				foreach (DataGridViewRow row in m_UserGridView.SelectedRows)
				{
					VMUser user = (VMUser)row.DataBoundItem;
					UserRightsVM.RemoveUser(user);
				}
			}
		}

		private void m_AddRightButton_Click(object sender, EventArgs e)
		{
			string header;
			string binding;
			if (UserRightsVM.AddRight(out header, out binding))
			{
				// add right as a DataGridViewColumn
				m_UserGridView.DataSource = null;

				DataGridViewEditableCheckBoxColumn col = new DataGridViewEditableCheckBoxColumn();
				col.HeaderText = header;
				col.DataPropertyName = binding;
				col.Width = RIGHTS_DEFAULT_COL_WIDTH;
				col.MinimumWidth = RIGHTS_DEFAULT_COL_WIDTH;
				col.Tag = USER_RIGHT_COL_TAG;
				int colId = m_UserGridView.Columns.Add(col);
				m_UserGridView.DataSource = UserRightsVM.Users;
				InitUserGridViewRow0();

				EditableDataGridViewColumnHeaderCell headerCell = m_UserGridView.Columns[colId].HeaderCell as EditableDataGridViewColumnHeaderCell;
				if (headerCell != null)
				{
					m_UserGridView.FirstDisplayedScrollingColumnIndex = colId; // Must set before ShowHeaderTextBox()
																			   // New column might be added at index outside the control. Try to increase the width of Setting control.
					headerCell.ShowHeaderTextBox();
				}
			}
		}

		private void m_DeleteRightButton_Click(object sender, EventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show(PVcSettingsPkgStrRes.ConfirmDeleteRights, PVcSettingsPkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				bool rightsDeleted = false;
				foreach (DataGridViewColumn col in m_UserGridView.SelectedColumns)
				{
					string tag = col.Tag as string;
					if (tag != null && string.Compare(tag, USER_RIGHT_COL_TAG) == 0
						&& UserRightsVM.RemoveRight(col.HeaderText))
					{
						m_UserGridView.Columns.Remove(col);
						rightsDeleted = true;
					}
				}

				if (rightsDeleted)
				{
					//force update to avoid checked missing checkbox when deleting the last column....
					UserRightsVM.UpdateUserRights();
				}
			}
		}

		private void m_UserGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
		{
			m_AddRightButton.Enabled = UserRightsVM.Rights.Count <= UserRightsVM.MAX_RIGHTS;
		}

		private void m_UserGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			m_AddRightButton.Enabled = UserRightsVM.Rights.Count <= UserRightsVM.MAX_RIGHTS;
		}

		// Switches between row and column selection when a row or column header is clicked
		private void m_UserGridView_MouseDown(object sender, MouseEventArgs e)
		{
			System.Windows.Forms.DataGridView.HitTestInfo info = m_UserGridView.HitTest(e.X, e.Y);
			if (info.ColumnIndex == -1 && info.RowIndex >= 0) // if mouse down on one of the rows
			{
				if (m_UserGridView.SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
				{
					m_UserGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
				}
			}
			else if (info.RowIndex == -1 && info.ColumnIndex >= 0) // if mouse down on one of the columns
			{
				if (m_UserGridView.SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
				{
					m_UserGridView.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
				}
			}
		}

		private void m_UserGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			m_AddUserButton.Enabled = m_UserGridView.Rows.Count <= UserRightsVM.MAX_USERS;
		}

		private void m_UserGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			m_AddUserButton.Enabled = m_UserGridView.Rows.Count <= UserRightsVM.MAX_USERS;
		}

		private void m_UserGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (m_UserGridView.SelectedRows.Count >= 2
				&& !m_UserGridView.SelectedRows.Contains(m_UserGridView.Rows[0]))
			{
				m_DeleteUsersButton.Enabled = true;
			}
			else if (m_UserGridView.SelectedRows.Count == 1
				&& !m_UserGridView.SelectedRows.Contains(m_UserGridView.Rows[0]))
			{
				m_DeleteUsersButton.Enabled = true;
			}
			else
			{
				m_DeleteUsersButton.Enabled = false;
			}

			bool rowContainsUserRight = false;
			foreach (DataGridViewColumn col in m_UserGridView.SelectedColumns)
			{
				string tag = col.Tag as string;
				if (tag != null && string.Compare(tag, USER_RIGHT_COL_TAG) == 0)
				{
					// right (check box) column is selected.
					rowContainsUserRight = true;
					break;
				}
			}
			m_DeleteRightButton.Enabled = rowContainsUserRight;
		}

		void m_UserGridView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 1 && e.RowIndex > 0) // Do not allowed to change admin password
			{
				VMUser user = m_UserGridView.Rows[e.RowIndex].DataBoundItem as VMUser;
				if (user != null)
				{
					ResetPasswordDialog dialog = new ResetPasswordDialog(user.Name);
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						// ResetPassword
						if (!UserRightsVM.ResetUserPassword(user.Id, dialog.Password))
						{
							System.Windows.Forms.MessageBox.Show(PVcSettingsPkgStrRes.ResetPasswordFailed, PVcSettingsPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					dialog.Dispose();
				}
			}
		}

		//Workaround to allow using single click to activate checkbox
		private void m_UserGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			DataGridViewCell dvc = m_UserGridView.CurrentCell;
			if ((dvc.ColumnIndex > 1) && m_UserGridView.IsCurrentCellDirty)
			{
				m_UserGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurityEditor));
			this.m_MainPanel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.m_AddUserButton = new System.Windows.Forms.Button();
			this.m_DeleteUsersButton = new System.Windows.Forms.Button();
			this.m_AddRightButton = new System.Windows.Forms.Button();
			this.m_DeleteRightButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.m_UserGridView = new System.Windows.Forms.DataGridView();
			this.AppSecurityGrpBox = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.m_IdleTimeoutLenCboBox = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.m_AlphaNumKeypadRdoBtn = new System.Windows.Forms.RadioButton();
			this.m_NumKeypadRdoBtn = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.m_MaskPwdEntryTrueRdoBtn = new System.Windows.Forms.RadioButton();
			this.m_MaskPwdEntryFalseRdoBtn = new System.Windows.Forms.RadioButton();
			this.m_DesignEnvSecureChkBox = new System.Windows.Forms.CheckBox();
			this.m_MainPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_UserGridView)).BeginInit();
			this.AppSecurityGrpBox.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_MainPanel
			// 
			this.m_MainPanel.AccessibleDescription = null;
			this.m_MainPanel.AccessibleName = null;
			resources.ApplyResources(this.m_MainPanel, "m_MainPanel");
			this.m_MainPanel.BackgroundImage = null;
			this.m_MainPanel.Controls.Add(this.tableLayoutPanel1);
			this.m_MainPanel.Controls.Add(this.label2);
			this.m_MainPanel.Controls.Add(this.m_UserGridView);
			this.m_MainPanel.Controls.Add(this.AppSecurityGrpBox);
			this.m_MainPanel.Font = null;
			this.m_MainPanel.Name = "m_MainPanel";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AccessibleDescription = null;
			this.tableLayoutPanel1.AccessibleName = null;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.BackgroundImage = null;
			this.tableLayoutPanel1.Controls.Add(this.m_AddUserButton, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_DeleteUsersButton, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_AddRightButton, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_DeleteRightButton, 4, 0);
			this.tableLayoutPanel1.Font = null;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// m_AddUserButton
			// 
			this.m_AddUserButton.AccessibleDescription = null;
			this.m_AddUserButton.AccessibleName = null;
			resources.ApplyResources(this.m_AddUserButton, "m_AddUserButton");
			this.m_AddUserButton.BackgroundImage = null;
			this.m_AddUserButton.Font = null;
			this.m_AddUserButton.Name = "m_AddUserButton";
			this.m_AddUserButton.UseVisualStyleBackColor = true;
			this.m_AddUserButton.Click += new System.EventHandler(this.m_AddUserButton_Click);
			// 
			// m_DeleteUsersButton
			// 
			this.m_DeleteUsersButton.AccessibleDescription = null;
			this.m_DeleteUsersButton.AccessibleName = null;
			resources.ApplyResources(this.m_DeleteUsersButton, "m_DeleteUsersButton");
			this.m_DeleteUsersButton.BackgroundImage = null;
			this.m_DeleteUsersButton.Font = null;
			this.m_DeleteUsersButton.Name = "m_DeleteUsersButton";
			this.m_DeleteUsersButton.UseVisualStyleBackColor = true;
			this.m_DeleteUsersButton.Click += new System.EventHandler(this.m_DeleteUsersButton_Click);
			// 
			// m_AddRightButton
			// 
			this.m_AddRightButton.AccessibleDescription = null;
			this.m_AddRightButton.AccessibleName = null;
			resources.ApplyResources(this.m_AddRightButton, "m_AddRightButton");
			this.m_AddRightButton.BackgroundImage = null;
			this.m_AddRightButton.Font = null;
			this.m_AddRightButton.Name = "m_AddRightButton";
			this.m_AddRightButton.UseVisualStyleBackColor = true;
			this.m_AddRightButton.Click += new System.EventHandler(this.m_AddRightButton_Click);
			// 
			// m_DeleteRightButton
			// 
			this.m_DeleteRightButton.AccessibleDescription = null;
			this.m_DeleteRightButton.AccessibleName = null;
			resources.ApplyResources(this.m_DeleteRightButton, "m_DeleteRightButton");
			this.m_DeleteRightButton.BackgroundImage = null;
			this.m_DeleteRightButton.Font = null;
			this.m_DeleteRightButton.Name = "m_DeleteRightButton";
			this.m_DeleteRightButton.UseVisualStyleBackColor = true;
			this.m_DeleteRightButton.Click += new System.EventHandler(this.m_DeleteRightButton_Click);
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			// 
			// m_UserGridView
			// 
			this.m_UserGridView.AccessibleDescription = null;
			this.m_UserGridView.AccessibleName = null;
			resources.ApplyResources(this.m_UserGridView, "m_UserGridView");
			this.m_UserGridView.BackgroundImage = null;
			this.m_UserGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.m_UserGridView.Font = null;
			this.m_UserGridView.Name = "m_UserGridView";
			this.m_UserGridView.RowTemplate.Height = 24;
			// 
			// AppSecurityGrpBox
			// 
			this.AppSecurityGrpBox.AccessibleDescription = null;
			this.AppSecurityGrpBox.AccessibleName = null;
			resources.ApplyResources(this.AppSecurityGrpBox, "AppSecurityGrpBox");
			this.AppSecurityGrpBox.BackgroundImage = null;
			this.AppSecurityGrpBox.Controls.Add(this.tableLayoutPanel2);
			this.AppSecurityGrpBox.Controls.Add(this.groupBox2);
			this.AppSecurityGrpBox.Controls.Add(this.groupBox1);
			this.AppSecurityGrpBox.Controls.Add(this.m_DesignEnvSecureChkBox);
			this.AppSecurityGrpBox.Font = null;
			this.AppSecurityGrpBox.Name = "AppSecurityGrpBox";
			this.AppSecurityGrpBox.TabStop = false;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AccessibleDescription = null;
			this.tableLayoutPanel2.AccessibleName = null;
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.BackgroundImage = null;
			this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.m_IdleTimeoutLenCboBox, 1, 0);
			this.tableLayoutPanel2.Font = null;
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			// 
			// m_IdleTimeoutLenCboBox
			// 
			this.m_IdleTimeoutLenCboBox.AccessibleDescription = null;
			this.m_IdleTimeoutLenCboBox.AccessibleName = null;
			resources.ApplyResources(this.m_IdleTimeoutLenCboBox, "m_IdleTimeoutLenCboBox");
			this.m_IdleTimeoutLenCboBox.BackgroundImage = null;
			this.m_IdleTimeoutLenCboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_IdleTimeoutLenCboBox.Font = null;
			this.m_IdleTimeoutLenCboBox.FormattingEnabled = true;
			this.m_IdleTimeoutLenCboBox.Name = "m_IdleTimeoutLenCboBox";
			// 
			// groupBox2
			// 
			this.groupBox2.AccessibleDescription = null;
			this.groupBox2.AccessibleName = null;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.BackgroundImage = null;
			this.groupBox2.Controls.Add(this.tableLayoutPanel3);
			this.groupBox2.Font = null;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.AccessibleDescription = null;
			this.tableLayoutPanel3.AccessibleName = null;
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.BackgroundImage = null;
			this.tableLayoutPanel3.Controls.Add(this.m_AlphaNumKeypadRdoBtn, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.m_NumKeypadRdoBtn, 1, 0);
			this.tableLayoutPanel3.Font = null;
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// m_AlphaNumKeypadRdoBtn
			// 
			this.m_AlphaNumKeypadRdoBtn.AccessibleDescription = null;
			this.m_AlphaNumKeypadRdoBtn.AccessibleName = null;
			resources.ApplyResources(this.m_AlphaNumKeypadRdoBtn, "m_AlphaNumKeypadRdoBtn");
			this.m_AlphaNumKeypadRdoBtn.BackgroundImage = null;
			this.m_AlphaNumKeypadRdoBtn.Font = null;
			this.m_AlphaNumKeypadRdoBtn.Name = "m_AlphaNumKeypadRdoBtn";
			this.m_AlphaNumKeypadRdoBtn.TabStop = true;
			this.m_AlphaNumKeypadRdoBtn.UseVisualStyleBackColor = true;
			// 
			// m_NumKeypadRdoBtn
			// 
			this.m_NumKeypadRdoBtn.AccessibleDescription = null;
			this.m_NumKeypadRdoBtn.AccessibleName = null;
			resources.ApplyResources(this.m_NumKeypadRdoBtn, "m_NumKeypadRdoBtn");
			this.m_NumKeypadRdoBtn.BackgroundImage = null;
			this.m_NumKeypadRdoBtn.Font = null;
			this.m_NumKeypadRdoBtn.Name = "m_NumKeypadRdoBtn";
			this.m_NumKeypadRdoBtn.TabStop = true;
			this.m_NumKeypadRdoBtn.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.tableLayoutPanel4);
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.AccessibleDescription = null;
			this.tableLayoutPanel4.AccessibleName = null;
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.BackgroundImage = null;
			this.tableLayoutPanel4.Controls.Add(this.m_MaskPwdEntryTrueRdoBtn, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.m_MaskPwdEntryFalseRdoBtn, 1, 0);
			this.tableLayoutPanel4.Font = null;
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// m_MaskPwdEntryTrueRdoBtn
			// 
			this.m_MaskPwdEntryTrueRdoBtn.AccessibleDescription = null;
			this.m_MaskPwdEntryTrueRdoBtn.AccessibleName = null;
			resources.ApplyResources(this.m_MaskPwdEntryTrueRdoBtn, "m_MaskPwdEntryTrueRdoBtn");
			this.m_MaskPwdEntryTrueRdoBtn.BackgroundImage = null;
			this.m_MaskPwdEntryTrueRdoBtn.Font = null;
			this.m_MaskPwdEntryTrueRdoBtn.Name = "m_MaskPwdEntryTrueRdoBtn";
			this.m_MaskPwdEntryTrueRdoBtn.TabStop = true;
			this.m_MaskPwdEntryTrueRdoBtn.UseVisualStyleBackColor = true;
			// 
			// m_MaskPwdEntryFalseRdoBtn
			// 
			this.m_MaskPwdEntryFalseRdoBtn.AccessibleDescription = null;
			this.m_MaskPwdEntryFalseRdoBtn.AccessibleName = null;
			resources.ApplyResources(this.m_MaskPwdEntryFalseRdoBtn, "m_MaskPwdEntryFalseRdoBtn");
			this.m_MaskPwdEntryFalseRdoBtn.BackgroundImage = null;
			this.m_MaskPwdEntryFalseRdoBtn.Font = null;
			this.m_MaskPwdEntryFalseRdoBtn.Name = "m_MaskPwdEntryFalseRdoBtn";
			this.m_MaskPwdEntryFalseRdoBtn.TabStop = true;
			this.m_MaskPwdEntryFalseRdoBtn.UseVisualStyleBackColor = true;
			// 
			// m_DesignEnvSecureChkBox
			// 
			this.m_DesignEnvSecureChkBox.AccessibleDescription = null;
			this.m_DesignEnvSecureChkBox.AccessibleName = null;
			resources.ApplyResources(this.m_DesignEnvSecureChkBox, "m_DesignEnvSecureChkBox");
			this.m_DesignEnvSecureChkBox.BackgroundImage = null;
			this.m_DesignEnvSecureChkBox.Font = null;
			this.m_DesignEnvSecureChkBox.Name = "m_DesignEnvSecureChkBox";
			this.m_DesignEnvSecureChkBox.UseVisualStyleBackColor = true;
			// 
			// SecurityEditor
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.BackgroundImage = null;
			this.Controls.Add(this.m_MainPanel);
			this.Font = null;
			this.MinimumSize = new System.Drawing.Size(620, 360);
			this.Name = "SecurityEditor";
			this.m_MainPanel.ResumeLayout(false);
			this.m_MainPanel.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_UserGridView)).EndInit();
			this.AppSecurityGrpBox.ResumeLayout(false);
			this.AppSecurityGrpBox.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
