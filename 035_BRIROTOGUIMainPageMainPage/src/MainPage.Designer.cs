namespace BRIROTO.GUI.MainPage.MainPage
{
    partial class MainPage
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainPage));
            this.GUI_DeviceTabControl = new MyTabCtrl();
            this.GUI_PathLabel = new System.Windows.Forms.Label();
            this.GUI_HeaderLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.GUI_MainPanel = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.GUI_HeaderLayoutPanel.SuspendLayout();
            this.GUI_MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // GUI_DeviceTabControl
            // 
            resources.ApplyResources(this.GUI_DeviceTabControl, "GUI_DeviceTabControl");
            this.GUI_DeviceTabControl.MinimumSize = new System.Drawing.Size(100, 100);
            this.GUI_DeviceTabControl.Name = "GUI_DeviceTabControl";
            this.GUI_DeviceTabControl.SelectedIndex = 0;
            this.GUI_DeviceTabControl.SelectedIndexChanged += new System.EventHandler(this.GUI_DeviceTabControl_SelectedIndexChanged);
            this.GUI_DeviceTabControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GUI_DeviceTabControl_MouseDown);
            // 
            // GUI_PathLabel
            // 
            resources.ApplyResources(this.GUI_PathLabel, "GUI_PathLabel");
            this.GUI_PathLabel.AutoEllipsis = true;
            this.GUI_HeaderLayoutPanel.SetColumnSpan(this.GUI_PathLabel, 4);
            this.GUI_PathLabel.Name = "GUI_PathLabel";
            this.GUI_PathLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.GUI_PathLabel_MouseClick);
            // 
            // GUI_HeaderLayoutPanel
            // 
            resources.ApplyResources(this.GUI_HeaderLayoutPanel, "GUI_HeaderLayoutPanel");
            this.GUI_HeaderLayoutPanel.Controls.Add(this.GUI_PathLabel, 0, 1);
            this.GUI_HeaderLayoutPanel.Name = "GUI_HeaderLayoutPanel";
            this.GUI_HeaderLayoutPanel.Resize += new System.EventHandler(this.GUI_HeaderLayoutPanel_Resize);
            // 
            // GUI_MainPanel
            // 
            resources.ApplyResources(this.GUI_MainPanel, "GUI_MainPanel");
            this.GUI_MainPanel.Controls.Add(this.GUI_HeaderLayoutPanel);
            this.GUI_MainPanel.Controls.Add(this.GUI_DeviceTabControl);
            this.GUI_MainPanel.MinimumSize = new System.Drawing.Size(60, 205);
            this.GUI_MainPanel.Name = "GUI_MainPanel";
            this.GUI_MainPanel.Resize += new System.EventHandler(this.guiMainPanel_Resize);
            // 
            // MainPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.GUI_MainPanel);
            this.Name = "MainPage";
            this.GUI_HeaderLayoutPanel.ResumeLayout(false);
            this.GUI_HeaderLayoutPanel.PerformLayout();
            this.GUI_MainPanel.ResumeLayout(false);
            this.GUI_MainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private MyTabCtrl GUI_DeviceTabControl;
        private System.Windows.Forms.Label GUI_PathLabel;
        private System.Windows.Forms.TableLayoutPanel GUI_HeaderLayoutPanel;
        private System.Windows.Forms.Panel GUI_MainPanel;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
