/*
 * Edits a grid of alarm configuration entries held by an AlarmsVM, plus two history settings bound
 * to its GlobalAlarmSetting. InitializeEditor builds the view model, the bindings and every
 * column, attaches the grid handlers and only then sets the data source; OnLoad and all grid
 * handlers dereference m_AlarmsVM, so it must run first. Language and tag-list events from the
 * shell services only raise flags, which OnElementValueChanged consumes when a window or document
 * frame whose view is an AlarmToolWindow becomes active. Per row, the alarm type and edge
 * detection choose which dependent cells are read-only and greyed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;

using JALROTIX.PVcPrjOrgPackage.Interfaces;

using JALROTIX.PVcGlobalDataService.Interfaces;

using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary.Designtime.DataGridView;

using JALROTIX.PVcAlarmPackage.VM;

namespace JALROTIX.PVcAlarmPackage
{
	public partial class AlarmControl : UserControl, IVsSelectionEvents
	{
		/// <summary>
		/// Replaced on each InitializeEditor call and null before the first one.
		/// </summary>
		public AlarmsVM m_AlarmsVM;
		/// <summary>
		/// The column fields are recreated by InitializeEditor; the handlers compare their Index
		/// values with event column indexes to tell columns apart.
		/// </summary>
		private DataGridViewComboBoxColumn m_TriggerCol;
		private DataGridViewComboBoxColumn m_TriggDataTypeCol;
		private DataGridViewComboBoxColumn m_EdgeDetectCol;
		private DataGridViewTextBoxColumn m_ValueCol;
		private DataGridViewComboBoxColumn m_DeadbandModeCol;
		private DataGridViewTextBoxColumn m_DeadbandLevelCol;
		private TextColumn m_MessageCol;
		private DataGridViewCheckBoxColumn m_AckCol;
		private DataGridViewCheckBoxColumn m_DisplayCol;
		private DataGridViewCheckBoxColumn m_LogCol;
		private ColorPickerColumn m_BackColorCol;
		private ColorPickerColumn m_ForeColorCol;
	
		/// <summary>
		/// Any character other than space is first tried as a mnemonic of a child control; space
		/// skips that step and goes straight to the base handling.
		/// </summary>
		[UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
		protected override bool ProcessDialogChar(char charCode)
		{
			//The default implementation of UserControl implements this if not a form.
			if (charCode != ' ' && ProcessMnemonic(charCode)) return true;
			return base.ProcessDialogChar(charCode);
		}

		/// <summary>
		/// Returning true lets an input method editor be enabled for this control and its children.
		/// </summary>
		protected override bool CanEnableIme
		{
			get
			{
				return true;
			}
		} 

		/// <summary>
		/// Each shell service is looked up and null-checked on its own, so the control still builds
		/// when any of them is unavailable; the selection-events cookie is kept only in a local.
		/// </summary>
		public AlarmControl()
		{ 
			InitializeComponent(); 

			IVsMonitorSelection monitor = Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			uint pdwCookie;
			if (monitor != null)
			{
				monitor.AdviseSelectionEvents(this, out pdwCookie);
			}

			// The same bridge service supplies both the language-change and tag-list-change
			// events; both handlers only set flags.
			IPVcEventPublisher bridge = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
			if (bridge != null)
			{
				bridge.SubscribePVcLocaleManagerEvent<EventArgs>(PVcLocaleManagerEventType.ApplicationLanguageChanged, OnAppLanguageTextChanged);
				bridge.SubscribePVcTagManagerEvent<EventArgs>(PVcTagManagerEventType.TagListChanged, OnTagListChanged);
			}
			// Project close and project save share one action: dropping any uncommitted cell edit.
			IPVcPrjOrgService pvcPrjOrgSvc = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
			if (pvcPrjOrgSvc != null)
			{
				EventHandler<EventArgs> closeEH = new EventHandler<EventArgs>(OnApplicationClosed);
				EventHandler<EventArgs> saveEH = new EventHandler<EventArgs>(OnApplicationSaved);				
				pvcPrjOrgSvc.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ProjectClose, closeEH);
				pvcPrjOrgSvc.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ProjectSave, saveEH);
			}


		}

		/// <summary>
		/// Set by the tag-list event and cleared in OnElementValueChanged after RefreshTagName has
		/// run.
		/// </summary>
		private bool m_TagListChanged = false;
		private void OnTagListChanged(Object sender, EventArgs args) { m_TagListChanged = true; }
		/// <summary>
		/// The view model refreshes its tag names first, then the Trigger items are rebuilt from
		/// the current entries, so every stored address is again a valid item of the combo column.
		/// </summary>
		private void RefreshTagName()
		{
			m_AlarmsVM.RefreshTagName();

			//Update Trigger columns combo box items
			m_TriggerCol.Items.Clear();
			foreach (VMAlarmConfigSpec alarmConfigSpec in m_AlarmsVM.AlarmConfigSpecs)
			{
				m_TriggerCol.Items.Add(alarmConfigSpec.TriggerAddress);
			}
		}

		private void OnApplicationClosed(Object sender, EventArgs args) { CleanupDirtyGridData(); }
		private void OnApplicationSaved(Object sender, EventArgs args) { CleanupDirtyGridData(); }
		/// <summary>
		/// CancelEdit reverts the value still being typed and EndEdit then leaves edit mode, so a
		/// half-typed value is dropped rather than committed. Nothing happens when the current cell
		/// holds no pending change.
		/// </summary>
		private void CleanupDirtyGridData()
		{
			if (m_AlarmGridView.IsCurrentCellDirty)
			{
				m_AlarmGridView.CancelEdit();
				m_AlarmGridView.EndEdit();
			}
		}

		/// <summary>
		/// Reapplies the per-row read-only rules from InitializeEditor and sets the Add button
		/// against MAX_ALARMS; for example, once Count equals MAX_ALARMS the button is disabled.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			for (int nIndex = 0; nIndex < m_AlarmGridView.Rows.Count; ++nIndex)
			{
				UpdateAlarmTypeDependantColumns(nIndex);
				UpdateEdgeDetectDependantColumns(nIndex);
			}
			m_AddAlarmButton.Enabled = (m_AlarmsVM.AlarmConfigSpecs.Count < AlarmsVM.MAX_ALARMS);
		}


		/// <summary>
		/// Old bindings and the old data source are cleared before the view model is replaced, so
		/// the controls no longer point at the previous instance. Columns are built before
		/// DataSource is set, and because AutoGenerateColumns is false only these columns appear,
		/// each tied to a view-model property by DataPropertyName.
		/// </summary>
		public void InitializeEditor()
		{
            m_HistoryPowerCycleCheckBox.DataBindings.Clear();
            m_HistorySizeNumber.DataBindings.Clear();
            m_AlarmGridView.DataSource = null;

            m_AlarmsVM = new AlarmsVM();
            // OnPropertyChanged writes each change to GlobalAlarmSetting immediately instead of
            // waiting for validation.
            m_HistoryPowerCycleCheckBox.DataBindings.Add("Checked", m_AlarmsVM.GlobalAlarmSetting, "HistoryPowerCycle", true, DataSourceUpdateMode.OnPropertyChanged);
            m_HistorySizeNumber.DataBindings.Add("Value", m_AlarmsVM.GlobalAlarmSetting, "HistorySize", true, DataSourceUpdateMode.OnPropertyChanged);

			// Clearing the columns keeps repeated calls from stacking duplicate columns.
			m_AlarmGridView.Columns.Clear();

			m_AlarmGridView.AllowUserToAddRows = false;
			m_AlarmGridView.AllowUserToDeleteRows = false;
			m_AlarmGridView.AutoGenerateColumns = false;

			//Disable row resizing to avoid performance issue
			m_AlarmGridView.AllowUserToResizeRows = false;
			
			//Add Trigger column
			m_TriggerCol = new DataGridViewComboBoxColumn();
			m_TriggerCol.Name = "TriggerAddress";
			m_TriggerCol.HeaderText = PVcAlarmPkgStrRes.Trigger;
			// The drop-down arrow is drawn only in the current cell; the other cells show plain
			// text.
			m_TriggerCol.DisplayStyleForCurrentCellOnly = true;
			// A frozen column stays in view when the grid is scrolled horizontally.
			m_TriggerCol.Frozen = true;
			m_TriggerCol.Width = 180;
			m_TriggerCol.MinimumWidth = 180;
			m_TriggerCol.DataPropertyName = "TriggerAddress";

			// The items are seeded with the existing addresses so every bound value has a matching
			// combo item.
			foreach (VMAlarmConfigSpec alarmConfigSpec in m_AlarmsVM.AlarmConfigSpecs)
			{
				m_TriggerCol.Items.Add(alarmConfigSpec.TriggerAddress);
			}

			m_AlarmGridView.Columns.Add(m_TriggerCol);

			//Add Alarm Type column
			m_TriggDataTypeCol = new DataGridViewComboBoxColumn();
			// The cell values of this column must be members of EnumTriggerDataType, since they
			// are the only items offered.
			m_TriggDataTypeCol.DataSource = Enum.GetValues(typeof(EnumTriggerDataType));
			m_TriggDataTypeCol.Name = "TriggDataType";
			m_TriggDataTypeCol.HeaderText = PVcAlarmPkgStrRes.AlarmType;
			m_TriggDataTypeCol.DisplayStyleForCurrentCellOnly = true;
			m_TriggDataTypeCol.Width = 90;
			m_TriggDataTypeCol.MinimumWidth = 90;
			m_TriggDataTypeCol.DataPropertyName = "TriggDataType";

			m_AlarmGridView.Columns.Add(m_TriggDataTypeCol);

			//Add Edge Detect column
			m_EdgeDetectCol = new DataGridViewComboBoxColumn();
			m_EdgeDetectCol.DataSource = Enum.GetValues(typeof(EnumEdgeDetect));
			m_EdgeDetectCol.Name = "EdgeDetect";
			m_EdgeDetectCol.HeaderText = PVcAlarmPkgStrRes.EdgeDetection;
			m_EdgeDetectCol.DisplayStyleForCurrentCellOnly = true;
			m_EdgeDetectCol.Width = 100;
			m_EdgeDetectCol.MinimumWidth = 100;
			m_EdgeDetectCol.DataPropertyName = "EdgeDetect";

			m_AlarmGridView.Columns.Add(m_EdgeDetectCol);

			//Add Trigger Value column
			m_ValueCol = new DataGridViewTextBoxColumn();
			m_ValueCol.Name = "Value";
			m_ValueCol.HeaderText = PVcAlarmPkgStrRes.Value;
            m_ValueCol.Width = 100;
			m_ValueCol.MinimumWidth = 100;
            m_ValueCol.MaxInputLength = 20;
			// The column is named "Value" but binds to the TriggerValue property.
			m_ValueCol.DataPropertyName = "TriggerValue";

			m_AlarmGridView.Columns.Add(m_ValueCol);

			//Add Deadband Mode column
			m_DeadbandModeCol = new DataGridViewComboBoxColumn();
			m_DeadbandModeCol.DataSource = Enum.GetValues(typeof(EnumDeadBandType));
			m_DeadbandModeCol.Name = "DeadBandType";
			m_DeadbandModeCol.HeaderText = PVcAlarmPkgStrRes.DeadbandMode;
			m_DeadbandModeCol.DisplayStyleForCurrentCellOnly = true;
			m_DeadbandModeCol.Width = 110;
			m_DeadbandModeCol.MinimumWidth = 110;
			m_DeadbandModeCol.DataPropertyName = "DeadBandType";

			m_AlarmGridView.Columns.Add(m_DeadbandModeCol);

			//Add Deadband Level column
			m_DeadbandLevelCol = new DataGridViewTextBoxColumn();
			m_DeadbandLevelCol.Name = "DeadBandLevel";
			m_DeadbandLevelCol.HeaderText = PVcAlarmPkgStrRes.DeadbandLevel;
            m_DeadbandLevelCol.Width = 120;
            m_DeadbandLevelCol.MinimumWidth = 120;
            m_DeadbandLevelCol.MaxInputLength = 20;
			m_DeadbandLevelCol.DataPropertyName = "DeadBandLevel";

			m_AlarmGridView.Columns.Add(m_DeadbandLevelCol);

			//Add Message column
            IPVcGlobalDataService pvcGblDataSvc = Package.GetGlobalService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;
            m_MessageCol = new TextColumn();
            m_MessageCol.Name = "AlarmMessage";
            m_MessageCol.HeaderText = PVcAlarmPkgStrRes.Message;
            m_MessageCol.Width = 150;
            m_MessageCol.MinimumWidth = 150;
            m_MessageCol.DataPropertyName = "AlarmMessage";
			m_MessageCol.GlobalDataService = pvcGblDataSvc; 

            m_AlarmGridView.Columns.Add(m_MessageCol);

			//Add Ack Required column
			m_AckCol = new DataGridViewCheckBoxColumn();
			m_AckCol.Name = "AckRequired";
			m_AckCol.HeaderText = PVcAlarmPkgStrRes.Ack;
			m_AckCol.Width = 80;
			m_AckCol.MinimumWidth = 80;
			m_AckCol.DataPropertyName = "AckRequired";

			m_AlarmGridView.Columns.Add(m_AckCol);
			
			
			//Add Display Request column
			m_DisplayCol = new DataGridViewCheckBoxColumn();
			m_DisplayCol.Name = "DispReq";
			m_DisplayCol.HeaderText = PVcAlarmPkgStrRes.Display;
			m_DisplayCol.Width = 80;
			m_DisplayCol.MinimumWidth = 80;
			m_DisplayCol.DataPropertyName = "DispReq";			
	
			m_AlarmGridView.Columns.Add(m_DisplayCol);
			
			//Add Log column
			m_LogCol = new DataGridViewCheckBoxColumn();
			m_LogCol.Name = "Log";
			m_LogCol.HeaderText = PVcAlarmPkgStrRes.Log;
			m_LogCol.Width = 80;
			m_LogCol.MinimumWidth = 80;
			m_LogCol.DataPropertyName = "Log";	
			
			m_AlarmGridView.Columns.Add(m_LogCol);
			
			//Add BackColor column
			m_BackColorCol = new ColorPickerColumn();
			m_BackColorCol.Name = "BackColor";
			m_BackColorCol.HeaderText = PVcAlarmPkgStrRes.BackColor;
			m_BackColorCol.Width = 120;
			m_BackColorCol.MinimumWidth = 120;
			m_BackColorCol.DataPropertyName = "BackColor";

			m_AlarmGridView.Columns.Add(m_BackColorCol);

			//Add ForeColor column
			m_ForeColorCol = new ColorPickerColumn();
			m_ForeColorCol.Name = "ForeColor";
			m_ForeColorCol.HeaderText = PVcAlarmPkgStrRes.ForeColor;
			m_ForeColorCol.Width = 120;
			m_ForeColorCol.MinimumWidth = 120;
			m_ForeColorCol.DataPropertyName = "ForeColor";

			m_AlarmGridView.Columns.Add(m_ForeColorCol);

			// Each handler is removed before being added, so calling InitializeEditor again
			// attaches it only once.
			m_AlarmGridView.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(m_AlarmGridView_EditingControlShowing);
			m_AlarmGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(m_AlarmGridView_EditingControlShowing);
			m_AlarmGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(m_AlarmGridView_CellValidating);
			m_AlarmGridView.CellValidating += new DataGridViewCellValidatingEventHandler(m_AlarmGridView_CellValidating);
			m_AlarmGridView.CellValueChanged -= new DataGridViewCellEventHandler(m_AlarmGridView_CellValueChanged);
			m_AlarmGridView.CellValueChanged += new DataGridViewCellEventHandler(m_AlarmGridView_CellValueChanged);
			m_AlarmGridView.RowsAdded -= new DataGridViewRowsAddedEventHandler(m_AlarmGridView_RowsAdded);
			m_AlarmGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(m_AlarmGridView_RowsAdded);
			m_AlarmGridView.RowsRemoved -= new DataGridViewRowsRemovedEventHandler(m_AlarmGridView_RowsRemoved);
			m_AlarmGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(m_AlarmGridView_RowsRemoved);
			m_AlarmGridView.CurrentCellDirtyStateChanged -= new EventHandler(m_AlarmGridView_CurrentCellDirtyStateChanged);
			m_AlarmGridView.CurrentCellDirtyStateChanged += new EventHandler(m_AlarmGridView_CurrentCellDirtyStateChanged);
			m_AlarmGridView.SelectionChanged -= new EventHandler(m_AlarmGridView_SelectionChanged);
			m_AlarmGridView.SelectionChanged += new EventHandler(m_AlarmGridView_SelectionChanged);
			m_AlarmGridView.DataError -= new DataGridViewDataErrorEventHandler(m_AlarmGridView_DataError);
			m_AlarmGridView.DataError += new DataGridViewDataErrorEventHandler(m_AlarmGridView_DataError);

			//Use datasource to display data
			m_AlarmGridView.DataSource = m_AlarmsVM.AlarmConfigSpecs;

			// Runs the alarm-type rules before the edge-detect rules on every row, so for the two
			// deadband cells the edge-detect result is the one that stays.
			for (int nIndex = 0; nIndex < m_AlarmGridView.Rows.Count; ++nIndex)
			{
				UpdateAlarmTypeDependantColumns(nIndex);
				UpdateEdgeDetectDependantColumns(nIndex);
			}

			// Every initialization starts in advanced mode, with all optional columns visible.
			m_AdvancedMode = true;
			UpdateModeView();

			UpdateAlarmCount();
		}

		/// <summary>
		/// Only records the language change; the message refresh happens on the next activation or
		/// through InvalidateText.
		/// </summary>
		private void OnAppLanguageTextChanged(Object sender, EventArgs args) { m_AppLanguageTextChanged = true; }
		private bool m_AppLanguageTextChanged = false;
		/// <summary>
		/// With refresh true the messages are refreshed now and the pending flag is cleared; with
		/// false the refresh is deferred to the next activation of the tool window.
		/// </summary>
		public void InvalidateText(bool refresh)
		{
			if (refresh)
			{
				m_AlarmsVM.RefreshAlarmConfigSpecMessage();
				m_AppLanguageTextChanged = false;
			}
			else
				m_AppLanguageTextChanged = true;
		}

		/// <summary>
		/// The count is appended directly to the resource text; with three entries the label reads
		/// that text followed by "3".
		/// </summary>
		private void UpdateAlarmCount()
		{
			//Update Alarm Count
			m_LabelAlarmCount.Text = PVcAlarmPkgStrRes.AlarmCount + m_AlarmsVM.AlarmConfigSpecs.Count.ToString();
		}

		/// <summary>
		/// Delete is enabled only while at least one whole row is selected.
		/// </summary>
		private void m_AlarmGridView_SelectionChanged(object sender, EventArgs e)
		{
			m_DeleteAlarmsButton.Enabled = (m_AlarmGridView.SelectedRows.Count > 0);
		}

		/// <summary>
		/// Text columns are left out, so their values still commit when the cell is left; for combo
		/// and check boxes the commit makes CellValueChanged fire at once, and the dependent
		/// read-only states update without leaving the cell.
		/// </summary>
		private void m_AlarmGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			//Need to do change immediately for DropDownBox and CheckBox
			DataGridViewCell currentCell = m_AlarmGridView.CurrentCell;
			if (currentCell.ColumnIndex == m_TriggDataTypeCol.Index
				|| currentCell.ColumnIndex == m_EdgeDetectCol.Index
				|| currentCell.ColumnIndex == m_DeadbandModeCol.Index
				|| currentCell.ColumnIndex == m_AckCol.Index
				|| currentCell.ColumnIndex == m_DisplayCol.Index
				|| currentCell.ColumnIndex == m_LogCol.Index)
			{
				if (m_AlarmGridView.IsCurrentCellDirty)
				{
					//Commit the data before OnCellValueChanged triggered
					m_AlarmGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}
		}

		/// <summary>
		/// Applies the read-only rules to the row at e.RowIndex and rechecks the Add button against
		/// MAX_ALARMS after binding adds rows.
		/// </summary>
		private void m_AlarmGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			UpdateAlarmTypeDependantColumns(e.RowIndex);
			UpdateEdgeDetectDependantColumns(e.RowIndex);
			m_AddAlarmButton.Enabled = (m_AlarmsVM.AlarmConfigSpecs.Count < AlarmsVM.MAX_ALARMS);
		}

		/// <summary>
		/// Removing rows can bring the count back under MAX_ALARMS, so Add is rechecked here.
		/// </summary>
		private void m_AlarmGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			m_AddAlarmButton.Enabled = (m_AlarmsVM.AlarmConfigSpecs.Count < AlarmsVM.MAX_ALARMS);
		}

		/// <summary>
		/// Row index -1 is the header row and is ignored; only changes to the alarm type or the
		/// edge detection trigger a rules update.
		/// </summary>
		private void m_AlarmGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == m_TriggDataTypeCol.Index && e.RowIndex >= 0)
			{
				UpdateAlarmTypeDependantColumns(e.RowIndex);
			}
			else if (e.ColumnIndex == m_EdgeDetectCol.Index && e.RowIndex >= 0)
			{
				UpdateEdgeDetectDependantColumns(e.RowIndex);
			}
		}

		/// <summary>
		/// The trimmed text is added to the Trigger items before it is stored, so the combo cell
		/// accepts a tag name that is not in the list yet; typing " Tag1 " stores "Tag1".
		/// string.Compare treats a null old value as different from any text, so an empty cell also
		/// gets the new value.
		/// </summary>
		private void m_AlarmGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex == m_TriggerCol.Index)
			{
				string newTag = e.FormattedValue.ToString();
				newTag = newTag.Trim();
				if (!m_TriggerCol.Items.Contains(newTag))
				{
					//add newTag to Trigger address drop down items
					m_TriggerCol.Items.Add(newTag);
				}

				string oldTrigger = m_AlarmGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string;
				if (string.Compare(oldTrigger, newTag) != 0)
				{
					m_AlarmGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = newTag;
				}
			}
		}

		/// <summary>
		/// Applies to the Trigger column only: its items are replaced with the current tag names
		/// and DropDown style allows free typing, then the cell's current value is restored as the
		/// text.
		/// </summary>
		private void m_AlarmGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (m_AlarmGridView.CurrentCell.ColumnIndex == m_TriggerCol.Index)
			{
				ComboBox cb = (ComboBox)e.Control;
				if (cb != null)
				{
					UpdateTagList(cb);
					
					cb.DropDownStyle = ComboBoxStyle.DropDown;

					string trigger = m_AlarmGridView.CurrentCell.Value as string;
					if (trigger != null)
						cb.Text = trigger;
				}
			}
		}

		/// <summary>
		/// Any value the grid cannot convert or store shows an error box and then reverts the cell
		/// by cancelling the edit.
		/// </summary>
		private void m_AlarmGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			MessageBox.Show(PVcAlarmPkgStrRes.InvalidData, PVcAlarmPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			m_AlarmGridView.CancelEdit();
		}

		/// <summary>
		/// The grid row appears through data binding, and RowsAdded handles the Add button; only
		/// the count label is updated here.
		/// </summary>
		private void m_AddAlarmButton_Click(object sender, EventArgs e)
		{
			m_AlarmsVM.AddAlarmConfigSpec();

			UpdateAlarmCount();
		}

		/// <summary>
		/// The bound items are collected first and removed as one batch through the view model. The
		/// count label is refreshed whether the user answers Yes or No.
		/// </summary>
		private void m_DeleteAlarmsButton_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(PVcAlarmPkgStrRes.ConfirmDeleteAlarms, PVcAlarmPkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				List<VMAlarmConfigSpec> selectedAlarmConfigSpecs = new List<VMAlarmConfigSpec>();
				foreach (DataGridViewRow row in m_AlarmGridView.SelectedRows)
				{
					selectedAlarmConfigSpecs.Add((VMAlarmConfigSpec)row.DataBoundItem);
				}
				m_AlarmsVM.RemoveAlarmConfigSpecs(selectedAlarmConfigSpecs);
			}

			UpdateAlarmCount();
		}

		/// <summary>
		/// True shows the five optional columns; each link click flips it.
		/// </summary>
		private bool m_AdvancedMode = true;
		private void m_ModeLnkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			m_AdvancedMode = !m_AdvancedMode;
			UpdateModeView();
		}

		/// <summary>
		/// For the edge detection Low_to_High_or_High_to_Low, both deadband cells become read-only;
		/// for any other value, or a row with no bound entry, they become editable.
		/// </summary>
		private void UpdateEdgeDetectDependantColumns(int rowIndex)
		{
			//Update Edge Detect dependant DataGridViewColumn here
			VMAlarmConfigSpec alarmConfigSpec = m_AlarmGridView.Rows[rowIndex].DataBoundItem as VMAlarmConfigSpec;
			List<DataGridViewCell> dataGridViewCells = new List<DataGridViewCell>();
			dataGridViewCells.Add(m_AlarmGridView.Rows[rowIndex].Cells[m_DeadbandModeCol.Index]);
			dataGridViewCells.Add(m_AlarmGridView.Rows[rowIndex].Cells[m_DeadbandLevelCol.Index]);

			if (alarmConfigSpec != null && alarmConfigSpec.EdgeDetect == EnumEdgeDetect.Low_to_High_or_High_to_Low)
			{
				foreach (DataGridViewCell dataGridViewCell in dataGridViewCells)
				{
					SetDataGridViewCellReadOnly(dataGridViewCell, true);
				}
			}
			else
			{
				foreach (DataGridViewCell dataGridViewCell in dataGridViewCells)
				{
					SetDataGridViewCellReadOnly(dataGridViewCell, false);
				}
			}
		}

		/// <summary>
		/// Only the Real alarm type leaves edge detection, deadband mode and deadband level
		/// editable; any other type, or a row with no bound entry, locks all three.
		/// </summary>
		private void UpdateAlarmTypeDependantColumns(int rowIndex)
		{
			//Update AlarmType dependant DataGridViewColumn here
			VMAlarmConfigSpec alarmConfigSpec = m_AlarmGridView.Rows[rowIndex].DataBoundItem as VMAlarmConfigSpec;
			List<DataGridViewCell> dataGridViewCells = new List<DataGridViewCell>();
			dataGridViewCells.Add(m_AlarmGridView.Rows[rowIndex].Cells[m_EdgeDetectCol.Index]);
			dataGridViewCells.Add(m_AlarmGridView.Rows[rowIndex].Cells[m_DeadbandModeCol.Index]);
			dataGridViewCells.Add(m_AlarmGridView.Rows[rowIndex].Cells[m_DeadbandLevelCol.Index]);

			if (alarmConfigSpec != null && alarmConfigSpec.TriggDataType == EnumTriggerDataType.Real)
			{
				foreach (DataGridViewCell dataGridViewCell in dataGridViewCells)
				{
					SetDataGridViewCellReadOnly(dataGridViewCell, false);
				}
			}
			else
			{
				foreach (DataGridViewCell dataGridViewCell in dataGridViewCells)
				{
					SetDataGridViewCellReadOnly(dataGridViewCell, true);
				}
			}
		}

		/// <summary>
		/// Unlocking restores the owning column's default colors rather than leaving the grey
		/// read-only colors.
		/// </summary>
		private void SetDataGridViewCellReadOnly(DataGridViewCell cell, bool readOnly)
		{
			cell.ReadOnly = readOnly;
			if (readOnly)
			{
				cell.Style.BackColor = System.Drawing.Color.LightGray;
				cell.Style.ForeColor = System.Drawing.Color.DarkGray;
			}
			else
			{
				cell.Style.BackColor = cell.OwningColumn.DefaultCellStyle.BackColor;
				cell.Style.ForeColor = cell.OwningColumn.DefaultCellStyle.ForeColor;
			}
		}

		/// <summary>
		/// The tag manager comes from the same service object as the event publisher, cast to a
		/// different interface. The combo box is emptied first, so it stays empty when the service
		/// is unavailable.
		/// </summary>
		private void UpdateTagList(ComboBox cb)
		{
			if (cb == null) return;
			cb.Items.Clear();
			IPVcTagManager pvcTagManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
			List<string> tagNameList = null;
			if (pvcTagManager != null)
			{
				// GetAllTagNames fills the list passed as out. The list starts as null and is only
				// read after the call.
				pvcTagManager.GetAllTagNames(out tagNameList);
				cb.Items.AddRange(tagNameList.ToArray());
			}
		}

		/// <summary>
		/// The link shows the mode the user can switch to, not the current one. Typical mode hides
		/// the Ack, Display, Log and both color columns; the other columns always stay visible.
		/// </summary>
		private void UpdateModeView()
		{
			string gotoTypical = "<< " + PVcAlarmPkgStrRes.Typical;
			string gotoAdvanced = PVcAlarmPkgStrRes.Advanced + " >>";
			m_ModeLnkLabel.Text = m_AdvancedMode ? gotoTypical : gotoAdvanced;
			m_AckCol.Visible = m_AdvancedMode;
			m_DisplayCol.Visible = m_AdvancedMode;
			m_LogCol.Visible = m_AdvancedMode;
			m_BackColorCol.Visible = m_AdvancedMode;
			m_ForeColorCol.Visible = m_AdvancedMode;
		}

		delegate void EnableWindowDelegate(bool bEnable);
		/// <summary>
		/// Calls from another thread are queued to the UI thread with BeginInvoke and return
		/// without waiting; on the UI thread the control is enabled or disabled directly.
		/// </summary>
		public void EnableWindow(bool bEnable)
		{
			if (InvokeRequired)
			{
				EnableWindowDelegate d = new EnableWindowDelegate(EnableWindow);
				object[] objArr = new object[1];
				objArr[0] = bEnable;
				BeginInvoke(d, objArr);
			}
			else
			{
				this.Enabled = bEnable;
			}
		}

		#region IVsSelectionEvents Members
		/// <summary>
		/// No command context is handled; S_OK is returned.
		/// </summary>
		public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Runs only when a window or document frame whose view is an AlarmToolWindow becomes
		/// active. The deferred message refresh happens first, then any cell in edit mode is
		/// cancelled, then the trigger items are rebuilt if the tag list changed.
		/// </summary>
		public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
		{
			if (elementid == (int)VSConstants.VSSELELEMID.SEID_WindowFrame ||
				 elementid == (int)VSConstants.VSSELELEMID.SEID_DocumentFrame)
			{
				IVsWindowFrame f = varValueNew as IVsWindowFrame;
				if (f != null)
				{
					Object p;
					int hr = f.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out p);
					if (!ErrorHandler.Failed(hr))
					{
						AlarmToolWindow tw = p as AlarmToolWindow;
						if (tw != null)
						{
							if (m_AppLanguageTextChanged)
							{					
								m_AlarmsVM.RefreshAlarmConfigSpecMessage();
								m_AppLanguageTextChanged = false;
							}
														
							if (m_AlarmGridView.IsCurrentCellInEditMode)
							{
								m_AlarmGridView.CancelEdit();
								m_AlarmGridView.EndEdit();
							}

							if (m_TagListChanged)
							{
								RefreshTagName();
								m_TagListChanged = false;
							}
						}
					}
				}
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Selection changes are not handled; S_OK is returned.
		/// </summary>
		public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld,
			IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
		{
			return VSConstants.S_OK;
		}
		#endregion
	}
}
