/*
 * Holds the design-time settings of a recipe table that builds on Table, and exposes them as
 * editable properties. The settings cover footer visibility and colors, which columns show, column
 * headers, column width percentages, entry field widths and a view-only flag. Every setter first
 * checks or normalizes its value: colors go through ValidateColor, numbers go through
 * ValidateWholeNumber with a fixed range, and header text is made non-null and capped at
 * TEXT_MAXLENGTH. The setter then passes the backing field by reference to the inherited SetValue
 * along with a name string. A false return from SetValue is raised as an Exception carrying the
 * localized SetValueError text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Represents the MORecipeTable control.
    /// </summary>
    public class MORecipeTable : Table
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a table that never had a visibility tag
        /// assigned still returns a non-null value from the getter.
        /// </summary>
        private string m_VisibilityTag = string.Empty;
        /// <summary>
        /// The footer and all four columns start out visible, so a new table shows every part until
        /// a designer turns one off.
        /// </summary>
        private bool m_FooterVisible = true;
        /// <summary>
        /// The three color fields have no initializer and therefore start at 0; any other starting
        /// value must come from a setter, which runs ValidateColor first.
        /// </summary>
        private uint m_DataRowBackColor;
        private uint m_FooterBackgroundColor;
        private uint m_FooterForegroundColor;
        private bool m_IngredientColumnStatus = true;
        private bool m_TagColumnStatus = true;
        private bool m_CurrentValueColumnStatus = true;
        private bool m_LiveValueColumnStatus = true;
        /// <summary>
        /// Each header starts empty and only ever holds text of at most TEXT_MAXLENGTH characters,
        /// because every header setter truncates before storing.
        /// </summary>
        private string m_IngredientNameHeader = string.Empty;
        private string m_TagNameHeader = string.Empty;
        private string m_CurrentValueHeader = string.Empty;
        private string m_LiveValueHeader = string.Empty;
        /// <summary>
        /// Each column width starts at 25, so the four defaults add up to 100 percent: 25 + 25 + 25
        /// + 25.
        /// </summary>
        private uint m_IngrColumnWidth = 25;
        private uint m_TagColumnWidth = 25;
        private uint m_CurValueColumnWidth = 25;
        private uint m_LiveValueColumnWidth = 25;
        /// <summary>
        /// Has no initializer, so the table starts with ViewOnly false.
        /// </summary>
        private bool m_ViewOnly;
        /// <summary>
        /// The defaults lie inside the ranges their setters enforce: 100 is within 1..255 for
        /// string fields, and 6 is within 1..12 for numeric fields.
        /// </summary>
        private uint m_StringFieldWidth = 100;
        private uint m_NumericFieldWidth = 6;        
        /// <summary>
        /// The cap on the length of the four header texts; longer input is cut to this many
        /// characters and the user is warned.
        /// </summary>
        private const int TEXT_MAXLENGTH = 255;

        /// <summary>
        /// MORecipeTable class constructor
        /// </summary>
        /// <param name="device">Owner of the control</param>
        public MORecipeTable(UserControl device)
            : base(device)
        {
        }

        /// <summary>
        /// Gets or sets the value that decides whether the footer should be visible.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"DisplayFooter"),
        TypeConverter(typeof(BooleanStringConverter)), RuntimeProperty(Name = @"FooterVisible")]
        public bool FooterVisible
        {
            get
            {
                return m_FooterVisible;
            }
            set
            {
                // SetValue reports failure through its bool result rather than by throwing, so
                // this check turns a false result into an Exception whose message is the localized
                // SetValueError text. The same pattern closes every setter in the class.
                if (!SetValue(ref m_FooterVisible, value, @"FooterVisible"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the value of the data row background color.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"DataRowBackgroundColor"), 
        TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = @"DataRowBackColor"), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint DataRowBackColor
        {
            get
            {
                return m_DataRowBackColor;
            }
            set
            {
                // The color check comes before SetValue, so any rejection raised by ValidateColor
                // happens before the backing field can change.
                ValidateColor(value);
                if (!SetValue(ref m_DataRowBackColor, value, @"DataRowBackColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
               
        /// <summary>
        /// Gets or sets the value indicating the color of the table footer.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"FooterBackgroundColor"), 
        TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = @"FooterBackgroundColor"), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint FooterBackgroundColor
        {
            get
            {
                return m_FooterBackgroundColor;
            }
            set
            {
                // Same order as the data row color: the value is checked first and is only handed
                // to SetValue under the footer background name afterwards.
                ValidateColor(value);
                if (!SetValue(ref m_FooterBackgroundColor, value, @"FooterBackgroundColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the value indicating the foreground color of the table footer.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"FooterTextColor"), 
        TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = @"FooterForegroundColor"), 
        Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public uint FooterForegroundColor
        {
            get
            {
                return m_FooterForegroundColor;
            }
            set
            {
                // The footer text color follows the same validate-then-store order as the other
                // two color properties.
                ValidateColor(value);
                if (!SetValue(ref m_FooterForegroundColor, value, @"FooterForegroundColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
       
        /// <summary>
        /// Gets or sets the value indicating the visibility tag.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Connections"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"VisibilityTag"),
        TypeConverter(typeof(TagConverter)), RuntimeProperty(Name = @"Visible..snk")]
        public string VisibilityTag
        {
            get
            {
                return m_VisibilityTag;
            }
            set
            {
                // Unlike the header setters, this stores the value exactly as given, with no null
                // replacement and no length cap. The name in its RuntimeProperty attribute also
                // differs from the name string passed to SetValue here.
                if (!SetValue(ref m_VisibilityTag, value, @"VisibilityTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the value indicating whether ingredient column should be visible or not.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"DisplayIngredientColumn"),
        TypeConverter(typeof(BooleanStringConverter)), RuntimeProperty(Name = @"IngredientColumnStatus")]
        public bool IngredientColumnStatus
        {
            get
            {
                return m_IngredientColumnStatus;
            }
            set
            {
                // The four column flags are independent, so nothing here stops all four columns
                // from being switched off at once.
                if (!SetValue(ref m_IngredientColumnStatus, value, @"IngredientColumnStatus"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the value indicating whether Tag column should be visible or not.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"DisplayTagColumn"), 
        TypeConverter(typeof(BooleanStringConverter)), RuntimeProperty(Name = @"TagColumnStatus")]
        public bool TagColumnStatus
        {
            get
            {
                return m_TagColumnStatus;
            }
            set
            {
                if (!SetValue(ref m_TagColumnStatus, value, @"TagColumnStatus"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
              
        /// <summary>
        /// Gets or sets the current value column status.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"DisplayCurrentValueColumn"),
        TypeConverter(typeof(BooleanStringConverter)), RuntimeProperty(Name = @"CurrentValueColumnStatus")]
        public bool CurrentValueColumnStatus
        {
            get
            {
                return m_CurrentValueColumnStatus;
            }
            set
            {
                if (!SetValue(ref m_CurrentValueColumnStatus, value, @"CurrentValueColumnStatus"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Gets or sets the live value column status.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"DisplayLiveValueColumn"),
        TypeConverter(typeof(BooleanStringConverter)), RuntimeProperty(Name = @"LiveValueColumnStatus")]
        public bool LiveValueColumnStatus
        {
            get
            {
                return m_LiveValueColumnStatus;
            }
            set
            {
                if (!SetValue(ref m_LiveValueColumnStatus, value, @"LiveValueColumnStatus"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the header for ingredient name column.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"IngredientNameHeader"), 
        RuntimeProperty(Name = @"IngredientNameHeader")]
        public string IngredientNameHeader
        {
            get
            {
                return m_IngredientNameHeader;
            }
            set
            {                
                // Null becomes an empty string, so the Length check below cannot throw and the
                // stored header is never null.
                string text = (value == null) ? string.Empty : value;
                // Only text strictly longer than TEXT_MAXLENGTH is cut. A 255-character header is
                // stored whole, while a 300-character one keeps its first 255 characters and drops
                // the other 45.
                if (text.Length > TEXT_MAXLENGTH)
                {
                    // The warning text is built from the format resource, filled with the
                    // localized word for text and the numeric limit, so the user sees the limit
                    // that was applied.
                    string messageString = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Text, TEXT_MAXLENGTH);
                    text = text.Substring(0, TEXT_MAXLENGTH);
                    // The warning is a modal message box, so the setter does not continue until
                    // the user dismisses it. It appears before SetValue runs, so the user is
                    // warned even if storing the truncated text then fails.
                    MessageBox.Show(messageString, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // The truncated text is stored, not the original value, so reading the property
                // back returns at most 255 characters.
                if (!SetValue(ref m_IngredientNameHeader, text, @"IngredientNameHeader"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the header for Tag name column.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"TagNameHeader"),
        RuntimeProperty(Name = @"TagNameHeader")]
        public string TagNameHeader
        {
            get
            {
                return m_TagNameHeader;
            }
            set
            {
                // The Tag name header uses the same normalization as the ingredient header: null
                // becomes empty, and text over 255 characters is cut and the user warned.
                string text = (value == null) ? string.Empty : value;
                if (text.Length > TEXT_MAXLENGTH)
                {
                    string messageString = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Text, TEXT_MAXLENGTH);
                    // Substring keeps characters 0 to 254, which is the first TEXT_MAXLENGTH
                    // characters of the input.
                    text = text.Substring(0, TEXT_MAXLENGTH);
                    MessageBox.Show(messageString, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                if (!SetValue(ref m_TagNameHeader, text, @"TagNameHeader"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the Current value header.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"CurrentValueHeader"),
        RuntimeProperty(Name = @"CurrentValueHeader")]
        public string CurrentValueHeader
        {
            get
            {
                return m_CurrentValueHeader;
            }
            set
            {
                // The current value header follows the same rules: it never holds null, and it
                // holds at most TEXT_MAXLENGTH characters.
                string text = (value == null) ? string.Empty : value;
                if (text.Length > TEXT_MAXLENGTH)
                {
                    string messageString = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Text, TEXT_MAXLENGTH);
                    text = text.Substring(0, TEXT_MAXLENGTH);
                    MessageBox.Show(messageString, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // The stored text is the possibly truncated copy, so the field never grows past
                // the cap even when a long value is assigned.
                if (!SetValue(ref m_CurrentValueHeader, text, @"CurrentValueHeader"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the Live value header.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"LiveValueHeader"), 
        RuntimeProperty(Name = @"LiveValueHeader")]
        public string LiveValueHeader
        {
            get
            {
                return m_LiveValueHeader;
            }
            set
            {
                // The live value header is the last of the four text headers, and it applies the
                // identical null-to-empty and truncation steps.
                string text = (value == null) ? string.Empty : value;
                if (text.Length > TEXT_MAXLENGTH)
                {
                    string messageString = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Text, TEXT_MAXLENGTH);
                    text = text.Substring(0, TEXT_MAXLENGTH);
                    MessageBox.Show(messageString, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Storing goes through SetValue with this header's own name string; a false result
                // raises the shared SetValueError exception.
                if (!SetValue(ref m_LiveValueHeader, text, @"LiveValueHeader"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the value indicating the ingredient column width in percentage.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"IngredientColumnWidthPercent"),
        RuntimeProperty(Name = @"IngrColumnWidth")]
        public uint IngrColumnWidth
        {
            get
            {
                return m_IngrColumnWidth;
            }
            set
            {
                // The width is checked against 1..100 on its own. The other three widths are not
                // consulted, so setting this to 40 leaves the others unchanged and the four no
                // longer add up to 100.
                ValidateWholeNumber(1u, 100u, value);
                if (!SetValue(ref m_IngrColumnWidth, value, @"IngrColumnWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the Tag column width in percentage.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"TagColumnWidthPercent"),
        RuntimeProperty(Name = @"TagColumnWidth")]
        public uint TagColumnWidth
        {
            get
            {
                return m_TagColumnWidth;
            }
            set
            {
                // The Tag column width uses the same percent range, 1 through 100, which rules out
                // 0.
                ValidateWholeNumber(1u, 100u, value);
                if (!SetValue(ref m_TagColumnWidth, value, @"TagColumnWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
               
        /// <summary>
        /// Gets or sets the value indicating the Current value column width in percentage.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"CurrentValueColumnWidthPercent"),
        RuntimeProperty(Name = @"CurValueColumnWidth")]
        public uint CurValueColumnWidth
        {
            get
            {
                return m_CurValueColumnWidth;
            }
            set
            {
                // The current value column width is range-checked to 1..100 before SetValue can
                // update it.
                ValidateWholeNumber(1u, 100u, value);
                if (!SetValue(ref m_CurValueColumnWidth, value, @"CurValueColumnWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
       
        /// <summary>
        /// Gets or sets the value indicating the Live value column width in percentage.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"LiveValueColumnWidthPercent"),
        RuntimeProperty(Name = @"LiveValueColumnWidth")]
        public uint LiveValueColumnWidth
        {
            get
            {
                return m_LiveValueColumnWidth;
            }
            set
            {
                // The live value column width gets the same 1..100 check as the other three
                // percentages.
                ValidateWholeNumber(1u, 100u, value);
                if (!SetValue(ref m_LiveValueColumnWidth, value, @"LiveValueColumnWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating that the entry fields should be displayed or not.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"ViewOnly"),
        RuntimeProperty(Name = @"ViewOnly"), TypeConverter(typeof(BooleanStringConverter))]
        public bool ViewOnly
        {
            get
            {
                return m_ViewOnly;
            }
            set
            {
                // A plain flag with no extra check; only the result of SetValue can make this
                // assignment fail.
                if (!SetValue(ref m_ViewOnly, value, @"ViewOnly"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
              
        /// <summary>
        /// Gets or sets the value indicating the string entry field width.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"StringEntryFieldWidth"),
        RuntimeProperty(Name = @"StringFieldWidth")]
        public uint StringFieldWidth
        {
            get
            {
                return m_StringFieldWidth;
            }
            set
            {
                // The string entry field width must lie in 1..255. For example, 100 passes, while
                // 0 or 256 falls outside the range given to ValidateWholeNumber.
                ValidateWholeNumber(1u, 255u, value);                
                if (!SetValue(ref m_StringFieldWidth, value, @"StringFieldWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Gets or sets the value indicating the numeric entry field width.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), @"Recipe"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), @"NumericEntryFieldWidth"),
        RuntimeProperty(Name = @"NumericFieldWidth")]
        public uint NumericFieldWidth
        {
            get
            {
                return m_NumericFieldWidth;
            }
            set
            {
                // The numeric entry field width has a much narrower range, 1..12, so the default
                // of 6 sits in the middle and a value of 13 is out of range.
                ValidateWholeNumber(1u, 12u, value);
                if (!SetValue(ref m_NumericFieldWidth, value, @"NumericFieldWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The table's name.
        /// </summary>
        public override string GetComponentName()
        {
            // Returns a localized resource string rather than the type name, so the name shown for
            // the component follows the resource text.
            return PVcPanelDeviceLibStrRes.MORecipeTable;
        }
    }
}
