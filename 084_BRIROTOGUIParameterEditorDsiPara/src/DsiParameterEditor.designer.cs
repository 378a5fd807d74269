namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    partial class DsiParameterEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiParameterEditor));
            this.OKbutton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.dsiParameterSettings1 = new BRIROTO.GUI.ParameterEditor.DsiParameterEditor.DsiParameterSettings();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.exTabControl1 = new BRIROTO.GUI.ParameterEditor.Controls.ExTabControl();
            this.valueTab = new System.Windows.Forms.TabPage();
            this.settingsTab = new System.Windows.Forms.TabPage();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.exTabControl1.SuspendLayout();
            this.settingsTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKbutton
            // 
            resources.ApplyResources(this.OKbutton, "OKbutton");
            this.OKbutton.Name = "OKbutton";
            this.OKbutton.UseVisualStyleBackColor = true;
            this.OKbutton.Click += new System.EventHandler(this.OKbutton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // dsiParameterSettings1
            // 
            resources.ApplyResources(this.dsiParameterSettings1, "dsiParameterSettings1");
            this.dsiParameterSettings1.Item = null;
            this.dsiParameterSettings1.MinimumSize = new System.Drawing.Size(200, 150);
            this.dsiParameterSettings1.Name = "dsiParameterSettings1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.OKbutton);
            this.panel1.Controls.Add(this.cancelButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.exTabControl1);
            this.panel2.Name = "panel2";
            // 
            // exTabControl1
            // 
            resources.ApplyResources(this.exTabControl1, "exTabControl1");
            this.exTabControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.exTabControl1.Controls.Add(this.valueTab);
            this.exTabControl1.Controls.Add(this.settingsTab);
            this.exTabControl1.Name = "exTabControl1";
            this.exTabControl1.SelectedIndex = 0;
            // 
            // valueTab
            // 
            this.valueTab.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.valueTab, "valueTab");
            this.valueTab.Name = "valueTab";
            // 
            // settingsTab
            // 
            this.settingsTab.BackColor = System.Drawing.SystemColors.Control;
            this.settingsTab.Controls.Add(this.dsiParameterSettings1);
            resources.ApplyResources(this.settingsTab, "settingsTab");
            this.settingsTab.Name = "settingsTab";
            // 
            // DsiParameterEditor
            // 
            this.AcceptButton = this.OKbutton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DsiParameterEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DsiParamEditor_HelpRequested);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.exTabControl1.ResumeLayout(false);
            this.settingsTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        private System.Windows.Forms.Button OKbutton;
        private System.Windows.Forms.Button cancelButton;
        private DsiParameterSettings dsiParameterSettings1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private BRIROTO.GUI.ParameterEditor.Controls.ExTabControl exTabControl1;
        private System.Windows.Forms.TabPage valueTab;
        private System.Windows.Forms.TabPage settingsTab;
    }
}
