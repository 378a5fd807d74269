/*
 * Holds the designer-editable settings of a diagnostics screen, extending ScreenMetaObject for a
 * WinForms UserControl. It has the same border and geometry settings as the alarm banner and adds
 * switches for error, warning and information alerts. Each property pairs a backing field with
 * attributes for its localized display name, category, runtime name and converter or editor.
 * Setters run any check first, then store through the base SetValue and throw with the localized
 * SetValueError text when it reports false. A separate method shows or hides the error-alert
 * switch in the property grid by rewriting its Browsable attribute through reflection.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class DiagnosticsMetaObject : ScreenMetaObject
    {
        /// <summary>
        /// The screen control is passed straight to the base constructor; no copy of it is kept
        /// here.
        /// </summary>
        public DiagnosticsMetaObject(UserControl screen)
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
                if (SetValue(ref m_DisplayPhantom, value, "DisplayPhantom") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        /// <summary>
        /// DisplayError and DisplayWarning default to true and DisplayInformation to false.
        /// </summary>
        private bool m_DisplayError = true;
        /// <summary>
        /// DisplayError carries an explicit Browsable(true), and this is the attribute instance
        /// that SetDisplayErrorAlertBrowseState rewrites; the differing attribute order across
        /// these properties has no effect.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayErrorAlert")]
        [RuntimeProperty(Name = "DisplayError")]
        [Browsable(true)]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool DisplayError
        {
            get { return m_DisplayError; }
            set
            {

                    // The field, value and runtime name go to the base SetValue; a false result
                    // becomes an exception with the localized SetValueError message.
                    if (SetValue(ref m_DisplayError, value, "DisplayError") == false)
                    {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                    }
            }
        }


        private bool m_DisplayInformation;
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayInformationAlert")]
        [RuntimeProperty(Name = "DisplayInformation")]
        public bool DisplayInformation
        {
            get { return m_DisplayInformation; }
            set
            {
                if (SetValue(ref m_DisplayInformation, value, "DisplayInformation") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        private bool m_DisplayWarning = true;
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DisplayWarningAlert")]
        [RuntimeProperty(Name = "DisplayWarning")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool DisplayWarning
        {
            get { return m_DisplayWarning; }
            set
            {
                if (SetValue(ref m_DisplayWarning, value, "DisplayWarning") == false)
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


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
                // The bounds 1 and 100 are passed to the check, and it runs before SetValue so a
                // throw leaves the width unchanged.
                ValidateWholeNumber(1, 100, value);

                if (SetValue(ref m_BorderWidth, value, "BorderWidth") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>
        /// No range check is made, so any value of the enum type, including an integer cast to it,
        /// is handed to SetValue.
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
        /// Position and size are overridden from the base to get their own fields, defaults and
        /// validation; Browsable(true) keeps them visible in the property grid.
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
                // The incoming left edge is checked together with the stored top, width and
                // height; from the defaults of 0, 4, 480 and 50, setting AbsX to 20 checks (20, 4,
                // 480, 50).
                ValidatePositionAndSize(value, m_AbsY, m_AbsWidth, m_AbsHeight);

                if (SetValue(ref m_AbsX, value, "AbsX") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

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
                // assignments made in sequence validate every intermediate rectangle; from the
                // defaults, setting AbsHeight to 100 and then AbsY to 10 checks (0, 4, 480, 100)
                // and then (0, 10, 480, 100).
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
                // to the check before SetValue runs.
                ValidateWholeNumber(1, 99, value);

                if (SetValue(ref m_ScreenNum, value, "ScreenNum") == false)
                {
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        /// <summary>
        /// An auto-property with no check and no SetValue call, so assigning it never throws the
        /// SetValueError exception.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AccessRights")]
        [RuntimeProperty(Name = "AccessRights")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [Browsable(false)]
        public override string AccessRights { get; set; }


        //Set Display Error Alert Field Browse State
        public void SetDisplayErrorAlertBrowseState(bool isEnable)
        {
            // Flips the Browsable flag of the DisplayError property by writing the private
            // browsable field of the BrowsableAttribute instance held by its property descriptor.
            // The descriptor is looked up by type rather than by this instance, so the change is
            // not confined to this object.
            try
            {
                // Get the property of intereset
                PropertyDescriptor myPropertyDescriptor = TypeDescriptor.GetProperties(this.GetType())["DisplayError"];
                // Get the attribute of interest
                BrowsableAttribute myBrowsableAttribute = (BrowsableAttribute)myPropertyDescriptor.Attributes[typeof(BrowsableAttribute)];
                // Get the FieldInfo of "Browsable"
                System.Reflection.FieldInfo myFieldInfo = myBrowsableAttribute.GetType().GetField("browsable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // Set "Browsable" value.
                myFieldInfo.SetValue(myBrowsableAttribute, isEnable);
            }
            catch (Exception e)
            {
                // Any failure is caught and only traced, such as a missing property, attribute or
                // private field leading to a null dereference, or a refused field write. Callers
                // therefore get no sign that the browse state was left unchanged.
                Trace.WriteLine("SetDisplayErrorAlertBrowseField" + e.Message);
            }
        }


    }
}
