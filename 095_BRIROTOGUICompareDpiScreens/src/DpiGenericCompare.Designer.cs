namespace BRIROTO.GUI.Compare.DpiScreens
{
    partial class DpiGenericCompare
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiGenericCompare));
            this.MainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // MainTableLayoutPanel
            // 
            resources.ApplyResources(this.MainTableLayoutPanel, "MainTableLayoutPanel");
            this.MainTableLayoutPanel.Name = "MainTableLayoutPanel";
            // 
            // DpiGenericCompare
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.MainTableLayoutPanel);
            this.Name = "DpiGenericCompare";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel MainTableLayoutPanel;
    }
}
