/*
 * Shows and edits one device port's settings: its configuration and major/minor revision, the port
 * number, the user text, the access level and the device language. Assigning CurrentModulePort
 * binds the panel to a port, hooks the node's PortsChanged event, registers timed reads and runs
 * each Load method. The revision list is built on a worker thread, and results come back to the
 * control through m_mainInvoker. m_selfChange masks control events raised while the panel fills
 * its own controls, and m_userEditing records which sections the user changed and drives Apply and
 * GetPendingChanges. Apply runs the TestApply checks and their dialogs, then a worker thread runs
 * each Apply method on the control's thread in a fixed order, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DeviceLanguage;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Password;
using BRIROTO.StdDrive.DPI.PeripheralPorts;


using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    public class DpiConfigSelectionPanel : UserControl, IDpiConfigurationControl, IPendingChanges
    {

        #region Fields

        /// <summary>
        /// Configuration choices grouped by a 64-bit key: FamilyCode shifted into the upper 32 bits
        /// plus ConfigCode. For example, family 3 and config 7 give 3 &lt;&lt; 32 + 7 =
        /// 12884901895. The inner dictionary maps each revision Version to its exchange module and
        /// iterates in ascending version order. It is replaced by an empty dictionary on every
        /// LoadConfigRev.
        /// </summary>
        private SortedDictionary<ulong, SortedDictionary<Version, IDpiExchangeModule>> m_validCfgRev;
        /// <summary>
        /// Captured in the constructor. Every BeginThreadInvoke/TryThreadInvoke that must touch
        /// controls goes through this invoker.
        /// </summary>
        private ThreadInvoker m_mainInvoker;
        protected IBaseUserControl.ModulePort m_CurrentModulePort;

        /// <summary>
        /// Set only by the CurrentModulePort setter. m_DpiPort reads through it, so almost every
        /// member depends on the setter having run first.
        /// </summary>
        private IDpiDeviceInfoClass m_devInfo;
        private IDpiPeripheralPortClass m_periphPorts;
        /// <summary>
        /// Peripheral port whose AccessLevel is read and written. LoadAccessLevels chooses it, and
        /// it stays null when no matching port is found, which is why every use is null-checked.
        /// </summary>
        private IDpiPeripheralPortInstance m_accessLevelPort;
        private IDpiDeviceLanguageClass m_devLang;

        /// <summary>
        /// Made false by SetHostOptions only when the host sets NoPrimaryConfigRevChange and the
        /// current port is primary. False disables all three configuration/revision combos.
        /// </summary>
        private bool m_hostAllowCfgRevChange = true;

        /// <summary>
        /// The Config bit is set while GUI_ConfigComboBox_SelectedIndexChanged reloads the major
        /// list. This makes the major and minor handlers keep m_lastSelectedRev instead of
        /// overwriting it with the reload's automatic selections.
        /// </summary>
        private PropagateInfo m_cfgRevPropagate;
        /// <summary>
        /// Version that the major and minor lists try to reselect whenever they are rebuilt. It
        /// starts as the port's BasicId version and follows the user's explicit major or minor
        /// picks.
        /// </summary>
        private Version m_lastSelectedRev;

        /// <summary>
        /// EditingInfo bits for sections the user changed and that have not been applied yet. Each
        /// Apply method clears its own bit before writing, and any nonzero value is what enables
        /// the Apply button.
        /// </summary>
        private EditingInfo m_userEditing;

        // This flag keeps track of the edits that are being made by the DpiConfigSelectionPanel so they don't get flagged as user edits.
        private EditingInfo m_selfChange;

        // Thread safer
        private TimedUpdates m_updates = new TimedUpdates();

        /// <summary>
        /// Designer container. It is disposed in Dispose only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel DpiConfigSelectionLayoutPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label GUI_PortLabel;
        private System.Windows.Forms.Label GUI_UserTextLabel;
        private System.Windows.Forms.Label GUI_AccessLevelLabel;
        private System.Windows.Forms.ComboBox GUI_ConfigComboBox;
        private System.Windows.Forms.Button ApplyButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox GUI_MajorRevComboBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox GUI_MinorRevComboBox;
        private System.Windows.Forms.ComboBox GUI_PortComboBox;
        private System.Windows.Forms.TextBox GUI_UserTextTextBox;
        private System.Windows.Forms.ComboBox GUI_AccessLevelComboBox;
        private System.Windows.Forms.ComboBox GUI_DeviceLanguageComboBox;
        private System.Windows.Forms.Label GUI_DeviceLanguageLabel;

        #endregion

        /// <summary>
        /// Resolves through m_devInfo.Port. Before CurrentModulePort has assigned m_devInfo,
        /// reading this dereferences null.
        /// </summary>
        protected DpiPort m_DpiPort
        {
            get
            {
                return m_devInfo.Port;
            }
        }

        #region Constructor

        /// <summary>
        /// The invoker must be captured before anything is posted to it. InitializeComponent builds
        /// the controls that every later method uses.
        /// </summary>
        public DpiConfigSelectionPanel()
        {
            m_mainInvoker = ThreadInvoker.Current;

            this.InitializeComponent();

            // The scroll bar is created only to read its default height and is disposed at once.
            // That height becomes bottom padding on the layout panel.
            using (ScrollBar scrollBarWidth = new HScrollBar())
            {
                this.DpiConfigSelectionLayoutPanel.Padding = new Padding(0, 0, 0, scrollBarWidth.Height);
            }
            
            // Refresh info for the callbacks every 5 seconds if the callback did not get it.
            m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 5), MessagePriority.Low,
                DataInvalidation.OnWriteComplete, CallbackData.WaitCallback, CallbackFrequency.CallbackImmediatelyAndOnce);
            // Replaces the field-initializer instance. Every polled or listened value is reported
            // through TimedUpdate_Update.
            m_updates.Update += TimedUpdate_Update;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Stops and detaches the timed updates on every call, whatever disposing is, so no more
        /// Update callbacks are delivered to this handler. Designer components are disposed only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_updates.StopUpdates();
            m_updates.Update -= TimedUpdate_Update;
            m_updates.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Host functions

        /// <summary>
        /// Binding sequence, and the order matters. A null port is ignored. The timed updates are
        /// cleared and restarted, and the old port's PortsChanged handler is removed while
        /// m_DpiPort still resolves to the old port. Both flag sets are reset with every section
        /// masked. The new device data is fetched, and the section loads run last. Each Load method
        /// clears its own m_selfChange bit when it finishes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return m_CurrentModulePort;
            }
            set
            {
                if (value.IsNull())
                {
                    return;
                }

                m_updates.ReadUpdates.Clear();
                m_updates.ListenUpdates.Clear();
                m_updates.StartUpdates();

                // Must run before m_devInfo is replaced, because m_DpiPort resolves through
                // m_devInfo.
                if (!m_devInfo.IsNull() && !m_DpiPort.IsNull())
                {
                    this.m_DpiPort.Node.PortsChanged -= DPIPortsChanged_Thread;
                }

                m_userEditing = EditingInfo.None;
                // All sections are masked so that the SelectedIndexChanged and TextChanged events
                // raised while the loads fill the controls are not taken as user edits.
                // LoadDeviceLanguageInfo returns early when the default module is not the primary
                // module, so in that case the DeviceLanguage bit stays set.
                m_selfChange = EditingInfo.All;

                m_CurrentModulePort = value;
                // Must be assigned first. The next lines read m_DpiPort, which now resolves to the
                // new port through this m_devInfo.
                m_devInfo = ((DpiPort)value.Module).DefaultModule.Data_GetValue<IDpiDeviceInfoClass>();
                m_periphPorts = this.m_DpiPort.DefaultModule.Data_GetValue<IDpiPeripheralPortClass>();
                m_devLang = this.m_DpiPort.DefaultModule.Data_GetValue<IDpiDeviceLanguageClass>();

                m_cfgRevPropagate = PropagateInfo.None;
                m_lastSelectedRev = this.m_DpiPort.BasicId.Version;

                this.m_DpiPort.Node.PortsChanged += DPIPortsChanged_Thread;
                // Polling WriteEnabled lets TimedUpdate_Update re-run the enable checks when write
                // permission changes.
                m_updates.ReadUpdates.Add(this.m_DpiPort.Node.WriteEnabled);
                EnableApplyButton();
                LoadDeviceInfo();
            }
        }

        /// <summary>
        /// Example: with the NoPrimaryConfigRevChange bit set on a primary port, the value is false
        /// || false = false, and the combos are disabled. On a non-primary port it is true. Reads
        /// CurrentModulePort.IsPrimary, so it needs a bound port.
        /// </summary>
        public void SetHostOptions(IBaseUserControl.IUDCHost host)
        {
            m_hostAllowCfgRevChange = !EnumHelper.IsBitSetUInt32(host.SupportBits, IBaseUserControl.UDCHostSupportBits.NoPrimaryConfigRevChange) || !CurrentModulePort.IsPrimary;
            EnableConfigRev();
        }

        /// <summary>
        /// Nothing is loaded when the port has no node. In that case the m_selfChange bits set by
        /// the setter stay set. LoadConfigRev and the language list finish asynchronously, and the
        /// other loads finish before this returns.
        /// </summary>
        private void LoadDeviceInfo()
        {
            if (this.m_DpiPort.Node != null)
            {
                LoadConfigRev();
                LoadUserTextInfo();
                LoadPortInfo();
                LoadAccessLevels();
                LoadDeviceLanguageInfo();
            }
        }

        /// <summary>
        /// Can run off the control's thread. Each reported update is matched to a tracked data item
        /// by reference, and the matching refresh is posted to m_mainInvoker. At most one refresh
        /// is queued per update, because each branch continues after posting.
        /// </summary>
        private void TimedUpdate_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo update in e.CurrentUpdates)
            {
                if (ReferenceEquals(update.DataSource, this.m_DpiPort.Node.WriteEnabled))
                {
                    m_mainInvoker.BeginThreadInvoke(UpdateWriteEnabled, update.Data);
                    continue;
                }

                if (!m_devInfo.IsNull() && ReferenceEquals(update.DataSource, m_devInfo.UserText))
                {
                    m_mainInvoker.BeginThreadInvoke(UpdateForReadUserText);
                    continue;
                }
                if (!m_accessLevelPort.IsNull() && ReferenceEquals(update.DataSource, m_accessLevelPort.AccessLevel))
                {
                    m_mainInvoker.BeginThreadInvoke(UpdateForReadAccessLevel);
                    continue;
                }
                if (!m_devLang.IsNull() && ReferenceEquals(update.DataSource, m_devLang.Language))
                {
                    m_mainInvoker.BeginThreadInvoke(UpdateForReadDeviceLanguage);
                    continue;
                }
            }
        }

        /// <summary>
        /// The argument is not used. The enable methods read WriteEnabled.LastRead again
        /// themselves.
        /// </summary>
        private void UpdateWriteEnabled(KindredData<DpiWriteEnable> lastRead)
        {
            EnableUserText();
            EnableAccessLevel();
            EnableDeviceLanguage();
            EnableApplyButton();
        }

        #endregion

        #region Configuration Selection

        /// <summary>
        /// m_selfChange still has the ConfigRev bit at this point, so EnableConfigRev disables all
        /// three combos until LoadConfigRev2 finishes.
        /// </summary>
        private void LoadConfigRev()
        {
            m_validCfgRev = new SortedDictionary<ulong, SortedDictionary<Version, IDpiExchangeModule>>();
            EnableConfigRev();
            ThreadInvoker.BeginInvoke(LoadCfgRevChoices_Thread);
        }

        /// <summary>
        /// Runs on a worker thread. Only when the connection is wholly offline is the full exchange
        /// list requested and grouped by the family/config key. If nothing was collected (online,
        /// failed request or empty list), a single NonExchange entry describing the port's current
        /// id is added, so the combos always get at least one choice. The combos are then filled on
        /// the control's thread by LoadConfigRev2.
        /// </summary>
        private void LoadCfgRevChoices_Thread()
        {
            SortedDictionary<Version, IDpiExchangeModule> revs;
            ulong idChange;

            HashSet<string> revsAdded = new HashSet<string>();

            if (ConnectionExtensions.IsWhollyOffline(this.m_DpiPort.Node.Connection))
            {
                //Get the entire exchange list
                ResponseMessage<List<IDpiExchangeModule>> exchanges = this.m_DpiPort.Node.PortManagement.GetModuleExchanges(Convert.ToInt32(this.m_DpiPort.Number), true);
                if (exchanges.ResultInfo.IsSuccess)
                {
                    foreach (IDpiExchangeModule exchange in exchanges.ResponseData)
                    {
                        // Same key formula as in LoadMajorRevisionInfo. The two must agree for the
                        // dictionary lookup there to succeed.
                        idChange = exchange.DeviceId.ConfigCode + ((ulong)exchange.DeviceId.FamilyCode << 32);
                        if (!m_validCfgRev.TryGetValue(idChange, out revs))
                        {
                            // The name check applies only when a new key would be created. An
                            // exchange whose key is new but whose Name already started an earlier
                            // group is dropped, while later exchanges for an existing key are
                            // always added.
                            if (!revsAdded.Add(exchange.Name))
                                continue;
                            
                            revs = new SortedDictionary<Version, IDpiExchangeModule>();
                            m_validCfgRev[idChange] = revs;
                        }

                        // A second exchange with the same version under one key replaces the
                        // first.
                        revs[exchange.DeviceId.Version] = exchange;
                    }
                }
            }

            // The description is the default name. The trimmed ConfigText replaces it when the
            // node reports several config codes for this id.
            if (m_validCfgRev.Count == 0)
            {
                DpiId stdDriveID = this.m_DpiPort.DpiId;
                string moduleName = m_devInfo.DeviceDescription;
                // The config text is shown when the device has multiple config codes
                if (this.m_DpiPort.Node.IdHasMultipleConfigCodes(stdDriveID))
                {
                    moduleName = m_devInfo.ConfigText.Trim();
                }
                // NonExchange reports no extra changes and an empty modification message, so
                // TestApplyConfigRev shows no exchange dialog for it.
                NonExchange nonExchange = new NonExchange()
                {
                    DeviceId = stdDriveID,
                    Name = moduleName,
                };
                revs = new SortedDictionary<Version, IDpiExchangeModule>();
                revs.Add(this.m_DpiPort.DpiId.Version, nonExchange);
                idChange = stdDriveID.ConfigCode + ((ulong)stdDriveID.FamilyCode << 32);
                m_validCfgRev.Add(idChange, revs);
            }

            m_mainInvoker.BeginThreadInvoke(LoadConfigRev2);
        }

        /// <summary>
        /// Runs on the control's thread. The ConfigRev self-change bit makes the three combo
        /// handlers return early while the lists are rebuilt, so the automatic selections neither
        /// mark an edit nor move m_lastSelectedRev. lock(this) is the same monitor that
        /// ApplyClick_Thread holds while the apply steps run.
        /// </summary>
        private void LoadConfigRev2()
        {
            if (this.IsDisposed || this.Disposing)
                return;

            lock (this)
            {
                m_selfChange |= EditingInfo.ConfigRev;

                LoadConfigInfo();
                LoadMajorRevisionInfo();
                LoadMinorRevisionInfo();
            }

            m_selfChange &= ~EditingInfo.ConfigRev;
            EnableConfigRev();
        }

        /// <summary>
        /// Adds one item per key group. Each item uses the group's lowest-version module for its
        /// name and id and carries that module. The selected group is the one whose ConfigCode and
        /// FamilyCode both equal the port's current DpiId, and the first sorted item is selected
        /// when none matches.
        /// </summary>
        private void LoadConfigInfo()
        {
            this.GUI_ConfigComboBox.Items.Clear();

            List<ComboBoxItem> idChanges = new List<ComboBoxItem>();
            ComboBoxItem idChange = null;
            ComboBoxItem newChange;
            IDpiExchangeModule module;
            DpiId dpiID = this.m_DpiPort.DpiId;
            foreach (SortedDictionary<Version, IDpiExchangeModule> revs in m_validCfgRev.Values)
            {
                // Every group holds at least one entry, because groups are created only just
                // before a value is stored. The SortedDictionary yields the lowest version first.
                module = revs.Values.First();
                newChange = new ComboBoxItem(module.Name, module.DeviceId, module);
                idChanges.Add(newChange);
                if (!dpiID.ConfigCode.Equals(module.DeviceId.ConfigCode))
                    continue;

                if (dpiID.FamilyCode != module.DeviceId.FamilyCode)
                    continue;

                idChange = newChange;
            }

            // Uses ComboBoxItem.CompareTo, so the order follows the display names and not the
            // keys.
            idChanges.Sort();

            this.GUI_ConfigComboBox.Items.AddRange(idChanges.ToArray());
            this.GUI_ConfigComboBox.SelectedItem = idChange;
            if (idChange.IsNull() && this.GUI_ConfigComboBox.Items.Count > 0)
            {
                this.GUI_ConfigComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Splits the selected group's versions into majors, each holding its minors. Because the
        /// versions iterate in ascending order, equal majors are adjacent, so a new major starts
        /// whenever Major changes. For example, 1.2, 1.5 and 2.1 give major 1 with minors {2, 5}
        /// and major 2 with minor {1}. The major matching m_lastSelectedRev is selected, or
        /// otherwise the highest one.
        /// </summary>
        private void LoadMajorRevisionInfo()
        {
            this.GUI_MajorRevComboBox.Items.Clear();

            ComboBoxItem comboBoxItem = this.GUI_ConfigComboBox.SelectedItem as ComboBoxItem;
            if (comboBoxItem == null || m_validCfgRev.Count == 0)
            {
                return;
            }

            // Rebuilds the same 64-bit key as LoadCfgRevChoices_Thread from the item's ModuleID.
            ulong idChange = (comboBoxItem.ModuleID as RaStdDriveId).ConfigCode + ((ulong)(comboBoxItem.ModuleID as RaStdDriveId).FamilyCode << 32);
            SortedDictionary<Version, IDpiExchangeModule> revs = m_validCfgRev[idChange];

            List<MajorComboBoxItem> majorRevs = new List<MajorComboBoxItem>();
            SortedDictionary<int, MinorComboBoxItem> minorRevs = null;
            // Version components are never negative, so the -1 start always opens a new major on
            // the first entry.
            int majorRev = -1;
            foreach (KeyValuePair<Version, IDpiExchangeModule> rev in revs)
            {
                if (majorRev != rev.Key.Major)
                {
                    minorRevs = new SortedDictionary<int, MinorComboBoxItem>();
                    majorRevs.Add(new MajorComboBoxItem(rev.Key.Major.ToString(), rev.Key.Major, minorRevs));
                }
                // Keyed by Minor only. Versions that differ just in build or revision, such as
                // 1.2.0 and 1.2.3, share key 2, and the later, higher one replaces the earlier.
                minorRevs[rev.Key.Minor] = new MinorComboBoxItem(rev.Key.Minor.ToString(), rev.Value.DeviceId, rev.Value);

                majorRev = rev.Key.Major;
            }

            int index;
            foreach (MajorComboBoxItem majorRevComboBoxItem in majorRevs)
            {
                index = 0;

                index = this.GUI_MajorRevComboBox.Items.Add(majorRevComboBoxItem);
                if (m_lastSelectedRev.Major == majorRevComboBoxItem.MajorRev)
                {
                    this.GUI_MajorRevComboBox.SelectedIndex = index;
                }
            }

            // Adding items leaves nothing selected unless a major matched. The last item is the
            // highest major because majorRevs was built in ascending order.
            if (this.GUI_MajorRevComboBox.SelectedIndex < 0 && this.GUI_MajorRevComboBox.Items.Count > 0)
            {
                this.GUI_MajorRevComboBox.SelectedIndex = this.GUI_MajorRevComboBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Lists the minors of the selected major in ascending order. It selects the one whose full
        /// Version equals m_lastSelectedRev, or otherwise the last, highest minor. Setting
        /// SelectedIndex raises GUI_MinorRevComboBox_SelectedIndexChanged, which decides the
        /// ConfigRev edit bit unless m_selfChange masks it.
        /// </summary>
        private void LoadMinorRevisionInfo()
        {
            this.GUI_MinorRevComboBox.Items.Clear();

            if (this.GUI_MajorRevComboBox.SelectedItem == null)
            {
                return;
            }

            MajorComboBoxItem comboBoxItem = this.GUI_MajorRevComboBox.SelectedItem as MajorComboBoxItem;

            foreach (MinorComboBoxItem minorRevComboBoxItem in comboBoxItem.MinorRevs.Values)
            {
                this.GUI_MinorRevComboBox.Items.Add(minorRevComboBoxItem);
                if (m_lastSelectedRev == minorRevComboBoxItem.ModuleID.Version)
                {
                    this.GUI_MinorRevComboBox.SelectedIndex = this.GUI_MinorRevComboBox.Items.Count - 1;
                }
            }

            if (this.GUI_MinorRevComboBox.SelectedIndex < 0 && this.GUI_MinorRevComboBox.Items.Count > 0)
            {
                this.GUI_MinorRevComboBox.SelectedIndex = this.GUI_MinorRevComboBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// The edit bit compares only the ConfigCode with the port's BasicId. The major list is
        /// then rebuilt with the Config propagate bit set, so the version remembered in
        /// m_lastSelectedRev is looked up in the new group. If the rebuild changes the minor
        /// selection, the minor handler recomputes the ConfigRev bit from the full module id.
        /// </summary>
        private void GUI_ConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.ConfigRev))
                return;

            ComboBoxItem comboBoxItem = this.GUI_ConfigComboBox.SelectedItem as ComboBoxItem;
            if ((comboBoxItem.IsNull()) || (((DpiId)comboBoxItem.ModuleID).ConfigCode == this.m_DpiPort.BasicId.ConfigCode))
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

        /// <summary>
        /// When the user picks a major directly, the remembered version becomes that major with its
        /// highest minor key. For example, major 2 with minors {1, 4} gives 2.4, and a major with
        /// no minors gives minor 0. During a configuration reload the remembered version is kept.
        /// </summary>
        private void GUI_MajorRevComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.ConfigRev))
                return;

            if (!EnumHelper.IsBitSetUInt32(m_cfgRevPropagate, PropagateInfo.Config))
            {
                MajorComboBoxItem comboBoxItem = this.GUI_MajorRevComboBox.SelectedItem as MajorComboBoxItem;
                if (comboBoxItem.IsNotNull())
                {
                    m_lastSelectedRev = new Version(comboBoxItem.MajorRev, comboBoxItem.MinorRevs.Keys.LastOrDefault());
                }
            }
            
            LoadMinorRevisionInfo();
        }

        /// <summary>
        /// Records the chosen version unless a configuration reload is in progress. The ConfigRev
        /// bit is set only when the chosen module id differs from the default module's id under ==,
        /// so choosing the current revision again clears a pending change.
        /// </summary>
        private void GUI_MinorRevComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.ConfigRev))
                return;

            MinorComboBoxItem comboboxItem = this.GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;
            if (!EnumHelper.IsBitSetUInt32(m_cfgRevPropagate, PropagateInfo.Config))
            {
                if (comboboxItem.IsNotNull())
                {
                    m_lastSelectedRev = comboboxItem.ModuleID.Version;
                }
            }
            if (comboboxItem.IsNull() || comboboxItem.ModuleID == this.m_DpiPort.DefaultModule.ModuleID)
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
        /// The combos are enabled only when the connection is wholly offline and the host allows
        /// changes, and none is enabled while a ConfigRev self-change is in progress. A
        /// configuration combo with a single item stays enabled only if the node reports several
        /// config codes for the port's BasicId.
        /// </summary>
        private void EnableConfigRev()
        {
            bool enableCfgControls = true;
            bool enableMajMinControls = true;

            if (!ConnectionExtensions.IsWhollyOffline(this.m_DpiPort.Node.Connection))
            {
                enableCfgControls = false;
                enableMajMinControls = false;
            }
            else if (!m_hostAllowCfgRevChange)
            {
                enableCfgControls = false;
                enableMajMinControls = false;
            }

            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.ConfigRev))
            {
                enableMajMinControls = false;
            }
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.ConfigRev))
            {
                enableCfgControls = false;
            }
            else
            {
                if (this.GUI_ConfigComboBox.Items.Count == 1)
                {
                    enableCfgControls = enableCfgControls && (this.m_DpiPort.Node.IdHasMultipleConfigCodes(this.m_DpiPort.BasicId));
                }
            }

            this.GUI_ConfigComboBox.Enabled = enableCfgControls;
            this.GUI_MajorRevComboBox.Enabled = enableMajMinControls;
            this.GUI_MinorRevComboBox.Enabled = enableMajMinControls;
        }

        /// <summary>
        /// Runs on the control's thread before anything is written. It returns false only when the
        /// user cancels a dialog. A failed GetCorrectedPeripheralsForPrimaryChange still returns
        /// true, and ApplyConfigRev then repeats that call and returns its failure.
        /// </summary>
        private bool TestApplyConfigRev()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.ConfigRev))
                return true;
            
            MinorComboBoxItem comboboxItem = this.GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;

            if (comboboxItem.IsNull())
                return true;

            IDpiExchangeModule exchangeModule = comboboxItem.ExchangeModule;
            // The exchange's own message is shown only when extra changes are needed and the text
            // is non-empty. Otherwise, including ExtraChangesNeeded with an empty message, the
            // extended-support check below is tried.
            if ((exchangeModule.ExtraChangesNeeded && !String.IsNullOrEmpty(exchangeModule.ModificationMessage)))
            {
                DialogResult ret = MessageBoxLocalized.Show(this, exchangeModule.ModificationMessage, Properties.Resources.ChangeDeviceTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (ret != DialogResult.OK) return false;
            }
            else if (EnumHelper.IsBitSetUInt64(m_devInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.GUI_SUPPORTS_FORCE_PORT_TEST_FOR_PRIMARY_CONFIG_TEST))
            {
                ResponseMessage<IDpiPortDisplace> res = this.m_DpiPort.Node.PortManagement.GetCorrectedPeripheralsForPrimaryChange(exchangeModule, null, true);
                if (res.ResultInfo.IsSuccess)
                {
                    DialogResult ret = DialogResult.Cancel;
                    if (res.ResponseData.ExtraChangesNeeded)
                    {
                        ret = MessageBoxLocalized.Show(this, res.ResponseData.ModificationMessage, Properties.Resources.RevisionTitle, MessageBoxButtons.OKCancel);
                    }
                    else
                    {
                        ret = DialogResult.OK;
                    }
                    if (ret != DialogResult.OK) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The bit is cleared before any work, so a failing write does not leave the change
        /// pending. With the extended-support option the displacement is recomputed on the device
        /// side and applied. Otherwise the selected exchange module is displaced directly.
        /// </summary>
        private ResultInfo ApplyConfigRev()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.ConfigRev))
                return ResultInfo.GetSuccessResult();

            m_userEditing &= ~EditingInfo.ConfigRev;
            MinorComboBoxItem comboboxItem = this.GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;
            if (comboboxItem.IsNull())
                return ResultInfo.GetSuccessResult();

            IDpiExchangeModule exchangeModule = comboboxItem.ExchangeModule;

            ResultInfo ri = ResultInfo.GetSuccessResult();

            if (EnumHelper.IsBitSetUInt64(m_devInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.GUI_SUPPORTS_FORCE_PORT_TEST_FOR_PRIMARY_CONFIG_TEST))
            {
                ResponseMessage<IDpiPortDisplace> res = this.m_DpiPort.Node.PortManagement.GetCorrectedPeripheralsForPrimaryChange(exchangeModule, null, true);
                if (!res.ResultInfo.IsSuccess)
                    return res.ResultInfo;

                ri = this.m_DpiPort.Node.PortManagement.DoDisplace(res.ResponseData);
            }
            else
            {
                ri = this.m_DpiPort.Node.PortManagement.DoDisplace(exchangeModule);
            }

            return ri;
        }

        #endregion

        #region User text functions
        /// <summary>
        /// Setting Text raises TextChanged, which the UserText self-change bit from the setter
        /// suppresses. The bit is cleared only after the text is set. The value is then registered
        /// for polling.
        /// </summary>
        private void LoadUserTextInfo()
        {
            if (this.IsDisposed || this.Disposing)
                return;
            // Only trailing spaces are removed. For example, "Pump 1   " shows as "Pump 1", while
            // leading spaces stay.
            GUI_UserTextTextBox.Text = m_devInfo.UserText.LastRead.Value_String.TrimEnd(' ');
            m_selfChange &= ~EditingInfo.UserText;
            m_updates.ReadUpdates.Add(m_devInfo.UserText);
            EnableUserText();
        }

        /// <summary>
        /// Wraps the refresh in the self-change bit so that the device's value is not counted as an
        /// edit. Unlike UpdateForReadAccessLevel, it leaves any pending UserText edit bit as it is.
        /// </summary>
        private void UpdateForReadUserText()
        {
            m_selfChange |= EditingInfo.UserText;
            this.GUI_UserTextTextBox.Text = m_devInfo.UserText.LastRead.Value_String.TrimEnd(' ');
            m_selfChange &= ~EditingInfo.UserText;
        }

        /// <summary>
        /// Once the box has focus, the text is no longer polled, so UpdateForReadUserText stops
        /// replacing what is typed. ApplyUserText registers it again.
        /// </summary>
        private void GUI_UserTextTextBox_Enter(object sender, EventArgs e)
        {
            m_updates.ReadUpdates.Remove(m_devInfo.UserText);
        }

        /// <summary>
        /// Any change marks an edit, even typing back the original text.
        /// </summary>
        private void GUI_UserTextTextBox_TextChanged(object sender, System.EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.UserText))
            {
                return;
            }
            m_userEditing |= EditingInfo.UserText;
            this.EnableApplyButton();
        }

        private void EnableUserText()
        {
            bool enable = true;
            if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enable = false;
            }
            this.GUI_UserTextTextBox.Enabled = enable;
        }

        /// <summary>
        /// Writes the box text as shown, without restoring the trailing spaces trimmed on load, and
        /// then resumes polling, which Enter had stopped.
        /// </summary>
        private ResultInfo ApplyUserText()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.UserText))
                return ResultInfo.GetSuccessResult();

            m_userEditing &= ~EditingInfo.UserText;
            ResultInfo ri = m_devInfo.UserText.SynchronousWrite(this.GUI_UserTextTextBox.Text, MessagePriority.Normal).ResultInfo;
            m_updates.ReadUpdates.Add(m_devInfo.UserText);

            return ri;
        }

        #endregion

        #region Port functions

        /// <summary>
        /// Port names come from GetPortTextsToDisplay, with the port number used as text when a
        /// name is missing. Only when wholly offline is every possible move listed, with the
        /// current port selected. If that yields nothing, a single plain string for the current
        /// port is added, which the selection handler never casts because it returns early for one
        /// item. The combo is Sorted, so indexes follow the display text and not the insertion
        /// order.
        /// </summary>
        private void LoadPortInfo()
        {
            if (this.IsDisposed || this.Disposing)
                return;

            this.GUI_PortComboBox.Items.Clear();

            SortedList<int, string> portTexts;

            ResponseMessage<SortedList<int, string>> getPortText = this.m_DpiPort.Node.PortManagement.GetPortTextsToDisplay();
            // A null payload is treated as an empty name table, so every entry falls back to its
            // number.
            if (getPortText.ResponseData != null)
            {
                portTexts = getPortText.ResponseData;
            }
            else
            {
                portTexts = new SortedList<int, string>();
            }

            if (ConnectionExtensions.IsWhollyOffline(this.m_DpiPort.Node.Connection))
            {
                //Get the entire Port list
                ResponseMessage<List<IDpiMovePeripheral>> validPorts = this.m_DpiPort.Node.PortManagement.GetAllPortsForPeripheral(Convert.ToInt32(this.m_DpiPort.Number));
                if (validPorts.ResultInfo.IsSuccess)
                {
                    string validPortName;
                    MoveComboBoxItem comboBoxItem = null;

                    int portNumber = this.m_DpiPort.Number;
                    foreach (IDpiMovePeripheral portMove in validPorts.ResponseData)
                    {
                        if (portTexts.TryGetValue(portMove.NewPortNumber, out validPortName))
                        {
                            comboBoxItem = new MoveComboBoxItem(validPortName, portMove);
                        }
                        else
                        {
                            comboBoxItem = new MoveComboBoxItem(portMove.NewPortNumber.ToString(), portMove);
                        }

                        this.GUI_PortComboBox.Items.Add(comboBoxItem);
                        if (portMove.NewPortNumber == portNumber)
                        {
                            GUI_PortComboBox.SelectedItem = comboBoxItem;
                        }
                    }
                   

                    // Make sure there is a port number item selected.
                    if (this.GUI_PortComboBox.SelectedIndex == -1 && this.GUI_PortComboBox.Items.Count > 0)
                    {
                        // Selects the first sorted entry whose text has no " - ", or index 0 when
                        // every entry contains it.
                        int selIndex = 0;
                        for (int i = 0; i < this.GUI_PortComboBox.Items.Count; i++)
                            if (!this.GUI_PortComboBox.Items[i].ToString().Contains(" - "))
                            {
                                selIndex = i;
                                break;
                            }
                        GUI_PortComboBox.SelectedIndex = selIndex;
                    }
                }
            }

            if (this.GUI_PortComboBox.Items.Count == 0)
            {
                string validPortName;
                if (portTexts.TryGetValue(this.m_DpiPort.Number, out validPortName))
                {
                    this.GUI_PortComboBox.Items.Add(validPortName);
                }
                else
                {
                    this.GUI_PortComboBox.Items.Add(this.m_DpiPort.Number.ToString());
                }
                GUI_PortComboBox.SelectedIndex = 0;
            }

            m_selfChange &= ~EditingInfo.Port;
            EnablePort();
        }

        /// <summary>
        /// Node events may arrive on any thread, so the reload is posted to the control's thread.
        /// </summary>
        private void DPIPortsChanged_Thread(object sender, DpiPortsChanged e)
        {
            m_mainInvoker.BeginThreadInvoke(DPIPortsChanged_GUI, sender, e);
        }

        /// <summary>
        /// Skipped while the Port self-change bit is set, for example during Apply, when ApplyPort
        /// queues its own LoadPortInfo instead.
        /// </summary>
        private void DPIPortsChanged_GUI(object sender, DpiPortsChanged e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.Port))
                return;

            LoadPortInfo();
        }

        /// <summary>
        /// The item-count guard also keeps the cast safe, because the one-item fallback list holds
        /// a plain string. The Port bit is set only when the chosen NewPortNumber differs from the
        /// current port number.
        /// </summary>
        private void GUI_PortComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.Port))
                return;

            if (this.GUI_PortComboBox.Items.Count <= 1)
                return;

            MoveComboBoxItem comboBoxItem = (MoveComboBoxItem)this.GUI_PortComboBox.SelectedItem;
            if (this.m_DpiPort.Number == comboBoxItem.MovePeripheral.NewPortNumber)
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
        /// Enabled only when wholly offline and there is more than one choice.
        /// </summary>
        private void EnablePort()
        {
            bool enable = true;
            if (!ConnectionExtensions.IsWhollyOffline(this.m_DpiPort.Node.Connection))
            {
                enable = false;
            }
            else if (this.GUI_PortComboBox.Items.Count <= 1)
            {
                enable = false;
            }
            this.GUI_PortComboBox.Enabled = enable;
        }

        /// <summary>
        /// Returns the target port number to continue, or -1 when the user cancels the move
        /// message. It returns the current port number when no port edit is pending or nothing is
        /// selected.
        /// </summary>
        private int TestApplyPort()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.Port))
                return this.m_DpiPort.Number;

            MoveComboBoxItem comboboxItem = this.GUI_PortComboBox.SelectedItem as MoveComboBoxItem;
            if (comboboxItem.IsNull())
                return this.m_DpiPort.Number;

            IDpiMovePeripheral move = comboboxItem.MovePeripheral;
            if (move.NewPortNumber != m_DpiPort.Number)
            {
                DialogResult ret = DialogResult.OK;
                if (move.ModificationMessage != string.Empty)
                {
                    ret = MessageBoxLocalized.Show(this, move.ModificationMessage, Properties.Resources.MoveTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                }
                if (ret != DialogResult.OK) return -1;
            }

            return move.NewPortNumber;
        }

        /// <summary>
        /// Asks for the move list again and applies the move whose NewPortNumber matches the
        /// selection. When no such move exists, a canceled result is returned instead of moving.
        /// The port list is then rebuilt through the invoker after this step returns.
        /// </summary>
        private ResultInfo ApplyPort()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.Port))
                return ResultInfo.GetSuccessResult();

            m_userEditing &= ~EditingInfo.Port;

            MoveComboBoxItem comboboxItem = this.GUI_PortComboBox.SelectedItem as MoveComboBoxItem;
            if (comboboxItem.IsNull())
                return ResultInfo.GetSuccessResult();

            int portNumber = comboboxItem.MovePeripheral.NewPortNumber;
            IDpiMovePeripheral validPort = null;
            ResponseMessage<List<IDpiMovePeripheral>> validPorts = this.m_DpiPort.Node.PortManagement.GetAllPortsForPeripheral(Convert.ToInt32(this.m_DpiPort.Number));
            if (validPorts.ResultInfo.IsSuccess)
            {
                foreach (IDpiMovePeripheral portMove in validPorts.ResponseData)
                {
                    if (portMove.NewPortNumber == portNumber)
                    {
                        validPort = portMove;
                        break;
                    }
                }
            }
            // If it isn't a "valid" port number, then do nothing
            if (validPort.IsNull())
                return ResultInfo.GetCanceledResult();

            ResultInfo result = this.m_DpiPort.Node.PortManagement.DoDisplace(validPort);
            m_mainInvoker.BeginThreadInvoke(LoadPortInfo);

            return result;
        }

        #endregion

        #region Access level functions

        /// <summary>
        /// The names come from the primary module's password instances when those are supported and
        /// non-empty, and otherwise from the peripheral port class's AccessLevelSelections. The
        /// port is the connected module's port, or the first peripheral port when no module is
        /// connected. The device's access level byte is used directly as the combo index.
        /// </summary>
        private void LoadAccessLevels()
        {
            if (this.IsDisposed || this.Disposing)
                return;

            Module module = this.m_DpiPort.Node.PrimaryModule;
            m_accessLevelPort = null;

            IDpiPassword passwordInfo;
            IDpiPeripheralPortClass dpiPortsInfo = module.Data_GetValue<IDpiPeripheralPortClass>();
            this.GUI_AccessLevelComboBox.Items.Clear();
            if (module.Data_TryGetValue(out passwordInfo) && passwordInfo.IsSupported && passwordInfo.Instances.Count > 0)
            {
                foreach (IDpiPasswordInstance passwordInstance in passwordInfo.Instances)
                {
                    this.GUI_AccessLevelComboBox.Items.Add(passwordInstance.AccessLevelText);
                }
            }
            else
            {
                this.GUI_AccessLevelComboBox.Items.AddRange(dpiPortsInfo.AccessLevelSelections.ToArray());
            }

            if (this.m_DpiPort.Node.ConnectedModule == null)
            {
                m_accessLevelPort = dpiPortsInfo.PeripheralPorts.Values.FirstOrDefault();
            }
            else
            {
                bool isPrimary;
                byte port = m_DpiPort.Node.GetPort(m_DpiPort.Node.ConnectedModule, out isPrimary).Number;
                // m_accessLevelPort stays null when the number is not in PeripheralPorts, which
                // skips selection and polling below.
                dpiPortsInfo.PeripheralPorts.TryGetValue(port, out m_accessLevelPort);
            }
            if (!m_accessLevelPort.IsNull())
            {
                // Example: a value of 2 with three items selects index 2. A value of 3 with three
                // items is out of range and leaves the selection as it was.
                byte accessLevelIndex = m_accessLevelPort.AccessLevel.LastRead.Value_Data;
                if (this.GUI_AccessLevelComboBox.Items.Count > accessLevelIndex)
                {
                    this.GUI_AccessLevelComboBox.SelectedIndex = accessLevelIndex;
                }
                m_updates.ReadUpdates.Add(m_accessLevelPort.AccessLevel);
            }

            m_selfChange &= ~EditingInfo.AccessLevel;
            EnableAccessLevel();
        }

        /// <summary>
        /// A device read also clears any pending AccessLevel edit, so a refresh that arrives
        /// discards the user's unapplied choice.
        /// </summary>
        private void UpdateForReadAccessLevel()
        {
            m_selfChange |= EditingInfo.AccessLevel;
            byte accessLevelIndex = m_accessLevelPort.AccessLevel.LastRead.Value_Data;
            if (this.GUI_AccessLevelComboBox.Items.Count > accessLevelIndex)
            {
                this.GUI_AccessLevelComboBox.SelectedIndex = accessLevelIndex;
            }
            m_selfChange &= ~EditingInfo.AccessLevel;
            m_userEditing &= ~EditingInfo.AccessLevel;
            EnableApplyButton();
        }

        /// <summary>
        /// Polling stops on focus only when online and a port is known. Offline, the value keeps
        /// being refreshed.
        /// </summary>
        private void GUI_AccessLevelComboBox_Enter(object sender, EventArgs e)
        {
            if (ConnectionExtensions.IsWhollyOffline(this.m_DpiPort.Node.Connection) || m_accessLevelPort.IsNull())
            {
                return;
            }
            m_updates.ReadUpdates.Remove(m_accessLevelPort.AccessLevel);
        }

        private void GUI_AccessLevelChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.AccessLevel))
                return;

            m_userEditing |= EditingInfo.AccessLevel;
            EnableApplyButton();
        }
        
        /// <summary>
        /// Support is checked on the port's own peripheral class, m_periphPorts, while the items
        /// come from the primary module. A list of one item or none is never editable.
        /// </summary>
        private void EnableAccessLevel()
        {
            bool enable = true;
            if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enable = false;
            }
            else if (!m_periphPorts.IsSupported)
            {
                enable = false;
            }
            else if (GUI_AccessLevelComboBox.Items.Count <= 1)
            {
                enable = false;
            }
            this.GUI_AccessLevelComboBox.Enabled = enable;
        }

        /// <summary>
        /// The combo index is the value written. For example, selecting the third entry writes 2.
        /// Polling resumes afterwards.
        /// </summary>
        private ResultInfo ApplyAccessLevel()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.AccessLevel))
                return ResultInfo.GetSuccessResult();

            m_userEditing &= ~EditingInfo.AccessLevel;
            if (m_accessLevelPort.IsNull())
                return ResultInfo.GetSuccessResult();
            ResultInfo ri = m_accessLevelPort.AccessLevel.SynchronousWrite((byte)this.GUI_AccessLevelComboBox.SelectedIndex,
                MessagePriority.Normal).ResultInfo;
            m_updates.ReadUpdates.Add(m_accessLevelPort.AccessLevel);

            return ri;
        }
        #endregion

        #region Device Language functions

        /// <summary>
        /// The language row is shown only when the port's default module is the node's primary
        /// module. The supported-language list is read asynchronously, and its completion is posted
        /// to LoadDeviceLanguageInfo2. Until then the combo is empty and EnableDeviceLanguage keeps
        /// it disabled.
        /// </summary>
        private void LoadDeviceLanguageInfo()
        {
            if (!object.ReferenceEquals(this.m_DpiPort.Node.PrimaryModule, this.m_DpiPort.DefaultModule))
            {
                this.GUI_DeviceLanguageComboBox.Visible = false;
                this.GUI_DeviceLanguageLabel.Visible = false;
                return;
            }

            this.GUI_DeviceLanguageComboBox.Visible = true;
            this.GUI_DeviceLanguageLabel.Visible = true;
            this.GUI_DeviceLanguageComboBox.Items.Clear();
            EnableDeviceLanguage();

            // This value never changes.
            this.m_devLang.SupportedLanguages.BeginRead(MessagePriority.Low, null, r => m_mainInvoker.BeginThreadInvoke((Response)LoadDeviceLanguageInfo2, r));
        }

        /// <summary>
        /// The finally block clears the DeviceLanguage self-change bit and re-evaluates the enable
        /// state even on a failed read or an empty list. Polling of the current language starts
        /// only after the list was filled.
        /// </summary>
        private void LoadDeviceLanguageInfo2(ResponseMessage response)
        {
            if (this.IsDisposed || this.Disposing)
                return;
            try
            {
                if (!response.ResultInfo.IsSuccess)
                    return;

                IList<StdDrvLanguage> langs = this.m_devLang.SupportedLanguages.LastRead.Value_Data;
                StdDrvLanguage primaryLang = this.m_devLang.Language.LastRead.Value_Data;
                
                if (langs.Count == 0)
                    return;

                int index;
                foreach (StdDrvLanguage lang in langs)
                {
                    index = this.GUI_DeviceLanguageComboBox.Items.Add(new LanguageComboBoxItem(lang));
                    if (lang == primaryLang)
                    {
                        this.GUI_DeviceLanguageComboBox.SelectedIndex = index;
                    }
                }

                // Falls back to the first language when the device's current language is not in
                // the supported list.
                if (this.GUI_DeviceLanguageComboBox.SelectedIndex < 0)
                {
                    this.GUI_DeviceLanguageComboBox.SelectedIndex = 0;
                }

                m_updates.ReadUpdates.Add(this.m_devLang.Language);
            }
            finally
            {
                m_selfChange &= ~EditingInfo.DeviceLanguage;
                EnableDeviceLanguage();
            }
        }

        /// <summary>
        /// Selects the item equal to the newly read language and drops any pending language edit.
        /// If no item matches, the selection is unchanged.
        /// </summary>
        private void UpdateForReadDeviceLanguage()
        {
            m_selfChange |= EditingInfo.DeviceLanguage;
            StdDrvLanguage primaryLang = this.m_devLang.Language.LastRead.Value_Data;
            foreach (LanguageComboBoxItem item in this.GUI_DeviceLanguageComboBox.Items)
            {
                if (item.Language == primaryLang)
                {
                    this.GUI_DeviceLanguageComboBox.SelectedItem = item;
                    break;
                }
            }

            m_selfChange &= ~EditingInfo.DeviceLanguage;
            m_userEditing &= ~EditingInfo.DeviceLanguage;
            EnableApplyButton();
        }

        /// <summary>
        /// As with access level, polling stops on focus only when online.
        /// </summary>
        private void GUI_DeviceLanguageComboBox_Enter(object sender, EventArgs e)
        {
            if (ConnectionExtensions.IsWhollyOffline(this.m_DpiPort.Node.Connection))
            {
                return;
            }
            m_updates.ReadUpdates.Remove(this.m_devLang.Language);
        }

        private void GUI_DeviceLanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.DeviceLanguage))
                return;

            m_userEditing |= EditingInfo.DeviceLanguage;
            this.EnableApplyButton();
        }

        private void EnableDeviceLanguage()
        {
            bool enable = true;
            if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enable = false;
            }
            else if (!ReferenceEquals(this.m_DpiPort.Node.PrimaryModule, this.m_DpiPort.DefaultModule))
            {
                enable = false;
            }
            else if (GUI_DeviceLanguageComboBox.Items.Count <= 1)
            {
                enable = false;
            }
            this.GUI_DeviceLanguageComboBox.Enabled = enable;
        }

        /// <summary>
        /// Writes the language held by the selected item and then resumes polling.
        /// </summary>
        private ResultInfo ApplyDeviceLanguage()
        {
            if (!EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.DeviceLanguage))
                return ResultInfo.GetSuccessResult();

            m_userEditing &= ~EditingInfo.DeviceLanguage;
            if (this.GUI_DeviceLanguageComboBox.SelectedItem == null)
                return ResultInfo.GetSuccessResult();

            ResultInfo ri = this.m_devLang.Language.SynchronousWrite(((LanguageComboBoxItem)this.GUI_DeviceLanguageComboBox.SelectedItem).Language,
                MessagePriority.Normal).ResultInfo;
            m_updates.ReadUpdates.Add(this.m_devLang.Language);

            return ri;
        }

        #endregion

        #region Apply

        /// <summary>
        /// The result is computed on the calling thread, and only setting Enabled is posted to
        /// m_mainInvoker. This lets ApplyClick_Thread call it from its worker thread.
        /// </summary>
        private void EnableApplyButton()
        {
            bool enable = true;
            if (m_userEditing == EditingInfo.None)
            {
                enable = false;
            }
            else if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enable = false;
            }
            m_mainInvoker.BeginThreadInvoke(EnableApplyButton2, enable);
        }

        private void EnableApplyButton2(bool enable)
        {
            this.ApplyButton.Enabled = enable;
        }

        /// <summary>
        /// Both checks and their dialogs run on the control's thread before any write. Setting
        /// m_selfChange to All makes the refresh and reload events raised during the writes be
        /// ignored as edits.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Do all the necessary testing first.
            if (!TestApplyConfigRev())
                return;
            if (TestApplyPort() < 0)
                return;

            m_selfChange = EditingInfo.All;
            ThreadInvoker.BeginInvoke(ApplyClick_Thread);
        }

        /// <summary>
        /// Runs on a worker thread. Each step is run synchronously on the control's thread in the
        /// order user text, access level, language, configuration/revision, port. The first
        /// non-success stops the sequence, and the steps after it keep their m_userEditing bits.
        /// The finally block unmasks all sections, and any error is shown last.
        /// </summary>
        private void ApplyClick_Thread()
        {
            ResultInfo ri = ResultInfo.GetSuccessResult();

            List<Func<ResultInfo>> changes = new List<Func<ResultInfo>>();
            changes.Add(ApplyUserText);
            changes.Add(ApplyAccessLevel);
            changes.Add(ApplyDeviceLanguage);
            changes.Add(ApplyConfigRev);
            changes.Add(ApplyPort);

            // Make sure we don't show a dialog in the middle of the tasks.
            lock (this)
            {
                try
                {
                    TimeSpan timeout = new TimeSpan(0, 0, 0, 0, -1);
                    foreach (Func<ResultInfo> func in changes)
                    {
                        // With a timeout of -1 it should never time out.
                        object ret;
                        m_mainInvoker.TryThreadInvoke(timeout, func, out ret);
                        // ret holds the ResultInfo returned by the step.
                        ri = (ResultInfo)ret;
                        if (!ri.IsSuccess)
                            break;
                    }

                }
                finally
                {
                    m_selfChange = EditingInfo.None;
                    EnableApplyButton();
                }
            }

            TaskManager.ShowIfError(ri, this, m_mainInvoker);
        }
        #endregion

        #region Read-only settable properites
        /// <summary>
        /// The text currently shown in the port combo, which is the port name or number.
        /// </summary>
        public string PortText
        {
            get
            {
                return this.GUI_PortComboBox.Text;
            }
        }

        public string UserText
        {
            get
            {
                return this.GUI_UserTextTextBox.Text;
            }
        }

        #endregion

        /// <summary>
        /// Adds one entry per pending bit, in the order port, configuration/revision, user text,
        /// access level, language, which is not the order ApplyClick_Thread uses. Each delegate
        /// clears its own bit when run.
        /// </summary>
        public List<PendingChange> GetPendingChanges()
        {
            List<PendingChange> changes = new List<PendingChange>();
            if (EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.Port))
            {
                changes.Add(new PendingChange(Properties.Resources.Port, ApplyPort));
            }
            if (EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.ConfigRev))
            {
                changes.Add(new PendingChange(Properties.Resources.CfgRev, ApplyConfigRev));
            }
            if (EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.UserText))
            {
                changes.Add(new PendingChange(Properties.Resources.UserText, ApplyUserText));
            }
            if (EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.AccessLevel))
            {
                changes.Add(new PendingChange(Properties.Resources.AccessLevel, ApplyAccessLevel));
            }
            if (EnumHelper.IsBitSetUInt32(m_userEditing, EditingInfo.DeviceLanguage))
            {
                changes.Add(new PendingChange(Properties.Resources.DeviceLanguage, ApplyDeviceLanguage));
            }
            return changes;
        }

        /// <summary>
        /// Only the flags are reset. The controls keep the user's values, and the Apply button is
        /// not re-evaluated here.
        /// </summary>
        public void ClearPendingChanges()
        {
            m_userEditing = EditingInfo.None;
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: labels in column 0 and editors in column 2, with the major/minor pair
        /// sharing panel1 in row 1 and Apply in row 6.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiConfigSelectionPanel));
            this.DpiConfigSelectionLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.GUI_PortLabel = new System.Windows.Forms.Label();
            this.GUI_UserTextLabel = new System.Windows.Forms.Label();
            this.GUI_AccessLevelLabel = new System.Windows.Forms.Label();
            this.GUI_ConfigComboBox = new System.Windows.Forms.ComboBox();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.GUI_MajorRevComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.GUI_MinorRevComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_PortComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_UserTextTextBox = new System.Windows.Forms.TextBox();
            this.GUI_AccessLevelComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_DeviceLanguageComboBox = new System.Windows.Forms.ComboBox();
            this.GUI_DeviceLanguageLabel = new System.Windows.Forms.Label();
            this.DpiConfigSelectionLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // DpiConfigSelectionLayoutPanel
            // 
            resources.ApplyResources(this.DpiConfigSelectionLayoutPanel, "DpiConfigSelectionLayoutPanel");
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.label2, 0, 1);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_PortLabel, 0, 2);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_UserTextLabel, 0, 3);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_AccessLevelLabel, 0, 4);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_ConfigComboBox, 2, 0);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.ApplyButton, 2, 6);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.panel1, 2, 1);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_PortComboBox, 2, 2);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_UserTextTextBox, 2, 3);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_AccessLevelComboBox, 2, 4);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_DeviceLanguageComboBox, 2, 5);
            this.DpiConfigSelectionLayoutPanel.Controls.Add(this.GUI_DeviceLanguageLabel, 0, 5);
            this.DpiConfigSelectionLayoutPanel.Name = "DpiConfigSelectionLayoutPanel";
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
            // GUI_AccessLevelLabel
            // 
            resources.ApplyResources(this.GUI_AccessLevelLabel, "GUI_AccessLevelLabel");
            this.GUI_AccessLevelLabel.Name = "GUI_AccessLevelLabel";
            // 
            // GUI_ConfigComboBox
            // 
            this.GUI_ConfigComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_ConfigComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_ConfigComboBox, "GUI_ConfigComboBox");
            this.GUI_ConfigComboBox.Name = "GUI_ConfigComboBox";
            this.GUI_ConfigComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_ConfigComboBox_SelectedIndexChanged);
            // 
            // ApplyButton
            // 
            resources.ApplyResources(this.ApplyButton, "ApplyButton");
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.GUI_MajorRevComboBox);
            this.panel1.Controls.Add(this.label3);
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
            // GUI_PortComboBox
            // 
            this.GUI_PortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_PortComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.GUI_PortComboBox, "GUI_PortComboBox");
            this.GUI_PortComboBox.Name = "GUI_PortComboBox";
            this.GUI_PortComboBox.Sorted = true;
            this.GUI_PortComboBox.SelectedIndexChanged += new System.EventHandler(this.GUI_PortComboBox_SelectedIndexChanged);
            // 
            // GUI_UserTextTextBox
            // 
            resources.ApplyResources(this.GUI_UserTextTextBox, "GUI_UserTextTextBox");
            this.GUI_UserTextTextBox.Name = "GUI_UserTextTextBox";
            this.GUI_UserTextTextBox.TextChanged += new System.EventHandler(this.GUI_UserTextTextBox_TextChanged);
            this.GUI_UserTextTextBox.Enter += new System.EventHandler(this.GUI_UserTextTextBox_Enter);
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
            // DpiConfigSelectionPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.DpiConfigSelectionLayoutPanel);
            this.Name = "DpiConfigSelectionPanel";
            this.DpiConfigSelectionLayoutPanel.ResumeLayout(false);
            this.DpiConfigSelectionLayoutPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// One bit per editable section, used by both m_userEditing and m_selfChange. All is 1 + 2
        /// + 4 + 8 + 16 = 31.
        /// </summary>
        [Flags]
        private enum EditingInfo : uint
        {
            None = 0,
            ConfigRev = 1,
            Port = 2,
            UserText = 4,
            AccessLevel = 8,
            DeviceLanguage = 16,

            All = ConfigRev | Port | UserText | AccessLevel | DeviceLanguage
        }

        /// <summary>
        /// Bit set in m_cfgRevPropagate while a configuration change reloads the major and minor
        /// lists.
        /// </summary>
        [Flags]
        private enum PropagateInfo : uint
        {
            None = 0,
            Config = 1,
            Revision = 2,
        }

        /// <summary>
        /// Configuration combo entry. It keeps the group's id and module, and its ToString supplies
        /// the displayed name.
        /// </summary>
        public class ComboBoxItem : IComparable<ComboBoxItem>, IComparable
        {
            private string m_displayText;
            private ModuleId m_moduleID;
            private IDpiExchangeModule m_exchangeModule;

            public ModuleId ModuleID { [DebuggerStepThrough] get { return m_moduleID; } }
            public IDpiExchangeModule ExchangeModule { [DebuggerStepThrough] get { return m_exchangeModule; } }

            public ComboBoxItem(string displayText, ModuleId moduleID, IDpiExchangeModule exchangeModule)
            {
                m_displayText = displayText;
                m_moduleID = moduleID;
                m_exchangeModule = exchangeModule;
            }

            public override string ToString()
            {
                return m_displayText;
            }

            private static readonly NaturalStringComparer Comparer = NaturalStringComparer.InvariantInstance;

            /// <summary>
            /// Orders by display text with NaturalStringComparer.InvariantInstance, which is what
            /// idChanges.Sort relies on.
            /// </summary>
            public int CompareTo(ComboBoxItem other)
            {
                return Comparer.Compare(m_displayText, other.m_displayText);
            }

            /// <summary>
            /// Any object that is not a ComboBoxItem, null included, makes this item compare as
            /// smaller (-1).
            /// </summary>
            public int CompareTo(object obj)
            {
                ComboBoxItem cbi = obj as ComboBoxItem;
                if (cbi.IsNull())
                    return -1;

                return CompareTo(cbi);
            }
        }

        /// <summary>
        /// Port combo entry. Its display text drives both the combo's sorting and the " - "
        /// fallback scan in LoadPortInfo.
        /// </summary>
        public class MoveComboBoxItem
        {
            private string m_displayText;
            private IDpiMovePeripheral m_MovePeripheral;

            public IDpiMovePeripheral MovePeripheral { [DebuggerStepThrough] get { return m_MovePeripheral; } }

            public MoveComboBoxItem(string displayText, IDpiMovePeripheral MovePeripheral)
            {
                m_displayText = displayText;
                m_MovePeripheral = MovePeripheral;
            }

            public override string ToString()
            {
                return m_displayText;
            }
        }

        /// <summary>
        /// Major revision entry. Its minor dictionary is the one LoadMajorRevisionInfo keeps
        /// filling after adding the entry, and LoadMinorRevisionInfo lists it.
        /// </summary>
        public class MajorComboBoxItem
        {
            private string m_displayText;
            private SortedDictionary<int, MinorComboBoxItem> m_minorRevs;
            public int MajorRev { get; private set; }
            public SortedDictionary<int, MinorComboBoxItem> MinorRevs { [DebuggerStepThrough] get { return m_minorRevs; } }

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

        /// <summary>
        /// Minor revision entry. The module id's Version is compared with m_lastSelectedRev, and
        /// the exchange module is passed to the apply and test steps.
        /// </summary>
        public class MinorComboBoxItem
        {
            private string m_displayText;
            private ModuleId m_moduleID;
            private IDpiExchangeModule m_exchangeModule;
            public ModuleId ModuleID { [DebuggerStepThrough] get { return m_moduleID; } }
            public IDpiExchangeModule ExchangeModule { [DebuggerStepThrough] get { return m_exchangeModule; } }

            public MinorComboBoxItem(string displayText, ModuleId moduleID, IDpiExchangeModule exchangeModule)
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

        /// <summary>
        /// The text is the enum name alone when it equals the UI culture's language or has no
        /// localized text. Otherwise the localized text is appended, so a name X with local text Y
        /// shows "X (Y)". An unmatched culture counts as UNKNOWN.
        /// </summary>
        private class LanguageComboBoxItem
        {
            public LanguageComboBoxItem(StdDrvLanguage lang)
            {
                this.Language = lang;

                StdDrvLanguage osLang;
                if (!StdDrvHelper.TryGetLanguageForLcid(CultureInfo.CurrentUICulture.LCID, out osLang))
                    osLang = StdDrvLanguage.UNKNOWN;
                string langLocalText = StdDrvHelper.ToLocalString(lang);
                if (osLang == lang || string.IsNullOrEmpty(langLocalText))
                {
                    this.LangText = lang.ToString();
                }
                else
                {
                    this.LangText = string.Format("{0} ({1})", lang.ToString(), langLocalText);
                }
            }

            public StdDrvLanguage Language { get; private set; }
            public string LangText { get; private set; }

            public override string ToString()
            {
                return this.LangText;
            }
        }

        #region Non-exchange implementation
        /// <summary>
        /// Describes the port's current id as the only configuration choice. Every extra-change
        /// member reports false, empty or null, so no change dialog or extra message is derived
        /// from it.
        /// </summary>
        [DebuggerStepThrough]
        private class NonExchange : IDpiExchangeModule, IDpiPortDisplace
        {
            public DpiId DeviceId { get; set; }
            public string Name { get; set; }

            public bool ExtraChangesNeeded
            {
                get { return false; }
            }

            public string ModificationMessage
            {
                get { return string.Empty; }
            }

            public bool RequiredPortEmpty
            {
                get { return false; }
            }

            public List<IDpiRatingInfo> PortRatings
            {
                get { return null; }
            }

            public string ExtraChangesMessage
            {
                get { return string.Empty; }
            }
        }

        #endregion

    }
}
