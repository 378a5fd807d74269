namespace BRIROTO.GUI.Properties.DpiProperties
{
    partial class NVSForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NVSForm));
            this.btnSaveNVS = new System.Windows.Forms.Button();
            this.btnRecallNVS = new System.Windows.Forms.Button();
            this.rtbSaveText = new System.Windows.Forms.RichTextBox();
            this.rtbRecallText = new System.Windows.Forms.RichTextBox();
            this.pbSaveWarningImage = new System.Windows.Forms.PictureBox();
            this.pbRecallWarningImage = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbSaveWarningImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRecallWarningImage)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSaveNVS
            // 
            resources.ApplyResources(this.btnSaveNVS, "btnSaveNVS");
            this.btnSaveNVS.Name = "btnSaveNVS";
            this.btnSaveNVS.UseVisualStyleBackColor = true;
            this.btnSaveNVS.Click += new System.EventHandler(this.OnBtnClickSaveNVS);
            // 
            // btnRecallNVS
            // 
            resources.ApplyResources(this.btnRecallNVS, "btnRecallNVS");
            this.btnRecallNVS.Name = "btnRecallNVS";
            this.btnRecallNVS.UseVisualStyleBackColor = true;
            this.btnRecallNVS.Click += new System.EventHandler(this.OnBtnClickRecallNVS);
            // 
            // rtbSaveText
            // 
            this.rtbSaveText.BackColor = System.Drawing.SystemColors.Control;
            this.rtbSaveText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbSaveText, "rtbSaveText");
            this.rtbSaveText.Name = "rtbSaveText";
            // 
            // rtbRecallText
            // 
            this.rtbRecallText.BackColor = System.Drawing.SystemColors.Control;
            this.rtbRecallText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbRecallText, "rtbRecallText");
            this.rtbRecallText.Name = "rtbRecallText";
            // 
            // pbSaveWarningImage
            // 
            this.pbSaveWarningImage.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.Warning;
            resources.ApplyResources(this.pbSaveWarningImage, "pbSaveWarningImage");
            this.pbSaveWarningImage.Name = "pbSaveWarningImage";
            this.pbSaveWarningImage.TabStop = false;
            // 
            // pbRecallWarningImage
            // 
            this.pbRecallWarningImage.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.Warning;
            resources.ApplyResources(this.pbRecallWarningImage, "pbRecallWarningImage");
            this.pbRecallWarningImage.Name = "pbRecallWarningImage";
            this.pbRecallWarningImage.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // NVSForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pbRecallWarningImage);
            this.Controls.Add(this.pbSaveWarningImage);
            this.Controls.Add(this.rtbRecallText);
            this.Controls.Add(this.rtbSaveText);
            this.Controls.Add(this.btnRecallNVS);
            this.Controls.Add(this.btnSaveNVS);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NVSForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.pbSaveWarningImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRecallWarningImage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnSaveNVS;
        private System.Windows.Forms.Button btnRecallNVS;
        private System.Windows.Forms.RichTextBox rtbSaveText;
        private System.Windows.Forms.RichTextBox rtbRecallText;
        private System.Windows.Forms.PictureBox pbSaveWarningImage;
        private System.Windows.Forms.PictureBox pbRecallWarningImage;
        private System.Windows.Forms.Button btnCancel;
    }
}
