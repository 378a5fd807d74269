/*
 * Reads and writes a drive module's timer and time zone definitions from and to an XML store.
 * LoadData replaces both lists and then walks the child elements. It hands the TimeZones, Timers
 * and ActiveTimeZoneListIndex elements to helpers that parse hex attributes into ushort values,
 * and it skips element names it does not know. SaveData writes the Timers and TimeZones sections
 * only when they have entries, but it always writes the active index element. A missing or
 * unparsable attribute throws, which stops the load.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Time
{
    internal class DpiTimeDefinitionData : MelvizaModuleDataStore
    {
        public List<DpiTimeZoneDefinitionData> TimeZones;
        public List<DpiTimerDefinitionData> Timers;
        /// <summary>
        /// LoadData does not reset this field, so it keeps its earlier value when the
        /// ActiveTimeZoneListIndex element is absent from the file.
        /// </summary>
        public UInt16 DefaultActiveTimeZoneListIndex;

        private const string XmlTimeZones = "TimeZones";
        private const string XmlZone = "Zone";
        private const string XmlID = "ID";
        private const string XmlTimers = "Timers";
        private const string XmlTimer = "Timer";
        private const string XmlType = "Type";
        /// <summary>
        /// The element holding the default index carries its value in an ID attribute, the same
        /// attribute name that time zones use.
        /// </summary>
        private const string XmlDfltActiveTimeZoneListIndex = "ActiveTimeZoneListIndex";

        public override void LoadData(XmlReaderEx reader)
        {
            // Both lists are recreated on every load, so reloading does not append to earlier
            // entries. Any list references obtained before the reload stop tracking this object.
            Timers = new List<DpiTimerDefinitionData>();
            TimeZones = new List<DpiTimeZoneDefinitionData>();

            // Dispatch goes by the reader's current element name. Children arrive in any order,
            // and each is handled by name.
            foreach (string readElement in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                case XmlTimeZones:
                    LoadTimeZones(reader);
                    break;
                case XmlTimers:
                    LoadTimers(reader);
                    break;
                case XmlDfltActiveTimeZoneListIndex:
                    LoadActiveTimeZoneID(reader);
                    break;
                }
            }
        }

        private void LoadActiveTimeZoneID(XmlReaderEx reader)
        {
            // The index must be present and must parse as hex within ushort range; otherwise
            // loading throws.
            if (!reader.MoveToAttribute(XmlID))
                throw new Exception("No Timer Active Time Zone List Index in DB file");
            UInt16 tempUShort;
            if (!Math2.TryParseHex(reader.Value, out tempUShort))
                throw new Exception("Active Time Zone ID isn't a ushort: " + reader.Value);
            DefaultActiveTimeZoneListIndex = tempUShort;
        }

        private void LoadTimers(XmlReaderEx reader)
        {
            // Only Timer children become entries, and each one must have a Type attribute.
            foreach (string readElement in reader.ChildNodes)
                if (reader.Name == XmlTimer)
                {
                    UInt16 tempUShort;
                    if (!reader.MoveToAttribute(XmlType))
                        throw new Exception("No Timer XmlType present in DB file");
                    if (!Math2.TryParseHex(reader.Value, out tempUShort))
                        throw new Exception("Timer Type in DB isn't a ushort: " + reader.Value);
                    // The parsed number is cast straight to DpiTimerType, so a number with no
                    // named member is stored unchanged.
                    Timers.Add(new DpiTimerDefinitionData
                    {
                        Type = (DpiTimerType)tempUShort
                    });
                }
        }

        private void LoadTimeZones(XmlReaderEx reader)
        {
            // Only Zone children become entries, and they keep the order in which they appear in
            // the file.
            foreach (string readElement in reader.ChildNodes)
                if (reader.Name == XmlZone)
                {
                    UInt16 tempUShort;
                    if (!reader.MoveToAttribute(XmlID))
                        throw new Exception("No Time Zone XmlID present in DB file");
                    if (!Math2.TryParseHex(reader.Value, out tempUShort))
                        throw new Exception("Time Zone ID in DB isn't a ushort: " + reader.Value);
                    TimeZones.Add(new DpiTimeZoneDefinitionData
                    {
                        ID = tempUShort
                    });
                }
        }

        /// <summary>
        /// Writes Timers, then TimeZones, then the index. LoadData dispatches by name, so it
        /// accepts this order or any other.
        /// </summary>
        public override void SaveData(System.Xml.XmlWriter writer)
        {
            if (Timers.Count > 0)
            {
                writer.WriteStartElement(XmlTimers);
                foreach (var timer in Timers)
                {
                    writer.WriteStartElement(XmlTimer);
                    writer.WriteAttributeString(XmlType, Math2.ToHexString((UInt16)timer.Type));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement(); // Timers
            }
            if (TimeZones.Count > 0)
            {
                writer.WriteStartElement(XmlTimeZones);
                foreach (DpiTimeZoneDefinitionData timeZone in TimeZones)
                {
                    writer.WriteStartElement(XmlZone);
                    writer.WriteAttributeString(XmlID, Math2.ToHexString(timeZone.ID));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement(); // TimeZones
            }
            // This element is written unconditionally, so the index survives a save and reload
            // even when both lists are empty.
            writer.WriteStartElement(XmlDfltActiveTimeZoneListIndex);
            writer.WriteAttributeString(XmlID, Math2.ToHexString(DefaultActiveTimeZoneListIndex));
            writer.WriteEndElement(); // ActiveTimeZoneListIndex
        }
    }

    public class DpiTimerDefinitionData
    {
        public DpiTimerType Type;
    }

    internal class DpiTimeZoneDefinitionData
    {
        public UInt16 ID;
    }
}
