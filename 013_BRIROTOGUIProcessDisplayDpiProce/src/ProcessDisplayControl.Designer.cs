namespace BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay
{
    partial class ProcessDisplayControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessDisplayControl));
            this.editButton = new System.Windows.Forms.Button();
            this.invalidSelectionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.FlatAppearance.BorderSize = 0;
            this.editButton.Image = global::BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay.Resources.Pencil;
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // invalidSelectionLabel
            // 
            resources.ApplyResources(this.invalidSelectionLabel, "invalidSelectionLabel");
            this.invalidSelectionLabel.BackColor = System.Drawing.SystemColors.Control;
            this.invalidSelectionLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.invalidSelectionLabel.ForeColor = System.Drawing.SystemColors.InactiveCaption;
            this.invalidSelectionLabel.Name = "invalidSelectionLabel";
            // 
            // ProcessDisplayControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.invalidSelectionLabel);
            this.Controls.Add(this.editButton);
            this.Name = "ProcessDisplayControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label invalidSelectionLabel;
        private System.Windows.Forms.Button editButton;
    }
}
