/*
 * Models the port class (class 244) of a controller and its port instances. An upload runs the
 * GetClass action, which issues five class attribute reads, and FromPacket stores each reply. The
 * attribute 9 reply lists ports as type/number pairs. Each listed port becomes a PortInstance that
 * is uploaded at once: it reads its link path and decodes the class and instance named in it.
 * Unless ReadCommsOnly is set, it then registers matching communication objects in the shared
 * DeviceInfo singleton. With the parameterless constructor, the class object itself is stored
 * there as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Collections.Specialized;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [TypeVersionAttribute("1.0")]
    public sealed class PortClass : CIPObject
    {
        #region Construction

        public PortClass()
            : base(244, defaultInstance)
        {
            // Only this constructor registers the GetClass action, so an object built with the
            // readCommsOnly constructor is not stored in DeviceInfo by it.
            ActionDictionary.Add(SuperTDBConstants.GUID_GetClass,
                (action) =>
                {
                    // The object PerformGet returns is handed to DeviceInfo; a result that is not
                    // an ICIPConfigObject reaches SetObject as null through the as cast.
                    object instance = PerformGet(action);
                    DeviceInfo.Instance.SetObject(instance as ICIPConfigObject);
                }
               );

            // Defaults that stand until the device replies; attribute 9 parsing uses MaxInstance,
            // so these values drive it if attribute 2 is never read.
            MaxInstance = 9;
            NumInstances = 7;
            EntryPort = 3;
            ReadCommsOnly = false;
        }

        public PortClass(bool readCommsOnly)
            : base(244, defaultInstance)
        {
            MaxInstance = 9;
            NumInstances = 7;
            EntryPort = 3;
            // Passed on to every PortInstance created while attribute 9 is parsed.
            ReadCommsOnly = readCommsOnly;
        }
        #endregion

        #region Properties

        [ReadOnly(true)]
        public ushort MaxInstance { get; set; }

        [ReadOnly(true)]
        public ushort NumInstances { get; set; }

        [ReadOnly(true)]
        public ushort EntryPort { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GenericCollectionTypeDescriptor<PortInstance> PortInstances
        {
            get { return portInstances_; }
        }

        [ReadOnly(true)]
        public bool ReadCommsOnly { get; set; }
        #endregion

        #region CIPObject Members

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Only class-level replies are handled here; replies addressed to a port instance are
            // ignored.
            if (cmd.Instance() == defaultInstance)
            {
                MemoryStream streamData = new MemoryStream(data);
                BinaryReader reader = new BinaryReader(streamData);

                switch (cmd.Attribute())
                {
                    case 1:
                        // Attribute 1 holds the revision with the minor byte first, then the major
                        // byte.
                        MinorVer = reader.ReadByte();
                        MajorVer = reader.ReadByte();
                        break;
                    case 2:
                        // BinaryReader reads these 16-bit values little-endian.
                        MaxInstance = reader.ReadUInt16();
                        break;
                    case 3:
                        NumInstances = reader.ReadUInt16();
                        break;
                    case 8:
                        EntryPort = reader.ReadUInt16();
                        break;
                    case 9:
                        // Attribute 9 holds MaxInstance + 1 entries of two 16-bit words, type then
                        // number. With MaxInstance 9 it reads 10 entries, or 40 bytes.
                        for (int i = 0; i < MaxInstance + 1; ++i)
                        {
                            PortInstance portInstance = new PortInstance(reader.ReadUInt16(), reader.ReadUInt16(), ReadCommsOnly);
                            // Entries with number 0 are skipped; every other entry is appended to
                            // portInstances_, which this method never clears.
                            if (portInstance.Number != 0)
                            {
                                portInstances_.Add(portInstance);

                                IUploadDownloadInfo info = portInstance.GetUploadDownloadInfo(eUploadDownload.UPLOAD);
                                // Uploads the new port immediately through its first upload verb
                                // (Get), which reads its link path and may create its
                                // communication objects.
                                CIPConnectionWrapper.ExecuteAction(info.Verbs.FirstOrDefault(), portInstance);
                            }
                        }
                        break;
                }
            }
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            // Not supported
            return null;
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_Port;
        }

        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();

            // Only GetClass produces commands; any other action yields an empty list.
            if (action == SuperTDBConstants.GUID_GetClass)
            {
                cmdList = GetAttributesAll();
            }
            return cmdList;
        }

        public List<ICIPServiceCommand> GetAttributesAll()
        {
            List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();
            // Attribute 2 (MaxInstance) is requested before attribute 9, whose parsing uses it.
            cmdList.Add(GetAttributeSingle(defaultInstance, 1, FromPacket));
            cmdList.Add(GetAttributeSingle(defaultInstance, 2, FromPacket));
            cmdList.Add(GetAttributeSingle(defaultInstance, 3, FromPacket));
            cmdList.Add(GetAttributeSingle(defaultInstance, 8, FromPacket));
            cmdList.Add(GetAttributeSingle(defaultInstance, 9, FromPacket));
            return cmdList;
        }

 
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.UPLOAD)
            {
                // Upload maps to the GetClass action; any other transfer type returns null.
                return new UploadDownloadInfo(
                    eUploadDownload.UPLOAD
                    , new List<Guid>() { SuperTDBConstants.GUID_GetClass }
                    , 1);
            }

            return null;
        }

        public override int GetHashCode()
        {
            // Equals returns true only for the same reference or when base.Equals holds, so
            // hashing by the base alone fits it.
            return base.GetHashCode();
        }
    
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool retVal = false;
            if (base.Equals(obj))
            {
                PortClass portClass = obj as PortClass;
                if (portClass != null)
                {
                    // Ports are compared in list order through PortInstance.Equals, so the same
                    // ports read in a different order make the objects unequal.
                    retVal = (
                        MaxInstance == portClass.MaxInstance &&
                        NumInstances == portClass.NumInstances &&
                        EntryPort == portClass.EntryPort &&
                        portInstances_.SequenceEqual(portClass.portInstances_)
                        );
                }

            }


            return retVal;
        }

        #endregion

        #region Helpers

        public CIPTypeInfo GetEntryPortType()
        {
            PortInstance instance = null;
            // Linear search for the port whose CIP instance equals EntryPort; each PortInstance is
            // constructed with its port number as instance.
            foreach (PortInstance port in PortInstances)
            {
                if (port.Instance == EntryPort)
                {
                    instance = port;
                    break;
                }
            }

            // Null when no port matches, including before attribute 9 has been read.
            if (instance != null)
            {
                return instance.GetTypeInfo();
            }
            else
            {
                return null;
            }
        }

        #endregion


        #region PortInstance Class

        [Serializable]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class PortInstance : CIPObject
        {
            #region Construction
            /// <summary>
            /// The port number is passed to the base as the CIP instance, so Instance and Number
            /// start out equal.
            /// </summary>
            public PortInstance(ushort type, ushort number, bool readCommsOnly)
                : base(244, number)
            {
                Type = type;
                Number = number;
                ReadCommsOnly = readCommsOnly;
            }
            #endregion

            #region Port Type Enum

            /// <summary>
            /// Class codes compared against the class parsed from the link path; only Serial,
            /// Modbus and Ethernet_IP cause objects to be created.
            /// </summary>
            private enum ObjectType
            {
                Modbus = 70,
                Serial = 111,
                USB = 826,
                DeviceNet = 3,
                Ethernet_IP = 245
            }

            #endregion

            #region Properties

            [TypeConverter(typeof(HexTypeConverter))]
            public ushort Type { get; set; }

            public ushort Number { get; set; }
            public bool ReadCommsOnly { get; set; }
            #endregion


            #region CIPObject Members
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (Object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                PortInstance instance = obj as PortInstance;

                if (instance == null)
                {
                    return false;
                }

                // Compares only type, number and instance; the link path and ReadCommsOnly are
                // ignored.
                return (Type == instance.Type &&
                    Number == instance.Number &&
                    Instance == instance.Instance);
            }



            private CIPTypeInfo ParseTypeFromPath(byte[] path)
            {
                ushort classInstance = 0;
                ushort logicalInstance = 0;

                // A null, empty or longer-than-12-byte path yields class 0 and instance 0, which
                // matches no ObjectType member.
                if (path != null && path.Length > 0 && path.Length <= 12)
                {
                    // Splits each segment byte into bits 0-1 for the logical format, bits 2-4 for
                    // the logical type and bits 5-7 for the segment type.
                    BitVector32.Section logicalFormat = BitVector32.CreateSection(3);
                    BitVector32.Section logicalType = BitVector32.CreateSection(7, logicalFormat);
                    BitVector32.Section pathDescription = BitVector32.CreateSection(7, logicalType);


                    for (int i = 0; i < path.Length; )
                    {
                        BitVector32 state = new BitVector32(path[i]);
                        // Parsing goes on only while the segment type is 1 (logical); the first
                        // other segment ends it, keeping whatever was found.
                        if (state[pathDescription] != 0x01)
                        {
                            break;
                        }

                        // Logical type 0 carries the class and type 1 the instance; any other type
                        // stops parsing.
                        if (state[logicalType] == 0)
                        {
                            byte[] retVal = null;
                            // Format 0 reads an 8-bit value from the next byte. Format 1 skips a
                            // pad byte and reads 16 bits at i + 2. Format 2 reads 32 bits from i +
                            // 4 and keeps the low 16. Format 3 ends the loop. BitConverter uses
                            // the machine's byte order, and the value bytes must lie inside the
                            // array. For example, path 20 F5 24 01 gives class 0xF5 (245,
                            // Ethernet_IP) from its first two bytes and instance 1 from the next
                            // two.
                            switch (state[logicalFormat])
                            {
                                case 0:
                                    classInstance = path[i + 1];
                                    i += 2;
                                    break;
                                case 1:
                                    retVal = new byte[2];
                                    Array.Copy(path, i + 2, retVal, 0, 2);
                                    classInstance = BitConverter.ToUInt16(retVal, 0);
                                    i += 4;
                                    break;
                                case 2:
                                    retVal = new byte[4];
                                    Array.Copy(path, i + 4, retVal, 0, 4);
                                    classInstance = (ushort)BitConverter.ToUInt32(retVal, 0);
                                    i += 8;
                                    break;
                                default:
                                    i = path.Length;
                                    break;
                            }
                        }
                        else if (state[logicalType] == 0x01)
                        {
                            // Same format handling as for the class, storing the value as the
                            // instance.
                            byte[] retVal = null;
                            switch (state[logicalFormat])
                            {
                                case 0:
                                    logicalInstance = path[i + 1];
                                    i += 2;
                                    break;
                                case 1:
                                    retVal = new byte[2];
                                    Array.Copy(path, i + 2, retVal, 0, 2);
                                    logicalInstance = BitConverter.ToUInt16(retVal, 0);
                                    i += 4;
                                    break;
                                case 2:
                                    retVal = new byte[4];
                                    Array.Copy(path, i + 4, retVal, 0, 4);
                                    logicalInstance = (ushort)BitConverter.ToUInt32(retVal, 0);
                                    i += 8;
                                    break;
                                default:
                                    i = path.Length;
                                    break;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }
                }

                // A later segment of the same kind overwrites an earlier one; a kind never seen
                // stays 0.
                return new CIPTypeInfo(classInstance, logicalInstance);
            }

            public override CIPTypeInfo GetTypeInfo()
            {
                // m_linkPath is null until attribute 3 has been read, which gives class 0 and
                // instance 0.
                return ParseTypeFromPath(m_linkPath);
            }

            public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
            {
                // Only replies addressed to this port's instance are handled.
                if (cmd.Instance() == Instance)
                {
                    MemoryStream streamData = new MemoryStream(data);
                    BinaryReader reader = new BinaryReader(streamData);

                    switch (cmd.Attribute())
                    {
                        case 3:
                            {
                                // Attribute 3 starts with the path size in 16-bit words, followed
                                // by the path itself; a count of 2 means a 4-byte path.
                                ushort count = reader.ReadUInt16();
                                m_linkPath = new byte[count * 2];
                                reader.Read(m_linkPath, 0, count * 2);
                            }
                            break;
                    }

                    // Runs after any handled reply for this instance, not just attribute 3; with
                    // ReadCommsOnly set, the path is read without touching DeviceInfo.
                    if (!ReadCommsOnly)
                    {
                        CreateCommunicationObj();
                    }
                }
            }

            public override byte[] ToPacket(ICIPServiceCommand cmd)
            {
                throw new NotImplementedException();
            }

            private void CreateCommunicationObj()
            {
                // Both switches key on the path's class and use its instance, so a port and the
                // objects it creates share one instance number.
                CIPTypeInfo typeInfo = ParseTypeFromPath(m_linkPath);

                ObjectType type = (ObjectType)typeInfo.ClassCode;
                ushort instance = typeInfo.Instance;

                // The first switch creates the physical link object: a serial port for Serial and
                // Modbus, an Ethernet link for Ethernet_IP. Each is added only if DeviceInfo holds
                // none for that GUID and instance, so repeated uploads do not duplicate it. USB,
                // DeviceNet and unlisted class codes create nothing.
                switch (type)
                {
                    case ObjectType.Serial:
                    case ObjectType.Modbus:
                        if (DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, instance) == null)
                        {
                            SerialPortObject serialObj = new SerialPortObject(instance);
                            DeviceInfo.Instance.SetObject(serialObj);                            
                        }
                        break;

                    case ObjectType.Ethernet_IP:
                        if (DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_EthernetLink, instance) == null)
                        {
                            EthernetLinkObject ethernetObj = new EthernetLinkObject(instance);                            
                            DeviceInfo.Instance.SetObject(ethernetObj);
                        }
                        break;
                }
                // The second switch adds protocol objects on top of the link: DF1 for Serial, a
                // Modbus serial link for Modbus, and TCP/IP for Ethernet_IP, each with the same
                // existence check.
                switch (type)
                {
                    case ObjectType.Serial:
                        if (DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_DF1, instance) == null)
                        {
                            DF1ComDriverObject df1Obj = new DF1ComDriverObject(instance);                            
                            DeviceInfo.Instance.SetObject(df1Obj);
                        }

                        // ASCII is added only when a controller is known and it is not a Micro810.
                        if (DeviceInfo.Instance.Controller != null && !DeviceInfo.Instance.Controller.IsMicro810() && DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_ASCII, instance) == null)
                        {
                            ASCIIComDriverObject asciiObj = new ASCIIComDriverObject(instance);

                            DeviceInfo.Instance.SetObject(asciiObj);
                        }
                        break;

                    case ObjectType.Modbus:
                        if (DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_Modbus, instance) == null)
                        {
                            ModbusSerialLinkObject modbusObj = new ModbusSerialLinkObject(instance);

                            DeviceInfo.Instance.SetObject(modbusObj);
                        }
                        break;

                    case ObjectType.Ethernet_IP:
                        if (DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_TCPIP, instance) == null)
                        {
                            TCPIPObject tcpipObj = new TCPIPObject(instance);
                            DeviceInfo.Instance.SetObject(tcpipObj);
                        }
                        break;
                }
            }
            #endregion

            #region Service Conversions

            public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
            {
                List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();

                // Only Get yields a command; any other action returns an empty list.
                if (action == SuperTDBConstants.GUID_Get)
                {
                    cmdList = GetLinkObject();
                }
                return cmdList;
            }

            public List<ICIPServiceCommand> GetLinkObject()
            {
                List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();  
                // Requests attribute 3, the link path, which FromPacket decodes.
                cmdList.Add(GetAttributeSingle(Instance, 3, FromPacket));
                return cmdList;
            }
            #endregion

            public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
            {
                if (uploadDownloadType == eUploadDownload.UPLOAD)
                {
                    // Upload maps to the Get action, which reads the link path; other transfer
                    // types return null.
                    return new UploadDownloadInfo(
                        eUploadDownload.UPLOAD
                        , new List<Guid>() { SuperTDBConstants.GUID_Get }
                        , 2);
                }

                return null;
            }

            #region Privates

            /// <summary>
            /// Raw link path bytes from attribute 3, used by GetTypeInfo and
            /// CreateCommunicationObj.
            /// </summary>
            byte []m_linkPath;
            #endregion
        }

        #endregion

        #region Privates

        /// <summary>
        /// Filled only by attribute 9 parsing in FromPacket.
        /// </summary>
        private GenericCollectionTypeDescriptor<PortInstance> portInstances_ = new GenericCollectionTypeDescriptor<PortInstance>();

        #endregion
    }
}
