namespace BRIROTO.GUI.Correlation.SelectDevice
{
    partial class SelectBrowser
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectBrowser));
            this.GUI_ButtonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // GUI_ButtonTableLayoutPanel
            // 
            resources.ApplyResources(this.GUI_ButtonTableLayoutPanel, "GUI_ButtonTableLayoutPanel");
            this.GUI_ButtonTableLayoutPanel.Name = "GUI_ButtonTableLayoutPanel";
            // 
            // SelectBrowser
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.GUI_ButtonTableLayoutPanel);
            this.Name = "SelectBrowser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel GUI_ButtonTableLayoutPanel;
    }
}
