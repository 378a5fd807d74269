/*
 * Holds the design-time settings shared by list-style panel devices: colors, fill and border
 * appearance, function key and focus, touch, visible rows, wrap, cursor behaviour and a visibility
 * tag. Each setter first validates a color or range where one applies, then stores the value
 * through the inherited SetValue, and throws a localized SetValueError when SetValue returns
 * false. The GetProperties overrides filter the descriptor list by three rules. ListCursorPosition
 * is read-only unless ListCursorFixed is set, and KeyAssignment and TouchEnable are read-only
 * unless AcceptFocus is set. The setters of those two switches refresh the property view when
 * UpdateRuntime is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;

using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Relies on the inherited members SetValue, ValidateColor, ValidateWholeNumber, UpdateRuntime
    /// and m_DevDataSvc. MOListSelector builds on this class.
    /// </summary>
    public class Selector : MetaObject
    {
        #region Variables
        /// <summary>
        /// Backing fields keep their CLR defaults until set: 0, false, or null for m_KeyAssignment.
        /// Only m_VisibilityTag starts as an empty string.
        /// </summary>
        private uint m_BackColor;
        private uint m_ListSelectionBackColor;
        private uint m_ListSelectionForeColor;
        private EnumPatternStyle m_BackFillStyle;
        private uint m_BackFillColor;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private UInt16 m_BorderWidth;
        private EnumBorderStyle m_BorderStyle;
        private string m_KeyAssignment;
        /// <summary>
        /// Decides in CheckPropertiesDependency whether KeyAssignment and TouchEnable are editable.
        /// </summary>
        private bool m_AcceptFocus;
        private bool m_TouchEnable;
        private uint m_NumVisibleRows;
        private bool m_ListWrapMode;
        private bool m_WriteOnEnter;
        /// <summary>
        /// Editable in the property list only while m_ListCursorFixed is true; see
        /// CheckPropertiesDependency.
        /// </summary>
        private int m_ListCursorPosition;
        private bool m_Cursor;
        private bool m_ListCursorFixed;
        private string m_VisibilityTag = String.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Passes the hosting control up to MetaObject. No field is set here, so the defaults above
        /// apply until properties are assigned.
        /// </summary>
        public Selector(UserControl device) : base(device) { }
        #endregion
        
        #region Selector Properties
        /// <summary>
        /// The attributes supply a localized display name and category from
        /// PVcPanelDeviceLibStrRes, the color editor and converter used by the grid, and the name
        /// under which the value is exposed at runtime.
        /// </summary>
        [Editor(typeof(ColorEditor), typeof(UITypeEditor)), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        [TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = "BackColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                // The color is validated before SetValue. Every color property in this class uses
                // the same validate-then-store order.
                this.ValidateColor(value);
                
                if (!this.SetValue(ref m_BackColor, value, "BackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [Editor(typeof(ColorEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColorConverter))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ListSelectionBackgroundColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "ListSelectionBackColor")]
        public uint ListSelectionBackColor
        {
            get
            {
                return m_ListSelectionBackColor;
            }
            set
            {
                this.ValidateColor(value);

                if (!this.SetValue(ref m_ListSelectionBackColor, value, "ListSelectionBackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [Editor(typeof(ColorEditor), typeof(UITypeEditor)), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ListSelectionTextColor")]
        [TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = "ListSelectionForeColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint ListSelectionForeColor
        {
            get
            {
                return m_ListSelectionForeColor;
            }
            set
            {
                this.ValidateColor(value);

                if (!this.SetValue(ref m_ListSelectionForeColor, value, "ListSelectionForeColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "ShapeVE.PatternStyle")]
        public EnumPatternStyle BackFillStyle
        {
            get
            {
                return m_BackFillStyle;
            }
            set
            {
                if (!this.SetValue(ref m_BackFillStyle, value, "BackFillStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [Editor(typeof(ColorEditor), typeof(UITypeEditor)), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
        [TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = "ShapeVE.PatternColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BackFillColor
        {
            get
            {
                return m_BackFillColor;
            }
            set
            {
                this.ValidateColor(value);

                if (!this.SetValue(ref m_BackFillColor, value, "BackFillColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        [TypeConverter(typeof(BooleanStringConverter)), RuntimeProperty(Name = "BorderIsBackground")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool BorderIsBackground
        {
            get
            {
                return m_BorderIsBackground;
            }
            set
            {
                if (!this.SetValue(ref m_BorderIsBackground, value, "BorderIsBackground"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [Editor(typeof(ColorEditor), typeof(UITypeEditor)), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [TypeConverter(typeof(ColorConverter)), RuntimeProperty(Name = "BorderColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BorderColor
        {
            get
            {
                return m_BorderColor;
            }
            set
            {
                this.ValidateColor(value);

                if (!this.SetValue(ref m_BorderColor, value, "BorderColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BorderWidth")]
        public UInt16 BorderWidth
        {
            get
            {
                return m_BorderWidth;
            }
            set
            {
                // The width is checked against 1 to 100 ahead of SetValue. For example, 0 and 101
                // fall outside that range.
                this.ValidateWholeNumber(1, 100, value);
                if (!this.SetValue(ref m_BorderWidth, value, "BorderWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BorderStyle")]
        public EnumBorderStyle BorderStyle
        {
            get
            {
                return m_BorderStyle;
            }
            set
            {
                if (!this.SetValue(ref m_BorderStyle, value, "BorderStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FunctionKey")]
        [TypeConverter(typeof(KeyAssignmentConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "KeyAssignment")]
        [MergableProperty(false)]
        public string KeyAssignment
        {
            get
            {
                // An empty stored value is shown as the localized None text, so an unassigned key
                // appears as None rather than blank. Example: after None is set, the field holds
                // an empty string and this getter returns None again.
                if (m_KeyAssignment == String.Empty)
                {
                    return PVcPanelDeviceLibStrRes.None;
                }
                else
                {
                    return m_KeyAssignment;
                }
            }
            set
            {
                string value2 = value;
                // The localized None text is turned back into an empty string before storing, so
                // None exists only as display text. Any other string is stored unchanged.
                if (value2 == PVcPanelDeviceLibStrRes.None)
                {
                    value2 = String.Empty;
                }
                if (!this.SetValue(ref m_KeyAssignment, value2, "KeyAssignment"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                
                // Runs after every successful store, whatever UpdateRuntime is, so the service's
                // function-key list reflects the new assignment. It is skipped when SetValue
                // fails, because the throw comes first.
                m_DevDataSvc.RefreshFunctionKeyList();
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AcceptFocus")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "AcceptFocus")]
        public bool AcceptFocus
        {
            get
            {
                return m_AcceptFocus;
            }
            set
            {
                // A failed SetValue throws before the refresh below, so the browser is refreshed
                // only after a successful store.
                if (!this.SetValue(ref m_AcceptFocus, value, "AcceptFocus"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // AcceptFocus decides in CheckPropertiesDependency whether KeyAssignment and
                // TouchEnable are editable, so the browser is refreshed to apply the new choice.
                // The refresh happens only when UpdateRuntime is true.
                if (UpdateRuntime)
                {
                    m_DevDataSvc.RefreshPropertyBrowser();
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouch")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [RuntimeProperty(Name = "TouchEnable")]
        public bool TouchEnable
        {
            get
            {
                return m_TouchEnable;
            }
            set
            {
                // Stored directly; whether it can be edited depends on AcceptFocus in
                // CheckPropertiesDependency.
                if (!this.SetValue(ref m_TouchEnable, value, "TouchEnable"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberOfVisibleRows")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "NumVisibleRows")]
        public uint NumVisibleRows
        {
            get
            {
                return m_NumVisibleRows;
            }
            set
            {
                // The row count is checked against 1 to 255 before SetValue.
                this.ValidateWholeNumber(1u, 255u, value);
                if (!this.SetValue(ref m_NumVisibleRows, value, "NumVisibleRows"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WrapAround")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "ListWrapMode")]
        public bool ListWrapMode
        {
            get
            {
                return m_ListWrapMode;
            }
            set
            {
                if (!this.SetValue(ref m_ListWrapMode, value, "ListWrapMode"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WriteOnEnter")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "WriteOnEnter")]
        public bool WriteOnEnter
        {
            get
            {
                return m_WriteOnEnter;
            }
            set
            {
                if (!this.SetValue(ref m_WriteOnEnter, value, "WriteOnEnter"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FixedCursorPosition")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "ListCursorPosition")]
        public int ListCursorPosition
        {
            get
            {
                return m_ListCursorPosition;
            }
            set
            {
                if (!this.SetValue(ref m_ListCursorPosition, value, "ListCursorPosition"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ShowCursor")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "Cursor")]
        public bool Cursor
        {
            get
            {
                return m_Cursor;
            }
            set
            {
                if (!this.SetValue(ref m_Cursor, value, "Cursor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FixedCursor")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [RuntimeProperty(Name = "ListCursorFixed")]
        public bool ListCursorFixed
        {
            get
            {
                return m_ListCursorFixed;
            }
            set
            {
                if (!this.SetValue(ref m_ListCursorFixed, value, "ListCursorFixed"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // ListCursorFixed decides whether ListCursorPosition is read-only, so the selected
                // devices' properties are refreshed. This happens only when UpdateRuntime is true.
                if (this.UpdateRuntime)
                {
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
                }
            }
        }

        /// <summary>
        /// Uses the same TagConverter as the tag properties of MOListSelector and is stored through
        /// SetValue with no further checks.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [RuntimeProperty(Name = "Visible..snk")]
        [TypeConverter(typeof(TagConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        public string VisibilityTag
        {
            get
            {
                return m_VisibilityTag;
            }
            set
            {
                if (!this.SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The true argument makes TypeDescriptor skip this object's custom type descriptor and
            // return the declared properties. The attribute filter is applied first, and the
            // result is then filtered for dependencies.
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            // Same as the overload above but without an attribute filter, so both paths apply
            // identical read-only rules.
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
        }

        /// <summary>
        /// Builds a new list in the original order, wrapping dependent descriptors in
        /// ReadOnlyPropertyDescriptor instead of dropping them. It reads the fields at the moment
        /// it is called. A later change to ListCursorFixed or AcceptFocus therefore shows up only
        /// in a fresh GetProperties result.
        /// </summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            List<PropertyDescriptor> lstProperties = new List<PropertyDescriptor>();

            // Each descriptor adds exactly one entry, either as it is or wrapped, so the output
            // has as many descriptors as the input.
            foreach (PropertyDescriptor property in properties)
            {
                // Example: with ListCursorFixed false, ListCursorPosition comes back wrapped. Once
                // it is set to true, the next call returns the plain descriptor.
                if (property.Name == "ListCursorPosition")
                {
                    if (m_ListCursorFixed)
                    {
                        lstProperties.Add(property);
                    }
                    else
                    {
                        // The descriptor is wrapped rather than skipped, so the property keeps its
                        // place in the list.
                        lstProperties.Add(new ReadOnlyPropertyDescriptor(property));
                    }
                }
                else if (property.Name == "KeyAssignment" || property.Name == "TouchEnable")
                {
                    if (m_AcceptFocus)
                    {
                        lstProperties.Add(property);
                    }
                    else
                    {
                        lstProperties.Add(new ReadOnlyPropertyDescriptor(property));
                    }
                }
                else
                {
                    lstProperties.Add(property);
                }
            }
            // The second argument, true, makes the returned collection itself read-only, so
            // callers cannot add or remove descriptors from it.
            return new PropertyDescriptorCollection(lstProperties.ToArray(), true);
        }

    }
}
