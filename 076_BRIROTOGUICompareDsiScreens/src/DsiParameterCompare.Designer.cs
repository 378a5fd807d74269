namespace BRIROTO.GUI.Compare.DsiScreens
{
    partial class DsiParameterCompare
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiParameterCompare));
            this.sourceTargetControl1 = new SourceTargetControl();
            this.SuspendLayout();
            // 
            // sourceTargetControl1
            // 
            this.sourceTargetControl1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.sourceTargetControl1, "sourceTargetControl1");
            this.sourceTargetControl1.Name = "sourceTargetControl1";
            // 
            // DsiParameterCompare
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.sourceTargetControl1);
            this.Name = "DsiParameterCompare";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        #endregion

        private SourceTargetControl sourceTargetControl1;
    }
}
