using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.CommIo;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DsiParameterList
{
    /// <summary>
    /// The DSI parameter grid of DsiList: one row per parameter, its Tag the parameter item, the
    /// value columns refreshed from the parameter updates of the shown rows and written back when
    /// a cell edit ends; a double click opens the DSI parameter editor.
    /// </summary>
    public class DsiParameterDataGridView : BasicParameterDataGridView
    {
        private IList<IDsiParameterItem> m_displayParameters = new List<IDsiParameterItem>();

        /// <summary>Raised when ending an edit reported an error to the user.</summary>
        public event EventHandler<EventArgs> EndEditWithError;

        public IUDCHost UDCHost { get; set; }
        public IHsDsiCommIoClass CommIo { get; set; }
        public IDsiModbusMaster ModbusMaster { get; set; }
        public IDsiDriveModbus DriveModbus { get; set; }
        public IDsiDpiExtensions DsiDpiExtensions { get; set; }

        protected TimedUpdates m_parameterUpdates { get { return ParameterUpdates; } }
        protected TimedUpdates m_listUpdates { get { return ListUpdates; } }

        /// <summary>The parameters shown, one row each, in the order given.</summary>
        public IList<IDsiParameterItem> Parameters
        {
            get { return m_displayParameters; }
            set
            {
                m_displayParameters = value ?? new List<IDsiParameterItem>();
                Rows.Clear();
                RowForParam.Clear();
                foreach (IDsiParameterItem item in m_displayParameters)
                {
                    DataGridViewRow row = Rows[Rows.Add()];
                    row.Tag = item;
                    UpdateStaticFields(row, item);
                    UpdateRowForLastRead(row);
                    RowForParam[item.Number] = row;
                }
                SetupUpdates(FirstDisplayedScrollingRowIndex);
            }
        }

        /// <summary>Number, name, units and the limits of a row.</summary>
        protected void UpdateStaticFields(DataGridViewRow row, IDsiParameterItem item)
        {
            if (item.IsNull())
            {
                return;
            }
            row.Cells[NumberCol.Index].Value = item.Number;
            row.Cells[NameCol.Index].Value = item.Name;
            row.Cells[UnitsCol.Index].Value = item.Units;
            row.Cells[DefaultCol.Index].Value = TextOf(item.DefaultScaledData);
            row.Cells[MinCol.Index].Value = TextOf(item.MinimumScaledData);
            row.Cells[MaxCol.Index].Value = TextOf(item.MaximumScaledData);
        }

        /// <summary>The value columns of a row from the values last read.</summary>
        public virtual void UpdateRowForLastRead(DataGridViewRow dataGridViewRow)
        {
            IDsiParameterItem item = dataGridViewRow.Tag as IDsiParameterItem;
            if (item.IsNull())
            {
                return;
            }
            dataGridViewRow.Cells[ValueCol.Index].Value = TextOf(item.ScaledValue.LastRead);
            dataGridViewRow.Cells[IntValueCol.Index].Value = TextOf(item.InternalValue.LastRead);
        }

        /// <summary>Reads the values of the rows from start to the last one shown.</summary>
        protected override void SetupUpdates(int start)
        {
            if (ParameterUpdates.IsNull())
            {
                return;
            }
            start = Math.Max(0, start);
            int last = Math.Min(start + Math.Max(Rows.GetRowCount(DataGridViewElementStates.Displayed), 1), Rows.Count - 1);
            List<IReadableValue> reads = new List<IReadableValue>();
            for (int i = start; i <= last; i++)
            {
                IDsiParameterItem item = Rows[i].Tag as IDsiParameterItem;
                if (item.IsNotNull())
                {
                    reads.Add(item.ScaledValue);
                    reads.Add(item.InternalValue);
                }
            }
            ParameterUpdates.ReadUpdates.ResetCollectionTo(reads);
        }

        /// <summary>The parameter whose value an update brings.</summary>
        protected virtual IDsiParameterItem GetItemForInfo(TimedUpdateInfo info)
        {
            IDsiParameterValue<DsiScaledValue> scaled = info.DataSource as IDsiParameterValue<DsiScaledValue>;
            if (scaled.IsNotNull())
            {
                return scaled.ParameterItem;
            }
            IDsiParameterValue<DsiInternalValue> internalValue = info.DataSource as IDsiParameterValue<DsiInternalValue>;
            return internalValue.IsNotNull() ? internalValue.ParameterItem : null;
        }

        protected override void UpdateForParamRead(TimedUpdateEventArgs e)
        {
            foreach (TimedUpdateInfo info in e.CurrentUpdates)
            {
                IDsiParameterItem item = GetItemForInfo(info);
                DataGridViewRow row;
                if (item.IsNull() || !info.UpdateSuccessful || !RowForParam.TryGetValue(item.Number, out row))
                {
                    continue;
                }
                // A row being edited keeps the user's text.
                if (IsCurrentCellInEditMode && CurrentCell.RowIndex == row.Index)
                {
                    continue;
                }
                object before = row.Cells[ValueCol.Index].Value;
                UpdateRowForLastRead(row);
                if (!Equals(before, row.Cells[ValueCol.Index].Value))
                {
                    SetRowUpdated((BasicDgvRowHeaderCell)row.HeaderCell);
                }
            }
        }

        /// <summary>
        /// A double click opens the DSI parameter editor on the row's parameter.
        /// </summary>
        protected override void LoadParameterEditor(DataGridViewCellEventArgs e)
        {
            IDsiParameterItem item = e.RowIndex >= 0 ? Rows[e.RowIndex].Tag as IDsiParameterItem : null;
            if (item.IsNull())
            {
                return;
            }
            using (var editor = new BRIROTO.GUI.ParameterEditor.DsiParameterEditor.DsiParameterEditor(item, string.Empty, UDCHost))
            {
                editor.ShowDialog(this);
            }
            UpdateRowForLastRead(Rows[e.RowIndex]);
        }

        /// <summary>
        /// Parses the edited text with the parameter's own rules and writes it to the device; a
        /// value that fails is refused with the reason and the edit stays open.
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            base.OnCellValidating(e);
            if (e.Cancel || !IsCurrentCellDirty || e.ColumnIndex != ValueCol.Index)
            {
                return;
            }
            IDsiParameterItem item = (IDsiParameterItem)Rows[e.RowIndex].Tag;
            ResultInfo result = WriteScaled(item, (string)e.FormattedValue);
            if (!result.IsSuccess)
            {
                e.Cancel = true;
                new ResultInfoForm(result).ShowDialog(TopLevelControl);
                EndEditWithError.InvokeEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Parses a scaled value, checks it against the parameter's limits and writes it.
        /// </summary>
        private static ResultInfo WriteScaled(IDsiParameterItem item, string text)
        {
            KindredData<DsiScaledValue> data;
            ResultInfo result = item.ScaledValue.TryParse(text, out data);
            if (result.IsSuccess)
            {
                ValidateResultInfo range = item.IsValueInRange(data.Value_Data);
                result = range.IsSuccess ? item.ScaledValue.SynchronousWrite(data.Value_Data, MessagePriority.High).ResultInfo : range;
            }
            return result;
        }

        private static string TextOf(KindredData data)
        {
            return data.IsNull() ? string.Empty : data.Value_String;
        }
    }
}
