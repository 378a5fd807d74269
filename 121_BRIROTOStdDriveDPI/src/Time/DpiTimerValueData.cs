/*
 * Stores a timer reading as separate fields from millisecond to year and checks them against
 * calendar ranges. It converts them to a DateTime or to a TimeSpan and formats either form
 * according to a timer type. Equality and hashing use the seven fields only, not the timer type.
 */
using System;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Time
{
    public class DpiTimerValueData
    {
        /// <summary>
        /// Day is 0 in both defaults, so ContainsValidData rejects them and GetAsDateTime returns
        /// the default DateTime for them.
        /// </summary>
        internal static DpiTimerValueData DefaultSystemTimerValue = new DpiTimerValueData(DpiTimerType.SystemTime, 0, 0, 0, 0, 0, 1, 1970);
        internal static DpiTimerValueData DefaultRTCTimerValue = new DpiTimerValueData(DpiTimerType.RealTimeClock, 0, 0, 0, 0, 0, 1, 1970);

        private DpiTimerType m_timerType;

        public DpiTimerValueData(DpiTimerType type, int millisecond, int second, int minute, int hour, int day, int month, int year)
        {
            m_timerType = type;
            Millisecond = millisecond;
            Second = second;
            Minute = minute;
            Hour = hour;
            Day = day;
            Month = month;
            Year = year;
        }

        public int Millisecond { get; internal set; }
        public int Second { get; internal set; }
        public int Minute { get; internal set; }
        public int Hour { get; internal set; }
        public int Day { get; internal set; }
        public int Month { get; internal set; }
        public int Year { get; internal set; }

        static public bool ContainsValidData(DpiTimerValueData data)
        {
            // Year and Month are tested before DaysInMonth is called, and || stops at the first
            // failure, so DaysInMonth never gets values it would reject with an exception.
            // Millisecond is not tested here.
            if (data.Year < 1 || data.Year > 9999 ||
                data.Month < 1 || data.Month > 12 ||
                data.Day < 1 || data.Day > DateTime.DaysInMonth(data.Year, data.Month) ||
                data.Hour < 0 || data.Hour > 23 ||
                data.Minute < 0 || data.Minute > 59 ||
                data.Second < 0 || data.Second > 59)
                return false;
            return true;
        }
        public DateTime GetAsDateTime()
        {
            if (!DpiTimerValueData.ContainsValidData(this)) return new DateTime();
            if (this.Hour > 24 || this.Minute > 60 || this.Second > 60)
                return new DateTime() + this.GetAsTimeSpan();

            // Millisecond must still be 0 to 999 here, or the DateTime constructor throws.
            return new DateTime(this.Year, this.Month, this.Day, this.Hour, this.Minute, this.Second, this.Millisecond);
        }
        public TimeSpan GetAsTimeSpan()
        {
            // Date fields are ignored and larger values carry over: Hour 25 and Minute 0 give one
            // day and one hour, shown as 1.01:00:00.
            return new TimeSpan(0, Hour, Minute, Second, Millisecond);
        }

        public static string GetFormattedString(DpiTimerType type, DateTime time)
        {
            switch (type)
            {
                case DpiTimerType.ElapsedTime:
                    // The quoted separators stay fixed whatever the current culture. Elapsed time
                    // shows only the 24-hour time part with milliseconds, such as 01:02:03.004.
                    return (string.Format("{0:HH':'mm':'ss'.'fff}", time));
                case DpiTimerType.RealTimeClock:
                case DpiTimerType.SystemTime:
                    return (string.Format("{0:yyyy'-'MM'-'dd HH':'mm':'ss'.'fff}", time));
                default:
                    return string.Empty;
            }
        }

        static public string GetFormattedString(DpiTimerType type, DpiTimerValueData data)
        {
            switch (type)
            {
                case DpiTimerType.ElapsedTime:
                    // Elapsed time uses TimeSpan's standard text here, so Hour 1, Minute 2, Second
                    // 3 and Millisecond 4 print 01:02:03.0040000. Clock types print the default
                    // DateTime when the fields are invalid.
                    return string.Format("{0}", data.GetAsTimeSpan());
                case DpiTimerType.RealTimeClock:
                case DpiTimerType.SystemTime:
                    return string.Format("{0:yyyy'-'MM'-'dd HH':'mm':'ss'.'fff}", data.GetAsDateTime());
                default:
                    return string.Empty;
            }
            
        }

        public override bool Equals(object obj)
        {
            DpiTimerValueData other = obj as DpiTimerValueData;
            if (object.ReferenceEquals(other, null))
                return false;

            // The timer type is not compared, so the two defaults above are equal. GetHashCode
            // hashes the same seven fields to stay consistent with this.
            if (this.Millisecond == other.Millisecond &&
                this.Second == other.Second &&
                this.Minute == other.Minute &&
                this.Hour == other.Hour &&
                this.Day == other.Day &&
                this.Month == other.Month &&
                this.Year == other.Year)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new int[] { Millisecond, Second, Minute, Hour, Day, Month, Year });
        }
    }
}
