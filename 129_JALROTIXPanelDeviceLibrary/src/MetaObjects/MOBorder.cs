/*
 * Holds the design-time settings of a border shape on a panel device: fill color and pattern,
 * border color, width and style, outline shape, corner radius and a visibility tag. Every setter
 * follows the same path: an optional range or color check, then the inherited SetValue call with
 * the property's own name. If SetValue returns false, the setter throws an Exception carrying
 * SetValueError. The attributes on each property supply its display name and category from
 * PVcPanelDeviceLibStrRes, its grid editor or converter, and the RuntimeProperty name it maps to,
 * mostly under the ShapeVE prefix.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    /// <summary>
    /// Adds no behavior beyond its properties and GetComponentName. All storage is in the private
    /// fields below, and every change goes through the inherited SetValue.
    /// </summary>
    public class MOBorder : MetaObject
    {
        /// <summary>
        /// Colors are kept as raw uint values. The three color properties pass them through
        /// ValidateColor and show them in the grid with ColorConverter and ColorEditor.
        /// </summary>
        private uint m_BackColor;
        private EnumPatternStyle m_BackFillStyle;
        private uint m_BackFillColor;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private ushort m_BorderWidth;
        private EnumBorderStyle m_BorderStyle;
        private EnumShape m_Shape;
        private short m_CornerRadius;
        private string m_VisibilityTag;

        /// <summary>
        /// The device goes straight to the MetaObject base. VisibilityTag starts as an empty string
        /// rather than null, so its getter returns a string even before it is first set. Every
        /// other field keeps its type default: colors are 0, numbers are 0 and enums hold their
        /// zero member.
        /// </summary>
        public MOBorder(UserControl device)
            : base(device)
        {
            this.m_VisibilityTag = string.Empty;
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor"), RuntimeProperty(Name="ShapeVE.BackColor"), TypeConverter(typeof(ColorConverter)), Editor(typeof(ColorEditor), typeof(UITypeEditor)), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BackColor
        {
            get
            {
                return this.m_BackColor;
            }
            set
            {
                // The color check runs before SetValue, so the field is only reached once
                // ValidateColor has returned. The other two color setters use the same order.
                this.ValidateColor(value);
                // SetValue receives the field by reference along with the property name. A false
                // result becomes a generic Exception with the SetValueError text, so a failed
                // store reaches the caller as an exception and not as a return value.
                if (!this.SetValue<uint>(ref this.m_BackColor, value, "BackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ShapeVE.PatternStyle"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumPatternStyle BackFillStyle
        {
            get
            {
                return this.m_BackFillStyle;
            }
            set
            {
                if (!this.SetValue<EnumPatternStyle>(ref this.m_BackFillStyle, value, "BackFillStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ShapeVE.PatternColor"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), Editor(typeof(ColorEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColorConverter))]
        public uint BackFillColor
        {
            get
            {
                return this.m_BackFillColor;
            }
            set
            {
                this.ValidateColor(value);
                if (!this.SetValue<uint>(ref this.m_BackFillColor, value, "BackFillColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ShapeVE.BorderIsBackground"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder"), TypeConverter(typeof(BooleanStringConverter)), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool BorderIsBackground
        {
            get
            {
                return this.m_BorderIsBackground;
            }
            set
            {
                if (!this.SetValue<bool>(ref this.m_BorderIsBackground, value, "BorderIsBackground"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), RuntimeProperty(Name="ShapeVE.BorderColor"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor"), TypeConverter(typeof(ColorConverter)), Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint BorderColor
        {
            get
            {
                return this.m_BorderColor;
            }
            set
            {
                this.ValidateColor(value);
                if (!this.SetValue<uint>(ref this.m_BorderColor, value, "BorderColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Shown in the grid as BorderWidth, but mapped at runtime to ShapeVE.LineWeight.
        /// </summary>
        [RuntimeProperty(Name="ShapeVE.LineWeight"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        public ushort BorderWidth
        {
            get
            {
                return this.m_BorderWidth;
            }
            set
            {
                // The ushort value is widened to int and checked against the bounds 1 and 100. For
                // example, 0 falls below the lower bound and 250 above the upper one.
                this.ValidateWholeNumber<int>(1, 100, value);
                if (!this.SetValue<ushort>(ref this.m_BorderWidth, value, "BorderWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle"), RuntimeProperty(Name="ShapeVE.BorderStyle")]
        public EnumBorderStyle BorderStyle
        {
            get
            {
                return this.m_BorderStyle;
            }
            set
            {
                if (!this.SetValue<EnumBorderStyle>(ref this.m_BorderStyle, value, "BorderStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Shape"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), RuntimeProperty(Name="ShapeVE.Shape")]
        public EnumShape Shape
        {
            get
            {
                return this.m_Shape;
            }
            set
            {
                if (!this.SetValue<EnumShape>(ref this.m_Shape, value, "Shape"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Unlike the other appearance properties, its runtime name carries no ShapeVE prefix.
        /// </summary>
        [RuntimeProperty(Name="CornerRadius"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public short CornerRadius
        {
            get
            {
                return this.m_CornerRadius;
            }
            set
            {
                // The short is widened to int and checked against 0 and 0x270f (9999). A negative
                // radius such as -5 falls outside this range, and so does any value from 10000 up
                // to the short maximum of 32767.
                this.ValidateWholeNumber<int>(0, 0x270f, value);
                if (!this.SetValue<short>(ref this.m_CornerRadius, value, "CornerRadius"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Grouped under Connections rather than Appearance. TagConverter handles its text in the
        /// grid, and it maps to the runtime name "Visible..snk". No check runs before SetValue, so
        /// any string is passed on.
        /// </summary>
        [RuntimeProperty(Name="Visible..snk"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag"), TypeConverter(typeof(TagConverter)), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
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
        /// Returns the localized name of this component type from the string resources, not the
        /// class name.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOBorder;
        }
    }
}
