using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Alarms;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Time;
using ElnoVan;
using Res = My.Resources.Resources;

namespace BRIROTO.GUI.Faults.DpiFaults
{
    /// <summary>
    /// The fault queue of a DPI port (events on a peripheral port), with the alarm queue beside it
    /// where port 0 has alarms: one row per queue entry (instance, code, text, time stamp). The
    /// toolbar clears the current entry or the whole queue, and prints the faults and/or alarms
    /// chosen in FaultsPrintSelectionForm.
    /// </summary>
    public class DpiFaults : Faults
    {
        private IDpiFaults m_faults;
        private IDpiAlarms m_alarms;
        private bool m_isEvents;
        private PrintSelection m_printSelection = PrintSelection.Faults;
        private List<string[]> m_printRows;

        private readonly ToolStrip toolStrip = new ToolStrip();
        private readonly ToolStripButton buttonClear = new ToolStripButton();
        private readonly ToolStripButton buttonClearQueue = new ToolStripButton();
        private readonly ToolStripButton buttonClearAlarms = new ToolStripButton();
        private readonly ToolStripButton buttonClearAlarmQueue = new ToolStripButton();
        private readonly ToolStripButton buttonPrint = new ToolStripButton();
        private readonly Label labelFaults = new Label();
        private readonly Label labelAlarms = new Label();
        private readonly DataGridView gridFaults = new DataGridView();
        private readonly DpiAlarmDataGridView gridAlarms = new DpiAlarmDataGridView();
        private readonly TableLayoutPanel table = new TableLayoutPanel();

        public DpiFaults()
        {
            m_preferredSize = new Size(560, 420);
            DisplayTitle = Res.FaultsTitle;

            // Columns follow the header order: 0 instance, 1 code, 2 text, 3 time stamp.
            // RefreshFaults adds its cells in the same order.
            SetUpQueueGrid(gridFaults, Properties.Settings.Default.FaultColCodeWidth, Res.DisplayTitleItemNumber, Res.CodeStr, Res.DescStr, Res.timestampHeader);
            gridFaults.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            // A saved width of 0 or less keeps the default width.
            if (Properties.Settings.Default.FaultColTimeWidth > 0)
            {
                gridFaults.Columns[3].Width = Properties.Settings.Default.FaultColTimeWidth;
            }
            gridAlarms.Name = "gridAlarms";
            gridAlarms.Dock = DockStyle.Fill;
            gridAlarms.Owner = this;

            buttonClear.Click += (s, e) => SendFaultCommand(DpiFaultService.ClearFaults);
            buttonClearQueue.Click += (s, e) => SendFaultCommand(DpiFaultService.ClearFaultQueue);
            buttonClearAlarms.Text = Res.ClearAlarms;
            buttonClearAlarms.ToolTipText = Res.clearCurrentAlarmToolTip;
            buttonClearAlarms.Click += (s, e) => SendAlarmCommand(DpiAlarmService.ClearAlarms);
            buttonClearAlarmQueue.Text = Res.ClearAlarmQueue;
            buttonClearAlarmQueue.ToolTipText = Res.clearAlarmQueueToolTip;
            buttonClearAlarmQueue.Click += (s, e) => SendAlarmCommand(DpiAlarmService.ClearAlarmQueue);
            buttonPrint.Image = Res.prntr;
            buttonPrint.ToolTipText = Res.Footer;
            buttonPrint.Click += (s, e) => Print();
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] { buttonClear, buttonClearQueue, buttonClearAlarms, buttonClearAlarmQueue, buttonPrint });

