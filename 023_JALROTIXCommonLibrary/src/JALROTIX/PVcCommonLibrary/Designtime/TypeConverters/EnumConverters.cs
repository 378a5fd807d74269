using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcCommonLibrary.Designtime.TypeConverters
{
    /// <summary>Converts EnumAlignment values to and from their names.</summary>
    public class AlignmentEnumConverter : EnumConverter
    {
        public AlignmentEnumConverter() : base(typeof(EnumAlignment)) { }
    }

    /// <summary>Converts EnumPatternStyle values to and from their names.</summary>
    public class PatternStyleEnumConverter : EnumConverter
    {
        public PatternStyleEnumConverter() : base(typeof(EnumPatternStyle)) { }
    }

    /// <summary>Converts EnumStretchMode values to and from their names.</summary>
    public class StretchModeEnumConverter : EnumConverter
    {
        public StretchModeEnumConverter() : base(typeof(EnumStretchMode)) { }
    }

    /// <summary>Converts EnumLineStyle values to and from their names.</summary>
    public class LineStyleEnumConverter : EnumConverter
    {
        public LineStyleEnumConverter() : base(typeof(EnumLineStyle)) { }
    }

    /// <summary>Converts EnumDateSeparator values to and from their names.</summary>
    public class DateSeparatorEnumConverter : EnumConverter
    {
        public DateSeparatorEnumConverter() : base(typeof(EnumDateSeparator)) { }
    }

    /// <summary>Converts EnumDeadBandType values to and from their names.</summary>
    public class DeadBandTypeEnumConverter : EnumConverter
    {
        public DeadBandTypeEnumConverter() : base(typeof(EnumDeadBandType)) { }
    }

    /// <summary>Converts EnumDecimalSeparator values to and from their names.</summary>
    public class DecimalSeparatorEnumConverter : EnumConverter
    {
        public DecimalSeparatorEnumConverter() : base(typeof(EnumDecimalSeparator)) { }
    }

    /// <summary>Converts EnumEdgeDetect values to and from their names.</summary>
    public class EdgeDetectEnumConverter : EnumConverter
    {
        public EdgeDetectEnumConverter() : base(typeof(EnumEdgeDetect)) { }
    }

    /// <summary>Converts EnumLongDateFormat values to and from their names.</summary>
    public class LongDateFormatEnumConverter : EnumConverter
    {
        public LongDateFormatEnumConverter() : base(typeof(EnumLongDateFormat)) { }
    }

    /// <summary>Converts EnumNegOrder values to and from their names.</summary>
    public class NegOrderEnumConverter : EnumConverter
    {
        public NegOrderEnumConverter() : base(typeof(EnumNegOrder)) { }
    }

    /// <summary>Converts EnumScreenSaverMode values to and from their names.</summary>
    public class ScreenSaverModeEnumConverter : EnumConverter
    {
        public ScreenSaverModeEnumConverter() : base(typeof(EnumScreenSaverMode)) { }
    }

    /// <summary>Converts EnumShortDateFormat values to and from their names.</summary>
    public class ShortDateFormatEnumConverter : EnumConverter
    {
        public ShortDateFormatEnumConverter() : base(typeof(EnumShortDateFormat)) { }
    }

    /// <summary>Converts EnumThousandsGrouping values to and from their names.</summary>
    public class ThousandsGroupingEnumConverter : EnumConverter
    {
        public ThousandsGroupingEnumConverter() : base(typeof(EnumThousandsGrouping)) { }
    }

    /// <summary>Converts EnumThousandsSeparator values to and from their names.</summary>
    public class ThousandsSeparatorEnumConverter : EnumConverter
    {
        public ThousandsSeparatorEnumConverter() : base(typeof(EnumThousandsSeparator)) { }
    }

    /// <summary>Converts EnumTimeFormat values to and from their names.</summary>
    public class TimeFormatEnumConverter : EnumConverter
    {
        public TimeFormatEnumConverter() : base(typeof(EnumTimeFormat)) { }
    }

    /// <summary>Converts EnumTimeSeparator values to and from their names.</summary>
    public class TimeSeparatorEnumConverter : EnumConverter
    {
        public TimeSeparatorEnumConverter() : base(typeof(EnumTimeSeparator)) { }
    }

    /// <summary>Converts EnumTriggerDataType values to and from their names.</summary>
    public class TriggerDataTypeEnumConverter : EnumConverter
    {
        public TriggerDataTypeEnumConverter() : base(typeof(EnumTriggerDataType)) { }
    }
}
