/*
 * Label that shows a DSI module's live status text, which it polls and listens for through a
 * TimedUpdates instance. Assigning CurrentModulePort calls SetupNewModule, which picks boot-mode,
 * offline or live handling and starts or stops updates. Update callbacks arrive in
 * StatusText_DataChanged and are marshalled to the thread that built the control. There,
 * UpdateStatusText picks the text and colour from the connection state and the latest status
 * value. Dispose stops and releases the updates before the label itself.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.User;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.InfoControls.DsiInfoControls.Properties;
using BRIROTO.DataModel;
using Module = BRIROTO.DataModel.Module;
using System.Data.Objects.DataClasses;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Correlation.DsiScreens;

using log4net;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
	#region StatusText

	public partial class StatusText : Label, IModuleControl
	{
		private ThreadInvoker m_mainInvoker = null;

		TimedUpdates m_updates = new TimedUpdates();

		private IDsiStatusText m_currentStatus;
		private GUI.IBaseUserControl.ModulePort m_CurrentModulePort;
		private Module m_CurrentModule;

		public StatusText() : base()
		{
			InitializeComponent();
			// Captures the creating thread's invoker so that update callbacks, which may arrive on
			// another thread, can change the label on that thread.
			m_mainInvoker = ThreadInvoker.Current;

			m_updates.Update += StatusText_DataChanged;
			m_updates.CallbackFrequency = CallbackFrequency.EveryUpdate;
			m_updates.CallbackData = CallbackData.ChangedData;
			m_updates.DataInvalidation = DataInvalidation.InvalidateCache;
			m_updates.MessagePriority = MessagePriority.VeryHigh;
			// Every changed value triggers a callback, with the cache invalidated, at very high
			// message priority, on a 500 ms cycle.
			m_updates.UpdateInterval = new TimeSpan(0, 0, 0, 0, 500);
		}

		#region IModuleControl Members

		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public GUI.IBaseUserControl.ModulePort CurrentModulePort
		{
			get { return m_CurrentModulePort; }
			set
			{
				if (value.IsNull()) { return; }
				m_CurrentModulePort = value;
				m_CurrentModule = value.Module as Module;

				SetupNewModule();
			}
		}

		#endregion

		private void SetupNewModule()
		{
			if (m_CurrentModule == null)
			{
				m_currentStatus = null;
				return;
			}
			try
			{
				IDsiDeviceInfo info;
				bool tryGetModule = m_CurrentModule.Data_TryGetValue<IDsiDeviceInfo>(out info);
				if (!tryGetModule)
				{
					m_currentStatus = null;
					this.Text = "Status Unknown, Error Loading";
				}
				else
				{
					m_currentStatus = info.StatusText;
					// The BOOT_MODE bit of the last-read support bits decides whether live status
					// is shown at all.
					bool IsBootMode = info.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BOOT_MODE);

					if (IsBootMode)
					{
						m_updates.StopUpdates();
						if (m_CurrentModule.Node.Connection.IsOnline && m_CurrentModule.Node.Connection.IsConnected)
						{
							this.Visible = true;
							this.ForeColor = System.Drawing.Color.Red;
							this.Text = Resources.BootMode;
						}
						else
						{
							this.Visible = true;
							// Eight spaces keep the label visible with blank text while the node
							// is offline or disconnected.
							this.Text = "        ";
						}
					}
					else if (m_CurrentModule.Node.Connection.IsOnline && m_CurrentModule.Node.Connection.IsConnected)
					{
						this.Visible = true;
						// The lists are cleared before adding, so switching modules leaves only
						// the new module's status reader and connection listener registered.
						m_updates.ReadUpdates.Clear();
						m_updates.ListenUpdates.Clear();
						m_updates.StartUpdates();
						m_updates.ReadUpdates.Add(m_currentStatus);
						m_updates.ListenUpdates.Add(m_currentStatus.EventSource.Connection.Status);
					}
					else
					{
						this.Visible = true;
						this.Text = "        ";
						m_updates.StopUpdates();
					}
				}
			}
			catch (Exception exc)
			{
				// Errors during setup are logged and swallowed, and the label keeps whatever text
				// it had.
				if (logger.IsErrorEnabled)
				{
					logger.Error("Exception", exc);
				}
			}
		}

		void StatusText_DataChanged(object sender, TimedUpdateEventArgs e)
		{
			// Callbacks that arrive after disposal or with no status source are dropped before
			// being queued to the UI thread.
			if (m_currentStatus != null && !Disposing && !IsDisposed)
			{
				m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(UpdateStatusText), e);
			}
		}

		private void UpdateStatusText(TimedUpdateEventArgs e)
		{
			if (m_currentStatus == null) { return; }
			// The shared unconnected connection instance means there is no real link, so the label
			// is blanked.
			if (object.ReferenceEquals(this.m_currentStatus.EventSource.Connection, Connection_Unconnected.Instance))
			{
				this.Text = string.Empty;
				return;
			}
			StatusConnection com = m_currentStatus.EventSource.Connection.Status.LastRead.Value_Data;
			// A MinValue timestamp means the connection status was never read; in that case only
			// the loop below sets the text.
			if (m_currentStatus.EventSource.Connection.Status.LastRead.UtcTimeStamp != DateTime.MinValue)
			{
				if (com == StatusConnection.NotCommunicating)
				{
					this.ForeColor = Color.Red;
					this.Text = Resources.NotCommunicating;
					return;
				}
				else if(com == StatusConnection.NotConnected || com == StatusConnection.OfflineNoData)
				{
					this.ForeColor = Color.Red;
					this.Text = Resources.Connected_NotConnected;
					return;
				}
                else
				{
					this.ForeColor = SystemColors.WindowText;
					this.Text = m_currentStatus.LastRead.Value_String;
				}
			}

			// Reached only when the connection is communicating or its status is unread. A new
			// value for the tracked status in this batch overrides the text, and a null value is
			// shown as empty.
			foreach (TimedUpdateInfo info in e.CurrentUpdates)
			{
				if (object.ReferenceEquals(info.DataSource, m_currentStatus))
				{
					string temp = info.Data.Value_String;
					if (temp == null) { temp = string.Empty; }
					this.ForeColor = SystemColors.WindowText;
					this.Text = temp;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Updates are stopped and unsubscribed first, so no callback can be queued against a
			// disposed label.
			m_updates.StopUpdates();
			m_updates.Update -= new EventHandler<TimedUpdateEventArgs>(StatusText_DataChanged);
			m_updates.Dispose();

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(StatusText));
	}

	#endregion StatusText
}
