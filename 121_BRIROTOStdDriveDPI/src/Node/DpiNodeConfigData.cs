/*
 * Holds a DPI node's port configuration and moves it to and from XML. LoadData first resets every
 * field to a default and then fills fields from whichever child elements are present, handing the
 * port table and the boot-mode list to two helpers. SaveData always writes the port table and
 * leaves out optional elements that still hold the defaults LoadData starts from. Numbers are
 * written with Math2.ToHexString or ToHexList and read back with the matching Math2 parsers, and
 * any value that fails to parse stops loading with an exception.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
	// The configuration data for a DPI device.
	internal class DpiNodeConfigData : MelvizaNodeStore
	{
		#region XML tags
		// Xml Element Nodes
		private const string XmlPorts = "Ports";
		private const string XmlPortX = "PortX";
		private const string XmlPortNum = "PortNum";
		private const string XmlRealIndex = "RealIndex";
		private const string XmlVirtIndex = "VirtIndex";
		private const string XmlBootModePorts = "BootModePorts";
		private const string XmlPrimaryPort = "PrimaryPort";
		private const string XmlConnectedPort = "ConnectedPort";
		private const string XmlConnectedPortIsReal = "ConnectedPortIsReal";
		#endregion XML tags

		#region Main IioNodeTypeInterface Methods

		/// <summary>
		/// Loads the rest of the data of the derived node from the reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
        public override void LoadData(XmlReaderEx reader)
		{
            // Defaults are set before reading so that an element missing from the file leaves
            // these values. They are the same values SaveData checks to decide which elements to
            // skip.
            Ports = new Dictionary<int, ValuePair<int, int>>();
            BootModePorts = new HashSet<int>();
            PrimaryPort = 0;
            ConnectedPort = -1;
            ConnectedPortIsReal = true;
            String port;
            // The loop moves the reader onto each child element in turn, and the switch picks a
            // case by reader.Name. Names not listed here match no case and are ignored.
            foreach (String child in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlPorts:
                        ReadPorts(reader);
                        break;
                    case XmlBootModePorts:
                        {
                            ReadBootModePorts(reader);
                            break;
                        }
                    case XmlPrimaryPort:
                        port = reader.ReadElementContentAsString();
                        // Parsed with the same Math2 hex helper that SaveData's ToHexString pairs
                        // with; text that does not parse aborts the whole load.
                        if (Math2.TryParseHex(port, out PrimaryPort) == false)
                        {
                            throw new Exception("Unable to parse primary port from file: " + port);
                        }
                        break;
					case XmlConnectedPort:
						port = reader.ReadElementContentAsString();
						if (Math2.TryParseHex(port, out ConnectedPort) == false)
						{
							throw new Exception("Unable to parse connected port from file: " + port);
						}
						break;
					case XmlConnectedPortIsReal:
						port = reader.ReadElementContentAsString();
						// The comparison is exact and case-sensitive: "TRUE" gives true, but
						// "True", "true" or any other text gives false. SaveData only ever writes
						// "TRUE" or "FALSE".
						ConnectedPortIsReal = (port == "TRUE");
						break;
                }
            }
		}



        /// <summary>
        /// Reads the whole element text as one list, parses each entry as a byte, and adds it to
        /// BootModePorts. If any entry fails, the load throws.
        /// </summary>
        private void ReadBootModePorts(XmlReaderEx reader)
        {
            String boot = reader.ReadElementContentAsString();
            List<Byte> bootPorts;
            if (Math2.TryParseHexList(boot, out bootPorts) == false)
            {
                throw new Exception("Unable to parse boot mode ports from file: " + boot);
            }
            // Because the target is a HashSet, a port listed twice is stored once.
            foreach (byte port in bootPorts)
            {
                BootModePorts.Add(port);
            }
        }

        /// <summary>
        /// Each PortX child must carry PortNum, RealIndex and VirtIndex attributes, in that order
        /// of checking. The first one that is missing or unparsable throws. Children with other
        /// names are ignored.
        /// </summary>
        private void ReadPorts(XmlReaderEx reader)
        {
            foreach (String port in reader.ChildNodes)
            {
                if (reader.Name == XmlPortX)
                {
                    if (reader.MoveToAttribute(XmlPortNum) == false)
                    {
                        throw new Exception("Port # doesn't exist in list of ports");
                    }
                    int portNum;
                    if (Math2.TryParseHex(reader.Value, out portNum) == false)
                    {
                        throw new Exception("Unable to parse port # from file: " + reader.Value);
                    }
                    if (reader.MoveToAttribute(XmlRealIndex) == false)
                    {
                        throw new Exception("Real Port Index doesn't exist in list of ports");
                    }
                    int realIndex;
                    if (Math2.TryParseHex(reader.Value, out realIndex) == false)
                    {
                        throw new Exception("Unable to parse real port index from file: " + reader.Value);
                    }
                    if (reader.MoveToAttribute(XmlVirtIndex) == false)
                    {
                        throw new Exception("Virtual Port Index doesn't exist in list of ports");
                    }
                    int virtIndex;
                    if (Math2.TryParseHex(reader.Value, out virtIndex) == false)
                    {
                        throw new Exception("Unable to parse virtual port index from file: " + reader.Value);
                    }
                    // Assigning through the indexer means a repeated PortNum replaces the earlier
                    // entry instead of throwing. Value1 holds the real index and Value2 the
                    // virtual index.
                    Ports[portNum] = new ValuePair<int, int>(realIndex, virtIndex);
                }
            }
        }


		/// <summary>
		/// Saves data to the given XML writer.
		/// </summary>
		/// <param name="writer">The writer.</param>
        public override void SaveData(XmlWriter writer)
		{
            // The Ports element is written even when the dictionary is empty. Ports must not be
            // null at this point, and LoadData always assigns it.
            writer.WriteStartElement(XmlPorts);
            foreach (KeyValuePair<int, ValuePair<int, int>> pair in Ports)
            {
                writer.WriteStartElement(XmlPortX);
                writer.WriteAttributeString(XmlPortNum, Math2.ToHexString(pair.Key));
                writer.WriteAttributeString(XmlRealIndex, Math2.ToHexString(pair.Value.Value1));
                writer.WriteAttributeString(XmlVirtIndex, Math2.ToHexString(pair.Value.Value2));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // An empty set, a PrimaryPort of 0 and a ConnectedPort of -1 are left out, because
            // LoadData restores those same values when the elements are absent.
            if (BootModePorts.Count > 0)
            {
                writer.WriteElementString(XmlBootModePorts, Math2.ToHexList(BootModePorts));
            }
            if (PrimaryPort != 0)
            {
                writer.WriteElementString(XmlPrimaryPort, Math2.ToHexString(PrimaryPort));
            }
			if (ConnectedPort != -1)
			{
				writer.WriteElementString(XmlConnectedPort, Math2.ToHexString(ConnectedPort));
			}
			// Always written, so the stored flag is explicit even when it is true.
			writer.WriteElementString(XmlConnectedPortIsReal, (ConnectedPortIsReal ? "TRUE" : "FALSE"));
        }
		#endregion Main IioNodeTypeInterface Methods

        /// <summary>
        /// These initializers match the defaults LoadData resets to.
        /// </summary>
        public int ConnectedPort = -1;
        public bool ConnectedPortIsReal = true;

        /// <summary>
        /// Ports and BootModePorts have no initializer, so they stay null until LoadData or other
        /// code assigns them. Ports maps a port number to its (real index, virtual index) pair.
        /// </summary>
        public Dictionary<int, ValuePair<int, int>> Ports;
        public HashSet<int> BootModePorts;
        public int PrimaryPort;


    }
}
