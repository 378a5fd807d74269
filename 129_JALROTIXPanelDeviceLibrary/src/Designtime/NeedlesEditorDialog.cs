using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using JALROTIX.PanelDeviceLibrary.MetaObjects;
using JALROTIX.CommonLibrary.Designtime.DataGridView;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Linq.Expressions;

namespace JALROTIX.PanelDeviceLibrary.Designtime
{
	/// <summary>
	/// The NeedlesEditorDialog Class.
	/// </summary>
    public partial class NeedlesEditorDialog : Form
    {
        #region min and max values without leading/trailing delimiter constants
        /// <summary>
        /// Validation limits are all inclusive. Angles are in degrees, and the value limits allow
        /// 15 significant digits.
        /// </summary>
        private const float MINIMUM_ANGLE = -720f;
        private const float MAXIMUM_ANGLE = 720f;
        private const int MINIMUM_LENGTH_THICKNESS = 1;
        private const int MAXIMUM_LENGTH_THICKNESS = 400;
        private const float MINIMUM_SHARPNESS = 0f;
        private const float MAXIMUM_SHARPNESS = 2f;
        private const int MINIMUM_MAJOR_MINOR_TICK = 0;
        private const int MAXIMUM_MAJOR_MINOR_TICK = 100;
        private const double MINIMUM_DOUBLE = -9.99999999999999e+14;
        private const double MAXIMUM_DOUBLE = 9.99999999999999e+14;
        #endregion

        #region max and min rows specification
        /// <summary>
        /// The grid holds between MIN_ROWS and MAX_ROWS needles. The add button, delete button and
        /// key handlers enforce both limits.
        /// </summary>
        private const int MAX_ROWS = 4;       // max number of rows
        private const int MIN_ROWS = 1;       // min number of rows
        #endregion

        #region Properties
        /// <summary>
        /// List of List of Needle as set inside the Dialog. May have changed.
        /// This list also includes the Needles with Delete flag.
        /// The is because that any default Needle needs to preserved.
        /// </summary>
        List<Needle> m_NeedlesWithFlag { get; set; }

        /// <summary>
        /// List of Needle that is binding to the dataGridView.
        /// This list only contains ADD or UPDATE flag Needle.
        /// </summary>
        private BindingList<Needle> m_Needles { get; set; }

        /// <summary>
        /// Needles set to the Dialog from Property Editor.
        /// The value in this object does not change.
        /// </summary>
        public Needles m_NeedlesOrignal { get; set; }

        #endregion

        // use during form closing to decide if Save is needed.
        bool saveFormClosed = true;
        // by default, copied is true to permit user copy cells for the first time.
        bool copySucceed = true;

		// Constructor of NeedlesEditorDialog.
        public NeedlesEditorDialog(Needles value)
        {
            InitializeComponent();

            // The original is only read while the dialog is open. It is replaced with the flag
            // list in FormClosed.
            m_NeedlesOrignal = value;

            // Create a list for data binding of dataGridView.
            m_Needles = new BindingList<Needle>();
            m_NeedlesWithFlag = new List<Needle>();

            // to keep deep copy into each list,
            // each list should have another copy.
            Needle needleNoFlag;
            Needle needleWithFlag;
            foreach (Needle needleOri in m_NeedlesOrignal.Items)
            {
                // both new added are false since
                // source has set with values.
                needleNoFlag = new Needle();
                // isNewAdded false keeps the stored Id and Flag, and isForEndEdit false lets both
                // be copied.
                this.CopyToDestination(needleOri, ref needleNoFlag, false, false);
                m_Needles.Add(needleNoFlag);

                needleWithFlag = new Needle();
                this.CopyToDestination(needleOri, ref needleWithFlag, false, false);
                m_NeedlesWithFlag.Add(needleWithFlag);
            }
        }


		/// <summary>
		/// Called when [load]. 
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void NeedlesEditorDialog_Load(object sender, EventArgs e)
        {
            // The grid must not add or remove rows by itself. m_Needles and m_NeedlesWithFlag are
            // kept in step only by this dialog's add and delete code.
            this.dataGridViewNeedles.AllowUserToAddRows = false;
            this.dataGridViewNeedles.AllowUserToDeleteRows = false;
            // Copy puts only the cell values on the clipboard, without header text, so the same
            // text can be pasted back cell for cell.
            this.dataGridViewNeedles.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;

            string deviceName = m_NeedlesOrignal.DeviceName;
            DeviceManager.EnumPanelDeviceType deviceType = m_NeedlesOrignal.DeviceType;

            // updates the headers.
            this.nameLabel.Text = deviceName;
            this.typeLabel.Text =
                DeviceManager.FindPanelDeviceInfoByDeviceEnum(deviceType).DisplayName;

            // The columns must exist before the current cell is set below.
            LoadGridValuesFromListOfStates();

            // Row 0 exists whenever the original has at least one needle.
            UpdateCurCellAndButtonVisible(0);
        }


		/// <summary>
		/// OK button clicked.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // saves the changes to the original m_Needles after OK button is clicked.
            // this is done inside FormClosed event handler.
            this.DialogResult = DialogResult.OK;
        }

		/// <summary>
		/// Cancel button clicked.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cleared before the dialog result is set. Setting the result closes the form, and
            // FormClosed reads this flag.
            this.saveFormClosed = false;
            this.DialogResult = DialogResult.Cancel;
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // will add a new row belows the last row of dataGridView
            // each cell contains the same value just like 
            // the cell of the last row.
            AddOneNewRowForDatasource(m_Needles.Count - 1);

            // Moves the current cell to the new last row and refreshes the add and delete buttons
            // against MAX_ROWS and MIN_ROWS.
            UpdateCurCellAndButtonVisible(this.m_Needles.Count - 1);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // there may be 1 or more selected rows.
            int selectedRowsCount = this.dataGridViewNeedles.SelectedRows.Count;

