using System;
using System.Windows.Forms;
using BRIROTO.GUI.Properties.DsiProperties.CommEditControls;

namespace BRIROTO.GUI.Properties.DsiProperties
{
    partial class DsiProperties
    {
        #region Event(s)

        #region OnHelpContextChanged
        public event EventHandler OnHelpContextChanged;
        #endregion
        
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private string _propertiesHelp = "DeviceProperties";
        private string _setupHelp = "PropertiesSetup";
        private string _detailsHelp = "PropertiesDetails";
        private string _communicationsHelp = "PropertiesCommunications";
        private string _importExportHelp = "PropertiesImportExport";
        private BRIROTO.GUI.DeviceDetails.DsiDeviceDetails.DsiDeviceDetails GUIDeviceDetails;

        #region Overrides

        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            m_updates.StopUpdates();
            m_updates.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            if (disposing)
            {
                if ((m_CurrentModulePort != null) && (m_CurrentModulePort.UdcHost != null) && (m_CurrentModulePort.UdcHost is BRIROTO.GUI.IBaseUserControl.IUDCHost2))
                {
                    (m_CurrentModulePort.UdcHost as BRIROTO.GUI.IBaseUserControl.IUDCHost2).OnHostReadOnlyStatusChanged -= new System.EventHandler(UdcHost_OnHostReadOnlyStatusChanged);
                }
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiProperties));
            this.DeviceSetupTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.GUI_PortLabel = new System.Windows.Forms.Label();
            this.GUI_UserTextLabel = new System.Windows.Forms.Label();
            this.GUI_ConfigComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_PortComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_UserTextTextBox = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.GUI_MajorRevComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.GUI_MinorRevComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_DeviceLanguageLabel = new System.Windows.Forms.Label();
            this.GUI_DeviceLanguageComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_ElectronicKeyingLabel = new System.Windows.Forms.Label();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.GUI_ElectronicKeyingComboBox = new System.Windows.Forms.ComboBox();
            this.ButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.CreateDatabaseButton = new System.Windows.Forms.Button();
            this.ResetToDefaultsButton = new System.Windows.Forms.Button();
            this.PrintButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.TabControlDeviceProperties = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPageCommunications = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.GUIDeviceDetails = new DeviceDetails.DsiDeviceDetails.DsiDeviceDetails();
            this.importExportTab = new System.Windows.Forms.TabPage();
            this.importExportCtrl = new ImportExport.ImportExportCtrl();
            this.padPanel = new System.Windows.Forms.Panel();
            this.printDocument2 = new System.Drawing.Printing.PrintDocument();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.DeviceSetupTableLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            this.TabControlDeviceProperties.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.importExportTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // DeviceSetupTableLayoutPanel
            // 
            resources.ApplyResources(this.DeviceSetupTableLayoutPanel, "DeviceSetupTableLayoutPanel");
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.label2, 0, 1);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_PortLabel, 0, 2);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_UserTextLabel, 0, 3);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_ConfigComboBox, 2, 0);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_PortComboBox, 2, 2);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_UserTextTextBox, 2, 3);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.panel1, 2, 1);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_DeviceLanguageLabel, 0, 4);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_DeviceLanguageComboBox, 2, 4);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_ElectronicKeyingLabel, 0, 5);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.ApplyButton, 2, 6);
            this.DeviceSetupTableLayoutPanel.Controls.Add(this.GUI_ElectronicKeyingComboBox, 2, 5);
            this.DeviceSetupTableLayoutPanel.Name = "DeviceSetupTableLayoutPanel";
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
            // GUI_PortLabel
            // 
            resources.ApplyResources(this.GUI_PortLabel, "GUI_PortLabel");
            this.GUI_PortLabel.Name = "GUI_PortLabel";
            // 
            // GUI_UserTextLabel
            // 
            resources.ApplyResources(this.GUI_UserTextLabel, "GUI_UserTextLabel");
            this.GUI_UserTextLabel.Name = "GUI_UserTextLabel";
            // 
            // GUI_ConfigComboBox
            // 
            this.GUI_ConfigComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_ConfigComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_ConfigComboBox, "GUI_ConfigComboBox");
            this.GUI_ConfigComboBox.Name = "GUI_ConfigComboBox";
            this.GUI_ConfigComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_ConfigComboBox_SelectedIndexChanged);
            // 
            // GUI_PortComboBox
            // 
            this.GUI_PortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_PortComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_PortComboBox, "GUI_PortComboBox");
            this.GUI_PortComboBox.Name = "GUI_PortComboBox";
            this.GUI_PortComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_PortComboBox_SelectedIndexChanged);
            // 
            // GUI_UserTextTextBox
            // 
            resources.ApplyResources(this.GUI_UserTextTextBox, "GUI_UserTextTextBox");
            this.GUI_UserTextTextBox.Name = "GUI_UserTextTextBox";
            this.GUI_UserTextTextBox.TextChanged += new System.EventHandler(this.GUI_UserTextTextBox_TextChanged);
            this.GUI_UserTextTextBox.Enter += new System.EventHandler(this.GUI_UserTextTextBox_Enter);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.GUI_MajorRevComboBox);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.GUI_MinorRevComboBox);
            resources.ApplyResources(this.panel1, "panel1");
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // GUI_MinorRevComboBox
            // 
            resources.ApplyResources(this.GUI_MinorRevComboBox, "GUI_MinorRevComboBox");
            this.GUI_MinorRevComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_MinorRevComboBox.FormattingEnabled = true;
            this.GUI_MinorRevComboBox.Name = "GUI_MinorRevComboBox";
            this.GUI_MinorRevComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_MinorRevComboBox_SelectedIndexChanged);
            // 
            // GUI_DeviceLanguageLabel
            // 
            resources.ApplyResources(this.GUI_DeviceLanguageLabel, "GUI_DeviceLanguageLabel");
            this.GUI_DeviceLanguageLabel.Name = "GUI_DeviceLanguageLabel";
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
            // GUI_ElectronicKeyingLabel
            // 
            resources.ApplyResources(this.GUI_ElectronicKeyingLabel, "GUI_ElectronicKeyingLabel");
            this.GUI_ElectronicKeyingLabel.Name = "GUI_ElectronicKeyingLabel";
            // 
            // ApplyButton
            // 
            resources.ApplyResources(this.ApplyButton, "ApplyButton");
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // GUI_ElectronicKeyingComboBox
            // 
            this.GUI_ElectronicKeyingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_ElectronicKeyingComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_ElectronicKeyingComboBox, "GUI_ElectronicKeyingComboBox");
            this.GUI_ElectronicKeyingComboBox.Name = "GUI_ElectronicKeyingComboBox";
            this.GUI_ElectronicKeyingComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_ElectronicKeyingComboBox_SelectedIndexChanged);
            // 
            // ButtonPanel
            // 
            resources.ApplyResources(this.ButtonPanel, "ButtonPanel");
            this.ButtonPanel.Controls.Add(this.CreateDatabaseButton);
            this.ButtonPanel.Controls.Add(this.ResetToDefaultsButton);
            this.ButtonPanel.Controls.Add(this.PrintButton);
            this.ButtonPanel.Name = "ButtonPanel";
            // 
            // CreateDatabaseButton
            // 
            resources.ApplyResources(this.CreateDatabaseButton, "CreateDatabaseButton");
            this.CreateDatabaseButton.Image = global::BRIROTO.GUI.Properties.DsiProperties.Properties.Resources.CreateDatabase;
            this.CreateDatabaseButton.Name = "CreateDatabaseButton";
            this.CreateDatabaseButton.UseVisualStyleBackColor = true;
            this.CreateDatabaseButton.Click += new System.EventHandler(this.CreateDatabaseButton_Click);
            // 
            // ResetToDefaultsButton
            // 
            resources.ApplyResources(this.ResetToDefaultsButton, "ResetToDefaultsButton");
            this.ResetToDefaultsButton.Image = global::BRIROTO.GUI.Properties.DsiProperties.Properties.Resources.ResetToDefaults;
            this.ResetToDefaultsButton.Name = "ResetToDefaultsButton";
            this.ResetToDefaultsButton.UseVisualStyleBackColor = true;
            this.ResetToDefaultsButton.Click += new System.EventHandler(this.ResetToDefaultsButton_Click);
            // 
            // PrintButton
            // 
            this.PrintButton.Image = global::BRIROTO.GUI.Properties.DsiProperties.Properties.Resources.prntr;
            resources.ApplyResources(this.PrintButton, "PrintButton");
            this.PrintButton.Name = "PrintButton";
            this.toolTip.SetToolTip(this.PrintButton, resources.GetString("PrintButton.ToolTip"));
            this.PrintButton.UseVisualStyleBackColor = true;
            this.PrintButton.Click += new System.EventHandler(this.PrintButton_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 1000;
            this.toolTip.ReshowDelay = 500;
            this.toolTip.ShowAlways = true;
            // 
            // TabControlDeviceProperties
            // 
            this.TabControlDeviceProperties.Controls.Add(this.tabPage1);
            this.TabControlDeviceProperties.Controls.Add(this.tabPageCommunications);
            this.TabControlDeviceProperties.Controls.Add(this.tabPage2);
            this.TabControlDeviceProperties.Controls.Add(this.importExportTab);
            resources.ApplyResources(this.TabControlDeviceProperties, "TabControlDeviceProperties");
            this.TabControlDeviceProperties.Name = "TabControlDeviceProperties";
            this.TabControlDeviceProperties.SelectedIndex = 0;
            this.TabControlDeviceProperties.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.DeviceSetupTableLayoutPanel);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPageCommunications
            // 
            resources.ApplyResources(this.tabPageCommunications, "tabPageCommunications");
            this.tabPageCommunications.Name = "tabPageCommunications";
            this.tabPageCommunications.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.GUIDeviceDetails);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // GUIDeviceDetails
            // 
            this.GUIDeviceDetails.BackColor = System.Drawing.Color.Transparent;
            this.GUIDeviceDetails.DisplayCaption = "Need to Set Caption Title";
            resources.ApplyResources(this.GUIDeviceDetails, "GUIDeviceDetails");
            this.GUIDeviceDetails.Name = "GUIDeviceDetails";
            this.GUIDeviceDetails.UDCHost = null;
            // 
            // importExportTab
            // 
            this.importExportTab.Controls.Add(this.importExportCtrl);
            resources.ApplyResources(this.importExportTab, "importExportTab");
            this.importExportTab.Name = "importExportTab";
            this.importExportTab.UseVisualStyleBackColor = true;
            // 
            // importExportCtrl
            // 
            resources.ApplyResources(this.importExportCtrl, "importExportCtrl");
            this.importExportCtrl.Name = "importExportCtrl";
            // 
            // padPanel
            // 
            resources.ApplyResources(this.padPanel, "padPanel");
            this.padPanel.Name = "padPanel";
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // DsiProperties
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.TabControlDeviceProperties);
            this.Controls.Add(this.padPanel);
            this.Name = "DsiProperties";
            this.DeviceSetupTableLayoutPanel.ResumeLayout(false);
            this.DeviceSetupTableLayoutPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ButtonPanel.ResumeLayout(false);
            this.ButtonPanel.PerformLayout();
            this.TabControlDeviceProperties.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.importExportTab.ResumeLayout(false);
            this.importExportTab.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private EthernetIPEditControl EthernetEdit;
        private SingleByteAddressEditControl SBAddress;
        private Label GUI_UserTextLabel;
        private ComboBox GUI_MinorRevComboBox;
        private Label label3;
        private ComboBox GUI_MajorRevComboBox;
        private Label label2;
        private Label label1;
        private ComboBox GUI_ConfigComboBox;
        private Button ApplyButton;
        private TextBox GUI_UserTextTextBox;
        private Button ResetToDefaultsButton;
        private Label GUI_PortLabel;
        private ComboBox GUI_PortComboBox;
        private Button CreateDatabaseButton;
        private ToolTip toolTip;
        private TableLayoutPanel DeviceSetupTableLayoutPanel;
        private FlowLayoutPanel ButtonPanel;
        private Panel panel1;
        private Button PrintButton;
        private System.Drawing.Printing.PrintDocument printDocument2;
        private PrintDialog printDialog1;
        private TabControl TabControlDeviceProperties;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPageCommunications;
        private Label GUI_DeviceLanguageLabel;
        private ComboBox GUI_DeviceLanguageComboBox;
        private TabPage importExportTab;
        private ImportExport.ImportExportCtrl importExportCtrl;
        private Panel padPanel;
        private Label GUI_ElectronicKeyingLabel;
        private ComboBox GUI_ElectronicKeyingComboBox;
    }
}
