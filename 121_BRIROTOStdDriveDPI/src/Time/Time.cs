/*
 * Holds time zone rules as a standard half and a daylight half, each a bias, month, week, day of
 * week and time of day, and names a time zone by ID. DpiTimeZoneData cannot change after
 * construction, compares by value over all fourteen fields and hashes the same fields;
 * ContainsValidData only checks ranges. DpiTimeZone keeps a display name that language data can
 * read out or replace.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Time
{
    public class DpiTimeZoneData
    {
        #region Contains Valid Data

        public static bool ContainsValidData(DpiTimeZoneData data)
        {
            // Both halves must have month 1 to 12, week 1 to 5, hour 0 to 23, minute and second 0
            // to 59 and day of week 0 to 6; the biases are not checked. The fields are bytes, so
            // only the upper limits and the lower limit of 1 can fail, and a month of 13 returns
            // false. A null argument throws NullReferenceException.
            if (data.StandardMonth < 1 || data.StandardMonth > 12
                || data.StandardWeek < 1 || data.StandardWeek > 5
                || data.StandardHour < 0 || data.StandardHour > 23
                || data.StandardMinute < 0 || data.StandardMinute > 59
                || data.StandardSecond < 0 || data.StandardSecond > 59
                || data.StandardDayOfWeek < 0 || data.StandardDayOfWeek > 6

                || data.DaylightMonth < 1 || data.DaylightMonth > 12
                || data.DaylightWeek < 1 || data.DaylightWeek > 5
                || data.DaylightHour < 0 || data.DaylightHour > 23
                || data.DaylightMinute < 0 || data.DaylightMinute > 59
                || data.DaylightSecond < 0 || data.DaylightSecond > 59
                || data.DaylightDayOfWeek < 0 || data.DaylightDayOfWeek > 6)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Values are stored as given with no range check. Note the argument order within each
        /// half: month, then day of week, then week.
        /// </summary>
        public DpiTimeZoneData(
            Int16 standardBias, byte standardMonth, byte standardDayOfWeek, byte standardWeek, byte standardHour, byte standardMinute, byte standardSecond,
            Int16 daylightBias, byte daylightMonth, byte daylightDayOfWeek, byte daylightWeek, byte daylightHour, byte daylightMinute, byte daylightSecond)
        {
            this.StandardBias = standardBias;
            this.StandardMonth = standardMonth;
            this.StandardDayOfWeek = standardDayOfWeek;
            this.StandardWeek = standardWeek;
            this.StandardHour = standardHour;
            this.StandardMinute = standardMinute;
            this.StandardSecond = standardSecond;
            this.DaylightBias = daylightBias;
            this.DaylightMonth = daylightMonth;
            this.DaylightDayOfWeek = daylightDayOfWeek;
            this.DaylightWeek = daylightWeek;
            this.DaylightHour = daylightHour;
            this.DaylightMinute = daylightMinute;
            this.DaylightSecond = daylightSecond;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setters are private and only the constructor assigns them, so an instance keeps its
        /// values once built.
        /// </summary>
        public Int16 StandardBias { get; private set; }
        public byte StandardMonth { get; private set; }
        public byte StandardDayOfWeek { get; private set; }
        public byte StandardWeek { get; private set; }
        public byte StandardHour { get; private set; }
        public byte StandardMinute { get; private set; }
        public byte StandardSecond { get; private set; }
        public Int16 DaylightBias { get; private set; }
        public byte DaylightMonth { get; private set; }
        public byte DaylightDayOfWeek { get; private set; }
        public byte DaylightWeek { get; private set; }
        public byte DaylightHour { get; private set; }
        public byte DaylightMinute { get; private set; }
        public byte DaylightSecond { get; private set; }

        /// <summary>
        /// Both halves have bias 0, month 1, day of week 1, week 0 and time 00:00:00; with week 0
        /// below the allowed 1, ContainsValidData returns false for this value.
        /// </summary>
        public static DpiTimeZoneData DefaultTimeZoneData = new DpiTimeZoneData(0, 1,1,0,0,0,0,  0,1,1,0,0,0,0 );

        #endregion
        /// <summary>
        /// Compares the fourteen fields one at a time and returns false at the first difference;
        /// null, or an object that is not a DpiTimeZoneData, fails the as cast and gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            DpiTimeZoneData that = obj as DpiTimeZoneData;

            // ReferenceEquals tests for null without going through any == operator.
            if (ReferenceEquals(that, null))
                return false;

            if (this.StandardBias != that.StandardBias)
                return false;
            if (this.StandardDayOfWeek != that.StandardDayOfWeek)
                return false;
            if (this.StandardHour != that.StandardHour)
                return false;
            if (this.StandardMinute != that.StandardMinute)
                return false;
            if (this.StandardMonth != that.StandardMonth)
                return false;
            if (this.StandardSecond != that.StandardSecond)
                return false;
            if (this.StandardWeek != that.StandardWeek)
                return false;

            if (this.DaylightBias != that.DaylightBias)
                return false;
            if (this.DaylightDayOfWeek != that.DaylightDayOfWeek)
                return false;
            if (this.DaylightHour != that.DaylightHour)
                return false;
            if (this.DaylightMinute != that.DaylightMinute)
                return false;
            if (this.DaylightMonth != that.DaylightMonth)
                return false;
            if (this.DaylightSecond != that.DaylightSecond)
                return false;
            if (this.DaylightWeek != that.DaylightWeek)
                return false;

            return true;
        }
        /// <summary>
        /// Hashes the same fourteen fields that Equals compares, so equal instances give equal hash
        /// codes; keep both lists in step when a field is added.
        /// </summary>
        public override int GetHashCode()
        {
            return ElnoVan.IntHashAlgorithm.GetHashCode(
                this.StandardBias,
                this.StandardDayOfWeek,
                this.StandardHour,
                this.StandardMinute,
                this.StandardMonth,
                this.StandardSecond,
                this.StandardWeek,
                this.DaylightBias,
                this.DaylightDayOfWeek,
                this.DaylightHour,
                this.DaylightMinute,
                this.DaylightMonth,
                this.DaylightSecond,
                this.DaylightWeek
                );
        }
    }

    /// <summary>
    /// Pairs a numeric ID, fixed at construction, with a display name that only LoadLanguageData
    /// can change afterwards.
    /// </summary>
    public class DpiTimeZone : IDpiTimeZone
    {
        #region Constructor

        public DpiTimeZone(ushort id, string displayName)
        {
            this.ID = id;
            this.DisplayName = displayName;
        }

        #endregion

        #region Properties

        public ushort ID { get; private set; }

        #endregion

        #region DisplayName property

        /// <summary>
        /// Only LoadLanguageData takes this lock, around the name write.
        /// </summary>
        private object Lock_Object_1 = new Object();

        public string DisplayName { get; private set; }

        #endregion

        #region Save and Load Language Data 

        /// <summary>
        /// Writes the current name into the caller's langData; being passed by ref, the change
        /// reaches the caller's variable whether the type is a class or a struct.
        /// </summary>
        internal void SaveLanguageData(ref DpiTimeZoneLanguageData langData)
        {
            langData.DisplayName = this.DisplayName;
        }

        /// <summary>
        /// Replaces the name with the one in langData as given, null included.
        /// </summary>
        internal void LoadLanguageData(DpiTimeZoneLanguageData langData)
        {
            lock (Lock_Object_1)
            {
                this.DisplayName = langData.DisplayName;
            }
        }

        #endregion
    }
}
