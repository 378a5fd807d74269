namespace BRIROTO.GUI.Compare
{
    partial class HeaderedSourceTargetControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeaderedSourceTargetControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridViewTarget = new System.Windows.Forms.DataGridView();
            this.dataGridViewSource = new System.Windows.Forms.DataGridView();
            this.labelSource = new System.Windows.Forms.Label();
            this.labelTarget = new System.Windows.Forms.Label();
            this.dataGridViewSourceHeader = new System.Windows.Forms.DataGridView();
            this.dataGridViewTargetHeader = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTarget)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSourceHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTargetHeader)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewTarget, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewSource, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelSource, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelTarget, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewSourceHeader, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewTargetHeader, 0, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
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
            this.dataGridViewTarget.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewTarget.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTarget.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnAdded);
            this.dataGridViewTarget.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTarget_RowEnter);
            this.dataGridViewTarget.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewTarget_Scroll);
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
            this.dataGridViewSource.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewSource.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSource.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnAdded);
            this.dataGridViewSource.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewSource_RowEnter);
            this.dataGridViewSource.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewSource_Scroll);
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
            // dataGridViewSourceHeader
            // 
            this.dataGridViewSourceHeader.AllowUserToAddRows = false;
            this.dataGridViewSourceHeader.AllowUserToDeleteRows = false;
            this.dataGridViewSourceHeader.AllowUserToResizeRows = false;
            this.dataGridViewSourceHeader.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewSourceHeader, "dataGridViewSourceHeader");
            this.dataGridViewSourceHeader.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewSourceHeader.MultiSelect = false;
            this.dataGridViewSourceHeader.Name = "dataGridViewSourceHeader";
            this.dataGridViewSourceHeader.ReadOnly = true;
            this.dataGridViewSourceHeader.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewSourceHeader.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSourceHeader.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnAdded);
            this.dataGridViewSourceHeader.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewSourceHeader_RowEnter);
            this.dataGridViewSourceHeader.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewSourceHeader_Scroll);
            // 
            // dataGridViewTargetHeader
            // 
            this.dataGridViewTargetHeader.AllowUserToAddRows = false;
            this.dataGridViewTargetHeader.AllowUserToDeleteRows = false;
            this.dataGridViewTargetHeader.AllowUserToResizeRows = false;
            this.dataGridViewTargetHeader.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridViewTargetHeader, "dataGridViewTargetHeader");
            this.dataGridViewTargetHeader.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewTargetHeader.MultiSelect = false;
            this.dataGridViewTargetHeader.Name = "dataGridViewTargetHeader";
            this.dataGridViewTargetHeader.ReadOnly = true;
            this.dataGridViewTargetHeader.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewTargetHeader.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTargetHeader.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnAdded);
            this.dataGridViewTargetHeader.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTargetHeader_RowEnter);
            this.dataGridViewTargetHeader.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewTargetHeader_Scroll);
            // 
            // HeaderedSourceTargetControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "HeaderedSourceTargetControl";
            resources.ApplyResources(this, "$this");
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTarget)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSourceHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTargetHeader)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelSource;
        private System.Windows.Forms.Label labelTarget;
        private System.Windows.Forms.DataGridView dataGridViewSourceHeader;
        private System.Windows.Forms.DataGridView dataGridViewTargetHeader;
        private System.Windows.Forms.DataGridView dataGridViewTarget;
        private System.Windows.Forms.DataGridView dataGridViewSource;
    }
}
