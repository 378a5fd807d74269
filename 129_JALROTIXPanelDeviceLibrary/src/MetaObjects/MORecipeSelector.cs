using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Design-time meta object for a recipe selector. Each appearance property is published under a
    /// "Product"-prefixed runtime name, so the names do not collide with the runtime recipe
    /// selector's own properties.
    /// </summary>
    public class MORecipeSelector : HeaderSelector
    {
        #region Ctor
        public MORecipeSelector(UserControl device)
            : base(device)
        {
        }
        #endregion

        #region Design Time Attributes 
        //Made this runtime attribute name as ProductFontName for Recipe selector, Though the actual string we are matching is FontName,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontName")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(FontNameConverter))]
        [RuntimeProperty(Name = "ProductFontName")]
        public string FontName
        {
            get
            {
                return m_FontName;
            }
            set
            {
                // No range check is done here; the accepted font names are only offered through
                // FontNameConverter in the editor. The string passed to SetValue must match the
                // property name so that the change is reported against FontName.
                if (!SetValue(ref m_FontName, value, "FontName"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductFontSize for Recipe selector, Though the actual string we are matching is FontSize,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontSize")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name="ProductFontSize")]
        public uint FontSize
        {
            get
            {
                return m_FontSize;
            }
            set
            {
                // Rejects sizes outside 0x8..0x1b8 (8 to 440) before anything is stored, so an
                // out-of-range size never reaches the field or the change notification. The
                // default of 14 lies inside this range.
                ValidateWholeNumber<uint>(0x8,0x1b8,value);
                // A false result from SetValue is turned into an exception, so a rejected change
                // fails loudly in the property grid instead of being dropped silently. The setters
                // below follow the same rule.
                if (!SetValue(ref m_FontSize, value, "FontSize"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductFontBold for Recipe selector, Though the actual string we are matching is IsFontBold,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontBold")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "ProductFontBold")]
        public bool FontBold
        {
            get
            {
                return m_FontBold;
            }
            set
            {
                // The bool font styles are shown through BooleanStringConverter, but they are
                // stored as plain flags. They are published as ProductFontBold, ProductFontItalic
                // and ProductFontUnderline rather than the IsFont* names.
                if (!SetValue(ref m_FontBold, value, "FontBold"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductFontItalic for Recipe selector, Though the actual string we are matching is IsFontItalic,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontItalic")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "ProductFontItalic")]
        public bool FontItalic
        {
            get
            {
                return m_FontItalic;
            }
            set
            {
                if (!SetValue(ref m_FontItalic, value, "FontItalic"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductFontUnderline for Recipe selector, Though the actual string we are matching is IsFontUnderline,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontUnderline")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "ProductFontUnderline")]
        public bool FontUnderline
        {
            get
            {
                return m_FontUnderline;
            }
            set
            {
                if (!SetValue(ref m_FontUnderline, value, "FontUnderline"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductForeColor for Recipe selector, Though the actual string we are matching is TextColor,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TextColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ProductForeColor")]
        public uint TextColor
        {
            get
            {
                return m_TextColor;
            }
            set
            {
                // The colour is validated before SetValue so that an invalid value leaves
                // m_TextColor unchanged. The order matters, because reversing it would store the
                // value first and only then throw.
                ValidateColor(value);
                if (!SetValue(ref m_TextColor, value, "TextColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductAlignment for Recipe selector, Though the actual string we are matching is Alignment,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Alignment")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "ProductAlignment")]
        public EnumAlignment Alignment
        {
            get
            {
                return m_Alignment;
            }
            set
            {
                // Any EnumAlignment value is accepted without further checks, and the default is
                // middleCenter.
                if (!SetValue(ref m_Alignment, value, "Alignment"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductPatternStyle for Recipe selector, Though the actual string we are matching is BackFillStyle,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        [RuntimeProperty(Name = "ProductPatternStyle")]
        public EnumPatternStyle BackFillStyle
        {
            get
            {
                return m_BackFillStyle;
            }
            set
            {
                // Any EnumPatternStyle value is accepted without validation. Before any set, this
                // property holds the enum's zero value.
                if (!SetValue(ref m_BackFillStyle, value, "BackFillStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        //Made this runtime attribute name as ProductPatternColor for Recipe selector, Though the actual string we are matching is BackFillColor,
        //this has been provided to avoid name conflict with RecipeSelector at runtime
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "ProductPatternColor")]
        public uint BackFillColor
        {
            get
            {
                return m_BackFillColor;
            }
            set
            {
                // Validated before storing, the same way as TextColor, so a rejected background
                // colour leaves the previous value in place.
                ValidateColor(value);
                if (!SetValue(ref m_BackFillColor, value, "BackFillColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region Private Fields
        private bool m_FontBold;
        private bool m_FontItalic;
        private bool m_FontUnderline;
        /// <summary>
        /// Both colour fields start at 0 and are never passed through ValidateColor until they are
        /// first set.
        /// </summary>
        private uint m_TextColor;
        /// <summary>
        /// Starts as an empty string rather than null, so the getter never returns null before the
        /// first set.
        /// </summary>
        private string m_FontName = string.Empty;
        /// <summary>
        /// The default size of 14 lies inside the 8..440 range that the FontSize setter enforces.
        /// </summary>
        private uint m_FontSize = 14;
        private EnumAlignment m_Alignment = EnumAlignment.middleCenter;
        private EnumPatternStyle m_BackFillStyle;
        private uint m_BackFillColor;
        #endregion

        #region IPVCloneable Members
        /// <summary>
        /// Returns the localized display name that identifies this component type.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MORecipeSelector;
        }
        #endregion
    }
}
