/*
 * Holds a time zone's standard and daylight settings: for each side, an Int16 bias and byte fields
 * for month, day of week, week, hour, minute and second, all nullable. LoadData first nulls all
 * fourteen fields. It then dispatches each attribute of the current element by name to a parser
 * that either stores the parsed value or throws. SaveAttrData writes back only the fields that
 * have values, under the same attribute names, so a field that was absent on load is also absent
 * on save.
 */
using System;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using XmlReader=System.Xml.XmlReader;
using XmlWriter=System.Xml.XmlWriter;

namespace BRIROTO.StdDrive.DPI.Time
{
    class DpiTimeZoneConfigData
    {
        #region XML
        private const string XmlStandardBias = "StandardBias";
        /// <summary>
        /// The bias is Int16, unlike the byte fields, so the Int16 form of Math2.TryParseHex is
        /// chosen by its out variable's type.
        /// </summary>
        public Nullable<Int16> StandardBias;

        private const string XmlStandardMonth = "StandardMonth";
        public Nullable<Byte> StandardMonth;

        private const string XmlStandardDayOfWeek = "StandardDayOfWeek";
        public Nullable<Byte> StandardDayOfWeek;

        private const string XmlStandardWeek = "StandardWeek";
        public Nullable<Byte> StandardWeek;

        private const string XmlStandardHour = "StandardHour";
        public Nullable<Byte> StandardHour;

        private const string XmlStandardMinute = "StandardMinute";
        public Nullable<Byte> StandardMinute;

        private const string XmlStandardSecond = "StandardSecond";
        public Nullable<Byte> StandardSecond;

        private const string XmlDaylightBias = "DaylightBias";
        public Nullable<Int16> DaylightBias;

        private const string XmlDaylightMonth = "DaylightMonth";
        public Nullable<Byte> DaylightMonth;

        private const string XmlDaylightDayOfWeek = "DaylightDayOfWeek";
        public Nullable<Byte> DaylightDayOfWeek;

        private const string XmlDaylightWeek = "DaylightWeek";
        public Nullable<Byte> DaylightWeek;

        private const string XmlDaylightHour = "DaylightHour";
        public Nullable<Byte> DaylightHour;

        private const string XmlDaylightMinute = "DaylightMinute";
        public Nullable<Byte> DaylightMinute;

        private const string XmlDaylightSecond = "DaylightSecond";
        public Nullable<Byte> DaylightSecond;

        #endregion

        /// <summary>
        /// The reader must be on the element whose attributes carry the fields; DpiTimeConfigData
        /// passes a reader made from that element's subtree.
        /// </summary>
        internal void LoadData(XmlReaderEx reader, Version version)
        {
            // not strictly necessary, but clarifies that the values not found in the configuration file will be 'null' - destroys the value in the cache
            StandardBias = null;
            StandardMonth = null;
            StandardDayOfWeek = null;
            StandardWeek = null;
            StandardHour = null;
            StandardMinute = null;
            StandardSecond = null;
            DaylightBias = null;
            DaylightMonth = null;
            DaylightDayOfWeek = null;
            DaylightWeek = null;
            DaylightHour = null;
            DaylightMinute = null;
            DaylightSecond = null;

            bool handled;
            // The dispatch uses the reader's current Name rather than the loop variable. An
            // attribute whose name matches no constant changes no field, so every field not named
            // in the element stays null.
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
                // For example, an attribute named StandardMonth reaches ReadStandardMonth, which
                // stores its parsed byte.
                case XmlStandardBias:
                    ReadStandardBias(reader);
                    break;
                case XmlStandardMonth:
                    ReadStandardMonth(reader);
                    break;
                case XmlStandardDayOfWeek:
                    ReadStandardDayOfWeek(reader);
                    break;
                case XmlStandardWeek:
                    ReadStandardWeek(reader);
                    break;
                case XmlStandardHour:
                    ReadStandardHour(reader);
                    break;
                case XmlStandardMinute:
                    ReadStandardMinute(reader);
                    break;
                case XmlStandardSecond:
                    ReadStandardSecond(reader);
                    break;
                case XmlDaylightBias:
                    ReadDaylightBias(reader);
                    break;
                case XmlDaylightMonth:
                    ReadDaylightMonth(reader);
                    break;
                case XmlDaylightDayOfWeek:
                    ReadDaylightDayOfWeek(reader);
                    break;
                case XmlDaylightWeek:
                    ReadDaylightWeek(reader);
                    break;
                case XmlDaylightHour:
                    ReadDaylightHour(reader);
                    break;
                case XmlDaylightMinute:
                    ReadDaylightMinute(reader);
                    break;
                case XmlDaylightSecond:
                    ReadDaylightSecond(reader);
                    break;
                default:
                    handled = false;
                    break;
            }
        }

