namespace BRIROTO.GUI.Properties.DsiProperties.CommEditControls
{
    partial class SingleByteAddressEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleByteAddressEditControl));
            this.labelConfigAddress = new System.Windows.Forms.Label();
            this.buttonApply = new System.Windows.Forms.Button();
            this.labelWarning = new System.Windows.Forms.Label();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.textBoxConfigAddressValue = new System.Windows.Forms.TextBox();
            this.labelActualAddress = new System.Windows.Forms.Label();
            this.labelActualAddressValue = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelConfigAddress
            // 
            resources.ApplyResources(this.labelConfigAddress, "labelConfigAddress");
            this.labelConfigAddress.Name = "labelConfigAddress";
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            // 
            // pictureBoxWarning
            // 
            resources.ApplyResources(this.pictureBoxWarning, "pictureBoxWarning");
            this.pictureBoxWarning.Image = global::BRIROTO.GUI.Properties.DsiProperties.Properties.Resources.Warning;
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.TabStop = false;
            // 
            // textBoxConfigAddressValue
            // 
            resources.ApplyResources(this.textBoxConfigAddressValue, "textBoxConfigAddressValue");
            this.textBoxConfigAddressValue.Name = "textBoxConfigAddressValue";
            this.textBoxConfigAddressValue.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBoxConfigAddressValue.Enter += new System.EventHandler(this.textBox1_Enter);
            this.textBoxConfigAddressValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBoxConfigAddressValue.Leave += new System.EventHandler(this.textBox1_Leave);
            // 
            // labelActualAddress
            // 
            resources.ApplyResources(this.labelActualAddress, "labelActualAddress");
            this.labelActualAddress.Name = "labelActualAddress";
            // 
            // labelActualAddressValue
            // 
            resources.ApplyResources(this.labelActualAddressValue, "labelActualAddressValue");
            this.labelActualAddressValue.Name = "labelActualAddressValue";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Controls.Add(this.pictureBoxWarning);
            this.panel1.Controls.Add(this.buttonApply);
            this.panel1.Controls.Add(this.labelWarning);
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelConfigAddress, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelActualAddress, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelActualAddressValue, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxConfigAddressValue, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // SingleByteAddressEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panel1);
            this.Name = "SingleByteAddressEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelConfigAddress;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.PictureBox pictureBoxWarning;
        private System.Windows.Forms.TextBox textBoxConfigAddressValue;
        private System.Windows.Forms.Label labelActualAddress;
        private System.Windows.Forms.Label labelActualAddressValue;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
