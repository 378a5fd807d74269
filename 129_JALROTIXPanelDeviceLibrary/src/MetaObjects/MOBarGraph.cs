/*
 * Holds the design-time settings of a bar graph panel object: colours, border, tag connections,
 * value range, fill behaviour and scale. Each property setter first runs any colour or range
 * check. It then passes the new value to the base class's SetValue along with the property's name,
 * and throws the SetValueError resource text if that returns false. The RuntimeProperty attributes
 * give the name each value is known by at runtime, and CategoryEx and DisplayNameEx supply the
 * grid category and label from the string resources. GetProperties passes the descriptor list
 * through CheckPropertiesDependency, which makes the five scale settings read-only while
 * ScaleVisible is false. The ScaleVisible setter asks the data service to refresh the property
 * browser so that state is read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.CommonLibrary.Runtime;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.PVcCommonLibrary;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Inherits SetValue, ValidateColor and ValidateWholeNumber from MetaObject. Every setter in
    /// this class checks the bool result of SetValue and turns false into an exception, so a
    /// rejected store is never silently ignored.
    /// </summary>
    public class MOBarGraph : MetaObject
    {
        /// <summary>
        /// Colours are kept as uint values and are checked only by ValidateColor in their setters.
        /// The style and flag fields beside them get no check beyond SetValue.
        /// </summary>
        private uint m_ForeColor;
        private uint m_BackColor;
        private EnumPatternStyle m_BackFillStyle;
        private uint m_BackFillColor;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private ushort m_BorderWidth;
        private EnumBorderStyle m_BorderStyle;
        /// <summary>
        /// Tags start as empty strings rather than null, so a new object has no connection and the
        /// getters return an empty string until a setter stores something else.
        /// </summary>
        private string m_ReadTag = string.Empty;
        private string m_VisibilityTag = string.Empty;
        /// <summary>
        /// With m_MinValue at its default 0 and m_MaxValue at 100, a new bar spans 0 to 100. Each
        /// setter stores its bound without comparing it to the other one.
        /// </summary>
        private double m_MinValue;
        private double m_MaxValue = 100;
        /// <summary>
        /// Stored without any range check, so it may hold a value outside MinValue to MaxValue.
        /// </summary>
        private double m_NullValue;
        private bool m_Segmented;
        private bool m_Bidirectional;
        private EnumOrientation m_FillFrom = EnumOrientation.Top;
        private bool m_ScaleVisible;
        /// <summary>
        /// The default of 11 lies inside the 2 to 100 bounds the MajorTicks setter passes to
        /// ValidateWholeNumber. m_MinorTicks starts at 0, the lower bound of its own 0 to 100
        /// check.
        /// </summary>
        private uint m_MajorTicks = 11;
        private uint m_MinorTicks;
        private uint m_LineColor;
        /// <summary>
        /// Weight 1 with a Solid style satisfies the rule both setters enforce, that a dashed line
        /// must have weight 1. From these defaults either property can be changed first.
        /// </summary>
        private uint m_LineWeight = 1;
        private EnumLineStyle m_LineStyle = EnumLineStyle.Solid;

        #region Constructors

        /// <summary>
        /// Only hands the hosting UserControl to MetaObject; every default comes from the field
        /// initialisers above.
        /// </summary>
        public MOBarGraph(UserControl device)
            : base(device)
		{

		}

        #endregion

        #region Public properties

        #region Colors, Border

        /// <summary>Gets or sets the fore color of the object.</summary>
        [RuntimeProperty(Name = "ForeColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ForegroundColor")]
        public uint ForeColor
        {
            get
            {
                return m_ForeColor;
            }

            set
            {
                // The check runs before SetValue, so if ValidateColor throws, SetValue is never
                // reached and m_ForeColor keeps its old value.
                ValidateColor(value);

                // SetValue gets the field by ref plus the property name. A false result becomes an
                // exception whose message is the SetValueError resource string.
                if (!(SetValue(ref m_ForeColor, value, "ForeColor")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the back color of the object.</summary>
        [RuntimeProperty(Name = "BackColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        public uint BackColor
        {
            get
            {
                return m_BackColor;
            }

            set
            {
                ValidateColor(value);

                if (!(SetValue(ref m_BackColor, value, "BackColor")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the fill style of the object.</summary>
        [RuntimeProperty(Name = "ShapeVE.PatternStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        public EnumPatternStyle BackFillStyle
        {
            get
            {
                return m_BackFillStyle;
            }

            set
            {
                // The name given to SetValue is the C# property name BackFillStyle, not the
                // runtime name ShapeVE.PatternStyle from the attribute above.
                if (!(SetValue(ref m_BackFillStyle, value, "BackFillStyle")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the background fill color of the object.</summary>
        [RuntimeProperty(Name = "ShapeVE.PatternColor")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
        [TypeConverter(typeof(ColorConverter))]
        public uint BackFillColor
        {
            get
            {
                return m_BackFillColor;
            }

            set
            {
                ValidateColor(value);

                if (!(SetValue(ref m_BackFillColor, value, "BackFillColor")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the boolean value, which indicates if the background color of the object will be used for border color of the object.</summary>
        [TypeConverter(typeof(BooleanStringConverter))]
        [RuntimeProperty(Name = "BorderIsBackground")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        public bool BorderIsBackground
        {
            get
            {
                return m_BorderIsBackground;
            }

            set
            {
                // Only the flag is stored. BorderColor is neither cleared nor made read-only here,
                // so its stored value survives toggling this flag on and off.
                if (!(SetValue(ref m_BorderIsBackground, value, "BorderIsBackground")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>Gets or sets the custom border color of the object, only valid if BorderIsBackground is false.</summary>
        [RuntimeProperty(Name = "BorderColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        public uint BorderColor
        {
            get
            {
                return m_BorderColor;
            }

            set
            {
                ValidateColor(value);

                // Validated and stored even while BorderIsBackground is true; nothing in this
                // setter looks at that flag.
                if (!(SetValue(ref m_BorderColor, value, "BorderColor")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the border width of the object.</summary>
        [RuntimeProperty(Name = "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        public ushort BorderWidth
        {
            get
            {
                return m_BorderWidth;
            }

            set
            {

                // Checked against the bounds 1 and 100 before storing; as with the colour checks,
                // this runs ahead of SetValue.
                ValidateWholeNumber(1, 100, value);

                if (!(SetValue(ref m_BorderWidth, value, "BorderWidth")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the style of the border of the object.</summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        [RuntimeProperty(Name = "BorderStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public EnumBorderStyle BorderStyle
        {
            get
            {
                return m_BorderStyle;
            }

            set
            {
                if (!(SetValue(ref m_BorderStyle, value, "BorderStyle")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        #endregion

        #region Connections

        /// <summary>Gets or sets the read only tag number of the object.</summary>
        [RuntimeProperty(Name = "Bar.ReadTag..snk")]
        [TypeConverter(typeof(TagConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ReadTag")]
        public string ReadTag
        {
            get
            {
                return m_ReadTag;
            }

            set
            {
                // The string is stored as given. TagConverter only governs how the property grid
                // converts the value to and from text, and this setter does no lookup of its own.
                if (!(SetValue(ref m_ReadTag, value, "ReadTag")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the visibility tag number of the object.</summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimeProperty(Name = "Visible..snk")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        public string VisibilityTag
        {
            get
            {
                return m_VisibilityTag;
            }

            set
            {
                if (!(SetValue(ref m_VisibilityTag, value, "VisibilityTag")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        #endregion

        #region Bar

        /// <summary>Gets or sets the minimum value of the object.</summary>
        [RuntimeProperty(Name = "Bar.MinValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Bar")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinimumValue")]
        public double MinValue
        {
            get
            {
                return m_MinValue;
            }

            set
            {

                if (!(SetValue(ref m_MinValue, value, "MinValue")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the maximum value of the object.</summary>
        [RuntimeProperty(Name = "Bar.MaxValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Bar")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MaximumValue")]

        public double MaxValue
        {
            get
            {
                return m_MaxValue;
            }

            set
            {

                if (!(SetValue(ref m_MaxValue, value, "MaxValue")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the "Null Value" of the object. Fill stops when reaching this value.</summary>
        [RuntimeProperty(Name = "Bar.NullValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Bar")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NullValue")]
        public double NullValue
        {
            get
            {
                return m_NullValue;
            }

            set
            {

                if (!(SetValue(ref m_NullValue, value, "NullValue")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the bar fill by orientation of the object.</summary>
        [RuntimeProperty(Name = "FillFrom")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Bar")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FillFromDirection")]
        public EnumOrientation FillFrom
        {
            get
            {
                return m_FillFrom;
            }

            set
            {
                // Any EnumOrientation value is stored unchecked; the field initialiser makes Top
                // the starting value.
                if (!(SetValue(ref m_FillFrom, value, "FillFrom")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>Gets or sets the boolean value, which indicates that the object is segmented.</summary>
        [RuntimeProperty(Name = "Bar.Segmented")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Bar")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Segmented")]
        public bool Segmented
        {
            get
            {
                return m_Segmented;
            }

            set
            {
                if (!(SetValue(ref m_Segmented, value, "Segmented")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>Gets or sets the boolean value, which indicates if the bidirectional capability of the object is used or not.</summary>
        [RuntimeProperty(Name = "Bar.Bidirectional")]
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Bar")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FillAroundNullValue")]
        public bool Bidirectional
        {
            get
            {
                return m_Bidirectional;
            }

            set
            {
                // Stored independently of NullValue; this setter neither reads nor changes
                // m_NullValue.
                if (!(SetValue(ref m_Bidirectional, value, "Bidirectional")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        #endregion

        #region "Scale" category

        /// <summary>Gets or sets the boolean value, which indicates if the scale of the object is visible or not.</summary>
        [TypeConverter(typeof(BooleanStringConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Scale")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ShowScale")]
        [RuntimeProperty(Name = "ScaleVisible")]
        public bool ScaleVisible
        {
            get
            {
                return m_ScaleVisible;
            }

            set
            {

                // The flag is stored before the refresh below, so when the grid asks for
                // properties again, CheckPropertiesDependency already sees the new m_ScaleVisible.
                if (!(SetValue(ref m_ScaleVisible, value, "ScaleVisible")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

                // The refresh happens only when the base class's UpdateRuntime flag is set. It
                // lets the grid pick up the editable or read-only state of LineColor, LineStyle,
                // LineWeight, MajorTicks and MinorTicks that CheckPropertiesDependency computes.
                if (UpdateRuntime)
                {
                    m_DevDataSvc.RefreshPropertyBrowser();
                }

            }
        }

        /// <summary>Gets or sets the major ticks amount of the object.</summary>
        [RuntimeProperty(Name = "Scale.MajorTicks")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Scale")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MajorTicks")]
        public uint MajorTicks
        {
            get
            {
                return m_MajorTicks;
            }

            set
            {

                // Bounds 2 and 100 are passed as uint literals to match the property type; the
                // default of 11 lies between them.
                this.ValidateWholeNumber(2u, 100u, value);

                if (!(SetValue(ref m_MajorTicks, value, "MajorTicks")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>Gets or sets the minor ticks amount of the object.</summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinorTicks")]
        [RuntimeProperty(Name = "Scale.MinorTicks")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Scale")]
        public uint MinorTicks
        {
            get
            {
                return m_MinorTicks;
            }

            set
            {

                // The lower bound here is 0, unlike MajorTicks, whose lower bound is 2.
                ValidateWholeNumber(0u, 100u, value);

                if (!(SetValue(ref m_MinorTicks, value, "MinorTicks")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the custom line color of the object.</summary>
        [RuntimeProperty(Name = "Scale.ForeColor")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Scale")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineColor")]
        public uint LineColor
        {
            get
            {
                return m_LineColor;
            }

            set
            {
                ValidateColor(value);

                if (!(SetValue(ref m_LineColor, value, "LineColor")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        /// <summary>Gets or sets the line weight of the object.</summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineWidth")]
        [RuntimeProperty(Name = "Scale.LineWeight")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Scale")]
        public uint LineWeight
        {
            get
            {
                return m_LineWeight;
            }

            set
            {
                // The dashed rule is tested before the range check. With a Dashed style, even an
                // out-of-range value such as 0 or 200 fails with DashedLineWidthMustBeOne rather
                // than a range error. Example: Dashed with value 3 throws, while Solid with value
                // 3 passes both checks.
                if ((m_LineStyle == EnumLineStyle.Dashed) && (value != 1))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.DashedLineWidthMustBeOne);
                }

                // The range 1 to 100 applies to every style; only Dashed narrows it further to
                // exactly 1.
                ValidateWholeNumber(1u, 100u, value);

                if (!(SetValue(ref m_LineWeight, value, "LineWeight")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>Gets or sets the line style of the object.</summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineStyle")]
        [RuntimeProperty(Name = "Scale.LineStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Scale")]
        public EnumLineStyle LineStyle
        {
            get
            {
                return m_LineStyle;
            }

            set
            {
                // Mirrors the LineWeight check, so through these two setters the pair cannot reach
                // Dashed with a weight other than 1. To go from Solid at weight 3 to Dashed, set
                // LineWeight to 1 first and then LineStyle. To go from Dashed to weight 3, set
                // LineStyle to Solid first.
                if ((value == EnumLineStyle.Dashed) && (m_LineWeight != 1))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.DashedLineWidthMustBeOne);
                }

                if (!(SetValue(ref m_LineStyle, value, "LineStyle")))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }

            }
        }

        #endregion

        #endregion

        #region Component implementation

        /// <summary>Gets the user-friendly name of the object.</summary>
        public override string GetComponentName()
        {
            // Returns the display name held in the PVcPanelDeviceLibStrRes resources rather than
            // the type name.
            return PVcPanelDeviceLibStrRes.MOBarGraph;
        }

        #endregion

        #region Design time support

        /// <summary>Returns the properties for this instance of a component using the attribute array as a filter.</summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The final true is TypeDescriptor's noCustomTypeDesc flag. It reads this class's
            // reflected properties directly, which keeps the call from re-entering these
            // GetProperties overrides.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
            return CheckPropertiesDependency(properties);
        }

        /// <summary>Returns the properties for this instance of a component.</summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            // Same path as the overload above, without an attribute filter.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, true);
            return CheckPropertiesDependency(properties);
        }

        #endregion

        #region Private methods

        /// <summary>Dynamically sets the properties' "Readonly" attribute in the PG.</summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            // A new list is built instead of editing the incoming collection. Descriptors keep
            // their original order, and only the five scale properties can be swapped for
            // wrappers.
            List<PropertyDescriptor> newPropertyDescriptorCollection = new List<PropertyDescriptor>();

            foreach (PropertyDescriptor prop in properties)
            {
                // Matching is by name string, so these literals must stay in step with the
                // property names declared above for the read-only switch to reach them.
                if (prop.Name == "LineColor" || prop.Name == "LineStyle" || prop.Name == "LineWeight" ||
                    prop.Name == "MajorTicks" || prop.Name == "MinorTicks")
                {
                    // Conditions whereby the "ScaleVisible" property is set to "false".
                    if (!(m_ScaleVisible))
                    {
                        // ScaleVisible is false by default, so on a new object these five
                        // descriptors are wrapped in ReadOnlyPropertyDescriptor. Their fields are
                        // not touched, so turning ScaleVisible back on exposes the earlier
                        // settings again.
                        ReadOnlyPropertyDescriptor newProp = new ReadOnlyPropertyDescriptor(prop);
                        newPropertyDescriptorCollection.Add(newProp);
                    }
                    else
                    {
                        newPropertyDescriptorCollection.Add(prop);
                    }
                }
                else
                {
                    newPropertyDescriptorCollection.Add(prop);
                }
            }

            // The second argument true makes the returned PropertyDescriptorCollection read-only,
            // so callers cannot add descriptors to it or remove them.
            return new PropertyDescriptorCollection(newPropertyDescriptorCollection.ToArray(), true);
        }

        #endregion

    }
}
