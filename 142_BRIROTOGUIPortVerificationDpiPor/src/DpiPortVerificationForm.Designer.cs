using System.ComponentModel;

namespace BRIROTO.GUI.PortVerification.DpiPortVerification
{
    partial class DpiPortVerificationForm
    {
        private System.Windows.Forms.Button ButtonAcceptAll;
        private System.Windows.Forms.Button ButtonCancel;
        private BRIROTO.GUI.InfoControls.DpiInfoControls.Image_PortLocked image_PortLocked1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox TextBoxTableHeader;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiPortVerificationForm));
            this.ButtonAcceptAll = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.image_PortLocked1 = new BRIROTO.GUI.InfoControls.DpiInfoControls.Image_PortLocked();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.TextBoxTableHeader = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonAcceptAll
            // 
            resources.ApplyResources(this.ButtonAcceptAll, "ButtonAcceptAll");
            this.ButtonAcceptAll.Name = "ButtonAcceptAll";
            this.ButtonAcceptAll.UseVisualStyleBackColor = true;
            this.ButtonAcceptAll.Click += new System.EventHandler(this.ButtonAcceptAll_Click);
            // 
            // ButtonCancel
            // 
            resources.ApplyResources(this.ButtonCancel, "ButtonCancel");
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // image_PortLocked1
            // 
            resources.ApplyResources(this.image_PortLocked1, "image_PortLocked1");
            this.image_PortLocked1.BackColor = System.Drawing.Color.Transparent;
            this.image_PortLocked1.DeviceRootNode = null;
            this.image_PortLocked1.Name = "image_PortLocked1";
            this.image_PortLocked1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.TextBoxTableHeader, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.image_PortLocked1, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // TextBoxTableHeader
            // 
            resources.ApplyResources(this.TextBoxTableHeader, "TextBoxTableHeader");
            this.TextBoxTableHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.TextBoxTableHeader, 2);
            this.TextBoxTableHeader.Name = "TextBoxTableHeader";
            this.TextBoxTableHeader.ReadOnly = true;
            // 
            // DpiPortVerificationForm
            // 
            this.AcceptButton = this.ButtonAcceptAll;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.ButtonCancel;
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonAcceptAll);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DpiPortVerificationForm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.DpiPortVerification_Load);
            ((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
