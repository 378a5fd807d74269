namespace BRIROTO.GUI.Time.DpiTime
{
   partial class DpiRealTimeClock
   {
      private System.ComponentModel.IContainer components = null;

      #region Component Designer generated code

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiRealTimeClock));
         this.groupBoxCurrentDeviceTime = new System.Windows.Forms.GroupBox();
         this.textBoxCurrentDeviceTime = new System.Windows.Forms.TextBox();
         this.buttonSetDeviceTime = new System.Windows.Forms.Button();
         this.buttonMatchToPCTime = new System.Windows.Forms.Button();
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this.panel1 = new System.Windows.Forms.Panel();
         this.groupBoxCurrentDeviceTime.SuspendLayout();
         this.tableLayoutPanel1.SuspendLayout();
         this.panel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // groupBoxCurrentDeviceTime
         // 
         this.groupBoxCurrentDeviceTime.Controls.Add(this.textBoxCurrentDeviceTime);
         resources.ApplyResources(this.groupBoxCurrentDeviceTime, "groupBoxCurrentDeviceTime");
         this.groupBoxCurrentDeviceTime.Name = "groupBoxCurrentDeviceTime";
         this.groupBoxCurrentDeviceTime.TabStop = false;
         // 
         // textBoxCurrentDeviceTime
         // 
         resources.ApplyResources(this.textBoxCurrentDeviceTime, "textBoxCurrentDeviceTime");
         this.textBoxCurrentDeviceTime.Name = "textBoxCurrentDeviceTime";
         this.textBoxCurrentDeviceTime.ReadOnly = true;
         // 
         // buttonSetDeviceTime
         // 
         resources.ApplyResources(this.buttonSetDeviceTime, "buttonSetDeviceTime");
         this.buttonSetDeviceTime.Name = "buttonSetDeviceTime";
         this.buttonSetDeviceTime.UseVisualStyleBackColor = true;
         this.buttonSetDeviceTime.Click += new System.EventHandler(this.SetDeviceTime_Click);
         // 
         // buttonMatchToPCTime
         // 
         resources.ApplyResources(this.buttonMatchToPCTime, "buttonMatchToPCTime");
         this.buttonMatchToPCTime.Name = "buttonMatchToPCTime";
         this.buttonMatchToPCTime.UseVisualStyleBackColor = true;
         this.buttonMatchToPCTime.Click += new System.EventHandler(this.MatchToPCTime_Click);
         // 
         // tableLayoutPanel1
         // 
         resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
         this.tableLayoutPanel1.Controls.Add(this.groupBoxCurrentDeviceTime, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         // 
         // panel1
         // 
         resources.ApplyResources(this.panel1, "panel1");
         this.panel1.Controls.Add(this.buttonMatchToPCTime);
         this.panel1.Controls.Add(this.buttonSetDeviceTime);
         this.panel1.Name = "panel1";
         // 
         // DpiRealTimeClock
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         resources.ApplyResources(this, "$this");
         this.Controls.Add(this.tableLayoutPanel1);
         this.Name = "DpiRealTimeClock";
         this.groupBoxCurrentDeviceTime.ResumeLayout(false);
         this.groupBoxCurrentDeviceTime.PerformLayout();
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.panel1.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private System.Windows.Forms.GroupBox groupBoxCurrentDeviceTime;
      private System.Windows.Forms.TextBox textBoxCurrentDeviceTime;
      private System.Windows.Forms.Button buttonSetDeviceTime;
      private System.Windows.Forms.Button buttonMatchToPCTime;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
      private System.Windows.Forms.Panel panel1;
   }
}
