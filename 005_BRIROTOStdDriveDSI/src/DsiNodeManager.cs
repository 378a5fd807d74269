/*
 * Keeps the port layout of a DSI node manager: a map from port number to an index in a module
 * list, a primary port, and a connected port where -1 means none. It converts that state to and
 * from several formats: its own XML element with hex-encoded numbers, the serializable V1 object
 * DsiNodeManagerConfigData, USB-app file data holding at most a drive and a peripheral, and
 * AOP/DPI config data keyed by port byte. Each LoadModules overload rebuilds all three fields and
 * returns a module list whose positions match the RealPorts values. The matching SaveModules reads
 * modules back by those indices, so the list it receives must keep that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;
using BRIROTO.DataModel.View;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI._520UsbApp;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.StdDrive.DSI.AopSaveLoad;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiNodeManagerConfigDataV2 :
        MelvizaNodeStore,
        INodeStoredDataNativeV1,
        INodeStore52xUsbApp,
        INodeStoreDpiMessages
    {
        /// <summary>
        /// These element and attribute names make up the stored XML format. LoadData ignores
        /// elements it does not recognise, so renaming one silently drops that data from files
        /// already written.
        /// </summary>
        private const String XmlPorts = "Ports";
        private const String XmlPortX = "PortX";
        private const String XmlPortNum = "PortNum";
        private const String XmlRealIndex = "RealIndex";
        private const String XmlPrimaryPort = "PrimaryPort";
        private const String XmlConnectedPort = "ConnectedPort";

        #region Variables

        /// <summary>
        /// Maps port number to a position in the module list built by LoadModules. For example, USB
        /// data with a drive and a peripheral gives {0:0, 2:1}, and a peripheral alone gives {2:0}.
        /// </summary>
        public Dictionary<int, int> RealPorts;
        /// <summary>
        /// 0 is the default and is not written to XML, so a saved 0 and a missing element load the
        /// same way.
        /// </summary>
        public int PrimaryPort;
        /// <summary>
        /// -1 means no connected port; SaveData omits the element at this value.
        /// </summary>
        public int ConnectedPort = -1;
        public HashSet<int> ValidMajorRevs;

        #endregion

        #region Properties

        public Boolean IsV1Compatible { get; set; }

        #endregion

        /// <summary>
        /// All fields are reset before reading, so anything absent from the XML keeps its default:
        /// an empty map, primary 0 and connected -1. A value that cannot be parsed throws partway
        /// through, leaving the fields partly loaded.
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            RealPorts = new Dictionary<int, int>();
            PrimaryPort = 0;
            ConnectedPort = -1;

            String dataString;

            // The switch tests reader.Name rather than loopName, so it relies on the enumeration
            // leaving the reader on the current child.
            foreach (String loopName in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlPorts:
                        ReadPorts(reader);
                        break;
                    case XmlPrimaryPort:
                        dataString = reader.ReadElementContentAsString();
                        if (!Math2.TryParseHex(dataString, out PrimaryPort)) throw (new Exception("Unable to parse primary port from file: " + dataString));
                        break;
                    case XmlConnectedPort:
                        dataString = reader.ReadElementContentAsString();
                        if (!Math2.TryParseHex(dataString, out ConnectedPort)) throw (new Exception("Unable to parse connected port from file: " + dataString));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each PortX child must carry both PortNum and RealIndex as hex; if either is missing or
        /// cannot be parsed, the method throws. Other child elements are skipped. A repeated
        /// PortNum keeps the last index, because the indexer overwrites rather than adds.
        /// </summary>
        private void ReadPorts(XmlReaderEx reader)
        {
            int portNum = 0;
            int realPort = 0;

            foreach (String loopName in reader.ChildNodes)
            {
                if (reader.Name == XmlPortX)
                {
                    if (!reader.MoveToAttribute(XmlPortNum)) throw (new Exception("Port # doesn't exist in list of ports"));
                    if (!Math2.TryParseHex(reader.Value, out portNum)) throw (new Exception("Unable to parse port # from file: " + reader.Value));
                    if (!reader.MoveToAttribute(XmlRealIndex)) throw (new Exception("Real Port Index doesn't exist in list of ports"));
                    if (!Math2.TryParseHex(reader.Value, out realPort)) throw (new Exception("Unable to parse real port index from file: " + reader.Value));
                    RealPorts[portNum] = realPort;
                }
            }
        }

        /// <summary>
        /// The Ports element is always written, even when the map is empty. The two scalar ports
        /// are written only when they differ from the defaults that LoadData resets to, so a save
        /// followed by a load restores the same values.
        /// </summary>
        public override void SaveData(XmlWriter writer)
        {
            writer.WriteStartElement(XmlPorts);
            foreach (KeyValuePair<int, int> kvp in RealPorts)
            {
                writer.WriteStartElement(XmlPortX);
                writer.WriteAttributeString(XmlPortNum, Math2.ToHexString(kvp.Key));
                writer.WriteAttributeString(XmlRealIndex, Math2.ToHexString(kvp.Value));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            if (PrimaryPort != 0) writer.WriteElementString(XmlPrimaryPort, Math2.ToHexString(PrimaryPort));
            if (ConnectedPort != -1) writer.WriteElementString(XmlConnectedPort, Math2.ToHexString(ConnectedPort));
        }

        /// <summary>
        /// The cast throws if the object is not a DsiNodeManagerConfigData. The map is copied into
        /// a new dictionary, so later edits here do not change the V1 object.
        /// </summary>
        public void LoadData(object v1Data, Version savedVersion)
        {
            DsiNodeManagerConfigData configData = (DsiNodeManagerConfigData)v1Data;

            ConnectedPort = configData.ConnectedPort;
            PrimaryPort = configData.PrimaryPort;
            RealPorts = new Dictionary<int, int>(configData.RealPorts);
        }

        /// <summary>
        /// Builds the V1 snapshot with a copied map and no tag, and stamps it with
        /// DsiModuleData.Version1.
        /// </summary>
        public void SaveData(out object v1Data, out Version savedVersion)
        {
            v1Data = new DsiNodeManagerConfigData()
            {
                ConnectedPort = ConnectedPort,
                PrimaryPort = PrimaryPort,
                RealPorts = new Dictionary<int, int>(RealPorts),
                Tag = null,
            };

            savedVersion = DsiModuleData.Version1;
        }

        /// <summary>
        /// Same snapshot as the overload without a tag, but it carries the caller's tag, which
        /// GetTag reads back later.
        /// </summary>
        public void SaveData(object tag, out object v1Data, out Version savedVersion)
        {
            v1Data = new DsiNodeManagerConfigData()
            {
                ConnectedPort = ConnectedPort,
                PrimaryPort = PrimaryPort,
                RealPorts = new Dictionary<int, int>(RealPorts),
                Tag = tag
            };

            savedVersion = DsiModuleData.Version1;
        }

        public object GetTag(object v1Data)
        {
            DsiNodeManagerConfigData configData = (DsiNodeManagerConfigData)v1Data;

            return configData.Tag;
        }

        /// <summary>
        /// Only two fixed ports exist here: the drive goes on port 0 and the peripheral on port 2.
        /// Indices are handed out in the order the modules are present. PrimaryPort is reset to 0,
        /// which makes the drive the primary module.
        /// </summary>
        public void LoadModules(UsbAppFileData data, out IList<MelvizaModuleStoreSection> modules)
        {
            ConnectedPort = -1;
            PrimaryPort = 0;
            RealPorts = new Dictionary<int, int>();
            modules = new List<MelvizaModuleStoreSection>();
            int realIndex = 0;

            if (data.Drive.IsNotNull())
            {
                modules.Add(new MelvizaModuleStoreSection()
                {
                    Header = new MelvizaModuleStore()
                                    {
                                        ModuleID = new UnknownId((data.Drive.ID).AllIdParts)
                                    }
                });
                RealPorts.Add(0, realIndex++);
            }
            if (data.Peripheral.IsNotNull())
            {
                modules.Add(new MelvizaModuleStoreSection()
                {
                    Header = new MelvizaModuleStore()
                    {
                        ModuleID = new UnknownId((data.Peripheral.ID).AllIdParts)
                    }
                });
                RealPorts.Add(2, realIndex++);
            }
        }
        /// <summary>
        /// Expects modules in the order LoadModules built them; PrimaryPort is mapped through
        /// RealPorts to a list index.
        /// </summary>
        public UsbAppFileData SaveModules(IList<MelvizaModuleStoreSection> modules)
        {
            var returnModule = new UsbAppFileData();
            MelvizaModuleStoreSection driveModule;
            MelvizaModuleStoreSection periphModule;

            // PrimaryPort is reset to 0 by the USB-app LoadModules; the drive is written only when
            // that port is mapped and its index lies inside the list.
            int driveIndex;
            if (RealPorts.TryGetValue(PrimaryPort, out driveIndex) && (modules.Count > driveIndex))
            {
                driveModule = modules[driveIndex];
                returnModule.Drive = new UsbAppFileModule()
                                     {
                                         ID = DsiId.CreateId(driveModule.ModuleHeader.ModuleID.AllIdParts)
                                     };
            }

            int realIndex;
            // The peripheral is always looked up through port 2, the port this class's USB
            // LoadModules assigns it, and a null list entry is skipped.
            if (RealPorts.TryGetValue(2, out realIndex) && (modules.Count > realIndex))
            {
                if ((periphModule = modules[realIndex]).IsNotNull())
                {
                    returnModule.Peripheral = new UsbAppFileModule()
                                              {
                                                  ID = DsiId.CreateId(periphModule.ModuleHeader.ModuleID.AllIdParts)
                                              };
                }
            }

            return returnModule;
        }

        /// <summary>
        /// One module is created per PortConfigData entry, in that collection's enumeration order,
        /// and each one is indexed sequentially. Byte port keys are widened to int, and
        /// ConnectedPort and PrimaryPort are taken directly from the data.
        /// </summary>
        public void LoadModules(AopDsiConfigData data, out IList<MelvizaModuleStoreSection> modules)
        {
            ConnectedPort = data.ConnectedPort;
            PrimaryPort = data.PrimaryPort;
            RealPorts = new Dictionary<int, int>();
            modules = new List<MelvizaModuleStoreSection>();
            int realIndex = 0;

            foreach(KeyValuePair<byte, AopDsiPortData> kvp in data.PortConfigData)
            {
                modules.Add(new MelvizaModuleStoreSection()
                {
                    Header = new MelvizaModuleStore()
                    {
                        ModuleID = new UnknownId((kvp.Value.ID).AllIdParts)
                    }
                });
                RealPorts.Add(kvp.Key, realIndex);
                realIndex++;
            }
        }
        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through
        /// INodeStoreDpiMessages. Both ports are narrowed to byte; in an unchecked context, a
        /// ConnectedPort of -1 becomes 0xFF.
        /// </summary>
        AopDsiConfigData INodeStoreDpiMessages.SaveModules(IList<MelvizaModuleStoreSection> modules)
        {
            var returnData = new AopDsiConfigData()
                             {
                                 ConnectedPort = (byte)ConnectedPort,
                                 PrimaryPort = (byte)PrimaryPort,
                             };

            foreach(KeyValuePair<int, int> kvp in RealPorts)
            {
                // Each RealPorts value indexes the list directly with no count check, so a list
                // shorter than the map throws ArgumentOutOfRangeException.
                returnData.PortConfigData.Add((byte)kvp.Key, new AopDsiPortData()
                                        {
                                            ID = DsiId.CreateId(modules[kvp.Value].Header.ModuleID.AllIdParts),
                                        });
            }

            return returnData;
        }
    }

    /// <summary>
    /// This is the serialized V1 form; its fields mirror the V2 state plus a caller-supplied Tag.
    /// Because it is [Serializable], the field names and types are part of the stored format.
    /// </summary>
    [Serializable()]
    internal class DsiNodeManagerConfigData
    {
        public Dictionary<int, int> RealPorts;
        public int PrimaryPort;
        public int ConnectedPort = -1;
        public Object Tag;
    }
}
