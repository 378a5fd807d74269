namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    partial class DsiParameterEditor_Basic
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiParameterEditor_Basic));
            this.minMaxCtl = new BRIROTO.GUI.ParameterEditor.Editors.Base.BaseParameterMinMax();
            this.boxValue = new System.Windows.Forms.GroupBox();
            this.helpIcon1 = new BRIROTO.GUI.Utilities.HelpIcon();
            this.optBin = new System.Windows.Forms.RadioButton();
            this.optHex = new System.Windows.Forms.RadioButton();
            this.optDec = new System.Windows.Forms.RadioButton();
            this.lblUnit = new System.Windows.Forms.Label();
            this.txtInternalVal = new System.Windows.Forms.TextBox();
            this.lblInternalVal = new System.Windows.Forms.Label();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.lblValue = new System.Windows.Forms.Label();
            this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.boxValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // minMaxCtl
            // 
            resources.ApplyResources(this.minMaxCtl, "minMaxCtl");
            this.minMaxCtl.Name = "minMaxCtl";
            this.minMaxCtl.SelectDefault += new System.EventHandler<System.EventArgs>(this.minMaxCtl_SelectDefault);
            // 
            // boxValue
            // 
            resources.ApplyResources(this.boxValue, "boxValue");
            this.boxValue.Controls.Add(this.helpIcon1);
            this.boxValue.Controls.Add(this.optBin);
            this.boxValue.Controls.Add(this.optHex);
            this.boxValue.Controls.Add(this.optDec);
            this.boxValue.Controls.Add(this.lblUnit);
            this.boxValue.Controls.Add(this.txtInternalVal);
            this.boxValue.Controls.Add(this.lblInternalVal);
            this.boxValue.Controls.Add(this.txtValue);
            this.boxValue.Controls.Add(this.lblValue);
            this.boxValue.Name = "boxValue";
            this.boxValue.TabStop = false;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.TopicID = 0;
            this.helpIcon1.URL = null;
            // 
            // optBin
            // 
            resources.ApplyResources(this.optBin, "optBin");
            this.optBin.Name = "optBin";
            this.optBin.TabStop = true;
            this.optBin.UseVisualStyleBackColor = true;
            this.optBin.CheckedChanged += new System.EventHandler(this.OptDecHexBin_CheckedChanged);
            // 
            // optHex
            // 
            resources.ApplyResources(this.optHex, "optHex");
            this.optHex.Name = "optHex";
            this.optHex.TabStop = true;
            this.optHex.UseVisualStyleBackColor = true;
            this.optHex.CheckedChanged += new System.EventHandler(this.OptDecHexBin_CheckedChanged);
            // 
            // optDec
            // 
            resources.ApplyResources(this.optDec, "optDec");
            this.optDec.Checked = true;
            this.optDec.Name = "optDec";
            this.optDec.TabStop = true;
            this.optDec.UseVisualStyleBackColor = true;
            this.optDec.CheckedChanged += new System.EventHandler(this.OptDecHexBin_CheckedChanged);
            // 
            // lblUnit
            // 
            resources.ApplyResources(this.lblUnit, "lblUnit");
            this.lblUnit.Name = "lblUnit";
            // 
            // txtInternalVal
            // 
            resources.ApplyResources(this.txtInternalVal, "txtInternalVal");
            this.txtInternalVal.Name = "txtInternalVal";
            this.txtInternalVal.TextChanged += new System.EventHandler(this.TxtInternalVal_TextChanged);
            // 
            // lblInternalVal
            // 
            resources.ApplyResources(this.lblInternalVal, "lblInternalVal");
            this.lblInternalVal.Name = "lblInternalVal";
            // 
            // txtValue
            // 
            resources.ApplyResources(this.txtValue, "txtValue");
            this.txtValue.Name = "txtValue";
            this.txtValue.TextChanged += new System.EventHandler(this.TxtValue_TextChanged);
            // 
            // lblValue
            // 
            resources.ApplyResources(this.lblValue, "lblValue");
            this.lblValue.Name = "lblValue";
            // 
            // infoProvider
            // 
            this.infoProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.infoProvider.ContainerControl = this;
            resources.ApplyResources(this.infoProvider, "infoProvider");
            // 
            // errorProvider1
            // 
            this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // DsiParameterEditor_Basic
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.minMaxCtl);
            this.Controls.Add(this.boxValue);
            this.Name = "DsiParameterEditor_Basic";
            resources.ApplyResources(this, "$this");
            this.boxValue.ResumeLayout(false);
            this.boxValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public BRIROTO.GUI.ParameterEditor.Editors.Base.BaseParameterMinMax minMaxCtl;
        private System.Windows.Forms.GroupBox boxValue;
        private System.Windows.Forms.RadioButton optBin;
        private System.Windows.Forms.RadioButton optHex;
        private System.Windows.Forms.RadioButton optDec;
        public System.Windows.Forms.Label lblUnit;
        public System.Windows.Forms.TextBox txtInternalVal;
        private System.Windows.Forms.Label lblInternalVal;
        public System.Windows.Forms.TextBox txtValue;
        private System.Windows.Forms.Label lblValue;
        private BRIROTO.GUI.Utilities.HelpIcon helpIcon1;
        private System.Windows.Forms.ErrorProvider infoProvider;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
