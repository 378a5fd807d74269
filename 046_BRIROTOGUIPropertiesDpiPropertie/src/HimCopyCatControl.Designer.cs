namespace BRIROTO.GUI.Properties.DpiProperties
{
  partial class HimCopyCatControl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HimCopyCatControl));
      this.copyCatDgv = new BRIROTO.GUI.Utilities.UpdatingDataGridView();
      this.nameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.copyCatDgv)).BeginInit();
      this.SuspendLayout();
      // 
      // copyCatDgv
      // 
      this.copyCatDgv.AllowUserToAddRows = false;
      this.copyCatDgv.AllowUserToDeleteRows = false;
      this.copyCatDgv.AllowUserToResizeRows = false;
      this.copyCatDgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.copyCatDgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameCol});
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.copyCatDgv.DefaultCellStyle = dataGridViewCellStyle1;
      resources.ApplyResources(this.copyCatDgv, "copyCatDgv");
      this.copyCatDgv.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
      this.copyCatDgv.MultiSelect = false;
      this.copyCatDgv.Name = "copyCatDgv";
      this.copyCatDgv.ReadOnly = true;
      this.copyCatDgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      // 
      // nameCol
      // 
      resources.ApplyResources(this.nameCol, "nameCol");
      this.nameCol.Name = "nameCol";
      this.nameCol.ReadOnly = true;
      // 
      // HimCopyCatControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.copyCatDgv);
      this.Name = "HimCopyCatControl";
      ((System.ComponentModel.ISupportInitialize)(this.copyCatDgv)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private BRIROTO.GUI.Utilities.UpdatingDataGridView copyCatDgv;
    private System.Windows.Forms.DataGridViewTextBoxColumn nameCol;
  }
}
