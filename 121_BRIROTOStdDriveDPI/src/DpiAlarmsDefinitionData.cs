/*
 * Loads and saves a DPI drive's alarm definitions as XML: an alarm count, plus a map from each
 * alarm parameter number to its parameter type. LoadData resets both fields and walks the child
 * elements. It reads the count directly and hands the list element to ReadAlarmDataList, which
 * passes each AlarmItem to ReadAlarmData. SaveData writes the same layout, and it needs a non-null
 * AlarmDataList, so LoadData or an assignment must come first.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.StdDrive.DPI
{
    class DpiAlarmsDefinitionData : MelvizaModuleDataStore
    {
        const string XmlNumberOfAlarms = "NumberOfAlarms";
        const string XmlAlarmDataList = "AlarmDataList";
        const string XmlAlarmItem = "AlarmItem";
        const string XmlAlarmPar = "AlarmPar";
        const string XmlParType = "ParType";

        public ushort NumberOfAlarms;
        public Dictionary<ushort, DpiParameterType> AlarmDataList;
        
        override public void LoadData(XmlReaderEx reader)
        {
            // Resetting first means a document without either element loads as zero alarms and an
            // empty map, rather than keeping earlier values.
            this.NumberOfAlarms = 0;
            this.AlarmDataList = new Dictionary<ushort, DpiParameterType>();
            foreach (string name in reader.ChildNodes)
            {
                // Elements other than the two handled names fall through and are skipped. A parse
                // failure throws and leaves the fields partly loaded.
                switch (reader.Name)
                {
                    case XmlNumberOfAlarms:
                        string buf = reader.ReadElementContentAsString();
                        if (!Math2.TryParseHex(buf, out this.NumberOfAlarms))
                            throw new Exception("Unable to parse number of alarms in DB: " + buf);
                        break;
                    case XmlAlarmDataList:
                        ReadAlarmDataList(reader);
                        break;
                }
            }
        }

        private void ReadAlarmDataList(XmlReaderEx reader)
        {
            foreach (string name in reader.ChildNodes)
            {
                if (reader.Name == XmlAlarmItem)
                    ReadAlarmData(reader);
            }
        }

        private void ReadAlarmData(XmlReaderEx reader)
        {
            if (!reader.MoveToAttribute(XmlAlarmPar))
                throw new Exception("Alarm Parameter is not present in DB");
            ushort par;
            if (!Math2.TryParseHex(reader.Value, out par)) throw new Exception("Alarm Parameter in DB can't be parsed: " + reader.Value);

            if (!reader.MoveToAttribute(XmlParType))
                throw new Exception("Alarm Parameter type is not present in DB");
            uint parType;
            if (!Math2.TryParseHex(reader.Value, out parType)) throw new Exception("Alarm Parameter type in DB can't be parsed: " + reader.Value);

            // This assigns through the indexer, so a repeated parameter number keeps the type from
            // the last AlarmItem instead of throwing.
            this.AlarmDataList[par] = (DpiParameterType)parType;
        }

        override public void SaveData(XmlWriter writer)
        {
            // The count is written as stored; it is not derived from or checked against the map's
            // size.
            writer.WriteElementString(XmlNumberOfAlarms, Math2.ToHexString(NumberOfAlarms));

            // An empty map writes no list element, and LoadData reads that back as an empty map.
            if (this.AlarmDataList.Count > 0)
            {
                writer.WriteStartElement(XmlAlarmDataList);

                foreach (KeyValuePair<ushort, DpiParameterType> item in this.AlarmDataList)
                {
                    writer.WriteStartElement(XmlAlarmItem);
                    writer.WriteAttributeString(XmlAlarmPar, Math2.ToHexString(item.Key));
                    writer.WriteAttributeString(XmlParType, Math2.ToHexString((uint)item.Value));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }        
    }
}
