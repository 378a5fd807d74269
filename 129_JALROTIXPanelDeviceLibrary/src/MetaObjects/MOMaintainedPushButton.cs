/*
 * Describes a maintained push button for the panel designer with three tag properties: a write tag
 * that sends the user's selection, an indicator tag that receives the PLC state, and a visibility
 * tag. Attributes on each property set its grid category, display name, converter and runtime
 * property name. Each setter passes its field to the inherited SetValue and throws an Exception
 * with the SetValueError message when SetValue returns false. InitMyStates calls base.InitMyStates
 * and then assigns a States object built for the MaintainedPushButton device type.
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
    /// Maintained pushbutton metaobject
    /// </summary>
    public class MOMaintainedPushButton : PushButton
    {
        #region Members
        /// <summary>
        /// All three tag names start as empty strings, so the getters return an empty string, not
        /// null, until a tag is assigned.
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
        public MOMaintainedPushButton(UserControl device)
            : base(device)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Transmits data that represents the user's selection.
        /// </summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimePropertyAttribute(Name = "WriteTag..src")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WriteTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]

        public string WriteTag
        {
            get { return m_WriteTag; }
            set
            {
                // The field is passed by reference, so any change to m_WriteTag is made by
                // SetValue itself. A false result from SetValue is turned into an Exception for
                // the caller.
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
            return PVcPanelDeviceLibStrRes.MOMaintainedPushButton;
        }

        /// <summary>
        /// The third States argument is false, matching the latched and momentary buttons.
        /// </summary>
        public override void InitMyStates()
        {
            // Base setup runs before States is assigned, so the States built here is the last
            // value this method sets.
            base.InitMyStates();
            // The device type, Id, the two data service fields and the device field from the base
            // class are all handed to States.
            this.States = new States(DeviceManager.EnumPanelDeviceType.MaintainedPushButton,
                                        Id,
                                        false,
                                        m_DevDataSvc,
                                        m_Device,
                                        m_GlobalDataSvc);
        }
        #endregion
    }
}