            labelFaults.AutoSize = true;
            labelAlarms.AutoSize = true;
            labelAlarms.Text = Res.AlarmsQueueStr;
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 1;
            table.RowCount = 4;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            table.Controls.Add(labelFaults, 0, 0);
            table.Controls.Add(gridFaults, 0, 1);
            table.Controls.Add(labelAlarms, 0, 2);
            table.Controls.Add(gridAlarms, 0, 3);
            Controls.Add(table);
            // Added after the table so it docks first and takes the top edge, and the table fills
            // what is left below it.
            Controls.Add(toolStrip);
            UpdateTexts();
        }

        /// <summary>
        /// The port shown: its fault queue, and on port 0 its alarm queue, are read.
        /// </summary>
        public override ModulePort CurrentModulePort
        {
            get { return base.CurrentModulePort; }
            set
            {
                base.CurrentModulePort = value;
                // Cleared first so nothing from the previous port stays when the new value has no
                // DpiPort or default module.
                m_faults = null;
                m_alarms = null;
                DpiPort port = value.IsNotNull() ? value.Module as DpiPort : null;
                if (port.IsNotNull() && port.DefaultModule.IsNotNull())
                {
                    port.DefaultModule.Data_TryGetValue(out m_faults);
                    // Faults and events are on every port; alarms only on port 0.
                    m_isEvents = port.Number != 0;
                    IDpiAlarms alarms;
                    // Alarms are taken only on port 0 and only when supported; otherwise m_alarms
                    // stays null, which hides every alarm control.
                    if (!m_isEvents && port.DefaultModule.Data_TryGetValue(out alarms) && alarms.IsSupported)
                    {
                        m_alarms = alarms;
                    }
                    IsPeripheral = m_isEvents;
                }
                // Runs after m_alarms is settled, because the titles and alarm visibility depend
                // on it.
                UpdateTexts();
                RefreshFaults();
                gridAlarms.Alarms = m_alarms.IsNotNull() ? m_alarms.Alarms.Values.ToList() : null;
            }
        }

        private void UpdateTexts()
        {
            DisplayTitle = m_isEvents ? Res.EventsTitle : (m_alarms.IsNotNull() ? Res.FaultsAlarmsTitle : Res.FaultsTitle);
            labelFaults.Text = m_isEvents ? Res.EventsQueueStr : Res.FaultsQueueStr;
            buttonClear.Text = m_isEvents ? Res.ClearEvents : Res.ClearFaults;
            buttonClear.ToolTipText = m_isEvents ? Res.clearCurrentEventToolTip : Res.clearCurrentFaultToolTip;
            buttonClearQueue.Text = m_isEvents ? Res.ClearEventsQueue : Res.ClearFaultsQueue;
            buttonClearQueue.ToolTipText = m_isEvents ? Res.clearEventQueueToolTip : Res.clearFaultQueueToolTip;
            bool alarms = m_alarms.IsNotNull();
            buttonClearAlarms.Visible = alarms;
            buttonClearAlarmQueue.Visible = alarms;
            labelAlarms.Visible = alarms;
            gridAlarms.Visible = alarms;
        }

        /// <summary>
        /// Reads every entry of the fault queue from the device, in instance order.
        /// </summary>
        private void RefreshFaults()
        {
            // Cleared before the null check, so a port without a fault queue shows an empty grid
            // and not the previous port's rows.
            gridFaults.Rows.Clear();
            if (m_faults.IsNull())
            {
                return;
            }
            // Sorted by key so rows follow instance number whatever the dictionary order. Each
            // entry is one blocking read on the UI thread.
            foreach (KeyValuePair<ushort, IDpiFault> fault in m_faults.Faults.OrderBy(f => f.Key))
            {
                ResponseMessage<KindredData<DpiFaultReadFullAllInfo>> read = fault.Value.FullAllInfo.SynchronousRead(MessagePriority.Normal);
                DpiFaultReadFullAllInfo info = read.ResultInfo.IsSuccess && read.ResponseData.IsNotNull() ? read.ResponseData.Value_Data : null;
                // A failed read still adds a row, so the row count matches the queue and the error
                // shows in the text column.
                if (info == null)
                {
                    gridFaults.Rows.Add(fault.Key.ToString(), string.Empty, Res.CommErrorDuringUpdate, string.Empty);
                    continue;
                }
                // A missing time stamp leaves the time cell empty.
                string time = info.FaultTimeStamp != null ? DpiTimerValueData.GetFormattedString(info.FaultTimeStamp.Descriptor.Type, info.FaultTimeStamp.Value) : string.Empty;
                gridFaults.Rows.Add(fault.Key.ToString(), info.FaultCode.ToString(), info.FaultText, time);
            }
        }

        private void SendFaultCommand(DpiFaultService command)
        {
            if (m_faults.IsNull())
            {
                return;
            }
            // The grid is reread even after an error, so it shows what the device now holds.
            ResultInfo result = m_faults.FaultCommand.SynchronousWrite(command, MessagePriority.Normal).ResultInfo;
            TaskManager.ShowIfError(result, this);
            RefreshFaults();
        }

        private void SendAlarmCommand(DpiAlarmService command)
        {
            // Reached only while m_alarms is set, since the alarm buttons are hidden otherwise.
            ResultInfo result = m_alarms.AlarmCommand.SynchronousWrite(command, MessagePriority.Normal).ResultInfo;
            TaskManager.ShowIfError(result, this);
        }

        /// <summary>
        /// The rows printed for a selection: a header line per queue, then its entries.
        /// </summary>
        public List<string[]> GetPrintRows(PrintSelection selection)
        {
            List<string[]> rows = new List<string[]>();
            // A queue's header is a one-cell row, which PrintPage spreads across the full width.
            if (EnumHelper.IsBitSetUInt08(selection, PrintSelection.Faults))
            {
                rows.Add(new[] { labelFaults.Text });
                foreach (DataGridViewRow row in gridFaults.Rows)
                {
                    // Convert.ToString turns a null cell value into an empty string.
                    rows.Add(row.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray());
                }
            }
            if (EnumHelper.IsBitSetUInt08(selection, PrintSelection.Alarms))
            {
                rows.Add(new[] { labelAlarms.Text });
                foreach (DataGridViewRow row in gridAlarms.Rows)
                {
                    rows.Add(row.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray());
                }
            }
            return rows;
        }

        /// <summary>
        /// Asks what to print (faults, alarms where there are any) and prints it.
        /// </summary>
        private void Print()
        {
            // Alarms are offered only when the port has an alarm queue.
            PrintSelection available = PrintSelection.Faults | (m_alarms.IsNotNull() ? PrintSelection.Alarms : 0);
            using (FaultsPrintSelectionForm form = new FaultsPrintSelectionForm(available, m_printSelection, labelFaults.Text))
            {
                // Cancel or an empty choice prints nothing and keeps the previous selection.
                if (form.ShowDialog(this) != DialogResult.OK || form.PrintSelection == PrintSelection.None)
                {
                    return;
                }
                // Remembered as the preselection for the next print.
                m_printSelection = form.PrintSelection;
            }

            // Empty when any link is missing; the title then ends in " - ".
            string device = CurrentModulePort.IsNotNull() && CurrentModulePort.UdcHost.IsNotNull() && CurrentModulePort.UdcHost.NodeInfo.IsNotNull()
                ? CurrentModulePort.UdcHost.NodeInfo.Name : string.Empty;
            // A new PrintData each time, so the row and page counters of a previous print are not
            // carried over.
            PrintData = new PrintData
            {
                PrintSelections = m_printSelection,
                PrintTitle = labelFaults.Text + " - " + device,
                PrintTime = DateTime.Now.ToString(),
                Font = Font,
            };
            // Rows are copied from the grids now, so PrintPage prints them as they were when
            // chosen.
            m_printRows = GetPrintRows(m_printSelection);
            using (PrintDocument document = new PrintDocument())
            {
                document.DocumentName = DisplayTitle;
                document.PrintPage += PrintPage;
                using (PrintDialog dialog = new PrintDialog { Document = document, UseEXDialog = true })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Raises PrintPage once per page until HasMorePages is false.
                        document.Print();
                    }
                }
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            PrintData data = PrintData;
            float y = e.MarginBounds.Top;
            float left = e.MarginBounds.Left;
            float width = e.MarginBounds.Width;
            e.Graphics.DrawString(DisplayTitle + "   " + data.PrintTime, data.Font, Brushes.Black, left, y);
            y += data.CellHeight * 2;
            // A row is drawn only if it fits within the bottom margin. With Top 100, Bottom 1000
            // and CellHeight 20, rows start at 140 and the last starts at 980, giving 43 rows.
            while (data.RowPosition < m_printRows.Count && y + data.CellHeight <= e.MarginBounds.Bottom)
            {
                string[] cells = m_printRows[data.RowPosition];
                // Width is split evenly, and Math.Max keeps an empty row from dividing by zero.
                // For example, 4 cells on 650 give 162.5 each.
                float cellWidth = width / Math.Max(cells.Length, 1);
                for (int i = 0; i < cells.Length; i++)
                {
                    RectangleF cell = new RectangleF(left + i * cellWidth, y, cells.Length == 1 ? width : cellWidth, data.CellHeight);
                    e.Graphics.DrawString(cells[i], data.Font, Brushes.Black, cell, data.StringFormat);
                }
                y += data.CellHeight;
                data.RowPosition++;
            }
            // The footer is drawn at the bottom margin line, below the last row that fits.
            e.Graphics.DrawString(Res.Footer + " " + data.PageNumber, data.Font, Brushes.Gray, left, e.MarginBounds.Bottom);
            data.PageNumber++;
            // Printing resumes at RowPosition on the next page.
            e.HasMorePages = data.RowPosition < m_printRows.Count;
        }
    }
}
