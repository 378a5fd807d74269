using System;
using System.ComponentModel;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Compare
{
    public partial class SelectCompare : System.Windows.Forms.Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private System.Windows.Forms.GroupBox CompareTypeGroupBox;
        private System.Windows.Forms.RadioButton CT_CompareToFile;
        private System.Windows.Forms.RadioButton CT_CompareToOnline;
        private System.Windows.Forms.RadioButton CT_CompareToDefault;
        private System.Windows.Forms.GroupBox CompareModeGroupBox;
        private System.Windows.Forms.RadioButton CM_CompareThisPort;
        private System.Windows.Forms.RadioButton CM_CompareAllPorts;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectCompare));
            this.CompareTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.CT_CompareToFile = new System.Windows.Forms.RadioButton();
            this.CT_CompareToOnline = new System.Windows.Forms.RadioButton();
            this.CT_CompareToDefault = new System.Windows.Forms.RadioButton();
            this.CompareModeGroupBox = new System.Windows.Forms.GroupBox();
            this.CM_CompareThisPort = new System.Windows.Forms.RadioButton();
            this.CM_CompareAllPorts = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.CompareTypeGroupBox.SuspendLayout();
            this.CompareModeGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // CompareTypeGroupBox
            // 
            this.CompareTypeGroupBox.Controls.Add(this.CT_CompareToFile);
            this.CompareTypeGroupBox.Controls.Add(this.CT_CompareToOnline);
            this.CompareTypeGroupBox.Controls.Add(this.CT_CompareToDefault);
            resources.ApplyResources(this.CompareTypeGroupBox, "CompareTypeGroupBox");
            this.CompareTypeGroupBox.Name = "CompareTypeGroupBox";
            this.CompareTypeGroupBox.TabStop = false;
            // 
            // CT_CompareToFile
            // 
            resources.ApplyResources(this.CT_CompareToFile, "CT_CompareToFile");
            this.CT_CompareToFile.Name = "CT_CompareToFile";
            this.CT_CompareToFile.UseVisualStyleBackColor = true;
            this.CT_CompareToFile.CheckedChanged += new System.EventHandler(this.compareType_CheckedChanged);
            // 
            // CT_CompareToOnline
            // 
            resources.ApplyResources(this.CT_CompareToOnline, "CT_CompareToOnline");
            this.CT_CompareToOnline.Name = "CT_CompareToOnline";
            this.CT_CompareToOnline.UseVisualStyleBackColor = true;
            this.CT_CompareToOnline.CheckedChanged += new System.EventHandler(this.compareType_CheckedChanged);
            // 
            // CT_CompareToDefault
            // 
            resources.ApplyResources(this.CT_CompareToDefault, "CT_CompareToDefault");
            this.CT_CompareToDefault.Checked = true;
            this.CT_CompareToDefault.Name = "CT_CompareToDefault";
            this.CT_CompareToDefault.TabStop = true;
            this.CT_CompareToDefault.UseVisualStyleBackColor = true;
            this.CT_CompareToDefault.CheckedChanged += new System.EventHandler(this.compareType_CheckedChanged);
            // 
            // CompareModeGroupBox
            // 
            this.CompareModeGroupBox.Controls.Add(this.CM_CompareThisPort);
            this.CompareModeGroupBox.Controls.Add(this.CM_CompareAllPorts);
            resources.ApplyResources(this.CompareModeGroupBox, "CompareModeGroupBox");
            this.CompareModeGroupBox.Name = "CompareModeGroupBox";
            this.CompareModeGroupBox.TabStop = false;
            // 
            // CM_CompareThisPort
            // 
            resources.ApplyResources(this.CM_CompareThisPort, "CM_CompareThisPort");
            this.CM_CompareThisPort.Name = "CM_CompareThisPort";
            this.CM_CompareThisPort.TabStop = true;
            this.CM_CompareThisPort.UseVisualStyleBackColor = true;
            this.CM_CompareThisPort.CheckedChanged += new System.EventHandler(this.compareMode_CheckedChanged);
            // 
            // CM_CompareAllPorts
            // 
            resources.ApplyResources(this.CM_CompareAllPorts, "CM_CompareAllPorts");
            this.CM_CompareAllPorts.Name = "CM_CompareAllPorts";
            this.CM_CompareAllPorts.TabStop = true;
            this.CM_CompareAllPorts.UseVisualStyleBackColor = true;
            this.CM_CompareAllPorts.CheckedChanged += new System.EventHandler(this.compareMode_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.SystemColors.Control;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // SelectCompare
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.CompareModeGroupBox);
            this.Controls.Add(this.CompareTypeGroupBox);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectCompare";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SelectCompare_HelpRequested);
            this.CompareTypeGroupBox.ResumeLayout(false);
            this.CompareTypeGroupBox.PerformLayout();
            this.CompareModeGroupBox.ResumeLayout(false);
            this.CompareModeGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