            if (selectedRowsCount == 0)
            {
                // delete current row only when at least one row remains
                if (this.dataGridViewNeedles.Rows.Count >= MIN_ROWS + 1)
                {
                    // this is an opportunity for user to cancel out if delete doesn't
                    // want to delete anything.
                    if (MessageBox.Show(PVcPanelDeviceLibStrRes.DeleteCurrentStateMessage, PVcPanelDeviceLibStrRes.Delete, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        // The grid row index equals the index in m_Needles because the grid is
                        // bound to that list and users cannot add or delete rows in the grid
                        // itself.
                        int rowIndex = this.dataGridViewNeedles.CurrentRow.Index;

                        // deletes current row.
                        this.m_Needles.Remove(m_Needles[rowIndex]);
                        // for flag
                        int posOfRemove = GetPositionInListWithFlag(rowIndex);
                        // The flag list can hold entries flagged Delete that the grid does not
                        // show, so the grid index is mapped through GetPositionInListWithFlag. The
                        // lookup only reads m_NeedlesWithFlag, so removing the item from m_Needles
                        // first does not shift the result.
                        Needle needleTemp = this.m_NeedlesWithFlag[posOfRemove];
                        // A needle with no Id was added in this dialog session and was never
                        // stored, so it is dropped outright. A stored needle is kept with the
                        // Delete flag so the caller receives it on close.
                        if (!needleTemp.Id.HasValue)
                        {
                            // just added, not in the database yet.
                            this.m_NeedlesWithFlag.Remove(needleTemp);
                        }
                        else
                        {
                            // already in the database, set delete flag.
                            needleTemp.Flag = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Delete;
                        }

                        // updates current cell and delete button visibility.
                        this.UpdateCurCellAndButtonVisible(0);
                    }
                }
                else
                {
                    // display warning message.
                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                // there is selected row.
                if (this.dataGridViewNeedles.Rows.Count >= MIN_ROWS + selectedRowsCount)
                {
                    // user confirms to delete rows, continues
                    if (MessageBox.Show(PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage, PVcPanelDeviceLibStrRes.Delete, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        // deletes the selected rows using 1 time iteration loop.
                        // delete from top to next, it is in order.
                        DeleteSelectedRows();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // display warning message.
                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        #region Data Grid View


		/// <summary>
		/// Cells the validating.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellValidatingEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Cells are matched through the property they are bound to, not their header text.
            // GetPropertyName keeps these names in step with the Needle members if those are
            // renamed.
            string headerText = this.dataGridViewNeedles.Columns[e.ColumnIndex].DataPropertyName;
            // nTemp is used only inside the lambdas that name the properties. Its values are never
            // read.
            Needle nTemp = new Needle();

            if (headerText.Equals(GetPropertyName<double>(() => nTemp.MinValue)))
            {
                // double type
                e.Cancel = this.IsInvalidMinMaxValue(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.MinimumValue,
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex],false);
            }
            else if (headerText.Equals(GetPropertyName<double>(() => nTemp.MaxValue)))
            {
                // double type
                e.Cancel = this.IsInvalidMinMaxValue(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.MaximumValue, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex],false);
            }
            else if (headerText.Equals(GetPropertyName<float>(() => nTemp.MinAngle)))
            {
                // float type
                e.Cancel = this.IsInvalidMinMaxAngle(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.MinimumAngle, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex],false);
            }
            else if (headerText.Equals(GetPropertyName<float>(() => nTemp.MaxAngle)))
            {
                // float type
                e.Cancel = this.IsInvalidMinMaxAngle(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.MaximumAngle, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex],false);
            }
            else if (headerText.Equals(GetPropertyName<uint>(() => nTemp.Length)))
            {
                // uint type
                e.Cancel = this.IsInvalidLengthThickness(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.AppearanceLength, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex], false);
            }
            else if (headerText.Equals(GetPropertyName<uint>(() => nTemp.Thickness)))
            {
                // uint type
                e.Cancel = this.IsInvalidLengthThickness(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.AppearanceThickness, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex], false);
            }
            else if (headerText.Equals(GetPropertyName<float>(() => nTemp.Sharpness)))
            {
                // float type
                e.Cancel = this.IsInvalidSharpness(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.ApperanceSharpness, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex], false);
            }
            else if (headerText.Equals(GetPropertyName<double>(() => nTemp.CenterX)) ||
                     headerText.Equals(GetPropertyName<double>(() => nTemp.CenterY)))
            {
                // double type
                e.Cancel = this.IsInvalidCenterXY(e.FormattedValue.ToString(), 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex], false);
            }
            else if (headerText.Equals(GetPropertyName<uint>(() => nTemp.MajorTicks)))
            {
                // uint type
                e.Cancel = this.IsInvalidMajorMinorTick(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.ScaleMajorTicksMarks, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex],false);
            }
            else if (headerText.Equals(GetPropertyName<uint>(() => nTemp.MinorTicks)))
            {
                // uint type
                e.Cancel = this.IsInvalidMajorMinorTick(e.FormattedValue.ToString(), PVcPanelDeviceLibStrRes.ScaleMinorTicksMarks, 
                    this.dataGridViewNeedles.Rows[e.RowIndex].Cells[e.ColumnIndex],false);
            }            
        }

		/// <summary>
		/// Rows the post paint.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewRowPostPaintEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            //This event handler will insert the current row's number into its header
            //when the grid is populated or when rows are added or deleted.
            int rowIndex = e.RowIndex + 1;
            // Row numbers are zero-padded to the width of the total row count. With 10 rows, row 1
            // shows as "01", and with 4 rows as "1".
            string rowIdx = (rowIndex).ToString();
            string totalRowOnGrid = this.dataGridViewNeedles.Rows.Count.ToString().Trim();
            while (rowIdx.Length < totalRowOnGrid.Length)
            {
                rowIdx = "0" + rowIdx;
            }
            //This block formats the text, and gets the point to write. center, left, right         
            SizeF sizef= e.Graphics.MeasureString(rowIdx, this.Font);
            // The header only ever grows, leaving 20 pixels beyond the text. The number is drawn
            // 15 pixels from the left edge and centred vertically in the row.
            if (this.dataGridViewNeedles.RowHeadersWidth < (int)(sizef.Width + 20))
            {
                this.dataGridViewNeedles.RowHeadersWidth = (int)(sizef.Width + 20);
            }
            Brush b = SystemBrushes.ControlText;
            e.Graphics.DrawString(rowIdx, this.Font, b, e.RowBounds.Location.X+15 ,
                e.RowBounds.Location.Y + ((e.RowBounds.Height - sizef.Height)/2));
        }

		/// <summary>
		/// Cells the value changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // clears the error text
            dataGridViewNeedles.Rows[e.RowIndex].ErrorText = String.Empty;

            // the next 3 lines is to set Edit flag.

            int curRowIndex = dataGridViewNeedles.CurrentCell.RowIndex;
            int posInListWithFlag = GetPositionInListWithFlag(curRowIndex);
            Needle nTempForFlag = m_NeedlesWithFlag[posInListWithFlag];

            // copies the edited values, keeping id and flag.
            CopyToDestination(m_Needles[curRowIndex], ref nTempForFlag, false, true);

            // adds Update flag only when current flag is UNCHANGED
            if (nTempForFlag.Flag == JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Unchanged)
            {
                // Only Unchanged becomes Update. Add must stay Add so the needle is created, not
                // updated, and Delete rows are never shown in the grid.
                nTempForFlag.Flag = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Update;
            }
        }

		/// <summary>
		/// Handles the CellClick event of the dataGridViewNeedles control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // sets the context menu strip for copy - paste
            // when any cell is selected.
            if (dataGridViewNeedles.SelectedCells.Count > 0)
            {
                // The copy and paste menu is attached only after a click on a grid that has a
                // selection, so right-clicking before that shows no menu.
                this.dataGridViewNeedles.ContextMenuStrip = copyPasteContextMenuStrip;
            }
        }
        #endregion

		/// <summary>
		/// FormClosed event handler.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.FormClosedEventArgs"/> instance containing the event data.</param>
        private void NeedlesEditorDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // saveFormClosed is cleared only by the cancel button, which is also the form's
            // CancelButton. Any other close path, including OK and closing from the title bar,
            // writes the edits back.
            if (this.saveFormClosed)
            {
                // updates the original Needles,
                // remind that the Needle in the list also contains flag property.
                // the list may contain needles with Delete flag.
                m_NeedlesOrignal.Items = m_NeedlesWithFlag;
            }
        }

        #region Input Validation

		/// <summary>
		/// Determines whether [is invalid major minor tick] [the specified input value].
		/// </summary>
		/// <param name="inputValue">The input value.</param>
		/// <param name="variableName">Name of the variable.</param>
		/// <param name="curCell">The cur cell.</param>
		/// <param name="isPaste">if set to <c>true</c> [is paste].</param>
		/// <returns>
		/// <c>true</c> if [is invalid major minor tick] [the specified input value]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsInvalidMajorMinorTick(string inputValue, string variableName, DataGridViewCell curCell, bool isPaste)
        {
            bool invalid = false;

            // verify if not empty
            string wholeNumberString = string.Format(PVcPanelDeviceLibStrRes.InvalidWholeNumberWithPropNameMessage, variableName, inputValue, MINIMUM_MAJOR_MINOR_TICK, MAXIMUM_MAJOR_MINOR_TICK);
            // An empty entry is rejected. The message is formatted first so both failure branches
            // show the same text, including the allowed range.
            if (string.IsNullOrEmpty(inputValue))
            {
                invalid = true;
                // On paste, no message is shown and the editor text is left alone. Paste skips
                // invalid values silently, and there may be no editing control at that point.
                if (!isPaste)
                {
                    MessageBox.Show(wholeNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (curCell.Value != null)
                    {
                        string prevValue = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(prevValue))
                        {
                            // Restores the last committed value into the editor. EditingControl
                            // exists only while the cell is in edit mode, which is the case during
                            // CellValidating.
                            dataGridViewNeedles.EditingControl.Text = prevValue;
                        }
                    }
                }
            }
            else
            {
                // verify if range is valid
                int intValue;
                // Accepts whole numbers only, in the inclusive range 0 to 100. "1.5" and "101" are
                // rejected, "0" and "100" are accepted.
                bool parseResult = int.TryParse(inputValue, out intValue);
                if (!parseResult || intValue < MINIMUM_MAJOR_MINOR_TICK || intValue > MAXIMUM_MAJOR_MINOR_TICK)
                {
                    invalid = true;
                    if (!isPaste)
                    {
                        MessageBox.Show(wholeNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (curCell.Value != null)
                        {
                            string prevValue = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(prevValue))
                            {
                                dataGridViewNeedles.EditingControl.Text = prevValue;
                            }
                        }
                    }
                }
            }
            return invalid;
        }

		/// <summary>
		/// Determines whether [is invalid center XY] [the specified input value].
		/// </summary>
		/// <param name="inputValue">The input value.</param>
		/// <param name="curCell">The cur cell.</param>
		/// <param name="isPaste">if set to <c>true</c> [is paste].</param>
		/// <returns>
		///   <c>true</c> if [is invalid center XY] [the specified input value]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsInvalidCenterXY(string inputValue, DataGridViewCell curCell, bool isPaste)
        {
            bool invalid = false;

            // verify if not empty
            string realNumberString = PVcPanelDeviceLibStrRes.FailedToSetPropertyMessage;
            if (string.IsNullOrEmpty(inputValue))
            {
                invalid = true;
                if (!isPaste)
                {
                    MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (curCell.Value != null)
                    {
                        string prevValue = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(prevValue))
                        {
                            dataGridViewNeedles.EditingControl.Text = prevValue;
                        }
                    }
                }
            }
            else
            { 
                // verify if range is valid
                double doubleValue;
                // The limits of ±9.99999999999999e+14 allow up to 15 significant digits. For
                // example, 999999999999999 is accepted and 1e15 is rejected.
                bool parseResult = double.TryParse(inputValue, out doubleValue);
                if (!parseResult || doubleValue > MAXIMUM_DOUBLE || doubleValue < MINIMUM_DOUBLE)
                {
                    invalid = true;
                    if (!isPaste)
                    {
                        MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (curCell.Value != null)
                        {
                            string prevValue = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(prevValue))
                            {
                                dataGridViewNeedles.EditingControl.Text = prevValue;
                            }
                        }
                    }
                }
            }
            return invalid;
        }

		/// <summary>
		/// Determines whether [is invalid sharpness] [the specified input value].
		/// </summary>
		/// <param name="inputValue">The input value.</param>
		/// <param name="variableName">Name of the variable.</param>
		/// <param name="curCell">The cur cell.</param>
		/// <param name="isPaste">if set to <c>true</c> [is paste].</param>
		/// <returns>
		///   <c>true</c> if [is invalid sharpness] [the specified input value]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsInvalidSharpness(string inputValue, string variableName, DataGridViewCell curCell, bool isPaste)
        {
            bool invalid = false;

            // verify if not empty
            string realNumberString = string.Format(PVcPanelDeviceLibStrRes.InvalidRealNumberWithPropNameMessage, variableName, inputValue, MINIMUM_SHARPNESS, MAXIMUM_SHARPNESS);
            if (string.IsNullOrEmpty(inputValue))
            {
                invalid = true;
                if (!isPaste)
                {
                    MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (curCell.Value != null)
                    {
                        string prevValue = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(prevValue))
                        {
                            dataGridViewNeedles.EditingControl.Text = prevValue;
                        }
                    }
                }
            }
            else
            {
                // verify if range is valid
                float floatValue;
                bool parseResult = float.TryParse(inputValue, out floatValue);
                // The negated form also rejects NaN, because every comparison with NaN is false.
                // The range 0 to 2 is inclusive.
                if (!parseResult || !(floatValue >= MINIMUM_SHARPNESS) || !(floatValue <= MAXIMUM_SHARPNESS))
                {
                    invalid = true;
                    if (!isPaste)
                    {
                        MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (curCell.Value != null)
                        {
                            string prevValue = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(prevValue))
                            {
                                dataGridViewNeedles.EditingControl.Text = prevValue;
                            }
                        }
                    }
                }
            }
            return invalid;
        }

		/// <summary>
		/// Determines whether [is invalid length thickness] [the specified input value].
		/// </summary>
		/// <param name="inputValue">The input value.</param>
		/// <param name="variableName">Name of the variable.</param>
		/// <param name="curCell">The cur cell.</param>
		/// <param name="isPaste">if set to <c>true</c> [is paste].</param>
		/// <returns>
		///   <c>true</c> if [is invalid length thickness] [the specified input value]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsInvalidLengthThickness(string inputValue, string variableName, DataGridViewCell curCell, bool isPaste)
        {
            bool invalid = false;

            // verify if not empty
            string wholeNumberString = string.Format(PVcPanelDeviceLibStrRes.InvalidWholeNumberWithPropNameMessage, variableName, inputValue, MINIMUM_LENGTH_THICKNESS, MAXIMUM_LENGTH_THICKNESS);
            if (string.IsNullOrEmpty(inputValue))
            {
                invalid = true;
                if (!isPaste)
                {
                    MessageBox.Show(wholeNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (curCell.Value != null)
                    {
                        string prevValue = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(prevValue))
                        {
                            dataGridViewNeedles.EditingControl.Text = prevValue;
                        }
                    }
                }
            }
            else
            {
                // verify if range is valid
                int intValue;
                bool parseResult = int.TryParse(inputValue, out intValue);
                // Length and thickness must be whole numbers from 1 to 400 inclusive, so zero is
                // rejected.
                if (!parseResult || intValue < MINIMUM_LENGTH_THICKNESS || intValue > MAXIMUM_LENGTH_THICKNESS)
                {
                    invalid = true;
                    if (!isPaste)
                    {
                        MessageBox.Show(wholeNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (curCell.Value != null)
                        {
                            string prevValue = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(prevValue))
                            {
                                dataGridViewNeedles.EditingControl.Text = prevValue;
                            }
                        }
                    }
                }
            }
            return invalid;
        }

		/// <summary>
		/// Determines whether [is invalid min max angle] [the specified input value].
		/// </summary>
		/// <param name="inputValue">The input value.</param>
		/// <param name="variableName">Name of the variable.</param>
		/// <param name="curCell">The cur cell.</param>
		/// <param name="isPaste">if set to <c>true</c> [is paste].</param>
		/// <returns>
		///   <c>true</c> if [is invalid min max angle] [the specified input value]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsInvalidMinMaxAngle(string inputValue, string variableName, DataGridViewCell curCell, bool isPaste)
        {
            bool invalid = false;

            // verify if not empty
            string realNumberString = string.Format(PVcPanelDeviceLibStrRes.InvalidRealNumberWithPropNameMessage, variableName, inputValue, MINIMUM_ANGLE, MAXIMUM_ANGLE);
            if (string.IsNullOrEmpty(inputValue))
            {
                invalid = true;
                if (!isPaste)
                {
                    MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (curCell.Value != null)
                    {
                        string prevValue = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(prevValue))
                        {
                            dataGridViewNeedles.EditingControl.Text = prevValue;
                        }
                    }
                }
            }
            else
            {
                // verify if range is valid
                float floatValue;
                bool parseResult = float.TryParse(inputValue, out floatValue);
                // Angles from -720 to 720 degrees inclusive are accepted, which allows up to two
                // full turns either way. NaN fails both comparisons and is rejected.
                if (!parseResult || !(floatValue >= MINIMUM_ANGLE) || !(floatValue <= MAXIMUM_ANGLE))
                {
                    invalid = true;
                    if (!isPaste)
                    {
                        MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (curCell.Value != null)
                        {
                            string prevValue = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(prevValue))
                            {
                                dataGridViewNeedles.EditingControl.Text = prevValue;
                            }
                        }
                    }
                }
            }
            return invalid;
        }

		/// <summary>
		/// Determines whether [is invalid min max value] [the specified input value].
		/// </summary>
		/// <param name="inputValue">The input value.</param>
		/// <param name="variableName">Name of the variable.</param>
		/// <param name="curCell">The cur cell.</param>
		/// <param name="isPaste">if set to <c>true</c> [is paste].</param>
		/// <returns>
		///   <c>true</c> if [is invalid min max value] [the specified input value]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsInvalidMinMaxValue(string inputValue, string variableName, DataGridViewCell curCell, bool isPaste)
        {
            bool invalid = false;

            // verify if not empty
            string realNumberString = string.Format(PVcPanelDeviceLibStrRes.InvalidRealNumberWithoutMinMaxMessage, variableName, inputValue);
            // Min and max values are checked only for format and magnitude. Nothing here compares
            // the minimum with the maximum.
            if (String.IsNullOrEmpty(inputValue))            
            {
                invalid = true;
                if (!isPaste)
                {
                    MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (curCell.Value != null)
                    {
                        string prevValue = curCell.Value.ToString();
                        if (!String.IsNullOrEmpty(prevValue))
                        {
                            dataGridViewNeedles.EditingControl.Text = prevValue;
                        }
                    }
                }
            }
            else
            {
                // verify if range is valid
                double doubleValue;
                bool parseResult = double.TryParse(inputValue, out doubleValue);
                if (!parseResult || doubleValue > MAXIMUM_DOUBLE || doubleValue < MINIMUM_DOUBLE)
                {
                    invalid = true;
                    if (!isPaste)
                    {
                        MessageBox.Show(realNumberString, PVcPanelDeviceLibStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (curCell.Value != null)
                        {
                            string prevValue = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(prevValue))
                            {
                                dataGridViewNeedles.EditingControl.Text = prevValue;
                            }
                        }
                    }
                }
            }
            return invalid;
        }

        #endregion
       
        #region Data Grid View Methods

		/// <summary>
		/// Datas the grid view needles_ current cell dirty state changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridViewCell curCell = this.dataGridViewNeedles.CurrentCell;
            // A checkbox change normally stays uncommitted until the cell loses focus. Committing
            // at once raises CellValueChanged and repaints, so the tick cells lock or unlock as
            // soon as ShowScale is clicked.
            if (this.dataGridViewNeedles.Columns[curCell.ColumnIndex].Name.Equals("ShowScale")
                && this.dataGridViewNeedles.IsCurrentCellDirty)
            {
                this.dataGridViewNeedles.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

		/// <summary>
		/// Datas the grid view needles_ cell formatting.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellFormattingEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            int rowIndex = e.RowIndex;
            int columnIndex = e.ColumnIndex;

            if (rowIndex >= 0 && columnIndex >= 0)
            {
                string columnName = this.dataGridViewNeedles.Columns[columnIndex].Name;
                // Tick counts mean something only when the scale is shown. While ShowScale is
                // unchecked, both tick cells are read-only and grey.
                if (columnName.Equals("MajorTicks") || columnName.Equals("MinorTicks"))
                {   // updates MajorTicks and MinorTicks cells because user may change ShowScale cell.
                    DataGridViewTextBoxCell curCell = (DataGridViewTextBoxCell)(this.dataGridViewNeedles.Rows[rowIndex].Cells[columnIndex]);

                    // always get current newest value for MajorTicks and MinorTicks.
                    bool ContainsShowScale = false;
                    string showScaleString = "ShowScale";
                    // The ShowScale column is searched for by name because indexing Cells by a
                    // missing column name would throw.
                    foreach (DataGridViewColumn dataGridViewColumn in this.dataGridViewNeedles.Columns)
                    {
                        if (dataGridViewColumn.Name.Equals(showScaleString))
                        {
                            ContainsShowScale = true;
                            break;
                        }
                    }
                    if (ContainsShowScale)
                    {
                        DataGridViewCheckBoxCell showScaleCell = (DataGridViewCheckBoxCell)(this.dataGridViewNeedles.Rows[rowIndex].Cells[showScaleString]);
                        // The bound ScaleVisible value is expected to be a non-null bool here,
                        // because the cast does not accept null.
                        bool isShowScaleChecked = (bool)showScaleCell.Value;
                        // true -> editable
                        if (!isShowScaleChecked)
                        {
                            // false -> non-editable
                            curCell.ReadOnly = true;
                            curCell.Style.BackColor = System.Drawing.Color.LightGray;
                        }
                        else
                        {
                            // true -> editable
                            curCell.ReadOnly = false;
                            // Color.Empty returns the cell to the grid's default background.
                            curCell.Style.BackColor = System.Drawing.Color.Empty;
                        }
                    }
                }
            }


        }

		/// <summary>
		/// Datas the grid view needles_ mouse down.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = this.dataGridViewNeedles.HitTest(e.X, e.Y);
            // Clicking a row header switches to row selection, and clicking a column header
            // switches to column selection. The delete and cut code depends on whole rows being
            // selected.
            if (hit.ColumnIndex == -1 && hit.RowIndex >= 0)
            {
                // mouse down on row header
                if (this.dataGridViewNeedles.SelectionMode !=
                    DataGridViewSelectionMode.RowHeaderSelect)
                {
                    this.dataGridViewNeedles.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                    // After a switch, the method returns at once. The click itself is still
                    // handled by the grid in the new mode.
                    return;
                }
            }
            else if (hit.RowIndex == -1 && hit.ColumnIndex >= 0)
            {
                // mouse down on column header
                if (this.dataGridViewNeedles.SelectionMode !=
                    DataGridViewSelectionMode.ColumnHeaderSelect)
                {
                    this.dataGridViewNeedles.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
                    return;
                }
            }
        }

		/// <summary>
		/// Datas the grid view needles_ selection changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_SelectionChanged(object sender, EventArgs e)
        {
            // current delete button's visibility depends on count of rows.
            this.deleteButton.Enabled =
                (this.m_Needles.Count > MIN_ROWS) &&
                (this.dataGridViewNeedles.SelectedRows.Count >= 1);
        }


        /// <summary>
        /// Adds a new row for datasource.
        /// </summary>
        /// <param name="copyFromIndex">The index to copy from.</param>
        private void AddOneNewRowForDatasource(int copyFromIndex)
        {
            // add new one to m_Needles list
            Needle nTemp1 = new Needle();
            // The new row is a copy of the row at copyFromIndex, inserted directly after it in
            // both lists. In the flag list the grid index is mapped past Delete entries first.
            this.CopyToDestination(m_Needles[copyFromIndex], ref nTemp1,
                                   true, false);
            m_Needles.Insert(copyFromIndex + 1, nTemp1);

            // add new one to m_NeedlesWithFlag list with Add flag
            Needle nTemp2 = new Needle();
            this.CopyToDestination(m_Needles[copyFromIndex], ref nTemp2,
                                   true, false);
            // The flag copy is marked Add so the caller knows it must be created. Its Id is null,
            // so deleting it later removes it entirely.
            nTemp2.Flag = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Add;
            m_NeedlesWithFlag.Insert(GetPositionInListWithFlag(copyFromIndex) + 1, nTemp2);
        }

        /// <summary>
        /// Copies the original to destination.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="isNewAdded">if set to <c>true</c> [is new added].</param>
        /// <param name="isForEndEdit">if set to <c>true</c> [is for end edit].</param>
        private void CopyToDestination(Needle original, ref Needle destination,
            bool isNewAdded, bool isForEndEdit)
        {
            // Copies every editable needle property. The Id and Flag handling below depends on the
            // two switches.
            destination.BackColor = original.BackColor;
            destination.BiColor = original.BiColor;
            destination.CenterX = original.CenterX;
            destination.CenterY = original.CenterY;
            destination.ForeColor = original.ForeColor;
            destination.Length = original.Length;
            destination.MajorTicks = original.MajorTicks;
            destination.MaxAngle = original.MaxAngle;
            destination.MaxValue = original.MaxValue;
            destination.MinAngle = original.MinAngle;
            destination.MinorTicks = original.MinorTicks;
            destination.MinValue = original.MinValue;
            destination.Pegged = original.Pegged;
            destination.ReadTag = original.ReadTag;
            destination.ScaleVisible = original.ScaleVisible;
            destination.Shadow = original.Shadow;
            destination.Sharpness = original.Sharpness;
            destination.Thickness = original.Thickness;

            // set id
            if (!isForEndEdit)
            {
                // not for end edit event, but new or update or delete event
                if (isNewAdded)
                {
                    // id is reset due to new added
                    destination.Id = null;
                }
                else
                {
                    // copied from previous
                    destination.Id = original.Id;
                    // Flag is copied only on this path. A fresh copy from the original or from an
                    // existing row carries the source state.
                    destination.Flag = original.Flag;
                }
            }
        }

        /// <summary>
        /// Gets the position in list with flag.
        /// </summary>
        /// <param name="indexInListNoFlag">The index in list no flag.</param>
        /// <returns>The position in m_NeedlesWithFlag</returns>
        private int GetPositionInListWithFlag(int indexInListNoFlag)
        {
            // Walks m_NeedlesWithFlag and counts only entries not flagged Delete, so a grid row
            // index becomes an index into the flag list. For example, with flags [Unchanged,
            // Delete, Add], grid row 1 maps to position 2. When no entry matches, the count of
            // non-deleted entries is returned.
            int curIndex = 0;
            for (int i = 0; i < m_NeedlesWithFlag.Count; i++)
            {
                Needle needleTemp = m_NeedlesWithFlag[i];
                // not delete flag
                if (!needleTemp.Flag.Equals
                                (JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Delete))
                {
                    if (indexInListNoFlag == curIndex)
                    {
                        return i;
                    }
                    curIndex++;
                }
            }
            return curIndex;
        }

        /// <summary>
        /// Loads the grid values from list of states. 
        /// </summary>
        private void LoadGridValuesFromListOfStates()
        {
            dataGridViewNeedles.SuspendLayout();
            // Columns are defined by hand below, so automatic generation is turned off before the
            // data source is set. Otherwise the grid would create a column for every Needle
            // property.
            dataGridViewNeedles.AutoGenerateColumns = false;
            dataGridViewNeedles.DataSource = m_Needles;            
            int columnIndex = 0;

            // ReadTag
            DataGridViewComboBoxColumn cboTag = new DataGridViewComboBoxColumn();
            // The column Name and the DataPropertyName can differ, as with ShowScale bound to
            // ScaleVisible. CellFormatting and CurrentCellDirtyStateChanged match on Name, while
            // validation and paste match on DataPropertyName.
            cboTag.Name = "ReadTag";
            cboTag.HeaderText = PVcPanelDeviceLibStrRes.ReadTag;
            // Only tags in this list can be chosen in the combo box, and paste checks against the
            // same list.
            List<string> tagList = m_NeedlesOrignal.TagList;
            foreach (string tag in tagList)
            {
                cboTag.Items.Add(tag);
            }
            columnIndex = dataGridViewNeedles.Columns.Add(cboTag);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "ReadTag";
            dataGridViewNeedles.Columns[columnIndex].ValueType = typeof(string);
            // The tag column stays visible while scrolling sideways. Sorting is disabled on every
            // column so that grid row order always matches list order.
            dataGridViewNeedles.Columns[columnIndex].Frozen = true;
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // MinValue
            DataGridViewTextBoxColumn minValue = new DataGridViewTextBoxColumn();
            minValue.Name = "MinimumValue";
            minValue.HeaderText = PVcPanelDeviceLibStrRes.MinimumValue;
            columnIndex = dataGridViewNeedles.Columns.Add(minValue);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "MinValue";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // MaxValue
            DataGridViewTextBoxColumn maxValue = new DataGridViewTextBoxColumn();
            maxValue.Name = "MaximumValue";
            maxValue.HeaderText = PVcPanelDeviceLibStrRes.MaximumValue;
            columnIndex = dataGridViewNeedles.Columns.Add(maxValue);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "MaxValue";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // MinAngle
            DataGridViewTextBoxColumn angleMin = new DataGridViewTextBoxColumn();
            angleMin.Name = "MinimumAngle";
            angleMin.HeaderText = PVcPanelDeviceLibStrRes.MinimumAngle;
            columnIndex = dataGridViewNeedles.Columns.Add(angleMin);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "MinAngle";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // MaxAngle
            DataGridViewTextBoxColumn angleMax = new DataGridViewTextBoxColumn();
            angleMax.Name = "MaximumAngle";
            angleMax.HeaderText = PVcPanelDeviceLibStrRes.MaximumAngle;
            columnIndex = dataGridViewNeedles.Columns.Add(angleMax);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "MaxAngle";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Pegged
            DataGridViewCheckBoxColumn pegged = new DataGridViewCheckBoxColumn();
            pegged.Name = "Pegged";
            pegged.HeaderText = PVcPanelDeviceLibStrRes.Pegged;
            columnIndex = dataGridViewNeedles.Columns.Add(pegged);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "Pegged";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // ShowScale
            DataGridViewCheckBoxColumn showScale = new DataGridViewCheckBoxColumn();
            // CellFormatting and CurrentCellDirtyStateChanged look this column up by the name
            // "ShowScale", so renaming it changes how the tick cells lock.
            showScale.Name = "ShowScale";
            showScale.HeaderText = PVcPanelDeviceLibStrRes.ShowScale;
            columnIndex = dataGridViewNeedles.Columns.Add(showScale);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "ScaleVisible";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Fore Color
            ColorPickerColumn foreColor = new ColorPickerColumn();
            foreColor.Name = "ForeColor";
            foreColor.HeaderText = PVcPanelDeviceLibStrRes.AppearanceForegroundColor;
            columnIndex = dataGridViewNeedles.Columns.Add(foreColor);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "ForeColor";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Back Color
            ColorPickerColumn backColor = new ColorPickerColumn();
            backColor.Name = "BackColor";
            backColor.HeaderText = PVcPanelDeviceLibStrRes.AppearanceBackgroundColor;
            columnIndex = dataGridViewNeedles.Columns.Add(backColor);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "BackColor";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Appearance Length
            DataGridViewTextBoxColumn length = new DataGridViewTextBoxColumn();
            length.Name = "Length";
            length.HeaderText = PVcPanelDeviceLibStrRes.AppearanceLength;
            columnIndex = dataGridViewNeedles.Columns.Add(length);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "Length";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Thickness
            DataGridViewTextBoxColumn thickness = new DataGridViewTextBoxColumn();
            thickness.Name = "Thickness";
            thickness.HeaderText = PVcPanelDeviceLibStrRes.AppearanceThickness;
            columnIndex = dataGridViewNeedles.Columns.Add(thickness);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "Thickness";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Sharpness
            DataGridViewTextBoxColumn sharpness = new DataGridViewTextBoxColumn();
            sharpness.Name = "Sharpness";
            sharpness.HeaderText = PVcPanelDeviceLibStrRes.ApperanceSharpness;
            columnIndex = dataGridViewNeedles.Columns.Add(sharpness);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "Sharpness";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Center X
            DataGridViewTextBoxColumn centerX = new DataGridViewTextBoxColumn();
            centerX.Name = "CenterX";
            centerX.HeaderText = PVcPanelDeviceLibStrRes.AppearanceCenterX;
            columnIndex = dataGridViewNeedles.Columns.Add(centerX);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "CenterX";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            
            // Center Y
            DataGridViewTextBoxColumn centerY = new DataGridViewTextBoxColumn();
            centerY.Name = "CenterY";
            centerY.HeaderText = PVcPanelDeviceLibStrRes.AppearanceCenterY;
            columnIndex = dataGridViewNeedles.Columns.Add(centerY);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "CenterY";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Bi Color
            DataGridViewCheckBoxColumn biColor = new DataGridViewCheckBoxColumn();
            biColor.Name = "BiColor";
            biColor.HeaderText = PVcPanelDeviceLibStrRes.AppearanceBicolor;
            columnIndex = dataGridViewNeedles.Columns.Add(biColor);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "BiColor";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // Shadow
            DataGridViewCheckBoxColumn shadow = new DataGridViewCheckBoxColumn();
            shadow.Name = "Shadow";
            shadow.HeaderText = PVcPanelDeviceLibStrRes.AppearanceShadow;
            columnIndex = dataGridViewNeedles.Columns.Add(shadow);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "Shadow";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // MajorTicks
            DataGridViewTextBoxColumn majorTicks = new DataGridViewTextBoxColumn();
            majorTicks.Name = "MajorTicks";
            majorTicks.HeaderText = PVcPanelDeviceLibStrRes.ScaleMajorTicksMarks;
            columnIndex = dataGridViewNeedles.Columns.Add(majorTicks);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "MajorTicks";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            // MinorTicks
            DataGridViewTextBoxColumn minorTicks = new DataGridViewTextBoxColumn();
            minorTicks.Name = "MinorTicks";
            minorTicks.HeaderText = PVcPanelDeviceLibStrRes.ScaleMinorTicksMarks;
            columnIndex = dataGridViewNeedles.Columns.Add(minorTicks);
            dataGridViewNeedles.Columns[columnIndex].DataPropertyName = "MinorTicks";
            dataGridViewNeedles.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;

            dataGridViewNeedles.ResumeLayout();
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expr">The expr.</param>
        /// <returns></returns>
        private static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            // The lambda body must be a plain member access such as () => n.MinValue. Any other
            // expression fails this cast.
            var body = (MemberExpression)expr.Body;
            return body.Member.Name;
        }


        /// <summary>
        /// Deletes the selected rows.
        /// </summary>
        private void DeleteSelectedRows()
        {
            // Row indexes are copied out before anything is removed, because each removal changes
            // SelectedRows and shifts the indexes of the rows below it. The collection is not
            // ordered, hence the sort.
            DataGridViewSelectedRowCollection rows = this.dataGridViewNeedles.SelectedRows;
            // Store the selected rows of list first.
            // because the selectedRows property will change when 
            // already deleted one/some.
            // It is in random order in collection.
            List<int> listSelected = new List<int>();
            foreach (DataGridViewRow dataGridViewRow in rows)
            {
                listSelected.Add(dataGridViewRow.Index);
            }
            // sort it into ascending.
            listSelected.Sort();

            // deletes the selected rows
            // Realize from bottom row
            for (int i = listSelected.Count - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the lower indexes still waiting in
                // listSelected valid. For example, with rows 1 and 3 selected, row 3 goes first
                // and row 1 still points at the same needle.
                int rowIndex = listSelected[i];
                // deletes current row.
                this.m_Needles.Remove(m_Needles[rowIndex]);
                // for flag
                int posOfRemove = GetPositionInListWithFlag(rowIndex);
                Needle needleTemp = this.m_NeedlesWithFlag[posOfRemove];
                // The same rule as single-row delete applies. Unsaved needles (no Id) leave the
                // flag list, and stored ones are flagged Delete.
                if (!needleTemp.Id.HasValue)
                {
                    // just added, not in the database yet.
                    this.m_NeedlesWithFlag.Remove(needleTemp);
                }
                else
                {
                    // already in the database, set delete flag.
                    needleTemp.Flag = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Delete;
                }
            }

            // updates current cell and delete button visibility.
            this.UpdateCurCellAndButtonVisible(0);
        }

        /// <summary>
        /// Updates the current cell and button visibility.
        /// </summary>
        /// <param name="CurRowIndex">Index of the cur row.</param>
        private void UpdateCurCellAndButtonVisible(int CurRowIndex)
        {
            // deselects all cells
            foreach (DataGridViewRow row in this.dataGridViewNeedles.Rows)
            {
                // Cells are cleared one by one as well, because a cell can still be selected when
                // its row is not.
                row.Selected = false;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.Selected = false; // cell also be selected in some condition.     
                }
            }
            // update current cell to the given row
            this.dataGridViewNeedles.CurrentCell = this.dataGridViewNeedles.Rows[CurRowIndex].Cells[0];

            // current add button's visibility depends on count of rows.
            this.addButton.Enabled = (this.m_Needles.Count < MAX_ROWS);

            // current delete button's visibility depends on count of rows.
            // There won't be any selected cell or row
            this.deleteButton.Enabled =
                (this.m_Needles.Count > MIN_ROWS) &&
                (this.dataGridViewNeedles.SelectedRows.Count > 0);
        }
        #endregion


        #region paste copy

		/// <summary>
		/// Copies to clipboard tool strip menu item_ click.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

		/// <summary>
		/// Pastes the clipboard tool strip menu item_ click.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PasteClipboardValue();
        }

		/// <summary>
		/// Datas the grid view needles_ key down.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void dataGridViewNeedles_KeyDown(object sender, KeyEventArgs e)
        {
            // Any exception from clipboard access or from the edits is reported as a copy/paste
            // failure and does not reach the form.
            try
            {
                // copy ctrl+c
                if (e.Control && e.KeyCode == Keys.C)
                {
                    CopyToClipboard();
                    // Marking Ctrl+C as handled stops the grid's own copy from running as well.
                    e.Handled = true;
                }
                // paste ctrl+v
                else if (e.Control && e.KeyCode == Keys.V)
                {
                    PasteClipboardValue();
                }
                // cut ctrl+x
                else if (e.Control && e.KeyCode == Keys.X)
                {
                    int selectedRowsCount = this.dataGridViewNeedles.SelectedRows.Count;
                    // Cut and Delete act only on whole selected rows. With just cells selected,
                    // these keys are left to the grid.
                    if (selectedRowsCount > 0)
                    {
                        if (MessageBox.Show(PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage, PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            // At least MIN_ROWS rows must remain after the selected rows are
                            // removed. For example, with 2 rows and 2 selected, nothing is cut.
                            if (this.dataGridViewNeedles.Rows.Count >= MIN_ROWS + selectedRowsCount)
                            {
                                // The rows are copied before they are deleted, because once
                                // removed they can no longer be put on the clipboard.
                                CopyToClipboard();
                                DeleteSelectedRows();
                                e.Handled = true;
                            }
                            else
                            {
                                MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        else
                        {
                            // This message is shown when the user cancels the confirmation.
                            MessageBox.Show(PVcPanelDeviceLibStrRes.CannotDeleteRowsMessage, PVcPanelDeviceLibStrRes.Informational, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                // delete
                else if (e.KeyCode == Keys.Delete)
                {
                    int selectedRowsCount = this.dataGridViewNeedles.SelectedRows.Count;
                    if (selectedRowsCount > 0)
                    {
                        if (MessageBox.Show(PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage, PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            if (this.dataGridViewNeedles.Rows.Count >= MIN_ROWS + selectedRowsCount)
                            {
                                DeleteSelectedRows();
                                e.Handled = true;
                            }
                            else
                            {
                                MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        else
                        {
                            MessageBox.Show(PVcPanelDeviceLibStrRes.CannotDeleteRowsMessage, PVcPanelDeviceLibStrRes.Informational, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = PVcPanelDeviceLibStrRes.FailedCopyPaste + ex.Message;
                string title = PVcPanelDeviceLibStrRes.CopyPaste;
                MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

		/// <summary>
		/// Copies to clipboard.
		/// </summary>
        private void CopyToClipboard()
        {
            // GetClipboardContent returns null when nothing is selected. The result is recorded so
            // paste can refuse to use older clipboard text.
            DataObject dataO = this.dataGridViewNeedles.GetClipboardContent();
            if (dataO != null)
            {
                Clipboard.SetDataObject(dataO);
                copySucceed = true;
            }
            else
            {
                copySucceed = false;
            }
        }

		/// <summary>
		/// Pastes the clipboard value.
		/// </summary>
        private void PasteClipboardValue()
        {
            // If the last copy produced nothing, paste does nothing rather than pasting older
            // clipboard text. The flag starts true so that text copied elsewhere can be pasted
            // before any copy in this grid.
            if (this.copySucceed)
            {
                if (this.dataGridViewNeedles.SelectedCells.Count == 0)
                {
                    MessageBox.Show(PVcPanelDeviceLibStrRes.SelectCellBeforePasteMessage, PVcPanelDeviceLibStrRes.Paste, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Pasting starts at the smallest row and smallest column found among the selected
                // cells. These are taken independently, so the start cell does not have to be
                // selected itself.
                DataGridViewCell selectedCell = GetStartCell(this.dataGridViewNeedles);
                // Rows and columns follow the tab and CRLF layout that the grid's own copy
                // produces.
                Dictionary<int, Dictionary<int, string>> clipboardValues = ClipBoardValues(Clipboard.GetText());

                // for flag
                bool valueChanged = false; // changed, need for flag

                int iRowIndex = selectedCell.RowIndex;

                foreach (int iRow in clipboardValues.Keys)
                {
                    bool valueChangedTemp = false;

                    // for flag, must be inside foreach row to assign valueChangedTemp to false each row.
                    int posInListWithFlag = GetPositionInListWithFlag(iRowIndex);
                    int iColIndex = selectedCell.ColumnIndex;

                    foreach (int iCol in clipboardValues[iRow].Keys)
                    {
                        // Clipboard cells that fall past the last grid row or column are skipped,
                        // so pasting never adds rows.
                        if ((iColIndex <= dataGridViewNeedles.Columns.Count - 1) &&
                            (iRowIndex <= dataGridViewNeedles.Rows.Count - 1))
                        {
                            DataGridViewCell curCell = dataGridViewNeedles[iColIndex, iRowIndex];
                            string columnName = dataGridViewNeedles.Columns[iColIndex].DataPropertyName;
                            // Only cells that are part of the selection receive a value. The
                            // column index still advances over skipped cells, so the clipboard
                            // layout stays aligned with the grid.
                            if (curCell.Selected)
                            {
                                string cellValue = clipboardValues[iRow][iCol];
                                if (columnName.Equals(GetPropertyName<uint>(() => m_Needles[iRowIndex].BackColor)))
                                {
                                    uint result;
                                    // Colours are pasted as unsigned whole numbers. Text that does
                                    // not parse leaves the cell unchanged, with no message.
                                    bool convertOk = uint.TryParse(cellValue, out result);
                                    if (convertOk)
                                    {
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((uint)curCell.Value).Equals(result))
                                        {
                                            // Paste writes to both lists directly. Setting the
                                            // bound property does not go through the grid edit
                                            // path, so the flag list would otherwise miss the
                                            // change.
                                            this.m_Needles[iRowIndex].BackColor = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].BackColor = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<bool>(() => m_Needles[iRowIndex].BiColor)))
                                {
                                    bool result;
                                    string smallLetterStr = cellValue.ToLower();
                                    // Booleans accept "1" or "0", and "true" or "false" in any
                                    // letter case. Anything else leaves the cell as it is.
                                    bool convertOk = (cellValue.Equals("1") ||
                                        cellValue.Equals("0") ||
                                        smallLetterStr.Equals("true") ||
                                        smallLetterStr.Equals("false"));
                                    if (convertOk)
                                    {
                                        result = (cellValue.Equals("1") ||
                                            smallLetterStr.Equals("true"));
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((bool)curCell.Value).Equals(result))
                                        {
                                            this.m_Needles[iRowIndex].BiColor = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].BiColor = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<double>(() => m_Needles[iRowIndex].CenterX)))
                                {
                                        // The validator is called in paste mode, so out-of-range
                                        // values are skipped without a message box.
                                        if (!IsInvalidCenterXY(cellValue, curCell, true))
                                        {
                                            double result;
                                            bool convertOk = double.TryParse(cellValue, out result);
                                            if (convertOk)
                                            {
                                                if (curCell.Value == null || !((double)curCell.Value).Equals(result))
                                                {
                                                    this.m_Needles[iRowIndex].CenterX = result;
                                                    this.m_NeedlesWithFlag[posInListWithFlag].CenterX = result;
                                                    valueChangedTemp = true;
                                                }
                                            }
                                        }
                                }
                                else if (columnName.Equals(GetPropertyName<double>(() => m_Needles[iRowIndex].CenterY)))
                                {
                                        if (!IsInvalidCenterXY(cellValue, curCell, true))
                                        {
                                            double result;
                                            bool convertOk = double.TryParse(cellValue, out result);
                                            if (convertOk)
                                            {
                                                if (curCell.Value == null || !((double)curCell.Value).Equals(result))
                                                {
                                                    this.m_Needles[iRowIndex].CenterY = result;
                                                    this.m_NeedlesWithFlag[posInListWithFlag].CenterY = result;
                                                    valueChangedTemp = true;
                                                }
                                            }
                                        }
                                }
                                else if (columnName.Equals(GetPropertyName<uint>(() => m_Needles[iRowIndex].ForeColor)))
                                {
                                    uint result;
                                    bool convertOk = uint.TryParse(cellValue, out result);
                                    if (convertOk)
                                    {
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((uint)curCell.Value).Equals(result))
                                        {
                                            this.m_Needles[iRowIndex].ForeColor = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].ForeColor = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<uint>(() => m_Needles[iRowIndex].Length)))
                                {
                                    // An empty property name is enough because paste mode never
                                    // shows the formatted message.
                                    if (!IsInvalidLengthThickness(cellValue, String.Empty, curCell, true))
                                    {
                                        uint result;
                                        bool convertOk = uint.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((uint)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].Length = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].Length = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<uint>(() => m_Needles[iRowIndex].MajorTicks)))
                                {
                                    // Ticks are pasted even when ShowScale is off. The read-only
                                    // state from CellFormatting is not checked here.
                                    if (!IsInvalidMajorMinorTick(cellValue, String.Empty, curCell, true))
                                    {
                                        uint result;
                                        bool convertOk = uint.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((uint)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].MajorTicks = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].MajorTicks = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<float>(() => m_Needles[iRowIndex].MaxAngle)))
                                {
                                    if (!IsInvalidMinMaxAngle(cellValue, String.Empty, curCell, true))
                                    {
                                        float result;
                                        bool convertOk = float.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((float)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].MaxAngle = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].MaxAngle = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<double>(() => m_Needles[iRowIndex].MaxValue)))
                                {
                                    if (!IsInvalidMinMaxValue(cellValue, String.Empty, curCell, true))
                                    {
                                        double result;
                                        bool convertOk = double.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((double)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].MaxValue = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].MaxValue = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<float>(() => m_Needles[iRowIndex].MinAngle)))
                                {
                                    if (!IsInvalidMinMaxAngle(cellValue, String.Empty, curCell, true))
                                    {
                                        float result;
                                        bool convertOk = float.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((float)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].MinAngle = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].MinAngle = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<uint>(() => m_Needles[iRowIndex].MinorTicks)))
                                {
                                    if (!IsInvalidMajorMinorTick(cellValue, String.Empty, curCell, true))
                                    {
                                        uint result;
                                        bool convertOk = uint.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((uint)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].MinorTicks = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].MinorTicks = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<double>(() => m_Needles[iRowIndex].MinValue)))
                                {
                                    if (!IsInvalidMinMaxValue(cellValue, String.Empty, curCell, true))
                                    {
                                        double result;
                                        bool convertOk = double.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((double)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].MinValue = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].MinValue = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<bool>(() => m_Needles[iRowIndex].Pegged)))
                                {
                                    bool result;
                                    string smallLetterStr = cellValue.ToLower();
                                    bool convertOk = (cellValue.Equals("1") ||
                                        cellValue.Equals("0") ||
                                        smallLetterStr.Equals("true") ||
                                        smallLetterStr.Equals("false"));
                                    if (convertOk)
                                    {
                                        result = (cellValue.Equals("1") ||
                                            smallLetterStr.Equals("true"));
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((bool)curCell.Value).Equals(result))
                                        {
                                            this.m_Needles[iRowIndex].Pegged = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].Pegged = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<string>(() => m_Needles[iRowIndex].ReadTag)))
                                {
                                    string result = cellValue;
                                    // A tag is accepted only if it matches an entry in the tag
                                    // list exactly, including letter case.
                                    bool convertOk = IsCurValueInTagList(cellValue);
                                    if (convertOk)
                                    {
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((string)curCell.Value).Equals(result))
                                        {
                                            this.m_Needles[iRowIndex].ReadTag = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].ReadTag = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<bool>(() => m_Needles[iRowIndex].ScaleVisible)))
                                {
                                    bool result;
                                    string smallLetterStr = cellValue.ToLower();
                                    bool convertOk = (cellValue.Equals("1") ||
                                        cellValue.Equals("0") ||
                                        smallLetterStr.Equals("true") ||
                                        smallLetterStr.Equals("false"));
                                    if (convertOk)
                                    {
                                        result = (cellValue.Equals("1") ||
                                            smallLetterStr.Equals("true"));
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((bool)curCell.Value).Equals(result))
                                        {
                                            this.m_Needles[iRowIndex].ScaleVisible = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].ScaleVisible = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<bool>(() => m_Needles[iRowIndex].Shadow)))
                                {
                                    bool result;
                                    string smallLetterStr = cellValue.ToLower();
                                    bool convertOk = (cellValue.Equals("1") ||
                                        cellValue.Equals("0") ||
                                        smallLetterStr.Equals("true") ||
                                        smallLetterStr.Equals("false"));
                                    if (convertOk)
                                    {
                                        result = (cellValue.Equals("1") ||
                                            smallLetterStr.Equals("true"));
                                        // only changes cell value and List<Needle> value when they are 
                                        // different, including error cell value.
                                        if (curCell.Value == null || !((bool)curCell.Value).Equals(result))
                                        {
                                            this.m_Needles[iRowIndex].Shadow = result;
                                            this.m_NeedlesWithFlag[posInListWithFlag].Shadow = result;
                                            valueChangedTemp = true;
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<float>(() => m_Needles[iRowIndex].Sharpness)))
                                {
                                    if (!IsInvalidSharpness(cellValue, String.Empty, curCell, true))
                                    {
                                        float result;
                                        bool convertOk = float.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((float)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].Sharpness = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].Sharpness = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                else if (columnName.Equals(GetPropertyName<uint>(() => m_Needles[iRowIndex].Thickness)))
                                {
                                    if (!IsInvalidLengthThickness(cellValue, String.Empty, curCell, true))
                                    {
                                        uint result;
                                        bool convertOk = uint.TryParse(cellValue, out result);
                                        if (convertOk)
                                        {
                                            // only changes cell value and List<Needle> value when they are 
                                            // different, including error cell value.
                                            if (curCell.Value == null || !((uint)curCell.Value).Equals(result))
                                            {
                                                this.m_Needles[iRowIndex].Thickness = result;
                                                this.m_NeedlesWithFlag[posInListWithFlag].Thickness = result;
                                                valueChangedTemp = true;
                                            }
                                        }
                                    }
                                }
                                // updates the changed cell value flag only permit when curCell is true.
                                if (valueChangedTemp)
                                {
                                    valueChanged = true;
                                    if (m_NeedlesWithFlag[posInListWithFlag].Flag ==
                                        JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Unchanged)
                                    {
                                        m_NeedlesWithFlag[posInListWithFlag].Flag =
                                            JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EditFlagEnum.Update;
                                    }
                                }                             
                            }
                        }
                        iColIndex++;
                    }
                    iRowIndex++;
                }
                // for flag
                if (valueChanged)
                {
                    // The grid is refreshed and the current cell moved back to the start row only
                    // when at least one value actually changed.
                    this.UpdateCurCellAndButtonVisible(selectedCell.RowIndex);
                }
            }
        }

		/// <summary>
		/// Determines whether [is cur value in tag list] [the specified value string].
		/// </summary>
		/// <param name="valueStr">The value string.</param>
		/// <returns>
		///   <c>true</c> if [is cur value in tag list] [the specified value string]; otherwise, <c>false</c>.
		/// </returns>
        private bool IsCurValueInTagList(string valueStr)
        {
            foreach (string tag in this.m_NeedlesOrignal.TagList)
            {
                if (tag.Equals(valueStr))
                {
                    return true;
                }
            }
            return false;
        }

        // Gets the selected cell first row and first column.
        private DataGridViewCell GetStartCell(DataGridView dgView)
        {
            // Returns null for an empty selection. Paste checks for that before calling.
            if (dgView.SelectedCells.Count == 0)
                return null;
            // Starts from the last row and column, so the minimum over the selected cells is
            // always found.
            int rowIndex = dgView.Rows.Count - 1;
            int colIndex = dgView.Columns.Count - 1;

            foreach (DataGridViewCell dgvCell in dgView.SelectedCells)
            {
                if (dgvCell.RowIndex < rowIndex)
                    rowIndex = dgvCell.RowIndex;
                if (dgvCell.ColumnIndex < colIndex)
                    colIndex = dgvCell.ColumnIndex;
            }
            // The grid indexer takes the column first, then the row.
            return dgView[colIndex, rowIndex];
        }

        // Creates a dictionary from the clipboard string value.
        private Dictionary<int, Dictionary<int, string>> ClipBoardValues(
            string clipboardValue)
        {
            // Dictionary<int (row index), Dictionary<int (columnindex),string (text value)>>
            Dictionary<int, Dictionary<int, string>> copyValues =
                new Dictionary<int, Dictionary<int, string>>();

            // splits the string using "\r\n".
            String[] lines = Regex.Split(clipboardValue, "\r\n");

            for (int iLine = 0; iLine <= lines.Length - 1; iLine++)
            {
                copyValues[iLine] = new Dictionary<int, string>();

                // Cells are split on tabs, and the position within the line becomes the column
                // offset from the start cell.
                string[] lineContent = lines[iLine].Split(new char[] { '\t' });

                //empty row, need to fill it up
                if (lineContent.Length == 0)
                    copyValues[iLine][0] = string.Empty;
                else
                {
                    for (int i = 0; i <= lineContent.Length - 1; i++)
                        copyValues[iLine][i] = lineContent[i];
                }
            }
            return copyValues;
        }

        #endregion
	}
}
