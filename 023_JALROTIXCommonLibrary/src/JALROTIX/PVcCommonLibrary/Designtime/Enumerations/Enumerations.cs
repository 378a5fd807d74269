using System;

namespace JALROTIX.PVcCommonLibrary.Designtime.Enumerations
{
    /// <summary>Application and terminal languages; the values are Windows locale ids.</summary>
    public enum EnumLanguage
    {
        /// <summary>
        /// Entries are not in numeric order, so only the value counts. Each value is sublanguage
        /// times 1024 plus language, as in ARABIC_IRAQ 2049 = 2 × 1024 + 1 and
        /// ENGLISH_UNITED_STATES 1033 = 1 × 1024 + 9.
        /// </summary>
        AFRIKAANS_SOUTH_AFRICA = 1078,
        ALBANIAN_ALBANIA = 1052,
        ARABIC_SAUDI_ARABIA = 1025,
        ARABIC_IRAQ = 2049,
        ARABIC_EGYPT = 3073,
        ARABIC_LIBYA = 4097,
        ARABIC_ALGERIA = 5121,
        ARABIC_MOROCCO = 6145,
        ARABIC_TUNISIA = 7169,
        ARABIC_OMAN = 8193,
        ARABIC_YEMEN = 9217,
        ARABIC_SYRIA = 10241,
        ARABIC_JORDAN = 11265,
        ARABIC_LEBANON = 12289,
        ARABIC_KUWAIT = 13313,
        ARABIC_UAE = 14337,
        ARABIC_BAHRAIN = 15361,
        ARABIC_QATAR = 16385,
        AZERI_LATIN = 1068,
        AZERI_CYRILLIC = 2092,
        BASQUE_ES = 1069,
        BELARUSIAN_BELARUS = 1059,
        BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN = 5146,
        BULGARIAN_BULGARIA = 1026,
        CATALAN_ES = 1027,
        CHINESE_TAIWAN = 1028,
        CHINESE_CHINA = 2052,
        CHINESE_HONG_KONG_SAR_PRC = 3076,
        CHINESE_MACAO_SAR = 5124,
        CHINESE_SINGAPORE = 4100,
        CROATIAN_CROATIA = 1050,
        CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN = 4122,
        CZECH_CZECH_REPUBLIC = 1029,
        DANISH_DENMARK = 1030,
        DUTCH_NETHERLANDS = 1043,
        DUTCH_BELGIUM = 2067,
        ENGLISH_UNITED_STATES = 1033,
        ENGLISH_UNITED_KINGDOM = 2057,
        ENGLISH_AUSTRALIA = 3081,
        ENGLISH_CANADA = 4105,
        ENGLISH_NEW_ZEALAND = 5129,
        ENGLISH_IRELAND = 6153,
        ENGLISH_SOUTH_AFRICA = 7177,
        ENGLISH_JAMAICA = 8201,
        ENGLISH_CARIBBEAN = 9225,
        ENGLISH_BELIZE = 10249,
        ENGLISH_TRINIDAD = 11273,
        ENGLISH_ZIMBABWE = 12297,
        ENGLISH_PHILIPPINES = 13321,
        ESTONIAN_ESTONIA = 1061,
        FINNISH_FI = 1035,
        FRENCH_FRANCE = 1036,
        FRENCH_BELGIUM = 2060,
        FRENCH_CANADA = 3084,
        FRENCH_SWITZERLAND = 4108,
        FRENCH_LUXEMBOURG = 5132,
        FRENCH_MONACO = 6156,
        GALICIAN_GALICIA = 1110,
        GERMAN_GERMANY = 1031,
        GERMAN_SWITZERLAND = 2055,
        GERMAN_AUSTRIA = 3079,
        GERMAN_LUXEMBOURG = 4103,
        GERMAN_LIECHTENSTEIN = 5127,
        GREEK_GR = 1032,
        HUNGARIAN_HUNGARY = 1038,
        ICELANDIC_ICELAND = 1039,
        INDONESIAN_INDONESIA = 1057,
        ITALIAN_ITALY = 1040,
        ITALIAN_SWITZERLAND = 2064,
        JAPANESE_JAPAN = 1041,
        KAZAKH_KAZAKHSTAN = 1087,
        KOREAN_KOREA = 1042,
        KYRGYZ_KYRGYZSTAN = 1088,
        LATVIAN_LATVIA = 1062,
        LITHUANIAN_LITHUANIA = 1063,
        MACEDONIAN_FYROM = 1071,
        MALAY_MALAYSIA = 1086,
        MALAY_BRUNEI_DARUSSALAM = 2110,
        MALTESE_MALTA = 1082,
        MONGOLIAN_MONGOLIA = 1104,
        NORWEGIAN_BOKMAL = 1044,
        NORWEGIAN_NYNORSK = 30740,
        POLISH_POLAND = 1045,
        PORTUGUESE_BRAZIL = 1046,
        PORTUGUESE_PORTUGAL = 2070,
        ROMANIAN_ROMANIA = 1048,
        RUSSIAN_RUSSIA = 1049,
        SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC = 3098,
        SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC = 7194,
        SERBIAN_SERBIA_AND_MONTENEGRO_LATIN = 2074,
        SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN = 6170,
        SLOVAK_SLOVAKIA = 1051,
        SLOVENIAN_SLOVENIA = 1060,
        SPANISH_TRADITIONAL_SORT = 1034,
        SPANISH_INTERNATIONAL_SORT = 3082,
        SPANISH_MEXICO = 2058,
        SPANISH_GUATEMALA = 4106,
        SPANISH_COSTA_RICA = 5130,
        SPANISH_PANAMA = 6154,
        SPANISH_DOMINICAN_REPUBLIC = 7178,
        SPANISH_VENEZUELA = 8202,
        SPANISH_COLOMBIA = 9226,
        SPANISH_PERU = 10250,
        SPANISH_ARGENTINA = 11274,
        SPANISH_ECUADOR = 12298,
        SPANISH_CHILE = 13322,
        SPANISH_URUGUAY = 14346,
        SPANISH_PARAGUAY = 15370,
        SPANISH_BOLIVIA = 16394,
        SPANISH_EL_SALVADOR = 17418,
        SPANISH_HONDURAS = 18442,
        SPANISH_NICARAGUA = 19466,
        SPANISH_PUERTO_RICO = 20490,
        SWAHILI_KENYA = 1089,
        SWEDISH_SWEDEN = 1053,
        SWEDISH_FINLAND = 2077,
        TATAR_RUSSIA = 1092,
        TURKISH_TURKEY = 1055,
        UKRAINIAN_UKRAINE = 1058,
        UZBEK_UZBEKISTAN_LATIN = 1091,
        UZBEK_UZBEKISTAN_CYRILLIC = 2115,
        /// <summary>
        /// These four aliases share 1033, so each of them parses to English US. ToString of 1033
        /// may give any of the five names.
        /// </summary>
        English = ENGLISH_UNITED_STATES,
        English_US = ENGLISH_UNITED_STATES,
        w2kEnglish_US = ENGLISH_UNITED_STATES,
        en_US = ENGLISH_UNITED_STATES,
    }

