/*
 * Saves and loads offline time configuration as XML. The active time zone ID is written as a text
 * element and the custom time zone as attributes of one element. Each timer is written as
 * attributes of its own TimerX element under TimerValues. LoadData resets all three fields and
 * then fills them from whichever known child elements appear, while SaveData writes the three
 * sections in a fixed order. Parsing and writing of the zone and timer fields are left to
 * DpiTimeZoneConfigData and DpiTimerConfigData.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using XmlReader=System.Xml.XmlReader;
using XmlWriter=System.Xml.XmlWriter;

namespace BRIROTO.StdDrive.DPI.Time
{
    /// <summary>
    /// Responsible for saving/loading config offline.
    /// </summary>
    internal class DpiTimeConfigData : MelvizaModuleDataStore
    {
        #region XML constants
        private const string XmlActiveTimeZoneID = "ActiveTimeZoneID";
        private const string XmlCustomTimeZoneData = "CustomTimeZoneData";
        private const string XmlTimerValues = "TimerValues";

        private const string XmlTimerX = "TimerX";
        #endregion

        /// <summary>
        /// Data read for custom time zone.
        /// </summary>
        public DpiTimeZoneConfigData CustomTimeZoneData;

        /// <summary>
        /// The active time zone ID
        /// </summary>
        public Nullable<UInt16> ActiveTimeZoneID;

        /// <summary>
        /// The values read from/written to the timer object.
        /// </summary>
        public List<DpiTimerConfigData> TimerValues;

        /// <summary>
        /// reads time
        /// </summary>
        /// <param name="reader"></param>
        public override void LoadData(XmlReaderEx reader)
        {
            // This defaults to zero rather than null, so SaveData, which reads
            // ActiveTimeZoneID.Value, still writes a value when the file has no ActiveTimeZoneID
            // element.
            ActiveTimeZoneID = 0;

            // A fresh zone object and an empty list are made on each load, so nothing from an
            // earlier load survives, and SaveData can call into both even when their elements are
            // absent.
            CustomTimeZoneData = new DpiTimeZoneConfigData();

            TimerValues = new List<DpiTimerConfigData>();

            foreach (string node in reader.ChildNodes)
            {
                // The switch reads the reader's current Name, not the loop variable; child names
                // other than the three constants are skipped.
                switch (reader.Name)
                {
                    case XmlActiveTimeZoneID:
                        ReadActiveTimeZoneID(reader);
                        break;
                    case XmlCustomTimeZoneData:
                        ReadCustomTimeZoneData(reader);
                        break;
                    case XmlTimerValues:
                        ReadTimerValues(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Read timer values
        /// </summary>
        /// <param name="reader"></param>
        private void ReadTimerValues(XmlReaderEx reader)
        {
            foreach (string node in reader.ChildNodes)
            {
                // Only TimerX children become timers, appended in file order.
                if (reader.Name == XmlTimerX)
                {
                    DpiTimerConfigData timerConfigData = new DpiTimerConfigData();
                    timerConfigData.LoadData(reader);
                    TimerValues.Add(timerConfigData);
                }
            }
        }

        /// <summary>
        /// Read active time zone ID
        /// </summary>
        /// <param name="reader"></param>
        private void ReadActiveTimeZoneID(XmlReaderEx reader)
        {
            string valueStr = reader.ReadElementContentAsString();
            UInt16 readValue;
            // Text that Math2.TryParseHex rejects stops the whole load with an exception that
            // quotes it.
            if (!Math2.TryParseHex(valueStr, out readValue))
            {
                throw new Exception("Unable to parse active time zone ID from file: " + valueStr);
            }
            ActiveTimeZoneID = readValue;
        }

        /// <summary>
        /// Read custom time zone data
        /// </summary>
        /// <param name="reader"></param>
        private void ReadCustomTimeZoneData(XmlReaderEx reader)
        {
            // Puts the reader on the CustomTimeZoneData element before its subtree is taken, since
            // the zone's fields are that element's attributes, as SaveData writes them.
            reader.MoveToElement();
            XmlReaderEx timeZoneReader = new XmlReaderEx(reader.ReadSubtree());
            DpiTimeZoneConfigData customTimeZoneData = new DpiTimeZoneConfigData();
            customTimeZoneData.LoadData(timeZoneReader, this.SavedVersion);
            CustomTimeZoneData = customTimeZoneData;
        }

        public override void SaveData(XmlWriter writer)
        {
            // ActiveTimeZoneID must have a value here; .Value on an empty Nullable throws
            // InvalidOperationException.
            writer.WriteElementString(XmlActiveTimeZoneID, Math2.ToHexString(ActiveTimeZoneID.Value));

            writer.WriteStartElement(XmlCustomTimeZoneData);
            CustomTimeZoneData.SaveAttrData(writer);
            writer.WriteEndElement();

            writer.WriteStartElement(XmlTimerValues);
            // One TimerX element is written per list entry, in list order, which is the order
            // ReadTimerValues rebuilds on load.
            foreach (DpiTimerConfigData configData in TimerValues)
            {
                writer.WriteStartElement(XmlTimerX);
                configData.SaveAttrData(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
