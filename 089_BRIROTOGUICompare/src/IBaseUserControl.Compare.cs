/*
 * Shows a source table above a target table in two read-only grids and keeps them in step, pairing
 * rows and columns only by index. Entering a row in either grid selects the same row index in the
 * other, scrolling is mirrored, and a column width change is copied to the column at the same
 * index. Each sync handler acts only while the other grid is visible, so SetSourceOnly,
 * SetTargetOnly and the Disable methods also stop the mirroring. FilterReadOnly reads the
 * "ReadOnly" column that the data setters hide, and shows or hides paired rows together so they
 * stay aligned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Compare
{
    public class SourceTargetControl : UserControl, ICompareControl
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelSource;
        private System.Windows.Forms.Label labelTarget;
        protected System.Windows.Forms.DataGridView dataGridViewSource;
        protected System.Windows.Forms.DataGridView dataGridViewTarget;

        public SourceTargetControl()
            : base()
        {
            InitializeComponent();
            // The row styles (label, grid, label, grid) come with the layout settings resource on
            // Windows; Mono can't apply that resource, so they are added here when missing.
            if (tableLayoutPanel1.RowStyles.Count == 0)
            {
                // Order matters: the other methods treat RowStyles[1] as the source grid's row and
                // RowStyles[3] as the target grid's row.
                foreach (RowStyle style in new[] { new RowStyle(SizeType.AutoSize), new RowStyle(SizeType.Percent, 50), new RowStyle(SizeType.AutoSize), new RowStyle(SizeType.Percent, 50) })
                    tableLayoutPanel1.RowStyles.Add(style);
            }
        }

        [Localizable(true), MergableProperty(true), Browsable(true)]
        public string SourceText
        {
            get { return labelSource.Text; }
            set { labelSource.Text = value; }
        }

        [Localizable(true), MergableProperty(true), Browsable(true)]
        public string TargetText
        {
            get { return labelTarget.Text; }
            set { labelTarget.Text = value; }
        }

        /// <summary>
        /// Write-only: after binding, a ReadOnly column, if the table has one, is hidden but stays
        /// bound so FilterReadOnly can still read it; a table without it is shown as is.
        /// </summary>
        public virtual DataTable SourceData
        {
            set
            {
                dataGridViewSource.DataSource = value;
                if (dataGridViewSource.Columns["ReadOnly"] != null)
                    dataGridViewSource.Columns["ReadOnly"].Visible = false;
            }
        }

        public virtual DataTable TargetData
        {
            set
            {
                dataGridViewTarget.DataSource = value;
                if (dataGridViewTarget.Columns["ReadOnly"] != null)
                    dataGridViewTarget.Columns["ReadOnly"].Visible = false;
            }
        }

        public DataGridView SourceGridView { get { return dataGridViewSource; } }

        public DataGridView TargetDataGridView { get { return dataGridViewTarget; } }

        /// <summary>
        /// With its grid hidden, the target's percent row set to AutoSize collapses, leaving the
        /// source row as the only percent row sharing the height; nothing in this class sets row 3
        /// back to Percent.
        /// </summary>
        public void SetSourceOnly()
        {
            tableLayoutPanel1.RowStyles[3].SizeType = SizeType.AutoSize;
            dataGridViewTarget.Visible = labelTarget.Visible = false;
        }

        /// <summary>
        /// Unlike SetSourceOnly, the label stays visible and shows disabledText in place of the
        /// source title; only the grid row collapses.
        /// </summary>
        public void DisableSource(string disabledText)
        {
            tableLayoutPanel1.RowStyles[1].SizeType = SizeType.AutoSize;
            dataGridViewSource.Visible = false;
            this.SourceText = disabledText;
        }

        public void SetTargetOnly()
        {
            tableLayoutPanel1.RowStyles[1].SizeType = SizeType.AutoSize;
            dataGridViewSource.Visible = labelSource.Visible = false;
        }

        public void DisableTarget(string disabledText)
        {
            tableLayoutPanel1.RowStyles[3].SizeType = SizeType.AutoSize;
            dataGridViewTarget.Visible = false;
            this.TargetText = disabledText;
        }

        /// <summary>
        /// Mirrors by index: with 5 target rows, entering source row 3 selects target row 3, while
        /// entering row 7 clears the target's selection.
        /// </summary>
        private void dataGridViewSource_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridViewTarget.Visible)
            {
                if (dataGridViewTarget.RowCount > e.RowIndex)
                {
                    dataGridViewTarget.Rows[e.RowIndex].Selected = true;
                    // SelectedRows[0] is the row just selected, as MultiSelect is off and
                    // selection is by full row; the target's current cell in the same column is
                    // set later through the message queue, not inside this RowEnter handler.
                    dataGridViewTarget.BeginInvoke(new SetGridCellValue(SetTargetCurrentCell), dataGridViewTarget.SelectedRows[0].Cells[e.ColumnIndex]);
                }
                else
                    dataGridViewTarget.ClearSelection();
            }
        }

        /// <summary>
        /// Shared signature of SetTargetCurrentCell and SetSourceGridCell so either can be queued
        /// with BeginInvoke.
        /// </summary>
        public delegate void SetGridCellValue(DataGridViewCell cell);

        private void SetTargetCurrentCell(DataGridViewCell cell)
        {
            // The queued call runs later, when the cell may no longer belong to this grid, so
            // ownership is checked again; hidden cells, such as the ReadOnly column or rows hidden
            // by FilterReadOnly, are skipped because a DataGridView rejects a hidden cell as
            // CurrentCell.
            if (ReferenceEquals(cell.DataGridView, dataGridViewTarget) && cell.Visible)
                dataGridViewTarget.CurrentCell = cell;
        }

        private void dataGridViewSource_Scroll(object sender, ScrollEventArgs e)
        {
            if (dataGridViewTarget.Visible)
            {
                if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                {
                    int firstRow = dataGridViewSource.FirstDisplayedScrollingRowIndex;
                    // Copies the first displayed row only if the target has it and it is visible,
                    // since a hidden row is rejected there; with the source at row 12 and a 10-row
                    // target, the target stays put.
                    if (firstRow >= 0 && dataGridViewTarget.RowCount > firstRow && dataGridViewTarget.Rows[firstRow].Visible)
                    {
                        dataGridViewTarget.FirstDisplayedScrollingRowIndex = dataGridViewSource.FirstDisplayedScrollingRowIndex;
                    }
                }
                else if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                {
                    // Copies the pixel offset, which lines up the columns only while widths match,
                    // as the ColumnWidthChanged handlers keep them.
                    dataGridViewTarget.HorizontalScrollingOffset = dataGridViewSource.HorizontalScrollingOffset;
                }
            }
        }

        private void dataGridViewTarget_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridViewSource.Visible)
            {
                if (dataGridViewSource.RowCount > e.RowIndex)
                {
                    dataGridViewSource.Rows[e.RowIndex].Selected = true;
                    // Queued for the same reason as the target side: CurrentCell is changed only
                    // after RowEnter finishes.
                    // (Mono raises this while the target data is bound, before the grid has a
                    // window: then there is no current cell to set yet.)
                    if (dataGridViewSource.IsHandleCreated)
                        dataGridViewSource.BeginInvoke(new SetGridCellValue(SetSourceGridCell), dataGridViewSource.SelectedRows[0].Cells[e.ColumnIndex]);
                }
                else
                    dataGridViewSource.ClearSelection();
            }
        }

        private void SetSourceGridCell(DataGridViewCell cell)
        {
            if (ReferenceEquals(cell.DataGridView, dataGridViewSource) && cell.Visible)
                dataGridViewSource.CurrentCell = cell;
        }

        private void dataGridViewTarget_Scroll(object sender, ScrollEventArgs e)
        {
            if (dataGridViewSource.Visible)
            {
                if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                {
                    int firstRow = dataGridViewTarget.FirstDisplayedScrollingRowIndex;
                    if (firstRow >= 0 && dataGridViewSource.RowCount > firstRow && dataGridViewSource.Rows[firstRow].Visible)
                        dataGridViewSource.FirstDisplayedScrollingRowIndex = dataGridViewTarget.FirstDisplayedScrollingRowIndex;
                }
                else
                {
                    // Every non-vertical scroll is treated as horizontal here.
                    dataGridViewSource.HorizontalScrollingOffset = dataGridViewTarget.HorizontalScrollingOffset;
                }
            }
        }

        private void dataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            // Both grids use this handler; with sorting off, neither grid can be reordered away
            // from the other's row order.
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        /// <summary>
        /// Only bound grids take part, and each must have a "ReadOnly" column, read by name. A row
        /// is wanted when its value isn't DBNull and showReadOnly is set or the value is false;
        /// DBNull rows are hidden. For indices both grids have, a pair is shown in both if either
        /// side wants it. Example with showReadOnly false: source values true, true and target
        /// DBNull, false give flags false, false and false, true, so row 0 is hidden in both grids
        /// and row 1 shown in both.
        /// </summary>
        public void FilterReadOnly(bool showReadOnly)
        {
            // first check which data grids are available.
            bool hasSrc = (dataGridViewSource != null) && (dataGridViewSource.DataSource != null);
            bool hasTgt = (dataGridViewTarget != null) && (dataGridViewTarget.DataSource != null);

            List<bool> srcValues = new List<bool>();
            List<bool> tgtValues = new List<bool>();

            CurrencyManager srcCM = null;
            CurrencyManager tgtCM = null;

            try
            {
                if (hasSrc)
                {
                    // Binding is suspended before any visibility change because a bound grid
                    // refuses to hide the row at its currency manager's position; the finally
                    // block resumes it even if reading a cell throws.
                    srcCM = (CurrencyManager)BindingContext[dataGridViewSource.DataSource];
                    srcCM.SuspendBinding();
                    foreach (DataGridViewRow thisRow in dataGridViewSource.Rows)
                    {
                        if (thisRow.Cells["ReadOnly"].Value == DBNull.Value)
                            srcValues.Add(false);
                        else
                            srcValues.Add(showReadOnly || (false == (bool)thisRow.Cells["ReadOnly"].Value));
                    }
                }

                if (hasTgt)
                {
                    tgtCM = (CurrencyManager)BindingContext[dataGridViewTarget.DataSource];
                    tgtCM.SuspendBinding();
                    foreach (DataGridViewRow thisRow in dataGridViewTarget.Rows)
                    {
                        if (thisRow.Cells["ReadOnly"].Value == DBNull.Value)
                            tgtValues.Add(false);
                        else
                            tgtValues.Add(showReadOnly || (false == (bool)thisRow.Cells["ReadOnly"].Value));
                    }
                }

                {
                    // Rows past the shorter list have no partner and follow only their own flags;
                    // an unbound grid yields an empty list, so the bound grid then uses its own
                    // flags throughout.
                    int rowCountToProcess = Math.Min(srcValues.Count, tgtValues.Count);
                    for (int rowIndex = 0; rowIndex < rowCountToProcess; rowIndex++)
                    {
                        bool thisVisible = (srcValues[rowIndex] || tgtValues[rowIndex]);
                        dataGridViewSource.Rows[rowIndex].Visible = thisVisible;
                        dataGridViewTarget.Rows[rowIndex].Visible = thisVisible;
                    }

                    for (int rowIndex = rowCountToProcess; rowIndex < srcValues.Count; rowIndex++)
                    {
                        dataGridViewSource.Rows[rowIndex].Visible = srcValues[rowIndex];
                    }

                    for (int rowIndex = rowCountToProcess; rowIndex < tgtValues.Count; rowIndex++)
                    {
                        dataGridViewTarget.Rows[rowIndex].Visible = tgtValues[rowIndex];
                    }
                }
            }
            finally
            {
                // A manager stays null when its grid was unbound, so only suspended bindings are
                // resumed.
                if (srcCM.IsNotNull())
                    srcCM.ResumeBinding();
                if (tgtCM.IsNotNull())
                    tgtCM.ResumeBinding();
            }
        }

        private void dataGridViewSource_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // if we didn't change the number of columns
            if (dataGridViewTarget.Columns.Count > e.Column.Index)
                dataGridViewTarget.Columns[e.Column.Index].Width = e.Column.Width;
        }

        private void dataGridViewTarget_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // if we didn't change the number of columns
            if (dataGridViewSource.Columns.Count > e.Column.Index)
                dataGridViewSource.Columns[e.Column.Index].Width = e.Column.Width;
        }

        public void UpdateFormatting() { } // this control has no special formats

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            
        }

        /// <summary>
        /// Besides building the controls, this wires the sync handlers: ColumnAdded for both grids,
        /// RowEnter, Scroll and ColumnWidthChanged per grid. On Windows the resources also supply
        /// the table's row styles.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceTargetControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelSource = new System.Windows.Forms.Label();
            this.labelTarget = new System.Windows.Forms.Label();
            this.dataGridViewSource = new System.Windows.Forms.DataGridView();
            this.dataGridViewTarget = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTarget)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelSource, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelTarget, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewSource, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewTarget, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // labelSource
            // 
            resources.ApplyResources(this.labelSource, "labelSource");
            this.labelSource.Name = "labelSource";
            // 
            // labelTarget
            // 
            resources.ApplyResources(this.labelTarget, "labelTarget");
            this.labelTarget.Name = "labelTarget";
            // 
            // dataGridViewSource
            // 
            this.dataGridViewSource.AllowUserToAddRows = false;
            this.dataGridViewSource.AllowUserToDeleteRows = false;
            this.dataGridViewSource.AllowUserToResizeRows = false;
            this.dataGridViewSource.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewSource, "dataGridViewSource");
            this.dataGridViewSource.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewSource.MultiSelect = false;
            this.dataGridViewSource.Name = "dataGridViewSource";
            this.dataGridViewSource.ReadOnly = true;
            this.dataGridViewSource.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewSource.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewSource.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSource.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnAdded);
            this.dataGridViewSource.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewSource_ColumnWidthChanged);
            this.dataGridViewSource.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewSource_RowEnter);
            this.dataGridViewSource.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewSource_Scroll);
            // 
            // dataGridViewTarget
            // 
            this.dataGridViewTarget.AllowUserToAddRows = false;
            this.dataGridViewTarget.AllowUserToDeleteRows = false;
            this.dataGridViewTarget.AllowUserToResizeRows = false;
            this.dataGridViewTarget.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewTarget, "dataGridViewTarget");
            this.dataGridViewTarget.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewTarget.MultiSelect = false;
            this.dataGridViewTarget.Name = "dataGridViewTarget";
            this.dataGridViewTarget.ReadOnly = true;
            this.dataGridViewTarget.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewTarget.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewTarget.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTarget.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnAdded);
            this.dataGridViewTarget.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewTarget_ColumnWidthChanged);
            this.dataGridViewTarget.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTarget_RowEnter);
            this.dataGridViewTarget.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewTarget_Scroll);
            // 
            // SourceTargetControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SourceTargetControl";
            resources.ApplyResources(this, "$this");
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTarget)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