    /// <summary>Time formats of a locale.</summary>
    public enum EnumTimeFormat
    {
        /// <summary>
        /// In the locale enums below, 0 is LANGUAGEDEFAULT, which is also the default of each type,
        /// so an unset field follows the language.
        /// </summary>
        TF_LANGUAGEDEFAULT = 0,
        TF_HMMSS = 1,
        TF_HHMMSS = 2,
        TF_HMMSS_AMPM = 3,
        TF_HHMMSS_AMPM = 4,
    }

    /// <summary>Time separators of a locale.</summary>
    public enum EnumTimeSeparator
    {
        TS_LANGUAGEDEFAULT = 0,
        TS_COLON = 1,
        TS_PERIOD = 2,
        TS_DASH = 3,
    }

    /// <summary>Long date formats of a locale.</summary>
    public enum EnumLongDateFormat
    {
        LDF_LANGUAGEDEFAULT = 0,
        LDF_DMY = 1,
        LDF_MDY = 2,
        LDF_YMD = 3,
        /// <summary>
        /// The w2k names are aliases of the same values, and either name parses to the value.
        /// </summary>
        w2kLongDateYMD = LDF_YMD,
    }

    /// <summary>Short date formats of a locale.</summary>
    public enum EnumShortDateFormat
    {
        SDF_LANGUAGEDEFAULT = 0,
        SDF_MDYYYY = 1,
        SDF_DMYYYY = 2,
        SDF_YYYYMD = 3,
        w2kShortDateDMY = SDF_DMYYYY,
    }

    /// <summary>Date separators of a locale.</summary>
    public enum EnumDateSeparator
    {
        DS_LANGUAGEDEFAULT = 0,
        DS_SLASH = 1,
        DS_PERIOD = 2,
        DS_DASH = 3,
    }

    /// <summary>Decimal separators of a locale.</summary>
    public enum EnumDecimalSeparator
    {
        DECIMAL_SEPARATOR_LANGUAGEDEFAULT = 0,
        DECIMAL_SEPARATOR_PERIOD = 1,
        DECIMAL_SEPARATOR_COMMA = 2,
    }

    /// <summary>Thousands separators of a locale.</summary>
    public enum EnumThousandsSeparator
    {
        THOUSANDS_SEPARATOR_LANGUAGEDEFAULT = 0,
        THOUSANDS_SEPARATOR_COMMA = 1,
        THOUSANDS_SEPARATOR_PERIOD = 2,
        THOUSANDS_SEPARATOR_SPACE = 3,
        w2kThousandsComma = THOUSANDS_SEPARATOR_COMMA,
    }

