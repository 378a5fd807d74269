/*
 * Describes the design-time settings of a panel table element: font, colors, header, border, grid,
 * selection, row count, lines per item and navigation. Each setting is exposed to the property
 * grid with localized category and display names and, where needed, a converter or editor. Every
 * setter follows the same path: an optional inherited check (ValidateColor or
 * ValidateWholeNumber), then the inherited SetValue with the field by reference and a property
 * name, and a false result becomes an exception carrying SetValueError. KeyAssignment also turns
 * the localized None text into an empty string and asks the device data service to rebuild its
 * function key list. Colors are held as uint, and the ColorConverter and ColorEditor aliases pick
 * the PVc types over the System.Drawing types of the same names.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using ColorConverter = JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.ColorConverter;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// All table state lives in the private fields below, while ValidateColor, ValidateWholeNumber,
    /// SetValue and m_DevDataSvc come from the base class chain, so their behaviour governs every
    /// setter here.
    /// </summary>
    public class Table : MetaObject
    {

        #region Private Members
        /// <summary>
        /// Starts as an empty string rather than null. The FontName setter does no check of its
        /// own, so whatever string is assigned goes straight to SetValue.
        /// </summary>
        private string m_FontName = String.Empty;
        /// <summary>
        /// The default 14 lies inside the 8 to 440 range that the FontSize setter checks. Field
        /// initializers do not run through setters, so defaults are never passed to the validators.
        /// </summary>
        private uint m_FontSize = 14;
        /// <summary>
        /// All uint color fields start at 0; this is the only one initialized explicitly, and the
        /// others get 0 as the language default.
        /// </summary>
        private uint m_TextColor = 0;
        private bool m_FontBold;
        private bool m_FontItalic;
        private bool m_FontUnderline;
        /// <summary>
        /// Unlike most fields, the enum fields here and at BackMode and LinesPerItem carry explicit
        /// non-default starting values: Center, Opaque and One.
        /// </summary>
        private EnumAlignment m_HeaderAlignment = EnumAlignment.Center;
        private bool m_WordWrap;
        private bool m_WrapAround;
        private uint m_HeaderHeight;
        private uint m_BackColor;
        private EnumBackgroundMode m_BackMode = EnumBackgroundMode.Opaque;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private ushort m_BorderWidth;
        private EnumBorderStyle m_BorderStyle;
        private uint m_SelectionBackColor;
        private uint m_SelectionForeColor;
        private bool m_GridVisible;
        private uint m_GridColor;
        /// <summary>
        /// Starts at 0. Only values assigned through NumOfRows are tested against its 1 to 99
        /// bounds.
        /// </summary>
        private uint m_NumOfRows;
        private bool m_HeaderVisible;
        private uint m_HeaderBackgroundColor;
        private uint m_HeaderForegroundColor;
        private EnumLinesPerItem m_LinesPerItem = EnumLinesPerItem.One;
        /// <summary>
        /// Has no initializer, so it holds null until KeyAssignment is first set. The getter maps
        /// only String.Empty to None, so before that it returns null.
        /// </summary>
        private string m_KeyAssignment;
        private bool m_AcceptFocus;
        private bool m_TouchEnable;
        #endregion

        #region Constructors
        /// <summary>
        /// Keeps no state of its own; the owning UserControl is handed to MetaObject.
        /// </summary>
        public Table(UserControl device) : base(device)
		{}
        #endregion      

        #region Display
        #region Appearance
        /// <summary>
        /// The RuntimeProperty name "ForegroundColor" differs from the C# name TextColor. Anything
        /// reading that attribute sees "ForegroundColor", while SetValue below receives
        /// "TextColor".
        /// </summary>
        [RuntimeProperty(Name = "ForegroundColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TextColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint TextColor
        {
            get { return m_TextColor; }
            set
            {
                // The check runs before SetValue, so it sees the new value while m_TextColor still
                // holds the old one.
                ValidateColor(value);
                // SetValue gets the field by reference plus the C# property name. A false return
                // is turned into a plain Exception with the SetValueError text, and every setter
                // in this class repeats this step.
                if (!SetValue<uint>(ref m_TextColor, value, "TextColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontName")]
        [TypeConverter(typeof(FontNameConverter))]
        [RuntimeProperty(Name = "FontName")]
        public string FontName
        {
            get { return m_FontName; }
            set
            {
                // No validation step here, so the font name list offered by FontNameConverter is
                // the only restriction at this level.
                if (!SetValue<string>(ref m_FontName, value, "FontName"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontSize")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "FontSize")]
        public uint FontSize
        {
            get { return m_FontSize; }
            set
            {
                // Bounds are 8 and 440, both passed as uint. For example, 14 or 440 passes through
                // to SetValue, while 7 or 441 goes to the validator before any store.
                ValidateWholeNumber<uint>(8, 440, value);
                if (!SetValue<uint>(ref m_FontSize, value, "FontSize"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        /// <summary>
        /// The runtime name is "Bold", not "FontBold". FontItalic and FontUnderline follow the same
        /// pattern with "Italic" and "UnderLine", keeping that exact casing.
        /// </summary>
        [RuntimeProperty(Name = "Bold")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontBold")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool FontBold
        {
            get { return m_FontBold; }
            set
            {
                if (!SetValue<bool>(ref m_FontBold, value, "FontBold"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "Italic")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontItalic")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool FontItalic
        {
            get { return m_FontItalic; }
            set
            {
                if (!SetValue<bool>(ref m_FontItalic, value, "FontItalic"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [RuntimeProperty(Name = "UnderLine")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontUnderline")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool FontUnderline
        {
            get { return m_FontUnderline; }
            set
            {
                if (!SetValue<bool>(ref m_FontUnderline, value, "FontUnderline"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WordWrap")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "WordWrap")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool WordWrap
        {
            get { return m_WordWrap; }
            set
            {
                if (!SetValue<bool>(ref m_WordWrap, value, "WordWrap"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [RuntimeProperty(Name = "WrapAround")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WrapAround")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool WrapAround
        {
            get { return m_WrapAround; }
            set
            {
                if (!SetValue<bool>(ref m_WrapAround, value, "WrapAround"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "HeaderAlignment")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderAlignment")]
        public EnumAlignment HeaderAlignment
        {
            get { return m_HeaderAlignment; }
            set
            {
                if (!SetValue<EnumAlignment>(ref m_HeaderAlignment, value, "HeaderAlignment"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        /// <summary>
        /// There is no range check, so any uint from 0 to 4294967295 reaches SetValue, even though
        /// the display name says percent.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderHeightPercent")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "HeaderHeight")]
        public uint HeaderHeight
        {
            get { return m_HeaderHeight; }
            set
            {
                // The name string passed is "HeaderHeight", which matches both the C# and the
                // runtime name.
                if (!SetValue<uint>(ref m_HeaderHeight, value, "HeaderHeight"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BackColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint BackColor
        {
            get { return m_BackColor; }
            set
            {
                // This is the same color check used by every uint color property in this class,
                // including text, border, selection, grid and header colors.
                ValidateColor(value);
                if (!SetValue<uint>(ref m_BackColor, value, "BackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundMode")]
        [RuntimeProperty(Name = "BackMode")]
        public EnumBackgroundMode BackMode
        {
            get { return m_BackMode; }
            set
            {
                if (!SetValue<EnumBackgroundMode>(ref m_BackMode, value, "BackMode"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        /// <summary>
        /// This setter stores only the flag. BorderColor is neither read nor changed here, so both
        /// values persist independently.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        [RuntimeProperty(Name = "BorderIsBackground")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool BorderIsBackground
        {
            get { return m_BorderIsBackground; }
            set
            {
                if (!SetValue<bool>(ref m_BorderIsBackground, value, "BorderIsBackground"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BorderColor")]
        [TypeConverter(typeof(ColorConverter))]
        public uint BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_BorderColor, value, "BorderColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [RuntimeProperty(Name = "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        public ushort BorderWidth
        {
            get { return m_BorderWidth; }
            set
            {
                // The ushort value is widened to int for the check. Since a ushort cannot be
                // negative, the bounds 1 and 100 matter for 0 and for 101 to 65535.
                ValidateWholeNumber<int>(1, 100, value);
                if (!SetValue<ushort>(ref m_BorderWidth, value, "BorderWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "BorderStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        public EnumBorderStyle BorderStyle
        {
            get { return m_BorderStyle; }
            set
            {
                if (!SetValue<EnumBorderStyle>(ref m_BorderStyle, value, "BorderStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "SelectionBackgroundColor")]
        [RuntimeProperty(Name = "SelectionBackColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint SelectionBackColor
        {
            get { return m_SelectionBackColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_SelectionBackColor, value, "SelectionBackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "SelectionForeColor")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "SelectionTextColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint SelectionForeColor
        {
            get { return m_SelectionForeColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_SelectionForeColor, value, "SelectionForeColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "GridVisible")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "GridVisible")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool GridVisible
        {
            get { return m_GridVisible; }
            set
            {
                if (!SetValue<bool>(ref m_GridVisible, value, "GridVisible"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "GridColor")]
        [RuntimeProperty(Name = "GridColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint GridColor
        {
            get { return m_GridColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_GridColor, value, "GridColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "NumOfRows")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberOfRows")]
        public uint NumOfRows
        {
            get { return m_NumOfRows; }
            set
            {
                // Bounds are 1 and 99. For example, 1 and 99 are accepted, while 0 and 100 are
                // sent to the validator before m_NumOfRows is touched.
                ValidateWholeNumber<uint>(1, 99, value);
                if (!SetValue<uint>(ref m_NumOfRows, value, "NumOfRows"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }



        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayHeader")]
        [RuntimeProperty(Name = "HeaderVisible")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool HeaderVisible
        {
            get { return m_HeaderVisible; }
            set
            {
                if (!SetValue<bool>(ref m_HeaderVisible, value, "HeaderVisible"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [RuntimeProperty(Name = "HeaderBackgroundColor")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderBackgroundColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint HeaderBackgroundColor
        {
            get { return m_HeaderBackgroundColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_HeaderBackgroundColor, value, "HeaderBackgroundColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        [RuntimeProperty(Name = "HeaderForegroundColor")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderTextColor")]
        [TypeConverter(typeof(ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint HeaderForegroundColor
        {
            get { return m_HeaderForegroundColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_HeaderForegroundColor, value, "HeaderForegroundColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "LinesPerItem")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LinesPerItem")]
        public EnumLinesPerItem LinesPerItem
        {
            get { return m_LinesPerItem; }
            set
            {
                if (!SetValue<EnumLinesPerItem>(ref m_LinesPerItem, value, "LinesPerItem"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion
        #endregion

        #region Navigation
        /// <summary>
        /// MergableProperty(false) stops the property grid from showing this property when several
        /// objects are selected together. This avoids giving one function key to many elements at
        /// once.
        /// </summary>
        [MergableProperty(false)]
        [RuntimeProperty(Name = "KeyAssignment")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FunctionKey")]
        [TypeConverter(typeof(KeyAssignmentConverter))]
        public string KeyAssignment
        {
            get
            {
                // The stored form of "no key" is String.Empty. Mapping it back to the localized
                // None text lets KeyAssignmentConverter and the grid show a readable choice.
                if (m_KeyAssignment == String.Empty)
                {
                    return PVcPanelDeviceLibStrRes.None;
                }
                return m_KeyAssignment;
            }
            set
            {
                string key = value;
                // This is the reverse of the getter's mapping. For example, choosing None stores
                // "", and reading it back returns None again. Any other string is stored
                // unchanged.
                if (key == PVcPanelDeviceLibStrRes.None)
                {
                    key = String.Empty;
                }
                // SetValue receives the mapped key, not the raw value. If it fails, the exception
                // is thrown before the function key list refresh below, so the list is only
                // rebuilt after a successful store.
                if (!SetValue<string>(ref m_KeyAssignment, key, "KeyAssignment"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // Add new key and remove previous assigned key.
                m_DevDataSvc.RefreshFunctionKeyList();
            }
        }

        /// <summary>
        /// Like the other bool settings, this is shown through BooleanStringConverter and stored
        /// without any validation step.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "AcceptFocus")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AcceptFocus")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool AcceptFocus
        {
            get { return m_AcceptFocus; }
            set
            {
                if (!SetValue<bool>(ref m_AcceptFocus, value, "AcceptFocus"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        /// <summary>
        /// The C# name TouchEnable matches its runtime name, while the grid labels it with the
        /// EnableTouch display name.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouch")]
        [RuntimeProperty(Name = "TouchEnable")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool TouchEnable
        {
            get { return m_TouchEnable; }
            set
            {
                // As with every setter here, a false result from SetValue becomes a generic
                // exception, and the field is left to whatever SetValue did with it.
                if (!SetValue<bool>(ref m_TouchEnable, value, "TouchEnable"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion
    }
}
