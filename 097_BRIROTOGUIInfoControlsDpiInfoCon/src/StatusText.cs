/*
 * Shows the device status text for the module on the assigned port, switching to red text for boot
 * mode, for a module that is not communicating and for a disconnected one. Assigning
 * CurrentModulePort picks the real module, or else the virtual one, and calls SetupNewModule.
 * SetupNewModule reads the device info, keeps its status value and either stops or starts a single
 * 0.5-second TimedUpdates. That timer polls the status value and listens to the connection status.
 * Its callbacks come in off the UI thread and are posted through the invoker captured in the
 * constructor to UpdateStatusText. UpdateStatusText judges the connection status first and then
 * applies any new status value from the update batch. Exceptions during setup are logged.
 */
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using ElnoVan;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using log4net;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Module info label used in info panel.
    /// <para>Show current DPI module status eg. 'Simulating'.</para>
    /// </summary>
    public class StatusText : System.Windows.Forms.Label, IModuleControl
    {
        /// <summary>Log4net singleton.</summary>
        static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(StatusText));
        /// <summary>
        /// Captured on the constructing thread, to which UpdateStatusText is posted.
        /// </summary>
        ThreadInvoker m_mainInvoker;
        /// <summary>
        /// A single timer serves both the polled status value and the listened connection status.
        /// </summary>
        TimedUpdates m_updates = new TimedUpdates();
        /// <summary>
        /// The status value on display. Null means no valid device info, and both callback stages
        /// then do nothing.
        /// </summary>
        IDpiStatusTextValue m_currentStatus;
        BRIROTO.GUI.IBaseUserControl.ModulePort m_CurrentModulePort;
        DpiPort m_CurrentDpiPort;
        BRIROTO.DataModel.Module m_WorkingModule;
        IContainer components = null;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public StatusText()
        {
            InitializeComponent();

            m_mainInvoker = ThreadInvoker.Current;
            m_updates.Update += new EventHandler<TimedUpdateEventArgs>(StatusText_DataChanged);
            m_updates.CallbackFrequency = CallbackFrequency.IfValueChanges;
            m_updates.CallbackData = CallbackData.OnlyValueData;
            m_updates.DataInvalidation = DataInvalidation.OnByDataInvalidation;
            m_updates.MessagePriority = MessagePriority.Immediate;
            m_updates.UpdateInterval = new TimeSpan(0, 0, 0, 0, 500);     // .5 second
        }




        /// <summary>
        /// The port to which this info panel is currently attached.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return m_CurrentModulePort; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_CurrentModulePort = value;
                // A null port is stored, but the previous DPI port, module and timer state are
                // kept.
                if (value.IsNull())
                {
                    return;
                }

                m_CurrentDpiPort = value.Module as DpiPort;




                m_WorkingModule = null;
                // A real module takes precedence over a virtual one.
                if (m_CurrentDpiPort != null && m_CurrentDpiPort.Real != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Real;
                }
                else if (m_CurrentDpiPort != null && m_CurrentDpiPort.Virtual != null)
                {
                    m_WorkingModule = m_CurrentDpiPort.Virtual;
                }



                SetupNewModule();
            }
        }


        private void SetupNewModule()
        {
            // Returns only when the port's module is not a DpiPort.
            if (m_CurrentDpiPort == null)
            {
                return;
            }

            try
            {
                if (!m_WorkingModule.Data_TryGetValue(out IDpiDeviceInfoClass data))
                {
                    // Clearing the status makes callbacks that are still queued return without
                    // changing the text.
                    m_currentStatus = null;
                    Text = "Status Unknown, Error Loading";
                }
                else
                {
                    m_currentStatus = data.StatusText;

                    // A module in boot mode stops the status timer; it only shows the boot
                    // text, in red, while connected.
                    bool isInBootMode = EnumHelper.IsBitSetUInt64(data.SupportBits.LastRead.Value_Data, DpiProductSupportOptions.DeviceInBootMode);
                    if (isInBootMode)
                    {
                        m_updates.StopUpdates();
                        if (m_WorkingModule.Node.Connection.IsOnline && m_WorkingModule.Node.Connection.IsConnected)
                        {
                            this.Visible = true;
                            ForeColor = System.Drawing.Color.Red;
                            Text = Properties.Resources.BootMode;
                        }
                        else
                        {
                            this.Visible = true;
                            Text = "        ";
                        }
                    }
                    else
                    {
                        if (m_WorkingModule.Node.Connection.IsOnline && m_WorkingModule.Node.Connection.IsConnected)
                        {
                            this.Visible = true;

                            // Clears the sources of any previous module, starts the timer and
                            // registers the status value for polling and the connection status for
                            // listening.
                            m_updates.ReadUpdates.Clear();
                            m_updates.ListenUpdates.Clear();
                            m_updates.StartUpdates();

                            m_updates.ReadUpdates.Add(m_currentStatus);
                            m_updates.ListenUpdates.Add(m_WorkingModule.Node.Connection.Status);
                        }
                        else
                        {
                            this.Visible = true;
                            // Eight spaces rather than an empty string, so the label stays visible
                            // but blank.
                            Text = "        ";
                            m_updates.StopUpdates();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Logged only when the error level is enabled; the text keeps whatever was set
                // before the exception.
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Exception", ex);
                }
            }
        }



        /// <summary>
        /// Runs on the timer's thread. It posts only while a status is held and the control is not
        /// being disposed, and passes e on so the batch can be searched later.
        /// </summary>
        void StatusText_DataChanged(object sender, TimedUpdateEventArgs e)
        {
            //On async thread, but might not still be relevant.
            if (m_currentStatus != null && !this.Disposing && !this.IsDisposed)
            {
                m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateStatusText), e);
            }
        }



        private void UpdateStatusText(TimedUpdateEventArgs e)
        {
            // Checked again on the UI thread, because setup may have cleared the status since the
            // post.
            if (m_currentStatus == null) { return; }
            // The shared unconnected connection instance gets empty text.
            if (ReferenceEquals(m_WorkingModule.Node.Connection, Connection_Unconnected.Instance))
            {
                Text = string.Empty;
            }
            else
            {
                StatusConnection conStatus = m_WorkingModule.Node.Connection.Status.LastRead.Value_Data;


                // A MinValue timestamp means the connection status was never read; the checks
                // below are then skipped and only the batch is applied.
                if (m_WorkingModule.Node.Connection.Status.LastRead.UtcTimeStamp != DateTime.MinValue)
                {
                    // Example: when the status is NotCommunicating, the text is set in red and the
                    // method returns, so the batch below is ignored.
                    if (conStatus == StatusConnection.NotCommunicating)
                    {
                        ForeColor = System.Drawing.Color.Red;
                        Text = Properties.Resources.NotCommunicating;
                        return;
                    }
                    if (conStatus == StatusConnection.Disconnected || conStatus == StatusConnection.Disconnecting)
                    {
                        ForeColor = System.Drawing.Color.Red;
                        Text = Properties.Resources.Connected_NotConnected;
                        return;
                    }

                    // A healthy connection restores the normal colour and shows the last read
                    // status string.
                    ForeColor = System.Drawing.SystemColors.WindowText;
                    Text = m_currentStatus.LastRead.Value_String;
                }


                // An entry in this batch for the held status value overrides the text; a null
                // string is shown as empty.
                foreach (TimedUpdateInfo tui in e.CurrentUpdates)
                {
                    if (ReferenceEquals(tui.DataSource, m_currentStatus))
                    {
                        string newStatus = tui.Data.Value_String ?? string.Empty;
                        ForeColor = System.Drawing.SystemColors.WindowText;
                        Text = newStatus;
                    }
                }
            }
        }




        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The timer is stopped, unhooked and disposed whatever the disposing flag is.
            m_updates.StopUpdates();
            m_updates.Update -= new EventHandler<TimedUpdateEventArgs>(StatusText_DataChanged);
            m_updates.Dispose();




            if (disposing && (components != null))
            {
                components.Dispose();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StatusText));
            this.SuspendLayout();
            // 
            // StatusText
            // 
            resources.ApplyResources(this, "$this");
            this.UseMnemonic = false;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
