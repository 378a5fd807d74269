/*
 * Design-time property model for a rectangle shape. It adds only a visibility tag string to the
 * Shape base and a component name for the property grid.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using System.ComponentModel;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MORectangle : Shape
    {
        #region Private Member Variables

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string m_VisibilityTag = string.Empty;

        #endregion

        #region Constructor

        public MORectangle(UserControl device)
			: base(device)
		{
		}

		#endregion

        #region Public Properties

        /// <summary>
        /// The tag is edited through TagConverter and published under this runtime name as given.
        /// </summary>
        [RuntimeProperty(Name = "Visible..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [TypeConverter(typeof(TagConverter))]
        public string VisibilityTag
        {
            get
            {
                return m_VisibilityTag;
            }
            set
            {
                // A false result from SetValue becomes an exception.
                if (!SetValue<string>(ref m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the resource string used as this component's name.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MORectangle;
        }

        #endregion
    }
}
