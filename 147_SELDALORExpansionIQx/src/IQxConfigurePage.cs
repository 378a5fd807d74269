/*
 * Edits a device configuration in which each byte packs two 4-bit choice indexes for one group of
 * eight inputs: the low nibble holds the Off to On selection and the high nibble the On to Off
 * selection. The constructor builds the controls, fills their labels and choice lists, loads
 * selections from configData_, then hides the third and fourth rows for the 16-point page. Each
 * combo box handler reports its change through OnIsDirtyChanged as a byte index, a nibble mask and
 * the shifted value. The suspendIsDirtyChangedEvent flag makes the handlers return early while the
 * page sets selections itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SELDALOR.DataAccessor;
using SELDALOR.IOFramework;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.Expansion.IQx
{
    public class IQxConfigurePage : ConfigPageBase
    {
        #region Variables
        // Constant pageID strings
        public const string IQ16PageIDStr = "ED2DD4BF-882D-4ae1-9E64-A1AB3BD7374A";
        public const string IQ32PageIDStr = "D28556D4-C2CD-4c67-B0EA-93FF1651F10E";

        // Designer variables
        private IContainer components;
        private ComboBox cbOnToOff1;
        private ComboBox cbOffToOn1;
        private ComboBox cbOnToOff0;
        private ComboBox cbOffToOn0;
        private Label lblInput1;
        private Label lblInput0;
        private Label lblONToOFF;
        private Label lblOFFToON;
        private Label lblInput;
        private Label lblInput2;
        private Label lblInput3;
        private ComboBox cbOffToOn2;
        private ComboBox cbOnToOff2;
        private ComboBox cbOffToOn3;
        private ComboBox cbOnToOff3;
        private TableLayoutPanel topLayoutPnl;

        // Member variables
        Guid pageID;

        // Configuration float array.
        float[] floatArrayForConfig = new float[] {8.0f, 4.0f, 2.0f, 1.0f, 0.5f, 0.1f, 0.0f};
        #endregion

        #region Constructor

        /// <summary>
        /// InitializeControlText must run before InitControlValue, because setting SelectedIndex
        /// needs the item lists to be filled first.
        /// </summary>
        public IQxConfigurePage(IModuleConfigPageMgr mgr, Guid pageID)
            : base(mgr)
        {
            InitializeComponent();
            this.pageID = pageID;

            InitializeControlText();
            InitControlValue();
            UpdateControlStatus();
        }

        #endregion

        #region Designer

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
            this.cbOnToOff1 = new ComboBox();
            this.cbOffToOn1 = new ComboBox();
            this.cbOnToOff0 = new ComboBox();
            this.cbOffToOn0 = new ComboBox();
            this.lblInput1 = new Label();
            this.lblInput0 = new Label();
            this.lblONToOFF = new Label();
            this.lblOFFToON = new Label();
            this.lblInput = new Label();
            this.lblInput2 = new Label();
            this.lblInput3 = new Label();
            this.cbOffToOn2 = new ComboBox();
            this.cbOnToOff2 = new ComboBox();
            this.cbOffToOn3 = new ComboBox();
            this.cbOnToOff3 = new ComboBox();
            this.topLayoutPnl = new TableLayoutPanel();
            this.topLayoutPnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbOnToOff1
            // 
            this.cbOnToOff1.Anchor = AnchorStyles.None;
            this.cbOnToOff1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOnToOff1.FormattingEnabled = true;
            this.cbOnToOff1.Location = new Point(234, 73);
            this.cbOnToOff1.Name = "cbOnToOff1";
            this.cbOnToOff1.Size = new Size(83, 21);
            this.cbOnToOff1.TabIndex = 9;
            this.cbOnToOff1.SelectedIndexChanged += new EventHandler(this.cbOnToOff1_SelectedIndexChanged);
            // 
            // cbOffToOn1
            // 
            this.cbOffToOn1.Anchor = AnchorStyles.None;
            this.cbOffToOn1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOffToOn1.FormattingEnabled = true;
            this.cbOffToOn1.Location = new Point(100, 73);
            this.cbOffToOn1.Name = "cbOffToOn1";
            this.cbOffToOn1.Size = new Size(83, 21);
            this.cbOffToOn1.TabIndex = 8;
            this.cbOffToOn1.SelectedIndexChanged += new EventHandler(this.cbOffToOn1_SelectedIndexChanged);
            // 
            // cbOnToOff0
            // 
            this.cbOnToOff0.Anchor = AnchorStyles.None;
            this.cbOnToOff0.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOnToOff0.FormattingEnabled = true;
            this.cbOnToOff0.Location = new Point(234, 30);
            this.cbOnToOff0.Name = "cbOnToOff0";
            this.cbOnToOff0.Size = new Size(83, 21);
            this.cbOnToOff0.TabIndex = 6;
            this.cbOnToOff0.SelectedIndexChanged += new EventHandler(this.cbOnToOff0_SelectedIndexChanged);
            // 
            // cbOffToOn0
            // 
            this.cbOffToOn0.Anchor = AnchorStyles.None;
            this.cbOffToOn0.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOffToOn0.FormattingEnabled = true;
            this.cbOffToOn0.Location = new Point(100, 30);
            this.cbOffToOn0.Name = "cbOffToOn0";
            this.cbOffToOn0.Size = new Size(83, 21);
            this.cbOffToOn0.TabIndex = 5;
            this.cbOffToOn0.SelectedIndexChanged += new EventHandler(this.cbOffToOn0_SelectedIndexChanged);
            // 
            // lblInput1
            // 
            this.lblInput1.Anchor = AnchorStyles.Left;
            this.lblInput1.AutoSize = true;
            this.lblInput1.Location = new Point(3, 77);
            this.lblInput1.Name = "lblInput1";
            this.lblInput1.Size = new Size(40, 13);
            this.lblInput1.TabIndex = 7;
            this.lblInput1.Text = "8 to 15";
            // 
            // lblInput0
            // 
            this.lblInput0.Anchor = AnchorStyles.Left;
            this.lblInput0.AutoSize = true;
            this.lblInput0.Location = new Point(3, 34);
            this.lblInput0.Name = "lblInput0";
            this.lblInput0.Size = new Size(34, 13);
            this.lblInput0.TabIndex = 4;
            this.lblInput0.Text = "0 to 7";
            // 
            // lblONToOFF
            // 
            this.lblONToOFF.Anchor = AnchorStyles.Top;
            this.lblONToOFF.AutoSize = true;
            this.lblONToOFF.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblONToOFF.Location = new Point(246, 0);
            this.lblONToOFF.Name = "lblONToOFF";
            this.lblONToOFF.Size = new Size(59, 13);
            this.lblONToOFF.TabIndex = 3;
            this.lblONToOFF.Text = "On to Off";
            // 
            // lblOFFToON
            // 
            this.lblOFFToON.Anchor = AnchorStyles.Top;
            this.lblOFFToON.AutoSize = true;
            this.lblOFFToON.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblOFFToON.Location = new Point(112, 0);
            this.lblOFFToON.Name = "lblOFFToON";
            this.lblOFFToON.Size = new Size(59, 13);
            this.lblOFFToON.TabIndex = 2;
            this.lblOFFToON.Text = "Off to On";
            // 
            // lblInput
            // 
            this.lblInput.AutoSize = true;
            this.lblInput.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblInput.Location = new Point(3, 0);
            this.lblInput.Name = "lblInput";
            this.lblInput.Size = new Size(36, 13);
            this.lblInput.TabIndex = 1;
            this.lblInput.Text = "Input";
            // 
            // lblInput2
            // 
            this.lblInput2.Anchor = AnchorStyles.Left;
            this.lblInput2.AutoSize = true;
            this.lblInput2.Location = new Point(3, 120);
            this.lblInput2.Name = "lblInput2";
            this.lblInput2.Size = new Size(46, 13);
            this.lblInput2.TabIndex = 10;
            this.lblInput2.Text = "16 to 23";
            // 
            // lblInput3
            // 
            this.lblInput3.Anchor = AnchorStyles.Left;
            this.lblInput3.AutoSize = true;
            this.lblInput3.Location = new Point(3, 163);
            this.lblInput3.Name = "lblInput3";
            this.lblInput3.Size = new Size(46, 13);
            this.lblInput3.TabIndex = 13;
            this.lblInput3.Text = "24 to 31";
            // 
            // cbOffToOn2
            // 
            this.cbOffToOn2.Anchor = AnchorStyles.None;
            this.cbOffToOn2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOffToOn2.FormattingEnabled = true;
            this.cbOffToOn2.Location = new Point(100, 116);
            this.cbOffToOn2.Name = "cbOffToOn2";
            this.cbOffToOn2.Size = new Size(83, 21);
            this.cbOffToOn2.TabIndex = 11;
            this.cbOffToOn2.SelectedIndexChanged += new EventHandler(this.cbOffToOn2_SelectedIndexChanged);
            // 
            // cbOnToOff2
            // 
            this.cbOnToOff2.Anchor = AnchorStyles.None;
            this.cbOnToOff2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOnToOff2.FormattingEnabled = true;
            this.cbOnToOff2.Location = new Point(234, 116);
            this.cbOnToOff2.Name = "cbOnToOff2";
            this.cbOnToOff2.Size = new Size(83, 21);
            this.cbOnToOff2.TabIndex = 12;
            this.cbOnToOff2.SelectedIndexChanged += new EventHandler(this.cbOnToOff2_SelectedIndexChanged);
            // 
            // cbOffToOn3
            // 
            this.cbOffToOn3.Anchor = AnchorStyles.None;
            this.cbOffToOn3.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOffToOn3.FormattingEnabled = true;
            this.cbOffToOn3.Location = new Point(100, 159);
            this.cbOffToOn3.Name = "cbOffToOn3";
            this.cbOffToOn3.Size = new Size(83, 21);
            this.cbOffToOn3.TabIndex = 14;
            this.cbOffToOn3.SelectedIndexChanged += new EventHandler(this.cbOffToOn3_SelectedIndexChanged);
            // 
            // cbOnToOff3
            // 
            this.cbOnToOff3.Anchor = AnchorStyles.None;
            this.cbOnToOff3.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOnToOff3.FormattingEnabled = true;
            this.cbOnToOff3.Location = new Point(234, 159);
            this.cbOnToOff3.Name = "cbOnToOff3";
            this.cbOnToOff3.Size = new Size(83, 21);
            this.cbOnToOff3.TabIndex = 15;
            this.cbOnToOff3.SelectedIndexChanged += new EventHandler(this.cbOnToOff3_SelectedIndexChanged);
            // 
            // topLayoutPnl
            // 
            this.topLayoutPnl.ColumnCount = 6;
            this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 45F));
            this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 45F));
            this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle());
            this.topLayoutPnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 246F));
            this.topLayoutPnl.Controls.Add(this.lblInput3, 0, 4);
            this.topLayoutPnl.Controls.Add(this.cbOffToOn3, 2, 4);
            this.topLayoutPnl.Controls.Add(this.lblInput2, 0, 3);
            this.topLayoutPnl.Controls.Add(this.cbOnToOff3, 4, 4);
            this.topLayoutPnl.Controls.Add(this.lblInput1, 0, 2);
            this.topLayoutPnl.Controls.Add(this.cbOffToOn2, 2, 3);
            this.topLayoutPnl.Controls.Add(this.lblInput0, 0, 1);
            this.topLayoutPnl.Controls.Add(this.lblONToOFF, 4, 0);
            this.topLayoutPnl.Controls.Add(this.cbOnToOff2, 4, 3);
            this.topLayoutPnl.Controls.Add(this.cbOffToOn1, 2, 2);
            this.topLayoutPnl.Controls.Add(this.lblOFFToON, 2, 0);
            this.topLayoutPnl.Controls.Add(this.cbOffToOn0, 2, 1);
            this.topLayoutPnl.Controls.Add(this.lblInput, 0, 0);
            this.topLayoutPnl.Controls.Add(this.cbOnToOff0, 4, 1);
            this.topLayoutPnl.Controls.Add(this.cbOnToOff1, 4, 2);
            this.topLayoutPnl.Location = new Point(18, 18);
            this.topLayoutPnl.Name = "topLayoutPnl";
            this.topLayoutPnl.RowCount = 5;
            this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 10F));
            this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 22.5F));
            this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 22.5F));
            this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 22.5F));
            this.topLayoutPnl.RowStyles.Add(new RowStyle(SizeType.Percent, 22.5F));
            this.topLayoutPnl.Size = new Size(566, 192);
            this.topLayoutPnl.TabIndex = 18;
            // 
            // IQxConfigurePage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.topLayoutPnl);
            this.Name = "IQxConfigurePage";
            this.Size = new Size(604, 289);
            this.topLayoutPnl.ResumeLayout(false);
            this.topLayoutPnl.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Private methods

        private void InitializeControlText()
        {
            suspendIsDirtyChangedEvent = true;
            lblInput.Text = IQxResources.ModuleControlInput;
            lblOFFToON.Text = IQxResources.ModuleControlOFFToON;
            lblONToOFF.Text = IQxResources.ModuleControlONToOFF;
            lblInput0.Text = IQxResources.ModuleControlInput1;
            lblInput1.Text = IQxResources.ModuleControlInput2;
            lblInput2.Text = IQxResources.ModuleControlInput3;
            lblInput3.Text = IQxResources.ModuleControlInput4;

            // The same array fills all eight boxes, so a given index selects the same item in each
            // column and row.
            string[] configArray = Utility.ConvertArraysToFormatStrings(IQxResources.IQxTimeConfigurationValue, floatArrayForConfig).ToArray<string>();
            cbOffToOn0.Items.AddRange(configArray);
            cbOffToOn1.Items.AddRange(configArray);
            cbOffToOn2.Items.AddRange(configArray);
            cbOffToOn3.Items.AddRange(configArray);

            cbOnToOff0.Items.AddRange(configArray);
            cbOnToOff1.Items.AddRange(configArray);
            cbOnToOff2.Items.AddRange(configArray);
            cbOnToOff3.Items.AddRange(configArray);

            // From here on, user changes to any box reach OnIsDirtyChanged.
            suspendIsDirtyChangedEvent = false;
        }

        /// <summary>
        /// Splits each config byte into its two nibbles; for example, byte 0x31 selects item 1 in
        /// the Off to On box and item 3 in the On to Off box.
        /// </summary>
        private void InitControlValue()
        {
            // No configData_, just return.
            if (configData_ == null)
            {
                // With no data, every box keeps no selection.
                return;
            }

            suspendIsDirtyChangedEvent = true;

            cbOffToOn0.SelectedIndex = configData_[0] & 0x0F;
            cbOffToOn1.SelectedIndex = configData_[1] & 0x0F;
            cbOnToOff0.SelectedIndex = (configData_[0] & 0xF0) >> 4;
            cbOnToOff1.SelectedIndex = (configData_[1] & 0xF0) >> 4;

            // Only the 32-point page reads bytes 2 and 3, so a 16-point page reads just the first
            // two bytes.
            if (pageID == new Guid(IQ32PageIDStr))
            {
                cbOffToOn2.SelectedIndex = configData_[2] & 0x0F;
                cbOffToOn3.SelectedIndex = configData_[3] & 0x0F;
                cbOnToOff2.SelectedIndex = (configData_[2] & 0xF0) >> 4;
                cbOnToOff3.SelectedIndex = (configData_[3] & 0xF0) >> 4;
            }

            // Clearing the flag only after all assignments keeps these programmatic selections
            // from being reported as edits.
            suspendIsDirtyChangedEvent = false;
        }

        /// <summary>
        /// Any page ID other than the 16-point one, Guid.Empty included, shows all four rows.
        /// </summary>
        private void UpdateControlStatus()
        {
            // This supports upgrade to 32 point. Toggle control visibility for 16 point or 32 point catalog.
            if (pageID == new Guid(IQ16PageIDStr))
            {
                lblInput2.Visible = false;
                lblInput3.Visible = false;
                cbOffToOn2.Visible = false;
                cbOffToOn3.Visible = false;
                cbOnToOff2.Visible = false;
                cbOnToOff3.Visible = false;
            }
            else
            {
                lblInput2.Visible = true;
                lblInput3.Visible = true;
                cbOffToOn2.Visible = true;
                cbOffToOn3.Visible = true;
                cbOnToOff2.Visible = true;
                cbOnToOff3.Visible = true;
            }
        }

        #endregion

        #region Protected methods

        protected override void InitializeConfigData(IConfigDataAccessor dataAccessor)
        {
            // A null accessor falls back to the manager's default bytes.
            if (dataAccessor != null)
            {
                // Get byte[] array from dataAccessor by the predefined configuration item GUID.
                configData_ = (byte[])dataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            }
            else
            {
                // Clone gives the page its own byte array, so edits here never change the
                // manager's default data.
                configData_ = (byte[])mgr_.DefaultConfigData.Clone();
            }
        }

        /// <summary>
        /// Initialize PageID based on IO module's vendor ID, product code and product type
        /// </summary>
        protected override Guid InitializePageID()
        {
            // Only product codes 0x0478 and 0x0479, with vendor 0x0001 and type 0x007, map to a
            // page; any other combination yields Guid.Empty.
            if ( mgr_.VendorID == 0x0001 && mgr_.ProdCode == 0x0478 && mgr_.ProdType == 0x007 )
            {
                return new Guid( IQ16PageIDStr );
            }
            else if ( mgr_.VendorID == 0x0001 && mgr_.ProdCode == 0x0479 && mgr_.ProdType == 0x007 )
            {
                return new Guid( IQ32PageIDStr );
            }
            else
	        {
                return Guid.Empty;
	        }  
        }

        /// <summary>
        /// Initialize PageName based on IO module image file's ConfigPageGuid and language setting
        /// </summary>
        protected override string InitializedPageName()
        {
            // The resource string acts as a format pattern into which the catalog name is
            // inserted.
            return String.Format(IQxResources.IQxPageName, mgr_.CatalogName);
        }
        #endregion

        private void cbOffToOn0_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // Mask 0x0F limits the update to the low nibble of byte 0, leaving the On to Off half
            // of the same byte untouched.
            OnIsDirtyChanged(0, (byte)0x0F, 
                                      (byte)cbOffToOn0.SelectedIndex);
        }

        private void cbOnToOff0_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // Shifting moves the index into the high nibble; index 3 becomes 0x30, which matches
            // mask 0xF0.
            byte curOnToOffValue = (byte)(cbOnToOff0.SelectedIndex << 4);
            OnIsDirtyChanged(0, (byte)0xF0,
                                      curOnToOffValue);
        }

        private void cbOffToOn1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // Byte 1 carries the second row, inputs 8 to 15 by the designer label text.
            OnIsDirtyChanged(1, (byte)0x0F, 
                                      (byte)cbOffToOn1.SelectedIndex);
        }

        private void cbOnToOff1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // Same high-nibble encoding as row 0, applied to byte 1.
            byte curOnToOffValue = (byte)(cbOnToOff1.SelectedIndex << 4);
            OnIsDirtyChanged(1, (byte)0xF0,
                                      curOnToOffValue);
        }

        private void cbOffToOn2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // Byte 2 exists only on the 32-point layout; on the 16-point page this box is hidden.
            OnIsDirtyChanged(2, (byte)0x0F, 
                                      (byte)cbOffToOn2.SelectedIndex);
        }

        private void cbOnToOff2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // High nibble of byte 2; for example, index 5 is sent as 0x50.
            byte curOnToOffValue = (byte)(cbOnToOff2.SelectedIndex << 4);
            OnIsDirtyChanged(2, (byte)0xF0,
                                      curOnToOffValue);
        }

        private void cbOffToOn3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // Low nibble of byte 3, the last row of the 32-point layout.
            OnIsDirtyChanged(3, (byte)0x0F, 
                                      (byte)cbOffToOn3.SelectedIndex);
        }

        private void cbOnToOff3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suspendIsDirtyChangedEvent)
            {
                return;
            }

            // High nibble of byte 3; index 6, the largest item, is sent as 0x60.
            byte curOnToOffValue = (byte)(cbOnToOff3.SelectedIndex << 4);
            OnIsDirtyChanged(3, (byte)0xF0,
                                      curOnToOffValue);
        }
    }
}
