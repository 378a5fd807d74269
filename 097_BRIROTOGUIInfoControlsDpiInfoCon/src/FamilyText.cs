using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.ActionButton;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    #pragma warning disable 1587
    /// <summary>
    /// A Label derived control used to display a particular device's name.
    /// </summary>
    #pragma warning restore 1587
    public class FamilyText : Label, IModuleControl
    {
        private ModulePort m_CurrentModulePort = null;
        private DpiPort m_CurrentDpiPort = null;
        
        private Module m_WorkingModule;

        private IContainer components;

        #region --- Constructor ---
        /// <summary>
        /// Initializes a new instance of the <see cref="FamilyText"/> class.
        /// </summary>
        public FamilyText()
        {
            InitializeComponent();
        }
        #endregion

        #region --- Interface Implementation ---
        /// <summary>
        /// Returns the current module port.
        /// </summary>
        public ModulePort CurrentModulePort
        {
            [DebuggerStepThrough]
            get
            {
                return m_CurrentModulePort;
            }
            [DebuggerStepThrough]
            set
            {
                // Requires a non-null port whose Module is a DpiPort. The real module wins over
                // the virtual one.
                m_CurrentModulePort = value;
                m_CurrentDpiPort = (value.Module as DpiPort);

                m_WorkingModule = null;
                if (m_CurrentDpiPort.Real != null)
                    m_WorkingModule = m_CurrentDpiPort.Real;
                else if (m_CurrentDpiPort.Virtual != null)
                    m_WorkingModule = m_CurrentDpiPort.Virtual;

                RefreshText();
            }
        }
        #endregion

        #region --- Public Methods ---
        /// <summary>
        /// Refreshes the text.
        /// </summary>
        public void RefreshText()
        {
            // No module leaves the previous text in place.
            if (m_WorkingModule == null)
                return;

            // Attempt to get the actual device name from the device info class.
            IDpiDeviceInfoClass dpiDevice;
            // Missing device info and a null family text both fall through to the fallback text.
            if (m_WorkingModule.Data_TryGetValue(out dpiDevice) &&
                dpiDevice.FamilyText != null)
            {
                Text = dpiDevice.FamilyText.Trim(); // Make sure there are no blanks.
            }
            else
            {
                Text = "Unknown Device Type";
            }
        }


        #endregion

        #region --- Disposal ---
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region --- Designer ---
        /// <summary>
        /// UseMnemonic is off so an '&amp;' in the family name shows literally.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FamilyText));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            UseMnemonic = false;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
