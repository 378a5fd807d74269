/*
 * Design-time property set for a change-password key. It inherits from Key and adds an image path
 * and a visibility tag, each stored through SetValue. A false result from SetValue raises an
 * Exception with SetValueError.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public class MOChangePassword : Key
    {
        private string m_ImageName;
        private string m_VisibilityTag;

        /// <summary>
        /// The device is handed unchanged to the Key base. Both strings start empty rather than
        /// null.
        /// </summary>
        public MOChangePassword(UserControl device) : base(device)
        {
            this.m_ImageName = string.Empty;
            this.m_VisibilityTag = string.Empty;
        }

        /// <summary>
        /// Edited in the grid with this library's ImageEditor and mapped to the runtime property
        /// Image.ImagePath. The value goes to SetValue without any check.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName"), Editor(typeof(JALROTIX.PanelDeviceLibrary.Designtime.ImageEditor), typeof(UITypeEditor)), RuntimeProperty(Name="Image.ImagePath")]
        public string ImageName
        {
            get
            {
                return this.m_ImageName;
            }
            set
            {
                if (!this.SetValue<string>(ref this.m_ImageName, value, "ImageName"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Grouped under Connections with TagConverter and mapped to "Visible..snk". It is stored
        /// unchecked.
        /// </summary>
        [RuntimeProperty(Name="Visible..snk"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections"), TypeConverter(typeof(TagConverter)), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        public string VisibilityTag
        {
            get
            {
                return this.m_VisibilityTag;
            }
            set
            {
                if (!this.SetValue<string>(ref this.m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Supplies the localized component name from the string resources.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOChangePassword;
        }
    }
}
