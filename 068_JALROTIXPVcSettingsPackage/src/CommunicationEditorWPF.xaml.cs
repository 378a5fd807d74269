/*
 * Hosts a WinForms layout inside a WPF user control so the user can edit a communication
 * configuration. The configuration is kept as one JSON string in CommsConfigWriter.CurCommsconfig.
 * A driver combo box picks the protocol, one grid shows the channel settings and a second grid
 * shows one row per controller device. Loading goes through UpdateUIAccordingCommsConfig, which
 * sets _curProtocol and _curChoice, and then ProtocolChanged builds a SchemaParser and SetupGrid
 * rebuilds both grids from CustPropDesc lists. Each edit or button click parses the current JSON,
 * changes tokens and writes the whole string back, while formatting handlers enable or gray out
 * cells. Boolean dummy-click flags mark programmatic control changes so that their event handlers
 * skip the reload work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Media;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Microsoft.VisualStudio.Shell;

using JALROTIX.PVcSettingsPackage.Communication;
using JALROTIX.PVcSettingsPackage.Communication.CommXmlParser;

//winform
using WF = System.Windows.Forms;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.PVcPrjOrgPackage.Interfaces;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Interaction logic for CommunicationEditorWPF.xaml
    /// </summary>
    public partial class CommunicationEditorWPF : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Semicolon-separated JSON paths handed to CommsConfigReader.GetJTokenByPathNoJArray in
        /// the encapsulation checkbox handler. Each one names a section under the single channel
        /// object, and adding or removing these sections switches the channel between its serial
        /// form and its encapsulated forms.
        /// </summary>
        private const string CHANNEL_PATH = "Project;ChannelList;Channel";
        private const string SERIAL_PATH = "Project;ChannelList;Channel;Serial";
        private const string ENETENCAPS_PATH = "Project;ChannelList;Channel;EthernetEncapsulation";
        private const string UENETENCAPS_PATH = "Project;ChannelList;Channel;UnsolicitedEthernetEncapsulation";
        /// <summary>
        /// Bare property names used when an encapsulation section is added to the channel or to
        /// each device. ENETENCAPS is also matched in PopulateCustomProperties to decide whether
        /// the EthernetEncapsulation group's children become controller columns.
        /// </summary>
        private const string ENETENCAPS = @"EthernetEncapsulation";
        private const string UENETENCAPS = @"UnsolicitedEthernetEncapsulation";
        private const string SAVE_NETWORKADAPTER_DEFAULT = "{\"NetworkAdapter\":\"Default\"}";

        #region Members
        /// <summary>
        /// Connection group of the selected driver, copied from DriverPropDesc.Connection by
        /// SetCurChoiceByDriverKey. Code tests it with Contains against the Serial and Ethernet
        /// enum names. One driver key sets it to empty, so neither test passes for that driver, and
        /// with no matching driver it keeps its previous value.
        /// </summary>
        private string _curChoice = string.Empty;
        /// <summary>
        /// Replaced by every ProtocolChanged call for the current protocol. The formatting rules,
        /// the column builders and IsInTokensNoSaveIfDisabled all read it, so ProtocolChanged has
        /// to have run before the grids are set up or formatted.
        /// </summary>
        private SchemaParser _schemaParser;
        /// <summary>
        /// Decided from the driver key by SetCurProtocolByDriverKey. It selects the controller-cell
        /// rule set in ApplyRulesToControllerCell, the combo box branch in
        /// UpdateUIAccordingCommsConfig and the schema that ProtocolChanged loads.
        /// </summary>
        private EnumCommProtocol _curProtocol;
        /// <summary>
        /// Both parsers run Process once, in InitializeEditor. The driver extractor supplies the
        /// combo box list and the Ethernet and Serial driver lists. The server-main parser supplies
        /// the serial, device, encapsulation and write optimization descriptor lists that the grids
        /// and dialogs use.
        /// </summary>
        private DriverInfoExtractor _driverInfoExtractor;
        private ServermainParser _servermainParser;
        /// <summary>
        /// Bold font shared by the controller section heading and the settings section heading.
        /// </summary>
        private System.Drawing.Font font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
        /// <summary>
        /// True only while the encapsulation checkbox is checked and the schema supports ethernet
        /// encapsulation. PopulateCustomProperties expands the EthernetEncapsulation group into
        /// controller columns only while this is true, and the checkbox handler uses it to choose
        /// which JSON rewrite to make.
        /// </summary>
        private bool _isEtheEncapVisibleInControView = false;
        /// <summary>
        /// Each flag is raised just before code changes the checkbox or the combo box selection, so
        /// that the matching event handler does nothing for that change. ResetClickFlag lowers all
        /// three flags once the programmatic update has finished.
        /// </summary>
        private bool _isEECheckboxDummyClick = false;
        private bool _isSerialComboxDummyClick = false;
        private bool _isEthernetComboxDummyClick = false;
        /// <summary>
        /// Row and flag pairs that the CurrentCellDirtyStateChanged handlers record after they
        /// commit an edit in a choice column. On the next CellFormatting event for that grid, the
        /// stored row is used instead of the event's row, rules are reapplied to every cell in it,
        /// and the flag is cleared.
        /// </summary>
        private int _settingDirtyRow;
        private bool _settingDirtyUpdate;
        private int _controllerDirtyRow;
        private bool _controllerDirtyUpdate;

        // winform controls hosted in the WinformPanel
        private WF.TableLayoutPanel tableLayoutPanel2 = new WF.TableLayoutPanel();
        /// <summary>
        /// WinForms controls created at field initialization and arranged by
        /// InitializeWinformComponent inside WinformPanel. Because they already exist here, the
        /// constructor can set grid options and attach events before the layout is built.
        /// </summary>
        private WF.Panel _promptMessagePanel = new WF.Panel();
        private WF.Panel _SettingTitlePanel = new WF.Panel();
        private WF.DataGridView _pvcSettingGridView = new WF.DataGridView();
        private WF.Panel _twoButtonPanel = new WF.Panel();
        private WF.Panel _labelLinePanel = new WF.Panel();
        private WF.DataGridView _controllerGridView = new WF.DataGridView();
        private WF.Label _promptMessageLabel = new WF.Label();
        private WF.Label _controllerLabel = new WF.Label();
        private WF.Panel _panelCheckEthernetEncap = new WF.Panel();
        private WF.Button _writeOptiButton = new WF.Button();
        private WF.Label _settingTitleLabel = new WF.Label();
        private WF.Button _buttonEtherEncaps = new WF.Button();
        private WF.Label label1 = new WF.Label();
        private WF.CheckBox _EncapsuCheckBox = new WF.CheckBox();
        private WF.Button _addControllerButton = new WF.Button();
        private WF.Button _deleteControllersButton = new WF.Button();
        private WF.Label line = new WF.Label();
        private WF.Label line2 = new WF.Label();

        #endregion

        #region Constructors
        /// <summary>
        /// The order of steps matters here. The WinForms layout has to exist before
        /// InitializeEditor runs, because loading the runtime configuration ends in
        /// ProtocolChanged, which sets label text, changes panel visibility and rebuilds both
        /// grids.
        /// </summary>
        public CommunicationEditorWPF()
        {
            InitializeComponent();

            // Disable the auto sizing for the row
            this._pvcSettingGridView.AllowUserToResizeRows = false;
            this._controllerGridView.AllowUserToResizeRows = false;

            // registe the required events
            this.HandleDataGridViewEvents();

            // Subscribing the close and save events
            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // The project organizer service can be missing. In that case the editor still works,
            // but pending cell edits are not cleaned up when the project closes or the
            // communication settings are saved.
            if (prjOrgService != null)
            {
                EventHandler<EventArgs> closeHandler = new EventHandler<EventArgs>(this.OnApplicationClosed);
                EventHandler<EventArgs> saveHandler = new EventHandler<EventArgs>(this.OnApplicationSaved);
                // On close and on communication save, any half-finished cell edit is discarded
                // before the configuration is used elsewhere.
                prjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.EVENT_PROJECT_CLOSED, closeHandler);
                prjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.EVENT_SAVE_COMMUNICATION_CHANGED, saveHandler);
            }

            this.InitializeWinformComponent();

            this.InitializeEditor();
        }

        /// <summary>
        /// Builds the hosted layout. tableLayoutPanel2 stacks seven rows from top to bottom: the
        /// encapsulation checkbox panel, the controller heading with its rule, the add and delete
        /// buttons, the controller grid, the settings heading with the write optimization button,
        /// the prompt label and the settings grid. Nested table layouts place their items side by
        /// side in column order. The sizes set here are only starting values, because
        /// Grid_SizeChanged later fits the outer panel and both grids to the host width.
        /// </summary>
        private void InitializeWinformComponent()
        {
            // 
            // WinformPanel
            // 
            this.WinformPanel.AutoScroll = true;
            this.WinformPanel.Controls.Add(this.tableLayoutPanel2);

            //
            // tableLayoutPanel2
            //
            this.tableLayoutPanel2.Controls.Add(this._panelCheckEthernetEncap, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._labelLinePanel, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._twoButtonPanel, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._controllerGridView, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this._SettingTitlePanel, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this._promptMessageLabel, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this._pvcSettingGridView, 0, 6);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.Height = 420;
            this.tableLayoutPanel2.Width = 950;

            //
            // tableLayoutPanel5
            //
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            // The checkbox, its caption and the unsolicited encapsulation button sit in columns 0,
            // 1 and 2 of a single row.
            this._panelCheckEthernetEncap.Controls.Add(tableLayoutPanel5);
            this._panelCheckEthernetEncap.Name = "_panelCheckEthernetEncap";
            this._panelCheckEthernetEncap.Width = 900;
            this._panelCheckEthernetEncap.Height = 25;

            tableLayoutPanel5.Controls.Add(this._buttonEtherEncaps, 2, 0);
            tableLayoutPanel5.Controls.Add(this.label1, 1, 0);
            tableLayoutPanel5.Controls.Add(this._EncapsuCheckBox, 0, 0);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.Width = 867;

            //Unsolicited Encapsulation
            this._buttonEtherEncaps.Name = "_buttonEtherEncaps";
            this._buttonEtherEncaps.UseVisualStyleBackColor = true;
            this._buttonEtherEncaps.Text = PVcSettingsPkgStrRes._buttonEtherEncaps;
            this._buttonEtherEncaps.AutoSize = true;
            // Opens a modal editor for the unsolicited encapsulation descriptor list. The button
            // is visible only when the checkbox is checked and the schema supports unsolicited
            // encapsulation.
            this._buttonEtherEncaps.Click += new System.EventHandler(this._buttonEtherEncaps_Click);
            this._buttonEtherEncaps.Margin = new System.Windows.Forms.Padding(0, 0, 0, 50);

            //
            // Use Etherent Encapsulation
            // 
            this.label1.Name = "label1";
            this.label1.Text = PVcSettingsPkgStrRes.UseEthernetEncapsulation;
            this.label1.AutoSize = true;

            // 
            // _EncapsuCheckBox
            // 
            this._EncapsuCheckBox.Name = "_EncapsuCheckBox";
            this._EncapsuCheckBox.UseVisualStyleBackColor = true;
            // A user toggle rewrites the channel JSON between its serial and encapsulated forms. A
            // toggle made while _isEECheckboxDummyClick is set is ignored.
            this._EncapsuCheckBox.CheckedChanged += new System.EventHandler(this._EncapsuCheckBox_CheckedChanged);
            this._EncapsuCheckBox.AutoSize = true;

            //
            // tablelayout for the labels and line
            //
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel1.Width = 900;
            tableLayoutPanel1.Height = 32;

            // 
            // _labelLinePanel
            //
            tableLayoutPanel1.Controls.Add(this._controllerLabel, 0, 0);
            tableLayoutPanel1.Controls.Add(this.line, 1, 0);
            this._labelLinePanel.Controls.Add(tableLayoutPanel1);
            this._labelLinePanel.Width = 900;
            this._labelLinePanel.Height = 32;

            // 
            // _controllerLabel
            // 
            this._controllerLabel.Name = "_controllerLabel";
            this._controllerLabel.Text = PVcSettingsPkgStrRes._controllerLabel;
            this._controllerLabel.AutoSize = true;
            this._controllerLabel.Font = this.font;

            // A 2-pixel label with a 3D border serves as the horizontal rule beside the section
            // heading. line2 further down uses the same settings.
            line.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            line.Height = 2;
            line.Width = 900;
            line.Margin = new System.Windows.Forms.Padding(0, 8, 0, 10);
            line.BackColor = System.Drawing.Color.Black;

            //
            // tablelayout to hold 2 buttons
            //
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel4.Width = 900;
            tableLayoutPanel4.Height = 30;
            tableLayoutPanel4.Controls.Add(this._addControllerButton, 0, 0);
            tableLayoutPanel4.Controls.Add(this._deleteControllersButton, 1, 0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";

            this._twoButtonPanel.Controls.Add(tableLayoutPanel4);
            this._twoButtonPanel.Name = "_twoButtonPanel";
            this._twoButtonPanel.Width = 900;
            this._twoButtonPanel.Height = 30;

            // 
            // _addControllerButton
            // 
            this._addControllerButton.Name = "_addControllerButton";
            this._addControllerButton.UseVisualStyleBackColor = true;
            this._addControllerButton.Text = PVcSettingsPkgStrRes._addControllerButton;
            this._addControllerButton.AutoSize = true;
            this._addControllerButton.Click += new System.EventHandler(this._addControllerButton_Click);

            // 
            // _deleteControllersButton
            // 
            this._deleteControllersButton.Name = "_deleteControllersButton";
            this._deleteControllersButton.UseVisualStyleBackColor = true;
            this._deleteControllersButton.Text = PVcSettingsPkgStrRes._deleteControllersButton;
            this._deleteControllersButton.AutoSize = true;
            this._deleteControllersButton.Click += new System.EventHandler(this._deleteControllersButton_Click);

            // 
            // _controllerGridView
            // 
            this._controllerGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._controllerGridView.Name = "_controllerGridView";
            this._controllerGridView.RowTemplate.Height = 24;
            this._controllerGridView.Height = 125;
            // CellValidating runs before the value is committed and can cancel the edit and put
            // the old text back. CellValueChanged then writes the accepted value into the JSON
            // configuration.
            this._controllerGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._controllerGridView_CellValueChanged);
            this._controllerGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this._controllerGridView_CellValidating);

            // 
            // _settingTitleLabel
            // 
            System.Drawing.Point location = new System.Drawing.Point(3, 20);

            //
            // tablelayoutpanel
            //
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            // The settings heading and its rule share one row at (3, 20) inside
            // _SettingTitlePanel. The write optimization button is placed at (3, 50) in the same
            // 75-pixel-high panel, below them.
            tableLayoutPanel3.Controls.Add(this._settingTitleLabel, 0, 0);
            tableLayoutPanel3.Controls.Add(this.line2, 1, 0);
            tableLayoutPanel3.Width = 900;
            tableLayoutPanel3.Location = location;

            this._settingTitleLabel.Name = "_settingTitleLabel";
            this._settingTitleLabel.Text = PVcSettingsPkgStrRes._settingTitleLabel;
            this._settingTitleLabel.AutoSize = true;
            this._settingTitleLabel.Font = this.font;
            this._settingTitleLabel.Location = location;

            line2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            line2.Height = 2;
            line2.Width = 900;
            line2.Margin = new System.Windows.Forms.Padding(0, 8, 0, 10);
            line2.BackColor = System.Drawing.Color.Black;

            // 
            // _SettingTitlePanel
            // 
            this._SettingTitlePanel.Controls.Add(this._writeOptiButton);
            this._SettingTitlePanel.Controls.Add(tableLayoutPanel3);
            this._SettingTitlePanel.Name = "_SettingTitlePanel";
            this._SettingTitlePanel.Width = 900;
            this._SettingTitlePanel.Height = 75;

            // 
            // _writeOptiButton
            // 
            System.Drawing.Point writeOptimizationLocation = new System.Drawing.Point(3, 50);

            this._writeOptiButton.Name = "_writeOptiButton";
            this._writeOptiButton.Text = PVcSettingsPkgStrRes._writeOptiButton;
            this._writeOptiButton.AutoSize = true;
            this._writeOptiButton.UseVisualStyleBackColor = true;
            this._writeOptiButton.Location = writeOptimizationLocation;
            // Opens a modal editor for the server-main write optimization descriptors, whose
            // values ProtocolChanged fills from the configuration.
            this._writeOptiButton.Click += new System.EventHandler(this._writeOptiButton_Click);

            // 
            // _promptMessageLabel
            // 
            this._promptMessageLabel.Name = "_promptMessageLabel";
            this._promptMessageLabel.Text = PVcSettingsPkgStrRes._promptMessageLabel;
            this._promptMessageLabel.AutoSize = true;
            this._promptMessageLabel.Height = 43;
            this._promptMessageLabel.Width = 593;
            // Shown in place of the settings grid when the schema reports no channel properties.
            // ProtocolChanged and SetupChannelPropGrid always set this label and the grid to
            // opposite visibility.
            this._promptMessageLabel.Visible = true;

            // 
            // _pvcSettingGridView
            // 
            this._pvcSettingGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._pvcSettingGridView.Name = "_pvcSettingGridView";
            this._pvcSettingGridView.RowTemplate.Height = 24;
            this._pvcSettingGridView.Height = 98;
            this._pvcSettingGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._pvcSettingGridView_CellValueChanged);
            this._pvcSettingGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this._pvcSettingGridView_CellValidating);
        }

        /// <summary>
        /// Parses the server-main and driver descriptions, fills the driver combo box and then
        /// loads the runtime configuration. Both combo box dummy flags are raised first, so that
        /// selecting the loaded driver is not treated as a user choice. Such a choice would
        /// reinitialize the configuration from defaults. ResetClickFlag lowers the flags at the
        /// end.
        /// </summary>
        public void InitializeEditor()
        {
            // Initialize PVCDS configuration
            this._servermainParser = new ServermainParser();
            this._servermainParser.Process();

            // Read the drivers information
            this._driverInfoExtractor = new DriverInfoExtractor();
            this._driverInfoExtractor.Process();

            this._isSerialComboxDummyClick = true;
            this._isEthernetComboxDummyClick = true;
            //Changing Default value for allenbrddley_dh485, because it's not listed properly in PVCDS_Drivers.dll
            foreach (DriverPropDesc item in this._driverInfoExtractor.AllDrivers)
            {
                // When this one driver's Connection is empty, it is given Serial and a matching
                // description, so that it appears in the Serial group of the combo box.
                // SelectionChanged treats an empty Connection and Serial the same way.
                if (item.Key == "allenbradley_dh485" && item.Connection == "")
                {
                    item.Connection = "Serial";
                    item.Description = "Serial" + " | " + item.Text;
                }
            }

            // Drivers are grouped by their Connection value. SelectedValuePath Key lets code
            // select a driver by assigning its key string to SelectedValue, as
            // UpdateUIAccordingCommsConfig does.
            ListCollectionView collectionView = new ListCollectionView(this._driverInfoExtractor.AllDrivers);
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Connection"));
            this.m_driverComboBox.ItemsSource = collectionView;
            this.m_driverComboBox.SelectedValuePath = "Key";
            // A failed read from runtime leaves the grids empty, but the dummy flags are still
            // reset on the next line.
            this.GetSettingConfigFromRuntime();
            this.ResetClickFlag();
        }
        #endregion Constructors

        #region DataGridView Events
        /// <summary>
        /// This function register all the exist events in current datagridview
        /// </summary>
        private void HandleDataGridViewEvents()
        {
            // The formatting handlers apply the enable and disable rules. The DataError handlers
            // only log, and because a handler is attached, the grid does not show its default
            // error dialog. The dirty-state handlers commit choice edits at once, so dependent
            // cells update without the user leaving the cell.
            this._pvcSettingGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._pvcSettingGridView_CellFormatting);
            this._controllerGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._controllerGridView_CellFormatting);
            this._controllerGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._controllerGridView_DataError);
            this._pvcSettingGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._pvcSettingGridView_DataError);

            this._pvcSettingGridView.CurrentCellDirtyStateChanged += new EventHandler(this._pvcSettingGridView_CurrentCellDirtyStateChanged);
            this._controllerGridView.CurrentCellDirtyStateChanged += new EventHandler(this._controllerGridView_CurrentCellDirtyStateChanged);
        }

        /// <summary>
        /// handling data error of the controller grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _controllerGridView_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
            this.onDataError(e);
        }

        private void _pvcSettingGridView_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
            this.onDataError(e);
        }

        /// <summary>
        /// Writes the row, the column and the exception message, and then the exception source, to
        /// trace output. Nothing is shown to the user, and the event arguments are not changed.
        /// </summary>
        private void onDataError(System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
            int col = e.ColumnIndex;
            int row = e.RowIndex;
            // Write the error to the trace output.
            string debugString = String.Format(
                "Data error at row: {0}, column: {1}, {2}.",
                row, col, e.Exception.Message);
            System.Diagnostics.Trace.WriteLine(debugString);
            System.Diagnostics.Trace.WriteLine(e.Exception.Source);
        }

        /// <summary>
        /// Runs for each cell being formatted. When a Protocol or FlowControl edit has just been
        /// committed, curRow is the stored dirty row rather than the row of the cell being
        /// formatted, so a single formatting event refreshes the whole edited row. The
        /// protocol-choice rules apply only to the two serial-type protocols tested below. The
        /// ManualRTS rule applies only to serial channels without encapsulation.
        /// </summary>
        private void _pvcSettingGridView_CellFormatting(object sender, WF.DataGridViewCellFormattingEventArgs e)
        {
            int curRow = this._settingDirtyUpdate ? this._settingDirtyRow : e.RowIndex;
            int curCol = e.ColumnIndex;
            if (this._curProtocol == EnumCommProtocol.DF1 || this._curProtocol == EnumCommProtocol.AB_MICRO800_SERIAL)
            {
                // Header cells arrive with index -1 and are skipped.
                if (curRow < 0 || curCol < 0)
                    return;

                DataGridViewRow curRowData = this._pvcSettingGridView.Rows[curRow];
                if (this._settingDirtyUpdate)
                {
                    // Clearing the flag here makes this event the only one that does the whole-row
                    // pass. If both blocks apply, the second block finds the flag already cleared
                    // and handles only the cell at curCol in the stored row.
                    this._settingDirtyUpdate = false;
                    foreach (DataGridViewCell curCell in curRowData.Cells)
                    {
                        this.ApplyChoiceRulesToSettingCell(e, curRow, curCell);
                    }
                }
                else
                {
                    DataGridViewCell curCell = curRowData.Cells[curCol];
                    this.ApplyChoiceRulesToSettingCell(e, curRow, curCell);
                }
            }

            // Matches the condition SetupChannelPropGrid uses to decide whether the server-main
            // serial columns, including ManualRTS, are present.
            if ((this._curChoice.Contains(EnumChannelChoice.Serial.ToString())) && !this._EncapsuCheckBox.Checked)
            {
                if (curRow < 0 || curCol < 0)
                    return;

                DataGridViewRow curRowData = this._pvcSettingGridView.Rows[curRow];
                if (this._settingDirtyUpdate)
                {
                    this._settingDirtyUpdate = false;
                    foreach (WF.DataGridViewCell curCell in curRowData.Cells)
                    {
                        this.ApplyServerMainRulesToSerial(curCell, e);
                    }
                }
                else
                {
                    DataGridViewCell curCell = curRowData.Cells[curCol];
                    this.ApplyServerMainRulesToSerial(curCell, e);
                }
            }
        }

        /// <summary>
        /// Uses the same dirty-row scheme as the settings grid, triggered by ModelInfo and Database
        /// edits. Each cell first gets the protocol's model rules and then the database choice
        /// rules.
        /// </summary>
        private void _controllerGridView_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            int curRow = this._controllerDirtyUpdate ? this._controllerDirtyRow : e.RowIndex;
            int curCol = e.ColumnIndex;


            if (curRow < 0 || curCol < 0)
                return;
            // Rows[curRow] is valid because both indexes were checked above to be non-negative.
            DataGridViewRow curRowData = this._controllerGridView.Rows[curRow];
            if (this._controllerDirtyUpdate)
            {
                this._controllerDirtyUpdate = false;
                foreach (DataGridViewCell curCell in curRowData.Cells)
                {
                    this.ApplyRulesToControllerCell(curCell, e);
                    this.ApplyChoiceRulesToControllerCell(e, curRow, curCell);

                }
            }
            else
            {
                DataGridViewCell curCell = curRowData.Cells[curCol];
                this.ApplyRulesToControllerCell(curCell, e);
                this.ApplyChoiceRulesToControllerCell(e, curRow, curCell);
            }
        }

        //Event handler to apply changes in datagridview cell which is marked dirty
        private void _pvcSettingGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Only columns whose value drives other cells are committed right away. CommitEdit
            // moves the combo box selection into the cell value, which raises CellValueChanged and
            // so writes the JSON. The recorded row then lets the next formatting event refresh
            // every dependent cell. Edits in other columns stay open until the user leaves the
            // cell.
            DataGridViewCell curCell = this._pvcSettingGridView.CurrentCell;
            int row = curCell.RowIndex;
            if (this._pvcSettingGridView.Columns[curCell.ColumnIndex].Name == "Protocol" || this._pvcSettingGridView.Columns[curCell.ColumnIndex].Name == "FlowControl")
            {
                if (this._pvcSettingGridView.IsCurrentCellDirty)
                {
                    this._pvcSettingGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    this._settingDirtyUpdate = true;
                    this._settingDirtyRow = row;
                }
            }
        }

        //Event handler to apply changes in datagridview cell which is marked dirty
        private void _controllerGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Controller-grid counterpart of the handler above, keyed to the ModelInfo and
            // Database columns.
            DataGridViewCell curCell = this._controllerGridView.CurrentCell;
            int row = curCell.RowIndex;
            if (this._controllerGridView.Columns[curCell.ColumnIndex].Name == "ModelInfo" || this._controllerGridView.Columns[curCell.ColumnIndex].Name == "Database")
            {
                if (this._controllerGridView.IsCurrentCellDirty)
                {
                    this._controllerGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    this._controllerDirtyUpdate = true;
                    this._controllerDirtyRow = row;
                }
            }
        }

        #endregion DataGridView Events

        #region DataGridView Rules

        /// <summary>
        /// This function includes only the rules which is mentioned in the SchemaParser.cs
        /// </summary>
        /// <param name="e"></param>
        /// <param name="row"></param>
        /// <param name="curCell"></param>
        private void ApplyChoiceRulesToSettingCell(WF.DataGridViewCellFormattingEventArgs e, int row, WF.DataGridViewCell curCell)
        {
            // The Protocol cell's Tag holds a choice descriptor whose SubProperties each carry, in
            // their Tag, the choice value they belong to. A listed dependent cell is enabled only
            // when a sub-property has the same name and a Tag equal to the current choice. In that
            // case, the sub-property's PropPath is copied into the cell's own descriptor, so that
            // later writes go under the selected choice. Example: with Protocol set to B, a
            // SlavePollDelay cell is enabled only if a SlavePollDelay sub-property tagged B
            // exists; otherwise it is grayed.
            if (this.IsNameExist(curCell.OwningColumn.DataGridView, "Protocol"))
            {
                DataGridViewCell protocolChoiceCell = curCell.OwningColumn.DataGridView.Rows[row].Cells["Protocol"];
                string curCellName = curCell.OwningColumn.Name;
                if (protocolChoiceCell.Tag != null)
                {
                    CustPropDesc protocolCustProp = protocolChoiceCell.Tag as CustPropDesc;
                    if (curCellName == "OnlyAcceptResponsesForStationNum" || curCellName == "SlavePollDelay" || curCellName == "OnlyAcceptResponsesForStationId")
                    {
                        string protocolChoice = (string)protocolChoiceCell.Value;
                        bool containedInProtocolChoiceNode = true;
                        CustPropDesc appliedCustProp = protocolCustProp;
                        foreach (CustPropDesc subProtocolProp in protocolCustProp.SubProperties)
                        {
                            if (curCellName == subProtocolProp.Name && protocolChoice == subProtocolProp.Tag.ToString())
                            {
                                containedInProtocolChoiceNode = false;
                                appliedCustProp = subProtocolProp;
                                //if this.tag is not null, update its proppath by subProtocol's property
                                if (curCell.Tag != null)
                                {
                                    CustPropDesc custProp = curCell.Tag as CustPropDesc;
                                    custProp.PropPath = subProtocolProp.PropPath;
                                }
                            }
                        }
                        // An empty cell gets a typed default value, taken from the matching
                        // sub-property, or from the parent choice descriptor when no sub-property
                        // matches.
                        if (curCell.Value == null)
                        {
                            curCell.Value = this.GetObjectValueOfString(appliedCustProp);
                        }
                        if (containedInProtocolChoiceNode)
                        {
                            this.DrawDisabledChoiceCellForSetting(curCell);
                            // FormattingApplied tells the grid that this value needs no further
                            // formatting during this paint.
                            e.FormattingApplied = true;
                        }
                        else
                        {
                            this.DrawEnabledChoiceCellForSetting(curCell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function includes only the rules which is mentioned in the SchemaParser.cs
        /// </summary>
        /// <param name="e"></param>
        /// <param name="row"></param>
        /// <param name="curCell"></param>
        private void ApplyChoiceRulesToControllerCell(WF.DataGridViewCellFormattingEventArgs e, int row, WF.DataGridViewCell curCell)
        {
            // Mirrors the settings-grid rule, using the Database column as the choice and five
            // dependent column names. It reuses the settings-grid draw methods, which change only
            // ReadOnly and the back color and never the JSON.
            if (this.IsNameExist(curCell.OwningColumn.DataGridView, "Database"))
            {
                DataGridViewCell databaseChoiceCell = curCell.OwningColumn.DataGridView.Rows[row].Cells["Database"];
                string curCellName = curCell.OwningColumn.Name;
                if (databaseChoiceCell.Tag != null)
                {
                    CustPropDesc databaseCustProp = databaseChoiceCell.Tag as CustPropDesc;
                    if (curCellName == "TagHierarchy" || curCellName == "ImposeArrayElementCountLimit" || curCellName == "ArrayElementCountLimit" || curCellName == "FileName" || curCellName == "DisplayDescriptions")
                    {
                        string databaseChoice = (string)databaseChoiceCell.Value;
                        bool containedInDatabaseChoiceNode = true;
                        CustPropDesc appliedCustProp = databaseCustProp;
                        // Every sub-property that matches updates appliedCustProp, so if several
                        // match, the last one in the list supplies the default value.
                        foreach (CustPropDesc subDatabaseProp in databaseCustProp.SubProperties)
                        {
                            if (curCellName == subDatabaseProp.Name && databaseChoice == subDatabaseProp.Tag.ToString())
                            {
                                containedInDatabaseChoiceNode = false;
                                appliedCustProp = subDatabaseProp;
                                if (curCell.Tag != null)
                                {
                                    CustPropDesc custProp = curCell.Tag as CustPropDesc;
                                    custProp.PropPath = subDatabaseProp.PropPath;
                                }
                            }
                        }
                        if (curCell.Value == null)
                        {
                            curCell.Value = this.GetObjectValueOfString(appliedCustProp);
                        }
                        if (containedInDatabaseChoiceNode)
                        {
                            this.DrawDisabledChoiceCellForSetting(curCell);
                            e.FormattingApplied = true;
                        }
                        else
                        {
                            this.DrawEnabledChoiceCellForSetting(curCell);
                        }
                    }
                }
            }
        }

                
        /// <summary>
        /// This function includes only the rules which is mentioned in the SchemaParser.cs
        /// </summary>
        /// <param name="curCell"></param>
        /// <param name="e"></param>
        private void ApplyRulesToControllerCell(WF.DataGridViewCell curCell, WF.DataGridViewCellFormattingEventArgs e)
        {
            // Picks the model-dependent rule set by protocol. Protocols without a branch here get
            // no model rules, so their controller cells keep whatever state they already have.
            if (this._curProtocol == EnumCommProtocol.DF1)
            {
                this.ApplyDF1RulesToControllerCell(curCell, e);
            }
            else if (this._curProtocol == EnumCommProtocol.AB_DH485)
            {
                this.ApplyDH485RulesToControllerCell(curCell, e);
            }
            else if (this._curProtocol == EnumCommProtocol.AB_ETHERNET)
            {
                this.ApplyAllenBradleySLCPLCRulesToControllerCell(curCell, e);
            }
            else if (this._curProtocol == EnumCommProtocol.CONTROLLOGIX_ETHERNET)
            {
                this.ApplyAllenBradleyENIRulesToControllerCell(curCell, e);
            }
        }

        /// <summary>
        /// Each dependent column is enabled or disabled by comparing the row's ModelInfo text. The
        /// float-swap column is enabled for one model only, and the N-file column for every model
        /// except that one. The module column is enabled for models outside a three-item list, and
        /// the function-file column for one model only. The module rule passes SLCModuleList as the
        /// column name, so that the no-save token lookup uses that name.
        /// </summary>
        private void ApplyDF1RulesToControllerCell(System.Windows.Forms.DataGridViewCell curCell, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            // local variable
            string curColName = this._controllerGridView.Columns[curCell.ColumnIndex].Name;
            System.Windows.Forms.DataGridViewRow curRowData = this._controllerGridView.Rows[curCell.RowIndex];
            
            if (curColName == "SwapPLC5FloatWords")
            {
                // The ModelInfo cell value is cast to string, so the comparisons below are exact
                // and case-sensitive.
                string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                if (curModel != "PLC-5")
                {
                    this.DrawDisabledCellForController(curCell, curColName);
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, curColName);
                }
            }
            else if (curColName == "SupportSLCNFileFloats")
            {
                string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                if (curModel == "PLC-5")
                {
                    this.DrawDisabledCellForController(curCell, curColName);
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, curColName);
                }
            }
            else if (curColName == "SLCModule")
            {
                string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                if (curModel == "PLC-5" || curModel == "Micrologix" || curModel == "SLC 500 Fixed I/O")
                {
                    this.DrawDisabledCellForController(curCell, "SLCModuleList");
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
                }
            }
            else if (curColName == "SupportsFunctionFiles")
            {
                string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                if (curModel != "Micrologix")
                {
                    this.DrawDisabledCellForController(curCell, curColName);
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, curColName);
                }
            }
        }

        /// <summary>
        /// The comparisons here are exact and case-sensitive, so the model text has to match letter
        /// for letter. That includes its capitalization, which differs from the strings in the DF1
        /// rule set.
        /// </summary>
        private void ApplyDH485RulesToControllerCell(System.Windows.Forms.DataGridViewCell curCell, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            // local variable
            string curColName = this._controllerGridView.Columns[curCell.ColumnIndex].Name;
            System.Windows.Forms.DataGridViewRow curRowData = this._controllerGridView.Rows[curCell.RowIndex];

            if (curColName == "SLCModule")
            {
                string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                if (curModel == "MicroLogix" || curModel == "SLC 500 Fixed I/O")
                {
                    this.DrawDisabledCellForController(curCell, "SLCModuleList");
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
                }
            }
            else if (curColName == "BlockWriteFunctionFiles")
            {
                string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                if (curModel != "MicroLogix")
                {
                    this.DrawDisabledCellForController(curCell, curColName);
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, curColName);
                }
            }
        }

        /// <summary>
        /// For this protocol only the module column has a rule. The inner protocol test repeats the
        /// check that ApplyRulesToControllerCell has already made.
        /// </summary>
        private void ApplyAllenBradleySLCPLCRulesToControllerCell(System.Windows.Forms.DataGridViewCell curCell, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            // local variable
            string curColName = this._controllerGridView.Columns[curCell.ColumnIndex].Name;
            System.Windows.Forms.DataGridViewRow curRowData = this._controllerGridView.Rows[curCell.RowIndex];
            if (this._curProtocol == EnumCommProtocol.AB_ETHERNET)
            {
                if (curColName == "SLCModule")
                {
                    string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                    if (curModel == "PLC-5 Family")
                    {
                        this.DrawDisabledCellForController(curCell, "SLCModuleList");
                        e.FormattingApplied = true;
                    }
                    else
                    {
                        this.DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
                    }
                }
            }
        }

        /// <summary>
        /// The module column is enabled for one model string only, and the block-write column for
        /// either of two model strings. Every other column is left as it is.
        /// </summary>
        private void ApplyAllenBradleyENIRulesToControllerCell(System.Windows.Forms.DataGridViewCell curCell, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            // local variable
            string curColName = this._controllerGridView.Columns[curCell.ColumnIndex].Name;
            System.Windows.Forms.DataGridViewRow curRowData = this._controllerGridView.Rows[curCell.RowIndex];

            if (this._curProtocol == EnumCommProtocol.CONTROLLOGIX_ETHERNET)
            {

                if (curColName == "SLCModule")
                {
                    string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                    if (curModel != "ENI: SLC 500 Modular I/O")
                    {
                        this.DrawDisabledCellForController(curCell, "SLCModuleList");
                        e.FormattingApplied = true;
                    }
                    else
                    {
                        this.DrawEnabledCellForControllerGridView(curCell, "SLCModuleList");
                    }
                }
                else if (curColName == "BlockWriteFunctionFiles")
                {
                    string curModel = (string)curRowData.Cells["ModelInfo"].Value;
                    if (curModel != "ENI: MicroLogix" && curModel != "MicroLogix 1100")
                    {
                        this.DrawDisabledCellForController(curCell, curColName);
                        e.FormattingApplied = true;
                    }
                    else
                    {
                        this.DrawEnabledCellForControllerGridView(curCell, curColName);
                    }
                }
            }
        }

        /// <summary>
        /// Grays the cell and makes it read-only. When the column name ends one of the schema's
        /// no-save tokens and the cell carries a descriptor, the matching property is also deleted
        /// from that device's JSON, so a disabled option is not saved. The device is chosen by the
        /// cell's row index in the device array. The part of the path after the last ;Device;
        /// locates the property: for example, A;Device;B;C gives B;C. The configuration is parsed
        /// and written back on every such call, even when nothing was removed.
        /// </summary>
        private void DrawDisabledCellForController(WF.DataGridViewCell cell, string colName)
        {
            cell.ReadOnly = true;
            cell.Style.BackColor = System.Drawing.Color.LightGray;
            if (this.IsInTokensNoSaveIfDisabled(colName) && cell.Tag != null)
            {
                CustPropDesc custProp = cell.Tag as CustPropDesc;
                string curCommsConfig = CommsConfigWriter.CurCommsconfig;
                JObject curConfigJson = JObject.Parse(curCommsConfig);

                string devPropPath = custProp.PropPath;
                string devStr = ";Device;";

                if (devPropPath.Contains(devStr))
                {
                    int row = cell.RowIndex;
                    JArray devJArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);
                    if (devJArray != null)
                    {
                        // Indexes the device array by grid row, so grid rows and devices must stay
                        // in the same order.
                        JToken devJToken = devJArray[row]["Device"];
                        if (devJToken != null)
                        {
                            int devStrIndex = devPropPath.LastIndexOf(devStr);
                            string devShortPropPath = devPropPath.Substring(devStrIndex + devStr.Length);
                            JToken jToken = CommsConfigReader.GetJTokenByPathNoJArray(devJToken, devShortPropPath);
                            if (jToken != null)
                            {
                                // Removing the parent JProperty deletes both the name and the
                                // value from the device object.
                                jToken.Parent.Remove();
                            }
                        }
                    }
                }
                CommsConfigWriter.CurCommsconfig = curConfigJson.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Styling only, for the choice rules: the cell becomes read-only and gray, and unlike
        /// DrawDisabledCellForController, nothing in the JSON changes.
        /// </summary>
        private void DrawDisabledChoiceCellForSetting(WF.DataGridViewCell cell)
        {
            cell.ReadOnly = true;
            cell.Style.BackColor = System.Drawing.Color.LightGray;
        }

        /// <summary>
        /// Color.Empty makes the cell fall back to the grid's default back color.
        /// </summary>
        private void DrawEnabledChoiceCellForSetting(WF.DataGridViewCell cell)
        {
            cell.ReadOnly = false;
            cell.Style.BackColor = System.Drawing.Color.Empty;
        }

        /// <summary>
        /// Makes the cell editable, except in modal button columns, which stay read-only because
        /// their values are edited in a popup. For a no-save column whose cell has a descriptor, it
        /// puts back the property that DrawDisabledCellForController removed. This happens only
        /// when the property is missing from the row's device and its parent object exists.
        /// </summary>
        private void DrawEnabledCellForControllerGridView(WF.DataGridViewCell cell, string colName)
        {
            cell.ReadOnly = false;
            int colindex = cell.ColumnIndex;
            if (colindex >= 0 && colindex < this._controllerGridView.Columns.Count && this._controllerGridView.Columns[cell.ColumnIndex] is DataGridViewModalButtonColumn)
            {
                cell.ReadOnly = true;
            }
            cell.Style.BackColor = System.Drawing.Color.Empty;
            if (this.IsInTokensNoSaveIfDisabled(colName) && cell.Tag != null)
            {
                CustPropDesc custProp = cell.Tag as CustPropDesc;
                string curCommsConfig = CommsConfigWriter.CurCommsconfig;
                JObject curConfigJson = JObject.Parse(curCommsConfig);

                string devPropPath = custProp.PropPath;
                string devStr = ";Device;";

                if (devPropPath.Contains(devStr))
                {
                    int row = cell.RowIndex;
                    JArray devJArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);
                    if (devJArray != null)
                    {
                        JToken devJToken = devJArray[row]["Device"];
                        if (devJToken != null)
                        {
                            // Splits the descriptor path and finds the segment after the first
                            // Device segment. propStr becomes the path from there to the end, and
                            // lastPropStr the same path without its last segment. Example:
                            // X;Device;B;C gives devIndex 2, propStr B;C and lastPropStr B.
                            // X;Device;C gives propStr C and an empty lastPropStr, so the device
                            // object itself becomes the parent.
                            string[] propStrArr = devPropPath.Split(';');
                            int devIndex = -1;
                            for (int i = 0; i < propStrArr.Length; i++)
                            {
                                if (propStrArr[i] == "Device")
                                {
                                    devIndex = i + 1;
                                    break;
                                }
                            }
                            // devIndex stays at -1 when the path has no Device segment, and then
                            // nothing is added.
                            if (devIndex >= 0)
                            {
                                string propStr = string.Empty;
                                string lastPropStr = string.Empty;
                                int lastPropIndex = propStrArr.Length - 2;
                                for (int i = devIndex; i < propStrArr.Length; i++)
                                {
                                    if (i == propStrArr.Length - 1)
                                    {
                                        propStr += propStrArr[i];
                                    }
                                    else
                                    {
                                        propStr += propStrArr[i] + ";";
                                    }
                                    if (i <= lastPropIndex)
                                    {
                                        if (i == lastPropIndex)
                                        {
                                            lastPropStr += propStrArr[i];
                                        }
                                        else
                                        {
                                            lastPropStr += propStrArr[i] + ";";
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(propStr))
                                {
                                    JToken jToken = CommsConfigReader.GetJTokenByPathNoJArray(devJToken, propStr);
                                    JToken lastJToken = string.IsNullOrEmpty(lastPropStr) ? devJToken : CommsConfigReader.GetJTokenByPathNoJArray(devJToken, lastPropStr);
                                    // The property is added only when it is absent and its parent
                                    // exists, so formatting an enabled cell again leaves existing
                                    // values unchanged.
                                    if (jToken == null && lastJToken != null)
                                    {
                                        JObject lastCommsconfig = (JObject)lastJToken;
                                        JProperty custPro = null;
                                        // POPUP_GRID descriptors get an empty SLCModuleList entry,
                                        // and POPUP_PANEL descriptors get a whole object built
                                        // from the descriptor. All others get a pair made of the
                                        // name and the default value.
                                        if ((int)custProp.DispStyle == (int)EnumDisplayStyle.POPUP_GRID)
                                        {
                                            custPro = new JProperty("SLCModuleList", "");
                                        }
                                        else if (custProp.DispStyle.Equals(EnumDisplayStyle.POPUP_PANEL))
                                        {
                                            //for UnsolicitedEncap
                                            custPro = CommsConfigWriter.GetJObjectByCustPropDesc(custProp);
                                        }
                                        else
                                        {
                                            custPro = new JProperty(custProp.Name, custProp.DefaultValue);
                                        }

                                        if (custPro != null)
                                        {
                                            lastCommsconfig.Add(custPro);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                CommsConfigWriter.CurCommsconfig = curConfigJson.ToString(Formatting.None);
            }
        }
        
        /// <summary>
        /// ManualRTS is editable only when the row's FlowControl equals the manual RTS text. The
        /// method reuses the controller draw methods, which change the JSON only when the
        /// descriptor path contains a Device segment.
        /// </summary>
        private void ApplyServerMainRulesToSerial(WF.DataGridViewCell curCell, WF.DataGridViewCellFormattingEventArgs e)
        {
            // local variable
            string curColName = this._pvcSettingGridView.Columns[curCell.ColumnIndex].Name;
            DataGridViewRow curRowData = this._pvcSettingGridView.Rows[curCell.RowIndex];
            if (curColName == "ManualRTS")
            {
                string curModel = (string)curRowData.Cells["FlowControl"].Value;
                if (curModel != "RTS Manual")
                {
                    this.DrawDisabledCellForController(curCell, curColName);
                    e.FormattingApplied = true;
                }
                else
                {
                    this.DrawEnabledCellForControllerGridView(curCell, curColName);
                }
            }
        }
        #endregion DataGridView Rules

        #region Application Events
        /// <summary>
        /// Project close and communication save both drop any uncommitted cell edit.
        /// </summary>
        private void OnApplicationClosed(object sender, EventArgs args)
        {
            this.CleanupDirtyGridData();
        }

        private void OnApplicationSaved(object sender, EventArgs args)
        {
            this.CleanupDirtyGridData();
        }

        /// <summary>
        /// CancelEdit throws away the edit text and EndEdit leaves edit mode, so a half-typed value
        /// never reaches CellValueChanged or the JSON.
        /// </summary>
        private void CleanupDirtyGridData()
        {
            if (this._pvcSettingGridView.IsCurrentCellDirty)
            {
                this._pvcSettingGridView.CancelEdit();
                this._pvcSettingGridView.EndEdit();
            }
            if (this._controllerGridView.IsCurrentCellDirty)
            {
                this._controllerGridView.CancelEdit();
                this._controllerGridView.EndEdit();
            }
        }
        #endregion Application Events

        #region Common
        /// <summary>
        /// Suffix match: a token matches when it ends with propName, so a token path ending in
        /// SLCModuleList matches the column name SLCModuleList. With an empty token list the result
        /// is false.
        /// </summary>
        private bool IsInTokensNoSaveIfDisabled(string propName)
        {
            bool bResult = false;
            foreach (var tokenNoSave in this._schemaParser.TokensNoSaveIfDisabled)
            {
                if (tokenNoSave.EndsWith(propName))
                {
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Called at the end of every programmatic reload, so that later user changes to the combo
        /// box and the checkbox run their handlers again.
        /// </summary>
        private void ResetClickFlag()
        {
            this._isSerialComboxDummyClick = false;
            this._isEthernetComboxDummyClick = false;
            this._isEECheckboxDummyClick = false;
          
        }
        #endregion Common

        #region Load Config

        /// <summary>
        /// fill the grid content with the data from the json string - commsConfig from runtime
        /// </summary>
        private void GetSettingConfigFromRuntime()
        {
            // The UI is refreshed only after a successful read from runtime; otherwise the grids
            // stay as they are.
            if (CommsConfigReader.GetCommsConfigFromRuntime())
            {
                this.UpdateUIAccordingCommsConfigReader();
            }
        }

        /// <summary>
        /// Rebuilds the UI from the reader's configuration and then clears the writer's dirty flag.
        /// The flag is cleared after the rebuild, which itself writes CurCommsconfig during grid
        /// setup and formatting.
        /// </summary>
        private void UpdateUIAccordingCommsConfigReader()
        {
            this.UpdateUIAccordingCommsConfig(CommsConfigReader.CurCommsConfig);
            CommsConfigWriter.IsConfigDirtyChanged = false;
        }

        /// <summary>
        /// This function helps to initialize the total ui by current commsconfig
        /// </summary>
        /// <param name="commsConfig"></param>
        private void UpdateUIAccordingCommsConfig(string commsConfig)
        {
            // Empty input leaves the UI unchanged. Otherwise the driver key is read and its quotes
            // are removed. SetCurProtocolByDriverKey may replace both the key and the
            // configuration with fresh defaults when the key is unknown, which is why both are
            // passed by ref.
            if (!string.IsNullOrEmpty(commsConfig))
            {
                // find the driver key by json string
                string driverKey = CommsConfigReader.GetValueByPropertyName("KepwareDriverKey", commsConfig);
                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref driverKey);
                this.SetCurProtocolByDriverKey(ref driverKey, ref commsConfig);
                this.SetCurChoiceByDriverKey(driverKey);

                // change combox display value (only change in UI, does not fire event)
                if (this._curProtocol == EnumCommProtocol.DF1 ||
                    this._curProtocol == EnumCommProtocol.AB_DH485 ||
                    this._curProtocol == EnumCommProtocol.MODBUS ||
                    this._curProtocol == EnumCommProtocol.MODBUS_ASCII ||
                    this._curProtocol == EnumCommProtocol.MODBUS_UNSOLICITED || 
                    this._curProtocol == EnumCommProtocol.AB_MICRO800_SERIAL)
                {
                    // The dummy flag is raised before SelectedValue is assigned, so that
                    // SelectionChanged does not treat the assignment as a user pick. A user pick
                    // would reinitialize the configuration and throw away what was just loaded.
                    this._isSerialComboxDummyClick = true;
                    this.m_driverComboBox.SelectedValue = driverKey;
                }
                else if (this._curProtocol == EnumCommProtocol.AB_ETHERNET ||
                    this._curProtocol == EnumCommProtocol.CONTROLLOGIX_ETHERNET ||
                    this._curProtocol == EnumCommProtocol.MODBUS_ETHERNET ||
                    this._curProtocol == EnumCommProtocol.AB_MICRO800_ETHERNET)
                {
                    this._isEthernetComboxDummyClick = true;
                    this.m_driverComboBox.SelectedValue = driverKey;
                }

                //change CheckBoxforCommunication according current json data
                CommsConfigWriter.CurCommsconfig = commsConfig;
                // CurCommsconfig must already hold the loaded configuration before
                // ProtocolChanged, because every grid fill reads from it. For serial drivers the
                // checkbox is checked exactly when the configuration has no Serial section, and
                // its handler is suppressed while this is set.
                if (this._curChoice.Contains(EnumChannelChoice.Serial.ToString()))
                {
                    this._isEECheckboxDummyClick = true;
                    this._EncapsuCheckBox.Checked = !CommsConfigReader.SerialIsContainedInJson();
                }

                // ProtocolChanged runs for every non-empty configuration, even when the protocol
                // has not changed, so the schema and both grids are always rebuilt.
                this.ProtocolChanged();
                this.ResetClickFlag();
            }
        }

        /// <summary>
        /// The tests run in this order and the first match wins. Most use Contains, so any key
        /// containing df1 maps to DF1. The plain modbus key uses Equals, because Contains would
        /// also match the other modbus keys. An unmatched key falls back to DF1, with the key set
        /// to df1 and a newly initialized default configuration, both returned through the ref
        /// parameters.
        /// </summary>
        private void SetCurProtocolByDriverKey(ref string driverKey, ref string commsConfig)
        {
            if (driverKey.Contains("df1"))
            {
                this._curProtocol = EnumCommProtocol.DF1;
            }
            else if (driverKey.Contains("allenbradley_dh485"))
            {
                this._curProtocol = EnumCommProtocol.AB_DH485;
            }
            else if (driverKey.Contains("allenbradley_ethernet"))
            {
                this._curProtocol = EnumCommProtocol.AB_ETHERNET;
            }
            else if (driverKey.Contains("controllogix_ethernet"))
            {
                this._curProtocol = EnumCommProtocol.CONTROLLOGIX_ETHERNET;
            }
            else if (driverKey.Equals("modbus"))
            {
                this._curProtocol = EnumCommProtocol.MODBUS;
            }
            else if (driverKey.Contains("modbus_ascii"))
            {
                this._curProtocol = EnumCommProtocol.MODBUS_ASCII;
            }
            else if (driverKey.Contains("modbus_unsolicited"))
            {
                this._curProtocol = EnumCommProtocol.MODBUS_UNSOLICITED;
            }
            else if (driverKey.Contains("modbus_ethernet"))
            {
                this._curProtocol = EnumCommProtocol.MODBUS_ETHERNET;
            }
            else if (driverKey.Contains("allenbradley_micro800_serial"))
            {
                this._curProtocol = EnumCommProtocol.AB_MICRO800_SERIAL;
            }
            else if (driverKey.Contains("allenbradley_micro800_ethernet"))
            {
                this._curProtocol = EnumCommProtocol.AB_MICRO800_ETHERNET;
            }
            else
            {
                this._curProtocol = EnumCommProtocol.DF1;
                driverKey = "df1";
                // The fallback resets the writer's configuration as well, so the unknown
                // configuration is replaced rather than kept.
                CommsConfigWriter.InitializeCommsConfig(driverKey);
                commsConfig = CommsConfigWriter.CurCommsconfig;

            }
        }

        /// <summary>
        /// One key gives an empty choice. For any other key, the Ethernet list and then the Serial
        /// list are searched, and a later match overwrites an earlier one. With no match, the
        /// previous _curChoice is kept.
        /// </summary>
        private void SetCurChoiceByDriverKey(string driverKey)
        {
            if (driverKey == "allenbradley_dh485")
            {
                this._curChoice = "";
                return;
            }
            foreach (var driverEthernet in this._driverInfoExtractor.DriversEthernet)
            {
                if (driverKey.Equals(driverEthernet.Key))
                {
                    this._curChoice = driverEthernet.Connection;
                }
            }

            foreach (var driverSerial in this._driverInfoExtractor.DriversSerial)
            {
                if (driverKey.Equals(driverSerial.Key))
                {
                    this._curChoice = driverSerial.Connection;
                }
            }
        }

        /// <summary>
        /// Central rebuild after any change of protocol or configuration. In order, it sets the new
        /// schema, the controller heading text, the visibility of the add and delete buttons, the
        /// prompt versus the settings grid, the encapsulation panel, the values for the two
        /// dialogs, the connect timeout flag, and finally both grids.
        /// </summary>
        private void ProtocolChanged()
        {
            this._schemaParser = new SchemaParser(this._curProtocol);

            // The unsolicited modbus protocol uses its own controller heading text; every other
            // protocol uses the normal one.
            this._controllerLabel.Text = this._curProtocol == EnumCommProtocol.MODBUS_UNSOLICITED ? PVcSettingsPkgStrRes.ControllerLabelModbusUnsolicited : PVcSettingsPkgStrRes.ControllerLabelNormal;
            // Process must run before the IsChannelPropsNoConfig and encapsulation flags below are
            // read.
            this._schemaParser.Process();

            // The add and delete buttons are hidden for the unsolicited modbus protocol, so the
            // user cannot change its number of devices here.
            this._twoButtonPanel.Visible = (this._curProtocol != EnumCommProtocol.MODBUS_UNSOLICITED);

            bool noContent = this._schemaParser.IsChannelPropsNoConfig;

            this._promptMessageLabel.Visible = noContent;
            this._pvcSettingGridView.Visible = !noContent;

            // get the visibility of ethernet encapsulation, npte should invoke after _schemaParser.Process();
            this.SetVisibilityOfPanelCheckEthernetEncap();

            // fill in the actual values your properties
            CommsConfigReader.FillRTValuesInCustPropDesc(ref this._servermainParser.WriteOptimizationsProps, CommsConfigWriter.CurCommsconfig);
            if (this._EncapsuCheckBox.Checked && this._schemaParser.IsUeencaps)
            {
                // The unsolicited encapsulation values are filled in only while that mode is in
                // use.
                CommsConfigReader.FillRTValuesInCustPropDesc(ref this._servermainParser.UnsolicitedEthernetEncapsulationProps, CommsConfigWriter.CurCommsconfig);
            }

            // Sets the shared static SchemaParser.EnableConnectTimeOut from the checkbox and the
            // new schema before the grids are rebuilt.
            this.SetSchemaParserEnableConnectTimeOut();
            this.SetupGrid();
        }

        #endregion Load Config

        #region Fill Property Content

        /// <summary>
        /// This function will setup the whole grid according to current choices, 
        /// including channel properties and device properties
        /// </summary>
        private void SetupGrid()
        {
            // The settings grid is left unchanged when the schema has nothing to configure; the
            // controller grid is always rebuilt.
            if (!this._schemaParser.IsChannelPropsNoConfig)
            {
                this.SetupChannelPropGrid();
            }
            this.SetupDevPropGrid();
        }

        private void SetupDevPropGrid()
        {
            // Clears all columns and rows and builds them again. Server-main device properties
            // come first and then the schema's device properties. IsNameExist skips any column
            // that already exists, so a schema property whose name already has a column is not
            // added to displayDevProperties. One row is then added for each device in the
            // configuration, in device order.
            this._controllerGridView.Rows.Clear();
            this._controllerGridView.Columns.Clear();
            this._controllerGridView.AllowUserToAddRows = false;
            this._controllerGridView.AllowUserToDeleteRows = false;

            // Build up the column options for each drivers
            List<CustPropDesc> custProperties = new List<CustPropDesc>();
            List<CustPropDesc> tempDevProperties = this._servermainParser.DeviceProps;
            this.PopulateCustomProperties(this._controllerGridView, tempDevProperties, custProperties);

            List<CustPropDesc> displayDevProperties = new List<CustPropDesc>();
            List<CustPropDesc> tempCustDevProperties = this._schemaParser.CustDevProperties;
            this.PopulateCustomProperties(this._controllerGridView, tempCustDevProperties, displayDevProperties);

            // Build up the row for each devices
            int devicesNum = CommsConfigReader.GetDevicesNum();
            for (int i = 0; i < devicesNum; i++)
            {
                string devStr = CommsConfigReader.GetJsonStrOfDeviceByIndex(i);
                // A device with no JSON text gets no row, so row indexes match device indexes only
                // while every device has text.
                if (!string.IsNullOrEmpty(devStr))
                {
                    // get the default value from the configuration file of channel 
                    int rowindex = this._controllerGridView.Rows.Add();
                    DataGridViewRow defRow = this._controllerGridView.Rows[rowindex];
                    foreach (CustPropDesc custProp in custProperties)
                    {
                        this.FillValueForDevProperties(devStr, defRow, custProp);
                    }

                    foreach (CustPropDesc custProp in displayDevProperties)
                    {
                        // For a protocol-choice column, the stored choice is read from the path
                        // plus ;xs-choice;value, and the first enum value whose text is contained
                        // in it is selected. Sub-properties whose Tag text appears in the choice
                        // become editable and are filled from the device. The rest get their typed
                        // default and become read-only.
                        if (custProp.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
                        {
                            string curCellName = custProp.Name;
                            string protocolChoicePath = custProp.PropPath + ";xs-choice;value";
                            string curProtocolChoice = CommsConfigReader.GetDevPropValueByPath(protocolChoicePath, devStr);
                            foreach (var protocolEnum in custProp.EnumList)
                            {
                                // The match is a substring test, so the enum order decides the
                                // result when one value's text is contained in another's.
                                if (curProtocolChoice.Contains(protocolEnum.Value.ToString()))
                                {
                                    defRow.Cells[curCellName].Value = protocolEnum.Value;
                                    break;
                                }
                            }

                            List<CustPropDesc> displayedCustChoiceProp = new List<CustPropDesc>();
                            foreach (var subProtocolProp in custProp.SubProperties)
                            {
                                if (curProtocolChoice.Contains(subProtocolProp.Tag.ToString()))
                                {
                                    defRow.Cells[subProtocolProp.Name].ReadOnly = false;
                                    displayedCustChoiceProp.Add(subProtocolProp);
                                }
                                else
                                {
                                    defRow.Cells[subProtocolProp.Name].Value = this.GetObjectValueOfString(subProtocolProp);
                                    defRow.Cells[subProtocolProp.Name].ReadOnly = true;

                                }
                            }

                            // the sub-choice property will also save to its parent
                            CustPropDesc parentCustPropChoiceDesc;
                            // The choice cell's Tag gets the descriptor that
                            // InitializeCustPropDesc produces from custProp. The choice rules
                            // later read its SubProperties from that Tag.
                            CommsConfigReader.InitializeCustPropDesc(custProp, out parentCustPropChoiceDesc);
                            defRow.Cells[curCellName].Tag = parentCustPropChoiceDesc;

                            //fill value for the sub-choice properties
                            foreach (CustPropDesc subChoiceCustProp in displayedCustChoiceProp)
                            {
                                this.FillValueForDevProperties(devStr, defRow, subChoiceCustProp);
                            }
                        }
                        else
                        {
                            this.FillValueForDevProperties(devStr, defRow, custProp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the descriptors recursively and adds one grid column for each displayable property
        /// that does not already have a column. Each displayed descriptor is appended to
        /// displayProperties in column order. Groups with no display style expand into their
        /// children, popup styles become modal button columns, and protocol choices become a combo
        /// box followed by columns for their sub-properties. A descriptor whose name already has a
        /// column is skipped together with its children.
        /// </summary>
        protected void PopulateCustomProperties(DataGridView propGridView, List<CustPropDesc> custProperties, List<CustPropDesc> displayProperties)
        {
            foreach (CustPropDesc custProp in custProperties)
            {
                string colName = custProp.Name;
                if (!this.IsNameExist(propGridView, colName))
                {
                    // ModelInfo's choices come from the schema, so the model list follows the
                    // current protocol.
                    if (custProp.Name.Equals(@"ModelInfo"))
                    {
                        //set the enumerable parameter for the ModelInfo
                        custProp.EnumList = this._schemaParser.GetValidTypes();
                    }
                    if (custProp.IsGroupProperty)
                    {
                        // composed property
                        if (custProp.DispStyle == (int)EnumDisplayStyle.NONE)
                        {
                            // The EthernetEncapsulation group expands into columns only while
                            // _isEtheEncapVisibleInControView is true; every other plain group
                            // always expands.
                            List<CustPropDesc> childrenProperties = custProp.SubProperties;
                            bool displaySubItem = true;
                            if (colName.Equals(ENETENCAPS) && !this._isEtheEncapVisibleInControView)
                            {
                                displaySubItem = false;
                            }
                            if (displaySubItem)
                                this.PopulateCustomProperties(propGridView, childrenProperties, displayProperties);
                        }
                        else if (custProp.DispStyle == EnumDisplayStyle.POPUP_PANEL)
                        {
                            bool displayModelPanel = true;
                            // The Timing and AutoDemotion buttons appear only when the schema
                            // reports that the protocol has them.
                            if (custProp.Name.Equals(@"Timing") && !this._schemaParser.HasTiming)
                            {
                                displayModelPanel = false;
                            }
                            if (custProp.Name.Equals(@"AutoDemotion") && !this._schemaParser.HasAutoDem)
                            {
                                displayModelPanel = false;
                            }
                            if (displayModelPanel)
                            {
                                DataGridViewModalButtonColumn colBtn = new DataGridViewModalButtonColumn();
                                colBtn.Name = colName;
                                colBtn.HeaderText = custProp.DispName;
                                colBtn.Width = 80;
                                colBtn.MinimumWidth = 80;
                                int indexIn = propGridView.Columns.Add(colBtn);
                                // Button columns are read-only, because their values are edited in
                                // a popup, and DrawEnabledCellForControllerGridView keeps them
                                // read-only too.
                                propGridView.Columns[indexIn].ReadOnly = true;

                                //store the customproperty to the tag of the column
                                colBtn.Tag = custProp;

                                displayProperties.Add(custProp);
                            }
                        }
                        else if (custProp.DispStyle == EnumDisplayStyle.POPUP_GRID)
                        {
                            DataGridViewModalButtonColumn colBtn = new DataGridViewModalButtonColumn();
                            colBtn.Name = colName;
                            colBtn.HeaderText = custProp.DispName;
                            colBtn.Width = 80;
                            colBtn.MinimumWidth = 80;
                            int indexIn = propGridView.Columns.Add(colBtn);
                            propGridView.Columns[indexIn].ReadOnly = true;
                            CustPropDesc tagCustProp;
                            // POPUP_PANEL tags its column with the descriptor itself, whereas
                            // POPUP_GRID stores the descriptor that InitializeCustPropDesc
                            // produces.
                            CommsConfigReader.InitializeCustPropDesc(custProp, out tagCustProp);
                            colBtn.Tag = tagCustProp;
                            displayProperties.Add(custProp);
                        }
                        else if (custProp.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
                        {
                            List<EnumPropDef> enumProps = custProp.EnumList;

                            // DisplayStyleForCurrentCellOnly shows the drop-down button only in
                            // the current cell. The cells bind to the enum list, showing
                            // DisplayName and storing Value.
                            DataGridViewComboBoxColumn colComboBox = new DataGridViewComboBoxColumn();
                            colComboBox.DisplayStyleForCurrentCellOnly = true;
                            colComboBox.DataSource = enumProps;
                            colComboBox.DisplayMember = "DisplayName";
                            colComboBox.ValueMember = "Value";
                            colComboBox.Name = colName;
                            colComboBox.HeaderText = custProp.DispName;
                            colComboBox.Width = 120;
                            colComboBox.MinimumWidth = 120;
                            propGridView.Columns.Add(colComboBox);
                            displayProperties.Add(custProp);

                            List<CustPropDesc> subProps = custProp.SubProperties;
                            // Sub-property columns follow their choice column directly, and each
                            // one is created only if no column of that name exists yet.
                            foreach (CustPropDesc subProp in subProps)
                            {
                                string subPropColName = subProp.Name;
                                if (!this.IsNameExist(propGridView, subPropColName))
                                {
                                    PopulateSimpleProperty(propGridView, subProp, subPropColName);
                                    displayProperties.Add(subProp);
                                }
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
        }

        /// <summary>
        /// The column type follows the descriptor. A non-empty EnumList gives a combo box even for
        /// a boolean, a boolean gives a checkbox, and anything else gives a text box. The width is
        /// 120 pixels, or 180 for the three long-named columns, and none of the columns can be
        /// sorted.
        /// </summary>
        private static void PopulateSimpleProperty(DataGridView propGridView, CustPropDesc custProp, string colName)
        {
            int maxWidth = 120;
            if (colName.Contains(@"OnlyAcceptResponsesForStation") 
                || colName.Contains(@"SlavePollDelay")
                || colName.Contains(@"BlockWriteFunctionFiles"))
            {
                maxWidth = 180;
            }
            if (custProp.EnumList.Count != 0)
            {
                List<EnumPropDef> enumProps = custProp.EnumList;

                DataGridViewComboBoxColumn colComboBox = new DataGridViewComboBoxColumn();
                colComboBox.DisplayStyleForCurrentCellOnly = true;
                colComboBox.DataSource = enumProps;
                colComboBox.DisplayMember = "DisplayName";
                colComboBox.ValueMember = "Value";
                colComboBox.Name = colName;
                colComboBox.HeaderText = custProp.DispName;
                colComboBox.Width = maxWidth;
                colComboBox.MinimumWidth = maxWidth;
                propGridView.Columns.Add(colComboBox);
                colComboBox.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            else if (custProp.ValueType == EnumValueType.XS_BOOLEAN)
            {
                DataGridViewCheckBoxColumn checkBoxCol = new DataGridViewCheckBoxColumn();
                //adding the cell template to fix the problem when user click the celll, it show the "add/remove/cut/copy/paste" instead of the checked
                checkBoxCol.CellTemplate = new DataGridViewCheckBoxCell();
                checkBoxCol.Name = colName;
                checkBoxCol.HeaderText = custProp.DispName;
                checkBoxCol.Width = maxWidth;
                checkBoxCol.MinimumWidth = maxWidth;
                propGridView.Columns.Add(checkBoxCol);
                checkBoxCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            else
            {
                DataGridViewTextBoxColumn textBoxCol = new DataGridViewTextBoxColumn();
                textBoxCol.Name = colName;
                textBoxCol.HeaderText = custProp.DispName;
                textBoxCol.Width = maxWidth;
                textBoxCol.MinimumWidth = maxWidth;
                propGridView.Columns.Add(textBoxCol);
                textBoxCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// Linear, case-sensitive search by column name. It prevents duplicate columns, and it
        /// guards optional columns before cells are indexed by name.
        /// </summary>
        private bool IsNameExist(DataGridView propGridView, string colName)
        {
            bool result = false;
            foreach (DataGridViewColumn column in propGridView.Columns)
            {
                if (column.Name == colName)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sequence properties get an empty display value and keep their data in Tag. For
        /// SLCModule, the Tag is the column's own Tag, which all rows share; for any other sequence
        /// property, it is a descriptor filled from this device's JSON. Other properties show the
        /// typed value read at PropPath, store the unquoted text in custProp.Value, and tag the
        /// cell with the descriptor that InitializeCustPropDesc produces. An empty stored value
        /// leaves the cell unset and custProp.Value unchanged.
        /// </summary>
        private void FillValueForDevProperties(string devStr, DataGridViewRow defRow, CustPropDesc custProp)
        {
            string colName = custProp.Name;


            if (custProp.ValueType == EnumValueType.SEQUENCE)
            {
                if (!colName.Equals("SLCModule"))
                {
                    defRow.Cells[colName].Value = "";
                    CustPropDesc tagCustProp = CommsConfigReader.FillDevRTValuesInCustPropDesc(custProp, devStr);
                    defRow.Cells[custProp.Name].Tag = tagCustProp;
                }
                else
                {
                    // All rows receive the same column Tag object, so a change made through one
                    // row's Tag is seen by every row.
                    defRow.Cells[custProp.Name].Tag = this._controllerGridView.Columns[custProp.Name].Tag;
                }
            }
            else
            {
                string curValue = CommsConfigReader.GetDevPropValueByPath(custProp.PropPath, devStr);
                if (!string.IsNullOrEmpty(curValue))
                {
                    defRow.Cells[colName].Value = this.GetObjectValueOfString(curValue, custProp);
                    CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref curValue);
                    custProp.Value = curValue;
                }
                CustPropDesc tagCustProp;
                CommsConfigReader.InitializeCustPropDesc(custProp, out tagCustProp);
                defRow.Cells[colName].Tag = tagCustProp;
            }
        }

        /// <summary>
        /// Rebuilds the single-row settings grid. The server-main serial properties come first, and
        /// only for serial channels without encapsulation; the schema's channel properties follow.
        /// When neither adds anything, the prompt takes the place of the grid and no row is
        /// created. defRow then stays null, but the fill loops below never run, because both lists
        /// are empty.
        /// </summary>
        private void SetupChannelPropGrid()
        {
            this._pvcSettingGridView.Rows.Clear();
            this._pvcSettingGridView.Columns.Clear();
            this._pvcSettingGridView.AllowUserToAddRows = false;
            this._pvcSettingGridView.AllowUserToDeleteRows = false;

            // Build up the column options for each channel setting
            List<CustPropDesc> serverChannelProperties = new List<CustPropDesc>();
            List<CustPropDesc> servermainSerialProps = this._servermainParser.SerialProps;

            // Uses the same condition as the ManualRTS rule in _pvcSettingGridView_CellFormatting.
            bool showServerMainSerialProp = this._curChoice.Contains(EnumChannelChoice.Serial.ToString()) && !this._EncapsuCheckBox.Checked;

            if (showServerMainSerialProp)
            {
                this.PopulateCustomProperties(this._pvcSettingGridView, servermainSerialProps, serverChannelProperties);
            }


            //populate custom serial properties, ethernet properties and encapsulation properties
            List<CustPropDesc> displayChannelProperties = new List<CustPropDesc>();
            List<CustPropDesc> channelProperties = this._schemaParser.CustChannelProperties;
            this.PopulateCustomProperties(this._pvcSettingGridView, channelProperties, displayChannelProperties);


            // Build up the row
            DataGridViewRow defRow = null;
            if (showServerMainSerialProp || displayChannelProperties.Count > 0)
            {
                int rowindex = this._pvcSettingGridView.Rows.Add();
                defRow = this._pvcSettingGridView.Rows[rowindex];
            }
            else
            {
                this._promptMessageLabel.Visible = true;
                this._pvcSettingGridView.Visible = false;
            }

            if (showServerMainSerialProp)
            {
                foreach (CustPropDesc custProp in serverChannelProperties)
                {
                    FillValueForChannelProperties(defRow, custProp);
                }
            }

            foreach (CustPropDesc custProp in displayChannelProperties)
            {
                if (custProp.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
                {
                    string curCellName = custProp.Name;
                    string protocolChoicePath = custProp.PropPath + ";xs-choice;value";
                    // Channel choices are read from the whole configuration through
                    // CurCommsconfig, while device choices are read from the device's own JSON.
                    string curProtocolChoice = CommsConfigReader.GetValueByPropertyPath(protocolChoicePath, CommsConfigWriter.CurCommsconfig);
                    foreach (var protocolEnum in custProp.EnumList)
                    {
                        if (curProtocolChoice.Contains(protocolEnum.Value.ToString()))
                        {
                            defRow.Cells[curCellName].Value = protocolEnum.Value;
                            break;
                        }                        
                    }

                    List<CustPropDesc> displayedCustChoiceProp = new List<CustPropDesc>();
                    foreach (var subProtocolProp in custProp.SubProperties)
                    {
                        if (curProtocolChoice.Contains(subProtocolProp.Tag.ToString()))
                        {
                            defRow.Cells[subProtocolProp.Name].ReadOnly = false;
                            displayedCustChoiceProp.Add(subProtocolProp);
                        }
                        else
                        {
                            defRow.Cells[subProtocolProp.Name].Value = this.GetObjectValueOfString(subProtocolProp);
                            defRow.Cells[subProtocolProp.Name].ReadOnly = true;
                            
                        }
                    }
                    // the sub-choice property will also save to its parent
                    CustPropDesc parentCustPropChoiceDesc;
                    CommsConfigReader.InitializeCustPropDesc(custProp, out parentCustPropChoiceDesc);
                    defRow.Cells[curCellName].Tag = parentCustPropChoiceDesc;

                    //fill value for the sub-choice properties
                    foreach (CustPropDesc subChoiceCustProp in displayedCustChoiceProp)
                    {
                        this.FillValueForChannelProperties(defRow, subChoiceCustProp);
                    }
                }
                else
                {
                    this.FillValueForChannelProperties(defRow, custProp);
                }
            }
        }

        /// <summary>
        /// Converts DefaultValue to the cell's runtime type. A string stays a string, a boolean is
        /// true when the text contains true or True, and an unsigned int goes through
        /// Convert.ChangeType. Example: 9600 with XS_UNSIGNEDINT gives the UInt32 9600, and 1 with
        /// XS_BOOLEAN gives false. Null, empty and other value types return DefaultValue unchanged.
        /// </summary>
        private object GetObjectValueOfString(CustPropDesc custProp)
        {
            object objResult = custProp.DefaultValue;
            if (!string.IsNullOrEmpty(custProp.DefaultValue))
            {
                Type curType = null;
                EnumValueType valueType = custProp.ValueType;

                if (!valueType.Equals(EnumValueType.NONE))
                {
                    if (valueType == (int)EnumValueType.XS_STRING)
                    {
                        curType = typeof(String);
                    }
                    else if (valueType == EnumValueType.XS_BOOLEAN)
                    {
                        curType = typeof(Boolean);
                    }
                    else if (valueType == EnumValueType.XS_UNSIGNEDINT)
                    {
                        curType = typeof(UInt32);
                    }
                }
                if (curType != null)
                {
                    if (curType.Equals(typeof(Boolean)))
                    {
                        bool curValue = custProp.DefaultValue.Contains(@"true") || custProp.DefaultValue.Contains(@"True");
                        objResult = curValue;
                    }
                    else
                    {
                        // Convert.ChangeType throws a FormatException for text that is not a valid
                        // UInt32.
                        objResult = Convert.ChangeType(custProp.DefaultValue, curType);
                    }
                }
            }
            return objResult;
        }

        /// <summary>
        /// Channel counterpart of FillValueForDevProperties, reading from CurCommsconfig. For
        /// sequence properties the descriptor itself is filled in place and becomes the cell Tag.
        /// Other properties get the descriptor that InitializeCustPropDesc produces.
        /// </summary>
        private void FillValueForChannelProperties(DataGridViewRow defRow, CustPropDesc custProp)
        {
            string colName = custProp.Name;
            if (custProp.ValueType == EnumValueType.SEQUENCE)
            {
                defRow.Cells[colName].Value = "";
                CommsConfigReader.FillRTValuesInCustPropDesc(ref custProp, CommsConfigWriter.CurCommsconfig);
                defRow.Cells[custProp.Name].Tag = custProp;
            }
            else
            {
                string curValue = CommsConfigReader.GetValueByPropertyPath(custProp.PropPath, CommsConfigWriter.CurCommsconfig);
                if (!string.IsNullOrEmpty(curValue))
                {
                    defRow.Cells[colName].Value = this.GetObjectValueOfString(curValue, custProp);
                    CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref curValue);
                    custProp.Value = curValue;
                }
                CustPropDesc tagCustProp;
                CommsConfigReader.InitializeCustPropDesc(custProp, out tagCustProp);
                defRow.Cells[colName].Tag = tagCustProp;

            }
        }

        /// <summary>
        /// Removes quotes with RemoveDoubleQuotationFromJsonValue and then converts like the
        /// descriptor overload, so quoted JSON text holding 9600 becomes the UInt32 9600. If the
        /// text is empty after the quotes are removed, it is returned as it is.
        /// </summary>
        private object GetObjectValueOfString(string str, CustPropDesc custProp)
        {
            // remove " if exists, then convert to the correct value based on custom property
            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref str);
            // return the value
            object objResult = str;
            if (!string.IsNullOrEmpty(str))
            {
                Type curType = null;
                EnumValueType valueType = custProp.ValueType;

                if (!valueType.Equals(EnumValueType.NONE))
                {
                    if (valueType == (int)EnumValueType.XS_STRING)
                    {
                        curType = typeof(String);
                    }
                    else if (valueType == EnumValueType.XS_BOOLEAN)
                    {
                        curType = typeof(Boolean);
                    }
                    else if (valueType == EnumValueType.XS_UNSIGNEDINT)
                    {
                        curType = typeof(UInt32);
                    }
                }
                if (curType != null)
                {
                    if (curType.Equals(typeof(Boolean)))
                    {
                        // Any text containing true or True counts as true, so JSON true and the
                        // grid's True both give true.
                        bool curValue = str.Contains(@"true") || str.Contains(@"True");
                        objResult = curValue;
                    }
                    else
                    {
                        objResult = Convert.ChangeType(str, curType);
                    }
                }
            }

            return objResult;
        }

        /// <summary>
        /// Chooses which schema flag feeds the shared static EnableConnectTimeOut. The
        /// encapsulation flag is used only when the schema supports either kind of encapsulation
        /// and the checkbox is checked; otherwise the plain flag is used.
        /// </summary>
        private void SetSchemaParserEnableConnectTimeOut()
        {
            bool isChecked = false;


            if (this._schemaParser.IsEencaps || this._schemaParser.IsUeencaps)
            {
                if (this._EncapsuCheckBox.Checked)
                {
                    isChecked = this._schemaParser.EnableConnectTimeOutInEEFlags;
                }
                else
                {
                    isChecked = this._schemaParser.EnableConnectTimeOutInFlags;
                }
            }
            else
            {
                isChecked = this._schemaParser.EnableConnectTimeOutInFlags;
            }

            SchemaParser.EnableConnectTimeOut = isChecked;
        }

        private void SetVisibilityOfPanelCheckEthernetEncap()
        {
            // The panel is shown whenever either kind of encapsulation is supported. The
            // unsolicited button and the controller-view flag also require the checkbox to be
            // checked.
            this._panelCheckEthernetEncap.Visible = this._schemaParser.IsEencaps || this._schemaParser.IsUeencaps;
            this._buttonEtherEncaps.Visible = this._EncapsuCheckBox.Checked && this._schemaParser.IsUeencaps;
            this._isEtheEncapVisibleInControView = this._EncapsuCheckBox.Checked && this._schemaParser.IsEencaps;
        }
        #endregion Fill Property Content

        #region UI Events

        private void m_LoadDriverConfig_Click(object sender, EventArgs e)
        {
            string strMessage = PVcSettingsPkgStrRes.ConfirmToLoadLastCommsConfigMessage; 
            string strTitle = PVcSettingsPkgStrRes.ConfirmLoadingSavedConfiguration;
            // Loading replaces the current edits, so the user is asked first, and loading happens
            // only on OK.
            if (System.Windows.MessageBox.Show(strMessage, strTitle, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.OK)
            {
                this.LoadLastSavedCommsConfig();
            }
        }

        private void LoadLastSavedCommsConfig()
        {
            // If loading fails, the UI and the dirty flag are left unchanged.
            if (CommsConfigReader.LoadLastSavedCommsConfig())
            {
                this.UpdateUIAccordingCommsConfigReader();
            }
        }

        //for serial protocol list change
        private void SerialProtocolChanged()
        {
            // Every newly selected driver starts with encapsulation turned off, and the dummy flag
            // keeps this uncheck from rewriting the old configuration. The configuration is then
            // reinitialized with the defaults for the selected key, which discards the previous
            // driver's settings, before the protocol, the choice and the grids are rebuilt.
            this._isEECheckboxDummyClick = true;
            this._EncapsuCheckBox.Checked = false;
            // get the selected protocol in the dropdown list
            object selection = this.m_driverComboBox.SelectedValue;
            string protocolName = this.GetDriverKeyBySlectedValue(selection);

            CommsConfigWriter.InitializeCommsConfig(protocolName.Trim());
            string commsConfig = CommsConfigWriter.CurCommsconfig;

            this.SetCurProtocolByDriverKey(ref protocolName, ref commsConfig);
            this.SetCurChoiceByDriverKey(protocolName);
            this.ProtocolChanged();
            this.ResetClickFlag();
        }

        private string GetDriverKeyBySlectedValue(object selection)
        {
            string bResult;
            // SelectedValue is normally the Key string, because SelectedValuePath is Key. The
            // DriverPropDesc branch covers the case where the whole item is returned instead.
            if (selection.GetType() == typeof(DriverPropDesc))
            {
                DriverPropDesc driver = (DriverPropDesc)selection;
                bResult = driver.Key;
            }
            else
            {
                bResult = selection.ToString();
            }
            return bResult;
        }

        //for ehternet protocol list change
        private void EthernetProtocolChanged()
        {
            this._isEECheckboxDummyClick = true;
            this._EncapsuCheckBox.Checked = false;

            // get the selected protocol in the dropdown list
            object selection = this.m_driverComboBox.SelectedValue;
            string protocolName = this.GetDriverKeyBySlectedValue(selection);

            // Does the same reload as SerialProtocolChanged, for Ethernet drivers.
            CommsConfigWriter.InitializeCommsConfig(protocolName.Trim());
            string commsConfig = CommsConfigWriter.CurCommsconfig;
            this.SetCurProtocolByDriverKey(ref protocolName, ref commsConfig);
            this.SetCurChoiceByDriverKey(protocolName);
            this.ProtocolChanged();

            this.ResetClickFlag();
        }


        /// <summary>
        /// Appends the last device again, with an empty ID and the first free name, and then
        /// rebuilds the controller grid. For Ethernet drivers it first refuses to add when any
        /// existing device has a missing or empty ID, and shows a warning. Nothing happens when the
        /// configuration has no device array.
        /// </summary>
        private void _addControllerButton_Click(object sender, EventArgs e)
        {
            string curCommsConfig = CommsConfigWriter.CurCommsconfig;
            JObject curConfigJson = JObject.Parse(curCommsConfig);

            JArray devConfigArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);

            // hasBlankIPAddress stays true only while no device with a missing or empty ID has
            // been found. It becomes false at the first such device, and false blocks the add.
            bool hasBlankIPAddress = true;
            // here only to check whether the controller address is blank when the protocol connection as ethernet
            if (devConfigArray != null)
            {
                int count = devConfigArray.Count;
                // count is the device count before the add, so the appended device ends up at
                // index count.
                if (this._curChoice.Contains(EnumChannelChoice.Ethernet.ToString()))
                {
                    for (int i = 0; i < count; i++)
                    {

                        JToken oneController = devConfigArray[i];
                        JToken ipAddressToken = oneController["Device"]["ID"];
                        if (ipAddressToken == null)
                        {
                            hasBlankIPAddress = false;
                            break;
                        }
                        string ipAddress = ipAddressToken.ToString(Formatting.None);

                        // Serialized with Formatting.None, an empty JSON string comes out as two
                        // quote characters, which is why that form is also compared.
                        if (string.IsNullOrEmpty(ipAddress) || ipAddress == "" || ipAddress == "\"\"")
                        {
                            hasBlankIPAddress = false;
                            break;
                        }
                    }
                    if (!hasBlankIPAddress)
                    {
                        string strMessage = PVcSettingsPkgStrRes.BlankerEthernetControllerAddressMessage;
                        System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Exclamation);
                    }
                }
                if (hasBlankIPAddress)
                {
                    // using the last controller as the template
                    JToken oneController = devConfigArray[count - 1];
                    if (oneController != null)
                    {
                        devConfigArray.Add(oneController);

                        JToken newController = devConfigArray[count];
                        JToken newControllerName = newController["Device"]["Name"];
                        JToken newControllerAddress = newController["Device"]["ID"];
                        // The new device starts with an empty ID for the user to fill in.
                        newControllerAddress.Replace(string.Empty);

                        string newName = string.Empty;
                        List<string> totalName = new List<string>();
                        foreach (DataGridViewRow row in this._controllerGridView.Rows)
                        {
                            string rowName = row.Cells[@"Name"].Value.ToString();
                            totalName.Add(rowName);
                        }

                        // Tries the name prefix with 1, 2, 3 and so on, and takes the first name
                        // not already in the Name column; ifExist is true when the candidate name
                        // is free. Example: with suffixes 1 and 3 taken, 1 is rejected and 2 is
                        // chosen.
                        for (int i = 1; ; i++)
                        {
                            string name = @"PLC-" + i;

                            bool ifExist = true;
                            foreach (string sname in totalName)
                            {
                                if (sname.Equals(name))
                                {
                                    ifExist = false;
                                    break;
                                }
                            }

                            if (ifExist)
                            {
                                newName = name;
                                break;
                            }
                        }
                        newControllerName.Replace(newName);
                    }

                    // update to the global configuration
                    CommsConfigWriter.CurCommsconfig = curConfigJson.ToString(Formatting.None);

                    // refresh the UI
                    this.SetupDevPropGrid();
                }
            }
        }

        /// <summary>
        /// Deletes the selected device rows after the user confirms, but always keeps at least one
        /// device: when every row is selected, a warning is shown instead. With nothing selected,
        /// nothing happens.
        /// </summary>
        private void _deleteControllersButton_Click(object sender, EventArgs e)
        {
            if (this._controllerGridView.SelectedRows.Count > 0)
            {
                if (this._controllerGridView.Rows.Count - this._controllerGridView.SelectedRows.Count >= 1)
                {
                    String strMessage = PVcSettingsPkgStrRes.GeneralDeleteControllersMessage;
                    string strTitle = PVcSettingsPkgStrRes.ConfirmDeleteControllers;

                    if (System.Windows.MessageBox.Show(strMessage, strTitle, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
                    {
                        List<int> devIndexList = new List<int>();

                        foreach (DataGridViewRow oneRow in this._controllerGridView.SelectedRows)
                        {
                            devIndexList.Add(oneRow.Index);
                        }

                        // The indexes are sorted and removed from the highest down, so each
                        // removal leaves the lower indexes valid. Example: with rows 1 and 3
                        // selected, index 3 is removed first and then index 1. Removing 1 first
                        // would shift the old index 3 to 2.
                        devIndexList.Sort();

                        string curCommsConfig = CommsConfigWriter.CurCommsconfig;
                        JObject curConfigJson = JObject.Parse(curCommsConfig);

                        JArray devConfigArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);
                        if (devConfigArray != null)
                        {
                            // delete the selected controllers/devices
                            for (int i = devIndexList.Count - 1; i >= 0; i--)
                            {
                                // Uses each grid row index as the device index in the JSON array.
                                devConfigArray.RemoveAt(devIndexList[i]);
                            }

                            // update to the global configuration
                            CommsConfigWriter.CurCommsconfig = curConfigJson.ToString(Formatting.None);

                            this.SetupDevPropGrid();
                        }
                    }
                }
                else
                {
                    string strMessage = PVcSettingsPkgStrRes.MinimumOneControllerMessage;
                    System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
        }

        private void _buttonEtherEncaps_Click(object sender, EventArgs e)
        {
            // The dialog edits the server-main unsolicited encapsulation descriptor list, which
            // ProtocolChanged filled from the configuration.
            CustPropertyDlg modalPanel = new CustPropertyDlg(this._servermainParser.UnsolicitedEthernetEncapsulationProps);
            modalPanel.ShowDialog();
        }

        /// <summary>
        /// A user toggle rewrites the channel section. When checked with ethernet encapsulation
        /// supported, Serial is removed, an EthernetEncapsulation section with a default adapter is
        /// added to the channel, and an encapsulation object built from the server-main properties
        /// is added to each device that lacks one. When checked with unsolicited encapsulation,
        /// Serial is removed and an unsolicited section is added. When unchecked on a serial
        /// driver, both encapsulation sections are removed from the channel and the devices, and a
        /// Serial section is added. Every path then reloads the UI from the new JSON.
        /// </summary>
        private void _EncapsuCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this._isEECheckboxDummyClick)
            {
                // do nothing
            }
            else
            {
                // These three values are updated first, because the branches below read
                // _isEtheEncapVisibleInControView and the button's visibility.
                this.SetSchemaParserEnableConnectTimeOut();

                this._buttonEtherEncaps.Visible = this._EncapsuCheckBox.Checked && this._schemaParser.IsUeencaps;
                this._isEtheEncapVisibleInControView = this._EncapsuCheckBox.Checked && this._schemaParser.IsEencaps;

                // get the current json configuration
                string strconfig = CommsConfigWriter.CurCommsconfig;
                JObject curConfigJson = JObject.Parse(strconfig);

                if (curConfigJson != null)
                {
                    JToken channel = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, CHANNEL_PATH);
                    JObject channelJson = (JObject)channel;

                    JToken serial = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, SERIAL_PATH);

                    // If the CheckBox "Use Ethernet Encapsulation" is checked
                    if (this._EncapsuCheckBox.Checked)
                    {
                        // remove the Serial
                        // add the Ethernet Encapsulation to channel
                        if (this._isEtheEncapVisibleInControView)
                        {
                            // remove the Serial
                            if (serial != null && serial.Parent != null)
                            {
                                // The encapsulation sections are added only when a Serial section
                                // was there to remove, so checking the box on a configuration that
                                // is already encapsulated changes nothing.
                                serial.Parent.Remove();

                                // add the Ethernet Encapsulation to channel
                                JToken enetEncapsChan = null;
                                enetEncapsChan = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, ENETENCAPS_PATH);
                                if (enetEncapsChan == null)
                                {
                                    channelJson.Add(new JProperty(ENETENCAPS, new JObject(new JProperty(@"NetworkAdapter", @"Default"))));
                                }

                                // add the Ethernet Encapsulation to all Devices
                                JArray devConfigArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);
                                // The property object is built once and added to each device that
                                // does not yet have the section.
                                JProperty custPro = CommsConfigWriter.GetJObjectByCustPropDesc(ENETENCAPS, this._servermainParser.EthernetEncapsulationProps);

                                for (int i = 0; i < devConfigArray.Count; i++)
                                {
                                    JToken oneControllerDevice = devConfigArray[i]["Device"];

                                    JToken enetEncaps = CommsConfigReader.GetJTokenByPathNoJArray(oneControllerDevice, ENETENCAPS);
                                
                                    if (enetEncaps == null)
                                    {
                                        JObject devConfigJson = (JObject)oneControllerDevice;
                                        devConfigJson.Add(custPro);
                                    }
                                    

                                }
                            }
                            // no operation, just change DisGrid Panel
                        }
                        else
                        {
                            // remove the Serial
                            // add the Unsolicited Ethernet Encapsulation to channel
                            if (this._buttonEtherEncaps.Visible)
                            {
                                // remove the Serial
                                if (serial != null && serial.Parent != null)
                                {
                                    serial.Parent.Remove();

                                    // add the Unsolicited Ethernet Encapsulation to channel
                                    JToken uenetEncapsChan = null;
                                    uenetEncapsChan = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, UENETENCAPS_PATH);
                                    if (uenetEncapsChan == null)
                                    {
                                        // The unsolicited section is built from the server-main
                                        // descriptor list, whose values ProtocolChanged filled
                                        // from the configuration.
                                        JProperty uenetEncaps = CommsConfigWriter.GetJObjectByCustPropDesc(this._servermainParser.UnsolicitedEthernetEncapsulationProps);
                                        channelJson.Add(uenetEncaps);

                                    }
                                }
                                // no operation, just change DisGrid Panel
                            }
                        }
                    }
                    // If the CheckBox "Use Ethernet Encapsulation" is not checked
                    else if (this._curChoice.Contains(EnumChannelChoice.Serial.ToString()))
                    {
                        // Both channel sections are looked up before anything is removed. Devices
                        // are cleaned only when the ethernet channel section was present.
                        JToken enetEncapsChan = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, ENETENCAPS_PATH);
                        JToken uenetEncapsChan = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, UENETENCAPS_PATH);

                        // remove the Ethernet Encapsulation channel
                        if (enetEncapsChan != null)
                        {
                            if (enetEncapsChan.Parent != null)
                            {
                                enetEncapsChan.Parent.Remove();
                            }

                            // remove the Ethernet Encapsulation Device
                            JArray devConfigArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);

                            for (int i = 0; i < devConfigArray.Count; i++)
                            {
                                JToken oneControllerDevice = devConfigArray[i]["Device"];

                                JToken enetEncaps = CommsConfigReader.GetJTokenByPathNoJArray(oneControllerDevice, ENETENCAPS);

                                if (enetEncaps != null && enetEncaps.Parent != null)
                                {
                                    enetEncaps.Parent.Remove();
                                }
                            }

                        }

                        if (uenetEncapsChan != null && uenetEncapsChan.Parent != null)
                        {
                            uenetEncapsChan.Parent.Remove();
                        }

                        // add the Serial to Channel
                        if (serial == null)
                        {
                            // A Serial section is added from the server-main serial descriptors
                            // only when none is present.
                            JProperty custPro = CommsConfigWriter.GetJObjectByCustPropDesc("Serial", this._servermainParser.SerialProps);

                            channelJson.Add(custPro);
                        }
                    }


                    // update to the global configuration
                    string newCommsConfig = curConfigJson.ToString(Formatting.None);

                    // refresh the ui
                    this.UpdateUIAccordingCommsConfig(newCommsConfig);
                }
            }

        }

        private void _writeOptiButton_Click(object sender, EventArgs e)
        {

            CustPropertyDlg modalPanel = new CustPropertyDlg(this._servermainParser.WriteOptimizationsProps);

            modalPanel.ShowDialog();
        }

        /// <summary>
        /// Writes an edited controller cell into the device object at the same index in the device
        /// array. Cells without a descriptor in their Tag are ignored. A null value becomes empty,
        /// and text box values are trimmed before being converted to the descriptor's string value.
        /// </summary>
        private void _controllerGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow curRow = this._controllerGridView.Rows[e.RowIndex];
            DataGridViewCell curCell = curRow.Cells[e.ColumnIndex];

            object custPro = curCell.Tag;
            if (custPro != null)
            {
                CustPropDesc custPropCurCell = custPro as CustPropDesc;

                // cell value can not be null, change it to empty string
                curCell.Value = curCell.Value != null ? curCell.Value : string.Empty;

                // modify the value in the datagrid if it is textbox
                if (curCell.OwningColumn is DataGridViewTextBoxColumn)
                {
                    // Assigning the trimmed value to the cell raises this event again; that second
                    // pass writes the same trimmed text.
                    curCell.Value = curCell.Value.ToString().Trim();
                }
                // get the value of current cell
                custPropCurCell.Value = CommsConfigWriter.GetStringValueByObj(curCell.Value);

                string curCommsConfig = CommsConfigWriter.CurCommsconfig;
                JObject curConfigJson = JObject.Parse(curCommsConfig);

                JArray devConfigArray = CommsConfigReader.GetJArrayOfDevices(curConfigJson);

                JToken devConfigJsonToken = devConfigArray[e.RowIndex];
                if (devConfigJsonToken != null)
                {
                    JToken devConfigJsonObj = devConfigJsonToken["Device"];
                    // For a choice column, the descriptor path is cut to start at
                    // CustomDeviceProperties, so that it resolves inside the device object. The
                    // old choice name is read from the path plus ;xs-choice;value and the object
                    // named after it is removed. A new object named after the new choice is then
                    // added, with defaults for every sub-property tagged with that choice, and the
                    // stored choice is replaced. Example: switching from A to B removes path;A and
                    // adds path;B.
                    if (custPropCurCell.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
                    {
                        object curProtocolValue = curCell.Value;
                        string propPath = custPropCurCell.PropPath;
                        int devIndex = custPropCurCell.PropPath.IndexOf(@"CustomDeviceProperties");
                        propPath = propPath.Substring(devIndex);
                        string propPath1 = propPath + @";xs-choice;value";
                        JToken jToken = CommsConfigReader.GetJTokenByPathNoJArray(devConfigJsonObj, propPath);
                        JToken jToken1 = CommsConfigReader.GetJTokenByPathNoJArray(devConfigJsonObj, propPath1);
                        string curProtocolValue1 = jToken1.ToString(Formatting.None);
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref curProtocolValue1);
                        string propPath2 = propPath + @";" + curProtocolValue1;
                        JToken jToken2 = CommsConfigReader.GetJTokenByPathNoJArray(devConfigJsonObj, propPath2);
                        if (jToken != null && jToken1 != null && jToken2 != null && jToken2.Parent != null)
                        {
                            jToken2.Parent.Remove();
                            JObject custJsonObj = new JObject();
                            foreach (CustPropDesc subCustPro in custPropCurCell.SubProperties)
                            {
                                if (subCustPro.Tag.ToString() == curProtocolValue.ToString())
                                {
                                    JProperty custPro1 = new JProperty(subCustPro.Name, subCustPro.DefaultValue);
                                    custJsonObj.Add(custPro1);
                                }
                            }
                            JObject curDevJsonToken = (JObject)jToken;
                            curDevJsonToken.Add(new JProperty(curProtocolValue.ToString(), custJsonObj));
                            jToken1.Replace(curProtocolValue.ToString());
                        }
                    }
                    else
                    {
                        // Only scalar properties are written here, through SetDevPropValueByPath;
                        // sequence properties are skipped.
                        this.SetValueForDevProperties(curRow, custPropCurCell, ref devConfigJsonObj);
                    }
                }
                // The whole configuration is written back even when the device entry was missing.
                CommsConfigWriter.CurCommsconfig = curConfigJson.ToString(Formatting.None);
            }

        }

        /// <summary>
        /// Runs the descriptor range check first and then rules for specific columns. Name must
        /// differ from every other row's name. On Ethernet drivers an ID must not be cleared, and
        /// on other drivers a numeric ID must not exceed MaxNode or equal the channel's station
        /// address, number or id. A rejected edit shows a warning, puts the previous value back
        /// into the editor when it has one, and cancels, so focus stays in the cell.
        /// </summary>
        private void _controllerGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // make sure the editing control is still there, hmm, must be some rare condition could happen to make it null
            if (this._controllerGridView.EditingControl == null)
            {
                return;
            }

            DataGridViewCell curCell = this._controllerGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            this.CellValidatingAccordingXMLFile(e, curCell);
            if (e.FormattedValue != null)
            {
                string colName = this._controllerGridView.Columns[e.ColumnIndex].Name;
                string inputString = e.FormattedValue.ToString();
                if (colName == "Name")
                {
                    List<string> totalName = new List<string>();
                    foreach (DataGridViewRow row in this._controllerGridView.Rows)
                    {
                        if (row.Index != e.RowIndex)
                        {
                            totalName.Add(row.Cells[@"Name"].Value.ToString());
                        }
                    }
                    foreach (string name in totalName)
                    {
                        if (inputString.Equals(name))
                        {
                            string strMessage = string.Format(PVcSettingsPkgStrRes.ControllerNameExistedMessage, name);
                            System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                                System.Windows.MessageBoxImage.Exclamation);

                            if (curCell.Value != null)
                            {
                                string preStationAddr = curCell.Value.ToString();
                                if (!string.IsNullOrEmpty(preStationAddr))
                                {
                                    curCell.OwningColumn.DataGridView.EditingControl.Text = preStationAddr;
                                }
                            }

                            e.Cancel = true;
                            break;
                        }
                    }
                }
                else if (colName.Equals("ID"))
                {
                    // On Ethernet drivers, only emptying a previously filled ID is rejected; any
                    // other text is accepted here.
                    if (this._curChoice.Contains(@"Ethernet"))
                    {
                        if (curCell.Value != null)
                        {
                            string preIPAddrss = curCell.Value.ToString().Trim();
                            if (!string.IsNullOrEmpty(preIPAddrss))
                            {
                                object rawInput = e.FormattedValue;
                                int count = rawInput != null ? rawInput.ToString().Length : 0;
                                if (count <= 0)
                                {
                                    string strMessage = string.Format(PVcSettingsPkgStrRes.AddressMinimumLength1Message);
                                    System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.ValidationWarning, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                                    curCell.OwningColumn.DataGridView.EditingControl.Text = preIPAddrss;
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Empty or non-numeric IDs skip the numeric checks.
                        if (!string.IsNullOrEmpty(inputString))
                        {
                            int controllerAddr = 0;
                            bool isSucess = int.TryParse(inputString, out controllerAddr);
                            if (isSucess)
                            {
                                if (this.IsNameExist(this._pvcSettingGridView, "MaxNode"))
                                {
                                    int inputMaxNode = 0;
                                    // Channel values come from row 0, the only row that
                                    // SetupChannelPropGrid creates.
                                    bool isSuc = int.TryParse(this._pvcSettingGridView.Rows[0].Cells["MaxNode"].Value.ToString(), out inputMaxNode);
                                    if (isSuc && controllerAddr > inputMaxNode)
                                    {
                                        string strMessage = string.Format(PVcSettingsPkgStrRes.ControllerAddressLargerThanMaxNodeMessage, inputMaxNode);
                                        System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                                            System.Windows.MessageBoxImage.Exclamation);
                                        #region common
                                        if (curCell.Value != null)
                                        {
                                            string preStationAddr = curCell.Value.ToString();
                                            if (!string.IsNullOrEmpty(preStationAddr))
                                            {
                                                curCell.OwningColumn.DataGridView.EditingControl.Text = preStationAddr;
                                            }
                                        }
                                        #endregion
                                        e.Cancel = true;
                                    }
                                }

                                // Each station column that exists is checked in turn, so each
                                // conflict found shows its own warning.
                                if (this.IsNameExist(this._pvcSettingGridView, "StationAddress"))
                                {
                                    this.ValidatingByCompareCtrllerAddrToPVcStationAddr(e, curCell, controllerAddr, "StationAddress");
                                }
                                if (this.IsNameExist(this._pvcSettingGridView, "StationNumber"))
                                {
                                    this.ValidatingByCompareCtrllerAddrToPVcStationAddr(e, curCell, controllerAddr, "StationNumber");
                                }
                                if (this.IsNameExist(this._pvcSettingGridView, "StationId"))
                                {
                                    this.ValidatingByCompareCtrllerAddrToPVcStationAddr(e, curCell, controllerAddr, "StationId");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the controller handler, but applied to the whole configuration using full
        /// descriptor paths instead of paths relative to a device.
        /// </summary>
        private void _pvcSettingGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow curRow = this._pvcSettingGridView.Rows[e.RowIndex];
            DataGridViewCell curCell = curRow.Cells[e.ColumnIndex];

            object custPro = curCell.Tag;
            if (custPro != null)
            {
                CustPropDesc custPropCurCell = custPro as CustPropDesc;

                // cell value can not be null, change it to empty string. If not, it will cause some problems
                curCell.Value = curCell.Value != null ? curCell.Value : string.Empty;

                // modify the value in the datagrid if it is textbox

                if (curCell.OwningColumn is DataGridViewTextBoxColumn)
                {
                    curCell.Value = curCell.Value.ToString().Trim();
                }
                custPropCurCell.Value = CommsConfigWriter.GetStringValueByObj(curCell.Value);

                string curCommsConfig = CommsConfigWriter.CurCommsconfig;
                JObject curConfigJson = JObject.Parse(curCommsConfig);
                // Switching a channel choice removes the object named after the old choice and
                // adds one named after the new choice, filled with the defaults of the
                // sub-properties tagged with it.
                if (custPropCurCell.DispStyle == EnumDisplayStyle.PROTOCOL_CHOICE)
                {
                    string propPath1 = custPropCurCell.PropPath + @";xs-choice;value";
                    object curProtocolValue = curCell.Value;
                    JToken jToken = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, custPropCurCell.PropPath);
                    JToken jToken1 = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, propPath1);
                    string curProtocolValue1 = jToken1.ToString(Formatting.None);
                    CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref curProtocolValue1);
                    string propPath2 = custPropCurCell.PropPath + @";" + curProtocolValue1;
                    JToken jToken2 = CommsConfigReader.GetJTokenByPathNoJArray(curConfigJson, propPath2);
                    if (jToken != null && jToken1 != null && jToken2 != null && jToken2.Parent != null)
                    {
                        jToken2.Parent.Remove();
                        JObject custJsonObj = new JObject();
                        foreach (CustPropDesc subCustPro in custPropCurCell.SubProperties)
                        {
                            if (subCustPro.Tag.ToString() == curProtocolValue.ToString())
                            {
                                JProperty custPro1 = new JProperty(subCustPro.Name, subCustPro.DefaultValue);
                                custJsonObj.Add(custPro1);
                            }
                        }
                        JObject curDevJsonToken = (JObject)jToken;
                        curDevJsonToken.Add(new JProperty(curProtocolValue.ToString(), custJsonObj));
                        jToken1.Replace(curProtocolValue.ToString());
                    }
                }
                else
                {
                    // get the value of current cell
                    SetValueForChannelProperties(custPropCurCell, ref curConfigJson);
                }
                CommsConfigWriter.CurCommsconfig = curConfigJson.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Only non-sequence values are written, at the descriptor's full path in the
        /// configuration.
        /// </summary>
        private void SetValueForChannelProperties(CustPropDesc custPropCurCell, ref JObject curJsonObj)
        {
            if (custPropCurCell.ValueType != EnumValueType.SEQUENCE)
            {
                CommsConfigWriter.SetValueByPropertyPath(custPropCurCell.PropPath, ref curJsonObj, custPropCurCell.Value);
            }
        }

        /// <summary>
        /// Range check from the descriptor in the cell's Tag. It is skipped for read-only cells and
        /// for descriptors without a minimum or maximum. For strings, the trimmed length must be in
        /// range: with min 1 and max 16, blank input has length 0 and is rejected. For unsigned
        /// ints, the text must parse as an int and be in range: with 0 to 255, both 300 and abc are
        /// rejected. A bound that is not given stays at the int limit.
        /// </summary>
        private void CellValidatingAccordingXMLFile(DataGridViewCellValidatingEventArgs e, DataGridViewCell curCell)
        {
            // make sure the editing control is still there, hmm, must be some rare condition could happen to make it null
            if (curCell.OwningColumn.DataGridView.EditingControl == null)
            {
                return;
            }
            if (curCell.Tag != null)
            {
                object rawInput = e.FormattedValue;
                CustPropDesc custProp = curCell.Tag as CustPropDesc;
                // check the input in the column has the range.

                int minValue = int.MinValue;
                int maxValue = int.MaxValue;

                if ((!string.IsNullOrEmpty(custProp.MinValue)) || (!string.IsNullOrEmpty(custProp.MaxValue)))
                {
                    if (!curCell.ReadOnly)
                    {
                        if (!string.IsNullOrEmpty(custProp.MinValue))
                        {
                            // Int32.Parse throws a FormatException when a stored bound is not
                            // numeric text.
                            minValue = Int32.Parse(custProp.MinValue);
                        }
                        if (!string.IsNullOrEmpty(custProp.MaxValue))
                        {
                            maxValue = Int32.Parse(custProp.MaxValue);
                        }

                        if (custProp.ValueType == EnumValueType.XS_STRING)
                        {
                            if (rawInput == null)
                            {
                                rawInput = string.Empty;
                            }
                            rawInput = rawInput.ToString().Trim();
                            int inputLenth = rawInput.ToString().Length;
                            if (inputLenth < minValue)
                            {
                                string strMessage = string.Format(PVcSettingsPkgStrRes.InvalidStringLengthSmallerThanMinMessage, custProp.DispName, minValue, maxValue);
                                System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.ValidationWarning, System.Windows.MessageBoxButton.OK,
                                    System.Windows.MessageBoxImage.Exclamation);

                                // The previous value is put back into the editor only when it is
                                // not empty.
                                if (curCell.Value != null)
                                {
                                    string preStationAddr = curCell.Value.ToString();
                                    if (!string.IsNullOrEmpty(preStationAddr))
                                    {
                                        curCell.OwningColumn.DataGridView.EditingControl.Text = preStationAddr;
                                    }
                                }

                                e.Cancel = true;
                                return;
                            }
                            else if (inputLenth > maxValue)
                            {
                                string strMessage = string.Format(PVcSettingsPkgStrRes.InvalidStringLengthLargerThanMaxMessage, custProp.DispName, minValue, maxValue);
                                System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.ValidationWarning, System.Windows.MessageBoxButton.OK, 
                                    System.Windows.MessageBoxImage.Exclamation);

                                if (curCell.Value != null)
                                {
                                    string preStationAddr = curCell.Value.ToString();
                                    if (!string.IsNullOrEmpty(preStationAddr))
                                    {
                                        curCell.OwningColumn.DataGridView.EditingControl.Text = preStationAddr;
                                    }
                                }

                                e.Cancel = true;
                                return;
                            }
                        }
                        else if (custProp.ValueType == EnumValueType.XS_UNSIGNEDINT)
                        {
                            int inputInt;
                            string strMessage = string.Empty;
                            if (rawInput != null)
                            {
                                string strInput = rawInput.ToString();
                                bool isSucess = int.TryParse(strInput, out inputInt);
                                bool isInvalid = true;
                                if (isSucess && inputInt >= minValue && inputInt <= maxValue)
                                {
                                    isInvalid = false;
                                }
                                if (isInvalid)
                                {
                                    strMessage = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, custProp.DispName, rawInput, minValue, maxValue);

                                    System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.ValidationWarning, System.Windows.MessageBoxButton.OK, 
                                        System.Windows.MessageBoxImage.Exclamation);

                                    if (curCell.Value != null)
                                    {
                                        string preStationAddr = curCell.Value.ToString();
                                        if (!string.IsNullOrEmpty(preStationAddr))
                                        {
                                            curCell.OwningColumn.DataGridView.EditingControl.Text = preStationAddr;
                                        }
                                    }

                                    e.Cancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                // A null formatted value is rejected as an empty whole number.
                                strMessage = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, custProp.DispName, string.Empty, minValue, maxValue);
                                System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.ValidationWarning, System.Windows.MessageBoxButton.OK, 
                                    System.Windows.MessageBoxImage.Exclamation);

                                if (curCell.Value != null)
                                {
                                    string preStationAddr = curCell.Value.ToString();
                                    if (!string.IsNullOrEmpty(preStationAddr))
                                    {
                                        curCell.OwningColumn.DataGridView.EditingControl.Text = preStationAddr;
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
        /// Only non-sequence values are written, through SetDevPropValueByPath on the given device
        /// token.
        /// </summary>
        private void SetValueForDevProperties(DataGridViewRow curRow, CustPropDesc custPropCurCell, ref JToken devJToken)
        {
            if (custPropCurCell.ValueType != EnumValueType.SEQUENCE)
            {
                // set value in the global valiable
                CommsConfigWriter.SetDevPropValueByPath(custPropCurCell.PropPath, devJToken, custPropCurCell.Value);
            }
        }

        /// <summary>
        /// Rejects a controller address that equals the channel's value in the named column of row
        /// 0. Example: with station 1, a controller address of 1 is rejected and 2 passes.
        /// </summary>
        private void ValidatingByCompareCtrllerAddrToPVcStationAddr(DataGridViewCellValidatingEventArgs e, DataGridViewCell curCell, int inputInt, string pvcAddressColName)
        {
            // make sure the editing control is still there, hmm, must be some rare condition could happen to make it null
            if (curCell.OwningColumn.DataGridView.EditingControl == null)
            {
                return;
            }

            if (this.IsNameExist(this._pvcSettingGridView, pvcAddressColName))
            {
                int pvcStationAddr = 0;
                bool isSuccess = int.TryParse(this._pvcSettingGridView.Rows[0].Cells[pvcAddressColName].Value.ToString(), out pvcStationAddr);
                if (isSuccess && inputInt == pvcStationAddr)
                {
                    string strMessage = string.Format(PVcSettingsPkgStrRes.ControllerAddressConflictStationAddressMessage, pvcStationAddr);
                    System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Exclamation);

                    if (curCell.Value != null)
                    {
                        string preAddress = curCell.Value.ToString();
                        if (!string.IsNullOrEmpty(preAddress))
                        {
                            curCell.OwningColumn.DataGridView.EditingControl.Text = preAddress;
                        }
                    }

                    e.Cancel = true;
                }
            }
        }

        //validating cell editing is valid or not
        private void _pvcSettingGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // make sure the editing control is still there, hmm, must be some rare condition could happen to make it null
            if (this._pvcSettingGridView.EditingControl == null)
            {
                return;
            }
            //first: whether or not in specification range of valideation. 
            DataGridViewCell curCell = this._pvcSettingGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            // The range check runs first; if it cancels, the cross-field checks are skipped, so
            // only one warning appears.
            this.CellValidatingAccordingXMLFile(e, curCell);
            if (e.Cancel)
            {
                return;
            }
            //second:,if edited value in specified range: whether or not stationaddr and maxnode are conflicted and stationaddr
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                string colName = this._pvcSettingGridView.Columns[e.ColumnIndex].Name;
                // MaxNode must be at least the station address and at least the largest numeric
                // controller ID. The first check needs the StationAddress column and the second
                // needs the controller ID column; each is skipped when its column is missing.
                if (colName.Equals("MaxNode"))
                {
                    string input = e.FormattedValue.ToString();
                    //if Stationaddress does not exists, could not to do validatingchecking;
                    if (!IsNameExist(this._pvcSettingGridView, "StationAddress")) return;
                    string stationAddr = this._pvcSettingGridView.Rows[e.RowIndex].Cells["StationAddress"].Value.ToString();
                    // uint.Parse throws a FormatException when the stored station address is not
                    // numeric text.
                    uint uStationAddr = uint.Parse(stationAddr);
                    uint uMaxnode;
                    bool isSuccess = uint.TryParse(input, out uMaxnode);
                    if (isSuccess)
                    {
                        if (uMaxnode < uStationAddr)
                        {
                            string strMessage = PVcSettingsPkgStrRes.MaxNodeSmallerThanStationAddresMessages;
                            System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                                System.Windows.MessageBoxImage.Exclamation);
                            #region common
                            if (curCell.Value != null)
                            {
                                string preStationAddr = curCell.Value.ToString();
                                if (!string.IsNullOrEmpty(preStationAddr))
                                {
                                    this._pvcSettingGridView.EditingControl.Text = preStationAddr;
                                }
                            }
                            #endregion
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            if (!IsNameExist(this._controllerGridView, @"ID")) return;
                            List<int> addrList = new List<int>();
                            foreach (DataGridViewRow curRow in this._controllerGridView.Rows)
                            {
                                object tempAddrValue = curRow.Cells[@"ID"].Value;

                                if (tempAddrValue != null)
                                {
                                    int addrValue;
                                    isSuccess = int.TryParse(tempAddrValue.ToString(), out addrValue);

                                    if (isSuccess)
                                    {
                                        addrList.Add(addrValue);
                                    }
                                }
                            }

                            if (addrList.Count > 0)
                            {
                                // After sorting, the last entry is the largest address. For example,
                                // addresses 5, 2, 9 reject any MaxNode below 9.
                                addrList.Sort();
                                if (uMaxnode < addrList[addrList.Count - 1])
                                {
                                    string strMessage = PVcSettingsPkgStrRes.MaxNodeSmallerThanControllerAddressMessage;
                                    System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                                        System.Windows.MessageBoxImage.Exclamation);
                                    #region common
                                    if (curCell.Value != null)
                                    {
                                        string preStationAddr = curCell.Value.ToString();
                                        if (!string.IsNullOrEmpty(preStationAddr))
                                        {
                                            this._pvcSettingGridView.EditingControl.Text = preStationAddr;
                                        }
                                    }
                                    #endregion
                                    e.Cancel =true;
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (colName.Equals("StationAddress") || colName.Equals("StationNumber") || colName.Equals("StationId"))
                {
                    // A station address, number or id must not exceed MaxNode and must not equal
                    // any controller's numeric ID. The conflict message names the first controller
                    // that matches.
                    string input = e.FormattedValue.ToString();
                    uint uStationAddr;
                    bool isSuccess = uint.TryParse(input, out uStationAddr);
                    if (isSuccess)
                    {
                        //if Maxnode does not exists, could not to do validatingchecking;
                        if (IsNameExist(this._pvcSettingGridView, "MaxNode"))
                        {
                            string maxNodeString = this._pvcSettingGridView.Rows[e.RowIndex].Cells["MaxNode"].Value.ToString();
                            uint uMaxNode = uint.Parse(maxNodeString);
                            if (uStationAddr > uMaxNode)
                            {
                                string strMessage = PVcSettingsPkgStrRes.StationAddressLargerThanMaxNodeMessage;
                                System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                                    System.Windows.MessageBoxImage.Exclamation);
                                #region common
                                if (curCell.Value != null)
                                {
                                    string preStationAddr = curCell.Value.ToString();
                                    if (!string.IsNullOrEmpty(preStationAddr))
                                    {
                                        this._pvcSettingGridView.EditingControl.Text = preStationAddr;
                                    }
                                }
                                #endregion
                                e.Cancel = true;
                            }
                        }
                        if (!IsNameExist(this._controllerGridView, @"ID")) return;
                        foreach (DataGridViewRow curRow in this._controllerGridView.Rows)
                        {
                            object tempAddrValue = curRow.Cells[@"ID"].Value;
                            if (tempAddrValue != null)
                            {
                                int addrValue;
                                isSuccess = int.TryParse(tempAddrValue.ToString(), out addrValue);

                                if (isSuccess && addrValue == uStationAddr)
                                {
                                    string ctrollerNameString = curRow.Cells[@"Name"].Value.ToString();
                                    string strMessage = string.Format(PVcSettingsPkgStrRes.StationAddressConflictControllerAddressMessage, uStationAddr, ctrollerNameString);
                                    System.Windows.MessageBox.Show(strMessage, PVcSettingsPkgStrRes.Warning, System.Windows.MessageBoxButton.OK,
                                        System.Windows.MessageBoxImage.Exclamation);

                                    if (curCell.Value != null)
                                    {
                                        string preStationAddr = curCell.Value.ToString();
                                        if (!string.IsNullOrEmpty(preStationAddr))
                                        {
                                            this._pvcSettingGridView.EditingControl.Text = preStationAddr;
                                        }
                                    }
                                    e.Cancel = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        //Event
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the WinForms host filling HostGrid. The panel height is the host height plus
            // 30 pixels. The layout panel and both grids are kept 20 and 25 pixels narrower than
            // the host.
            this.windowsFormsHost1.Width = this.HostGrid.ActualWidth;
            this.windowsFormsHost1.Height = this.HostGrid.ActualHeight;
            this.WinformPanel.Height = (int)this.HostGrid.ActualHeight + 30;
            //the width of tableLayoutPanel2 < the widthof tablelayoutpanel_parent
            this.tableLayoutPanel2.Width = (int)this.HostGrid.ActualWidth - 20;
            this._pvcSettingGridView.Width = (int)this.HostGrid.ActualWidth - 25;
            this._controllerGridView.Width = (int)this.HostGrid.ActualWidth - 25;
        }

        /// <summary>
        /// Turns both grids into string DataTables for a report. Each visible grid column becomes
        /// one table column, and its header text, a 1.125in width and left alignment are appended
        /// to the matching ReportSettings. Cell text is the formatted value, with TRUE and FALSE in
        /// any case replaced by localized words. Protocol is the selected driver's display text.
        /// Connection is the localized Serial or Ethernet label, or _curChoice for any other value.
        /// </summary>
        public void GetCommDataSets(out DataTable pvcCommSettingsDS, out DataTable controllerSettingsDS, out string protocol, out string connection, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings)
        {
            protocol = string.Empty;
            connection = string.Empty;

            pvcCommSettingsDS = new DataTable();
            if (this._pvcSettingGridView.Visible)
            {
                //Add columns to DataTable             
                foreach (WF.DataGridViewColumn column in this._pvcSettingGridView.Columns)
                {
                    if (column.Visible)
                    {
                        pvcCommSettingsDS.Columns.Add(column.Name, typeof(string));

                        // added for reportsettings
                        pvcReportSettings.HeaderText.Add(column.HeaderText);
                        pvcReportSettings.ColumnWidths.Add(@"1.125in");
                        pvcReportSettings.TextAlign.Add(@"Left");
                    }
                }

                //Add rows to the DataTable object              
                foreach (WF.DataGridViewRow row in this._pvcSettingGridView.Rows)
                {
                    if (!row.IsNewRow)
                    {
                        DataRow r1 = pvcCommSettingsDS.NewRow();
                        for (int i = 0; i < this._pvcSettingGridView.Columns.Count; i++)
                        {
                            if (this._pvcSettingGridView.Columns[i].Visible)
                            {
                                r1[i] = row.Cells[i].FormattedValue == null ? string.Empty : row.Cells[i].FormattedValue.ToString();
                                // The upper-case comparison accepts true and True alike.
                                if (r1[i].ToString().ToUpperInvariant() == @"TRUE")
                                {
                                    r1[i] = PVcSettingsPkgStrRes.True;
                                }
                                if (r1[i].ToString().ToUpperInvariant() == @"FALSE")
                                {
                                    r1[i] = PVcSettingsPkgStrRes.False;
                                }
                            }
                        }
                        pvcCommSettingsDS.Rows.Add(r1);
                    }
                }
            }
            else
            {
                // When the settings grid is hidden, its table gets this single placeholder column
                // and no rows, so the table and its report settings are never empty.
                pvcCommSettingsDS.Columns.Add(@"Dummy", typeof(string));

                // added for reportsettings
                pvcReportSettings.HeaderText.Add(@"Dummy");
                pvcReportSettings.ColumnWidths.Add(@"1.125in");
                pvcReportSettings.TextAlign.Add(@"Left");
            }

            controllerSettingsDS = new DataTable();
            //Add columns to DataTable 
            foreach (WF.DataGridViewColumn column in this._controllerGridView.Columns)
            {
                if (column.Visible)
                {
                    controllerSettingsDS.Columns.Add(column.Name, typeof(string));

                    // added for reportsettings
                    contReportSettings.HeaderText.Add(column.HeaderText);
                    contReportSettings.ColumnWidths.Add(@"1.125in");
                    contReportSettings.TextAlign.Add(@"Left");

                }
            }
            //Add rows to the DataTable object  
            foreach (WF.DataGridViewRow row in this._controllerGridView.Rows)
            {
                if (!row.IsNewRow)
                {
                    DataRow r1 = controllerSettingsDS.NewRow();
                    for (int i = 0; i < this._controllerGridView.Columns.Count; i++)
                    {
                        if (this._controllerGridView.Columns[i].Visible)
                        {
                            r1[i] = row.Cells[i].FormattedValue == null ? string.Empty : row.Cells[i].FormattedValue.ToString();
                            if (r1[i].ToString().ToUpper() == @"TRUE")
                            {
                                r1[i] = PVcSettingsPkgStrRes.True;
                            }
                            if (r1[i].ToString().ToUpper() == @"FALSE")
                            {
                                r1[i] = PVcSettingsPkgStrRes.False;
                            }
                        }
                    }
                    controllerSettingsDS.Rows.Add(r1);
                }
            }

            // get protocol and connection
            connection = this._curChoice;
            // With no driver selected, protocol stays empty and connection stays equal to
            // _curChoice.
            DriverPropDesc drive = (DriverPropDesc)this.m_driverComboBox.SelectedItem;
            if (drive != null)
            {
                protocol = drive.Text;

                if (drive.Connection == @"Serial")
                {
                    connection = PVcSettingsPkgStrRes.Serial;
                }
                else if (drive.Connection == @"Ethernet")
                {
                    connection = PVcSettingsPkgStrRes.Ethernet;
                }
            }
        }

        /// <summary>
        /// Reacts only to user picks. Serial drivers and drivers with an empty Connection run
        /// SerialProtocolChanged after the settings grid is shown, and Ethernet drivers run
        /// EthernetProtocolChanged. The dummy flags raised during loading turn both into no-ops. A
        /// driver with any other Connection value is ignored.
        /// </summary>
        private void m_driverComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DriverPropDesc selectedDriver = (DriverPropDesc)this.m_driverComboBox.SelectedItem;
            if (selectedDriver != null)
            {
                if (selectedDriver.Connection == @"Serial" || selectedDriver.Connection == @"")
                {
                    if (this._isSerialComboxDummyClick)
                    {
                        // NOP
                    }
                    else
                    {
                        // The settings grid is shown before the reload, and ProtocolChanged then
                        // sets the final visibility of the grid and the prompt from the new
                        // schema.
                        this._pvcSettingGridView.Visible = true;
                        this._promptMessageLabel.Visible = false;
                        this.SerialProtocolChanged();
                    }
                }
                else if (selectedDriver.Connection == @"Ethernet")
                {
                    if (this._isEthernetComboxDummyClick)
                    {
                        // NOP
                    }
                    else
                    {
                        this.EthernetProtocolChanged();
                    }
                }
            }
        }
        

        #endregion UI Events
    }
}
