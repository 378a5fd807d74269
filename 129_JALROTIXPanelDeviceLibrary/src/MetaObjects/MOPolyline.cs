/*
 * Defines a polyline component that derives from the same Line base as MOLine and adds the same
 * visibility tag. The VisibilityTag setter sends each assignment through the inherited SetValue
 * and throws when that call returns false. GetComponentName differs from MOLine only in the
 * resource entry it returns.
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
    public class MOPolyline : Line
    {
        #region Fields

        /// <summary>
        /// Starts as an empty string rather than null, so reading the tag before any assignment
        /// yields an empty string.
        /// </summary>
        string m_VisibilityTag = string.Empty;

        #endregion

        #region Constructor

        public MOPolyline(UserControl device)
            : base(device)
        {
        }

        #endregion

        #region Properties
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = @"Visible..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [TypeConverter(typeof(TagConverter))]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                // Both the field reference and the literal property name go to the inherited
                // SetValue, and a false result becomes an exception carrying the SetValueError
                // resource text.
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
            // This resource entry is what distinguishes the polyline's reported name from the
            // line's.
            return PVcPanelDeviceLibStrRes.MOPolyline;
        }
        #endregion
    }
}
