using RADrvAPI;

namespace PF755_StartupWizard
{
    partial class PF755_EthernetPort
    {
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label AddressConfigSrcLabel;
        private RADrvWizardControls.ParameterComboBox AddressConfigSourceCB;
        private System.Windows.Forms.Label ipAddressLabel;
        private System.Windows.Forms.Label IPSubnetLabel;
        private System.Windows.Forms.Label IPGatewayLabel;
        private RADrvWizardControls.ParameterComboBox bootPCB;
        private System.Windows.Forms.Label bootPLabel;
        private RADrvWizardControls.ParameterComboBox webEnableCB;
        private System.Windows.Forms.Label webEnableLabel;
        private RADrvWizardControls.ParameterComboBox commFaultActionCB;
        private System.Windows.Forms.Label commFaultActionLabel;
        private RADrvWizardControls.ParameterComboBox idleFauleActionCB;
        private System.Windows.Forms.Label idleFaultActionLabel;
        private RADrvWizardControls.ParameterComboBox rateCB;
        private System.Windows.Forms.Label rateLabel;
        private System.Windows.Forms.Label webFeaturesLabel;
        private System.Windows.Forms.Button resetModuleButton;
        private System.Windows.Forms.Panel OnlinePanel;
        private System.Windows.Forms.Label actualLabel;
        private System.Windows.Forms.Label datalinksFromNetActualLabel;
        private System.Windows.Forms.Label datalinksToNetActualLabel;
        private System.Windows.Forms.Label rateActualLabel;
        private System.Windows.Forms.Label IPGatewayActualLabel;
        private System.Windows.Forms.Label IPSubnetActualLabel;
        private System.Windows.Forms.Label IPAddressActualLabel;
        private RADrvWizardControls.ParameterTextBox datalinksFromNetActualTB;
        private RADrvWizardControls.ParameterTextBox datalinksToNetActualTB;
        private RADrvWizardControls.ParameterTextBox rateActualTB;
        private RADrvWizardControls.ParameterCheckBox webFeaturesCkB;
        private RADrvWizardControls.ParameterIPControl parameterIPControl1;
        private RADrvWizardControls.ParameterIPControl parameterIPControl2;
        private RADrvWizardControls.ParameterIPControl parameterIPControl3;
        private System.Windows.Forms.TextBox IPGatewayActualTB;
        private System.Windows.Forms.TextBox IPSubnetActualTB;
        private System.Windows.Forms.TextBox IPAddressActualTB;
        private System.Windows.Forms.Label ResetModuleLable;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PF755_EthernetPort));
            this.titleLabel = new System.Windows.Forms.Label();
            this.AddressConfigSrcLabel = new System.Windows.Forms.Label();
            this.AddressConfigSourceCB = new RADrvWizardControls.ParameterComboBox();
            this.ipAddressLabel = new System.Windows.Forms.Label();
            this.IPSubnetLabel = new System.Windows.Forms.Label();
            this.IPGatewayLabel = new System.Windows.Forms.Label();
            this.bootPCB = new RADrvWizardControls.ParameterComboBox();
            this.bootPLabel = new System.Windows.Forms.Label();
            this.webEnableCB = new RADrvWizardControls.ParameterComboBox();
            this.webEnableLabel = new System.Windows.Forms.Label();
            this.commFaultActionCB = new RADrvWizardControls.ParameterComboBox();
            this.commFaultActionLabel = new System.Windows.Forms.Label();
            this.idleFauleActionCB = new RADrvWizardControls.ParameterComboBox();
            this.idleFaultActionLabel = new System.Windows.Forms.Label();
            this.rateCB = new RADrvWizardControls.ParameterComboBox();
            this.rateLabel = new System.Windows.Forms.Label();
            this.webFeaturesLabel = new System.Windows.Forms.Label();
            this.resetModuleButton = new System.Windows.Forms.Button();
            this.OnlinePanel = new System.Windows.Forms.Panel();
            this.datalinksFromNetActualTB = new RADrvWizardControls.ParameterTextBox();
            this.datalinksToNetActualTB = new RADrvWizardControls.ParameterTextBox();
            this.rateActualTB = new RADrvWizardControls.ParameterTextBox();
            this.IPGatewayActualTB = new System.Windows.Forms.TextBox();
            this.IPSubnetActualTB = new System.Windows.Forms.TextBox();
            this.IPAddressActualTB = new System.Windows.Forms.TextBox();
            this.datalinksFromNetActualLabel = new System.Windows.Forms.Label();
            this.datalinksToNetActualLabel = new System.Windows.Forms.Label();
            this.rateActualLabel = new System.Windows.Forms.Label();
            this.ResetModuleLable = new System.Windows.Forms.Label();
            this.IPGatewayActualLabel = new System.Windows.Forms.Label();
            this.IPSubnetActualLabel = new System.Windows.Forms.Label();
            this.IPAddressActualLabel = new System.Windows.Forms.Label();
            this.actualLabel = new System.Windows.Forms.Label();
            this.webFeaturesCkB = new RADrvWizardControls.ParameterCheckBox();
            this.parameterIPControl1 = new RADrvWizardControls.ParameterIPControl();
            this.parameterIPControl2 = new RADrvWizardControls.ParameterIPControl();
            this.parameterIPControl3 = new RADrvWizardControls.ParameterIPControl();
            this.OnlinePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AccessibleDescription = null;
            this.titleLabel.AccessibleName = null;
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // AddressConfigSrcLabel
            // 
            this.AddressConfigSrcLabel.AccessibleDescription = null;
            this.AddressConfigSrcLabel.AccessibleName = null;
            resources.ApplyResources(this.AddressConfigSrcLabel, "AddressConfigSrcLabel");
            this.AddressConfigSrcLabel.Font = null;
            this.AddressConfigSrcLabel.Name = "AddressConfigSrcLabel";
            // 
            // AddressConfigSourceCB
            // 
            this.AddressConfigSourceCB.AccessibleDescription = null;
            this.AddressConfigSourceCB.AccessibleName = null;
            this.AddressConfigSourceCB.AllowReserved = false;
            resources.ApplyResources(this.AddressConfigSourceCB, "AddressConfigSourceCB");
            this.AddressConfigSourceCB.BackgroundImage = null;
            this.AddressConfigSourceCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AddressConfigSourceCB.Font = null;
            this.AddressConfigSourceCB.FormattingEnabled = true;
            this.AddressConfigSourceCB.HideReserved = true;
            this.AddressConfigSourceCB.KeepFocusWhenInvalid = false;
            this.AddressConfigSourceCB.Name = "AddressConfigSourceCB";
            this.AddressConfigSourceCB.ParameterID = new ParameterID(13, 37, ParameterType.INT);
            this.AddressConfigSourceCB.ParameterNumber = 37;
            this.AddressConfigSourceCB.PortNumber = 13;
            this.AddressConfigSourceCB.SelectedEnum = -1;
            // 
            // ipAddressLabel
            // 
            this.ipAddressLabel.AccessibleDescription = null;
            this.ipAddressLabel.AccessibleName = null;
            resources.ApplyResources(this.ipAddressLabel, "ipAddressLabel");
            this.ipAddressLabel.Font = null;
            this.ipAddressLabel.Name = "ipAddressLabel";
            // 
            // IPSubnetLabel
            // 
            this.IPSubnetLabel.AccessibleDescription = null;
            this.IPSubnetLabel.AccessibleName = null;
            resources.ApplyResources(this.IPSubnetLabel, "IPSubnetLabel");
            this.IPSubnetLabel.Font = null;
            this.IPSubnetLabel.Name = "IPSubnetLabel";
            // 
            // IPGatewayLabel
            // 
            this.IPGatewayLabel.AccessibleDescription = null;
            this.IPGatewayLabel.AccessibleName = null;
            resources.ApplyResources(this.IPGatewayLabel, "IPGatewayLabel");
            this.IPGatewayLabel.Font = null;
            this.IPGatewayLabel.Name = "IPGatewayLabel";
            // 
            // bootPCB
            // 
            this.bootPCB.AccessibleDescription = null;
            this.bootPCB.AccessibleName = null;
            this.bootPCB.AllowReserved = false;
            resources.ApplyResources(this.bootPCB, "bootPCB");
            this.bootPCB.BackgroundImage = null;
            this.bootPCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.bootPCB.Font = null;
            this.bootPCB.FormattingEnabled = true;
            this.bootPCB.HideReserved = true;
            this.bootPCB.KeepFocusWhenInvalid = false;
            this.bootPCB.Name = "bootPCB";
            this.bootPCB.ParameterID = new ParameterID(13, 36, ParameterType.INT);
            this.bootPCB.ParameterNumber = 36;
            this.bootPCB.PortNumber = 13;
            this.bootPCB.SelectedEnum = -1;
            // 
            // bootPLabel
            // 
            this.bootPLabel.AccessibleDescription = null;
            this.bootPLabel.AccessibleName = null;
            resources.ApplyResources(this.bootPLabel, "bootPLabel");
            this.bootPLabel.Font = null;
            this.bootPLabel.Name = "bootPLabel";
            // 
            // webEnableCB
            // 
            this.webEnableCB.AccessibleDescription = null;
            this.webEnableCB.AccessibleName = null;
            this.webEnableCB.AllowReserved = false;
            resources.ApplyResources(this.webEnableCB, "webEnableCB");
            this.webEnableCB.BackgroundImage = null;
            this.webEnableCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webEnableCB.Font = null;
            this.webEnableCB.FormattingEnabled = true;
            this.webEnableCB.HideReserved = true;
            this.webEnableCB.KeepFocusWhenInvalid = false;
            this.webEnableCB.Name = "webEnableCB";
            this.webEnableCB.ParameterID = new ParameterID(13, 52, ParameterType.INT);
            this.webEnableCB.ParameterNumber = 52;
            this.webEnableCB.PortNumber = 13;
            this.webEnableCB.SelectedEnum = -1;
            // 
            // webEnableLabel
            // 
            this.webEnableLabel.AccessibleDescription = null;
            this.webEnableLabel.AccessibleName = null;
            resources.ApplyResources(this.webEnableLabel, "webEnableLabel");
            this.webEnableLabel.Font = null;
            this.webEnableLabel.Name = "webEnableLabel";
            // 
            // commFaultActionCB
            // 
            this.commFaultActionCB.AccessibleDescription = null;
            this.commFaultActionCB.AccessibleName = null;
            this.commFaultActionCB.AllowReserved = false;
            resources.ApplyResources(this.commFaultActionCB, "commFaultActionCB");
            this.commFaultActionCB.BackgroundImage = null;
            this.commFaultActionCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.commFaultActionCB.Font = null;
            this.commFaultActionCB.FormattingEnabled = true;
            this.commFaultActionCB.HideReserved = true;
            this.commFaultActionCB.KeepFocusWhenInvalid = false;
            this.commFaultActionCB.Name = "commFaultActionCB";
            this.commFaultActionCB.ParameterID = new ParameterID(13, 54, ParameterType.INT);
            this.commFaultActionCB.ParameterNumber = 54;
            this.commFaultActionCB.PortNumber = 13;
            this.commFaultActionCB.SelectedEnum = -1;
            // 
            // commFaultActionLabel
            // 
            this.commFaultActionLabel.AccessibleDescription = null;
            this.commFaultActionLabel.AccessibleName = null;
            resources.ApplyResources(this.commFaultActionLabel, "commFaultActionLabel");
            this.commFaultActionLabel.Font = null;
            this.commFaultActionLabel.Name = "commFaultActionLabel";
            // 
            // idleFauleActionCB
            // 
            this.idleFauleActionCB.AccessibleDescription = null;
            this.idleFauleActionCB.AccessibleName = null;
            this.idleFauleActionCB.AllowReserved = false;
            resources.ApplyResources(this.idleFauleActionCB, "idleFauleActionCB");
            this.idleFauleActionCB.BackgroundImage = null;
            this.idleFauleActionCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.idleFauleActionCB.Font = null;
            this.idleFauleActionCB.FormattingEnabled = true;
            this.idleFauleActionCB.HideReserved = true;
            this.idleFauleActionCB.KeepFocusWhenInvalid = false;
            this.idleFauleActionCB.Name = "idleFauleActionCB";
            this.idleFauleActionCB.ParameterID = new ParameterID(13, 55, ParameterType.INT);
            this.idleFauleActionCB.ParameterNumber = 55;
            this.idleFauleActionCB.PortNumber = 13;
            this.idleFauleActionCB.SelectedEnum = -1;
            // 
            // idleFaultActionLabel
            // 
            this.idleFaultActionLabel.AccessibleDescription = null;
            this.idleFaultActionLabel.AccessibleName = null;
            resources.ApplyResources(this.idleFaultActionLabel, "idleFaultActionLabel");
            this.idleFaultActionLabel.Font = null;
            this.idleFaultActionLabel.Name = "idleFaultActionLabel";
            // 
            // rateCB
            // 
            this.rateCB.AccessibleDescription = null;
            this.rateCB.AccessibleName = null;
            this.rateCB.AllowReserved = false;
            resources.ApplyResources(this.rateCB, "rateCB");
            this.rateCB.BackgroundImage = null;
            this.rateCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.rateCB.Font = null;
            this.rateCB.FormattingEnabled = true;
            this.rateCB.HideReserved = true;
            this.rateCB.KeepFocusWhenInvalid = false;
            this.rateCB.Name = "rateCB";
            this.rateCB.ParameterID = new ParameterID(13, 50, ParameterType.INT);
            this.rateCB.ParameterNumber = 50;
            this.rateCB.PortNumber = 13;
            this.rateCB.SelectedEnum = -1;
            // 
            // rateLabel
            // 
            this.rateLabel.AccessibleDescription = null;
            this.rateLabel.AccessibleName = null;
            resources.ApplyResources(this.rateLabel, "rateLabel");
            this.rateLabel.Font = null;
            this.rateLabel.Name = "rateLabel";
            // 
            // webFeaturesLabel
            // 
            this.webFeaturesLabel.AccessibleDescription = null;
            this.webFeaturesLabel.AccessibleName = null;
            resources.ApplyResources(this.webFeaturesLabel, "webFeaturesLabel");
            this.webFeaturesLabel.Font = null;
            this.webFeaturesLabel.Name = "webFeaturesLabel";
            // 
            // resetModuleButton
            // 
            this.resetModuleButton.AccessibleDescription = null;
            this.resetModuleButton.AccessibleName = null;
            resources.ApplyResources(this.resetModuleButton, "resetModuleButton");
            this.resetModuleButton.BackgroundImage = null;
            this.resetModuleButton.Font = null;
            this.resetModuleButton.Name = "resetModuleButton";
            this.resetModuleButton.UseVisualStyleBackColor = true;
            this.resetModuleButton.Click += new System.EventHandler(this.resetModuleButton_Click);
            // 
            // OnlinePanel
            // 
            this.OnlinePanel.AccessibleDescription = null;
            this.OnlinePanel.AccessibleName = null;
            resources.ApplyResources(this.OnlinePanel, "OnlinePanel");
            this.OnlinePanel.BackgroundImage = null;
            this.OnlinePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.OnlinePanel.Controls.Add(this.datalinksFromNetActualTB);
            this.OnlinePanel.Controls.Add(this.datalinksToNetActualTB);
            this.OnlinePanel.Controls.Add(this.rateActualTB);
            this.OnlinePanel.Controls.Add(this.IPGatewayActualTB);
            this.OnlinePanel.Controls.Add(this.IPSubnetActualTB);
            this.OnlinePanel.Controls.Add(this.IPAddressActualTB);
            this.OnlinePanel.Controls.Add(this.datalinksFromNetActualLabel);
            this.OnlinePanel.Controls.Add(this.datalinksToNetActualLabel);
            this.OnlinePanel.Controls.Add(this.rateActualLabel);
            this.OnlinePanel.Controls.Add(this.ResetModuleLable);
            this.OnlinePanel.Controls.Add(this.IPGatewayActualLabel);
            this.OnlinePanel.Controls.Add(this.IPSubnetActualLabel);
            this.OnlinePanel.Controls.Add(this.IPAddressActualLabel);
            this.OnlinePanel.Controls.Add(this.actualLabel);
            this.OnlinePanel.Controls.Add(this.resetModuleButton);
            this.OnlinePanel.Controls.Add(this.AddressConfigSrcLabel);
            this.OnlinePanel.Controls.Add(this.AddressConfigSourceCB);
            this.OnlinePanel.Font = null;
            this.OnlinePanel.Name = "OnlinePanel";
            // 
            // datalinksFromNetActualTB
            // 
            this.datalinksFromNetActualTB.AccessibleDescription = null;
            this.datalinksFromNetActualTB.AccessibleName = null;
            resources.ApplyResources(this.datalinksFromNetActualTB, "datalinksFromNetActualTB");
            this.datalinksFromNetActualTB.BackgroundImage = null;
            this.datalinksFromNetActualTB.Font = null;
            this.datalinksFromNetActualTB.KeepFocusWhenInvalid = false;
            this.datalinksFromNetActualTB.Name = "datalinksFromNetActualTB";
            this.datalinksFromNetActualTB.OverrideParameterBounds = false;
            this.datalinksFromNetActualTB.ParameterID = new ParameterID(13, 34, ParameterType.INT);
            this.datalinksFromNetActualTB.ParameterNumber = 34;
            this.datalinksFromNetActualTB.PortNumber = 13;
            this.datalinksFromNetActualTB.UserEngMaxValue = "0";
            this.datalinksFromNetActualTB.UserEngMinValue = "0";
            this.datalinksFromNetActualTB.UserInternalMaxValue = 0;
            this.datalinksFromNetActualTB.UserInternalMinValue = 0;
            // 
            // datalinksToNetActualTB
            // 
            this.datalinksToNetActualTB.AccessibleDescription = null;
            this.datalinksToNetActualTB.AccessibleName = null;
            resources.ApplyResources(this.datalinksToNetActualTB, "datalinksToNetActualTB");
            this.datalinksToNetActualTB.BackgroundImage = null;
            this.datalinksToNetActualTB.Font = null;
            this.datalinksToNetActualTB.KeepFocusWhenInvalid = false;
            this.datalinksToNetActualTB.Name = "datalinksToNetActualTB";
            this.datalinksToNetActualTB.OverrideParameterBounds = false;
            this.datalinksToNetActualTB.ParameterID = new ParameterID(13, 35, ParameterType.INT);
            this.datalinksToNetActualTB.ParameterNumber = 35;
            this.datalinksToNetActualTB.PortNumber = 13;
            this.datalinksToNetActualTB.UserEngMaxValue = "0";
            this.datalinksToNetActualTB.UserEngMinValue = "0";
            this.datalinksToNetActualTB.UserInternalMaxValue = 0;
            this.datalinksToNetActualTB.UserInternalMinValue = 0;
            // 
            // rateActualTB
            // 
            this.rateActualTB.AccessibleDescription = null;
            this.rateActualTB.AccessibleName = null;
            resources.ApplyResources(this.rateActualTB, "rateActualTB");
            this.rateActualTB.BackgroundImage = null;
            this.rateActualTB.Font = null;
            this.rateActualTB.KeepFocusWhenInvalid = false;
            this.rateActualTB.Name = "rateActualTB";
            this.rateActualTB.OverrideParameterBounds = false;
            this.rateActualTB.ParameterID = new ParameterID(13, 51, ParameterType.INT);
            this.rateActualTB.ParameterNumber = 51;
            this.rateActualTB.PortNumber = 13;
            this.rateActualTB.UserEngMaxValue = "0";
            this.rateActualTB.UserEngMinValue = "0";
            this.rateActualTB.UserInternalMaxValue = 0;
            this.rateActualTB.UserInternalMinValue = 0;
            // 
            // IPGatewayActualTB
            // 
            this.IPGatewayActualTB.AccessibleDescription = null;
            this.IPGatewayActualTB.AccessibleName = null;
            resources.ApplyResources(this.IPGatewayActualTB, "IPGatewayActualTB");
            this.IPGatewayActualTB.BackgroundImage = null;
            this.IPGatewayActualTB.Font = null;
            this.IPGatewayActualTB.Name = "IPGatewayActualTB";
            // 
            // IPSubnetActualTB
            // 
            this.IPSubnetActualTB.AccessibleDescription = null;
            this.IPSubnetActualTB.AccessibleName = null;
            resources.ApplyResources(this.IPSubnetActualTB, "IPSubnetActualTB");
            this.IPSubnetActualTB.BackgroundImage = null;
            this.IPSubnetActualTB.Font = null;
            this.IPSubnetActualTB.Name = "IPSubnetActualTB";
            // 
            // IPAddressActualTB
            // 
            this.IPAddressActualTB.AccessibleDescription = null;
            this.IPAddressActualTB.AccessibleName = null;
            resources.ApplyResources(this.IPAddressActualTB, "IPAddressActualTB");
            this.IPAddressActualTB.BackgroundImage = null;
            this.IPAddressActualTB.Font = null;
            this.IPAddressActualTB.Name = "IPAddressActualTB";
            // 
            // datalinksFromNetActualLabel
            // 
            this.datalinksFromNetActualLabel.AccessibleDescription = null;
            this.datalinksFromNetActualLabel.AccessibleName = null;
            resources.ApplyResources(this.datalinksFromNetActualLabel, "datalinksFromNetActualLabel");
            this.datalinksFromNetActualLabel.Font = null;
            this.datalinksFromNetActualLabel.Name = "datalinksFromNetActualLabel";
            // 
            // datalinksToNetActualLabel
            // 
            this.datalinksToNetActualLabel.AccessibleDescription = null;
            this.datalinksToNetActualLabel.AccessibleName = null;
            resources.ApplyResources(this.datalinksToNetActualLabel, "datalinksToNetActualLabel");
            this.datalinksToNetActualLabel.Font = null;
            this.datalinksToNetActualLabel.Name = "datalinksToNetActualLabel";
            // 
            // rateActualLabel
            // 
            this.rateActualLabel.AccessibleDescription = null;
            this.rateActualLabel.AccessibleName = null;
            resources.ApplyResources(this.rateActualLabel, "rateActualLabel");
            this.rateActualLabel.Font = null;
            this.rateActualLabel.Name = "rateActualLabel";
            // 
            // ResetModuleLable
            // 
            this.ResetModuleLable.AccessibleDescription = null;
            this.ResetModuleLable.AccessibleName = null;
            resources.ApplyResources(this.ResetModuleLable, "ResetModuleLable");
            this.ResetModuleLable.Font = null;
            this.ResetModuleLable.Name = "ResetModuleLable";
            // 
            // IPGatewayActualLabel
            // 
            this.IPGatewayActualLabel.AccessibleDescription = null;
            this.IPGatewayActualLabel.AccessibleName = null;
            resources.ApplyResources(this.IPGatewayActualLabel, "IPGatewayActualLabel");
            this.IPGatewayActualLabel.Font = null;
            this.IPGatewayActualLabel.Name = "IPGatewayActualLabel";
            // 
            // IPSubnetActualLabel
            // 
            this.IPSubnetActualLabel.AccessibleDescription = null;
            this.IPSubnetActualLabel.AccessibleName = null;
            resources.ApplyResources(this.IPSubnetActualLabel, "IPSubnetActualLabel");
            this.IPSubnetActualLabel.Font = null;
            this.IPSubnetActualLabel.Name = "IPSubnetActualLabel";
            // 
            // IPAddressActualLabel
            // 
            this.IPAddressActualLabel.AccessibleDescription = null;
            this.IPAddressActualLabel.AccessibleName = null;
            resources.ApplyResources(this.IPAddressActualLabel, "IPAddressActualLabel");
            this.IPAddressActualLabel.Font = null;
            this.IPAddressActualLabel.Name = "IPAddressActualLabel";
            // 
            // actualLabel
            // 
            this.actualLabel.AccessibleDescription = null;
            this.actualLabel.AccessibleName = null;
            resources.ApplyResources(this.actualLabel, "actualLabel");
            this.actualLabel.Name = "actualLabel";
            // 
            // webFeaturesCkB
            // 
            this.webFeaturesCkB.AccessibleDescription = null;
            this.webFeaturesCkB.AccessibleName = null;
            resources.ApplyResources(this.webFeaturesCkB, "webFeaturesCkB");
            this.webFeaturesCkB.BackgroundImage = null;
            this.webFeaturesCkB.Font = null;
            this.webFeaturesCkB.KeepFocusWhenInvalid = false;
            this.webFeaturesCkB.Name = "webFeaturesCkB";
            this.webFeaturesCkB.ParameterID = new ParameterID(13, 53, ParameterType.INT);
            this.webFeaturesCkB.ParameterNumber = 53;
            this.webFeaturesCkB.PortNumber = 13;
            this.webFeaturesCkB.UseParameterBitText = true;
            this.webFeaturesCkB.UseVisualStyleBackColor = true;
            // 
            // parameterIPControl1
            // 
            this.parameterIPControl1.AccessibleDescription = null;
            this.parameterIPControl1.AccessibleName = null;
            resources.ApplyResources(this.parameterIPControl1, "parameterIPControl1");
            this.parameterIPControl1.BackColor = System.Drawing.SystemColors.Window;
            this.parameterIPControl1.BackgroundImage = null;
            this.parameterIPControl1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.parameterIPControl1.FirstParameterID = new ParameterID(13, 38, ParameterType.INT);
            this.parameterIPControl1.Font = null;
            this.parameterIPControl1.KeepFocusWhenInvalid = false;
            this.parameterIPControl1.Name = "parameterIPControl1";
            this.parameterIPControl1.ReadOnly = false;
            // 
            // parameterIPControl2
            // 
            this.parameterIPControl2.AccessibleDescription = null;
            this.parameterIPControl2.AccessibleName = null;
            resources.ApplyResources(this.parameterIPControl2, "parameterIPControl2");
            this.parameterIPControl2.BackColor = System.Drawing.SystemColors.Window;
            this.parameterIPControl2.BackgroundImage = null;
            this.parameterIPControl2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.parameterIPControl2.FirstParameterID = new ParameterID(13, 42, ParameterType.INT);
            this.parameterIPControl2.Font = null;
            this.parameterIPControl2.KeepFocusWhenInvalid = true;
            this.parameterIPControl2.Name = "parameterIPControl2";
            this.parameterIPControl2.ReadOnly = false;
            // 
            // parameterIPControl3
            // 
            this.parameterIPControl3.AccessibleDescription = null;
            this.parameterIPControl3.AccessibleName = null;
            resources.ApplyResources(this.parameterIPControl3, "parameterIPControl3");
            this.parameterIPControl3.BackColor = System.Drawing.SystemColors.Window;
            this.parameterIPControl3.BackgroundImage = null;
            this.parameterIPControl3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.parameterIPControl3.FirstParameterID = new ParameterID(13, 46, ParameterType.INT);
            this.parameterIPControl3.Font = null;
            this.parameterIPControl3.KeepFocusWhenInvalid = true;
            this.parameterIPControl3.Name = "parameterIPControl3";
            this.parameterIPControl3.ReadOnly = false;
            // 
            // PF755_EthernetPort
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.parameterIPControl3);
            this.Controls.Add(this.parameterIPControl2);
            this.Controls.Add(this.parameterIPControl1);
            this.Controls.Add(this.webFeaturesCkB);
            this.Controls.Add(this.OnlinePanel);
            this.Controls.Add(this.webFeaturesLabel);
            this.Controls.Add(this.rateCB);
            this.Controls.Add(this.rateLabel);
            this.Controls.Add(this.idleFauleActionCB);
            this.Controls.Add(this.idleFaultActionLabel);
            this.Controls.Add(this.commFaultActionCB);
            this.Controls.Add(this.commFaultActionLabel);
            this.Controls.Add(this.webEnableCB);
            this.Controls.Add(this.webEnableLabel);
            this.Controls.Add(this.bootPCB);
            this.Controls.Add(this.bootPLabel);
            this.Controls.Add(this.IPGatewayLabel);
            this.Controls.Add(this.IPSubnetLabel);
            this.Controls.Add(this.ipAddressLabel);
            this.Controls.Add(this.titleLabel);
            this.Font = null;
            this.Name = "PF755_EthernetPort";
            this.OnlinePanel.ResumeLayout(false);
            this.OnlinePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
