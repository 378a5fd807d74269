/*
 * Design-time model of a straight scale. It takes everything from Scale and adds the direction its
 * tick marks point plus a visibility tag. Both are stored through SetValue, and SetValueError is
 * thrown on a false result.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class MOLinearScale : Scale
    {
        private EnumOrientation m_TickDirection;
        private string m_VisibilityTag;

        /// <summary>
        /// Only the tag is initialized here. TickDirection keeps the zero member of
        /// EnumOrientation, and the Scale constructor has already set line weight, style and major
        /// ticks.
        /// </summary>
        public MOLinearScale(UserControl device) : base(device)
        {
            this.m_VisibilityTag = string.Empty;
        }

        /// <summary>
        /// Shown as TickMarkDirection. Any EnumOrientation value is accepted without a check.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TickMarkDirection"), RuntimeProperty(Name="ScaleVE.TickDirection")]
        public EnumOrientation TickDirection
        {
            get
            {
                return this.m_TickDirection;
            }
            set
            {
                if (!this.SetValue<EnumOrientation>(ref this.m_TickDirection, value, "TickDirection"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Grouped under Connections, converted by TagConverter and mapped to "Visible..snk". Any
        /// string is stored.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag"), RuntimeProperty(Name="Visible..snk"), TypeConverter(typeof(TagConverter)), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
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

        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOLinearScale;
        }
    }
}
