/*
 * Models one Modbus serial link as a CIPObject created with code 70, and converts it both ways
 * between in-memory settings and the byte payloads exchanged with a controller. Actions arrive as
 * GUIDs through ActionToServiceConversion, which turns Set, Get, Reset and GetAndClear into lists
 * of CIP service requests built from the current property values. Replies to the Get requests come
 * back through FromPacket, which threads one shared offset through the nested types' SetData
 * methods in a fixed wire order. Each nested type owns a fixed byte size, a parser and, if
 * writable, an explicit byte[] conversion used by the Set path. Equals compares every part, while
 * CompareTo checks only the subset needed to match an online device.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Holds the settings, status and counters of one serial link instance. Both constructors fill
    /// every sub-object, and the byte conversions and comparisons call into those sub-objects
    /// directly. FromPacket also recreates any sub-object that was set to null before it parses
    /// into it.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ModbusSerialLinkObject : CIPObject, IComparable
    {
        /// <summary>
        /// Creates instance 2 with these defaults: response timer 200, unit address 1, reset type
        /// CyclingPower (0), and each nested type's own defaults. No constructor sets ModbusRole,
        /// so it stays at the enum's zero value, Modbus_Master. The reset and get-and-clear
        /// handlers are registered in ActionDictionary here, so each object answers those two
        /// action GUIDs through PerformReset and PerformGetAndClear.
        /// </summary>
        public ModbusSerialLinkObject(): base(70, 2)
        {
            ActionDictionary.Add(SuperTDBConstants.GUID_Reset, PerformReset);
            ActionDictionary.Add(SuperTDBConstants.GUID_GetAndClear, PerformGetAndClear);
            LinkStatus = new CLinkStatus();
            Capabilities = new CCapabilities();
            Characteristics = new CCharacteristics();
            UnitIdRange = new CUnitIdRange();
            ResponseTimer = 200;
            Delay = new CDelay();
            LinkCounters = new CLinkCounters();
            UnitAddress = 1;                        // Default      Value
            HybridModeParameters = new HybridModeParams();
            ResetType = (byte)eResetType.CyclingPower;
        }

        /// <summary>
        /// Does the same set-up as the parameterless constructor, but the caller chooses the
        /// instance number. The two bodies must stay in step: a default changed in only one of them
        /// makes objects built the two ways compare unequal under Equals and CompareTo.
        /// </summary>
        public ModbusSerialLinkObject(UInt16 instance)
            : base(70, instance)
        {
            ActionDictionary.Add(SuperTDBConstants.GUID_Reset, PerformReset);
            ActionDictionary.Add(SuperTDBConstants.GUID_GetAndClear, PerformGetAndClear);
            LinkStatus = new CLinkStatus();
            Capabilities = new CCapabilities();
            Characteristics = new CCharacteristics();
            UnitIdRange = new CUnitIdRange();
            ResponseTimer = 200;
            Delay = new CDelay();
            LinkCounters = new CLinkCounters();
            UnitAddress = 1;                        // Default      Value
            HybridModeParameters = new HybridModeParams();
            ResetType = (byte)eResetType.CyclingPower;
        }

        /// <summary>
        /// Read-only status block from the device, bytes 0-7 of the all-attributes reply.
        /// SetToServiceConversion never includes it, so it is only ever read.
        /// </summary>
        [Description("LinkStatus")]
        [Category("Modbus Serial Link Object Settings")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CLinkStatus LinkStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Support masks reported by the device, bytes 8-19 of the all-attributes reply. Like
        /// LinkStatus, it is parsed but not part of the Set requests.
        /// </summary>
        [Description("Capabilities")]
        [Category("Modbus Serial Link Object Settings")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CCapabilities Capabilities
        {
            get;
            set;
        }

        /// <summary>
        /// The chosen serial settings, bytes 20-32 of the all-attributes reply.
        /// SetToServiceConversion sends them as attribute 3.
        /// </summary>
        [Description("Characteristics")]
        [Category("Modbus Serial Link Object Settings")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CCharacteristics Characteristics
        {
            get;
            set;
        }

        /// <summary>
        /// Bytes 33-34 of the all-attributes reply, sent back as the two-byte attribute 4.
        /// </summary>
        [Description("Provides a range of valid Unit Id values for the network")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("Modbus Serial Link Object Settings")]
        public CUnitIdRange UnitIdRange
        {
            get;
            set;
        }

        /// <summary>
        /// Read inline from bytes 35-38 of the all-attributes reply and sent as the four-byte
        /// attribute 5. Both directions use BitConverter's host byte order. The default is 200.
        /// </summary>
        [Category("Modbus Serial Link Object Settings")]
        [Description("Min amount of time Modbus client waits for a response from the server before a new transmission can begin. This value is independent of the CIP timeout mechanism")]
        public UInt32 ResponseTimer
        {
            get;
            set;
        }

        /// <summary>
        /// The five delay values, bytes 39-58 of the all-attributes reply, sent as the 20-byte
        /// attribute 6.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("Modbus Serial Link Object Settings")]
        public CDelay Delay
        {
            get;
            set;
        }

        /// <summary>
        /// Traffic counters, bytes 59-102 of the all-attributes reply. They have no byte[]
        /// conversion and are not in the Set list, so they only ever flow from the device into this
        /// object.
        /// </summary>
        [Category("Modbus Serial Link Object Settings")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CLinkCounters LinkCounters
        {
            get;
            set;
        }

        /// <summary>
        /// Not part of the all-attributes block. It travels with ModbusRole as the two-byte
        /// attribute 100, UnitAddress first. VerifyUnitAddress checks its range only when the role
        /// is not Modbus_Master.
        /// </summary>
        [Category("Modbus Serial Link Object Settings")]
        [Description("Unit Id if configured as Modbus Server (slave)")]
        public byte UnitAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Second byte of attribute 100. FromPacket casts it straight from the received byte, so a
        /// code outside eModbusRole is kept as an unnamed enum value rather than rejected.
        /// </summary>
        [Description("Role of Modbus Port")]
        [Category("Modbus Serial Link Object Settings")]
        public eModbusRole ModbusRole
        {
            get;
            set;
        }
        
        /// <summary>
        /// Sent and read as the six-byte attribute 101 through its own Get and Set requests,
        /// separately from the all-attributes block.
        /// </summary>
        [Description("Parameters effective only when “Hybrid Mode” is selected in attribute #100")]
        [Category("Modbus Serial Link Object Settings")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public HybridModeParams HybridModeParameters
        {
            get;
            set;
        }
        
        /// <summary>
        /// The single payload byte of the reset request built by ResetToServiceConversion, shown in
        /// hex in the property grid. No reply writes it, but Equals and CompareTo both include it.
        /// </summary>
        [Category("Todo: Not sure what category this should be in...")]
        [TypeConverter(typeof(HexTypeConverter))]
        public byte ResetType
        {
            get;
            set;
        }

        #region Public Properties
        /// <summary>
        /// Minimum length of an all-attributes reply that FromPacket accepts. It is the sum of the
        /// parsed parts in reply order: 8 + 12 + 13 + 2 + 4 (ResponseTimer) + 20 + 44 = 103 bytes.
        /// UnitAddress, ModbusRole, HybridModeParameters and ResetType are not in that reply and
        /// are left out.
        /// </summary>
        [Browsable(false)]
        public int dataSize
        {
            get
            {
                return LinkStatus.dataSize +
                    Capabilities.dataSize +
                    Characteristics.dataSize +
                    UnitIdRange.dataSize +
                    4 +
                    Delay.dataSize +
                    LinkCounters.dataSize;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns the Modbus GUID from SuperTDBConstants as this object's kind identifier.
        /// </summary>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_Modbus;
        }

        /// <summary>
        /// Upload always returns an info object naming the Get action, so reads go through
        /// GetToServiceConversion. Download names the Set action only when a serial port object
        /// with this object's CIPInstance() exists and its ComDriver is MODBUS_RTU. Every other
        /// download case falls through to return null.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                // The lookup uses this object's own CIPInstance(), which pairs the link with the
                // serial port object of the same instance. Because the cast is a direct cast, a
                // found object of another type would throw InvalidCastException instead of
                // yielding null.
                SerialPortObject serialPortObject = (SerialPortObject)DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, CIPInstance());
                if (serialPortObject != null)
                {
                    if (serialPortObject.ComDriver == SerialPortObject.eComDriver.MODBUS_RTU)
                    {
                        return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Set }, 5);
                    }
                }
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Get }, 7);
            }
            return null;
        }

        /// <summary>
        /// Parses a reply payload into this object, choosing the layout from the command's service
        /// code and attribute. Service code 1 is the all-attributes layout. Code 14 with attribute
        /// 100 fills the unit address and role pair, and with attribute 101 the hybrid parameters.
        /// Any other combination is accepted and changes nothing. A null command throws
        /// ArgumentNullException.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException();
            }

            // An empty array also throws ArgumentNullException here, not ArgumentException, so
            // callers see the same exception type for null and empty data.
            if (data == null || data.Count() <= 0)
            {
                throw new ArgumentNullException();
            }

            if (cmd.ServiceCode() == 1)
            {
                #region GetAttributeAll
                // The whole 103-byte layout must be present before any field is written. A short
                // reply throws ArgumentException and leaves every current value untouched. Longer
                // replies are allowed, and bytes past offset 103 are ignored.
                if (data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }

                // A setter can leave a sub-object null, so each one is recreated just before it is
                // parsed, giving SetData a target. The order of the SetData calls below is the
                // wire order and must match the order summed in dataSize.
                if (LinkStatus == null)
                {
                    LinkStatus = new CLinkStatus();
                }

                // One offset is passed by reference through every part, and each SetData reads at
                // the offset and advances it by its own size. Traced from 0, it reaches 8 after
                // LinkStatus, 20 after Capabilities, 33 after Characteristics and 35 after
                // UnitIdRange.
                int offset = 0;
                LinkStatus.SetData(data, ref offset);

                if (Capabilities == null)
                {
                    Capabilities = new CCapabilities();
                }

                Capabilities.SetData(data, ref offset);

                if (Characteristics == null)
                {
                    Characteristics = new CCharacteristics();
                }
                Characteristics.SetData(data, ref offset);

                if (UnitIdRange == null)
                {
                    UnitIdRange = new CUnitIdRange();
                }

                UnitIdRange.SetData(data, ref offset);
                // ResponseTimer has no wrapper type, so it is read inline from bytes 35-38 and the
                // offset is advanced by hand. Without the += 4, Delay and LinkCounters would be
                // read four bytes too early.
                ResponseTimer = BitConverter.ToUInt32(data, offset);
                offset += 4;

                if (Delay == null)
                {
                    Delay = new CDelay();
                }

                Delay.SetData(data, ref offset);

                if (LinkCounters == null)
                {
                    LinkCounters = new CLinkCounters();
                }

                LinkCounters.SetData(data, ref offset);
                #endregion
            }
            else if (cmd.ServiceCode() == 14 && cmd.Attribute() == 100)
            {
                // Attribute 100 reply: byte 0 is UnitAddress and byte 1 is the role, the same
                // order SetToServiceConversion sends. Fewer than two bytes throws
                // ArgumentException before either field changes.
                if (data.Count() < 2)
                {
                    throw new ArgumentException();
                }
                UnitAddress = data[0];
                ModbusRole = (eModbusRole)data[1];
            }
            else if (cmd.ServiceCode() == 14 && cmd.Attribute() == 101)
            {
                // This check rejects only an empty reply. HybridModeParams.SetData then throws
                // ArgumentException for anything shorter than its 6 bytes, again before any field
                // changes.
                if (data.Count() < 1)
                {
                    throw new ArgumentException();
                }

                if (HybridModeParameters == null)
                {
                    HybridModeParameters = new HybridModeParams();
                }
                HybridModeParameters.SetData(data);
            }
        }

        /// <summary>
        /// Returns null for every command. The write payloads are built directly in
        /// SetToServiceConversion from the nested types' explicit byte[] conversions.
        /// </summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            return null;
        }

        /// <summary>
        /// Maps an action GUID to the CIP requests that carry it out. Set, Reset, Get and
        /// GetAndClear have their own builders below, and any other GUID goes to the base class.
        /// Each call builds a new list from the property values at that moment, so a later change
        /// to a property is not reflected in a list already returned.
        /// </summary>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (action == SuperTDBConstants.GUID_Set)
            {
                return SetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_Reset)
            {
                return ResetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_Get)
            {
                return GetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_GetAndClear)
            {
                return GetAndClearToServiceConversion();
            }
            else
            {
                return base.ActionToServiceConversion(action);
            }
        }

        #endregion

        #region Perform

        /// <summary>
        /// Registered for GUID_Reset by both constructors. It hands the action's verb and this
        /// object to CIPConnectionWrapper.ExecuteAction unchanged.
        /// </summary>
        private void PerformReset(IConfigAction action)
        {
            CIPConnectionWrapper.ExecuteAction(action.Verb, this);
        }

        #endregion

        #region ActionToServiceConversions
        /// <summary>
        /// Builds one no-reply request named ModbusReset whose only payload byte is ResetType, for
        /// example {0x00} for the default CyclingPower. It passes the literal 70, the same value
        /// the constructors give the base, whereas the get-and-clear request uses ClassCode.
        /// </summary>
        private List<ICIPServiceCommand> ResetToServiceConversion()
        {
            return new List<ICIPServiceCommand>() {
                new CIPObject.CIPServiceRequestNoReply("ModbusReset", 5, 70, Instance, 0, new byte[] { ResetType })
            };
        }

        /// <summary>
        /// Registered for GUID_GetAndClear by both constructors. It passes the verb and this object
        /// to CIPConnectionWrapper.ExecuteAction, the same way PerformReset does.
        /// </summary>
        private void PerformGetAndClear(IConfigAction action)
        {
            CIPConnectionWrapper.ExecuteAction(action.Verb, this);
        }

        /// <summary>
        /// Builds one no-reply request named ModbusGetAndClear with service 75, attribute 7 and no
        /// payload. Unlike the Get requests, it is given no FromPacket callback, so nothing in this
        /// object is updated from it.
        /// </summary>
        private List<ICIPServiceCommand> GetAndClearToServiceConversion()
        {
            return new List<ICIPServiceCommand>() {
                new CIPObject.CIPServiceRequestNoReply("ModbusGetAndClear", 75, ClassCode, Instance, 7, null),
            };
        }

        /// <summary>
        /// Builds three reads, each routed back to FromPacket. The all-attributes read fills the
        /// 103-byte block, and the single reads of attributes 100 and 101 fill the role pair and
        /// the hybrid parameters, which that block does not carry. Together they refresh every
        /// property except ResetType.
        /// </summary>
        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            return new List<ICIPServiceCommand>() {
                GetAttributesAll(Instance, FromPacket),
                GetAttributeSingle(Instance, 100, FromPacket),
                GetAttributeSingle(Instance, 101, FromPacket)
            };
        }

        /// <summary>
        /// Builds one SetAttributeSingle per writable attribute, 3, 4, 5, 6, 100 and 101, from the
        /// current values. With defaults the payloads are 13, 2, 4, 20, 2 and 6 bytes long.
        /// Attribute 5 then holds 200 as C8 00 00 00 on a little-endian machine, and attribute 100
        /// is {1, 0}, unit address 1 as Modbus_Master.
        /// </summary>
        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            List<ICIPServiceCommand> retList = new List<ICIPServiceCommand>();
            // The nested types' explicit byte[] operators do the serialising. They read their
            // argument's fields directly, so each sub-object must be non-null at this point.
            byte[] characteristics = (byte[])this.Characteristics;
            byte[] unitIdRange = (byte[])this.UnitIdRange;
            byte[] responseTimer = BitConverter.GetBytes(ResponseTimer);
            byte[] delay = (byte[])this.Delay;
            // Packs UnitAddress and then the role byte, the order FromPacket reads back for
            // attribute 100.
            byte[] modbusRole = new byte[] { UnitAddress, (byte)ModbusRole };
            byte[] hybridParameters = (byte[])HybridModeParameters;

            retList.Add(SetAttributeSingle(Instance, 3, characteristics));
            retList.Add(SetAttributeSingle(Instance, 4, unitIdRange));
            retList.Add(SetAttributeSingle(Instance, 5, responseTimer));
            retList.Add(SetAttributeSingle(Instance, 6, delay));
            retList.Add(SetAttributeSingle(Instance, 100, modbusRole));
            retList.Add(SetAttributeSingle(Instance, 101, hybridParameters));
            return retList;
        }

        #endregion

        #region Common
        
        /// <summary>
        /// Returns the base CIPObject's hash code unchanged.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns true only when the base CIPObject parts are equal and every setting, status
        /// block, counter set and the reset type match, each nested part through its own Equals.
        /// The same reference returns true at once. If base.Equals passes for an argument of
        /// another type, the as-cast yields null and the result stays false. LinkStatus and
        /// LinkCounters are included, so the same configuration with different live counters is not
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool returnValue = false;
            if (base.Equals(obj))
            {
                ModbusSerialLinkObject modbusLinkObjObj = obj as ModbusSerialLinkObject;

                if (modbusLinkObjObj != null)
                {
                    returnValue = (
                                    Capabilities.Equals(modbusLinkObjObj.Capabilities)
                                    && Characteristics.Equals(modbusLinkObjObj.Characteristics)
                                    && dataSize == modbusLinkObjObj.dataSize
                                    && Delay.Equals(modbusLinkObjObj.Delay)
                                    && HybridModeParameters.Equals(modbusLinkObjObj.HybridModeParameters)
                                    && LinkCounters.Equals(modbusLinkObjObj.LinkCounters)
                                    && LinkStatus.Equals(modbusLinkObjObj.LinkStatus)
                                    && ModbusRole == modbusLinkObjObj.ModbusRole
                                    && ResetType == modbusLinkObjObj.ResetType
                                    && ResponseTimer == modbusLinkObjObj.ResponseTimer
                                    && UnitAddress == modbusLinkObjObj.UnitAddress
                                    && UnitIdRange.Equals(modbusLinkObjObj.UnitIdRange)
                            );
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns false only when the role is non-zero (Modbus_Slave or Hybrid_Mode) and
        /// UnitAddress lies outside the inclusive PPICDConstants minimum to maximum range. In
        /// Modbus_Master role any address passes, because the address is not checked at all. For
        /// example, Hybrid_Mode with an address below the minimum fails.
        /// </summary>
        public bool VerifyUnitAddress()
        {
            if (ModbusRole != 0)
            {
                // if we are slave
                if (UnitAddress < PPICDConstants.MBChanelConfigUnitAddressMin ||
                    UnitAddress > PPICDConstants.MBChanelConfigUnitAddressMax)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Entry point for the non-generic IComparable. Any argument that is not a
        /// ModbusSerialLinkObject throws ArgumentException, and null does too because `is` is false
        /// for null. A matching argument goes to the typed CompareTo.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (!(obj is ModbusSerialLinkObject))
            {
                throw new ArgumentException("Argument not a ModbusSerialLinkObject");
            }

            ModbusSerialLinkObject onlineObj = obj as ModbusSerialLinkObject;
            return this.CompareTo(onlineObj);
        }

        /// <summary>
        /// Tests whether this object matches an online one rather than ordering the two: the result
        /// is 0 for a match and -1 otherwise, never positive. The same reference gives 0 at once. A
        /// failing base.Equals gives -1 before any field is compared. If base.Equals passes for a
        /// null argument, the null check leaves the result false, which also gives -1.
        /// </summary>
        public int CompareTo(ModbusSerialLinkObject onlineLinkObj)
        {
            if (Object.ReferenceEquals(this, onlineLinkObj))
            {
                return 0;
            }

            bool returnValue = false;

            if (!base.Equals(onlineLinkObj))
            {
                return -1;
            }

            if (onlineLinkObj != null)
            {
                // Compares a narrower set than Equals. Characteristics goes through
                // CompareDiagnoseCharacteristicsObj, which ignores data rate, parity, data bits
                // and stop bits. LinkStatus, Capabilities and LinkCounters are left out entirely,
                // so device status and traffic counts do not break a match. Delay, hybrid
                // parameters, role, reset type, response timer, unit address and unit id range
                // must all be equal.
                returnValue = 
                    Characteristics.CompareDiagnoseCharacteristicsObj(onlineLinkObj.Characteristics)
                    && dataSize == onlineLinkObj.dataSize
                    && Delay.Equals(onlineLinkObj.Delay)
                    && HybridModeParameters.Equals(onlineLinkObj.HybridModeParameters)
                    && ModbusRole == onlineLinkObj.ModbusRole
                    && ResetType == onlineLinkObj.ResetType
                    && ResponseTimer == onlineLinkObj.ResponseTimer
                    && UnitAddress == onlineLinkObj.UnitAddress
                    && UnitIdRange.Equals(onlineLinkObj.UnitIdRange);
            }

            if (returnValue)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        #endregion

        #region Definitions
        /// <summary>
        /// The byte sent as the second byte of attribute 100. Each later member aliases one of the
        /// first three values, so a switch cannot list an alias and its target as separate cases,
        /// and ToString of such a value may return either name.
        /// </summary>
        public enum eModbusRole : byte
        {
            Modbus_Master = 0x00,
            Modbus_Slave = 0x01,
            Hybrid_Mode = 0x02,
            // Added for 136: its names for the values above.
            ModbusMaster = Modbus_Master,
            ModbusSlave = Modbus_Slave,
            Hybrid = Hybrid_Mode,
            Client = Modbus_Master,
            Slave = Modbus_Slave,
        }

        /// <summary>
        /// Cast to the single payload byte of the reset request. CyclingPower (0) is the
        /// constructors' default.
        /// </summary>
        public enum eResetType : byte
        {
            CyclingPower = 0x00,
            OutOfBox = 0x01,
            OutOfBoxButKeepCharacteristics = 0x02
        }

        /// <summary>
        /// Bit flags in the same positions the DataRate_ properties of CCapabilities.CDataRatesMask
        /// test: 110 at bit 0 up to 921600 at bit 17. These describe a support mask, unlike
        /// eDataRates, whose values are the rates themselves.
        /// </summary>
        public enum eDataRates_Mask : UInt32
        {
            DataRate_110 = 0x0001,
            DataRate_300 = 0x0002,
            DataRate_600 = 0x0004,
            DataRate_1200 = 0x0008,
            DataRate_2400 = 0x0010,
            DataRate_4800 = 0x0020,
            DataRate_9600 = 0x0040,
            DataRate_14400 = 0x0080,
            DataRate_19200 = 0x0100,
            DataRate_28800 = 0x0200,
            DataRate_38400 = 0x0400,
            DataRate_56000 = 0x0800,
            DataRate_57600 = 0x1000,
            DataRate_115200 = 0x2000,
            DataRate_128000 = 0x4000,
            DataRate_256000 = 0x8000,
            DataRate_460800 = 0x10000,
            DataRate_921600 = 0x20000
        }

        /// <summary>
        /// Flag bits matching CParityMask. Odd is 0x04 here but 3 in eParity, so a parity mask bit
        /// and a Characteristics parity value cannot be converted into each other by a plain cast.
        /// </summary>
        public enum eParity_Mask : byte
        {
            Even = 0x01,
            None = 0x02,
            Odd = 0x04
        }

        /// <summary>
        /// Flag bits matching CDataBitsMask: bit 0 for 7 data bits, bit 1 for 8. eDataBits instead
        /// stores the bit count itself.
        /// </summary>
        public enum eDataBits_Mask : byte
        {
            _7Bits = 0x01,
            _8Bits = 0x02
        }

        /// <summary>
        /// Flag bits matching CStopBitsMask: bit 0 for one stop bit, bit 1 for two. eStopBits
        /// stores the count itself.
        /// </summary>
        public enum eStopBits_Mask : byte
        {
            _1Bit = 0x01,
            _2Bits = 0x02
        }

        /// <summary>
        /// Flag bits matching CMediaMask, from RS232_3_Wire at bit 0 to RS485_2_Wire at bit 4.
        /// These are mask positions, not eMedia codes: 0x04 here is RS422_4_Wire, which eMedia
        /// numbers 3.
        /// </summary>
        public enum eMeida_Mask : byte
        {
            RS232_3_Wire = 0x01,
            RS232_RTS_CTS = 0x02,
            RS422_4_Wire = 0x04,
            RS484_4_Wire = 0x08,
            RS485_2_Wire = 0x10
        }

        /// <summary>
        /// Each value equals its baud rate, so a cast to uint gives the four bytes that
        /// CCharacteristics writes. CCharacteristics defaults to 19200.
        /// </summary>
        public enum eDataRates : UInt32
        {
            DataRate_110 = 110,
            DataRate_300 = 300,
            DataRate_600 = 600,
            DataRate_1200 = 1200,
            DataRate_2400 = 2400,
            DataRate_4800 = 4800,
            DataRate_9600 = 9600,
            DataRate_14400 = 14400,
            DataRate_19200 = 19200,
            DataRate_28800 = 28800,
            DataRate_38400 = 38400,
            DataRate_56000 = 56000,
            DataRate_57600 = 57600,
            DataRate_115200 = 115200,
            DataRate_128000 = 128000,
            DataRate_256000 = 256000,
            DataRate_4608200 = 460800,
            DataRate_921600 = 921600
        }

        /// <summary>
        /// Sequential codes stored as one byte in Characteristics. Even (1) is the default.
        /// </summary>
        public enum eParity : byte
        {
            Even = 1,
            None = 2,
            Odd = 3
        }

        /// <summary>
        /// The data-bit count stored as one byte in Characteristics; the default is 8.
        /// </summary>
        public enum eDataBits : byte
        {
            _7Bits = 7,
            _8Bits = 8
        }

        /// <summary>
        /// The stop-bit count stored as one byte in Characteristics; the default is 1.
        /// </summary>
        public enum eStopBits : byte
        {
            _1Bit = 1,
            _2Bits = 2
        }

        /// <summary>
        /// One-byte medium code in Characteristics, RS485_3_Wire (5) by default. Aliases compare
        /// equal to the members they name, so code that tests a received byte sees them as the same
        /// medium.
        /// </summary>
        public enum eMedia : byte
        {
            RS232_3_Wire = 1,
            RS232_RTS_CTS = 2,
            RS422_4_Wire = 3,
            RS485_4_Wire = 4,
            RS485_3_Wire = 5,
            // Added for 136 and 106: their names for the values above, by 136's captions (RS232 and RS485 3-wire;
            // RS485_NoFC and RS485_Half_Duplex are 3-wire RS485); RS485_FC, InternalRJ45 and MMI match none and
            // have no value given: the next free values.
            RS485_3Wire = RS485_3_Wire,
            RS232_3Wire = RS232_3_Wire,
            RS232 = RS232_3_Wire,
            RS232_CTS = RS232_RTS_CTS,
            RS422 = RS422_4_Wire,
            RS485_FC = 6,
            RS485_NoFC = RS485_3_Wire,
            RS232_With_RTSCTS = RS232_RTS_CTS,
            RS485_4Wire = RS485_4_Wire,
            RS232_No_RTSCTS = RS232_3_Wire,
            RS485_Half_Duplex = RS485_3_Wire,
            InternalRJ45 = 7,
            MMI = 8,
        }

        /// <summary>
        /// The last byte of the Characteristics payload. Modbus_RTU (1) is the default.
        /// </summary>
        public enum eProtocol : byte
        {
            Modbus_RTU = 1,
            Modbus_ASCII = 2
        }

        /// <summary>
        /// Bit values the ControlTypes getters in CCharacteristics test. A value can combine
        /// several bits: for example, 0x01 | 0x08 = 0x09 means port enabled with RS485 termination.
        /// </summary>
        public enum eControlTypes : UInt32
        {
            Port_Eanble = 0x01,
            Enable_Wait_CTS = 0x02,
            RS485_Bias_Enable = 0x04,
            RS485_Termination_Enable = 0x08
        }

        /// <summary>
        /// Same bit positions as eControlTypes, applied to the support mask.
        /// CCapabilities.CControlTypeMask's getters test these positions with literal numbers.
        /// </summary>
        public enum eControlTypes_Mask : UInt32
        {
            Media = 0x01,
            RS232_RTS_CTS = 0x02,
            RS485_Bias = 0x04,
            RS485_Termination = 0x08
        }

        /// <summary>
        /// Eight-byte status block: a four-byte status word wrapped in CStatusValue for bit access,
        /// followed by a four-byte mask. Both are read in BitConverter's host byte order.
        /// </summary>
        [Serializable]
        public class CLinkStatus
        {
            /// <summary>
            /// Raw mask word from bytes 4-7 of the block, exposed read-only in hex through
            /// StatusMask.
            /// </summary>
            private UInt32 m_mask;

            public CLinkStatus()
            {
                StatusValue = new CStatusValue();
            }

            /// <summary>
            /// Builds the block from raw words. For example, a value of 0x01 reports LinkHealth
            /// true and ErrorType The_link_May_Self_Heal_In_Time, whatever the mask is.
            /// </summary>
            public CLinkStatus(UInt32 value, UInt32 mask)
            {
                StatusValue = new CStatusValue(value);
                m_mask = mask;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CStatusValue StatusValue
            {
                get;
                set;
            }

            [ReadOnlyAttribute(true)]
            [TypeConverter(typeof(HexTypeConverter))]
            public UInt32 StatusMask
            {
                get
                {
                    return m_mask;
                }
                set
                {
                    m_mask = value;
                }
            }

            /// <summary>
            /// Fixed at 8. SetData's bounds checks and the outer dataSize sum both use it.
            /// </summary>
            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return 8;
                }
            }

            /// <summary>
            /// Bit view over one 32-bit status word: bit 0 is LinkHealth, bits 1-2 are ErrorType,
            /// and bits 3-8 are single flags. Each setter changes only its own bits and leaves the
            /// rest of the word as it was.
            /// </summary>
            [Serializable]
            public class CStatusValue
            {
                private UInt32 m_value;

                public CStatusValue()
                {
                }

                public CStatusValue(UInt32 value)
                {
                    m_value = value;
                }

                [ReadOnlyAttribute(true)]
                public bool LinkHealth
                {
                    get
                    {
                        return ((m_value & 1) != 0);
                    }
                    set
                    {
                        // Clearing ANDs with 0xfffffffe, every bit except bit 0, so the other
                        // status flags survive.
                        m_value = value ? (m_value |
                                          1) :
                                          (m_value & 0xfffffffe);
                    }
                }

                [ReadOnlyAttribute(true)]
                public eErrorType ErrorType
                {
                    get
                    {
                        // Takes bits 1 and 2 shifted down to 0..3. For example, a word of 0x05 has
                        // bits 0 and 2 set, and (0x05 & 0x06) >> 1 = 2, which is Unrecoverable.
                        return (eErrorType)((m_value & 0x06) >> 1);
                    }
                    set
                    {
                        // 0xfffffff9 clears bits 1 and 2 before the new code is ORed in, and the
                        // ORed value is the getter's code shifted left by one (1 → 0x02, 2 →
                        // 0x04). Reserved and any out-of-range value fall to default and become
                        // 0x06, which reads back as Reserved (3).
                        switch (value)
                        {
                            case eErrorType.Recoverable_With_Manual_Service:
                                {
                                    m_value = (m_value & 0xfffffff9) |
                                              0x02;
                                    break;
                                }
                            case eErrorType.The_link_May_Self_Heal_In_Time:
                                {
                                    m_value = (m_value & 0xfffffff9);
                                    break;
                                }
                            case eErrorType.Unrecoverable:
                                {
                                    m_value = (m_value & 0xfffffff9) |
                                              0x04;
                                    break;
                                }
                            default:
                                {
                                    m_value = (m_value & 0xfffffff9) |
                                              0x06;
                                    break;
                                }
                        }
                    }
                }

                /// <summary>
                /// Bits 3 to 8 are independent flags. Each getter tests one bit, and each setter
                /// ORs the bit in or ANDs with its complement: Multi_Drop 0x08, RS232_DSR 0x10,
                /// RS232_CTS 0x20, RS232_CDC 0x40, RS485_Bias_Enabled 0x80,
                /// RS485_Termination_Enabled 0x100. The read-only attribute affects only the
                /// property grid; code can still set them.
                /// </summary>
                [ReadOnlyAttribute(true)]
                public bool Multi_Drop
                {
                    get
                    {
                        return ((m_value & 0x08) != 0);
                    }
                    set
                    {
                        m_value = value ? (m_value |
                                          0x08) :
                                          (m_value & 0xfffffff7);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS232_DSR
                {
                    get
                    {
                        return ((m_value & 0x10) != 0);
                    }
                    set
                    {
                        m_value = value ? (m_value |
                                          0x10) :
                                          (m_value & 0xffffffef);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS232_CTS
                {
                    get
                    {
                        return ((m_value & 0x20) != 0);
                    }
                    set
                    {
                        m_value = value ? (m_value |
                                          0x20) :
                                          (m_value & 0xffffffdf);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS232_CDC
                {
                    get
                    {
                        return ((m_value & 0x40) != 0);
                    }
                    set
                    {
                        m_value = value ? (m_value |
                                          0x40) :
                                          (m_value & 0xffffffbf);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS485_Bias_Enabled
                {
                    get
                    {
                        return ((m_value & 0x80) != 0);
                    }
                    set
                    {
                        m_value = value ? (m_value |
                                          0x80) :
                                          (m_value & 0xffffff7f);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS485_Termination_Enabled
                {
                    get
                    {
                        return ((m_value & 0x100) != 0);
                    }
                    set
                    {
                        m_value = value ? (m_value |
                                          0x100) :
                                          (m_value & 0xfffffeff);
                    }
                }

                /// <summary>
                /// The raw word, hidden from the property grid. Equals compares only this value, so
                /// two views holding the same word are equal however they were built.
                /// </summary>
                [Browsable(false)]
                public UInt32 Value
                {
                    get
                    {
                        return m_value;
                    }
                    set
                    {
                        m_value = value;
                    }
                }

                /// <summary>
                /// Reads the word from bytes 0-3. A null array or one shorter than 4 bytes throws
                /// ArgumentException.
                /// </summary>
                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x04)
                    {
                        throw new ArgumentException();
                    }
                    m_value = BitConverter.ToUInt32(data, 0);
                }

                /// <summary>
                /// Reads at the offset and advances it by 4. Every offset-taking SetData in this
                /// file follows this contract, which is what lets the callers chain them.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x04)
                    {
                        throw new ArgumentException();
                    }

                    m_value = BitConverter.ToUInt32(data, offset);
                    offset += 4;
                }

                /// <summary>
                /// Compares raw words only. Null or an object of another type gives false.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    bool retValue = false;
                    if (obj != null)
                    {
                        CStatusValue objP = obj as CStatusValue;
                        if (objP != null)
                        {
                            retValue = (Value == objP.Value);
                        }
                    }
                    return retValue;
                }
            }

            /// <summary>
            /// Two-bit codes that the ErrorType property stores at bits 1-2 of the status word.
            /// </summary>
            public enum eErrorType : byte
            {
                The_link_May_Self_Heal_In_Time = 0x00,
                Recoverable_With_Manual_Service = 0x01,
                Unrecoverable = 0x02,
                Reserved = 0x03,
            }

            /// <summary>
            /// Parses a standalone 8-byte block from the start of the array: the status word from
            /// bytes 0-3, then the mask from bytes 4-7. Anything shorter throws before either value
            /// changes.
            /// </summary>
            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < 0x08)
                {
                    throw new ArgumentException();
                }

                int index = 0;

                StatusValue.SetData(data, ref index);
                StatusMask = BitConverter.ToUInt32(data, index);
                index += 4;
            }

            /// <summary>
            /// Same layout at the caller's offset, advancing it by 8 in total: 4 inside
            /// StatusValue.SetData and 4 for the mask here.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + 0x08)
                {
                    throw new ArgumentException();
                }

                StatusValue.SetData(data, ref offset);
                StatusMask = BitConverter.ToUInt32(data, offset);
                offset += 4;
            }

            /// <summary>
            /// Equal when both the status word and the mask match. dataSize is constant, so
            /// comparing it never decides the result.
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retValue = false;
                if (obj != null)
                {
                    CLinkStatus objP = obj as CLinkStatus;
                    if (objP != null)
                    {
                        retValue = (objP.dataSize == dataSize
                                    && StatusValue.Equals(objP.StatusValue)
                                    && objP.StatusMask == StatusMask
                                    );
                    }
                }
                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Support masks in wire order: control types (4 bytes), data rates (4), then one byte each
        /// for parity, data bits, stop bits and media, 12 bytes in all. Each mask's constructor
        /// supplies its default.
        /// </summary>
        [Serializable]
        public class CCapabilities
        {
            public CCapabilities()
            {
                ControlTypesSupported = new CControlTypeMask();
                DataRatesSupported = new CDataRatesMask();
                ParitySupported = new CParityMask();
                DataBitsSupported = new CDataBitsMask();
                StopBitsSupported = new CStopBitsMask();
                MediaSupported = new CMediaMask();
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CControlTypeMask ControlTypesSupported
            {
                get;
                set;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CDataRatesMask DataRatesSupported
            {
                get;
                set;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CParityMask ParitySupported
            {
                get;
                set;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CDataBitsMask DataBitsSupported
            {
                get;
                set;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CStopBitsMask StopBitsSupported
            {
                get;
                set;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            public CMediaMask MediaSupported
            {
                get;
                set;
            }

            /// <summary>
            /// 4 + 4 + 1 + 1 + 1 + 1 = 12. Changing any part's size changes this value and the
            /// outer 103-byte total that FromPacket checks.
            /// </summary>
            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return ControlTypesSupported.dataSize // controlTypes
                            + DataRatesSupported.dataSize // dataRates
                            + ParitySupported.dataSize // parity
                            + DataBitsSupported.dataSize // dataBits
                            + StopBitsSupported.dataSize // stopBits
                            + MediaSupported.dataSize; // media
                }
            }

            /// <summary>
            /// Checks all 12 bytes up front, so a short array fails before any mask changes. It
            /// then threads a local index through the parts in wire order, starting at 0.
            /// </summary>
            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }
                int index = 0;

                ControlTypesSupported.SetData(data, ref index);
                DataRatesSupported.SetData(data, ref index);
                ParitySupported.SetData(data, ref index);
                DataBitsSupported.SetData(data, ref index);
                StopBitsSupported.SetData(data, ref index);
                MediaSupported.SetData(data, ref index);
            }

            /// <summary>
            /// Same walk from the caller's offset, which ends 12 bytes further on. The up-front
            /// check covers every part.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + dataSize)
                {
                    throw new ArgumentException();
                }
                ControlTypesSupported.SetData(data, ref offset);
                DataRatesSupported.SetData(data, ref offset);
                ParitySupported.SetData(data, ref offset);
                DataBitsSupported.SetData(data, ref offset);
                StopBitsSupported.SetData(data, ref offset);
                MediaSupported.SetData(data, ref offset);
            }

            /// <summary>
            /// Compares all six masks, each through its own Equals.
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retValue = false;
                if (obj != null)
                {
                    CCapabilities objP = obj as CCapabilities;
                    if (objP != null)
                    {
                        retValue = (
                                    ControlTypesSupported.Equals(objP.ControlTypesSupported)
                                    && DataRatesSupported.Equals(objP.DataRatesSupported)
                                    && ParitySupported.Equals(objP.ParitySupported)
                                    && DataBitsSupported.Equals(objP.DataBitsSupported)
                                    && StopBitsSupported.Equals(objP.StopBitsSupported)
                                    && MediaSupported.Equals(objP.MediaSupported)
                                    && objP.dataSize == dataSize
                            );

                    }
                }
                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Four-byte support mask for link control features, with bits 0-3 in the order of
            /// eControlTypes_Mask.
            /// </summary>
            [Serializable]
            public class CControlTypeMask
            {
                private uint m_ControlTypeMask;

                public CControlTypeMask()
                {
                    // The default 0x03 sets Media and RS232_RTS_CTS and leaves RS485_Bias and
                    // RS485_Termination clear.
                    m_ControlTypeMask = 0x03;
                }

                public CControlTypeMask(uint maskValue)
                {
                    m_ControlTypeMask = maskValue;
                }

                [ReadOnlyAttribute(true)]
                public bool Media
                {
                    get
                    {
                        return ((m_ControlTypeMask & 1) != 0);
                    }
                    set
                    {
                        m_ControlTypeMask = value ? (m_ControlTypeMask |
                                          0x01) :
                                          (m_ControlTypeMask & 0xfffffffe);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS232_RTS_CTS
                {
                    get
                    {
                        return ((m_ControlTypeMask & 2) != 0);
                    }
                    set
                    {
                        m_ControlTypeMask = value ? (m_ControlTypeMask |
                                          0x02) :
                                          (m_ControlTypeMask & 0xfffffffd);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS485_Bias
                {
                    get
                    {
                        return ((m_ControlTypeMask & 4) != 0);
                    }
                    set
                    {
                        m_ControlTypeMask = value ? (m_ControlTypeMask |
                                          0x04) :
                                          (m_ControlTypeMask & 0xfffffffb);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS485_Termination
                {
                    get
                    {
                        return ((m_ControlTypeMask & 8) != 0);
                    }
                    set
                    {
                        m_ControlTypeMask = value ? (m_ControlTypeMask |
                                          0x08) :
                                          (m_ControlTypeMask & 0xfffffff7);
                    }
                }

                [Browsable(false)]
                public uint ControlTypesMaskValue
                {
                    get
                    {
                        return m_ControlTypeMask;
                    }
                    set
                    {
                        m_ControlTypeMask = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 4;
                    }
                }

                /// <summary>
                /// Returns the four bytes of the raw mask in BitConverter's host byte order, for
                /// example 0x03 → 03 00 00 00 on a little-endian machine.
                /// </summary>
                public static explicit operator byte[](CCapabilities.CControlTypeMask controlTypesMask)
                {
                    return BitConverter.GetBytes(controlTypesMask.m_ControlTypeMask);
                }

                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x04)
                    {
                        throw new ArgumentException();
                    }
                    ControlTypesMaskValue = BitConverter.ToUInt32(data, 0);
                }

                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x04)
                    {
                        throw new ArgumentException();
                    }
                    ControlTypesMaskValue = BitConverter.ToUInt32(data, offset);
                    offset += 4;
                }

                /// <summary>
                /// The flag comparisons follow from the raw values, so the result is the same as
                /// comparing ControlTypesMaskValue alone.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    bool retValue = false;

                    if (obj != null)
                    {
                        CControlTypeMask objP = obj as CControlTypeMask;
                        if (objP != null)
                        {
                            retValue = (objP.dataSize == dataSize
                                        && objP.Media == Media
                                        && objP.RS232_RTS_CTS == RS232_RTS_CTS
                                        && objP.RS485_Bias == RS485_Bias
                                        && objP.RS485_Termination == RS485_Termination
                                        && objP.ControlTypesMaskValue == ControlTypesMaskValue
                                        );
                        }
                    }
                    return retValue;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// Four-byte mask of supported baud rates, one bit per rate, in the bit order of
            /// eDataRates_Mask.
            /// </summary>
            [Serializable]
            public class CDataRatesMask
            {
                private UInt32 m_dataRatesMaskValue;

                public CDataRatesMask()
                {
                    // 0x35FA sets bits 1, 3-8, 10, 12 and 13. The default therefore reports 300,
                    // 1200, 2400, 4800, 9600, 14400, 19200, 38400, 57600 and 115200 as supported,
                    // and every other rate, 110 included, as not.
                    m_dataRatesMaskValue = 0x35FA;
                }

                public CDataRatesMask(UInt32 maskValue)
                {
                    m_dataRatesMaskValue = maskValue;
                }

                /// <summary>
                /// Each DataRate_ property reads or writes one bit. The setter ORs the bit in or
                /// ANDs with its complement; for example, DataRate_110 clears with 0xfffffffe.
                /// </summary>
                [ReadOnlyAttribute(true)]
                public bool DataRate_110
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 1) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x01) :
                                          (m_dataRatesMaskValue & 0xfffffffe);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_300
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 2) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x02) :
                                          (m_dataRatesMaskValue & 0xfffffffd);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_600
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 4) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x04) :
                                          (m_dataRatesMaskValue & 0xfffffffb);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_1200
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 8) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x08) :
                                          (m_dataRatesMaskValue & 0xfffffff7);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_2400
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x10) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x10) :
                                          (m_dataRatesMaskValue & 0xffffffef);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_4800
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x20) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x20) :
                                          (m_dataRatesMaskValue & 0xffffffdf);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_9600
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x40) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x40) :
                                          (m_dataRatesMaskValue & 0xffffffbf);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_14400
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x80) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x80) :
                                          (m_dataRatesMaskValue & 0xffffff7f);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_19200
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x100) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x100) :
                                          (m_dataRatesMaskValue & 0xfffffeff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_28800
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x200) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x200) :
                                          (m_dataRatesMaskValue & 0xfffffdff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_38400
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x400) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x400) :
                                          (m_dataRatesMaskValue & 0xfffffbff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_56000
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x800) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x800) :
                                          (m_dataRatesMaskValue & 0xfffff7ff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_57600
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x1000) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x1000) :
                                          (m_dataRatesMaskValue & 0xffffefff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_115200
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x2000) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x2000) :
                                          (m_dataRatesMaskValue & 0xffffdfff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_128000
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x4000) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x4000) :
                                          (m_dataRatesMaskValue & 0xffffbfff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_256000
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x8000) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x8000) :
                                          (m_dataRatesMaskValue & 0xffff7fff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_460800
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x10000) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x10000) :
                                          (m_dataRatesMaskValue & 0xfffeffff);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool DataRate_921600
                {
                    get
                    {
                        return ((m_dataRatesMaskValue & 0x20000) != 0);
                    }
                    set
                    {
                        m_dataRatesMaskValue = value ? (m_dataRatesMaskValue |
                                          0x20000) :
                                          (m_dataRatesMaskValue & 0xfffdffff);
                    }
                }

                [Browsable(false)]
                public UInt32 DataRatesMaskValue
                {
                    get
                    {
                        return m_dataRatesMaskValue;
                    }
                    set
                    {
                        m_dataRatesMaskValue = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 4;
                    }
                }

                /// <summary>
                /// Returns the four bytes of the raw mask in BitConverter's host byte order.
                /// </summary>
                public static explicit operator byte[](CCapabilities.CDataRatesMask dataRatesMask)
                {
                    return BitConverter.GetBytes(dataRatesMask.m_dataRatesMaskValue);
                }

                /// <summary>
                /// Reads the mask from bytes 0-3 of a standalone array. Null or shorter input
                /// throws ArgumentException.
                /// </summary>
                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x04)
                    {
                        throw new ArgumentException();
                    }
                    m_dataRatesMaskValue = BitConverter.ToUInt32(data, 0);
                }

                /// <summary>
                /// Reads at the offset and advances by 4. Inside CCapabilities this comes right
                /// after the control type mask.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x04)
                    {
                        throw new ArgumentException();
                    }
                    m_dataRatesMaskValue = BitConverter.ToUInt32(data, offset);
                    offset += 4;
                }

                /// <summary>
                /// Compares all eighteen rate bits and the raw value. The bits come from the raw
                /// value, so the raw comparison alone decides the result.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    bool retValue = false;

                    if (obj != null)
                    {
                        CDataRatesMask objP = obj as CDataRatesMask;
                        if (objP != null)
                        {
                            retValue = (objP.DataRate_110 == DataRate_110
                                        && objP.DataRate_115200 == DataRate_115200
                                        && objP.DataRate_1200 == DataRate_1200
                                        && objP.DataRate_128000 == DataRate_128000
                                        && objP.DataRate_14400 == DataRate_14400
                                        && objP.DataRate_19200 == DataRate_19200
                                        && objP.DataRate_2400 == DataRate_2400
                                        && objP.DataRate_256000 == DataRate_256000
                                        && objP.DataRate_28800 == DataRate_28800
                                        && objP.DataRate_300 == DataRate_300
                                        && objP.DataRate_38400 == DataRate_38400
                                        && objP.DataRate_460800 == DataRate_460800
                                        && objP.DataRate_4800 == DataRate_4800
                                        && objP.DataRate_56000 == DataRate_56000
                                        && objP.DataRate_57600 == DataRate_57600
                                        && objP.DataRate_600 == DataRate_600
                                        && objP.DataRate_921600 == DataRate_921600
                                        && objP.DataRate_9600 == DataRate_9600
                                        && objP.DataRatesMaskValue == DataRatesMaskValue
                                        && objP.dataSize == dataSize
                                        );
                        }
                    }
                    return retValue;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// One-byte parity support mask: bit 0 Even, bit 1 None, bit 2 Odd, as in eParity_Mask.
            /// The default 7 sets all three.
            /// </summary>
            [Serializable]
            public class CParityMask
            {
                private byte m_ParityMaskValue;

                public CParityMask()
                {
                    m_ParityMaskValue = 7;
                }

                public CParityMask(byte maskValue)
                {
                    m_ParityMaskValue = maskValue;
                }

                [ReadOnlyAttribute(true)]
                public bool Even
                {
                    get
                    {
                        return ((m_ParityMaskValue & 1) != 0);
                    }
                    set
                    {
                        // The byte casts are needed because | and & on bytes produce int in C#.
                        // 254 is every bit of a byte except bit 0, so clearing keeps the other two
                        // parity bits.
                        m_ParityMaskValue = value ? (byte)(m_ParityMaskValue |
                                          1) :
                                          (byte)(m_ParityMaskValue & 254);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool None
                {
                    get
                    {
                        return ((m_ParityMaskValue & 2) != 0);
                    }
                    set
                    {
                        m_ParityMaskValue = value ? (byte)(m_ParityMaskValue |
                                          2) :
                                          (byte)(m_ParityMaskValue & 253);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool Odd
                {
                    get
                    {
                        return ((m_ParityMaskValue & 4) != 0);
                    }
                    set
                    {
                        m_ParityMaskValue = value ? (byte)(m_ParityMaskValue |
                                          4) :
                                          (byte)(m_ParityMaskValue & 251);
                    }
                }

                [Browsable(false)]
                public byte ParityMaskValue
                {
                    get
                    {
                        return m_ParityMaskValue;
                    }
                    set
                    {
                        m_ParityMaskValue = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 1;
                    }
                }

                /// <summary>
                /// A single byte holding the raw mask.
                /// </summary>
                public static explicit operator byte[](CCapabilities.CParityMask parityMask)
                {
                    return new byte[] { parityMask.m_ParityMaskValue };
                }

                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_ParityMaskValue = data[0];
                }

                /// <summary>
                /// Reads one byte at the offset and advances it by 1.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {

                    if (data == null || data.Count() < offset + 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_ParityMaskValue = data[offset];
                    offset += 1;
                }

                /// <summary>
                /// The flag comparisons follow from ParityMaskValue, so equal raw bytes decide the
                /// result.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    bool retValue = false;
                    if (obj != null)
                    {
                        CParityMask objP = obj as CParityMask;
                        if (objP != null)
                        {
                            retValue = (objP.dataSize == dataSize
                                        && objP.Even == Even
                                        && objP.None == None
                                        && objP.Odd == Odd
                                        && objP.ParityMaskValue == ParityMaskValue
                                        );
                        }
                    }
                    return retValue;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// One-byte data-bits support mask: bit 0 for 7 data bits, bit 1 for 8. The default 3
            /// reports both.
            /// </summary>
            [Serializable]
            public class CDataBitsMask
            {
                private byte m_DataBitsMaskValue;

                public CDataBitsMask()
                {
                    m_DataBitsMaskValue = 3;
                }

                public CDataBitsMask(byte maskValue)
                {
                    m_DataBitsMaskValue = maskValue;
                }

                [ReadOnlyAttribute(true)]
                public bool _7Bits
                {
                    get
                    {
                        return ((m_DataBitsMaskValue & 1) != 0);
                    }
                    set
                    {
                        m_DataBitsMaskValue = value ? (byte)(m_DataBitsMaskValue |
                                          1) :
                                          (byte)(m_DataBitsMaskValue & 254);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool _8Bits
                {
                    get
                    {
                        return ((m_DataBitsMaskValue & 2) != 0);
                    }
                    set
                    {
                        m_DataBitsMaskValue = value ? (byte)(m_DataBitsMaskValue |
                                          2) :
                                          (byte)(m_DataBitsMaskValue & 253);
                    }
                }

                [Browsable(false)]
                public byte DataBitsMaskValue
                {
                    get
                    {
                        return m_DataBitsMaskValue;
                    }
                    set
                    {
                        m_DataBitsMaskValue = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 1;
                    }
                }

                public static explicit operator byte[](CCapabilities.CDataBitsMask dataBitsMask)
                {
                    return new byte[] { dataBitsMask.m_DataBitsMaskValue };
                }

                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_DataBitsMaskValue = data[0];
                }

                /// <summary>
                /// Reads one byte at the offset and advances it by 1.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_DataBitsMaskValue = data[offset];
                    offset += 1;
                }

                public override bool Equals(Object obj)
                {
                    bool retValue = false;
                    if (obj != null)
                    {
                        CDataBitsMask objP = obj as CDataBitsMask;
                        if (objP != null)
                        {
                            retValue = (objP._7Bits == _7Bits
                                        && objP._8Bits == _8Bits
                                        && objP.DataBitsMaskValue == DataBitsMaskValue
                                        && objP.dataSize == dataSize
                                        );
                        }
                    }
                    return retValue;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// One-byte stop-bits support mask: bit 0 for one stop bit, bit 1 for two. The default
            /// 3 reports both. The raw value property is named StopBitsMaksValue.
            /// </summary>
            [Serializable]
            public class CStopBitsMask
            {
                private byte m_StopBitsMaskValue;

                public CStopBitsMask()
                {
                    m_StopBitsMaskValue = 3;
                }

                public CStopBitsMask(byte maskValue)
                {
                    m_StopBitsMaskValue = maskValue;
                }

                [ReadOnlyAttribute(true)]
                public bool _1Bits
                {
                    get
                    {
                        return ((m_StopBitsMaskValue & 1) != 0);
                    }
                    set
                    {
                        m_StopBitsMaskValue = value ? (byte)(m_StopBitsMaskValue |
                                          1) :
                                          (byte)(m_StopBitsMaskValue & 254);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool _2Bits
                {
                    get
                    {
                        return ((m_StopBitsMaskValue & 2) != 0);
                    }
                    set
                    {
                        m_StopBitsMaskValue = value ? (byte)(m_StopBitsMaskValue |
                                          2) :
                                          (byte)(m_StopBitsMaskValue & 253);
                    }
                }

                [Browsable(false)]
                public byte StopBitsMaksValue
                {
                    get
                    {
                        return m_StopBitsMaskValue;
                    }
                    set
                    {
                        m_StopBitsMaskValue = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 1;
                    }
                }

                public static explicit operator byte[](CCapabilities.CStopBitsMask stopBitsMask)
                {
                    return new byte[] { stopBitsMask.m_StopBitsMaskValue };
                }

                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_StopBitsMaskValue = data[0];
                }

                /// <summary>
                /// Reads one byte at the offset and advances it by 1.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_StopBitsMaskValue = data[offset];
                    offset += 1;
                }

                public override bool Equals(Object obj)
                {
                    bool retValue = false;
                    if (obj != null)
                    {
                        CStopBitsMask objP = obj as CStopBitsMask;
                        if (objP != null)
                        {
                            retValue = (objP._1Bits == _1Bits
                                        && objP._2Bits == _2Bits
                                        && objP.dataSize == dataSize
                                        && objP.StopBitsMaksValue == StopBitsMaksValue
                                        );
                        }
                    }
                    return retValue;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// One-byte media support mask, bits 0-4 as in eMeida_Mask. The default 0x13 = 0x01 |
            /// 0x02 | 0x10, meaning RS232_3_Wire, RS232_RTS_CTS and RS485_2_Wire.
            /// </summary>
            [Serializable]
            public class CMediaMask
            {
                private byte m_MediaMaskValue;

                public CMediaMask()
                {
                    m_MediaMaskValue = 0x13;
                }

                public CMediaMask(byte maskValue)
                {
                    m_MediaMaskValue = maskValue;
                }

                [ReadOnlyAttribute(true)]
                public bool RS232_3_Wire
                {
                    get
                    {
                        return ((m_MediaMaskValue & 1) != 0);
                    }
                    set
                    {
                        m_MediaMaskValue = value ? (byte)(m_MediaMaskValue |
                                          1) :
                                          (byte)(m_MediaMaskValue & 254);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS232_RTS_CTS
                {
                    get
                    {
                        return ((m_MediaMaskValue & 2) != 0);
                    }
                    set
                    {
                        m_MediaMaskValue = value ? (byte)(m_MediaMaskValue |
                                          2) :
                                          (byte)(m_MediaMaskValue & 253);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS422_4_Wire
                {
                    get
                    {
                        return ((m_MediaMaskValue & 4) != 0);
                    }
                    set
                    {
                        m_MediaMaskValue = value ? (byte)(m_MediaMaskValue |
                                          4) :
                                          (byte)(m_MediaMaskValue & 251);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS485_4_Wire
                {
                    get
                    {
                        return ((m_MediaMaskValue & 8) != 0);
                    }
                    set
                    {
                        m_MediaMaskValue = value ? (byte)(m_MediaMaskValue |
                                          8) :
                                          (byte)(m_MediaMaskValue & 247);
                    }
                }

                [ReadOnlyAttribute(true)]
                public bool RS485_2_Wire
                {
                    get
                    {
                        return ((m_MediaMaskValue & 16) != 0);
                    }
                    set
                    {
                        m_MediaMaskValue = value ? (byte)(m_MediaMaskValue |
                                          16) :
                                          (byte)(m_MediaMaskValue & 239);
                    }
                }
                
                [Browsable(false)]
                public byte MediaMaskValue
                {
                    get
                    {
                        return m_MediaMaskValue;
                    }
                    set
                    {
                        m_MediaMaskValue = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 1;
                    }
                }

                public static explicit operator byte[](CCapabilities.CMediaMask mediaMask)
                {
                    return new byte[] { mediaMask.m_MediaMaskValue };
                }

                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_MediaMaskValue = data[0];
                }

                /// <summary>
                /// Reads one byte at the offset and advances it by 1. This is the last of the 12
                /// capability bytes.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x01)
                    {
                        throw new ArgumentException();
                    }
                    m_MediaMaskValue = data[offset];
                    offset += 1;
                }

                /// <summary>
                /// Compares the raw byte and each of the five flags derived from it, so the raw
                /// byte alone decides the result.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    bool retValue = false;
                    if (obj != null)
                    {
                        CMediaMask objP = obj as CMediaMask;
                        if (objP != null)
                        {
                            retValue = (objP.dataSize == dataSize
                                        && objP.MediaMaskValue == MediaMaskValue
                                        && objP.RS232_3_Wire == RS232_3_Wire
                                        && objP.RS232_RTS_CTS == RS232_RTS_CTS
                                        && objP.RS422_4_Wire == RS422_4_Wire
                                        && objP.RS485_2_Wire == RS485_2_Wire
                                        && objP.RS485_4_Wire == RS485_4_Wire
                                        );
                        }
                    }
                    return retValue;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }
        }

        /// <summary>
        /// The writable serial configuration, 13 bytes on the wire: the link control word (4), the
        /// data rate as the baud number (4), then one byte each for parity, data bits, stop bits,
        /// media and protocol. Unlike the capability masks, each field holds one chosen value.
        /// </summary>
        [Serializable]
        public class CCharacteristics
        {
            /// <summary>
            /// Defaults are port enabled, 19200 baud, even parity, 8 data bits, 1 stop bit,
            /// RS485_3_Wire and Modbus RTU. Serialised on a little-endian machine that is 01 00 00
            /// 00, 00 4B 00 00, 01, 08, 01, 05, 01.
            /// </summary>
            public CCharacteristics()
            {
                LinkControl = new ControlTypes();
                DataRates = eDataRates.DataRate_19200;
                Parity = eParity.Even;
                DataBits = eDataBits._8Bits;
                StopBits = eStopBits._1Bit;
                Media = eMedia.RS485_3_Wire;
                ModBusSerialProtocol = eProtocol.Modbus_RTU;
            }

            /// <summary>
            /// A null linkControl is replaced by a default ControlTypes (port enabled), so
            /// LinkControl is non-null after either constructor.
            /// </summary>
            public CCharacteristics(ControlTypes linkControl, eDataRates dataRate, eParity parity, eDataBits dataBits, eStopBits stopBits, eMedia media, eProtocol protocol)
            {
                LinkControl = linkControl;
                if (LinkControl == null)
                {
                    LinkControl = new ControlTypes();
                }
                DataRates = dataRate;
                Parity = parity;
                DataBits = dataBits;
                StopBits = stopBits;
                Media = media;
                ModBusSerialProtocol = protocol;
            }

            [TypeConverter(typeof(ExpandableObjectConverter))]
            [Description("Link Control")]
            public ControlTypes LinkControl
            {
                get;
                set;
            }

            public eDataRates DataRates
            {
                get;
                set;
            }

            public eParity Parity
            {
                get;
                set;
            }

            public eDataBits DataBits
            {
                get;
                set;
            }

            public eStopBits StopBits
            {
                get;
                set;
            }
            
            [Description("Electrical Form")]
            public eMedia Media
            {
                get;
                set;
            }
            
            [Description("Modbus Serial Protocol")]
            public eProtocol ModBusSerialProtocol
            {
                get;
                set;
            }

            /// <summary>
            /// The ControlTypes word is a fixed 4 bytes, giving 4 + 4 + 5 × 1 = 13.
            /// </summary>
            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return LinkControl.dataSize // Link Control
                            + 0x04 // uint 32 Data Rates
                            + 0x01 // Parity
                            + 0x01 // Data Bits
                            + 0x01 // Stop Bits
                            + 0x01 // Media
                            + 0x01; // Modbus Serial Protocol
                }
            }

            /// <summary>
            /// Serialises in the order SetData reads. Each field becomes its own array, its start
            /// offset is recorded from the running size, and all are copied into one array of the
            /// summed length (13). Enums are cast to their underlying numbers, so an out-of-range
            /// value is written as it is.
            /// </summary>
            public static explicit operator byte[](CCharacteristics characteristics)
            {
                int size = 0;
                int offset = 0;
                byte[] linkControlData = (byte[])characteristics.LinkControl;
                size += linkControlData.Count();
                int dataRateOffset = size;
                // The enum value is the baud number itself, written as a 32-bit unsigned integer
                // in BitConverter's host byte order.
                byte[] dataRateData = BitConverter.GetBytes((uint)characteristics.DataRates);
                size += dataRateData.Count();
                int parityOffset = size;
                byte[] parityData = new byte[] { (byte)characteristics.Parity };
                size += parityData.Count();
                int dataBitsOffset = size;
                byte[] dataBitsData = new byte[] { (byte)characteristics.DataBits };
                size += dataBitsData.Count();
                int stopBitsOffset = size;
                byte[] stopBitsData = new byte[] { (byte)characteristics.StopBits };
                size += stopBitsData.Count();
                int mediaOffset = size;
                byte[] mediaData = new byte[] { (byte)characteristics.Media };
                size += mediaData.Count();
                int modbusSerialOffset = size;
                byte[] modbusSerialData = new byte[] { (byte)characteristics.ModBusSerialProtocol };
                size += modbusSerialData.Count();

                byte[] retArray = new byte[size];
                linkControlData.CopyTo(retArray, offset);
                dataRateData.CopyTo(retArray, dataRateOffset);
                parityData.CopyTo(retArray, parityOffset);
                dataBitsData.CopyTo(retArray, dataBitsOffset);
                stopBitsData.CopyTo(retArray, stopBitsOffset);
                mediaData.CopyTo(retArray, mediaOffset);
                modbusSerialData.CopyTo(retArray, modbusSerialOffset);

                return retArray;
            }

            /// <summary>
            /// Rejects null input or fewer than 13 bytes before any field changes, then reads the
            /// fields in serialised order from offset 0. Bytes are cast to the enums without a
            /// range check, so an unknown code is kept as an unnamed value.
            /// </summary>
            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }
                int index = 0;
                LinkControl.SetData(data, ref index);
                DataRates = (eDataRates)BitConverter.ToUInt32(data, index);
                index += 4;
                Parity = (eParity)data[index];
                index += 1;
                DataBits = (eDataBits)data[index];
                index += 1;
                StopBits = (eStopBits)data[index];
                index += 1;
                Media = (eMedia)data[index];
                index += 1;
                ModBusSerialProtocol = (eProtocol)data[index];
                index += 1;
            }

            /// <summary>
            /// Same parse at the caller's offset, advancing it by 13. In FromPacket the offset runs
            /// from 20 to 33.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + dataSize)
                {
                    throw new ArgumentException();
                }
                LinkControl.SetData(data, ref offset);
                DataRates = (eDataRates)BitConverter.ToUInt32(data, offset);
                offset += 4;
                Parity = (eParity)data[offset];
                offset += 1;
                DataBits = (eDataBits)data[offset];
                offset += 1;
                StopBits = (eStopBits)data[offset];
                offset += 1;
                Media = (eMedia)data[offset];
                offset += 1;
                ModBusSerialProtocol = (eProtocol)data[offset];
                offset += 1;
            }
            
            /// <summary>
            /// Compares every field, with LinkControl compared by its raw word.
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retValue = false;
                
                if (obj != null)
                {
                    CCharacteristics objP = obj as CCharacteristics;
                    if (objP != null)
                    {
                        retValue = (objP.DataBits == DataBits
                            && objP.DataRates == DataRates
                            && objP.dataSize == dataSize
                            && LinkControl.Equals(objP.LinkControl)
                            && objP.Media == Media
                            && objP.ModBusSerialProtocol == ModBusSerialProtocol
                            && objP.Parity == Parity
                            && objP.StopBits == StopBits);
                    }
                }
                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            // Only used to verify if the online device characteristics are properly configured for diagnostics.
            public bool CompareDiagnoseCharacteristicsObj(CCharacteristics onlineCharacteristics)
            {
                // Only LinkControl, Media and protocol have to agree; dataSize is constant. Data
                // rate, parity, data bits and stop bits may differ. A null argument gives false.
                bool retValue = false;

                if (onlineCharacteristics != null)
                {
                    retValue = (onlineCharacteristics.dataSize == dataSize
                        && LinkControl.Equals(onlineCharacteristics.LinkControl)
                        && onlineCharacteristics.Media == Media
                        && onlineCharacteristics.ModBusSerialProtocol == ModBusSerialProtocol);
                }
                return retValue;
            }

            /// <summary>
            /// Four-byte link control word: bit 0 Port_Enable, bit 1 Enable_Wait_For_CTS, bit 2
            /// RS484_Bias_Enable, bit 3 RS484_Termination_Enable, each tested through
            /// eControlTypes. The default 1 enables only the port.
            /// </summary>
            [Serializable]
            public class ControlTypes
            {
                private UInt32 m_ControlTypeValue;

                public ControlTypes()
                {
                    m_ControlTypeValue = 1;
                }

                public ControlTypes(UInt32 value)
                {
                    m_ControlTypeValue = value;
                }
                
                public bool Port_Enable
                {
                    get
                    {
                        return ((m_ControlTypeValue & (UInt32)eControlTypes.Port_Eanble) != 0);
                    }
                    set
                    {
                        UInt32 data = 0x01;
                        // data ^ 0xffffffff is the complement of the bit, 0xfffffffe here, so
                        // clearing Port_Enable keeps every other bit of the word.
                        m_ControlTypeValue = value ? (m_ControlTypeValue | data) : (m_ControlTypeValue & (data ^ 0xffffffff));
                    }
                }

                public bool Enable_Wait_For_CTS
                {
                    get
                    {
                        return ((m_ControlTypeValue & (UInt32)eControlTypes.Enable_Wait_CTS) != 0);
                    }
                    set
                    {
                        UInt32 data = 0x02;
                        m_ControlTypeValue = value ? (m_ControlTypeValue | data) : (m_ControlTypeValue & (data ^ 0xffffffff));
                    }
                }

                public bool RS484_Bias_Enable
                {
                    get
                    {
                        return ((m_ControlTypeValue & (UInt32)eControlTypes.RS485_Bias_Enable) != 0);
                    }
                    set
                    {
                        UInt32 data = 0x04;
                        m_ControlTypeValue = value ? (m_ControlTypeValue | data) : (m_ControlTypeValue & (data ^ 0xffffffff));
                    }
                }

                public bool RS484_Termination_Enable
                {
                    get
                    {
                        return ((m_ControlTypeValue & (UInt32)eControlTypes.RS485_Termination_Enable) != 0);
                    }
                    set
                    {
                        UInt32 data = 0x08;
                        m_ControlTypeValue = value ? (m_ControlTypeValue | data) : (m_ControlTypeValue & (data ^ 0xffffffff));
                    }
                }

                [Browsable(false)]
                public UInt32 ControlTypeValue
                {
                    get
                    {
                        return m_ControlTypeValue;
                    }
                    set
                    {
                        m_ControlTypeValue = value;
                    }
                }

                [Browsable(false)]
                public int dataSize
                {
                    get
                    {
                        return 4;
                    }
                }

                /// <summary>
                /// Returns the four bytes of the raw word in BitConverter's host byte order. They
                /// form the first part of the Characteristics payload.
                /// </summary>
                public static explicit operator byte[](CCharacteristics.ControlTypes controlTypes)
                {
                    return BitConverter.GetBytes(controlTypes.m_ControlTypeValue);
                }

                public void SetData(byte[] data)
                {
                    if (data == null || data.Count() < 0x04)
                    {
                        throw new ArgumentException();
                    }
                    m_ControlTypeValue = BitConverter.ToUInt32(data, 0);
                }

                /// <summary>
                /// Reads the word at the offset and advances it by 4, before the data rate.
                /// </summary>
                public void SetData(byte[] data, ref int offset)
                {
                    if (data == null || data.Count() < offset + 0x04)
                    {
                        throw new ArgumentException();
                    }
                    m_ControlTypeValue = BitConverter.ToUInt32(data, offset);
                    offset += 4;
                }
                
                /// <summary>
                /// Compares raw words only. Null or another type gives false.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    bool retValue = false;
                    if (obj != null)
                    {
                        CCharacteristics.ControlTypes objP = obj as CCharacteristics.ControlTypes;
                        if (objP != null)
                        {
                            retValue = (objP.ControlTypeValue == ControlTypeValue);
                        }
                    }
                    return retValue;
                }
            }
        }

        /// <summary>
        /// Two bytes, MinUnitId then MaxUnitId, read from bytes 33-34 of the all-attributes reply
        /// and sent as attribute 4. The default 0..255 spans every byte value.
        /// </summary>
        [Serializable]
        public class CUnitIdRange
        {
            public CUnitIdRange()
            {
                MinUnitId = 0;
                MaxUnitId = 255;
            }

            public CUnitIdRange(byte min, byte max)
            {
                MinUnitId = min;
                MaxUnitId = max;
            }

            public byte MinUnitId
            {
                get;
                set;
            }

            public byte MaxUnitId
            {
                get;
                set;
            }

            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return 2;
                }
            }

            /// <summary>
            /// Packs min then max, for example {0x00, 0xFF} for the default range.
            /// </summary>
            public static explicit operator byte[](CUnitIdRange unitIdRange)
            {
                return new byte[] { unitIdRange.MinUnitId, unitIdRange.MaxUnitId };
            }

            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }
                MinUnitId = data[0];
                MaxUnitId = data[1];
            }

            /// <summary>
            /// Reads min then max at the offset and advances it by 2 in total.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + dataSize)
                {
                    throw new ArgumentException();
                }
                MinUnitId = data[offset];
                offset += 1;
                MaxUnitId = data[offset];
                offset += 1;
            }

            public override bool Equals(Object obj)
            {
                bool retValue = false;
                if (obj != null)
                {
                    CUnitIdRange objP = obj as CUnitIdRange;
                    if (objP != null)
                    {
                        retValue = (objP.dataSize == dataSize
                                    && objP.MaxUnitId == MaxUnitId
                                    && objP.MinUnitId == MinUnitId
                                    );
                    }
                }
                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Five 32-bit delay values in wire order (InterFrameDelay, RTSPreDelay, RTSPostDelay,
        /// BroadcastPause, Gap), 20 bytes in all, sent as attribute 6.
        /// </summary>
        [Serializable]
        public class CDelay
        {
            /// <summary>
            /// The defaults are 5000, 0, 0, 200 and 0.
            /// </summary>
            public CDelay()
            {
                InterFrameDelay = 5000;
                RTSPreDelay = 0;
                RTSPostDelay = 0;
                BroadcastPause = 200;
                Gap = 0;
            }

            public CDelay(UInt32 interFrameDelay, UInt32 rtsPreDelay, UInt32 rtsPostDelay, UInt32 broadcastPause, UInt32 gap)
            {
                InterFrameDelay = interFrameDelay;
                RTSPreDelay = rtsPreDelay;
                RTSPostDelay = rtsPostDelay;
                BroadcastPause = broadcastPause;
                Gap = gap;
            }

            [Description("Line turn delay ( RTU only)")]
            public UInt32 InterFrameDelay
            {
                get;
                set;
            }

            [Description("Pause Data Tx after RTS rise")]
            public UInt32 RTSPreDelay
            {
                get;
                set;
            }

            [Description("Hold RTS after TX ends")]
            public UInt32 RTSPostDelay
            {
                get;
                set;
            }

            [Description("Delay after Broadcast")]
            public UInt32 BroadcastPause
            {
                get;
                set;
            }

            [Description("Inter-character timeout (RTU only)")]
            public UInt32 Gap
            {
                get;
                set;
            }

            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return 20;
                }
            }

            /// <summary>
            /// Lays the five values back to back at offsets 0, 4, 8, 12 and 16, taken from the
            /// running size. With defaults on a little-endian machine the array starts 88 13 00 00
            /// (5000) and holds C8 00 00 00 (200) at offset 12. The local dataSize shadows the
            /// property and ends at 20.
            /// </summary>
            public static explicit operator byte[](CDelay delay)
            {
                int dataSize = 0;
                int offset = 0;
                byte[] interFrameDelayData = BitConverter.GetBytes(delay.InterFrameDelay);
                dataSize += interFrameDelayData.Count();
                int rtsPreDelayOffset = dataSize;
                byte[] rtsPreDelayData = BitConverter.GetBytes(delay.RTSPreDelay);
                dataSize += rtsPreDelayData.Count();
                int rtsPostDelayOffset = dataSize;
                byte[] rtsPostDelayData = BitConverter.GetBytes(delay.RTSPostDelay);
                dataSize += rtsPostDelayData.Count();
                int broadCastPauseOffset = dataSize;
                byte[] broadCastPauseData = BitConverter.GetBytes(delay.BroadcastPause);
                dataSize += broadCastPauseData.Count();
                int gapOffset = dataSize;
                byte[] gapData = BitConverter.GetBytes(delay.Gap);
                dataSize += gapData.Count();

                byte[] retArray = new byte[dataSize];

                interFrameDelayData.CopyTo(retArray, offset);
                rtsPreDelayData.CopyTo(retArray, rtsPreDelayOffset);
                rtsPostDelayData.CopyTo(retArray, rtsPostDelayOffset);
                broadCastPauseData.CopyTo(retArray, broadCastPauseOffset);
                gapData.CopyTo(retArray, gapOffset);

                return retArray;
            }

            /// <summary>
            /// Requires 20 bytes, then reads the values in serialised order from offset 0.
            /// </summary>
            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }

                int index = 0;

                InterFrameDelay = BitConverter.ToUInt32(data, index);
                index += 4;
                RTSPreDelay = BitConverter.ToUInt32(data, index);
                index += 4;
                RTSPostDelay = BitConverter.ToUInt32(data, index);
                index += 4;
                BroadcastPause = BitConverter.ToUInt32(data, index);
                index += 4;
                Gap = BitConverter.ToUInt32(data, index);
                index += 4;
            }

            /// <summary>
            /// Offset form, advancing by 20. In FromPacket it runs from 39 to 59.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + dataSize)
                {
                    throw new ArgumentException();
                }
                InterFrameDelay = BitConverter.ToUInt32(data, offset);
                offset += 4;
                RTSPreDelay = BitConverter.ToUInt32(data, offset);
                offset += 4;
                RTSPostDelay = BitConverter.ToUInt32(data, offset);
                offset += 4;
                BroadcastPause = BitConverter.ToUInt32(data, offset);
                offset += 4;
                Gap = BitConverter.ToUInt32(data, offset);
                offset += 4;
            }

            /// <summary>
            /// Compares all five delay values. dataSize is constant and never decides the result.
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retValue = false;
                if (obj != null)
                {
                    CDelay objP = obj as CDelay;
                    if (objP != null)
                    {
                        retValue = (objP.BroadcastPause == BroadcastPause
                                    && objP.dataSize == dataSize
                                    && objP.Gap == Gap
                                    && objP.InterFrameDelay == InterFrameDelay
                                    && objP.RTSPostDelay == RTSPostDelay
                                    && objP.RTSPreDelay == RTSPreDelay
                                    );

                    }
                }

                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Eleven 32-bit counters read from the device, the last 44 bytes of the all-attributes
        /// reply. There is no byte[] conversion, so this object parses the counters but never sends
        /// them.
        /// </summary>
        [Serializable]
        public class CLinkCounters
        {
            /// <summary>
            /// Every counter starts at zero except Broadcasts, which starts at 1000. Equals
            /// compares that value like any other.
            /// </summary>
            public CLinkCounters()
            {
                CharactersReceived = 0;
                FramesReceived = 0;
                CharactersSent = 0;
                FramesSent = 0;
                GoodTransactions = 0;
                Broadcasts = 1000;
                GoodExceptions = 0;
                MismatchErrorrs = 0;
                BadCRC = 0;
                NoResponse = 0;
                OtherErrors = 0;
            }

            public CLinkCounters(UInt32 charactersReceived,
                                UInt32 framesReceived,
                                UInt32 charactersSent,
                                UInt32 framesSent,
                                UInt32 goodTransactions,
                                UInt32 broadcasts,
                                UInt32 goodExceptions,
                                UInt32 mismatchErrorrs,
                                UInt32 badCRC,
                                UInt32 noResponse,
                                UInt32 otherErrors)
            {
                CharactersReceived = charactersReceived;
                FramesReceived = framesReceived;
                CharactersSent = charactersSent;
                FramesSent = framesSent;
                GoodTransactions = goodTransactions;
                Broadcasts = broadcasts;
                GoodExceptions = goodExceptions;
                MismatchErrorrs = mismatchErrorrs;
                BadCRC = badCRC;
                NoResponse = noResponse;
                OtherErrors = otherErrors;
            }

            [ReadOnlyAttribute(true)]
            [Description("Total number of characters received on the serial link")]
            public UInt32 CharactersReceived
            {
                get;
                set;
            }

            [Description("Message frames received")]
            [ReadOnlyAttribute(true)]
            public UInt32 FramesReceived
            {
                get;
                set;
            }

            [Description("Total number of characters sent on the serial link")]
            [ReadOnlyAttribute(true)]
            public UInt32 CharactersSent
            {
                get;
                set;
            }

            [Description("Messages frames sent")]
            [ReadOnlyAttribute(true)]
            public UInt32 FramesSent
            {
                get;
                set;
            }

            [ReadOnlyAttribute(true)]
            [Description("Good CRC, good context, no exception")]
            public UInt32 GoodTransactions
            {
                get;
                set;
            }

            [Description("Broadcast sent")]
            [ReadOnlyAttribute(true)]
            public UInt32 Broadcasts
            {
                get;
                set;
            }

            [ReadOnlyAttribute(true)]
            [Description("Good CRC, Server Exception")]
            public UInt32 GoodExceptions
            {
                get;
                set;
            }

            [Description("Good CRC, Mismatched Resp")]
            [ReadOnlyAttribute(true)]
            public UInt32 MismatchErrorrs
            {
                get;
                set;
            }

            [ReadOnlyAttribute(true)]
            [Description("Bad CRC")]
            public UInt32 BadCRC
            {
                get;
                set;
            }

            [ReadOnlyAttribute(true)]
            [Description("No bytes returned")]
            public UInt32 NoResponse
            {
                get;
                set;
            }

            [Description("HW/vendor specific")]
            [ReadOnlyAttribute(true)]
            public UInt32 OtherErrors
            {
                get;
                set;
            }

            /// <summary>
            /// 11 counters × 4 bytes = 44.
            /// </summary>
            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return 44;
                }
            }

            /// <summary>
            /// Reads the counters in declaration order, from CharactersReceived at offset 0 to
            /// OtherErrors at offset 40.
            /// </summary>
            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }
                int index = 0;
                CharactersReceived = BitConverter.ToUInt32(data, index);
                index += 4;
                FramesReceived = BitConverter.ToUInt32(data, index);
                index += 4;
                CharactersSent = BitConverter.ToUInt32(data, index);
                index += 4;
                FramesSent = BitConverter.ToUInt32(data, index);
                index += 4;
                GoodTransactions = BitConverter.ToUInt32(data, index);
                index += 4;
                Broadcasts = BitConverter.ToUInt32(data, index);
                index += 4;
                GoodExceptions = BitConverter.ToUInt32(data, index);
                index += 4;
                MismatchErrorrs = BitConverter.ToUInt32(data, index);
                index += 4;
                BadCRC = BitConverter.ToUInt32(data, index);
                index += 4;
                NoResponse = BitConverter.ToUInt32(data, index);
                index += 4;
                OtherErrors = BitConverter.ToUInt32(data, index);
                index += 4;
            }

            /// <summary>
            /// Offset form. In FromPacket it starts at 59 and leaves the offset at 103, the end of
            /// the reply layout.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + dataSize)
                {
                    throw new ArgumentException();
                }
                CharactersReceived = BitConverter.ToUInt32(data, offset);
                offset += 4;
                FramesReceived = BitConverter.ToUInt32(data, offset);
                offset += 4;
                CharactersSent = BitConverter.ToUInt32(data, offset);
                offset += 4;
                FramesSent = BitConverter.ToUInt32(data, offset);
                offset += 4;
                GoodTransactions = BitConverter.ToUInt32(data, offset);
                offset += 4;
                Broadcasts = BitConverter.ToUInt32(data, offset);
                offset += 4;
                GoodExceptions = BitConverter.ToUInt32(data, offset);
                offset += 4;
                MismatchErrorrs = BitConverter.ToUInt32(data, offset);
                offset += 4;
                BadCRC = BitConverter.ToUInt32(data, offset);
                offset += 4;
                NoResponse = BitConverter.ToUInt32(data, offset);
                offset += 4;
                OtherErrors = BitConverter.ToUInt32(data, offset);
                offset += 4;
            }

            /// <summary>
            /// Compares all eleven counters, so this part, and the outer Equals, differ whenever
            /// traffic changes any count.
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retValue = false;
                if (obj != null)
                {
                    CLinkCounters objP = obj as CLinkCounters;
                    if (objP != null)
                    {
                        retValue = (objP.BadCRC == BadCRC
                            && objP.Broadcasts == Broadcasts
                            && objP.CharactersReceived == CharactersReceived
                            && objP.CharactersSent == CharactersSent
                            && objP.dataSize == dataSize
                            && objP.FramesReceived == FramesReceived
                            && objP.FramesSent == FramesSent
                            && objP.GoodExceptions == GoodExceptions
                            && objP.GoodTransactions == GoodTransactions
                            && objP.MismatchErrorrs == MismatchErrorrs
                            && objP.NoResponse == NoResponse
                            && objP.OtherErrors == OtherErrors
                            );
                    }
                }
                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Three 16-bit values sent and read as attribute 101, 6 bytes in all: MediaSenseDuration,
        /// MaximumBackoffPeriod, NetworkTurnaroundDelay. The defaults are 400, 10000 and 400, each
        /// within UInt16's limit of 65535.
        /// </summary>
        [Serializable]
        public class HybridModeParams
        {
            public HybridModeParams()
            {
                MediaSenseDuration = 400;
                MaximumBackoffPeriod = 10000;
                NetworkTurnaroundDelay = 400;
            }

            [Description("Duration of time to monitor for network activity before initiating transmission")]
            public UInt16 MediaSenseDuration
            {
                get;
                set;
            }

            [Description("Maximum amount of duration to sense before transmitting first character")]
            public UInt16 MaximumBackoffPeriod
            {
                get;
                set;
            }

            [Description("Wait duration for network response packet")]
            public UInt16 NetworkTurnaroundDelay
            {
                get;
                set;
            }

            [Browsable(false)]
            public int dataSize
            {
                get
                {
                    return 6;
                }
            }
            /// <summary>
            /// Writes the three values into a fixed 6-byte array at offsets 0, 2 and 4. With
            /// defaults on a little-endian machine the bytes are 90 01 10 27 90 01.
            /// </summary>
            public static explicit operator byte[](ModbusSerialLinkObject.HybridModeParams hybridModeParams)
            {
                byte[] returnData = new byte[6];
                int offset = 0;
                UInt16 mediaSenseDuration = hybridModeParams.MediaSenseDuration;
                byte[] mediaSenseData = BitConverter.GetBytes(mediaSenseDuration);
                mediaSenseData.CopyTo(returnData, offset);
                offset += 2;
                UInt16 maxBackoffPeriod = hybridModeParams.MaximumBackoffPeriod;
                byte[] backoffData = BitConverter.GetBytes(maxBackoffPeriod);
                backoffData.CopyTo(returnData, offset);
                offset += 2;
                UInt16 turnaroundDelay = hybridModeParams.NetworkTurnaroundDelay;
                byte[] networkData = BitConverter.GetBytes(turnaroundDelay);
                networkData.CopyTo(returnData, offset);
                offset += 2;
                return returnData;
            }

            /// <summary>
            /// Reads from offset 0. FromPacket uses this form for attribute 101, so the reply must
            /// hold at least 6 bytes or ArgumentException is thrown before any value changes.
            /// </summary>
            public void SetData(byte[] data)
            {
                if (data == null || data.Count() < dataSize)
                {
                    throw new ArgumentException();
                }
                int index = 0;
                MediaSenseDuration = BitConverter.ToUInt16(data, index);
                index += 2;
                MaximumBackoffPeriod = BitConverter.ToUInt16(data, index);
                index += 2;
                NetworkTurnaroundDelay = BitConverter.ToUInt16(data, index);
                index += 2;
            }
            /// <summary>
            /// Offset form, reading the three values in the same order and advancing by 6.
            /// </summary>
            public void SetData(byte[] data, ref int offset)
            {
                if (data == null || data.Count() < offset + dataSize)
                {
                    throw new ArgumentException();
                }

                MediaSenseDuration = BitConverter.ToUInt16(data, offset);
                offset += 2;
                MaximumBackoffPeriod = BitConverter.ToUInt16(data, offset);
                offset += 2;
                NetworkTurnaroundDelay = BitConverter.ToUInt16(data, offset);
                offset += 2;
            }

            /// <summary>
            /// Compares the three durations. dataSize is constant and never decides the result.
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retValue = false;

                if (obj != null)
                {
                    HybridModeParams objP = obj as HybridModeParams;
                    if (objP != null)
                    {
                        retValue = (
                            objP.dataSize == dataSize
                            && objP.MaximumBackoffPeriod == MaximumBackoffPeriod
                            && objP.MediaSenseDuration == MediaSenseDuration
                            && objP.NetworkTurnaroundDelay == NetworkTurnaroundDelay
                            );
                    }
                }
                return retValue;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        #endregion
    }
}
