/*
 * Shows one grid row per ADC port that exists offline, with a read-only port label and two check
 * boxes for "enabled" and "fail on error", and writes every toggle straight into that port's Usage
 * flags. Init sizes the grid and UpdateGuiForSettings fills it, tagging each row with its
 * AdcPortInfo; the cell and header handlers then read that tag. A shared flag mutes
 * CellValueChanged while code sets cells, so each user action raises AdcSettingsChanged only once.
 * On the safety card port, fail-on-error is locked and follows the enable value, and each header
 * check box shows whether all, none or some of the ports are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElnoVan;
namespace AdcAuditorWizard
{
    internal class AdcConfigControl : UserControl
    {
        /// <summary>
        /// Column Indecies
        /// </summary>
        private const int AdcEnableCol = 1;
        /// <summary>
        /// Column 1 holds the enable flag and column 2 the fail-on-error flag; the header handlers
        /// and UpdateHeaderCheckBoxes use these positions as the literals 1 and 2.
        /// </summary>
        private const int FailOnErrorCol = 2;

        /// <summary>
        /// Assigned only by Init; every other method dereferences it, so Init has to run first.
        /// </summary>
        private AdcInfo m_adcInfo;
        /// <summary>
        /// While false, CellValueChanged ignores changes, so cells set by code don't write Usage
        /// again or raise more events.
        /// </summary>
        private bool m_handleCellValueChange;
        private IContainer components;
        private DataGridView adcSettingsDataGrid;
        private DataGridViewTextBoxColumn portCol;
        private AdcCheckColumn enableAdcColumn;
        private AdcCheckColumn failOnErrorColumn;
        private Label label1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        /// <summary>
        /// Gets or sets the safety card port.
        /// </summary>
        /// <value>
        /// The safety card port.
        /// </value>
        public int SafetyCardPort { get; set; }

        /// <summary>
        /// Raised after every change to a port's Usage made through this control.
        /// </summary>
        public event EventHandler<global::System.EventArgs> AdcSettingsChanged;

        public AdcConfigControl()
        {
            // Starts at -1; the safety-card rules apply to whichever port number equals this
            // value.
            this.SafetyCardPort = -1;
            // The header cells are cast only after InitializeComponent has created the columns; if
            // a header cell isn't a DatagridViewCheckBoxHeaderCell, the cast throws
            // InvalidCastException.
            this.InitializeComponent();
            ((DatagridViewCheckBoxHeaderCell)this.adcSettingsDataGrid.Columns[1].HeaderCell).
                CheckBoxClicked += new EventHandler<DataGridViewCheckBoxHeaderCellEventArgs>
                (this.AdcEnableAll_CheckBoxClicked);
            ((DatagridViewCheckBoxHeaderCell)this.adcSettingsDataGrid.Columns[2].HeaderCell)
                .CheckBoxClicked += new EventHandler<DataGridViewCheckBoxHeaderCellEventArgs>
                (this.AdcFailOnErrorAll_CheckBoxClicked);
        }

        /// <summary>
        /// Sets or clears the enable flag on every row to match the header. e.Checked.Value throws
        /// if the header reports no value.
        /// </summary>
        private void AdcEnableAll_CheckBoxClicked(object sender, DataGridViewCheckBoxHeaderCellEventArgs e)
        {
            this.m_handleCellValueChange = false;
            bool isChecked = e.Checked.Value;
            for (int index = 0; index < this.adcSettingsDataGrid.Rows.Count; ++index)
            {
                // Each row carries its port in its Tag. Init must run before any header click.
                AdcPortInfo adcPortInfo = (AdcPortInfo)this.adcSettingsDataGrid.Rows[index].Tag;
                if (isChecked)
                {
                    adcPortInfo.Usage |= AdcUsageSetting.A_AdcEnabled;
                }
                else
                {
                    adcPortInfo.Usage &= ~AdcUsageSetting.A_AdcEnabled;
                }
                // On the safety card port, fail-on-error follows enable, in both the Usage flag
                // and the cell.
                if (adcPortInfo.PortNumber == this.SafetyCardPort)
                {
                    if (isChecked)
                    {
                        adcPortInfo.Usage |= AdcUsageSetting.B_AdcFailOnError;
                    }
                    else
                    {
                        adcPortInfo.Usage &= ~AdcUsageSetting.B_AdcFailOnError;
                    }
                    this.adcSettingsDataGrid[2, index].Value = isChecked;
                }
                this.adcSettingsDataGrid[1, index].Value = isChecked;
            }
            // Raised once for the whole batch, after every row is updated, rather than once per
            // cell.
            ThreadInvoker.InvokeEvent<global::System.EventArgs>(this.AdcSettingsChanged, this, global::System.EventArgs.Empty);
            this.m_handleCellValueChange = true;
        }

        /// <summary>
        /// Applies the header value to fail-on-error on every row, except port 0 and the safety
        /// card port, which stay unchanged.
        /// </summary>
        private void AdcFailOnErrorAll_CheckBoxClicked(object sender, DataGridViewCheckBoxHeaderCellEventArgs e)
        {
            this.m_handleCellValueChange = false;
            bool isChecked = e.Checked.Value;
            for (int index = 0; index < this.adcSettingsDataGrid.Rows.Count; ++index)
            {
                AdcPortInfo adcPortInfo = (AdcPortInfo)this.adcSettingsDataGrid.Rows[index].Tag;
                if (adcPortInfo.PortNumber != 0 && adcPortInfo.PortNumber != this.SafetyCardPort)
                {
                    if (isChecked)
                    {
                        adcPortInfo.Usage |= AdcUsageSetting.B_AdcFailOnError;
                    }
                    else
                    {
                        adcPortInfo.Usage &= ~AdcUsageSetting.B_AdcFailOnError;
                    }
                    this.adcSettingsDataGrid[2, index].Value = isChecked;
                }
            }
            ThreadInvoker.InvokeEvent<global::System.EventArgs>(this.AdcSettingsChanged, this, global::System.EventArgs.Empty);
            this.m_handleCellValueChange = true;
        }

        /// <summary>
        /// Counts the ports that exist offline and adds exactly that many rows;
        /// UpdateGuiForSettings then fills them in order. For example, 4 ports with 3 offline give
        /// 3 rows.
        /// </summary>
        public void Init(AdcInfo info)
        {
            this.m_adcInfo = info;
            int offlineCount = 0;
            // The dictionary is enumerated again in UpdateGuiForSettings, and the rows line up
            // with this loop only if both passes skip the same ports in the same order.
            foreach (AdcPortInfo adcPortInfo in this.m_adcInfo.PortInfo.Values)
            {
                if (adcPortInfo.ExistsOffline)
                    ++offlineCount;
            }
            if (offlineCount > 0)
                this.adcSettingsDataGrid.Rows.Add(offlineCount);
            this.UpdateGuiForSettings();
        }

        /// <summary>
        /// Copies each offline port's Usage into its row, with change handling muted, then
        /// refreshes both header check boxes from the data.
        /// </summary>
        public void UpdateGuiForSettings()
        {
            this.m_handleCellValueChange = false;
            int rowIndex = 0;
            foreach (KeyValuePair<int, AdcPortInfo> keyValuePair in this.m_adcInfo.PortInfo)
            {
                if (keyValuePair.Value.ExistsOffline)
                {
                    // The Tag is how every handler finds a row's port.
                    this.adcSettingsDataGrid.Rows[rowIndex].Tag = keyValuePair.Value;
                    int majorID;
                    int minorID;
                    int rev;
                    bool bDLLExists;
                    string dllName;
                    string otherInfo;
                    // Of the device info returned, only dllName is used, to build a label such as
                    // "3 - " followed by the DLL name for port 3.
                    this.m_adcInfo.OfflineDA.GetPortDeviceInfo(keyValuePair.Key, out majorID, out minorID, out rev, out bDLLExists, out dllName, out otherInfo);
                    this.adcSettingsDataGrid[this.portCol.Index, rowIndex].Value = string.Format("{0} - {1}", keyValuePair.Key, dllName);
                    this.adcSettingsDataGrid[this.enableAdcColumn.Index, rowIndex].Value = (keyValuePair.Value.Usage & AdcUsageSetting.A_AdcEnabled) != 0;
                    // The first row's fail-on-error cell is left without a value; CellPainting
                    // draws that cell as background only.
                    if (rowIndex != 0)
                    {
                        this.adcSettingsDataGrid[this.failOnErrorColumn.Index, rowIndex].Value = (keyValuePair.Value.Usage & AdcUsageSetting.B_AdcFailOnError) != 0;
                    }
                    if (keyValuePair.Key == this.SafetyCardPort)
                    {
                        // Locks the cell; its value changes only through the enable column, and
                        // CellPainting draws it as a disabled glyph.
                        this.adcSettingsDataGrid[this.failOnErrorColumn.Index, rowIndex].ReadOnly = true;
                    }
                    ++rowIndex;
                }
            }
            this.UpdateHeaderCheckBoxes(AdcUsageSetting.A_AdcEnabled);
            this.UpdateHeaderCheckBoxes(AdcUsageSetting.B_AdcFailOnError);
            // On a hard run the whole grid is locked, and CellPainting then draws every check box
            // as disabled.
            if (this.m_adcInfo.IsHardRun)
            {
                this.adcSettingsDataGrid.ReadOnly = true;
                this.adcSettingsDataGrid.Enabled = false;
            }
            this.m_handleCellValueChange = true;
        }

        private void adcSettingsDataGrid_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == -1)
                return;
            // Commits the check box edit on mouse up, so CellValueChanged fires at once instead of
            // when the cell loses focus. Clicks on the header row (-1) are skipped.
            this.adcSettingsDataGrid.EndEdit();
        }

        /// <summary>
        /// Writes one cell's new value into the tagged port's Usage, refreshes the matching header
        /// and raises AdcSettingsChanged.
        /// </summary>
        private void adcSettingsDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!this.m_handleCellValueChange || e.RowIndex < 0)
                return;
            AdcPortInfo tag = (AdcPortInfo)this.adcSettingsDataGrid.Rows[e.RowIndex].Tag;
            bool isChecked = (bool)this.adcSettingsDataGrid[e.ColumnIndex, e.RowIndex].Value;
            AdcUsageSetting usageTest;
            if (e.ColumnIndex == this.enableAdcColumn.Index)
            {
                if (isChecked)
                {
                    tag.Usage |= AdcUsageSetting.A_AdcEnabled;
                }
                else
                {
                    tag.Usage &= ~AdcUsageSetting.A_AdcEnabled;
                }
                usageTest = AdcUsageSetting.A_AdcEnabled;
                if (tag.PortNumber == this.SafetyCardPort)
                {
                    // The flag is still true here, so setting this cell runs this handler again
                    // for the fail-on-error column, which sets the B flag on the port.
                    this.adcSettingsDataGrid[this.failOnErrorColumn.Index, e.RowIndex].Value = isChecked;
                }
            }
            else
            {
                if (e.ColumnIndex != this.failOnErrorColumn.Index)
                    return;
                if (isChecked)
                {
                    tag.Usage |= AdcUsageSetting.B_AdcFailOnError;
                }
                else
                {
                    tag.Usage &= ~AdcUsageSetting.B_AdcFailOnError;
                }
                usageTest = AdcUsageSetting.B_AdcFailOnError;
            }
            this.UpdateHeaderCheckBoxes(usageTest);
            ThreadInvoker.InvokeEvent<global::System.EventArgs>(this.AdcSettingsChanged, this, global::System.EventArgs.Empty);
            // Clears the current cell so that a later click starts a new edit.
            this.adcSettingsDataGrid.CurrentCell = null;
        }

        /// <summary>
        /// Sets a header to checked, unchecked or indeterminate. When the ports are mixed, or none
        /// are counted, anySet equals anyUnset and the header gets null. For example, 2 of 3 ports
        /// enabled gives null, and 0 of 3 gives false.
        /// </summary>
        private void UpdateHeaderCheckBoxes(AdcUsageSetting usageTest)
        {
            int index = usageTest == AdcUsageSetting.A_AdcEnabled ? 1 : 2;
            bool anyUnset = false;
            bool anySet = false;
            foreach (AdcPortInfo adcPortInfo in this.m_adcInfo.PortInfo.Values)
            {
                // For fail-on-error, port 0 and the safety card port are left out of the count,
                // the same ports the bulk handler skips.
                if (usageTest != AdcUsageSetting.B_AdcFailOnError || adcPortInfo.PortNumber != 0 && adcPortInfo.PortNumber != this.SafetyCardPort)
                {
                    if ((adcPortInfo.Usage & usageTest) != 0)
                        anySet = true;
                    else
                        anyUnset = true;
                }
            }
            if (anySet == anyUnset)
                ((DatagridViewCheckBoxHeaderCell)this.adcSettingsDataGrid.Columns[index].HeaderCell).IsChecked = new bool?();
            else
                ((DatagridViewCheckBoxHeaderCell)this.adcSettingsDataGrid.Columns[index].HeaderCell).IsChecked = new bool?(anySet);
        }

        /// <summary>
        /// Takes over painting only for the first row's fail-on-error cell and for read-only check
        /// box cells; everything else paints normally.
        /// </summary>
        private void adcSettingsDataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 1 || e.RowIndex < 0)
                return;
            DataGridViewCell cell = this.adcSettingsDataGrid[e.ColumnIndex, e.RowIndex];
            if (e.ColumnIndex == 2 && e.RowIndex == 0)
            {
                e.PaintBackground(e.CellBounds, false);
                e.Handled = true;
            }
            else
            {
                if (!cell.ReadOnly && !cell.DataGridView.ReadOnly)
                    return;
                Size glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                System.Windows.Forms.VisualStyles.CheckBoxState state;
                // True and Checked map to a checked glyph and false and Unchecked to an unchecked
                // one; any other value, including an indeterminate state, is drawn as mixed.
                if (cell.Value.Equals(true) || cell.Value.Equals(CheckState.Checked))
                    state = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled;
                else if (cell.Value.Equals(false) || cell.Value.Equals(CheckState.Unchecked))
                    state = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;
                else
                    state = System.Windows.Forms.VisualStyles.CheckBoxState.MixedDisabled;
                e.PaintBackground(e.CellBounds, false);
                // Centres the glyph: a 60×22 cell with a 13×13 glyph puts it at X+23, from
                // (60-1-13)/2, and Y+4, from 9/2.
                CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.CellBounds.X + (e.CellBounds.Width - 1 - glyphSize.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - glyphSize.Height) / 2), state);
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The AddRange order fixes the port, enable and fail-on-error columns at indices 0, 1 and
        /// 2, which the hard-coded column numbers rely on. EditOnEnter lets a single click toggle a
        /// check box.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AdcConfigControl));
            this.adcSettingsDataGrid = new System.Windows.Forms.DataGridView();
            this.portCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.enableAdcColumn = new AdcAuditorWizard.AdcCheckColumn();
            this.failOnErrorColumn = new AdcAuditorWizard.AdcCheckColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.adcSettingsDataGrid)).BeginInit();
            this.SuspendLayout();
            this.adcSettingsDataGrid.AllowUserToAddRows = false;
            this.adcSettingsDataGrid.AllowUserToDeleteRows = false;
            this.adcSettingsDataGrid.AllowUserToResizeColumns = false;
            this.adcSettingsDataGrid.AllowUserToResizeRows = false;
            this.adcSettingsDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.adcSettingsDataGrid.BackgroundColor = System.Drawing.SystemColors.Control;
            this.adcSettingsDataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.adcSettingsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.adcSettingsDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.portCol,
            this.enableAdcColumn,
            this.failOnErrorColumn});
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.adcSettingsDataGrid.DefaultCellStyle = dataGridViewCellStyle;
            resources.ApplyResources(this.adcSettingsDataGrid, "adcSettingsDataGrid");
            this.adcSettingsDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.adcSettingsDataGrid.Name = "adcSettingsDataGrid";
            this.adcSettingsDataGrid.RowHeadersVisible = false;
            this.adcSettingsDataGrid.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.adcSettingsDataGrid_CellMouseUp);
            this.adcSettingsDataGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.adcSettingsDataGrid_CellPainting);
            this.adcSettingsDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.adcSettingsDataGrid_CellValueChanged);
            this.portCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.portCol, "portCol");
            this.portCol.Name = "portCol";
            this.portCol.ReadOnly = true;
            this.portCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.portCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.enableAdcColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.enableAdcColumn, "enableAdcColumn");
            this.enableAdcColumn.Name = "enableAdcColumn";
            this.enableAdcColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.failOnErrorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.failOnErrorColumn, "failOnErrorColumn");
            this.failOnErrorColumn.Name = "failOnErrorColumn";
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.adcSettingsDataGrid);
            this.Controls.Add(this.label1);
            this.Name = "AdcConfigControl";
            ((System.ComponentModel.ISupportInitialize)(this.adcSettingsDataGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
