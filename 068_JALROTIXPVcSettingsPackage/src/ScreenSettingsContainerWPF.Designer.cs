namespace JALROTIX.PVcSettingsPackage
{
    partial class ScreenSettingsContainerWPF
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
            this.m_MainPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_MainPanel
            // 
            this.m_MainPanel.Location = new System.Drawing.Point(3, 3);
            this.m_MainPanel.Name = "m_MainPanel";
            this.m_MainPanel.Size = new System.Drawing.Size(619, 408);
            this.m_MainPanel.TabIndex = 0;
            // 
            // ScreenSettingsContainerWPF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_MainPanel);
            this.Name = "ScreenSettingsControl";
            this.Size = new System.Drawing.Size(625, 433);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel m_MainPanel;
    }
}
