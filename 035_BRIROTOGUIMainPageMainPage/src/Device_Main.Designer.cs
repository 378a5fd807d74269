namespace BRIROTO.GUI.MainPage.MainPage
{
	partial class Device_Main
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Device_Main));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.toolStripUniversal = new System.Windows.Forms.ToolStrip();
			this.toolStripHelp = new System.Windows.Forms.ToolStrip();
			this.toolStripActions = new System.Windows.Forms.ToolStrip();
			this.panelDeviceMain = new System.Windows.Forms.Panel();
			this.controlBarPanel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.toolStripUniversal, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.toolStripHelp, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.toolStripActions, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.panelDeviceMain, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPanel1_CellPaint);
			// 
			// toolStripUniversal
			// 
			this.toolStripUniversal.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			resources.ApplyResources(this.toolStripUniversal, "toolStripUniversal");
			this.toolStripUniversal.Name = "toolStripUniversal";
			// 
			// toolStripHelp
			// 
			this.toolStripHelp.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			resources.ApplyResources(this.toolStripHelp, "toolStripHelp");
			this.toolStripHelp.Name = "toolStripHelp";
			// 
			// toolStripActions
			// 
			resources.ApplyResources(this.toolStripActions, "toolStripActions");
			this.toolStripActions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripActions.Name = "toolStripActions";
			// 
			// panelDeviceMain
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.panelDeviceMain, 3);
			resources.ApplyResources(this.panelDeviceMain, "panelDeviceMain");
			this.panelDeviceMain.Name = "panelDeviceMain";
			// 
			// controlBarPanel
			// 
			resources.ApplyResources(this.controlBarPanel, "controlBarPanel");
			this.controlBarPanel.Name = "controlBarPanel";
			// 
			// Device_Main
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.controlBarPanel);
			this.Name = "Device_Main";
			resources.ApplyResources(this, "$this");
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolStrip toolStripUniversal;
		private System.Windows.Forms.ToolStrip toolStripHelp;
		private System.Windows.Forms.ToolStrip toolStripActions;
		private System.Windows.Forms.Panel panelDeviceMain;
		private System.Windows.Forms.Panel controlBarPanel;
	}
}
