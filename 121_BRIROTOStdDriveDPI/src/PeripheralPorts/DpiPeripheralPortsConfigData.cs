/*
 * Holds an access level for each peripheral port instance in a configuration store and converts
 * the values to and from XML. Each item is written as a PortItem element whose Instance and
 * AccessLevel children come from ToHexString. LoadData reads them back with TryParseHex into the
 * list in document order. DpiAccessLevelValue.SaveValueAsConfigData creates stores of this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Controller;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    [Serializable]
    class DpiPeripheralPortsConfigData : MelvizaModuleDataStore
    {
        private const string XmlPeripheralPortItems = "PeripheralPortItems";
        private const string XmlAccessLevel = "AccessLevel";
        private const string XmlPortItem = "PortItem";
        private const string XmlInstance = "Instance";

        public List<DpiPeripheralPortItemConfigData> PeripheralPortItems;

        public override void LoadData(XmlReaderEx reader)
        {
            PeripheralPortItems = new List<DpiPeripheralPortItemConfigData>();
            // Each ChildNodes step leaves the reader on a child element. Only PeripheralPortItems
            // groups are read, and several such groups append to the same list.
            foreach (var unused in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlPeripheralPortItems:
                        LoadPeripheralPortItems(reader);
                        break;
                }
            }
        }

        private void LoadPeripheralPortItems(XmlReaderEx reader)
        {
            foreach (var unused in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlPortItem:
                        PeripheralPortItems.Add(LoadPortItem(reader));
                        break;
                }
            }
        }

        private DpiPeripheralPortItemConfigData LoadPortItem(XmlReaderEx reader)
        {
            // Both fields start at 0, so a PortItem without Instance or AccessLevel loads 0 for
            // it. If an element appears twice, the later one wins.
            var item = new DpiPeripheralPortItemConfigData {AccessLevel = 0, Instance = 0};

            string strData;
            foreach (var unused in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlInstance:
                        strData = reader.ReadElementContentAsString();
                        // Text that cannot be parsed throws rather than being skipped, which
                        // aborts the whole load.
                        if (!strData.TryParseHex(out item.Instance))
                        {
                            throw new Exception("Instance for Peripheral Port cannot be parsed from DB" + strData);
                        }
                        break;
                    case XmlAccessLevel:
                        strData = reader.ReadElementContentAsString();
                        if (!strData.TryParseHex(out item.AccessLevel))
                        {
                            throw new Exception("Unable to parse AccessLevel from file: " + strData);
                        }
                        break;
                }
            }
            return item;
        }

        public override void SaveData(XmlWriter writer)
        {
            // With no items, no wrapper element is written, and LoadData then produces an empty
            // list.
            if (PeripheralPortItems.Count > 0)
            {
                writer.WriteStartElement(XmlPeripheralPortItems);
                foreach (var item in PeripheralPortItems)
                {
                    writer.WriteStartElement(XmlPortItem);
                    // Written with ToHexString so that LoadPortItem's TryParseHex can read the
                    // values back.
                    writer.WriteElementString(XmlInstance, item.Instance.ToHexString());
                    writer.WriteElementString(XmlAccessLevel, item.AccessLevel.ToHexString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Pairs a port instance number with its access level byte.
    /// </summary>
    internal class DpiPeripheralPortItemConfigData
    {
        public ushort Instance;
        public byte AccessLevel;
    }
}
