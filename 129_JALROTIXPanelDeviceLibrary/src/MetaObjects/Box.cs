using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using Enumerations = JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Box is a class of objects representing a filled box which provides a background for specifying the appearance
    /// of a Panel Device.
    /// 
    /// \ingroup PanelDeviceLibrary
    /// </summary>
    public class Box : MetaObject
    {
        /// <summary>
        /// The constructor for Box, very simple since all the construction is done by the base class
        /// MetaObject
        /// </summary>
        /// <param name="device">The parent control user to which this Box is attached</param>
        /// <seealso cref="MetaObject"/>
        public Box(UserControl device)
            : base(device)
        {
        }

      

        /// <summary>
        /// Colors are held as 32-bit RGB values and checked by ValidateColor before they are
        /// stored.
        /// </summary>
        private uint m_BackColor;
        private Enumerations.EnumPatternStyle m_BackFillStyle;
        private uint m_BackFillColor;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private ushort m_BorderWidth;
        private Enumerations.EnumBorderStyle m_BorderStyle;
        private Enumerations.EnumShape m_Shape;
        private Int16 m_CornerRadius;

        /// <summary>
        /// The background color to be applied to the Box.  Specified in "PVc color" which is actually
        /// an RGB value self-contained in an unsigned 32-bit integer.  In the designtime GUI,
        /// a color chooser is available that provides a visual representation of the color to the
        /// user.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        [RuntimeProperty(Name = "BackColor")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BackColor
        {
            get { return m_BackColor; }
            set
            {
                // Validation runs before SetValue, so a rejected color never reaches the field or
                // the runtime.
                ValidateColor(value);
                // If SetValue returns false, the exception means the property has not been
                // applied.
                if (!this.SetValue<uint>(ref m_BackColor, value, "BackColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The fill pattern to be applied to the background color.  Selects between black and white, a diagonal crosshatch,
        /// a diagonal hatch (top-left to bottom-right), a diagonal hatch (bottom-left to top-right), a 50% pattern
        /// which interlaces the background and background colors, horziontal stripes, vertical stripes or a solid color.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        [RuntimeProperty(Name = "ShapeVE.PatternStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public Enumerations.EnumPatternStyle BackFillStyle
        {
            get { return m_BackFillStyle; }
            set
            {
                // Enum values go straight to SetValue, with no range check of their own.
                if (!this.SetValue<Enumerations.EnumPatternStyle>(ref m_BackFillStyle, value, "BackFillStyle"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The fill color to be applied to the background color.  For example, if the BackFillStyle is a diagonal hatch
        /// and the BackColor is white, the fill color (BackFillColor) might be red to produce the appearance
        /// of red diagonal stripes against a white background.  Specified in PVc colors, as are other color parameters.
        /// </summary>
        [RuntimeProperty(Name = "ShapeVE.PatternColor")]
        [TypeConverter(typeof(ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint BackFillColor
        {
            get
            {

                return m_BackFillColor;
            }
            set
            {
                // The same validation applies as for BackColor. The value is checked before it is
                // stored.
                ValidateColor(value);
                if (!this.SetValue<uint>(ref m_BackFillColor, value, "BackFillColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Makes the border color the same as the background color.  Most often used to produce a border-free display.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "BorderIsBackground")]
        public bool BorderIsBackground { 
            get
            {
                
                return m_BorderIsBackground;
            }
            set
            {
                // This only sets the flag. The border color value is kept as it is, so clearing
                // the flag brings the old border back.
                if (!this.SetValue<bool>(ref m_BorderIsBackground, value, "BorderIsBackground"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        

        /// <summary>
        /// The border color to be applied around the box.  Has no visible effect if the BorderIsBackground Boolean
        /// is set true.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BorderColor")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        public uint BorderColor
        {
            get
            {

                return m_BorderColor;
            }
            set
            {
                // The border color is validated and stored even while BorderIsBackground is true,
                // which hides its effect.
                ValidateColor(value);
                if (!this.SetValue<uint>(ref m_BorderColor, value, "BorderColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The width in pixels of the border to be applied around the box.  Must be a number between 1 and 100.
        /// </summary>
        [RuntimeProperty(Name = "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        public ushort BorderWidth
        {
            get
            {

                return m_BorderWidth;
            }
            set
            {
                // The range is inclusive, 1 to 100. A value of 0 is rejected, so a border is
                // always at least one pixel wide.
                ValidateWholeNumber(1, 100, value);
                if (!this.SetValue<ushort>(ref m_BorderWidth, value, "BorderWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Selects solid, dashed or  dashed-and-dotted line style for the border to be applied around the box.  
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BorderStyle")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        public Enumerations.EnumBorderStyle BorderStyle
        {
            get
            {

                return m_BorderStyle;
            }
            set
            {
                // A failed SetValue throws, so the caller always learns that the value was not
                // applied.
                if (!this.SetValue<Enumerations.EnumBorderStyle>(ref m_BorderStyle, value, "BorderStyle"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Selects square, circle, octagon, rounded rectangle, triangle, or parallelogram border shape.
        /// </summary>
        [RuntimeProperty(Name = "Shape")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Shape")]
        public Enumerations.EnumShape Shape
        {
            get
            {

                return m_Shape;
            }
            set
            {
                // SetValue failure is reported the same way as for the other Box properties.
                if (!this.SetValue<Enumerations.EnumShape>(ref m_Shape, value, "Shape"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// For rounded rectangle border shape, the radius of the rounded corners in pixels.
        /// </summary>
        [RuntimeProperty(Name = "CornerRadius")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius")]
        public Int16 CornerRadius
        {
            get
            {

                return m_CornerRadius;
            }
            set
            {
                // The range is inclusive, 0 to 9999, which lies within the range of Int16. A value
                // of 0 gives square corners.
                ValidateWholeNumber(0, 9999, value);
                if (!this.SetValue<Int16>(ref m_CornerRadius, value, "CornerRadius"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

    }
}
