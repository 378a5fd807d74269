namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    partial class DpiParameterChar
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterChar));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.labelScaledValue = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // labelScaledValue
            // 
            resources.ApplyResources(this.labelScaledValue, "labelScaledValue");
            this.labelScaledValue.Name = "labelScaledValue";
            // 
            // DpiParameterChar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelScaledValue);
            this.Controls.Add(this.textBox1);
            resources.ApplyResources(this, "$this");
            this.Name = "DpiParameterChar";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label labelScaledValue;
    }
}
