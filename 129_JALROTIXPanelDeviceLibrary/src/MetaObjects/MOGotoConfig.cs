/*
 * Key-derived meta object for a WinForms control with two designer settings: an image path under
 * Appearance, edited by ImageEditor, and a visibility tag under Connections whose text goes
 * through TagConverter in the property grid. Both are exposed to the runtime under the names given
 * in their RuntimeProperty attributes.
 */
using System;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    [Serializable]
    public class MOGotoConfig : Key
    {
        public MOGotoConfig(UserControl device)
            : base(device)
        {
        }

        private string m_ImageName = string.Empty;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName")]
        [Editor(typeof(ImageEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Image.ImagePath")]
        public string ImageName
        {
            get { return m_ImageName; }
            set
            {
                // SetValue returning false makes the setter throw with the SetValueError resource
                // text.
                if (!SetValue(ref m_ImageName, value, "ImageName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        private string m_VisibilityTag = string.Empty;
        [TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Visible..snk")]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                // Same rule as ImageName: a false result from SetValue becomes an exception.
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        public override string GetComponentName()
        {
            // The display name is the MOGotoConfig resource string.
            return PVcPanelDeviceLibStrRes.MOGotoConfig;
        }
    }
}
