/*
 * Shows a list of drive alarms as a grid with one row per alarm, and subscribes only the rows near
 * the visible area to two timed update sources. Assigning Alarms copies the sequence and rebuilds
 * the rows. Creating the control, scrolling, resizing and becoming visible each point the
 * subscriptions at the rows on screen through SetupUpdates. Update callbacks are posted through
 * the invoker captured in the constructor. A periodic read flashes a star in the row header, while
 * a value change refills the code, text and timestamp cells. A 100 ms timer fades the stars, and
 * cells of alarms never read are painted with a hatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.Alarms;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.GUI.InfoControls.DpiInfoControls;

using ElnoVan;
using Timer = System.Windows.Forms.Timer;

namespace BRIROTO.GUI.Faults.DpiFaults
{
    public partial class DpiAlarmDataGridView : DataGridView
    {
        public DpiAlarmDataGridView()
        {
            AutoGenerateColumns = false;
            InitializeComponent();
            DoubleBuffered = true;
            // Captures the invoker of the constructing thread; UpdateAlarm and UpdateList later
            // post all grid work through it.
            m_mainInvoker = ThreadInvoker.Current;
            

            // In design mode this returns before the timer, brush and update sources are created,
            // so nothing is subscribed or started.
            if (DesignMode)
            {
                InitializeComponent();
                return;
            }
            m_rowHeaderUpdateTimer = new Timer();
            // 1000 / 10 gives a 100 ms tick, so a header value of 10 set by SetRowUpdated fades to
            // 0 in ten ticks, about one second.
            m_rowHeaderUpdateTimer.Interval = 1000 / 10;
            m_rowHeaderUpdateTimer.Tick += RowHeaderUpdate;
            m_headerFormat.Alignment = StringAlignment.Far;
            m_headerFormat.LineAlignment = StringAlignment.Center;
            m_headerFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            // The hatch takes ForeColor as it is at construction; later ForeColor changes do not
            // recolor it.
            m_hatchBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal, ForeColor, Color.Transparent);

            // Read source with a 500 ms interval, reporting changes per object; each of its
            // updates runs UpdateAlarm.
            m_alarmUpdates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, 500),
                BRIROTO.BasicObjects.MessagePriority.Normal,
                BRIROTO.DataModel.DataInvalidation.All,
                BRIROTO.DataModel.CallbackData.SpecificObjectChanges,
                BRIROTO.DataModel.CallbackFrequency.AllChanges);
            m_alarmUpdates.Update += UpdateAlarm;
            m_alarmUpdates.StartUpdates();

            // Second source, built with a -1 ms interval and NewValue callback data; each of its
            // updates runs UpdateList.
            m_listUpdates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, -1),
                BRIROTO.BasicObjects.MessagePriority.Normal,
                BRIROTO.DataModel.DataInvalidation.All,
                BRIROTO.DataModel.CallbackData.NewValue,
                BRIROTO.DataModel.CallbackFrequency.AllChanges);
            m_listUpdates.Update += UpdateList;
            m_listUpdates.StartUpdates();

            // Saved widths for the code and description columns are applied only when positive, so
            // a zero or negative setting keeps the designer width.
            if (BRIROTO.GUI.Faults.DpiFaults.Properties.Settings.Default.AlarmColCodeWidth > 0)
            {
                Columns[1].Width = BRIROTO.GUI.Faults.DpiFaults.Properties.Settings.Default.AlarmColCodeWidth;
            }
            if (BRIROTO.GUI.Faults.DpiFaults.Properties.Settings.Default.AlarmColDescWidth > 0)
            {
                Columns[2].Width = BRIROTO.GUI.Faults.DpiFaults.Properties.Settings.Default.AlarmColDescWidth;
            }
        }

        
        #region properties etc

        /// <summary>
        /// Hidden from the designer so the columns, which InitializeComponent already adds, are not
        /// serialized a second time.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataGridViewColumnCollection Columns { get { return base.Columns; } }
        public IBaseUserControl.IBaseUserControl Owner { get; internal set; }

        TimedUpdates AlarmUpdates { get { return m_alarmUpdates; } } TimedUpdates m_alarmUpdates;
        TimedUpdates ListUpdates { get { return m_listUpdates; } } TimedUpdates m_listUpdates;
        
        /// <summary>
        /// m_alarms is the working copy that rows are built from, and m_enumAlarms keeps the
        /// sequence exactly as assigned.
        /// </summary>
        List<IDpiAlarm> m_alarms = new List<IDpiAlarm>();
        IEnumerable<IDpiAlarm> m_enumAlarms;
        internal Font m_headerFont;
        Timer m_rowHeaderUpdateTimer;
        internal StringFormat m_headerFormat = new StringFormat(StringFormat.GenericDefault);
        /// <summary>
        /// Maps an alarm's Instance to its row, so update handlers can find the row from the data
        /// they receive.
        /// </summary>
        internal Dictionary<ushort, DataGridViewRow> RowForAlarm { get { return m_rowForAlarm; } }
        Brush m_hatchBrush;

        [DefaultValue(null)]
        public IEnumerable<IDpiAlarm> Alarms 
        {
            get { return m_enumAlarms; }
            set
            {
                // The header fade timer is stopped while the copy is replaced and restarted
                // afterwards, even when null was assigned.
                lock (this)
                {
                    m_enumAlarms = value;
                    m_alarms.Clear();
                    m_rowHeaderUpdateTimer.Stop();
                    if (!ReferenceEquals(m_enumAlarms, null))
                    {
                        m_alarms.AddRange(m_enumAlarms);
                    }
                    m_rowHeaderUpdateTimer.Start();
                }
                // Rows are rebuilt outside the lock.
                RefreshList();
            }
        }

        /// <summary>
        /// Clears all rows and the instance map, adds one row per alarm with the alarm in Tag and
        /// its Instance in the number column, and then subscribes the displayed rows.
        /// </summary>
        void RefreshList()
        {
            Rows.Clear();
            m_rowForAlarm.Clear();
            if (ReferenceEquals(m_alarms, null))
            {
                return;
            }
            foreach (IDpiAlarm alarm in m_alarms)
            {
                DataGridViewRow row = Rows[Rows.Add()];
                row.Tag = alarm;
                row.Cells[0].Value = alarm.Instance.ToString();
                // If two alarms share an Instance, the later row overwrites the map entry, so
                // updates reach only that row.
                m_rowForAlarm[alarm.Instance] = row;
                // Each row gets its own header cell starting at value 0, which draws a fully
                // transparent star.
                row.HeaderCell = new BasicDgvRowHeaderCell(this);
            }
            SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
        }

        Dictionary<ushort, DataGridViewRow> m_rowForAlarm = new Dictionary<ushort, DataGridViewRow>();

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // The bold header font is rebuilt from the new font and the previous one is
                // disposed.
                base.Font = value;
                if (!ReferenceEquals(m_headerFont, null))
                {
                    m_headerFont.Dispose();
                }
                m_headerFont = new Font(this.Font, FontStyle.Bold);
            }
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            // Only the code (1) and description (2) column widths are stored; the constructor
            // reads the same settings back.
            switch (e.Column.Index)
            {
                case 1:
                    BRIROTO.GUI.Faults.DpiFaults.Properties.Settings.Default.AlarmColCodeWidth = Columns[1].Width;
                    break;
                case 2:
                    BRIROTO.GUI.Faults.DpiFaults.Properties.Settings.Default.AlarmColDescWidth = Columns[2].Width;
                    break;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // The first subscription happens here as well as on scroll, resize and visibility
            // changes, and the bold header font used by the star painter is created.
            SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
            if (!ReferenceEquals(m_headerFont, null))
            {
                m_headerFont.Dispose();
            }
            m_headerFont = new Font(Font, FontStyle.Bold);
        }

        protected override void OnScroll(ScrollEventArgs e)
        {
            base.OnScroll(e);
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                // The scroll position is passed as the first row index to subscribe from.
                SetupUpdates(e.NewValue);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                SetupUpdates(Rows.GetFirstRow(DataGridViewElementStates.Displayed));
            }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // The current cell gets an inset border and its normal colors, so focus shows as a
            // border rather than a selection fill.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && ReferenceEquals(CurrentCell, this[e.ColumnIndex, e.RowIndex]))
            {
                e.AdvancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.Inset;
                e.CellStyle.SelectionBackColor = e.CellStyle.BackColor;
                e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor;
            }
            base.OnCellPainting(e);
            // Column header cells (row index below 0) and the number column are never hatched.
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == this.columnAlarmNumber.Index)
            {
                return;
            }
            // Cells of an alarm not yet read get their normal paint followed by the hatch, and
            // Handled stops the base from painting over it.
            if (IsUpdated(Rows[e.RowIndex].Tag))
            {
                return;
            }
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
            e.Graphics.FillRectangle(m_hatchBrush, e.CellBounds);
            e.Handled = true;
        }
        #endregion

        #region statemachine interaction
        /// <summary>
        /// Stops and starts both sources together, for example while the grid should not react to
        /// drive traffic.
        /// </summary>
        public void PauseUpdates()
        {
            ListUpdates.StopUpdates();
            AlarmUpdates.StopUpdates();
        }

        public void ResumeUpdates()
        {
            ListUpdates.StartUpdates();
            AlarmUpdates.StartUpdates();
        }
        #endregion

        #region method details
        /// <summary>
        /// Example: start 5, 10 displayed rows and 30 rows gives end 15, so rows 5 to 15 are
        /// subscribed. On an empty grid end is clamped to -1, the loop is skipped and both sources
        /// are reset to empty collections.
        /// </summary>
        private void SetupUpdates(int start)
        {
            int end = start + Rows.GetRowCount(DataGridViewElementStates.Displayed);
            start = Math.Max(start, 0);
            end = Math.Min(end, Rows.Count - 1);
            List<IReadableValue> listAlarmValues = new List<IReadableValue>();
            for (int i = start; i <= end; i++)
            {
                // Every row in range must carry an IDpiAlarm in Tag, as RefreshList sets it.
                listAlarmValues.Add((Rows[i].Tag as IDpiAlarm).FullAllInfo);
            }
            // Both sources get the same values: one reports reads, the other reports value
            // changes.
            AlarmUpdates.ReadUpdates.ResetCollectionTo(listAlarmValues);
            ListUpdates.ListenUpdates.ResetCollectionTo(listAlarmValues.Cast<IChangingValue>());
        }

        ThreadInvoker m_mainInvoker;
        private void UpdateAlarm(object sender, TimedUpdateEventArgs e)
        {
            // The handler only posts the work and returns; UpdateForAlarmRead runs later through
            // the invoker.
            m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateForAlarmRead), e);
        }

        private void UpdateList(object sender, TimedUpdateEventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateForListValueChange), e);
        }

        private void UpdateForAlarmRead(TimedUpdateEventArgs e)
        {
            // Posted work can run after the grid is disposed, so it stops here instead of touching
            // the grid.
            if (IsDisposed)
            {
                return;
            }
            foreach (TimedUpdateInfo wrapper in e.CurrentUpdates)
            {
                IDpiAlarmReadFullAllInfo readAllInfo 
                    = (wrapper.DataSource as IDpiAlarmReadFull).LastRead.Value_Data;
                if (!ReferenceEquals(readAllInfo, null))
                {
                    DataGridViewRow dgvRow;
                    // A row removed by a rebuild has Index -1, so a stale map entry is ignored
                    // instead of being flashed.
                    if (m_rowForAlarm.TryGetValue(readAllInfo.AlarmInstance, out dgvRow) 
                        && dgvRow.Index >= 0)
                    {
                        SetRowUpdated(dgvRow.HeaderCell as BasicDgvRowHeaderCell);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same lookup as UpdateForAlarmRead, but refills the row's cells instead of flashing its
        /// header.
        /// </summary>
        private void UpdateForListValueChange(TimedUpdateEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            foreach (TimedUpdateInfo wrapper in e.CurrentUpdates)
            {
                IDpiAlarmReadFullAllInfo readAllInfo
                    = (wrapper.DataSource as IDpiAlarmReadFull).LastRead.Value_Data;
                if (!ReferenceEquals(readAllInfo, null))
                {
                    DataGridViewRow dgvRow;
                    if (RowForAlarm.TryGetValue(readAllInfo.AlarmInstance, out dgvRow) 
                        && dgvRow.Index >= 0)
                    {
                        UpdateRowForLastRead(dgvRow);
                    }
                }
            }
        }

        /// <summary>
        /// Set once and never cleared, so the timestamp column is added at most once per grid,
        /// named after the first timestamp text seen.
        /// </summary>
        bool m_bContainsTimeColumn = false;
        /// <summary>
        /// Fills the row from the alarm's last full read. A timestamp is shown only when its
        /// descriptor is valid and its type is not DoubleData; the cell is looked up by the
        /// timestamp's Text, the same string used as the column name.
        /// </summary>
        public void UpdateRowForLastRead(DataGridViewRow dgvRow)
        {
            IDpiAlarm alarm = dgvRow.Tag as IDpiAlarm;
            KindredData<DpiAlarmReadFullAllInfo> readLast = alarm.FullAllInfo.LastRead;
            if (readLast.Value_Data.AlarmTimeStamp.Descriptor.ValidData
                && readLast.Value_Data.AlarmTimeStamp.Descriptor.Type != DpiTimerType.DoubleData)
            {
                // timestamp parameter depends on time stamping mode
                string columnStr = readLast.Value_Data.AlarmTimeStamp.Text;
                if (m_bContainsTimeColumn == false) //avoid multiple addition of TimeStamp column
                {
                    DataGridViewColumn timeStampColumn = 
                        new DataGridViewColumn(new DataGridViewTextBoxCell());
                    timeStampColumn.Width = 200;
                    timeStampColumn.Resizable = DataGridViewTriState.False;
                    timeStampColumn.ReadOnly = true;
                    timeStampColumn.Name = columnStr;
                    timeStampColumn.HeaderCell.Value = My.Resources.Resources.timestampHeader;
                    Columns.Add(timeStampColumn);
                    m_bContainsTimeColumn = true;
                }
                switch (readLast.Value_Data.AlarmTimeStamp.Descriptor.Type)
                {
                    // Parts are joined without padding, so 09:05:03.007 shows as 9:5:3.7. Timer
                    // types not listed leave the cell unchanged.
                    case DpiTimerType.TickCounter:
                        dgvRow.Cells[columnStr].Value = 
                            readLast.Value_Data.AlarmTimeStamp.Value.Hour + ":" +
                            readLast.Value_Data.AlarmTimeStamp.Value.Minute + ":" +
                            readLast.Value_Data.AlarmTimeStamp.Value.Second + "." +
                            readLast.Value_Data.AlarmTimeStamp.Value.Millisecond;
                        break;
                    case DpiTimerType.SystemTime:
                    case DpiTimerType.AlarmCalenderTime:
                        dgvRow.Cells[columnStr].Value =
                            readLast.Value_Data.AlarmTimeStamp.Value.Year + "-" +
                            readLast.Value_Data.AlarmTimeStamp.Value.Month + "-" +
                            readLast.Value_Data.AlarmTimeStamp.Value.Day + " " +
                            readLast.Value_Data.AlarmTimeStamp.Value.Hour + ":" +
                            readLast.Value_Data.AlarmTimeStamp.Value.Minute + ":" +
                            readLast.Value_Data.AlarmTimeStamp.Value.Second + "." +
                            readLast.Value_Data.AlarmTimeStamp.Value.Millisecond;
                        break;
                }
            }
            // The code is shown as a signed 16-bit number.
            dgvRow.Cells[columnAlarmCode.Index]
                .Value = ((short)readLast.Value_Data.AlarmCode).ToString();
            dgvRow.Cells[columnAlarmText.Index]
                .Value = readLast.Value_Data.AlarmText;
            // Repainting the row also removes the hatch once the alarm counts as read.
            InvalidateRow(dgvRow.Index);
        }
        #endregion

        #region dataGridRowHeaderMethods
        /// <summary>
        /// On each tick every pending header drops by one, not below 0, and is repainted; it leaves
        /// the set at 0 or when its row has left this grid, for example 10 to 0 after ten ticks.
        /// </summary>
        private void RowHeaderUpdate(object sender, EventArgs e)
        {
            m_rowHeadersToUpdate.RemoveWhere(cell =>
            {
                if (!ReferenceEquals(cell.DataGridView, this))
                {
                    return true;
                }
                int value = Math.Max((int)cell.Value - 1, 0);
                cell.Value = value;
                InvalidateCell(cell);
                return value == 0;
            });
        }

        /// <summary>
        /// A row without an alarm counts as read so it is never hatched; an alarm counts as read
        /// once its last read time is no longer DateTime.MinValue.
        /// </summary>
        private bool IsUpdated(object tag)
        {
            IDpiAlarm alarm = tag as IDpiAlarm;
            return ReferenceEquals(alarm, null)
                || alarm.FullAllInfo.LastRead.UtcTimeStamp != DateTime.MinValue;
        }

        HashSet<BasicDgvRowHeaderCell> m_rowHeadersToUpdate = new HashSet<BasicDgvRowHeaderCell>();
        /// <summary>
        /// The set ignores repeated adds, and resetting Value to 10 restarts the fade on each new
        /// read.
        /// </summary>
        protected void SetRowUpdated(BasicDgvRowHeaderCell BasicDgvRowHeaderCell)
        {
            m_rowHeadersToUpdate.Add(BasicDgvRowHeaderCell);
            BasicDgvRowHeaderCell.Value = 10;
        }
        #endregion

        /// <summary>
        /// Row header whose integer Value (0 to 10) sets how strongly a star is drawn; the owner
        /// supplies font and format.
        /// </summary>
        protected class BasicDgvRowHeaderCell : DataGridViewRowHeaderCell
        {
            DpiAlarmDataGridView m_owner;
            public BasicDgvRowHeaderCell(DpiAlarmDataGridView dataGridView)
            {
                m_owner = dataGridView;
                Value = 0;
            }

            /// <summary>
            /// Reports int as the formatted type, matching the integer Value the cell holds.
            /// </summary>
            public override Type FormattedValueType { [DebuggerStepThrough] get { return typeof(int); } }

            protected override void Paint(Graphics graphics, 
                Rectangle clipBounds, Rectangle cellBounds, 
                int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, 
                string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, 
                DataGridViewPaintParts paintParts)

            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue,
                    errorText, cellStyle, advancedBorderStyle, paintParts);
                bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
                // Alpha is value * 255 / 20, so 10 gives 127 (about half opaque) and 0 is
                // invisible; selected rows use the selection fore color.
                Color color = Color.FromArgb(((int)value) * 0xff/ 20, selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor);
                using (SolidBrush brush = new SolidBrush(color))
                {
                    // Uses the owner's bold font and right-aligned, vertically centered format;
                    // MeasureTrailingSpaces keeps the trailing space, so the star sits one space
                    // in from the edge.
                    graphics.DrawString("* ", m_owner.m_headerFont, brush, cellBounds, m_owner.m_headerFormat);
                }
            }
        }

    }

}
