/*
 * Key-based meta object for a WinForms control that adds an image path setting, edited with
 * ImageEditor and published at run time as Image.ImagePath.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    [Serializable]
    public class MOClose : Key
    {
        public MOClose(UserControl device)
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
                // SetValue returning false makes the setter throw with the SetValueError resource
                // text.
                if (!SetValue(ref m_ImageName, value, "ImageName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        public override string GetComponentName()
        {
            // Returns the localized MOClose name.
            return PVcPanelDeviceLibStrRes.MOClose;
        }
    }
}
