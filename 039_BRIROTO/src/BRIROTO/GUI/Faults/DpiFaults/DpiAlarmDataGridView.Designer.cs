namespace BRIROTO.GUI.Faults.DpiFaults
{
    partial class DpiAlarmDataGridView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                if (!ReferenceEquals(m_alarmUpdates, null))
                {
                    m_alarmUpdates.Dispose();
                }
                if (!ReferenceEquals(m_listUpdates, null))
                {
                    m_listUpdates.Dispose();
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BRIROTO.GUI.Faults.DpiFaults.DpiAlarmDataGridView));
            this.columnAlarmNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnAlarmCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnAlarmText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // columnAlarmNumber
            // 
            this.columnAlarmNumber.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.columnAlarmNumber, "columnAlarmNumber");
            this.columnAlarmNumber.Name = "columnAlarmNumber";
            this.columnAlarmNumber.ReadOnly = true;
            this.columnAlarmNumber.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.columnAlarmNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnAlarmCode
            // 
            resources.ApplyResources(this.columnAlarmCode, "columnAlarmCode");
            this.columnAlarmCode.Name = "columnAlarmCode";
            this.columnAlarmCode.ReadOnly = true;
            this.columnAlarmCode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnAlarmText
            // 
            resources.ApplyResources(this.columnAlarmText, "columnAlarmText");
            this.columnAlarmText.Name = "columnAlarmText";
            this.columnAlarmText.ReadOnly = true;
            this.columnAlarmText.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DpiAlarmDataGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
            this.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnAlarmNumber,
            this.columnAlarmCode,
            this.columnAlarmText});
            this.MultiSelect = false;
            this.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridViewTextBoxColumn columnAlarmNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnAlarmCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnAlarmText;
    }
}
