/*
 * Shows the status bits of the current DPI module as rows of LED indicators and keeps them
 * refreshed from timed reads. CurrentModulePort must be set before the control loads, because
 * OnLoad reads from the module chosen there. OnLoad reads the control bar once, builds one
 * DpiStatusControl per status group, gives all rows the widest row's width, and subscribes either
 * the common or the device status bits to a TimedUpdates instance. Each update event hands the new
 * 32-bit value to every row, and Dispose stops the updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using log4net;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.NetworkIo;
using ElnoVan;

namespace BRIROTO.GUI.StatusFeedback.DpiStatusFeedback
{
    public class DpiStatusFeedback : UserControl, BRIROTO.GUI.IBaseUserControl.IBaseUserControl
    {
        private static ILog logger = LogManager.GetLogger(typeof(DpiStatusFeedback));

        private SynchronizationContext m_context;
        private IStdDrvControlBarInfo m_controlBar;
        private TimedUpdates m_updates;
        private IDpiNetworkIo m_networkIo;
        protected DpiPort m_CurrentDpiModule;
        protected Module m_CurrentModule;
        protected ModulePort m_CurrentModulePort;
        private List<DpiStatusControl> m_statusControlList = new List<DpiStatusControl>();
        protected string m_sHelpContext = string.Empty;

        /// <summary>
        /// Construct on main UI thread to link our delegate to the thread.
        /// </summary>
        //Do all other initialization such as subscription, etc in the OnLoad event
        public DpiStatusFeedback()
        {
            InitializeComponent();
            DisplayTitle = Properties.Resources.StatusFeedback;
            //we will update a maximum of once every 250 msecond
            m_updates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, 250));
            // The handler is removed again in Dispose after the updates are stopped.
            m_updates.Update += M_Updates_Update;
        }

        public Boolean isOKToClose()
        {
            return true;
        } //Function isOKToClose

        /// <summary>
        /// Get/Set Module Port
        /// </summary>
        public ModulePort CurrentModulePort
        {
            get { return m_CurrentModulePort; }
            set
            {
                m_CurrentModulePort = value;
                m_CurrentDpiModule = value.Module as DpiPort;
                //for now we are assuming real module is always the one to use
                m_CurrentModule = m_CurrentDpiModule.Real;
                // Falls back to the virtual module only when the port has no real one, so
                // m_CurrentModule is set before OnLoad reads from it.
                if (m_CurrentModule == null) m_CurrentModule = m_CurrentDpiModule.Virtual;
            }
        }

        /// <summary>
        /// Get the Display Title for this User Control
        /// </summary>
        public string DisplayTitle
        {
            get;
            private set;
        }

        /// <summary>
        /// Get/Set the Display Caption for any User Control derived class instance. This name
        /// should be set when the component is added to a page     
        /// </summary>
        public virtual string DisplayCaption { get; set; }

        /// <summary>
        /// Get the Help Context for any User Control derived class
        /// </summary>
        public string HelpContext
        {
            get { return m_sHelpContext; }
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            m_context = SynchronizationContext.Current;
            // Depends on CurrentModulePort having been set before load, since m_CurrentModule
            // comes only from that setter.
            m_networkIo = m_CurrentModule.Data_GetValue<IDpiNetworkIo>();

            // A synchronous read gives a current control bar; if it carries no product-specific
            // status, the default control bar of the network IO is used instead.
            m_networkIo.ControlBar.SynchronousRead();
            m_controlBar = m_networkIo.ControlBar.LastRead.Value_Data;
            if (!m_controlBar.ProdSpecStatusIncluded) m_controlBar = m_networkIo.ControlBar.DefaultControlBar;

            float width = 0;
            // With a control bar present, each StatusInfo entry supplies a mask and its texts;
            // otherwise each CommonStatusTexts pair maps a mask key to its texts.
            if (m_controlBar.ControlBarPresent)
            {
                foreach (var bar in m_controlBar.StatusInfo)
                {
                    DpiStatusControl bit = new DpiStatusControl();
                    bit.StatusMask = bar.LogicStatusMask;
                    // The StatusTextArray setter prefixes every entry with "= " in place, so
                    // ToArray hands it a new array rather than the bar's own list.
                    bit.StatusTextArray = bar.StatusTexts.ToArray();
                    m_statusControlList.Add(bit);

                    // DesiredWidth adds one LED per mask bit plus 1.5 font heights to the text
                    // width; keeping the maximum lets every row share one width.
                    width = Math.Max(width, bit.DesiredWidth);
                }
            }
            else
            {
                foreach (var pair in m_networkIo.CommonStatusTexts)
                {
                    DpiStatusControl bit = new DpiStatusControl();
                    bit.StatusMask = pair.Key;
                    bit.StatusTextArray = pair.Value.ToArray();
                    m_statusControlList.Add(bit);

                    width = Math.Max(width, bit.DesiredWidth);
                }
            }

            // The cast truncates, for example 212.7 becomes 212.
            int w = (int)width;
            //adjust panel for new controls
            statusBitsPanel.SuspendLayout();
            foreach (var bit in m_statusControlList)
            {
                // One pixel taller than the font so the LED images, drawn Font.Height square, fit
                // in the row.
                bit.Height = bit.Font.Height + 1;
                bit.Width = w;
                statusBitsPanel.Controls.Add(bit);
            }
            statusBitsPanel.ResumeLayout();

            //subscribe
            if (m_controlBar.DeviceId.IsNull())
            {
                m_updates.ReadUpdates.Add(m_networkIo.CommonStatusBits.ReadSource);
                m_updates.ListenUpdates.Add(m_networkIo.CommonStatusBits);
            }
            else
            {
                m_updates.ReadUpdates.Add(m_networkIo.StatusBits.ReadSource);
                m_updates.ListenUpdates.Add(m_networkIo.StatusBits);
            }
            //start updating
            m_updates.StartUpdates();
        }

        void M_Updates_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (var info in e.CurrentUpdates)
            {
                // Matching by reference against both sources recognizes whichever one was
                // subscribed; the break stops after the first match in the batch.
                if (ReferenceEquals(info.DataSource, m_networkIo.StatusBits)
                    || ReferenceEquals(info.DataSource, m_networkIo.CommonStatusBits))
                {
                    UpdateStatusBits((info.Data as KindredData<UInt32>));
                    break;
                }
            }
        }

        void UpdateStatusBits(KindredData<UInt32> lastRead)
        {
            // Every row gets the same raw value; each masks it with its own StatusMask and
            // repaints when it is set.
            var bits = lastRead.Value_Data;
            foreach (var control in m_statusControlList)
            {
                control.StatusValue = bits;
            }
        }

        #region IBaseUserControl

        public event EventHandler OnHelpContextChanged;
        #endregion
        
        #region Private memebers
        // Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel statusBitsPanel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_updates != null))
            {
                // Stopping the timed reads and removing the handler keeps further updates from
                // reaching rows being disposed.
                m_updates.StopUpdates();
                m_updates.Update -= M_Updates_Update;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiStatusFeedback));
            this.statusBitsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // statusBitsPanel
            // 
            resources.ApplyResources(this.statusBitsPanel, "statusBitsPanel");
            this.statusBitsPanel.MaximumSize = new System.Drawing.Size(0, 550);
            this.statusBitsPanel.Name = "statusBitsPanel";
            // 
            // DpiStatusFeedback
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.statusBitsPanel);
            this.Name = "DpiStatusFeedback";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
