namespace BRIROTO.GUI.Properties.DpiProperties
{
  partial class LanguageSelectionControl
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
      if (disposing && m_updates != null)
      {
        m_updates.Dispose();
        m_updates = null;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanguageSelectionControl));
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.labelCurrentDeviceLanguage = new System.Windows.Forms.Label();
      this.labelCurrentDeviceLanguageValue = new System.Windows.Forms.Label();
      this.labelAvailableDeviceLanguages = new System.Windows.Forms.Label();
      this.listBoxDeviceLanguages = new System.Windows.Forms.ListBox();
      this.buttonApplyDeviceLanguage = new System.Windows.Forms.Button();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.labelCurrentDeviceLanguage, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.labelCurrentDeviceLanguageValue, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.labelAvailableDeviceLanguages, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.listBoxDeviceLanguages, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.buttonApplyDeviceLanguage, 0, 3);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // labelCurrentDeviceLanguage
      // 
      resources.ApplyResources(this.labelCurrentDeviceLanguage, "labelCurrentDeviceLanguage");
      this.labelCurrentDeviceLanguage.Name = "labelCurrentDeviceLanguage";
      // 
      // labelCurrentDeviceLanguageValue
      // 
      resources.ApplyResources(this.labelCurrentDeviceLanguageValue, "labelCurrentDeviceLanguageValue");
      this.labelCurrentDeviceLanguageValue.Name = "labelCurrentDeviceLanguageValue";
      // 
      // labelAvailableDeviceLanguages
      // 
      resources.ApplyResources(this.labelAvailableDeviceLanguages, "labelAvailableDeviceLanguages");
      this.tableLayoutPanel1.SetColumnSpan(this.labelAvailableDeviceLanguages, 2);
      this.labelAvailableDeviceLanguages.Name = "labelAvailableDeviceLanguages";
      // 
      // listBoxDeviceLanguages
      // 
      this.tableLayoutPanel1.SetColumnSpan(this.listBoxDeviceLanguages, 2);
      resources.ApplyResources(this.listBoxDeviceLanguages, "listBoxDeviceLanguages");
      this.listBoxDeviceLanguages.FormattingEnabled = true;
      this.listBoxDeviceLanguages.MinimumSize = new System.Drawing.Size(150, 0);
      this.listBoxDeviceLanguages.Name = "listBoxDeviceLanguages";
      this.listBoxDeviceLanguages.SelectedIndexChanged += new System.EventHandler(this.listBoxDeviceLanguages_SelectedIndexChanged);
      // 
      // buttonApplyDeviceLanguage
      // 
      resources.ApplyResources(this.buttonApplyDeviceLanguage, "buttonApplyDeviceLanguage");
      this.tableLayoutPanel1.SetColumnSpan(this.buttonApplyDeviceLanguage, 2);
      this.buttonApplyDeviceLanguage.Name = "buttonApplyDeviceLanguage";
      this.buttonApplyDeviceLanguage.UseVisualStyleBackColor = true;
      this.buttonApplyDeviceLanguage.Click += new System.EventHandler(this.RaiseDeviceLanguageChangeEvent);
      // 
      // LanguageSelectionControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "LanguageSelectionControl";
      resources.ApplyResources(this, "$this");
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label labelCurrentDeviceLanguage;
    private System.Windows.Forms.Label labelCurrentDeviceLanguageValue;
    private System.Windows.Forms.Label labelAvailableDeviceLanguages;
    private System.Windows.Forms.ListBox listBoxDeviceLanguages;
    private System.Windows.Forms.Button buttonApplyDeviceLanguage;
  }
}
