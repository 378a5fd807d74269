/*
 * Key-derived meta object for a WinForms control whose only added setting is an image path, shown
 * under Appearance, edited by ImageEditor and mapped to Image.ImagePath at run time.
 */
using System;

using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using ImageEditor = JALROTIX.PanelDeviceLibrary.Designtime.ImageEditor;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    [Serializable]
    public class MOClear : Key
    {
        public MOClear(UserControl device)
            : base(device)
        {
        }

        private string m_ImageName = string.Empty;
        /// <summary>
        /// The using alias makes ImageEditor resolve to the library's own editor. Without it, the
        /// imported System.Drawing.Design namespace, which has its own ImageEditor, would make the
        /// name ambiguous.
        /// </summary>
        [Editor(typeof(ImageEditor), typeof(UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName")]
        [JALROTIX.CommonLibrary.Designtime.ComponentModel.RuntimeProperty(Name = "Image.ImagePath")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public string ImageName
        {
            get { return m_ImageName; }
            set
            {
                // A refusal from SetValue surfaces as an exception with the SetValueError message.
                if (!SetValue(ref m_ImageName, value, "ImageName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Returns the MOClear resource string as the display name.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOClear;
        }
    }
}
