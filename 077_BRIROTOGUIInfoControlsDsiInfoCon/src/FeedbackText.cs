/*
 * Label that shows a drive's live scaled feedback value with its units. Setting CurrentModulePort
 * caches the module and runs SetupNewModule, which points a TimedUpdates poller at the feedback
 * value and starts it for an online, connected, non-accessory module. Each update arrives through
 * FeedbackText_DataChanged and is marshalled to the thread that built the control, where
 * UpdateFeedback writes the text. The designer's Dispose stops and releases the poller.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ElnoVan;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    public partial class FeedbackText : Label, IModuleControl
    {
        private ThreadInvoker m_mainInvoker;
        private ModulePort m_CurrentModulePort;
        private Module m_CurrentModule;
        private IDsiDriveNetworkIo m_networkIo;
        private TimedUpdates m_updates = new TimedUpdates();

        public FeedbackText()
        {
            InitializeComponent();
            // Captured here so every later update is posted back to the thread that constructed
            // the control.
            m_mainInvoker = ThreadInvoker.Current;
            m_updates.Update += FeedbackText_DataChanged;
            // Callbacks fire on any change and use cached data only. The poller runs every 500 ms
            // at low priority.
            m_updates.CallbackFrequency = CallbackFrequency.AnyChange;
            m_updates.CallbackData = CallbackData.CachedOnly;
            m_updates.DataInvalidation = DataInvalidation.MarkedInvalid;
            m_updates.MessagePriority = MessagePriority.Low;
            m_updates.UpdateInterval = new TimeSpan(0, 0, 0, 0, 500);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModulePort CurrentModulePort
        {
            [DebuggerStepThrough]
            get { return m_CurrentModulePort; }
            [DebuggerStepThrough]
            set
            {
                if (value.IsNull())
                    return;

                m_CurrentModulePort = value;
                m_CurrentModule = value.Module as Module;
                SetupNewModule();
            }
        }

        private void SetupNewModule()
        {
            if (m_CurrentModule == null)
                return;

            // Any exception during setup is caught and discarded, leaving the label as it was when
            // the failure happened.
            try
            {
                IDsiDeviceInfo deviceInfo;
                if (!m_CurrentModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                {
                    Text = "Feedback Unknown, Error Loading";
                }
                else
                {
                    bool isAccessory = ((IDsiNode)m_CurrentModule.Node).IsAccessory(m_CurrentModule.ModuleID);
                    if (m_CurrentModule.Node.Connection.IsOnline && m_CurrentModule.Node.Connection.IsConnected && !isAccessory)
                    {
                        Visible = true;
                        m_networkIo = m_CurrentModule.Data_GetValue<IDsiDriveNetworkIo>();
                        Text = "0.00" + m_networkIo.Feedback.Units;
                        m_networkIo.ControlBar.SynchronousRead(MessagePriority.Low);
                        // The read list is cleared before adding, so after switching modules only
                        // the new feedback value is polled.
                        m_updates.ReadUpdates.Clear();
                        m_updates.ReadUpdates.Add(m_networkIo.Feedback.ScaledValue.ReadSource);
                        m_networkIo.RefFdbkDefinition.BeginRead(MessagePriority.Low, null, null);
                        m_updates.StartUpdates();
                    }
                    else
                    {
                        // Offline, disconnected or accessory modules show a run of spaces and stop
                        // polling, while the label stays visible.
                        Visible = true;
                        Text = "        ";
                        m_updates.StopUpdates();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void FeedbackText_DataChanged(object sender, TimedUpdateEventArgs e)
        {
            // Runs on the poller's callback thread, so it hands the feedback's LastRead to the UI
            // thread instead of touching Text here.
            m_mainInvoker.BeginThreadInvoke(UpdateFeedback, m_networkIo.Feedback.ScaledValue.LastRead);
        }

        private void UpdateFeedback(KindredData<DsiScaledValue> lastRead)
        {
            // Drops updates that land after disposal or once the node is wholly offline.
            if (IsDisposed || CurrentModulePort.Node.Connection.IsWhollyOffline())
                return;

            string text = lastRead.Value_String + " " + m_networkIo.Feedback.Units;
            // Text is only assigned when it differs. For example, "12.5" with units "rpm" gives
            // "12.5 rpm".
            if (text != Text)
                Text = text;
        }
    }
}
