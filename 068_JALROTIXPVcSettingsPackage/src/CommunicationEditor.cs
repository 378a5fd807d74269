/*
 * Edits the communication configuration held as one JSON string in
 * CommsConfigWriter.CurCommsconfig: the user picks a serial or Ethernet driver, and the editor
 * rebuilds two grids from property descriptors. The channel grid always has one row, and the
 * controller grid has one row per device in the JSON. InitializeEditor must run first, because it
 * creates the parsers and loads the runtime config that every later handler reads. Cell edits are
 * written back into the JSON path by path, and formatting events enable or disable dependent cells
 * and add or remove JSON nodes to match. The _is...DummyClick flags stop change handlers from
 * acting on programmatic updates, validation handlers check ranges and cross-grid addresses, and
 * GetCommDataSets exports both grids as report tables.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.VisualStudio.Shell;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.PVcSettingsPackage.Communication.CommXmlParser;
using JALROTIX.PVcSettingsPackage.Communication;
using JALROTIX.PVcPrjOrgPackage.Interfaces;

namespace JALROTIX.PVcSettingsPackage
{
  public partial class CommunicationEditor : UserControl
  {
    /// <summary>
    /// Semicolon-separated paths handed to CommsConfigReader.GetJTokenByPathNoJArray; each segment
    /// is one nesting level under the JSON root, so the Serial and encapsulation paths name
    /// children of the same Channel object.
    /// </summary>
    private const string CHANNEL_PATH = "Project;ChannelList;Channel";
    private const string SERIAL_PATH = "Project;ChannelList;Channel;Serial";
    private const string ENETENCAPS_PATH = "Project;ChannelList;Channel;EthernetEncapsulation";
    private const string UENETENCAPS_PATH = "Project;ChannelList;Channel;UnsolicitedEthernetEncapsulation";
    /// <summary>
    /// Bare property names used under the Channel object and, for EthernetEncapsulation, under each
    /// Device object, when the encapsulation checkbox adds or removes those nodes.
    /// </summary>
    private const string ENETENCAPS = "EthernetEncapsulation";
    private const string UENETENCAPS = "UnsolicitedEthernetEncapsulation";
    /// <summary>
    /// JSON text of the same single-property object that the encapsulation handler builds inline
    /// for the channel when it adds EthernetEncapsulation.
    /// </summary>
    private const string SAVE_NETWORKADAPTER_DEFAULT = "{\"NetworkAdapter\":\"Default\"}";

    /// <summary>
    /// Rebuilt for the current protocol on every ProtocolChanged call, so it is null until the
    /// first protocol is applied; grid building, visibility and validation all read its flags and
    /// descriptor lists.
    /// </summary>
    private SchemaParser _schemaParser;
    /// <summary>
    /// Assigned only by SetCurProtocolByDriverKey; the formatting rules and the radio-button switch
    /// in UpdateUIAccordingCommsConfig branch on it.
    /// </summary>
    private EnumCommProtocol _curProtocol;
    /// <summary>
    /// Connection text of the driver whose key matched last; tests use Contains with the Serial or
    /// Ethernet name, so the text only needs to include that word.
    /// </summary>
    private string _curChoice = string.Empty;
    /// <summary>
    /// Hosted on the USB tab, filled in the constructor and initialized again from
    /// InitializeEditor.
    /// </summary>
    private USBEthernetSettingEditor m_USBEthernetEditor = null;
    private DriverInfoExtractor _driverInfoExtractor;
    private ServermainParser _servermainParser;
    /// <summary>
    /// True only when the encapsulation checkbox is checked and the schema reports IsEencaps;
    /// PopulateCustomProperties reads it to decide whether the EthernetEncapsulation group becomes
    /// device columns, so it must be set before the grids are rebuilt.
    /// </summary>
    private bool _isEtheEncapVisibleInControView = false;
    // a flag to capture the dummy click and change
    private bool _isEECheckboxDummyClick = false;
    /// <summary>
    /// Each flag is set just before code changes its control, so that control's changed handler
    /// skips its own protocol rebuild; ResetClickFlag clears all five once the programmatic update
    /// is done.
    /// </summary>
    private bool _isSerialComboxDummyClick = false;
    private bool _isEthernetComboxDummyClick = false;
    private bool _isSerialRdoBtnDummyClick = false;
    private bool _isEthernetRdoBtnDummyClick = false;

    /// <summary>
    /// Set when a Protocol or FlowControl combo cell commits; the next CellFormatting pass then
    /// restyles every cell of that row instead of one cell, and clears the flag.
    /// </summary>
    private int _settingDirtyRow = 0;
    private bool _settingDirtyUpdate = false;

    /// <summary>
    /// Same mechanism as the setting pair, for ModelInfo or Database combo cells in the controller
    /// grid.
    /// </summary>
    private int _controllerDirtyRow = 0;
    private bool _controllerDirtyUpdate = false;

    /// <summary>
    /// InitializeComponent must run first so the grids and tab pages exist before they are
    /// configured. The USB editor gets the same service reference and fills its tab, grid events
    /// that the designer does not wire are attached, and then the organizer's close and save events
    /// are subscribed. No protocol or grid content is set up here; InitializeEditor does that.
    /// </summary>
    public CommunicationEditor(ref ApplicationConfigService appConfigService)
    {
      InitializeComponent();

      // Row heights stay fixed; the channel grid holds a single row and the controller grid one
      // row per device.
      _pvcSettingGridView.AllowUserToResizeRows = false;
      _controllerGridView.AllowUserToResizeRows = false;

      m_USBEthernetEditor = new USBEthernetSettingEditor(ref appConfigService);
      m_USBEthernetEditor.Dock = DockStyle.Fill;
      m_USBEthernetTabPage.Controls.Add(m_USBEthernetEditor);

      HandleDataGridViewEvents();

      // When no organizer service is registered, no events are subscribed and pending grid edits
      // are simply not cleaned up on close or save.
      IPVcPrjOrgService service = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

      if (null != service)
      {
        EventHandler<System.EventArgs> applicationClosedHandler = new EventHandler<System.EventArgs>(OnApplicationClosed);
        EventHandler<System.EventArgs> applicationSavedHandler = new EventHandler<System.EventArgs>(OnApplicationSaved);

        service.SubscribePVcProjectOrganizerEvent<System.EventArgs>(PVcProjectOrganizerEventType.ApplicationClosed, applicationClosedHandler);
        service.SubscribePVcProjectOrganizerEvent<System.EventArgs>(PVcProjectOrganizerEventType.ApplicationSaved, applicationSavedHandler);
      }
    }

    /// <summary>
    /// When application is closing the data grids should clear all changes not confirmed.
    /// </summary>
    /// <param name="sender"> Object that trigger the application closing event.</param>
    /// <param name="args"> Arguments passed with the Application closed event</param>
    private void OnApplicationClosed(object sender, EventArgs args)
    {
      // When application is closing any pending edit on grid data should be discarded
      // Information has changed should set at first 
      this.CleanupDirtyGridData();
    }

    /// <summary>
    /// When application is saving the data grids should be updated and clear all changes on grid still not confirmed.
    /// </summary>
    /// <param name="sender"> Object that trigger the application saved event.</param>
    /// <param name="args"> Arguments passed with the Application saved event</param>
    private void OnApplicationSaved(object sender, EventArgs args)
    {
      // When application is saving configuration any pending edit on grid data should be saved
      // Information has changed should set at first 
      this.CleanupDirtyGridData();
    }

    /// <summary>
    /// When a edit over the grid is on progress and has not been confirmed the data grid should be updated.
    /// </summary>
    private void CleanupDirtyGridData()
    {
      // CancelEdit reverts the uncommitted text in the current cell and EndEdit then leaves edit
      // mode, so a half-typed value never reaches CellValueChanged or the JSON; both the close and
      // the save handler take this same discarding path.
      if (_pvcSettingGridView.IsCurrentCellDirty)
      {
        _pvcSettingGridView.CancelEdit();
        _pvcSettingGridView.EndEdit(); // So it is not in dirty mode anymore
      }

      if (_controllerGridView.IsCurrentCellDirty)
      {
        _controllerGridView.CancelEdit();
        _controllerGridView.EndEdit(); // So it is not in dirty mode anymore
      }
    }

    /// <summary>
    /// set visibility of panel for check Ethernet encapsulation
    /// </summary>
    private void SetVisibilityOfPanelCheckEthernetEncap()
    {
      // The panel appears when the schema supports either encapsulation kind. The settings button
      // needs the checkbox checked plus IsUeencaps, and the device-column flag needs the checkbox
      // checked plus IsEencaps. Reads _schemaParser, so it may only run after ProtocolChanged has
      // built one.
      this._panelCheckEthernetEncap.Visible = _schemaParser.IsEencaps || _schemaParser.IsUeencaps;
      this._buttonEtherEncaps.Visible = _EncapsuCheckBox.Checked && _schemaParser.IsUeencaps;
      this._isEtheEncapVisibleInControView = _EncapsuCheckBox.Checked && _schemaParser.IsEencaps;
    }

    /// <summary>
    /// Formatting, data-error and dirty-state events are attached in code for both grids; the
    /// designer only wires value-changed and validating events.
    /// </summary>
    private void HandleDataGridViewEvents()
    {
      _pvcSettingGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(_pvcSettingGridView_CellFormatting);

      _controllerGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(_controllerGridView_CellFormatting);
      _controllerGridView.DataError += new DataGridViewDataErrorEventHandler(_controllerGridView_DataError);

      _pvcSettingGridView.DataError += new DataGridViewDataErrorEventHandler(_pvcSettingGridView_DataError);

      _pvcSettingGridView.CurrentCellDirtyStateChanged += new EventHandler(_pvcSettingGridView_CurrentCellDirtyStateChanged);
      _controllerGridView.CurrentCellDirtyStateChanged += new EventHandler(_controllerGridView_CurrentCellDirtyStateChanged);
    }

    /// <summary>
    /// Forwards to the hosted USB editor so callers can refresh that tab without reaching into it.
    /// </summary>
    public void UpdateUSBEthernetSettingUI()
    {
      this.m_USBEthernetEditor.UpdateUI();
    }

    /// <summary>
    /// Runs only when the organizer service exists. Order matters: the platform image and USB tab
    /// come first, then both parsers process their sources, then the driver lists feed the two
    /// combo boxes, and last the runtime config is applied. The dummy flags set before each
    /// DataSource and SelectedIndex assignment keep the combo handlers from rebuilding a default
    /// config while the lists load. If the runtime config cannot be read, the grids stay unbuilt
    /// and only the flags are cleared.
    /// </summary>
    public void InitializeEditor()
    {
      IPVcPrjOrgService service = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

      if (null != service)
      {
        ApplicationInfo appInfo;
        service.GetCurrentApplicationInfo(out appInfo);

        // Make sure that it is the right image
        var platform = appInfo.PlatformInfo.PlatformType;
        m_TerminalImage.Image = appInfo.PlatformInfo.PlatformImageLarge;
        // The tab is labelled USB alone, or USB plus the localized Ethernet word when the platform
        // supports Ethernet.
        m_USBEthernetTabPage.Text =
          appInfo.PlatformInfo.SupportsEthernet ? "USB/" + PVcSettingsPkgStrRes.Ethernet : "USB";
        m_USBEthernetEditor.InitializeEditor();

        // Supplies the serial, device, write-optimization and encapsulation descriptors that are
        // later merged into the grids; it must be processed before any ProtocolChanged call.
        this._servermainParser = new ServermainParser();
        _servermainParser.Process();

        // Provides the serial and Ethernet driver lists whose Key values are matched against the
        // driver key stored in the config.
        _driverInfoExtractor = new DriverInfoExtractor();
        _driverInfoExtractor.Process();

        // Set before DataSource because binding a list can itself raise SelectedIndexChanged.
        _isSerialComboxDummyClick = true;
        _serialComboBox.DataSource = _driverInfoExtractor.DriversSerial;
        _serialComboBox.DisplayMember = "Text";
        _serialComboBox.ValueMember = "Key";
        _serialComboBox.SelectedIndex = 0;

        _isEthernetComboxDummyClick = true;
        _ethernetComboBox.DataSource = _driverInfoExtractor.DriversEthernet;
        _ethernetComboBox.DisplayMember = "Text";
        _ethernetComboBox.ValueMember = "Key";
        _ethernetComboBox.SelectedIndex = 0;

        // Selecting index 0 above did not build any grid, so the stored config decides the
        // starting protocol and selection.
        GetSettingConfigFromRuntime();
        ResetClickFlag();
      }
    }

    /// <summary>
    /// The UI is only refreshed when the reader reports a successful load; otherwise the editor
    /// keeps whatever it showed before.
    /// </summary>
    private void GetSettingConfigFromRuntime()
    {
      // Get communication settings from Runtime.prj
      if (CommsConfigReader.GetCommsConfigFromRuntime() == true)
      {
        UpdateUIAccordingCommsConfigReader();
      }
    }

    /// <summary>
    /// Load last saved communication config.
    /// </summary>
    private void LoadLastSavedCommsConfig()
    {
      // Same pattern as the runtime load, but from the last saved config; it is reached only after
      // the user confirms the load button's warning.
      if (CommsConfigReader.LoadLastSavedCommsConfig() == true)
      {
        this.UpdateUIAccordingCommsConfigReader();
      }
    }

    /// <summary>
    /// Update UI according Communication settings in runtime. 
    /// </summary>
    private void UpdateUIAccordingCommsConfigReader()
    {
      // Clearing IsConfigDirtyChanged after the refresh leaves a freshly loaded config marked
      // unchanged.
      UpdateUIAccordingCommsConfig(CommsConfigReader.CurCommsConfig);
      CommsConfigWriter.IsConfigDirtyChanged = false;
    }

    /// <summary>
    /// Update UI according Communication settings as commsConfig. 
    /// </summary>
    /// <param name="commsConfig"></param>
    private void UpdateUIAccordingCommsConfig(string commsConfig)
    {
      // An empty or null config string leaves the whole UI unchanged.
      if (!string.IsNullOrEmpty(commsConfig))
      {
        // Reads the driver-key property and strips its JSON quotes so it can be compared with the
        // driver lists' Key values.
        var driverKey = CommsConfigReader.GetValueByPropertyName("KepwareDriverKey", commsConfig);
        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref driverKey);

        // Both arguments are passed by ref: an unknown key is replaced by df1 and commsConfig by a
        // freshly initialized df1 config, so the rest of this method works with the substitute.
        SetCurProtocolByDriverKey(ref driverKey, ref commsConfig);
        SetCurChoiceByDriverKey(driverKey);

        // The radio button and combo are set programmatically with their dummy flags raised;
        // without them the handlers would call InitializeCommsConfig and replace the loaded values
        // with defaults. Protocols outside both lists leave the radio buttons and combos as they
        // were.
        switch (_curProtocol)
        {
          case EnumCommProtocol.DF1:
          case EnumCommProtocol.AB_DH485:
          case EnumCommProtocol.MODBUS:
          case EnumCommProtocol.MODBUS_ASCII:
          case EnumCommProtocol.MODBUS_UNSOLICITED:
          case EnumCommProtocol.AB_MICRO800_SERIAL:
            _isSerialRdoBtnDummyClick = true;
            this.m_SerialRdoBtn.Checked = true;
            _serialComboBox.Enabled = true;
            _ethernetComboBox.Enabled = false;
            _isSerialComboxDummyClick = true;
            _serialComboBox.SelectedValue = driverKey;
            break;
          case EnumCommProtocol.AB_ETHERNET:
          case EnumCommProtocol.CONTROLLOGIX_ETHERNET:
          case EnumCommProtocol.MODBUS_ETHERNET:
          case EnumCommProtocol.AB_MICRO800_ETHERNET:
            _isEthernetRdoBtnDummyClick = true;
            this.m_EthernetRdoBtn.Checked = true;
            _serialComboBox.Enabled = false;
            _ethernetComboBox.Enabled = true;
            _isEthernetComboxDummyClick = true;
            _ethernetComboBox.SelectedValue = driverKey;
            break;
        }

        // Stores the config, possibly replaced by the df1 default above, as the one every later
        // read and write uses.
        CommsConfigWriter.CurCommsconfig = commsConfig;

        // whether to check _EncapsuCheckBox
        if (_curChoice.Contains(EnumChannelChoice.Serial.ToString()))
        {
          _isEECheckboxDummyClick = true;
          _EncapsuCheckBox.Checked = !CommsConfigReader.SerialIsContainedInJson();
        }

        // Rebuilds parser and grids for the protocol just chosen; the flags are cleared only
        // afterwards because ProtocolChanged itself changes no guarded controls.
        ProtocolChanged();
        ResetClickFlag();
      }
    }

    /// <summary>
    /// Called at the end of every programmatic update so the next user-driven change event is
    /// handled normally again.
    /// </summary>
    private void ResetClickFlag()
    {
      _isSerialComboxDummyClick = false;
      _isEthernetComboxDummyClick = false;
      _isEECheckboxDummyClick = false;
      _isSerialRdoBtnDummyClick = false;
      _isEthernetRdoBtnDummyClick = false;
    }

    /// <summary>
    /// Tests run in order and, except for the plain modbus case, use Contains. The plain modbus key
    /// uses Equals, so for example "modbus_ethernet" fails that test, fails the ASCII and
    /// unsolicited tests, and lands on MODBUS_ETHERNET. A key that matches nothing falls back to
    /// DF1 and also rewrites both ref arguments with a new df1 config.
    /// </summary>
    private void SetCurProtocolByDriverKey(ref string driverKey, ref string commsConfig)
    {
      if (driverKey.Contains("df1"))
      {
        _curProtocol = EnumCommProtocol.DF1;
      }
      else if (driverKey.Contains("allenbradley_dh485"))
      {
        _curProtocol = EnumCommProtocol.AB_DH485;
      }
      else if (driverKey.Contains("allenbradley_ethernet"))
      {
        _curProtocol = EnumCommProtocol.AB_ETHERNET;
      }
      else if (driverKey.Contains("controllogix_ethernet"))
      {
        _curProtocol = EnumCommProtocol.CONTROLLOGIX_ETHERNET;
      }
      else if (driverKey.Equals("modbus"))
      {
        _curProtocol = EnumCommProtocol.MODBUS;
      }
      else if (driverKey.Contains("modbus_ascii"))
      {
        _curProtocol = EnumCommProtocol.MODBUS_ASCII;
      }
      else if (driverKey.Contains("modbus_unsolicited"))
      {
        _curProtocol = EnumCommProtocol.MODBUS_UNSOLICITED;
      }
      else if (driverKey.Contains("modbus_ethernet"))
      {
        _curProtocol = EnumCommProtocol.MODBUS_ETHERNET;
      }
      else if (driverKey.Contains("allenbradley_micro800_serial"))
      {
        _curProtocol = EnumCommProtocol.AB_MICRO800_SERIAL;
      }
      else if (driverKey.Contains("allenbradley_micro800_ethernet"))
      {
        _curProtocol = EnumCommProtocol.AB_MICRO800_ETHERNET;
      }
      else
      {
        // Fallback path: the caller's driverKey and commsConfig are both overwritten, and
        // CommsConfigWriter.CurCommsconfig now holds the df1 defaults.
        _curProtocol = EnumCommProtocol.DF1; // set to the first one
        driverKey = @"df1";// set driverKey to the first one
        CommsConfigWriter.InitializeCommsConfig(driverKey);
        commsConfig = CommsConfigWriter.CurCommsconfig;
      }
    }

    /// <summary>
    /// Scans both driver lists without stopping, so the last match wins; the serial list is scanned
    /// second, and its Connection text takes precedence for a key present in both. A key found in
    /// neither list leaves _curChoice unchanged.
    /// </summary>
    private void SetCurChoiceByDriverKey(string driverKey)
    {
      foreach (DriverPropDesc driver in _driverInfoExtractor.DriversEthernet)
      {
        if (driverKey.Equals(driver.Key))
        {
          _curChoice = driver.Connection;
        }
      }

      foreach (DriverPropDesc driver in _driverInfoExtractor.DriversSerial)
      {
        if (driverKey.Equals(driver.Key))
        {
          _curChoice = driver.Connection;
        }
      }
    }

    #region User Interface Event Handlers
    /// <summary>
    /// Repaints the page after a resize so the docked layout redraws fully.
    /// </summary>
    private void m_DriverTabPage_Resize(object sender, EventArgs e)
    {
      m_DriverTabPage.Refresh();
    }

    private void m_USBEthernetTabPage_Resize(object sender, EventArgs e)
    {
      m_USBEthernetTabPage.Refresh();
    }

    /// <summary>
    /// Ignores selection changes made by code while the dummy flag is set; only a user pick starts
    /// a new serial configuration.
    /// </summary>
    private void _serialComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_isSerialComboxDummyClick == false)
      {
        SerialProtocolChanged();
      }
    }

    /// <summary>
    /// A user-chosen serial driver starts from a fresh default config: the checkbox is unchecked
    /// under its dummy flag, the key is read from the combo, and InitializeCommsConfig replaces
    /// CurCommsconfig, discarding earlier edits. The protocol and connection choice are then
    /// derived from the key before ProtocolChanged rebuilds the grids.
    /// </summary>
    private void SerialProtocolChanged()
    {
      // set _EncapsuCheckBox.Checked to false always
      _isEECheckboxDummyClick = true;
      _EncapsuCheckBox.Checked = false;

      var selection = _serialComboBox.SelectedValue;
      string tmpDriverKey = GetDriverKeyBySlectedValue(selection);
      CommsConfigWriter.InitializeCommsConfig(tmpDriverKey.Trim());
      string tmpCommsConfig = CommsConfigWriter.CurCommsconfig;
      SetCurProtocolByDriverKey(ref tmpDriverKey, ref tmpCommsConfig);
      SetCurChoiceByDriverKey(tmpDriverKey);
      ProtocolChanged();
      ResetClickFlag();
    }

    /// <summary>
    /// Get driver key by Selected value.
    /// </summary>
    /// <param name="selection"></param>
    /// <returns></returns>
    private string GetDriverKeyBySlectedValue(object selection)
    {
      string driverKey;
      if (selection.GetType() == typeof(DriverPropDesc))
      {
        DriverPropDesc driver = (DriverPropDesc)selection;
        driverKey = driver.Key;
      }
      else
      {
        driverKey = selection.ToString();
      }

      return driverKey;
    }

    /// <summary>
    /// Order matters: the new parser must exist and be processed before the label, button panel,
    /// prompt and grid visibility read its flags. SetVisibilityOfPanelCheckEthernetEncap must set
    /// the device-column flag before SetupGrid populates columns. Write-optimization descriptors,
    /// and for a checked IsUeencaps schema the unsolicited encapsulation descriptors, are filled
    /// from the current JSON so their dialogs show stored values.
    /// </summary>
    private void ProtocolChanged()
    {
      _schemaParser = new SchemaParser(this._curProtocol);
      this._controllerLabel.Text = this._curProtocol == EnumCommProtocol.MODBUS_UNSOLICITED ?
        PVcSettingsPkgStrRes.ControllerLabelModbusUnsolicited : PVcSettingsPkgStrRes.ControllerLabelNormal;
      _schemaParser.Process();
      // The unsolicited Modbus protocol hides the add and delete controller buttons and uses a
      // different controller label text.
      this._twoButtonPanel.Visible = this._curProtocol != EnumCommProtocol.MODBUS_UNSOLICITED;
      // When the schema has no configurable channel properties, the channel grid is hidden and the
      // prompt label is shown in its place.
      var isChannelPropsNoConfig = _schemaParser.IsChannelPropsNoConfig;
      _promptMessageLabel.Visible = isChannelPropsNoConfig;
      _pvcSettingGridView.Visible = !isChannelPropsNoConfig;

      // setup the Visibility of _panelCheckEthernetEncap
      this.SetVisibilityOfPanelCheckEthernetEncap();

      // The servermain parser's descriptor list is passed by ref, so the filled values stay in
      // that parser's field and are what the write-optimization dialog edits.
      CommsConfigReader.FillRTValuesInCustPropDesc(ref _servermainParser.WriteOptimizationsProps,
        CommsConfigWriter.CurCommsconfig);

      if (_EncapsuCheckBox.Checked && _schemaParser.IsUeencaps)
      {
        CommsConfigReader.FillRTValuesInCustPropDesc(ref _servermainParser.UnsolicitedEthernetEncapsulationProps,
          CommsConfigWriter.CurCommsconfig);
      }

      // Set SchemaParser.EnableConnectTimeOutInFlags
      SetSchemaParserEnableConnectTimeOut();

      SetupGrid();
    }

    /// <summary>
    /// Picks which schema flag becomes the static SchemaParser.EnableConnectTimeOut. A schema with
    /// either encapsulation kind and a checked box uses EnableConnectTimeOutInEEFlags; every other
    /// case uses EnableConnectTimeOutInFlags.
    /// </summary>
    private void SetSchemaParserEnableConnectTimeOut()
    {
      bool enableValue = false;
      if (_schemaParser.IsEencaps || _schemaParser.IsUeencaps)
      {
        if (_EncapsuCheckBox.Checked)
        {
          // Encapsulation is enabled
          enableValue = _schemaParser.EnableConnectTimeOutInEEFlags;
        }
        else
        {
          // Encapsulation is NOT enabled
          enableValue = _schemaParser.EnableConnectTimeOutInFlags;
        }
      }
      else
      {
        // Encapsulation column isn't shown in DataGridView
        enableValue = _schemaParser.EnableConnectTimeOutInFlags;
      }

      // A static member, so the value is shared by every SchemaParser and is set again on each
      // protocol or checkbox change.
      SchemaParser.EnableConnectTimeOut = enableValue;
    }

    /// <summary>
    /// Same guard as the serial combo: code-driven selection changes are ignored.
    /// </summary>
    private void _ethernetComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_isEthernetComboxDummyClick == false)
      {
        EthernetProtocolChanged();
      }
    }

    /// <summary>
    /// Mirror of SerialProtocolChanged for the Ethernet combo: unchecks encapsulation, resets
    /// CurCommsconfig to the selected driver's defaults and rebuilds everything.
    /// </summary>
    private void EthernetProtocolChanged()
    {
      // set _EncapsuCheckBox.Checked to false always
      _isEECheckboxDummyClick = true;
      _EncapsuCheckBox.Checked = false;

      var selection = _ethernetComboBox.SelectedValue;
      string tmpDriverKey = GetDriverKeyBySlectedValue(selection);
      CommsConfigWriter.InitializeCommsConfig(tmpDriverKey.Trim());
      string tmpCommsConfig = CommsConfigWriter.CurCommsconfig;
      SetCurProtocolByDriverKey(ref tmpDriverKey, ref tmpCommsConfig);
      SetCurChoiceByDriverKey(tmpDriverKey);
      ProtocolChanged();
      ResetClickFlag();
    }

    /// <summary>
    /// The channel grid is rebuilt only when the schema has configurable channel properties; the
    /// device grid is always rebuilt from the JSON device list.
    /// </summary>
    private void SetupGrid()
    {
      if (!_schemaParser.IsChannelPropsNoConfig)
      {
        SetupChannelPropGrid();
      }

      SetupDevPropGrid();
    }

    /// <summary>
    /// Combo cells commit at once so CellValueChanged writes the new choice to the JSON without the
    /// user leaving the cell. The dirty flag and row make the next formatting pass restyle every
    /// cell in that row, such as ManualRTS when FlowControl changes.
    /// </summary>
    private void _pvcSettingGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      DataGridViewCell cell = _pvcSettingGridView.CurrentCell;
      int row = cell.RowIndex;

      string colName = _pvcSettingGridView.Columns[cell.ColumnIndex].Name;
      if (colName == "Protocol" || colName == "FlowControl")
      {
        if (_pvcSettingGridView.IsCurrentCellDirty)
        {
          _pvcSettingGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);

          _settingDirtyUpdate = true;
          _settingDirtyRow = row;
        }
      }
    }

    /// <summary>
    /// Same immediate commit for the controller grid's ModelInfo and Database combos, whose values
    /// decide which other cells of the row are enabled.
    /// </summary>
    private void _controllerGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      DataGridViewCell cell = _controllerGridView.CurrentCell;
      int row = cell.RowIndex;

      string colName = _controllerGridView.Columns[cell.ColumnIndex].Name;
      if (colName == "ModelInfo" || colName == "Database")
      {
        if (_controllerGridView.IsCurrentCellDirty)
        {
          _controllerGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);

          _controllerDirtyUpdate = true;
          _controllerDirtyRow = row;
        }
      }
    }

    /// <summary>
    /// Clears and rebuilds the single-row channel grid. Serial descriptors are added first, and
    /// only for a serial connection with encapsulation unchecked; schema channel properties follow.
    /// Because PopulateCustomProperties skips names that already have a column, a serial descriptor
    /// keeps its column when the schema repeats the name. If neither source adds anything, no row
    /// is created and the prompt label replaces the grid.
    /// </summary>
    private void SetupChannelPropGrid()
    {
      _pvcSettingGridView.Rows.Clear();
      _pvcSettingGridView.Columns.Clear();

      _pvcSettingGridView.AllowUserToAddRows = false;
      _pvcSettingGridView.AllowUserToDeleteRows = false;

      // Collects the serial descriptors in column order so their cells can be filled after the row
      // exists.
      List<CustPropDesc> pvcCustomPropertiesTmp = new List<CustPropDesc>();
      List<CustPropDesc> serialProps = _servermainParser.SerialProps;

      bool hasSerialProp = _curChoice.Contains(EnumChannelChoice.Serial.ToString()) && _EncapsuCheckBox.Checked == false;
      if (hasSerialProp)
      {
        PopulateCustomProperties(_pvcSettingGridView, serialProps, pvcCustomPropertiesTmp);
      }

      List<CustPropDesc> displayProperties = new List<CustPropDesc>();
      List<CustPropDesc> channelCustProps = _schemaParser.CustChannelProperties;
      PopulateCustomProperties(_pvcSettingGridView, channelCustProps, displayProperties);

      DataGridViewRow defRow = null;
      int index;
      // The row is created only after all columns exist; with no columns, defRow stays null and
      // both fill loops below iterate over empty lists.
      if (hasSerialProp || displayProperties.Count > 0)
      {
        index = _pvcSettingGridView.Rows.Add();
        defRow = _pvcSettingGridView.Rows[index];
      }
      else
      {
        this._promptMessageLabel.Visible = true;
        this._pvcSettingGridView.Visible = false;
      }

      if (hasSerialProp)
      {
        foreach (CustPropDesc custProp in pvcCustomPropertiesTmp)
        {
          FillValueForChannelProperties(defRow, custProp);
        }
      }

      // A PROTOCOL_CHOICE cell gets the first enum entry whose value text occurs in the stored
      // xs-choice value, so list order decides among overlapping entries. Sub-properties tagged
      // with the stored choice become editable and are filled from the JSON. The other
      // sub-properties show their default and are read-only. Example: stored value "A" enables
      // sub-properties tagged "A" and locks those tagged "B".
      foreach (CustPropDesc custProp in displayProperties)
      {
        if (custProp.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
        {
          string colName = custProp.Name;
          string choicePropPath = custProp.PropPath + ";xs-choice;value";
          string valueTag = CommsConfigReader.GetValueByPropertyPath(choicePropPath, CommsConfigWriter.CurCommsconfig);

          foreach (EnumPropDef enumProp in custProp.EnumList)
          {
            if (valueTag.Contains(enumProp.Value.ToString()))
            {
              defRow.Cells[colName].Value = enumProp.Value;
              break;
            }
          }

          // fill the grid with disabling "ReadOnly" flag
          var subCustPropsList = new List<CustPropDesc>();
          foreach (CustPropDesc subCustProp in custProp.SubProperties)
          {
            if (valueTag.Contains(subCustProp.Tag.ToString()))
            {
              defRow.Cells[subCustProp.Name].ReadOnly = false;
              subCustPropsList.Add(subCustProp);
            }
            else
            {
              defRow.Cells[subCustProp.Name].Value = GetObjectValueOfString(subCustProp);
              defRow.Cells[subCustProp.Name].ReadOnly = true;
            }
          }

          // The choice cell's Tag holds the descriptor produced by InitializeCustPropDesc; the
          // formatting rules read it to find the sub-properties of the current choice.
          CustPropDesc tmpProp;
          CommsConfigReader.InitializeCustPropDesc(custProp, out tmpProp);
          defRow.Cells[colName].Tag = tmpProp;
          foreach (CustPropDesc subCustProp in subCustPropsList)
          {
            FillValueForChannelProperties(defRow, subCustProp);
          }
        }
        else
        {
          FillValueForChannelProperties(defRow, custProp);
        }
      }
    }

    /// <summary>
    /// SEQUENCE properties have no scalar value: the cell is blanked, the descriptor itself is
    /// filled with runtime values and stored as the Tag. Other properties read their value by path;
    /// a non-empty value is shown typed and its unquoted text is stored in the descriptor. The Tag
    /// is set even when the value is empty, so edits in that cell can still be written back.
    /// </summary>
    private void FillValueForChannelProperties(DataGridViewRow defRow, CustPropDesc custProp)
    {
      string colName = custProp.Name;

      if (custProp.ValueType == EnumValueType.SEQUENCE)
      {
        defRow.Cells[colName].Value = "";
        // This case occurs on Schema file only.
        // It is a collection of properties without values
        CommsConfigReader.FillRTValuesInCustPropDesc(ref custProp, CommsConfigWriter.CurCommsconfig);

        defRow.Cells[custProp.Name].Tag = custProp;
      }
      else
      {
        string val = CommsConfigReader.GetValueByPropertyPath(custProp.PropPath, CommsConfigWriter.CurCommsconfig);

        if (!string.IsNullOrEmpty(val))
        {
          defRow.Cells[colName].Value = GetObjectValueOfString(val, custProp);
          CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref val);
          custProp.Value = val;
        }

        CustPropDesc tmpProp;
        CommsConfigReader.InitializeCustPropDesc(custProp, out tmpProp);
        defRow.Cells[colName].Tag = tmpProp;
      }
    }

    /// <summary>
    /// Rebuilds the controller grid: servermain device descriptors give the first columns and
    /// schema device properties the rest. Rows are added in JSON device order, and the
    /// value-changed and enable/disable methods find a cell's device by its grid row index. Device
    /// entries whose JSON text is empty get no row.
    /// </summary>
    private void SetupDevPropGrid()
    {
      _controllerGridView.Rows.Clear();
      _controllerGridView.Columns.Clear();

      _controllerGridView.AllowUserToAddRows = false;
      _controllerGridView.AllowUserToDeleteRows = false;

      List<CustPropDesc> pvcCustomPropertiesTmp = new List<CustPropDesc>();
      List<CustPropDesc> deviceProps = _servermainParser.DeviceProps;
      PopulateCustomProperties(_controllerGridView, deviceProps, pvcCustomPropertiesTmp);

      List<CustPropDesc> displayProperties = new List<CustPropDesc>();
      List<CustPropDesc> devCustProps = _schemaParser.CustDevProperties;
      PopulateCustomProperties(_controllerGridView, devCustProps, displayProperties);

      // Each device's own JSON text is fetched so every value lookup below is relative to that
      // device.
      int devicesNum = CommsConfigReader.GetDevicesNum();
      for (int i = 0; i < devicesNum; i++)
      {
        string devStr = CommsConfigReader.GetJsonStrOfDeviceByIndex(i);

        if (!string.IsNullOrEmpty(devStr))
        {
          int idx = _controllerGridView.Rows.Add();
          DataGridViewRow defRowCtrler = _controllerGridView.Rows[idx];

          foreach (CustPropDesc custProp in pvcCustomPropertiesTmp)
          {
            FillValueForDevProperties(devStr, defRowCtrler, custProp);
          }

          // fill the grid with disabling
          foreach (CustPropDesc custProp in displayProperties)
          {
            // Same choice handling as the channel grid, but values are read from this device's
            // JSON, so each row can hold a different choice and enable different sub-columns.
            if (custProp.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
            {
              string colName = custProp.Name;
              string choicePropPath = custProp.PropPath + ";xs-choice;value";
              string valueTag = CommsConfigReader.GetDevPropValueByPath(choicePropPath, devStr);

              foreach (EnumPropDef enumProp in custProp.EnumList)
              {
                if (valueTag.Contains(enumProp.Value.ToString()))
                {
                  defRowCtrler.Cells[colName].Value = enumProp.Value;
                  break;
                }
              }

              // fill the grid with disabling "ReadOnly" flag
              var subCustPropsList = new List<CustPropDesc>();
              foreach (CustPropDesc subCustProp in custProp.SubProperties)
              {
                if (valueTag.Contains(subCustProp.Tag.ToString()))
                {
                  defRowCtrler.Cells[subCustProp.Name].ReadOnly = false;
                  subCustPropsList.Add(subCustProp);
                }
                else
                {
                  defRowCtrler.Cells[subCustProp.Name].Value = GetObjectValueOfString(subCustProp);
                  defRowCtrler.Cells[subCustProp.Name].ReadOnly = true;
                }
              }

              CustPropDesc tmpProp;
              CommsConfigReader.InitializeCustPropDesc(custProp, out tmpProp);
              defRowCtrler.Cells[colName].Tag = tmpProp;
              foreach (CustPropDesc subCustProp in subCustPropsList)
              {
                FillValueForDevProperties(devStr, defRowCtrler, subCustProp);
              }
            }
            else
            {
              FillValueForDevProperties(devStr, defRowCtrler, custProp);
            }
          }
        }
      }
    }

    /// <summary>
    /// For SEQUENCE properties, SLCModule reuses the Tag that PopulateCustomProperties put on its
    /// popup column; other sequences get a descriptor filled from this device's JSON. Scalar
    /// properties follow the same read, convert and Tag steps as the channel version, but read from
    /// the device text.
    /// </summary>
    private void FillValueForDevProperties(string devStr, DataGridViewRow defRow, CustPropDesc custProp)
    {
      string colName = custProp.Name;

      if (custProp.ValueType == EnumValueType.SEQUENCE)
      {
        // The value of the grid cell should be set when CustPropDesc isn't from Schema file.
        if (!colName.Equals("SLCModule"))
        {
          defRow.Cells[colName].Value = "";
          CustPropDesc tmpProp = CommsConfigReader.FillDevRTValuesInCustPropDesc(custProp, devStr);

          defRow.Cells[custProp.Name].Tag = tmpProp;
        }
        else
        {
          defRow.Cells[custProp.Name].Tag = _controllerGridView.Columns[custProp.Name].Tag;
        }
      }
      else
      {
        string val = CommsConfigReader.GetDevPropValueByPath(custProp.PropPath, devStr);

        if (!string.IsNullOrEmpty(val))
        {
          defRow.Cells[colName].Value = GetObjectValueOfString(val, custProp);
          CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref val);
          custProp.Value = val;
        }

        CustPropDesc tmpProp;
        CommsConfigReader.InitializeCustPropDesc(custProp, out tmpProp);
        defRow.Cells[colName].Tag = tmpProp;
      }
    }

    /// <summary>
    /// Converts a descriptor's DefaultValue for display, by ValueType. Booleans are true when the
    /// text contains "true" or "True", so "True" gives true and "1" gives false. String and
    /// unsigned-int types go through Convert.ChangeType, so "1200" as XS_UNSIGNEDINT becomes 1200u.
    /// Any other type, and an empty or null default, is returned unchanged.
    /// </summary>
    private object GetObjectValueOfString(CustPropDesc custProp)
    {
      var returnValue = (object)custProp.DefaultValue;

      if (!string.IsNullOrEmpty(custProp.DefaultValue))
      {
        Type myType = null;
        switch (custProp.ValueType)
        {
          case EnumValueType.NONE:
            myType = null;
            break;
          case EnumValueType.XS_STRING:
            myType = typeof(String);
            break;
          case EnumValueType.XS_BOOLEAN:
            myType = typeof(Boolean);
            break;
          case EnumValueType.XS_UNSIGNEDINT:
            myType = typeof(uint);
            break;
        }

        if (myType != null)
        {
          if (myType.Equals(typeof(Boolean)))
          {
            returnValue = (custProp.DefaultValue.Contains("true") || custProp.DefaultValue.Contains("True"));
          }
          else
          {
            returnValue = Convert.ChangeType(custProp.DefaultValue, myType);
          }
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Same conversion for a value read from the JSON, after stripping its quotes: the text
    /// "\"9600\"" as XS_UNSIGNEDINT becomes 9600u. Text that is not an unsigned number makes
    /// Convert.ChangeType throw, and the exception leaves this method.
    /// </summary>
    private object GetObjectValueOfString(string str, CustPropDesc custProp)
    {
      CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref str);
      var returnValue = (object)str;

      if (!string.IsNullOrEmpty(str))
      {
        Type myType = null;
        switch (custProp.ValueType)
        {
          case EnumValueType.NONE:
            myType = null;
            break;
          case EnumValueType.XS_STRING:
            myType = typeof(String);
            break;
          case EnumValueType.XS_BOOLEAN:
            myType = typeof(Boolean);
            break;
          case EnumValueType.XS_UNSIGNEDINT:
            myType = typeof(uint);
            break;
        }

        if (myType != null)
        {
          if (myType.Equals(typeof(Boolean)))
          {
            returnValue = (str.Contains("true") || str.Contains("True"));
          }
          else
          {
            returnValue = Convert.ChangeType(str, myType);
          }
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Populate the data grid view with the custom properties provided as parameter.
    /// It populate also the display properties array with the custom properties delivered.
    /// </summary>
    /// <param name="propGridView"></param>
    /// <param name="custProperties"></param>
    /// <param name="displayProperties"></param>
    protected void PopulateCustomProperties(DataGridView propGridView, List<CustPropDesc> custProperties, List<CustPropDesc> displayProperties)
    {
      // Adds one column per descriptor, in list order, and appends each column's descriptor to
      // displayProperties so the callers can fill cells in the same order. A name that already has
      // a column is skipped, so the first descriptor with a name wins, including across the
      // recursion into group containers. GROUP_CONTAINER adds no column of its own and only
      // contributes its sub-properties.
      foreach (CustPropDesc custProp in custProperties)
      {
        string colName = custProp.Name;

        if (IsNameExist(propGridView, colName))
        {
          continue;
        }

        // The model column's choices come from the current schema's valid types, not from the
        // servermain file.
        if (custProp.Name.Equals("ModelInfo"))
        {
          custProp.EnumList = _schemaParser.GetValidTypes();
        }

        if (custProp.IsGroupProperty)
        {
          if (custProp.DispStyle == EnumDisplayStyle.GROUP_CONTAINER)
          {
            List<CustPropDesc> subCustProperties = custProp.SubProperties;

            // The EthernetEncapsulation group's sub-properties become columns only while the
            // encapsulation flag is set; otherwise its whole subtree is skipped.
            bool populateSubProp = true;
            // Check if the Sub property belong to the Ethernet Encapsulation option.
            if (colName.Equals(ENETENCAPS) && _isEtheEncapVisibleInControView == false)
              populateSubProp = false;
            if (populateSubProp)
              PopulateCustomProperties(propGridView, subCustProperties, displayProperties);
          }
          else if (custProp.DispStyle == EnumDisplayStyle.POPUP_PANEL)
          {
            // Check if the Sub collection should be populated in the GridView.
            bool populateThisVar = true;
            // Check if the Timing option exist in the Schema.
            if (custProp.Name.Equals("Timing") && _schemaParser.HasTiming == false)
              populateThisVar = false;
            // Timing and AutoDemotion popups appear only when the schema reports support for them.
            if (custProp.Name.Equals("AutoDemotion") && _schemaParser.HasAutoDem == false)
              populateThisVar = false;

            if (populateThisVar)
            {
              // Popup properties appear as read-only modal button columns whose Tag is the
              // descriptor itself; DrawEnabledCellForControllerGridView keeps their cells
              // read-only too.
              DataGridViewModalButtonColumn buttonCol;
              buttonCol = new DataGridViewModalButtonColumn();
              buttonCol.Name = colName;
              buttonCol.HeaderText = custProp.DispName;
              buttonCol.Width = 80;
              buttonCol.MinimumWidth = 80;
              int index = propGridView.Columns.Add(buttonCol);
              propGridView.Columns[index].ReadOnly = true;
              buttonCol.Tag = custProp;
              displayProperties.Add(custProp);
            }
          }
          else if (custProp.DispStyle == EnumDisplayStyle.POPUP_GRID)
          {
            DataGridViewModalButtonColumn buttonCol;
            buttonCol = new DataGridViewModalButtonColumn();
            buttonCol.Name = colName;
            buttonCol.HeaderText = custProp.DispName;
            buttonCol.Width = 80;
            buttonCol.MinimumWidth = 80;
            int index = propGridView.Columns.Add(buttonCol);
            propGridView.Columns[index].ReadOnly = true;

            // Find and fill 
            CustPropDesc tmpProp;
            // For POPUP_GRID the column Tag is the initialized descriptor;
            // FillValueForDevProperties copies this column Tag onto each SLCModule cell.
            CommsConfigReader.InitializeCustPropDesc(custProp, out tmpProp);
            buttonCol.Tag = tmpProp;

            displayProperties.Add(custProp);
          }
          else if (custProp.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
          {
            // Create a combo box for the protocol choice
            List<EnumPropDef> choices = custProp.EnumList;
            // DisplayStyleForCurrentCellOnly draws the drop-down arrow only on the current cell.
            // Values bind to each EnumPropDef's Value while DisplayName is shown.
            var combCol = new DataGridViewComboBoxColumn();
            combCol.DisplayStyleForCurrentCellOnly = true;
            combCol.DataSource = choices;
            combCol.DisplayMember = "DisplayName";
            combCol.ValueMember = "Value";
            combCol.Name = colName;
            combCol.HeaderText = custProp.DispName;
            combCol.Width = 120;
            combCol.MinimumWidth = 120;
            propGridView.Columns.Add(combCol);
            displayProperties.Add(custProp);

            // Each sub-property of the choice gets its own column right after the choice column,
            // unless a column with its name already exists.
            List<CustPropDesc> subCustProperties = custProp.SubProperties;
            foreach (CustPropDesc subCustProp in subCustProperties)
            {
              string subColName = subCustProp.Name;
              if (IsNameExist(propGridView, subColName))
              {
                continue;
              }

              PopulateSimpleProperty(propGridView, subCustProp, subColName);
              displayProperties.Add(subCustProp);
            }
          }
        }
        else
        {
          PopulateSimpleProperty(propGridView, custProp, colName);
          displayProperties.Add(custProp);
        }
      }
    }

    /// <summary>
    /// Columns are 120 wide, or 180 when the name contains one of the three long names. A non-empty
    /// EnumList gives a combo column, XS_BOOLEAN a checkbox column and anything else a text column.
    /// MinimumWidth equals Width, and sorting is turned off on every column.
    /// </summary>
    private static void PopulateSimpleProperty(DataGridView propGridView, CustPropDesc custProp, string colName)
    {
      int colWidth = 120;

      if (colName.Contains("OnlyAcceptResponsesForStation") || colName.Contains("SlavePollDelay") || colName.Contains("BlockWriteFunctionFiles"))
      {
        colWidth = 180;
      }

      if (custProp.EnumList.Count != 0)
      {
        // Create a combo box for the type choice
        List<EnumPropDef> choices = custProp.EnumList;
        var combCol = new DataGridViewComboBoxColumn();
        combCol.DisplayStyleForCurrentCellOnly = true;
        combCol.DataSource = choices;
        combCol.DisplayMember = "DisplayName";
        combCol.ValueMember = "Value";
        combCol.Name = colName;
        combCol.HeaderText = custProp.DispName;
        combCol.Width = colWidth;
        combCol.MinimumWidth = colWidth; // avoid users resizing width 
        propGridView.Columns.Add(combCol);
        combCol.SortMode = DataGridViewColumnSortMode.NotSortable;
      }
      else if (custProp.ValueType == EnumValueType.XS_BOOLEAN)
      {
        var checkCol = new DataGridViewCheckBoxColumn();
        checkCol.CellTemplate = new DataGridViewCheckBoxCell();
        checkCol.Name = colName;
        checkCol.HeaderText = custProp.DispName;
        checkCol.Width = colWidth;
        checkCol.MinimumWidth = colWidth; // avoid users resizing width 
        propGridView.Columns.Add(checkCol);
        checkCol.SortMode = DataGridViewColumnSortMode.NotSortable;
      }
      else
      {
        var textCol = new DataGridViewTextBoxColumn();
        textCol.Name = colName; // it is the unique ID of the column
        textCol.HeaderText = custProp.DispName;
        textCol.Width = colWidth;
        textCol.MinimumWidth = colWidth; // avoid users resizing width 
        propGridView.Columns.Add(textCol);
        textCol.SortMode = DataGridViewColumnSortMode.NotSortable;
      }
    }

    /// <summary>
    /// Check if a column exist in the propety grid
    /// </summary>
    /// <param name="propGridView"></param>
    /// <param name="colName"></param>
    /// <returns></returns>
    private bool IsNameExist(DataGridView propGridView, string colName)
    {
      // Exact, case-sensitive name comparison over all columns; an empty grid returns false.
      bool isNameExist = false;

      foreach (DataGridViewColumn column in propGridView.Columns)
      {
        if (column.Name == colName)
        {
          isNameExist = true;
          break;
        }
      }

      return isNameExist;
    }

    /// <summary>
    /// Having a DataError handler keeps DataGridView from showing its default error dialog; errors
    /// from either grid are only traced.
    /// </summary>
    private void _controllerGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      onDataError(e);
    }

    private void _pvcSettingGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      onDataError(e);
    }

    /// <summary>
    /// Writes one line such as "Data error at row: 0, column: 3, &lt;message&gt;." followed by the
    /// exception's source, and leaves the grid state as it is.
    /// </summary>
    private void onDataError(DataGridViewDataErrorEventArgs e)
    {
      int currentCol = e.ColumnIndex;
      int currentRow = e.RowIndex;
      string errMsg = string.Format(@"Data error at row: {0}, column: {1}, {2}.", currentRow, currentCol, e.Exception.Message);
      System.Diagnostics.Trace.WriteLine(errMsg);
      System.Diagnostics.Trace.WriteLine(e.Exception.Source);
    }

    private void _pvcSettingGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      // While a row-wide restyle is pending, every formatting call is redirected to the dirty row,
      // whichever cell triggered it.
      int curRow = _settingDirtyUpdate ? _settingDirtyRow : e.RowIndex;
      int curCol = e.ColumnIndex;

      /**********************
       * for 'DF1' & 'AB_MICRO800_SERIAL' , following action should be done.
       * 
       * filter what needs to be frozen in the Protocol
       **********************/
      if (_curProtocol == EnumCommProtocol.DF1 ||
          _curProtocol == EnumCommProtocol.AB_MICRO800_SERIAL)
      {
        // Negative indexes come from header cells, which have no rules.
        if (curRow < 0 || curCol < 0)
        {
          return;
        }

        DataGridViewRow curRowInGrid = _pvcSettingGridView.Rows[curRow];

        if (_settingDirtyUpdate)
        {
          _settingDirtyUpdate = false;
          foreach (DataGridViewCell curCell in curRowInGrid.Cells)
          {
            ApplyChoiceRulesToSettingCell(e, curRow, curCell);
          }
        }
        else
        {
          DataGridViewCell curCell = curRowInGrid.Cells[curCol];
          ApplyChoiceRulesToSettingCell(e, curRow, curCell);
        }
      }

      // Serial rules apply only when serial properties are in the grid, which is the same
      // condition SetupChannelPropGrid used to add them.
      bool hasSerialProp = _curChoice.Contains(EnumChannelChoice.Serial.ToString()) && _EncapsuCheckBox.Checked == false;
      if (hasSerialProp)
      {
        if (curRow < 0 || curCol < 0)
        {
          return;
        }

        DataGridViewRow rowInGrid = _pvcSettingGridView.Rows[curRow];

        if (_settingDirtyUpdate)
        {
          _settingDirtyUpdate = false;
          foreach (DataGridViewCell curCell in rowInGrid.Cells)
          {
            ApplyServerMainRulesToSerial(curCell, e);
          }
        }
        else
        {
          DataGridViewCell curCell = rowInGrid.Cells[curCol];
          ApplyServerMainRulesToSerial(curCell, e);
        }
      }
    }

    /// <summary>
    /// Runs only when the grid has a Protocol column, and only for the three dependent station
    /// columns. A column is enabled when a sub-property of the choice descriptor has its name and a
    /// Tag equal to the current choice value. That sub-property's PropPath is then copied into the
    /// cell's descriptor, so later edits are written under the chosen branch. An empty cell is
    /// filled with the matched sub-property's default, or the choice descriptor's default when none
    /// matched.
    /// </summary>
    void ApplyChoiceRulesToSettingCell(DataGridViewCellFormattingEventArgs e,
      int row,
      DataGridViewCell curCell)
    {
      /********************
       * DF1 choice related stuff here
       * PLC-5 choice will disable FullDuplex
       * 
       * Chioce comboBox must locate first colunm of the grid
       ********************/
      if (IsNameExist(curCell.OwningColumn.DataGridView, "Protocol"))
      {
        DataGridViewCell choiceCell = curCell.OwningColumn.DataGridView.Rows[row].Cells["Protocol"];
        string curColName = curCell.OwningColumn.Name;

        if (choiceCell.Tag != null)
        {
          CustPropDesc choiceProp = choiceCell.Tag as CustPropDesc;
          
          if (curColName == "OnlyAcceptResponsesForStationNum" || curColName == "SlavePollDelay" || curColName == "OnlyAcceptResponsesForStationId")
          {
            string curChoice = (string)choiceCell.Value;
            bool isEnabled = false;

            // initialize curCell correctely from sub properties
            CustPropDesc curProp = choiceProp;
            foreach (CustPropDesc subProp in choiceProp.SubProperties)
            {
              // begin to compare sub choice properties
              if (curColName == subProp.Name && curChoice == subProp.Tag.ToString())
              {
                isEnabled = true;
                curProp = subProp;

                if (curCell.Tag != null)
                {
                  var custProp = curCell.Tag as CustPropDesc;
                  custProp.PropPath = subProp.PropPath;
                }
              }
            }

            if (curCell.Value == null)
            {
              curCell.Value = GetObjectValueOfString(curProp);
            }

            // Disabled cells are grey and read-only, and FormattingApplied tells the grid not to
            // format the value further; enabled cells get the default color back.
            if (!isEnabled)
            {
              DrawDisabledChoiceCellForSetting(curCell);
              e.FormattingApplied = true;
            }
            else
            {
              DrawEnabledChoiceCellForSetting(curCell);
            }
          }
        }
      }
    }

    void _controllerGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      // Same dirty-row redirection as the channel grid; the controller flag is cleared here when
      // the whole row is restyled.
      int curRow = _controllerDirtyUpdate ? _controllerDirtyRow : e.RowIndex;
      int curCol = e.ColumnIndex;

      if (curRow < 0 || curCol < 0)
      {
        return;
      }

      DataGridViewRow curRowInGrid = _controllerGridView.Rows[curRow];
      if (_controllerDirtyUpdate)
      {
        _controllerDirtyUpdate = false;
        // Each cell gets the protocol's model rules first, then the Database choice rules.
        foreach (DataGridViewCell curCell in curRowInGrid.Cells)
        {
          ApplyRulesToControllerCell(curCell, e);
          ApplyChoiceRulesToControllerCell(e, curRow, curCell);
        }
      }
      else
      {
        DataGridViewCell curCell = curRowInGrid.Cells[curCol];
        ApplyRulesToControllerCell(curCell, e);
        ApplyChoiceRulesToControllerCell(e, curRow, curCell);
      }
    }

    /// <summary>
    /// Same scheme as the channel choice rules, keyed on the Database column and five dependent
    /// columns. It uses the choice drawing methods, which only change color and read-only state and
    /// never touch the JSON.
    /// </summary>
    void ApplyChoiceRulesToControllerCell(DataGridViewCellFormattingEventArgs e,
      int row,
      DataGridViewCell curCell)
    {
      if (IsNameExist(curCell.OwningColumn.DataGridView, "Database"))
      {
        DataGridViewCell choiceCell = curCell.OwningColumn.DataGridView.Rows[row].Cells["Database"];
        string curColName = curCell.OwningColumn.Name;

        if (choiceCell.Tag != null)
        {
          CustPropDesc choiceProp = choiceCell.Tag as CustPropDesc;

          if (curColName == "TagHierarchy" || curColName == "ImposeArrayElementCountLimit" || curColName == "ArrayElementCountLimit" || curColName == "FileName" || curColName == "DisplayDescriptions")
          {
            string curChoice = (string)choiceCell.Value;
            bool isEnabled = false;

            // initialize curCell correctely from sub properties
            CustPropDesc curProp = choiceProp;
            foreach (CustPropDesc subProp in choiceProp.SubProperties)
            {
              // begin to compare sub choice properties
              if (curColName == subProp.Name && curChoice == subProp.Tag.ToString())
              {
                isEnabled = true;
                curProp = subProp;

                if (curCell.Tag != null)
                {
                  var custProp = curCell.Tag as CustPropDesc;
                  custProp.PropPath = subProp.PropPath;
                }
              }
            }

            if (curCell.Value == null)
            {
              curCell.Value = GetObjectValueOfString(curProp);
            }

            if (!isEnabled)
            {
              DrawDisabledChoiceCellForSetting(curCell);
              e.FormattingApplied = true;
            }
            else
            {
              DrawEnabledChoiceCellForSetting(curCell);
            }
          }
        }
      }
    }

    /// <summary>
    /// Only DF1, AB_DH485, AB_ETHERNET and CONTROLLOGIX_ETHERNET have model rules; cells of other
    /// protocols keep their current state.
    /// </summary>
    void ApplyRulesToControllerCell(DataGridViewCell curCell,
      DataGridViewCellFormattingEventArgs e)
    {
      if (_curProtocol == EnumCommProtocol.DF1)
      {
        ApplyDF1RulesToControllerCell(curCell, e);
      }
      else if (_curProtocol == EnumCommProtocol.AB_DH485)
      {
        ApplyDH485RulesToControllerCell(curCell, e);
      }
      else if (_curProtocol == EnumCommProtocol.AB_ETHERNET)
      {
        ApplyAllenBradleySLCPLCRulesToControllerCell(curCell, e);
      }
      else if (_curProtocol == EnumCommProtocol.CONTROLLOGIX_ETHERNET)
      {
        ApplyAllenBradleyENIRulesToControllerCell(curCell, e);
      }
    }

    /// <summary>
    /// Each dependent column is enabled or disabled by comparing the row's ModelInfo text with
    /// fixed model strings. The comparisons are exact, so the strings must match the schema's enum
    /// values character for character. For SLCModule the token passed on is SLCModuleList, the name
    /// its JSON node is stored under.
    /// </summary>
    void ApplyDF1RulesToControllerCell(DataGridViewCell curCell,
      DataGridViewCellFormattingEventArgs e)
    {
      /********************
       * DF1 model related stuff here
       * PLC-5 model will disable SwapPLC5FloatWords
       * 
       * Attention modelCell (the variable modelCell pointed to) must locate before(Col Index)
       * SwapPLC5FloatWords and TranslateSLCNFileFloats;
       ********************/
      string curColName = _controllerGridView.Columns[curCell.ColumnIndex].Name;
      DataGridViewRow rowCell = _controllerGridView.Rows[curCell.RowIndex];

      if (curColName == "SwapPLC5FloatWords")
      {
        string curColModel = (string)rowCell.Cells["ModelInfo"].Value;

        if (curColModel != "PLC-5")
        {
          DrawDisabledCellForController(curCell, curColName);
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, curColName);
        }
      }
      else if (curColName == "SupportSLCNFileFloats")
      {
        string curColModel = (string)rowCell.Cells["ModelInfo"].Value;

        if (curColModel == "PLC-5")
        {
          DrawDisabledCellForController(curCell, curColName);
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, curColName);
        }
      }
      else if (curColName == "SLCModule")
      {
        string curColModel = (string)rowCell.Cells["ModelInfo"].Value;

        if (curColModel == "PLC-5" || curColModel == "Micrologix" || curColModel == "SLC 500 Fixed I/O")
        {
          DrawDisabledCellForController(curCell, "SLCModuleList");
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
        }
      }
      else if (curColName == "SupportsFunctionFiles")
      {
        string curColModel = (string)rowCell.Cells["ModelInfo"].Value;
        if (curColModel != "Micrologix")
        {
          DrawDisabledCellForController(curCell, curColName);
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, curColName);
        }
      }
    }

    /// <summary>
    /// Two dependent columns, SLCModule and BlockWriteFunctionFiles, each keyed on exact model
    /// strings from the ModelInfo cell.
    /// </summary>
    void ApplyDH485RulesToControllerCell(DataGridViewCell curCell,
      DataGridViewCellFormattingEventArgs e)
    {
      string curColName = _controllerGridView.Columns[curCell.ColumnIndex].Name;
      DataGridViewRow rowCell = _controllerGridView.Rows[curCell.RowIndex];

      if (curColName == "SLCModule")
      {
        string curColModel = (string)rowCell.Cells["ModelInfo"].Value;
        if (curColModel == "MicroLogix" || curColModel == "SLC 500 Fixed I/O")
        {
          DrawDisabledCellForController(curCell, "SLCModuleList");
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
        }
      }
      else if (curColName == "BlockWriteFunctionFiles")
      {
        string curColModel = (string)rowCell.Cells["ModelInfo"].Value;
        if (curColModel != "MicroLogix")
        {
          DrawDisabledCellForController(curCell, curColName);
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, curColName);
        }
      }
    }

    /// <summary>
    /// Only SLCModule depends on the model here; it is disabled for one model family and enabled
    /// for the rest.
    /// </summary>
    void ApplyAllenBradleySLCPLCRulesToControllerCell(DataGridViewCell curCell,
      DataGridViewCellFormattingEventArgs e)
    {
      string curColName = _controllerGridView.Columns[curCell.ColumnIndex].Name;
      DataGridViewRow rowCell = _controllerGridView.Rows[curCell.RowIndex];

      if (_curProtocol == EnumCommProtocol.AB_ETHERNET)
      {
        if (curColName == "SLCModule")
        {
          string curColModel = (string)rowCell.Cells["ModelInfo"].Value;

          if (curColModel == "PLC-5 Family")
          {
            DrawDisabledCellForController(curCell, "SLCModuleList");
            e.FormattingApplied = true;
          }
          else
          {
            DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
          }
        }
      }
    }

    /// <summary>
    /// SLCModule is enabled for a single model string, and BlockWriteFunctionFiles for either of
    /// two.
    /// </summary>
    void ApplyAllenBradleyENIRulesToControllerCell(DataGridViewCell curCell,
      DataGridViewCellFormattingEventArgs e)
    {
      string curColName = _controllerGridView.Columns[curCell.ColumnIndex].Name;
      DataGridViewRow rowCell = _controllerGridView.Rows[curCell.RowIndex];

      if (_curProtocol == EnumCommProtocol.CONTROLLOGIX_ETHERNET)
      {
        if (curColName == "SLCModule")
        {
          string curColModel = (string)rowCell.Cells["ModelInfo"].Value;

          if (curColModel != "ENI: SLC 500 Modular I/O")
          {
            DrawDisabledCellForController(curCell, "SLCModuleList");
            e.FormattingApplied = true;
          }
          else
          {
            DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
          }
        }
        else if (curColName == "BlockWriteFunctionFiles")
        {
          string curColModel = (string)rowCell.Cells["ModelInfo"].Value;

          if (!(curColModel == "ENI: MicroLogix" || curColModel == "MicroLogix 1100"))
          {
            DrawDisabledCellForController(curCell, curColName);
            e.FormattingApplied = true;
          }
          else
          {
            DrawEnabledCellForControllerGridView(curCell, curColName);
          }
        }
      }
    }

    /// <summary>
    /// In the channel row, ManualRTS is editable only when FlowControl holds one exact text. It
    /// reuses the controller drawing methods; a channel property path has no Device segment, so
    /// those methods can only recolor the cell and rewrite the config unchanged.
    /// </summary>
    void ApplyServerMainRulesToSerial(DataGridViewCell curCell,
      DataGridViewCellFormattingEventArgs e)
    {
      string curColName = _pvcSettingGridView.Columns[curCell.ColumnIndex].Name;
      DataGridViewRow rowCell = _pvcSettingGridView.Rows[curCell.RowIndex];

      if (curColName == "ManualRTS")
      {
        string curColFlow = (string)rowCell.Cells["FlowControl"].Value;

        if (curColFlow != "RTS Manual")
        {
          DrawDisabledCellForController(curCell, curColName);
          e.FormattingApplied = true;
        }
        else
        {
          DrawEnabledCellForControllerGridView(curCell, curColName);
        }
      }
    }

    /// <summary>
    /// Verify if input cell is part of the tokens NO to save if disabled.
    /// </summary>
    /// <param name="propName"></param>
    /// <returns></returns>
    bool IsInTokensNoSaveIfDisabled(string propName)
    {
      var result = false;

      foreach (string s in _schemaParser.TokensNoSaveIfDisabled)
      {
        if (s.EndsWith(propName))
        {
          result = true;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Greys the cell and makes it read-only. For listed tokens, it also deletes the property from
    /// the matching device in the JSON so a disabled value is not saved. Only paths containing
    /// ";Device;" are handled, and the device is the one at the cell's row index. Example: path
    /// "P;Device;A;B" is looked up as "A;B" inside that device.
    /// </summary>
    private void DrawDisabledCellForController(DataGridViewCell cell, string colName)
    {
      cell.ReadOnly = true;
      cell.Style.BackColor = Color.LightGray;

      if (IsInTokensNoSaveIfDisabled(colName) && cell.Tag != null)
      {
        var custProp = cell.Tag as CustPropDesc;

        string tmpCommsConfig = CommsConfigWriter.CurCommsconfig;
        JObject jOCommsConfig = JObject.Parse(tmpCommsConfig);

        // Get remove value from deviceJtoken
        string path = custProp.PropPath;
        string deviceSeparator = @";Device;";
        if (path.Contains(deviceSeparator))
        {
          int curRow = cell.RowIndex;
          JArray deviceJTokens = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);
          if (deviceJTokens != null)
          {
            var deviceToken = deviceJTokens[curRow]["Device"];
            if (deviceToken != null)
            {
              var coantainerIndex = path.LastIndexOf(deviceSeparator);
              var str = path.Substring(coantainerIndex + deviceSeparator.Length);

              /*
               * If any path removed wrong, maybe error happens. 
               * Take "SwapLSWMSW", if its default value is "false"(which means do not delete it), 
               * took deleting it as "SwapLSWMSW", and successfully deleted it. But its correct path is 
               * "SwapLSWMSW" under "DF1_Port" container. By deleting wrong path, other parttern with the same token name will be deleted as well.
               * 
               * A strictier check way is used. And call it GetJTokenByPathNoJArray().
               */
              var jTkToRmv = CommsConfigReader.GetJTokenByPathNoJArray(deviceToken, str);

              if (jTkToRmv != null)
              {
                // Removing the token's parent removes the whole name/value pair, not just the
                // value.
                jTkToRmv.Parent.Remove();
              }
            }
          }
        }

        // The config is re-serialized even when nothing was removed.
        CommsConfigWriter.CurCommsconfig = jOCommsConfig.ToString(Formatting.None);
      }
    }

    /// <summary>
    /// Purely visual: choice rules change read-only state and color but leave the JSON alone.
    /// </summary>
    private void DrawDisabledChoiceCellForSetting(DataGridViewCell cell)
    {
      cell.ReadOnly = true;
      cell.Style.BackColor = Color.LightGray;
    }

    private void DrawEnabledChoiceCellForSetting(DataGridViewCell cell)
    {
      cell.ReadOnly = false;
      // Color.Empty drops the explicit color, so the cell shows the grid's normal background
      // again.
      cell.Style.BackColor = Color.Empty;
    }

    /// <summary>
    /// Makes the cell editable except in modal button columns, whose values change only through
    /// their dialog. For listed tokens, it also restores the property into the device's JSON when
    /// it is missing, the reverse of DrawDisabledCellForController. The path after the first
    /// "Device" segment is split into the full path and its parent. Example: "P;Device;A;B;C" gives
    /// "A;B;C" and "A;B", and "P;Device;C" gives "C" with an empty parent, which means the device
    /// node itself.
    /// </summary>
    private void DrawEnabledCellForControllerGridView(DataGridViewCell cell, string colName)
    {
      cell.ReadOnly = false;

      // Skip when choice is for SLC Module
      {
        int curCol = cell.ColumnIndex;
        if (curCol >= 0 && curCol < _controllerGridView.Columns.Count
            && _controllerGridView.Columns[cell.ColumnIndex] is DataGridViewModalButtonColumn)
        {
          cell.ReadOnly = true;
        }
      }

      cell.Style.BackColor = Color.Empty;

      if (IsInTokensNoSaveIfDisabled(colName) && cell.Tag != null)
      {
        var custProp = cell.Tag as CustPropDesc;
        string tmpCommsConfig = CommsConfigWriter.CurCommsconfig;
        JObject jOCommsConfig = JObject.Parse(tmpCommsConfig);

        string path = custProp.PropPath;
        string deviceSeparator = @";Device;";
        if (path.Contains(deviceSeparator))
        {
          int curRow = cell.RowIndex;
          JArray deviceJTokens = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);
          if (deviceJTokens != null)
          {
            var deviceToken = deviceJTokens[curRow]["Device"];
            if (deviceToken != null)
            {
              // Check if the path exist
              var containers = path.Split(new char[] { ';' });
              var tmpBeginIdx = -1; // the first string after "Device"
              for (int i = 0; i < containers.Length; i++)
              {
                if (containers[i] == "Device")
                {
                  tmpBeginIdx = i + 1;
                  break;
                }
              }

              if (tmpBeginIdx >= 0)
              {
                string fullPath = string.Empty;
                string absFatherPath = string.Empty;
                var lastButTwoIdx = containers.Length - 2;
                // Created with out jarray objet
                for (int i = tmpBeginIdx; i < containers.Length; i++)
                {
                  if (i == (containers.Length - 1))
                  {
                    fullPath += containers[i];
                  }
                  else
                  {
                    fullPath += containers[i] + ";";
                  }

                  if (i <= lastButTwoIdx)
                  {
                    if (i == (containers.Length - 2))
                    {
                      absFatherPath += containers[i];
                    }
                    else
                    {
                      absFatherPath += containers[i] + ";";
                    }
                  }
                }

                if (!string.IsNullOrEmpty(fullPath))
                {
                  var jtkTest = CommsConfigReader.GetJTokenByPathNoJArray(deviceToken, fullPath);

                  // #82692: Use the absolute father path for Web settings.
                  //
                  // The absolute father path works around to find the node that
                  // should insert "fullPath". Use the absolute father instead
                  // of relative to original node(deviceToken) is crucial in
                  // this case. DgShowCheckBox inherits off IDgRootNodeToken,
                  // and its destination node would be the root of
                  // IWebClientCollection object. Using deviceToken to find its
                  // absolute father would simply return null.
                  var jtkTestContainer = string.IsNullOrEmpty(absFatherPath)
                                           ? deviceToken
                                           : CommsConfigReader.GetJTokenByPathNoJArray(deviceToken, absFatherPath);

                  // check if custProp node is on schema
                  if ((jtkTest == null) && (jtkTestContainer != null))
                  {
                    // The inserted node depends on the display style: a popup grid becomes an
                    // empty SLCModuleList entry, a popup panel is built from its descriptor, and
                    // anything else gets its name with the descriptor's default value.
                    var jObj = (JObject)jtkTestContainer;
                    JProperty jProp = null;

                    if (custProp.DispStyle == EnumDisplayStyle.POPUP_GRID)
                    {
                      jProp = new JProperty("SLCModuleList", string.Empty);
                    }
                    else if (custProp.DispStyle == EnumDisplayStyle.POPUP_PANEL)
                    {
                      jProp = CommsConfigWriter.GetJObjectByCustPropDesc(custProp);
                    }
                    else
                    {
                      jProp = new JProperty(custProp.Name, custProp.DefaultValue);
                    }

                    if (jProp != null)
                    {
                      jObj.Add(jProp);
                    }
                  }
                }
              }
            }
          }
        }

        CommsConfigWriter.CurCommsconfig = jOCommsConfig.ToString(Formatting.None);
      }
    }

    /// <summary>
    /// CheckedChanged also fires on the button being unchecked, so only the newly checked one acts.
    /// The grid is shown before SerialProtocolChanged, which may hide it again for a schema without
    /// channel properties.
    /// </summary>
    private void m_SerialRdoBtn_CheckedChanged(object sender, EventArgs e)
    {
      if (_isSerialRdoBtnDummyClick == false)
      {
        if (m_SerialRdoBtn.Checked)
        {
          _serialComboBox.Enabled = true;
          _ethernetComboBox.Enabled = false;
          _pvcSettingGridView.Visible = true;
          _promptMessageLabel.Visible = false;
          SerialProtocolChanged();
        }
      }
    }

    /// <summary>
    /// Mirror of the serial button; the grid and prompt visibility are left to ProtocolChanged.
    /// </summary>
    private void m_EthernetRdoBtn_CheckedChanged(object sender, EventArgs e)
    {
      if (_isEthernetRdoBtnDummyClick == false)
      {
        if (m_EthernetRdoBtn.Checked)
        {
          _serialComboBox.Enabled = false;
          _ethernetComboBox.Enabled = true;
          EthernetProtocolChanged();
        }
      }
    }

    /// <summary>
    /// Opens the modal dialog on the write-optimization descriptors that ProtocolChanged filled
    /// from the current JSON.
    /// </summary>
    private void _writeOptiButton_Click(object sender, EventArgs e)
    {
      var dlg = new CustPropertyDlg(_servermainParser.WriteOptimizationsProps);
      dlg.ShowDialog();
    }

    #endregion

    #region =========================================================== [ Load and Save ]================================================================

    /// <summary>
    /// This method loads the last saved communication config.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_LoadDriverConfig_Click(object sender, EventArgs e)
    {
      // Loading replaces the current config, so the user must confirm first; Cancel leaves
      // everything unchanged.
      string msg = PVcSettingsPkgStrRes.ConfirmToLoadLastCommsConfigMessage;
      string caption = PVcSettingsPkgStrRes.ConfirmLoadingSavedConfiguration;
      if (MessageBox.Show(msg, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
      {
        // Load last saved communication config
        LoadLastSavedCommsConfig();
      }
    }

    /// <summary>
    /// A user toggle first updates the timeout flag, the button and the device-column flag, then
    /// edits the JSON. When checked with Ethernet encapsulation, Serial is removed and
    /// EthernetEncapsulation is added to the channel and to each device lacking it. When checked
    /// with the unsolicited kind, Serial is replaced by the unsolicited node. When unchecked on a
    /// serial connection, both encapsulation nodes go and Serial returns. The encapsulation nodes
    /// are only added while Serial is present, so a config already without Serial is left as it is.
    /// </summary>
    private void _EncapsuCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (_isEECheckboxDummyClick == false)
      {
        // Set Schema Parser
        SetSchemaParserEnableConnectTimeOut();

        // set _buttonEtherEncaps.Visible
        _buttonEtherEncaps.Visible = _EncapsuCheckBox.Checked && _schemaParser.IsUeencaps;

        // set the flag _isEtheEncapVisibleInControView
        _isEtheEncapVisibleInControView = _EncapsuCheckBox.Checked && _schemaParser.IsEencaps;

        // Get the Json string of the current communication config
        JObject jOCommsConfig = JObject.Parse(CommsConfigWriter.CurCommsconfig);
        if (jOCommsConfig != null)
        {
          // The channel object is the parent that receives the added or restored properties.
          JToken channelJToken = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, CHANNEL_PATH);
          JObject channelJObject = (JObject)channelJToken;

          // Added Encapsulation Property to json if it does not exist.
          JToken jTokenSerial = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, SERIAL_PATH);

          if (_EncapsuCheckBox.Checked == true)
          {
            if (_isEtheEncapVisibleInControView)
            {
              // internal communication
              if (jTokenSerial != null && jTokenSerial.Parent != null)
              {
                // remove serial property
                jTokenSerial.Parent.Remove();
                // add EthernetEncapsulation property
                JToken enetEncaps = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, ENETENCAPS_PATH);
                if (enetEncaps == null)
                {
                  channelJObject.Add(new JProperty(ENETENCAPS,
                    new JObject(new JProperty("NetworkAdapter", "Default"))));
                }

                // Every device gets an EthernetEncapsulation property built from the servermain
                // descriptors, unless it already has one.
                JArray devices = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);
                JProperty enetEncapsProp = CommsConfigWriter.GetJObjectByCustPropDesc(ENETENCAPS, _servermainParser.EthernetEncapsulationProps);
                for (int i = 0; i < devices.Count; i++)
                {
                  JToken deviceJToken = devices[i]["Device"];
                  JToken token = CommsConfigReader.GetJTokenByPathNoJArray(deviceJToken, ENETENCAPS);
                  if (token == null)
                  {
                    JObject jObj = (JObject)deviceJToken;
                    jObj.Add(enetEncapsProp);
                  }
                }
              }
            }
            else if (_buttonEtherEncaps.Visible)
            {
              // external communication
              if (jTokenSerial != null && jTokenSerial.Parent != null)
              {
                // remove serial property
                jTokenSerial.Parent.Remove();
                // add UnsolicitedEthernetEncapsulation property
                JToken uenetEncaps = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, UENETENCAPS_PATH);
                if (uenetEncaps == null)
                {
                  // Unlike the Ethernet case, the unsolicited node is built entirely from its
                  // servermain descriptors and no device entries change.
                  JProperty uenetEncapsProp = CommsConfigWriter.GetJObjectByCustPropDesc(_servermainParser.UnsolicitedEthernetEncapsulationProps);
                  channelJObject.Add(uenetEncapsProp);
                }
              }
            }
          }
          else
          {
            if (_curChoice.Contains(EnumChannelChoice.Serial.ToString()))
            {
              // remove 'EthernetEncapsulation' and 'UnsolicitedEthernetEncapsulation'
              JToken enetEncaps = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, ENETENCAPS_PATH);
              JToken uenetEncaps = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, UENETENCAPS_PATH);

              // Device-level EthernetEncapsulation nodes are removed only when the channel-level
              // node existed.
              if (enetEncaps != null)
              {
                if (enetEncaps.Parent != null)
                {
                  enetEncaps.Parent.Remove();
                }

                JArray devices = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);
                for (int i = 0; i < devices.Count; i++)
                {
                  JToken deviceJToken = devices[i]["Device"];
                  JToken token = CommsConfigReader.GetJTokenByPathNoJArray(deviceJToken, ENETENCAPS);

                  if (token != null && token.Parent != null)
                  {
                    token.Parent.Remove();
                  }
                }
              }

              if (uenetEncaps != null && uenetEncaps.Parent != null)
              {
                uenetEncaps.Parent.Remove();
              }

              // add 'Serial' back
              if (jTokenSerial == null)
              {
                // Serial is rebuilt from the servermain serial descriptors, so restored settings
                // start from their descriptor values.
                JProperty serialProp = CommsConfigWriter.GetJObjectByCustPropDesc("Serial", _servermainParser.SerialProps);
                channelJObject.Add(serialProp);
              }
            }
          }

          // Passing the edited JSON through UpdateUIAccordingCommsConfig stores it as the current
          // config and rebuilds the parser and grids for the new layout.
          UpdateUIAccordingCommsConfig(jOCommsConfig.ToString(Formatting.None));
        }
      }
    }

    private void _buttonEtherEncaps_Click(object sender, EventArgs e)
    {
      // Opens the modal dialog on the unsolicited encapsulation descriptors.
      var dlg = new CustPropertyDlg(_servermainParser.UnsolicitedEthernetEncapsulationProps);
      dlg.ShowDialog();
    }

    private void _pvcSettingGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // Only cells with a descriptor in their Tag are written back. A null value becomes an empty
      // string and text cells are trimmed before the descriptor's Value is set. A choice cell
      // swaps the JSON subtree of the old choice for the new one, and any other cell is written by
      // its path. The whole config is then re-serialized into CurCommsconfig.
      DataGridViewRow curRow = _pvcSettingGridView.Rows[e.RowIndex];
      DataGridViewCell curCell = curRow.Cells[e.ColumnIndex];
      var temp = curCell.Tag;
      if (temp != null)
      {
        var custPropCurCell = temp as CustPropDesc;
        curCell.Value = (curCell.Value != null) ? curCell.Value : string.Empty;

        if (curCell.OwningColumn is DataGridViewTextBoxColumn)
        {
          curCell.Value = curCell.Value.ToString().Trim();
        }

        custPropCurCell.Value = CommsConfigWriter.GetStringValueByObj(curCell.Value);
        string commsConfig = CommsConfigWriter.CurCommsconfig;
        JObject jOCommsConfig = JObject.Parse(commsConfig);
        string colName = custPropCurCell.Name;

        // Example: the container's xs-choice value is "A" and the user picks "B". The "A" node
        // under the container is removed, and a "B" object is added holding the default of every
        // sub-property tagged "B". The xs-choice value is replaced by "B". All four lookups must
        // succeed, otherwise the JSON is left as it was.
        if (custPropCurCell.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
        {
          string valueTag = custPropCurCell.PropPath + ";xs-choice;value";
          object curSelValue = curCell.Value;

          JToken container = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, custPropCurCell.PropPath);
          JToken childFormer = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, valueTag);
          string selOldValueStr = childFormer.ToString(Formatting.None);
          CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref selOldValueStr);
          string selOldPath = custPropCurCell.PropPath + ";" + selOldValueStr;
          JToken selChildOld = CommsConfigReader.GetJTokenByPathNoJArray(jOCommsConfig, selOldPath);

          if (container != null && childFormer != null && selChildOld != null && selChildOld.Parent != null)
          {
            selChildOld.Parent.Remove();

            // create JObject
            JObject tmpJObject = new JObject();
            foreach (CustPropDesc subCustPropDesc in custPropCurCell.SubProperties)
            {
              if (subCustPropDesc.Tag.ToString() == curSelValue.ToString())
              {
                JProperty jProp = new JProperty(subCustPropDesc.Name, subCustPropDesc.DefaultValue);
                tmpJObject.Add(jProp);
              }
            }

            JObject jContainer = (JObject)container;
            jContainer.Add(new JProperty(curSelValue.ToString(), tmpJObject));

            childFormer.Replace(curSelValue.ToString());
          }
        }
        else
        {
          //Update the JSON
          SetValueForChannelProperties(custPropCurCell, ref jOCommsConfig);
        }

        CommsConfigWriter.CurCommsconfig = jOCommsConfig.ToString(Formatting.None);
      }
    }

    /// <summary>
    /// SEQUENCE properties have no scalar value and are edited through their popups, so cell edits
    /// are not written for them.
    /// </summary>
    private void SetValueForChannelProperties(CustPropDesc custPropCurCell,
      ref JObject curJsonObj)
    {
      if (custPropCurCell.ValueType != EnumValueType.SEQUENCE)
      {
        CommsConfigWriter.SetValueByPropertyPath(custPropCurCell.PropPath,
          ref curJsonObj,
          custPropCurCell.Value);
      }
    }

    private void _controllerGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // The JSON device is taken at the same index as the grid row, which relies on
      // SetupDevPropGrid adding rows in device order.
      DataGridViewRow curRow = _controllerGridView.Rows[e.RowIndex];
      DataGridViewCell curCell = curRow.Cells[e.ColumnIndex];
      var temp = curCell.Tag;

      if (temp != null)
      {
        var custPropCurCell = temp as CustPropDesc;
        curCell.Value = (curCell.Value != null) ? curCell.Value : string.Empty;

        if (curCell.OwningColumn is DataGridViewTextBoxColumn)
        {
          curCell.Value = curCell.Value.ToString().Trim();
        }

        custPropCurCell.Value = CommsConfigWriter.GetStringValueByObj(curCell.Value);
        string commsConfig = CommsConfigWriter.CurCommsconfig;
        JObject jOCommsConfig = JObject.Parse(commsConfig);
        JArray devices = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);
        JToken deviceTokenRow = devices[e.RowIndex];

        if (deviceTokenRow != null)
        {
          JToken deviceJToken = deviceTokenRow["Device"];

          if (custPropCurCell.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
          {
            // Update the JSON
            object curSelValue = curCell.Value;

            // parse path from 'CustomDeviceProperties'
            string oldPathNoDev = custPropCurCell.PropPath;
            // Lookups below are relative to the device token, so the path is cut to start at
            // "CustomDeviceProperties". Example: "P;Device;CustomDeviceProperties;Database"
            // becomes "CustomDeviceProperties;Database".
            int containerIndex = custPropCurCell.PropPath.IndexOf("CustomDeviceProperties");
            oldPathNoDev = oldPathNoDev.Substring(containerIndex);

            string valueTag = oldPathNoDev + ";xs-choice;value";
            JToken container = CommsConfigReader.GetJTokenByPathNoJArray(deviceJToken, oldPathNoDev);

            JToken childFormer = CommsConfigReader.GetJTokenByPathNoJArray(deviceJToken, valueTag);
            string selOldValueStr = childFormer.ToString(Formatting.None);

            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref selOldValueStr);

            string selOldPath = oldPathNoDev + ";" + selOldValueStr;
            JToken selChildOld = CommsConfigReader.GetJTokenByPathNoJArray(deviceJToken, selOldPath);

            if (container != null && childFormer != null && selChildOld != null && selChildOld.Parent != null)
            {
              selChildOld.Parent.Remove();

              // create JObject
              JObject tmpJObject = new JObject();
              foreach (CustPropDesc subCustPropDesc in custPropCurCell.SubProperties)
              {
                if (subCustPropDesc.Tag.ToString() == curSelValue.ToString())
                {
                  JProperty jProp = new JProperty(subCustPropDesc.Name, subCustPropDesc.DefaultValue);
                  tmpJObject.Add(jProp);
                }
              }

              JObject jContainer = (JObject)container;
              jContainer.Add(new JProperty(curSelValue.ToString(), tmpJObject));

              childFormer.Replace(curSelValue.ToString());
            }
          }
          else
          {
            SetValueForDevProperties(curRow, custPropCurCell, ref deviceJToken);
          }
        }

        CommsConfigWriter.CurCommsconfig = jOCommsConfig.ToString(Formatting.None);
      }

    }

    /// <summary>
    /// As for channel properties, only non-SEQUENCE values are written, here into the given device
    /// token.
    /// </summary>
    private void SetValueForDevProperties(DataGridViewRow curRow, CustPropDesc custPropCurCell, ref JToken devJToken)
    {
      if (custPropCurCell.ValueType != EnumValueType.SEQUENCE)
      {
        CommsConfigWriter.SetDevPropValueByPath(custPropCurCell.PropPath, devJToken, custPropCurCell.Value);
      }
    }

    #endregion

    #region =============================================== [ Validating Values in Grid ]==================================================

    /// <summary>
    /// The new controller copies the last device as a template. On an Ethernet connection, every
    /// existing device must already have a non-empty ID; otherwise a warning is shown and nothing
    /// is added. The copy gets an empty ID and the lowest free name made of a fixed prefix and a
    /// counter. Names come from the grid's Name cells, so with counters 1 and 3 in use the loop
    /// stops at 2.
    /// </summary>
    private void _addControllerButton_Click(object sender, EventArgs e)
    {
      JObject jOCommsConfig = JObject.Parse(CommsConfigWriter.CurCommsconfig);
      JArray devices = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);
      bool isIDNotNull = true;
      if (devices != null)
      {
        int count = devices.Count;

        if (this._curChoice.Contains(EnumChannelChoice.Ethernet.ToString()))
        {
          for (int i = 0; i < count; i++)
          {
            JToken device = devices[i];
            JToken tmp = device["Device"]["ID"];
            if (tmp == null)
            {
              isIDNotNull = false;
              break;
            }

            string deviceId = tmp.ToString(Formatting.None);
            // A JSON string holding nothing serializes as two quote characters, which is the case
            // the last comparison catches.
            if (string.IsNullOrEmpty(deviceId) || deviceId == "" || deviceId == "\"\"")
            {
              isIDNotNull = false;
              break;
            }
          }

          if (!isIDNotNull)
          {
            string message = PVcSettingsPkgStrRes.BlankerEthernetControllerAddressMessage;
            MessageBox.Show(message, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK,
              MessageBoxIcon.Warning);
          }
        }

        if (isIDNotNull)
        {
          // Appended at index count, the new entry's ID and Name are edited in place; the stored
          // config is then replaced and the grid rebuilt from it.
          JToken tmp = devices[count - 1];
          if (tmp != null)
          {
            devices.Add(tmp);
            JToken newDevice = devices[count];
            JToken deviceName = newDevice["Device"]["Name"];
            JToken deviceId = newDevice["Device"]["ID"];
            deviceId.Replace(string.Empty);

            string newName = string.Empty;
            List<string> devicesNames = new List<string>();


            foreach (DataGridViewRow row in this._controllerGridView.Rows)
            {
              string deviceNameExisted = row.Cells["Name"].Value.ToString();
              devicesNames.Add(deviceNameExisted);
            }

            for (int counter = 1; true; counter++)
            {
              string advNewName = "PLC-" + counter;
              bool isIncrease = true;

              foreach (string deviceNameExisted in devicesNames)
              {
                if (deviceNameExisted.Equals(advNewName))
                {
                  isIncrease = false;
                  break;
                }
              }

              if (isIncrease)
              {
                newName = advNewName;
                break;
              }
            }

            deviceName.Replace(newName);
          }

          // Updated current commsconfig.json
          CommsConfigWriter.CurCommsconfig = jOCommsConfig.ToString(Formatting.None);
          SetupDevPropGrid();
        }
      }
    }

    /// <summary>
    /// At least one controller must remain: deleting every selected row is refused when it would
    /// leave none.
    /// </summary>
    private void _deleteControllersButton_Click(object sender, EventArgs e)
    {
      if (this._controllerGridView.SelectedRows.Count > 0)
      {
        if ((this._controllerGridView.Rows.Count - this._controllerGridView.SelectedRows.Count) >= 1)
        {
          string question = PVcSettingsPkgStrRes.GeneralDeleteControllersMessage;
          string caption = PVcSettingsPkgStrRes.ConfirmDeleteControllers;
          if (MessageBox.Show(question, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
          {
            List<int> validIdxes = new List<int>();

            foreach (DataGridViewRow row in this._controllerGridView.SelectedRows)
            {
              validIdxes.Add(row.Index);
            }
            // Indexes are removed from the highest down, so earlier removals cannot shift later
            // ones; with rows 1 and 3 selected, 3 goes first, then 1. Grid rows are used as device
            // indexes.
            validIdxes.Sort();

            JObject jOCommsConfig = JObject.Parse(CommsConfigWriter.CurCommsconfig);
            JArray devices = CommsConfigReader.GetJArrayOfDevices(jOCommsConfig);

            if (devices != null)
            {
              for (int del = validIdxes.Count - 1; del >= 0; --del)
              {
                devices.RemoveAt(validIdxes[del]);
              }

              CommsConfigWriter.CurCommsconfig = jOCommsConfig.ToString(Formatting.None);
              SetupDevPropGrid();
            }
          }
        }
        else
        {
          MessageBox.Show(PVcSettingsPkgStrRes.MinimumOneControllerMessage, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }

    /// <summary>
    /// Runs only while a cell is being edited. The descriptor range check comes first and stops
    /// validation when it rejects. MaxNode must be at least the row's StationAddress and the
    /// largest numeric controller ID. A station field must not exceed MaxNode and must not equal
    /// any controller's ID. Every rejection restores the editing text to the committed value, when
    /// it has one, and cancels the edit.
    /// </summary>
    private void _pvcSettingGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      // make sure that this cell is in edit mode now
      if (_pvcSettingGridView.EditingControl == null)
        return;

      DataGridViewCell cell = _pvcSettingGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
      CellValidatingAccordingXMLFile(e, cell);
      if (e.Cancel == true)
        return;

      #region Comparing MaxNode to StationAddress in Communication Settings Tab.
      if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
      {
        string selectedCol = _pvcSettingGridView.Columns[e.ColumnIndex].Name;
        if (selectedCol.Equals("MaxNode"))
        {
          #region MaxNode VS StationAddress
          string nodeStr = e.FormattedValue.ToString();
          if (!IsNameExist(_pvcSettingGridView, "StationAddress")) return;
          string stationAddresStr = _pvcSettingGridView.Rows[e.RowIndex].Cells["StationAddress"].Value.ToString();

          UInt32 stationAddresVal = UInt32.Parse(stationAddresStr);

          UInt32 nodeVal;
          bool isNodeValValid = UInt32.TryParse(nodeStr, out nodeVal);
          if (isNodeValValid)
          {
            if (nodeVal < stationAddresVal)
            {
              MessageBox.Show(PVcSettingsPkgStrRes.MaxNodeSmallerThanStationAddresMessages, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              if (cell.Value != null)
              {
                string curVal = cell.Value.ToString();
                if (!string.IsNullOrEmpty(curVal))
                {
                  _pvcSettingGridView.EditingControl.Text = curVal;
                }
              }

              e.Cancel = true;
              return;
            }

            #region MaxNode VS Controller IP
            if (!IsNameExist(_controllerGridView, "ID")) return;
            List<int> ctrlrIPValList = new List<int>();
            foreach (DataGridViewRow row in _controllerGridView.Rows)
            {
              object ctrlrIP = row.Cells["ID"].Value;
              if (ctrlrIP != null)
              {
                int ctrlrIPVal;
                bool isctrlrIPValValid = int.TryParse(ctrlrIP.ToString(), out ctrlrIPVal);
                if (isctrlrIPValValid)
                {
                  ctrlrIPValList.Add(ctrlrIPVal);
                }
              }
            }

            if (ctrlrIPValList.Count > 0)
            {
              ctrlrIPValList.Sort();
              // After sorting, the last element is the largest ID; with IDs 3, 7 and 5 and MaxNode
              // 6, the edit is refused.
              if (nodeVal < ctrlrIPValList[ctrlrIPValList.Count - 1])
              {
                string message = PVcSettingsPkgStrRes.MaxNodeSmallerThanControllerAddressMessage;
                MessageBox.Show(message, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK,
                  MessageBoxIcon.Warning);
                if (cell.Value != null)
                {
                  string curVal = cell.Value.ToString();
                  if (!string.IsNullOrEmpty(curVal))
                  {
                    _pvcSettingGridView.EditingControl.Text = curVal;
                  }
                }

                e.Cancel = true;
                return;
              }
            }
            #endregion
          }
          #endregion
        }
        else if (selectedCol.Equals("StationAddress") || selectedCol.Equals("StationNumber") || selectedCol.Equals("StationId"))
        {
          // A station value that does not parse as an unsigned integer skips both checks and is
          // left to the descriptor range check.
          string stationAddrdessStr = e.FormattedValue.ToString();
          UInt32 stationAddressVal;
          bool isValidStationAddr = UInt32.TryParse(stationAddrdessStr, out stationAddressVal);
          if (isValidStationAddr)
          {
            // if Station address > MaxNode, user should be warned
            if (this.IsNameExist(_pvcSettingGridView, "MaxNode"))
            {
              string maxNodeStr = _pvcSettingGridView.Rows[e.RowIndex].Cells["MaxNode"].Value.ToString();
              UInt32 maxNodeVal = UInt32.Parse(maxNodeStr);
              if (stationAddressVal > maxNodeVal)
              {
                string message = PVcSettingsPkgStrRes.StationAddressLargerThanMaxNodeMessage;
                MessageBox.Show(message, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK,
                  MessageBoxIcon.Warning);
                if (cell.Value != null)
                {
                  string oldVal = cell.Value.ToString();
                  if (!string.IsNullOrEmpty(oldVal))
                  {
                    _pvcSettingGridView.EditingControl.Text = oldVal;
                  }
                }

                // No return follows, so the controller comparison below still runs and can show a
                // second warning for the same edit.
                e.Cancel = true;
              }
            }

            #region .:Start of compare controller Address to PVc's Station Address:.
            // if controller address == Station source node Address , should be warned

            if (!IsNameExist(_controllerGridView, "ID")) return;
            foreach (DataGridViewRow row in _controllerGridView.Rows)
            {
              object ctrllerAddrStrObj = row.Cells["ID"].Value;
              if (ctrllerAddrStrObj != null)
              {
                int ctrllerAddrVal;
                bool isValidCtrllerAdd = int.TryParse(ctrllerAddrStrObj.ToString(), out ctrllerAddrVal);
                // this means user is trying change the controller address
                if (isValidCtrllerAdd && ctrllerAddrVal == stationAddressVal)
                {
                  string controllerName = row.Cells["Name"].Value.ToString();
                  string message = string.Format(PVcSettingsPkgStrRes.StationAddressConflictControllerAddressMessage, stationAddressVal, controllerName);
                  MessageBox.Show(message, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                  if (cell.Value != null)
                  {
                    string oldVal = cell.Value.ToString();
                    if (!string.IsNullOrEmpty(oldVal))
                    {
                      _pvcSettingGridView.EditingControl.Text = oldVal;
                    }
                  }
                  e.Cancel = true;

                  break;
                }
              }
            }

            #endregion .end [of compare controller address to PVc's Station Address]
          }
        }
      }
      #endregion
    }

    /// <summary>
    /// Limits come from the descriptor's MinValue and MaxValue; when only one is given, the other
    /// stays at the int extreme. When neither is given, or the cell is read-only, the value is not
    /// checked. Strings are checked by trimmed length: with limits 1 and 15, two spaces trim to
    /// length 0 and are refused. Types other than strings and unsigned ints pass unchecked.
    /// </summary>
    private void CellValidatingAccordingXMLFile(DataGridViewCellValidatingEventArgs e,
      DataGridViewCell curCell)
    {
      // Make sure that this cell is in edit mode now
      if (curCell.OwningColumn.DataGridView.EditingControl == null)
        return;

      // reverse check the value again
      if (curCell.Tag != null)
      {
        object val = e.FormattedValue;

        // read basic info from CustPropDesc
        var custProp = curCell.Tag as CustPropDesc;
        int minVal = int.MinValue;
        int maxVal = int.MaxValue;

        // If MaxValue && MinValue properties is empty, do not validate the cell
        if (!string.IsNullOrEmpty(custProp.MinValue) || !string.IsNullOrEmpty(custProp.MaxValue))
        {
          // If the row is ReadOnly, do not validate it.
          if (!curCell.ReadOnly)
          {
            if (!string.IsNullOrEmpty(custProp.MinValue))
              minVal = int.Parse(custProp.MinValue);

            if (!string.IsNullOrEmpty(custProp.MaxValue))
              maxVal = int.Parse(custProp.MaxValue);

            // validation according to XML file
            // here can not validation string required
            // however, the least char or at least a blank
            if (custProp.ValueType == EnumValueType.XS_STRING)
            {
              // When string is blank, convert it to be empty
              if (val == null)
              {
                val = string.Empty;
              }

              val = val.ToString().Trim();
              int strLen = val.ToString().Length;
              if (strLen < minVal)
              {
                string msg = string.Format(PVcSettingsPkgStrRes.InvalidStringLengthSmallerThanMinMessage, custProp.DispName, minVal, maxVal);
                MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (curCell.Value != null)
                {
                  string oldVal = curCell.Value.ToString();
                  if (!string.IsNullOrEmpty(oldVal))
                  {
                    curCell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
                  }
                }

                e.Cancel = true;
              }
              else if (strLen > maxVal)
              {
                string msg = string.Format(PVcSettingsPkgStrRes.InvalidStringLengthLargerThanMaxMessage, custProp.DispName, minVal, maxVal);
                MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (curCell.Value != null)
                {
                  string oldVal = curCell.Value.ToString();
                  if (!string.IsNullOrEmpty(oldVal))
                  {
                    curCell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
                  }
                }

                e.Cancel = true;
              }
            }
            else if (custProp.ValueType == EnumValueType.XS_UNSIGNEDINT)
            {
              int tmpVal;
              string msg = string.Empty;

              if (val != null)
              {
                string strVal = val.ToString();
                // isValid starts true and becomes false only for a whole number inside the limits,
                // so true here means reject: with limits 0 and 255, "300" and "abc" are refused
                // and "12" is accepted. int.TryParse is used, so a negative number passes when the
                // minimum allows it.
                bool isWholeNumber = int.TryParse(strVal, out tmpVal);
                bool isValid = true;
                if (isWholeNumber)
                {
                  if (tmpVal >= minVal && tmpVal <= maxVal)
                  {
                    isValid = false;
                  }
                }

                if (isValid)
                {
                  msg = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, custProp.DispName, val, minVal,
                    maxVal);
                  MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                  if (curCell.Value != null)
                  {
                    string oldVal = curCell.Value.ToString();
                    if (!string.IsNullOrEmpty(oldVal))
                    {
                      curCell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
                    }
                  }

                  e.Cancel = true;
                }
              }
              else
              {
                // A null formatted value is refused with an empty value in the message.
                msg = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, custProp.DispName, string.Empty, minVal,
                  maxVal);
                MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK,
                  MessageBoxIcon.Warning);
                if (curCell.Value != null)
                {
                  string oldVal = curCell.Value.ToString();
                  if (!string.IsNullOrEmpty(oldVal))
                  {
                    curCell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
                  }
                }

                e.Cancel = true;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs only while editing. Unlike the channel grid, it keeps going after the descriptor check
    /// cancels, so one edit can show several warnings. Names must differ from every other row's
    /// Name by exact, case-sensitive comparison. For IDs, the rules depend on the connection:
    /// Ethernet only forbids blanking an ID that had a value, and other connections compare numeric
    /// IDs with the channel row.
    /// </summary>
    private void _controllerGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      // make sure that this cell is in edit mode now
      if (_controllerGridView.EditingControl == null)
        return;

      // Validate according to XMLFile
      DataGridViewCell cell = _controllerGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
      CellValidatingAccordingXMLFile(e, cell);

      if (e.FormattedValue != null)
      {
        string curCol = _controllerGridView.Columns[e.ColumnIndex].Name;
        string enteredValue = e.FormattedValue.ToString();

        if (curCol == "Name")
        {
          List<string> devicesNames = new List<string>();
          foreach (DataGridViewRow row in this._controllerGridView.Rows)
          {
            // ignore itself
            if (row.Index != e.RowIndex)
            {
              devicesNames.Add(row.Cells["Name"].Value.ToString());
            }
          }

          foreach (string devicesName in devicesNames)
          {
            if (enteredValue.Equals(devicesName))
            {
              string x = string.Format(PVcSettingsPkgStrRes.ControllerNameExistedMessage, devicesName);
              MessageBox.Show(x, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              if (cell.Value != null)
              {
                string oldVal = cell.Value.ToString();
                if (!string.IsNullOrEmpty(oldVal))
                {
                  cell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
                }
              }

              e.Cancel = true;
              break;
            }
          }
        }
        else if (curCol == "ID")
        {
          if (this._curChoice.Contains("Ethernet"))
          {
            if (cell.Value != null)
            {
              // When user did not input anything, it is OK.
              string oldValue = cell.Value.ToString().Trim();
              if (!string.IsNullOrEmpty(oldValue))
              {
                // Length of the newly typed address; zero means the user cleared an ID that had a
                // value.
                int minLength = (e.FormattedValue != null) ? e.FormattedValue.ToString().Length : 0;

                if (minLength <= 0)
                {
                  string message = string.Format(PVcSettingsPkgStrRes.AddressMinimumLength1Message);
                  MessageBox.Show(message, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                  cell.OwningColumn.DataGridView.EditingControl.Text = oldValue;
                  e.Cancel = true;

                  return;
                }
              }
            }
          }
          else
          {
            int currentVal;
            bool isCurrentValValid;

            // Empty or non-numeric IDs are not compared with the channel row.
            if (!string.IsNullOrEmpty(enteredValue))
            {
              isCurrentValValid = int.TryParse(enteredValue, out currentVal);
              if (isCurrentValValid)
              {
                // Compare controller address with PVc's MaxNode Address
                if (this.IsNameExist(this._pvcSettingGridView, "MaxNode"))
                {
                  int maxNodeVal;

                  // since this is the first row(comm settings) of the _pvcSettingGridView, so 0
                  bool isMaxNodeValValid = int.TryParse(_pvcSettingGridView.Rows[0].Cells["MaxNode"].Value.ToString(), out maxNodeVal);
                  if (isMaxNodeValValid)
                  {
                    if (currentVal > maxNodeVal)
                    {
                      string message = string.Format(PVcSettingsPkgStrRes.ControllerAddressLargerThanMaxNodeMessage, maxNodeVal);
                      MessageBox.Show(message, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                      if (cell.Value != null)
                      {
                        string oldVal = cell.Value.ToString();
                        if (!string.IsNullOrEmpty(oldVal))
                        {
                          cell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
                        }
                      }
                      e.Cancel = true;
                    }
                  }
                }

                // if controller address == Station Addres , should be warned
                if (this.IsNameExist(this._pvcSettingGridView, "StationAddress"))
                {
                  this.ValidatingByCompareCtrllerAddrToPVcStationAddr(e, cell, currentVal, "StationAddress");
                }
                if (this.IsNameExist(this._pvcSettingGridView, "StationNumber"))
                {
                  this.ValidatingByCompareCtrllerAddrToPVcStationAddr(e, cell, currentVal, "StationNumber");
                }
                if (this.IsNameExist(this._pvcSettingGridView, "StationId"))
                {
                  this.ValidatingByCompareCtrllerAddrToPVcStationAddr(e, cell, currentVal, "StationId");
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only acts while editing. The channel grid has a single row, so its value is read from row 0;
    /// a controller ID equal to that station value is refused and the old text restored. The caller
    /// runs it once for each station column present, so each column can raise its own warning.
    /// </summary>
    private void ValidatingByCompareCtrllerAddrToPVcStationAddr(DataGridViewCellValidatingEventArgs e,
      DataGridViewCell curCell,
      int inputInt,
      string pvcAddressColName)
    {
      if (curCell.OwningColumn.DataGridView.EditingControl == null)
        return;

      if (IsNameExist(_pvcSettingGridView, pvcAddressColName))
      {
        int pvcAddrVal;

        // since this is the first row(comm settings) of the _pvcSettingGridView, so 0
        bool isPvcAddrValVali = int.TryParse(_pvcSettingGridView.Rows[0].Cells[pvcAddressColName].Value.ToString(), out pvcAddrVal);
        if (isPvcAddrValVali && inputInt == pvcAddrVal)
        {
          string message = string.Format(PVcSettingsPkgStrRes.ControllerAddressConflictStationAddressMessage, pvcAddrVal);
          MessageBox.Show(message, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);

          if (curCell.Value != null)
          {
            string oldVal = curCell.Value.ToString();
            if (!string.IsNullOrEmpty(oldVal))
            {
              curCell.OwningColumn.DataGridView.EditingControl.Text = oldVal;
            }
          }

          e.Cancel = true;
        }
      }
    }

    #endregion

    #region =================================================== [ Empty values in Grid ]=============================================
    /// <summary>
    /// This method provides the dataSet to create the communication settings reports.
    /// </summary>
    public void GetCommDataSets(out DataTable pvcCommSettingsDS,
      out DataTable controllerSettingsDS,
      out string protocol,
      out string connection, 
      ref ReportSettings pvcReportSettings, 
      ref ReportSettings contReportSettings)
    {
      protocol = string.Empty;
      connection = string.Empty;

      // Add the columns and the rows to the report DataTable
      pvcCommSettingsDS = new DataTable();

      if (_pvcSettingGridView.Visible)
      {
        foreach (DataGridViewColumn column in _pvcSettingGridView.Columns)
        {
          if (column.Visible)
          {
            pvcCommSettingsDS.Columns.Add(column.Name, typeof(string));
            pvcReportSettings.HeaderText.Add(column.HeaderText);

            pvcReportSettings.ColumnWidths.Add("1.125in");
            pvcReportSettings.TextAlign.Add("Left"); // Titles are always Left.
          }
        }

        // Add the rows to the report DataTable
        foreach (DataGridViewRow row in _pvcSettingGridView.Rows)
        {
          if (!row.IsNewRow)
          {
            DataRow dataRow = pvcCommSettingsDS.NewRow();

            for (int i = 0; i < _pvcSettingGridView.Columns.Count; i++)
            {
              if (_pvcSettingGridView.Columns[i].Visible)
              {
                dataRow[i] = row.Cells[i].FormattedValue == null ? string.Empty : row.Cells[i].FormattedValue.ToString();

                // Translate False and True.
                if (dataRow[i].ToString().ToUpperInvariant() == "TRUE")
                {
                  dataRow[i] = PVcSettingsPkgStrRes.True;
                }
                if (dataRow[i].ToString().ToUpperInvariant() == "FALSE")
                {
                  dataRow[i] = PVcSettingsPkgStrRes.False;
                }
              }
            }

            pvcCommSettingsDS.Rows.Add(dataRow);
          }
        }
      }
      else
      {
        // The report still needs at least one column, so a placeholder with matching header, width
        // and alignment entries is added.
        pvcCommSettingsDS.Columns.Add("Dummy", typeof(string));
        pvcReportSettings.HeaderText.Add("Dummy");

        pvcReportSettings.ColumnWidths.Add("1.125in");
        pvcReportSettings.TextAlign.Add("Left"); // Titles are always Left.
      }

      controllerSettingsDS = new DataTable();

      foreach (DataGridViewColumn column in _controllerGridView.Columns)
      {
        if (column.Visible)
        {
          controllerSettingsDS.Columns.Add(column.Name, typeof(string));
          contReportSettings.HeaderText.Add(column.HeaderText);

          contReportSettings.ColumnWidths.Add("1.125in");
          contReportSettings.TextAlign.Add("Left"); // Titles are always Left.
        }
      }

      // Add the rows to the report DataTable
      foreach (DataGridViewRow row in _controllerGridView.Rows)
      {
        if (!row.IsNewRow)
        {
          DataRow dataRow = controllerSettingsDS.NewRow();

          for (int i = 0; i < _controllerGridView.Columns.Count; i++)
          {
            if (_controllerGridView.Columns[i].Visible)
            {
              dataRow[i] = row.Cells[i].FormattedValue == null ? string.Empty : row.Cells[i].FormattedValue.ToString();

              // Translate False and True.
              if (dataRow[i].ToString().ToUpper() == "TRUE")
              {
                dataRow[i] = PVcSettingsPkgStrRes.True;
              }
              if (dataRow[i].ToString().ToUpper() == "FALSE")
              {
                dataRow[i] = PVcSettingsPkgStrRes.False;
              }
            }
          }

          controllerSettingsDS.Rows.Add(dataRow);
        }
      }

      // This first assignment is always overwritten below by the radio-button branch.
      connection = this._curChoice;
      if (this.m_EthernetRdoBtn.Checked)
      {
        connection = PVcSettingsPkgStrRes.Ethernet;
        protocol = this._ethernetComboBox.Text;
      }
      else
      {
        connection = PVcSettingsPkgStrRes.Serial;
        protocol = this._serialComboBox.Text;
      }
    }

    #endregion

  }
}
