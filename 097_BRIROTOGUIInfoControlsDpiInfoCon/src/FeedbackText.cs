/*
 * Shows the live feedback value with its units for the module on the assigned port. Assigning
 * CurrentModulePort picks the real module, or else the virtual one, and calls SetupNewModule.
 * SetupNewModule checks the connection and the peripheral bit, reads initial values synchronously,
 * and starts two TimedUpdates: one polls the scaled feedback value every 0.5 s and one rereads the
 * reference/feedback definition every 5 s. Both timers call FeedbackText_DataChanged. That handler
 * posts the latest scaled value to the thread captured at construction, where UpdateFeedback
 * writes "value units" only when the text differs.
 */
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.NetworkIo;
using ElnoVan;
using System;
using System.Windows.Forms;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Module info label used in info panel.
    /// <para>Shows Feedback type text, eg. degK for temperature or Ohms for resistance.</para>
    /// </summary>
    public class FeedbackText : System.Windows.Forms.Label, IModuleControl
    {
        /// <summary>
        /// Captured on the constructing thread, normally the UI thread; timer callbacks arrive on
        /// another thread and are posted back through it.
        /// </summary>
        ThreadInvoker m_mainInvoker;

        /// <summary>
        /// Polls the scaled feedback value and raises Update only when the value changes.
        /// </summary>
        TimedUpdates m_updates = new TimedUpdates();
        /// <summary>
        /// Rereads the reference/feedback definition. Its Update uses the same handler, so it also
        /// refreshes the text from the last scaled value.
        /// </summary>
        TimedUpdates m_refFdbkInfoUpdates = new TimedUpdates();

        ModulePort m_CurrentModulePort;
        DpiPort m_CurrentDpiPort;
        BRIROTO.DataModel.Module m_WorkingModule;

        IDpiNetworkIo m_networkIo;

        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set current properties for correct units.
        /// </summary>
        public FeedbackText()
        {
            InitializeComponent();

            m_mainInvoker = ThreadInvoker.Current;
            m_updates.Update += new EventHandler<TimedUpdateEventArgs>(FeedbackText_DataChanged);
            m_updates.CallbackFrequency = CallbackFrequency.IfValueChanges;
            m_updates.CallbackData = CallbackData.OnlyValueData;
            m_updates.DataInvalidation = DataInvalidation.OnByDataInvalidation;
            m_updates.MessagePriority = MessagePriority.Immediate;
            // 500 milliseconds.
            m_updates.UpdateInterval = new TimeSpan(0, 0, 0, 0, 500);     // .5 seconds


            m_refFdbkInfoUpdates.Update += new EventHandler<TimedUpdateEventArgs>(FeedbackText_DataChanged);
            m_refFdbkInfoUpdates.CallbackFrequency = CallbackFrequency.IfValueChanges;
            m_refFdbkInfoUpdates.CallbackData = CallbackData.OnlyValueData;
            m_refFdbkInfoUpdates.DataInvalidation = DataInvalidation.OnByDataInvalidation;
            m_refFdbkInfoUpdates.MessagePriority = MessagePriority.Immediate;
            // The TimeSpan arguments are hours, minutes and seconds, giving 5 seconds.
            m_refFdbkInfoUpdates.UpdateInterval = new TimeSpan(0, 0, 5);     // 5 seconds
        }


        /// <summary>
        /// The port to which this info panel is currently attached.
        /// </summary>
        public ModulePort CurrentModulePort
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return m_CurrentModulePort; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_CurrentModulePort = value;
                // The as-cast yields null when the port's module is not a DpiPort.
                m_CurrentDpiPort = value.Module as DpiPort;




                m_WorkingModule = null;
                // A real module takes precedence over a virtual one. If neither exists,
                // m_WorkingModule stays null and SetupNewModule returns at once, leaving the text
                // and timers as they were.
                if (m_CurrentDpiPort.Real != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Real;
                }
                else if (m_CurrentDpiPort.Virtual != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Virtual;
                }

                SetupNewModule();
            }
        }




        private void SetupNewModule()
        {
            if (m_WorkingModule == null)
            {
                return;
            }

            try
            {
                // If the device info can't be read, only the error text is shown; the timers are
                // not touched.
                if (!m_WorkingModule.Data_TryGetValue(out IDpiDeviceInfoClass data))
                {
                    Text = "Feedback Unknown, Error Loading";
                }
                else
                {
                    bool isPeripheral = data.SupportBits.IsPeripheral;
                    // Live values are shown only for a module that is online, connected and not a
                    // peripheral; any other case gets blank text and stopped timers.
                    if (m_WorkingModule.Node.Connection.IsOnline && m_WorkingModule.Node.Connection.IsConnected && !isPeripheral)
                    {
                        this.Visible = true;
                        Text = "?.??";

                        m_networkIo = m_WorkingModule.Data_GetValue<IDpiNetworkIo>();

                        // Assume a default of two decimal places.
                        Text = "0.00" + m_networkIo.Feedback.Units;

                        // Synchronous read to get initial values.
                        m_networkIo.ControlBar.SynchronousRead(MessagePriority.Immediate);
                        // Clearing first stops sources from a previously assigned module from
                        // staying registered. The read source is polled, while the scaled value
                        // itself is only listened to.
                        m_updates.ReadUpdates.Clear();
                        m_updates.ListenUpdates.Clear();
                        m_updates.ReadUpdates.Add(m_networkIo.Feedback.ScaledValue.ReadSource);
                        m_updates.ListenUpdates.Add(m_networkIo.Feedback.ScaledValue);

                        // Starts an asynchronous read with no callback. After that, the 5-second
                        // timer keeps the definition refreshed.
                        m_networkIo.RefFdbkDefinition.BeginRead(MessagePriority.Immediate, null, null);

                        // Started only after its sources are registered.
                        m_updates.StartUpdates();

                        m_refFdbkInfoUpdates.ReadUpdates.Clear();
                        m_refFdbkInfoUpdates.ReadUpdates.Add(m_networkIo.RefFdbkDefinition);
                        m_refFdbkInfoUpdates.StartUpdates();
                    }
                    else
                    {
                        this.Visible = true;
                        // Eight spaces rather than an empty string, so the label stays visible but
                        // blank.
                        Text = "        ";
                        m_updates.StopUpdates();
                        m_refFdbkInfoUpdates.StopUpdates();
                    }

                }

            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Runs on the timer's thread. It ignores e and sends a snapshot of the scaled value's
        /// LastRead as it stands when the callback fires.
        /// </summary>
        void FeedbackText_DataChanged(object sender, TimedUpdateEventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action<KindredData<BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterData>>(UpdateFeedback), m_networkIo.Feedback.ScaledValue.LastRead);
        }


        /// <summary>
        /// Runs on the UI thread. The value string and the trimmed unit string are joined by a
        /// space, so "12.34" with " degK " becomes "12.34 degK".
        /// </summary>
        private void UpdateFeedback(KindredData<BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterData> lastRead)
        {
            // Skips the update once the control is disposed or the port's node is wholly offline.
            if (this.IsDisposed || CurrentModulePort.Node.Connection.IsWhollyOffline())
            {
                return;
            }

            string ft = lastRead.Value_String + " " + m_networkIo.Feedback.Units.LastRead.Value_String.Trim();

            // Prevents flashing.
            if (ft != this.Text)
            {
                // Writing only on a change avoids repainting the same text.
                this.Text = ft;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Stopping and unhooking first keeps this timer from posting to a control that is
            // being torn down.
            m_updates.StopUpdates();
            m_updates.Update -= new EventHandler<TimedUpdateEventArgs>(FeedbackText_DataChanged);

            if (disposing && (components != null))
            {
                components.Dispose();
            }





            // Both timers are disposed only on an explicit dispose.
            if (disposing)
            {
                m_refFdbkInfoUpdates.Dispose();
                m_updates.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedbackText));
            this.SuspendLayout();
            // 
            // FeedbackText
            // 
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
