using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Design time rounded rectangle meta object class.
    /// </summary>
    public class MORoundedRectangle : Shape
    {
        #region private data members

        /// <summary>
        /// The rounded corner radius.
        /// </summary>
        private short m_CornerRadius;

        /// <summary>
        /// The name of the tag whose state will control visibility.
        /// </summary>
        private string m_VisibilityTag = string.Empty;

        #endregion

        #region constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="device">The hosting AXControl.</param>
        public MORoundedRectangle(UserControl device)
            : base(device)
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Get or set rounded corner radius.
        /// </summary>
        [RuntimeProperty(Name = "CornerRadius")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public short CornerRadius
        {
            // Starts at 0, which is within the range the setter accepts.
            get { return m_CornerRadius; }
            set
            {
                // The range is 0 to 9999 inclusive, which fits in a short. For example, 9999 is
                // accepted, while -1 and 10000 are rejected before SetValue is called.
                ValidateWholeNumber(0, 9999, value);

                //Only if the input parameter is differnt from 
                //the corresponding variable, a raise event will be fired. 
                if (!SetValue(ref m_CornerRadius, value, "CornerRadius"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Get or set the tag whose state will control visibility.
        /// </summary>
        [RuntimeProperty(Name = "Visible..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [TypeConverter(typeof(TagConverter))]
        public string VisibilityTag
        {
            // Starts as string.Empty rather than null.
            get { return m_VisibilityTag; }
            // The tag name gets no check before SetValue.
            set
            {
                //Only if the input parameter is differnt from 
                //the corresponding variable, a raise event will be fired. 
                if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Get the meta object component name.
        /// </summary>
        /// <returns>The meta object component name.</returns>
        public override String GetComponentName()
        {
            // The component name comes from the string resources, not from the class name.
            return PVcPanelDeviceLibStrRes.MORoundedRectangle;
        }

        #endregion
    }
}
