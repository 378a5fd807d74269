/*
 * Models the design-time settings of one key on a panel device so that a property grid can show
 * and edit them and each setting can be matched to a runtime property name. Each public property
 * pairs grid attributes (category, display name, converter, editor) with a RuntimeProperty name
 * such as "Caption.Font.Name", and a private field below the properties holds its value. Every
 * setter stores through the inherited SetValue, passing the field by reference and the property's
 * own name, and throws a plain Exception carrying the SetValueError resource text when SetValue
 * returns false. Some setters first check a numeric range or a colour, Text trims over-long input,
 * and KeyAssignment converts a "None" display string and then refreshes the device's function key
 * list. ShowEditor offers a dialog-based way to edit Text, using tag names taken from
 * m_GlobalDataSvc when that service exists.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Security.Permissions;

    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.PanelDeviceLibrary.Designtime;

    #endregion


    /// <summary>
    /// Holds the key's caption font, colours, border, shape, text, image, navigation and touch
    /// settings as plain fields; all change tracking and storage rules live in the base SetValue,
    /// which every setter calls.
    /// </summary>
    public class Key : MetaObject
    {

        /// <summary>
        /// Upper bound on the Text length; a longer value is cut to this many characters and a
        /// warning is shown, so the stored text never exceeds 255 characters through the setter.
        /// </summary>
        private const int TEXT_MAXLENGTH = 255;

        /// <summary>
        /// Passes the owning control to the base class; no further setup is needed because every
        /// field gets its starting value from its initializer or from its type's default.
        /// </summary>
        public Key(UserControl device)
            : base(device)
        {
        }


        /// <summary>
        /// FontName takes any string with no range or format check, so what is stored depends only
        /// on SetValue accepting it.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Font.Name"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontName"),
        TypeConverter(typeof(FontNameConverter))]
        public string FontName
        {
            get
            {
                return m_FontName;
            }
            set
            {
                // A false result from SetValue becomes a generic Exception with the SetValueError
                // text; every setter in this class follows the same pattern, so callers such as
                // the property grid see one kind of failure.
                if (SetValue(ref m_FontName, value, "FontName") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }


        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Font.Height"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontSize")]
        public uint FontSize
        {
            get
            {
                return m_FontSize;
            }
            set
            {
                // The 8 to 440 range is checked before SetValue runs, so the check sees the new
                // value while m_FontSize still holds the old one, for example the default 14.
                ValidateWholeNumber(8u, 440u, value);
                if (SetValue(ref m_FontSize, value, "FontSize") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Font.Bold"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontBold"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool FontBold
        {
            get
            {
                return m_FontBold;
            }
            set
            {
                if (SetValue(ref m_FontBold, value, "FontBold") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Font.Italic"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontItalic"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool FontItalic
        {
            get
            {
                return m_FontItalic;
            }
            set
            {
                if (SetValue(ref m_FontItalic, value, "FontItalic") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Font.Underline"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FontUnderline"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool FontUnderline
        {
            get
            {
                return m_FontUnderline;
            }
            set
            {
                if (SetValue(ref m_FontUnderline, value, "FontUnderline") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Colours are held as uint values; ColorEditor and ColorConverter let the grid show and
        /// edit them while the field keeps the raw number.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.ForeColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TextColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint TextColor
        {
            get
            {
                return m_TextColor;
            }
            set
            {
                // ValidateColor runs before SetValue in each colour setter here, so an unchecked
                // colour never reaches SetValue through this property.
                ValidateColor(value);
                if (SetValue(ref m_TextColor, value, "TextColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Alignment"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Alignment")]
        public EnumAlignment Alignment
        {
            get
            {
                return m_Alignment;
            }
            set
            {
                if (SetValue(ref m_Alignment, value, "Alignment") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.WordWrap"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WordWrap"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool WordWrap
        {
            get
            {
                return m_WordWrap;
            }
            set
            {
                if (SetValue(ref m_WordWrap, value, "WordWrap") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Scroll"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Scroll"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool Scroll
        {
            get
            {
                return m_Scroll;
            }
            set
            {
                if (SetValue(ref m_Scroll, value, "Scroll") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.Blink"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Blink"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool Blink
        {
            get
            {
                return m_Blink;
            }
            set
            {
                if (SetValue(ref m_Blink, value, "Blink") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The RuntimeProperty name here is KeyBackColor rather than BackColor, so the C# property
        /// name and the runtime name differ for the background settings.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "KeyBackColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                ValidateColor(value);
                if (SetValue(ref m_BackColor, value, "BackColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// BackFillStyle pairs with BackFillColor below; both map to the runtime names
        /// KeyPatternStyle and KeyPatternColor.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "KeyPatternStyle"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        public EnumPatternStyle BackFillStyle
        {
            get
            {
                return m_BackFillStyle;
            }
            set
            {
                if (SetValue(ref m_BackFillStyle, value, "BackFillStyle") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "KeyPatternColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint BackFillColor
        {
            get
            {
                return m_BackFillColor;
            }
            set
            {
                ValidateColor(value);
                if (SetValue(ref m_BackFillColor, value, "BackFillColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// When true, the border is meant to take the background colour; the value is stored as
        /// given, and BorderColor keeps its own value either way.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "BorderIsBackground"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool BorderIsBackground
        {
            get
            {
                return m_BorderIsBackground;
            }
            set
            {
                if (SetValue(ref m_BorderIsBackground, value, "BorderIsBackground") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "BorderColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint BorderColor
        {
            get
            {
                return m_BorderColor;
            }
            set
            {
                ValidateColor(value);
                if (SetValue(ref m_BorderColor, value, "BorderColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "BorderWidth"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        public ushort BorderWidth
        {
            get
            {
                return m_BorderWidth;
            }
            set
            {
                // The ushort value widens to int for the 1 to 100 check; the field's initial 0 is
                // never checked, because only assignments through this setter reach
                // ValidateWholeNumber.
                ValidateWholeNumber(1, 100, value);
                if (SetValue(ref m_BorderWidth, value, "BorderWidth") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "BorderStyle"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        public EnumBorderStyle BorderStyle
        {
            get
            {
                return m_BorderStyle;
            }
            set
            {
                if (SetValue(ref m_BorderStyle, value, "BorderStyle") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Shape"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Shape")]
        public EnumShape Shape
        {
            get
            {
                return m_Shape;
            }
            set
            {
                if (SetValue(ref m_Shape, value, "Shape") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// CornerRadius is a signed short, so the type allows negative values; the range check
        /// below gives them no path into m_CornerRadius.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "CornerRadius"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius")]
        public short CornerRadius
        {
            get
            {
                return m_CornerRadius;
            }
            set
            {
                // The lower bound of 0 excludes any negative radius the short type could carry,
                // such as -1, and 9999 stays well inside the short maximum of 32767.
                ValidateWholeNumber(0, 9999, value);
                if (SetValue(ref m_CornerRadius, value, "CornerRadius") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Caption.TextElement.Text"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Text"),
        Editor(typeof(VariableTextEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                // The setter works on a local copy, so truncation never alters the caller's string
                // and m_Text changes only through SetValue.
                string text;

                // A null value becomes the empty string, so the Length check below cannot fail on
                // null and the setter never stores null; m_Text itself is still null until the
                // first assignment.
                text = (value == null) ? string.Empty : value;

                // Example: a 300-character value fails this test, is cut to its first 255
                // characters, and after the warning those 255 characters are what SetValue stores.
                if (text.Length > TEXT_MAXLENGTH)
                {
                    string message;
                    // The message is built from a resource format string, the localized word for
                    // Text and the numeric limit, so the warning names both the property and the
                    // cap.
                    message = string.Format(
                        PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate,
                        PVcPanelDeviceLibStrRes.Text,
                        TEXT_MAXLENGTH
                        );
                    // The text is truncated before the warning appears, so closing the message box
                    // needs no further choice: the shortened value is always what gets stored.
                    text = text.Substring(0, TEXT_MAXLENGTH);
                    // The warning is modal and comes from inside the setter, so any code that
                    // assigns Text, including ShowEditor, can bring up this dialog and waits until
                    // the user presses OK.
                    MessageBox.Show(
                        message,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                        );
                }

                // SetValue receives the normalized and possibly truncated text, not the raw value,
                // so a failure here refers to the adjusted string.
                if (SetValue(ref m_Text, text, "Text") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Image.Alignment"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageAlignment")]
        public EnumAlignment ImageAlignment
        {
            get
            {
                return m_ImageAlignment;
            }
            set
            {
                if (SetValue(ref m_ImageAlignment, value, "ImageAlignment") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Image.StretchMode"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageStretchMode")]
        public EnumStretchMode ImageStretchMode
        {
            get
            {
                return m_ImageStretchMode;
            }
            set
            {
                if (SetValue(ref m_ImageStretchMode, value, "ImageStretchMode") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Image.BackColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageBackgroundColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint ImageBackColor
        {
            get
            {
                return m_ImageBackColor;
            }
            set
            {
                ValidateColor(value);
                if (SetValue(ref m_ImageBackColor, value, "ImageBackColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"),
        RuntimeProperty(Name = "Image.ForeColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageForegroundColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint ImageForeColor
        {
            get
            {
                return m_ImageForeColor;
            }
            set
            {
                ValidateColor(value);
                if (SetValue(ref m_ImageForeColor, value, "ImageForeColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// MergableProperty(false) keeps the property grid from offering this setting when several
        /// objects are selected at once, so each key is assigned on its own.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        RuntimeProperty(Name = "KeyAssignment"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FunctionKey"),
        TypeConverter(typeof(KeyAssignmentConverter)),
        MergableProperty(false)]
        public string KeyAssignment
        {
            get
            {
                // An empty stored value is shown as the localized None string, so the grid never
                // shows a blank entry; a field that was never set is still null and is returned as
                // null, because null does not equal string.Empty.
                if (m_KeyAssignment == string.Empty)
                    return PVcPanelDeviceLibStrRes.None;
                else
                    return m_KeyAssignment;
            }
            set
            {
                string keyAssignment = value;
                // This reverses the getter's mapping: choosing None stores an empty string, and
                // reading it back shows None again. Any other string, including null, is passed to
                // SetValue unchanged.
                if (keyAssignment == PVcPanelDeviceLibStrRes.None)
                    keyAssignment = string.Empty;
                if (SetValue(ref m_KeyAssignment, keyAssignment, "KeyAssignment") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);

                // The function key list is refreshed only after SetValue succeeds, because a
                // failed store throws first and skips this call.
                m_DevDataSvc.RefreshFunctionKeyList();
            }
        }

        /// <summary>
        /// AcceptFocus, TouchEnable and TouchIndicationEnabled are plain flags with no cross-check
        /// between them; each is stored independently.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        RuntimeProperty(Name = "AcceptFocus"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AcceptFocus"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool AcceptFocus
        {
            get
            {
                return m_AcceptFocus;
            }
            set
            {
                if (SetValue(ref m_AcceptFocus, value, "AcceptFocus") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        RuntimeProperty(Name = "TouchEnable"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouch"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool TouchEnable
        {
            get
            {
                return m_TouchEnable;
            }
            set
            {
                if (SetValue(ref m_TouchEnable, value, "TouchEnable") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        RuntimeProperty(Name = "TouchIndicationEnabled"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouchIndication"),
        TypeConverter(typeof(BooleanStringConverter))]
        public bool TouchIndicationEnabled
        {
            get
            {
                return m_TouchIndicationEnabled;
            }
            set
            {
                if (SetValue(ref m_TouchIndicationEnabled, value, "TouchIndicationEnabled") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        RuntimeProperty(Name = "TouchHighlightColor"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationColor"),
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(ColorConverter))]
        public uint TouchHighlightColor
        {
            get
            {
                return m_TouchHighlightColor;
            }
            set
            {
                ValidateColor(value);
                if (SetValue(ref m_TouchHighlightColor, value, "TouchHighlightColor") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation"),
        RuntimeProperty(Name = "TouchHighlightWidth"),
        DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationWidth")]
        public uint TouchHighlightWidth
        {
            get
            {
                return m_TouchHighlightWidth;
            }
            set
            {
                // The highlight width must fall between 1 and 8; as with the other ranges, the
                // check runs before the field is touched.
                ValidateWholeNumber(1u, 8u, value);
                if (SetValue(ref m_TouchHighlightWidth, value, "TouchHighlightWidth") == false)
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }


        /// <summary>
        /// Starting values: an empty font name, size 14, MiddleCenter alignment for both caption
        /// and image, and word wrap on. Fields without an initializer start at their type's
        /// default, which is zero, false or null.
        /// </summary>
        private string m_FontName = string.Empty;
        private bool m_FontBold;
        private bool m_FontItalic;
        private bool m_FontUnderline;
        private uint m_FontSize = 14;
        private uint m_TextColor;
        private EnumAlignment m_Alignment = EnumAlignment.MiddleCenter;
        private bool m_WordWrap = true;
        private bool m_Scroll;
        private bool m_Blink;
        private uint m_BackColor;
        private EnumPatternStyle m_BackFillStyle;
        private uint m_BackFillColor;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private ushort m_BorderWidth;
        private EnumBorderStyle m_BorderStyle;
        private EnumShape m_Shape;
        private short m_CornerRadius;

        /// <summary>
        /// m_Text has no initializer, so Text returns null until it is first assigned, even though
        /// the setter itself never stores null.
        /// </summary>
        private string m_Text;
        private EnumAlignment m_ImageAlignment = EnumAlignment.MiddleCenter;
        private EnumStretchMode m_ImageStretchMode;
        private uint m_ImageBackColor;
        private uint m_ImageForeColor;

        /// <summary>
        /// m_KeyAssignment also starts as null, which the KeyAssignment getter passes through as
        /// null rather than mapping it to None.
        /// </summary>
        private string m_KeyAssignment;
        private bool m_AcceptFocus;

        private bool m_TouchEnable;
        private bool m_TouchIndicationEnabled;
        private uint m_TouchHighlightColor;
        private uint m_TouchHighlightWidth;

        /// <summary>
        /// Opens a modal dialog to edit Text with help from a list of tag names, and applies the
        /// dialog's result through the Text property so every rule in that setter still applies.
        /// </summary>
        public override void ShowEditor()
        {
            // GetTagList fills this list through its out parameter; otherwise an empty list is
            // created, so the dialog always gets a non-null list when the service is absent.
            List<string> TagNameList;

            // Get the tag name symbol list from the runtime service. If that service is not there, then skip including tag names in the list.
            if (m_GlobalDataSvc != null)
                m_GlobalDataSvc.GetTagList(out TagNameList);
            else
                TagNameList = new List<string>();

            // The dialog is seeded with the current Text, which is null if Text has never been
            // assigned, together with the tag name list.
            VariableTextDialog varTextDialog = new VariableTextDialog(this.Text, TagNameList);
            // Only an OK result applies the edit; any other result leaves Text exactly as it was.
            if (varTextDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Going through the property rather than the field means null conversion, the
                    // 255-character truncation and warning, and SetValue all run; any exception
                    // they raise is swallowed, so a failed store leaves Text unchanged with no
                    // message shown.
                    this.Text = varTextDialog.Result;
                }
                catch (Exception)
                {
                    // Just ignore whatever error happened during the text assignment
                }
            }
            // The dialog is disposed only after its Result has been read, and this call runs
            // whichever button closed it.
            varTextDialog.Dispose();
        }
    }
}
