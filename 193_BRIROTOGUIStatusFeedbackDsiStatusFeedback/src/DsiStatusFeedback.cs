using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.StatusFeedback.DpiStatusFeedback;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.StatusFeedback.DsiStatusFeedback
{
    /// <summary>
    /// The extended status of a DSI drive: one row per status field of the drive's control bar
    /// (the default DSI bar, one row a bit, when the drive's own bar has no product-specific
    /// status), all rows fed the drive's status word on each timed update.
    /// </summary>
    public class DsiStatusFeedback : UserControl
    {
        private readonly FlowLayoutPanel m_statusBitsPanel;
        private readonly TimedUpdates m_updates;
        private readonly List<DpiStatusControl> m_statusControlList = new List<DpiStatusControl>();
        private IDsiDriveNetworkIo m_networkIo;
        private ModulePort m_currentModulePort;
        private Module m_currentModule;
        private System.Drawing.Size m_preferredSize;

        public DsiStatusFeedback()
        {
            m_statusBitsPanel = new FlowLayoutPanel();
            m_statusBitsPanel.Name = "statusBitsPanel";
            m_statusBitsPanel.Dock = DockStyle.Fill;
            m_statusBitsPanel.FlowDirection = FlowDirection.TopDown;
            m_statusBitsPanel.WrapContents = false;
            m_statusBitsPanel.AutoScroll = true;
            m_statusBitsPanel.MaximumSize = new System.Drawing.Size(0, 550);
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(m_statusBitsPanel);
            // at most one update every 250 ms
            m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, 250));
            m_updates.Update += Updates_Update;
        }

        /// <summary>
        /// The port of the drive shown; set before the control is loaded.
        /// </summary>
        public ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            set
            {
                m_currentModulePort = value;
                m_currentModule = value.Module as Module;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            m_networkIo = m_currentModule.Data_GetValue<IDsiDriveNetworkIo>();
            m_networkIo.ControlBar.SynchronousRead(MessagePriority.Subscription);
            IStdDrvControlBarInfo controlBar = m_networkIo.ControlBar.LastRead.Value_Data;
            if (!controlBar.ProdSpecStatusIncluded) controlBar = m_networkIo.ControlBar.DefaultControlBar;

            float width = 0;
            foreach (IStdDrvControlBarStatusInfo status in controlBar.StatusInfo)
            {
                DpiStatusControl bit = new DpiStatusControl();
                bit.StatusMask = status.LogicStatusMask;
                bit.StatusTextArray = status.StatusTexts.ToArray();
                m_statusControlList.Add(bit);
                width = Math.Max(width, bit.DesiredWidth);
            }

            m_statusBitsPanel.SuspendLayout();
            foreach (DpiStatusControl bit in m_statusControlList)
            {
                bit.Height = bit.Font.Height + 1;
                bit.Width = (int)width;
                m_statusBitsPanel.Controls.Add(bit);
            }
            m_statusBitsPanel.ResumeLayout();
            // the size the window that holds the control grows to (its preferred size): every row, at most
            // 550 high as the panel
            int height = m_statusControlList.Sum(bit => bit.Height + bit.Margin.Vertical);
            m_preferredSize = new System.Drawing.Size((int)width + SystemInformation.VerticalScrollBarWidth + 10, Math.Min(height, 550));
            // sized by that preferred size, which lays out the window around it again
            AutoSize = true;

            // the status last read, until the updates bring a newer one
            UpdateStatusBits((UInt16)m_networkIo.StatusBits.LastRead.Value_Data);
            m_updates.ReadUpdates.Add(m_networkIo.StatusBits.ReadSource);
            m_updates.ListenUpdates.Add(m_networkIo.StatusBits);
            m_updates.StartUpdates();
        }

        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            return m_preferredSize.IsEmpty ? base.GetPreferredSize(proposedSize) : m_preferredSize;
        }

        private void Updates_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (var info in e.CurrentUpdates)
            {
                KindredData<DsiNetworkStatuses> status = info.Data as KindredData<DsiNetworkStatuses>;
                if (ReferenceEquals(info.DataSource, m_networkIo.StatusBits) && status != null)
                {
                    UInt32 bits = (UInt16)status.Value_Data;
                    if (IsHandleCreated && !IsDisposed)
                    {
                        BeginInvoke(new Action(() => UpdateStatusBits(bits)));
                    }
                    break;
                }
            }
        }

        private void UpdateStatusBits(UInt32 bits)
        {
            foreach (DpiStatusControl control in m_statusControlList)
            {
                control.StatusValue = bits;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_updates.StopUpdates();
            }
            base.Dispose(disposing);
        }
    }
}
