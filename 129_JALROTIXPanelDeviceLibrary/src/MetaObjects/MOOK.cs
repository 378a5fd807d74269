/*
 * Meta object derived from Key for a WinForms control, adding only an image path that ImageEditor
 * edits and the runtime reads as Image.ImagePath.
 */
using System;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    [Serializable]
    public class MOOK : Key
    {
        public MOOK(UserControl device)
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
                // When SetValue returns false, the setter throws with the SetValueError resource
                // text.
                if (!SetValue(ref m_ImageName, value, "ImageName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        public override string GetComponentName()
        {
            // Returns the localized MOOK name.
            return PVcPanelDeviceLibStrRes.MOOK;
        }
    }
}
