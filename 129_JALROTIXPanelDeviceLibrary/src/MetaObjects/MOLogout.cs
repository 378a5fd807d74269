/*
 * Key-derived meta object for a WinForms control that carries an image path and a visibility tag.
 * The image path is edited with ImageEditor under Appearance, and the tag is chosen through
 * TagConverter under Connections. Each one reaches the runtime under its RuntimeProperty name.
 */
using System;

using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    [Serializable] 
    public class MOLogout : Key
    {
        public MOLogout(UserControl device)
            : base(device)
        {
        }
        
        private string m_ImageName = string.Empty;
        [Editor(typeof(ImageEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Image.ImagePath")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName")]
        public string ImageName
        {
            get { return m_ImageName; }
            set
            {
                // A false result from SetValue turns into an exception with the SetValueError
                // resource text.
                if (!SetValue(ref m_ImageName, value, "ImageName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Initialized to an empty string rather than null.
        /// </summary>
        private string m_VisibilityTag = string.Empty;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Visible..snk")]
        [TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                // As with ImageName, a failed SetValue throws instead of being ignored.
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        public override string GetComponentName()
        {
            // The display name comes from the MOLogout resource string.
            return PVcPanelDeviceLibStrRes.MOLogout;
        }
    }
}
