namespace BRIROTO.GUI.Properties.DpiProperties.ImportExport
{
  partial class ImportExportCtrl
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportExportCtrl));
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.importButton = new System.Windows.Forms.Button();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.importLabel = new System.Windows.Forms.Label();
      this.exportButton = new System.Windows.Forms.Button();
      this.exportLabel = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.attentionLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // importButton
      // 
      resources.ApplyResources(this.importButton, "importButton");
      this.importButton.Name = "importButton";
      this.importButton.UseVisualStyleBackColor = true;
      this.importButton.Click += new System.EventHandler(this.importButton_Click);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 5);
      this.tableLayoutPanel1.Controls.Add(this.importButton, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.importLabel, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.exportButton, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.exportLabel, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 6);
      this.tableLayoutPanel1.Controls.Add(this.attentionLabel, 1, 5);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // importLabel
      // 
      resources.ApplyResources(this.importLabel, "importLabel");
      this.importLabel.Name = "importLabel";
      // 
      // exportButton
      // 
      resources.ApplyResources(this.exportButton, "exportButton");
      this.exportButton.Name = "exportButton";
      this.exportButton.UseVisualStyleBackColor = true;
      this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
      // 
      // exportLabel
      // 
      resources.ApplyResources(this.exportLabel, "exportLabel");
      this.exportLabel.Name = "exportLabel";
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
      this.panel1.Name = "panel1";
      // 
      // attentionLabel
      // 
      resources.ApplyResources(this.attentionLabel, "attentionLabel");
      this.attentionLabel.Name = "attentionLabel";
      // 
      // ImportExportCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "ImportExportCtrl";
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Button importButton;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label importLabel;
    private System.Windows.Forms.Button exportButton;
    private System.Windows.Forms.Label exportLabel;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label attentionLabel;
  }
}
