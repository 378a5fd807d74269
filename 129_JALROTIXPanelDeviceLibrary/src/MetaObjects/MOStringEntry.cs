/*
 * Describes a string entry field for property-grid editing: touch-indication options, field width
 * and keypad type. Each setter first runs its check where one exists, then stores through SetValue
 * using the C# property name. It throws with the SetValueError text if SetValue returns false. The
 * RuntimeProperty names, such as KeypadType, need not match the C# names.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PanelDeviceLibrary;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// GetComponentName is its only override; everything else here is property storage.
    /// </summary>
    public class MOStringEntry : Entry
    {
        #region Data Members

        /// <summary>
        /// Touch indication starts enabled, while the highlight color starts at 0 because it has no
        /// initializer. Width 2 and field width 100 lie inside their setters' bounds.
        /// </summary>
        private Boolean m_TouchIndicationEnabled = true;
        private UInt32 m_TouchHighlightColor;
        private UInt32 m_TouchHighlightWidth = 2;
        private UInt32 m_FieldWidth = 100;
        /// <summary>
        /// Without an initializer this starts at the enum's zero value.
        /// </summary>
        private EnumKeypadType m_StringKeypadType;

        #endregion Data Members

        #region Construction and Initialization

        public MOStringEntry(UserControl device)
            : base(device)
        {
        }

        #endregion Construction and Initialization

        #region Property Members

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouchIndication")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "TouchIndicationEnabled")]
        [TypeConverter(typeof(PVcCommonLibrary.Designtime.TypeConverters.BooleanStringConverter))]
        public Boolean TouchIndicationEnabled
        {
            get
            {
                return m_TouchIndicationEnabled;
            }
            set
            {
                if (!SetValue<Boolean>(ref m_TouchIndicationEnabled, value, "TouchIndicationEnabled"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "TouchHighlightColor")]
        [Editor(typeof(PVcCommonLibrary.Designtime.ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(PVcCommonLibrary.Designtime.TypeConverters.ColorConverter))]
        public UInt32 TouchHighlightColor
        {
            get
            {
                return m_TouchHighlightColor;
            }
            set
            {
                // ValidateColor is called before SetValue, so the check sees the new value before
                // the field changes.
                ValidateColor(value);
                if (!SetValue<UInt32>(ref m_TouchHighlightColor, value, "TouchHighlightColor"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "TouchHighlightWidth")]
        public UInt32 TouchHighlightWidth
        {
            get
            {
                return m_TouchHighlightWidth;
            }
            set
            {
                // The bounds of 1 and 8 are much narrower than FieldWidth's 1 to 255; the check
                // runs before the field changes.
                ValidateWholeNumber<UInt32>(1, 8, value);
                if (!SetValue<UInt32>(ref m_TouchHighlightWidth, value, "TouchHighlightWidth"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AlphanumericFieldWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [RuntimeProperty(Name = "FieldWidth")]
        public UInt32 FieldWidth
        {
            get
            {
                return m_FieldWidth;
            }
            set
            {
                // Same 1 to 255 bounds as the string display's fixed character count; the default
                // of 100 lies inside them.
                ValidateWholeNumber<UInt32>(1, 255, value);
                if (!SetValue<UInt32>(ref m_FieldWidth, value, "FieldWidth"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "KeypadType")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [RuntimeProperty(Name = "KeypadType")]
        [TypeConverter(typeof(PanelDeviceLibrary.Designtime.TypeConverters.StringKeypadTypeEnumConverter))]
        public EnumKeypadType StringKeypadType
        {
            get
            {
                return m_StringKeypadType;
            }
            set
            {
                // The name passed to SetValue is the C# name StringKeypadType, while the runtime
                // name is KeypadType. When renaming, keep each string in step with its own name.
                if (!SetValue<EnumKeypadType>(ref m_StringKeypadType, value, "StringKeypadType"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        #endregion // Property Members

        #region Public Operations

        public override string GetComponentName()
        {
            // Returns a string from PVcPanelDeviceLibStrRes rather than the class name.
            return PVcPanelDeviceLibStrRes.MOStringEntry;
        }

        #endregion // Public Operations
    }
}
