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
    class DsiCommRequiredConfigData : MelvizaModuleDataStore
    {
        #region XML Writing constants
        private const string XmlComm = "Comm";
        private const string XmlDriveCount = "DriveCount";
        private const string XmlMultiDriveType = "MultiDriveType";
        private const string XmlSlaves = "Slaves";
        private const string XmlDrive__ = "Drive_";
        private const string XmlDataFormat = "DataFormat";
        private const string XmlDataRate = "DataRate";
        #endregion

        #region Properties
        /// <summary>
        /// Gets or Sets the DriveCount
        /// </summary>
        public int DriveCount { get; set; }

        /// <summary>
        /// Gets or sets the MultiDrive Type
        /// </summary>
        public int? MultiDriveType { get; set; }

        /// <summary>
        /// A collection of sub-drive node addresses - represent virtual COMM port sub-drives
        /// </summary>
        /// <remarks>List Order repraents port order and may be empty</remarks>
        public List<DsiCommRequiredSlaveData> SlaveData { get; set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// Saves the data to the xml stream
        /// </summary>
        /// <param name="writer">The xmlwriter to use write the information</param>
        public override void SaveData(XmlWriter writer)
        {
            //write comm object
            writer.WriteStartElement(XmlComm);
            // DriveCount is always written, because LoadComm throws when it is missing.
            // MultiDriveType is written only when it has a value.
            writer.WriteAttributeString(XmlDriveCount, Math2.ToDecString(this.DriveCount));
            if (this.MultiDriveType != null) { writer.WriteAttributeString(XmlMultiDriveType, Math2.ToDecString(this.MultiDriveType.Value)); }
            writer.WriteEndElement();

            //write slave objects
            writer.WriteStartElement(XmlSlaves);
            for (int i = 0; i < SlaveData.Count; i++)
            {
                DsiCommRequiredSlaveData thisSlave = SlaveData[i];
                if (thisSlave == null) { continue; }
                // The element name carries the port, so LoadSlaves puts each slave back at its own
                // index no matter where the null gaps are.
                writer.WriteStartElement(XmlDrive__ + Math2.ToDecString(thisSlave.Port)); // keeps things in the right place
                if (thisSlave.MultiDriveType != null) { writer.WriteAttributeString(XmlMultiDriveType, Math2.ToDecString(thisSlave.MultiDriveType.Value)); }
                writer.WriteAttributeString(XmlDataFormat, Math2.ToDecString(thisSlave.CommFormat));
                writer.WriteAttributeString(XmlDataRate, Math2.ToDecString(thisSlave.CommDataRate));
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
            this.MultiDriveType = null;
            // Reset to defaults first. If the Comm element is absent, DriveCount stays 0 and
            // MultiDriveType stays null.
            this.SlaveData = new List<DsiCommRequiredSlaveData>();
            this.DriveCount = 0;

            foreach (string childNode in reader.ChildNodes)
            {
                switch(reader.Name)
                {
                    case XmlComm:
                        LoadComm(reader);
                        break;

                    case XmlSlaves:
                        LoadSlaves(reader);
                        break;

                    default: break; // do nothing
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Called when we come across the write comm node
        /// </summary>
        /// <param name="reader"></param>
        private void LoadComm(XmlReaderEx reader)
        {
            //get the drive count attribute
            string driveCountStr = reader.GetAttribute(XmlDriveCount);
            int driveCount;
            // The DriveCount attribute is required. A missing or non-numeric value stops the whole
            // load.
            if(!Math2.TryParseInteger(driveCountStr, out driveCount)) { throw new Exception("Unable to load drive count"); }
            this.DriveCount = driveCount;

            //check if we have a multi-drive value, only for backwards compatibility
            string multiDriveStr = reader.GetAttribute(XmlMultiDriveType);
            // A missing or empty MultiDriveType attribute leaves the value null. It is read only
            // when present, so snapshots without it still load.
            if(!string.IsNullOrEmpty(multiDriveStr))
            {
                int multiDriveTypeValue;
                if (!Math2.TryParseInteger(multiDriveStr, out multiDriveTypeValue))
                {
                    throw new Exception("unable to parse multi drive type");
                }
                this.MultiDriveType = multiDriveTypeValue;
            }
        }

        /// <summary>
        /// Called when we come across the slave objects
        /// </summary>
        /// <param name="reader"></param>
        private void LoadSlaves(XmlReaderEx reader)
        {
            //go through the slave data loading the information
            foreach (string childNode in reader.ChildNodes)
            {
                if (reader.Name.StartsWith(XmlDrive__))
                {
                    byte port;
                    // The port suffix must fit a byte. Otherwise the element is skipped without
                    // error.
                    if (Math2.TryParseInteger(reader.Name.Substring(XmlDrive__.Length), out port))
                    {
                        //get the datarate value, check for multidrivetype back compat
                        int? multiDriveType = null;
                        string multiDriveStr = reader.GetAttribute(XmlMultiDriveType);
                        if (!string.IsNullOrEmpty(multiDriveStr))
                        {
                            int multiDriveTypeValue;
                            if (!Math2.TryParseInteger(multiDriveStr, out multiDriveTypeValue))
                            {
                                throw new Exception("unable to parse multi drive type");
                            }
                            multiDriveType = multiDriveTypeValue;
                        }

                        // DataFormat and DataRate are required for each slave, unlike
                        // MultiDriveType. If either is missing or not numeric, the load throws.
                        int commFormat;
                        string commFormatStr = reader.GetAttribute(XmlDataFormat);
                        if (!Math2.TryParseInteger(commFormatStr, out commFormat))
                        {
                            throw new Exception("unable to parse data format");
                        }

                        int commDataRate;
                        string commDataRateStr = reader.GetAttribute(XmlDataRate);
                        if (!Math2.TryParseInteger(commDataRateStr, out commDataRate))
                        {
                            throw new Exception("unable to parse data rate");
                        }

                        //make sure we have space
                        while (SlaveData.Count <= port) { SlaveData.Add(null); }

                        //set the values and advance
                        this.SlaveData[port] = new DsiCommRequiredSlaveData()
                        {
                            Port = port,
                            MultiDriveType = multiDriveType,
                            CommDataRate = commDataRate,
                            CommFormat = commFormat,
                        };
                        
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// convenience class for a Slave Data.
    /// </summary>
    class DsiCommRequiredSlaveData
    {
        /// <summary>
        /// Gets or sets the port
        /// </summary>
        public byte Port { get; set; }
        /// <summary>
        /// Null when the MultiDriveType attribute was absent, in which case SaveData omits it.
        /// </summary>
        public int? MultiDriveType { get; set; }
        public int CommFormat { get; set; }
        public int CommDataRate { get; set; }
    }
}
