using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.DataModel.Storage;
using System.Xml;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    /// <summary>
    /// sub-object that stores required configuration data for the objects.
    /// this data will always be loaded and should only include the minimal data required for operation. 
    /// The main reason for it's use is to store a snap-shot for fault-tolerant operation in cases of communication failures and missing configuration files
    /// </summary>
    internal class DsiCommModbusConfigData : MelvizaModuleDataStore
    {
        #region XML Writing constants
        private const string XmlComm=               "Comm";
        private const string XmlSlaves =            "Slaves";
        private const string XmlDrive__ =           "Drive_";
        private const string XmlCommNode =          "CommNode";
        private const string XmlDriveNode =         "DriveNode";
        #endregion

        #region Properties
        /// <summary>
        /// A collection of comm node addresses, to correspond to port numbers.
        /// </summary>
        public List<byte> CommNodes { get; set; }

        /// <summary>
        /// A collection of sub-drive node addresses - represent virtual COMM port sub-drives
        /// </summary>
        /// <remarks>List Order repraents drive order</remarks>
        public List<SlaveConfigData> SlaveData { get; set; }
        #endregion 
      

        #region MelvizaModuleDataStore Implementation
        /// <summary>
        /// Saves the data to the xml stream
        /// </summary>
        /// <param name="writer">The xmlwriter to use write the information</param>
        public override void SaveData(XmlWriter writer)
        {
            // The snapshot is written as two sections, Comm and Slaves, and LoadData reads both
            // back by these element names. Renaming a constant makes older snapshots load as empty
            // lists.
            writer.WriteStartElement(XmlComm);
            // The list index is the drive order and is written into the element name. Zero entries
            // are skipped, and LoadComm fills gaps with 0, so a 0 and a missing entry load the
            // same way. For example, [0, 5, 7] writes Drive_1 CommNode="5" and Drive_2
            // CommNode="7".
            for (int i = 0; i < CommNodes.Count; i++)
            {
                byte commNode = CommNodes[i];
                if (commNode == 0) { continue; }
                writer.WriteStartElement(XmlDrive__ + Math2.ToDecString(i)); //use i as the order.
                writer.WriteAttributeString(XmlCommNode, Math2.ToDecString(commNode));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement(XmlSlaves);
            for (int i = 0; i < SlaveData.Count; i++)
            {
                SlaveConfigData thisSlave = SlaveData[i];
                if (thisSlave == null) { continue; }
                // The element name comes from thisSlave.Port, not from i, so LoadSlaves puts each
                // slave back at its port index even when the list has null gaps.
                writer.WriteStartElement(XmlDrive__ + Math2.ToDecString(thisSlave.Port)); // use port as the order.
                writer.WriteAttributeString(XmlDriveNode, Math2.ToDecString(thisSlave.DriveNode));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads the data from the xml stream
        /// </summary>
        /// <param name="reader">The xmlreader stream to use to load the data</param>
        public override void LoadData(XmlReaderEx reader)
        {
            //initialize
            CommNodes = new List<byte>();
            // Both lists are rebuilt on every load, so calling LoadData again never adds to data
            // from an earlier load.
            SlaveData = new List<SlaveConfigData>();

            foreach (string childNode in reader.ChildNodes)
            {
                // reader.Name is the name of the current child. Elements other than Comm and
                // Slaves are skipped.
                switch (reader.Name)
                {
                    case XmlComm:
                        LoadComm(reader);
                        break;

                    case XmlSlaves:
                        LoadSlaves(reader);
                        break;

                    default: break; // do nothing.
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// called when we are loading the comm node addresses
        /// </summary>
        private void LoadComm(XmlReaderEx reader)
        {
            foreach (string childNode in reader.ChildNodes)
            {
                // Elements without the Drive_ prefix, or with a suffix that is not a number, are
                // skipped without error. A bad CommNode attribute, by contrast, throws.
                if (reader.Name.StartsWith(XmlDrive__))
                {
                    int order;
                    if (Math2.TryParseInteger(reader.Name.Substring(XmlDrive__.Length), out order))
                    {
                        string commNodStr = reader.GetAttribute(XmlCommNode);

                        byte commNodeAddr;
                        if (Math2.TryParseInteger(commNodStr, out commNodeAddr))
                        {
                            // make sure we have space up to it
                            while (CommNodes.Count <= order) { CommNodes.Add(0); }

                            //set it as expected.
                            CommNodes[order] = commNodeAddr;
                        }
                        else { throw new Exception("Unable to load comm node: " + commNodStr); }
                    }
                }
            }
        }

        /// <summary>
        /// Called when we are loading the Slave Data
        /// </summary>
        private void LoadSlaves(XmlReaderEx reader)
        {
            foreach (string childNode in reader.ChildNodes)
            {
                if (reader.Name.StartsWith(XmlDrive__))
                {
                    byte port;
                    // Port is parsed into a byte, so a suffix above 255 fails to parse and that
                    // element is skipped.
                    if (Math2.TryParseInteger(reader.Name.Substring(XmlDrive__.Length), out port))
                    {
                        // get the drive node addr value, same as commnode addr on commnodes
                        string driveNodeStr = reader.GetAttribute(XmlDriveNode);
                        byte driveNode;
                        if (Math2.TryParseInteger(driveNodeStr, out driveNode))
                        {

                            //make sure we have space
                            while (SlaveData.Count <= port) { SlaveData.Add(null); }

                            //set the values and advance
                            this.SlaveData[port] = new SlaveConfigData()
                            {
                                Port = port,
                                DriveNode = driveNode,
                            };
                        }
                        else { throw new Exception("Unable to load drive node: " + driveNodeStr); }
                    }
                }
            }

        }
        #endregion
    }
    

    #region Slave Config Data
    /// <summary>
    /// convenience class for a Slave Data.
    /// </summary>
    internal class SlaveConfigData
    {
        /// <summary>
        /// Gets or sets the port
        /// </summary>
        public byte Port { get; set; }
        /// <summary>
        /// The drive's node address for this port, written as the DriveNode attribute.
        /// </summary>
        public byte DriveNode { get; set; }
    }
    #endregion

}
