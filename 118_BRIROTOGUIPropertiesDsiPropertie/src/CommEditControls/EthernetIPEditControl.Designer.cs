namespace BRIROTO.GUI.Properties.DsiProperties.CommEditControls
{
    partial class EthernetIPEditControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthernetIPEditControl));
            BRIROTO.BasicObjects.IPv4Address ipv4Address1 = new BRIROTO.BasicObjects.IPv4Address();
            BRIROTO.BasicObjects.IPv4Address ipv4Address2 = new BRIROTO.BasicObjects.IPv4Address();
            BRIROTO.BasicObjects.IPv4Address ipv4Address3 = new BRIROTO.BasicObjects.IPv4Address();
            this.labelIPAddressConfig = new System.Windows.Forms.Label();
            this.labelSubnetConfig = new System.Windows.Forms.Label();
            this.labelGatewayConfig = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.groupBoxIPSettings = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.radioButtonDHCP = new System.Windows.Forms.RadioButton();
            this.radioButtonManualIP = new System.Windows.Forms.RadioButton();
            this.radioButtonBootP = new System.Windows.Forms.RadioButton();
            this.groupBoxIP = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ipConfigurationControlGatewayConfig = new DsiIPConfigControl();
            this.ipConfigurationControlSubnetMask = new DsiIPConfigControl();
            this.ipConfigurationControlNodeAddress = new DsiIPConfigControl();
            this.ipAddressErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.subnetErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.gatewayErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            this.groupBoxIPSettings.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBoxIP.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ipAddressErrorProvider)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.subnetErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gatewayErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // labelIPAddressConfig
            // 
            resources.ApplyResources(this.labelIPAddressConfig, "labelIPAddressConfig");
            this.subnetErrorProvider.SetError(this.labelIPAddressConfig, resources.GetString("labelIPAddressConfig.Error"));
            this.gatewayErrorProvider.SetError(this.labelIPAddressConfig, resources.GetString("labelIPAddressConfig.Error1"));
            this.ipAddressErrorProvider.SetError(this.labelIPAddressConfig, resources.GetString("labelIPAddressConfig.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.labelIPAddressConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelIPAddressConfig.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.labelIPAddressConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelIPAddressConfig.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.labelIPAddressConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelIPAddressConfig.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.labelIPAddressConfig, ((int)(resources.GetObject("labelIPAddressConfig.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.labelIPAddressConfig, ((int)(resources.GetObject("labelIPAddressConfig.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.labelIPAddressConfig, ((int)(resources.GetObject("labelIPAddressConfig.IconPadding2"))));
            this.labelIPAddressConfig.Name = "labelIPAddressConfig";
            // 
            // labelSubnetConfig
            // 
            resources.ApplyResources(this.labelSubnetConfig, "labelSubnetConfig");
            this.subnetErrorProvider.SetError(this.labelSubnetConfig, resources.GetString("labelSubnetConfig.Error"));
            this.gatewayErrorProvider.SetError(this.labelSubnetConfig, resources.GetString("labelSubnetConfig.Error1"));
            this.ipAddressErrorProvider.SetError(this.labelSubnetConfig, resources.GetString("labelSubnetConfig.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.labelSubnetConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSubnetConfig.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.labelSubnetConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSubnetConfig.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.labelSubnetConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSubnetConfig.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.labelSubnetConfig, ((int)(resources.GetObject("labelSubnetConfig.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.labelSubnetConfig, ((int)(resources.GetObject("labelSubnetConfig.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.labelSubnetConfig, ((int)(resources.GetObject("labelSubnetConfig.IconPadding2"))));
            this.labelSubnetConfig.Name = "labelSubnetConfig";
            // 
            // labelGatewayConfig
            // 
            resources.ApplyResources(this.labelGatewayConfig, "labelGatewayConfig");
            this.subnetErrorProvider.SetError(this.labelGatewayConfig, resources.GetString("labelGatewayConfig.Error"));
            this.gatewayErrorProvider.SetError(this.labelGatewayConfig, resources.GetString("labelGatewayConfig.Error1"));
            this.ipAddressErrorProvider.SetError(this.labelGatewayConfig, resources.GetString("labelGatewayConfig.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.labelGatewayConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelGatewayConfig.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.labelGatewayConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelGatewayConfig.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.labelGatewayConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelGatewayConfig.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.labelGatewayConfig, ((int)(resources.GetObject("labelGatewayConfig.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.labelGatewayConfig, ((int)(resources.GetObject("labelGatewayConfig.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.labelGatewayConfig, ((int)(resources.GetObject("labelGatewayConfig.IconPadding2"))));
            this.labelGatewayConfig.Name = "labelGatewayConfig";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.subnetErrorProvider.SetError(this.button1, resources.GetString("button1.Error"));
            this.gatewayErrorProvider.SetError(this.button1, resources.GetString("button1.Error1"));
            this.ipAddressErrorProvider.SetError(this.button1, resources.GetString("button1.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.button1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("button1.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.button1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("button1.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.button1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("button1.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.button1, ((int)(resources.GetObject("button1.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.button1, ((int)(resources.GetObject("button1.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.button1, ((int)(resources.GetObject("button1.IconPadding2"))));
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.subnetErrorProvider.SetError(this.label1, resources.GetString("label1.Error"));
            this.gatewayErrorProvider.SetError(this.label1, resources.GetString("label1.Error1"));
            this.ipAddressErrorProvider.SetError(this.label1, resources.GetString("label1.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding2"))));
            this.label1.Name = "label1";
            // 
            // pictureBoxWarning
            // 
            resources.ApplyResources(this.pictureBoxWarning, "pictureBoxWarning");
            this.ipAddressErrorProvider.SetError(this.pictureBoxWarning, resources.GetString("pictureBoxWarning.Error"));
            this.subnetErrorProvider.SetError(this.pictureBoxWarning, resources.GetString("pictureBoxWarning.Error1"));
            this.gatewayErrorProvider.SetError(this.pictureBoxWarning, resources.GetString("pictureBoxWarning.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.pictureBoxWarning, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pictureBoxWarning.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.pictureBoxWarning, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pictureBoxWarning.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.pictureBoxWarning, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pictureBoxWarning.IconAlignment2"))));
            this.ipAddressErrorProvider.SetIconPadding(this.pictureBoxWarning, ((int)(resources.GetObject("pictureBoxWarning.IconPadding"))));
            this.subnetErrorProvider.SetIconPadding(this.pictureBoxWarning, ((int)(resources.GetObject("pictureBoxWarning.IconPadding1"))));
            this.gatewayErrorProvider.SetIconPadding(this.pictureBoxWarning, ((int)(resources.GetObject("pictureBoxWarning.IconPadding2"))));
            this.pictureBoxWarning.Image = global::BRIROTO.GUI.Properties.DsiProperties.Properties.Resources.Warning;
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.TabStop = false;
            // 
            // groupBoxIPSettings
            // 
            resources.ApplyResources(this.groupBoxIPSettings, "groupBoxIPSettings");
            this.tableLayoutPanel1.SetColumnSpan(this.groupBoxIPSettings, 2);
            this.groupBoxIPSettings.Controls.Add(this.tableLayoutPanel3);
            this.gatewayErrorProvider.SetError(this.groupBoxIPSettings, resources.GetString("groupBoxIPSettings.Error"));
            this.subnetErrorProvider.SetError(this.groupBoxIPSettings, resources.GetString("groupBoxIPSettings.Error1"));
            this.ipAddressErrorProvider.SetError(this.groupBoxIPSettings, resources.GetString("groupBoxIPSettings.Error2"));
            this.subnetErrorProvider.SetIconAlignment(this.groupBoxIPSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxIPSettings.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.groupBoxIPSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxIPSettings.IconAlignment1"))));
            this.gatewayErrorProvider.SetIconAlignment(this.groupBoxIPSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxIPSettings.IconAlignment2"))));
            this.gatewayErrorProvider.SetIconPadding(this.groupBoxIPSettings, ((int)(resources.GetObject("groupBoxIPSettings.IconPadding"))));
            this.subnetErrorProvider.SetIconPadding(this.groupBoxIPSettings, ((int)(resources.GetObject("groupBoxIPSettings.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.groupBoxIPSettings, ((int)(resources.GetObject("groupBoxIPSettings.IconPadding2"))));
            this.groupBoxIPSettings.Name = "groupBoxIPSettings";
            this.groupBoxIPSettings.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.radioButtonDHCP, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.radioButtonManualIP, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.radioButtonBootP, 0, 1);
            this.ipAddressErrorProvider.SetError(this.tableLayoutPanel3, resources.GetString("tableLayoutPanel3.Error"));
            this.subnetErrorProvider.SetError(this.tableLayoutPanel3, resources.GetString("tableLayoutPanel3.Error1"));
            this.gatewayErrorProvider.SetError(this.tableLayoutPanel3, resources.GetString("tableLayoutPanel3.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.tableLayoutPanel3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel3.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.tableLayoutPanel3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel3.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.tableLayoutPanel3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel3.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.tableLayoutPanel3, ((int)(resources.GetObject("tableLayoutPanel3.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.tableLayoutPanel3, ((int)(resources.GetObject("tableLayoutPanel3.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.tableLayoutPanel3, ((int)(resources.GetObject("tableLayoutPanel3.IconPadding2"))));
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // radioButtonDHCP
            // 
            resources.ApplyResources(this.radioButtonDHCP, "radioButtonDHCP");
            this.ipAddressErrorProvider.SetError(this.radioButtonDHCP, resources.GetString("radioButtonDHCP.Error"));
            this.gatewayErrorProvider.SetError(this.radioButtonDHCP, resources.GetString("radioButtonDHCP.Error1"));
            this.subnetErrorProvider.SetError(this.radioButtonDHCP, resources.GetString("radioButtonDHCP.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.radioButtonDHCP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonDHCP.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.radioButtonDHCP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonDHCP.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.radioButtonDHCP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonDHCP.IconAlignment2"))));
            this.ipAddressErrorProvider.SetIconPadding(this.radioButtonDHCP, ((int)(resources.GetObject("radioButtonDHCP.IconPadding"))));
            this.subnetErrorProvider.SetIconPadding(this.radioButtonDHCP, ((int)(resources.GetObject("radioButtonDHCP.IconPadding1"))));
            this.gatewayErrorProvider.SetIconPadding(this.radioButtonDHCP, ((int)(resources.GetObject("radioButtonDHCP.IconPadding2"))));
            this.radioButtonDHCP.Name = "radioButtonDHCP";
            this.radioButtonDHCP.TabStop = true;
            this.radioButtonDHCP.UseVisualStyleBackColor = true;
            this.radioButtonDHCP.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonManualIP
            // 
            resources.ApplyResources(this.radioButtonManualIP, "radioButtonManualIP");
            this.ipAddressErrorProvider.SetError(this.radioButtonManualIP, resources.GetString("radioButtonManualIP.Error"));
            this.gatewayErrorProvider.SetError(this.radioButtonManualIP, resources.GetString("radioButtonManualIP.Error1"));
            this.subnetErrorProvider.SetError(this.radioButtonManualIP, resources.GetString("radioButtonManualIP.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.radioButtonManualIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonManualIP.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.radioButtonManualIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonManualIP.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.radioButtonManualIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonManualIP.IconAlignment2"))));
            this.ipAddressErrorProvider.SetIconPadding(this.radioButtonManualIP, ((int)(resources.GetObject("radioButtonManualIP.IconPadding"))));
            this.subnetErrorProvider.SetIconPadding(this.radioButtonManualIP, ((int)(resources.GetObject("radioButtonManualIP.IconPadding1"))));
            this.gatewayErrorProvider.SetIconPadding(this.radioButtonManualIP, ((int)(resources.GetObject("radioButtonManualIP.IconPadding2"))));
            this.radioButtonManualIP.Name = "radioButtonManualIP";
            this.radioButtonManualIP.TabStop = true;
            this.radioButtonManualIP.UseVisualStyleBackColor = true;
            this.radioButtonManualIP.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonBootP
            // 
            resources.ApplyResources(this.radioButtonBootP, "radioButtonBootP");
            this.ipAddressErrorProvider.SetError(this.radioButtonBootP, resources.GetString("radioButtonBootP.Error"));
            this.gatewayErrorProvider.SetError(this.radioButtonBootP, resources.GetString("radioButtonBootP.Error1"));
            this.subnetErrorProvider.SetError(this.radioButtonBootP, resources.GetString("radioButtonBootP.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.radioButtonBootP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonBootP.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.radioButtonBootP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonBootP.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.radioButtonBootP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("radioButtonBootP.IconAlignment2"))));
            this.ipAddressErrorProvider.SetIconPadding(this.radioButtonBootP, ((int)(resources.GetObject("radioButtonBootP.IconPadding"))));
            this.subnetErrorProvider.SetIconPadding(this.radioButtonBootP, ((int)(resources.GetObject("radioButtonBootP.IconPadding1"))));
            this.gatewayErrorProvider.SetIconPadding(this.radioButtonBootP, ((int)(resources.GetObject("radioButtonBootP.IconPadding2"))));
            this.radioButtonBootP.Name = "radioButtonBootP";
            this.radioButtonBootP.TabStop = true;
            this.radioButtonBootP.UseVisualStyleBackColor = true;
            this.radioButtonBootP.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // groupBoxIP
            // 
            resources.ApplyResources(this.groupBoxIP, "groupBoxIP");
            this.tableLayoutPanel1.SetColumnSpan(this.groupBoxIP, 2);
            this.groupBoxIP.Controls.Add(this.tableLayoutPanel2);
            this.gatewayErrorProvider.SetError(this.groupBoxIP, resources.GetString("groupBoxIP.Error"));
            this.subnetErrorProvider.SetError(this.groupBoxIP, resources.GetString("groupBoxIP.Error1"));
            this.ipAddressErrorProvider.SetError(this.groupBoxIP, resources.GetString("groupBoxIP.Error2"));
            this.subnetErrorProvider.SetIconAlignment(this.groupBoxIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxIP.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.groupBoxIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxIP.IconAlignment1"))));
            this.gatewayErrorProvider.SetIconAlignment(this.groupBoxIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxIP.IconAlignment2"))));
            this.gatewayErrorProvider.SetIconPadding(this.groupBoxIP, ((int)(resources.GetObject("groupBoxIP.IconPadding"))));
            this.subnetErrorProvider.SetIconPadding(this.groupBoxIP, ((int)(resources.GetObject("groupBoxIP.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.groupBoxIP, ((int)(resources.GetObject("groupBoxIP.IconPadding2"))));
            this.groupBoxIP.Name = "groupBoxIP";
            this.groupBoxIP.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.ipConfigurationControlGatewayConfig, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.ipConfigurationControlSubnetMask, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.ipConfigurationControlNodeAddress, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelIPAddressConfig, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelSubnetConfig, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.labelGatewayConfig, 0, 2);
            this.ipAddressErrorProvider.SetError(this.tableLayoutPanel2, resources.GetString("tableLayoutPanel2.Error"));
            this.subnetErrorProvider.SetError(this.tableLayoutPanel2, resources.GetString("tableLayoutPanel2.Error1"));
            this.gatewayErrorProvider.SetError(this.tableLayoutPanel2, resources.GetString("tableLayoutPanel2.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.tableLayoutPanel2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel2.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.tableLayoutPanel2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel2.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.tableLayoutPanel2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel2.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.tableLayoutPanel2, ((int)(resources.GetObject("tableLayoutPanel2.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.tableLayoutPanel2, ((int)(resources.GetObject("tableLayoutPanel2.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.tableLayoutPanel2, ((int)(resources.GetObject("tableLayoutPanel2.IconPadding2"))));
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // ipConfigurationControlGatewayConfig
            // 
            resources.ApplyResources(this.ipConfigurationControlGatewayConfig, "ipConfigurationControlGatewayConfig");
            this.ipConfigurationControlGatewayConfig.BackColor = System.Drawing.SystemColors.Window;
            this.ipConfigurationControlGatewayConfig.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            ipv4Address1.IPAddressByte0 = ((byte)(0));
            ipv4Address1.IPAddressByte1 = ((byte)(0));
            ipv4Address1.IPAddressByte2 = ((byte)(0));
            ipv4Address1.IPAddressByte3 = ((byte)(0));
            this.ipConfigurationControlGatewayConfig.DsiIPAddress = ipv4Address1;
            this.gatewayErrorProvider.SetError(this.ipConfigurationControlGatewayConfig, resources.GetString("ipConfigurationControlGatewayConfig.Error"));
            this.subnetErrorProvider.SetError(this.ipConfigurationControlGatewayConfig, resources.GetString("ipConfigurationControlGatewayConfig.Error1"));
            this.ipAddressErrorProvider.SetError(this.ipConfigurationControlGatewayConfig, resources.GetString("ipConfigurationControlGatewayConfig.Error2"));
            this.ipAddressErrorProvider.SetIconAlignment(this.ipConfigurationControlGatewayConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlGatewayConfig.IconAlignment"))));
            this.subnetErrorProvider.SetIconAlignment(this.ipConfigurationControlGatewayConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlGatewayConfig.IconAlignment1"))));
            this.gatewayErrorProvider.SetIconAlignment(this.ipConfigurationControlGatewayConfig, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlGatewayConfig.IconAlignment2"))));
            this.gatewayErrorProvider.SetIconPadding(this.ipConfigurationControlGatewayConfig, ((int)(resources.GetObject("ipConfigurationControlGatewayConfig.IconPadding"))));
            this.ipAddressErrorProvider.SetIconPadding(this.ipConfigurationControlGatewayConfig, ((int)(resources.GetObject("ipConfigurationControlGatewayConfig.IconPadding1"))));
            this.subnetErrorProvider.SetIconPadding(this.ipConfigurationControlGatewayConfig, ((int)(resources.GetObject("ipConfigurationControlGatewayConfig.IconPadding2"))));
            this.ipConfigurationControlGatewayConfig.Name = "ipConfigurationControlGatewayConfig";
            this.ipConfigurationControlGatewayConfig.ReadOnly = false;
            // 
            // ipConfigurationControlSubnetMask
            // 
            resources.ApplyResources(this.ipConfigurationControlSubnetMask, "ipConfigurationControlSubnetMask");
            this.ipConfigurationControlSubnetMask.BackColor = System.Drawing.SystemColors.Window;
            this.ipConfigurationControlSubnetMask.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            ipv4Address2.IPAddressByte0 = ((byte)(0));
            ipv4Address2.IPAddressByte1 = ((byte)(0));
            ipv4Address2.IPAddressByte2 = ((byte)(0));
            ipv4Address2.IPAddressByte3 = ((byte)(0));
            this.ipConfigurationControlSubnetMask.DsiIPAddress = ipv4Address2;
            this.gatewayErrorProvider.SetError(this.ipConfigurationControlSubnetMask, resources.GetString("ipConfigurationControlSubnetMask.Error"));
            this.subnetErrorProvider.SetError(this.ipConfigurationControlSubnetMask, resources.GetString("ipConfigurationControlSubnetMask.Error1"));
            this.ipAddressErrorProvider.SetError(this.ipConfigurationControlSubnetMask, resources.GetString("ipConfigurationControlSubnetMask.Error2"));
            this.ipAddressErrorProvider.SetIconAlignment(this.ipConfigurationControlSubnetMask, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlSubnetMask.IconAlignment"))));
            this.subnetErrorProvider.SetIconAlignment(this.ipConfigurationControlSubnetMask, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlSubnetMask.IconAlignment1"))));
            this.gatewayErrorProvider.SetIconAlignment(this.ipConfigurationControlSubnetMask, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlSubnetMask.IconAlignment2"))));
            this.gatewayErrorProvider.SetIconPadding(this.ipConfigurationControlSubnetMask, ((int)(resources.GetObject("ipConfigurationControlSubnetMask.IconPadding"))));
            this.ipAddressErrorProvider.SetIconPadding(this.ipConfigurationControlSubnetMask, ((int)(resources.GetObject("ipConfigurationControlSubnetMask.IconPadding1"))));
            this.subnetErrorProvider.SetIconPadding(this.ipConfigurationControlSubnetMask, ((int)(resources.GetObject("ipConfigurationControlSubnetMask.IconPadding2"))));
            this.ipConfigurationControlSubnetMask.Name = "ipConfigurationControlSubnetMask";
            this.ipConfigurationControlSubnetMask.ReadOnly = false;
            // 
            // ipConfigurationControlNodeAddress
            // 
            resources.ApplyResources(this.ipConfigurationControlNodeAddress, "ipConfigurationControlNodeAddress");
            this.ipConfigurationControlNodeAddress.BackColor = System.Drawing.SystemColors.Window;
            this.ipConfigurationControlNodeAddress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            ipv4Address3.IPAddressByte0 = ((byte)(0));
            ipv4Address3.IPAddressByte1 = ((byte)(0));
            ipv4Address3.IPAddressByte2 = ((byte)(0));
            ipv4Address3.IPAddressByte3 = ((byte)(0));
            this.ipConfigurationControlNodeAddress.DsiIPAddress = ipv4Address3;
            this.gatewayErrorProvider.SetError(this.ipConfigurationControlNodeAddress, resources.GetString("ipConfigurationControlNodeAddress.Error"));
            this.subnetErrorProvider.SetError(this.ipConfigurationControlNodeAddress, resources.GetString("ipConfigurationControlNodeAddress.Error1"));
            this.ipAddressErrorProvider.SetError(this.ipConfigurationControlNodeAddress, resources.GetString("ipConfigurationControlNodeAddress.Error2"));
            this.ipAddressErrorProvider.SetIconAlignment(this.ipConfigurationControlNodeAddress, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlNodeAddress.IconAlignment"))));
            this.subnetErrorProvider.SetIconAlignment(this.ipConfigurationControlNodeAddress, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlNodeAddress.IconAlignment1"))));
            this.gatewayErrorProvider.SetIconAlignment(this.ipConfigurationControlNodeAddress, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ipConfigurationControlNodeAddress.IconAlignment2"))));
            this.gatewayErrorProvider.SetIconPadding(this.ipConfigurationControlNodeAddress, ((int)(resources.GetObject("ipConfigurationControlNodeAddress.IconPadding"))));
            this.ipAddressErrorProvider.SetIconPadding(this.ipConfigurationControlNodeAddress, ((int)(resources.GetObject("ipConfigurationControlNodeAddress.IconPadding1"))));
            this.subnetErrorProvider.SetIconPadding(this.ipConfigurationControlNodeAddress, ((int)(resources.GetObject("ipConfigurationControlNodeAddress.IconPadding2"))));
            this.ipConfigurationControlNodeAddress.Name = "ipConfigurationControlNodeAddress";
            this.ipConfigurationControlNodeAddress.ReadOnly = false;
            // 
            // ipAddressErrorProvider
            // 
            this.ipAddressErrorProvider.ContainerControl = this.ipConfigurationControlNodeAddress;
            resources.ApplyResources(this.ipAddressErrorProvider, "ipAddressErrorProvider");
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.button1, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxIP, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxIPSettings, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.pictureBoxWarning, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
            this.ipAddressErrorProvider.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error"));
            this.subnetErrorProvider.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error1"));
            this.gatewayErrorProvider.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment2"))));
            this.subnetErrorProvider.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding1"))));
            this.ipAddressErrorProvider.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding2"))));
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // subnetErrorProvider
            // 
            this.subnetErrorProvider.ContainerControl = this.ipConfigurationControlSubnetMask;
            resources.ApplyResources(this.subnetErrorProvider, "subnetErrorProvider");
            // 
            // gatewayErrorProvider
            // 
            this.gatewayErrorProvider.ContainerControl = this.ipConfigurationControlGatewayConfig;
            resources.ApplyResources(this.gatewayErrorProvider, "gatewayErrorProvider");
            // 
            // EthernetIPEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel1);
            this.subnetErrorProvider.SetError(this, resources.GetString("$this.Error"));
            this.gatewayErrorProvider.SetError(this, resources.GetString("$this.Error1"));
            this.ipAddressErrorProvider.SetError(this, resources.GetString("$this.Error2"));
            this.gatewayErrorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.ipAddressErrorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment1"))));
            this.subnetErrorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment2"))));
            this.ipAddressErrorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.gatewayErrorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding1"))));
            this.subnetErrorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding2"))));
            this.Name = "EthernetIPEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            this.groupBoxIPSettings.ResumeLayout(false);
            this.groupBoxIPSettings.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.groupBoxIP.ResumeLayout(false);
            this.groupBoxIP.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ipAddressErrorProvider)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.subnetErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gatewayErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelIPAddressConfig;
        private System.Windows.Forms.Label labelSubnetConfig;
        private System.Windows.Forms.Label labelGatewayConfig;
        private DsiIPConfigControl ipConfigurationControlNodeAddress;
        private DsiIPConfigControl ipConfigurationControlSubnetMask;
        private DsiIPConfigControl ipConfigurationControlGatewayConfig;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBoxWarning;
        private System.Windows.Forms.GroupBox groupBoxIP;
        private System.Windows.Forms.GroupBox groupBoxIPSettings;
        private System.Windows.Forms.RadioButton radioButtonDHCP;
        private System.Windows.Forms.RadioButton radioButtonBootP;
        private System.Windows.Forms.RadioButton radioButtonManualIP;
        private System.Windows.Forms.ErrorProvider ipAddressErrorProvider;
        private System.Windows.Forms.ErrorProvider subnetErrorProvider;
        private System.Windows.Forms.ErrorProvider gatewayErrorProvider;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    }
}
