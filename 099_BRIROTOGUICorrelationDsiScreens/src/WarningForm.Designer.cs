using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public partial class WarningForm : Form
    {
        private IContainer components;

        #region Form Designed controls

        private Panel panel1;
        protected TextBox PathTextBox;

        private Button CancelButton2;
        
        private Button ContinueButton;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel detailsLayoutPanel;

        #endregion
        #region auto generated

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WarningForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.PathTextBox = new System.Windows.Forms.TextBox();
            this.CancelButton2 = new System.Windows.Forms.Button();
            this.ContinueButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.detailsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.PathTextBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // PathTextBox
            // 
            resources.ApplyResources(this.PathTextBox, "PathTextBox");
            this.PathTextBox.BackColor = System.Drawing.Color.White;
            this.PathTextBox.Name = "PathTextBox";
            this.PathTextBox.ReadOnly = true;
            // 
            // CancelButton2
            // 
            resources.ApplyResources(this.CancelButton2, "CancelButton2");
            this.CancelButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.UseVisualStyleBackColor = true;
            this.CancelButton2.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // ContinueButton
            // 
            resources.ApplyResources(this.ContinueButton, "ContinueButton");
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.UseVisualStyleBackColor = true;
            this.ContinueButton.Click += new System.EventHandler(this.ContinueButton_Click);
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.CancelButton2, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.ContinueButton, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // detailsLayoutPanel
            // 
            resources.ApplyResources(this.detailsLayoutPanel, "detailsLayoutPanel");
            this.detailsLayoutPanel.Name = "detailsLayoutPanel";
            // 
            // WarningForm
            // 
            this.AcceptButton = this.ContinueButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.CancelButton2;
            this.ControlBox = false;
            this.Controls.Add(this.detailsLayoutPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tableLayoutPanel4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "WarningForm";
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
