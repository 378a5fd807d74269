/*
 * Shows a device's DPI parameters in an editable grid, with a filter, a check for values that
 * differ from their defaults, and optional groups built from the device's file groups. Initialize
 * creates the grid, fills the group tree, restores saved column widths and selects the starting
 * group, so grid-based members need it to have run first. Refreshes come from two places: write
 * mask changes on ImagePortLocked, queued through the invoker captured at construction, and access
 * level changes. Column widths go to Settings whenever they change, and IsOkToClose commits a
 * pending cell edit and reports whether it failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.ParameterList.DpiParameterList.Properties;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

using System.Globalization;
using System.Drawing;

namespace BRIROTO.GUI.ParameterList.DpiParameterList
{
    public class DpiList : ParameterList
    {
        /// <summary>
        /// Bit 40 (1 shifted left 40 places) of the device's constant support options; Initialize
        /// tests it to decide whether the grid supports links.
        /// </summary>
        private const ulong LinkingSupportBit = 1UL << 40;

        private IDpiBasicParameters m_parameters;
        /// <summary>
        /// Captured on the thread that constructs the control, so write mask events raised
        /// elsewhere are queued back onto that thread.
        /// </summary>
        private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;
        protected DpiParameterDataGridView m_parametersDataGridView;
        /// <summary>
        /// A snapshot taken in Initialize; it backs FullList and the all-parameters group, and
        /// parameters added to the device later do not appear in it.
        /// </summary>
        private List<IDpiBasicParameterItem> m_allParameters;
        private bool m_isDiagnostic;
        private bool m_isVirtual;

        public DpiList()
        {
            this.InitializeComponent();

            // The refresh is queued with BeginThreadInvoke instead of being run directly inside
            // the event handler.
            ImagePortLocked.WriteMaskChanged += (o, e) =>
            {
                m_mainInvoker.BeginThreadInvoke(new Action(this.RefreshList));
            };
        }

        public void Initialize(IDpiBasicParameters parameters)
        {
            m_parameters = parameters;
            // Diagnostic parameter sets skip both group building and the link support check below.
            m_isDiagnostic = parameters is IDpiDiagnosticClass;
            m_isVirtual = parameters.IsVirtualDevice;
            // Copies only the references into a new list, so reordering or adding to this list
            // leaves the device's dictionary unchanged.
            m_allParameters = new List<IDpiBasicParameterItem>(parameters.Parameters.Values);
            // Stays null unless file groups are added; when null, the end of Initialize calls
            // ResetCompareButton instead of SelectGroup.
            MelvizaParameterListGroupInfo selectedGroup = null;
            m_parametersDataGridView = new DpiParameterDataGridView(this);
            m_parametersDataGridView.UDCHost = this.UDCHost;
            this.panelDataGridViewHost.Controls.Add(this.m_parametersDataGridView);
            m_parametersDataGridView.Dock = DockStyle.Fill;
            this.m_parametersDataGridView.ColumnWidthChanged += ParametersDataGridView_ColumnWidthChanged;
            if (!m_isDiagnostic)
            {
                IDpiFileGroupClass fileGroups;
                // Groups are built only when the owner carries file group data with at least one
                // file; otherwise the list has no groups.
                if (parameters.Owner.Data_TryGetValue<IDpiFileGroupClass>(out fileGroups) && fileGroups.Files.Count > 0)
                {
                    // The all-parameters group is added first and is the group selected at the end
                    // of Initialize.
                    selectedGroup = this.AddGroup(Resources.AllParameters, m_allParameters, null);
                    foreach (IDpiFileInstance fileGroup in fileGroups.Files.Values)
                    {
                        // Each file is a parent node with no parameter list of its own; its
                        // subgroups are added as children that hold the parameters.
                        MelvizaParameterListGroupInfo parentGroup = this.AddGroup(fileGroup.Name, null, null);
                        foreach (IDpiGroupInstance subGroup in fileGroup.Groups.Values)
                        {
                            // Elements.Count only sets the starting capacity; the entries come
                            // from GroupParamters.
                            List<IDpiBasicParameterItem> subParameters = new List<IDpiBasicParameterItem>(subGroup.Elements.Count);
                            foreach (IDpiParameterInstance parameter in subGroup.GroupParamters)
                            {
                                subParameters.Add(parameter);
                            }
                            this.AddGroup(subGroup.Name, subParameters, parentGroup);
                        }
                    }
                }

                this.m_parametersDataGridView.SupportsLinks = this.m_parameters.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64((DpiProductSupportOptions)LinkingSupportBit);
            }

            // A saved width of zero or less counts as not stored and leaves the grid's default.
            // The grid must have at least nine columns. Because the width handler is already
            // attached, each assignment also writes the same value back to Settings.
            if (Settings.Default.DeviceColumn0Width > 0)
            {
                this.m_parametersDataGridView.Columns[0].Width = Settings.Default.DeviceColumn0Width;
            }
            if (Settings.Default.DeviceColumn1Width > 0)
            {
                this.m_parametersDataGridView.Columns[1].Width = Settings.Default.DeviceColumn1Width;
            }
            if (Settings.Default.DeviceColumn2Width > 0)
            {
                this.m_parametersDataGridView.Columns[2].Width = Settings.Default.DeviceColumn2Width;
            }
            if (Settings.Default.DeviceColumn3Width > 0)
            {
                this.m_parametersDataGridView.Columns[3].Width = Settings.Default.DeviceColumn3Width;
            }
            if (Settings.Default.DeviceColumn4Width > 0)
            {
                this.m_parametersDataGridView.Columns[4].Width = Settings.Default.DeviceColumn4Width;
            }
            if (Settings.Default.DeviceColumn5Width > 0)
            {
                this.m_parametersDataGridView.Columns[5].Width = Settings.Default.DeviceColumn5Width;
            }
            if (Settings.Default.DeviceColumn6Width > 0)
            {
                this.m_parametersDataGridView.Columns[6].Width = Settings.Default.DeviceColumn6Width;
            }
            if (Settings.Default.DeviceColumn7Width > 0)
            {
                this.m_parametersDataGridView.Columns[7].Width = Settings.Default.DeviceColumn7Width;
            }
            if (Settings.Default.DeviceColumn8Width > 0)
            {
                this.m_parametersDataGridView.Columns[8].Width = Settings.Default.DeviceColumn8Width;
            }

            if (selectedGroup.IsNotNull())
            {
                this.SelectGroup(selectedGroup);
            }
            else
            {
                this.ResetCompareButton();
            }

            // Ties the lock control to the device's root node.
            this.ImagePortLocked.DeviceRootNode = m_parameters.Node;
        }

        /// <summary>
        /// This is the image used when the parameter list reports that progress is occurring.
        /// </summary>
        protected override Image ProgressImage
        {
            get { return this.m_parameters.DeviceInfo.Image; }
        }

        /// <summary>
        /// The complete, unfiltered list that the base class passes to filtering and comparing.
        /// </summary>
        protected override IList FullList
        {
            get { return this.m_allParameters; }
        }

        /// <summary>
        /// Needed for the hard copy printing
        /// </summary>
        public string PrintHeader { get; set; }

        /// <summary>
        /// Needed for the hard copy printing, yep the whole table!
        /// </summary> 
        public DataGridView PrintTable
        {
            get { return m_parametersDataGridView; }
        }

        /// <summary>
        /// Allows the access level to be passed from the TabPage to the Device list.
        /// </summary>
        internal bool SupportsAccessLevel { get; set; }
        internal int AccessLevel { get; set; }

        /// <summary>
        /// Need to kick off an update when the access level changes.
        /// </summary>
        /// <param name="accessLevel">  The new access level. </param>
        public void UpdateForAccessLevelChange(int accessLevel)
        {
            // Once set here, SupportsAccessLevel is never cleared by this class.
            SupportsAccessLevel = true;
            AccessLevel = accessLevel;
            RefreshList();
        }

        /// <summary>
        /// Keeps parameters whose last-read internal value data is not equal to the last-read
        /// default data. The result carries the current UTC time as its timestamp.
        /// </summary>
        protected override ResponseMessage<IList> GetNonDefaults(IList toCompare)
        {
            List<IDpiBasicParameterItem> nonDefaults = new List<IDpiBasicParameterItem>();

            foreach (IDpiBasicParameterItem param in toCompare)
            {
                if (param.InternalValue.LastRead.Value_Data != param.DefaultInternalData.LastRead.Value_Data)
                    nonDefaults.Add(param);
            }

            return new ResponseMessage<IList>(nonDefaults, DateTime.UtcNow);
        }

        /// <summary>
        /// Matches against the text box's current text, not the filter argument. Name and units are
        /// compared after both sides are uppercased in the current culture, so the match ignores
        /// case. The number is matched as a decimal string, so the filter "12" matches parameters
        /// 12, 112 and 120. The data must be a list of IDpiBasicParameterItem or the cast throws.
        /// </summary>
        protected override IList FilterList(IList data, string filter)
        {
            var args = (IList<IDpiBasicParameterItem>)data;
            return args.Where(param =>
            {
                bool value = param.Name.OfflineValue.Value_Data.ToUpper(CultureInfo.CurrentCulture).Contains(FilterValueTextBox.Text.ToUpper(CultureInfo.CurrentCulture));
                value |= param.Units.LastRead.Value_Data.ToUpper(CultureInfo.CurrentCulture).Contains(FilterValueTextBox.Text.ToUpper(CultureInfo.CurrentCulture));
                // Uppercasing the filter does not change digits, so a filter that contains letters
                // can only match through the name or the units.
                value |= param.Number.ToString(CultureInfo.CurrentCulture).Contains(FilterValueTextBox.Text.ToUpper(CultureInfo.CurrentCulture));
                return value;
            }).ToList<IDpiBasicParameterItem>();
        }

        /// <summary>
        /// Replaces the displayed parameters while keeping the selected parameter and its distance
        /// from the top of the view. Example: if the selected row is 25 and the first visible row
        /// is 20, the offset is 5; if that parameter lands on row 12 of the new list, the view
        /// scrolls to row 7.
        /// </summary>
        protected override void RefreshList(IList items)
        {
            var displays = (IList<IDpiBasicParameterItem>)items;
            if (displays.Count() > 0)
            {
                if (m_parametersDataGridView.SelectedRows.Count > 0)
                {
                    // Column 0 holds the parameter number boxed as a ushort, so the unboxing cast
                    // needs exactly that type.
                    ushort selectedId = (ushort)m_parametersDataGridView.SelectedRows[0].Cells[0].Value;
                    int selectedIndexInView = m_parametersDataGridView.SelectedRows[0].Index - m_parametersDataGridView.FirstDisplayedScrollingRowIndex;
                    m_parametersDataGridView.DisplayParameters = displays;
                    int index = -1;
                    foreach (DataGridViewRow row in m_parametersDataGridView.Rows)
                    {
                        if ((ushort)row.Cells[0].Value == selectedId)
                        {
                            index = row.Index;
                            break;
                        }
                    }
                    // If the parameter is no longer in the list, the grid keeps whatever selection
                    // it has after the rebind.
                    if (index >= 0)
                    {
                        m_parametersDataGridView.ClearSelection();
                        m_parametersDataGridView.Rows[index].Selected = true;
                    }
                    // The bounds check keeps the target first visible row inside the current row
                    // count.
                    if (index - selectedIndexInView >= 0 && index - selectedIndexInView < m_parametersDataGridView.Rows.Count)
                    {
                        m_parametersDataGridView.FirstDisplayedScrollingRowIndex = index - selectedIndexInView;
                    }
                }
                else
                {
                    m_parametersDataGridView.DisplayParameters = displays;
                }
            }
            else
            {
                m_parametersDataGridView.DisplayParameters = displays;
            }
        }
        protected override void MoveFocusToGrid()
        {
            // Focuses the grid and selects the first cell of the selected row, so keyboard input
            // starts on that row.
            m_parametersDataGridView.Focus();
            
            if (m_parametersDataGridView.SelectedRows.Count > 0)
            {
                m_parametersDataGridView.SelectedRows[0].Cells[0].Selected = true;
            }
        }

        /// <summary>
        /// Saves the width of columns 0 to 8 under matching Settings entries and ignores any other
        /// column. Nothing here calls Save.
        /// </summary>
        private void ParametersDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            switch (e.Column.Index)
            {
                case 0:
                    Settings.Default.DeviceColumn0Width = m_parametersDataGridView.Columns[0].Width;
                    break;
                case 1:
                    Settings.Default.DeviceColumn1Width = m_parametersDataGridView.Columns[1].Width;
                    break;
                case 2:
                    Settings.Default.DeviceColumn2Width = m_parametersDataGridView.Columns[2].Width;
                    break;
                case 3:
                    Settings.Default.DeviceColumn3Width = m_parametersDataGridView.Columns[3].Width;
                    break;
                case 4:
                    Settings.Default.DeviceColumn4Width = m_parametersDataGridView.Columns[4].Width;
                    break;
                case 5:
                    Settings.Default.DeviceColumn5Width = m_parametersDataGridView.Columns[5].Width;
                    break;
                case 6:
                    Settings.Default.DeviceColumn6Width = m_parametersDataGridView.Columns[6].Width;
                    break;
                case 7:
                    Settings.Default.DeviceColumn7Width = m_parametersDataGridView.Columns[7].Width;
                    break;
                case 8:
                    Settings.Default.DeviceColumn8Width = m_parametersDataGridView.Columns[8].Width;
                    break;
            }
        }

        /// <summary>
        /// Used in a using block. It records whether EndEditWithError was raised during that block,
        /// and Dispose unsubscribes so the grid stops calling it afterwards.
        /// </summary>
        class EndChecking : IDisposable
        {
            public bool ShowedError { get; private set; }
            private DpiParameterDataGridView m_grid;
            public EndChecking(DpiParameterDataGridView grid)
            {
                m_grid = grid;
                m_grid.EndEditWithError += grid_EndEditWithError;
            }

            void grid_EndEditWithError(object sender, EventArgs e)
            {
                this.ShowedError = true;
            }

            public void Dispose()
            {
                m_grid.EndEditWithError -= grid_EndEditWithError;
            }
        }

        /// <summary>
        /// Returns true at once when no cell edit is pending. Otherwise it commits the edit and
        /// returns false only if the commit raised EndEditWithError.
        /// </summary>
        public bool IsOkToClose()
        {
            if (this.m_parametersDataGridView.IsCurrentCellDirty)
            {
                // The listener must be attached before EndEdit, because the error event fires
                // during that call.
                using (EndChecking ec = new EndChecking(this.m_parametersDataGridView))
                {
                    this.m_parametersDataGridView.EndEdit();
                    if (ec.ShowedError)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #region Component Designer generated code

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
            // InitializeComponent never assigns components, so this branch is skipped and only the
            // base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DpiList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "DpiList";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
