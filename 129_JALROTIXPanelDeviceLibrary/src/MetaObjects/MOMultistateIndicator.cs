namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using System;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.ComponentModel;
    using JALROTIX.PanelDeviceLibrary.Designtime;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;

    /// <summary>
    /// Design-time property model for a multistate indicator device. It follows the same SetValue
    /// pattern as the list indicator, adds Shape and CornerRadius, and has no list or cursor
    /// settings. States must exist before Name or CurrentDisplayedState is used.
    /// </summary>
    public class MOMultistateIndicator : MetaObject
    {
        #region Private Fields

        /// <summary>
        /// String. Tag identifier in SVR string format.
        /// </summary>
        private string m_ReadTag = String.Empty;

        /// <summary>
        /// Boolean. Sets the border to the background color of the device.
        /// </summary>
        private bool m_BorderIsBackground = true;

        /// <summary>
        /// Border width in data base units (DBU).
        /// Valid values are (1-100).
        /// </summary>
        private ushort m_BorderWidth = 4;

        /// <summary>
        /// Border style.
        /// </summary>
        private EnumBorderStyle m_BorderStyle;

        /// <summary>
        /// Short. Corner radius. This property specifies the corner radius for border corners. Valid only if ShapeType = RoundRect.
        /// Valid values are (0-9999, 0=automatic).
        /// </summary>
        private short m_CornerRadius = 12;

        /// <summary>
        /// String. Tag identifier in SVR string format.
        /// </summary>
        private string m_VisibilityTag = String.Empty;

        /// <summary>
        /// Color of border. Valid only if BorderIsBackground is FALSE.
        /// </summary>
        private uint m_BorderColor = 0;

        /// <summary>
        /// Image device type as shown in UI (If specified).
        /// </summary>
        private EnumShape m_Shape;
        #endregion

        #region Constructor of class
        /// <summary>
        /// MOMultistateIndicator. Constructor.
        /// </summary>
        public MOMultistateIndicator(UserControl device) : base(device) { }

        #endregion

        #region Class Properties
        /// <summary>
        /// States of the multistate indicator.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "States")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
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
            // base.Name is assigned before States is touched, and States receives the name the
            // base class actually kept. A null States throws after the base name has already
            // changed.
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
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public UInt32 CurrentDisplayedState
        {
            get { return States.CurrentItemIndex; }
            // SetValue works on a local copy of the index. States.CurrentItemIndex is written only
            // after SetValue succeeds, so a failure leaves States unchanged.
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
        /// Color of border. Valid only if BorderIsBackground is FALSE.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BorderColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public UInt32 BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                // The color is validated before SetValue, so a value rejected by ValidateColor is
                // never stored.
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
                // The value is widened to int and checked against 1 to 100 inclusive. The default
                // of 4 is within the range.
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
        /// Image device type as shown in UI (If specified).
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Shape")]
        [RuntimeProperty(Name = "Shape")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumShape Shape
        {
            get { return m_Shape; }
            set
            {
                if (!SetValue(ref m_Shape, value, "Shape"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Corner radius. This property specifies the corner radius for border corners. Valid only if ShapeType = RoundRect.
        /// Valid values are (0-9999, 0=automatic).
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius")]
        [RuntimeProperty(Name = "CornerRadius")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public short CornerRadius
        {
            get { return m_CornerRadius; }
            set
            {
                // Checked as an int against 0 to 9999 inclusive. Per the field comment, 0 means
                // automatic. A negative short such as -1 is outside the range, while the default
                // of 12 is inside it.
                ValidateWholeNumber<int>(0, 9999, value);

                /* Everything checks out -- OK to commit the value */
                if (!SetValue(ref m_CornerRadius, value, "CornerRadius"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
  
        /// <summary>
        /// Read tag value for update requests.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ReadTag")]
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "ReadTag..snk")]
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
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "Visible..snk")]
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
        #endregion

        #region Class Methods

        #region IMetaObject Member

        /// <summary>
        /// GetComponentName. Retrieves the name of the component.
        /// </summary>
        /// <returns>Name of the component. (T_DEV_MST_IND)</returns>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOMultistateIndicator;
        }

        /// <summary>
        /// Unlike the list indicator, this does not call base.InitMyStates, and it passes Id rather
        /// than m_DeviceId to States.
        /// </summary>
        public override void InitMyStates()
        {
            States = new States(DeviceManager.EnumPanelDeviceType.MultistateIndicator, Id, true, m_DevDataSvc, m_Device, m_GlobalDataSvc);
        }

        /// <summary>
        /// IMetaObject.ShowEditor. Shows a designer GUI to configure the device's properties.
        /// </summary>
        public override void ShowEditor()
        {
            // States is replaced with the dialog's result only on OK. Cancelling keeps the
            // existing States reference.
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
