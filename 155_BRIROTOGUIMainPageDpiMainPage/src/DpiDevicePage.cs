/*
 * A WinForms page for a DPI module port that shows its device image, family, config and revision
 * text, process displays, status and feedback in a sidebar. Setting CurrentModulePort resolves the
 * DPI port and points the timed read at the node's write-enabled value. It then hands the port to
 * each child control and uses the device info's support bits to choose whether the status extender
 * button and the feedback group show. The extender button opens a tool window held in
 * m_statusForm; closing that window clears the field and re-enables the button. Destroying the
 * page's handle closes the window, and disposing the page disposes the timer started in the
 * constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.GUI.ProcessDisplay.DpiProcessDisplay;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.StatusFeedback.DpiStatusFeedback;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.DpiMainPage
{
	public class DpiDevicePage : UserControl, IDevicePage
	{
		private static readonly ILog logger = LogManager.GetLogger(typeof(DpiDevicePage));
		/// <summary>
		/// Holds the extended status window while it is open and null otherwise; the button stays
		/// disabled for that time, so only one window exists.
		/// </summary>
		private Form m_statusForm = null;
		
		private ModulePort m_currentModulePort = null;
		/// <summary>
		/// The port's Module cast with as, so it is null when the module is not a DpiPort.
		/// </summary>
		private DpiPort m_currentDpiPort = null;
		private TimedUpdates m_updates = null;

		private System.ComponentModel.IContainer components = null;
		private ProcessDisplayCollectionControl processDisplayCollectionControl1;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel GUI_Sidebar;
		private DeviceImage GUI_DeviceImage;
		private FamilyText GUI_FamilyText;
		private ConfigText GUI_ConfigText;
		private Revision GUI_Revision;
		private GroupBox GUI_StatusGroupBox;
		private FlowLayoutPanel flowLayoutPanel1;
		private StatusText GUI_StatusText;
		private Button GUI_StatusExtenderButton;
		private GroupBox GUI_FeedbackGroupBox;
		private FeedbackText GUI_FeedbackText;

		#region Construction/Destruction/Initialization

		public DpiDevicePage()
		{
			InitializeComponent();

			// create a timer that periodically refreshes the write-enabled status
			m_updates = new TimedUpdates(new TimeSpan(0, 0, 2), MessagePriority.Priority2, DataInvalidation.UseCache, CallbackData.CreateCallbackDataFromChangedOnly, CallbackFrequency.ReadOnlyOnChange);
			// Updates start before any port is assigned; UpdateCurrentModule fills in the list of
			// values to read.
			m_updates.StartUpdates();
		}

		#endregion

		#region IMainPage Members

		public ModulePort CurrentModulePort
		{
			get
			{
				return m_currentModulePort;
			}
			set
			{
				m_currentModulePort = value;
				m_currentDpiPort = value.Module as DpiPort;
				UpdateCurrentModule();
			}
		}

		/// <summary>
		/// Prefers the Real module over the Virtual one and returns its trimmed family text. It
		/// returns empty when there is no DPI port or the module has no device info or family text.
		/// </summary>
		public string DeviceText
		{
			get
			{
				if (m_currentDpiPort == null)
				{
					return string.Empty;
				}

				Module module = null;

				if (m_currentDpiPort.Real != null)
				{
					module = m_currentDpiPort.Real;
				}
				else
				{
					if (m_currentDpiPort.Virtual != null)
					{
						module = m_currentDpiPort.Virtual;
					}
				}

				IDpiDeviceInfoClass dpiDeviceInfo;
				if (module.Data_TryGetValue(out dpiDeviceInfo) && dpiDeviceInfo.FamilyText != null)
				{
					return dpiDeviceInfo.FamilyText.Trim();
				}

				return string.Empty;
			}
		}

		#endregion

		private void UpdateCurrentModule()
		{
			// Clearing first keeps only the current port's WriteEnabled in the polled list;
			// otherwise values from earlier ports would pile up.
			m_updates.ReadUpdates.Clear();
			m_updates.ReadUpdates.Add(m_currentDpiPort.Node.WriteEnabled);			

			GUI_DeviceImage.CurrentModulePort = m_currentModulePort;
			// Family text is shown only for ports that are not primary.
			GUI_FamilyText.Visible = !m_currentModulePort.IsPrimary;

			GUI_FamilyText.CurrentModulePort = m_currentModulePort;
			GUI_ConfigText.CurrentModulePort = m_currentModulePort;
			GUI_Revision.CurrentModulePort = m_currentModulePort;
			processDisplayCollectionControl1.CurrentModulePort = m_currentModulePort;

			Module module = null;
	
			if (m_currentDpiPort.Real != null)
			{
				module = m_currentDpiPort.Real;
			}
			else
			{
				if (m_currentDpiPort.Virtual != null)
				{
					module = m_currentDpiPort.Virtual;
				}
			}

			IDpiDeviceInfoClass dpiDeviceInfo;
			dpiDeviceInfo = module.Data_GetValue<IDpiDeviceInfoClass>();
		
			// Availability comes from the last read value, while port-lessness comes from the
			// constant options. If the available bit is set, the extender button and feedback
			// group are hidden whatever the connection state.
			bool ProductSupportIDsvailable = (dpiDeviceInfo.SupportBits.LastRead.Value_Data & DpiProductSupportOptions.ProductSupport_Available) != 0;
			bool PortLess = (dpiDeviceInfo.SupportBits.ConstantOptions & DpiProductSupportOptions.Module_IsPortLess) != 0;

			GUI_StatusText.CurrentModulePort = m_currentModulePort;

			if (!ProductSupportIDsvailable)
			{									
				// Handle layout changes when StatusGroupBox size changes
				GUI_Sidebar.RowStyles[GUI_Sidebar.GetCellPosition(GUI_StatusGroupBox).Row].SizeType = SizeType.AutoSize;

				// The button shows only when the node is both online and connected and the module
				// has ports.
				if (m_currentDpiPort.Node.Connection.IsOnline 
					&& m_currentDpiPort.Node.Connection.IsConnected
					&& (! PortLess))
				{
					GUI_StatusExtenderButton.Visible = true;
				}
				else
				{
					GUI_StatusExtenderButton.Visible = false;
					
					if (m_statusForm.IsNotNull())
					{
						// Close raises FormClosed, whose handler nulls the field and re-enables
						// the button.
						m_statusForm.Close();
					}
				}
			}
			else
			{
				GUI_StatusExtenderButton.Visible = false;
				
				if (m_statusForm.IsNotNull())
				{
					m_statusForm.Close();
				}
			}

			if (!ProductSupportIDsvailable)
            {
				// The feedback group shows only when product support is unavailable and the module
				// is not port-less.
				if (PortLess)
				{
					GUI_FeedbackText.Visible = false;
					GUI_FeedbackGroupBox.Visible = false;

					GUI_FeedbackGroupBox.Visible = false;
					
				}
				else
				{
					GUI_FeedbackText.CurrentModulePort = m_currentModulePort;
					GUI_FeedbackText.Visible = true;
					GUI_FeedbackGroupBox.Visible = true;
				}
			}
			else
			{
				GUI_FeedbackGroupBox.Visible = false;
			}			
		}

		private void GUI_StatusExtenderButton_Click(object sender, EventArgs e)
		{
			// Disabled before the window opens so a second click cannot open another one.
			GUI_StatusExtenderButton.Enabled = false;

			DpiStatusFeedback statusFeedback = new DpiStatusFeedback();
			statusFeedback.CurrentModulePort = CurrentModulePort;
			statusFeedback.Dock = DockStyle.Fill;

			string text = DeviceText;

			// The host node's name, when present, replaces the family text in the title. For
			// example, with SortSlot 3 the title reads ExtendedStatus - name Port 3, using the
			// resource strings.
			if (CurrentModulePort.UdcHost.IsNotNull()
				&& CurrentModulePort.UdcHost.NodeInfo.IsNotNull()
				&& (! string.IsNullOrEmpty(CurrentModulePort.UdcHost.NodeInfo.Name))) 
			{
				text = CurrentModulePort.UdcHost.NodeInfo.Name;
			}

			m_statusForm = new Form();
			// Starts at 10 by 10 and grows to fit through AutoSize with GrowOnly.
			m_statusForm.Height = 10;
			m_statusForm.Width = 10;
			m_statusForm.MinimizeBox = false;
			m_statusForm.MaximizeBox = false;
			m_statusForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			m_statusForm.ShowInTaskbar = false;
			m_statusForm.ShowIcon = false;
			m_statusForm.Padding = new Padding(5, 5, 5, 5);
			m_statusForm.BackColor = SystemColors.Window;
			m_statusForm.Text = Properties.Resources.ExtendedStatus + " - " + text + " " + Properties.Resources.Port + " " + CurrentModulePort.SortSlot.ToString();
			m_statusForm.AutoSize = true;
			m_statusForm.AutoSizeMode = AutoSizeMode.GrowOnly;
			m_statusForm.SizeGripStyle = SizeGripStyle.Show;
			m_statusForm.StartPosition = FormStartPosition.CenterParent;
			m_statusForm.Controls.Add(statusFeedback);

			m_statusForm.FormClosed += new FormClosedEventHandler(StatusForm_FormClosed);

			// Non-modal, with this page as owner.
			m_statusForm.Show(this);
		}

		private void StatusForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			m_statusForm = null;
			GUI_StatusExtenderButton.Enabled = true;
		}

		/// <summary>
		/// Closes the status window so it does not outlive the page.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{			
			if (m_statusForm != null)
			{
				m_statusForm.Close();
			}

			base.OnHandleDestroyed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);

			// The timer is disposed only on explicit disposal, after the base class.
			if (disposing)
			{
				if (m_updates != null)
				{
					m_updates.Dispose();
				}
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Sidebar rows 0 to 3 hold the image and texts, row 4 the status box and row 5 the
		/// feedback box. UpdateCurrentModule finds the status row by cell position.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiDevicePage));
			tableLayoutPanel1 = new TableLayoutPanel();
			processDisplayCollectionControl1 = new ProcessDisplayCollectionControl();
			GUI_Sidebar = new TableLayoutPanel();
			GUI_DeviceImage = new DeviceImage();
			GUI_FamilyText = new FamilyText();
			GUI_ConfigText = new ConfigText();
			GUI_Revision = new Revision();
			GUI_StatusGroupBox = new GroupBox();
			flowLayoutPanel1 = new FlowLayoutPanel();
			GUI_StatusText = new StatusText();
			GUI_StatusExtenderButton = new Button();
			GUI_FeedbackGroupBox = new GroupBox();
			GUI_FeedbackText = new FeedbackText();
			tableLayoutPanel1.SuspendLayout();
			GUI_Sidebar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)GUI_DeviceImage).BeginInit();
			GUI_StatusGroupBox.SuspendLayout();
			flowLayoutPanel1.SuspendLayout();
			GUI_FeedbackGroupBox.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(processDisplayCollectionControl1, 1, 1);
			tableLayoutPanel1.Controls.Add(GUI_Sidebar, 0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// processDisplayCollectionControl1
			// 
			resources.ApplyResources(processDisplayCollectionControl1, "processDisplayCollectionControl1");
			processDisplayCollectionControl1.BackColor = Color.Transparent;
			processDisplayCollectionControl1.Name = "processDisplayCollectionControl1";
			// 
			// GUI_Sidebar
			// 
			resources.ApplyResources(GUI_Sidebar, "GUI_Sidebar");
			// The row styles (UpdateCurrentModule sizes the status row): text rows sized to fit, status and
			// feedback sharing the rest; set here since Mono does not take LayoutSettings from resources.
			for (int row = 0; row < GUI_Sidebar.RowCount; row++)
				GUI_Sidebar.RowStyles.Add(new RowStyle(row == 4 || row == 5 ? SizeType.Percent : SizeType.AutoSize, 50F));
			GUI_Sidebar.Controls.Add(GUI_DeviceImage, 0, 0);
			GUI_Sidebar.Controls.Add(GUI_FamilyText, 0, 1);
			GUI_Sidebar.Controls.Add(GUI_ConfigText, 0, 2);
			GUI_Sidebar.Controls.Add(GUI_Revision, 0, 3);
			GUI_Sidebar.Controls.Add(GUI_StatusGroupBox, 0, 4);
			GUI_Sidebar.Controls.Add(GUI_FeedbackGroupBox, 0, 5);
			GUI_Sidebar.Name = "GUI_Sidebar";
			tableLayoutPanel1.SetRowSpan(GUI_Sidebar, 2);
			// 
			// GUI_DeviceImage
			// 
			resources.ApplyResources(GUI_DeviceImage, "GUI_DeviceImage");
			GUI_DeviceImage.FixedHeight = false;
			GUI_DeviceImage.Location = new Point(0, 7);
			GUI_DeviceImage.Margin = new Padding(0, 7, 0, 7);
			GUI_DeviceImage.MaximumSize = new Size(125, 250);
			GUI_DeviceImage.Name = "GUI_DeviceImage";
			GUI_DeviceImage.Size = new Size(125, 50);
			GUI_DeviceImage.SizeMode = PictureBoxSizeMode.AutoSize;
			GUI_DeviceImage.TabIndex = 5;
			GUI_DeviceImage.TabStop = false;
			// 
			// GUI_FamilyText
			// 
			resources.ApplyResources(GUI_FamilyText, "GUI_FamilyText");
			GUI_FamilyText.Name = "GUI_FamilyText";
			// 
			// GUI_ConfigText
			// 
			resources.ApplyResources(GUI_ConfigText, "GUI_ConfigText");
			GUI_ConfigText.Name = "GUI_ConfigText";
			// 
			// GUI_Revision
			// 
			resources.ApplyResources(GUI_Revision, "GUI_Revision");
			GUI_Revision.Name = "GUI_Revision";
			GUI_Revision.ShowRevisionLabel = false;
			// 
			// GUI_StatusGroupBox
			// 
			resources.ApplyResources(GUI_StatusGroupBox, "GUI_StatusGroupBox");
			GUI_StatusGroupBox.Controls.Add(flowLayoutPanel1);
			GUI_StatusGroupBox.MinimumSize = new Size(0, 48);
			GUI_StatusGroupBox.Name = "GUI_StatusGroupBox";
			GUI_StatusGroupBox.TabStop = false;
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
			flowLayoutPanel1.Controls.Add(GUI_StatusText);
			flowLayoutPanel1.Controls.Add(GUI_StatusExtenderButton);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// GUI_StatusText
			// 
			resources.ApplyResources(GUI_StatusText, "GUI_StatusText");
			GUI_StatusText.Name = "GUI_StatusText";
			// 
			// GUI_StatusExtenderButton
			// 
			resources.ApplyResources(GUI_StatusExtenderButton, "GUI_StatusExtenderButton");
			GUI_StatusExtenderButton.Name = "GUI_StatusExtenderButton";
			GUI_StatusExtenderButton.UseVisualStyleBackColor = true;
			GUI_StatusExtenderButton.Click += new EventHandler(GUI_StatusExtenderButton_Click);
			// 
			// GUI_FeedbackGroupBox
			// 
			resources.ApplyResources(GUI_FeedbackGroupBox, "GUI_FeedbackGroupBox");
			GUI_FeedbackGroupBox.Controls.Add(GUI_FeedbackText);
			GUI_FeedbackGroupBox.MinimumSize = new Size(0, 39);
			GUI_FeedbackGroupBox.Name = "GUI_FeedbackGroupBox";
			GUI_FeedbackGroupBox.TabStop = false;
			// 
			// GUI_FeedbackText
			// 
			resources.ApplyResources(GUI_FeedbackText, "GUI_FeedbackText");
			GUI_FeedbackText.Name = "GUI_FeedbackText";
			// 
			// DpiDevicePage
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Inherit;
			BackColor = Color.Transparent;
			Controls.Add(tableLayoutPanel1);
			Name = "DpiDevicePage";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			GUI_Sidebar.ResumeLayout(false);
			GUI_Sidebar.PerformLayout();
			((System.ComponentModel.ISupportInitialize)GUI_DeviceImage).EndInit();
			GUI_StatusGroupBox.ResumeLayout(false);
			GUI_StatusGroupBox.PerformLayout();
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			GUI_FeedbackGroupBox.ResumeLayout(false);
			GUI_FeedbackGroupBox.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}
}
