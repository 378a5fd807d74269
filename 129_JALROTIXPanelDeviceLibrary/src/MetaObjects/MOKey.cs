/*
 * Models a general key with a key type, the name of a linked object and a visibility tag. It
 * extends the tooltip with a Navigation section that names the link target.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOKey : Key
    {
        #region Constructors and Destructor

        public MOKey(UserControl device)
            : base(device)
        {
        }

        #endregion Constructors and Destructor


        #region Public variables and Properties

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value.
        /// </summary>
        EnumKeyType m_KeyType;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "KeyType")]
        [RuntimeProperty(Name = "KeyType")]
        public EnumKeyType KeyType
        {
            get { return m_KeyType; }
            set
            {
                if (!SetValue(ref m_KeyType, value, "KeyType"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// No initializer, so it stays null until set; it maps to the runtime name LinkedObject.
        /// </summary>
        string m_LinkTarget;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LinkTarget")]
        [RuntimeProperty(Name = "LinkedObject")]
        public string LinkTarget
        {
            get { return m_LinkTarget; }
            set
            {
                if (!SetValue(ref m_LinkTarget, value, "LinkTarget"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Visibility tag, empty by default, using TagConverter and mapped to Visible..snk like the
        /// other key objects.
        /// </summary>
        string m_VisibilityTag = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
		[RuntimeProperty(Name = "Visible..snk")]
		[TypeConverter(typeof(TagConverter))]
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
        /// Component name taken from the MOKey resource string.
        /// </summary>
        public override String GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOKey;
        }

        public override CommonLibrary.Designtime.ToolTipInfo GetTooltipInfo()
        {
            // Keeps whatever the base tooltip put at index 0 and fills index 1 below.
            CommonLibrary.Designtime.ToolTipInfo toolTipInfo = base.GetTooltipInfo();

            String LinkTargetSection = string.Empty;
            // String.Format writes a null argument as empty text. An unset target therefore yields
            // the LinkTarget resource text followed by ": " and nothing more.
            LinkTargetSection += String.Format("{0}{1}{2}", PVcPanelDeviceLibStrRes.LinkTarget, ": ", m_LinkTarget);

            toolTipInfo.Caption[1] = this.GetTooltipTitle();
            toolTipInfo.Text[1] = LinkTargetSection;
            toolTipInfo.Image[1] = this.GetTooltipImage();

            // Two sections: the base entry at index 0 and the link-target entry at index 1.
            toolTipInfo.Sections = 2;
            return toolTipInfo;
        }

        public String GetTooltipTitle()
        {
            return PVcPanelDeviceLibStrRes.Navigation;
        }

        /// <summary>
        /// Returns the navigation tooltip image from the library's resources.
        /// </summary>
        public System.Drawing.Image GetTooltipImage()
        {
            return Properties.Resources.tooltip_navigation;
        }

        #endregion Public variables and Properties
    }
}
