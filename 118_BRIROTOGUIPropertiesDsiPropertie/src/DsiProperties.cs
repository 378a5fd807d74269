/*
 * Shows and edits the properties of one DSI module port on setup, communications, details and
 * import/export tabs, and prints them. Assigning CurrentModulePort drives everything: it rewires
 * event handlers, gathers configuration and revision choices on a worker thread, and fills the
 * port, user text, language and keying controls. It also builds the communications editor. Two
 * flag sets coordinate the controls: m_selfChange marks areas being filled by code so their change
 * handlers ignore the events, and m_userEditing marks areas the user changed but has not yet
 * applied. Apply confirms on the UI thread, then writes user text, language,
 * configuration/revision and port in that order on a worker thread, while timed updates refresh
 * user text and language from the device. Closing or printing first asks what to do with pending
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.DeviceLanguage;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using BRIROTO.StdDrive.DSI.Router;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Properties.DsiProperties.CommEditControls;
using EthernetIPEditControl = BRIROTO.GUI.Properties.DsiProperties.CommEditControls.EthernetIPEditControl;
using SingleByteAddressEditControl = BRIROTO.GUI.Properties.DsiProperties.CommEditControls.SingleByteAddressEditControl;
using BRIROTO.GUI.Properties.DsiProperties.Properties;
using SelectDevice = BRIROTO.GUI.Correlation.SelectDevice;

namespace BRIROTO.GUI.Properties.DsiProperties
{
    /// <summary>
    /// Implements User Control for Dsi Device and Communications Module Properties.
    /// </summary>
    public partial class DsiProperties : UserControl, BRIROTO.GUI.IBaseUserControl.IBaseUserControl
    {
        #region Static Members

        #endregion

        #region Instance Variables

        /// <summary>
        /// Communications editor now on the communications tab, or null when the module has no
        /// router or its network has no editor; it receives read-only updates and supplies its own
        /// pending changes.
        /// </summary>
        IDsiCommConfig m_commConfigControl;
        /// <summary>
        /// Valid configuration/revision targets, keyed by configuration code, then by version, then
        /// holding the exchange module that would move the device there. LoadConfigRev replaces it,
        /// and a worker thread fills it before the combos are loaded from it.
        /// </summary>
        SortedDictionary<uint, SortedDictionary<Version, IDsiExchangeModule>> m_validCfgRev;
        /// <summary>
        /// The constructor replaces this instance with one built for a 5-second interval; its
        /// ReadUpdates list decides which device values (user text, language) are refreshed.
        /// </summary>
        TimedUpdates m_updates = new TimedUpdates();
        /// <summary>
        /// Invoker captured on the constructing thread; worker-thread callbacks and timed updates
        /// marshal control changes through it.
        /// </summary>
        ThreadInvoker m_mainInvoker;
        protected Module m_CurrentModule;
        protected ModulePort m_CurrentModulePort;
        /// <summary>
        /// Device info of the current module; its Node gives connection state and its Owner the
        /// module ID that edits are compared against.
        /// </summary>
        IDsiDeviceInfo m_devInfo;
        /// <summary>
        /// Null when the module has no language data, in which case the language row is hidden.
        /// </summary>
        IDsiDeviceLanguageClass m_devLang;

        /// <summary>
        /// Supplies the user text value and the Supported flag that gates the user text box.
        /// </summary>
        IDsiDpiExtensions m_dpiExtenstions;

        /// <summary>
        /// Holds Config while a configuration change rebuilds the revision combos, so their
        /// handlers keep m_lastSelectedRev instead of overwriting it with automatic selections.
        /// </summary>
        PropagateInfo m_cfgRevPropagate;
        /// <summary>
        /// Revision to reselect whenever the major/minor combos are rebuilt; starts as the module's
        /// own version and then follows the user's choices.
        /// </summary>
        Version m_lastSelectedRev;

        /// <summary>
        /// Cached right edge of the last tab header for FixButtonOverlap; null forces a recompute,
        /// so it is cleared whenever tabs are added or removed.
        /// </summary>
        int? m_tabRightMost = null;

        /// <summary>
        /// Latest selections, recorded by the change handlers even during code-driven changes and
        /// read later by the Apply methods.
        /// </summary>
        MinorComboBoxItem m_currentVersion;
        string m_currentUserText;
        LanguageComboBoxItem m_currentLanguage;
        MoveComboBoxItem m_currentPort;
        /// <summary>
        /// Key of the selected keying entry, or null when nothing is selected.
        /// </summary>
        int? m_currentKeying = null;

        IDsiResetToDefaults m_resetToDefaults;

        /// <summary>
        /// Size right after InitializeComponent; every GetPreferredSize call returns it.
        /// </summary>
        Size m_preferredSize;
        /// <summary>
        /// EditingInfo bits for areas the user changed but has not applied; they drive the Apply
        /// button and the pending-changes prompts.
        /// </summary>
        EditingInfo m_userEditing;
        /// <summary>
        /// EditingInfo bits for areas being filled by code; change handlers return early for these
        /// bits so loading is not mistaken for a user edit.
        /// </summary>
        EditingInfo m_selfChange;

        private String m_sHelpContext;

        /// <summary>
        /// Print state lives in fields because each PrintPage call prints one page and must
        /// continue where the previous one stopped: current stage, page number and text still to
        /// print.
        /// </summary>
        PrintStage m_PrintStage = PrintStage.Start;
        int m_PrintPage = 1;
        string m_PrintText = "";
        #endregion

        #region class ComboBoxItem

        /// <summary>
        /// Item for the configuration combo. The combo displays ToString, so the user sees the
        /// display text while the item carries the module ID and exchange.
        /// </summary>
        public class ComboBoxItem
        {
            string m_displayText;
            ModuleId m_moduleID;
            IDsiExchangeModule m_exchangeModule;

            public ModuleId ModuleID => m_moduleID;

            public IDsiExchangeModule ExchangeModule => m_exchangeModule;

            public ComboBoxItem(string displayText, ModuleId moduleID, IDsiExchangeModule exchangeModule)
            {
                m_displayText = displayText;
                m_moduleID = moduleID;
                m_exchangeModule = exchangeModule;
            }

            public override string ToString()
            {
                return m_displayText;
            }
        }

        #endregion

        #region class MoveComboBoxItem

        /// <summary>
        /// Port combo item wrapping one candidate move of the peripheral to another port.
        /// </summary>
        public class MoveComboBoxItem
        {
            string m_displayText;
            IDsiMovePeripheral m_MovePeripheral;

            public IDsiMovePeripheral MovePeripheral => m_MovePeripheral;

            public MoveComboBoxItem(string displayText, IDsiMovePeripheral MovePeripheral)
            {
                m_displayText = displayText;
                m_MovePeripheral = MovePeripheral;
            }

            public override string ToString()
            {
                return m_displayText;
            }
        }

        #endregion

        #region class MajorComboBoxItem

        /// <summary>
        /// Major revision item that owns its minor revision items, keyed and ordered by minor
        /// number.
        /// </summary>
        public class MajorComboBoxItem
        {
            string m_displayText;

            public int MajorRev { get; private set; }
            SortedDictionary<int, MinorComboBoxItem> m_minorRevs;
            public SortedDictionary<int, MinorComboBoxItem> MinorRevs => m_minorRevs;

            public MajorComboBoxItem(string displayText, int majorRev, SortedDictionary<int, MinorComboBoxItem> minorRevs)
            {
                m_displayText = displayText;
                MajorRev = majorRev;
                m_minorRevs = minorRevs;
            }

            public override string ToString()
            {
                return m_displayText;
            }
        }

        #endregion

        #region class MinorComboBoxItem

        /// <summary>
        /// Minor revision item; its ModuleID is compared with the device's to tell whether the user
        /// picked a different revision.
        /// </summary>
        public class MinorComboBoxItem
        {
            string m_displayText;
            ModuleId m_moduleID;
            IDsiExchangeModule m_exchangeModule;

            public ModuleId ModuleID => m_moduleID;
            public IDsiExchangeModule ExchangeModule => m_exchangeModule;

            public MinorComboBoxItem(string displayText, ModuleId moduleID, IDsiExchangeModule exchangeModule)
            {
                m_displayText = displayText;
                m_moduleID = moduleID;
                m_exchangeModule = exchangeModule;
            }

            public override string ToString()
            {
                return m_displayText;
            }
        }

        #endregion

        #region class NonExchange

        /// <summary>
        /// Exchange entry for the module's present configuration/revision when the node offers no
        /// exchange for it. It reports no extra changes and an empty message, so TestApplyConfigRev
        /// never prompts for it.
        /// </summary>
        class NonExchange : IDsiExchangeModule, IDsiPortDisplaceInfo
        {
            bool IDsiPortDisplaceInfo.ExtraChangesNeeded => false;

            string IDsiPortDisplaceInfo.ModificationMessage => string.Empty;
            public DsiId DeviceId { get; set; }
            public string Name { get; set; }
        }

        #endregion

        #region class LanguageComboBoxItem

        /// <summary>
        /// Language combo item whose display text is built once in the constructor.
        /// </summary>
        class LanguageComboBoxItem
        {
            public StdDrvLanguage Language { get; private set; }

            public string LangText { get; private set; }

            public LanguageComboBoxItem(IDsiDeviceLanguageClass langClass, StdDrvLanguage lang)
            {
                Language = lang;
                // Devices that transpose parameter values supply their own text for each language
                // through the language parameter's full data.
                if (langClass.TransposeParameterValues == true)
                {
                    LangText = langClass.Language.GetFullData(lang).Value_String;
                }
                else
                {
                    // If the UI culture maps to no drive language, LAST_EL is used as the current
                    // display language for the comparison below.
                    StdDrvLanguage currentDisplayLang = default(StdDrvLanguage);
                    if (!StdDrvHelper.TryGetLanguageForLcid(System.Globalization.CultureInfo.CurrentUICulture.LCID, out currentDisplayLang))
                    {
                        currentDisplayLang = StdDrvLanguage.LAST_EL;
                    }
                    String localName = StdDrvHelper.ToLocalString(lang);

                    // The plain enum name is shown when the language equals the UI language or has
                    // no local name; otherwise the local name follows in parentheses, in the form
                    // "Name (local)".
                    if ((currentDisplayLang == lang) || (string.IsNullOrEmpty(localName)))
                    {
                        LangText = lang.ToString();
                    }
                    else
                    {
                        LangText =string.Format("{0} ({1})", lang.ToString(), localName);
                    }
                }
            }

            public override string ToString()
            {
                return LangText;
            }

        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Constructor
        /// </summary>
        public DsiProperties()
        {
            // Controls must exist before the invoker, help context, tooltips and padding below
            // touch them.
            InitializeComponent();

            // The constructor must run on the UI thread, since every later marshalled update goes
            // through the invoker captured here.
            m_mainInvoker = ThreadInvoker.Current;

            // The first assignment always raises OnHelpContextChanged, because the backing field
            // starts out null.
            HelpContext = _propertiesHelp;
            m_preferredSize = this.Size;

            toolTip.SetToolTip(CreateDatabaseButton, Resources.Tooltip_CreateDatabase);
            toolTip.SetToolTip(ResetToDefaultsButton, Resources.Tooltip_SetDefaults);

            // Pads the bottom of the setup table by the height of a standard horizontal scroll
            // bar; the temporary scroll bar exists only so its height can be read, and is disposed
            // at once.
            using (ScrollBar hScrollBar = new HScrollBar())
            {
                DeviceSetupTableLayoutPanel.Padding = new Padding(0, 0, 0, hScrollBar.Height);
            }
            // TimedUpdate_Update marshals each refresh through m_mainInvoker rather than touching
            // controls directly.
            m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 5));
            m_updates.Update += new EventHandler<TimedUpdateEventArgs>(TimedUpdate_Update);
        }
        #endregion

        #region Public Properties

        #region Caption and title

        /// <summary>
        /// Set from resources when a module port is assigned, and used as the start of the printed
        /// title.
        /// </summary>
        public string DisplayTitle { get; private set; }

        public virtual string DisplayCaption { get; set; }

        #endregion

        #region HelpContext

        public string HelpContext
        {
            get { return m_sHelpContext; }
            private set
            {
                // Repeated values are ignored so the event fires only on a real change; the null
                // test lets the first value through.
                if ((null != m_sHelpContext) && (m_sHelpContext.Equals(value)))
                {
                    return;
                }

                m_sHelpContext = value;

                // Copied to a local first, so a handler removed between the null test and the call
                // does not cause a null call.
                EventHandler handler = OnHelpContextChanged;
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
		}

		#endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual ModulePort CurrentModulePort
        {
            get { return m_CurrentModulePort; }
            set
            {
                // Null is ignored and leaves the previous port on display.
                if (value == null)
                {
                    return;
                }

                // Polling lists are emptied here and refilled by the Load methods for the new
                // module.
                m_updates.ReadUpdates.Clear();
                m_updates.ListenUpdates.Clear();

                m_updates.StartUpdates();

                // Handlers are detached from the previous module and host before the fields are
                // replaced, so events from the old device no longer reach this control.
                if (m_CurrentModule != null)
                {
                    (m_CurrentModule.Node as IDsiNode).PortsChanged -= new EventHandler<PortsChanged>(DSIPortsChanged_Thread);
                }
                if ((m_CurrentModulePort != null) && (m_CurrentModulePort.UdcHost != null) && (m_CurrentModulePort.UdcHost is BRIROTO.GUI.IBaseUserControl.IUDCHost2))
                {
                    (m_CurrentModulePort.UdcHost as BRIROTO.GUI.IBaseUserControl.IUDCHost2).OnHostReadOnlyStatusChanged -= new System.EventHandler(UdcHost_OnHostReadOnlyStatusChanged);
                }

                // All areas start marked as code-driven; each Load method clears its own bit once
                // its controls are filled, and the config/revision bit is cleared only after the
                // worker thread finishes.
                m_userEditing = EditingInfo.None;
                m_selfChange = EditingInfo.All;

                DisplayTitle = Resources.DisplayTitle;

                m_CurrentModulePort = value;
                m_CurrentModule = value.Module as Module;
                // Device info and DPI extensions are required here; language data is optional and
                // m_devLang stays null when it is absent.
                m_devInfo = m_CurrentModule.Data_GetValue<IDsiDeviceInfo>();
                m_CurrentModule.Data_TryGetValue(out m_devLang);
                m_dpiExtenstions = m_CurrentModule.Data_GetValue<IDsiDpiExtensions>();

                m_resetToDefaults = m_devInfo.ResetToDefaults;

                // The details tab shows the same port.
                GUIDeviceDetails.CurrentModulePort = value;

                m_cfgRevPropagate = PropagateInfo.None;
                m_lastSelectedRev = m_CurrentModule.ModuleID.Version;

                if (m_CurrentModulePort.UdcHost is BRIROTO.GUI.IBaseUserControl.IUDCHost2)
                {
                    (m_CurrentModulePort.UdcHost as BRIROTO.GUI.IBaseUserControl.IUDCHost2).OnHostReadOnlyStatusChanged += new System.EventHandler(UdcHost_OnHostReadOnlyStatusChanged);
                }

                // Runs before loading so enable states follow the new host; the config/revision
                // combos stay disabled while their self-change bit is set.
                UpdateEnableStates();

                // Boot-mode devices keep only what SetupBootMode leaves; for them no port events,
                // communications editor, print handler or data loading are set up.
                if (SetupBootMode())
                {
                    return;
                }

                // The import/export tab is dropped when its control cannot initialize for this
                // module.
                if (!importExportCtrl.Initialize(m_CurrentModule, m_CurrentModulePort.UdcHost))
                {
                    TabControlDeviceProperties.TabPages.Remove(importExportTab);
                    m_tabRightMost = null;
                }

                (m_CurrentModule.Node as IDsiNode).PortsChanged += new EventHandler<PortsChanged>(DSIPortsChanged_Thread);

                SetupCommunicationsTabPage();

                // Removed before it is added, so assigning more than once keeps one handler.
                printDocument2.PrintPage -= new PrintPageEventHandler(printDocument2_PrintPage);
                printDocument2.PrintPage += new PrintPageEventHandler(printDocument2_PrintPage);

                printDialog1.Document = printDocument2;

                // Update all combo boxes and text fields, etc.
                LoadDeviceInfo();

                // Tabs may have changed, so overlap is recomputed now and the cache cleared again
                // for the next layout pass.
                FixButtonOverlap();
                m_tabRightMost = null;
            }
        }

        /// <summary>
        /// Raised by the host when its read-only state changes; all enable states are recomputed
        /// and the communications editor is given the new state.
        /// </summary>
        private void UdcHost_OnHostReadOnlyStatusChanged(object sender, EventArgs e)
        {
            if (this.IsDisposed == false)
            {
                UpdateEnableStates();
                if (null != m_commConfigControl)
                {
                    m_commConfigControl.UpdateReadOnly(EnumHelper.IsBitSetUInt32(m_CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties));
                }
            }
        }

        /// <summary>
        /// Needs a node; electronic keying loads only when the host advertises support for it.
        /// </summary>
        private void LoadDeviceInfo()
        {
            if (m_CurrentModule.Node != null)
            {
                LoadConfigRev();
                LoadPortInfo();
                LoadUserTextInfo();
                LoadDeviceLanguageInfo();
                if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportElectronicKeying))
                {
                    LoadElectronicKeying();
                }
            }
        }


        /// <summary>
        /// For each refreshed item, the matching control is updated on the UI thread; only user
        /// text and language are recognised, and other items are ignored.
        /// </summary>
        private void TimedUpdate_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo updateInfo in e.CurrentUpdates)
            {
                if ((m_devInfo != null) && (updateInfo.DataSource.RefEquals(m_dpiExtenstions.UserText)))
                {
                    m_mainInvoker.BeginThreadInvoke(UserTextUpdateForRead);
                }
                else if ((m_devLang != null) && (updateInfo.DataSource.RefEquals(m_devLang.Language)))
                {
                    m_mainInvoker.BeginThreadInvoke(DeviceLanguageUpdateForRead);
                }
            }
        }


        #endregion

        #region Config Rev

        /// <summary>
        /// Starts a fresh choice map, runs EnableConfigRev (the combos stay disabled while the
        /// self-change bit is set), then gathers the choices on a worker thread.
        /// </summary>
        private void LoadConfigRev()
        {
            m_validCfgRev = new SortedDictionary<uint, SortedDictionary<Version, IDsiExchangeModule>>();
            EnableConfigRev();
            ThreadInvoker.BeginInvoke(LoadCfgRevChoices_Thread);
        }

        /// <summary>
        /// Runs on a worker thread. Offline, it asks the node for every exchange available at this
        /// module's port and groups them by configuration code and version; online, only the
        /// present configuration/revision is offered. It then continues on the UI thread with
        /// LoadConfigRev2.
        /// </summary>
        private void LoadCfgRevChoices_Thread()
        {
            IDsiNode node = (IDsiNode)m_CurrentModule.Node;
            SortedDictionary<Version, IDsiExchangeModule> cfgExchange;
            if ((m_CurrentModule.Node != null) && !m_CurrentModule.Node.Connection.IsOnline)
            {
                var updatesResponse = node.ModuleManagement.GetModuleExchanges(node.GetPort(m_CurrentModule));

                if (updatesResponse.ResultInfo.IsSuccess)
                {
                    foreach (IDsiExchangeModule updateModule in updatesResponse.ResponseData)
                    {
                        // Example: exchanges at versions 1.2 and 2.0 for code 5 and at 1.0 for
                        // code 7 give {5: {1.2, 2.0}, 7: {1.0}}; a later duplicate version
                        // replaces the earlier entry.
                        if (!m_validCfgRev.TryGetValue(updateModule.DeviceId.ConfigCode, out cfgExchange))
                        {
                            cfgExchange = new SortedDictionary<Version, IDsiExchangeModule>();
                            m_validCfgRev[updateModule.DeviceId.ConfigCode] = cfgExchange;
                        }
                        cfgExchange[updateModule.DeviceId.Version] = updateModule;
                    }
                }
                // The present version is added even when the exchange query failed, so the combos
                // can still show the device's current state.
                DsiId currentModuleId = (DsiId)m_CurrentModule.ModuleID;
                if (!m_validCfgRev.TryGetValue(currentModuleId.ConfigCode, out cfgExchange))
                {
                    cfgExchange = new SortedDictionary<Version, IDsiExchangeModule>();
                    m_validCfgRev[currentModuleId.ConfigCode] = cfgExchange;
                }

                if (!cfgExchange.ContainsKey(currentModuleId.Version))
                {
                    string desc = String.Empty;
                    IDsiDeviceInfo devInfo;
                    if (m_CurrentModule.Data_TryGetValue(out devInfo))
                    {
                        // The description is the config text when the node's ID has several
                        // configuration codes, otherwise the device description; it stays empty if
                        // there is no device info.
                        if (node.IdHasMultipleConfigCodes(currentModuleId))
                        {
                            desc = devInfo.ConfigText;
                        }
                        else
                        {
                            desc = devInfo.DeviceDescription;
                        }
                    }
                    cfgExchange[currentModuleId.Version] = new NonExchange() { DeviceId = currentModuleId, Name = desc };
                }
            }
            else
            {
                DsiId currentModuleId = m_CurrentModule.ModuleID as DsiId;
                // Online there is no query; the single entry is named from the trimmed config
                // text.
                NonExchange nonExchange = new NonExchange() { DeviceId = currentModuleId, Name = m_CurrentModule.Data_GetValue<IDsiDeviceInfo>().ConfigText.Trim() };
                cfgExchange = new SortedDictionary<Version, IDsiExchangeModule>();
                cfgExchange.Add(m_CurrentModule.ModuleID.Version, nonExchange);
                m_validCfgRev.Add(currentModuleId.ConfigCode, cfgExchange);
            }

            // Control updates must happen on the UI thread.
            m_mainInvoker.BeginThreadInvoke(LoadConfigRev2);
        }

        void LoadConfigRev2()
        {
            // Runs later on the UI thread, so the control may already be disposed.
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            // Order matters: majors are built from the selected configuration and minors from the
            // selected major.
            LoadConfigInfo();
            LoadMajorRevisionInfo();
            LoadMinorRevisionInfo();
            // The bit is cleared only after all three combos are filled, so their handlers do not
            // treat the initial selections as edits; EnableConfigRev then enables them.
            m_selfChange &= ~EditingInfo.ConfigRev;

            EnableConfigRev();
        }



        /// <summary>
        /// Adds one item per configuration code, named and identified from its lowest-version
        /// exchange; the device's own code is selected, or the first item if it is missing.
        /// </summary>
        private void LoadConfigInfo()
        {
            GUI_ConfigComboBox.Items.Clear();

            IDsiExchangeModule fakeDisplaceModule;
            DsiId devInfoID = (DsiId)m_devInfo.Owner.ModuleID;
            foreach (var validCefConfigRevs in m_validCfgRev.Values)
            {
                // The inner dictionary is never empty here, because every entry was created
                // together with at least one version.
                fakeDisplaceModule = validCefConfigRevs.Values.First();
                ComboBoxItem comboBoxItem = new ComboBoxItem(fakeDisplaceModule.Name, fakeDisplaceModule.DeviceId, fakeDisplaceModule);
                GUI_ConfigComboBox.Items.Add(comboBoxItem);
                if (devInfoID.ConfigCode == fakeDisplaceModule.DeviceId.ConfigCode)
                {
                    GUI_ConfigComboBox.SelectedIndex = GUI_ConfigComboBox.Items.Count - 1;
                }
            }
            if ((GUI_ConfigComboBox.SelectedIndex == -1) && (GUI_ConfigComboBox.Items.Count > 0))
            {
                GUI_ConfigComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Builds major items from the selected configuration's versions. They are iterated in
        /// ascending order, so equal majors are adjacent and one pass groups them: 1.1, 1.3 and 2.0
        /// give major 1 with minors 1 and 3, and major 2 with minor 0.
        /// </summary>
        private void LoadMajorRevisionInfo()
        {
            GUI_MajorRevComboBox.Items.Clear();
            var configSelected = GUI_ConfigComboBox.SelectedItem as ComboBoxItem;
            if ((configSelected == null) || (m_validCfgRev.Count == 0))
            {
                return;
            }

            uint configCode = (configSelected.ModuleID as RaStdDriveId).ConfigCode;
            SortedDictionary<Version, IDsiExchangeModule> revsOfConfig = m_validCfgRev[configCode];

            // extract major and minor revisions
            List<MajorComboBoxItem> majorRevItems = new List<MajorComboBoxItem>();
            SortedDictionary<int, MinorComboBoxItem> minorRevItems = null;
            int lastMajorRev = -1;
            foreach (var keyValueRev in revsOfConfig)
            {
                if (lastMajorRev != keyValueRev.Key.Major)
                {
                    minorRevItems = new SortedDictionary<int, MinorComboBoxItem>();
                    majorRevItems.Add(new MajorComboBoxItem(keyValueRev.Key.Major.ToString(), keyValueRev.Key.Major, minorRevItems));
                }
                minorRevItems[keyValueRev.Key.Minor] = new MinorComboBoxItem(keyValueRev.Key.Minor.ToString(), keyValueRev.Value.DeviceId, keyValueRev.Value);
                lastMajorRev = keyValueRev.Key.Major;
            }

            foreach (var majorRev in majorRevItems)
            {
                int index = GUI_MajorRevComboBox.Items.Add(majorRev);
                // Selects the major of m_lastSelectedRev; when that major is not offered, the
                // highest major is chosen below.
                if (majorRev.MajorRev == m_lastSelectedRev.Major)
                {
                    GUI_MajorRevComboBox.SelectedIndex = index;
                }
            }

            if ((GUI_MajorRevComboBox.SelectedIndex < 0) && (GUI_MajorRevComboBox.Items.Count > 0))
            {
                GUI_MajorRevComboBox.SelectedIndex = GUI_MajorRevComboBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Lists the selected major's minors in ascending order and selects the one whose version
        /// equals m_lastSelectedRev, falling back to the highest minor.
        /// </summary>
        private void LoadMinorRevisionInfo()
        {
            GUI_MinorRevComboBox.Items.Clear();

            if (GUI_MajorRevComboBox.SelectedItem == null)
            {
                return;
            }
            var revSelected = GUI_MajorRevComboBox.SelectedItem as MajorComboBoxItem;

            foreach (var minorRev in revSelected.MinorRevs.Values)
            {
                GUI_MinorRevComboBox.Items.Add(minorRev);
                if (m_lastSelectedRev == minorRev.ModuleID.Version)
                {
                    GUI_MinorRevComboBox.SelectedIndex = GUI_MinorRevComboBox.Items.Count - 1;
                }
            }

            if ((GUI_MinorRevComboBox.SelectedIndex < 0) && (GUI_MinorRevComboBox.Items.Count > 0))
            {
                GUI_MinorRevComboBox.SelectedIndex = GUI_MinorRevComboBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Ignored while code fills the combos. Otherwise it flags a config edit when the chosen
        /// code differs from the device's, then rebuilds the revisions with the Config propagate
        /// bit set so the cascaded major/minor events keep m_lastSelectedRev.
        /// </summary>
        private void GUI_ConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((m_selfChange & EditingInfo.ConfigRev) != EditingInfo.None)
            {
                return;
            }

            var selectedCfgRev = GUI_ConfigComboBox.SelectedItem as ComboBoxItem;
            uint oldConfigCode = ((RaStdDriveId)m_devInfo.Owner.ModuleID).ConfigCode;
            if ((null == selectedCfgRev) || ((selectedCfgRev.ModuleID as DsiId).ConfigCode == oldConfigCode))
            {
                m_userEditing &= ~EditingInfo.ConfigRev;
            }
            else
            {
                m_userEditing |= EditingInfo.ConfigRev;
            }
            m_cfgRevPropagate |= PropagateInfo.Config;
            LoadMajorRevisionInfo();

            m_cfgRevPropagate &= ~PropagateInfo.Config;
        }

        private void GUI_MajorRevComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((m_selfChange & EditingInfo.ConfigRev) != EditingInfo.None)
            {
                return;
            }
            // A major picked by the user, not one set by a config change, resets the target to
            // that major's highest minor: picking major 2 with minors 0 and 4 gives 2.4.
            if ((m_cfgRevPropagate & PropagateInfo.Config) == PropagateInfo.None)
            {
                var selectedRev = GUI_MajorRevComboBox.SelectedItem as MajorComboBoxItem;
                if (null != selectedRev)
                {
                    m_lastSelectedRev = new Version(selectedRev.MajorRev, selectedRev.MinorRevs.Keys.LastOrDefault());
                }
            }

            // Selecting a major always refreshes its minor list.
            LoadMinorRevisionInfo();
        }

        /// <summary>
        /// Records the selection before the self-change test so Apply also sees selections made by
        /// code. A user edit is flagged when the chosen module ID differs from the device's;
        /// choosing the current one clears the flag.
        /// </summary>
        private void GUI_MinorRevComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MinorComboBoxItem changeItem = GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;
            m_currentVersion = changeItem;
            if ((m_selfChange & EditingInfo.ConfigRev) != EditingInfo.None)
            {
                return;
            }
            if (((m_cfgRevPropagate & PropagateInfo.Config) == PropagateInfo.None) && (changeItem != null))
            {
                m_lastSelectedRev = changeItem.ModuleID.Version;
            }

            if ((null == changeItem) || (changeItem.ModuleID == m_devInfo.Owner.ModuleID))
            {
                m_userEditing &= ~EditingInfo.ConfigRev;
            }
            else
            {
                m_userEditing |= EditingInfo.ConfigRev;
            }

            EnableApplyButton();
        }

        /// <summary>
        /// Enabled only when the connection is wholly offline, the host is not read-only, and the
        /// port is not a primary port whose host sets DisableConfigRev. Both kinds of combo are
        /// disabled while code fills them.
        /// </summary>
        private void EnableConfigRev()
        {
            bool isEnabled = true;
            if (!m_devInfo.Node.Connection.IsWhollyOffline())
            {
                isEnabled = false;
            }
            else if (CurrentModulePort.IsPrimary && EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.DisableConfigRev))
            {
                isEnabled = false;
            }

            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }

            bool enableRev = isEnabled;
            bool enableConfig = isEnabled;
            if ((m_selfChange & EditingInfo.ConfigRev) != EditingInfo.None)
            {
                enableRev = false;
            }
            if ((m_selfChange & EditingInfo.ConfigRev) != EditingInfo.None)
            {
                enableConfig = false;
            }
            else if (GUI_ConfigComboBox.Items.Count == 1)
            {
                // A lone configuration item stays enabled only if the node reports several
                // configuration codes for this ID.
                enableConfig &= ((IDsiNode)m_devInfo.Node).IdHasMultipleConfigCodes(m_devInfo.Owner.ModuleID);
            }

            GUI_ConfigComboBox.Enabled = enableConfig;
            GUI_MajorRevComboBox.Enabled = enableRev;
            GUI_MinorRevComboBox.Enabled = enableRev;
        }

        /// <summary>
        /// Runs on the UI thread before applying; returns false only when an exchange that needs
        /// extra changes shows its message and the user does not confirm with OK.
        /// </summary>
        private bool TestApplyConfigRev()
        {
            if ((m_userEditing & EditingInfo.ConfigRev) == EditingInfo.None)
            {
                return true;
            }
            MinorComboBoxItem moveItem = m_currentVersion;
            if (moveItem == null)
            {
                return true;
            }

            IDsiExchangeModule exchange = moveItem.ExchangeModule;
            // An exchange with extra changes but an empty message is applied without asking.
            if ((exchange != null) && (exchange.ExtraChangesNeeded == true))
            {
                if (!string.IsNullOrEmpty(exchange.ModificationMessage))
                {
                    DialogResult confirmDialog = MessageBoxLocalized.Show(this, exchange.ModificationMessage, string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (confirmDialog != DialogResult.OK)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Runs on the apply worker thread or from the pending-changes prompt. It clears the edit
        /// bit first, then asks the node to displace the module to the chosen exchange and returns
        /// that result.
        /// </summary>
        private ResultInfo ApplyConfigRev()
        {
            if ((m_userEditing & EditingInfo.ConfigRev) == EditingInfo.None)
            {
                return ResultInfo.GetSuccessResult();
            }
            m_userEditing &= ~EditingInfo.ConfigRev;
            MinorComboBoxItem moveItem = m_currentVersion;
            if (moveItem == null)
            {
                return ResultInfo.GetSuccessResult();
            }

            ResultInfo result = ((IDsiNode)m_devInfo.Node).ModuleManagement.DoDisplace(moveItem.ExchangeModule);

            return result;
        }
        #endregion

        #region User Text

        /// <summary>
        /// Shows the last read user text without trailing spaces, then adds it to polling so
        /// changes made on the device appear.
        /// </summary>
        private void LoadUserTextInfo()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            GUI_UserTextTextBox.Text = m_dpiExtenstions.UserText.LastRead.Value_String.TrimEnd(' ');
            m_selfChange &= ~EditingInfo.UserText;
            m_updates.ReadUpdates.Add(m_dpiExtenstions.UserText);
            EnableUserText();
        }

        /// <summary>
        /// Polling refresh on the UI thread; the self-change bit keeps TextChanged from marking it
        /// as a user edit.
        /// </summary>
        private void UserTextUpdateForRead()
        {
            m_selfChange |= EditingInfo.UserText;

            GUI_UserTextTextBox.Text = m_dpiExtenstions.UserText.LastRead.Value_String.TrimEnd(' ');
            m_selfChange &= ~EditingInfo.UserText;
        }


        /// <summary>
        /// Stops polling while the user is in the box so a refresh cannot overwrite typing;
        /// ApplyUserText adds it back.
        /// </summary>
        private void GUI_UserTextTextBox_Enter(object sender, EventArgs e)
        {
            m_updates.ReadUpdates.Remove(m_dpiExtenstions.UserText);
        }

        /// <summary>
        /// Records the text even for changes made by code, but only user typing sets the edit bit.
        /// Typing the original text back still counts as an edit.
        /// </summary>
        private void GUI_UserTextTextBox_TextChanged(object sender, EventArgs e)
        {
            m_currentUserText = GUI_UserTextTextBox.Text;

            if ((m_selfChange & EditingInfo.UserText) != EditingInfo.None)
            {
                return;
            }
            m_userEditing |= EditingInfo.UserText;

            EnableApplyButton();
        }

        /// <summary>
        /// Disabled when the extensions are unsupported, the host is read-only, or the user text
        /// cannot be used with the host's write-user-properties permission.
        /// </summary>
        private void EnableUserText()
        {
            bool isEnabled = true;
            if (!m_dpiExtenstions.Supported)
            {
                isEnabled = false;
            }
            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }
            bool userCanWrite = true;
            if (CurrentModulePort.UdcHost != null)
            {
                // With no host, write permission is assumed.
                userCanWrite = CurrentModulePort.UdcHost.SupportBits.HasBit(UDCHostSupportBits.SupportsWriteUserProperties);
            }
            if(!m_dpiExtenstions.UserText.CanUse(userCanWrite))
            {
                isEnabled = false;
            }

            GUI_UserTextTextBox.Enabled = isEnabled;

        }

        private void EnableResetToDefaults()
        {
            bool isEnabled = true;
            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }

            ResetToDefaultsButton.Enabled = isEnabled;
        }

        /// <summary>
        /// Writes synchronously on the apply worker thread.
        /// </summary>
        private ResultInfo ApplyUserText()
        {
            if ((m_userEditing & EditingInfo.UserText) == EditingInfo.None)
            {
                return ResultInfo.GetSuccessResult();
            }

            m_userEditing &= ~EditingInfo.UserText;

            ResultInfo synchronousWriteResult = m_dpiExtenstions.UserText.SynchronousWrite(m_currentUserText, MessagePriority.Normal).ResultInfo;
            // Polling resumes whether or not the write succeeded.
            m_updates.ReadUpdates.Add(m_dpiExtenstions.UserText);
            return synchronousWriteResult;
        }

        #endregion

        #region Port Id

        /// <summary>
        /// Offline, lists every port the peripheral may move to, with the node's port names;
        /// online, shows only the present port as plain text and disables the combo.
        /// </summary>
        void LoadPortInfo()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            GUI_PortComboBox.Items.Clear();

            IDsiNode node = (IDsiNode)CurrentModulePort.Node;

            if ((m_CurrentModule.Node != null) && !m_CurrentModule.Node.Connection.IsOnline)
            {
                var moveResults = node.ModuleManagement.GetAllPortsForPeripheral(node.GetPort(m_CurrentModule));
                var nameResults = node.ModuleManagement.GetPortTextsToDisplay();
                if (moveResults.ResponseData != null)
                {
                    MoveComboBoxItem portItem;
                    int currentPort = node.GetPort(m_CurrentModule);
                    string moduleString = string.Empty;
                    foreach (var move in moveResults.ResponseData)
                    {
                        // Item text is the port number, plus the port's name when the node has
                        // one, as in "3 - name".
                        moduleString = move.NewPortNumber.ToString();
                        if (nameResults.ResponseData.Keys.Contains(move.NewPortNumber))
                        {
                            moduleString = moduleString + " - " + nameResults.ResponseData[move.NewPortNumber];
                        }

                        portItem = new MoveComboBoxItem(moduleString, move);
                        GUI_PortComboBox.Items.Add(portItem);
                        if (move.NewPortNumber == currentPort)
                        {
                            GUI_PortComboBox.SelectedItem = portItem;
                        }
                    }
                }
                if ((GUI_PortComboBox.SelectedIndex == -1) && (GUI_PortComboBox.Items.Count > 0))
                {
                    GUI_PortComboBox.SelectedIndex = 0;
                }
                // Enabled only when there is a real choice (more than one port) and the host is
                // writable.
                if (GUI_PortComboBox.Items.Count > 1)
                {
                    GUI_PortComboBox.Enabled = !EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties);
                }
                else
                {
                    GUI_PortComboBox.Enabled = false;
                }
            }
            else
            {
                if (m_CurrentModule.Node != null)
                {
                    GUI_PortComboBox.Items.Clear();
                    GUI_PortComboBox.Items.Add(node.GetPort(m_CurrentModule).ToString());
                    GUI_PortComboBox.SelectedIndex = 0;
                }
                GUI_PortComboBox.Enabled = false;
            }

            // Primary ports on a host with DisableConfigRev lock the config, revision and port
            // combos, overriding the enable states set above.
            if (CurrentModulePort.IsPrimary && EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.DisableConfigRev))
            {
                GUI_ConfigComboBox.Enabled = GUI_MajorRevComboBox.Enabled = GUI_MinorRevComboBox.Enabled = GUI_PortComboBox.Enabled = false;
            }
            m_selfChange &= ~EditingInfo.Port;
        }

        /// <summary>
        /// Port change events come from the node and are marshalled to the UI thread before any
        /// control is touched.
        /// </summary>
        private void DSIPortsChanged_Thread(object sender, PortsChanged e)
        {
            m_mainInvoker.BeginThreadInvoke(DSIPortsChangedMain_GUI, sender, e);
        }

        /// <summary>
        /// Skipped while code drives port changes, and skipped when the change takes this module
        /// off its port (new port -1); otherwise the port list is rebuilt.
        /// </summary>
        private void DSIPortsChangedMain_GUI(object sender, PortsChanged e)
        {
            if ((m_selfChange & EditingInfo.Port) != EditingInfo.None)
            {
                return;
            }

            foreach (var portChange in e.ChangedPorts)
            {
                if ((portChange.OriginalPort == ((DsiNode)m_CurrentModule.Node).GetPort(m_CurrentModule)) && (portChange.NewPort == -1))
                {
                    return;
                }
            }
            LoadPortInfo();
        }

        /// <summary>
        /// With the online single plain-text item the selection is not a MoveComboBoxItem; the
        /// item-count test returns before it is used.
        /// </summary>
        private void GUI_PortComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MoveComboBoxItem selectedPortMove = GUI_PortComboBox.SelectedItem as MoveComboBoxItem;
            m_currentPort = selectedPortMove;

            if ((m_selfChange & EditingInfo.Port) != EditingInfo.None)
            {
                return;
            }

            if (GUI_PortComboBox.Items.Count <= 1)
            {
                return;
            }

            if (m_devInfo.Port == selectedPortMove.MovePeripheral.NewPortNumber)
            {
                m_userEditing &= ~EditingInfo.Port;
            }
            else
            {
                m_userEditing |= EditingInfo.Port;
            }

            EnableApplyButton();
        }

        /// <summary>
        /// Disabled unless the connection is wholly offline, there is more than one port, and the
        /// host is writable.
        /// </summary>
        private void EnablePort()
        {
            bool isEnabled = true;
            if (!m_devInfo.Node.Connection.IsWhollyOffline())
            {
                isEnabled = false;
            }
            else if (GUI_PortComboBox.Items.Count <= 1)
            {
                isEnabled = false;
            }

            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }
            GUI_PortComboBox.Enabled = isEnabled;
        }

        /// <summary>
        /// Confirms before applying: returns the port to move to, the device's port when nothing
        /// changed, or -1 when the user cancels the move's modification message.
        /// </summary>
        private int TestApplyPort()
        {
            if ((m_userEditing & EditingInfo.Port) == EditingInfo.None)
            {
                return m_devInfo.Port;
            }

            MoveComboBoxItem moveItem = GUI_PortComboBox.SelectedItem as MoveComboBoxItem;
            if (moveItem == null)
            {
                return m_devInfo.Port;
            }

            IDsiMovePeripheral move = moveItem.MovePeripheral;
            if (move.NewPortNumber != m_devInfo.Port)
            {
                DialogResult confirmDialog = DialogResult.OK;
                // An empty modification message skips the dialog and counts as OK.
                if (move.ModificationMessage != string.Empty)
                {
                    confirmDialog = MessageBoxLocalized.Show(this, move.ModificationMessage, Resources.MoveTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                }
                if (DialogResult.OK != confirmDialog)
                {
                    return -1;
                }
            }

            return move.NewPortNumber;
        }
        /// <summary>
        /// Re-queries the candidate moves from the device's current port and applies the one whose
        /// target matches the selection.
        /// </summary>
        private ResultInfo ApplyPort()
        {
            if ((m_userEditing & EditingInfo.Port) == EditingInfo.None)
            {
                return ResultInfo.GetSuccessResult();
            }

            m_userEditing &= ~EditingInfo.Port;

            MoveComboBoxItem moveItem = m_currentPort;
            if (moveItem == null)
            {
                return ResultInfo.GetSuccessResult();
            }
            
            int newPort = moveItem.MovePeripheral.NewPortNumber;

            IDsiMovePeripheral moveToApply = null;
            var allUsedPortsResponse = ((IDsiNode)m_devInfo.Node).ModuleManagement.GetAllPortsForPeripheral(m_devInfo.Port);
            if (allUsedPortsResponse.ResultInfo.IsSuccess)
            {
                foreach (var move in allUsedPortsResponse.ResponseData)
                {
                    if (move.NewPortNumber == newPort)
                    {
                        moveToApply = move;
                        break;
                    }
                }
            }
            // A failed query or a target that is no longer offered returns a canceled result.
            if (moveToApply == null)
            {
                return ResultInfo.GetCanceledResult();
            }

            ResultInfo result = ((IDsiNode)m_devInfo.Node).ModuleManagement.DoDisplace(moveToApply);

            // The port list is rebuilt on the UI thread after the displace.
            m_mainInvoker.BeginThreadInvoke(LoadPortInfo);

            return result;
        }

        #endregion

        #region Device Language
        /// <summary>
        /// Fills the language combo from the available languages and selects the last-read
        /// language, or the first item. The finally block runs on every path, including when the
        /// row is hidden, so the self-change bit is always cleared and the enable state updated.
        /// </summary>
        private void LoadDeviceLanguageInfo()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            GUI_DeviceLanguageComboBox.Items.Clear();

            try
            {
                if (m_devLang == null)
                {
                    GUI_DeviceLanguageComboBox.Visible = false;
                    GUI_DeviceLanguageLabel.Visible = false;
                    return;
                }
                GUI_DeviceLanguageComboBox.Visible = true;
                GUI_DeviceLanguageLabel.Visible = true;

                IEnumerable<StdDrvLanguage> availableLanguages = m_devLang.Language.AvailableLanguages;
                StdDrvLanguage currentLang = m_devLang.Language.LastRead.Value_Data;
                foreach (StdDrvLanguage lang in availableLanguages)
                {
                    int newIndex = GUI_DeviceLanguageComboBox.Items.Add(new LanguageComboBoxItem(m_devLang, lang));
                    if (lang == currentLang)
                    {
                        GUI_DeviceLanguageComboBox.SelectedIndex = newIndex;
                    }
                }

                if ((GUI_DeviceLanguageComboBox.SelectedIndex < 0) && (GUI_DeviceLanguageComboBox.Items.Count > 0))
                {
                    GUI_DeviceLanguageComboBox.SelectedIndex = 0;
                }

                // The language is polled so changes on the device show up.
                m_updates.ReadUpdates.Add(m_devLang.Language);
            }
            finally
            {
                m_selfChange &= ~EditingInfo.DeviceLanguage;
                EnableDeviceLanguage();
            }
        }

        /// <summary>
        /// Polling refresh: selects the item for the last-read language and drops any pending
        /// language edit, because the shown value now comes from the device.
        /// </summary>
        private void DeviceLanguageUpdateForRead()
        {
            m_selfChange |= EditingInfo.DeviceLanguage;

            StdDrvLanguage currentLang = m_devLang.Language.LastRead.Value_Data;
            foreach (LanguageComboBoxItem item  in GUI_DeviceLanguageComboBox.Items)
            {
                if (item.Language == currentLang)
                {
                    GUI_DeviceLanguageComboBox.SelectedItem = item;
                    break;
                }
            }

            m_selfChange &= ~EditingInfo.DeviceLanguage;
            m_userEditing &= ~EditingInfo.DeviceLanguage;
            EnableApplyButton();
        }

        /// <summary>
        /// Writes the chosen language synchronously on the apply worker thread, as ApplyUserText does.
        /// </summary>
        private ResultInfo ApplyDeviceLanguage()
        {
            if ((m_userEditing & EditingInfo.DeviceLanguage) == EditingInfo.None || m_currentLanguage == null)
            {
                return ResultInfo.GetSuccessResult();
            }

            m_userEditing &= ~EditingInfo.DeviceLanguage;

            ResultInfo synchronousWriteResult = m_devLang.Language.SynchronousWrite(m_currentLanguage.Language, MessagePriority.Normal).ResultInfo;
            m_updates.ReadUpdates.Add(m_devLang.Language);
            return synchronousWriteResult;
        }
        
        /// <summary>
        /// Unless the connection is wholly offline, stops polling the language while the user is in
        /// the combo so a refresh cannot replace the choice.
        /// </summary>
        private void GUI_DeviceLanguageComboBox_Enter(object sender, EventArgs e)
        {
            if (m_devInfo.Node.Connection.IsWhollyOffline() || m_devLang == null)
            {
                return;
            }

            m_updates.ReadUpdates.Remove(m_devLang.Language);
        }

        /// <summary>
        /// Any user selection, even of the present language, marks a language edit.
        /// </summary>
        private void GUI_DeviceLanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_currentLanguage = (LanguageComboBoxItem)GUI_DeviceLanguageComboBox.SelectedItem;
            if ((m_selfChange & EditingInfo.DeviceLanguage) != EditingInfo.None)
            {
                return;
            }

            m_userEditing |= EditingInfo.DeviceLanguage;
            EnableApplyButton();
        }

        /// <summary>
        /// Disabled with no language data, when unsupported, with one or no choices, or on a
        /// read-only host.
        /// </summary>
        private void EnableDeviceLanguage()
        {
            bool isEnabled = true;
            if (null == m_devLang)
            {
                isEnabled = false;
            }
            else if (!m_devLang.IsSupported)
            {
                isEnabled = false;
            }
            else if (GUI_DeviceLanguageComboBox.Items.Count <= 1)
            {
                isEnabled = false;
            }

            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }

            GUI_DeviceLanguageComboBox.Enabled = isEnabled;
        }

        #endregion

        #region Electronic Keying

        /// <summary>
        /// Lists the keying IDs for this slot from an IUDCHost2 host as key/name pairs and selects
        /// the current one; other hosts leave the box empty. The finally clears the self-change bit
        /// and updates enable state on every path.
        /// </summary>
        void LoadElectronicKeying()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            GUI_ElectronicKeyingComboBox.Items.Clear();

            try
            {
                if (CurrentModulePort.UdcHost is BRIROTO.GUI.IBaseUserControl.IUDCHost2)
                {
                    SortedList<int, string> supportedKeyingIDs = (CurrentModulePort.UdcHost as BRIROTO.GUI.IBaseUserControl.IUDCHost2).GetKeyingIDs(CurrentModulePort.SortSlot);
                    int currentKeyingID = (CurrentModulePort.UdcHost as BRIROTO.GUI.IBaseUserControl.IUDCHost2).GetCurrentKeyingID(CurrentModulePort.SortSlot);
                    foreach (KeyValuePair<int, string> keyingID in supportedKeyingIDs)
                    {
                        GUI_ElectronicKeyingComboBox.Items.Add(keyingID);
                        if (keyingID.Key == currentKeyingID)
                        {
                            GUI_ElectronicKeyingComboBox.SelectedItem = keyingID;
                        }
                    }
                    // Items are KeyValuePair entries, so the combo shows their Value (the name).
                    GUI_ElectronicKeyingComboBox.DisplayMember = "Value";
                }
            }
            finally
            {
                m_selfChange &= ~EditingInfo.ElectronicKeying;
                EnableElectronicKeying();
            }
        }

        private void GUI_ElectronicKeyingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs before the self-change check; clearing the box raises this with a null item,
            // which leaves no current keying.
            m_currentKeying = (GUI_ElectronicKeyingComboBox.SelectedItem == null) ? null : ((KeyValuePair<int, string>)GUI_ElectronicKeyingComboBox.SelectedItem).Key;
            if ((m_selfChange & EditingInfo.ElectronicKeying) != EditingInfo.None)
            {
                return;
            }

            m_userEditing |= EditingInfo.ElectronicKeying;
            EnableApplyButton();
        }

        /// <summary>
        /// Visible only when the host supports keying; editable only when it is also not a primary
        /// port, there is more than one choice, and the host is writable.
        /// </summary>
        private void EnableElectronicKeying()
        {
            bool isVisable = true;
            bool isEnabled = true;
            if (!EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportElectronicKeying))
            {
                isVisable = false;
                isEnabled = false;
            }

            // Primary ports always show keying read-only.
            if (CurrentModulePort.IsPrimary)
            {
                isEnabled = false;
            }

            if (GUI_ElectronicKeyingComboBox.Items.Count <= 1)
            {
                isEnabled = false;
            }

            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }

            GUI_ElectronicKeyingLabel.Visible = isVisable;
            GUI_ElectronicKeyingComboBox.Visible = isVisable;
            GUI_ElectronicKeyingComboBox.Enabled = isEnabled;
        }

        /// <summary>
        /// Runs on the UI thread from ApplyButton_Click or from the pending-changes prompt; with no
        /// selection the edit is simply dropped.
        /// </summary>
        private ResultInfo ApplyElectronicKeying()
        {
            if ((m_userEditing & EditingInfo.ElectronicKeying) == EditingInfo.None)
            {
                return ResultInfo.GetSuccessResult();
            }

            m_userEditing &= ~EditingInfo.ElectronicKeying;

            if (m_currentKeying == null)
            {
                return ResultInfo.GetSuccessResult();
            }

            // A failed set puts the edit back as pending and is reported as not successful.
            bool SetResult = (CurrentModulePort.UdcHost as BRIROTO.GUI.IBaseUserControl.IUDCHost2).SetCurrentKeyingID(CurrentModulePort.SortSlot, (int)m_currentKeying);
            if (!SetResult)
            {
                m_userEditing |= EditingInfo.ElectronicKeying;
                EnableApplyButton();
                return ResultInfo.GetCanceledResult();
            }
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region Apply and Reset
        /// <summary>
        /// Enabled when any edit bit is set and the host is writable.
        /// </summary>
        void EnableApplyButton()
        {
            bool isEnabled = true;
            if (m_userEditing == EditingInfo.None)
            {
                isEnabled = false;
            }

            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties))
            {
                isEnabled = false;
            }

            ApplyButton.Enabled = isEnabled;
        }

        /// <summary>
        /// Confirmations run first on the UI thread, and any cancel stops the whole apply. All
        /// areas are then marked code-driven so reloads during the writes do not register as edits,
        /// the four device writes start on a worker thread, and keying is applied here on the UI
        /// thread.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            if (!TestApplyConfigRev())
            {
                return;
            }
            if (TestApplyPort() < 0)
            {
                return;
            }

            m_selfChange = EditingInfo.All;
            ThreadInvoker.BeginInvoke(ApplyClick_Thread);
            if (EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportElectronicKeying))
            {
                ApplyElectronicKeying();
            }
        }

        /// <summary>
        /// Applies in a fixed order and stops at the first failure, showing its error; later areas
        /// keep their edit bits. The finally clears every self-change bit and refreshes the Apply
        /// button on the UI thread, also after a failure.
        /// </summary>
        private void ApplyClick_Thread()
        {
            ResultInfo result;
            List<Func<ResultInfo>> listOfFunc = new List<Func<ResultInfo>>()
            {
                ApplyUserText,
                ApplyDeviceLanguage,
                ApplyConfigRev,
                ApplyPort
            };
            try
            {
                foreach (var func in listOfFunc)
                {
                    result = func();
                    if (!result.IsSuccess)
                    {
                        TaskManager.ShowIfError(result, this, m_mainInvoker);
                        return;
                    }
                }
            }
            finally
            {
                m_selfChange = EditingInfo.None;
                m_mainInvoker.BeginThreadInvoke(() => EnableApplyButton());
            }
        }

        /// <summary>
        /// Boot mode comes from a bit in the device's last-read support bits; in boot mode the
        /// button row, setup tab and import/export tab go away.
        /// </summary>
        bool SetupBootMode()
        {
            bool isBootMode = EnumHelper.IsBitSetUInt16(m_devInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.BootMode);

            ButtonPanel.Visible = !isBootMode;

            if (isBootMode)
            {
                TabControlDeviceProperties.TabPages.Remove(tabPage1);
                TabControlDeviceProperties.TabPages.Remove(importExportTab);
                m_tabRightMost = null;
            }
            return isBootMode;
        }

        /// <summary>
        /// Recomputes every control's enabled state from connection state and host bits; called
        /// when a port is assigned and when the host's read-only state changes.
        /// </summary>
        private void UpdateEnableStates()
        {
            // Connected and Online drives shouldn't let the user make new databases
            if (m_devInfo.Node.Connection.IsConnected && m_devInfo.Node.Connection.IsOnline)
            {
                CreateDatabaseButton.Enabled = false;
            }
            else
            {
                CreateDatabaseButton.Enabled = true;
            }

            EnableUserText();
            EnableDeviceLanguage();

            EnableApplyButton();
            
            EnableConfigRev();
            EnablePort();
            EnableElectronicKeying();

            EnableResetToDefaults();
        }

        /// <summary>
        /// Resetting needs confirmation, with Cancel as the default button.
        /// </summary>
        private void ResetToDefaultsButton_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBoxLocalized.Show(this, 
                                                       Resources.SetDefaults_Warning,
                                                       Resources.SetDefaults_Caption,
                                                       MessageBoxButtons.OKCancel,
                                                       MessageBoxIcon.Exclamation,
                                                       MessageBoxDefaultButton.Button2);
            if (result == DialogResult.OK)
            {
                // The write is asynchronous; SetDefaultsCallback handles its response.
                m_resetToDefaults.BeginWrite(MessagePriority.Low, null, SetDefaultsCallback);
            }
        }

        private void SetDefaultsCallback(ResponseMessage response)
        {
            m_mainInvoker.BeginThreadInvoke(SetDefaultsCallback_GUI, response);
        }

        /// <summary>
        /// On success for a multi-drive node whose host sets MULTIDRIVE_COMM_QUIRKS, the primary
        /// module's Modbus settings reload their required values; failures are reported against the
        /// process window.
        /// </summary>
        private void SetDefaultsCallback_GUI(ResponseMessage response)
        {
            if (response.ResultInfo.IsSuccess)
            {
                if (((IDsiNode)m_devInfo.Node).IsMultiDrive
                    && (m_CurrentModulePort != null) && (m_CurrentModulePort.UdcHost != null) 
                    && (m_CurrentModulePort.UdcHost.SupportBits.HasBit(UDCHostSupportBits.MULTIDRIVE_COMM_QUIRKS))
                    && m_devInfo.Node.PrimaryModule.Data_TryGetValue(out IDsiCommModbus modbusComm))
                {
                    modbusComm.LoadRequiredMultidriveValues();
                }
            }
            else
            {
                TaskManager.ShowIfError(response.ResultInfo, Win32WindowWrapper.CurrentProcessWindow, m_mainInvoker);
            }
        }
        #endregion

        #region File/port operations

        #region Connected Browser/database creation

        /// <summary>
        /// Works only while the connection is wholly offline and the user picks a connection in the
        /// browser.
        /// </summary>
        private void CreateDatabaseButton_Click(object sender, EventArgs e)
        {
            if (!m_CurrentModule.Node.Connection.IsWhollyOffline())
            {
                return;
            }
            
            SelectDevice.SelectBrowser selectBrowser = BrowseForComm();
            
            if (ReferenceEquals(selectBrowser, null))
            {
                return;
            }

            int createSetting = 0;

            // Any registry read failure, including a value that is not an integer, leaves the
            // setting at 0.
            try
            {
                Microsoft.Win32.RegistryKey udcRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Fenlevio Automation\UDC", false);
                if (udcRegistryKey != null)
                {
                    object udcRegistryValue = udcRegistryKey.GetValue("createAllLanguageDB");
                    if (udcRegistryValue != null)
                    {
                        createSetting = (int)udcRegistryValue;
                    }
                }
            }
            catch
            {

            }

            // A positive createAllLanguageDB value creates all languages without a prompt;
            // otherwise the user is prompted and only the current language is created.
            if (createSetting > 0)
            {
                CreateDatabase(selectBrowser, DbLanguagesToCreate.AllLanguages);
            }
            else if (SelectDevice.ScreenHelpers.PromptForDbCreate(selectBrowser).IsSuccess)
            {
                CreateDatabase(selectBrowser, DbLanguagesToCreate.CurrentLanguage);
            }
        }

        /// <summary>
        /// Runs CreateDatabaseProc as a cancelable long task started on a worker thread.
        /// </summary>
        private void CreateDatabase(SelectDevice.SelectBrowser selectBrowser, DbLanguagesToCreate langs)
        {
            TaskManager task = new TaskManager(ElnoVan.Win32WindowWrapper.CurrentProcessWindow, LongTaskOptions.Cancelable, CommonStrings.CreatingDatabaseTitle);
            Utilities.Task createTask = task.CreateTask<SelectDevice.SelectBrowser, DbLanguagesToCreate>(CreateDatabaseProc, selectBrowser, langs, null, null, selectBrowser.ConnectionString);
            ElnoVan.ThreadInvoker.BeginInvoke(createTask.Run);
        }
        /// <summary>
        /// Opens the browsed connection, honours a cancel requested during the open, returns an
        /// open failure as is, and otherwise builds the database through CommNodeCreator.
        /// </summary>
        private ResponseMessage CreateDatabaseProc(LongTaskData taskData, SelectDevice.SelectBrowser selectBrowser, DbLanguagesToCreate langs)
        {
            ResultInfo result = selectBrowser.Comm.Open(selectBrowser.ConnectionString);

            if (taskData.ProgressTask.Cancel == true)
            {
                return new ResponseMessage(resultInfo: ResultInfo.GetCanceledResult());
            }

            if (!result.IsSuccess)
            {
                return new ResponseMessage(resultInfo: result);
            }

            CommNodeCreator nodeCreator = new CommNodeCreator();

            return new ResponseMessage(resultInfo: nodeCreator.CreateDatabase(taskData, null, selectBrowser.Comm, Guid.Empty, langs), responseTime: DateTime.UtcNow);
        }

        /// <summary> Browse for comms
        /// Allows the user to browse for a comm from a popup window
        /// </summary>
        protected BRIROTO.GUI.Correlation.SelectDevice.SelectBrowser BrowseForComm()
        {
            // The browser may already carry a result after construction; the dialog is shown only
            // when it does not. Anything but OK yields null.
            BRIROTO.GUI.Correlation.SelectDevice.SelectBrowser selectBrowser = new BRIROTO.GUI.Correlation.SelectDevice.SelectBrowser(this);
            
            if (selectBrowser.DialogResult == DialogResult.None)
            {
                selectBrowser.ShowDialog(this);
            }
            
            if (selectBrowser.DialogResult != DialogResult.OK)
            {
                return null;
            }

            return selectBrowser;
        }

        /// <summary>
        /// Keeps the existing editor when one exists, the module has a router, and the editor type
        /// suits the network; otherwise it rebuilds. EtherNet/IP gets EthernetIPEditControl,
        /// DeviceNet and ControlNet get SingleByteAddressEditControl, and any other network gets
        /// none.
        /// </summary>
        private void SetupCommunicationsTabPage()
        {
            bool recreateCommunications = true;

            IDsiRouter router;
            m_CurrentModule.Data_TryGetValue(out router);
            if ((tabPageCommunications.Controls.Count == 0) || (null == router))
            {
                recreateCommunications = false;
            }
            // An EtherNet/IP editor is reused only on EtherNet/IP, and a single-byte editor only
            // on DeviceNet or ControlNet.
            if ((null != router) && (tabPageCommunications.Controls.Count > 0))
            {
                if ((tabPageCommunications.Controls[0] is EthernetIPEditControl) && (router.Network != NetworkType.EthernetIP))
                {
                    recreateCommunications = false;
                }
                else if ((tabPageCommunications.Controls[0] is SingleByteAddressEditControl) && (router.Network != NetworkType.DeviceNet) && (router.Network != NetworkType.ControlNet))
                {
                    recreateCommunications = false;
                }
            }

            // Reuse only points the editor at the new module.
            if (recreateCommunications)
            {
                m_commConfigControl.CurrentModule = m_CurrentModule;
            }
            else
            {
                tabPageCommunications.Controls.Clear();
                EthernetEdit = null;
                SBAddress = null;
                m_commConfigControl = null;
                if (null != router)
                {
                    switch (router.Network)
                    {
                        case NetworkType.EthernetIP:
                            EthernetIPEditControl newEthEdit = new EthernetIPEditControl();
                            newEthEdit.CurrentModule = m_CurrentModule;
                            newEthEdit.Dock = DockStyle.Fill;
                            newEthEdit.AutoScroll = false;
                            EthernetEdit = newEthEdit;
                            m_commConfigControl = newEthEdit;
                            tabPageCommunications.Controls.Add(newEthEdit);
                            break;

                        case NetworkType.DeviceNet:
                        case NetworkType.ControlNet:
                            SingleByteAddressEditControl newSBAddress = new SingleByteAddressEditControl();
                            newSBAddress.CurrentModule = m_CurrentModule;
                            newSBAddress.Dock = DockStyle.Fill;
                            newSBAddress.AutoScroll = false;
                            SBAddress = newSBAddress;
                            m_commConfigControl = newSBAddress;
                            tabPageCommunications.Controls.Add(newSBAddress);
                            break;
                    }
                }
            }

            // Removed for an earlier module without a router: a new editor's tab is shown again.
            if (tabPageCommunications.Controls.Count > 0 && !TabControlDeviceProperties.Contains(tabPageCommunications))
            {
                TabControlDeviceProperties.TabPages.Add(tabPageCommunications);
                m_tabRightMost = null;
            }

            // The tab is shown only when it holds an editor; otherwise the editor is given the
            // host's read-only state.
            if (tabPageCommunications.Controls.Count == 0)
            {
                TabControlDeviceProperties.TabPages.Remove(tabPageCommunications);
                m_tabRightMost = null;
            }
            else if (null != CurrentModulePort.UdcHost)
            {
                m_commConfigControl.UpdateReadOnly(EnumHelper.IsBitSetUInt32(CurrentModulePort.UdcHost.SupportBits, UDCHostSupportBits.SupportReadOnlyProperties));
            }
        }


        #endregion

        #endregion

        #region Printing

        /// <summary>
        /// Pending edits are resolved first, and a cancel stops printing. Print then calls
        /// printDocument2_PrintPage once per page.
        /// </summary>
        private void PrintButton_Click(object sender, EventArgs e)
        {
            ResultInfo promptResult = PromptPendingChanges();
            if (promptResult.IsCanceled)
            {
                return;
            }

            DialogResult result = printDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                printDocument2.PrinterSettings = printDocument2.PrinterSettings;
                printDocument2.Print();
            }
        }

        /// <summary>
        /// Prints one page per call, driven by m_PrintStage: Start sets the title, Title draws it,
        /// then the applied section (setup tab text) and pending section (details and
        /// communications editor text) each take a label stage and a text stage. Text that does not
        /// fit stays in m_PrintText with its stage kept, so the next call continues it.
        /// </summary>
        private void printDocument2_PrintPage(object sender, PrintPageEventArgs e)
        {
            RectangleF rect = e.MarginBounds;
            // Reserves four line heights at the bottom of the page for the footer.
            rect.Height -= this.Font.GetHeight(e.Graphics) * 4;

            SizeF areaSize = new SizeF(0, 0);

            Font displayFont = null;

            SolidBrush textBrush = new SolidBrush(Color.Black);
            Pen linePen = new Pen(textBrush, 0);
            StringFormat sf = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip);
            sf.Trimming = StringTrimming.Word;
            StringFormat sfBlend = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            sfBlend.Trimming = StringTrimming.Word;

            int numChars, numLines;
            string tempText = "";

            // A new print job after a finished one restarts at page 1.
            if (m_PrintStage == PrintStage.End)
            {
                m_PrintPage = 1;
                areaSize.Height = 0;
                m_PrintStage = PrintStage.Start;
            }

            e.HasMorePages = true;

            m_PrintText.TrimStart(Environment.NewLine.ToCharArray());

            try
            {
                // Loops through stages until the page area is used up; stages that run out of room
                // set areaSize.Height to the page height to leave the loop.
                while ((m_PrintStage != PrintStage.End) && (areaSize.Height < e.MarginBounds.Height))
                {
                    rect.X = e.MarginBounds.X;
                    rect.Width = e.MarginBounds.Width;
                    rect.Y += areaSize.Height;
                    rect.Height -= areaSize.Height;
                    areaSize.Height = 0;

                    // Whitespace-only leftovers, such as the newline placed between sections, are
                    // dropped, so label stages usually draw nothing and only set up the next text.
                    if (m_PrintText.Trim() == "")
                    {
                        m_PrintText = "";       // no point on printing blank lines
                    }

                    switch (m_PrintStage)
                    {
                        case PrintStage.Start:
                            {
                                m_PrintText = DisplayTitle + " - " + GUIDeviceDetails.DeviceDescription;
                                break;
                            }
                            
                        case PrintStage.Title:
                            {
                                displayFont = new Font(this.Font.Name, 14, FontStyle.Bold);

                                // The title is centered and drawn without wrapping; characters
                                // that do not fit stay for the next loop pass.
                                areaSize = e.Graphics.MeasureString(m_PrintText, displayFont, rect.Size, sfBlend, out numChars, out numLines);
                                rect.X += (rect.Width - areaSize.Width) / 2;
                                e.Graphics.DrawString(m_PrintText.Substring(0, numChars), displayFont, textBrush, rect, sfBlend);

                                if (numChars < m_PrintText.Length)
                                {
                                    m_PrintText = m_PrintText.Substring(numChars);
                                    continue;
                                }

                                m_PrintText = Environment.NewLine;
                                break;
                            }
                        case PrintStage.AppliedLabel:
                        case PrintStage.PendingLabel:
                            {
                                displayFont = new Font(this.Font.Name, this.Font.Size + 2, FontStyle.Bold);
                                if (m_PrintText != "")
                                {
                                    areaSize = e.Graphics.MeasureString(m_PrintText, displayFont, rect.Size, sf, out numChars, out numLines);
                                    if (numChars < m_PrintText.Length)
                                    {
                                        // A label that does not fit whole is moved to the next
                                        // page rather than split.
                                        areaSize.Height = e.MarginBounds.Height; // kludge to end the current page
                                        continue;
                                    }
                                    e.Graphics.DrawString(m_PrintText, displayFont, textBrush, rect, sf);
                                }

                                if (m_PrintStage == PrintStage.AppliedLabel)
                                {
                                    // The applied section prints the setup tab values.
                                    m_PrintText = Environment.NewLine + ComposePropertiesTextToPrint();
                                }
                                else if (m_PrintStage == PrintStage.PendingLabel)
                                {
                                    // The pending section prints the details tab text, followed by
                                    // the text of whichever communications editor exists.
                                    m_PrintText = Environment.NewLine + GUIDeviceDetails.Text2Print();
                                    if (EthernetEdit != null)
                                    {
                                        m_PrintText += Environment.NewLine + Environment.NewLine + EthernetEdit.Text2Print();
                                    }
                                    if (SBAddress != null)
                                    {
                                        m_PrintText += Environment.NewLine + Environment.NewLine + SBAddress.Text2Print();
                                    }
                                }
                                else
                                {
                                    m_PrintText = "";
                                }
                                break;
                            }

                        case PrintStage.AppliedText:
                        case PrintStage.PendingText:
                            {
                                displayFont = new Font(this.Font.Name, this.Font.Size);
                                if (m_PrintText != "")
                                {
                                    e.Graphics.MeasureString(m_PrintText, displayFont, rect.Size, sf, out numChars, out numLines);
                                    if (numChars < m_PrintText.Length)
                                    {
                                        // Cuts back to just after the last newline within what
                                        // fits, so lines are not split across pages. If 50
                                        // characters fit and the last newline is at index 40, 41
                                        // characters print now; with no newline, nothing prints
                                        // and all the text moves to the next page.
                                        numChars = m_PrintText.LastIndexOf('\n', numChars, numChars) + 1;
                                    }

                                    tempText = m_PrintText.Substring(0, numChars);
                                    if (numChars > 0)
                                    {
                                        areaSize = e.Graphics.MeasureString(tempText, displayFont, rect.Size, sf);
                                        e.Graphics.DrawString(tempText, displayFont, textBrush, rect, sf);
                                    }
                                    if (numChars < m_PrintText.Length)
                                    {
                                        m_PrintText = m_PrintText.Substring(numChars);
                                        areaSize.Height = e.MarginBounds.Height; // kludge to end the current page
                                        continue;
                                    }
                                }
                                if (m_PrintStage == PrintStage.AppliedText)
                                {
                                    m_PrintText = Environment.NewLine;
                                }
                                else if (m_PrintStage == PrintStage.PendingText)
                                {
                                    // The end of the last section ends the document.
                                    e.HasMorePages = false;
                                }
                                else
                                {
                                    m_PrintText = "";
                                }

                                break;
                            }
                    }

                    // Stages advance in enum order, so the order of PrintStage members is the
                    // print order.
                    m_PrintStage++;
                }

                // print status line at the bottom of each page
                rect = e.MarginBounds;

                // Footer: page number right-aligned 1.5 lines above the bottom margin, date and
                // time at the left, and a rule 3 lines above the bottom.
                rect.Y = (float)(e.MarginBounds.Bottom - (this.Font.GetHeight(e.Graphics) * 1.5));
                tempText = m_PrintPage.ToString();
                areaSize = e.Graphics.MeasureString(tempText, this.Font, rect.Size, sfBlend);
                rect.X = rect.Right - areaSize.Width;
                e.Graphics.DrawString(m_PrintPage.ToString(), this.Font, textBrush, rect, sfBlend);
                m_PrintPage++;
                rect.X = e.MarginBounds.X;

                tempText = DateTime.Now.ToString();
                areaSize = e.Graphics.MeasureString(tempText, this.Font, rect.Size, sfBlend, out numChars, out numLines);
                e.Graphics.DrawString(tempText, this.Font, textBrush, rect, sfBlend);

                float y = e.MarginBounds.Bottom - (this.Font.GetHeight(e.Graphics) * 3);
                e.Graphics.DrawLine(linePen, e.MarginBounds.X, y, e.MarginBounds.Right, y);
            }
            catch (Exception ex)
            {
                // Any drawing error is shown and the rest of the job is canceled.
                MessageBoxLocalized.Show(ex.Message);
                e.HasMorePages = false;
                e.Cancel = true;
            }
            finally
            {
                sf.Dispose();
                sfBlend.Dispose();
                if (displayFont != null)
                {
                    displayFont.Dispose();
                }
                textBrush.Dispose();
                linePen.Dispose();
            }
        }

        /// <summary>
        /// Builds the setup tab text from the current combo and text values; each entry starts
        /// after a blank line.
        /// </summary>
        private string ComposePropertiesTextToPrint()
        {
            // Concatenation treats the initial null as an empty string.
            string retVal = null;

            retVal += Environment.NewLine + Environment.NewLine + Resources.ConfigStr;
            retVal += " ";
            retVal += GUI_ConfigComboBox.Text;

            retVal += Environment.NewLine + Environment.NewLine + Resources.RevStr;
            retVal += " ";
            retVal += GUI_MajorRevComboBox.Text + ".";
            retVal += GUI_MinorRevComboBox.Text;

            // The port line is included only when connected and online.
            if (m_CurrentModule.Node.Connection.IsConnected && m_CurrentModule.Node.Connection.IsOnline)
            {
                retVal += Environment.NewLine + Environment.NewLine + Resources.PortStr;
                retVal += " ";
                retVal += GUI_PortComboBox.Text;
            }

            retVal += Environment.NewLine + Environment.NewLine + Resources.FirmWareStr;

            retVal += Environment.NewLine + Environment.NewLine;

            return retVal;
        }
        #endregion

        #region Sizing override methods
        public override Size GetPreferredSize(Size proposedSize)
        {
            return m_preferredSize;
        }
        #endregion

        #region IUIModule Members

        /// <summary>
        /// Closing is blocked only when the pending-changes prompt reports canceled.
        /// </summary>
        public bool isOKToClose()
        {
            ResultInfo result = PromptPendingChanges();
            return !(result.IsCanceled);
        }

        /// <summary>
        /// Asks the user what to do with the pending changes, if there are any.
        /// </summary>
        /// <returns>A canceled result if the user canceled, otherwise the result of applying the changes.</returns>
        private ResultInfo PromptPendingChanges()
        {
            // With no pending changes the result is success and no dialog appears.
            List<PendingChange> Changes = CheckPendingChanges();
            ResultInfo result = ResultInfo.GetSuccessResult();

            if (Changes.Count > 0)
            {
                //Special case for UM mode 
                String changeText = String.Empty;
                foreach (PendingChange change in Changes)
                {
                    changeText = changeText + change.Description + "\n";
                }
                if (!String.IsNullOrEmpty(changeText))
                {
                    // Hosts in UM connected mode can only discard: OK discards and Cancel keeps
                    // editing. Other hosts get Yes (apply), No (discard) or Cancel.
                    if ((uint)(CurrentModulePort.UdcHost.SupportBits & UDCHostSupportBits.SupportUMConnectedMode) != 0)
                    {
                        changeText = String.Format(Properties.Resources.DiscardPendingChangesPrompt, this.DisplayCaption, changeText);
                        result = PromptChangesLost(changeText);
                    }
                    else
                    {
                        changeText = String.Format(Properties.Resources.PendingChangesPrompt, this.DisplayCaption, "\n\n" + changeText);
                        result = PromptForApplyChanges(changeText, Changes);
                    }
                }
                // Edit flags are cleared after apply or discard, but not after cancel or a failed
                // apply.
                if (result.IsSuccess)
                {
                    ClearPendingChanges();
                }
            }
            return result;
        }

        private ResultInfo PromptChangesLost(string changeDescription)
        {
            ResultInfo result = ResultInfo.GetSuccessResult();
            DialogResult discard = MessageBoxLocalized.Show(changeDescription, Resources.PendingChanges, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

            if (discard == DialogResult.Cancel)
            {
                result = ResultInfo.GetCanceledResult();
            }
            return result;
        }

        private ResultInfo PromptForApplyChanges(string changeDescription, List<PendingChange> changes)
        {
            ResultInfo result = ResultInfo.GetSuccessResult();
            DialogResult apply = MessageBoxLocalized.Show(changeDescription, Resources.PendingChanges, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

            if (apply == DialogResult.Yes)
            {
                // Applies in reverse of the CheckPendingChanges order, so communications editor
                // changes go first, then keying, language, user text, config/revision, and port
                // last; the first failure stops the rest.
                for (int lastItemIndex = changes.Count - 1; lastItemIndex >= 0; --lastItemIndex)
                {
                    PendingChange change = changes[lastItemIndex];
                    ResultInfo tempResult = change.ApplyChange();

                    if (tempResult.IsSuccess == false)
                    {
                        result = tempResult;
                        break;
                    }
                }
            }
            else if (apply != DialogResult.No)
            {
                result = ResultInfo.GetCanceledResult();
            }
            return result;
        }

        /// <summary>
        /// Get a list of changes to be applied.
        /// </summary>
        /// <returns>Change list; empty if there is no change.</returns>
        private List<PendingChange> CheckPendingChanges()
        {
            // The order here sets the reverse apply order used by PromptForApplyChanges.
            List<PendingChange> myChangeList = new List<PendingChange>();

            if ((m_userEditing & EditingInfo.Port) != EditingInfo.None)
            {
                myChangeList.Add(new PendingChange(Resources.Port, ApplyPort));
            }

            if ((m_userEditing & EditingInfo.ConfigRev) != EditingInfo.None)
            {
                myChangeList.Add(new PendingChange(Resources.CfgRev, ApplyConfigRev));
            }

            if ((m_userEditing & EditingInfo.UserText) != EditingInfo.None)
            {
                myChangeList.Add(new PendingChange(Resources.UserText, ApplyUserText));
            }

            if ((m_userEditing & EditingInfo.DeviceLanguage) != EditingInfo.None)
            {
                myChangeList.Add(new PendingChange(Resources.DeviceLanguage, ApplyDeviceLanguage));
            }

            if ((m_userEditing & EditingInfo.ElectronicKeying) != EditingInfo.None)
            {
                myChangeList.Add(new PendingChange(Resources.ElectronicKeying, ApplyElectronicKeying));
            }

            // The communications editor reports its own pending changes, with their apply actions.
            if (null != m_commConfigControl)
            {
                myChangeList.AddRange(m_commConfigControl.GetPendingChanges());
            }

            return myChangeList;
        }


        /// <summary>
        /// Clears out all pending change flags.
        /// </summary>
        private void ClearPendingChanges()
        {
            // Also used to discard: once the bits are cleared, nothing is left to apply.
            m_userEditing = EditingInfo.None;
            if (null != m_commConfigControl)
            {
                m_commConfigControl.ClearPendingChanges();
            }
        }
        #endregion

        #region Debugging and Clean up
        #region Overridden Methods
        #region OnResize
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FixButtonOverlap();
        }
        #endregion OnResize

        #region OnLoad
        protected override void OnLoad(EventArgs e)
        {
            // The cache is cleared after the fix so the next call measures the tab headers once
            // loading is done.
            base.OnLoad(e);
            FixButtonOverlap();
            m_tabRightMost = null;
        }
        #endregion
        #endregion

        #region FixButtonOverlap
        /// <summary>
        /// Moves content down by padding padPanel when the button row starts at or left of the last
        /// tab header's right edge: the full row height plus 6 then, otherwise half the height. A
        /// 30-pixel row at left 400 with tabs ending at 420 gives 36; with tabs ending at 350 it
        /// gives 15.
        /// </summary>
        private void FixButtonOverlap()
        {
            if (!m_tabRightMost.HasValue)
            {
                if (TabControlDeviceProperties.TabCount > 0)
                {
                    m_tabRightMost = TabControlDeviceProperties.GetTabRect(TabControlDeviceProperties.TabCount - 1).Right;
                }
                else
                {
                    m_tabRightMost = 0;
                }
            }
            int topPadding;
            // With no tabs the edge is 0, so the half-height padding applies unless the row starts
            // at 0 or less.
            if (ButtonPanel.Bounds.Left <= m_tabRightMost)
            {
                topPadding = ButtonPanel.Height + 6;
            }
            else
            {
                topPadding = ButtonPanel.Height / 2;
            }
            if (padPanel.Padding.Top != topPadding)
            {
                padPanel.Padding = new Padding(0, topPadding, 0, 0);
            }
        }
        #endregion

        #region events
        #region TabControlDeviceProperties_Selected
        /// <summary>
        /// Maps the selected tab to its help context; HelpContext raises its event only when the
        /// value changes.
        /// </summary>
        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
            if (TabControlDeviceProperties.SelectedTab == tabPage1)
            {
                HelpContext = _setupHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == tabPage2)
            {
                HelpContext = _detailsHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == tabPageCommunications)
            {
                HelpContext = _communicationsHelp;
            }
            else if (TabControlDeviceProperties.SelectedTab == importExportTab)
            {
                HelpContext = _importExportHelp;
            }
        }
        #endregion
        #endregion

        #endregion

        #region Enums

        /// <summary>
        /// All is the union of the five area bits: 1 + 2 + 4 + 8 + 16 = 31.
        /// </summary>
        [Flags]
        private enum EditingInfo : uint
        {
            None = 0,
            ConfigRev = 1,
            Port = 2,
            UserText = 4,
            DeviceLanguage = 8,
            ElectronicKeying = 16,
            All = 31
        }

        /// <summary>
        /// Values must stay consecutive and in print order because printing advances with ++; End
        /// makes the next job restart.
        /// </summary>
        private enum PrintStage
        {
            Start = 0,
            Title = 1,
            AppliedLabel = 2,
            AppliedText = 3,
            PendingLabel = 4,
            PendingText = 5,
            End = 6
        }

        /// <summary>
        /// Config is set while a configuration change cascades into the revision combos.
        /// </summary>
        [Flags]
        private enum PropagateInfo : uint
        {
            None = 0,
            Config = 1,
            Revision = 2
        }

        #endregion
    }
}
