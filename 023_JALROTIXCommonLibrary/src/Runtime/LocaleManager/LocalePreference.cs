/*
 * Holds locale choices as get/set pairs over private fields: the language, time and date formats
 * and separators, number formatting, and a free sample string. Nothing here checks the fields
 * against each other or derives one from another.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.CommonLibrary.Runtime.LocaleManager
{
    public class LocalePreference
    {
        /// <summary>
        /// The explicit defaults are ENGLISH_UNITED_STATES, LDF_LANGUAGEDEFAULT, SDF_MDYYYY,
        /// THOUSANDS_SEPARATOR_COMMA, NEG_FRONT_NOSPACE and TG_3.
        /// </summary>
        private EnumLanguage m_LCID = EnumLanguage.ENGLISH_UNITED_STATES;
        /// <summary>
        /// TimeFormat, TimeSeparator, DateSeparator and NumDecimalSeparator have no initializer, so
        /// each starts at its enum's zero value rather than at a member chosen here.
        /// </summary>
        private EnumTimeFormat m_TimeFormat;
        private EnumTimeSeparator m_TimeSeparator;
        private EnumLongDateFormat m_LongDateFormat = EnumLongDateFormat.LDF_LANGUAGEDEFAULT;
        private EnumShortDateFormat m_ShortDateFormat = EnumShortDateFormat.SDF_MDYYYY;
        private EnumDateSeparator m_DateSeparator;
        private EnumDecimalSeparator m_NumDecimalSeparator;
        /// <summary>
        /// The thousands and decimal separators are set separately, and nothing stops both from
        /// holding the same character.
        /// </summary>
        private EnumThousandsSeparator m_NumThousandSeparator = EnumThousandsSeparator.THOUSANDS_SEPARATOR_COMMA;
        private EnumNegOrder m_NumNegativeOrder = EnumNegOrder.NEG_FRONT_NOSPACE;
        private EnumThousandsGrouping m_NumGrouping = EnumThousandsGrouping.TG_3;
        /// <summary>
        /// NumSample is stored exactly as given. It is not rebuilt when the separator,
        /// negative-order or grouping values change, so it can disagree with them.
        /// </summary>
        private string m_NumSample = string.Empty;
        
        /// <summary>
        /// Every attribute name here matches its property name, so renaming a property does not
        /// rename the attribute string.
        /// </summary>
        [RuntimeProperty(Name = "LCID")]
        public EnumLanguage LCID {  set { m_LCID = value; } get {  return m_LCID; } }

        [RuntimeProperty(Name = "TimeFormat")]
        public EnumTimeFormat TimeFormat { set { m_TimeFormat = value; } get { return m_TimeFormat; } }

        [RuntimeProperty(Name = "TimeSeparator")]   
        public EnumTimeSeparator TimeSeparator { set { m_TimeSeparator = value; } get { return m_TimeSeparator; } }

        [RuntimeProperty(Name = "LongDateFormat")]   
        public EnumLongDateFormat LongDateFormat { set { m_LongDateFormat = value; } get { return m_LongDateFormat; } }

        [RuntimeProperty(Name = "ShortDateFormat")]   
        public EnumShortDateFormat ShortDateFormat { set { m_ShortDateFormat = value; } get { return m_ShortDateFormat; } }

        [RuntimeProperty(Name = "DateSeparator")]   
        public EnumDateSeparator DateSeparator { set { m_DateSeparator = value; } get { return m_DateSeparator; } }

        [RuntimeProperty(Name = "NumDecimalSeparator")]   
        public EnumDecimalSeparator NumDecimalSeparator { set { m_NumDecimalSeparator = value; } get { return m_NumDecimalSeparator; } }

        [RuntimeProperty(Name = "NumThousandSeparator")]   
        public EnumThousandsSeparator NumThousandSeparator { set { m_NumThousandSeparator = value; } get { return m_NumThousandSeparator; } }

        [RuntimeProperty(Name = "NumNegativeOrder")]   
        public EnumNegOrder NumNegativeOrder { set { m_NumNegativeOrder = value; } get { return m_NumNegativeOrder; } }

        [RuntimeProperty(Name = "NumGrouping")]   
        public EnumThousandsGrouping NumGrouping { set { m_NumGrouping = value; } get { return m_NumGrouping; } }

        [RuntimeProperty(Name = "NumSample")]   
        public string NumSample { set { m_NumSample = value; } get { return m_NumSample; } }
    }
}