    /// <summary>Negative number orders of a locale.</summary>
    public enum EnumNegOrder
    {
        NEG_LANGUAGEDEFAULT = 0,
        NEG_FRONT_NOSPACE = 1,
        NEG_FRONT_SPACE = 2,
        NEG_BACK_NOSPACE = 3,
        NEG_BACK_SPACE = 4,
        NEG_PARENTH = 5,
        w2kNegParenthLeftInside = NEG_PARENTH,
    }

    /// <summary>Digit groupings of a locale.</summary>
    public enum EnumThousandsGrouping
    {
        TG_LANGUAGEDEFAULT = 0,
        TG_NONE = 1,
        /// <summary>
        /// The value is a choice index, not a group size: TG_3 is 2 and TG_3_2 is 3.
        /// </summary>
        TG_3 = 2,
        TG_3_2 = 3,
        w2kGroupBy3 = TG_3,
    }

    /// <summary>Where a text record is used.</summary>
    public enum EnumTextLocationType
    {
        Screen = 0,
        Alarm = 1,
        Recipe = 2,
        Application = 3,
    }

    /// <summary>Terminal screen saver modes.</summary>
    public enum EnumScreenSaverMode
    {
        /// <summary>
        /// NONE is the default of the type.
        /// </summary>
        NONE = 0,
        Logo = 1,
        DIGITAL_CLOCK = 2,
        Blank = 3,
    }

    /// <summary>Alignment of a text or image inside a device.</summary>
    public enum EnumAlignment
    {
        /// <summary>
        /// Values run row by row through a 3 by 3 grid, as row × 3 + column: BOTTOM_CENTER = 2 × 3
        /// + 1 = 7.
        /// </summary>
        TOP_LEFT = 0,
        TOP_CENTER = 1,
        TOP_RIGHT = 2,
        MIDDLE_LEFT = 3,
        CENTER_CENTER = 4,
        MIDDLE_RIGHT = 5,
        BOTTOM_LEFT = 6,
        BOTTOM_CENTER = 7,
        BOTTOM_RIGHT = 8,
        /// <summary>
        /// These are aliases. Enum.Parse is case-sensitive by default, hence both MiddleCenter and
        /// middleCenter. Four names map to CENTER_CENTER.
        /// </summary>
        TopLeft = TOP_LEFT,
        TopCenter = TOP_CENTER,
        TopRight = TOP_RIGHT,
        MiddleLeft = MIDDLE_LEFT,
        MiddleCenter = CENTER_CENTER,
        middleCenter = CENTER_CENTER,
        CenterCenter = CENTER_CENTER,
        Center = CENTER_CENTER,
        MiddleRight = MIDDLE_RIGHT,
        BottomLeft = BOTTOM_LEFT,
        BottomCenter = BOTTOM_CENTER,
        BottomRight = BOTTOM_RIGHT,
    }

    /// <summary>Alarm trigger types.</summary>
    public enum EnumTriggerDataType
    {
        /// <summary>
        /// ANALOG is 2 here but 0 in EnumDeadBandType, so a value must not be read across the two
        /// enums.
        /// </summary>
        DIGITAL = 0,
        ALARM_BIT = 1,
        ANALOG = 2,
        Real = 3,
    }

    /// <summary>Alarm edge detection.</summary>
    public enum EnumEdgeDetect
    {
        ALARM_LEVEL = 0,
        Low_to_High_or_High_to_Low = 1,
        MULTIPLE_ON_TO_MULTIPLE_OFF = 2,
    }

    /// <summary>Alarm dead band types.</summary>
    public enum EnumDeadBandType
    {
        ANALOG = 0,
        ALARM_PERCENT = 1,
    }

    /// <summary>Device border styles.</summary>
    public enum EnumBorderStyle
    {
        None = 0,
        Flat = 1,
        Solid = 2,
        Raised = 3,
        Sunken = 4,
    }

    /// <summary>Fill patterns.</summary>
    public enum EnumPatternStyle
    {
        SOLID = 0,
        HORIZONTAL = 1,
        VERTICAL = 2,
        DIAGONAL_FORWARD = 3,
        DIAGONAL_BACKWARD = 4,
        CROSS = 5,
        DIAGONAL_CROSS = 6,
        GRID = 7,
        /// <summary>
        /// Solid aliases SOLID. Style1 to Style9 continue after GRID with the values 8 to 16.
        /// </summary>
        Solid = SOLID,
        Style1 = 8,
        Style2 = 9,
        Style3 = 10,
        Style4 = 11,
        Style5 = 12,
        Style6 = 13,
        Style7 = 14,
        Style8 = 15,
        Style9 = 16,
    }

