/*
 * Wraps a LocalePreference as a bindable object for a property grid. The constructor copies each
 * field of a LocalePreference into private backing fields, and GetLocalePreference copies them
 * back out. In between, every public setter stores its value and raises PropertyChanged with its
 * own property name. The attributes decide how the grid shows things: LCID is hidden, NumSample is
 * read-only, and the other properties are grouped under the Time, Date and Number categories, with
 * display names taken from the PVcSettingsPkgStrRes resource class. A typical round trip is to
 * build it from a preference, let the grid edit it, then call GetLocalePreference to collect the
 * result.
 */
using System;
using System.ComponentModel;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.CommonLibrary.Runtime.LocaleManager;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcSettingsPackage.Languages.VM
{
    public class VMLocalePreference : INotifyPropertyChanged
    {
        #region constructors
        /// <summary>
        /// Leaves every field at its initializer: LCID is w2kEnglish_US, long date is YMD, short
        /// date is DMY, the thousands separator is a comma, grouping is by 3, negatives use
        /// left-inside parentheses and the sample is empty. Time format, time separator, date
        /// separator and decimal separator get the zero value of their enum types.
        /// </summary>
        public VMLocalePreference()
        {
        }

        /// <summary>
        /// Writes straight to the backing fields rather than through the properties, so no
        /// PropertyChanged is raised while the copy is made.
        /// </summary>
        public VMLocalePreference(LocalePreference pref)
        {
            this.m_LCID = pref.LCID;

            this.m_TimeFormat = pref.TimeFormat;
            this.m_TimeSeparator = pref.TimeSeparator;

            this.m_LongDateFormat = pref.LongDateFormat;
            this.m_ShortDateFormat = pref.ShortDateFormat;
            this.m_DateSeparator = pref.DateSeparator;

            this.m_NumDecimalSeparator = pref.NumDecimalSeparator;
            this.m_NumThousandSeparator = pref.NumThousandSeparator;
            this.m_NumNegativeOrder = pref.NumNegativeOrder;
            this.m_NumGrouping = pref.NumGrouping;
            this.m_NumSample = pref.NumSample;
            
        }
        #endregion

        #region methods
        /// <summary>
        /// Builds a new LocalePreference on every call from the current field values, so it
        /// reflects all edits made since construction. Changing the returned object does not change
        /// this view model.
        /// </summary>
        public LocalePreference GetLocalePreference()
        {
            LocalePreference pref = new LocalePreference();
                        
            pref.LCID = this.m_LCID;

            pref.TimeFormat = this.m_TimeFormat;
            pref.TimeSeparator = this.m_TimeSeparator;

            pref.LongDateFormat = this.m_LongDateFormat;
            pref.ShortDateFormat = this.m_ShortDateFormat;
            pref.DateSeparator = this.m_DateSeparator;

            pref.NumDecimalSeparator = this.m_NumDecimalSeparator;
            pref.NumThousandSeparator = this.m_NumThousandSeparator;
            pref.NumNegativeOrder = this.m_NumNegativeOrder;
            pref.NumGrouping = this.m_NumGrouping;
            pref.NumSample = this.m_NumSample;

            return pref;
        }

        /// <summary>
        /// Raises the event only when a handler is attached. The info string must exactly match the
        /// property's name, or bound views and the property grid will not refresh that property.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if(PropertyChanged!=null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region properties
        private EnumLanguage m_LCID = EnumLanguage.w2kEnglish_US;

        /// <summary>
        /// Browsable(false) keeps LCID out of the property grid, but code can still set it and it
        /// is still copied in both directions.
        /// </summary>
        [Browsable(false)]
        public EnumLanguage LCID
        {
            get { return m_LCID; }
            // Like every setter here, it does not compare the old and new values, so assigning the
            // same value again still raises PropertyChanged.
            set
            {
                m_LCID = value;
                NotifyPropertyChanged("LCID");
            }
        }

        private EnumTimeFormat m_TimeFormat;

        /// <summary>
        /// CategoryEx and DisplayNameEx look up their text by key in PVcSettingsPkgStrRes, and
        /// properties that share a category key appear together in the grid.
        /// </summary>
        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Time")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "Time")]
        public EnumTimeFormat TimeFormat
        {
            get { return m_TimeFormat; }
            set
            {
                m_TimeFormat = value;
                NotifyPropertyChanged("TimeFormat");
            }
        }

        private EnumTimeSeparator m_TimeSeparator;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Time")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "TimeSeparator")]
        public EnumTimeSeparator TimeSeparator
        {
            get { return m_TimeSeparator; }
            set
            {
                m_TimeSeparator = value;
                NotifyPropertyChanged("TimeSeparator");
            }
        }

        /// <summary>
        /// This default, and the other field initializers, apply only to the parameterless
        /// constructor, because the copying constructor overwrites them.
        /// </summary>
        private EnumLongDateFormat m_LongDateFormat = EnumLongDateFormat.w2kLongDateYMD;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Date")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "LongDate")]
        public EnumLongDateFormat LongDateFormat
        {
            get { return m_LongDateFormat; }
            set
            {
                m_LongDateFormat = value;
                NotifyPropertyChanged("LongDateFormat");
            }
        }

        private EnumShortDateFormat m_ShortDateFormat = EnumShortDateFormat.w2kShortDateDMY;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Date")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "ShortDate")]
        public EnumShortDateFormat ShortDateFormat
        {
            get { return m_ShortDateFormat; }
            set
            {
                m_ShortDateFormat = value;
                NotifyPropertyChanged("ShortDateFormat");
            }
        }

        private EnumDateSeparator m_DateSeparator;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Date")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "ShortDateSeparator")]
        public EnumDateSeparator DateSeparator
        {
            get { return m_DateSeparator; }
            set
            {
                m_DateSeparator = value;
                NotifyPropertyChanged("DateSeparator");
            }
        }

        private EnumDecimalSeparator m_NumDecimalSeparator;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Number")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "DecimalSeparator")]
        public EnumDecimalSeparator NumDecimalSeparator
        {
            get { return m_NumDecimalSeparator; }
            set
            {
                m_NumDecimalSeparator = value;
                NotifyPropertyChanged("NumDecimalSeparator");
            }
        }

        private EnumThousandsSeparator m_NumThousandSeparator = EnumThousandsSeparator.w2kThousandsComma;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Number")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "ThousandsSeparator")]
        public EnumThousandsSeparator NumThousandSeparator
        {
            get { return m_NumThousandSeparator; }
            set
            {
                m_NumThousandSeparator = value;
                NotifyPropertyChanged("NumThousandSeparator");
            }
        }

        private EnumNegOrder m_NumNegativeOrder = EnumNegOrder.w2kNegParenthLeftInside;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Number")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "Negative")]
        public EnumNegOrder NumNegativeOrder
        {
            get { return m_NumNegativeOrder; }
            set
            {
                m_NumNegativeOrder = value;
                NotifyPropertyChanged("NumNegativeOrder");
            }
        }

        private EnumThousandsGrouping m_NumGrouping = EnumThousandsGrouping.w2kGroupBy3;

        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Number")]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "ThousandsGrouping")]
        public EnumThousandsGrouping NumGrouping
        {
            get { return m_NumGrouping; }
            set
            {
                m_NumGrouping = value;
                NotifyPropertyChanged("NumGrouping");
            }
        }

        /// <summary>
        /// Starts as an empty string, not null, so bindings read an empty sample until a value is
        /// set.
        /// </summary>
        private string m_NumSample = string.Empty;

        /// <summary>
        /// ReadOnly(true) lets the grid show the value without editing it, while code can still
        /// assign it through the setter, which raises the notification.
        /// </summary>
        [ReadOnly(true)]
        [DisplayNameEx(typeof(PVcSettingsPkgStrRes), "Sample")]
        [CategoryEx(typeof(PVcSettingsPkgStrRes), "Number")]
        public string NumSample
        {
            get { return m_NumSample; }
            set
            {
                m_NumSample = value;
                NotifyPropertyChanged("NumSample");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Handlers attached here receive every notification from NotifyPropertyChanged, with this
        /// object as the sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
}
}
