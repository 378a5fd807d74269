/*
 * Holds one timer's date and time as seven nullable Int32 fields: millisecond, second, minute,
 * hour, day, month and year. LoadData nulls all seven, then parses each attribute of the current
 * element that carries a known name, throwing if the text cannot be parsed. SaveAttrData writes
 * back only the fields that have values, under the same names. DpiTimeConfigData creates one
 * instance per TimerX element and calls these two methods to read and write it.
 */
using System;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using XmlWriter = System.Xml.XmlWriter;

namespace BRIROTO.StdDrive.DPI.Time
{
    /// <summary>
    /// Collection of DPI timer data.
    /// </summary>
    class DpiTimerConfigData
    {
        const string XmlMillisecond = "Millisecond";
        /// <summary>
        /// Every part is a nullable Int32, so each one parses and writes through the Int32 forms of
        /// Math2.TryParseHex and ToHexString.
        /// </summary>
        public Nullable<Int32> Millisecond;

        const string XmlSecond = "Second";
        public Nullable<Int32> Second;

        const string XmlMinute = "Minute";
        public Nullable<Int32> Minute;

        const string XmlHour = "Hour";
        public Nullable<Int32> Hour;

        const string XmlDay = "Day";
        public Nullable<Int32> Day;

        const string XmlMonth = "Month";
        public Nullable<Int32> Month;

        const string XmlYear = "Year";
        public Nullable<Int32> Year;

        /// <summary>
        /// The reader must be on a TimerX element; ReadTimerValues passes its reader as is, not a
        /// subtree.
        /// </summary>
        internal void LoadData(XmlReaderEx reader)
        {
            // not strictly necessary, but clarifies that the values not found in the configuration file will be 'null' - destroys the value in the cache
            Millisecond = null;
            Second = null;
            Minute = null;
            Hour = null;
            Day = null;
            Month = null;
            Year = null;

            bool handled;
            // Dispatch uses the reader's current Name, not the loop variable. Attributes with
            // other names change nothing, so any part not present in the element stays null.
            foreach (string attribute in reader.Attributes)
            {
                HandleAttrRead(reader, reader.Name, out handled);
            }
        }

        private void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
        {
            // handled starts true, and only the default case clears it.
            handled = true;
            switch (name)
            {
                case XmlMillisecond:
                    ReadMillisecond(reader);
                    break;
                case XmlSecond:
                    ReadSecond(reader);
                    break;
                case XmlMinute:
                    ReadMinute(reader);
                    break;
                case XmlHour:
                    ReadHour(reader);
                    break;
                case XmlDay:
                    ReadDay(reader);
                    break;
                case XmlMonth:
                    ReadMonth(reader);
                    break;
                case XmlYear:
                    ReadYear(reader);
                    break;
                default:
                    handled = false;
                    break;
            }
        }

        private void ReadMillisecond(XmlReaderEx reader)
        {
            int readValue;
            // reader.Value is the current attribute's text. A failed parse throws out of LoadData,
            // so parts read before it keep their values and later ones stay null.
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse millisecond from file: " + reader.Value);
            }
            // The field is assigned only after a successful parse.
            Millisecond = readValue;
        }

        private void ReadSecond(XmlReaderEx reader)
        {
            int readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse second from file: " + reader.Value);
            }
            Second = readValue;
        }

        private void ReadMinute(XmlReaderEx reader)
        {
            int readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse minute from file: " + reader.Value);
            }
            Minute = readValue;
        }

        private void ReadHour(XmlReaderEx reader)
        {
            int readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse hour from file: " + reader.Value);
            }
            Hour = readValue;
        }

        private void ReadDay(XmlReaderEx reader)
        {
            int readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse day from file: " + reader.Value);
            }
            Day = readValue;
        }

        private void ReadMonth(XmlReaderEx reader)
        {
            int readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse month from file: " + reader.Value);
            }
            Month = readValue;
        }

        private void ReadYear(XmlReaderEx reader)
        {
            int readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse year from file: " + reader.Value);
            }
            // For example, an element carrying only Year and Month attributes leaves Millisecond
            // through Day null.
            Year = readValue;
        }

        /// <summary>
        /// Parts are written from millisecond up to year; LoadData matches them by name, so the
        /// order has no effect on reading.
        /// </summary>
        internal void SaveAttrData(XmlWriter writer)
        {
            // A part without a value writes no attribute, so it comes back null after the next
            // load.
            if(Millisecond.HasValue)
                writer.WriteAttributeString(XmlMillisecond, Math2.ToHexString(Millisecond.Value));
            if (Second.HasValue)
                writer.WriteAttributeString(XmlSecond, Math2.ToHexString(Second.Value));
            if (Minute.HasValue)
                writer.WriteAttributeString(XmlMinute, Math2.ToHexString(Minute.Value));
            if (Hour.HasValue)
                writer.WriteAttributeString(XmlHour, Math2.ToHexString(Hour.Value));
            if (Day.HasValue)
                writer.WriteAttributeString(XmlDay, Math2.ToHexString(Day.Value));
            if (Month.HasValue)
                writer.WriteAttributeString(XmlMonth, Math2.ToHexString(Month.Value));
            if (Year.HasValue)
                writer.WriteAttributeString(XmlYear, Math2.ToHexString(Year.Value));
        }
    }
}
