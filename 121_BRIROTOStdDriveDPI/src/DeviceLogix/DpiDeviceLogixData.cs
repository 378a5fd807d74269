/*
 * Persists two DeviceLogix byte blobs for a module as Base64 text in XML: the definition store
 * holds the capabilities blob under DlxCapabilities, and the configuration store holds a blob
 * under DlxHlpData. Each LoadData decodes its element and throws if it cannot find it. Each
 * SaveData writes back a single element, so a blob must have been loaded or assigned before
 * saving, since a null array throws on its Length.
 */
using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.IxteTiaMigration;
using ElnoVan;
using ElnoVan.Slot;

namespace BRIROTO.StdDrive.DPI.DeviceLogix
{
    class DpiDeviceLogixDefinitionData : MelvizaModuleDataStore
    {
        const string XmlDlxCapabilities = "DlxCapabilities";
        public byte[] dlxCapabilities = null;

        public override void LoadData(XmlReaderEx reader)
        {
            // The first Read positions the reader before searching its descendants; a stream with
            // nothing to read throws here instead of leaving a null blob.
            if (!reader.Read())
            {
                throw new Exception("Unable to start reading DeviceLogix");
            }

            if (!reader.ReadToDescendant(XmlDlxCapabilities))
            {
                throw new Exception("DeviceLogix capabilities are not present in the DB file");
            }
            dlxCapabilities = Convert.FromBase64String(reader.ReadElementContentAsString());
        }

        public override void SaveData(XmlWriter writer)
        {
            writer.WriteStartElement(XmlDlxCapabilities);
            writer.WriteBase64(dlxCapabilities, 0, dlxCapabilities.Length);
            writer.WriteEndElement();
        }
    }

    class DpiDeviceLogixConfigurationData : MelvizaModuleDataStore
    {
        const string XmlDlxHlpData = "DlxHlpData";
        public byte[] dlxHlpData = null;

        public override void LoadData(XmlReaderEx reader)
        {
            // Cleared first so that a load which finds no DlxHlpData element ends in the exception
            // below instead of keeping an earlier blob.
            dlxHlpData = null;
            foreach (var child in reader.ChildNodes)
            {
                if (reader.Name == XmlDlxHlpData)
                {
                    dlxHlpData = Convert.FromBase64String(reader.ReadElementContentAsString());
                }
            }

            if (dlxHlpData.IsNull())
            {
                throw new Exception("DeviceLogix capabilities are not present in the data file");
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            writer.WriteStartElement(XmlDlxHlpData);
            writer.WriteBase64(dlxHlpData, 0, dlxHlpData.Length);
            writer.WriteEndElement();
        }
    }
}
