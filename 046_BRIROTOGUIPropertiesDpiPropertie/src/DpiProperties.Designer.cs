using System;
using System.Drawing;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.GUI.Correlation;
using BRIROTO.GUI.DeviceDetails.DpiDeviceDetails;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.GUI.Properties.DpiProperties.CommEditControls;
using BRIROTO.GUI.Properties.DpiProperties.ImportExport;
using BRIROTO.GUI.Properties.DpiProperties.Properties;
using BRIROTO.GUI.Time.DpiTime;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.DataModel.UseComm;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    partial class DpiProperties
    {
        private EventHandler<DpiPortsChanged> m_portsChangedEventForCurrentDeviceRootNode;
        #region IBaseUserControl
        protected ModulePort m_currentModulePort;
        protected DpiPort m_dpiPort;
        private IDpiConfigurationControl m_configControl;
        private Size m_preferredSize;
        private ThreadInvoker m_mainInvoker;
        #endregion
        private IDpiNvsCommandValue m_nvsWrite;
        private IDpiTime m_time;

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private BRIROTO.GUI.Properties.DpiProperties.CommEditControls.EthernetIPEditControl EthernetEdit;
        private BRIROTO.GUI.DeviceDetails.DpiDeviceDetails.DpiDeviceDetails GUIDeviceDetails;
        private BRIROTO.GUI.Properties.DpiProperties.CommEditControls.SingleByteAddressEditControl SBAddress;
        private System.Windows.Forms.ToolTip toolTip;
	    private System.Drawing.Printing.PrintDocument printDocument2;
	    private System.Windows.Forms.PrintDialog printDialog1;
        private System.Windows.Forms.FlowLayoutPanel ButtonPanel;
        private System.Windows.Forms.Button CreateDatabaseButton;
		private System.Windows.Forms.Button ResetToDefaultsButton;
        private System.Windows.Forms.Button PrintButton;
		private System.Windows.Forms.TabControl TabControlDeviceProperties;
        private System.Windows.Forms.TabPage TabPageSetup;
        private System.Windows.Forms.TabPage TabPageCommunications;
        private System.Windows.Forms.TabPage TabPageDetails;
        private System.Windows.Forms.TabPage TabPageTime;
        private System.Windows.Forms.Button NVSButton;
        private Image_PortLocked image_PortLocked1;
        private System.Windows.Forms.TabPage TabPageCopyCat;
        private HimCopyCatControl himCopyCatControl1;
        private System.Windows.Forms.Panel padPanel;
        private System.Windows.Forms.TabPage TabPageDbInfo;
        private System.Windows.Forms.TreeView TreeView_DbInfo;
        private System.Windows.Forms.TabPage TabPageImportExport;
        private ImportExportCtrl importExportCtrl;

        private void InitializeComponent()
        {
	        this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiProperties));
            this.ButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.image_PortLocked1 = new BRIROTO.GUI.InfoControls.DpiInfoControls.Image_PortLocked();
            this.CreateDatabaseButton = new System.Windows.Forms.Button();
            this.ResetToDefaultsButton = new System.Windows.Forms.Button();
            this.NVSButton = new System.Windows.Forms.Button();
            this.PrintButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.printDocument2 = new System.Drawing.Printing.PrintDocument();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.TabControlDeviceProperties = new System.Windows.Forms.TabControl();
            this.TabPageSetup = new System.Windows.Forms.TabPage();
            this.TabPageCommunications = new System.Windows.Forms.TabPage();
            this.TabPageDetails = new System.Windows.Forms.TabPage();
            this.GUIDeviceDetails = new BRIROTO.GUI.DeviceDetails.DpiDeviceDetails.DpiDeviceDetails();
            this.TabPageTime = new System.Windows.Forms.TabPage();
            this.TabPageCopyCat = new System.Windows.Forms.TabPage();
            this.himCopyCatControl1 = new BRIROTO.GUI.Properties.DpiProperties.HimCopyCatControl();
            this.TabPageImportExport = new System.Windows.Forms.TabPage();
            this.TabPageDbInfo = new System.Windows.Forms.TabPage();
            this.TreeView_DbInfo = new System.Windows.Forms.TreeView();
            this.padPanel = new System.Windows.Forms.Panel();
            this.importExportCtrl = new BRIROTO.GUI.Properties.DpiProperties.ImportExport.ImportExportCtrl();
            this.ButtonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).BeginInit();
            this.TabControlDeviceProperties.SuspendLayout();
            this.TabPageDetails.SuspendLayout();
            this.TabPageCopyCat.SuspendLayout();
            this.TabPageImportExport.SuspendLayout();
            this.TabPageDbInfo.SuspendLayout();
            this.padPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonPanel
            // 
            resources.ApplyResources(this.ButtonPanel, "ButtonPanel");
            this.ButtonPanel.Controls.Add(this.image_PortLocked1);
            this.ButtonPanel.Controls.Add(this.CreateDatabaseButton);
            this.ButtonPanel.Controls.Add(this.ResetToDefaultsButton);
            this.ButtonPanel.Controls.Add(this.NVSButton);
            this.ButtonPanel.Controls.Add(this.PrintButton);
            this.ButtonPanel.Name = "ButtonPanel";
            // 
            // image_PortLocked1
            // 
            this.image_PortLocked1.BackColor = System.Drawing.Color.Transparent;
            this.image_PortLocked1.DeviceRootNode = null;
            resources.ApplyResources(this.image_PortLocked1, "image_PortLocked1");
            this.image_PortLocked1.Name = "image_PortLocked1";
            this.image_PortLocked1.TabStop = false;
            // 
            // CreateDatabaseButton
            // 
            resources.ApplyResources(this.CreateDatabaseButton, "CreateDatabaseButton");
            this.CreateDatabaseButton.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.CreateDatabase;
            this.CreateDatabaseButton.Name = "CreateDatabaseButton";
            this.toolTip.SetToolTip(this.CreateDatabaseButton, resources.GetString("CreateDatabaseButton.ToolTip"));
            this.CreateDatabaseButton.UseVisualStyleBackColor = true;
            this.CreateDatabaseButton.Click += new System.EventHandler(this.CreateDatabaseButton_Click);
            // 
            // ResetToDefaultsButton
            // 
            resources.ApplyResources(this.ResetToDefaultsButton, "ResetToDefaultsButton");
            this.ResetToDefaultsButton.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.ResetToDefaults;
            this.ResetToDefaultsButton.Name = "ResetToDefaultsButton";
            this.ResetToDefaultsButton.UseVisualStyleBackColor = true;
            this.ResetToDefaultsButton.Click += new System.EventHandler(this.ResetToDefaultsButton_Click);
            this.toolTip.SetToolTip(this.ResetToDefaultsButton, resources.GetString("ResetToDefaultsButton.ToolTip"));
            // 
            // NVSButton
            // 
            resources.ApplyResources(this.NVSButton, "NVSButton");
            this.NVSButton.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.NVS;
            this.NVSButton.Name = "NVSButton";
            this.NVSButton.UseVisualStyleBackColor = true;
            this.NVSButton.Click += new System.EventHandler(this.NVSButton_Click);
            this.toolTip.SetToolTip(this.NVSButton, resources.GetString("NVSButton.ToolTip"));
            // 
            // PrintButton
            // 
            resources.ApplyResources(this.PrintButton, "PrintButton");
            this.PrintButton.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.prntr;
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.UseVisualStyleBackColor = true;
            this.PrintButton.Click += new System.EventHandler(this.PrintButton_Click);
            this.toolTip.SetToolTip(this.PrintButton, resources.GetString("PrintButton.ToolTip"));
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 1000;
            this.toolTip.ReshowDelay = 500;
            this.toolTip.ShowAlways = true;
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // TabControlDeviceProperties
            // 
            this.TabControlDeviceProperties.Controls.Add(this.TabPageSetup);
            this.TabControlDeviceProperties.Controls.Add(this.TabPageCommunications);
            this.TabControlDeviceProperties.Controls.Add(this.TabPageDetails);
            this.TabControlDeviceProperties.Controls.Add(this.TabPageTime);
            this.TabControlDeviceProperties.Controls.Add(this.TabPageCopyCat);
            this.TabControlDeviceProperties.Controls.Add(this.TabPageImportExport);
            this.TabControlDeviceProperties.Controls.Add(this.TabPageDbInfo);
            resources.ApplyResources(this.TabControlDeviceProperties, "TabControlDeviceProperties");
            this.TabControlDeviceProperties.Name = "TabControlDeviceProperties";
            this.TabControlDeviceProperties.SelectedIndex = 0;
            this.TabControlDeviceProperties.Selected += new System.Windows.Forms.TabControlEventHandler(this.TabControlDeviceProperties_Selected);
            // 
            // TabPageSetup
            // 
            resources.ApplyResources(this.TabPageSetup, "TabPageSetup");
            this.TabPageSetup.Name = "TabPageSetup";
            this.TabPageSetup.UseVisualStyleBackColor = true;
            this.TabPageSetup.Click += new System.EventHandler(this.er);
            // 
            // TabPageCommunications
            // 
            resources.ApplyResources(this.TabPageCommunications, "TabPageCommunications");
            this.TabPageCommunications.Name = "TabPageCommunications";
            this.TabPageCommunications.UseVisualStyleBackColor = true;
            // 
            // TabPageDetails
            // 
            this.TabPageDetails.Controls.Add(this.GUIDeviceDetails);
            resources.ApplyResources(this.TabPageDetails, "TabPageDetails");
            this.TabPageDetails.Name = "TabPageDetails";
            this.TabPageDetails.UseVisualStyleBackColor = true;
            // 
            // GUIDeviceDetails
            // 
            this.GUIDeviceDetails.BackColor = System.Drawing.Color.Transparent;
            this.GUIDeviceDetails.DisplayCaption = "Need to Set Caption Title";
            resources.ApplyResources(this.GUIDeviceDetails, "GUIDeviceDetails");
            this.GUIDeviceDetails.Name = "GUIDeviceDetails";
            this.GUIDeviceDetails.UDCHost = null;
            // 
            // TabPageTime
            // 
            resources.ApplyResources(this.TabPageTime, "TabPageTime");
            this.TabPageTime.Name = "TabPageTime";
            this.TabPageTime.UseVisualStyleBackColor = true;
            // 
            // TabPageCopyCat
            // 
            this.TabPageCopyCat.Controls.Add(this.himCopyCatControl1);
            resources.ApplyResources(this.TabPageCopyCat, "TabPageCopyCat");
            this.TabPageCopyCat.Name = "TabPageCopyCat";
            this.TabPageCopyCat.UseVisualStyleBackColor = true;
            // 
            // himCopyCatControl1
            // 
            resources.ApplyResources(this.himCopyCatControl1, "himCopyCatControl1");
            this.himCopyCatControl1.Name = "himCopyCatControl1";
            // 
            // TabPageImportExport
            // 
            this.TabPageImportExport.Controls.Add(this.importExportCtrl);
            resources.ApplyResources(this.TabPageImportExport, "TabPageImportExport");
            this.TabPageImportExport.Name = "TabPageImportExport";
            this.TabPageImportExport.UseVisualStyleBackColor = true;
            // 
            // TabPageDbInfo
            // 
            this.TabPageDbInfo.Controls.Add(this.TreeView_DbInfo);
            resources.ApplyResources(this.TabPageDbInfo, "TabPageDbInfo");
            this.TabPageDbInfo.Name = "TabPageDbInfo";
            this.TabPageDbInfo.UseVisualStyleBackColor = true;
            // 
            // TreeView_DbInfo
            // 
            resources.ApplyResources(this.TreeView_DbInfo, "TreeView_DbInfo");
            this.TreeView_DbInfo.Name = "TreeView_DbInfo";
            // 
            // padPanel
            // 
            this.padPanel.Controls.Add(this.TabControlDeviceProperties);
            resources.ApplyResources(this.padPanel, "padPanel");
            this.padPanel.Name = "padPanel";
            // 
            // importExportCtrl
            // 
            resources.ApplyResources(this.importExportCtrl, "importExportCtrl");
            this.importExportCtrl.Name = "importExportCtrl";
            // 
            // DpiProperties
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.padPanel);
            this.Name = "DpiProperties";
            this.ButtonPanel.ResumeLayout(false);
            this.ButtonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).EndInit();
            this.TabControlDeviceProperties.ResumeLayout(false);
            this.TabPageDetails.ResumeLayout(false);
            this.TabPageCopyCat.ResumeLayout(false);
            this.TabPageImportExport.ResumeLayout(false);
            this.TabPageImportExport.PerformLayout();
            this.TabPageDbInfo.ResumeLayout(false);
            this.padPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
