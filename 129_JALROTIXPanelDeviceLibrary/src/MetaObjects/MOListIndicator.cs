namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PanelDeviceLibrary.Designtime;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

    /// <summary>
    /// Design-time property model for a list indicator device. Each setter passes the new value
    /// through SetValue under the property's own name and throws SetValueError when SetValue
    /// reports failure. States must be assigned by InitMyStates before Name or
    /// CurrentDisplayedState is used, because both dereference it.
    /// </summary>
    public class MOListIndicator : MetaObject
    {
        #region Private Fields
        /// <summary>
        /// String. Tag identifier in SVR string format.
        /// </summary>
        private string m_ReadTag = String.Empty;

        /// <summary>
        /// Background fill style.
        /// </summary>
        private EnumPatternStyle m_BackFillStyle = EnumPatternStyle.Solid;

        /// <summary>
        /// Boolean. Sets the border to the background color of the device.
        /// </summary>
        private bool m_BorderIsBackground = true;

        /// <summary>
        /// Boder border width in data base units (DBU).
        /// </summary>
        private ushort m_BorderWidth = 4;

        /// <summary>
        /// Border style.
        /// </summary>
        private EnumBorderStyle m_BorderStyle = EnumBorderStyle.Flat;

        /// <summary>
        /// String. Tag identifier in SVR string format.
        /// </summary>
        private string m_VisibilityTag = String.Empty;

        /// <summary>
        /// List's number of fully visible rows. This is the number of fully visible rows in the list/combo.
        /// Valid values are (1-255).
        /// </summary>
        private uint m_NumVisibleRows = 3;

        /// <summary>
        /// Boolean.      Determines if the user is allowed to change the cursor position.
        /// True: fix the cursor on the specified list item. Display, but cannot be changed.
        /// </summary>
        private bool m_ListCursorFixed = false;

        /// <summary>
        /// Integer. Specifies the cursor position in the list. Only valid for fixed cursor lists. (underlying state item).
        /// </summary>
        private int m_ListCursorPosition = 0;

        /// <summary>
        /// Color fields start at 0 and are only changed through setters that call ValidateColor
        /// first.
        /// </summary>
        private uint m_ListSelectionForeColor = 0;
        private uint m_ListSelectionBackColor = 0;
        private uint m_BackColor = 0;
        private uint m_BackFillColor = 0;
        private uint m_BorderColor = 0;
        #endregion

        #region Constructor of class
        /// <summary>
        /// The device control is passed to the base MetaObject. States is not created here; it
        /// stays null until InitMyStates runs.
        /// </summary>
        public MOListIndicator(UserControl device) : base(device) { }

        #endregion

        #region Class Properties
        /// <summary>
        /// States of the list indicator.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "States")]
        public States States { get; set; }

        /// <summary>
        /// Local call overriding the Name property in the base class
        /// in order to add the device type DeviceStateIndicator to the user
        /// interface (Default in the metadata browser)
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name"), MergableProperty(false)]
        [RuntimeProperty(Name = "Name")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        public override string Name
        {
            get { return base.Name; }
            // Sets base.Name first and then copies base.Name, not value, into States. The states
            // therefore carry whatever name the base class actually kept. A null States here
            // throws NullReferenceException after the base name has already changed.
            set
            {
                base.Name = value;
                States.DeviceName = base.Name;
            }
        }

        /// <summary>
        /// The state that is currently displayed for the indicator.
        /// This combines the radio class and properties groups.  This is to make the user interface properties easier to use.
        /// It also places this property higher in the metaobject property list.
        /// No functional behavior is changed because it just references the underlying c++ property.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CurrentDisplayedState")]
        [TypeConverter(typeof(CurrentDisplayedStateConverter)), MergableProperty(false)]
        [RuntimeProperty(Name = "StateDisplay.CurStateIndex")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        public UInt32 CurrentDisplayedState
        {
            // The value is read live from States, so there is no separate field to keep in sync.
            get { return States.CurrentItemIndex; }
            // SetValue receives a local copy of the current index, so it does not write to States
            // itself. States.CurrentItemIndex is updated only after SetValue succeeds. On failure
            // the exception leaves States unchanged.
            set
            {
                UInt32 oldvalue = States.CurrentItemIndex;
                if (!SetValue(ref oldvalue, value, "CurrentDisplayedState"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                States.CurrentItemIndex = value;
            }
        }
        
        /// <summary>
        /// Foreground color for device. 
        /// The foreground color of a selected item.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ListSelectionForegroundColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ListSelectionForeColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint ListSelectionForeColor
        {
            get { return m_ListSelectionForeColor; }
            set
            {
                // Validation runs before SetValue, so a value rejected by ValidateColor is never
                // passed on to SetValue or stored in the field.
                ValidateColor(value);
                if (!SetValue(ref m_ListSelectionForeColor, value, "ListSelectionForeColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Background color for list selection. 
        /// This property is the color of the background of a selected item.
        /// </summary>        
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ListSelectionBackgroundColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ListSelectionBackColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint ListSelectionBackColor
        {
            get { return m_ListSelectionBackColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue(ref m_ListSelectionBackColor, value, "ListSelectionBackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Background color. 
        /// This is the backcolor of the device. Corresponds to the BackColor image property.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BackColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BackColor
        {
            get { return m_BackColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue(ref m_BackColor, value, "BackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Background fill style in a list of valid options. 
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        [RuntimeProperty(Name = "ShapeVE.PatternStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumPatternStyle BackFillStyle
        {
            get { return m_BackFillStyle; }
            set
            {
                if (!SetValue(ref m_BackFillStyle, value, "BackFillStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Background fill color.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ShapeVE.PatternColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BackFillColor
        {
            get { return m_BackFillColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue(ref m_BackFillColor, value, "BackFillColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Color of border using the border color drop down.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "BorderIsBackground")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public bool BorderIsBackground
        {
            get { return m_BorderIsBackground; }
            set
            {
                if (!SetValue(ref m_BorderIsBackground, value, "BorderIsBackground"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Color of border. 
        /// Valid only if BorderIsBackground is FALSE.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BorderColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue(ref m_BorderColor, value, "BorderColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Border width in database units (DBU).
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        [RuntimeProperty(Name = "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public ushort BorderWidth
        {
            get { return m_BorderWidth; }
            set
            {
                // The ushort is checked as an int against 1 to 100 inclusive. For example, 0 and
                // 101 are outside the range, while 4 (the default) and 100 are inside it.
                ValidateWholeNumber<int>(1, 100, value);

                if (!SetValue(ref m_BorderWidth, value, "BorderWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Border style.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        [RuntimeProperty(Name = "BorderStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumBorderStyle BorderStyle
        {
            get { return m_BorderStyle; }
            set
            {
                if (!SetValue(ref m_BorderStyle, value, "BorderStyle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Read tag value for update requests.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ReadTag")]
        [RuntimeProperty(Name = "ReadTag..snk")]
        [TypeConverter(typeof(TagConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        public string ReadTag
        {
            get { return m_ReadTag; }
            set
            {
                if (!SetValue(ref m_ReadTag, value, "ReadTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Visibility tag value.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [RuntimeProperty(Name = "Visible..snk")]
        [TypeConverter(typeof(TagConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Number of visible elements in the list/combo.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberOfVisibleRows")]
        [RuntimeProperty(Name = "NumVisibleRows")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        public UInt32 NumVisibleRows
        {
            get { return m_NumVisibleRows; }
            set
            {
                // Checked against 1 to 255 inclusive before storing. For example, 0 and 256 are
                // outside the range, while the default of 3 is inside it.
                ValidateWholeNumber<uint>(1u, 255u, value);
                if (!SetValue(ref m_NumVisibleRows, value, "NumVisibleRows"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Determines if the user is allowed to change the cursor position.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FixedCursor")]
        [RuntimeProperty(Name = "ListCursorFixed")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        public bool ListCursorFixed
        {
            get { return m_ListCursorFixed; }
            set
            {
                if (!SetValue(ref m_ListCursorFixed, value, "ListCursorFixed"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

                // CheckPropertiesDependency decides from m_ListCursorFixed whether
                // ListCursorPosition is editable. The refresh rebuilds the displayed properties so
                // that the change takes effect. It only happens when UpdateRuntime is set, and
                // only after the value has been stored.
                if (UpdateRuntime)
                {
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
                }
            }
        }

        /// <summary>
        /// State index of the item in the list fixed in the list if cursor is fixed.
        /// This is the state Index in the dBase, NOT the ListItemIndex.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FixedCursorPosition")]
        [RuntimeProperty(Name = "ListCursorPosition")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "List")]
        public int ListCursorPosition
        {
            get { return m_ListCursorPosition; }
            set
            {
                // No range check is made here. The value is a state index in the database, not a
                // position in the visible list.
                if (!SetValue(ref m_ListCursorPosition, value, "ListCursorPosition"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// GetComponentName. Retrieves the name of the component.
        /// </summary>
        /// <returns>Name of the component. (T_DEV_LST_IND)</returns>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOListIndicator;
        }

        /// <summary>
        /// Both GetProperties overloads go through CheckPropertiesDependency, so the
        /// ListCursorPosition read-only rule applies whichever overload the property grid calls.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));
        }

        /// <summary>
        /// GetProperties. Returns a collection of Properties.
        /// </summary>
        /// <returns>Collection of properties.</returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
        }

        /// <summary>
        /// The base initialisation runs before States is created. The new States is built from
        /// m_DeviceId and the device's data services.
        /// </summary>
        public override void InitMyStates()
        {
            base.InitMyStates();
            States = new States(DeviceManager.EnumPanelDeviceType.ListIndicator, m_DeviceId, true, m_DevDataSvc, m_Device, m_GlobalDataSvc);
        }

        /// <summary>
        /// CheckPropertiesDependency. Checks the dependency of properties.
        /// </summary>
        /// <param name="properties">List of properties.</param>
        /// <returns>Validated properties collection.</returns>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            // This copies every descriptor and keeps the original order. Only ListCursorPosition
            // is altered: it is wrapped read-only while the cursor is not fixed, so its value is
            // still shown but cannot be edited.
            List<PropertyDescriptor> myProperties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pDesc in properties)
            {
                if (pDesc.Name == "ListCursorPosition")
                {
                    if (m_ListCursorFixed)
                    {
                        myProperties.Add(pDesc);
                    }
                    else
                    {
                        myProperties.Add(new ReadOnlyPropertyDescriptor(pDesc));
                    }
                }
                else
                {
                    myProperties.Add(pDesc);
                }
            }

            // The true argument makes the returned collection read-only. Callers cannot add or
            // remove descriptors from it.
            return new PropertyDescriptorCollection(myProperties.ToArray(), true);
        }

        #region IMetaObject Member

        /// <summary>
        /// IMetaObject.ShowEditor. Shows a designer GUI to configure the device's properties.
        /// </summary>
        public override void ShowEditor()
        {
            // The dialog edits the current States. States is replaced with the dialog's result
            // only when the user confirms with OK. Any other result keeps the existing States
            // reference.
            StatesEditorDialog dialog = new StatesEditorDialog(States);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                States = dialog.m_DeviceStates;
            }
        }
        #endregion
        #endregion
    }
}
