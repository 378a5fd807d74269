namespace BRIROTO.GUI.Compare.DpiScreens
{
    partial class DpiProcessDisplayCompare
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiProcessDisplayCompare));
            this.dpiSourceTargetControl1 = new SourceTargetControl();
            this.SuspendLayout();
            // 
            // dpiSourceTargetControl1
            // 
            this.dpiSourceTargetControl1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.dpiSourceTargetControl1, "dpiSourceTargetControl1");
            this.dpiSourceTargetControl1.Name = "dpiSourceTargetControl1";
            // 
            // DpiProcessDisplayCompare
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.dpiSourceTargetControl1);
            this.Name = "DpiProcessDisplayCompare";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        #endregion

        private SourceTargetControl dpiSourceTargetControl1;
    }
}
