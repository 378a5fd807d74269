/*
 * Holds the design settings of one needle in a needle display as plain values: tag binding, value
 * and angle range, appearance, and scale tick counts. Each public property carries a
 * RuntimeProperty name, some of them dotted, such as Length.Val or Scale.MajorTicks. Id and Flag
 * track persistence and are hidden from the property browser. No setter checks or relates values;
 * each is stored as given.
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
    /// a Needle dispaly.
    /// </summary>
    public class Needle
    {
        #region Data Members

        /// <summary>
        /// The Needle ID.
        /// </summary>
        protected Int32? m_NeedleId;

        /// <summary>
        /// The Data state of the object.
        /// </summary>
        protected EditFlagEnum m_Flag;

        #endregion Data Members

        #region Construction and Initialization

        /// <summary>
        /// A new needle has no ID and a NoChange flag. Every other property starts at its type
        /// default, e.g. 0 for values, angles, length and tick counts, false for the switches and
        /// null for ReadTag.
        /// </summary>
        public Needle()
        {
            // Null rather than 0 keeps an unassigned ID distinct from any assigned one.
            m_NeedleId = null;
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
            get { return m_NeedleId; }
            set { m_NeedleId = value; }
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
        /// Unlike the device classes in this namespace, plain attribute strings are used here
        /// instead of the resource-backed DisplayNameEx and CategoryEx.
        /// </summary>
        [Category("Needle")]
        [DisplayName("Read Tag")]
        [RuntimeProperty(Name = "ReadTag.AbsRefExpressionElement.RefExpression")]
        public string ReadTag 
        { 
            get; 
            set; 
        }

        [DisplayName("Miminum Value")]
        [Category("Needle")]
        [RuntimeProperty(Name = "MinValue")]
        public Double MinValue 
        {
            get; 
            set; 
        }

        [DisplayName("Maximum Value")]
        [Category("Needle")]
        [RuntimeProperty(Name = "MaxValue")]
        public Double MaxValue 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Angles are Single while the value range is Double; no conversion or check links the two
        /// pairs.
        /// </summary>
        [DisplayName("Minimum Angle")]
        [Category("Needle")]
        [RuntimeProperty(Name = "MinAngle")]
        public Single MinAngle 
        {
            get; 
            set; 
        }

        [DisplayName("Maximum Angle")]
        [Category("Needle")]
        [RuntimeProperty(Name = "MaxAngle")]
        public Single MaxAngle 
        { 
            get; 
            set; 
        }

        [DisplayName("Pegged")]
        [Category("Needle")]
        [RuntimeProperty(Name = "Pegged")]
        public Boolean Pegged 
        { 
            get; 
            set; 
        }

        [DisplayName("Show Scale")]
        [Category("Needle")]
        [RuntimeProperty(Name = "ScaleVisible")]
        public Boolean ScaleVisible 
        { 
            get; 
            set; 
        }

        #endregion Public Properties
        #region Needle Properties
        [DisplayName("Foreground Color")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "ForeColor")]
        public RGBColor ForeColor 
        { 
            get; 
            set; 
        }

        [DisplayName("Background Color")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "BackColor")]
        public RGBColor BackColor 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Length and Thickness map to runtime names ending in .Val, unlike Sharpness, which maps
        /// directly.
        /// </summary>
        [DisplayName("Length")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "Length.Val")]
        public UInt32 Length 
        { 
            get; 
            set; 
        }

        [DisplayName("Thickness")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "Thickness.Val")]
        public UInt32 Thickness 
        { 
            get; 
            set; 
        }

        [DisplayName("Sharpness")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "Sharpness")]
        public Single Sharpness 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// CenterX and CenterY are Double with runtime names ending in .Val; nothing here ties them
        /// to Length.
        /// </summary>
        [DisplayName("CenterX")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "CenterX.Val")]
        public Double CenterX 
        { 
            get; 
            set; 
        }
        
        [DisplayName("CenterY")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "CenterY.Val")]
        public Double CenterY 
        { 
            get; 
            set; 
        }

        [DisplayName("BiColor")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "Bicolor")]
        public Boolean BiColor 
        { 
            get; 
            set; 
        }

        [DisplayName("Shadow")]
        [Category("Appearance")]
        [RuntimeProperty(Name = "Shadow")]
        public Boolean Shadow 
        { 
            get; 
            set; 
        }

        #endregion Needle Properties

        #region Scale Properties
        /// <summary>
        /// Tick counts are unsigned, so negative counts cannot be stored, and 0 is the starting
        /// value.
        /// </summary>
        [DisplayName("Major Tick Marks")]
        [Category("Scale")]
        [RuntimeProperty(Name = "Scale.MajorTicks")]
        public UInt32 MajorTicks 
        { 
            get; 
            set; 
        }

        [DisplayName("Minor Tick Marks")]
        [Category("Scale")]
        [RuntimeProperty(Name = "Scale.MinorTicks")]
        public UInt32 MinorTicks 
        { 
            get; 
            set; 
        }
        #endregion Scale Properties
    }
}
