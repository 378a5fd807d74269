using System.Windows.Forms;
using System.Drawing;

namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    partial class ProcessDisplayText
    {
        private System.ComponentModel.IContainer components = null;
        private Label scaledMaxValueLabel;
        private Label scaledMinValueLabel;
        private Label scaledMaxLabel;
        private Label scaledMinLabel;
        private Label parameterNameLabel;
        private Label valueLabel;
        private Label customTextValueLabel;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessDisplayText));
            this.scaledMaxValueLabel = new System.Windows.Forms.Label();
            this.scaledMinValueLabel = new System.Windows.Forms.Label();
            this.scaledMaxLabel = new System.Windows.Forms.Label();
            this.scaledMinLabel = new System.Windows.Forms.Label();
            this.parameterNameLabel = new System.Windows.Forms.Label();
            this.valueLabel = new System.Windows.Forms.Label();
            this.customTextValueLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // scaledMaxValueLabel
            // 
            resources.ApplyResources(this.scaledMaxValueLabel, "scaledMaxValueLabel");
            this.scaledMaxValueLabel.Name = "scaledMaxValueLabel";
            // 
            // scaledMinValueLabel
            // 
            resources.ApplyResources(this.scaledMinValueLabel, "scaledMinValueLabel");
            this.scaledMinValueLabel.Name = "scaledMinValueLabel";
            // 
            // scaledMaxLabel
            // 
            resources.ApplyResources(this.scaledMaxLabel, "scaledMaxLabel");
            this.scaledMaxLabel.Name = "scaledMaxLabel";
            // 
            // scaledMinLabel
            // 
            resources.ApplyResources(this.scaledMinLabel, "scaledMinLabel");
            this.scaledMinLabel.Name = "scaledMinLabel";
            // 
            // parameterNameLabel
            // 
            resources.ApplyResources(this.parameterNameLabel, "parameterNameLabel");
            this.parameterNameLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.parameterNameLabel.Name = "parameterNameLabel";
            // 
            // valueLabel
            // 
            resources.ApplyResources(this.valueLabel, "valueLabel");
            this.valueLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.valueLabel.Name = "valueLabel";
            // 
            // customTextValueLabel
            // 
            resources.ApplyResources(this.customTextValueLabel, "customTextValueLabel");
            this.customTextValueLabel.Name = "customTextValueLabel";
            // 
            // ProcessDisplayText
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.valueLabel);
            this.Controls.Add(this.customTextValueLabel);
            this.Controls.Add(this.scaledMaxValueLabel);
            this.Controls.Add(this.scaledMinValueLabel);
            this.Controls.Add(this.scaledMaxLabel);
            this.Controls.Add(this.scaledMinLabel);
            this.Controls.Add(this.parameterNameLabel);
            this.Name = "ProcessDisplayText";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