    /// <summary>Line styles.</summary>
    public enum EnumLineStyle
    {
        SOLID = 0,
        DASH = 1,
        DOT = 2,
        DASH_DOT = 3,
        /// <summary>
        /// These aliases differ from the members above only in case or prefix.
        /// </summary>
        Solid = SOLID,
        LineSolid = SOLID,
        Dashed = DASH,
        LineDashed = DASH,
    }

    /// <summary>Image stretch modes.</summary>
    public enum EnumStretchMode
    {
        NONE = 0,
        FILL = 1,
        UNIFORM = 2,
        UNIFORM_TO_FILL = 3,
        None = NONE,
        Fill = FILL,
        Uniform = UNIFORM,
        /// <summary>
        /// PROPORTIONAL is another name for UNIFORM.
        /// </summary>
        PROPORTIONAL = UNIFORM,
        UniformToFill = UNIFORM_TO_FILL,
    }

    /// <summary>Device shapes.</summary>
    public enum EnumShape
    {
        Rectangle = 0,
        RoundedRectangle = 1,
        Ellipse = 2,
        Circle = 3,
    }

    /// <summary>Keypads that an entry device pops up.</summary>
    public enum EnumKeypadType
    {
        NumericKeypad = 0,
        IntegerKeypad = 1,
        /// <summary>
        /// The sizes in the names are not the values: Keypad3x4 is 3.
        /// </summary>
        Keypad1x1 = 2,
        Keypad3x4 = 3,
        Keypad4x4 = 4,
        Keyboard5LinesNumbersAz = 5,
        NumericalPad = NumericKeypad,
    }

    /// <summary>Time units.</summary>
    public enum EnumTimeUnit
    {
        Seconds = 0,
        Minutes = 1,
        Hours = 2,
        Days = 3,
    }

    /// <summary>Negative number formats.</summary>
    public enum EnumNegativeNumberFormats
    {
        AsMinus = 0,
        Sign = 1,
        nnfMinusBefore = AsMinus,
    }

    /// <summary>Digit grouping of a numeric device.</summary>
    public enum EnumGroupDigits
    {
        egdNone = 0,
        egdGroup = 1,
    }

    /// <summary>Orientation of a scale or bar.</summary>
    public enum EnumOrientation
    {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3,
    }

    /// <summary>Data entry number bases.</summary>
    public enum EnumDEDataType
    {
        Decimal = 0,
        Hex = 1,
        Octal = 2,
        Binary = 3,
    }

    /// <summary>Background modes.</summary>
    public enum EnumBackgroundMode
    {
        Transparent = 0,
        Opaque = 1,
    }

    /// <summary>Lines per table item.</summary>
    public enum EnumLinesPerItem
    {
        /// <summary>
        /// The value is one less than the line count, so Three is 2.
        /// </summary>
        One = 0,
        Two = 1,
        Three = 2,
    }

    /// <summary>Trend pen action when the chart is full.</summary>
    public enum EnumPenActionWhenFull
    {
        Scroll = 0,
        Stop = 1,
        Clear = 2,
    }

    /// <summary>Trend logging.</summary>
    public enum EnumLogConfig
    {
        None = 0,
        Log = 1,
    }

    /// <summary>Value a list selector writes.</summary>
    public enum EnumWriteValueType
    {
        Off = 0,
        On = 1,
    }

    /// <summary>Decimal point types.</summary>
    public enum EnumDecPtType
    {
        Fixed = 0,
        Implicit = 1,
    }

    /// <summary>Key device types.</summary>
    public enum EnumKeyType
    {
        Custom = 0,
        Enter = 1,
        Escape = 2,
        Up = 3,
        Down = 4,
        Left = 5,
        Right = 6,
        Home = 7,
        End = 8,
        PageUp = 9,
        PageDown = 10,
        Backspace = 11,
    }

    /// <summary>Leading fill of a numeric display.</summary>
    public enum EnumFillType
    {
        fillNone = 0,
        fillZerosNonSignificant = 1,
        fillSpaces = 2,
    }
}

namespace JALROTIX.PVcCommonLibrary.Designtime.Enumerations
{
    /// <summary>Edit state of an entry of a collection editor (states, needles, pens).</summary>
    public enum EditFlagEnum
    {
        /// <summary>
        /// default(EditFlagEnum) is None, so an entry never flagged reads as unchanged. NoChange
        /// and Unchanged are aliases of None.
        /// </summary>
        None = 0,
        Added = 1,
        Updated = 2,
        Deleted = 3,
        NoChange = None,
        Unchanged = None,
        /// <summary>
        /// Each edit state has two or three aliases, and any of them parses to the same value.
        /// </summary>
        Add = Added,
        Update = Updated,
        Edited = Updated,
        Delete = Deleted,
        New = Added,
    }
}
