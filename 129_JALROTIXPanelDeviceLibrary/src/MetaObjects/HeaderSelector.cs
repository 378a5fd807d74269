/*
 * Holds the design-time settings of a header selector device: its appearance, navigation, list and
 * header values. Each value is a private field exposed through an attributed property. Every
 * setter passes the new value to the base SetValue with the property name and throws the localized
 * SetValueError when that returns false; some setters validate the value first. The attributes
 * bind each property to a runtime property name and to its editor, converter, category and display
 * text. Both GetProperties overrides send their descriptors through CheckPropertiesDependency,
 * which makes the five header properties read-only while HeaderEnabled is false. ShowEditor opens
 * a variable-text dialog and writes the result back through the Text property.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Takes the hosting UserControl and hands it to MetaObject; the fields and services used here,
    /// such as m_DevDataSvc, m_GlobalDataSvc and UpdateRuntime, come from that base.
    /// </summary>
    public class HeaderSelector : MetaObject
    {
        #region constants
        /// <summary>
        /// Upper bound in characters for the header Text; the setter cuts longer input down to this
        /// length and shows a warning.
        /// </summary>
        private const int TEXT_MAXLENGTH = 255;
        #endregion

        #region constructor
        /// <summary>
        /// No field is set here, so UInt32 colors start at 0, bools at false, BorderWidth at 0 and
        /// NumVisibleRows at 0, even though both setters reject 0, and the strings are null except
        /// m_VisibilityTag.
        /// </summary>
        public HeaderSelector(UserControl device)
            : base(device)
        {
        }
        #endregion

        #region properties

        #region BackColor
        /// <summary>
        /// Packed UInt32 color value; the ColorConverter and ColorEditor attributes turn it into an
        /// editable color in the property grid.
        /// </summary>
        private UInt32 m_BackColor;
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BackColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public UInt32 BackColor
        {
            get
            {
                return this.m_BackColor;
            }
            set
            {
                // The color check runs before SetValue, so it sees the incoming value before
                // anything is passed on to be stored.
                ValidateColor(value);
                // SetValue gets the field by ref together with the property name; a false result
                // is turned into an exception, and every setter in this class repeats this
                // pattern.
                if (false == SetValue(ref this.m_BackColor, value, "BackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region ListSelectionBackColor
        private UInt32 m_ListSelectionBackColor;
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ListSelectionBackColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ListSelectionBackgroundColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public UInt32 ListSelectionBackColor
        {
            get
            {
                return this.m_ListSelectionBackColor;
            }
            set
            {
                ValidateColor(value);
                if (false == SetValue(ref this.m_ListSelectionBackColor, value, "ListSelectionBackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region ListSelectionForeColor
        private UInt32 m_ListSelectionForeColor;
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ListSelectionForeColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ListSelectionTextColor"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public UInt32 ListSelectionForeColor
        {
            get
            {
                return this.m_ListSelectionForeColor;
            }
            set
            {
                ValidateColor(value);
                if (false == SetValue(ref this.m_ListSelectionForeColor, value, "ListSelectionForeColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region BorderIsBackground
        /// <summary>
        /// When true, the border uses the background color; BorderColor stays stored and editable
        /// either way.
        /// </summary>
        private bool m_BorderIsBackground;
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "BorderIsBackground")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool BorderIsBackground
        {
            get
            {
                return this.m_BorderIsBackground;
            }
            set
            {
                if (false == SetValue(ref this.m_BorderIsBackground, value, "BorderIsBackground"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region BorderColor
        private UInt32 m_BorderColor;
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BorderColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        public UInt32 BorderColor
        {
            get
            {
                return this.m_BorderColor;
            }
            set
            {
                ValidateColor(value);
                if (false == SetValue(ref this.m_BorderColor, value, "BorderColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region BorderWidth
        private UInt16 m_BorderWidth;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth"),
        RuntimeProperty(Name = "BorderWidth")]
        public UInt16 BorderWidth
        {
            get
            {
                return this.m_BorderWidth;
            }
            set
            {
                // Accepts 1 through 100; a value of 0 or 101 goes to the check before SetValue is
                // called.
                ValidateWholeNumber(1, 100, value);
                if (false == SetValue(ref this.m_BorderWidth, value, "BorderWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region BorderStyle
        /// <summary>
        /// Enum value with no range check, so any EnumBorderStyle value reaches SetValue as given.
        /// </summary>
        private EnumBorderStyle m_BorderStyle;
        [RuntimeProperty(Name = "BorderStyle")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle"),
        CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumBorderStyle BorderStyle
        {
            get
            {
                return this.m_BorderStyle;
            }
            set
            {
                if (false == SetValue(ref this.m_BorderStyle, value, "BorderStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region KeyAssignment
        /// <summary>
        /// MergableProperty(false) keeps this property out of the grid when several devices are
        /// selected together.
        /// </summary>
        [RuntimeProperty(Name = "KeyAssignment")]
        [MergableProperty(false)]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FunctionKey"),
        TypeConverter(typeof(KeyAssignmentConverter))]
        public string KeyAssignment
        {
            get
            {
                // The stored empty string means no key is assigned and is shown as the localized
                // None text; a field that is still null does not equal string.Empty, so it is
                // returned as null.
                if (this.m_KeyAssignment == string.Empty)
                    return PVcPanelDeviceLibStrRes.None;
                return this.m_KeyAssignment;
            }
            set
            {
                string val = value;
                // Reverses the getter mapping, so choosing None in the grid stores string.Empty
                // and the getter then shows None again.
                if (val == PVcPanelDeviceLibStrRes.None)
                    val = string.Empty;
                if (false == SetValue(ref this.m_KeyAssignment, val, "KeyAssignment"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                // Runs only after SetValue succeeds, because a failure throws first and skips the
                // refresh.
                m_DevDataSvc.RefreshFunctionKeyList();
            }
        }
        private string m_KeyAssignment;
        #endregion

        #region AcceptFocus
        [RuntimeProperty(Name = "AcceptFocus")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AcceptFocus"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool AcceptFocus
        {
            get
            {
                return this.m_AcceptFocus;
            }
            set
            {
                if (false == SetValue(ref this.m_AcceptFocus, value, "AcceptFocus"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private bool m_AcceptFocus;
        #endregion

        #region TouchEnable
        private bool m_TouchEnable;
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouch"),
        RuntimeProperty(Name = "TouchEnable")]
        public bool TouchEnable
        {
            get
            {
                return this.m_TouchEnable;
            }
            set
            {
                if (false == SetValue(ref this.m_TouchEnable, value, "TouchEnable"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region NumVisibleRows
        private UInt32 m_NumVisibleRows;
        [RuntimeProperty(Name = "NumVisibleRows")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberOfVisibleRows")]
        public UInt32 NumVisibleRows
        {
            get
            {
                return this.m_NumVisibleRows;
            }
            set
            {
                // Range is 1 through 0xFF, that is 1 to 255 visible rows.
                ValidateWholeNumber<UInt32>(1, 0x000000FF, value);
                if (false == SetValue(ref this.m_NumVisibleRows, value, "NumVisibleRows"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region ListWrapMode
        private bool m_ListWrapMode;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        RuntimeProperty(Name = "ListWrapMode"),
        TypeConverter(typeof(BooleanStringConverter)),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WrapAround")]
        public bool ListWrapMode
        {
            get
            {
                return this.m_ListWrapMode;
            }
            set
            {
                if (false == SetValue(ref this.m_ListWrapMode, value, "ListWrapMode"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region HeaderEnabled
        private bool m_HeaderEnabled;
        /// <summary>
        /// The RuntimeProperty name is a dotted path, so this flag maps onto the HeaderEnabled
        /// member under StateDisplay rather than onto a top-level name.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayHeader"),
        RuntimeProperty(Name = "StateDisplay.HeaderEnabled"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool HeaderEnabled
        {
            get
            {
                return this.m_HeaderEnabled;
            }
            set
            {
                if (false == SetValue(ref this.m_HeaderEnabled, value, "HeaderEnabled"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

                // CheckPropertiesDependency reads m_HeaderEnabled each time descriptors are built,
                // so the refresh requested here lets the header properties switch between editable
                // and read-only; no refresh is requested when UpdateRuntime is false.
                if (true == UpdateRuntime)
                {
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
                }
            }
        }
        #endregion

        #region Text
        private string m_Text;

        /// <summary>
        /// Uses VariableTextEditor as its grid editor, the same dialog type that ShowEditor opens.
        /// </summary>
        [RuntimeProperty(Name = "StateDisplay.Header.TextElement.Text"),
        Editor(typeof(VariableTextEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderText")]
        public string Text
        {
            get
            {
                return this.m_Text;
            }
            set
            {
                // A null value becomes an empty string; for a 300-character value, the first 255
                // characters are kept and the warning box is shown before SetValue runs, so the
                // warning appears even if the store then fails.
                string val = (value == null) ? string.Empty : value;
                if (val.Length > TEXT_MAXLENGTH)
                {
                    // The format arguments are the localized name of the Text field and the limit
                    // of 255.
                    string warnMsg = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Text, TEXT_MAXLENGTH);
                    val = val.Substring(0, TEXT_MAXLENGTH);

                    MessageBox.Show(warnMsg, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                if (false == SetValue(ref this.m_Text, val, "Text"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region HeaderTextColor
        private UInt32 m_HeaderTextColor;

        /// <summary>
        /// Like the other header properties, this maps to a path under StateDisplay.Header and is
        /// made read-only by CheckPropertiesDependency while HeaderEnabled is false.
        /// </summary>
        [RuntimeProperty(Name = "StateDisplay.Header.ForeColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderTextColor"),
        TypeConverter(typeof(ColorConverter))]
        public UInt32 HeaderTextColor
        {
            get
            {
                return this.m_HeaderTextColor;
            }
            set
            {
                // Same color check as the other color setters, applied before the value is stored.
                ValidateColor(value);

                if (false == SetValue(ref this.m_HeaderTextColor, value, "HeaderTextColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region HeaderBackColor
        private UInt32 m_HeaderBackColor;

        [RuntimeProperty(Name = "StateDisplay.Header.BackColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderBackgroundColor"),
        TypeConverter(typeof(ColorConverter))]
        public UInt32 HeaderBackColor
        {
            get
            {
                return this.m_HeaderBackColor;
            }
            set
            {
                ValidateColor(value);

                if (false == SetValue(ref this.m_HeaderBackColor, value, "HeaderBackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region HeaderScroll
        /// <summary>
        /// One of the five header properties that CheckPropertiesDependency locks when
        /// HeaderEnabled is false.
        /// </summary>
        private bool m_HeaderScroll;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderScroll"),
        RuntimeProperty(Name = "StateDisplay.Header.Scroll"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool HeaderScroll
        {
            get
            {
                return this.m_HeaderScroll;
            }
            set
            {
                if (false == SetValue(ref this.m_HeaderScroll, value, "HeaderScroll"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region HeaderBlink
        private bool m_HeaderBlink;
        /// <summary>
        /// Blinking of the header at run time; it has no validation, and any bool goes straight to
        /// SetValue.
        /// </summary>
        [RuntimeProperty(Name = "StateDisplay.Header.Blink")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HeaderBlink"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool HeaderBlink
        {
            get
            {
                return this.m_HeaderBlink;
            }
            set
            {
                if (false == SetValue(ref this.m_HeaderBlink, value, "HeaderBlink"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion        

        #region VisibliityTag
        /// <summary>
        /// Starts as an empty string, unlike m_Text and m_KeyAssignment, which start as null.
        /// </summary>
        private string m_VisibilityTag = string.Empty;

        /// <summary>
        /// The TagConverter turns the grid text into a tag name, and the RuntimeProperty name is
        /// used exactly as written.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "Visible..snk")]
        [TypeConverter(typeof(TagConverter))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        public string VisibilityTag
        {
            get
            {
                return this.m_VisibilityTag;
            }
            set
            {
                if (false == SetValue(ref this.m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #endregion

        #region MetaObject Overrides
        /// <summary>
        /// Runs the header text editing outside the property grid, using the same dialog type that
        /// the grid editor for Text uses.
        /// </summary>
        public override void ShowEditor()
        {
            List<string> tags;
            // Without a global data service the tag list is empty, and the dialog still opens so
            // the text can be edited.
            if (m_GlobalDataSvc != null)
            {
                m_GlobalDataSvc.GetTagList(out tags);
            }
            else
            {
                tags = new List<string>();
            }

            // The dialog starts from the current Text and offers the tags so they can be inserted
            // into the text.
            VariableTextDialog dlg = new VariableTextDialog(Text, tags);

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Goes through the Text setter so that truncation, the warning and SetValue all
                // apply to the dialog result.
                try
                {
                    this.Text = dlg.Result;

                }
                catch (Exception)
                {
                }
            }

            // Releases the dialog whether it closed with OK or not.
            dlg.Dispose();
        }


        /// <summary>
        /// The true argument tells TypeDescriptor to skip the custom type descriptor of this
        /// object, so it reads reflected properties and does not call back into these overrides.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));
        }
        /// <summary>
        /// Same as the overload above, without attribute filtering, so both paths apply the same
        /// read-only rule.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
        }

        /// <summary>
        /// Builds a new list in the original order. Text, HeaderTextColor, HeaderBackColor,
        /// HeaderScroll and HeaderBlink pass through unchanged when m_HeaderEnabled is true and are
        /// wrapped in ReadOnlyPropertyDescriptor when it is false. Example: with the header turned
        /// off, BorderColor stays editable while HeaderBlink appears read-only.
        /// </summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            List<PropertyDescriptor> props = new List<PropertyDescriptor>();

            foreach (PropertyDescriptor property in properties)
            {

                // The comparison uses C# property names, not RuntimeProperty names, so renaming
                // one of these properties means updating this list as well.
                if (property.Name == "Text" || property.Name == "HeaderTextColor" ||
                    property.Name == "HeaderBackColor" || property.Name == "HeaderScroll" ||
                    property.Name == "HeaderBlink")
                {
                    if (m_HeaderEnabled)
                    {
                        props.Add(property);
                    }
                    else
                    {
                        props.Add(new ReadOnlyPropertyDescriptor(property));
                    }
                }
                else
                {
                    props.Add(property);
                }


            }

            // The true argument creates the collection as read-only, so callers cannot add or
            // remove descriptors.
            return new PropertyDescriptorCollection(props.ToArray(), true);
        }
        #endregion
    }
}
