using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Faults.DsiFaults.Properties;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Faults.DsiFaults
{
    /// <summary>
    /// The fault queue of a DSI module (events on a module that is no drive): one row per queue
    /// entry (number, code, text). The toolbar clears the current faults or the whole queue after
    /// the user confirms, then reads the queue again.
    /// </summary>
    public class DsiFaults : Faults
    {
        private IDsiFaults m_faults;
        private bool m_isEvents;

        private readonly ToolStrip toolStrip = new ToolStrip();
        private readonly ToolStripButton buttonClear = new ToolStripButton();
        private readonly ToolStripButton buttonClearQueue = new ToolStripButton();
        private readonly Label labelFaults = new Label();
        private readonly DataGridView gridFaults = new DataGridView();

        public DsiFaults()
        {
            m_preferredSize = new Size(520, 360);
            SetUpQueueGrid(gridFaults, Settings.Default.FaultColCodeWidth, "#", Resources.CodeStr, Resources.DescStr);

            buttonClear.Click += (s, e) => SendFaultCommand(DsiFaultService.ClearFaults);
            buttonClearQueue.Click += (s, e) => SendFaultCommand(DsiFaultService.ClearFaultQueue);
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] { buttonClear, buttonClearQueue });
            labelFaults.AutoSize = true;
            labelFaults.Dock = DockStyle.Top;
            Controls.Add(gridFaults);
            Controls.Add(labelFaults);
            Controls.Add(toolStrip);
            UpdateTexts();
        }

        /// <summary>
        /// The port shown: its module's fault queue is read.
        /// </summary>
        public override ModulePort CurrentModulePort
        {
            get { return base.CurrentModulePort; }
            set
            {
                base.CurrentModulePort = value;
                // This is dropped first so that a port without fault data leaves the grid empty
                // and the clear buttons do nothing.
                m_faults = null;
                Module module = value.IsNotNull() ? value.Module as Module : null;
                if (module.IsNotNull() && module.Data_ContainsKey<IDsiFaults>())
                {
                    m_faults = module.Data_GetValue<IDsiFaults>();
                    IDsiNode node = module.Node as IDsiNode;
                    // Events mode applies only when the node is a DSI node and the module is not
                    // its drive; a module without such a node is shown as faults.
                    m_isEvents = node.IsNotNull() && !node.IsDrive(module.ModuleID);
                    IsPeripheral = m_isEvents;
                }
                // The texts are set first, since the mode may have changed with the port.
                UpdateTexts();
                RefreshFaults();
            }
        }

        private void UpdateTexts()
        {
            DisplayTitle = m_isEvents ? Resources.Events : Resources.Faults;
            labelFaults.Text = m_isEvents ? Resources.EventsQueueStr : Resources.FaultsQueueStr;
            buttonClear.Text = m_isEvents ? Resources.Clear_Events : Resources.Clear_Faults;
            buttonClear.ToolTipText = m_isEvents ? Resources.clearCurrentEventToolTip : Resources.clearCurrentFaultToolTip;
            buttonClearQueue.Text = m_isEvents ? Resources.Clear_Event_Queue : Resources.Clear_Fault_Queue;
            buttonClearQueue.ToolTipText = m_isEvents ? Resources.clearEventQueueToolTip : Resources.clearFaultQueueToolTip;
        }

        /// <summary>
        /// Reads every entry of the fault queue from the device, in number order; entries
        /// holding no fault are left out.
        /// </summary>
        private void RefreshFaults()
        {
            // Clearing before the null check means no rows from an earlier port remain.
            gridFaults.Rows.Clear();
            if (m_faults.IsNull())
            {
                return;
            }
            // Sorting by queue number keeps the rows in that order, whatever order the dictionary
            // yields.
            foreach (KeyValuePair<ushort, IDsiFault> fault in m_faults.Faults.OrderBy(f => f.Key))
            {
                ResponseMessage<KindredData<DsiFaultData>> read = fault.Value.SynchronousRead(MessagePriority.Normal);
                // A failed read or an empty reply skips only that entry; the rest of the queue is
                // still listed.
                if (!read.ResultInfo.IsSuccess || read.ResponseData.IsNull() || read.ResponseData.Value_Data.IsNull())
                {
                    continue;
                }
                DsiFaultData data = read.ResponseData.Value_Data;
                if (data.Code == DsiFaultCode.NoFault)
                {
                    continue;
                }
                // The code column shows the numeric value of the code.
                gridFaults.Rows.Add(fault.Key.ToString(), ((ushort)data.Code).ToString(), data.FaultText);
            }
        }

        /// <summary>
        /// Clears the faults or the queue once the user confirms.
        /// </summary>
        private void SendFaultCommand(DsiFaultService command)
        {
            if (m_faults.IsNull())
            {
                return;
            }
            bool queue = command == DsiFaultService.ClearFaultQueue;
            string text = queue ? (m_isEvents ? Resources.warning_queue_evt : Resources.warning_queue) : (m_isEvents ? Resources.warning_evt : Resources.warning);
            string caption = queue ? (m_isEvents ? Resources.caption_queue_evt : Resources.caption_queue) : (m_isEvents ? Resources.caption_evt : Resources.caption);
            // Cancel is the default button, so Enter or closing the box sends nothing; only OK
            // goes on.
            if (MessageBoxLocalized.Show(this, text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.OK)
            {
                return;
            }
            ResultInfo result = m_faults.FaultService.SynchronousWrite(command, MessagePriority.Normal).ResultInfo;
            TaskManager.ShowIfError(result, this);
            // The queue is read again even after an error, so the grid shows what the device now
            // holds.
            RefreshFaults();
        }
    }
}
