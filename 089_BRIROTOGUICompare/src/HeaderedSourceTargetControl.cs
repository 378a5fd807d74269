/*
 * Shows a source side above a target side in one table layout, each side made of a label, a header
 * grid and a data grid bound to a DataTable, and keeps the paired grids in step. Callers set the
 * label texts, bind the four tables through the write-only data properties, and can hide or
 * disable one side with the help functions. Entering a row or scrolling in one grid is mirrored
 * onto its partner by row index, header grid to header grid and data grid to data grid. Matching
 * rows on the two sides must therefore sit at the same index.
 */
using System.ComponentModel;
using System.Windows.Forms;

using System.Data;

namespace BRIROTO.GUI.Compare
{
    public partial class HeaderedSourceTargetControl : UserControl
    {
        public HeaderedSourceTargetControl()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// The text lives only in labelSource, so a later DisableSource call overwrites whatever
        /// was set here.
        /// </summary>
        [Localizable(true)]
        [Browsable(true)]
        [MergableProperty(true)]
        public string SourceText
        {
            get { return labelSource.Text; }
            set { labelSource.Text = value; }
        }

        [Localizable(true)]
        [Browsable(true)]
        [MergableProperty(true)]
        public string TargetText
        {
            get { return labelTarget.Text; }
            set { labelTarget.Text = value; }
        }

        /// <summary>
        /// Binds the DataTable straight to the grid and keeps no copy here; its rows pair by index
        /// with TargetHeaderData's rows when syncing.
        /// </summary>
        public DataTable SourceHeaderData
        {
            set { this.dataGridViewSourceHeader.DataSource = value; }
        }

        /// <summary>
        /// Exposes the grid itself so callers can format its columns and cells after binding.
        /// </summary>
        public DataGridView SourceHeaderDataGridView
        {
            get { return this.dataGridViewSourceHeader; }
        }

        public DataTable SourceData
        {
            set { this.dataGridViewSource.DataSource = value; }
        }

        public DataGridView SourceDataGridView
        {
            get { return this.dataGridViewSource; }
        }

        public DataTable TargetHeaderData
        {
            set { this.dataGridViewTargetHeader.DataSource = value; }
        }

        public DataGridView TargetHeaderDataGridView
        {
            get { return this.dataGridViewTargetHeader; }
        }

        public DataTable TargetData
        {
            set { this.dataGridViewTarget.DataSource = value; }
        }

        public DataGridView TargetDataGridView
        {
            get { return this.dataGridViewTarget; }
        }

        #endregion

        #region Help Functions

        /// <summary>
        /// The table rows hold the source label, header grid and data grid in rows 0 to 2, and the
        /// target's in rows 3 to 5. Switching rows 4 and 5 to AutoSize lets them collapse once
        /// their grids are hidden. With the target grids no longer Visible, the source-side
        /// handlers stop mirroring onto them.
        /// </summary>
        public void SetSourceOnly()
        {
            this.tableLayoutPanel1.RowStyles[4].SizeType = SizeType.AutoSize;
            this.tableLayoutPanel1.RowStyles[5].SizeType = SizeType.AutoSize;
            this.dataGridViewTargetHeader.Visible = this.dataGridViewTarget.Visible = this.labelTarget.Visible = false;
        }

        /// <summary>
        /// Unlike SetSourceOnly, this keeps the source label visible and replaces its text with
        /// disabledText, so a message shows where the grids were.
        /// </summary>
        public void DisableSource(string disabledText)
        {
            this.tableLayoutPanel1.RowStyles[1].SizeType = SizeType.AutoSize;
            this.tableLayoutPanel1.RowStyles[2].SizeType = SizeType.AutoSize;
            this.dataGridViewSourceHeader.Visible = this.dataGridViewSource.Visible = false;
            this.SourceText = disabledText;
        }

        /// <summary>
        /// Mirror of SetSourceOnly: it collapses rows 1 and 2 and hides the whole source side,
        /// label included.
        /// </summary>
        public void SetTargetOnly()
        {
            this.tableLayoutPanel1.RowStyles[1].SizeType = SizeType.AutoSize;
            this.tableLayoutPanel1.RowStyles[2].SizeType = SizeType.AutoSize;
            this.dataGridViewSourceHeader.Visible = this.dataGridViewSource.Visible = this.labelSource.Visible = false;
        }

