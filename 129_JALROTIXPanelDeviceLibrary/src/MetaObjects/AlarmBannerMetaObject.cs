/*
 * Holds the designer-editable settings of an alarm banner screen, extending ScreenMetaObject for a
 * WinForms UserControl. Each property pairs a private backing field with attributes that give it a
 * localized display name and category, a runtime name and, where needed, a converter or color
 * editor. Setters first run any range, color or geometry check. They then pass the field by
 * reference, the new value and the runtime name to the base SetValue, and throw an exception with
 * the localized SetValueError text when it returns false. The position and size overrides validate
 * the whole rectangle, combining the incoming value with the other three stored fields.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using System.ComponentModel;


namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class AlarmBannerMetaObject : ScreenMetaObject
    {
        /// <summary>
        /// The screen control is passed straight to the base constructor; this class keeps no
        /// reference of its own.
        /// </summary>
        public AlarmBannerMetaObject(UserControl screen)
            : base(screen)
        {
        }

        private bool m_DisplayPhantom;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayPhantom")]
        [RuntimeProperty(Name = "DisplayPhantom")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool DisplayPhantom
        {
            get { return m_DisplayPhantom; }
            set
            {
                // SetValue gets the field by ref plus the runtime name; a false result is turned
                // into an exception, so a failed store reaches the caller with the localized
                // SetValueError message.
                if (SetValue(ref m_DisplayPhantom, value, "DisplayPhantom") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private bool m_UseAlarmColors;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseAlarmColors")]
        [RuntimeProperty(Name = "UseAlarmColors")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool UseAlarmColors
        {
            get { return m_UseAlarmColors; }
            set
            {
                if (SetValue(ref m_UseAlarmColors, value, "UseAlarmColors") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private bool m_ActivateBackground;
        /// <summary>
        /// The display-name key differs from the runtime name ActivateBackground, so the designer
        /// label and the runtime name can be changed independently.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableNonCoveredObjectsOnBannerDisplay")]
        [RuntimeProperty(Name = "ActivateBackground")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool ActivateBackground
        {
            get { return m_ActivateBackground; }
            set
            {
                if (SetValue(ref m_ActivateBackground, value, "ActivateBackground") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Defaults to true, while the other boolean settings here default to false.
        /// </summary>
        private bool m_BorderIsBackground = true;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        [RuntimeProperty(Name = "BorderIsBackground")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool BorderIsBackground
        {
            get { return m_BorderIsBackground; }
            set
            {
                if (SetValue(ref m_BorderIsBackground, value, "BorderIsBackground") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private uint m_BorderColor;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [RuntimeProperty(Name = "BorderColor")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                // The color check runs before SetValue, so if it throws, m_BorderColor keeps its
                // previous value.
                ValidateColor(value);

                if (SetValue(ref m_BorderColor, value, "BorderColor") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private ushort m_BorderWidth;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        [RuntimeProperty(Name = "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public ushort BorderWidth
        {
            get { return m_BorderWidth; }
            set
            {
                // The bounds 1 and 100 are passed to the check, which runs before SetValue, so if
                // it throws the stored width is left unchanged.
                ValidateWholeNumber(1, 100, value);

                if (SetValue(ref m_BorderWidth, value, "BorderWidth") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>
        /// There is no range check here, so any value of the enum type, including an integer cast
        /// to it, is handed to SetValue.
        /// </summary>
        private EnumBorderStyle m_BorderStyle;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        [RuntimeProperty(Name = "BorderStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumBorderStyle BorderStyle
        {
            get { return m_BorderStyle; }
            set
            {
                if (SetValue(ref m_BorderStyle, value, "BorderStyle") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>
        /// Position and size are overridden from the base so they get their own backing fields,
        /// defaults and validation; Browsable(true) keeps them shown in the property grid.
        /// </summary>
        private int m_AbsX;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Left")]
        [RuntimeProperty(Name = "AbsX")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [Browsable(true)]
        public override int AbsX
        {
            get { return m_AbsX; }
            set
            {
                // The rectangle is checked with the incoming left edge and the stored top, width
                // and height; from the defaults, setting AbsX to 10 checks (10, 4, 480, 50).
                ValidatePositionAndSize(value, m_AbsY, m_AbsWidth, m_AbsHeight);

                if (SetValue(ref m_AbsX, value, "AbsX") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Together with the other defaults this places a new banner at (0, 4) with size 480 x 50.
        /// </summary>
        private int m_AbsY = 4;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Top")]
        [RuntimeProperty(Name = "AbsY")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [Browsable(true)]
        public override int AbsY
        {
            get { return m_AbsY; }
            set
            {
                ValidatePositionAndSize(m_AbsX, value, m_AbsWidth, m_AbsHeight);

                if (SetValue(ref m_AbsY, value, "AbsY") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private int m_AbsWidth = 480;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Width")]
        [RuntimeProperty(Name = "AbsWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [Browsable(true)]
        public override int AbsWidth
        {
            get { return m_AbsWidth; }
            set
            {
                // Each setter checks against the other three values as currently stored, so
                // assigning several in a row validates every intermediate rectangle; from the
                // defaults, setting AbsWidth to 200 and then AbsX to 300 checks (0, 4, 200, 50)
                // and then (300, 4, 200, 50).
                ValidatePositionAndSize(m_AbsX, m_AbsY, value, m_AbsHeight);

                if (SetValue(ref m_AbsWidth, value, "AbsWidth") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private int m_AbsHeight = 50;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Height")]
        [RuntimeProperty(Name = "AbsHeight")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [Browsable(true)]
        public override int AbsHeight
        {
            get { return m_AbsHeight; }
            set
            {
                ValidatePositionAndSize(m_AbsX, m_AbsY, m_AbsWidth, value);

                if (SetValue(ref m_AbsHeight, value, "AbsHeight") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        private int m_ScreenNum;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ScreenNumber")]
        [RuntimeProperty(Name = "ScreenNum")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [Browsable(false)]
        public override int ScreenNum
        {
            get { return m_ScreenNum; }
            set
            {
                // ScreenNum is hidden from the property grid, and the bounds 1 and 99 are passed
                // to the check before SetValue is called.
                ValidateWholeNumber(1, 99, value);

                if (SetValue(ref m_ScreenNum, value, "ScreenNum") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        /// <summary>
        /// An auto-property: unlike the others it has no backing field passed to SetValue and no
        /// check, so assigning it never throws the SetValueError exception.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AccessRights")]
        [RuntimeProperty(Name = "AccessRights")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [Browsable(false)]
        public override string AccessRights { get; set; }

    }
}
