using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DpiParameterList
{
    /// <summary>
    /// The DPI parameter grid of DpiList: one row per parameter, its Tag the parameter item, the
    /// value column refreshed from the parameter updates and written back when a cell edit ends.
    /// </summary>
    public class DpiParameterDataGridView : BasicParameterDataGridView
    {
        private readonly DpiList m_owner;
        private readonly DataGridViewTextBoxColumn LinkCol;
        private IList<IDpiBasicParameterItem> m_displayParameters = new List<IDpiBasicParameterItem>();

        /// <summary>Raised when ending an edit reported an error to the user.</summary>
        public event EventHandler<EventArgs> EndEditWithError;

        public IUDCHost UDCHost { get; set; }

        /// <summary>Shows the link column, for devices that support links.</summary>
        public bool SupportsLinks
        {
            get { return LinkCol.Visible; }
            set { LinkCol.Visible = value; }
        }

        public DpiParameterDataGridView(DpiList owner)
        {
            m_owner = owner;
            // Hidden until SupportsLinks is set. The column is read-only and cannot be sorted.
            LinkCol = new DataGridViewTextBoxColumn { Name = "LinkCol", HeaderText = "Link", ReadOnly = true, Visible = false, SortMode = DataGridViewColumnSortMode.NotSortable };
            Columns.Add(LinkCol);
        }

        /// <summary>The parameters shown, one row each, in the order given.</summary>
        public IList<IDpiBasicParameterItem> DisplayParameters
        {
            get { return m_displayParameters; }
            set
            {
                m_displayParameters = value;
                // Rows, the number-to-row map and the read list are rebuilt together, so updates
                // never reach rows of the previous list.
                Rows.Clear();
                RowForParam.Clear();
                // With no ParameterUpdates the grid is still filled, but the values stay at their
                // LastRead text.
                if (ParameterUpdates.IsNotNull())
                {
                    ParameterUpdates.ReadUpdates.Clear();
                }
                foreach (IDpiBasicParameterItem item in value)
                {
                    DataGridViewRow row = Rows[Rows.Add()];
                    row.Tag = item;
                    row.Cells[NumberCol.Index].Value = item.Number;
                    // The name comes from the offline value and the other columns from the last
                    // read. A null value shows as empty text.
                    row.Cells[NameCol.Index].Value = TextOf(item.Name.OfflineValue);
                    row.Cells[UnitsCol.Index].Value = TextOf(item.Units.LastRead);
                    row.Cells[ValueCol.Index].Value = TextOf(item.ScaledValue.LastRead);
                    row.Cells[IntValueCol.Index].Value = TextOf(item.InternalValue.LastRead);
                    row.Cells[DefaultCol.Index].Value = TextOf(item.DefaultScaledData.LastRead);
                    row.Cells[MinCol.Index].Value = TextOf(item.MinimumScaledData.LastRead);
                    row.Cells[MaxCol.Index].Value = TextOf(item.MaximumScaledData.LastRead);
                    // Rows are keyed by parameter number, so a duplicate number maps to the row
                    // added last.
                    RowForParam[item.Number] = row;
                    if (ParameterUpdates.IsNotNull())
                    {
                        // Only the scaled and internal values are read again. Units, default, min
                        // and max keep the text shown here.
                        ParameterUpdates.ReadUpdates.Add(item.ScaledValue);
                        ParameterUpdates.ReadUpdates.Add(item.InternalValue);
                    }
                }
            }
        }

        /// <summary>
        /// A double click opens the DPI parameter editor on the row's parameter.
        /// </summary>
        protected override void LoadParameterEditor(DataGridViewCellEventArgs e)
        {
            // The header row (index -1) and rows whose Tag is not a parameter open nothing.
            IDpiBasicParameterItem item = e.RowIndex >= 0 ? Rows[e.RowIndex].Tag as IDpiBasicParameterItem : null;
            if (item == null)
            {
                return;
            }
            BRIROTO.StdDrive.DPI.DeviceInfo.IDpiDeviceInfoClass deviceInfo;
            // Without device info the editor gets an empty help path.
            string deviceHelp = item.Owner.Owner.Data_TryGetValue(out deviceInfo) ? deviceInfo.DeviceHelpPath : string.Empty;
            using (var editor = new BRIROTO.GUI.ParameterEditor.DpiParameterEditor.DpiParameterEditorForm(item, deviceHelp, UDCHost))
            {
                editor.ShowDialog(this);
            }
        }

        private static string TextOf(KindredData data)
        {
            return data.IsNull() ? string.Empty : data.Value_String;
        }

        protected override void UpdateForParamRead(TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo info in e.CurrentUpdates)
            {
                IDpiBasicParameterValue source = info.DataSource as IDpiBasicParameterValue;
                DataGridViewRow row;
                // Failed reads and values whose parameter has no row are skipped, so the cell
                // keeps its last good text.
                if (source.IsNull() || !info.UpdateSuccessful || !RowForParam.TryGetValue(source.Owner.Number, out row))
                {
                    continue;
                }
                // The internal value object goes to IntValueCol; any other value of the parameter
                // goes to ValueCol.
                int column = ReferenceEquals(source, source.Owner.InternalValue) ? IntValueCol.Index : ValueCol.Index;
                // A cell being edited keeps the user's text.
                if (IsCurrentCellInEditMode && CurrentCell.RowIndex == row.Index && CurrentCell.ColumnIndex == column)
                {
                    continue;
                }
                string text = TextOf(info.Data);
                // Only changed text marks the row header, so repeated equal reads do not flag the
                // row.
                if (!Equals(row.Cells[column].Value, text))
                {
                    row.Cells[column].Value = text;
                    SetRowUpdated((BasicDgvRowHeaderCell)row.HeaderCell);
                }
            }
        }

        /// <summary>
        /// Parses the edited text with the parameter's own rules and writes it to the device; a
        /// value that fails is refused with the reason and the edit stays open.
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            base.OnCellValidating(e);
            // Only a dirty value or internal-value cell is written. Other cells, and edits the
            // base already cancelled, pass through.
            if (e.Cancel || !IsCurrentCellDirty || (e.ColumnIndex != ValueCol.Index && e.ColumnIndex != IntValueCol.Index))
            {
                return;
            }
            IDpiBasicParameterItem item = (IDpiBasicParameterItem)Rows[e.RowIndex].Tag;
            IDpiBasicParameterValue value = e.ColumnIndex == ValueCol.Index ? item.ScaledValue : item.InternalValue;
            KindredData<DpiParameterData> data;
            ResultInfo result = value.TryParse((string)e.FormattedValue, out data);
            if (result.IsSuccess)
            {
                // The write is synchronous and high priority, so validation waits for the device's
                // answer before the edit can end.
                result = value.SynchronousWrite(data.Value_Data, MessagePriority.High).ResultInfo;
            }
            if (!result.IsSuccess)
            {
                // Cancelling keeps the cell in edit mode with the refused text. EndEditWithError
                // is raised after the result dialog closes.
                e.Cancel = true;
                new ResultInfoForm(result).ShowDialog(TopLevelControl);
                EndEditWithError.InvokeEvent(this, EventArgs.Empty);
            }
        }
    }
}
