/*
 * MOTrend holds the design-time settings of a trend panel device. Each setter checks its input
 * (color, whole-number range, or the time cross-check) and then passes the new value to the base
 * SetValue along with the property name. A false result from SetValue becomes an exception.
 * Attributes link each property to a runtime name and a localized property-grid category and
 * label. The TrendPens collection is created in InitMyStates, which must run before Name is
 * assigned. Name pushes into the collection, the pens editor dialog can replace it, and the
 * tooltip lists one line per pen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using ColorConverter = JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.ColorConverter;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    public class MOTrend : MetaObject
    {
        private uint m_ForeColor;
        private uint m_BackColor;
        private uint m_BackFillColor;
        private EnumPatternStyle m_BackFillStyle = EnumPatternStyle.Solid;
        private bool m_BorderIsBackground;
        private uint m_BorderColor;
        private EnumBorderStyle m_BorderStyle = EnumBorderStyle.Solid;
        private ushort m_BorderWidth;
        private short m_CornerRadius;
        private EnumGroupDigits m_GroupDigits;
        private EnumNegativeNumberFormats m_NegativeNumFormats = EnumNegativeNumberFormats.Sign;
        private uint m_NumDigitsAfterDecimalPoint;
        private bool m_LeadingZero = true;
        private EnumLogConfig m_LogConfig;
        private string m_LogTag = String.Empty;
        /// <summary>
        /// Starts at 11, which lies inside the 1..500 range the NumEventsPerPen setter enforces.
        /// </summary>
        private uint m_NumEventsPerPen = 11;
        private EnumPenActionWhenFull m_AutoScrollConfig = EnumPenActionWhenFull.Scroll;
        private bool m_UpdateWhileOffScreen;
        private double m_MinValue;
        /// <summary>
        /// Together with m_MinValue at 0, the default vertical range is 0 to 100. No setter
        /// compares the two bounds with each other.
        /// </summary>
        private double m_MaxValue = 100;
        /// <summary>
        /// The defaults (1 minute span, 1 second sample interval) satisfy the setters' cross-check:
        /// 60 seconds is greater than 1 second.
        /// </summary>
        private uint m_TimeSpan = 1;
        private EnumTimeUnit m_TimeSpanUnit = EnumTimeUnit.Minutes;
        private uint m_SampleInterval = 1;
        private EnumTimeUnit m_SampleIntervalUnit = EnumTimeUnit.Seconds;
        private uint m_RefLinesColor;
        /// <summary>
        /// These defaults fall inside the setters' 0..100 range, which also accepts zero.
        /// </summary>
        private uint m_NumHorizRefLines = 1;
        private uint m_NumVertRefLines = 1;
        private uint m_NumYAxisLabels = 3;
        private uint m_NumXAxisLabels = 3;
        private uint m_LabelColor;
        private string m_VisibilityTag = String.Empty;
        private string m_FontName = String.Empty;
        /// <summary>
        /// 14 lies inside the 8..440 range the LabelFontHeight setter enforces.
        /// </summary>
        private uint m_LabelFontHeight = 14;
        private bool m_LabelFontBold;
        private bool m_LabelFontItalics;
        private bool m_LabelFontUnderline;
        /// <summary>
        /// Stays null until InitMyStates assigns it. ShowEditor can later replace it with the
        /// dialog's collection.
        /// </summary>
        public TrendPens TrendPens { get; set; }

        /// <summary>
        /// Only forwards the device to the base. The pen collection is built later in InitMyStates,
        /// not here.
        /// </summary>
        public MOTrend(UserControl device) : base(device)
        {
        }

        /// <summary>
        /// MergableProperty(false) keeps Name out of the property grid when several components are
        /// selected at once, so no two devices get the same name through a multi-select edit.
        /// </summary>
        [MergableProperty(false)]
        [RuntimeProperty(Name = "Name")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name")]
        public override string Name
        {
            get { return base.Name; }
            set 
            {
                // The base is updated first, and the pens then copy base.Name rather than value.
                // The pens therefore get whatever the base actually stored. TrendPens must already
                // exist, or this line dereferences null.
                base.Name = value;
                TrendPens.DeviceName = base.Name;
            }
        }

        /// <summary>
        /// ColorEditor and ColorConverter let the property grid show and edit the raw uint as a
        /// color. RuntimeProperty gives the name the value is published under.
        /// </summary>
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "ForeColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ForegroundColor")]
        public uint ForeColor
        {
            get { return m_ForeColor; }
            set 
            { 
                // The color check runs before SetValue, so it sees the incoming value before
                // anything is stored.
                ValidateColor(value);
                // The pattern repeats in every setter below: the string passed to SetValue is the
                // C# property name, and a false return is turned into a generic Exception carrying
                // the SetValueError resource text.
                if (!SetValue<uint>(ref m_ForeColor, value, "ForeColor")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BackColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        public uint BackColor
        {
            get { return m_BackColor; }
            set 
            { 
                ValidateColor(value);
                if (!SetValue<uint>(ref m_BackColor, value, "BackColor")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        /// <summary>
        /// The runtime name here is a dotted path rather than the property name. The name in the
        /// attribute and the name given to SetValue are separate strings and must be kept apart.
        /// </summary>
        [RuntimeProperty(Name = "ShapeVE.PatternStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
        public EnumPatternStyle BackFillStyle
        {
            get { return m_BackFillStyle; }
            set 
            {
                if (!SetValue<EnumPatternStyle>(ref m_BackFillStyle, value, "BackFillStyle")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }
        
        /// <summary>
        /// Same color-editing attributes as ForeColor, published under a dotted runtime path.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
        [RuntimeProperty(Name = "ShapeVE.PatternColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        public uint BackFillColor
        {
            get { return m_BackFillColor; }
            set 
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_BackFillColor, value, "BackFillColor")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        /// <summary>
        /// BooleanStringConverter controls how the bool is shown as text in the property grid.
        /// </summary>
        [RuntimeProperty(Name = "BorderIsBackground")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UseBackgroundColorforBorder")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool BorderIsBackground
        {
            get { return m_BorderIsBackground; }
            set 
            {
                if (!SetValue<bool>(ref m_BorderIsBackground, value, "BorderIsBackground")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [RuntimeProperty(Name = "BorderColor")]
        [TypeConverter(typeof(ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public uint BorderColor
        {
            get { return m_BorderColor; }
            set 
            { 
                ValidateColor(value);
                if (!SetValue<uint>(ref m_BorderColor, value, "BorderColor")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "BorderWidth")]
        public ushort BorderWidth
        {
            get { return m_BorderWidth; }
            set 
            { 
                // The ushort is widened to int for the check, so accepted widths are 1 through
                // 100.
                ValidateWholeNumber<int>(1, 100, value);
                if (!SetValue<ushort>(ref m_BorderWidth, value, "BorderWidth")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "BorderStyle")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BorderStyle")]
        public EnumBorderStyle BorderStyle
        {
            get { return m_BorderStyle; }
            set 
            { 
                if (!SetValue<EnumBorderStyle>(ref m_BorderStyle, value, "BorderStyle")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "CornerRadius")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CornerRadius")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public short CornerRadius
        {
            get { return m_CornerRadius; }
            set 
            {
                // The check is done as int, so negative radii are rejected and the accepted range
                // is 0 through 9999.
                ValidateWholeNumber<int>(0, 9999, value);
                if (!SetValue<short>(ref m_CornerRadius, value, "CornerRadius")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "GroupSeparator")]
        [RuntimeProperty(Name = "GroupDigits")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public EnumGroupDigits GroupDigits
        {
            get { return m_GroupDigits; }
            set 
            { 
                if (!SetValue<EnumGroupDigits>(ref m_GroupDigits, value, "GroupDigits")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "NegativeNumFormats")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NegativeNumberFormats")]
        public EnumNegativeNumberFormats NegativeNumFormats
        {
            get { return m_NegativeNumFormats; }
            set 
            {
                if (!SetValue<EnumNegativeNumberFormats>(ref m_NegativeNumFormats, value, "NegativeNumFormats")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The runtime name differs from the C# property name, which is also the name passed to
        /// SetValue.
        /// </summary>
        [RuntimeProperty(Name = "NumDigitsAfterPointSymbol")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberOfDecimalPlaces")]
        public uint NumDigitsAfterDecimalPoint
        {
            get { return m_NumDigitsAfterDecimalPoint; }
            set 
            {
                // Accepts 0 through 9 digits after the decimal point; 0 is allowed.
                ValidateWholeNumber<uint>(0, 9, value);
                if (!SetValue<uint>(ref m_NumDigitsAfterDecimalPoint, value, "NumDigitsAfterDecimalPoint")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "LeadingZero")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LeadingZero")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool LeadingZero
        {
            get { return m_LeadingZero; }
            set 
            { 
                if (!SetValue<bool>(ref m_LeadingZero, value, "LeadingZero")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "LogConfig")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LogFileLocation")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public EnumLogConfig LogConfig
        {
            get { return m_LogConfig; }
            set 
            {
                if (!SetValue<EnumLogConfig>(ref m_LogConfig, value, "LogConfig")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// TagConverter supplies the property grid's handling of tag names. The value is stored as
        /// given, with no range or format check here.
        /// </summary>
        [RuntimeProperty(Name = "LogTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LogTriggerTag")]
        public string LogTag
        {
            get { return m_LogTag; }
            set 
            {
                if (!SetValue<string>(ref m_LogTag, value, "LogTag")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "NumEventsPerPen")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberofEventsPerPen")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint NumEventsPerPen
        {
            get { return m_NumEventsPerPen; }
            set 
            {
                // The number of events per pen must be at least 1 and at most 500.
                ValidateWholeNumber<uint>(1, 500, value);
                if (!SetValue<uint>(ref m_NumEventsPerPen, value, "NumEventsPerPen")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AutoscrollConfiguration")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [RuntimeProperty(Name = "AutoScrollConfig")]
        public EnumPenActionWhenFull AutoScrollConfig
        {
            get { return m_AutoScrollConfig; }
            set 
            {
                if (!SetValue<EnumPenActionWhenFull>(ref m_AutoScrollConfig, value, "AutoScrollConfig")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "UpdateWhileOffScreen")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [RuntimeProperty(Name = "UpdateWhileOffScreen")]
        [TypeConverter(typeof(JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.BooleanStringConverter))]
        public bool UpdateWhileOffScreen
        {
            get { return m_UpdateWhileOffScreen; }
            set 
            {
                if (!SetValue<bool>(ref m_UpdateWhileOffScreen, value, "UpdateWhileOffScreen")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Unlike most setters, a failed store here reports TrendSetValueError instead of
        /// SetValueError.
        /// </summary>
        [RuntimeProperty(Name = "MinValue")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinimumValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public double MinValue
        {
            get { return m_MinValue; }
            set 
            {
                // No comparison with MaxValue is made, so the minimum can be set above the maximum
                // through this setter.
                if (!SetValue<double>(ref m_MinValue, value, "MinValue")) throw new Exception(PVcPanelDeviceLibStrRes.TrendSetValueError);
            }
        }

        [RuntimeProperty(Name = "MaxValue")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MaximumValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public double MaxValue
        {
            get { return m_MaxValue; }
            set 
            {
                // Also reports TrendSetValueError on failure, matching MinValue.
                if (!SetValue<double>(ref m_MaxValue, value, "MaxValue")) throw new Exception(PVcPanelDeviceLibStrRes.TrendSetValueError);
            }
        }

        /// <summary>
        /// The runtime name is "TimeSpan", the C# property is Timespan, and SetValue receives
        /// "Timespan".
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Timespan")]
        [RuntimeProperty(Name = "TimeSpan")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint Timespan
        {
            get { return m_TimeSpan; }
            set 
            {
                // The range and cross-checks run only while UpdateRuntime is true. Otherwise the
                // value goes straight to SetValue unchecked.
                if (UpdateRuntime)
                {
                    ValidateWholeNumber<uint>(1, uint.MaxValue, value);
                    // Both sides are reduced to seconds, and equal values are rejected. Example:
                    // span 1 Minutes (60 s) with a sample interval of 60 Seconds gives 60 <= 60,
                    // so it throws. A span of 2 Minutes (120 s) passes.
                    if (ConvertToSeconds(m_TimeSpanUnit, value) <= ConvertToSeconds(m_SampleIntervalUnit, m_SampleInterval))
                        throw new Exception(PVcPanelDeviceLibStrRes.TrendTimespanMustBeGreaterThanSampleInterval);
                }
                // This is reached either after the checks pass or directly when UpdateRuntime is
                // false.
                if (!SetValue<uint>(ref m_TimeSpan, value, "Timespan")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "TimeSpanUnit")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TimespanUnit")]
        public EnumTimeUnit TimeSpanUnit
        {
            // Only the Timespan and SampleInterval setters run the cross-check. Changing this unit
            // stores it directly, without comparing against the sample interval.
            get { return m_TimeSpanUnit; }
            set 
            {
                if (!SetValue<EnumTimeUnit>(ref m_TimeSpanUnit, value, "TimeSpanUnit")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "SampleInterval")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "SampleInterval")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint SampleInterval
        {
            get { return m_SampleInterval; }
            set 
            {
                // Mirrors the Timespan setter: the checks apply only while UpdateRuntime is true.
                if (UpdateRuntime)
                {
                    ValidateWholeNumber<uint>(1, uint.MaxValue, value);
                    // Equal durations are rejected here as well. Example: a sample of 30 Seconds
                    // against a span of 1 Minutes gives 30 >= 60, false, so it passes. A sample of
                    // 60 Seconds gives 60 >= 60 and throws.
                    if (ConvertToSeconds(m_SampleIntervalUnit, value) >= ConvertToSeconds(m_TimeSpanUnit, m_TimeSpan))
                        throw new Exception(PVcPanelDeviceLibStrRes.TrendSampleIntervalMustBeLessThanTimespan);
                }
                
                // Runs after the checks pass, or directly when UpdateRuntime is false.
                if (!SetValue<uint>(ref m_SampleInterval, value, "SampleInterval")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "SampleIntervalUnit")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "SampleIntervalUnit")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public EnumTimeUnit SampleIntervalUnit
        {
            // Like TimeSpanUnit, this unit is stored without re-running the span versus interval
            // comparison.
            get { return m_SampleIntervalUnit; }
            set 
            {
                if (!SetValue<EnumTimeUnit>(ref m_SampleIntervalUnit, value, "SampleIntervalUnit")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// The reference-line color goes through the same color validation as the other color
        /// properties.
        /// </summary>
        [RuntimeProperty(Name = "RefLinesColor")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ReferenceLineColor")]
        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint RefLinesColor
        {
            get { return m_RefLinesColor; }
            set 
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_RefLinesColor, value, "RefLinesColor")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "NumHorizRefLines")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberofHorizontalReferenceLines")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint NumHorizRefLines
        {
            get { return m_NumHorizRefLines; }
            set
            {
                // The horizontal reference-line count is limited to 0 through 100; 0 is accepted.
                ValidateWholeNumber<uint>(0, 100, value);
                if (!SetValue<uint>(ref m_NumHorizRefLines, value, "NumHorizRefLines")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "NumVertRefLines")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberofVerticalReferenceLines")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint NumVertRefLines
        {
            get { return m_NumVertRefLines; }
            set 
            {
                // Same 0..100 bound as the horizontal count.
                ValidateWholeNumber<uint>(0, 100, value);
                if (!SetValue<uint>(ref m_NumVertRefLines, value, "NumVertRefLines")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "NumYAxisLabels")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberofYaxisLabels")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint NumYAxisLabels
        {
            get { return m_NumYAxisLabels; }
            set 
            {
                // The Y-axis label count is limited to 0 through 100.
                ValidateWholeNumber<uint>(0, 100, value);
                if (!SetValue<uint>(ref m_NumYAxisLabels, value, "NumYAxisLabels")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "NumXAxisLabels")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberofXaxisLabels")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        public uint NumXAxisLabels
        {
            get { return m_NumXAxisLabels; }
            set 
            {
                // The X-axis label count is limited to 0 through 100.
                ValidateWholeNumber<uint>(0, 100, value);
                if (!SetValue<uint>(ref m_NumXAxisLabels, value, "NumXAxisLabels")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [Editor(typeof(ColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "LabelColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LabelColor")]
        public uint LabelColor
        {
            get { return m_LabelColor; }
            set 
            { 
                // Label color is validated like every other color before it is stored.
                ValidateColor(value);
                if (!SetValue<uint>(ref m_LabelColor, value, "LabelColor")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        /// <summary>
        /// Published under the runtime name given in the attribute and grouped under Connections.
        /// Like LogTag, it takes a tag name through TagConverter.
        /// </summary>
        [RuntimeProperty(Name = "Visible..snk")]
        [TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set 
            {
                if (!SetValue<string>(ref m_VisibilityTag, value, "VisibilityTag")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        /// <summary>
        /// The runtime name is LabelFontName while the C# property and the SetValue key are
        /// FontName. FontNameConverter supplies the grid's choices; the value itself is not checked
        /// here.
        /// </summary>
        [RuntimeProperty(Name = "LabelFontName")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LabelFontName")]
        [TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.FontNameConverter))]
        public string FontName
        {
            get { return m_FontName; }
            set 
            { 
                if (!SetValue<string>(ref m_FontName, value, "FontName")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError); 
            }
        }

        [RuntimeProperty(Name = "LabelFontHeight")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LabelFontHeight")]
        public uint LabelFontHeight
        {
            get { return m_LabelFontHeight; }
            set 
            {
                // Heights from 8 through 440 are accepted.
                ValidateWholeNumber<uint>(8, 440, value);
                if (!SetValue<uint>(ref m_LabelFontHeight, value, "LabelFontHeight")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "LabelFontBold")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LabelFontBold")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool LabelFontBold
        {
            get { return m_LabelFontBold; }
            set 
            { 
                // The three font-style flags are independent bools stored without validation.
                if (!SetValue<bool>(ref m_LabelFontBold, value, "LabelFontBold")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "LabelFontItalics")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LabelFontItalics")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool LabelFontItalics
        {
            get { return m_LabelFontItalics; }
            set 
            {
                if (!SetValue<bool>(ref m_LabelFontItalics, value, "LabelFontItalics")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        [RuntimeProperty(Name = "LabelFontUnderline")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LabelFontUnderline")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Trend")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool LabelFontUnderline
        {
            get { return m_LabelFontUnderline; }
            set 
            {
                if (!SetValue<bool>(ref m_LabelFontUnderline, value, "LabelFontUnderline")) throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Returns the localized display name for this component type, taken from the string
        /// resources.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOTrend;
        }

        public override void InitMyStates()
        {
            // The base initialization runs first. The pens collection is then built for the Trend
            // device type from the device id, data service and device fields, replacing any
            // collection already held.
            base.InitMyStates();
            TrendPens = new TrendPens(DeviceManager.EnumPanelDeviceType.Trend, m_DeviceId, m_DevDataSvc, m_Device);
        }

        /// <summary>
        /// Turns a count in the given unit into seconds for the Timespan and SampleInterval
        /// cross-checks. Example: Hours with value 2 gives 2 * 3600 = 7200.
        /// </summary>
        private uint ConvertToSeconds(EnumTimeUnit enumUnit, uint value)
        {
            // Starts at 1, so an enum value that matches none of the cases is treated as seconds.
            uint multiplier = 1;
            switch (enumUnit)
            {
                case EnumTimeUnit.Days:
                    multiplier = 24 * 60 * 60;
                    break;
                case EnumTimeUnit.Hours:
                    multiplier = 60 * 60;
                    break;
                case EnumTimeUnit.Minutes:
                    multiplier = 60;
                    break;
                case EnumTimeUnit.Seconds:
                    multiplier = 1;
                    break;
            }
            
            // The product is computed in uint. Beyond about 49710 days, or the equivalent in other
            // units, it exceeds uint.MaxValue, and the result then follows the build's
            // checked/unchecked arithmetic setting.
            return value * multiplier;
        }

        public override void ShowEditor()
        {
            // The dialog receives the current collection.
            JALROTIX.PanelDeviceLibrary.Designtime.PensEditorDialog aDlg = new JALROTIX.PanelDeviceLibrary.Designtime.PensEditorDialog(this.TrendPens);
            // The result is taken only on OK; on any other result, TrendPens keeps its current
            // reference.
            if (aDlg.ShowDialog() == DialogResult.OK)
            {
                // The property is replaced with the dialog's collection reference. DeviceName is
                // not set again here.
                TrendPens = aDlg.m_TrendPens;
            }
        }

        /// <summary>
        /// Adds a second tooltip section listing one line per pen, on top of whatever the base
        /// fills in.
        /// </summary>
        public override ToolTipInfo GetTooltipInfo()
        {
            // Keys are "Pen N" with N counted from 1, so every key is distinct and Add does not
            // throw on duplicates.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            ToolTipInfo tooltipInfo = base.GetTooltipInfo();
            string pensFormattedStr = string.Empty;

            for (int i = 0; i < this.TrendPens.Count; i++)
            {
                // A pen whose ReadTag equals the empty string is shown with the Unassigned
                // resource text. Any other tag, including null, is added as is.
                if (this.TrendPens.Items[i].ReadTag == String.Empty)
                    dict.Add(PVcPanelDeviceLibStrRes.Pen + " " + (i + 1).ToString(), PVcPanelDeviceLibStrRes.Unassigned);
                else
                    dict.Add(PVcPanelDeviceLibStrRes.Pen + " " + (i + 1).ToString(), this.TrendPens.Items[i].ReadTag);
            }
            
            // Joins the entries as "key: value" and puts a newline between entries but not after
            // the last. Example: two pens with tags T1 and empty give "Pen 1: T1", a newline, then
            // "Pen 2" followed by the Unassigned text. With no pens the text is empty.
            for (int i = 0; i < dict.Count; i++)
            {
                pensFormattedStr += string.Format("{0}{1}{2}", dict.ElementAt(i).Key, ": ", dict.ElementAt(i).Value);
                if (i < (dict.Count - 1))
                    pensFormattedStr += Environment.NewLine;
            }

            // Index 1 is the second section. The arrays returned by the base must have at least
            // two slots, or these writes fail.
            tooltipInfo.Caption[1] = GetTooltipTitle();
            tooltipInfo.Text[1] = pensFormattedStr;
            tooltipInfo.Image[1] = GetTooltipImage();
            // Tells the tooltip that two sections are now filled: the base one at index 0 and the
            // pens one at index 1.
            tooltipInfo.Sections = 2;
            return tooltipInfo;
        }

        /// <summary>
        /// Supplies the caption of the pens section from the string resources.
        /// </summary>
        public string GetTooltipTitle()
        {
            return PVcPanelDeviceLibStrRes.Pens;
        }

        /// <summary>
        /// Supplies the icon of the pens section from the project resources.
        /// </summary>
        public Image GetTooltipImage()
        {
            return Properties.Resources.tooltip_pens;
        }
    }
}
