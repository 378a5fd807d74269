using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace AdcAuditorWizard
{
    /// <summary>
    /// The state a header check box was set to by a click.
    /// </summary>
    internal class DataGridViewCheckBoxHeaderCellEventArgs : EventArgs
    {
        public DataGridViewCheckBoxHeaderCellEventArgs(bool? isChecked)
        {
            Checked = isChecked;
        }

        public bool? Checked { get; private set; }
    }

    /// <summary>
    /// Column header with a check box before its text: checked, unchecked or mixed (null). A click
    /// on the box checks it, or unchecks it when it was checked, and raises CheckBoxClicked.
    /// </summary>
    internal class DatagridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
    {
        /// <summary>
        /// Grid coordinates of the glyph, set on each paint. The rectangle is empty before the
        /// first paint, so an earlier click hits nothing.
        /// </summary>
        private Rectangle checkBoxBounds;
        private bool? isChecked = false;

        public event EventHandler<DataGridViewCheckBoxHeaderCellEventArgs> CheckBoxClicked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateCell(this);
                }
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            Size glyph = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal);
            // The glyph sits 3 pixels from the left and is centred vertically, so a 24-pixel cell
            // with a 13-pixel glyph puts it 5 pixels down.
            checkBoxBounds = new Rectangle(cellBounds.X + 3, cellBounds.Y + (cellBounds.Height - glyph.Height) / 2, glyph.Width, glyph.Height);
            CheckBoxState state = isChecked == null ? CheckBoxState.MixedNormal : isChecked.Value ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            CheckBoxRenderer.DrawCheckBox(graphics, checkBoxBounds.Location, state);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // The click arrives relative to the cell. Adding the cell's display origin puts it in
            // the grid coordinates of checkBoxBounds.
            Rectangle cell = DataGridView.GetCellDisplayRectangle(ColumnIndex, -1, false);
            if (checkBoxBounds.Contains(cell.X + e.X, cell.Y + e.Y))
            {
                // Checked becomes unchecked, while unchecked and mixed both become checked.
                IsChecked = isChecked != true;
                EventHandler<DataGridViewCheckBoxHeaderCellEventArgs> handler = CheckBoxClicked;
                if (handler != null)
                {
                    // The new state is passed after the cell has been invalidated.
                    handler(this, new DataGridViewCheckBoxHeaderCellEventArgs(isChecked));
                }
            }
            base.OnMouseClick(e);
        }
    }

    /// <summary>
    /// Check box column whose header carries a DatagridViewCheckBoxHeaderCell.
    /// </summary>
    internal class AdcCheckColumn : DataGridViewCheckBoxColumn
    {
        public AdcCheckColumn()
        {
            HeaderCell = new DatagridViewCheckBoxHeaderCell();
            // The column is not sortable, so a header click does not sort.
            SortMode = DataGridViewColumnSortMode.NotSortable;
        }
    }
}
