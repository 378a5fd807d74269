namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    partial class ProcessDisplayEditControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessDisplayEditControl));
            this.parameterLabel = new System.Windows.Forms.Label();
            this.scaleLabel = new System.Windows.Forms.Label();
            this.customTextLabel = new System.Windows.Forms.Label();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.customTextTextBox = new System.Windows.Forms.TextBox();
            this.editControlToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.NumericUpDownScale = new System.Windows.Forms.NumericUpDown();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.parameterFilterBox = new BRIROTO.GUI.Utilities.FilterDropDownBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownScale)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // parameterLabel
            // 
            resources.ApplyResources(this.parameterLabel, "parameterLabel");
            this.parameterLabel.Name = "parameterLabel";
            // 
            // scaleLabel
            // 
            resources.ApplyResources(this.scaleLabel, "scaleLabel");
            this.scaleLabel.Name = "scaleLabel";
            // 
            // customTextLabel
            // 
            resources.ApplyResources(this.customTextLabel, "customTextLabel");
            this.customTextLabel.Name = "customTextLabel";
            // 
            // ButtonOK
            // 
            resources.ApplyResources(this.ButtonOK, "ButtonOK");
            this.ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // customTextTextBox
            // 
            resources.ApplyResources(this.customTextTextBox, "customTextTextBox");
            this.customTextTextBox.Name = "customTextTextBox";
            // 
            // NumericUpDownScale
            // 
            resources.ApplyResources(this.NumericUpDownScale, "NumericUpDownScale");
            this.NumericUpDownScale.DecimalPlaces = 2;
            this.NumericUpDownScale.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.NumericUpDownScale.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            131072});
            this.NumericUpDownScale.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147352576});
            this.NumericUpDownScale.Name = "NumericUpDownScale";
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.parameterFilterBox;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.elementHost1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.customTextTextBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.NumericUpDownScale, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.parameterLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.scaleLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.customTextLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.cancelButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.ButtonOK, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // ProcessDisplayEditControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ProcessDisplayEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDownScale)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label parameterLabel;
        private System.Windows.Forms.Label scaleLabel;
        private System.Windows.Forms.Label customTextLabel;
        private System.Windows.Forms.Button ButtonOK;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox customTextTextBox;
        private System.Windows.Forms.ToolTip editControlToolTips;
        private System.Windows.Forms.NumericUpDown NumericUpDownScale;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private BRIROTO.GUI.Utilities.FilterDropDownBox parameterFilterBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