        /// <summary>
        /// Mirror of DisableSource for the target side: rows 4 and 5 collapse and the target label
        /// shows disabledText.
        /// </summary>
        public void DisableTarget(string disabledText)
        {
            this.tableLayoutPanel1.RowStyles[4].SizeType = SizeType.AutoSize;
            this.tableLayoutPanel1.RowStyles[5].SizeType = SizeType.AutoSize;
            this.dataGridViewTargetHeader.Visible = this.dataGridViewTarget.Visible = false;
            this.TargetText = disabledText;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Entering source row n selects target row n too. The target's current cell is then set to
        /// the same column and row on a later pass of the message loop.
        /// </summary>
        private void dataGridViewSource_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Highlight selected row
            if (dataGridViewTarget.Visible)
            {
                // Guards against a shorter target. With 3 target rows, entering source row 4 fails
                // this test, so the target selection is cleared instead of indexing past the end.
                if (dataGridViewTarget.RowCount > e.RowIndex)
                {
                    dataGridViewTarget.Rows[e.RowIndex].Selected = true;

                    // Do actual current cell setting asynchronously, since
                    // other events also affect it happening too close together.
                    this.dataGridViewTarget.BeginInvoke(new SetGridCellValue(SetTargetCurrentCell), new object[] { e });
                }
                else
                    dataGridViewTarget.ClearSelection();
            }
        }

        /// <summary>
        /// Runs through BeginInvoke after the current event has finished, reusing the source
        /// event's column and row indexes as they are.
        /// </summary>
        private void SetTargetCurrentCell(DataGridViewCellEventArgs cell)
        {
            dataGridViewTarget.CurrentCell = dataGridViewTarget[cell.ColumnIndex, cell.RowIndex];
        }

        /// <summary>
        /// A vertical scroll copies the source's first displayed row to the target, but only if the
        /// target has that many rows. A horizontal scroll copies the first displayed column.
        /// </summary>
        private void dataGridViewSource_Scroll(object sender, ScrollEventArgs e)
        {
            // Scroll target
            if (dataGridViewTarget.Visible)
            {
                if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                {
                    // Example: the source is scrolled to first row 10 and the target has 8 rows.
                    // The test 8 > 10 fails, so the target stays where it is.
                    if (dataGridViewTarget.RowCount > dataGridViewSource.FirstDisplayedScrollingRowIndex)
                        dataGridViewTarget.FirstDisplayedScrollingRowIndex = dataGridViewSource.FirstDisplayedScrollingRowIndex;
                }
                else
                    dataGridViewTarget.FirstDisplayedScrollingColumnIndex = dataGridViewSource.FirstDisplayedScrollingColumnIndex;
            }
        }

        /// <summary>
        /// Same pairing as dataGridViewSource_RowEnter in the other direction: target row n selects
        /// source row n, and SetSourceGridCell sets its current cell later.
        /// </summary>
        private void dataGridViewTarget_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Highlight selected row
            if (dataGridViewSource.Visible)
            {
                if (dataGridViewSource.RowCount > e.RowIndex)
                {
                    dataGridViewSource.Rows[e.RowIndex].Selected = true;

                    // Do actual current cell setting asynchronously, since
                    // other events also affect it happening too close together.
                    this.dataGridViewSource.BeginInvoke(new SetGridCellValue(SetSourceGridCell), new object[] { e });
                }
                else
                    dataGridViewSource.ClearSelection();
            }
        }

        /// <summary>
        /// Deferred counterpart of SetTargetCurrentCell for the source grid.
        /// </summary>
        private void SetSourceGridCell(DataGridViewCellEventArgs cell)
        {
            dataGridViewSource.CurrentCell = dataGridViewSource[cell.ColumnIndex, cell.RowIndex];
        }

        /// <summary>
        /// Mirrors dataGridViewSource_Scroll from target to source, with the same row-count guard
        /// on vertical scrolling.
        /// </summary>
        private void dataGridViewTarget_Scroll(object sender, ScrollEventArgs e)
        {
            // Scroll source
            if (dataGridViewSource.Visible)
            {
                if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                {
                    if (dataGridViewSource.RowCount > dataGridViewTarget.FirstDisplayedScrollingRowIndex)
                        dataGridViewSource.FirstDisplayedScrollingRowIndex = dataGridViewTarget.FirstDisplayedScrollingRowIndex;
                }
                else
                    dataGridViewSource.FirstDisplayedScrollingColumnIndex = dataGridViewTarget.FirstDisplayedScrollingColumnIndex;
            }
        }

