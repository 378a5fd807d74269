/*
 * Models a key for moving to the previous screen. Like the next-screen key, it adds only an image
 * path and a visibility tag to Key, plus its own component name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOPrevScreen : Key
    {
        #region Constructors and Destructor

        public MOPrevScreen(UserControl device)
            : base(device)
        {
        }

        #endregion Constructors and Destructor


        #region Public variables and Properties

        /// <summary>
        /// Image path, empty by default, edited through ImageEditor and mapped to the runtime name
        /// Image.ImagePath.
        /// </summary>
        string m_ImageName = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes),"Appearance")]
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
        /// Visibility tag, empty by default, using TagConverter and mapped to Visible..snk, the
        /// same name the other key objects use.
        /// </summary>
        string m_VisibilityTag = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [TypeConverter(typeof(TagConverter))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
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
        /// Returns the MOPrevScreen resource string as this component's name.
        /// </summary>
        public override String GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOPrevScreen;
        }

        #endregion Public variables and Properties
    }
}
