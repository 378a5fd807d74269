/*
 * Holds the settings of one pen in a trend display: the tag it reads and its line color, width and
 * style. Id and Flag track persistence and are hidden from the property browser, while the other
 * properties carry RuntimeProperty names. Only LineWeight has an explicit backing field, so a new
 * pen starts with width 1 instead of 0.
 */
using System;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using RGBColor = System.UInt32;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Meta Object that represents the components within
    /// a TrendPen dispaly.
    /// </summary>
    public class TrendPen
    {
        #region Data Members

        /// <summary>
        /// The TrendPen ID.
        /// </summary>
        protected Int32? m_PenId;

        /// <summary>
        /// The Data state of the object.
        /// </summary>
        protected EditFlagEnum m_Flag;

        #endregion Data Members

        #region Construction and Initialization

        /// <summary>
        /// A new pen has no ID, a NoChange flag, a null ReadTag, color 0 and the line style enum's
        /// zero value.
        /// </summary>
        public TrendPen()
        {
            m_PenId = null;
            m_Flag = EditFlagEnum.NoChange;
        }
        #endregion Construction and Initialization

        #region Data Properties
        /// <summary>
        /// Database ID of the meta-object.
        /// </summary>
        [Browsable(false)]
        public Int32? Id
        {
            get { return m_PenId; }
            set { m_PenId = value; }
        }

        /// <summary>
        /// State of the meta-object.
        /// </summary>
        [Browsable(false)]
        public EditFlagEnum Flag
        {
            get { return m_Flag; }
            set { m_Flag = value; }
        }

        #endregion Data Properties
        #region Public Properties
        /// <summary>
        /// The runtime name is a dotted path ending in RefExpression, the same shape as the Needle
        /// ReadTag.
        /// </summary>
        [DisplayName("Read Tag")]
        [Category("Pen")]
        [RuntimeProperty(Name = "DataPoint.AbsRefExpressionElement.RefExpression")]
        public String ReadTag { get; set;}
        #endregion Public Properties

        #region Appearance Properties
        [DisplayName("Line Color")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "ForeColor")]
        public RGBColor LineColor { get; set;}
        
        /// <summary>
        /// The field is named LineWidth, while the property and runtime name are LineWeight; no
        /// check stops 0 from being stored.
        /// </summary>
        private UInt32 m_LineWidth = 1;
        [DisplayName("Line Width")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "LineWeight")]
        public UInt32 LineWeight 
        {
            get { return m_LineWidth; }
            set { m_LineWidth = value; }
        }

        [DisplayName("Line Style")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "LineStyle")]
        public EnumLineStyle LineStyle { get; set; }
        #endregion Appearance Properties
    }
}
