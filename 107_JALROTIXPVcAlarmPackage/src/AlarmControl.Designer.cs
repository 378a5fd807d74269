namespace JALROTIX.PVcAlarmPackage
{
	partial class AlarmControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlarmControl));
			this.m_MainPanel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.m_AddAlarmButton = new System.Windows.Forms.Button();
			this.m_ModeLnkLabel = new System.Windows.Forms.LinkLabel();
			this.m_DeleteAlarmsButton = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label3 = new System.Windows.Forms.Label();
			this.m_HistoryPowerCycleCheckBox = new System.Windows.Forms.CheckBox();
			this.m_HistorySizeNumber = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.m_AlarmGridView = new System.Windows.Forms.DataGridView();
			this.label4 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.m_LabelAlarmCount = new System.Windows.Forms.Label();
			this.m_MainPanel.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_HistorySizeNumber)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_AlarmGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// m_MainPanel
			// 
			resources.ApplyResources(this.m_MainPanel, "m_MainPanel");
			this.m_MainPanel.BackColor = System.Drawing.SystemColors.Window;
			this.m_MainPanel.Controls.Add(this.tableLayoutPanel2);
			this.m_MainPanel.Controls.Add(this.tableLayoutPanel1);
			this.m_MainPanel.Controls.Add(this.m_AlarmGridView);
			this.m_MainPanel.Controls.Add(this.label4);
			this.m_MainPanel.Controls.Add(this.label1);
			this.m_MainPanel.MinimumSize = new System.Drawing.Size(400, 350);
			this.m_MainPanel.Name = "m_MainPanel";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.m_AddAlarmButton, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.m_ModeLnkLabel, 2, 0);
			this.tableLayoutPanel2.Controls.Add(this.m_DeleteAlarmsButton, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// m_AddAlarmButton
			// 
			resources.ApplyResources(this.m_AddAlarmButton, "m_AddAlarmButton");
			this.m_AddAlarmButton.Name = "m_AddAlarmButton";
			this.m_AddAlarmButton.UseVisualStyleBackColor = true;
			this.m_AddAlarmButton.Click += new System.EventHandler(this.m_AddAlarmButton_Click);
			// 
			// m_ModeLnkLabel
			// 
			resources.ApplyResources(this.m_ModeLnkLabel, "m_ModeLnkLabel");
			this.m_ModeLnkLabel.Name = "m_ModeLnkLabel";
			this.m_ModeLnkLabel.TabStop = true;
			this.m_ModeLnkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_ModeLnkLabel_LinkClicked);
			// 
			// m_DeleteAlarmsButton
			// 
			resources.ApplyResources(this.m_DeleteAlarmsButton, "m_DeleteAlarmsButton");
			this.m_DeleteAlarmsButton.Name = "m_DeleteAlarmsButton";
			this.m_DeleteAlarmsButton.UseVisualStyleBackColor = true;
			this.m_DeleteAlarmsButton.Click += new System.EventHandler(this.m_DeleteAlarmsButton_Click);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.m_HistoryPowerCycleCheckBox, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_HistorySizeNumber, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// m_HistoryPowerCycleCheckBox
			// 
			resources.ApplyResources(this.m_HistoryPowerCycleCheckBox, "m_HistoryPowerCycleCheckBox");
			this.m_HistoryPowerCycleCheckBox.Name = "m_HistoryPowerCycleCheckBox";
			this.m_HistoryPowerCycleCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_HistorySizeNumber
			// 
			resources.ApplyResources(this.m_HistorySizeNumber, "m_HistorySizeNumber");
			this.m_HistorySizeNumber.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.m_HistorySizeNumber.Name = "m_HistorySizeNumber";
			this.m_HistorySizeNumber.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// m_AlarmGridView
			// 
			resources.ApplyResources(this.m_AlarmGridView, "m_AlarmGridView");
			this.m_AlarmGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.m_AlarmGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.m_AlarmGridView.Name = "m_AlarmGridView";
			this.m_AlarmGridView.RowTemplate.Height = 24;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_LabelAlarmCount
			// 
			resources.ApplyResources(this.m_LabelAlarmCount, "m_LabelAlarmCount");
			this.m_LabelAlarmCount.Name = "m_LabelAlarmCount";
			// 
			// AlarmControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.m_LabelAlarmCount);
			this.Controls.Add(this.m_MainPanel);
			this.Name = "AlarmControl";
			this.m_MainPanel.ResumeLayout(false);
			this.m_MainPanel.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_HistorySizeNumber)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_AlarmGridView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel m_MainPanel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown m_HistorySizeNumber;
		private System.Windows.Forms.CheckBox m_HistoryPowerCycleCheckBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DataGridView m_AlarmGridView;
		private System.Windows.Forms.Button m_DeleteAlarmsButton;
		private System.Windows.Forms.Button m_AddAlarmButton;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.LinkLabel m_ModeLnkLabel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label m_LabelAlarmCount;
	}
}
