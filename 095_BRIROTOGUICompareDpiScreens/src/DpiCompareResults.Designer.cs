namespace BRIROTO.GUI.Compare.DpiScreens
{
    partial class DpiCompareResults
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiCompareResults));
            this.MainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.CurrentGroupBox = new System.Windows.Forms.GroupBox();
            this.CurrentPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.TargetGroupBox = new System.Windows.Forms.GroupBox();
            this.TargetPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.PortLabel = new System.Windows.Forms.Label();
            this.PortComboBox = new System.Windows.Forms.ComboBox();
            this.CompareTabControl = new System.Windows.Forms.TabControl();
            this.printButton1 = new BRIROTO.GUI.Utilities.PrintButton();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.MainTableLayoutPanel.SuspendLayout();
            this.CurrentGroupBox.SuspendLayout();
            this.TargetGroupBox.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainTableLayoutPanel
            // 
            resources.ApplyResources(this.MainTableLayoutPanel, "MainTableLayoutPanel");
            this.MainTableLayoutPanel.Controls.Add(this.CurrentGroupBox, 1, 1);
            this.MainTableLayoutPanel.Controls.Add(this.TargetGroupBox, 1, 2);
            this.MainTableLayoutPanel.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.MainTableLayoutPanel.Controls.Add(this.CompareTabControl, 0, 3);
            this.MainTableLayoutPanel.Controls.Add(this.printButton1, 2, 1);
            this.MainTableLayoutPanel.Controls.Add(this.checkBox1, 0, 2);
            this.MainTableLayoutPanel.Name = "MainTableLayoutPanel";
            // 
            // CurrentGroupBox
            // 
            resources.ApplyResources(this.CurrentGroupBox, "CurrentGroupBox");
            this.CurrentGroupBox.Controls.Add(this.CurrentPanel);
            this.CurrentGroupBox.Name = "CurrentGroupBox";
            this.CurrentGroupBox.TabStop = false;
            // 
            // CurrentPanel
            // 
            resources.ApplyResources(this.CurrentPanel, "CurrentPanel");
            this.CurrentPanel.Name = "CurrentPanel";
            // 
            // TargetGroupBox
            // 
            resources.ApplyResources(this.TargetGroupBox, "TargetGroupBox");
            this.MainTableLayoutPanel.SetColumnSpan(this.TargetGroupBox, 2);
            this.TargetGroupBox.Controls.Add(this.TargetPanel);
            this.TargetGroupBox.Name = "TargetGroupBox";
            this.TargetGroupBox.TabStop = false;
            // 
            // TargetPanel
            // 
            resources.ApplyResources(this.TargetPanel, "TargetPanel");
            this.TargetPanel.Name = "TargetPanel";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.PortLabel);
            this.flowLayoutPanel1.Controls.Add(this.PortComboBox);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // PortLabel
            // 
            resources.ApplyResources(this.PortLabel, "PortLabel");
            this.PortLabel.Name = "PortLabel";
            // 
            // PortComboBox
            // 
            this.PortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PortComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.PortComboBox, "PortComboBox");
            this.PortComboBox.Name = "PortComboBox";
            this.PortComboBox.SelectedValueChanged += new System.EventHandler(this.PortComboBox_SelectedValueChanged);
            // 
            // CompareTabControl
            // 
            resources.ApplyResources(this.CompareTabControl, "CompareTabControl");
            this.MainTableLayoutPanel.SetColumnSpan(this.CompareTabControl, 3);
            this.CompareTabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.CompareTabControl.Multiline = true;
            this.CompareTabControl.Name = "CompareTabControl";
            this.CompareTabControl.SelectedIndex = 0;
            this.CompareTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.CompareTabControl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.CompareTabControl_DrawItem);
            this.CompareTabControl.SelectedIndexChanged += new System.EventHandler(this.CompareTabControl_SelectedIndexChanged);
            // 
            // printButton1
            // 
            resources.ApplyResources(this.printButton1, "printButton1");
            this.printButton1.Name = "printButton1";
            this.printButton1.Click += new System.EventHandler(this.printButton1_Click);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // CloseButton
            // 
            resources.ApplyResources(this.CloseButton, "CloseButton");
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // DpiCompareResults
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.MainTableLayoutPanel);
            this.Name = "DpiCompareResults";
            this.ShowIcon = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DpiCompareResults_HelpRequested);
            this.MainTableLayoutPanel.ResumeLayout(false);
            this.MainTableLayoutPanel.PerformLayout();
            this.CurrentGroupBox.ResumeLayout(false);
            this.CurrentGroupBox.PerformLayout();
            this.TargetGroupBox.ResumeLayout(false);
            this.TargetGroupBox.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel MainTableLayoutPanel;
        private System.Windows.Forms.GroupBox CurrentGroupBox;
        private System.Windows.Forms.GroupBox TargetGroupBox;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label PortLabel;
        private System.Windows.Forms.ComboBox PortComboBox;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.FlowLayoutPanel CurrentPanel;
        private System.Windows.Forms.FlowLayoutPanel TargetPanel;
        private System.Windows.Forms.TabControl CompareTabControl;
        private BRIROTO.GUI.Utilities.PrintButton printButton1;
        private System.Windows.Forms.CheckBox checkBox1;
    }
}
