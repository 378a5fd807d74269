/*
 * Models a key for moving to the next screen. It adds only an image path and a visibility tag to
 * Key, plus its own component name, and does not override the tooltip.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MONextScreen : Key
    {
        #region Constructors and Destructor

        public MONextScreen(UserControl device)
            : base(device)
        {
        }

        #endregion Constructors and Destructor


        #region Public variables and Properties

        /// <summary>
        /// Image path, empty by default, edited through ImageEditor and mapped to Image.ImagePath
        /// at run time.
        /// </summary>
        string m_ImageName = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [Editor(typeof(ImageEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName")]
        [RuntimeProperty(Name = "Image.ImagePath")]
        public string ImageName
        {
            get { return m_ImageName; }
            set
            {
                if (!SetValue(ref m_ImageName, value, "ImageName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Visibility tag, empty by default, converted by TagConverter and mapped to Visible..snk
        /// like the other key objects.
        /// </summary>
        string m_VisibilityTag = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [TypeConverter(typeof(TagConverter))]
		[RuntimeProperty(Name = "Visible..snk")]
		public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Returns the MONextScreen resource string as this component's name.
        /// </summary>
        public override String GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MONextScreen;
        }

        #endregion Public variables and Properties
    }
}