        private void ReadStandardBias(XmlReaderEx reader)
        {
            Int16 readValue;
            // reader.Value is the current attribute's text. A failed parse throws and ends
            // LoadData, so fields parsed before it keep their values and the remaining ones stay
            // null.
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard bias from file: " + reader.Value);
            }
            // The field is assigned only after a successful parse, so a throw never leaves a
            // half-set value.
            StandardBias = readValue;
        }

        private void ReadStandardMonth(XmlReaderEx reader)
        {
            Byte readValue;
            // This follows the same pattern as ReadStandardBias, but the out variable is a Byte,
            // which selects the byte parser.
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard month from file: " + reader.Value);
            }
            StandardMonth = readValue;
        }

        private void ReadStandardDayOfWeek(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard day of week from file: " + reader.Value);
            }
            StandardDayOfWeek = readValue;
        }

        private void ReadStandardWeek(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard week from file: " + reader.Value);
            }
            StandardWeek = readValue;
        }

        private void ReadStandardHour(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard hour from file: " + reader.Value);
            }
            StandardHour = readValue;
        }

        private void ReadStandardMinute(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard minute from file: " + reader.Value);
            }
            StandardMinute = readValue;
        }

        private void ReadStandardSecond(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse standard second from file: " + reader.Value);
            }
            StandardSecond = readValue;
        }

        private void ReadDaylightBias(XmlReaderEx reader)
        {
            Int16 readValue;
            // Signed 16-bit, like StandardBias; the other daylight fields are bytes.
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight bias from file: " + reader.Value);
            }
            DaylightBias = readValue;
        }

        private void ReadDaylightMonth(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight month from file: " + reader.Value);
            }
            DaylightMonth = readValue;
        }

        private void ReadDaylightDayOfWeek(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight day of week from file: " + reader.Value);
            }
            DaylightDayOfWeek = readValue;
        }

        private void ReadDaylightWeek(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight week from file: " + reader.Value);
            }
            DaylightWeek = readValue;
        }

        private void ReadDaylightHour(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight hour from file: " + reader.Value);
            }
            DaylightHour = readValue;
        }

        private void ReadDaylightMinute(XmlReaderEx reader)
        {
            Byte readValue;
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight minute from file: " + reader.Value);
            }
            DaylightMinute = readValue;
        }

        private void ReadDaylightSecond(XmlReaderEx reader)
        {
            Byte readValue;
            // The last of the fourteen parsers; like the rest, it throws with the offending text
            // rather than leaving the field null.
            if (!Math2.TryParseHex(reader.Value, out readValue))
            {
                throw new Exception("Unable to parse daylight second from file: " + reader.Value);
            }
            DaylightSecond = readValue;
        }

        /// <summary>
        /// Attributes are written standard first, then daylight. LoadData matches them by name, so
        /// it does not depend on this order.
        /// </summary>
        internal void SaveAttrData(XmlWriter writer)
        {
            // A null field writes no attribute, and LoadData then leaves it null, so absence
            // carries through a save and a later load.
            if ((StandardBias != null))
                writer.WriteAttributeString(XmlStandardBias, Math2.ToHexString(StandardBias.Value));
            if (StandardMonth != null)
                writer.WriteAttributeString(XmlStandardMonth, Math2.ToHexString(StandardMonth.Value));
            if (StandardDayOfWeek != null)
                writer.WriteAttributeString(XmlStandardDayOfWeek, Math2.ToHexString(StandardDayOfWeek.Value));
            if (StandardWeek != null)
                writer.WriteAttributeString(XmlStandardWeek, Math2.ToHexString(StandardWeek.Value));
            if (StandardHour != null)
                writer.WriteAttributeString(XmlStandardHour, Math2.ToHexString(StandardHour.Value));
            if (StandardMinute != null)
                writer.WriteAttributeString(XmlStandardMinute, Math2.ToHexString(StandardMinute.Value));
            if (StandardSecond != null)
                writer.WriteAttributeString(XmlStandardSecond, Math2.ToHexString(StandardSecond.Value));
            // The bias is written through the same Math2.ToHexString call as the byte fields;
            // ReadDaylightBias parses it back as Int16.
            if (DaylightBias != null)
                writer.WriteAttributeString(XmlDaylightBias, Math2.ToHexString(DaylightBias.Value));
            if (DaylightMonth != null)
                writer.WriteAttributeString(XmlDaylightMonth, Math2.ToHexString(DaylightMonth.Value));
            if (DaylightDayOfWeek != null)
                writer.WriteAttributeString(XmlDaylightDayOfWeek, Math2.ToHexString(DaylightDayOfWeek.Value));
            if (DaylightWeek != null)
                writer.WriteAttributeString(XmlDaylightWeek, Math2.ToHexString(DaylightWeek.Value));
            if (DaylightHour != null)
                writer.WriteAttributeString(XmlDaylightHour, Math2.ToHexString(DaylightHour.Value));
            if (DaylightMinute != null)
                writer.WriteAttributeString(XmlDaylightMinute, Math2.ToHexString(DaylightMinute.Value));
            // This must be called while the writer is inside the element's start tag, before any
            // content, because attributes can only be written there.
            if (DaylightSecond != null)
                writer.WriteAttributeString(XmlDaylightSecond, Math2.ToHexString(DaylightSecond.Value));
        }
    }
}
