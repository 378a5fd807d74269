using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Password;
using BRIROTO.GUI.Utilities;
using System.Diagnostics;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.RatingTable;
using BRIROTO.StdDrive;
using System.Globalization;
using BRIROTO.StdDrive.DPI.DeviceLanguage;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    /// <summary>
    /// Provides a GUI for viewing and changing the properties of an interface device.
    /// </summary>
    /// <remarks>
    /// This control includes the following:
    /// <list>
    /// <item>All properties of a <see cref="BRIROTO.StdDrive.DPI.DeviceInfo.IDpiDeviceInfoClass"/> Class.</item>
    /// </list>
    /// </remarks>
    public partial class DpiRatingSelectionPanel : UserControl, IDpiConfigurationControl, IPendingChanges
    {
        /// <summary>
        /// Used as a bit set even though it has no Flags attribute. All (0x3F) is the union of the
        /// six section bits 0x1 through 0x20, so a new section needs a new power of two and an
        /// updated All.
        /// </summary>
        private enum EditingInfo : uint
        {
            None = 0x0,
            Revision = 0x1,
            Rating = 0x2,
            Port = 0x4,
            UserText = 0x8,
            AccessLevel = 0x10,
            DeviceLanguage = 0x20,
            All = 0x3F
        }

        /// <summary>
        /// Set only for the duration of a cascade from one rating combo box into the next. It lets
        /// a handler tell whether its selection came from the user or from the list above being
        /// refilled.
        /// </summary>
        [FlagsAttribute]
        private enum PropagateInfo : uint
        {
            None = 0x0,
            Revision = 0x1,
            DriveRating = 0x2,
            SpecialTypes = 0x4,
            RatingOptions = 0x8
        }

        #region Data
        private SortedDictionary<Version, IDpiExchangeModule> m_modules;
        // used to track position where conversation has changed, so current and pending can be managed.

        private ThreadInvoker m_mainInvoker;
        protected IBaseUserControl.ModulePort m_CurrentModulePort;

        // the controls we access and register updates from.
        private IDpiDeviceInfoClass m_devInfo;
        private IDpiPeripheralPortClass m_periphPorts;
        private IDpiPeripheralPortInstance m_accessLevelPort;

        // non-optional supported elements
        private IDpiDeviceLanguageClass m_devLang;
        private IDpiRatingTable m_ratingTable;

        // helps differenciate between changing types or changing the rating list
        // when a propagated change happens from one to the other, this tracks requests
        private PropagateInfo m_ratingPropagate;
        private string m_lastDriveRating;
        private string m_lastSpecialType;
        private string m_lastRatingOption;

        // used to buffer a set of changes until we commit them
        EditingInfo m_userEditing;
        /// <summary>
        /// Bits for sections whose controls are being changed by this code rather than by the user.
        /// While a bit is set, that section's change handlers return early, so filling or
        /// refreshing a control is never taken as a user edit.
        /// </summary>
        EditingInfo m_selfChange;
        #endregion

        #region Public Interface
        /// <summary>
        /// Constructs a new <see cref="DpiRatingSelectionPanel"/> object.
        /// </summary>
        public DpiRatingSelectionPanel()
        {
            m_mainInvoker = ThreadInvoker.Current;
            this.InitializeComponent();

            //Leaving this out cause scrollbars to cut off items, but didnt support resizing properly either way
            using (ScrollBar s = new HScrollBar())
            {
                // Bottom padding the height of a horizontal scroll bar keeps the last rows from
                // being covered when the panel scrolls.
                DpiRatingSelectionLayoutPanel.Padding = new Padding(0, 0, 0, s.Height);
            }

            // Values are polled every 5 seconds, and each change handler is called through
            // TimedUpdate_Update.
            m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 5),
                MessagePriority.ValueRead,
                DataInvalidation.Expired,
                CallbackData.Context,
                CallbackFrequency.SkipTimedEvents);
            m_updates.Update += new EventHandler<TimedUpdateEventArgs>(TimedUpdate_Update);
        }

        /// <summary>
        /// Gets the enableness state of the apply button.
        /// </summary>
        public bool applyButtonState
        {
            get { return ApplyButton.Enabled; }
        }

        /// <inheritdoc />
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IBaseUserControl.ModulePort CurrentModulePort
        {
            get { return m_CurrentModulePort; }
            set
            {
                lock (this)
                {
                    // A null port is ignored, and the current port stays as it is.
                    if (value.IsNull())
                    {
                        return;
                    }

                    // The old listeners are removed before the new port's values are registered.
                    m_updates.ReadUpdates.Clear();
                    m_updates.ListenUpdates.Clear();
                    m_updates.StartUpdates();

                    // if there was a previous port, not throw a property changed event on it.
                    if (m_devInfo.IsNotNull() && m_DpiPort.IsNotNull())
                    {
                        m_DpiPort.Node.PortsChanged -= DPIPortsChanged_Thread;
                    }

                    m_userEditing = EditingInfo.None;
                    // Setting every self-change bit makes each change handler ignore what the
                    // loaders do to the controls. Each loader clears only its own bit when it
                    // finishes, so a handler stays muted until its section has been filled.
                    m_selfChange = EditingInfo.All;
                    m_CurrentModulePort = value;

                    // get this one time on setup so we can do our hookups.
                    m_devInfo = ((DpiPort)value.Module).DefaultModule.Data_GetValue<IDpiDeviceInfoClass>();
                    m_periphPorts = m_DpiPort.DefaultModule.Data_GetValue<IDpiPeripheralPortClass>();
                    m_devLang = m_DpiPort.DefaultModule.Data_GetValue<IDpiDeviceLanguageClass>();
                    m_ratingTable = m_DpiPort.DefaultModule.Data_GetValue<IDpiRatingTable>();

                    // now populate the fields.
                    m_DpiPort.Node.PortsChanged += DPIPortsChanged_Thread;

                    // we want to listen to the enable level too
                    m_updates.ReadUpdates.Add(m_DpiPort.Node.WriteEnabled);
                    // we are synced, so we can call this.
                    this.EnableApplyButton();

                    this.LoadDeviceInfo();
                }
            }
        }

        /// <summary>
        /// Always marshalled on caller thread.
        /// </summary>
        private void LoadDeviceInfo()
        {
            // make sure we are actually attached.
            if (this.m_DpiPort.Node != null)
            {
                LoadConfigRev();
                LoadUserTextInfo();
                LoadPortInfo();
                LoadAccessLevels();
                LoadDeviceLanguageInfo();
            }
        }

        private void TimedUpdate_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo info in e.CurrentUpdates)
            {
                // The branches are tested in order, and each update is routed to the one section
                // that owns its data source.
                if (info.DataSource.RefEquals(this.m_DpiPort.Node.WriteEnabled))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action<KindredData<DpiWriteEnable>>(UpdateWriteEnabled), info.Data);
                }
                else if (m_devInfo.IsNotNull() && info.DataSource.RefEquals(m_devInfo.UserText))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action(UpdateForReadUserText));
                }
                else if (m_accessLevelPort.IsNotNull() && info.DataSource.RefEquals(m_accessLevelPort.AccessLevel))
                {

                    m_mainInvoker.BeginThreadInvoke(new Action(UpdateForReadAccessLevel));
                }
                else if (m_devLang.IsNotNull() && info.DataSource.RefEquals(m_devLang.Language))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action(UpdateForReadDeviceLanguage));
                }
                else if (info.DataSource.RefEquals(m_ratingTable.ActiveRatingOptions))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action(UpdateForReadRating));
                }
            }
        }
        #endregion

        #region Changing State
        #region General
        private void UpdateWriteEnabled(KindredData<DpiWriteEnable> lastRead)
        {
            EnableUserText();
            EnableAccessLevel();
            EnableDeviceLanguage();
            this.EnableApplyButton();
        }
        #endregion
        #region Revision / Drive Rating
        private void LoadConfigRev()
        {
            // recreate this structure
            m_modules = new SortedDictionary<Version, IDpiExchangeModule>();

            // prevent changes until load has finished
            EnableConfigRev();

            // get the exchange modules to send us one.
            ThreadInvoker.BeginInvoke(new Action(LoadCfgRevChoices_Thread));
        }
        /// <summary>
        /// Always marshalled on any thread.
        /// </summary>
        private void LoadCfgRevChoices_Thread()
        {
            // Offline, every exchange module reported for this port is listed. Online, only the
            // connected device's current rating family is listed.
            if (this.m_DpiPort.Node.IsWhollyOffline())
            {
                ResponseMessage<List<IDpiExchangeModule>> r = this.m_DpiPort.Node.PortManagement.GetModuleExchanges(this.m_DpiPort.Number, true);
                if (r.ResultInfo.IsSuccess)
                {
                    foreach (IDpiExchangeModule exchange in r.ResponseData)
                    {// get all the non-default modules for the user to see.
                        // Entries are keyed by version, so if two exchanges share a version the
                        // later one replaces the earlier.
                        m_modules[exchange.DeviceId.Version] = exchange;
                    }
                }
            }
            else
            {
                DpiId currentlyConnected = this.m_DpiPort.DpiId;     // this is the rating that *IS* current
                Module currentModuleType = this.m_DpiPort.Real ?? m_DpiPort.Virtual;
                IDpiRatingTable rt = currentModuleType.Data_GetValue<IDpiRatingTable>();
                // This is the rating code read from the real module, or from the virtual one when
                // there is no real module. It filters the ratings offered for the connected
                // device.
                uint rating_code = rt.RatingCode.LastRead.Value_Data;   // this is the rating of the default port of the default module.

                ResponseMessage<List<IDpiExchangeModule>> r = this.m_DpiPort.Node.PortManagement.GetModuleExchanges(this.m_DpiPort.Number, true);
                if (r.ResultInfo.IsSuccess)
                {
                    foreach (IDpiExchangeModule exchange in r.ResponseData)
                    {// get all the non-default modules for the user to see.
                        // Online, only the exchange entry for the device that is actually
                        // connected is kept. It is rebuilt as a NonExchange holding just the
                        // ratings that share the device's current rating code. The break assumes
                        // at most one entry has that id.
                        if (exchange.DeviceId == this.m_DpiPort.DpiId)
                        {
                            // only add in this specific drive's rating information
                            List<IDpiRatingInfo> exchangeRatings = new List<IDpiRatingInfo>();
                            foreach (IDpiRatingInfo rating in exchange.PortRatings)
                            {
                                if (rating.RatingCode == rating_code)
                                {
                                    exchangeRatings.Add(rating);
                                }
                            }
                            IDpiExchangeModule traditionalElement = new NonExchange()
                            {
                                DeviceId = currentlyConnected,
                                Name = exchange.Name,
                                PortRatings = exchangeRatings
                            };
                            m_modules[exchange.DeviceId.Version] = traditionalElement;
                            break;  // we cant ever match more than one
                        }
                    }
                }

                // mark this as *not* dirty to use the last read in our comparisons
                this.m_ratingTable.RatingCode.SynchronousRead();
                this.m_ratingTable.ActiveRatingOptions.SynchronousRead();

                // The remembered user selections are reset online so the lists reopen on the
                // device's values. Offline they are kept.
                m_ratingPropagate = PropagateInfo.None;
                m_lastDriveRating = string.Empty;
                m_lastRatingOption = string.Empty;
                m_lastSpecialType = string.Empty;
            }
            // The combo boxes can only be filled on the UI thread, so the second half of the load
            // is posted back to it.
            m_mainInvoker.BeginThreadInvoke(new Action(LoadConfigRev2));
        }
        private void UpdateForReadRating()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            // The stored selections are dropped so the lists reopen on the new device values, and
            // any pending rating edit is discarded.
            m_selfChange |= EditingInfo.Rating | EditingInfo.Revision;
            m_lastDriveRating = string.Empty;
            m_lastSpecialType = string.Empty;
            m_lastRatingOption = string.Empty;
            m_userEditing &= ~EditingInfo.Rating;
            this.LoadDriveRatingInfo();
            this.LoadSpecialTypes();
            this.LoadRatingOptions();
            this.LoadSelectedRatingStrings();
            m_selfChange &= ~(EditingInfo.Rating | EditingInfo.Revision);
            // Rating reads are added back here after an Enter handler removed them.
            this.m_updates.ReadUpdates.Add(m_ratingTable.ActiveRatingOptions);
            this.EnableConfigRev();
            this.EnableApplyButton();
        }
        private void LoadConfigRev2()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            LoadMajorRevisionInfo();
            LoadMinorRevisionInfo();
            LoadDriveRatingInfo();
            LoadSpecialTypes();
            LoadRatingOptions();
            LoadSelectedRatingStrings();
            m_selfChange &= ~(EditingInfo.Rating | EditingInfo.Revision);

            this.m_updates.ReadUpdates.Add(m_ratingTable.ActiveRatingOptions);
            this.EnableConfigRev();
        }
        private void LoadMajorRevisionInfo()
        {
            GUI_MajorRevComboBox.Items.Clear();
            List<MajorComboBoxItem> allMajors = new List<MajorComboBoxItem>();
            SortedDictionary<int, MinorComboBoxItem> currentMinors = null;
            int currentMajor = -1;
            // itterate in order, append as we go so we cant ask for comboBox.Count to idendify our indexes as we go.
            foreach (KeyValuePair<Version, IDpiExchangeModule> item in m_modules)
            {
                // this will always trigger, since we are sorted and we are first.
                if (currentMajor != item.Key.Major)
                {
                    // append a new major.
                    currentMinors = new SortedDictionary<int, MinorComboBoxItem>();
                    allMajors.Add(new MajorComboBoxItem(item.Key.Major.ToString(), currentMinors));
                }
                currentMinors[item.Key.Minor] = new MinorComboBoxItem(item.Key.Minor.ToString(), item.Value.DeviceId, item.Value);
                currentMajor = item.Key.Major;
            }
            foreach (MajorComboBoxItem item in allMajors)
            {
                int index = 0;
                index = GUI_MajorRevComboBox.Items.Add(item);
                // The match compares the display string with the device's major number, because
                // the item holds only text and its minors.
                if (m_DpiPort.DpiId.Version.Major.ToString() == item.ToString())
                {
                    GUI_MajorRevComboBox.SelectedIndex = index;
                }
            }
            // If the device's major is not listed, the last and highest major is chosen.
            if (GUI_MajorRevComboBox.SelectedIndex < 0)
            {   // select the last not the first (pos rev gap added a first element for editability)
                GUI_MajorRevComboBox.SelectedIndex = GUI_MajorRevComboBox.Items.Count - 1;
            }
        }
        private void GUI_MajorRevComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Revision))
            {
                return;
            }
            LoadMinorRevisionInfo();
        }
        private void LoadMinorRevisionInfo()
        {
            GUI_MinorRevComboBox.Items.Clear();
            if (GUI_MajorRevComboBox.SelectedItem == null)
            {
                return;
            }
            MajorComboBoxItem majorItem = GUI_MajorRevComboBox.SelectedItem as MajorComboBoxItem;
            foreach (MinorComboBoxItem minorItem in majorItem.MinorRevs.Values)
            {
                GUI_MinorRevComboBox.Items.Add(minorItem);
                // The minor whose module version equals the device's version is selected.
                // Otherwise the highest minor in the list is selected.
                if (m_DpiPort.DpiId.Version == minorItem.ModuleID.Version)
                {
                    GUI_MinorRevComboBox.SelectedIndex = GUI_MinorRevComboBox.Items.Count - 1;
                }
            }
            if (GUI_MinorRevComboBox.SelectedIndex < 0 && GUI_MinorRevComboBox.Items.Count > 0)
            {   // select the last not the first (pos rev gap added a first element for editability)
                GUI_MinorRevComboBox.SelectedIndex = GUI_MinorRevComboBox.Items.Count - 1;
            }
        }
        private void GUI_MinorRevComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Revision))
            {
                return;
            }
            // The drive rating list is rebuilt while this bit is set, so the automatic reselection
            // is not remembered as the user's drive rating choice.
            m_ratingPropagate |= PropagateInfo.Revision;
            this.LoadDriveRatingInfo();
            m_ratingPropagate &= ~PropagateInfo.Revision;

            MinorComboBoxItem selectedItem = GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;
            // Revision counts as edited only when the chosen minor refers to a module other than
            // the port's default module.
            if (selectedItem.IsNull() || selectedItem.ModuleID == m_DpiPort.DefaultModule.ModuleID)
            {
                m_userEditing &= ~EditingInfo.Revision;
            }
            else
            {
                m_userEditing |= EditingInfo.Revision;
            }
            this.EnableApplyButton();
        }
        private void LoadDriveRatingInfo()
        {
            // The remembered selection is copied first because clearing and refilling the list can
            // raise selection events that overwrite it.
            string lastSelection = m_lastDriveRating;
            GUI_DriveRatingComboBox.Items.Clear();
            if (GUI_MinorRevComboBox.SelectedItem == null)
            {
                return;
            }
            MinorComboBoxItem selectedMinor = GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;
            IDpiExchangeModule wholeSelectedModule = selectedMinor.ExchangeModule;
            if (wholeSelectedModule.PortRatings.IsNull() || wholeSelectedModule.PortRatings.Count == 0)
            {
                return;
            }

            uint current_rating_code = this.m_ratingTable.RatingCode.LastRead.Value_Data;
            // if this is the default drive, we want to ignore the rating option for our match.
            byte current_rating_options = this.m_ratingTable.ActiveRatingOptions.LastRead.Value_Data;

            string devicesNominalSelection = string.Empty;
            SortedDictionary<string, List<IDpiRatingInfo>> displayedSelections = new SortedDictionary<string,List<IDpiRatingInfo>>(NaturalStringComparer.InvariantInstance);
            foreach (IDpiRatingInfo info in wholeSelectedModule.PortRatings)
            {
                if (!displayedSelections.ContainsKey(info.RatingString))
                {
                    displayedSelections.Add(info.RatingString, new List<IDpiRatingInfo>());
                }
                // The device's own entry must match both the rating code and the active rating
                // options. A code match alone does not pick it.
                if (info.RatingCode == current_rating_code && info.RatingOptions == current_rating_options)
                {
                    devicesNominalSelection = info.RatingString;
                }
                displayedSelections[info.RatingString].Add(info);
            }

            // While the user is editing, the user's last choice wins. When the user is not
            // editing, the device's entry is shown if it is in the list, otherwise the last choice
            // is shown. If neither is found, the fallback below selects the first item.
            string pendingDisplayed = string.Empty;
            if (m_userEditing.IsBitSetUInt32(EditingInfo.Rating))
            {
                if (!string.IsNullOrEmpty(lastSelection))
                {   // if user is editing, pendingDisplay should be the last user selection
                    pendingDisplayed = lastSelection;
                }
                else
                {
                    pendingDisplayed = devicesNominalSelection;
                }
            }
            else if (!string.IsNullOrEmpty(devicesNominalSelection))
            {   // if user IS NOT editing, and our selection is actually in the list, it is the selection
                pendingDisplayed = devicesNominalSelection;
            }
            else
            {   // user is not editing, and the devices nominal selection is NOT in our list.
                pendingDisplayed = lastSelection;
            }
            // now add them all in.
            int comboIndex;
            foreach (KeyValuePair<string, List<IDpiRatingInfo>> val in displayedSelections)
            {   // enumerate them in to a list
                comboIndex = GUI_DriveRatingComboBox.Items.Add(new RatingComboBoxItem(val.Key, val.Value));
                if (val.Key == pendingDisplayed)
                {   // if this is our current, then select it.
                    GUI_DriveRatingComboBox.SelectedIndex = comboIndex;
                }
            }
            // Despite the wording of the note, the first item is selected here, not the last.
            if (GUI_DriveRatingComboBox.SelectedIndex < 0 && GUI_DriveRatingComboBox.Items.Count > 0)
            {   // select the last not the first (pos rev gap added a first element for editability)
                GUI_DriveRatingComboBox.SelectedIndex = 0;
            }
        }
        private void GUI_DriveRatingComboBox_Enter(object sender, EventArgs e)
        {
            // Offline values are the editable configuration itself, so the listener is kept there.
            if (this.m_DpiPort.Node.IsWhollyOffline())
            {   // for an OFFline connection, we do not want to refresh our internal cache with
                // device values. This is because we are providing the user an editable cache
                return;
            }
            // Once the user opens a rating list, periodic reads of the rating options stop, so a
            // refresh cannot replace a half-made choice. The read is added back after a refresh or
            // reload.
            m_updates.ReadUpdates.Remove(m_ratingTable.ActiveRatingOptions);
        }
        private void GUI_DriveRatingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Rating))
            {
                return;
            }
            // A selection that comes from a revision cascade is not stored as the user's last
            // drive rating.
            if (!m_ratingPropagate.IsBitSetUInt32(PropagateInfo.Revision))
            {   // if we are propogating this change, then we want to keep it as the "last selected" as opposed to the temporary change it was to revisions
                RatingComboBoxItem driveSelectedItem = GUI_DriveRatingComboBox.SelectedItem as RatingComboBoxItem;
                if (driveSelectedItem.IsNotNull())
                {   // remember our last genuine selection
                    m_lastDriveRating = driveSelectedItem.ToString();
                }
            }
            // Special types are refilled under this bit so their handler does not store the
            // refilled value as a user choice.
            m_ratingPropagate |= PropagateInfo.DriveRating;
            this.LoadSpecialTypes();
            m_ratingPropagate &= ~PropagateInfo.DriveRating;
        }
        private void LoadSpecialTypes()
        {
            string lastSelection = m_lastSpecialType;
            GUI_SpecialTypesComboBox.Items.Clear();
            if (GUI_DriveRatingComboBox.SelectedItem == null)
            {
                return;
            }
            RatingComboBoxItem driveRating = GUI_DriveRatingComboBox.SelectedItem as RatingComboBoxItem;
            List<IDpiRatingInfo> driveRatings = driveRating.Ratings;

            uint current_rating_code = this.m_ratingTable.RatingCode.LastRead.Value_Data;
            // if this is the default drive, we want to ignore the rating option for our match.
            byte current_rating_options = this.m_ratingTable.ActiveRatingOptions.LastRead.Value_Data;

            string devicesNominalSelection = string.Empty;
            // Special types use plain string ordering, unlike drive ratings, which use the natural
            // comparer.
            SortedDictionary<string, List<IDpiRatingInfo>> displayedSelections = new SortedDictionary<string, List<IDpiRatingInfo>>();
            foreach (IDpiRatingInfo rating in driveRatings)
            {
                if (!displayedSelections.ContainsKey(rating.SpecialOptionString))
                {
                    displayedSelections.Add(rating.SpecialOptionString, new List<IDpiRatingInfo>());
                }
                if (rating.RatingCode == current_rating_code && rating.RatingOptions == current_rating_options)
                {
                    devicesNominalSelection = rating.SpecialOptionString;
                }
                displayedSelections[rating.SpecialOptionString].Add(rating);
            }

            string pendingDisplayed = string.Empty;
            if (m_userEditing.IsBitSetUInt32(EditingInfo.Rating))
            {
                if (!string.IsNullOrEmpty(lastSelection))
                {   // if user is editing, pendingDisplay should be the last user selection
                    pendingDisplayed = lastSelection;
                }
                else
                {
                    pendingDisplayed = devicesNominalSelection;
                }
            }
            else if (!string.IsNullOrEmpty(devicesNominalSelection))
            {   // if user IS NOT editing, and our selection is actually in the list, it is the selection
                pendingDisplayed = devicesNominalSelection;
            }
            else
            {   // user is not editing, and the devices nominal selection is NOT in our list.
                pendingDisplayed = lastSelection;
            }

            // now add them all in.
            int comboIndex;
            foreach (KeyValuePair<string, List<IDpiRatingInfo>> val in displayedSelections)
            {   // enumerate them in to a list
                comboIndex = GUI_SpecialTypesComboBox.Items.Add(new RatingComboBoxItem(val.Key, val.Value));
                if (val.Key == pendingDisplayed)
                {   // if this is our current, then select it.
                    GUI_SpecialTypesComboBox.SelectedIndex = comboIndex;
                }
            }
            if (GUI_SpecialTypesComboBox.SelectedIndex < 0 && GUI_SpecialTypesComboBox.Items.Count > 0)
            {   // select the last not the first (pos rev gap added a first element for editability)
                GUI_SpecialTypesComboBox.SelectedIndex = 0;
            }
        }
        private void GUI_RatingOptionsComboBox_Enter(object sender, EventArgs e)
        {
            if (this.m_DpiPort.Node.IsWhollyOffline())
            {   // for an OFFline connection, we do not want to refresh our internal cache with
                // device values. This is because we are providing the user an editable cache
                return;
            }
            // The rating options read is suspended for the same reason as the drive rating list.
            // Special types have no Enter handler of their own.
            m_updates.ReadUpdates.Remove(m_ratingTable.ActiveRatingOptions);
        }
        private void GUI_SpecialTypesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Rating))
            {
                return;
            }
            // A selection that comes from a drive rating cascade is not stored as the user's last
            // special type.
            if (!m_ratingPropagate.IsBitSetUInt32(PropagateInfo.DriveRating))
            {   // if we are propagating up, then this is not the user changed value so dont hold on to it
                RatingComboBoxItem specialSelectedItem = GUI_SpecialTypesComboBox.SelectedItem as RatingComboBoxItem;
                if (specialSelectedItem.IsNotNull())
                {   // remember our last genuine selection
                    m_lastSpecialType = specialSelectedItem.ToString();
                }
            }
            m_ratingPropagate |= PropagateInfo.SpecialTypes;
            this.LoadRatingOptions();
            m_ratingPropagate &= ~PropagateInfo.SpecialTypes;
        }
        private void LoadRatingOptions()
        {
            string lastSelection = m_lastRatingOption;
            GUI_RatingOptionsComboBox.Items.Clear();
            if (GUI_SpecialTypesComboBox.SelectedItem == null)
            {
                return;
            }
            RatingComboBoxItem ratingSelectedItem = GUI_SpecialTypesComboBox.SelectedItem as RatingComboBoxItem;
            List<IDpiRatingInfo> wholeSelectedType = ratingSelectedItem.Ratings;

            byte current_rating_options = this.m_ratingTable.ActiveRatingOptions.LastRead.Value_Data;

            int comboIndex;
            foreach (IDpiRatingInfo rating in wholeSelectedType)
            {
                comboIndex = GUI_RatingOptionsComboBox.Items.Add(new RatingOptionComboBoxItem(rating.DutyString, rating));
                // When the options list is enabled, an entry matching the user's last choice or
                // the device's options is selected, and the last match in the list wins. When the
                // list is disabled, only the device's active options are matched.
                if (GUI_RatingOptionsComboBox.Enabled == true)
                {//when OptionBox is enabled for Selection
                    if (rating.DutyString == lastSelection)
                    {
                        GUI_RatingOptionsComboBox.SelectedIndex = comboIndex;
                    }
                    else if (rating.RatingOptions == current_rating_options)
                    {
                        GUI_RatingOptionsComboBox.SelectedIndex = comboIndex;
                    }
                }
                else
                {// when true rating options, show the drive's default rating.
                    if (rating.RatingOptions == current_rating_options)
                    {
                        GUI_RatingOptionsComboBox.SelectedIndex = comboIndex;
                    }
                }

            }
            if (GUI_RatingOptionsComboBox.SelectedIndex < 0 && GUI_RatingOptionsComboBox.Items.Count > 0)
            {   // select the last not the first (pos rev gap added a first element for editability)
                GUI_RatingOptionsComboBox.SelectedIndex = 0;
            }
        }
        private void GUI_RatingOptionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {     
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Rating))
            {
                return;
            }
            RatingOptionComboBoxItem finalChoice = GUI_RatingOptionsComboBox.SelectedItem as RatingOptionComboBoxItem;
            // A selection made while the special types list is cascading is not remembered as the
            // user's choice.
            if (!m_ratingPropagate.IsBitSetUInt32(PropagateInfo.SpecialTypes)
                && finalChoice.IsNotNull())
            {   // if we are propagating up, then this is not the user changed value so dont hold on to it
                m_lastRatingOption = finalChoice.ToString();
            }
            this.LoadSelectedRatingStrings();

            // The rating counts as edited only when the final choice differs from the device in
            // either rating code or rating options. An empty list means nothing is pending.
            if (finalChoice.IsNull()
                || finalChoice.Rating.RatingCode == this.m_ratingTable.RatingCode.LastRead
                    && finalChoice.Rating.RatingOptions == this.m_ratingTable.ActiveRatingOptions.LastRead.Value_Data)
            {
                m_userEditing &= ~EditingInfo.Rating;
            }
            else
            {
                m_userEditing |= EditingInfo.Rating;
            }
            this.EnableApplyButton();
        }
        private void LoadSelectedRatingStrings()
        {
            GUI_SelectedRatingTextTextBox.Text = string.Empty;
            GUI_CatalogTextTextBox.Text = string.Empty;

            RatingOptionComboBoxItem option = GUI_RatingOptionsComboBox.SelectedItem as RatingOptionComboBoxItem;
            if (option == null)
            {
                return;
            }
            IDpiRatingInfo rating = option.Rating;

            GUI_SelectedRatingTextTextBox.Text = rating.RatingText;
            GUI_CatalogTextTextBox.Text = rating.CatalogText;
        }
        private void EnableConfigRev()
        {
            bool drivingEnabled = true, revisionEnabled = true;

            // The checks are ordered. A node that cannot be written, a host that forbids revision
            // changes, an online node or an empty revision list each disable both groups. After
            // that, each group is also disabled while its own section is being refilled.
            if (!m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                drivingEnabled = false;
                revisionEnabled = false;
            }
            else if (!this.m_hostAllowCfgRevChange)
            {
                drivingEnabled = false;
                revisionEnabled = false;
            }
            else if (!this.m_DpiPort.Node.IsWhollyOffline())
            {
                drivingEnabled = false;
                revisionEnabled = false;
            }
            else if (GUI_MajorRevComboBox.Items.Count == 0)
            {
                drivingEnabled = false;
                revisionEnabled = false;
            }
            
            // The rating controls are also disabled when there is no drive rating to choose, even
            // if revision changes are allowed.
            if (GUI_DriveRatingComboBox.Items.Count == 0)
            {
                drivingEnabled = false;
            }
            else if (m_selfChange.IsBitSetUInt32(EditingInfo.Rating))
            {
                drivingEnabled = false;
            }
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Revision))
            {
                revisionEnabled = false;
            }
            GUI_DriveRatingComboBox.Enabled = drivingEnabled;
            GUI_RatingOptionsComboBox.Enabled = drivingEnabled;
            GUI_SpecialTypesComboBox.Enabled = drivingEnabled;

            GUI_MajorRevComboBox.Enabled = revisionEnabled;
            GUI_MinorRevComboBox.Enabled = revisionEnabled;
        }
        private bool TestApplyRevisionRating()
        {   // we are changing something.
            // This runs on the UI thread before applying, only to ask the user to confirm
            // displacements. A failed query still returns true, so ApplyRevisionRating reports the
            // error.
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.Revision) && !m_userEditing.IsBitSetUInt32(EditingInfo.Rating))
            {   // neither of these are true, nothing more to do.
                return true;
            }
            // have the ports displaced, hence the need for ports to be loaded
            IDpiExchangeModule newPrimary = (GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem).ExchangeModule;

            ResponseMessage<IDpiPortDisplace> result = this.m_DpiPort.Node.PortManagement.GetCorrectedPeripheralsForPrimaryChange(
                newPrimary,
                (GUI_RatingOptionsComboBox.SelectedItem as RatingOptionComboBoxItem).Rating,
                true);

            if (result.ResultInfo.IsSuccess)
            {   // it was successful, so we need to do the test.
                DialogResult testResult = DialogResult.Cancel;
                if (result.ResponseData.ExtraChangesNeeded)
                {   // there might be logical colisions, so we have a message to show.
                    testResult = MessageBoxLocalized.Show(
                        this,
                        result.ResponseData.ModificationMessage,
                        Properties.Resources.RevisionTitle,
                        MessageBoxButtons.OKCancel);    // this is not a static *Localized.Show because I need to look at the result.

                }
                else
                {   // the displacement was successful, but we dont need to bother the user else, its either already created space or no change was necessary.
                    testResult = DialogResult.OK;
                }
                // Cancel in the dialog stops the whole apply, and no section is written.
                if (testResult != DialogResult.OK)
                {   // we are not doing this change, or we couldnt prepare it.
                    return false;
                }
            }
            // otherwise, we just let it to to the apply routine that will get us a failed result info, since it is already doing displacements there.
            return true;
        }
        /// <summary>
        /// Called on data context in order to change the host's mode to the appropriate revision rating.
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        private ResultInfo ApplyRevisionRating()
        {   // we are changing something.
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.Revision) && !m_userEditing.IsBitSetUInt32(EditingInfo.Rating))
            {   // neither of these are true, nothing more to do.
                return ResultInfo.GetSuccessResult();
            }
            lock (this)
            {
                // The pending bits are cleared before writing, so a failed displace or SetRating
                // does not leave revision or rating pending.
                m_userEditing &= ~(EditingInfo.Revision | EditingInfo.Rating);
                ResultInfo result = ResultInfo.GetSuccessResult();

                MinorComboBoxItem selectedMinor = GUI_MinorRevComboBox.SelectedItem as MinorComboBoxItem;
                IDpiExchangeModule selectedModule = selectedMinor.ExchangeModule;
                if (selectedModule.IsNotNull())
                {
                    RatingOptionComboBoxItem optionItem = GUI_RatingOptionsComboBox.SelectedItem as RatingOptionComboBoxItem;
                    // A displacement is attempted only when the module or the rating code changes.
                    // A change of rating options alone goes straight to SetRating.
                    if (selectedMinor.ModuleID != m_DpiPort.DefaultModule.ModuleID
                        || optionItem.Rating.RatingCode != m_ratingTable.RatingCode.LastRead.Value_Data)
                    {   // another chance to choose not to displace, but its unnecessary to test if ID and rating are unchanged.
                        ResponseMessage<IDpiPortDisplace> displaceCorrections = this.m_DpiPort.Node.PortManagement.GetCorrectedPeripheralsForPrimaryChange(
                            selectedModule,
                            optionItem.Rating,
                            true);
                        if (displaceCorrections.ResultInfo.IsSuccess)
                        {
                            result = this.m_DpiPort.Node.PortManagement.DoDisplace(displaceCorrections.ResponseData);
                            if (!result.IsSuccess)
                            {
                                // If the displace fails, the rating is not set.
                                return result;
                            }
                        }
                    }
                }
                // we need to test these for null because if the user cancels by selecting a port that is invalid, we kill the whole operation above
                RatingOptionComboBoxItem ratingItem = GUI_RatingOptionsComboBox.SelectedItem as RatingOptionComboBoxItem;
                if (ratingItem.IsNotNull())
                {
                    result = this.m_DpiPort.Node.PortManagement.SetRating(this.m_DpiPort.Number, ratingItem.Rating);
                }
                return result;
            }
        }
        #endregion
        #region User Text
        // LOAD
        /// <summary>
        /// Proper device text comes in already stripped of the tailing whitespace.
        /// </summary>
        private void LoadUserTextInfo()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            // Only trailing spaces are trimmed. Leading spaces and other whitespace are kept as
            // read.
            this.GUI_UserTextTextBox.Text = this.m_devInfo.UserText.LastRead.Value_String.TrimEnd(' ');
            this.m_selfChange &= ~EditingInfo.UserText;

            this.m_updates.ReadUpdates.Add(this.m_devInfo.UserText);
            EnableUserText();
        }
        /// <summary>
        /// Proper device text comes in already stripped of the tailing whitespace.
        /// </summary>
        private void UpdateForReadUserText()
        {
            // The text is replaced under the self-change bit, so a device read does not mark user
            // text as edited.
            this.m_selfChange |= EditingInfo.UserText;
            this.GUI_UserTextTextBox.Text = this.m_devInfo.UserText.LastRead.Value_String.TrimEnd(' ');
            this.m_selfChange &= ~EditingInfo.UserText;
        }
        // EVENTS
        private void GUI_UserTextTextBox_Enter(object sender, EventArgs e)
        {
            // After the user focuses the box, periodic reads stop so typing is not overwritten.
            // The read is added back by ApplyUserText or by the next load.
            m_updates.ReadUpdates.Remove(m_devInfo.UserText);
        }
        private void GUI_UserTextTextBox_TextChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.UserText))
            {
                return;
            }
            // Any text change, including typing the original text back, marks the section as
            // edited.
            m_userEditing |= EditingInfo.UserText;
            this.EnableApplyButton();
        }
        // ENABLE/DISABLE
        private void EnableUserText()
        {
            bool textEnabled = true;

            if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                textEnabled = false;
            }
            // Do NOT disable if node is NON-OFFline!, users can/should be able to change names of ports from the keypad

            this.GUI_UserTextTextBox.Enabled = textEnabled;
        }
        // APPLY
        /// <summary>
        /// Called on data context in order to change the host's user text.
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        private ResultInfo ApplyUserText()
        {
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.UserText))
            {
                return ResultInfo.GetSuccessResult();
            }
            // lose the bit because the write was completed
            m_userEditing &= ~EditingInfo.UserText;

            // The device strips the leading/trailing whitespace when storing the text in the device.
            // We can send it out with whitespaces and the device will automatically trim them.
            ResultInfo writeRes = this.m_devInfo.UserText.SynchronousWrite(this.GUI_UserTextTextBox.Text).ResultInfo;
            // Device reads resume after the write, so the trimmed stored text comes back into the
            // box.
            this.m_updates.ReadUpdates.Add(this.m_devInfo.UserText);
            return writeRes;
        }
        #endregion
        #region Port
        // LOAD
        private void LoadPortInfo()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            GUI_PortComboBox.Items.Clear();

            SortedList<int, string> portTexts;
            ResponseMessage<SortedList<int, string>> reqMessage = m_DpiPort.Node.PortManagement.GetPortTextsToDisplay();
            // A missing port text table falls back to plain numbers.
            if (reqMessage.ResponseData != null)
            {
                portTexts = reqMessage.ResponseData;
            }
            else
            {
                portTexts = new SortedList<int, string>();
            } 

            if (this.m_DpiPort.Node.IsWhollyOffline())
            {// first, if this is an OFFLINE connection, we want to give the available port list from the node configuration.
                ResponseMessage<List<IDpiMovePeripheral>> movePeripheral = m_DpiPort.Node.PortManagement.GetAllPortsForPeripheral(m_DpiPort.Number);
                if (movePeripheral.ResultInfo.IsSuccess)
                {
                    int currentPortNumber = m_DpiPort.Number;
                    string s;
                    MoveComboBoxItem item;
                    foreach (IDpiMovePeripheral movePort in movePeripheral.ResponseData)
                    {
                        // NOTE: DO NOT just blindly generate the strings from the index.
                        // This is because the index 2 might not always be "Port 2"
                        if (portTexts.TryGetValue(movePort.NewPortNumber, out s))
                        {
                            item = new MoveComboBoxItem(s, movePort);
                        }
                        else
                        {
                            item = new MoveComboBoxItem(movePort.NewPortNumber.ToString(), movePort);
                        }                        
                        GUI_PortComboBox.Items.Add(item);
                        if (movePort.NewPortNumber == currentPortNumber)
                        {
                            GUI_PortComboBox.SelectedItem = item;
                            // and now its selected
                        }
                    }

                    // If the current port is not among the move targets, the first item without "
                    // - " in its text is picked, or the first item when every entry has one.
                    if (GUI_PortComboBox.SelectedIndex == -1 && GUI_PortComboBox.Items.Count > 0)
                    {   // this is just a fail-safe, however we should almost never present the current port in this list.
                        int findGoodIndex = 0;
                        for (int i = 0; i < GUI_PortComboBox.Items.Count; i++)
                        {   // find a port with a single word, not one with two
                            if (!GUI_PortComboBox.Items[i].ToString().Contains(" - "))
                            {
                                findGoodIndex = i;
                                break;
                            }
                        }
                        GUI_PortComboBox.SelectedIndex = findGoodIndex;   // select the SDK made item, not ours since we display a custom port.
                    }
                }
            }

            // The fallback adds a plain string, not a MoveComboBoxItem. That leaves a single item,
            // which EnablePort disables and the change handler ignores, so it is never cast.
            if (GUI_PortComboBox.Items.Count == 0)
            {   // because this is our default state, no one should ever see this until they are already commiteed to a new port.
                string s;
                if (portTexts.TryGetValue(m_DpiPort.Number, out s))
                {
                    GUI_PortComboBox.Items.Add(s);
                }
                else
                {
                    GUI_PortComboBox.Items.Add(m_DpiPort.Number.ToString());
                }
                GUI_PortComboBox.SelectedIndex = 0;
            }

            // Port is never set as self-change during a load, so filling this list can raise the
            // change handler. The handler then compares against the current port number.
            m_selfChange &= ~EditingInfo.Port;
            EnablePort();
        }
        // EVENTS
        private void DPIPortsChanged_Thread(object sender, DpiPortsChanged e)
        {
            // The port event arrives on another thread and is posted to the UI thread before the
            // list is rebuilt.
            m_mainInvoker.BeginThreadInvoke(new Action<object, DpiPortsChanged>(DPIPortsChanged_GUI), sender, e);
        }
        private void DPIPortsChanged_GUI(object sender, DpiPortsChanged e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Port))
            {
                return;
            }
            this.LoadPortInfo();
        }
        private void GUI_PortComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.Port))
            {
                return;
            }
            // With one item or none there is no other port to move to, and the single fallback
            // item is not a MoveComboBoxItem.
            if (GUI_PortComboBox.Items.Count <= 1)
            {
                return;
            }
            MoveComboBoxItem movePeripheralItem = (MoveComboBoxItem)GUI_PortComboBox.SelectedItem;

            // Selecting the current port again cancels a pending move.
            if (m_DpiPort.Number == movePeripheralItem.MovePeripheral.NewPortNumber)
            {
                m_userEditing &= ~EditingInfo.Port; // should we deal port text selections/drop down events st this index, we dont want to keep re-preparing it
            }
            else
            {
                m_userEditing |= EditingInfo.Port;
            }
            this.EnableApplyButton();
        }
        // ENABLE/DISABLE
        private void EnablePort()
        {
            bool portEnabled = true;

            // Moving a port is allowed only on a wholly offline node with more than one target.
            if (!this.m_DpiPort.Node.IsWhollyOffline())
            {
                portEnabled = false;
            }
            else if (GUI_PortComboBox.Items.Count <= 1)
            {
                portEnabled = false;
            }
            GUI_PortComboBox.Enabled = portEnabled;
        }
        // APPLY
        /// <summary>
        /// Gets the port the user intends to change to, and gets the users consent to overwrite any other peripherals.
        /// </summary>
        /// <returns>The port number to use, or -1 if the user canceled or did not consent to the change.</returns>
        private int TestApplyPort()
        {   // we are changing something.
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.Port))
            {   // neither of these are true, nothing more to do.
                // When no move is pending, the current port number is returned, and it is never
                // negative.
                return this.m_DpiPort.Number;
            }
            MoveComboBoxItem moveType = GUI_PortComboBox.SelectedItem as MoveComboBoxItem;
            if (moveType.IsNull())
            {   // we cannot move to null
                return this.m_DpiPort.Number;
            }
            IDpiMovePeripheral movePeripheral = moveType.MovePeripheral;
            if (movePeripheral.NewPortNumber != m_DpiPort.Number)
            {
                DialogResult r = DialogResult.OK;
                // The user is asked to confirm only when the move reports a modification message.
                if (movePeripheral.ModificationMessage != string.Empty)
                {
                    r = MessageBoxLocalized.Show(this, movePeripheral.ModificationMessage, Properties.Resources.MoveTitle,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                }

                if (r != DialogResult.OK)
                {
                    // -1 tells ApplyButton_Click that the user declined, so nothing is applied.
                    return -1;
                }
            }

            return movePeripheral.NewPortNumber;
        }
        /// <summary>
        /// Called on data context in order to prepare the host's displaces.
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        private ResultInfo ApplyPort()
        {   // we are changing something.
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.Port))
            {   // if we are not changing the port text, stop doing this op
                return ResultInfo.GetSuccessResult();
            }
            // The bit is cleared first, so a canceled or failed move is not retried on the next
            // apply.
            m_userEditing &= ~EditingInfo.Port; // lose the bit because the write was cosumated
            MoveComboBoxItem moveType = GUI_PortComboBox.SelectedItem as MoveComboBoxItem;
            if (moveType.IsNull())
            {   // if we are not moving, stop doing this op
                return ResultInfo.GetSuccessResult();
            }
            int newPortNumber = moveType.MovePeripheral.NewPortNumber;

            // do not confirm if user is OK with moving (already done), but we must make AND send the instance
            IDpiMovePeripheral displaceCorrections = null;
            // The move list is fetched again rather than reusing the combo item, so the
            // displacement is built from current configuration data.
            ResponseMessage<List<IDpiMovePeripheral>> movePeripheral = this.m_DpiPort.Node.PortManagement.GetAllPortsForPeripheral(this.m_DpiPort.Number);
            if (movePeripheral.ResultInfo.IsSuccess)
            {
                foreach (IDpiMovePeripheral movePort in movePeripheral.ResponseData)
                {
                    if (movePort.NewPortNumber == newPortNumber)
                    {
                        displaceCorrections = movePort;
                        break;
                    }
                }
            }

            if (displaceCorrections.IsNull())
            {   
                // If the chosen target is no longer offered, the result is reported as canceled
                // rather than failed.
                return ResultInfo.GetCanceledResult();  // we couldnt get the one the user wanted, stop doing this operation
            }
            else
            {
                ResultInfo result = this.m_DpiPort.Node.PortManagement.DoDisplace(displaceCorrections);
                // The list is rebuilt on the UI thread because the port number has changed after
                // the move.
                this.m_mainInvoker.BeginThreadInvoke(new Action(LoadPortInfo));
                return result;
            }
        }
        #endregion
        #region Access Level
        // LOAD
        private void LoadAccessLevels()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            // Access levels come from the node's primary module, not from this port's default
            // module.
            Module modInfo = this.m_DpiPort.Node.PrimaryModule;

            m_accessLevelPort = null;

            // we care about the portInfo because we will only allow the user to changes on our node port.
            IDpiPassword passWithPortLockout;
            IDpiPeripheralPortClass portInfo = modInfo.Data_GetValue<IDpiPeripheralPortClass>();

            GUI_AccessLevelComboBox.Items.Clear();
            // Password instance texts are used when that feature is supported and has entries.
            // Otherwise the port class's access level list is used.
            if (modInfo.Data_TryGetValue<IDpiPassword>(out passWithPortLockout) && passWithPortLockout.IsSupported && passWithPortLockout.Instances.Count > 0)
            {   // yay, we have special support we can use.
                foreach (IDpiPasswordInstance passInfo in passWithPortLockout.Instances)
                {
                    GUI_AccessLevelComboBox.Items.Add(passInfo.AccessLevelText);
                }
            }
            else
            {   // this name is our default fallback, do not bother making sure this returns and is not empty, just crash if it doesnt
                GUI_AccessLevelComboBox.Items.AddRange(portInfo.AccessLevelSelections.ToArray());
            }

            // make sure we are actually attached before we try any getting any data.
            if (this.m_DpiPort.Node.ConnectedModule.IsNotNull())
            {
                bool isPrimary;
                // The port number of the connected module selects which peripheral port's access
                // level is shown and written. The out flag is not used.
                byte lineNumber = this.m_DpiPort.Node.GetPort(this.m_DpiPort.Node.ConnectedModule, out isPrimary).Number;

                portInfo.PeripheralPorts.TryGetValue(lineNumber, out m_accessLevelPort);
            }
            else
            {   // grab the first port to listen for updates

                // Without a connected module, the first peripheral port is used so there is still
                // a value to show and listen to.
                m_accessLevelPort = portInfo.PeripheralPorts.Values.FirstOrDefault();
            }


            if (m_accessLevelPort.IsNotNull())
            {
                byte initialLevel = m_accessLevelPort.AccessLevel.LastRead.Value_Data;
                // The access level is used as the combo box index. For example, level 3 needs at
                // least 4 items, and a level out of range leaves the current selection as it is.
                if (GUI_AccessLevelComboBox.Items.Count > initialLevel)
                {
                    GUI_AccessLevelComboBox.SelectedIndex = initialLevel;
                }
                this.m_updates.ReadUpdates.Add(m_accessLevelPort.AccessLevel);
            }

            m_selfChange &= ~EditingInfo.AccessLevel;
            EnableAccessLevel();
        }
        /// <summary>
        /// Always marshalled on GUI Thread.
        /// </summary>
        private void UpdateForReadAccessLevel()
        {
            // The selection is replaced under the self-change bit, and any pending access level
            // edit is then dropped in favour of the device value.
            m_selfChange |= EditingInfo.AccessLevel;
            byte newLvl = m_accessLevelPort.AccessLevel.LastRead.Value_Data;
            if (GUI_AccessLevelComboBox.Items.Count > newLvl)
            {
                GUI_AccessLevelComboBox.SelectedIndex = newLvl;
            }
            m_selfChange &= ~EditingInfo.AccessLevel;
            m_userEditing &= ~EditingInfo.AccessLevel;

            this.EnableApplyButton();
        }
        // EVENTS
        private void GUI_AccessLevelComboBox_Enter(object sender, EventArgs e)
        {
            if (this.m_DpiPort.Node.IsWhollyOffline() || m_accessLevelPort.IsNull())
            {   // for an OFFline connection, we do not want to refresh our internal cache with
                // device values. This is because we are providing the user an editable cache
                return;
            }
            // Periodic reads stop once the box is focused online. ApplyAccessLevel adds them back.
            this.m_updates.ReadUpdates.Remove(m_accessLevelPort.AccessLevel);
        }
        private void GUI_AccessLevelChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.AccessLevel))
            {
                return;
            }
            m_userEditing |= EditingInfo.AccessLevel;
            this.EnableApplyButton();
        }
        // ENABLE/DISABLE
        private void EnableAccessLevel()
        {
            bool accLevelEnabled = true;

            if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                accLevelEnabled = false;
            }
            else if (!m_periphPorts.IsSupported)
            {
                accLevelEnabled = false;
            }
            else if (GUI_AccessLevelComboBox.Items.Count <= 1)
            {
                accLevelEnabled = false;
            }
            GUI_AccessLevelComboBox.Enabled = accLevelEnabled;
        }
        // APPLY
        /// <summary>
        /// Called on data context in order to change the host's mode to the appropriate access level.
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        private ResultInfo ApplyAccessLevel()
        {
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.AccessLevel))
            {
                return ResultInfo.GetSuccessResult();
            }
            // lose the bit because the write was completed
            m_userEditing &= ~EditingInfo.AccessLevel;
            if (m_accessLevelPort.IsNull())
            {
                return ResultInfo.GetSuccessResult();
            }

            // The selected index is written directly as the level, matching the index-to-level
            // rule in LoadAccessLevels.
            ResultInfo writeRes = this.m_accessLevelPort.AccessLevel.SynchronousWrite((byte)GUI_AccessLevelComboBox.SelectedIndex).ResultInfo;
            this.m_updates.ReadUpdates.Add(m_accessLevelPort.AccessLevel);
            return writeRes;
        }
        #endregion
        #region Device Language
        // LOAD
        private void LoadDeviceLanguageInfo()
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            // Language is shown only when this port's default module is the node's primary module.
            // Otherwise the row is hidden.
            if (!this.m_DpiPort.Node.PrimaryModule.RefEquals(this.m_DpiPort.DefaultModule))
            {
                // we only support this on primary device ports, not peripheral ones.
                GUI_DeviceLanguageComboBox.Visible = false;
                GUI_DeviceLanguageLabel.Visible = false;
                return;
            }

            GUI_DeviceLanguageComboBox.Visible = true;
            GUI_DeviceLanguageLabel.Visible = true;
            GUI_DeviceLanguageComboBox.Items.Clear();
            // This is called with an empty list, so the language box starts disabled until the
            // supported list arrives.
            this.EnableDeviceLanguage();

            // this should be very quick, its in the EEPROM generally
            this.m_devLang.SupportedLanguages.BeginRead(MessagePriority.ValueRead, null,
                (response) =>
                    m_mainInvoker.BeginThreadInvoke(new Response(this.LoadDeviceLanguageInfo2), response));
        }
        private void LoadDeviceLanguageInfo2(ResponseMessage response)
        {
            try
            {
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }

                // we do regular reads on these because they do not change.
                IList<StdDrvLanguage> supported = this.m_devLang.SupportedLanguages.LastRead.Value_Data;
                StdDrvLanguage currentLanguage = this.m_devLang.Language.LastRead.Value_Data;
                if (supported.Count == 0)
                {
                    return;
                }

                foreach (StdDrvLanguage lang in supported)
                {
                    // we'll always add the language to the device but we'll only populate the text
                    // for ones we natively support
                    int index = GUI_DeviceLanguageComboBox.Items.Add(new LanguageComboBoxItem(lang));
                    if (lang == currentLanguage)
                    {
                        GUI_DeviceLanguageComboBox.SelectedIndex = index;
                    }
                }

                // If the device language is not among the supported ones, the first is selected.
                if (GUI_DeviceLanguageComboBox.SelectedIndex < 0)
                {   // select the first.
                    GUI_DeviceLanguageComboBox.SelectedIndex = 0;
                }

                this.m_updates.ReadUpdates.Add(m_devLang.Language);
            }
            finally
            {
                // This clears the bit even when the read failed or returned no languages, so the
                // handler is not left muted.
                m_selfChange &= ~EditingInfo.DeviceLanguage;
                EnableDeviceLanguage();
            }
        }
        private void UpdateForReadDeviceLanguage()
        {
            // The selection follows the device under the self-change bit, and any pending language
            // edit is dropped.
            m_selfChange |= EditingInfo.DeviceLanguage;

            StdDrvLanguage currentLanguage = this.m_devLang.Language.LastRead.Value_Data;
            foreach (LanguageComboBoxItem item in this.GUI_DeviceLanguageComboBox.Items)
            {
                if (item.Language == currentLanguage)
                {
                    this.GUI_DeviceLanguageComboBox.SelectedItem = item;
                    break;
                }
            }

            m_selfChange &= ~EditingInfo.DeviceLanguage;
            m_userEditing &= ~EditingInfo.DeviceLanguage;
            this.EnableApplyButton();
        }
        // EVENTS
        private void GUI_DeviceLanguageComboBox_Enter(object sender, EventArgs e)
        {
            if (this.m_DpiPort.Node.IsWhollyOffline())
            {   // for an OFFline connection, we do not want to refresh our internal cache with
                // device values. This is because we are providing the user an editable cache
                return;
            }
            this.m_updates.ReadUpdates.Remove(m_devLang.Language);
        }
        private void GUI_DeviceLanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.DeviceLanguage))
            {
                return;
            }
            m_userEditing |= EditingInfo.DeviceLanguage;
            this.EnableApplyButton();
        }
        // ENABLE/DISABLE
        private void EnableDeviceLanguage()
        {
            bool deviceLangEnabled = true;

            if (!this.m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                deviceLangEnabled = false;
            }
            else if (!this.m_DpiPort.Node.PrimaryModule.RefEquals(this.m_DpiPort.DefaultModule))
            {
                deviceLangEnabled = false;
            }
            else if (this.GUI_DeviceLanguageComboBox.Items.Count <= 1)
            {
                deviceLangEnabled = false;
            }
            this.GUI_DeviceLanguageComboBox.Enabled = deviceLangEnabled;
        }
        // APPLY
        /// <summary>
        /// Called on data context to change the host device's language
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        private ResultInfo ApplyDeviceLanguage()
        {
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.DeviceLanguage))
            {   // nothing to do.
                return ResultInfo.GetSuccessResult();
            }
            m_userEditing &= ~EditingInfo.DeviceLanguage;
            // If nothing is selected, nothing is written and the result is still success.
            if (this.GUI_DeviceLanguageComboBox.SelectedItem == null)
            {
                return ResultInfo.GetSuccessResult();
            }

            ResultInfo writeRes = this.m_devLang.Language.SynchronousWrite(
                ((LanguageComboBoxItem) this.GUI_DeviceLanguageComboBox.SelectedItem).Language).ResultInfo;
            this.m_updates.ReadUpdates.Add(this.m_devLang.Language);
            return writeRes;
        }
        #endregion
        #region Actions
        #region Apply Button
        private void EnableApplyButton()
        {
            bool enabled = true;

            // Zero means no section is pending. Any set bit leaves the comparison false, so the
            // button can then be enabled.
            if ((uint)m_userEditing <= (uint)EditingInfo.None)
            {
                enabled = false;
            }
            else if (!m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enabled = false;
            }
            // EnableApplyButton is also called from ApplyClick_Thread, a worker thread, so the
            // control is always updated by posting to the UI invoker.
            m_mainInvoker.BeginThreadInvoke(new Action<bool>(EnableApplyButton2), enabled);
        }
        private void EnableApplyButton2(bool enable)
        {
            ApplyButton.Enabled = enable;
        }
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Both checks run here on the UI thread, before any write starts, because they may
            // show a confirmation box. If the user cancels either one, nothing is written at all.
            if (!this.TestApplyRevisionRating() || this.TestApplyPort() < 0)
            {   // we failed to prepare one of the operations, user canceled or screwed it up somehow. 
                return;
            }

            // Muting every section keeps the reads and reloads triggered by the writes from being
            // recorded as new user edits. The finally block in ApplyClick_Thread always resets
            // this to None.
            m_selfChange = EditingInfo.All;
            ThreadInvoker.BeginInvoke(new Action(ApplyClick_Thread));
        }
        private void ApplyClick_Thread()
        {
            ResultInfo result = ResultInfo.GetSuccessResult();
            List<Func<ResultInfo>> transactions = new List<Func<ResultInfo>>();
            // Transactions run in this order and stop at the first failure. Revision/rating comes
            // after the simple writes, and port comes last because both of those can displace
            // peripherals. Any section not yet reached keeps its pending bit.
            transactions.Add(this.ApplyUserText);
            transactions.Add(this.ApplyAccessLevel);
            transactions.Add(this.ApplyDeviceLanguage);
            transactions.Add(this.ApplyRevisionRating);
            transactions.Add(this.ApplyPort);

            // theoretically this needs to run in the context of the NODE, but it has good control that is important
            // also we cannot m_mainInvoker the whole thing because some sub ops do the same and would dead lock
            try
            {
                // Timeout.Infinite is -1, so this is a TimeSpan of -1 ms, which means the wait
                // never times out.
                TimeSpan timeout = new TimeSpan(0, 0, 0, 0, System.Threading.Timeout.Infinite);    // do not timeout, dont use a timeout @ all 
                foreach (Func<ResultInfo> multiTransaction in transactions)
                {
                    // Each step is run through the UI invoker because the Apply methods read the
                    // combo box and text box selections. The whole loop is not run there, because
                    // some steps invoke back onto it themselves and that would deadlock.
                    m_mainInvoker.TryThreadInvoke(timeout, multiTransaction, out result);
                    if (!result.IsSuccess)
                    {   // stop doing opperations if we've had a failure
                        break;
                    }
                }
            }
            finally
            {
                // This runs even if a step throws, so the change handlers are never left muted by
                // a failed apply.
                m_selfChange = EditingInfo.None;
                this.EnableApplyButton();
            }

            // only display them if I failed - otherwise its up to the host control to tell us the user needs to take care of things
            TaskManager.ShowIfError(result, this, m_mainInvoker);
        }
        #endregion
        #endregion
        #endregion
        #region IPendingChanges Members

        /// <summary>
        /// Gets the text stored in the Port name text field.
        /// </summary>
        public string PortText
        {
            get { return this.GUI_PortComboBox.Text; }
        }

        /// <summary>
        /// Gets the text stored in the User text field.
        /// </summary>
        public string UserText
        {
            get { return this.GUI_UserTextTextBox.Text; }
        }

        /// <summary>
        /// Gets all the pending Transaction which include a description and a method to commit the operation.
        /// </summary>
        /// <returns>A list of unique commit operations.</returns>
        public List<PendingChange> GetPendingChanges()
        {
            // The order here is port, rating/revision, user text, access level, language. It
            // differs from the order ApplyClick_Thread uses.
            List<PendingChange> diff = new List<PendingChange>();
            if (m_userEditing.IsBitSetUInt32(EditingInfo.Port))
            {
                diff.Add(new PendingChange(Properties.Resources.Port, this.ApplyPort));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.Revision) || m_userEditing.IsBitSetUInt32(EditingInfo.Rating))
            {
                diff.Add(new PendingChange(Properties.Resources.RatingRev, this.ApplyRevisionRating));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.UserText))
            {
                diff.Add(new PendingChange(Properties.Resources.UserText, this.ApplyUserText));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.AccessLevel))
            {
                diff.Add(new PendingChange(Properties.Resources.AccessLevel, this.ApplyAccessLevel));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.DeviceLanguage))
            {
                diff.Add(new PendingChange(Properties.Resources.DeviceLanguage, this.ApplyDeviceLanguage));
            }

            return diff;
        }
        /// <summary>
        /// Causes the user control to discard any pending changes.
        /// </summary>
        public void ClearPendingChanges()
        {
            // Only the pending flags are cleared. The controls keep their values until the next
            // device read or load.
            m_userEditing = EditingInfo.None;
        }
        #endregion
        /// <summary>
        /// Set some of the user interface options.
        /// </summary>
        /// <param name="host">An abstraction of hosting UDC configuration.</param>
        public void SetHostOptions(IBaseUserControl.IUDCHost host)
        {
            // Revision and rating may be changed unless the host disables them and this port is
            // the primary one. Non-primary ports are always allowed.
            this.m_hostAllowCfgRevChange = !host.SupportBits.IsBitSetUInt32(IBaseUserControl.UDCHostSupportBits.DisableRevisionRating) || !this.CurrentModulePort.IsPrimary;
            this.EnableConfigRev();
        }
        #region Properties
        /// <summary>
        /// Gets the Interface Device associated with this Interface Device Configuration.
        /// </summary>
        protected DpiPort m_DpiPort
        {
            // This throws until CurrentModulePort has set m_devInfo.
            get { return this.m_devInfo.Port; }
        }
        #endregion

        #region Member Data
        private TimedUpdates m_updates = new TimedUpdates();
        private bool m_hostAllowCfgRevChange = true;

        #region Helpers
        /// <summary>
        /// Used online to list the connected device under its real id. It offers only the filtered
        /// ratings and never reports extra changes.
        /// </summary>
        [DebuggerStepThrough]
        private class NonExchange : IDpiExchangeModule, IDpiPortDisplace
        {
            #region IDpiExchangeModule Members

            public DpiId DeviceId { get; set; }

            public string Name { get; set; }

            #endregion

            #region IDpiPortDisplace Members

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

            public List<IDpiRatingInfo> PortRatings { get; set; }

            public string ExtraChangesMessage
            {
                get { return string.Empty; }
            }

            #endregion
        }
        /// <summary>
        /// Represents a default interface port in the port drop down menu
        /// </summary>
        public class ComboBoxItem
        {
            string m_displayText;
            ModuleId m_moduleID;
            IDpiExchangeModule m_exchangeModule;
            public ModuleId ModuleID
            {
                [DebuggerStepThrough]
                get { return m_moduleID; }
            }
            public IDpiExchangeModule ExchangeModule
            {
                [DebuggerStepThrough]
                get { return m_exchangeModule; }
            }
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
        }
        /// <summary>
        /// Represents a non-default interface port in the port drop down menu
        /// </summary>
        public class MoveComboBoxItem
        {
            string m_displayText;
            IDpiMovePeripheral m_MovePeripheral;
            public IDpiMovePeripheral MovePeripheral
            {
                [DebuggerStepThrough]
                get { return m_MovePeripheral; }
            }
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
        /// Represents a default interface port in the port drop down menu
        /// </summary>
        public class MajorComboBoxItem
        {
            string m_displayText;
            SortedDictionary<int, MinorComboBoxItem> m_minorRevs;
            public SortedDictionary<int, MinorComboBoxItem> MinorRevs
            {
                [DebuggerStepThrough]
                get { return m_minorRevs; }
            }
            public MajorComboBoxItem(string displayText, SortedDictionary<int, MinorComboBoxItem> minorRevs)
            {
                m_displayText = displayText;
                m_minorRevs = minorRevs;
            }
            public override string ToString()
            {
                return m_displayText;
            }
        }
        /// <summary>
        /// Represents a default interface port in the port drop down menu
        /// </summary>
        public class MinorComboBoxItem
        {
            string m_displayText;
            ModuleId m_moduleID;
            IDpiExchangeModule m_exchangeModule;
            public ModuleId ModuleID
            {
                [DebuggerStepThrough]
                get { return m_moduleID; }
            }
            public IDpiExchangeModule ExchangeModule
            {
                [DebuggerStepThrough]
                get { return m_exchangeModule; }
            }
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
        /// Represents a default interface port in the port drop down menu
        /// </summary>
        public class RatingComboBoxItem
        {
            string m_displayText;
            List<IDpiRatingInfo> m_Ratings;
            public List<IDpiRatingInfo> Ratings
            {
                [DebuggerStepThrough]
                get { return m_Ratings; }
            }
            public RatingComboBoxItem(string displayText, List<IDpiRatingInfo> ratings)
            {
                m_displayText = displayText;
                m_Ratings = ratings;
            }
            public override string ToString()
            {
                return m_displayText;
            }
        }
        /// <summary>
        /// Represents a default interface port in the port drop down menu
        /// </summary>
        public class RatingOptionComboBoxItem
        {
            string m_displayText;
            IDpiRatingInfo m_Rating;
            public IDpiRatingInfo Rating
            {
                [DebuggerStepThrough]
                get { return m_Rating; }
            }
            public RatingOptionComboBoxItem(string displayText, IDpiRatingInfo rating)
            {
                m_displayText = displayText;
                m_Rating = rating;
            }
            public override string ToString()
            {
                return m_displayText;
            }
        }

        private class LanguageComboBoxItem
        {
            public StdDrvLanguage Language { get; private set; }
            public String LangText { get; private set; }
            public LanguageComboBoxItem(StdDrvLanguage lang)
            {
                this.Language = lang;
                StdDrvLanguage currentLcid;
                // If the UI culture maps to no drive language, a value that is never compared
                // equal to a real language is used. Every language then gets the local-name suffix
                // where one exists.
                if (!StdDrvHelper.TryGetLanguageForLcid(CultureInfo.CurrentUICulture.LCID, out currentLcid))
                {    // just make one up that doesnt exist
                    currentLcid = (StdDrvLanguage)255;
                }
                string str = StdDrvHelper.ToLocalString(lang);
                // The suffix is left off when the language matches the UI language, or when no
                // local name is available.
                if (currentLcid == lang || string.IsNullOrEmpty(str))
                {
                    this.LangText = lang.ToString();
                }
                else
                {
                    this.LangText = string.Format("{0} ({1})", lang.ToString(), str);
                }
            }
            public override string ToString()
            {
                return this.LangText;
            }
        }
        #endregion
        #endregion
    }
}
