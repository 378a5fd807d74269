/*
 * Describes a momentary push button for the panel designer: a hold time plus write, indicator and
 * visibility tags. Attributes bind each to a grid category, a display name, a runtime property
 * name and a PropertyOrder rank. Unlike the latched, maintained and multistate buttons, this one
 * validates a value before storing it: HoldTime goes through ValidateWholeNumber with the bounds 0
 * and 1000 before SetValue sees it. Every setter throws an Exception with the SetValueError
 * message when SetValue returns false. InitMyStates builds a States object for the
 * MomentaryPushButton device type after the base initialization.
 */
using System;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System.Windows.Forms;
using System.Drawing.Design;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime;
using System.Drawing.Imaging;
using System.Resources;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Momentary pushbutton metaobject
    /// </summary>
    public class MOMomentaryPushButton : PushButton
    {
        #region Members
        /// <summary>
        /// Starts at 0, which lies inside the 0 to 1000 bounds checked by the setter. The property
        /// summary gives the unit as milliseconds.
        /// </summary>
        private uint m_HoldTime;
        /// <summary>
        /// Tag names default to empty strings rather than null.
        /// </summary>
        private string m_WriteTag = string.Empty;
        private string m_IndicatorTag = string.Empty;
        private string m_VisibilityTag = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of the MetaClass.
        /// </summary>
        /// <param name="device">The device.</param>
        public MOMomentaryPushButton(UserControl device)
            : base(device)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Length of the period (in milliseconds) the button must remain depressed to send the logical ON (1)
        ///  as its selection.
        /// </summary>
        [RuntimePropertyAttribute(Name = "HoldTime")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HoldTimeMillisecond")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [PropertyOrder(300)]
        public uint HoldTime
        {
            get { return m_HoldTime; }
            set
            {
                // The range check runs before SetValue, so the field is only handed to SetValue
                // after the check returns. Because the value is a uint it can never be negative,
                // so only the upper bound of 1000 can be exceeded: for example, 250 lies inside
                // the bounds while 1500 lies outside them.
                ValidateWholeNumber<uint>(0, 1000, value);

                // A false result from SetValue becomes an Exception, raised only after the range
                // check has already returned.
                if (!SetValue<uint>(ref m_HoldTime, value, "HoldTime"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }


        /// <summary>
        /// Transmits data that represents the user's selection.
        /// </summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimePropertyAttribute(Name = "WriteTag..src")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WriteTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [PropertyOrder(900)]
        public string WriteTag
        {
            // PropertyOrder 900, 901 and 902 rank the three tag properties after HoldTime's 300,
            // in write, indicator, visibility order.
            get { return m_WriteTag; }
            set
            {
                if (!SetValue<string>(ref m_WriteTag, value, "WriteTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Receives the PLC's state indication (ON/OFF).
        /// </summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimePropertyAttribute(Name = "IndicatorTag..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "IndicatorTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [PropertyOrder(901)]
        public string IndicatorTag
        {
            get { return m_IndicatorTag; }
            set
            {
                if (!SetValue<string>(ref m_IndicatorTag, value, "IndicatorTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Tells whether the device is visible at runtime.  A Logical OFF (0) makes the device
        /// invisible; a Logical ON (1) makes it visible.
        /// </summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimePropertyAttribute(Name = "Visible..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [PropertyOrder(902)]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                if (!SetValue<string>(ref m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region Public Methods
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOMomentaryPushButton;
        }

        /// <summary>
        /// Follows the same sequence as the other buttons: base.InitMyStates runs first. Then a
        /// States object is built from the MomentaryPushButton type, this Id, false as the third
        /// argument, and the inherited data services and device.
        /// </summary>
        public override void InitMyStates()
        {
            base.InitMyStates();
            this.States = new States(DeviceManager.EnumPanelDeviceType.MomentaryPushButton,
                                        Id,
                                        false,
                                        m_DevDataSvc,
                                        m_Device,
                                        m_GlobalDataSvc);
        }
        #endregion
    }
}
