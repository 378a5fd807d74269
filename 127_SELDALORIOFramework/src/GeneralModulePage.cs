/*
 * Shows a module's vendor, description, product type, series and revision on a WinForms
 * configuration page, and lets the user choose another supported major revision, minor revision
 * and series. On load, the manager's current revision word is split into series, major, minor and
 * baud rate. The supported revision words are grouped into a map from major revision to (minor,
 * series) pairs, and that map fills three drop-downs. A user change asks for Yes/No confirmation,
 * narrows the lower drop-downs, packs the choice back into a revision word with the stored baud
 * rate and raises ModuleRevisionChanged. The suspendIsDirtyChangedEvent and showMessageBox flags
 * keep selection changes made by the code itself from prompting or raising the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SELDALOR.DataAccessor;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;


namespace SELDALOR.IOFramework
{
    public class GeneralModulePage : ConfigPageBase
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Drops every subscriber to ModuleRevisionChanged, so a disposed page no longer holds
            // references to its listeners' handlers.
            ModuleRevisionChanged = null;
            base.Dispose(disposing);
        }

        #region Designer
        /// <summary>
        /// The revision drop-downs, series labels and information picture and label all start
        /// hidden, so only vendor, description, product type and revision are visible by default;
        /// the value labels' design-time texts are replaced by UpdateModuleTypeInfo on load.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDesCaption = new System.Windows.Forms.Label();
            this.lblProTypeCaption = new System.Windows.Forms.Label();
            this.lblVendorIDCaption = new System.Windows.Forms.Label();
            this.lblSeriesCaption = new System.Windows.Forms.Label();
            this.lblDesValue = new System.Windows.Forms.Label();
            this.lblProTypeValue = new System.Windows.Forms.Label();
            this.lblVendorIDValue = new System.Windows.Forms.Label();
            this.cbMajorRevValue = new System.Windows.Forms.ComboBox();
            this.cbMinorRevValue = new System.Windows.Forms.ComboBox();
            this.cbSeriesValue = new System.Windows.Forms.ComboBox();
            this.picBoxInformation = new System.Windows.Forms.PictureBox();
            this.lblInformation = new System.Windows.Forms.Label();
            this.lblRevisionCaption = new System.Windows.Forms.Label();
            this.lblRevisionValue = new System.Windows.Forms.Label();
            this.lblSeriesValue = new System.Windows.Forms.Label();
            this.topLayoutPnl = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxInformation)).BeginInit();
            this.topLayoutPnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDesCaption
            // 
            this.lblDesCaption.AutoSize = true;
            this.lblDesCaption.Location = new System.Drawing.Point(3, 32);
            this.lblDesCaption.Name = "lblDesCaption";
            this.lblDesCaption.Size = new System.Drawing.Size(63, 13);
            this.lblDesCaption.TabIndex = 2;
            this.lblDesCaption.Text = "Description:";
            // 
            // lblProTypeCaption
            // 
            this.lblProTypeCaption.AutoSize = true;
            this.lblProTypeCaption.Location = new System.Drawing.Point(3, 64);
            this.lblProTypeCaption.Name = "lblProTypeCaption";
            this.lblProTypeCaption.Size = new System.Drawing.Size(74, 13);
            this.lblProTypeCaption.TabIndex = 3;
            this.lblProTypeCaption.Text = "Product Type:";
            // 
            // lblVendorIDCaption
            // 
            this.lblVendorIDCaption.AutoSize = true;
            this.lblVendorIDCaption.Location = new System.Drawing.Point(3, 0);
            this.lblVendorIDCaption.Name = "lblVendorIDCaption";
            this.lblVendorIDCaption.Size = new System.Drawing.Size(58, 13);
            this.lblVendorIDCaption.TabIndex = 4;
            this.lblVendorIDCaption.Text = "Vendor ID:";
            // 
            // lblSeriesCaption
            // 
            this.lblSeriesCaption.AutoSize = true;
            this.lblSeriesCaption.Location = new System.Drawing.Point(3, 128);
            this.lblSeriesCaption.Name = "lblSeriesCaption";
            this.lblSeriesCaption.Size = new System.Drawing.Size(39, 13);
            this.lblSeriesCaption.TabIndex = 7;
            this.lblSeriesCaption.Text = "Series:";
            this.lblSeriesCaption.Visible = false;
            // 
            // lblDesValue
            // 
            this.lblDesValue.AutoSize = true;
            this.lblDesValue.Location = new System.Drawing.Point(113, 32);
            this.lblDesValue.Name = "lblDesValue";
            this.lblDesValue.Size = new System.Drawing.Size(186, 13);
            this.lblDesValue.TabIndex = 9;
            this.lblDesValue.Text = "16-channel universal DC input module";
            // 
            // lblProTypeValue
            // 
            this.lblProTypeValue.AutoSize = true;
            this.lblProTypeValue.Location = new System.Drawing.Point(113, 64);
            this.lblProTypeValue.Name = "lblProTypeValue";
            this.lblProTypeValue.Size = new System.Drawing.Size(30, 13);
            this.lblProTypeValue.TabIndex = 10;
            this.lblProTypeValue.Text = "0x07";
            // 
            // lblVendorIDValue
            // 
            this.lblVendorIDValue.AutoSize = true;
            this.lblVendorIDValue.Location = new System.Drawing.Point(113, 0);
            this.lblVendorIDValue.Name = "lblVendorIDValue";
            this.lblVendorIDValue.Size = new System.Drawing.Size(68, 13);
            this.lblVendorIDValue.TabIndex = 11;
            this.lblVendorIDValue.Text = "Quavedex Alvotra";
            // 
            // cbMajorRevValue
            // 
            this.cbMajorRevValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMajorRevValue.FormattingEnabled = true;
            this.cbMajorRevValue.Location = new System.Drawing.Point(113, 163);
            this.cbMajorRevValue.Name = "cbMajorRevValue";
            this.cbMajorRevValue.Size = new System.Drawing.Size(50, 21);
            this.cbMajorRevValue.TabIndex = 13;
            this.cbMajorRevValue.Visible = false;
            this.cbMajorRevValue.SelectedIndexChanged += new System.EventHandler(this.cbMajorRevValue_SelectedIndexChanged);
            // 
            // cbMinorRevValue
            // 
            this.cbMinorRevValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMinorRevValue.FormattingEnabled = true;
            this.cbMinorRevValue.Location = new System.Drawing.Point(113, 195);
            this.cbMinorRevValue.Name = "cbMinorRevValue";
            this.cbMinorRevValue.Size = new System.Drawing.Size(50, 21);
            this.cbMinorRevValue.TabIndex = 15;
            this.cbMinorRevValue.Visible = false;
            this.cbMinorRevValue.SelectedIndexChanged += new System.EventHandler(this.cbMinorRevValue_SelectedIndexChanged);
            // 
            // cbSeriesValue
            // 
            this.cbSeriesValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSeriesValue.FormattingEnabled = true;
            this.cbSeriesValue.Location = new System.Drawing.Point(113, 227);
            this.cbSeriesValue.Name = "cbSeriesValue";
            this.cbSeriesValue.Size = new System.Drawing.Size(50, 21);
            this.cbSeriesValue.TabIndex = 17;
            this.cbSeriesValue.Visible = false;
            this.cbSeriesValue.SelectedIndexChanged += new System.EventHandler(this.cbSeriesValue_SelectedIndexChanged);
            // 
            // picBoxInformation
            // 
            this.picBoxInformation.Location = new System.Drawing.Point(335, 0);
            this.picBoxInformation.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.picBoxInformation.Name = "picBoxInformation";
            this.picBoxInformation.Size = new System.Drawing.Size(32, 30);
            this.picBoxInformation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picBoxInformation.TabIndex = 18;
            this.picBoxInformation.TabStop = false;
            this.picBoxInformation.Visible = false;
            // 
            // lblInformation
            // 
            this.lblInformation.Location = new System.Drawing.Point(373, 0);
            this.lblInformation.Name = "lblInformation";
            this.topLayoutPnl.SetRowSpan(this.lblInformation, 4);
            this.lblInformation.Size = new System.Drawing.Size(180, 112);
            this.lblInformation.TabIndex = 19;
            this.lblInformation.Visible = false;
            // 
            // lblRevisionCaption
            // 
            this.lblRevisionCaption.AutoSize = true;
            this.lblRevisionCaption.Location = new System.Drawing.Point(3, 96);
            this.lblRevisionCaption.Name = "lblRevisionCaption";
            this.lblRevisionCaption.Size = new System.Drawing.Size(51, 13);
            this.lblRevisionCaption.TabIndex = 20;
            this.lblRevisionCaption.Text = "Revision:";
            // 
            // lblRevisionValue
            // 
            this.lblRevisionValue.AutoSize = true;
            this.lblRevisionValue.Location = new System.Drawing.Point(113, 96);
            this.lblRevisionValue.Name = "lblRevisionValue";
            this.lblRevisionValue.Size = new System.Drawing.Size(37, 13);
            this.lblRevisionValue.TabIndex = 21;
            this.lblRevisionValue.Text = "01. 01";
            // 
            // lblSeriesValue
            // 
            this.lblSeriesValue.AutoSize = true;
            this.lblSeriesValue.Location = new System.Drawing.Point(113, 128);
            this.lblSeriesValue.Name = "lblSeriesValue";
            this.lblSeriesValue.Size = new System.Drawing.Size(20, 13);
            this.lblSeriesValue.TabIndex = 23;
            this.lblSeriesValue.Text = "0A";
            this.lblSeriesValue.Visible = false;
            // 
            // topLayoutPnl
            // 
            this.topLayoutPnl.ColumnCount = 7;
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.topLayoutPnl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.topLayoutPnl.Controls.Add(this.lblVendorIDCaption, 0, 0);
            this.topLayoutPnl.Controls.Add(this.picBoxInformation, 4, 0);
            this.topLayoutPnl.Controls.Add(this.lblSeriesValue, 2, 4);
            this.topLayoutPnl.Controls.Add(this.cbSeriesValue, 2, 7);
            this.topLayoutPnl.Controls.Add(this.lblInformation, 5, 0);
            this.topLayoutPnl.Controls.Add(this.cbMinorRevValue, 2, 6);
            this.topLayoutPnl.Controls.Add(this.lblRevisionValue, 2, 3);
            this.topLayoutPnl.Controls.Add(this.cbMajorRevValue, 2, 5);
            this.topLayoutPnl.Controls.Add(this.lblVendorIDValue, 2, 0);
            this.topLayoutPnl.Controls.Add(this.lblDesValue, 2, 1);
            this.topLayoutPnl.Controls.Add(this.lblProTypeValue, 2, 2);
            this.topLayoutPnl.Controls.Add(this.lblDesCaption, 0, 1);
            this.topLayoutPnl.Controls.Add(this.lblProTypeCaption, 0, 2);
            this.topLayoutPnl.Controls.Add(this.lblRevisionCaption, 0, 3);
            this.topLayoutPnl.Controls.Add(this.lblSeriesCaption, 0, 4);
            this.topLayoutPnl.Location = new System.Drawing.Point(8, 20);
            this.topLayoutPnl.Name = "topLayoutPnl";
            this.topLayoutPnl.RowCount = 8;
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.topLayoutPnl.Size = new System.Drawing.Size(632, 262);
            this.topLayoutPnl.TabIndex = 24;

            // 
            // GeneralModulePage
            // 

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.topLayoutPnl);
            this.Name = "GeneralModulePage";
            this.Size = new System.Drawing.Size(667, 313);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxInformation)).EndInit();
            this.topLayoutPnl.ResumeLayout(false);
            this.topLayoutPnl.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private IContainer components = null;
        private Label lblDesCaption;
        private Label lblProTypeCaption;
        private Label lblVendorIDCaption;
        private Label lblSeriesCaption;
        private Label lblDesValue;
        private Label lblProTypeValue;
        private Label lblVendorIDValue;
        private ComboBox cbMajorRevValue;
        private ComboBox cbMinorRevValue;
        private ComboBox cbSeriesValue;
        private PictureBox picBoxInformation;
        private Label lblInformation;
        private Label lblRevisionCaption;
        private Label lblRevisionValue;    
        private Label lblSeriesValue;
        private TableLayoutPanel topLayoutPnl;

        #region Private Field
        /// <summary>
        /// Distinct major revisions, as decimal strings, in the order they first appear in
        /// SupportedRevs.
        /// </summary>
        private List<string> majorRevLists;
        /// <summary>
        /// Maps each major revision string to its (minor revision string, series) pairs, in
        /// SupportedRevs order; duplicates are kept here and removed only when a drop-down is
        /// filled.
        /// </summary>
        private Dictionary<string, List<KeyValuePair<string, string>>> revisionLists;
        /// <summary>
        /// Current selection, kept as strings so it can be compared directly with the combo box
        /// items.
        /// </summary>
        private string curMajorValue;
        private string curMinorValue;
        private string curSeriesValue;
        /// <summary>
        /// Baud rate taken from the module's current revision word and reused unchanged whenever a
        /// new revision word is generated.
        /// </summary>
        private byte curBaudRate;
        /// <summary>
        /// Stays false until UpdateModuleTypeInfo runs, so selection changes before load never
        /// prompt; handlers also clear it while they change other combos.
        /// </summary>
        private bool showMessageBox = false;
        #endregion

        protected byte[] configData;

        public GeneralModulePage(IModuleConfigPageMgr mgr)
            : base(mgr)
        {
            InitializeComponent();
            // Minor and series drop-downs start disabled, while the major drop-down stays enabled.
            UpdateControlStatus();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad, so labels and drop-downs are already filled when Load
            // subscribers run.
            UpdateModuleTypeInfo();
            base.OnLoad(e);
        }

        public event EventHandler<ModuleRevChangedEventArgs> ModuleRevisionChanged;

        /// <summary>
        /// Null when there is no manager; ParseRevisionList iterates this directly, so it needs a
        /// manager to be present.
        /// </summary>
        public List<ushort> SupportedRevs
        {
            get
            {
                if (mgr_ != null)
                {
                    return mgr_.SupportedRevisions;
                }
                return null;
            }
        }

        /// <summary>
        /// Needs mgr_ to be set. Caption texts come from the SDK and value texts from the manager.
        /// The drop-down fill order matters: showMessageBox is enabled first, and the revision map
        /// must exist before InitComboxItems reads it.
        /// </summary>
        protected virtual void UpdateModuleTypeInfo()
        {
            lblVendorIDCaption.Text = IOFrameworkSDK.IOFrameworkVendorIDCaption;
            lblDesCaption.Text = IOFrameworkSDK.IOFrameworkDescriptionCaption;
            lblProTypeCaption.Text = IOFrameworkSDK.IOFrameworkProductTypeCaption;
            lblRevisionCaption.Text = IOFrameworkSDK.IOFrameworkRevisionCaption;
            lblSeriesCaption.Text = IOFrameworkSDK.IOFrameworkSeriesCaption;

            lblDesValue.Text = mgr_.Description;
            lblProTypeValue.Text = GetProductType(mgr_.ProdType);
            lblVendorIDValue.Text = GetVendorName(mgr_.VendorID);

            string series;
            byte majorRev, minorRev, baudRate;
            // Splits one packed revision word into its four parts; the major and minor bytes
            // become strings such as "2" and "1".
            Utilities.ParseSeriesRevisionWord(mgr_.CurrentRevision, out series, out majorRev, out minorRev, out baudRate);
            curMajorValue = majorRev.ToString();
            curMinorValue = minorRev.ToString();
            curSeriesValue = series;
            curBaudRate = baudRate;

            MajorMinorRevision revision = new MajorMinorRevision(majorRev, minorRev);
            // The revision label shows the major and minor revision as major.minor.
            lblRevisionValue.Text = revision.ToString();
            lblSeriesValue.Text = curSeriesValue;

            showMessageBox = true;
            ParseRevisionList();
            InitComboxItems();
        }

        private void UpdateControlStatus()
        {
            cbMinorRevValue.Enabled = false;
            cbSeriesValue.Enabled = false;
        }

        /// <summary>
        /// Only a vendor ID equal to 1 gets the named vendor caption; every other ID gets the
        /// unknown-vendor caption.
        /// </summary>
        private string GetVendorName(ushort vendor)
        {
            if (vendor == 1)
            {
                return IOFrameworkSDK.IOFrameWorkVendorNameQuavedexNordelinCaption;
            }
            return IOFrameworkSDK.IOFrameWorkVendorNameUnknownCaption;
        }

        private string GetProductType(ushort prodType)
        {
            // Casts the raw number to ProductType; any value that is not one of the four listed
            // members falls to the default resource text.
            switch ((ProductType)prodType)
            {
                case ProductType.Generic:
                    return Globalization.Resource.IOFrameworkSDKProdTypeGeneral;
                case ProductType.DiscreteIO:
                    return Globalization.Resource.IOFrameworkSDKProdTypeDescrit;
                case ProductType.AnalogIO:
                    return Globalization.Resource.IOFrameworkSDKProdTypeAnalog;
                case ProductType.CommunicationsAdapter:
                    return Globalization.Resource.IOFrameworkSDKProdTypeComms;
                default:
                    return Globalization.Resource.IOFrameworkSDKProdTypeDef;
            }
        }

        public override void OnIsOnlineChanged(OnlineStateChangeEventArgs e)
        {
        }

        /// <summary>
        /// Example: revision words that parse to (major 1, minor 1, series X), (1, 2, X) and (2, 1,
        /// Y) give majorRevLists ["1", "2"] and revisionLists {"1": [("1","X"), ("2","X")], "2":
        /// [("1","Y")]}. Majors are not sorted.
        /// </summary>
        private void ParseRevisionList()
        {
            suspendIsDirtyChangedEvent = true;
            majorRevLists = new List<string>();
            revisionLists = new Dictionary<string, List<KeyValuePair<string, string>>>();

            foreach (ushort rev in SupportedRevs)
            {
                string series;
                byte majorRev, minorRev, baudRate;
                Utilities.ParseSeriesRevisionWord(rev, out series, out majorRev, out minorRev, out baudRate);

                string majorKey = majorRev.ToString();
                if (!majorRevLists.Contains(majorKey))
                {
                    majorRevLists.Add(majorKey);
                }

                KeyValuePair<string, string> minorAndSeries = new KeyValuePair<string, string>(minorRev.ToString(), series);
                if (revisionLists.ContainsKey(majorKey))
                {
                    revisionLists[majorKey].Add(minorAndSeries);
                }
                else
                {
                    List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                    list.Add(minorAndSeries);
                    revisionLists.Add(majorKey, list);
                }
            }
            suspendIsDirtyChangedEvent = false;
        }

        /// <summary>
        /// Runs with the suspend flag set, so the SelectedIndex changes made by the Restore methods
        /// return early in the handlers instead of prompting. It appends to the items without
        /// clearing them first.
        /// </summary>
        private void InitComboxItems()
        {
            suspendIsDirtyChangedEvent = true;
            List<string> minorRevs = new List<string>();
            List<string> seriesValues = new List<string>();

            cbMajorRevValue.Items.AddRange(majorRevLists.ToArray());
            RestoreMajorRevItem();

            // Needs the current major revision to be a key in revisionLists; if it is not, the
            // dictionary indexer throws KeyNotFoundException. Minor items are not de-duplicated
            // here, and only series paired with the current minor are offered.
            foreach (KeyValuePair<string, string> item in revisionLists[curMajorValue])
            {
                minorRevs.Add(item.Key);
                if (string.Equals(item.Key, curMinorValue, StringComparison.OrdinalIgnoreCase))
                {
                    seriesValues.Add(item.Value);
                }
            }

            cbMinorRevValue.Items.AddRange(minorRevs.ToArray());
            RestoreMinorRevItem();

            cbSeriesValue.Items.AddRange(seriesValues.ToArray());
            RestoreSeriesItem();

            suspendIsDirtyChangedEvent = false;
        }

        /// <summary>
        /// Rebuilds the minor list for the chosen major, removes duplicates and sorts it. The sort
        /// is a string sort, so "10" comes before "9".
        /// </summary>
        private void UpdateMinorControlValue(string curMajorRev)
        {
            List<string> minorRevs = new List<string>();
            foreach (KeyValuePair<string, string> item in revisionLists[curMajorRev])
            {
                if (!minorRevs.Contains(item.Key))
                {
                    minorRevs.Add(item.Key);
                }
            }
            minorRevs.Sort();

            cbMinorRevValue.Items.Clear();
            cbMinorRevValue.Items.AddRange(minorRevs.ToArray());
            if (cbMinorRevValue.Items.Count > 0)
            {
                // Setting the index raises cbMinorRevValue_SelectedIndexChanged while
                // curMinorValue still holds the old value; the caller has cleared showMessageBox,
                // so that handler returns without prompting.
                cbMinorRevValue.SelectedIndex = 0;
                curMinorValue = cbMinorRevValue.SelectedItem as string;
            }
        }

        /// <summary>
        /// Filters by curMajorValue rather than by a parameter, so the caller must update
        /// curMajorValue before calling this.
        /// </summary>
        private void UpdateSeriesControlValue(string curMinorRev)
        {
            List<string> seriesValues = new List<string>();
            foreach (KeyValuePair<string, string> item in revisionLists[curMajorValue])
            {
                if (string.Equals(item.Key, curMinorRev, StringComparison.OrdinalIgnoreCase) && !seriesValues.Contains(item.Value))
                {
                    seriesValues.Add(item.Value);
                }
            }
            seriesValues.Sort();

            cbSeriesValue.Items.Clear();
            cbSeriesValue.Items.AddRange(seriesValues.ToArray());
            if (cbSeriesValue.Items.Count > 0)
            {
                // As with the minor list, this fires the series handler, which returns early
                // because showMessageBox is false at that moment.
                cbSeriesValue.SelectedIndex = 0;
                curSeriesValue = cbSeriesValue.SelectedItem as string;
            }
        }

        /// <summary>
        /// Selects the first item matching curMajorValue, ignoring case; if none matches, the
        /// selection is left as it was.
        /// </summary>
        private void RestoreMajorRevItem()
        {
            for (int index = 0; index < cbMajorRevValue.Items.Count; index++)
            {
                string item = cbMajorRevValue.Items[index] as string;
                if (item != null && string.Equals(item, curMajorValue, StringComparison.OrdinalIgnoreCase))
                {
                    cbMajorRevValue.SelectedIndex = index;
                    return;
                }
            }
        }

        private void RestoreMinorRevItem()
        {
            for (int index = 0; index < cbMinorRevValue.Items.Count; index++)
            {
                string item = cbMinorRevValue.Items[index] as string;
                if (item != null && string.Equals(item, curMinorValue, StringComparison.OrdinalIgnoreCase))
                {
                    cbMinorRevValue.SelectedIndex = index;
                    return;
                }
            }
        }

        private void RestoreSeriesItem()
        {
            for (int index = 0; index < cbSeriesValue.Items.Count; index++)
            {
                string item = cbSeriesValue.Items[index] as string;
                if (item != null && string.Equals(item, curSeriesValue, StringComparison.OrdinalIgnoreCase))
                {
                    cbSeriesValue.SelectedIndex = index;
                    return;
                }
            }
        }

        protected override void InitializeConfigData(IConfigDataAccessor dataAccessor)
        {
        }

        protected override Guid InitializePageID()
        {
            pageID_ = CommDefs.GeneralPageID;
            return pageID_;
        }

        protected override string InitializedPageName()
        {
            // The page name is the GeneralPageName resource format with the manager's catalog name
            // inserted.
            pageName_ = string.Format(Globalization.Resource.GeneralPageName, mgr_.CatalogName);
            return pageName_;
        }

        /// <summary>
        /// Rebuilds the revision word from the current strings and the saved baud rate. For
        /// example, "2" and "1" parse to bytes 2 and 1. If either string does not parse as a byte
        /// (0–255), no event is raised.
        /// </summary>
        private void OnModuleRevisionChanged()
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            byte majorRev, minorRev;
            bool majorParsed = byte.TryParse(curMajorValue, out majorRev);
            bool minorParsed = byte.TryParse(curMinorValue, out minorRev);
            if (majorParsed && minorParsed)
            {
                ushort revision = Utilities.GenerateSeriesRevisionWord(curSeriesValue, majorRev, minorRev, curBaudRate);
                // Copies the delegate to a local, so a subscriber removed between the null check
                // and the call cannot turn the call into a null invocation.
                EventHandler<ModuleRevChangedEventArgs> handler = ModuleRevisionChanged;
                if (handler != null)
                {
                    handler(this, new ModuleRevChangedEventArgs(mgr_.IOModuleObj, revision));
                }
            }
        }

        private void cbMajorRevValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            ComboBox comboBox = sender as ComboBox;
            string selected = string.Empty;
            if (comboBox != null)
            {
                selected = comboBox.SelectedItem as string;
            }
            // Selections equal to the current value come from Restore calls or repeated clicks and
            // need no prompt; a false showMessageBox means another handler is already changing
            // selections.
            if (selected == curMajorValue || !showMessageBox)
            {
                return;
            }

            DialogResult result = MessageBox.Show(Globalization.Resource.ModulePageRevisionChangeMessage, Globalization.Resource.ModulePageGeneralCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Cleared before the cascading updates below, so the index changes they make on the
            // minor and series combos do not open more prompts.
            showMessageBox = false;
            if (result == DialogResult.Yes)
            {
                curMajorValue = selected;
                UpdateMinorControlValue(curMajorValue);
                // Uses the first minor that UpdateMinorControlValue just selected, so series
                // follows the new major and its lowest-sorted minor.
                UpdateSeriesControlValue(curMinorValue);
                OnModuleRevisionChanged();
            }
            else
            {
                // Reselecting the old value re-enters this handler, which returns early because
                // the selection again equals curMajorValue.
                RestoreMajorRevItem();
            }
            showMessageBox = true;
        }

        private void cbMinorRevValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            ComboBox comboBox = sender as ComboBox;
            string selected = string.Empty;
            if (comboBox != null)
            {
                selected = comboBox.SelectedItem as string;
            }
            // Same guard as the major handler: repeated or self-made selections are ignored.
            if (selected == curMinorValue || !showMessageBox)
            {
                return;
            }

            DialogResult result = MessageBox.Show(Globalization.Resource.ModulePageRevisionChangeMessage, Globalization.Resource.ModulePageGeneralCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            showMessageBox = false;
            if (result == DialogResult.Yes)
            {
                curMinorValue = selected;
                UpdateSeriesControlValue(curMinorValue);
                OnModuleRevisionChanged();
            }
            else
            {
                RestoreMinorRevItem();
            }
            showMessageBox = true;
        }

        /// <summary>
        /// Unlike the other two handlers, this one leaves showMessageBox unchanged, because no
        /// other combo is updated from here. The restore on "No" re-enters the handler and stops at
        /// the equality check.
        /// </summary>
        private void cbSeriesValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            ComboBox comboBox = sender as ComboBox;
            string selected = string.Empty;
            if (comboBox != null)
            {
                selected = comboBox.SelectedItem as string;
            }
            if (selected == curSeriesValue || !showMessageBox)
            {
                return;
            }

            DialogResult result = MessageBox.Show(Globalization.Resource.ModulePageRevisionChangeMessage, Globalization.Resource.ModulePageGeneralCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                curSeriesValue = selected;
                OnModuleRevisionChanged();
                return;
            }
            RestoreSeriesItem();
        }
    }

    #region mgr
    //define GeneralPage_GUID
    public class CommDefs
    {
        public CommDefs() { }

        /// <summary>
        /// Identifies the general page; GeneralModulePage.InitializePageID returns this value.
        /// </summary>
        public static Guid GeneralPageID = new Guid("99B555AF-A0EE-4f02-9266-15596834D4FC");
    }


    /// <summary>
    /// Default converter: CanConvert reports false for every source and destination revision pair,
    /// and ConvertConfigData returns the same array it received. Both methods are virtual, so
    /// subclasses can override them.
    /// </summary>
    public class ConfigDataCnvtor : IModuleConfigDataConvertor
    {
        IModuleConfigPageMgr pageMgr;

        public ConfigDataCnvtor(IModuleConfigPageMgr mgr)
        {
            pageMgr = mgr;
        }

        public virtual bool CanConvert(UInt16 src, UInt16 dest)
        {
            return false;
        }

        public virtual byte[] ConvertConfigData(UInt16 src, UInt16 dest, byte[] configData)
        {
            return configData;
        }
    }
    #endregion
}
