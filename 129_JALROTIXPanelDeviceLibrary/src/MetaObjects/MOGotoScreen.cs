/*
 * Models a key that jumps to a numbered screen. It adds a target screen number, an image path and
 * a visibility tag to what Key provides, and extends the tooltip with a Navigation section showing
 * that screen number.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOGotoScreen : Key
    {
        #region Constructors and Destructor

        public MOGotoScreen(UserControl device)
            : base(device)
        {
        }

        #endregion Constructors and Destructor


        #region Public variables and Properties

        /// <summary>
        /// Has no initializer, so it starts at 0. ScreenNumberConverter handles how the number
        /// appears in the grid.
        /// </summary>
        uint m_ScrnNum;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [TypeConverter(typeof(ScreenNumberConverter))]
        [RuntimeProperty(Name = "ScrnNum")]
        public uint ScrnNum
        {
            get { return m_ScrnNum; }
            set
            {
                if (!SetValue(ref m_ScrnNum, value, "ScrnNum"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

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
        /// Image path, empty by default, edited through ImageEditor and mapped to Image.ImagePath.
        /// </summary>
        string m_ImageName = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName")]
        [Editor(typeof(ImageEditor), typeof(System.Drawing.Design.UITypeEditor))]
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
        /// Name for this component, taken from the MOGotoScreen resource string.
        /// </summary>
        public override String GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOGotoScreen;
        }

        public override CommonLibrary.Designtime.ToolTipInfo GetTooltipInfo()
        {
            // Starts from the base tooltip and writes only index 1 of its Caption, Text and Image
            // collections, leaving index 0 as the base filled it.
            CommonLibrary.Designtime.ToolTipInfo toolTipInfo = base.GetTooltipInfo();

            String ScreenSection = string.Empty;
            // Appending to an empty string gives just the formatted text. For screen 3 it reads as
            // the ScreenNumber resource text, then ": ", then 3.
            ScreenSection += String.Format("{0}{1}{2}", PVcPanelDeviceLibStrRes.ScreenNumber, ": ", m_ScrnNum);

            toolTipInfo.Caption[1] = GetTooltipTitle();
            toolTipInfo.Text[1] = ScreenSection;
            toolTipInfo.Image[1] = this.GetTooltipImage();

            // The count covers two sections: index 0 from the base and index 1 written above.
            toolTipInfo.Sections = 2;
            return toolTipInfo;
        }


        /// <summary>
        /// This title and the image below are the same Navigation text and picture that MOKey
        /// returns.
        /// </summary>
        public String GetTooltipTitle()
        {
            return PVcPanelDeviceLibStrRes.Navigation;
        }

        public System.Drawing.Image GetTooltipImage()
        {
            return Properties.Resources.tooltip_navigation;
        }

        #endregion Public variables and Properties
    }
}
