/*
 * Loads and saves a router module's definition as XML elements: instance count, network text,
 * node-address size, minimum and maximum addresses, and network descriptor. LoadData first resets
 * every field, then walks the child elements by name. It parses numbers and addresses as hex
 * through Math2 and throws on any text that will not parse. SaveData writes the same element names
 * in hex form, so LoadData can read its output back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.GUI.Utilities.Editors;
using BRIROTO.GUI.Utilities.Controls;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities.Browser.Configure;
using BRIROTO.StdDrive.DPI.Parameters.Editors;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.Storage;

namespace BRIROTO.StdDrive.DPI.Router
{
    internal class DpiRouterDefinitionData : MelvizaModuleDataStore
    {
        /// <summary>
        /// Element names shared by LoadData and SaveData; renaming one stops earlier saved data
        /// from loading into that field.
        /// </summary>
        private const string XmlNumberOfInstances = "NumberOfInstances";
        private const string XmlNetworkText = "NetworkText";
        private const string XmlSizeOfNetworkNodeAddress = "SizeOfNetworkNodeAddress";
        private const string XmlMinAddress = "MinAddress";
        private const string XmlMaxAddress = "MaxAddress";
        private const string XmlNetworkDescriptor = "NetworkDescriptor";

        public UInt16 NumberOfInstances;
        public string NetworkText;
        public byte SizeOfNetworkNodeAddress;
        public DpiNetworkNodeAddressDefinitionData MinAddress;
        public DpiNetworkNodeAddressDefinitionData MaxAddress;
        public DpiNetworkDescriptorOptions NetworkDescriptor;

        /// <summary>
        /// The defaults set first stay in place for any element the XML leaves out; for example,
        /// with no MinAddress element, all four of its bytes stay zero.
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            NumberOfInstances = 0;
            NetworkText = string.Empty;
            SizeOfNetworkNodeAddress = 0;
            MinAddress = new DpiNetworkNodeAddressDefinitionData();
            MaxAddress = new DpiNetworkNodeAddressDefinitionData();
            NetworkDescriptor = DpiNetworkDescriptorOptions.None;
            string str;
            UInt64 value = 0;
            foreach (string node in reader.ChildNodes)
            {
                // Dispatches on the reader's current element name; unknown names fall through to
                // default and are skipped.
                switch (reader.Name)
                {
                    case XmlNumberOfInstances:
                        str = reader.ReadElementContentAsString();
                        // Parsed as hex by Math2.TryParseHex; text it rejects throws and ends the
                        // whole load.
                        if (!Math2.TryParseHex(str, out NumberOfInstances))
                            throw new Exception("Unable to parse Number of Instances from DB: " + str);
                        break;
                    case XmlNetworkText:
                        NetworkText = reader.ReadElementContentAsString();
                        break;
                    case XmlSizeOfNetworkNodeAddress:
                        str = reader.ReadElementContentAsString();
                        if (!Math2.TryParseHex(str, out SizeOfNetworkNodeAddress))
                            throw new Exception("Unable to parse Size of Network Node Address from DB: " + str);
                        break;
                    case XmlMinAddress:
                        LoadAddress(reader, MinAddress);
                        break;
                    case XmlMaxAddress:
                        LoadAddress(reader, MaxAddress);
                        break;
                    case XmlNetworkDescriptor:
                        str = reader.ReadElementContentAsString();
                        // Read into a UInt64 and cast to the enum, matching the UInt64 that
                        // SaveData writes.
                        if (!Math2.TryParseHex(str, out value))
                            throw new Exception("Unable to parse Size of Network Node Address from DB: " + str);
                        NetworkDescriptor = (DpiNetworkDescriptorOptions)value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The list needs at least four entries, and entries past the fourth are ignored, so a
        /// five-entry list keeps only its first four. A parse failure or a short list throws.
        /// </summary>
        private void LoadAddress(XmlReaderEx reader, DpiNetworkNodeAddressDefinitionData addressDef)
        {
            string str = reader.ReadElementContentAsString();
            List<byte> data;

            if (!Math2.TryParseHexList(str, out data))
                throw new Exception("Unable to parse Address from DB: " + str);

            if (data.Count < 4)
                throw new Exception("Min Address doesn't have 4 elements in DB");

            addressDef.Address0 = data[0];
            addressDef.Address1 = data[1];
            addressDef.Address2 = data[2];
            addressDef.Address3 = data[3];
        }

        /// <summary>
        /// Writes each field as its own element; the minimum and maximum addresses each become a
        /// four-entry hex list built from Address0 to Address3.
        /// </summary>
        public override void SaveData(XmlWriter writer)
        {
            writer.WriteElementString(XmlNumberOfInstances, Math2.ToHexString(NumberOfInstances));
            writer.WriteElementString(XmlNetworkText, NetworkText);
            writer.WriteElementString(XmlSizeOfNetworkNodeAddress, Math2.ToHexString(SizeOfNetworkNodeAddress));
            writer.WriteElementString(XmlMinAddress, Math2.ToHexList(new List<byte>()
                {
                    MinAddress.Address0,
                    MinAddress.Address1,
                    MinAddress.Address2,
                    MinAddress.Address3
                }));
            writer.WriteElementString(XmlMaxAddress, Math2.ToHexList(new List<byte>()
                {
                    MaxAddress.Address0,
                    MaxAddress.Address1,
                    MaxAddress.Address2,
                    MaxAddress.Address3
                }));
            // Cast to UInt64 so that LoadData's UInt64 parse and enum cast restore the same value.
            writer.WriteElementString(XmlNetworkDescriptor, Math2.ToHexString((UInt64)NetworkDescriptor));
        }
    }
}
