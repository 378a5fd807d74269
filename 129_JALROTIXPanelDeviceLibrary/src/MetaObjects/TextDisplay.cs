/*
 * Describes a panel device's text display as a Box with extra text appearance settings, which a
 * designer edits and which are tied to runtime properties. Every property follows one pattern: an
 * optional validation call, then the inherited SetValue with the backing field by reference and
 * the property's name, then an exception carrying SetValueError if SetValue returns false. The
 * attributes group each property under Appearance, take localized display names from
 * PVcPanelDeviceLibStrRes, pick editors and converters, and name a runtime property path under
 * TextVE for each value.
 */
using System;
using System.ComponentModel;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Holds no state beyond its private backing fields; SetValue, ValidateColor and
    /// ValidateWholeNumber come from the base hierarchy.
    /// </summary>
    public class TextDisplay : Box
    {
        /// <summary>
        /// Creates a new instance of the <see cref="TextDisplay"/> class.
        /// </summary>
        /// <param name="device">Device that contains this meta object.</param>
        public TextDisplay(UserControl device)
            : base(device)
        {
        }

        /// <summary>
        /// Colour is stored as a uint, with ColorEditor and ColorConverter handling editing and
        /// display in the designer; it starts at 0.
        /// </summary>
        private uint m_TextColor;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TextColor")]
        [EditorAttribute(typeof(ColorEditor), typeof(UITypeEditor))]
        [RuntimePropertyAttribute(Name = "TextVE.ForeColor")]
        [TypeConverter(typeof(ColorConverter))]
        public uint TextColor
        {
            get { return m_TextColor; }
            set
            {
                // Validation runs before SetValue, so if ValidateColor throws, m_TextColor keeps
                // its old value.
                ValidateColor(value);
                // Each setter passes its own property name as the third argument; copy it
                // carefully when adding a property.
                if (!SetValue(ref m_TextColor, value, "TextColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null; FontNameConverter supplies its designer
        /// conversion.
        /// </summary>
        private string m_FontName = string.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontName")]
        [RuntimePropertyAttribute(Name = "TextVE.Font.Name")]
        [TypeConverter(typeof(FontNameConverter))]
        public string FontName
        {
            get { return m_FontName; }
            set
            {
                // Unlike TextColor and FontSize, there is no validation here, so any string,
                // including an empty one, goes straight to SetValue.
                if (!SetValue(ref m_FontName, value, "FontName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The default of 14 lies within the 8 to 440 bounds that the setter checks.
        /// </summary>
        private uint m_FontSize = 14;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontSize")]
        [RuntimePropertyAttribute(Name = "TextVE.Font.Height")]
        public uint FontSize
        {
            get { return m_FontSize; }
            set
            {
                // Bounds 8 and 440 go to ValidateWholeNumber ahead of SetValue; for example, 14
                // lies between them and 7 lies below. If validation throws, m_FontSize is left
                // unchanged.
                ValidateWholeNumber(8u, 440u, value);
                if (!SetValue(ref m_FontSize, value, "FontSize"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// FontBold, FontItalic and FontUnderline are stored independently, map to separate flags
        /// under TextVE.Font, and all start false.
        /// </summary>
        private bool m_FontBold;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontBold")]
        [RuntimePropertyAttribute(Name = "TextVE.Font.Bold")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool FontBold
        {
            get { return m_FontBold; }
            set
            {
                if (!SetValue(ref m_FontBold, value, "FontBold"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        private bool m_FontItalic;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontItalic")]
        [RuntimePropertyAttribute(Name = "TextVE.Font.Italic")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool FontItalic
        {
            get { return m_FontItalic; }
            set
            {
                if (!SetValue(ref m_FontItalic, value, "FontItalic"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        private bool m_FontUnderline;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontUnderline")]
        [RuntimePropertyAttribute(Name = "TextVE.Font.Underline")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool FontUnderline
        {
            get { return m_FontUnderline; }
            set
            {
                if (!SetValue(ref m_FontUnderline, value, "FontUnderline"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Defaults to MiddleLeft; unlike the boolean properties, it carries no TypeConverter
        /// attribute.
        /// </summary>
        private PVcCommonLibrary.Designtime.Enumerations.EnumAlignment m_Alignment = PVcCommonLibrary.Designtime.Enumerations.EnumAlignment.MiddleLeft;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Alignment")]
        [RuntimePropertyAttribute(Name = "TextVE.Alignment")]
        public PVcCommonLibrary.Designtime.Enumerations.EnumAlignment Alignment
        {
            get { return m_Alignment; }
            set
            {
                if (!SetValue(ref m_Alignment, value, "Alignment"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// WordWrap, Scroll and Blink use BooleanStringConverter like the font flags, have no
        /// validation, and each starts false.
        /// </summary>
        private bool m_WordWrap;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WordWrap")]
        [RuntimePropertyAttribute(Name = "TextVE.WordWrap")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool WordWrap
        {
            get { return m_WordWrap; }
            set
            {
                if (!SetValue(ref m_WordWrap, value, "WordWrap"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        private bool m_Scroll;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Scroll")]
        [RuntimePropertyAttribute(Name = "TextVE.Scroll")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool Scroll
        {
            get { return m_Scroll; }
            set
            {
                if (!SetValue(ref m_Scroll, value, "Scroll"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        private bool m_Blink;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Blink")]
        [RuntimePropertyAttribute(Name = "TextVE.Blink")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool Blink
        {
            get { return m_Blink; }
            set
            {
                // A new property should repeat this validate, SetValue, then throw shape, with its
                // own field and name.
                if (!SetValue(ref m_Blink, value, "Blink"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
    }
}
