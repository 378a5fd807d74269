/*
 * A WinForms page that shows the sidebar of info controls for one DSI module port and can open a
 * separate tool window with extended status. Setting CurrentModulePort stores the port and its
 * module, then UpdateCurrentModule passes the port to each child control. It also sets the family
 * text, the status extender button and the feedback row from the module's support bits, drive role
 * and connection state. The extender button creates a single floating form held in m_statusForm,
 * and its FormClosed handler clears that field and re-enables the button. InitializeComponent has
 * to run first, because it builds the row styles that UpdateCurrentModule indexes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.DsiMainPage
{
    public class DsiDevicePage : UserControl, IMainPage.IDevicePage
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(DsiDevicePage));

        /// <summary>
        /// The open extended-status window, or null when none is open; while it is non-null the
        /// extender button stays disabled.
        /// </summary>
        Form m_statusForm = null;
        BRIROTO.DataModel.Module m_currentModule;
        ModulePort m_currentModulePort;

        public DsiDevicePage()
        {
            InitializeComponent();
          
        }

        public ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            set
            {
                m_currentModulePort = value;
                // Every assignment, including re-assigning the same port, reruns
                // UpdateCurrentModule, so setting the port again refreshes the child controls and
                // the visibility rules.
                m_currentModule = value.Module as BRIROTO.DataModel.Module;

                UpdateCurrentModule();
            }
        }

        public string DeviceText
        {
            get
            {
                IDsiDeviceInfo deviceInfo;
                // TryGetValue gives modules without device info an empty string instead of a
                // lookup result; the family text is trimmed of surrounding whitespace.
                if (m_currentModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                {
                    return deviceInfo.FamilyText.Trim();
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        private void UpdateCurrentModule()
        {
            GUI_DeviceImage.CurrentModulePort = m_currentModulePort;

            // The family text is hidden only when all three hold: the module is the node's primary
            // module, it is a drive, and the node is not multi-drive. Any other combination shows
            // it.
            if (m_currentModule == m_currentModule.Node.PrimaryModule &&
                ((IDsiNode)m_currentModule.Node).IsDrive(m_currentModule.ModuleID) && 
                !((IDsiNode)m_currentModule.Node).IsMultiDrive)
            {
                // The Family Text is the same as the Device text so don't show it.
                GUI_FamilyText.Visible = false;
            }
            else
            {
                GUI_FamilyText.Visible = true;
            }
            
            GUI_FamilyText.CurrentModulePort = m_currentModulePort;
           
            GUI_ConfigText.CurrentModulePort = m_currentModulePort;
            GUI_SeriesText.CurrentModulePort = m_currentModulePort;
            GUI_Revision.CurrentModulePort = m_currentModulePort;

            // Unlike DeviceText, this uses Data_GetValue with no fallback, so this path expects
            // the module to carry device info.
            var deviceInfo = m_currentModule.Data_GetValue<IDsiDeviceInfo>();

            // The DS_INDEPENDANT_STEPPER bit of the last-read support bits marks a module without
            // a sensor; this one flag drives both the extender button and the feedback row below.
            bool noSensor = EnumHelper.IsBitSetUInt16(deviceInfo.SupportBits.LastRead.Value_Data,
                                          DsiSupportBits.DS_INDEPENDANT_STEPPER);

            bool isDrive = ((IDsiNode)m_currentModule.Node).IsDrive(m_currentModule.ModuleID);
            GUI_StatusText.CurrentModulePort = m_currentModulePort;
            // The button appears only with a sensor, an online and connected connection, and a
            // drive module. Otherwise it is hidden and any open status form is closed, and closing
            // runs StatusForm_FormClosed.
            if (!noSensor)
            {
                if (m_currentModule.Node.Connection.IsOnline && m_currentModule.Node.Connection.IsConnected &&
                    ((IDsiNode)m_currentModule.Node).IsDrive(m_currentModule.ModuleID))
                {
                    GUI_StatusExtenderButton.Visible = true;
                }
                else
                {
                    GUI_StatusExtenderButton.Visible = false;

                    if (m_statusForm.IsNotNull())
                    {
                        // If disconnected, close the external status form
                        m_statusForm.Close();
                    }
                }
            }
            else
            {
                GUI_StatusExtenderButton.Visible = false;

                if (m_statusForm.IsNotNull())
                {
                    // No extended status without a sensor, close the external status form
                    m_statusForm.Close();
                }
            }

            // The feedback row has three cases. A drive with a sensor gets an auto-sized row with
            // visible controls. A non-drive with a sensor gets hidden controls and a zero-height
            // row. A module without a sensor gets a zero-height row only.
            if (!noSensor)
            {
                if (isDrive)
                {
                    GUI_FeedbackText.CurrentModulePort = m_currentModulePort;
                    GUI_FeedbackText.Visible = true;
                    GUI_FeedbackGroupBox.Visible = true;
                    // A drive with a sensor gets an auto-sized feedback row, and the feedback
                    // controls are shown again after a refresh that hid them.
                    GUI_Sidebar.RowStyles[GUI_Sidebar.GetCellPosition(GUI_FeedbackGroupBox).Row].SizeType = SizeType.AutoSize;
                }
                else
                {
                    GUI_FeedbackText.Visible = false;
                    GUI_FeedbackGroupBox.Visible = false;
                    GUI_Sidebar.RowStyles[GUI_Sidebar.GetCellPosition(GUI_FeedbackGroupBox).Row].SizeType = SizeType.Absolute;
                    GUI_Sidebar.RowStyles[GUI_Sidebar.GetCellPosition(GUI_FeedbackGroupBox).Row].Height = 0;
                }
            }
            else
            {
                // The visibility flags are left as they were here; the zero-height absolute row is
                // what hides the group box.
                GUI_Sidebar.RowStyles[GUI_Sidebar.GetCellPosition(GUI_FeedbackGroupBox).Row].SizeType = SizeType.Absolute;
                GUI_Sidebar.RowStyles[GUI_Sidebar.GetCellPosition(GUI_FeedbackGroupBox).Row].Height = 0;
            }
        }

        private void GUI_StatusExtenderButton_Click(object sender, EventArgs e)
        {
            // Disabling the button keeps a second status form from being opened while one exists;
            // StatusForm_FormClosed enables it again.
            GUI_StatusExtenderButton.Enabled = false;
            StatusFeedback.DsiStatusFeedback.DsiStatusFeedback sfe = new StatusFeedback.DsiStatusFeedback.DsiStatusFeedback();
            sfe.CurrentModulePort = m_currentModulePort;
            sfe.Dock = System.Windows.Forms.DockStyle.Fill;
            m_statusForm = new Form();
            // A 10x10 start combined with AutoSize and GrowOnly lets the form expand to fit the
            // docked feedback control instead of using a fixed size.
            m_statusForm.Height = 10;
            m_statusForm.Width = 10;

            // The title host defaults to the device family text. It is replaced by the host node
            // name only when UdcHost, its NodeInfo and a non-empty Name all exist.
            string host = DeviceText;

            if (CurrentModulePort.UdcHost.IsNotNull() && CurrentModulePort.UdcHost.NodeInfo.IsNotNull() &&
                !string.IsNullOrEmpty(CurrentModulePort.UdcHost.NodeInfo.Name))
            {
                host = CurrentModulePort.UdcHost.NodeInfo.Name;
            }

            m_statusForm.MinimizeBox = false;
            m_statusForm.MaximizeBox = false;
            m_statusForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            m_statusForm.ShowInTaskbar = false;
            m_statusForm.ShowIcon = false;
            m_statusForm.Padding = new Padding(5, 5, 5, 5);
            m_statusForm.BackColor = System.Drawing.SystemColors.Window;
            // The title reads as ExtendedStatus, " - ", the host, then Port and the SortSlot
            // number; for slot 3 it ends in "Port 3".
            m_statusForm.Text = BRIROTO.GUI.MainPage.DsiMainPage.Properties.Resources.ExtendedStatus + " - " + host + " " + BRIROTO.GUI.MainPage.DsiMainPage.Properties.Resources.Port + " " + CurrentModulePort.SortSlot.ToString();
            m_statusForm.AutoSize = true;
            m_statusForm.AutoSizeMode = AutoSizeMode.GrowOnly;
            m_statusForm.SizeGripStyle = SizeGripStyle.Show;
            m_statusForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            m_statusForm.Controls.Add(sfe);
            m_statusForm.FormClosed += StatusForm_FormClosed;
            m_statusForm.HelpRequested += new HelpEventHandler(m_statusForm_HelpRequested);
            // Show with this as owner opens a modeless owned window, so the page stays usable
            // while the form is open.
            m_statusForm.Show(this);
        }

        void m_statusForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (m_currentModulePort.UdcHost.IsNotNull())
            {
                // Pressing help in the status form opens the DeviceDetails topic, and only when
                // the port has a UdcHost.
                m_currentModulePort.UdcHost.DisplayHelpTopic("DeviceDetails");
            }
        }

        void StatusForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the field lets UpdateCurrentModule and OnHandleDestroyed skip closing a
            // form that is already gone.
            m_statusForm = null;
            GUI_StatusExtenderButton.Enabled = true;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // IMPORTANT: This is to ensure that the external status form gets closed when
            // this page goes away.
            if (m_statusForm != null)
            {
                // Close raises FormClosed, which clears m_statusForm and re-enables the button
                // before the base handler runs.
                m_statusForm.Close();
            }
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit Dispose (disposing true), not from
            // finalization.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiDevicePage));
            this.GUI_Sidebar = new System.Windows.Forms.TableLayoutPanel();
            this.GUI_DeviceImage = new BRIROTO.GUI.InfoControls.DsiInfoControls.DeviceImage();
            this.GUI_FamilyText = new BRIROTO.GUI.InfoControls.DsiInfoControls.FamilyText();
            this.GUI_ConfigText = new BRIROTO.GUI.InfoControls.DsiInfoControls.ConfigText();
            this.GUI_SeriesText = new BRIROTO.GUI.InfoControls.DsiInfoControls.SeriesText();
            this.GUI_Revision = new BRIROTO.GUI.InfoControls.DsiInfoControls.Revision();
            this.GUI_StatusGroupBox = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.GUI_StatusText = new BRIROTO.GUI.InfoControls.DsiInfoControls.StatusText();
            this.GUI_StatusExtenderButton = new System.Windows.Forms.Button();
            this.GUI_FeedbackGroupBox = new System.Windows.Forms.GroupBox();
            this.GUI_FeedbackText = new BRIROTO.GUI.InfoControls.DsiInfoControls.FeedbackText();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.GUI_Sidebar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GUI_DeviceImage)).BeginInit();
            this.GUI_StatusGroupBox.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.GUI_FeedbackGroupBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // GUI_Sidebar
            // 
            resources.ApplyResources(this.GUI_Sidebar, "GUI_Sidebar");
            // The row styles (UpdateCurrentModule sizes the feedback row): text rows sized to fit, status and
            // feedback sharing the rest; set here since Mono does not take LayoutSettings from resources.
            for (int row = 0; row < this.GUI_Sidebar.RowCount; row++)
                this.GUI_Sidebar.RowStyles.Add(new RowStyle(row == 5 || row == 6 ? SizeType.Percent : SizeType.AutoSize, 50F));
            this.GUI_Sidebar.Controls.Add(this.GUI_DeviceImage, 0, 0);
            this.GUI_Sidebar.Controls.Add(this.GUI_FamilyText, 0, 1);
            this.GUI_Sidebar.Controls.Add(this.GUI_ConfigText, 0, 2);
            this.GUI_Sidebar.Controls.Add(this.GUI_SeriesText, 0, 3);
            this.GUI_Sidebar.Controls.Add(this.GUI_Revision, 0, 4);
            this.GUI_Sidebar.Controls.Add(this.GUI_StatusGroupBox, 0, 5);
            this.GUI_Sidebar.Controls.Add(this.GUI_FeedbackGroupBox, 0, 6);
            this.GUI_Sidebar.Name = "GUI_Sidebar";
            this.tableLayoutPanel1.SetRowSpan(this.GUI_Sidebar, 2);
            // 
            // GUI_DeviceImage
            // 
            resources.ApplyResources(this.GUI_DeviceImage, "GUI_DeviceImage");
            this.GUI_DeviceImage.FixedHeight = false;
            this.GUI_DeviceImage.Location = new System.Drawing.Point(0, 7);
            this.GUI_DeviceImage.Margin = new System.Windows.Forms.Padding(0, 7, 0, 7);
            this.GUI_DeviceImage.MaximumSize = new System.Drawing.Size(125, 250);
            this.GUI_DeviceImage.Name = "GUI_DeviceImage";
            this.GUI_DeviceImage.Size = new System.Drawing.Size(125, 50);
            this.GUI_DeviceImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.GUI_DeviceImage.TabIndex = 5;
            this.GUI_DeviceImage.TabStop = false;
            // 
            // GUI_FamilyText
            // 
            resources.ApplyResources(this.GUI_FamilyText, "GUI_FamilyText");
            this.GUI_FamilyText.Name = "GUI_FamilyText";
            // 
            // GUI_ConfigText
            // 
            resources.ApplyResources(this.GUI_ConfigText, "GUI_ConfigText");
            this.GUI_ConfigText.Name = "GUI_ConfigText";
            // 
            // GUI_SeriesText
            // 
            resources.ApplyResources(this.GUI_SeriesText, "GUI_SeriesText");
            this.GUI_SeriesText.Name = "GUI_SeriesText";
            // 
            // GUI_Revision
            // 
            resources.ApplyResources(this.GUI_Revision, "GUI_Revision");
            this.GUI_Revision.Name = "GUI_Revision";
            this.GUI_Revision.ShowRevisionLabel = false;
            // 
            // GUI_StatusGroupBox
            // 
            resources.ApplyResources(this.GUI_StatusGroupBox, "GUI_StatusGroupBox");
            this.GUI_StatusGroupBox.Controls.Add(this.flowLayoutPanel1);
            this.GUI_StatusGroupBox.MinimumSize = new System.Drawing.Size(0, 48);
            this.GUI_StatusGroupBox.Name = "GUI_StatusGroupBox";
            this.GUI_StatusGroupBox.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.GUI_StatusText);
            this.flowLayoutPanel1.Controls.Add(this.GUI_StatusExtenderButton);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // GUI_StatusText
            // 
            resources.ApplyResources(this.GUI_StatusText, "GUI_StatusText");
            this.GUI_StatusText.Name = "GUI_StatusText";
            // 
            // GUI_StatusExtenderButton
            // 
            resources.ApplyResources(this.GUI_StatusExtenderButton, "GUI_StatusExtenderButton");
            this.GUI_StatusExtenderButton.Name = "GUI_StatusExtenderButton";
            this.GUI_StatusExtenderButton.UseVisualStyleBackColor = true;
            this.GUI_StatusExtenderButton.Click += new System.EventHandler(this.GUI_StatusExtenderButton_Click);
            // 
            // GUI_FeedbackGroupBox
            // 
            resources.ApplyResources(this.GUI_FeedbackGroupBox, "GUI_FeedbackGroupBox");
            this.GUI_FeedbackGroupBox.Controls.Add(this.GUI_FeedbackText);
            this.GUI_FeedbackGroupBox.MinimumSize = new System.Drawing.Size(0, 39);
            this.GUI_FeedbackGroupBox.Name = "GUI_FeedbackGroupBox";
            this.GUI_FeedbackGroupBox.TabStop = false;
            // 
            // GUI_FeedbackText
            // 
            resources.ApplyResources(this.GUI_FeedbackText, "GUI_FeedbackText");
            this.GUI_FeedbackText.Name = "GUI_FeedbackText";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.GUI_Sidebar, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // DsiDevicePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DsiDevicePage";
            this.GUI_Sidebar.ResumeLayout(false);
            this.GUI_Sidebar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GUI_DeviceImage)).EndInit();
            this.GUI_StatusGroupBox.ResumeLayout(false);
            this.GUI_StatusGroupBox.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.GUI_FeedbackGroupBox.ResumeLayout(false);
            this.GUI_FeedbackGroupBox.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel GUI_Sidebar;
        private InfoControls.DsiInfoControls.DeviceImage GUI_DeviceImage;
        private InfoControls.DsiInfoControls.FamilyText GUI_FamilyText;
        private InfoControls.DsiInfoControls.ConfigText GUI_ConfigText;
        private InfoControls.DsiInfoControls.SeriesText GUI_SeriesText;
        private InfoControls.DsiInfoControls.Revision GUI_Revision;
        private GroupBox GUI_StatusGroupBox;
        private FlowLayoutPanel flowLayoutPanel1;
        private InfoControls.DsiInfoControls.StatusText GUI_StatusText;
        private Button GUI_StatusExtenderButton;
        private GroupBox GUI_FeedbackGroupBox;
        private InfoControls.DsiInfoControls.FeedbackText GUI_FeedbackText;
        private TableLayoutPanel tableLayoutPanel1;
    }
}
