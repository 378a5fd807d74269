/*
 * Loads and saves per-language text for timers and time zones as XML. LoadData walks the Timers
 * and TimeZones elements and hands each TimerX or TimeZoneX child to a new item object through a
 * subtree reader. The items are collected in two public lists, which SaveData writes back in the
 * same structure, each item adding only attributes. The lists are created in LoadData, so it must
 * run, or the lists be set, before SaveData.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using System.Xml;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Time
{
    internal class DpiTimeLanguageData : MelvizaModuleDataStore
    {
        private const string XmlTimers = "Timers";
        private const string XmlTimerX = "TimerX";

        private const string XmlTimeZones = "TimeZones";
        private const string XmlTimeZoneX = "TimeZoneX";
        
        public List<DpiTimerLanguageData> Timers;
        public List<DpiTimeZoneLanguageData> TimeZones;

        public override void LoadData(XmlReaderEx reader)
        {
            // New lists on each load mean a second load replaces the items rather than appending,
            // and a document without either element leaves that list empty, not null.
            Timers = new List<DpiTimerLanguageData>();
            TimeZones = new List<DpiTimeZoneLanguageData>();

            // The loop value is unused: the switch reads reader.Name, so it relies on the reader
            // sitting on each child in turn, and any other element name is skipped.
            foreach (string child in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlTimers:
                        ReadTimers(reader);
                        break;
                    case XmlTimeZones:
                        ReadTimeZones(reader);
                        break;
                }
            }
        }
        private void ReadTimers(XmlReaderEx reader)
        {
            foreach (string child in reader.ChildNodes)
            {
                if (reader.Name == XmlTimerX)
                {
                    ReadTimer(reader);
                }
            }
        }
        private void ReadTimer(XmlReaderEx reader)
        {
            // This moves the reader from any attribute back to the element, so ReadSubtree covers
            // just this TimerX element. The item reads only inside it and gets this store's saved
            // version.
            reader.MoveToElement();
            XmlReaderEx subTreeReader = new XmlReaderEx(reader.ReadSubtree());            
            DpiTimerLanguageData linkData = new DpiTimerLanguageData();

            linkData.LoadData(subTreeReader, base.SavedVersion);
            Timers.Add(linkData);
        }

        private void ReadTimeZones(XmlReaderEx reader)
        {
            foreach (string child in reader.ChildNodes)
            {
                if (reader.Name == XmlTimeZoneX)
                {
                    ReadTimeZone(reader);
                }
            }
        }
        private void ReadTimeZone(XmlReaderEx reader)
        {
            reader.MoveToElement();
            XmlReaderEx subTreeReader = new XmlReaderEx(reader.ReadSubtree());
            DpiTimeZoneLanguageData linkData = new DpiTimeZoneLanguageData();

            linkData.LoadData(subTreeReader, base.SavedVersion);
            TimeZones.Add(linkData);
        }

        public override void SaveData(XmlWriter writer)
        {
            // Timer Data
            if (Timers.Count > 0)
            {
                // An empty list writes no Timers element at all, which loading turns back into an
                // empty list.
                writer.WriteStartElement(DpiTimeLanguageData.XmlTimers);
                foreach (DpiTimerLanguageData linkData in Timers)
                {
                    writer.WriteStartElement(XmlTimerX);
                    linkData.SaveAttrData(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // TimeZone Data
            if (TimeZones.Count > 0)
            {
                writer.WriteStartElement(DpiTimeLanguageData.XmlTimeZones);
                foreach (DpiTimeZoneLanguageData linkData in TimeZones)
                {
                    writer.WriteStartElement(XmlTimeZoneX);
                    linkData.SaveAttrData(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
