/*
 * Lets a designer edit the list of states of one panel device in a grid and hands the edited list
 * back to the States object it was opened with. The constructor copies each incoming State twice:
 * m_States is bound to the grid and holds only live rows, while m_StatesWithFlag is a parallel
 * list that also keeps removed entries flagged Delete and marks others Add or Update. User edits
 * (cell changes, add, insert, delete, keyboard cut and delete, paste) are applied to both lists,
 * with GetPositionInListWithFlag turning a grid row index into the matching m_StatesWithFlag index
 * by skipping Delete entries. The device type fixes the row limit, the columns shown, whether a
 * Scroll column exists, and whether the last row is a protected trailing row (m_hasErrorRow) that
 * cannot be deleted and before which new rows go. On FormClosed the flagged list and the 1-based
 * current state index are written back unless cancelButton_Click ran first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using JALROTIX.CommonLibrary.Designtime.DataGridView;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.Designtime
{
    /// <summary>
    /// Displays specific panel states editing form dialog.
    /// It also handles the validation of controls within the form to meet the requirements defined in the
    /// panel states editing form.
    /// </summary>
    public partial class StatesEditorDialog : Form
    {
        /// <summary>
        /// PVcMinimumValue.
        /// </summary>
        private const long MINIMUM_VALUE = -2147483648L;

        /// <summary>
        /// PVcMaximumValue.
        /// </summary>
        private const long MAXIMUM_VALUE = 4294967295L;

        /// <summary>
        /// The Maximum Text Length was displayed on panel.
        /// </summary>
        private const int MAXI_TEXT_LENGTH = 255;

        /// <summary>
        /// PVcMinimumFont.
        /// </summary>
        private const int MINIMUM_FONT = 8;

        /// <summary>
        /// PVcMaximumFont.
        /// </summary>
        private const int MAXIMUM_FONT = 440;

        /// <summary>
        /// PVcMinimumState.
        /// </summary>
        private const int MIN_STATES = 1;

        /// <summary>
        /// PVcMaximumState for MultistatePushButton.
        /// </summary>
        private const int MAX_MULTISTATESPUSHBUTTON = 17;

        /// <summary>
        /// PVcMaximumState for ScreenSelector.
        /// </summary>
        private const int MAX_SCREENSELECTOR = 99;

        /// <summary>
        /// PVcMaximumState for ListSelector and ListIndicator.
        /// </summary>
        private const int MAX_LIST = 255;

        /// <summary>
        /// PVcMaximumState for MultistateIndicator.
        /// </summary>
        private const int MAX_MULTISTATESINDICATOR = 256;

        /// <summary>
        /// PVcMaximumState for switch relative.
        /// </summary>
        private const int MAX_NOADDDELETEPUSHBUTTON = 3;

        /// <summary>
        /// PVcMaximumState for enableSecurity.
        /// </summary>
        private const int MAX_ENABLESECURITY = 2;

        /// <summary>
        /// Gets or sets the value that indicates whether it has an error row. 
        /// If the value is true, it has a error row. 
        /// If the value is false, not has a error row.
        /// </summary>
        private bool m_hasErrorRow;

        /// <summary>
        /// Gets or sets the value that indicates whether the panel device state editing form has add and delete buttions.
        /// If the value is true, has the add and delete buttions.
        /// If the value is false, not has the add and delete buttions.
        /// </summary>
        private bool m_hasAddDelete;

        /// <summary>
        /// Gets or sets the current maximum number that allow add row.
        /// </summary>
        private int m_curMaxRows;

        /// <summary>
        /// Gets or sets the states shown in the grid.
        /// </summary>
        private BindingList<State> m_States { get; set; }

        /// <summary>
        /// Gets or sets the states along with the states flag in DeviceStates of DeviceManager.
        /// </summary>
        private List<State> m_StatesWithFlag { get; set; }

        /// <summary>
        /// Gets or sets the states of device.
        /// </summary>
        public States m_DeviceStates { get; set; }

        /// <summary>
        /// Gets or sets the value that indicates whether the form has scrolling bar
        /// </summary>
        private bool m_hasScroll = true;

        /// <summary>
        /// Gets or sets the current state index.
        /// </summary>
        private uint m_CurStateIndexLocalValue { get; set; }

        /// <summary>
        /// Gets or sets the value that indicates whether the save form closed.
        /// </summary>
        private bool saveFormClosed = true;

        /// <summary>
        /// Gets or sets the value that indicates whether the copy operate.
        /// </summary>
        private bool copySucceed = true;
        /// <summary>
        ///  Creates a new instance of the StatesEditorDialog class
        /// </summary>
        /// <param name="value">One object of the States class </param>
        public StatesEditorDialog(States value)
        {
            // InitializeComponent runs first so the grid, buttons and their event handlers exist
            // before any state is copied; the grid only gets its columns and data source later, in
            // the Load handler.
            InitializeComponent();
            saveFormClosed = true; // control whether before you close the window you click the cancel button to preserve the original data
            m_DeviceStates = value;
            m_States = new BindingList<State>();
            m_StatesWithFlag = new List<State>();

            // CurrentItemIndex is 1-based: the Load handler makes grid row CurrentItemIndex - 1
            // current, so a value of 0, or one above the number of states, makes the row lookup
            // there throw.
            m_CurStateIndexLocalValue = m_DeviceStates.CurrentItemIndex;
            // Runs before the copying loop so that, for an enable/disable device, the renamed
            // StateName values on the device's own items are the ones carried into both copies;
            // the renaming changes m_DeviceStates.Items directly and stays even if the dialog is
            // cancelled.
            FillInStatesForEnableDisable();
            foreach (State item in m_DeviceStates.Items)
            {
                // Two separate copies per item: the grid edits the one in m_States, and
                // m_StatesWithFlag holds an object of its own so flags and deleted entries can
                // live there without showing in the grid. Passing false, false keeps the source Id
                // and Flag, while CopyToDestination still swaps a FontName missing from FontList
                // for the first font and a null Value for 0.
                State temp = new State();
                CopyToDestination(item, ref temp, false, false);
                m_States.Add(temp);
                
                State temp2 = new State();
                CopyToDestination(item, ref temp2, false, false);
                m_StatesWithFlag.Add(temp2);
            }

            //determine whether has error row
            if (!m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListSelector) &&
                !m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListIndicator) &&
                !m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector) &&
                !m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.EnableSecurity))
            {
                // The four types excluded above have no such row; for every other type the last
                // state is a fixed trailing row: its first cell is read-only, the delete paths
                // refuse it, and add and insert always place new rows before it.
                m_hasErrorRow = true;
            }

            // Only shows or hides the Add, Insert and Delete buttons and gates the Delete, Ctrl+X
            // and Insert keys; the row limit comes separately from m_curMaxRows.
            m_hasAddDelete = m_DeviceStates.CanAddRemoveItems;

            // Sets m_curMaxRows from the device type; a type not listed in GetCurMaxRows leaves it
            // at 0, so Add and Insert stay disabled and any attempt to add reports the limit.
            GetCurMaxRows();

            if (m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListSelector) ||
                m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListIndicator) ||
                m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector))
            {
                // Without the Scroll flag LoadGridValuesFromListOfStates adds no "Scroll" column,
                // and CellFormatting then leaves every Alignment cell editable.
                m_hasScroll = false;
            }

            // Must follow the copying loop because it rewrites the Value of the m_States copies
            // only; the matching m_StatesWithFlag entries keep the loaded value until an edit on
            // that row copies the whole row across in dataGridViewStates_CellValueChanged.
            UpdateTheOverdueScreenValue();          
        }

        /// <summary>
        /// Replace outdated screen number with number 0  
        /// </summary>
        private void UpdateTheOverdueScreenValue()
        {
            // Only screen selectors are touched. Each state's Value is compared with every
            // ScreenNum in ScreenList and set to 0 when none matches. Example: with screen numbers
            // 1, 2 and 5, a state holding 3 becomes 0 and one holding 5 is kept. With an empty
            // table the inner loop never runs, so every state becomes 0.
            if (m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector))
            {
                DataTable dt = m_DeviceStates.ScreenList;
                bool isFind;
                long screenNum;
                foreach (State item in m_States)
                {
                    isFind = false;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // ScreenNum is read through its string form and long.Parse, so a ScreenNum
                        // cell that is not a whole number throws here, inside the constructor.
                        screenNum = long.Parse(dr["ScreenNum"].ToString());
                        // A null Value is set to 0 before the comparison because reading
                        // Value.Value on null throws; this only happens when the table has at
                        // least one row, otherwise the not-found branch below sets the 0.
                        if (item.Value == null)
                        {
                            item.Value = 0;
                        }
                        if (item.Value.Value == screenNum)
                        {
                            isFind = true;
                            break;
                        }
                    }

                    if (!isFind)
                    {
                        item.Value = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Fill In States For Enable/Disable
        /// </summary>
        private void FillInStatesForEnableDisable()
        {
            // Applies only to an enable/disable device holding exactly two items: item 0 is named
            // from the Enabled resource and item 1 from the Disabled resource. Any other count
            // leaves the names as they are; the Load handler later makes that column read-only for
            // this type either way.
            if (m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.EnableSecurity) &&
                m_DeviceStates.Items.Count == 2)
            {
                State stateEnabled = m_DeviceStates.Items[0];
                State stateDisabled = m_DeviceStates.Items[1];
                stateEnabled.StateName = PVcPanelDeviceLibStrRes.Enabled;
                stateDisabled.StateName = PVcPanelDeviceLibStrRes.Disabled;
            }
        }

        /// <summary>
        /// The Load event handler of the form StatesEditorDialog. 
        /// Loads resource, fills in control in this form, sets control attribution according to business requirements.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void StatesEditorDialog_Load(object sender, EventArgs e)
        {
            // Row creation and removal by the grid itself are switched off, so rows only appear or
            // vanish through the add, insert and delete code, which keeps m_States and
            // m_StatesWithFlag in step.
            this.dataGridViewStates.AllowUserToAddRows = false;
            this.dataGridViewStates.AllowUserToDeleteRows = false;
            this.dataGridViewStates.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;//Enable Copy
            // Replaces the designer's CellSelect so that clicking a row header selects whole rows,
            // which the delete paths and SetEnableValueOfButtons count through SelectedRows;
            // dataGridViewStates_MouseDown switches between row and column header selection from
            // then on.
            this.dataGridViewStates.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;

            // Runs while the grid has no columns or rows yet, so SelectedRows is empty and Delete
            // starts disabled; Add and Insert depend only on m_States.Count against m_curMaxRows.
            SetEnableValueOfButtons();

            string deviceName = m_DeviceStates.DeviceName;
            DeviceManager.EnumPanelDeviceType type = m_DeviceStates.DeviceType;
            this.nameLabel.Text = deviceName;
            // The type label shows the display name looked up for the device type, not the enum
            // name.
            this.typeLabel.Text = DeviceManager.FindPanelDeviceInfoByDeviceEnum(type).DisplayName;

            // Hidden buttons cannot be clicked, so addButton_Click and deleteButton_Click need no
            // m_hasAddDelete check of their own.
            this.addButton.Visible = m_hasAddDelete;
            this.insertButton.Visible = m_hasAddDelete;
            this.deleteButton.Visible = m_hasAddDelete;

            // The stored index is put aside and restored around binding so that the row made
            // current next is the one read from CurrentItemIndex, whatever grid handlers run while
            // columns and data are set up.
            uint tempCurStateIndex = m_CurStateIndexLocalValue;
            LoadGridValuesFromListOfStates();
            m_CurStateIndexLocalValue = tempCurStateIndex;
            // The stored index is 1-based, so a stored 1 selects grid row 0. Setting CurrentCell
            // also selects that cell, which is why the selection is cleared on the next line.
            this.dataGridViewStates.CurrentCell = this.dataGridViewStates.Rows[(int)m_CurStateIndexLocalValue - 1].Cells[0];

            // Leaves the current cell in place with nothing selected, so no row starts out
            // selected and Delete stays disabled until the user picks whole rows.
            UnselectAllCells();

            if (m_hasErrorRow)
            {
                // Only the first column of the trailing row is locked; its other cells stay
                // editable. Column 0 is the Value or Screen column here, because StateName is
                // added only for enable/disable devices, which have no trailing row.
                dataGridViewStates.Rows[dataGridViewStates.Rows.Count - 1].Cells[0].ReadOnly = true;
            }

            // StateName cells are indexed by name, which works only because
            // LoadGridValuesFromListOfStates adds a "StateName" column for this device type alone.
            // The names set in FillInStatesForEnableDisable stay fixed and are shown greyed out.
            if (m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.EnableSecurity))
            {
                foreach (DataGridViewRow row in this.dataGridViewStates.Rows)
                {
                    row.Cells["StateName"].ReadOnly = true;
                    row.Cells["StateName"].Style.BackColor = Color.LightGray;
                }
            }
        }

        /// <summary>
        /// The Click event handler of okButton on the form StatesEditorDialog. 
        /// Sets DialogResult as OK.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // A DialogResult other than None closes the modal form, and FormClosed then writes
            // back because saveFormClosed is still true.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The Click event handler of cancelButton on the form StatesEditorDialog. 
        /// Sets DialogResult as CANCEL.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The flag is cleared before DialogResult is set, because setting DialogResult closes
            // the form and FormClosed reads the flag. Escape reaches this handler too since this
            // button is the form's CancelButton. Closing the form any other way leaves the flag
            // true, and the edits are written back.
            saveFormClosed = false;
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Add a new row on the data grid view and on the datasource at last position.
        /// </summary>       
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void addButton_Click(object sender, EventArgs e)
        {
            // The grid row count includes the trailing row, so for a multistate push button,
            // limited to 17, a grid of 16 ordinary rows plus the trailing one is already full and
            // the warning shows the number 17.
            if (this.dataGridViewStates.Rows.Count >= m_curMaxRows)
            {
                int num = m_curMaxRows;
                string errorMessage = string.Format(PVcPanelDeviceLibStrRes.CannotAddMoreRowsMessage, num);
                MessageBox.Show(errorMessage,
                    PVcPanelDeviceLibStrRes.Warning,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // position is the index of the last ordinary row: Count - 2 with a trailing row, Count
            // - 1 without. A negative result means there is no ordinary row to copy from, and each
            // add helper has its own fallback for that.
            int position = m_hasErrorRow ? m_States.Count - 2 : m_States.Count - 1;
            if (!m_hasErrorRow)
            {
                AddOneNewRowForDatasourceNoErrorRow(position);
            }
            else
            {
                AddOneNewRowForDatasourceHasErrorRow(position);
            }

            // Recomputed after the add so it points at the new row. Example with a trailing row: 2
            // ordinary rows plus the trailing one give position 1 before; afterwards Count is 4,
            // position is 2, and the 1-based index passed on is 3, the new row.
            position = m_hasErrorRow ? m_States.Count - 2 : m_States.Count - 1;
            UpdateCurStateIndexAndCurCell((uint)(position + 1));
            // Refreshes Add and Insert against the limit now that m_States holds one more entry.
            SetEnableValueOfButtons();
        }

        /// <summary>
        /// Insert a new row on the data grid view and on the datasource before the position that now cell is in.
        /// </summary>   
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void insertButton_Click(object sender, EventArgs e)
        {
            // Same routine as the Insert key in dataGridViewStates_KeyDown; the limit check and
            // the choice of insert point live in InsertRow.
            InsertRow();
        }

        /// <summary>
        /// Delete the row on the data grid view and on the datasource at the position that now cell is in.
        /// </summary>     
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            // With whole rows selected all of them go through DeleteSelectedRows; with no full row
            // selected only the row of the current cell is deleted.
            int selectedcount = dataGridViewStates.SelectedRows.Count;
            if (selectedcount == 0)
            {
                if (dataGridViewStates.Rows.Count >= (MIN_STATES + 1)) // one visible row and one hidden error row
                {
                    if (MessageBox.Show(PVcPanelDeviceLibStrRes.DeleteCurrentStateMessage,
                        PVcPanelDeviceLibStrRes.Delete, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        // The target is the current cell's row, since no full row is selected; it
                        // survives UnselectAllCells because clearing the selection does not move
                        // the current cell.
                        int curIndex = this.dataGridViewStates.CurrentCell.RowIndex;

                        bool isError = false;

                        // The trailing row is the last grid row and is refused here;
                        // m_hasAddDelete is set whenever this handler runs, since the button is
                        // only visible then.
                        if ((m_hasAddDelete && m_hasErrorRow) && ((curIndex) == dataGridViewStates.Rows.Count - 1))
                        {
                            isError = true;
                        }

                        if (!isError)
                        {
                            // Removing from the bound BindingList removes the grid row as well, so
                            // grid row indexes and m_States indexes stay equal.
                            m_States.Remove(m_States[curIndex]);

                            // The lookup runs after the grid removal but before m_StatesWithFlag
                            // changes, so curIndex still maps to the removed row's entry. Example:
                            // flagged list [A(Delete), B, C] with grid rows [B, C]; deleting grid
                            // row 1 maps to flagged index 2, C.
                            int curStateItemPos = GetPositionInListWithFlag(curIndex);
                            State stateTemp = m_StatesWithFlag[curStateItemPos];
                            // An entry with no Id leaves the flagged list outright; one with an Id
                            // stays in place flagged Delete, so the list written back still
                            // carries it and GetPositionInListWithFlag skips it from now on. Rows
                            // added in this dialog always have a null Id, because
                            // CopyToDestination clears it for new rows.
                            if (stateTemp.Id == null)
                            {
                                m_StatesWithFlag.Remove(stateTemp);
                            }
                            else
                            {
                                stateTemp.Flag = EditFlagEnum.Delete;
                            }

                            // Button state is refreshed before the current cell moves; with one
                            // state left Delete becomes disabled.
                            SetEnableValueOfButtons();

                            if (dataGridViewStates.Rows.Count >= MIN_STATES)
                            {
                                // After a delete the first row becomes current and
                                // m_CurStateIndexLocalValue becomes 1.
                                UpdateCurStateIndexAndCurCell(1);
                            }
                        }
                        else
                        {
                            MessageBox.Show(PVcPanelDeviceLibStrRes.OneRowCouldNotBeDeletedMessage,
                                PVcPanelDeviceLibStrRes.Warning,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }
                    }                 
                }
                else
                {
                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            else
            {
                // At least one row must be left over. Example: 5 rows with 4 selected passes (5 >=
                // 5); with all 5 selected the delete is refused with the minimum-state warning.
                if (dataGridViewStates.Rows.Count >= (selectedcount + MIN_STATES)) // selectedcount visible row and one hidden error row
                {
                    if (MessageBox.Show(PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage,
                        PVcPanelDeviceLibStrRes.Delete, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        DeleteSelectedRows();
                    }
                }
                else
                {
                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// The CellValidating event handler of DataGrid on the form StatesEditorDialog.
        /// Validate the data of cells.
        /// </summary>       
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void dataGridViewStates_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // The column's bound property name, not its header, picks the check, so the headers
            // can be localized without affecting validation.
            string propName = this.dataGridViewStates.Columns[e.ColumnIndex].DataPropertyName;
            string headText = this.dataGridViewStates.Columns[e.ColumnIndex].HeaderText;
            DataGridViewCell curCell = this.dataGridViewStates.Rows[e.RowIndex].Cells[e.ColumnIndex];

            // sTemp is never read; it only lets GetPropertyName produce the names Value, Text and
            // FontSize from lambdas, so a renamed State property becomes a compile error here
            // instead of a silent mismatch.
            State sTemp = new State();
            if (!(propName.Equals(GetPropertyName(() => sTemp.Value)) ||
                propName.Equals(GetPropertyName(() => sTemp.Text)) ||
                propName.Equals(GetPropertyName(() => sTemp.FontSize))))
            {
                return;
            }  

            // FormattedValue is the text the user is committing, before it is parsed into the
            // bound property.
            string value = e.FormattedValue.ToString();

            // Skips the Value cell of the trailing row; screen selectors skip the Value check
            // altogether because their Value comes from a drop-down of screen numbers.
            bool isRow = this.m_hasErrorRow && e.RowIndex == dataGridViewStates.Rows.Count - 1 && propName.Equals(GetPropertyName(() => sTemp.Value));
            if (!(m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector)) &&
                propName.Equals(GetPropertyName(() => sTemp.Value)) && !isRow)
            {
                // Setting Cancel keeps the cell in edit mode with focus held, so the user must
                // enter a valid number before leaving the cell.
                e.Cancel = IsInvalidValueEx(curCell, value, false);
            }
            else if (propName.Equals(GetPropertyName(() => sTemp.Text)))
            {
                // Over-long text is truncated into the editing control and Cancel keeps the editor
                // open; committing again then passes, since the text is now exactly 255
                // characters.
                e.Cancel = IsInvalidCaptionText(curCell, ref value, false);
            }
            else if (propName.Equals(GetPropertyName(() => sTemp.FontSize)))
            {
                // Font size must be a whole number from 8 to 440 inclusive.
                e.Cancel = IsInvalidFontSize(curCell, value, false);
            }
        }

        /// <summary>
        /// Determine whether the value in the cell is vaildate
        /// </summary>
        /// <param name="curCell">Current cell of the dataGridView</param>
        /// <param name="currentValue">Value before the current cell value</param>
        /// <param name="isPaste">Whether is operated in the copy paste operation</param>
        /// <returns>If vaildate return true, otherwise return false</returns>
        private bool IsInvalidFontSize(DataGridViewCell curCell, string currentValue, bool isPaste)
        {
            // Returns true when the text is rejected. isPaste is true only from
            // PasteClipboardValue, which wants a silent answer: no message is shown and the
            // editing control is left alone.
            bool isInvalidValue = false;
            string headText = this.dataGridViewStates.Columns[curCell.ColumnIndex].HeaderText;
            // The message is built before the checks so both failure branches show the same text,
            // naming the column header, the rejected text and the bounds 8 and 440.
            string reminderInfo = string.Format(PVcPanelDeviceLibStrRes.InvalidWholeNumberWithPropNameMessage,
                headText, currentValue, MINIMUM_FONT, MAXIMUM_FONT);
            // Empty text is always rejected; outside a paste the warning shows and the cell's
            // previous non-empty value is written back into the editing control so the user starts
            // again from it.
            if (string.IsNullOrEmpty(currentValue))
            {
                if (!isPaste)
                {
                    MessageBox.Show(reminderInfo,
                        PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (curCell.Value != null)
                    {
                        string valueBefore = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(valueBefore) && dataGridViewStates.EditingControl != null)
                        {
                            dataGridViewStates.EditingControl.Text = valueBefore;
                        }
                    }
                }

                isInvalidValue = true;
            }
            else
            {
                int fontSize;
                // Int32.TryParse rejects decimals and words, so "12.5" and "abc" fail along with
                // "7" and "441"; "8" and "440" pass.
                bool tryParseSuc = Int32.TryParse(currentValue, out fontSize);
                if (!tryParseSuc || fontSize < MINIMUM_FONT || fontSize > MAXIMUM_FONT)
                {
                    if (!isPaste)
                    {
                        MessageBox.Show(reminderInfo,
                            PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (curCell.Value != null)
                        {
                            string valueBefore = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(valueBefore) && dataGridViewStates.EditingControl != null)
                            {
                                dataGridViewStates.EditingControl.Text = valueBefore;
                            }
                        }
                    }

                    isInvalidValue = true;
                }
            }

            return isInvalidValue;
        }

        /// <summary>
        /// Determine whether the value in the cell is vaildate
        /// </summary>
        /// <param name="curCell">Current cell of the dataGridView</param>
        /// <param name="currentValue">Value before the current cell value</param>
        /// <param name="isPaste">Whether is operated in the copy paste operation</param>
        /// <returns>If vaildate return true, otherwise return false</returns>
        private bool IsInvalidCaptionText(DataGridViewCell curCell, ref string currentValue, bool isPaste)
        {
            // Returns true when the text was longer than 255 characters, and then replaces
            // currentValue through the ref parameter with its first 255 characters. Text of 255
            // characters or fewer returns false and is left unchanged.
            bool isInvalidValue = false;

            string headText = this.dataGridViewStates.Columns[curCell.ColumnIndex].HeaderText;

            // Example: a 300-character caption becomes its first 255 characters, both in
            // currentValue and in the editing control when one is open. During a paste the message
            // is skipped but the truncation still happens.
            if (currentValue.Length > MAXI_TEXT_LENGTH)
            {
                if (!isPaste)
                {
                    string reminderInfo = string.Format(PVcPanelDeviceLibStrRes.TextTruncateDueMaxLength,
                    headText, MAXI_TEXT_LENGTH);
                    MessageBox.Show(reminderInfo,
                        PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                currentValue = currentValue.Substring(0, MAXI_TEXT_LENGTH);
                // During a paste no cell is normally being edited, so EditingControl is null and
                // only the ref value carries the truncated text back.
                if (dataGridViewStates.EditingControl != null)
                {
                    dataGridViewStates.EditingControl.Text = currentValue;
                }

                isInvalidValue = true;
            }
            return isInvalidValue;
        }

        /// <summary>
        /// Determine whether the value in the cell is vaildate
        /// </summary>
        /// <param name="curCell">Current cell of the dataGridView</param>
        /// <param name="currentValue">Value before the current cell value</param>
        /// <param name="isPaste">Whether is operated in the copy paste operation</param>
        /// <returns>If vaildate return true, otherwise return false</returns>
        private bool IsInvalidValueEx(DataGridViewCell curCell, string currentValue, bool isPaste)
        {
            // Same pattern as IsInvalidFontSize, parsing to a 64-bit value and accepting
            // -2147483648 through 4294967295, the signed 32-bit minimum up to the unsigned 32-bit
            // maximum. Returns true when the text is rejected.
            bool isInvalidValue = false;
            string headText = this.dataGridViewStates.Columns[curCell.ColumnIndex].HeaderText;
            string reminderInfo = string.Format(PVcPanelDeviceLibStrRes.InvalidWholeNumberWithPropNameMessage,
                headText, currentValue, MINIMUM_VALUE, MAXIMUM_VALUE);
            if (string.IsNullOrEmpty(currentValue))
            {
                if (!isPaste)
                {
                    MessageBox.Show(reminderInfo,
                        PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (curCell.Value != null)
                    {
                        string valueBefore = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(valueBefore) && dataGridViewStates.EditingControl != null)
                        {
                            dataGridViewStates.EditingControl.Text = valueBefore;
                        }
                    }
                }

                isInvalidValue = true;
            }
            else
            {
                long tValue;

                // Example: "4294967295" passes, "4294967296" is above the maximum, "-2147483649"
                // is below the minimum, and text Int64.TryParse cannot read, such as "1e3", is
                // rejected.
                bool tryParseSuc = Int64.TryParse(currentValue, out tValue);
                if (!tryParseSuc || tValue < MINIMUM_VALUE || tValue > MAXIMUM_VALUE)
                {
                    if (!isPaste)
                    {
                        MessageBox.Show(reminderInfo,
                            PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (curCell.Value != null)
                        {
                            string valueBefore = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(valueBefore) && dataGridViewStates.EditingControl != null)
                            {
                                dataGridViewStates.EditingControl.Text = valueBefore;
                            }
                        }
                    }

                    isInvalidValue = true;
                }
            }

            return isInvalidValue;
        }

        /// <summary>
        /// The RowPostPaint event handler of DataGrid on the form StatesEditorDialog.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The DataGridViewRowPostPaintEventArgs instance containing the event data.</param>
        private void dataGridViewStates_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Draws a 1-based row number in the row header, zero-padded to the digit count of the
            // row total. Example: with 120 rows, row index 4 shows as "005".
            string str = (e.RowIndex + 1).ToString();
            // The loop body is empty: its increment step prepends "0" until str is as long as the
            // text of the row count.
            for (string str2 = this.dataGridViewStates.Rows.Count.ToString().Trim(); str.Length < str2.Length; str = "0" + str)
            {
            }
            SizeF size = e.Graphics.MeasureString(str, this.Font);
            // The header only ever widens, to the measured text width plus 20 pixels, so the
            // number fits; it is not narrowed again when rows are removed.
            if (this.dataGridViewStates.RowHeadersWidth < ((int)(size.Width + 20f)))
            {
                this.dataGridViewStates.RowHeadersWidth = (int)(size.Width + 20f);
            }
            Brush b = SystemBrushes.ControlText;
            // The number is drawn 15 pixels in from the row's left edge and centred on the row's
            // height.
            e.Graphics.DrawString(str, this.Font, b, e.RowBounds.Location.X + 15,
                e.RowBounds.Location.Y + ((e.RowBounds.Height - size.Height) / 2.0f));
        }

        /// <summary>
        /// The dataGridViewStates_CellPainting event handler of this form 
        /// changes the cell color of row -1 to light gray
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The DataGridViewCellPaintingEventArgs instance containing the event data.</param>
        private void dataGridViewStates_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only the first cell of the trailing row is affected, and only while its value reads
            // as 0: background and text both turn light grey so the 0 is hidden, and the selected
            // text colour takes the selection background for the same reason.
            if ((m_hasErrorRow) && (e.ColumnIndex == 0) && (e.RowIndex == this.dataGridViewStates.Rows.Count - 1))
            {
                int cur = 0;
                if (e.Value != null && int.TryParse(e.Value.ToString(), out cur) && cur == 0)
                {
                    e.CellStyle.BackColor = Color.LightGray;
                    e.CellStyle.ForeColor = e.CellStyle.BackColor;
                    e.CellStyle.SelectionForeColor = e.CellStyle.SelectionBackColor;

                    // Marks the cell read-only again on each paint, matching what the Load handler
                    // already set.
                    this.dataGridViewStates.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }    
            }
        }

        /// <summary>
        /// The dataGridViewStates_CellValueChanged event handler of this form 
        /// changes the error text of row(e.RowIndex) to empty, and change the flag of the current state to be modified
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The DataGridViewCellEventArgs instance containing the event data.</param>
        private void dataGridViewStates_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Clears any error mark shown on the changed row.
            this.dataGridViewStates.Rows[e.RowIndex].ErrorText = string.Empty;   

            // The flagged entry is found from the current cell's row, not e.RowIndex, mapped past
            // Delete entries by GetPositionInListWithFlag.
            int curIndex = this.dataGridViewStates.CurrentCell.RowIndex;
            int curStateItemPos = GetPositionInListWithFlag(curIndex);
            State stateTemp = m_StatesWithFlag[curStateItemPos];
            // Copies the whole edited row into the flagged entry. isForEndEdit true leaves that
            // entry's Id and Flag alone, while the copy still swaps a FontName not in FontList for
            // the first font and a null Value for 0.
            CopyToDestination(m_States[curIndex], ref stateTemp, false, true);
            // Only an unchanged entry is promoted to Update; an entry flagged Add stays Add so it
            // is still treated as new.
            if (stateTemp.Flag == EditFlagEnum.NoChange)
            {
                stateTemp.Flag = EditFlagEnum.Update;
            }
        }

        /// <summary>
        /// The dataGridViewStates_CellClick event handler of this form 
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The DataGridViewCellEventArgs instance containing the event data.</param>
        private void dataGridViewStates_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Attaches the Copy/Paste context menu once any cell is selected; nothing in this
            // class detaches it again.
            if (this.dataGridViewStates.SelectedCells.Count > 0)
            {
                this.dataGridViewStates.ContextMenuStrip = copyPasteContextMenuStrip;
            }

            int colIndex = e.ColumnIndex;
            int rowIndex = e.RowIndex;
            // Header clicks report row -1 and are ignored; a click in grid row 2 stores 3, since
            // the stored index is 1-based.
            if (rowIndex >= 0)
            {
                m_CurStateIndexLocalValue = (uint)(e.RowIndex + 1);
            }
        }

        /// <summary>
        /// The FormClosed event handler of this form 
        /// judges the save the cancel situation
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The FormClosedEventArgs instance containing the event data.</param>
        private void StatesEditorDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Writes back only when cancelButton_Click did not clear the flag. The flagged list
            // replaces Items as a whole, so the receiver sees the Add, Update and Delete flags and
            // deleted entries in place; m_States itself is never written back.
            if (saveFormClosed)
            {
                m_DeviceStates.CurrentItemIndex = m_CurStateIndexLocalValue;
                m_DeviceStates.Items = this.m_StatesWithFlag;
            }        
        }

        /// <summary>
        /// The CurrentCellDirtyStateChanged event handler of this form
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The EventArgs instance containing the event data.</param>
        private void dataGridViewStates_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {   
            // Checkbox edits normally stay pending until the cell is left; committing a Scroll
            // change at once raises CellValueChanged, so the row's flagged copy updates, and lets
            // CellFormatting lock or unlock that row's Alignment cell straight away.
            DataGridViewCell dirtyCell = dataGridViewStates.CurrentCell;
            if (dataGridViewStates.Columns[dirtyCell.ColumnIndex].Name == "Scroll"
                && dataGridViewStates.IsCurrentCellDirty)
            {
                dataGridViewStates.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// The CellFormatting event handler of this form 
        /// judges the cell need to be read only or not
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The DataGridViewCellFormattingEventArgs instance containing the event data.</param>
        private void dataGridViewStates_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Locks a row's Alignment cell while that row's Scroll box is ticked and unlocks it
            // otherwise. Header cells arrive with negative indexes and are skipped.
            int rowIndex = e.RowIndex;
            int colIndex = e.ColumnIndex;

            if (rowIndex >= 0 && colIndex >= 0)
            {
                string colName = dataGridViewStates.Columns[colIndex].Name;
                if (colName == "Alignment")
                {
                    DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dataGridViewStates.Rows[rowIndex].Cells[colIndex];
                    bool hasContainedScrollColumn = false;
                    string strScrollColName = "Scroll";
                    // The Scroll column exists only when m_hasScroll was set, so its presence is
                    // checked by name before the cell is read by name; without it Alignment is
                    // left as it is.
                    foreach (DataGridViewColumn column in this.dataGridViewStates.Columns)
                    {
                        if (column.Name == strScrollColName)
                        {
                            hasContainedScrollColumn = true;
                            break;
                        }
                    }
                    if (hasContainedScrollColumn)
                    {
                        DataGridViewCheckBoxCell checkboxCell = (DataGridViewCheckBoxCell)dataGridViewStates.Rows[rowIndex].Cells["Scroll"];
                        bool bValue = (bool)checkboxCell.Value;
                        if (bValue)
                        {
                            comboCell.ReadOnly = true;
                            comboCell.Style.BackColor = Color.LightGray;
                        }
                        else
                        {
                            // Color.Empty hands the background back to the grid's normal style;
                            // light grey only marks the locked state.
                            comboCell.ReadOnly = false;
                            comboCell.Style.BackColor = Color.Empty;
                        }
                    }              
                }
            }   
        }

        /// <summary>
        /// The MouseDown event handler of this form 
        /// judges the mouse select the cell or row
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The MouseEventArgs instance containing the event data.</param>
        private void dataGridViewStates_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking a row header switches to whole-row selection and clicking a column header
            // to whole-column selection; clicks on ordinary cells keep the current mode. Column
            // header selection is allowed only because every column is created with SortMode
            // NotSortable.
            DataGridView.HitTestInfo info = this.dataGridViewStates.HitTest(e.X, e.Y);
            if (info.ColumnIndex == -1 && info.RowIndex >= 0)
            {
                if (this.dataGridViewStates.SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
                {
                    this.dataGridViewStates.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                }
            }
            else if (info.RowIndex == -1 && info.ColumnIndex >= 0)
            {
                if (this.dataGridViewStates.SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
                {
                    this.dataGridViewStates.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
                }
            }
        }

        /// <summary>
        /// The SelectionChanged event handler of this form
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The EventArgs instance containing the event data.</param>
        private void dataGridViewStates_SelectionChanged(object sender, EventArgs e)
        {
            // Delete is offered only with more than one state and at least one whole row selected,
            // the same rule SetEnableValueOfButtons applies.
            deleteButton.Enabled = m_States.Count > 1 && dataGridViewStates.SelectedRows.Count >= 1;
        }

        /// <summary>
        /// Update the value of the current state index and the value of the cell in this form
        /// </summary>
        private void UpdateCurStateIndexAndCurCell(uint bufferCurStateIndex)
        {
            // Takes a 1-based index and makes column 0 of that row current. A value of 0 or above
            // the row count makes the row indexer throw.
            m_CurStateIndexLocalValue = bufferCurStateIndex;
            this.dataGridViewStates.CurrentCell = this.dataGridViewStates.Rows[(int)m_CurStateIndexLocalValue - 1].Cells[0];
        }

        /// <summary>
        /// Add one new row in the dataSource with no error row
        /// </summary>
        private void AddOneNewRowForDatasourceNoErrorRow(int position)
        {
            // Without a trailing row the new state is appended. When at least one row exists
            // (position >= 0) the last row is the template, so the new row starts with its
            // colours, fonts and value; with an empty list a default State is used.
            State tempState = new State();
            if (position >= 0)
            {
                CopyToDestination(m_States[m_States.Count - 1], ref tempState, true, false);
            }
            // Adding to the bound list adds the grid row too.
            m_States.Add(tempState);

            State tempStateWithFlag = new State();
            // The second copy is taken after the add, so m_States[Count - 1] is the new row itself
            // and both copies start out equal.
            if (position >= 0)
            {
                CopyToDestination(m_States[m_States.Count - 1], ref tempStateWithFlag, true, false);
            }
            // Flagged Add with a null Id; if the row is deleted again before closing, the delete
            // code drops it from the flagged list instead of flagging it Delete.
            tempStateWithFlag.Flag = EditFlagEnum.Add;
            // Appended after any Delete entries at the end of the flagged list;
            // GetPositionInListWithFlag skips those, so it still maps to the new last grid row.
            m_StatesWithFlag.Add(tempStateWithFlag);
        }

        /// <summary>
        /// Add one new row in the dataSource with error row
        /// </summary>
        private void AddOneNewRowForDatasourceHasErrorRow(int position)
        {
            // With a trailing row the new state is copied from the last ordinary row (index Count
            // - 2) and inserted just before the trailing row. A negative position means the
            // trailing row is the only row, so it serves as the template.
            State tempState = new State();
            if (position < 0)
            {
                CopyToDestination(m_States[0], ref tempState, true, false);
            }
            else
            {
                CopyToDestination(m_States[m_States.Count - 2], ref tempState, true, false);
            }
            // Inserting at Count - 1 keeps the trailing row last. Example: [A, B, T] becomes [A,
            // B, B', T].
            m_States.Insert(m_States.Count - 1, tempState);

            State tempStateWithFlag = new State();
            // After the insert, m_States[Count - 2], or m_States[0] when only the trailing row
            // existed, is the new row itself, so this second copy equals the first.
            if (position < 0)
            {
                CopyToDestination(m_States[0], ref tempStateWithFlag, true, false);
            }
            else
            {
                CopyToDestination(m_States[m_States.Count - 2], ref tempStateWithFlag, true, false);
            }
            tempStateWithFlag.Flag = EditFlagEnum.Add;
            // Relies on the trailing row also being the last flagged entry: no path deletes it and
            // nothing is added after it, so inserting at Count - 1 places the new entry just
            // before it.
            m_StatesWithFlag.Insert(m_StatesWithFlag.Count - 1, tempStateWithFlag);
        }

        /// <summary>
        /// Copy the value of the state to the destination state
        /// </summary>
        private void CopyToDestination(State original, ref State destination, bool isNewAdded, bool isForEndEdit)
        {
            destination.Alignment = original.Alignment;
            destination.Blink = original.Blink;
            destination.Color = original.Color;
            destination.FillColor = original.FillColor;
            destination.FillStyle = original.FillStyle;
            destination.FontBold = original.FontBold;
            destination.FontItalic = original.FontItalic;
            // A FontName not found in FontList is replaced by FontList[0], so every copy holds a
            // name the Font Name drop-down offers; when the name is missing, FontList must hold at
            // least one entry or list[0] throws. Example: a name absent from a list starting with
            // "Arial" becomes "Arial".
            bool cannotFind = true;
            List<string> list = m_DeviceStates.FontList;
            foreach (string str in list)
            {
                if (str == original.FontName)
                {
                    cannotFind = false;
                    break;
                }
            }
            destination.FontName = cannotFind ? list[0] : original.FontName;
            destination.FontSize = original.FontSize;
            destination.FontUnderline = original.FontUnderline;
            destination.ImageAlignment = original.ImageAlignment;
            destination.ImageBackgroundColor = original.ImageBackgroundColor;
            destination.ImageForegroundColor = original.ImageForegroundColor;
            destination.ImageName = original.ImageName;
            destination.ImageStretchMode = original.ImageStretchMode;
            destination.Scroll = original.Scroll;
            destination.StateName = original.StateName;
            destination.Text = original.Text;
            destination.TextColor = original.TextColor;
            // A null Value becomes 0, so every copy holds a number.
            destination.Value = original.Value != null ? original.Value : 0;
            destination.WordWrap = original.WordWrap;
            
            // With isForEndEdit the destination's Id and Flag stay as they are, which
            // CellValueChanged needs. Otherwise a new row gets a null Id and keeps the
            // destination's Flag, which the callers then set to Add, and a plain copy takes the
            // source's Id and Flag.
            if (!isForEndEdit)
            {
                if (isNewAdded)
                {
                    destination.Id = null;
                }
                else
                {
                    destination.Id = original.Id;
                    destination.Flag = original.Flag;
                }
            }
        }

        /// <summary>
        /// Insert one new row in the dataSource with a correct position
        /// </summary>
        private void InsertOneNewRowForDatasource(int currentIndex)
        {
            // The template is the row just above the insert point, or row 0 when inserting at the
            // top; the new row takes currentIndex and pushes the row there down by one. Example:
            // grid [A, B, C] with currentIndex 1 copies A and gives [A, A', B, C].
            int readyToInsert = currentIndex == 0 ? currentIndex : currentIndex - 1;
            State tempState = new State();
            CopyToDestination(m_States[readyToInsert], ref tempState, true, false);
            m_States.Insert(currentIndex, tempState);

            State tempStateWithFlag = new State();
            // Read after the insert, so m_States[currentIndex] is the new row and both copies
            // match.
            CopyToDestination(m_States[currentIndex], ref tempStateWithFlag, true, false);
            tempStateWithFlag.Flag = EditFlagEnum.Add;
            // Mapping happens after the grid insert but before the flagged insert, so the index
            // still resolves to the entry of the row that was pushed down, and inserting there
            // puts the new entry just before it. Example: flagged [A, X(Delete), B, C] with
            // currentIndex 1 maps to 2, giving [A, X, A', B, C].
            int curStateItemPos = GetPositionInListWithFlag(currentIndex);
            m_StatesWithFlag.Insert(curStateItemPos, tempStateWithFlag);
        }

        /// <summary>
        /// Get the corresponding position of the row current index in the list with flag
        /// </summary>
        private int GetPositionInListWithFlag(int indexInListNoFlag)
        {
            // Walks the flagged list counting only entries not flagged Delete and returns the
            // flagged index of the entry whose count equals the grid index. Example: [A,
            // B(Delete), C, D] maps grid 0 to 0, 1 to 2 and 2 to 3.
            int temp = 0;
            for (int j = 0; j < m_StatesWithFlag.Count; j++)
            {
                State sTemp = m_StatesWithFlag[j];
                if (!(sTemp.Flag.Equals(EditFlagEnum.Delete)))
                {
                    if (indexInListNoFlag == temp)
                    {
                        return j;
                    }
                    temp++;
                }
            }
            // When no live entry has that position, the number of live entries is returned.
            // Example: for the list above, grid index 3 returns 3.
            return temp;
        }

        /// <summary>
        /// Load dataGridView
        /// </summary>
        private void LoadGridValuesFromListOfStates()
        {
            // Columns are built in code for this device type; AutoGenerateColumns is turned off
            // before the data source is set so the bound State type does not add a column for
            // every property.
            dataGridViewStates.SuspendLayout();
            dataGridViewStates.AutoGenerateColumns = false;
            // m_States is a BindingList, so adds, inserts and removals on it appear in the grid,
            // keeping grid row index and m_States index equal.
            dataGridViewStates.DataSource = m_States;

            bool isEnableSecurity = m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.EnableSecurity);
            bool isScreenSelector = m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector);

            // Columns.Add returns the new column's index, kept in insertIndex to set the binding
            // properties on the column just added.
            int insertIndex = 0; // insertIndex is the index of the inserted column

            // if it is EnableSecurity, add StateName column to dataGridView
            if (isEnableSecurity)
            {
                // Enable/disable devices get a StateName column first and no Value column at all;
                // the Load handler finds this column by the name "StateName" to lock it.
                DataGridViewTextBoxColumn columnText = new DataGridViewTextBoxColumn();
                columnText.Name = "StateName";
                columnText.HeaderText = PVcPanelDeviceLibStrRes.State;
                columnText.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                insertIndex = dataGridViewStates.Columns.Add(columnText);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "StateName";
                // The first column is frozen so it stays in view while scrolling sideways; it is
                // also column 0, which the trailing-row code and UpdateCurStateIndexAndCurCell
                // use.
                dataGridViewStates.Columns[insertIndex].Frozen = true;
                // Every column is made NotSortable, because the grid refuses column header
                // selection, which dataGridViewStates_MouseDown switches to, while any column
                // sorts automatically.
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // if it is ScreenSelector, add ComboCell column to enable select from screen list
            // else add text cell to enable add value
            else if (isScreenSelector)
            {
                // Screen selectors pick the Value from ScreenList: each entry shows its ScreenName
                // and stores its ScreenNum into State.Value. The paste code finds this column by
                // the name "Screen" to turn pasted screen names back into numbers.
                DataGridViewComboBoxColumn columnValueNumber = new DataGridViewComboBoxColumn();
                columnValueNumber.Name = "Screen";
                columnValueNumber.HeaderText = PVcPanelDeviceLibStrRes.Screen;
                columnValueNumber.ReadOnly = false;//ComboBox Column can edit
                DataTable screenList = m_DeviceStates.ScreenList;
                columnValueNumber.DataSource = screenList;
                columnValueNumber.DisplayMember = "ScreenName";
                columnValueNumber.ValueMember = "ScreenNum";
                // The cell template gets the same data source and members as the column and shows
                // only a drop-down button until clicked.
                DataGridViewComboBoxCell comboCell = new DataGridViewComboBoxCell();
                comboCell.DataSource = screenList;
                comboCell.DisplayMember = "ScreenName";
                comboCell.ValueMember = "ScreenNum";
                comboCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
                columnValueNumber.CellTemplate = comboCell;
                insertIndex = dataGridViewStates.Columns.Add(columnValueNumber);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "Value";
                dataGridViewStates.Columns[insertIndex].Frozen = true;
                // ValueType long matches the ScreenNum values stored into Value; the paste code
                // also casts this cell's value to long.
                dataGridViewStates.Columns[insertIndex].ValueType = typeof(long);
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            else
            {
                // Other device types edit Value as plain text, checked by IsInvalidValueEx from
                // dataGridViewStates_CellValidating.
                DataGridViewTextBoxColumn columnValueNum = new DataGridViewTextBoxColumn();
                columnValueNum.Name = "Value";
                columnValueNum.HeaderText = PVcPanelDeviceLibStrRes.Value;
                insertIndex = dataGridViewStates.Columns.Add(columnValueNum);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "Value";
                dataGridViewStates.Columns[insertIndex].Frozen = true;
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // The paste code casts the values of this and the other colour columns to uint.
            ColorPickerColumn columnBackgroundColor = new ColorPickerColumn();
            columnBackgroundColor.Name = "Color";
            columnBackgroundColor.HeaderText = PVcPanelDeviceLibStrRes.BackgroundColor;
            insertIndex = dataGridViewStates.Columns.Add(columnBackgroundColor);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "Color";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewComboBoxColumn columnBackgroundFillStyle = new DataGridViewComboBoxColumn();
            columnBackgroundFillStyle.Name = "Fill Style";
            columnBackgroundFillStyle.HeaderText = PVcPanelDeviceLibStrRes.BackgroundFillStyle;
            // The fill style drop-down lists eight pattern styles in this display order.
            columnBackgroundFillStyle.Items.AddRange(
                EnumPatternStyle.Style1, EnumPatternStyle.Style3, EnumPatternStyle.Style7, EnumPatternStyle.Style8,
                EnumPatternStyle.Style9, EnumPatternStyle.Style6, EnumPatternStyle.Style4, EnumPatternStyle.Style5);
            insertIndex = dataGridViewStates.Columns.Add(columnBackgroundFillStyle);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FillStyle";
            dataGridViewStates.Columns[insertIndex].ValueType = typeof(EnumPatternStyle);
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            ColorPickerColumn columnBackgroundFillColor = new ColorPickerColumn();
            columnBackgroundFillColor.Name = "Fill Color";
            columnBackgroundFillColor.HeaderText = PVcPanelDeviceLibStrRes.BackgroundFillColor;
            insertIndex = dataGridViewStates.Columns.Add(columnBackgroundFillColor);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FillColor";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // TextColumn is handed the device's GlobalDataService after it is added;
            // CellValidating caps its text at 255 characters.
            TextColumn columnText1 = new TextColumn();
            columnText1.Name = "Text";
            columnText1.HeaderText = PVcPanelDeviceLibStrRes.CaptionText;
            columnText1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            insertIndex = dataGridViewStates.Columns.Add(columnText1);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "Text";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            columnText1.GlobalDataService = m_DeviceStates.GlobalDataService;

            ColorPickerColumn columnCaptionTC = new ColorPickerColumn();
            columnCaptionTC.Name = "Text Color";
            columnCaptionTC.HeaderText = PVcPanelDeviceLibStrRes.CaptionTextColor;
            insertIndex = dataGridViewStates.Columns.Add(columnCaptionTC);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "TextColor";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewComboBoxColumn columnCaptionFN = new DataGridViewComboBoxColumn();
            columnCaptionFN.Name = "Font Name";
            columnCaptionFN.HeaderText = PVcPanelDeviceLibStrRes.CaptionFontName;
            // The drop-down is filled from FontList, the same list CopyToDestination uses to
            // replace unknown names, so every loaded FontName is one of the offered items.
            List<string> fonts = m_DeviceStates.FontList;
            foreach (string str in fonts)
            {
                columnCaptionFN.Items.Add(str);
            }
            insertIndex = dataGridViewStates.Columns.Add(columnCaptionFN);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FontName";
            dataGridViewStates.Columns[insertIndex].ValueType = typeof(string);
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Font Size is a plain text column; CellValidating and the paste code hold it to whole
            // numbers from 8 to 440.
            DataGridViewTextBoxColumn columnCaptionFS = new DataGridViewTextBoxColumn();
            columnCaptionFS.Name = "Font Size";
            columnCaptionFS.HeaderText = PVcPanelDeviceLibStrRes.CaptionFontSize;
            insertIndex = dataGridViewStates.Columns.Add(columnCaptionFS);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FontSize";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewCheckBoxColumn columnCaptionFB = new DataGridViewCheckBoxColumn();
            columnCaptionFB.Name = "Font Bold";
            columnCaptionFB.HeaderText = PVcPanelDeviceLibStrRes.CaptionFontBold;
            insertIndex = dataGridViewStates.Columns.Add(columnCaptionFB);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FontBold";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewCheckBoxColumn columnCaptionFI = new DataGridViewCheckBoxColumn();
            columnCaptionFI.Name = "Font Italic";
            columnCaptionFI.HeaderText = PVcPanelDeviceLibStrRes.CaptionFontItalic;
            insertIndex = dataGridViewStates.Columns.Add(columnCaptionFI);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FontItalic";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewCheckBoxColumn columnCaptionFU = new DataGridViewCheckBoxColumn();
            columnCaptionFU.Name = "Font underline";
            columnCaptionFU.HeaderText = PVcPanelDeviceLibStrRes.CaptionFontUnderline;
            insertIndex = dataGridViewStates.Columns.Add(columnCaptionFU);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "FontUnderline";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Named "Alignment" because CellFormatting finds it by that name to lock it while
            // Scroll is ticked.
            DataGridViewComboBoxColumn columnAlignment = new DataGridViewComboBoxColumn();
            columnAlignment.Name = "Alignment";
            columnAlignment.HeaderText = PVcPanelDeviceLibStrRes.CaptionAlignment;
            columnAlignment.Items.AddRange(EnumAlignment.MiddleLeft, EnumAlignment.MiddleCenter,
                EnumAlignment.MiddleRight, EnumAlignment.BottomLeft, EnumAlignment.BottomCenter,
                EnumAlignment.BottomRight, EnumAlignment.TopLeft, EnumAlignment.TopCenter, EnumAlignment.TopRight);
            insertIndex = dataGridViewStates.Columns.Add(columnAlignment);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "Alignment";
            dataGridViewStates.Columns[insertIndex].ValueType = typeof(EnumAlignment);
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            DataGridViewCheckBoxColumn columnWordWrap = new DataGridViewCheckBoxColumn();
            columnWordWrap.Name = "Word Wrap";
            columnWordWrap.HeaderText = PVcPanelDeviceLibStrRes.CaptionWordWrap;
            insertIndex = dataGridViewStates.Columns.Add(columnWordWrap);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "WordWrap";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // The name "Scroll" is what CellFormatting and CurrentCellDirtyStateChanged look for,
            // so it must match both.
            if (m_hasScroll)
            {
                DataGridViewCheckBoxColumn columnScroll = new DataGridViewCheckBoxColumn();
                columnScroll.Name = "Scroll";
                columnScroll.HeaderText = PVcPanelDeviceLibStrRes.CaptionScroll;
                insertIndex = dataGridViewStates.Columns.Add(columnScroll);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "Scroll";
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            DataGridViewCheckBoxColumn columnBlink = new DataGridViewCheckBoxColumn();
            columnBlink.Name = "Blink";
            columnBlink.HeaderText = PVcPanelDeviceLibStrRes.CaptionBlink;
            insertIndex = dataGridViewStates.Columns.Add(columnBlink);
            dataGridViewStates.Columns[insertIndex].DataPropertyName = "Blink";
            dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // List selectors, list indicators and screen selectors get no image columns.
            if (!m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListSelector) &&
                !m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ListIndicator) &&
                !m_DeviceStates.DeviceType.Equals(DeviceManager.EnumPanelDeviceType.ScreenSelector))
            {
                ImageNameColumn columnImageName = new ImageNameColumn();
                columnImageName.Name = "Image Name";
                columnImageName.HeaderText = PVcPanelDeviceLibStrRes.ImageName;
                insertIndex = dataGridViewStates.Columns.Add(columnImageName);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "ImageName";
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
                columnImageName.GlobalDataService = m_DeviceStates.GlobalDataService;
                // The image name cell is read-only in the grid; paste still writes ImageName
                // straight into the states.
                columnImageName.ReadOnly = true;

                DataGridViewComboBoxColumn columnImageAlignment = new DataGridViewComboBoxColumn();
                columnImageAlignment.Name = "Image Alignment";
                columnImageAlignment.HeaderText = PVcPanelDeviceLibStrRes.ImageAlignment;
                columnImageAlignment.Items.AddRange(EnumAlignment.MiddleLeft, EnumAlignment.MiddleCenter,
                    EnumAlignment.MiddleRight, EnumAlignment.BottomLeft, EnumAlignment.BottomCenter,
                    EnumAlignment.BottomRight, EnumAlignment.TopLeft, EnumAlignment.TopCenter, EnumAlignment.TopRight);
                insertIndex = dataGridViewStates.Columns.Add(columnImageAlignment);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "ImageAlignment";
                dataGridViewStates.Columns[insertIndex].ValueType = typeof(EnumAlignment);
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

                DataGridViewComboBoxColumn columnImageStretchMode = new DataGridViewComboBoxColumn();
                columnImageStretchMode.Name = "Image Stretch Mode";
                columnImageStretchMode.HeaderText = PVcPanelDeviceLibStrRes.ImageStretchMode;
                columnImageStretchMode.Items.AddRange(EnumStretchMode.Uniform,
                    EnumStretchMode.UniformToFill, EnumStretchMode.None, EnumStretchMode.Fill);
                insertIndex = dataGridViewStates.Columns.Add(columnImageStretchMode);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "ImageStretchMode";
                dataGridViewStates.Columns[insertIndex].ValueType = typeof(EnumStretchMode);
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

                ColorPickerColumn columnImageBackgroundColor = new ColorPickerColumn();
                columnImageBackgroundColor.Name = "Image Background Color";
                columnImageBackgroundColor.HeaderText = PVcPanelDeviceLibStrRes.ImageBackgroundColor;
                insertIndex = dataGridViewStates.Columns.Add(columnImageBackgroundColor);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "ImageBackgroundColor";
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

                ColorPickerColumn columnImageForegroundColor = new ColorPickerColumn();
                columnImageForegroundColor.Name = "Image Foreground Color";
                columnImageForegroundColor.HeaderText = PVcPanelDeviceLibStrRes.ImageForegroundColor;
                insertIndex = dataGridViewStates.Columns.Add(columnImageForegroundColor);
                dataGridViewStates.Columns[insertIndex].DataPropertyName = "ImageForegroundColor";
                dataGridViewStates.Columns[insertIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            dataGridViewStates.ResumeLayout();
        }

        /// <summary>
        /// Get the current maximum number that allow add row
        /// </summary>
        private void GetCurMaxRows()
        {
            // Maps the device type to its row limit: 99 for screen selectors, 255 for list
            // selectors and indicators, 256 for multistate indicators, 17 for multistate push
            // buttons, 3 for momentary, maintained and latched push buttons, and 2 for
            // enable/disable. Any other type leaves m_curMaxRows at 0.
            DeviceManager.EnumPanelDeviceType type = m_DeviceStates.DeviceType;
            if (type == DeviceManager.EnumPanelDeviceType.ScreenSelector)
            {
                m_curMaxRows = MAX_SCREENSELECTOR;
            }
            else if (type == DeviceManager.EnumPanelDeviceType.ListSelector ||
                type == DeviceManager.EnumPanelDeviceType.ListIndicator)
            {
                m_curMaxRows = MAX_LIST;
            }
            else if (type == DeviceManager.EnumPanelDeviceType.MultistateIndicator)
            {
                m_curMaxRows = MAX_MULTISTATESINDICATOR;
            }
            else if (type == DeviceManager.EnumPanelDeviceType.MultistatePushButton)
            {
                m_curMaxRows = MAX_MULTISTATESPUSHBUTTON;
            }
            else if (type == DeviceManager.EnumPanelDeviceType.MomentaryPushButton ||
                type == DeviceManager.EnumPanelDeviceType.MaintainedPushButton ||
                type == DeviceManager.EnumPanelDeviceType.LatchedPushButton)
            {
                m_curMaxRows = MAX_NOADDDELETEPUSHBUTTON;
            }
            else if (type == DeviceManager.EnumPanelDeviceType.EnableSecurity)
            {
                m_curMaxRows = MAX_ENABLESECURITY;
            }
        }

        /// <summary>
        /// Set the enable value of the delete button and add button
        /// </summary>
        private void SetEnableValueOfButtons()
        {
            // Add and Insert stay enabled while there are fewer states than the limit, the
            // trailing row included. Example: a multistate push button with 16 states can take one
            // more, with 17 it cannot. Delete needs more than MIN_STATES (1) states and a whole
            // row selected.
            bool canAdd = true;
            canAdd = m_States.Count < m_curMaxRows;
            addButton.Enabled = canAdd;
            insertButton.Enabled = canAdd;       
            deleteButton.Enabled = m_States.Count > MIN_STATES && dataGridViewStates.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Unselect all cells in DataGridView
        /// </summary>
        private void UnselectAllCells()
        {
            // Clears row and cell selection without moving the current cell.
            foreach (DataGridViewRow item in this.dataGridViewStates.Rows)
            {
                item.Selected = false;
                foreach (DataGridViewCell cell in item.Cells)
                {
                    cell.Selected = false;
                }
            }
        }

        /// <summary>
        /// Insert a row or more rows in datagridview according the row has been selected
        /// </summary>
        private void InsertRow()
        {
            // Same limit check as addButton_Click, needed here as well because the Insert key
            // reaches this method without looking at the button's enabled state.
            if (dataGridViewStates.Rows.Count >= m_curMaxRows)
            {
                int num = m_curMaxRows;
                string errorMessage = string.Format(PVcPanelDeviceLibStrRes.CannotAddMoreRowsMessage, num);
                MessageBox.Show(errorMessage,
                    PVcPanelDeviceLibStrRes.Warning,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The insert point defaults to the last row, is replaced by the current row when there
            // is one, and by the lowest selected row when whole rows are selected. Example:
            // selected rows 4, 2 and 7 give position 2.
            int position = dataGridViewStates.Rows.Count - 1;
            if (dataGridViewStates.CurrentRow != null)
            {
                position = dataGridViewStates.CurrentRow.Index;
            }
            if (dataGridViewStates.SelectedRows.Count > 0)
            {
                List<int> indexList = new List<int>();
                foreach (DataGridViewRow item in dataGridViewStates.SelectedRows)
                {
                    indexList.Add(item.Index);
                }
                indexList.Sort();
                position = indexList[0];
            }

            // The new row takes position and the old row moves down; with a trailing row,
            // inserting at it puts the new row just before it, so the trailing row stays last.
            InsertOneNewRowForDatasource(position); // position is the current row index

            // position + 1 is the 1-based index of the new row, which becomes current.
            UpdateCurStateIndexAndCurCell((uint)position + 1);
            SetEnableValueOfButtons();
        }

        /// <summary>
        /// Delete all the selected rows in datagridview and the corresponding items in datasource 
        /// </summary>
        private void DeleteSelectedRows()
        {
            // Deletes every selected row except the trailing one, then shows a single warning if
            // the trailing row was among the selection.
            DataGridViewSelectedRowCollection rows = dataGridViewStates.SelectedRows;
            bool isErrorRow = false;

            //store rows.index and sort() it    
            List<int> indexList = new List<int>();
            foreach (DataGridViewRow row in rows)
            {
                indexList.Add(row.Index);
            }
            // Indexes are sorted ascending and removed from the highest down, so each removal
            // leaves the lower indexes pointing at the same rows. Example: selected rows 1 and 3;
            // removing 3 first leaves row 1 in place, whereas removing 1 first would shift the old
            // row 3 to 2.
            indexList.Sort();

            for (int i = indexList.Count - 1; i >= 0; i--)
            {
                int curIndex = indexList[i];

                bool hasExistError = false;

                // Because the highest index is handled first, a selected trailing row is met while
                // Rows.Count is still unchanged, so this comparison catches it.
                if ((m_hasAddDelete && m_hasErrorRow) && ((curIndex) == dataGridViewStates.Rows.Count - 1))
                {
                    isErrorRow = true;
                    hasExistError = true;
                }

                if (!hasExistError)
                {                   
                    m_States.Remove(m_States[curIndex]);

                    // Same order as in deleteButton_Click: the flagged lookup runs after the grid
                    // removal but before the flagged list changes, so curIndex still maps to the
                    // removed row's entry.
                    int curStateItemPos = GetPositionInListWithFlag(curIndex);
                    State stateTemp = m_StatesWithFlag[curStateItemPos];
                    // Entries without an Id leave the flagged list; the rest stay flagged Delete
                    // and are skipped by later lookups.
                    if (stateTemp.Id == null)
                    {
                        m_StatesWithFlag.Remove(stateTemp);
                    }
                    else
                    {
                        stateTemp.Flag = EditFlagEnum.Delete;
                    }
                }
            }

            SetEnableValueOfButtons();

            // The first row becomes current once the deletions are done.
            if (dataGridViewStates.Rows.Count >= 1)
            {
                UpdateCurStateIndexAndCurCell(1);
            }

            if (isErrorRow)
            {
                MessageBox.Show(PVcPanelDeviceLibStrRes.OneRowCouldNotBeDeletedMessage,
                   PVcPanelDeviceLibStrRes.Warning,
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The CopyClick event handler of copyToolStripMenuItem on the form StatesEditorDialog. 
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same copy routine as Ctrl+C; dataGridViewStates_CellClick attaches this menu to the
            // grid.
            CopyToClipboard();
        }

        /// <summary>
        /// The PasteClick event handler of pasteToolStripMenuItem on the form StatesEditorDialog. 
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same paste routine as Ctrl+V.
            PasteClipboardValue();
        }

        /// <summary>
        /// KeyDown event of datagridview: Contorl C: Copy to clipboard, Contorl V: paste value from clipboard
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The e event.</param>
        private void dataGridViewStates_KeyDown(object sender, KeyEventArgs e)
        {
            // Any exception from the key actions below, clipboard access included, is shown in a
            // warning prefixed with the FailedCopyPaste text instead of leaving the handler.
            try
            {
                if (e.Control && e.KeyCode == Keys.C) // Contorl C
                {
                    CopyToClipboard();
                    e.Handled = true; //make window do not ding                   
                }
                else if(e.Control && e.KeyCode == Keys.V) // Contorl V
                {
                    // Ctrl+V pastes clipboard text into the selected cells, starting at the
                    // top-left corner of the selection.
                    PasteClipboardValue();
                }
                else if (e.Control && e.KeyCode == Keys.X) // Contorl X
                {
                    // Ctrl+X acts only on whole selected rows: after confirmation it copies them
                    // and then deletes them, under the same add/delete and minimum-row checks as
                    // the Delete key.
                    int selectedcount = dataGridViewStates.SelectedRows.Count;
                    if (selectedcount > 0)
                    {
                        if (MessageBox.Show(PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage,
                        PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            if (m_hasAddDelete)
                            {
                                if (dataGridViewStates.Rows.Count >= selectedcount + 1) // one visible row and one hidden error row are exist
                                {        
                                    // The copy must come before the delete, since afterwards the
                                    // rows and their selection are gone.
                                    CopyToClipboard();
                                    DeleteSelectedRows();
                                    e.Handled = true;
                                }
                                else
                                {
                                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                                    PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);  
                                }
                            }
                            else
                            {
                                MessageBox.Show(PVcPanelDeviceLibStrRes.CannotDeleteRowsMessage,
                                PVcPanelDeviceLibStrRes.Informational, MessageBoxButtons.OK, MessageBoxIcon.Information);     
                            }  
                        }                     
                    }             
                }
                else if(e.KeyCode == Keys.Delete) //Delete
                {
                    // The Delete key follows the same rules as Ctrl+X without the copy; with only
                    // single cells selected it does nothing.
                    int selectedcount = dataGridViewStates.SelectedRows.Count;
                    if (selectedcount > 0)
                    {
                        if (MessageBox.Show(PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage,
                        PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            if (m_hasAddDelete)
                            {
                                if (dataGridViewStates.Rows.Count >= selectedcount + 1) // one visible row and one hidden error row are exist
                                {
                                    DeleteSelectedRows();
                                    e.Handled = true;
                                }
                                else
                                {
                                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                                    PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else
                            {
                                MessageBox.Show(PVcPanelDeviceLibStrRes.CannotDeleteRowsMessage,
                                PVcPanelDeviceLibStrRes.Informational, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }                  
                    }        
                }
                else if (e.KeyCode == Keys.Insert && m_hasAddDelete) //Insert
                {
                    // The Insert key works only for devices that allow adding; InsertRow applies
                    // the row limit itself.
                    InsertRow();
                }
            }
            catch (Exception ex)
            {
                string catchinfo = PVcPanelDeviceLibStrRes.FailedCopyPaste + ex.Message;
                string caption = PVcPanelDeviceLibStrRes.CopyPaste;
                MessageBox.Show(catchinfo, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Copy cell content to the clipboard
        /// </summary>
        private void CopyToClipboard()
        {
            //Copy to clipboard            
            DataObject dataObj = dataGridViewStates.GetClipboardContent();
            // GetClipboardContent returns null when nothing is selected; copySucceed records that,
            // and while it is false PasteClipboardValue does nothing, even if the clipboard holds
            // text from elsewhere.
            if (dataObj != null)
            {
                Clipboard.SetDataObject(dataObj);
                copySucceed = true;
            }
            else
            {
                copySucceed = false;
            }
        }

        /// <summary>
        /// Paste clipboard text to the cell
        /// </summary>
        private void PasteClipboardValue()
        {
            // The whole paste is skipped after a copy that found no selection; copySucceed starts
            // true, so pasting before any copy works.
            if (copySucceed)
            {
                //Show Error if no cell is selected
                if (dataGridViewStates.SelectedCells.Count == 0)
                {
                    MessageBox.Show(PVcPanelDeviceLibStrRes.SelectCellBeforePasteMessage,
                        PVcPanelDeviceLibStrRes.Paste, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The start cell combines the topmost selected row with the leftmost selected
                // column, which need not itself be a selected cell.
                DataGridViewCell startCell = GetStartCell(dataGridViewStates);

                //Get the cliboard value
                Dictionary<int, Dictionary<int, string>> clipboardValue = ClipBoardValues(Clipboard.GetText());

                bool hasChanged = false;
                // Clipboard line r goes to grid row start + r and clipboard column c to grid
                // column start + c. Only cells inside the grid and currently selected are written,
                // so the selection masks the block: pasting a 3x3 block onto a 2x2 selection at
                // its corner writes just those four cells.
                int iRowIndex = startCell.RowIndex;
                foreach (int r in clipboardValue.Keys)
                {
                    bool hasRowChanged = false;

                    // The flagged index of the row is worked out once per clipboard line, before
                    // any write, and every write then goes to both m_States and that flagged
                    // entry.
                    int nRowImplPos = GetPositionInListWithFlag(iRowIndex);
                    int iColIndex = startCell.ColumnIndex;
                    foreach (int cIndex in clipboardValue[r].Keys)
                    {
                        if (iColIndex <= dataGridViewStates.Columns.Count - 1
                            && iRowIndex <= dataGridViewStates.Rows.Count - 1)
                        {
                            //Get Selected Cell   
                            DataGridViewCell curCell = dataGridViewStates[iColIndex, iRowIndex];

                            // The first cell of the trailing row is never pasted into.
                            bool isRow = this.m_hasErrorRow && iColIndex == 0 && iRowIndex == dataGridViewStates.Rows.Count - 1;
                            string proName = dataGridViewStates.Columns[iColIndex].DataPropertyName;
                            // Each branch below parses the text for its property, compares it with
                            // the cell's current value, and writes only on a real change, setting
                            // hasRowChanged; text that does not parse skips the cell silently.
                            if (curCell.Selected && !isRow)
                            {
                                string value;
                                value = clipboardValue[r][cIndex];

                                //judge the prop is alignment
                                if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].Alignment)))
                                {
                                    AlignmentEnumConverter alignEnumConverter = new AlignmentEnumConverter();
                                    EnumAlignment alignEnum;
                                    try
                                    {
                                        // The converter throws on text it does not know; the empty
                                        // catch turns that into a skipped cell.
                                        alignEnum = (EnumAlignment)(alignEnumConverter.ConvertFrom(value));
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((EnumAlignment)curCell.Value).Equals(alignEnum);
                                        // Alignment also skips read-only cells, so a row whose
                                        // Scroll box is ticked keeps its alignment.
                                        hasChangedRowCell = hasChangedRowCell && !curCell.ReadOnly;
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].Alignment = alignEnum;
                                            m_StatesWithFlag[nRowImplPos].Alignment = alignEnum;
                                            hasRowChanged = true;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].Blink)))
                                {
                                    string temp = value.ToLower();
                                    // Boolean cells accept "1" and "0" exactly and "true" or
                                    // "false" in any letter case; "1" and "true" mean ticked.
                                    // Other text such as "yes" is ignored.
                                    bool hasTrueFalse = value.Equals("1") || value.Equals("0") ||
                                        temp.Equals("true") || temp.Equals("false");
                                    if (hasTrueFalse)
                                    {
                                        bool isTrue = value.Equals("1") || temp.Equals("true");
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((bool)curCell.Value).Equals(isTrue);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].Blink = isTrue;
                                            m_StatesWithFlag[nRowImplPos].Blink = isTrue;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].Color)))
                                {
                                    uint tempColor;
                                    // Colours must be decimal whole numbers that fit a uint; text
                                    // such as "#FF0000" or "-1" fails TryParse and is skipped.
                                    bool tryParseSuc = UInt32.TryParse(value, out tempColor);
                                    if (tryParseSuc)
                                    {
                                        bool hasChangedRowCell = curCell.Value == null || !((uint)curCell.Value).Equals(tempColor);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].Color = tempColor;
                                            m_StatesWithFlag[nRowImplPos].Color = tempColor;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FillColor)))
                                {
                                    uint tempColor;
                                    bool tryParseSuc = UInt32.TryParse(value, out tempColor);
                                    if (tryParseSuc)
                                    {
                                        bool hasChangedRowCell = curCell.Value == null || !((uint)curCell.Value).Equals(tempColor);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].FillColor = tempColor;
                                            m_StatesWithFlag[nRowImplPos].FillColor = tempColor;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FillStyle)))
                                {
                                    PatternStyleEnumConverter tEnumConverter = new PatternStyleEnumConverter();
                                    EnumPatternStyle tEnum;
                                    try
                                    {
                                        tEnum = (EnumPatternStyle)(tEnumConverter.ConvertFrom(value));
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((EnumPatternStyle)curCell.Value).Equals(tEnum);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].FillStyle = tEnum;
                                            m_StatesWithFlag[nRowImplPos].FillStyle = tEnum;
                                            hasRowChanged = true;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FontBold)))
                                {
                                    string temp = value.ToLower();
                                    bool hasTrueFalse = value.Equals("1") || value.Equals("0") ||
                                        temp.Equals("true") || temp.Equals("false");
                                    if (hasTrueFalse)
                                    {
                                        bool isTrue = value.Equals("1") || temp.Equals("true");
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((bool)curCell.Value).Equals(isTrue);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].FontBold = isTrue;
                                            m_StatesWithFlag[nRowImplPos].FontBold = isTrue;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FontItalic)))
                                {
                                    string temp = value.ToLower();
                                    bool hasTrueFalse = value.Equals("1") || value.Equals("0") ||
                                        temp.Equals("true") || temp.Equals("false");
                                    if (hasTrueFalse)
                                    {
                                        bool isTrue = value.Equals("1") || temp.Equals("true");
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((bool)curCell.Value).Equals(isTrue);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].FontItalic = isTrue;
                                            m_StatesWithFlag[nRowImplPos].FontItalic = isTrue;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FontName)))
                                {
                                    // Font names must match a FontList entry exactly, letter case
                                    // included, so the value is one the Font Name drop-down
                                    // offers.
                                    bool tryFontNameSuc = false;
                                    List<string> fonts = m_DeviceStates.FontList;
                                    foreach (string str in fonts)
                                    {
                                        if (value.Equals(str))
                                        {
                                            tryFontNameSuc = true;
                                            break;
                                        }
                                    }
                                    if (tryFontNameSuc)
                                    {
                                        string tempFontName = value;
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((string)curCell.Value).Equals(tempFontName);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].FontName = tempFontName;
                                            m_StatesWithFlag[nRowImplPos].FontName = tempFontName;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FontSize)))
                                {
                                    // Checked silently against 8 to 440 first; text that passes
                                    // also parses as a uint below.
                                    if (!IsInvalidFontSize(curCell, value, true))
                                    {
                                        uint tempFontSize;
                                        bool tryParseSuc = UInt32.TryParse(value, out tempFontSize);
                                        if (tryParseSuc)
                                        {
                                            bool hasChangedRowCell = curCell.Value == null || !((uint)curCell.Value).Equals(tempFontSize);
                                            if (hasChangedRowCell)
                                            {
                                                m_States[iRowIndex].FontSize = tempFontSize;
                                                m_StatesWithFlag[nRowImplPos].FontSize = tempFontSize;
                                                hasRowChanged = true;
                                            }
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].FontUnderline)))
                                {
                                    string temp = value.ToLower();
                                    bool hasTrueFalse = value.Equals("1") || value.Equals("0") ||
                                        temp.Equals("true") || temp.Equals("false");
                                    if (hasTrueFalse)
                                    {
                                        bool isTrue = value.Equals("1") || temp.Equals("true");
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((bool)curCell.Value).Equals(isTrue);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].FontUnderline = isTrue;
                                            m_StatesWithFlag[nRowImplPos].FontUnderline = isTrue;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].ImageAlignment)))
                                {
                                    AlignmentEnumConverter alignEnumConverter = new AlignmentEnumConverter();
                                    EnumAlignment alignEnum;
                                    try
                                    {
                                        alignEnum = (EnumAlignment)(alignEnumConverter.ConvertFrom(value));
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((EnumAlignment)curCell.Value).Equals(alignEnum);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].ImageAlignment = alignEnum;
                                            m_StatesWithFlag[nRowImplPos].ImageAlignment = alignEnum;
                                            hasRowChanged = true;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].ImageBackgroundColor)))
                                {
                                    uint tempColor;
                                    bool tryParseSuc = UInt32.TryParse(value, out tempColor);
                                    if (tryParseSuc)
                                    {
                                        bool hasChangedRowCell = curCell.Value == null || !((uint)curCell.Value).Equals(tempColor);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].ImageBackgroundColor = tempColor;
                                            m_StatesWithFlag[nRowImplPos].ImageBackgroundColor = tempColor;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].ImageForegroundColor)))
                                {
                                    uint tempColor;
                                    bool tryParseSuc = UInt32.TryParse(value, out tempColor);
                                    if (tryParseSuc)
                                    {
                                        bool hasChangedRowCell = curCell.Value == null || !((uint)curCell.Value).Equals(tempColor);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].ImageForegroundColor = tempColor;
                                            m_StatesWithFlag[nRowImplPos].ImageForegroundColor = tempColor;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].ImageName)))
                                {
                                    // Image names are taken as they are, with no check against any
                                    // list.
                                    string temp = value;
                                    bool hasChangedRowCell = curCell.Value == null || !((string)curCell.Value).Equals(temp);
                                    if (hasChangedRowCell)
                                    {
                                        m_States[iRowIndex].ImageName = temp;
                                        m_StatesWithFlag[nRowImplPos].ImageName = temp;
                                        hasRowChanged = true;
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].ImageStretchMode)))
                                {
                                    StretchModeEnumConverter tEnumConverter = new StretchModeEnumConverter();
                                    EnumStretchMode tEnum;
                                    try
                                    {
                                        tEnum = (EnumStretchMode)(tEnumConverter.ConvertFrom(value));
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((EnumStretchMode)curCell.Value).Equals(tEnum);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].ImageStretchMode = tEnum;
                                            m_StatesWithFlag[nRowImplPos].ImageStretchMode = tEnum;
                                            hasRowChanged = true;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].Scroll)))
                                {
                                    string temp = value.ToLower();
                                    bool hasTrueFalse = value.Equals("1") || value.Equals("0") ||
                                        temp.Equals("true") || temp.Equals("false");
                                    if (hasTrueFalse)
                                    {
                                        bool isTrue = value.Equals("1") || temp.Equals("true");
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((bool)curCell.Value).Equals(isTrue);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].Scroll = isTrue;
                                            m_StatesWithFlag[nRowImplPos].Scroll = isTrue;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].Text)))
                                {
                                    string str = value;
                                    // Over-long text comes back truncated to 255 characters
                                    // through the ref argument and that result is used; the return
                                    // value is not needed here.
                                    IsInvalidCaptionText(curCell, ref str, true);
                                    bool hasChangedRowCell = curCell.Value == null || !((string)curCell.Value).Equals(str);
                                    if (hasChangedRowCell)
                                    {
                                        m_States[iRowIndex].Text = str;
                                        m_StatesWithFlag[nRowImplPos].Text = str;
                                        hasRowChanged = true;
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].TextColor)))
                                {
                                    uint tempColor;
                                    bool tryParseSuc = UInt32.TryParse(value, out tempColor);
                                    if (tryParseSuc)
                                    {
                                        bool hasChangedRowCell = curCell.Value == null || !((uint)curCell.Value).Equals(tempColor);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].TextColor = tempColor;
                                            m_StatesWithFlag[nRowImplPos].TextColor = tempColor;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].Value)) || proName.Equals("Screen"))
                                {
                                    // In the screen selector's Screen column the pasted text is
                                    // looked up as a ScreenName and replaced by its ScreenNum,
                                    // matching what copying from that column yields, since copied
                                    // text is the displayed name. Example: a row named "Alarms"
                                    // with number 4 turns "Alarms" into "4". An unknown name skips
                                    // the cell.
                                    bool hasScreenNameExist = false;
                                    if (dataGridViewStates.Columns[iColIndex].Name.Equals("Screen"))
                                    {
                                        DataTable dt = m_DeviceStates.ScreenList;
                                        foreach (DataRow dr in dt.Rows)
                                        {
                                            string screenName = dr["ScreenName"].ToString();
                                            string screenNum = dr["ScreenNum"].ToString();
                                            if (value == screenName)
                                            {
                                                value = screenNum;
                                                hasScreenNameExist = true;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In other columns the text is taken as a number directly.
                                        hasScreenNameExist = true;
                                    }

                                    // The range check runs silently; accepted text is parsed to
                                    // long and stored in both lists.
                                    if (hasScreenNameExist && !IsInvalidValueEx(curCell, value, true))
                                    {
                                        long tempValue;
                                        bool tryParseSuc = Int64.TryParse(value, out tempValue);
                                        if (tryParseSuc)
                                        {
                                            bool hasChangedRowCell = curCell.Value == null || !((long)curCell.Value).Equals(tempValue);
                                            if (hasChangedRowCell)
                                            {
                                                m_States[iRowIndex].Value = tempValue;
                                                m_StatesWithFlag[nRowImplPos].Value = tempValue;
                                                hasRowChanged = true;
                                            }
                                        }
                                    }                                 
                                }
                                else if (proName.Equals(GetPropertyName(() => m_States[iRowIndex].WordWrap)))
                                {
                                    string temp = value.ToLower();
                                    bool hasTrueFalse = value.Equals("1") || value.Equals("0") ||
                                        temp.Equals("true") || temp.Equals("false");
                                    if (hasTrueFalse)
                                    {
                                        bool isTrue = value.Equals("1") || temp.Equals("true");
                                        bool hasChangedRowCell = curCell.Value == null ||
                                            !((bool)curCell.Value).Equals(isTrue);
                                        if (hasChangedRowCell)
                                        {
                                            m_States[iRowIndex].WordWrap = isTrue;
                                            m_StatesWithFlag[nRowImplPos].WordWrap = isTrue;
                                            hasRowChanged = true;
                                        }
                                    }
                                }
                            }
                        }

                        iColIndex++;
                    }

                    // A line that changed anything promotes its flagged entry from NoChange to
                    // Update; Add and Delete flags are left alone.
                    if (hasRowChanged)
                    {
                        hasChanged = true;

                        if (m_StatesWithFlag[nRowImplPos].Flag == EditFlagEnum.NoChange)
                        {
                            m_StatesWithFlag[nRowImplPos].Flag = EditFlagEnum.Update;
                        }
                    }

                    // The next clipboard line goes to the next grid row even when that row lies
                    // past the grid's end, in which case its cells are all skipped.
                    iRowIndex++;
                }

                // After a change the selection is cleared and the start row becomes current, which
                // also sets m_CurStateIndexLocalValue to that row's 1-based index.
                if (hasChanged)
                {
                    UnselectAllCells();
                    uint tempCurStateIndex = (uint)(startCell.RowIndex + 1);
                    UpdateCurStateIndexAndCurCell(tempCurStateIndex);
                }
            }
        }

        /// <summary>
        /// Get the Prop name
        /// </summary>
        /// <param name="expr">The lumbda expression</param>
        /// <returns>The string of the property name</returns>
        private static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            // Reads only the shape of the lambda and never runs it, so an expression like
            // m_States[iRowIndex].Alignment is not evaluated and its index is never used. A body
            // that is not a plain member access makes the cast throw.
            MemberExpression me = (MemberExpression)expr.Body;
            return me.Member.Name;
        }

        /// <summary>
        /// Get start cell to paste
        /// </summary>
        /// <param name="dataGridView">The dataGridView object.</param>
        /// <returns>The start cell</returns>
        private DataGridViewCell GetStartCell(DataGridView dataGridView)
        {
            //Get the starting Cell
            if (dataGridView.SelectedCells.Count == 0)
            {
                // Returns null with no selection; PasteClipboardValue checks the selection count
                // before calling.
                return null;
            }

            // Starts from the last row and last column and takes the minimum row and minimum
            // column separately over all selected cells. Example: selected cells at (row 3, column
            // 1) and (row 1, column 4) give row 1, column 1.
            int rowIndex = dataGridView.Rows.Count - 1;
            int colIndex = dataGridView.Columns.Count - 1;

            foreach (DataGridViewCell dataGridViewCell in dataGridView.SelectedCells)
            {
                if (dataGridViewCell.RowIndex < rowIndex)
                {
                    rowIndex = dataGridViewCell.RowIndex;

                }
                if (dataGridViewCell.ColumnIndex < colIndex)
                {
                    colIndex = dataGridViewCell.ColumnIndex;
                }
            }

            return dataGridView[colIndex, rowIndex];
        }

        /// <summary>
        /// Get two-dimensional array consist by clipboard value
        /// </summary>
        /// <param name="clipboardValue">The clipboard value</param>
        private Dictionary<int, Dictionary<int, string>> ClipBoardValues(string clipboardValue)
        {
            // Splits the text into lines on "\r\n" and each line into cells on tab, keyed first by
            // line index and then by column index. Example: "1\t2\r\n3\t4" gives {0: {0: "1", 1:
            // "2"}, 1: {0: "3", 1: "4"}}. Text ending in "\r\n" yields a last line holding one
            // empty string.
            Dictionary<int, Dictionary<int, string>> copyValues = new Dictionary<int, Dictionary<int, string>>();

            // Only the "\r\n" pair splits lines; a lone "\n" stays inside a line and ends up
            // inside a cell value.
            String[] lines = Regex.Split(clipboardValue, "\r\n");

            for (int i = 0; i <= lines.Length - 1; i++)
            {
                copyValues[i] = new Dictionary<int, string>();
                String[] lineContent = lines[i].Split('\t');
                if (lineContent.Length == 0)
                {
                    copyValues[i][0] = string.Empty;
                }
                else
                {
                    for (int j = 0; j <= lineContent.Length - 1; j++)
                    {
                        copyValues[i][j] = lineContent[j];
                    }
                }
            }
            return copyValues;
        }
    }
}
