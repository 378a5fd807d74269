/*
 * Describes a latched push button for the panel designer. It has a handshake flag and four tags,
 * and attributes bind each to a grid category, a display name and a runtime property name. Every
 * setter passes its field to the inherited SetValue together with the property name. When SetValue
 * reports failure, the setter throws an Exception carrying the SetValueError text. InitMyStates
 * runs base.InitMyStates first and then replaces States with one built for the LatchedPushButton
 * device type, using the object's Id and the data services held by the base class.
 */
using System;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System.Windows.Forms;
using System.Drawing.Design;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Latched pushbutton metaobject
    /// </summary>
    public class MOLatchedPushButton : PushButton
    {
        #region Members
        /// <summary>
        /// Defaults to false, which is the value the grid shows until the property is set.
        /// </summary>
        private bool m_IgnoreHandshake;
        /// <summary>
        /// The tag names start empty rather than null, so each getter returns a string before any
        /// value has been assigned.
        /// </summary>
        private string m_HandshakeTag = string.Empty;
        private string m_WriteTag = string.Empty;
        private string m_IndicatorTag = string.Empty;
        private string m_VisibilityTag = string.Empty;
        #endregion        

        #region Constructor
        /// <summary>
        /// Constructor of the MetaClass.
        /// </summary>
        /// <param name="device">The device.</param>
        public MOLatchedPushButton(UserControl device)
            :base(device){
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Listed under the Navigation category with the IgnoreHandshakeWhileOffScreen display
        /// name. BooleanStringConverter converts between the bool and its grid text.
        /// </summary>
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimePropertyAttribute(Name = "IgnoreHandshake")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "IgnoreHandshakeWhileOffScreen")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        public bool IgnoreHandshake
        {
            get { return m_IgnoreHandshake; }
            set
            {
                // SetValue receives the field by reference plus the property name, so the setter
                // never writes m_IgnoreHandshake itself. A false result becomes a thrown
                // Exception, so a rejected assignment reaches the caller instead of passing
                // silently.
                if (!SetValue<bool>(ref m_IgnoreHandshake, value, "IgnoreHandshake"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// receives handshake data that indicates the button has been processed by
        ///   the PLC. This tag is used in combination with WriteTag.
        /// </summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimePropertyAttribute(Name = "HandshakeTag..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HandshakeTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        public string HandshakeTag
        {
            // The summary pairs this tag with WriteTag. Its runtime name ends in ..snk, like the
            // indicator and visibility tags, while WriteTag's ends in ..src.
            get { return m_HandshakeTag; }
            set
            {
                if (!SetValue<string>(ref m_HandshakeTag, value, "HandshakeTag"))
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
        public string WriteTag
        {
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
        /// Tells whether the device is visible at runtime.  A Logical OFF (0) makes the
        /// device  invisible; a Logical ON (1) makes it visible.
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
        /// <summary>
        /// Returns the localized component name for this button type from the string resources.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOLatchedPushButton;
        }

        /// <summary>
        /// Rebuilds the state set for this button. The third States argument is false here, as for
        /// the maintained and momentary buttons, while the multistate button passes true.
        /// </summary>
        public override void InitMyStates()
        {
            // Base initialization runs first, so the States object assigned below is the last
            // value this method sets.
            base.InitMyStates();
            // Passes the device data service, the hosting device and the global data service on to
            // States, so States works with the same services as this metaobject.
            this.States = new States(DeviceManager.EnumPanelDeviceType.LatchedPushButton,
                                        Id,
                                        false,
                                        m_DevDataSvc,
                                        m_Device,
                                        m_GlobalDataSvc);
        }
        #endregion
    }
}
