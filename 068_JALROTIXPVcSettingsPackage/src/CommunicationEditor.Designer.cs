namespace JALROTIX.PVcSettingsPackage
{
  partial class CommunicationEditor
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

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationEditor));
      this.m_MainPanel = new System.Windows.Forms.Panel();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.m_TerminalImage = new System.Windows.Forms.PictureBox();
      this.m_ProtocolPanel = new System.Windows.Forms.Panel();
      this.m_CommTab = new System.Windows.Forms.TabControl();
      this.m_DriverTabPage = new System.Windows.Forms.TabPage();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this._SettingTitlePanel = new System.Windows.Forms.Panel();
      this._writeOptiButton = new System.Windows.Forms.Button();
      this._settingTitleLabel = new System.Windows.Forms.Label();
      this._pvcSettingGridView = new System.Windows.Forms.DataGridView();
      this._twoButtonPanel = new System.Windows.Forms.Panel();
      this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
      this._addControllerButton = new System.Windows.Forms.Button();
      this._deleteControllersButton = new System.Windows.Forms.Button();
      this._controllerGridView = new System.Windows.Forms.DataGridView();
      this._promptMessageLabel = new System.Windows.Forms.Label();
      this._controllerLabel = new System.Windows.Forms.Label();
      this._panelCheckEthernetEncap = new System.Windows.Forms.Panel();
      this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
      this._buttonEtherEncaps = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this._EncapsuCheckBox = new System.Windows.Forms.CheckBox();
      this.m_USBEthernetTabPage = new System.Windows.Forms.TabPage();
      this.m_LoadDriverConfig = new System.Windows.Forms.Button();
      this.m_ProtocolGrpBox = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.m_SerialRdoBtn = new System.Windows.Forms.RadioButton();
      this._ethernetComboBox = new System.Windows.Forms.ComboBox();
      this._serialComboBox = new System.Windows.Forms.ComboBox();
      this.m_EthernetRdoBtn = new System.Windows.Forms.RadioButton();
      this.m_MainPanel.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_TerminalImage)).BeginInit();
      this.m_ProtocolPanel.SuspendLayout();
      this.m_CommTab.SuspendLayout();
      this.m_DriverTabPage.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this._SettingTitlePanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._pvcSettingGridView)).BeginInit();
      this._twoButtonPanel.SuspendLayout();
      this.tableLayoutPanel4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._controllerGridView)).BeginInit();
      this._panelCheckEthernetEncap.SuspendLayout();
      this.tableLayoutPanel5.SuspendLayout();
      this.m_ProtocolGrpBox.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_MainPanel
      // 
      this.m_MainPanel.Controls.Add(this.tableLayoutPanel1);
      resources.ApplyResources(this.m_MainPanel, "m_MainPanel");
      this.m_MainPanel.Name = "m_MainPanel";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.m_TerminalImage, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.m_ProtocolPanel, 0, 1);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // m_TerminalImage
      // 
      resources.ApplyResources(this.m_TerminalImage, "m_TerminalImage");
      this.m_TerminalImage.Name = "m_TerminalImage";
      this.m_TerminalImage.TabStop = false;
      // 
      // m_ProtocolPanel
      // 
      this.m_ProtocolPanel.Controls.Add(this.m_CommTab);
      this.m_ProtocolPanel.Controls.Add(this.m_LoadDriverConfig);
      this.m_ProtocolPanel.Controls.Add(this.m_ProtocolGrpBox);
      resources.ApplyResources(this.m_ProtocolPanel, "m_ProtocolPanel");
      this.m_ProtocolPanel.MinimumSize = new System.Drawing.Size(151, 110);
      this.m_ProtocolPanel.Name = "m_ProtocolPanel";
      // 
      // m_CommTab
      // 
      resources.ApplyResources(this.m_CommTab, "m_CommTab");
      this.m_CommTab.Controls.Add(this.m_DriverTabPage);
      this.m_CommTab.Controls.Add(this.m_USBEthernetTabPage);
      this.m_CommTab.Name = "m_CommTab";
      this.m_CommTab.SelectedIndex = 0;
      // 
      // m_DriverTabPage
      // 
      this.m_DriverTabPage.Controls.Add(this.tableLayoutPanel2);
      resources.ApplyResources(this.m_DriverTabPage, "m_DriverTabPage");
      this.m_DriverTabPage.Name = "m_DriverTabPage";
      this.m_DriverTabPage.UseVisualStyleBackColor = true;
      this.m_DriverTabPage.Resize += new System.EventHandler(this.m_DriverTabPage_Resize);
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this._SettingTitlePanel, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this._pvcSettingGridView, 0, 3);
      this.tableLayoutPanel2.Controls.Add(this._twoButtonPanel, 0, 5);
      this.tableLayoutPanel2.Controls.Add(this._controllerGridView, 0, 6);
      this.tableLayoutPanel2.Controls.Add(this._promptMessageLabel, 0, 2);
      this.tableLayoutPanel2.Controls.Add(this._controllerLabel, 0, 4);
      this.tableLayoutPanel2.Controls.Add(this._panelCheckEthernetEncap, 0, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // _SettingTitlePanel
      // 
      resources.ApplyResources(this._SettingTitlePanel, "_SettingTitlePanel");
      this._SettingTitlePanel.Controls.Add(this._writeOptiButton);
      this._SettingTitlePanel.Controls.Add(this._settingTitleLabel);
      this._SettingTitlePanel.Name = "_SettingTitlePanel";
      // 
      // _writeOptiButton
      // 
      resources.ApplyResources(this._writeOptiButton, "_writeOptiButton");
      this._writeOptiButton.Name = "_writeOptiButton";
      this._writeOptiButton.UseVisualStyleBackColor = true;
      this._writeOptiButton.Click += new System.EventHandler(this._writeOptiButton_Click);
      // 
      // _settingTitleLabel
      // 
      resources.ApplyResources(this._settingTitleLabel, "_settingTitleLabel");
      this._settingTitleLabel.Name = "_settingTitleLabel";
      // 
      // _pvcSettingGridView
      // 
      resources.ApplyResources(this._pvcSettingGridView, "_pvcSettingGridView");
      this._pvcSettingGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this._pvcSettingGridView.Name = "_pvcSettingGridView";
      this._pvcSettingGridView.RowTemplate.Height = 24;
      this._pvcSettingGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._pvcSettingGridView_CellValueChanged);
      this._pvcSettingGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this._pvcSettingGridView_CellValidating);
      // 
      // _twoButtonPanel
      // 
      resources.ApplyResources(this._twoButtonPanel, "_twoButtonPanel");
      this._twoButtonPanel.Controls.Add(this.tableLayoutPanel4);
      this._twoButtonPanel.Name = "_twoButtonPanel";
      // 
      // tableLayoutPanel4
      // 
      resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
      this.tableLayoutPanel4.Controls.Add(this._addControllerButton, 0, 0);
      this.tableLayoutPanel4.Controls.Add(this._deleteControllersButton, 1, 0);
      this.tableLayoutPanel4.Name = "tableLayoutPanel4";
      // 
      // _addControllerButton
      // 
      resources.ApplyResources(this._addControllerButton, "_addControllerButton");
      this._addControllerButton.Name = "_addControllerButton";
      this._addControllerButton.UseVisualStyleBackColor = true;
      this._addControllerButton.Click += new System.EventHandler(this._addControllerButton_Click);
      // 
      // _deleteControllersButton
      // 
      resources.ApplyResources(this._deleteControllersButton, "_deleteControllersButton");
      this._deleteControllersButton.Name = "_deleteControllersButton";
      this._deleteControllersButton.UseVisualStyleBackColor = true;
      this._deleteControllersButton.Click += new System.EventHandler(this._deleteControllersButton_Click);
      // 
      // _controllerGridView
      // 
      resources.ApplyResources(this._controllerGridView, "_controllerGridView");
      this._controllerGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this._controllerGridView.Name = "_controllerGridView";
      this._controllerGridView.RowTemplate.Height = 24;
      this._controllerGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._controllerGridView_CellValueChanged);
      this._controllerGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this._controllerGridView_CellValidating);
      // 
      // _promptMessageLabel
      // 
      resources.ApplyResources(this._promptMessageLabel, "_promptMessageLabel");
      this._promptMessageLabel.Name = "_promptMessageLabel";
      // 
      // _controllerLabel
      // 
      resources.ApplyResources(this._controllerLabel, "_controllerLabel");
      this._controllerLabel.Name = "_controllerLabel";
      // 
      // _panelCheckEthernetEncap
      // 
      resources.ApplyResources(this._panelCheckEthernetEncap, "_panelCheckEthernetEncap");
      this._panelCheckEthernetEncap.Controls.Add(this.tableLayoutPanel5);
      this._panelCheckEthernetEncap.Name = "_panelCheckEthernetEncap";
      // 
      // tableLayoutPanel5
      // 
      resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
      this.tableLayoutPanel5.Controls.Add(this._buttonEtherEncaps, 2, 0);
      this.tableLayoutPanel5.Controls.Add(this.label1, 0, 0);
      this.tableLayoutPanel5.Controls.Add(this._EncapsuCheckBox, 1, 0);
      this.tableLayoutPanel5.Name = "tableLayoutPanel5";
      // 
      // _buttonEtherEncaps
      // 
      resources.ApplyResources(this._buttonEtherEncaps, "_buttonEtherEncaps");
      this._buttonEtherEncaps.Name = "_buttonEtherEncaps";
      this._buttonEtherEncaps.UseVisualStyleBackColor = true;
      this._buttonEtherEncaps.Click += new System.EventHandler(this._buttonEtherEncaps_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // _EncapsuCheckBox
      // 
      resources.ApplyResources(this._EncapsuCheckBox, "_EncapsuCheckBox");
      this._EncapsuCheckBox.Name = "_EncapsuCheckBox";
      this._EncapsuCheckBox.UseVisualStyleBackColor = true;
      this._EncapsuCheckBox.CheckedChanged += new System.EventHandler(this._EncapsuCheckBox_CheckedChanged);
      // 
      // m_USBEthernetTabPage
      // 
      resources.ApplyResources(this.m_USBEthernetTabPage, "m_USBEthernetTabPage");
      this.m_USBEthernetTabPage.Name = "m_USBEthernetTabPage";
      this.m_USBEthernetTabPage.UseVisualStyleBackColor = true;
      this.m_USBEthernetTabPage.Resize += new System.EventHandler(this.m_USBEthernetTabPage_Resize);
      // 
      // m_LoadDriverConfig
      // 
      resources.ApplyResources(this.m_LoadDriverConfig, "m_LoadDriverConfig");
      this.m_LoadDriverConfig.Name = "m_LoadDriverConfig";
      this.m_LoadDriverConfig.UseVisualStyleBackColor = true;
      this.m_LoadDriverConfig.Click += new System.EventHandler(this.m_LoadDriverConfig_Click);
      // 
      // m_ProtocolGrpBox
      // 
      resources.ApplyResources(this.m_ProtocolGrpBox, "m_ProtocolGrpBox");
      this.m_ProtocolGrpBox.Controls.Add(this.tableLayoutPanel3);
      this.m_ProtocolGrpBox.Name = "m_ProtocolGrpBox";
      this.m_ProtocolGrpBox.TabStop = false;
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.m_SerialRdoBtn, 0, 0);
      this.tableLayoutPanel3.Controls.Add(this._ethernetComboBox, 1, 1);
      this.tableLayoutPanel3.Controls.Add(this._serialComboBox, 1, 0);
      this.tableLayoutPanel3.Controls.Add(this.m_EthernetRdoBtn, 0, 1);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // m_SerialRdoBtn
      // 
      resources.ApplyResources(this.m_SerialRdoBtn, "m_SerialRdoBtn");
      this.m_SerialRdoBtn.Checked = true;
      this.m_SerialRdoBtn.Name = "m_SerialRdoBtn";
      this.m_SerialRdoBtn.TabStop = true;
      this.m_SerialRdoBtn.UseVisualStyleBackColor = true;
      this.m_SerialRdoBtn.CheckedChanged += new System.EventHandler(this.m_SerialRdoBtn_CheckedChanged);
      // 
      // _ethernetComboBox
      // 
      resources.ApplyResources(this._ethernetComboBox, "_ethernetComboBox");
      this._ethernetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._ethernetComboBox.FormattingEnabled = true;
      this._ethernetComboBox.Name = "_ethernetComboBox";
      this._ethernetComboBox.SelectedIndexChanged += new System.EventHandler(this._ethernetComboBox_SelectedIndexChanged);
      // 
      // _serialComboBox
      // 
      resources.ApplyResources(this._serialComboBox, "_serialComboBox");
      this._serialComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._serialComboBox.FormattingEnabled = true;
      this._serialComboBox.Name = "_serialComboBox";
      this._serialComboBox.SelectedIndexChanged += new System.EventHandler(this._serialComboBox_SelectedIndexChanged);
      // 
      // m_EthernetRdoBtn
      // 
      resources.ApplyResources(this.m_EthernetRdoBtn, "m_EthernetRdoBtn");
      this.m_EthernetRdoBtn.Name = "m_EthernetRdoBtn";
      this.m_EthernetRdoBtn.UseVisualStyleBackColor = true;
      this.m_EthernetRdoBtn.CheckedChanged += new System.EventHandler(this.m_EthernetRdoBtn_CheckedChanged);
      // 
      // CommunicationEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.m_MainPanel);
      this.MinimumSize = new System.Drawing.Size(900, 645);
      this.Name = "CommunicationEditor";
      this.m_MainPanel.ResumeLayout(false);
      this.m_MainPanel.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_TerminalImage)).EndInit();
      this.m_ProtocolPanel.ResumeLayout(false);
      this.m_CommTab.ResumeLayout(false);
      this.m_DriverTabPage.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this._SettingTitlePanel.ResumeLayout(false);
      this._SettingTitlePanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._pvcSettingGridView)).EndInit();
      this._twoButtonPanel.ResumeLayout(false);
      this.tableLayoutPanel4.ResumeLayout(false);
      this.tableLayoutPanel4.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._controllerGridView)).EndInit();
      this._panelCheckEthernetEncap.ResumeLayout(false);
      this.tableLayoutPanel5.ResumeLayout(false);
      this.tableLayoutPanel5.PerformLayout();
      this.m_ProtocolGrpBox.ResumeLayout(false);
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Panel m_MainPanel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel m_ProtocolPanel;
    private System.Windows.Forms.TabControl m_CommTab;
    private System.Windows.Forms.TabPage m_DriverTabPage;
    private System.Windows.Forms.TabPage m_USBEthernetTabPage;
    private System.Windows.Forms.Button m_LoadDriverConfig;
    private System.Windows.Forms.GroupBox m_ProtocolGrpBox;
    private System.Windows.Forms.ComboBox _ethernetComboBox;
    private System.Windows.Forms.ComboBox _serialComboBox;
    private System.Windows.Forms.RadioButton m_EthernetRdoBtn;
    private System.Windows.Forms.RadioButton m_SerialRdoBtn;
    private System.Windows.Forms.PictureBox m_TerminalImage;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.Panel _SettingTitlePanel;
    private System.Windows.Forms.Button _writeOptiButton;
    private System.Windows.Forms.Label _settingTitleLabel;
    private System.Windows.Forms.DataGridView _pvcSettingGridView;
    private System.Windows.Forms.Label _promptMessageLabel;
    private System.Windows.Forms.Label _controllerLabel;
    private System.Windows.Forms.Panel _twoButtonPanel;
    private System.Windows.Forms.Button _addControllerButton;
    private System.Windows.Forms.Button _deleteControllersButton;
    private System.Windows.Forms.DataGridView _controllerGridView;
    private System.Windows.Forms.Panel _panelCheckEthernetEncap;
    private System.Windows.Forms.CheckBox _EncapsuCheckBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button _buttonEtherEncaps;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
  }
}
