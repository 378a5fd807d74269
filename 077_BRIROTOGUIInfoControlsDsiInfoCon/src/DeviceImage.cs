using System;
using System.ComponentModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using MyImage = System.Drawing.Image;
using BRIROTO.ActionButton;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    /// <summary>
    /// A PictureBox that shows the image from the current module's DSI device info and keeps its
    /// aspect ratio. Setting CurrentModulePort stores the port, takes its module as Module and
    /// calls RefreshImage. RefreshImage falls back to a 1x1 bitmap when there is no image. It then
    /// derives one side of the control from the other, as FixedHeight says. If the image still
    /// exceeds the control, it is scaled down to a thumbnail.
    /// </summary>
    public class DeviceImage:System.Windows.Forms.PictureBox, IModuleControl
    {
        #region Fields
        private ModulePort m_CurrentModulePort;
        private Module m_CurrentModule;
        /// <summary>
        /// Attributes do not initialise a field, so fixedHeight starts false and the width-driven
        /// branch is used until FixedHeight is set.
        /// </summary>
        [DefaultValue(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        private bool fixedHeight;
        private MyImage originalImage;
        private IContainer components;
        #endregion

        public DeviceImage()
        {
            InitializeComponent();
        }

        #region Properties

        #region IModuleControl
        /// <summary>
        /// Gets or sets the module port.
        /// </summary>
        /// <value>
        /// The module port.
        /// </value>
        public ModulePort CurrentModulePort
        {
            get { return m_CurrentModulePort; }
            set
            {
                m_CurrentModulePort = value;
                // A module that is not a Module becomes null here, and RefreshImage then returns
                // without changing the image.
                m_CurrentModule = value.Module as Module;
                RefreshImage();
            }
        }
        #endregion

        public bool FixedHeight
        {
            get { return fixedHeight; }
            set { fixedHeight = value; }
        }
        #endregion

        #region Methods
        public void RefreshImage()
        {
            if(m_CurrentModule == null)
            {
                return;
            }
            IDsiDeviceInfo deviceInfo;
            if(m_CurrentModule.Data_TryGetValue(out deviceInfo))
            {
                originalImage = deviceInfo.Image;
            }
            else
            {
                // A 1x1 bitmap makes the control square: with FixedHeight the width becomes the
                // height, otherwise the height becomes the width.
                originalImage = new System.Drawing.Bitmap(1, 1);
            }

            if(originalImage == null)
            {
                originalImage = new System.Drawing.Bitmap(1, 1);
            }
            this.Image = originalImage;
            if(FixedHeight)
            {
                // Example: Height 64 with a 200x100 image gives Width (64/100)*200 = 128.
                this.Width = (int)(((float)this.Height / originalImage.Height) * originalImage.Width);
            }
            else
            {
                this.Height = (int)(((float)this.Width / originalImage.Width) * originalImage.Height);
            }
            // Only one side was recalculated, so an image larger than the fixed side still
            // overflows. Example: Height 64, image 300x100 gives Width 192, but 100 > 64, so it is
            // shrunk here.
            if (originalImage.Width > this.Width || originalImage.Height > this.Height)
            {
                int newWidth = originalImage.Width;
                int newHeight = originalImage.Height;
                float ratio = 0;

                // Fits the side that overflows most in relative terms and derives the other from
                // the image ratio. Continuing the example, 300/192 equals 100/64, so the else
                // branch gives height 64 and width round(64/(100/300)) = 192.
                if ((float)newWidth / this.Width > (float)newHeight / this.Height)
                {
                    ratio = (float)newWidth / newHeight;
                    newWidth = this.Width;
                    newHeight = Convert.ToInt32(Math.Round(newWidth / ratio));
                }
                else
                {
                    ratio = (float)newHeight / newWidth;
                    newHeight = this.Height;
                    newWidth = Convert.ToInt32(Math.Round(newHeight / ratio));
                }
                // originalImage keeps the full-size image; only the displayed Image is replaced by
                // the thumbnail.
                this.Image = this.Image.GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DeviceImage));
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }
    }
}
