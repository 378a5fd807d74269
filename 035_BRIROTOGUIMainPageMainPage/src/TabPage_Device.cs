/*
 * Shows one device module as a tab page: a Device_Main wrapper filled with a device-specific
 * UserControl that is created by reflection from the type given to the constructor. SetupPage
 * builds the page the first time a port with a module is assigned, and later assignments only
 * refresh it through RefreshInformation. Gradient, view group and device name are kept in fields
 * and pushed to the wrapper whenever it exists, so values set before it is built are copied in
 * when SetupPage creates it. Commands and resize notices are forwarded to the wrapper.
 */
using System;
using System.Windows.Forms;
using BRIROTO.GUI;
using BRIROTO.ActionButton;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.MainPage.MainPage.Properties;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.MainPage
{
    public class TabPage_Device : TabPage, IModuleControl
    {
        private MainPage m_owner;
        private IBaseUserControl.IUDCHost m_udcHost;
        private IWin32Window m_Win32Window = null;

        /// <summary>
        /// This is the concrete UserControl type created in SetupPage. It must also implement
        /// IDevicePage, or the page shows the unsupported-device label.
        /// </summary>
        private Type m_DevicePageType;
        private UserControl m_DevicePage = null;
        private IDeviceMain GUI_Device_Main = null;
        private Gradient m_BackgroundGradient = null;

        private ModulePort m_CurrentModulePort = null;
        private String m_strDeviceName = string.Empty;
        /// <summary>
        /// Stays -1 until a port with a module is assigned. After that it holds the port's SortSlot
        /// and appears in the wrapper's device name.
        /// </summary>
        private int m_nSlot = -1;
        private int m_nViewGroupID = -1;

        private System.ComponentModel.IContainer components = null;

        public IWin32Window Win32Window
        {
            get { return m_Win32Window; }
            set { m_Win32Window = value; }
        }

        public UserControl DevicePage
        {
            get { return m_DevicePage; }
            set { m_DevicePage = value; }
        }

        public Gradient BackgroundGradient
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_BackgroundGradient; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_BackgroundGradient = value;
                if (GUI_Device_Main != null)
                    GUI_Device_Main.BackgroundGradient = m_BackgroundGradient;
            }
        }

        public string DeviceName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_strDeviceName; }
            set
            {
                m_strDeviceName = value;
                // The name reaches the wrapper at once only if the wrapper already exists. Before
                // that it is only stored, and SetupPage applies it.
                UpdateDevice_MainDeviceName();
            }
        }

        public int Slot
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_nSlot; }
        }

        public int ViewGroupID
        {
            get { return m_nViewGroupID; }
            set
            {
                m_nViewGroupID = value;
                if (GUI_Device_Main != null)
                {
                    GUI_Device_Main.ViewGroupID = m_nViewGroupID;
                }
            }
        }

        public TabPage_Device(Type setDevicePageType, IBaseUserControl.IUDCHost udcHost, MainPage owner)
        {
            m_owner = owner;
            m_udcHost = udcHost;
            m_DevicePageType = setDevicePageType;
            InitializeComponent();
            // No port has been set yet, so this first call only shows the unsupported-device
            // label. The real page is built when CurrentModulePort is assigned.
            SetupPage();
        }

        public void SetupPage()
        {
            // Returns before anything is cleared or created, so GUI_Device_Main keeps whatever
            // value it had.
            if (CurrentModulePort.IsNull() || CurrentModulePort.Module == null)
            {
                UnsupportedDevice();
                return;
            }

            // Removes the earlier label or content so that a rebuild does not stack controls.
            this.Controls.Clear();

            //Setup Slot number
            this.Text = CurrentModulePort.SortSlot.ToString() + " - ";

            //Create GUI_Device_Main
            GUI_Device_Main = new Device_Main(m_udcHost, m_owner);
            // Settings held by this page are copied into the new wrapper here, because the
            // property setters only forward when a wrapper already exists.
            GUI_Device_Main.Win32Window = m_Win32Window;
            GUI_Device_Main.ViewGroupID = ViewGroupID;


            GUI_Device_Main.Dock = DockStyle.Fill;
            GUI_Device_Main.BackgroundGradient = m_BackgroundGradient;
            UpdateDevice_MainDeviceName();
            GUI_Device_Main.CurrentModulePort = CurrentModulePort;

            if (m_DevicePageType != null)
            {
                // The type needs a public parameterless constructor. The instance is kept only if
                // it is both a UserControl and an IDevicePage.
                Object devicePage = Activator.CreateInstance(m_DevicePageType);
                // The device page receives the port before its DeviceText is appended, so the
                // title, such as "3 - " followed by that text, can reflect the port.
                if (devicePage is UserControl && devicePage is IMainPage.IDevicePage)
                {
                    (devicePage as IMainPage.IDevicePage).CurrentModulePort = CurrentModulePort;

                    //Setup Slot number
                    this.Text += (devicePage as IMainPage.IDevicePage).DeviceText;
                    m_DevicePage = devicePage as UserControl;
                    m_DevicePage.Dock = DockStyle.Fill;
                    GUI_Device_Main.SetContentControl(m_DevicePage);
                }
                else
                {
                    // The wrapper was already created here but is not added to Controls. It stays
                    // assigned, so the forwarding methods still reach it.
                    UnsupportedDevice();
                    return;
                }
            }
            else
            {
                UnsupportedDevice();
                return;
            }

            // The wrapper is added last, once it is fully configured with its content.
            this.Controls.Add(GUI_Device_Main as Device_Main);

        }

        /// <summary>
        /// Setup TabPage_Device to display information about an unknown device.
        /// </summary>
        private void UnsupportedDevice()
        {
            // Appends to the current title, giving for example "3 - " followed by the
            // unknown-device text. The label is added without clearing existing controls.
            this.Text += Resources.UnknownDevice;
            Label label = new Label();
            label.Text = Resources.UnsupportedDevice;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            this.Controls.Add(label);
        }

        public ModulePort CurrentModulePort
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_CurrentModulePort; }
            set
            {
                // Captured before the field changes. It is true only if a port with a module was
                // already set, meaning the page was built once and now only needs a refresh.
                bool bRefresh = m_CurrentModulePort.IsNotNull() && m_CurrentModulePort.Module.IsNotNull();

                m_CurrentModulePort = value;
                // A port without a module leaves the slot and the page as they were.
                if (m_CurrentModulePort.Module != null)
                {
                    m_nSlot = m_CurrentModulePort.SortSlot;
                    if (bRefresh)
                    {
                        RefreshInformation();
                        return;
                    }

                    SetupPage();
                }
            }
        }

        private void UpdateDevice_MainDeviceName()
        {
            if (GUI_Device_Main != null)
                GUI_Device_Main.DeviceName = m_strDeviceName + " " + Resources.Port + " " + Slot.ToString();
        }

        public void RefreshInformation()
        {
            // Nothing is updated while the current port has no module.
            if (m_CurrentModulePort.Module == null)
                return;


            if (GUI_Device_Main != null)
            {
                GUI_Device_Main.CurrentModulePort = CurrentModulePort;
            }

            // The title is rebuilt from the slot instead of appended to, so repeated refreshes do
            // not make it grow.
            this.Text = CurrentModulePort.SortSlot.ToString() + " - ";
            UpdateDevice_MainDeviceName();
            // Without a device page, a full SetupPage build is done instead.
            if (m_DevicePage != null)
            {
                // Only a DevicePage assigned from outside can fail this test, because SetupPage
                // stores only IDevicePage instances.
                if (m_DevicePage is IMainPage.IDevicePage)
                {
                    (m_DevicePage as IMainPage.IDevicePage).CurrentModulePort = CurrentModulePort;
                    this.Text += ((m_DevicePage as IMainPage.IDevicePage).DeviceText);
                }
                else
                    UnsupportedDevice();
            }
            else
                SetupPage();
        }

        #region IMainPage IDevicePage Methods

        /// <summary>
        /// These three methods forward to the wrapper and need SetupPage to have created it; until
        /// then GUI_Device_Main is null.
        /// </summary>
        internal void MainResized()
        {
            GUI_Device_Main.MainResized();
        }


        internal void ExecuteCommand(GeneralCommandTypes command)
        {
            GUI_Device_Main.ExecuteCommand(command);
        }

        internal bool QueryCommand(GeneralCommandTypes command)
        {
            return GUI_Device_Main.QueryCommand(command);
        }


        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal, then lets the base class
            // release the tab page.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the page's resources under the "$this" key and sets a white background while
        /// layout is suspended. ResumeLayout(false) then resumes without forcing an immediate
        /// layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabPage_Device));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// IDeviceMain is an interface that acts as a wrapper for Device_Main. It takes the outward actions performed on Device_Main
    /// and passes them on to the internal pages.
    /// </summary>
    internal interface IDeviceMain : IModuleControl
    {
        IWin32Window Win32Window
        {
            get;
            set;
        }

        String DeviceName
        {
            get;
            set;
        }

        Gradient BackgroundGradient
        {
            get;
            set;
        }

        int ViewGroupID
        {
            get;
            set;
        }

        /// <summary>
        /// Declared here so TabPage_Device can dock the wrapper through the interface without a
        /// cast.
        /// </summary>
        DockStyle Dock
        {
            get;
            set;
        }

        /// <summary>
        /// Receives the device-specific UserControl that fills the wrapper.
        /// </summary>
        void SetContentControl(UserControl usercontrol);

        void MainResized();

        void ExecuteCommand(GeneralCommandTypes command);

        bool QueryCommand(GeneralCommandTypes command);
    }
}
