/*
 * Stores a password definition's access type byte and its privilege flags as XML and reads them
 * back. LoadData first resets both fields to their defaults, then walks the child elements and
 * fills in each one it recognises. SaveData writes the same two elements in hexadecimal, but
 * leaves out any that still hold its default, so a later load gives back the same values. Text
 * that will not parse throws and stops the load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;

using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Password
{
    class DpiPasswordDefinitionData : MelvizaModuleDataStore
    {
        private const string XmlAccessType = "AccessType";
        private const string XmlPrivileges = "Privileges";

        public byte AccessType;
        public List<DpiPasswordPrivileges> Privileges;

        public override void LoadData(XmlReaderEx reader)
        {
            // Resetting here means an element missing from the XML leaves 0 or an empty list, not
            // a value kept from an earlier load.
            AccessType = 0;
            Privileges = new List<DpiPasswordPrivileges>();

            string data;
            foreach (string childNode in reader.ChildNodes)
            {
                // The switch tests reader.Name rather than childNode. Elements with any other name
                // are skipped.
                switch (reader.Name)
                {
                    case XmlAccessType:
                        data = reader.ReadElementContentAsString();
                        // A bad hex byte aborts the whole load with an exception; it is not
                        // skipped.
                        if (!Math2.TryParseHex(data, out AccessType))
                            throw new Exception("Unable to parse DB Password Access type: " + data);
                        break;
                    case XmlPrivileges:
                        ReadPrivileges(reader);
                        break;
                }
            }
        }

        private void ReadPrivileges(XmlReaderEx reader)
        {
            string data = reader.ReadElementContentAsString();

            List<ushort> values;
            // Each parsed value becomes one privilege entry, kept in the order it appears in the
            // text.
            if (!Math2.TryParseHexList(data, out values))
                throw new Exception("Unable to parse privileges from DB: " + data);

            foreach (ushort value in values)
                Privileges.Add((DpiPasswordPrivileges)value);

        }

        public override void SaveData(XmlWriter writer)
        {
            // A zero access type is left out because LoadData already defaults to 0.
            if (AccessType != 0)
                writer.WriteElementString(XmlAccessType, Math2.ToHexString(AccessType));

            if (Privileges.Count > 0)
            {
                writer.WriteStartElement(XmlPrivileges);
                // Each value is written as hex followed by a comma, so two privileges produce text
                // ending in a comma.
                foreach (DpiPasswordPrivileges privilege in Privileges)
                {
                    writer.WriteString(Math2.ToHexString((ushort)privilege));
                    writer.WriteString(",");
                }
                writer.WriteEndElement();
            }
        }
    }
}