        /// <summary>
        /// Header grids pair only with each other. Entering source header row n selects target
        /// header row n, or clears the target header selection if it has too few rows.
        /// </summary>
        private void dataGridViewSourceHeader_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Highlight selected row
            if (dataGridViewTargetHeader.Visible)
            {
                if (dataGridViewTargetHeader.RowCount > e.RowIndex)
                {
                    dataGridViewTargetHeader.Rows[e.RowIndex].Selected = true;

                    // Do actual current cell setting asynchronously, since
                    // other events also affect it happening too close together.
                    this.dataGridViewTargetHeader.BeginInvoke(new SetGridCellValue(SetTargetHeaderCurrentCell), new object[] { e });
                }
                else
                    dataGridViewTargetHeader.ClearSelection();
            }
        }

        /// <summary>
        /// Deferred through BeginInvoke like SetTargetCurrentCell, here for the target header grid.
        /// </summary>
        private void SetTargetHeaderCurrentCell(DataGridViewCellEventArgs cell)
        {
            dataGridViewTargetHeader.CurrentCell = dataGridViewTargetHeader[cell.ColumnIndex, cell.RowIndex];
        }

        /// <summary>
        /// Keeps the target header's first displayed row or column in line with the source
        /// header's.
        /// </summary>
        private void dataGridViewSourceHeader_Scroll(object sender, ScrollEventArgs e)
        {
            // Scroll target header
            if (dataGridViewTargetHeader.Visible)
            {
                if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                {
                    if (dataGridViewTargetHeader.RowCount > dataGridViewSourceHeader.FirstDisplayedScrollingRowIndex)
                        dataGridViewTargetHeader.FirstDisplayedScrollingRowIndex = dataGridViewSourceHeader.FirstDisplayedScrollingRowIndex;
                }
                else
                    dataGridViewTargetHeader.FirstDisplayedScrollingColumnIndex = dataGridViewSourceHeader.FirstDisplayedScrollingColumnIndex;
            }
        }

        /// <summary>
        /// Reverse of dataGridViewSourceHeader_RowEnter, from the target header to the source
        /// header.
        /// </summary>
        private void dataGridViewTargetHeader_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Highlight selected row
            if (dataGridViewSourceHeader.Visible)
            {
                if (dataGridViewSourceHeader.RowCount > e.RowIndex)
                {
                    dataGridViewSourceHeader.Rows[e.RowIndex].Selected = true;

                    // Do actual current cell setting asynchronously, since
                    // other events also affect it happening too close together.
                    this.dataGridViewSourceHeader.BeginInvoke(new SetGridCellValue(SetSourceHeaderGridCell), new object[] { e });
                }
                else
                    dataGridViewSourceHeader.ClearSelection();
            }
        }

        /// <summary>
        /// Deferred current-cell setter for the source header grid.
        /// </summary>
        private void SetSourceHeaderGridCell(DataGridViewCellEventArgs cell)
        {
            dataGridViewSourceHeader.CurrentCell = dataGridViewSourceHeader[cell.ColumnIndex, cell.RowIndex];
        }

        /// <summary>
        /// Reverse of dataGridViewSourceHeader_Scroll: it copies the target header's scroll
        /// position to the source header.
        /// </summary>
        private void dataGridViewTargetHeader_Scroll(object sender, ScrollEventArgs e)
        {
            // Scroll source header
            if (dataGridViewSourceHeader.Visible)
            {
                if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                {
                    if (dataGridViewSourceHeader.RowCount > dataGridViewTargetHeader.FirstDisplayedScrollingRowIndex)
                        dataGridViewSourceHeader.FirstDisplayedScrollingRowIndex = dataGridViewTargetHeader.FirstDisplayedScrollingRowIndex;
                }
                else
                    dataGridViewSourceHeader.FirstDisplayedScrollingColumnIndex = dataGridViewTargetHeader.FirstDisplayedScrollingColumnIndex;
            }
        }

        /// <summary>
        /// Wired to the ColumnAdded event of all four grids. Turning off sorting keeps each grid's
        /// rows in bound order, which the by-index row pairing relies on.
        /// </summary>
        private void dataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        #endregion

        /// <summary>
        /// Signature that carries the entered cell's event args through BeginInvoke to the deferred
        /// current-cell setters.
        /// </summary>
        public delegate void SetGridCellValue(DataGridViewCellEventArgs cell);
    }
}
