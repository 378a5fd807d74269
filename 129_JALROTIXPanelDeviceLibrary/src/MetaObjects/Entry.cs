/*
 * Describes an entry element for a panel device as a set of design-time properties. Each property
 * reaches the property grid through its category, display name, converter and editor attributes,
 * and is tied to a runtime property name. Every setter follows one pattern: an optional validation
 * first, then SetValue on the backing field with the property's own name. If SetValue returns
 * false, the setter throws an exception carrying the SetValueError resource text. Font, color,
 * alignment and wrap settings sit under Appearance; function key, focus and touch under
 * Navigation; tag names and a timeout under Connections. Only KeyAssignment translates its value
 * and calls into another service after storing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using PVcCommon = JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// SetValue, the validators and m_DevDataSvc are not declared here, so they come from Box or
    /// its own base types.
    /// </summary>
    public class Entry : Box
    {
        #region Constructors and Destructor

        /// <summary>
        /// Passes the hosting control straight to Box. The fields keep their initializers, so a new
        /// entry starts with font size 14, centered alignment, timeout 4 and empty font and tag
        /// names.
        /// </summary>
        public Entry(UserControl device)
            : base(device)
        {
        }

        #endregion Constructors and Destructor


        #region Public variables and Properties

        /// <summary>
        /// Color held as an unsigned integer and mapped to DataVE.ForeColor.
        /// PVcCommon.ColorConverter and the shared ColorEditor handle how the grid shows and edits
        /// it.
        /// </summary>
        uint m_TextColor = 0;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TextColor")]
        [Editor(typeof(PVcCommonLibrary.Designtime.ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [RuntimeProperty(Name = "DataVE.ForeColor")]
        [TypeConverter(typeof(PVcCommon.ColorConverter))]
        public uint TextColor
        {
            get { return m_TextColor; }
            set
            {
                // ValidateColor sees the incoming value before SetValue is reached, so its check
                // runs while the field still holds the old color.
                ValidateColor(value);
                // SetValue takes the field by reference together with the property name. A false
                // result ends the set with an exception instead of returning quietly, and the
                // other setters here share this step.
                if (!SetValue(ref m_TextColor, value, "TextColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Starts as an empty string; FontNameConverter supplies the grid conversion for the name.
        /// </summary>
        string m_FontName = String.Empty;
        [RuntimeProperty(Name = "DataVE.Font.Name")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontName")]
        [TypeConverter(typeof(FontNameConverter))]
        public string FontName
        {
            get { return m_FontName; }
            set
            {
                if (!SetValue(ref m_FontName, value, "FontName"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);

            }
        }

        /// <summary>
        /// The default of 14 lies inside the 8 to 440 range that the setter checks.
        /// </summary>
        uint m_FontSize = 14;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontSize")]
        [RuntimeProperty(Name = "DataVE.Font.Height")]
        public uint FontSize
        {
            get { return m_FontSize; }
            set
            {
                // Range check on the incoming size, with lower bound 8 and upper bound 440, done
                // before the store.
                this.ValidateWholeNumber(8u, 440u, value);
                if (!SetValue(ref m_FontSize, value, "FontSize"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }


        /// <summary>
        /// The bold, italic and underline flags default to false. Each maps to its own DataVE.Font
        /// member, so they are set independently of one another.
        /// </summary>
        bool m_FontBold;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontBold")]
        [RuntimeProperty(Name = "DataVE.Font.Bold")]
        [TypeConverter(typeof(PVcCommon.BooleanStringConverter))]
        public bool FontBold
        {
            get { return m_FontBold; }
            set
            {
                if (!SetValue(ref m_FontBold, value, "FontBold"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        bool m_FontItalic;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontItalic")]
        [RuntimeProperty(Name = "DataVE.Font.Italic")]
        [TypeConverter(typeof(PVcCommon.BooleanStringConverter))]
        public bool FontItalic
        {
            get { return m_FontItalic; }
            set
            {
                if (!SetValue(ref m_FontItalic, value, "FontItalic"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }


        bool m_FontUnderline;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontUnderline")]
        [RuntimeProperty(Name = "DataVE.Font.Underline")]
        [TypeConverter(typeof(PVcCommon.BooleanStringConverter))]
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
        /// Defaults to MiddleCenter from the shared EnumAlignment enumeration.
        /// </summary>
        EnumAlignment m_Alignment = EnumAlignment.MiddleCenter;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Alignment")]
        [RuntimeProperty(Name = "DataVE.Alignment")]
        public EnumAlignment Alignment
        {
            get { return m_Alignment; }
            set
            {
                if (!SetValue(ref m_Alignment, value, "Alignment"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// WordWrap defaults to false and maps to DataVE.WordWrap.
        /// </summary>
        bool m_WordWrap;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WordWrap")]
        [RuntimeProperty(Name = "DataVE.WordWrap")]
        [TypeConverter(typeof(PVcCommon.BooleanStringConverter))]
        public bool WordWrap
        {
            get { return m_WordWrap; }
            set
            {
                if (!SetValue(ref m_WordWrap, value, "WordWrap"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// An empty string stands for no key, while the grid shows and accepts the None resource
        /// text. The field has no initializer, so it stays null until it is first set.
        /// </summary>
        string m_KeyAssignment;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "KeyAssignment")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FunctionKey")]
        [TypeConverter(typeof(KeyAssignmentConverter))]
        [MergableProperty(false)]
        public string KeyAssignment
        {
            get
            {
                // Only an empty field is turned into None, which matches the text the grid offers
                // as a choice. Any other stored value, null included, is returned unchanged.
                if (m_KeyAssignment == String.Empty)
                {
                    return PVcPanelDeviceLibStrRes.None;
                }
                return m_KeyAssignment;
            }
            set
            {
                String temp = value;

                // Reverse of the getter. Choosing None stores an empty string, so setting None and
                // reading back gives None again, while any other text is stored as given.
                if (temp == PVcPanelDeviceLibStrRes.None)
                {
                    temp = String.Empty;
                }
                if (!SetValue(ref m_KeyAssignment, temp, "KeyAssignment"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);

                // Reached only after a successful store, since a failed SetValue has already
                // thrown. The refresh therefore runs with the new value already in
                // m_KeyAssignment.
                m_DevDataSvc.RefreshFunctionKeyList();
            }
        }

        /// <summary>
        /// AcceptFocus and TouchEnable are plain Navigation flags, both false by default.
        /// </summary>
        bool m_AcceptFocus;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AcceptFocus")]
        [RuntimeProperty(Name = "AcceptFocus")]
        [TypeConverter(typeof(PVcCommon.BooleanStringConverter))]
        public bool AcceptFocus
        {
            get { return m_AcceptFocus; }
            set
            {
                if (!SetValue(ref m_AcceptFocus, value, "AcceptFocus"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        bool m_TouchEnable;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouch")]
        [RuntimeProperty(Name = "TouchEnable")]
        [TypeConverter(typeof(PVcCommon.BooleanStringConverter))]
        public bool TouchEnable
        {
            get { return m_TouchEnable; }
            set
            {
                if (!SetValue(ref m_TouchEnable, value, "TouchEnable"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The Connections tags start empty and all use TagConverter. WriteTag and NotifyTag map to
        /// runtime names ending in ..src; IndicatorTag, HandshakeTag and VisibilityTag map to names
        /// ending in ..snk.
        /// </summary>
        string m_WriteTag = String.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WriteTag")]
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "WriteTag..src")]
		public string WriteTag
        {
            get { return m_WriteTag; }
            set
            {
                if (!SetValue(ref m_WriteTag, value, "WriteTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        string m_IndicatorTag = String.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "IndicatorTag")]
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "IndicatorTag..snk")]
		public string IndicatorTag
        {
            get { return m_IndicatorTag; }
            set
            {
                if (!SetValue(ref m_IndicatorTag, value, "IndicatorTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        string m_NotifyTag = String.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NotifyTag")]
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "NotifyTag..src")]
		public string NotifyTag
        {
            get { return m_NotifyTag; }
            set
            {
                if (!SetValue(ref m_NotifyTag, value, "NotifyTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        string m_HandshakeTag = String.Empty;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HandshakeTag")]
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "HandshakeTag..snk")]
		public string HandshakeTag
        {
            get { return m_HandshakeTag; }
            set
            {
                if (!SetValue(ref m_HandshakeTag, value, "HandshakeTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Maps to Visible..snk, the same runtime name the key objects in this library use for
        /// their visibility tag.
        /// </summary>
        string m_VisibilityTag = String.Empty;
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
        /// The default of 4 sits inside the 1 to 60 range checked by the setter.
        /// </summary>
        uint m_Timeout = 4;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Timeout")]
        [RuntimeProperty(Name = "Timeout")]
        public uint Timeout
        {
            get { return m_Timeout; }
            set
            {
                // Checked before the store, as FontSize is, here with bounds 1 and 60.
                this.ValidateWholeNumber(1u, 60u, value);
                if (!SetValue(ref m_Timeout, value, "Timeout"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        #endregion Public variables and Properties
    }
}
