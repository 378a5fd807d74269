/*
 * Extends the base Line shape with a visibility tag and reports the component's display name from
 * the library's string resources. The VisibilityTag setter sends each assignment through the
 * inherited SetValue. When that call returns false, the setter throws, so a rejected value is
 * never silently dropped.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.Remoting.Messaging;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using System;
using System.Windows.Forms;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOLine : Line
    {
        #region Fields

        /// <summary>
        /// Starts as an empty string rather than null, so the getter returns an empty string until
        /// a value is assigned.
        /// </summary>
        string m_VisibilityTag = string.Empty;

        #endregion

        #region Constructor

        public MOLine(UserControl device)
            : base(device)
        {
        }

        #endregion

        #region Properties

        [RuntimeProperty(Name = @"Visible..snk")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [TypeConverter(typeof(TagConverter))]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                // Passes the field by reference together with the property name as a string; the
                // name literal must be kept in step if the property is renamed.
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region Common Methods

        /// <summary>
        /// Gets the name of the component.
        /// </summary>
        public override string GetComponentName()
        {
            // The returned name comes from the resource class, so it follows that class's
            // localized text.
            return PVcPanelDeviceLibStrRes.MOLine;
        }

        #endregion


    }
}
