/*
 * Base for the circular and linear scale meta objects, holding the line and tick settings both
 * share. Every setter validates first, then stores through the inherited SetValue and throws
 * SetValueError when it returns false. LineWeight and LineStyle enforce one rule between them: a
 * dashed line must have weight 1. Because of this rule, changing both properties has to happen in
 * a certain order.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public class Scale : MetaObject
    {
        private uint m_LineColor;
        private uint m_LineWeight;
        private EnumLineStyle m_LineStyle;
        private uint m_MajorTicks;
        private uint m_MinorTicks;
        private bool m_TicksOnly;

        /// <summary>
        /// Starts with a solid line of weight 1 and 11 major ticks. Line color, minor ticks and
        /// TicksOnly keep their defaults of 0, 0 and false. Because the weight starts at 1, either
        /// style can be chosen first without breaking the dashed rule.
        /// </summary>
        public Scale(UserControl device) : base(device)
        {
            this.m_LineWeight = 1;
            this.m_LineStyle = EnumLineStyle.LineSolid;
            this.m_MajorTicks = 11;
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineColor"), TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name="ScaleVE.ForeColor"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint LineColor
        {
            get
            {
                return this.m_LineColor;
            }
            set
            {
                this.ValidateColor(value);
                if (!this.SetValue<uint>(ref this.m_LineColor, value, "LineColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineWidth"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), RuntimeProperty(Name="ScaleVE.LineWeight")]
        public uint LineWeight
        {
            get
            {
                return this.m_LineWeight;
            }
            set
            {
                // The dashed rule is checked before the 1 to 100 range. With a dashed style, a
                // value of 0 or 5 therefore fails with DashedLineWidthMustBeOne rather than the
                // range message. To widen a dashed line, first set LineStyle to another style,
                // then set LineWeight.
                if (this.m_LineStyle == EnumLineStyle.LineDashed & (value != 1))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.DashedLineWidthMustBeOne);
                }
                this.ValidateWholeNumber<uint>(1, 100, value);
                if (!this.SetValue<uint>(ref this.m_LineWeight, value, "LineWeight"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ScaleVE.LineStyle"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineStyle")]
        public EnumLineStyle LineStyle
        {
            get
            {
                return this.m_LineStyle;
            }
            set
            {
                // This is the counterpart check: switching to dashed while the weight is, say, 3
                // throws. Set LineWeight to 1 first, then LineStyle.
                if ((value == EnumLineStyle.LineDashed) & (this.m_LineWeight != 1))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.DashedLineWidthMustBeOne);
                }
                if (!this.SetValue<EnumLineStyle>(ref this.m_LineStyle, value, "LineStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ScaleVE.MajorTicks"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MajorTicks"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint MajorTicks
        {
            get
            {
                return this.m_MajorTicks;
            }
            set
            {
                // Requires between 2 and 100 major ticks. The default of 11 lies inside this
                // range.
                this.ValidateWholeNumber<uint>(2, 100, value);
                if (!this.SetValue<uint>(ref this.m_MajorTicks, value, "MajorTicks"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinorTicks"), RuntimeProperty(Name="ScaleVE.MinorTicks")]
        public uint MinorTicks
        {
            get
            {
                return this.m_MinorTicks;
            }
            set
            {
                // Allows between 0 and 100 minor ticks. Zero is also the starting value.
                this.ValidateWholeNumber<uint>(0, 100, value);
                if (!this.SetValue<uint>(ref this.m_MinorTicks, value, "MinorTicks"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Formatted in the grid by BooleanStringConverter and stored without a check.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), RuntimeProperty(Name="ScaleVE.TicksOnly"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TicksOnly"), TypeConverter(typeof(BooleanStringConverter))]
        public bool TicksOnly
        {
            get
            {
                return this.m_TicksOnly;
            }
            set
            {
                if (!this.SetValue<bool>(ref this.m_TicksOnly, value, "TicksOnly"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
    }
}
