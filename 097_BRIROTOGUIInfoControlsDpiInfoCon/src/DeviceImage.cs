using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using BRIROTO.GUI.InfoControls.DpiInfoControls.Properties;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.ActionButton;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    #pragma warning disable 1587
    /// <summary>
    /// A picture box derived control for displaying an image stored in a device
    /// </summary>
    #pragma warning restore 1587
    public class DeviceImage : PictureBox, IModuleControl
    {
        /// <summary>
        /// Set together with m_CurrentDpiPort by the CurrentModulePort setter; m_WorkingModule is
        /// the module the image is read from.
        /// </summary>
        private ModulePort m_CurrentModulePort = null;
        private DpiPort m_CurrentDpiPort = null;

        private Module m_WorkingModule;

        [EditorBrowsable(EditorBrowsableState.Always),
         DefaultValue(true)]
        private bool fixedHeight;

        private Image originalImage;

        private IContainer components;

        #region --- Constructor ---
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceImage"/> class.
        /// </summary>
        public DeviceImage()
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
                // Requires a non-null port whose Module is a DpiPort. Otherwise the Real check
                // below throws a NullReferenceException.
                m_CurrentModulePort = value;
                m_CurrentDpiPort = (value.Module as DpiPort);

                // The real module wins over the virtual one. If neither exists, RefreshImage
                // returns early and the previous image stays shown.
                m_WorkingModule = null;
                if (m_CurrentDpiPort.Real != null)
                    m_WorkingModule = m_CurrentDpiPort.Real;
                else if (m_CurrentDpiPort.Virtual != null)
                    m_WorkingModule = m_CurrentDpiPort.Virtual;

                RefreshImage();
            }
        }
        #endregion
        #region --- Public Properties ---
        /// <summary>
        /// Used to specify if a fixed height is used when resizing the control. 
        /// If the property is not set, then the control resizes using a fixed width.
        /// </summary>
        /// <value><c>true</c> if [fixed height]; otherwise, <c>false</c>.</value>
        public bool FixedHeight
        {
            [DebuggerStepThrough]
            get { return fixedHeight; }
            [DebuggerStepThrough]
            set { fixedHeight = value; }
        }
        #endregion

        #region --- Public Methods ---

        /// <summary>
        /// Refreshes the image displayed in the control.
        /// </summary>
        public void RefreshImage()
        {
            if (m_WorkingModule == null)
                return;

            // Attempt to retrieve the image from the device,
            IDpiDeviceInfoClass dpiDevice;
            if (m_WorkingModule.Data_TryGetValue(out dpiDevice))
            {
                originalImage = dpiDevice.Image;
            }
            else
            {
                // A 1x1 bitmap rather than null means the size arithmetic below never divides by a
                // zero or missing image dimension.
                originalImage = new Bitmap(1, 1);
            }

            // If the product image was not set by the device, a 1px x 1px .Bitmap will be used
            if (originalImage == null)
            {
                originalImage = new Bitmap(1, 1);
            }

            // Display the image
            this.Image = originalImage;

            // If the control match the size of the image, 
            if (FixedHeight)
                Width = (int)((float)Height / originalImage.Height * originalImage.Width);
            else
                Height = (int)((float)Width / originalImage.Width * originalImage.Height);
                
            // Then scale it down to match the dimensions of the control
            if (originalImage.Width > Width || originalImage.Height > Height)
            {
                int w = originalImage.Width;
                int h = originalImage.Height;

                // Attempt to preserve aspect ratio
                float aspectRatio = 0;
                // Pins whichever side overflows the control most and derives the other from the
                // ratio. For example, 200x100 into 120x60 ties at 1.67, so the else branch runs:
                // ratio 0.5, h = 60, w = round(60 / 0.5) = 120.
                if (((float)w / Width) > ((float)h / Height))
                {
                    aspectRatio = w / (float)h;
                    w = Width;
                    h = Convert.ToInt32(Math.Round(w / aspectRatio));
                }
                else
                {
                    aspectRatio = h / (float)w;
                    h = Height;
                    w = Convert.ToInt32(Math.Round(h / aspectRatio));
                }

                // The thumbnail replaces only the displayed Image; originalImage keeps the
                // unscaled source.
                Image = Image.GetThumbnailImage(w, h, null, IntPtr.Zero);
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region --- Designer ---
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceImage));
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
