namespace BRIROTO.GUI.Properties.DpiProperties
{
    partial class DpiRatingSelectionPanel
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
            if (m_updates != null)
            {
                m_updates.Dispose();
                m_updates = null;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiRatingSelectionPanel));
            this.DpiRatingSelectionLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.GUI_DriveRatingComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_RatingOptionsComboBox = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.GUI_MajorRevComboBox = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.GUI_MinorRevComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_SpecialTypesComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_CatalogTextTextBox = new System.Windows.Forms.TextBox();
            this.GUI_SelectedRatingTextTextBox = new System.Windows.Forms.TextBox();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.GUI_AccessLevelComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.GUI_UserTextTextBox = new System.Windows.Forms.TextBox();
            this.GUI_UserTextLabel = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.GUI_PortComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_DeviceLanguageComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_DeviceLanguageLabel = new System.Windows.Forms.Label();
            this.DpiRatingSelectionLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // DpiRatingSelectionLayoutPanel
            // 
            resources.ApplyResources(this.DpiRatingSelectionLayoutPanel, "DpiRatingSelectionLayoutPanel");
            this.DpiRatingSelectionLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label2, 0, 1);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label3, 0, 2);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label4, 0, 4);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label5, 0, 5);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label6, 0, 3);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_DriveRatingComboBox, 1, 0);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_RatingOptionsComboBox, 1, 1);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.panel1, 1, 3);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_SpecialTypesComboBox, 1, 2);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_CatalogTextTextBox, 1, 5);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_SelectedRatingTextTextBox, 1, 4);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_AccessLevelComboBox, 1, 8);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label8, 0, 8);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_UserTextTextBox, 1, 7);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_UserTextLabel, 0, 7);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.label10, 0, 6);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_PortComboBox, 1, 6);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_DeviceLanguageComboBox, 1, 9);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.GUI_DeviceLanguageLabel, 0, 9);
            this.DpiRatingSelectionLayoutPanel.Controls.Add(this.ApplyButton, 1, 10);
            this.DpiRatingSelectionLayoutPanel.Name = "DpiRatingSelectionLayoutPanel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // GUI_DriveRatingComboBox
            // 
            this.GUI_DriveRatingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_DriveRatingComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_DriveRatingComboBox, "GUI_DriveRatingComboBox");
            this.GUI_DriveRatingComboBox.Name = "GUI_DriveRatingComboBox";
            this.GUI_DriveRatingComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_DriveRatingComboBox_SelectedIndexChanged);
            this.GUI_DriveRatingComboBox.Enter += new System.EventHandler(this.GUI_DriveRatingComboBox_Enter);
            // 
            // GUI_RatingOptionsComboBox
            // 
            this.GUI_RatingOptionsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_RatingOptionsComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_RatingOptionsComboBox, "GUI_RatingOptionsComboBox");
            this.GUI_RatingOptionsComboBox.Name = "GUI_RatingOptionsComboBox";
            this.GUI_RatingOptionsComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_RatingOptionsComboBox_SelectedIndexChanged);
            this.GUI_RatingOptionsComboBox.Enter += new System.EventHandler(this.GUI_RatingOptionsComboBox_Enter);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.GUI_MajorRevComboBox);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.GUI_MinorRevComboBox);
            this.panel1.Name = "panel1";
            // 
            // GUI_MajorRevComboBox
            // 
            this.GUI_MajorRevComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_MajorRevComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_MajorRevComboBox, "GUI_MajorRevComboBox");
            this.GUI_MajorRevComboBox.Name = "GUI_MajorRevComboBox";
            this.GUI_MajorRevComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_MajorRevComboBox_SelectedIndexChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // GUI_MinorRevComboBox
            // 
            resources.ApplyResources(this.GUI_MinorRevComboBox, "GUI_MinorRevComboBox");
            this.GUI_MinorRevComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_MinorRevComboBox.FormattingEnabled = true;
            this.GUI_MinorRevComboBox.Name = "GUI_MinorRevComboBox";
            this.GUI_MinorRevComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_MinorRevComboBox_SelectedIndexChanged);
            // 
            // GUI_SpecialTypesComboBox
            // 
            this.GUI_SpecialTypesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_SpecialTypesComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_SpecialTypesComboBox, "GUI_SpecialTypesComboBox");
            this.GUI_SpecialTypesComboBox.Name = "GUI_SpecialTypesComboBox";
            this.GUI_SpecialTypesComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_SpecialTypesComboBox_SelectedIndexChanged);
            // 
            // GUI_CatalogTextTextBox
            // 
            resources.ApplyResources(this.GUI_CatalogTextTextBox, "GUI_CatalogTextTextBox");
            this.GUI_CatalogTextTextBox.Name = "GUI_CatalogTextTextBox";
            // 
            // GUI_SelectedRatingTextTextBox
            // 
            resources.ApplyResources(this.GUI_SelectedRatingTextTextBox, "GUI_SelectedRatingTextTextBox");
            this.GUI_SelectedRatingTextTextBox.Name = "GUI_SelectedRatingTextTextBox";
            // 
            // ApplyButton
            // 
            resources.ApplyResources(this.ApplyButton, "ApplyButton");
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // GUI_AccessLevelComboBox
            // 
            this.GUI_AccessLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_AccessLevelComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_AccessLevelComboBox, "GUI_AccessLevelComboBox");
            this.GUI_AccessLevelComboBox.Name = "GUI_AccessLevelComboBox";
            this.GUI_AccessLevelComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_AccessLevelChanged);
            this.GUI_AccessLevelComboBox.Enter += new System.EventHandler(this.GUI_AccessLevelComboBox_Enter);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // GUI_UserTextTextBox
            // 
            resources.ApplyResources(this.GUI_UserTextTextBox, "GUI_UserTextTextBox");
            this.GUI_UserTextTextBox.Name = "GUI_UserTextTextBox";
            this.GUI_UserTextTextBox.TextChanged += new System.EventHandler(this.GUI_UserTextTextBox_TextChanged);
            this.GUI_UserTextTextBox.Enter += new System.EventHandler(this.GUI_UserTextTextBox_Enter);
            // 
            // GUI_UserTextLabel
            // 
            resources.ApplyResources(this.GUI_UserTextLabel, "GUI_UserTextLabel");
            this.GUI_UserTextLabel.Name = "GUI_UserTextLabel";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // GUI_PortComboBox
            // 
            this.GUI_PortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_PortComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_PortComboBox, "GUI_PortComboBox");
            this.GUI_PortComboBox.Name = "GUI_PortComboBox";
            this.GUI_PortComboBox.Sorted = true;
            // 
            // GUI_DeviceLanguageComboBox
            // 
            this.GUI_DeviceLanguageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_DeviceLanguageComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_DeviceLanguageComboBox, "GUI_DeviceLanguageComboBox");
            this.GUI_DeviceLanguageComboBox.Name = "GUI_DeviceLanguageComboBox";
            this.GUI_DeviceLanguageComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_DeviceLanguageComboBox_SelectedIndexChanged);
            this.GUI_DeviceLanguageComboBox.Enter += new System.EventHandler(this.GUI_DeviceLanguageComboBox_Enter);
            // 
            // GUI_DeviceLanguageLabel
            // 
            resources.ApplyResources(this.GUI_DeviceLanguageLabel, "GUI_DeviceLanguageLabel");
            this.GUI_DeviceLanguageLabel.Name = "GUI_DeviceLanguageLabel";
            // 
            // DpiRatingSelectionPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.DpiRatingSelectionLayoutPanel);
            this.Name = "DpiRatingSelectionPanel";
            this.DpiRatingSelectionLayoutPanel.ResumeLayout(false);
            this.DpiRatingSelectionLayoutPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel DpiRatingSelectionLayoutPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label GUI_UserTextLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox GUI_DriveRatingComboBox;
        private System.Windows.Forms.ComboBox GUI_RatingOptionsComboBox;
        private System.Windows.Forms.ComboBox GUI_AccessLevelComboBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox GUI_MajorRevComboBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox GUI_MinorRevComboBox;
        private System.Windows.Forms.ComboBox GUI_SpecialTypesComboBox;
        private System.Windows.Forms.TextBox GUI_UserTextTextBox;
        private System.Windows.Forms.TextBox GUI_CatalogTextTextBox;
        private System.Windows.Forms.TextBox GUI_SelectedRatingTextTextBox;
        private System.Windows.Forms.Button ApplyButton;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox GUI_PortComboBox;
        private System.Windows.Forms.ComboBox GUI_DeviceLanguageComboBox;
        private System.Windows.Forms.Label GUI_DeviceLanguageLabel;
    }
}
