/*
 * Describes a multistate push button for the panel designer with write, indicator and visibility
 * tag properties. Attributes bind each to the Connections category and to a runtime property name.
 * Setters delegate to the inherited SetValue and throw an Exception with the SetValueError message
 * when it returns false. InitMyStates runs base.InitMyStates and then assigns a States object for
 * the MultistatePushButton device type.
 */
using System;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Resources;
using JALROTIX.PanelDeviceLibrary.Designtime;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Multi State pushbutton metaobject
    /// </summary>
    public class MOMultistatePushButton : PushButton
    {
        #region Members

        /// <summary>
        /// Each tag name starts as an empty string, so no getter returns null before the first
        /// assignment.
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
        public MOMultistatePushButton(UserControl device)
            :base(device){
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
            // The write tag's runtime name ends in ..src, while the indicator and visibility tags
            // use ..snk.
            get { return m_WriteTag; }
            set
            {
                // The field goes to SetValue by reference together with its property name, so the
                // setter itself never writes m_WriteTag. A false return is raised as an Exception.
                if (!SetValue<string>(ref m_WriteTag, value, "WriteTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Receives the PLC's state indication.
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
        ///  invisible; a Logical ON (1) makes it visible.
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
            return PVcPanelDeviceLibStrRes.MOMultistatePushButton;
        }

        /// <summary>
        /// Of the four push button metaobjects here, this is the only one that passes true as the
        /// third States argument; the others pass false.
        /// </summary>
        public override void InitMyStates()
        {
            // Base setup completes before States is replaced, so the States object built below is
            // the last one this method assigns.
            base.InitMyStates();
            // States also receives this object's Id, the device data service, the hosting device
            // and the global data service held by the base class.
            this.States = new States(DeviceManager.EnumPanelDeviceType.MultistatePushButton,
                                        Id,
                                        true,
                                        m_DevDataSvc,
                                        m_Device,
                                        m_GlobalDataSvc);
        }
        #endregion
    }
}
