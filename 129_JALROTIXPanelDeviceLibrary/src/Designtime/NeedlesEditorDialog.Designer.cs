namespace JALROTIX.PanelDeviceLibrary.Designtime
{
    partial class NeedlesEditorDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NeedlesEditorDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.nameLabel = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.dataGridViewNeedles = new System.Windows.Forms.DataGridView();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.copyPasteContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewNeedles)).BeginInit();
            this.copyPasteContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // nameLabel
            // 
            this.nameLabel.AccessibleDescription = null;
            this.nameLabel.AccessibleName = null;
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Font = null;
            this.nameLabel.Name = "nameLabel";
            // 
            // typeLabel
            // 
            this.typeLabel.AccessibleDescription = null;
            this.typeLabel.AccessibleName = null;
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.Font = null;
            this.typeLabel.Name = "typeLabel";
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
            // dataGridViewNeedles
            // 
            this.dataGridViewNeedles.AccessibleDescription = null;
            this.dataGridViewNeedles.AccessibleName = null;
            resources.ApplyResources(this.dataGridViewNeedles, "dataGridViewNeedles");
            this.dataGridViewNeedles.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewNeedles.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridViewNeedles.BackgroundImage = null;
            this.dataGridViewNeedles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewNeedles.Font = null;
            this.dataGridViewNeedles.Name = "dataGridViewNeedles";
            this.dataGridViewNeedles.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewNeedles.RowTemplate.Height = 24;
            this.dataGridViewNeedles.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewNeedles_CellValueChanged);
            this.dataGridViewNeedles.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridViewNeedles_MouseDown);
            this.dataGridViewNeedles.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dataGridViewNeedles_RowPostPaint);
            this.dataGridViewNeedles.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridViewNeedles_CellFormatting);
            this.dataGridViewNeedles.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewNeedles_CellValidating);
            this.dataGridViewNeedles.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewNeedles_CellClick);
            this.dataGridViewNeedles.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewNeedles_CurrentCellDirtyStateChanged);
            this.dataGridViewNeedles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewNeedles_KeyDown);
            this.dataGridViewNeedles.SelectionChanged += new System.EventHandler(this.dataGridViewNeedles_SelectionChanged);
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
            // NeedlesEditorDialog
            // 
            this.AcceptButton = this.okButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.dataGridViewNeedles);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NeedlesEditorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.NeedlesEditorDialog_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NeedlesEditorDialog_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewNeedles)).EndInit();
            this.copyPasteContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label typeLabel;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.DataGridView dataGridViewNeedles;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ContextMenuStrip copyPasteContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
    }
}
