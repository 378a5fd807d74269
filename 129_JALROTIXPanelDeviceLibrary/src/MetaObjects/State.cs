/*
 * Holds the settings of one state: its value and name, background, caption text and font, and
 * image. Every public property except Id and Flag carries a RuntimeProperty name, many of them
 * dotted under Caption or Image. Only FontSize has an explicit backing field, so it starts at 14
 * rather than 0. Id and Flag track persistence and are hidden from the property browser, and no
 * setter checks its value.
 */
using System;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using RGBColor = System.UInt32;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Meta Object that represents a state relevant to a selector
    /// or current relevant to the overall panel.
    /// </summary>
    public class State
    {
        #region Data Members

        /// <summary>
        /// The State ID.
        /// </summary>
        protected Int32? m_StateId;

        /// <summary>
        /// The Data state of the object.
        /// </summary>
        protected EditFlagEnum m_Flag;

        /// <summary>
        /// Backing field with a starting size of 14. FontSize reads and writes it directly with no
        /// range check, so 0 or very large sizes are stored as given.
        /// </summary>
        protected UInt32 m_FontSize = 14;

        #endregion Data Members

        #region Construction and Initialization

        /// <summary>
        /// Only the ID and flag are set here. Value and the string properties start as null, and
        /// the enum properties start at their zero values.
        /// </summary>
        public State()
        {
            m_StateId = null;
            m_Flag = EditFlagEnum.NoChange;
        }

        #endregion Construction and Initialization

        #region Data Properties
        /// <summary>
        /// Database ID of the meta-object.
        /// </summary>
        [Browsable(false)]
        public Int32? Id
        {
            get { return m_StateId; }
            set { m_StateId = value; }
        }

        /// <summary>
        /// State of the meta-object.
        /// </summary>
        [Browsable(false)]
        public EditFlagEnum Flag
        {
            get { return m_Flag; }
            set { m_Flag = value; }
        }

        #endregion Data Properties

        #region Public Properties
        
        /// <summary>
        /// Value is nullable, so a state can exist with no value at all; its runtime name is
        /// ValueEx.
        /// </summary>
        [DisplayName("Value")]
        [Category("Value")]
        [RuntimeProperty(Name = "ValueEx")]
        public Int64? Value 
        { 
            get; 
            set; 
        }

        [DisplayName("State")]
        [Category("State")]
        [RuntimeProperty(Name = "StateName")]
        public String StateName { get; set; }
        #endregion Public Properties

        #region Appearance Properties
        
        [DisplayName("Color")]
        [Category("Background")]
        [RuntimeProperty(Name = "BackColor")]
        public RGBColor Color { get; set; }

        [DisplayName("Fill Style")]
        [Category("Background")]
        [RuntimeProperty(Name = "PatternStyle")]
        public EnumPatternStyle FillStyle { get; set; }

        [DisplayName("Fill Color")]
        [Category("Background")]
        [RuntimeProperty(Name = "PatternColor")]
        public RGBColor FillColor { get; set; }

        /// <summary>
        /// Text, TextColor and the font and layout properties below all map under Caption at
        /// runtime, so together they describe one caption.
        /// </summary>
        [DisplayName("Text")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.TextElement.Text")]
        public String Text { get; set; }

        [DisplayName("Text Color")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.ForeColor")]
        public RGBColor TextColor { get; set; }

        [DisplayName("Font Name")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Font.Name")]
        public String FontName { get; set; }

        /// <summary>
        /// Maps to Caption.Font.Height, so the number is passed on under a height name rather than
        /// a size name.
        /// </summary>
        [DisplayName("Font Size")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Font.Height")]
        public UInt32 FontSize { 
            get
            {
                return m_FontSize;
            }
            set
            {
                m_FontSize = value;
            }
        }

        [DisplayName("Font Bold")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Font.Bold")]
        public Boolean FontBold { get; set; }

        [DisplayName("Font Italic")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Font.Italic")]
        public Boolean FontItalic { get; set; }

        [DisplayName("Font Underline")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Font.Underline")]
        public Boolean FontUnderline { get; set; }

        [DisplayName("Alignment")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Alignment")]
        public EnumAlignment Alignment { get; set; }

        [DisplayName("Word Wrap")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.WordWrap")]
        public Boolean WordWrap { get; set; }

        [DisplayName("Scroll")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Scroll")]
        public Boolean Scroll { get; set; }

        [DisplayName("Blink")]
        [Category("Caption")]
        [RuntimeProperty(Name = "Caption.Blink")]
        public Boolean Blink { get; set; }

        /// <summary>
        /// ImageName is stored as given and maps to Image.ImagePath; nothing here checks that it
        /// names an existing image.
        /// </summary>
        [DisplayName("Image Name")]
        [Category("Image")]
        [RuntimeProperty(Name = "Image.ImagePath")]
        public String ImageName { get; set; }

        [DisplayName("Image Alignment")]
        [Category("Image")]
        [RuntimeProperty(Name = "Image.Alignment")]
        public EnumAlignment ImageAlignment { get; set; }

        [DisplayName("Image Stretch Mode")]
        [Category("Image")]
        [RuntimeProperty(Name = "Image.StretchMode")]
        public EnumStretchMode ImageStretchMode { get; set; }
        
        [DisplayName("Image Background Color")]
        [Category("Image")]
        [RuntimeProperty(Name = "Image.BackColor")]
        public RGBColor ImageBackgroundColor { get; set; }

        [DisplayName("Image Foreground Color")]
        [Category("Image")]
        [RuntimeProperty(Name = "Image.ForeColor")]
        public RGBColor ImageForegroundColor { get; set; }

        #endregion Appearance Properties
    }
}
