/*
 * Runs a modal WinForms dialog that edits a list of trend pens (read tag, colour, line style, line
 * width) in a grid and writes the result back to the TrendPens object it was given. The
 * constructor makes two working copies of each pen: m_Pens is bound to the grid, and
 * m_PensWithFlag mirrors it but also carries each pen's edit flag and keeps deleted pens that have
 * an Id, marked Deleted. Grid edits, adds, deletes and pastes update both lists, and
 * GetPositionInListWithFlag maps a grid row to its place in the flagged list by skipping Deleted
 * entries. Cell validation and paste share the same width and style checks, with a switch that
 * silences message boxes during paste. The flagged list replaces m_TrendPens.Items in FormClosed,
 * unless the cancel button cleared saveFormClosed first.
 */
namespace JALROTIX.PanelDeviceLibrary.Designtime
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using CommonLibrary.Designtime.DataGridView;
    using MetaObjects;
    using PVcCommonLibrary.Designtime.Enumerations;
    using PVcCommonLibrary.Designtime.TypeConverters;

    public class PensEditorDialog : Form
    {
        #region Fields
        /// <summary>
        /// Lowest and highest line width accepted by IsInvalidLineWeight, inclusive. A Dashed line
        /// style also requires the width to equal MINIMUM_LINE_WIDTH exactly.
        /// </summary>
        private const int MINIMUM_LINE_WIDTH = 1;
        private const int MAXIMUM_LINE_WIDTH = 100;
        /// <summary>
        /// Upper limit on the number of pens. addButton_Click refuses to add at this count, and
        /// UpdateCurCellAndButtonVisible disables the add button once m_Pens reaches it.
        /// </summary>
        private const int MAX_ROWS = 6;
        /// <summary>
        /// Lower bound used by deleteButton_Click when no whole row is selected: the current row is
        /// removed only while more than MIN_ROWS rows exist.
        /// </summary>
        private const int MIN_ROWS = 1;
        /// <summary>
        /// Tells PensEditorDialog_FormClosed whether to write the edits back. It starts true and
        /// only cancelButton_Click sets it to false.
        /// </summary>
        private bool saveFormClosed = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds two separate copies of every incoming pen, both carrying the source Id and Flag.
        /// Keeping them apart means grid edits never touch the caller's pens until FormClosed
        /// assigns the flagged list.
        /// </summary>
        public PensEditorDialog(TrendPens trendPens)
        {
            this.InitializeComponent();
            this.m_TrendPens = trendPens;
            this.m_Pens = new BindingList<TrendPen>();
            this.m_PensWithFlag = new List<TrendPen>();
            foreach (var pen in this.m_TrendPens.Items)
            {
                var penCopy = new TrendPen();
                // First copy goes into the grid-bound list; isNewAdded false keeps the Id so later
                // deletes can tell stored pens from new ones.
                this.CopyToDestination(pen, ref penCopy, false, false);
                this.m_Pens.Add(penCopy);

                // Second, independent copy for the flagged list, so setting Flag on it never
                // changes the pen the grid shows.
                var penCopyWithFlag = new TrendPen();
                this.CopyToDestination(pen, ref penCopyWithFlag, false, false);
                this.m_PensWithFlag.Add(penCopyWithFlag);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Grid data source. It holds only pens that are currently visible, in grid row order, so
        /// its index equals the grid row index.
        /// </summary>
        private BindingList<TrendPen> m_Pens { get; set; }

        /// <summary>
        /// Pens in the same order as m_Pens, plus deleted pens that have an Id, which stay in place
        /// with Flag Deleted. This is the list handed back on close.
        /// </summary>
        private List<TrendPen> m_PensWithFlag { get; set; }

        /// <summary>
        /// The caller's object. It supplies the device name and type, the tag list for the ReadTag
        /// column, and receives the edited Items on close.
        /// </summary>
        public TrendPens m_TrendPens { get; set; }
        #endregion

        #region Events

        /// <summary>
        /// Sets up the grid before any rows are drawn, then builds the columns and selects row 0.
        /// </summary>
        private void PensEditorDialog_Load(object sender, EventArgs e)
        {
            // With no placeholder "new row", Rows.Count equals m_Pens.Count, which the row-count
            // checks in add and delete rely on.
            this.dataGridViewPens.AllowUserToAddRows = false;
            this.dataGridViewPens.AllowUserToDeleteRows = false;
            // Copied text carries no header row, so it can be pasted back into cells that line up
            // one for one with the grid columns.
            this.dataGridViewPens.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            var deviceName = this.m_TrendPens.DeviceName;
            var devType = this.m_TrendPens.DeviceType;
            this.nameLabel.Text = deviceName;
            this.typeLabel.Text = DeviceManager.FindPanelDeviceInfoByDeviceEnum(devType).DisplayName;
            // Columns must exist before UpdateCurCellAndButtonVisible sets CurrentCell to column 0
            // of row 0, so this order is required and TrendPens must hold at least one pen.
            this.LoadGridValuesFromListOfStates();
            this.UpdateCurCellAndButtonVisible(0);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog; saveFormClosed is still true, so
            // FormClosed commits the flagged list.
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Must be cleared before the dialog closes so PensEditorDialog_FormClosed leaves
            // m_TrendPens.Items unchanged. The cancel button is also the form's CancelButton, so
            // Esc takes this path too.
            this.saveFormClosed = false;
            this.DialogResult = DialogResult.Cancel;
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // Rows.Count equals m_Pens.Count because the grid allows no add row, so this caps the
            // list at MAX_ROWS.
            if (this.dataGridViewPens.Rows.Count >= MAX_ROWS)
            {
                var msg = string.Format(PVcPanelDeviceLibStrRes.CannotAddMoreRowsMessage, MAX_ROWS);
                MessageBox.Show(msg, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Appends a copy of the last pen after it; the new row is then made current, which
            // scrolls it into view.
            this.AddOneNewRowForDatasource(this.m_Pens.Count - 1);
            this.UpdateCurCellAndButtonVisible(this.m_Pens.Count - 1);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // SelectedRows counts only whole rows picked through the row header, not single
            // selected cells.
            var iCount = this.dataGridViewPens.SelectedRows.Count;
            if (iCount == 0)
            {
                // With no whole row selected, the current row is deleted, but only if at least one
                // other row would remain.
                if (this.dataGridViewPens.Rows.Count >= (MIN_ROWS + 1))
                {
                    if (MessageBox.Show(
                        PVcPanelDeviceLibStrRes.DeleteCurrentStateMessage,
                        PVcPanelDeviceLibStrRes.Delete,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        var curRowIndex = this.dataGridViewPens.CurrentRow.Index;
                        // Removing from the bound list removes the grid row as well; the flagged
                        // entry is found afterwards by the same index, which still maps to it
                        // because deleted entries are skipped.
                        this.m_Pens.Remove(this.m_Pens[curRowIndex]);

                        var curPosInPensWithFlag = this.GetPositionInListWithFlag(curRowIndex);

                        var pensWithFlag = this.m_PensWithFlag[curPosInPensWithFlag];
                        // A pen with no Id was added in this dialog and never stored, so it is
                        // dropped outright; a stored pen is kept and marked Deleted so the caller
                        // receives it on close.
                        if (!pensWithFlag.Id.HasValue)
                        {
                            this.m_PensWithFlag.Remove(pensWithFlag);
                        }
                        else
                        {
                            pensWithFlag.Flag = EditFlagEnum.Deleted;
                        }

                        this.UpdateCurCellAndButtonVisible(0);
                    }
                }
                else
                {
                    MessageBox.Show(
                        PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            else
            {
                // At least one row must survive: for example 3 rows with 3 selected fails 3 >= 4
                // and shows the warning instead.
                if (this.dataGridViewPens.Rows.Count >= (iCount + 1))
                {
                    if (MessageBox.Show(
                        PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage,
                        PVcPanelDeviceLibStrRes.Delete,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question) == DialogResult.OK)
                    {
                        this.DeleteSelectedRows();
                    }
                }
                else
                {
                    MessageBox.Show(PVcPanelDeviceLibStrRes.MinimumOneStateMessage, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Validates a committed cell edit for the line width and line style columns only; setting
        /// e.Cancel keeps the editor open on the bad value.
        /// </summary>
        private void dataGridViewPens_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Columns are matched by DataPropertyName, which holds TrendPen property names, so the
            // names are read from the pen type through GetPropertyName.
            var fieldName = this.dataGridViewPens.Columns[e.ColumnIndex].DataPropertyName;
            var curCell = this.dataGridViewPens.Rows[e.RowIndex].Cells[e.ColumnIndex];

            var pTemp = new TrendPen();
            // Any column other than LineWeight and LineStyle (ReadTag, LineColor) is accepted
            // without checks.
            if (!fieldName.Equals(GetPropertyName(() => pTemp.LineWeight)) &
                !fieldName.Equals(GetPropertyName(() => pTemp.LineStyle)))
            {
                return;
            }

            if (fieldName.Equals(GetPropertyName(() => pTemp.LineWeight)))
            {
                // e.FormattedValue is the text typed in the editor, not yet stored in the cell.
                e.Cancel = this.IsInvalidLineWeight(curCell, e.FormattedValue.ToString(), false);
                return;
            }

            if (fieldName.Equals(GetPropertyName(() => pTemp.LineStyle)))
            {
                // The combo box value is converted to EnumLineStyle through the same converter
                // used when pasting text.
                var converter = new LineStyleEnumConverter();
                var lineStyle = (EnumLineStyle)converter.ConvertFrom(e.FormattedValue);

                e.Cancel = this.IsInvalidLineStyle(curCell, lineStyle, false);
            }
        }

        /// <summary>
        /// Returns true when the proposed style is not allowed together with the row's current
        /// width: Dashed needs width MINIMUM_LINE_WIDTH, and a width cell that does not parse as an
        /// int rejects any style. With isPaste true it only reports the result, without message
        /// boxes or editor changes.
        /// </summary>
        private bool IsInvalidLineStyle(DataGridViewCell curCell, EnumLineStyle valueEnum, bool isPaste)
        {
            var invalid = false;
            // The width is read through the column Name "LineWidth" set in
            // LoadGridValuesFromListOfStates, not through the property name LineWeight.
            var lineWidthObj = this.dataGridViewPens.Rows[curCell.RowIndex].Cells["LineWidth"].Value;
            int lineWidth;
            var parseOk = int.TryParse(lineWidthObj.ToString(), out lineWidth);
            if (parseOk)
            {
                // Example: width 3 with Dashed is rejected; width 1 with Dashed, or any width with
                // Solid, is accepted.
                if (!lineWidth.Equals(MINIMUM_LINE_WIDTH) && valueEnum.Equals(EnumLineStyle.Dashed))
                {
                    if (!isPaste)
                    {
                        MessageBox.Show(
                            PVcPanelDeviceLibStrRes.DashedLineWidthMustBe1Message,
                            PVcPanelDeviceLibStrRes.Warning,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        object valueConverted = curCell.Value.ToString();
                        var cb = this.dataGridViewPens.EditingControl as ComboBox;
                        // Switches the open combo editor to Solid after the warning so the user
                        // sees a value that fits the current width.
                        cb.SelectedItem = EnumLineStyle.Solid;
                    }

                    invalid = true;
                }
            }
            else
            {
                // Width text that is not an integer makes every style invalid here, and the editor
                // is restored to the cell's stored style text.
                if (!isPaste)
                {
                    MessageBox.Show(
                        PVcPanelDeviceLibStrRes.DashedLineWidthMustBe1Message,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    if (curCell.Value != null)
                    {
                        var lineStyleTmp = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(lineStyleTmp))
                        {
                            this.dataGridViewPens.EditingControl.Text = lineStyleTmp;
                        }
                    }
                }

                invalid = true;
            }

            return invalid;
        }

        /// <summary>
        /// Returns true when the proposed width text is empty, not an integer, other than
        /// MINIMUM_LINE_WIDTH while the row is Dashed, or outside
        /// MINIMUM_LINE_WIDTH..MAXIMUM_LINE_WIDTH. Outside paste it shows a warning and puts the
        /// cell's stored value back into the editor.
        /// </summary>
        private bool IsInvalidLineWeight(DataGridViewCell curCell, string valueStr, bool isPaste)
        {
            var invalid = false;
            // The row's current line style, read through the column Name "LineStyle", decides
            // whether the dashed rule or the range rule applies.
            var lineStyle = this.dataGridViewPens.Rows[curCell.RowIndex].Cells["LineStyle"].Value;
            var propDisplayName = this.dataGridViewPens.Columns["LineWidth"].HeaderText;
            // One message, built before the checks, serves the empty, non-numeric and out-of-range
            // cases; it names the column header, the rejected text and the allowed range.
            var errMsg = string.Format(
                PVcPanelDeviceLibStrRes.InvalidWholeNumberWithPropNameMessage,
                propDisplayName,
                valueStr,
                MINIMUM_LINE_WIDTH,
                MAXIMUM_LINE_WIDTH);
            if (string.IsNullOrEmpty(valueStr))
            {
                if (!isPaste)
                {
                    MessageBox.Show(errMsg, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (curCell.Value != null)
                    {
                        var lineWidth = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(lineWidth))
                        {
                            this.dataGridViewPens.EditingControl.Text = lineWidth;
                        }
                    }
                }

                invalid = true;
            }
            else
            {
                int lineWidth;
                var parseOk = int.TryParse(valueStr, out lineWidth);
                if (!parseOk)
                {
                    if (!isPaste)
                    {
                        MessageBox.Show(errMsg, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (curCell.Value != null)
                        {
                            var lineWidthTmp = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(lineWidthTmp))
                            {
                                this.dataGridViewPens.EditingControl.Text = lineWidthTmp;
                            }
                        }
                    }

                    invalid = true;
                }
                else if (lineStyle.Equals(EnumLineStyle.Dashed))
                {
                    if (lineWidth != MINIMUM_LINE_WIDTH)
                    {
                        if (!isPaste)
                        {
                            MessageBox.Show(
                                PVcPanelDeviceLibStrRes.DashedLineWidthMustBe1Message,
                                PVcPanelDeviceLibStrRes.Warning,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            if (curCell.Value != null)
                            {
                                var lineWidthTmp = curCell.Value.ToString();
                                if (!string.IsNullOrEmpty(lineWidthTmp))
                                {
                                    this.dataGridViewPens.EditingControl.Text = lineWidthTmp;
                                }
                            }
                        }

                        invalid = true;
                    }
                }
                else if (lineWidth < MINIMUM_LINE_WIDTH ||
                         lineWidth > MAXIMUM_LINE_WIDTH)
                {
                    if (!isPaste)
                    {
                        MessageBox.Show(errMsg, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (curCell.Value != null)
                        {
                            var lineWidthTmp = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(lineWidthTmp))
                            {
                                this.dataGridViewPens.EditingControl.Text = lineWidthTmp;
                            }
                        }
                    }

                    invalid = true;
                }
            }

            return invalid;
        }

        /// <summary>
        /// Draws a one-based row number in each row header, left-padded with zeros to the digit
        /// count of the row total, so 12 rows show row 3 as "03".
        /// </summary>
        private void dataGridViewPens_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            var rowIdx = (e.RowIndex + 1).ToString();
            var rowsCount = this.dataGridViewPens.Rows.Count.ToString().Trim();

            while (rowIdx.Length < rowsCount.Length)
            {
                rowIdx = "0" + rowIdx;
            }

            var size = e.Graphics.MeasureString(rowIdx, this.Font);
            // The header is widened to the text width plus 20 pixels when needed and never
            // narrowed here, so it keeps the widest width it has needed.
            if (this.dataGridViewPens.RowHeadersWidth < (int)(size.Width + 20))
            {
                this.dataGridViewPens.RowHeadersWidth = (int)(size.Width + 20);
            }

            Brush b = SystemBrushes.ControlText;
            // The number is drawn 15 pixels from the row's left edge and centred vertically in the
            // row.
            e.Graphics.DrawString(
                rowIdx,
                this.Font,
                b,
                e.RowBounds.Location.X + 15,
                (e.RowBounds.Location.Y + (e.RowBounds.Height - size.Height) / 2));
        }

        /// <summary>
        /// Mirrors a committed grid edit into the flagged list. The row comes from CurrentCell, so
        /// it assumes the change happened in the current row.
        /// </summary>
        private void dataGridViewPens_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            this.dataGridViewPens.Rows[e.RowIndex].ErrorText = string.Empty;

            var curOnlyRowIndex = this.dataGridViewPens.CurrentCell.RowIndex;
            var curPosInPensWithFlag = this.GetPositionInListWithFlag(curOnlyRowIndex);
            var pensWithFlag = this.m_PensWithFlag[curPosInPensWithFlag];

            // isForEndEdit true copies only the four pen values and leaves the flagged entry's Id
            // and Flag as they are.
            this.CopyToDestination(this.m_Pens[curOnlyRowIndex], ref pensWithFlag, false, true);

            // Only an untouched pen becomes Edited; a pen already marked New stays New.
            if (pensWithFlag.Flag == EditFlagEnum.None)
            {
                pensWithFlag.Flag = EditFlagEnum.Edited;
            }
        }

        /// <summary>
        /// The copy/paste context menu is attached on the first click that leaves cells selected
        /// and is then kept.
        /// </summary>
        private void dataGridViewPens_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dataGridViewPens.SelectedCells.Count > 0)
            {
                this.dataGridViewPens.ContextMenuStrip = this.copyPasteContextMenuStrip;
            }
        }

        private void PensEditorDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.saveFormClosed)
            {
                this.m_TrendPens.Items = this.m_PensWithFlag;
            }
        }

        /// <summary>
        /// Changes the selection mode by where the mouse is pressed: a row header switches to row
        /// selection and a column header to column selection. Clicking inside cells keeps the
        /// current mode.
        /// </summary>
        private void dataGridViewPens_MouseDown(object sender, MouseEventArgs e)
        {
            var hti = this.dataGridViewPens.HitTest(e.X, e.Y);
            // HitTest gives column -1 over a row header and row -1 over a column header.
            if ((hti.ColumnIndex == -1) && (hti.RowIndex >= 0))
            {
                if (this.dataGridViewPens.SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
                {
                    this.dataGridViewPens.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                    return;
                }
            }
            else if ((hti.RowIndex == -1) && (hti.ColumnIndex >= 0))
            {
                if (this.dataGridViewPens.SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
                {
                    // WinForms allows ColumnHeaderSelect only when no column uses automatic
                    // sorting, which holds because every column is set to NotSortable when it is
                    // built.
                    this.dataGridViewPens.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
                }
            }
        }

        private void dataGridViewPens_SelectionChanged(object sender, EventArgs e)
        {
            // Deleting needs more than one pen and at least one whole row selected, so the last
            // pen cannot be removed through this button.
            this.deleteButton.Enabled = this.m_Pens.Count > 1 &&
                                        (this.dataGridViewPens.SelectedRows.Count >= 1);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inserts a copy of the pen at copyFromIndex directly after it, both in the grid list and
        /// in the flagged list. The new pen has no Id and the flagged copy is marked New, so a
        /// later delete drops it instead of marking it Deleted.
        /// </summary>
        private void AddOneNewRowForDatasource(int copyFromIndex)
        {
            var pen = new TrendPen();
            // Values come from m_Pens[copyFromIndex], so copyFromIndex must be a valid grid row.
            this.CopyToDestination(this.m_Pens[copyFromIndex], ref pen, true, false);
            this.m_Pens.Insert(copyFromIndex + 1, pen);

            var penWithFlag = new TrendPen();
            this.CopyToDestination(this.m_Pens[copyFromIndex], ref penWithFlag, true, false);
            penWithFlag.Flag = EditFlagEnum.New;
            // The flagged copy goes right after the source pen's flagged entry, past no deleted
            // pens. Example: flagged list [A, B(Deleted), C] and copyFromIndex 1 (C) inserts at
            // position 3, after C.
            this.m_PensWithFlag.Insert(this.GetPositionInListWithFlag(copyFromIndex) + 1, penWithFlag);
        }

        /// <summary>
        /// Copies the four pen values from original into destination. With isForEndEdit true
        /// nothing else changes; otherwise isNewAdded true clears the Id and leaves the
        /// destination's Flag, and isNewAdded false also copies Id and Flag.
        /// </summary>
        private void CopyToDestination(TrendPen original, ref TrendPen destination, bool isNewAdded, bool isForEndEdit)
        {
            destination.LineColor = original.LineColor;
            destination.LineStyle = original.LineStyle;
            destination.LineWeight = original.LineWeight;
            destination.ReadTag = original.ReadTag;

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
        /// Maps a grid row index to an index in m_PensWithFlag by counting only entries not marked
        /// Deleted. Example: [A, B(Deleted), C, D] with grid index 1 returns 2 (C).
        /// </summary>
        private int GetPositionInListWithFlag(int indexInListNoFlag)
        {
            var pos = 0;

            for (var iLoop = 0; iLoop < this.m_PensWithFlag.Count; iLoop++)
            {
                var pen = this.m_PensWithFlag[iLoop];
                if (pen.Flag.Equals(EditFlagEnum.Deleted))
                {
                    continue;
                }

                if (indexInListNoFlag == pos)
                {
                    return iLoop;
                }

                pos++;
            }

            // Reached only when the index is past the last visible pen; it then returns the number
            // of entries not marked Deleted.
            return pos;
        }

        /// <summary>
        /// Builds the four grid columns by hand and binds the grid to m_Pens.
        /// </summary>
        private void LoadGridValuesFromListOfStates()
        {
            this.dataGridViewPens.SuspendLayout();
            // Turned off before setting DataSource so the grid shows only the columns added here,
            // not one per TrendPen property.
            this.dataGridViewPens.AutoGenerateColumns = false;
            this.dataGridViewPens.DataSource = this.m_Pens;

            var iCol = 0;

            // read tag column
            var colReadTag = new DataGridViewComboBoxColumn();
            // Column Names are the keys used by Cells["..."] lookups elsewhere; DataPropertyName
            // binds each column to a TrendPen property and is what validation and paste compare
            // with.
            colReadTag.Name = "ReadTag";
            colReadTag.HeaderText = PVcPanelDeviceLibStrRes.ReadTag;
            List<string> tagsList = this.m_TrendPens.TagList;
            // The drop-down offers only the device's tags; paste applies the same restriction
            // through IsCurValueInTagList.
            foreach (var tag in tagsList)
            {
                colReadTag.Items.Add(tag);
            }

            iCol = this.dataGridViewPens.Columns.Add(colReadTag);
            this.dataGridViewPens.Columns[iCol].DataPropertyName = "ReadTag";
            this.dataGridViewPens.Columns[iCol].ValueType = typeof(string);
            // Frozen keeps the tag column visible when the grid scrolls sideways.
            this.dataGridViewPens.Columns[iCol].Frozen = true;
            this.dataGridViewPens.Columns[iCol].SortMode = DataGridViewColumnSortMode.NotSortable;

            // color column
            var colLineColor = new ColorPickerColumn();
            colLineColor.Name = "Color";
            colLineColor.HeaderText = PVcPanelDeviceLibStrRes.AppearanceLineColor;
            iCol = this.dataGridViewPens.Columns.Add(colLineColor);
            this.dataGridViewPens.Columns[iCol].DataPropertyName = "LineColor";
            this.dataGridViewPens.Columns[iCol].SortMode = DataGridViewColumnSortMode.NotSortable;

            // line style column
            var colLineStyle = new DataGridViewComboBoxColumn();
            colLineStyle.Name = "LineStyle";
            colLineStyle.HeaderText = PVcPanelDeviceLibStrRes.AppearanceLineStyle;
            // Only Dashed and Solid are offered; ValueType below makes the cell hold the enum
            // value rather than its text.
            colLineStyle.Items.AddRange(new object[] { EnumLineStyle.Dashed, EnumLineStyle.Solid });
            iCol = this.dataGridViewPens.Columns.Add(colLineStyle);
            this.dataGridViewPens.Columns[iCol].DataPropertyName = "LineStyle";
            this.dataGridViewPens.Columns[iCol].ValueType = typeof(EnumLineStyle);
            this.dataGridViewPens.Columns[iCol].SortMode = DataGridViewColumnSortMode.NotSortable;

            // line weight column
            var colLineWeight = new DataGridViewTextBoxColumn();
            // Named "LineWidth" but bound to the LineWeight property; IsInvalidLineStyle and
            // IsInvalidLineWeight look it up by this name.
            colLineWeight.Name = "LineWidth";
            colLineWeight.HeaderText = PVcPanelDeviceLibStrRes.AppearanceLineWidth;
            iCol = this.dataGridViewPens.Columns.Add(colLineWeight);
            this.dataGridViewPens.Columns[iCol].DataPropertyName = "LineWeight";
            this.dataGridViewPens.Columns[iCol].SortMode = DataGridViewColumnSortMode.NotSortable;

            this.dataGridViewPens.ResumeLayout();
        }

        /// <summary>
        /// Clears every row and cell selection, makes column 0 of the given row current, then
        /// recomputes the add and delete buttons from the pen count.
        /// </summary>
        private void UpdateCurCellAndButtonVisible(int CurRowIndex)
        {
            foreach (DataGridViewRow r in this.dataGridViewPens.Rows)
            {
                r.Selected = false;
                foreach (DataGridViewCell cell in r.Cells)
                {
                    cell.Selected = false;
                }
            }

            // CurRowIndex must be an existing row, or the Rows indexer throws.
            this.dataGridViewPens.CurrentCell = this.dataGridViewPens.Rows[CurRowIndex].Cells[0];
            this.addButton.Enabled = this.m_Pens.Count < MAX_ROWS;
            // Delete stays disabled unless a whole row is still selected after the reset, matching
            // the rule in dataGridViewPens_SelectionChanged.
            this.deleteButton.Enabled = this.m_Pens.Count > 1 && this.dataGridViewPens.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Returns the member name from a lambda such as () =&gt; pen.LineWeight, giving
        /// "LineWeight". The body must be a plain member access, or the cast to MemberExpression
        /// throws.
        /// </summary>
        private static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            var body = (MemberExpression)expr.Body;
            return body.Member.Name;
        }

        /// <summary>
        /// Deletes every whole selected row from both lists, then selects row 0.
        /// </summary>
        private void DeleteSelectedRows()
        {
            //get all selection rows
            var sr = this.dataGridViewPens.SelectedRows;

            //create a list to change the selected rows to the List type, and then sort it
            var rowList = new List<int>();

            foreach (DataGridViewRow curRow in sr)
            {
                rowList.Add(curRow.Index);
            }

            //sort
            rowList.Sort();

            //delete the selected row from the tail to forward order
            for (var i = rowList.Count - 1; i >= 0; i--)
            {
                var rowIndex = rowList[i];
                this.m_Pens.Remove(this.m_Pens[rowIndex]);

                var curPosInPensWithFlag = this.GetPositionInListWithFlag(rowIndex);

                var pensWithFlag = this.m_PensWithFlag[curPosInPensWithFlag];
                // Same rule as a single delete: unsaved pens vanish, stored pens stay in the
                // flagged list marked Deleted.
                if (!pensWithFlag.Id.HasValue)
                {
                    this.m_PensWithFlag.Remove(pensWithFlag);
                }
                else
                {
                    pensWithFlag.Flag = EditFlagEnum.Deleted;
                }
            }

            this.UpdateCurCellAndButtonVisible(0);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CopyToClipboard();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.PasteClipboardValue();
        }

        /// <summary>
        /// Keyboard handling for the grid: Ctrl+C copies, Ctrl+V pastes, Ctrl+X copies then deletes
        /// the selected rows, and Delete removes them. Any exception along the way is caught and
        /// shown as a copy/paste failure.
        /// </summary>
        private void dataGridViewPens_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Control && (e.KeyCode == Keys.C))
                {
                    this.CopyToClipboard();
                    e.Handled = true;
                }
                else if (e.Control && (e.KeyCode == Keys.V))
                {
                    this.PasteClipboardValue();
                }
                else if (e.Control && (e.KeyCode == Keys.X))
                {
                    // Cutting applies only to whole selected rows; selected cells alone do nothing
                    // here.
                    var iCount = this.dataGridViewPens.SelectedRows.Count;
                    if (iCount > 0)
                    {
                        if (MessageBox.Show(
                            PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage,
                            PVcPanelDeviceLibStrRes.Confirm,
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                        {
                            // Cut is refused when it would leave no rows; the copy happens only
                            // after this check passes, just before the delete.
                            if (this.dataGridViewPens.Rows.Count >= iCount + 1)
                            {
                                this.CopyToClipboard();
                                this.DeleteSelectedRows();
                                e.Handled = true;
                            }
                            else
                            {
                                MessageBox.Show(
                                    PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                                    PVcPanelDeviceLibStrRes.Warning,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                            }
                        }
                        else
                        {
                            // Reached when the user declines the confirmation; it reports that
                            // nothing was deleted.
                            MessageBox.Show(
                                PVcPanelDeviceLibStrRes.CannotDeleteRowsMessage,
                                PVcPanelDeviceLibStrRes.Informational,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                    }
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    var iCount = this.dataGridViewPens.SelectedRows.Count;
                    if (iCount > 0)
                    {
                        if (MessageBox.Show(
                            PVcPanelDeviceLibStrRes.GeneralDeleteStateMessage,
                            PVcPanelDeviceLibStrRes.Confirm,
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                        {
                            // Same rule as cut: at least one row must remain after the delete.
                            if (this.dataGridViewPens.Rows.Count >= iCount + 1)
                            {
                                this.DeleteSelectedRows();
                                e.Handled = true;
                            }
                            else
                            {
                                MessageBox.Show(
                                    PVcPanelDeviceLibStrRes.MinimumOneStateMessage,
                                    PVcPanelDeviceLibStrRes.Warning,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                            }
                        }
                        else
                        {
                            MessageBox.Show(
                                PVcPanelDeviceLibStrRes.CannotDeleteRowsMessage,
                                PVcPanelDeviceLibStrRes.Informational,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = PVcPanelDeviceLibStrRes.FailedCopyPaste + ex.Message;
                var caption = PVcPanelDeviceLibStrRes.CopyPaste;
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Whether the last copy put anything on the clipboard. It starts true, so text copied from
        /// elsewhere can be pasted before any copy in this grid.
        /// </summary>
        private bool copySucceed = true;

        private void CopyToClipboard()
        {
            //copy to clipboard
            var buffer = this.dataGridViewPens.GetClipboardContent();
            if (buffer != null)
            {
                Clipboard.SetDataObject(buffer);
                this.copySucceed = true;
            }
            else
            {
                this.copySucceed = false;
            }
        }

        /// <summary>
        /// Pastes tab/line separated text into the grid starting at the top-left selected cell.
        /// Only cells inside the grid and currently selected receive a value, and each value passes
        /// the same checks as typing, without message boxes. Changes go into both pen lists
        /// directly.
        /// </summary>
        private void PasteClipboardValue()
        {
            // After a copy that found no selection, paste does nothing, even if the clipboard
            // holds text.
            if (!this.copySucceed)
            {
                return;
            }

            if (this.dataGridViewPens.SelectedCells.Count == 0)
            {
                MessageBox.Show(
                    PVcPanelDeviceLibStrRes.SelectCellBeforePasteMessage,
                    PVcPanelDeviceLibStrRes.Paste,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Selection is known to be non-empty here, so GetStartCell does not return null.
            var sc = this.GetStartCell(this.dataGridViewPens);

            //get the value of the clipboard.
            var clipboardValues = this.ClipBoardValues(Clipboard.GetText());

            var pasteToGrid = false;

            // Clipboard row n maps to grid row start+n and field m to column start+m. Example:
            // start at row 1 column 2 with text "3\r\n5" puts "3" in row 1 and "5" in row 2, both
            // in column 2 if they are selected.
            var iRowIndex = sc.RowIndex;
            foreach (var iR in clipboardValues.Keys)
            {
                var dataChanged = false;

                // Looked up once per row, before any write, so it indexes the flagged entry that
                // matches this grid row.
                var posInPensWithFlag = this.GetPositionInListWithFlag(iRowIndex);
                var iColIndex = sc.ColumnIndex;
                foreach (var iC in clipboardValues[iR].Keys)
                {
                    // Values that fall past the last column or row are skipped; the grid never
                    // grows on paste.
                    if ((iColIndex <= (this.dataGridViewPens.Columns.Count - 1)) && (iRowIndex <= (this.dataGridViewPens.Rows.Count - 1)))
                    {
                        var curCell = this.dataGridViewPens[iColIndex, iRowIndex];
                        var curCellDataPropName = this.dataGridViewPens.Columns[iColIndex].DataPropertyName;

                        //paste for the selected cell
                        if (curCell.Selected)
                        {
                            var valueStr = clipboardValues[iR][iC];
                            if (curCellDataPropName.Equals(GetPropertyName(() => this.m_Pens[iRowIndex].LineColor)))
                            {
                                uint colorValue;
                                // Colour text must parse as an unsigned integer; anything else
                                // leaves the cell unchanged.
                                var parseOk = uint.TryParse(valueStr, out colorValue);

                                if (parseOk)
                                {
                                    // A value counts as changed when the cell is empty or differs,
                                    // so pasting equal values does not mark the pen Edited.
                                    var changed = curCell.Value == null;
                                    if (curCell.Value != null)
                                    {
                                        uint cur = (uint)curCell.Value;
                                        changed = changed || !cur.Equals(colorValue);
                                    }

                                    if (changed)
                                    {
                                        this.m_Pens[iRowIndex].LineColor = colorValue;
                                        this.m_PensWithFlag[posInPensWithFlag].LineColor = colorValue;
                                        dataChanged = true;
                                    }
                                }
                            }
                            else if (curCellDataPropName.Equals(GetPropertyName(() => this.m_Pens[iRowIndex].LineStyle)))
                            {
                                var converter = new LineStyleEnumConverter();
                                try
                                {
                                    // The converter throws on text it cannot read; the catch below
                                    // ignores it and the cell keeps its style.
                                    var lineStyle = (EnumLineStyle)converter.ConvertFrom(valueStr);

                                    // isPaste true runs the width check without dialogs: Dashed is
                                    // pasted only into rows whose width is 1.
                                    if (!this.IsInvalidLineStyle(curCell, lineStyle, true))
                                    {
                                        var changed = curCell.Value == null;
                                        if (curCell.Value != null)
                                        {
                                            EnumLineStyle cur = (EnumLineStyle)curCell.Value;
                                            changed = changed || !cur.Equals(lineStyle);
                                        }

                                        if (changed)
                                        {
                                            this.m_Pens[iRowIndex].LineStyle = lineStyle;
                                            this.m_PensWithFlag[posInPensWithFlag].LineStyle = lineStyle;
                                            dataChanged = true;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else if (curCellDataPropName.Equals(GetPropertyName(() => this.m_Pens[iRowIndex].LineWeight)))
                            {
                                // Validation runs first with the row's current style, then the
                                // text is parsed again as uint to store it.
                                if (!this.IsInvalidLineWeight(curCell, valueStr, true))
                                {
                                    uint lineWeight;
                                    var parseOk = uint.TryParse(valueStr, out lineWeight);
                                    if (parseOk)
                                    {
                                        var changed = curCell.Value == null;
                                        if (curCell.Value != null)
                                        {
                                            uint cur = (uint)curCell.Value;
                                            changed = changed || !cur.Equals(lineWeight);
                                        }

                                        if (changed)
                                        {
                                            this.m_Pens[iRowIndex].LineWeight = lineWeight;
                                            this.m_PensWithFlag[posInPensWithFlag].LineWeight = lineWeight;
                                            dataChanged = true;
                                        }
                                    }
                                }
                            }
                            else if (curCellDataPropName.Equals(GetPropertyName(() => this.m_Pens[iRowIndex].ReadTag)))
                            {
                                var readTag = valueStr;
                                // Tag text must match an entry in the device tag list exactly,
                                // including case; other text is ignored.
                                if (this.IsCurValueInTagList(valueStr))
                                {
                                    var changed = curCell.Value == null;
                                    if (curCell.Value != null)
                                    {
                                        var cur = (string)curCell.Value;
                                        changed = changed || !cur.Equals(readTag);
                                    }

                                    if (changed)
                                    {
                                        this.m_Pens[iRowIndex].ReadTag = readTag;
                                        this.m_PensWithFlag[posInPensWithFlag].ReadTag = readTag;
                                        dataChanged = true;
                                    }
                                }
                            }

                            if (dataChanged)
                            {
                                pasteToGrid = true;

                                // Same flag rule as a typed edit: None becomes Edited, New stays
                                // New.
                                if (this.m_PensWithFlag[posInPensWithFlag].Flag == EditFlagEnum.None)
                                {
                                    this.m_PensWithFlag[posInPensWithFlag].Flag = EditFlagEnum.Edited;
                                }
                            }
                        }
                    }

                    iColIndex++;
                }

                iRowIndex++;
            }

            // Selection is reset to the start row only when something changed; a paste that
            // changed nothing leaves the selection as it was.
            if (pasteToGrid)
            {
                this.UpdateCurCellAndButtonVisible(sc.RowIndex);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match of valueStr against m_TrendPens.TagList.
        /// </summary>
        private bool IsCurValueInTagList(string valueStr)
        {
            foreach (var tag in this.m_TrendPens.TagList)
            {
                if (tag.Equals(valueStr))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the cell at the smallest selected row and smallest selected column, taken
        /// separately, so it may not itself be selected. Example: selected cells (row 0, column 2)
        /// and (row 1, column 1) give (row 0, column 1). Returns null with no selection.
        /// </summary>
        private DataGridViewCell GetStartCell(DataGridView dgView)
        {
            if (dgView.SelectedCells.Count == 0)
            {
                return null;
            }

            var rowIndex = dgView.Rows.Count - 1;
            var colIndex = dgView.Columns.Count - 1;

            foreach (DataGridViewCell dgvCell in dgView.SelectedCells)
            {
                if (dgvCell.RowIndex < rowIndex)
                {
                    rowIndex = dgvCell.RowIndex;
                }

                if (dgvCell.ColumnIndex < colIndex)
                {
                    colIndex = dgvCell.ColumnIndex;
                }
            }

            return dgView[colIndex, rowIndex];
        }

        /// <summary>
        /// Splits clipboard text into rows on "\r\n" and each row into fields on tabs. Example:
        /// "a\tb\r\nc" gives {0: {0:"a", 1:"b"}, 1: {0:"c"}}. Text ending in a line break yields a
        /// last row holding one empty field.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> ClipBoardValues(string clipboardValue)
        {
            var copyValues = new Dictionary<int, Dictionary<int, string>>();

            var lines = Regex.Split(clipboardValue, "\r\n");

            for (var iLine = 0; iLine <= lines.Length - 1; iLine++)
            {
                copyValues[iLine] = new Dictionary<int, string>();
                var values = lines[iLine].Split('\t');

                if (values.Length == 0)
                {
                    copyValues[iLine][0] = string.Empty;
                }
                else
                {
                    for (var i = 0; i <= values.Length - 1; i++)
                    {
                        copyValues[iLine][i] = values[i];
                    }
                }
            }

            return copyValues;
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal are the designer components, such as the context menu,
            // disposed before the base form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
	
	#region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PensEditorDialog));
            this.dataGridViewPens = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.nameLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.copyPasteContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPens)).BeginInit();
            this.copyPasteContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewPens
            // 
            this.dataGridViewPens.AccessibleDescription = null;
            this.dataGridViewPens.AccessibleName = null;
            resources.ApplyResources(this.dataGridViewPens, "dataGridViewPens");
            this.dataGridViewPens.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewPens.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridViewPens.BackgroundImage = null;
            this.dataGridViewPens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewPens.Font = null;
            this.dataGridViewPens.Name = "dataGridViewPens";
            this.dataGridViewPens.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewPens.RowTemplate.Height = 24;
            this.dataGridViewPens.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPens_CellValueChanged);
            this.dataGridViewPens.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridViewPens_MouseDown);
            this.dataGridViewPens.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dataGridViewPens_RowPostPaint);
            this.dataGridViewPens.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewPens_CellValidating);
            this.dataGridViewPens.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPens_CellClick);
            this.dataGridViewPens.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewPens_KeyDown);
            this.dataGridViewPens.SelectionChanged += new System.EventHandler(this.dataGridViewPens_SelectionChanged);
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // nameLabel
            // 
            this.nameLabel.AccessibleDescription = null;
            this.nameLabel.AccessibleName = null;
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Font = null;
            this.nameLabel.Name = "nameLabel";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // typeLabel
            // 
            this.typeLabel.AccessibleDescription = null;
            this.typeLabel.AccessibleName = null;
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.Font = null;
            this.typeLabel.Name = "typeLabel";
            // 
            // okButton
            // 
            this.okButton.AccessibleDescription = null;
            this.okButton.AccessibleName = null;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BackgroundImage = null;
            this.okButton.Font = null;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = null;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // addButton
            // 
            this.addButton.AccessibleDescription = null;
            this.addButton.AccessibleName = null;
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.BackgroundImage = null;
            this.addButton.Font = null;
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.AccessibleDescription = null;
            this.deleteButton.AccessibleName = null;
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.BackgroundImage = null;
            this.deleteButton.Font = null;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // copyPasteContextMenuStrip
            // 
            this.copyPasteContextMenuStrip.AccessibleDescription = null;
            this.copyPasteContextMenuStrip.AccessibleName = null;
            resources.ApplyResources(this.copyPasteContextMenuStrip, "copyPasteContextMenuStrip");
            this.copyPasteContextMenuStrip.BackgroundImage = null;
            this.copyPasteContextMenuStrip.Font = null;
            this.copyPasteContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
            this.copyPasteContextMenuStrip.Name = "copyPasteContextMenuStrip";
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.AccessibleDescription = null;
            this.copyToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.BackgroundImage = null;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.AccessibleDescription = null;
            this.pasteToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
            this.pasteToolStripMenuItem.BackgroundImage = null;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // PensEditorDialog
            // 
            this.AcceptButton = this.okButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dataGridViewPens);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PensEditorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PensEditorDialog_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PensEditorDialog_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPens)).EndInit();
            this.copyPasteContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	
        #endregion
    

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Bound to m_Pens in LoadGridValuesFromListOfStates; the designer wires its cell, mouse,
        /// paint, key and selection events to the handlers above.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridViewPens;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label typeLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button addButton;
        private Button deleteButton;
        /// <summary>
        /// Attached to the grid by dataGridViewPens_CellClick once cells are selected; its two
        /// items call CopyToClipboard and PasteClipboardValue.
        /// </summary>
        private ContextMenuStrip copyPasteContextMenuStrip;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
    }
}
