namespace BRIROTO.GUI.Properties.DpiProperties
{
    partial class SpecialSetDefaultsForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecialSetDefaultsForm));
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSetDefaults = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pbSetDefaultsWarningImage = new System.Windows.Forms.PictureBox();
            this.lblSetDefaultsWarning = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSetDefaultsWarningImage)).BeginInit();
            this.SuspendLayout();
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // radioButton3
            // 
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabStop = true;
            this.radioButton3.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnSetDefaults
            // 
            resources.ApplyResources(this.btnSetDefaults, "btnSetDefaults");
            this.btnSetDefaults.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSetDefaults.Name = "btnSetDefaults";
            this.btnSetDefaults.UseVisualStyleBackColor = true;
            this.btnSetDefaults.Click += new System.EventHandler(this.OnBtnClick_SetDefaults);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.btnSetDefaults);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pbSetDefaultsWarningImage
            // 
            resources.ApplyResources(this.pbSetDefaultsWarningImage, "pbSetDefaultsWarningImage");
            this.pbSetDefaultsWarningImage.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.Warning;
            this.pbSetDefaultsWarningImage.Name = "pbSetDefaultsWarningImage";
            this.pbSetDefaultsWarningImage.TabStop = false;
            // 
            // lblSetDefaultsWarning
            // 
            resources.ApplyResources(this.lblSetDefaultsWarning, "lblSetDefaultsWarning");
            this.lblSetDefaultsWarning.Name = "lblSetDefaultsWarning";
            // 
            // SpecialSetDefaultsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblSetDefaultsWarning);
            this.Controls.Add(this.pbSetDefaultsWarningImage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpecialSetDefaultsForm";
            this.ShowIcon = false;
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbSetDefaultsWarningImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSetDefaults;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox pbSetDefaultsWarningImage;
        private System.Windows.Forms.Label lblSetDefaultsWarning;
    }
}
