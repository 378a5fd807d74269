/*
 * Models an Ethernet link object: link speed, a bit-packed status flag word, a six-byte physical
 * address, interface and media counters, an interface control block, and type, state and admin
 * bytes. ActionToServiceConversion turns Get, Set and GetAndClear actions into service requests.
 * The Get request hands its reply bytes to FromPacket, which reads them in the fixed order whose
 * total is DataSize. Set sends only the interface control block, serialized through its explicit
 * byte[] conversion, and the admin state. The nested flag and control-bit classes each keep one
 * raw integer and expose bit fields over it, so setting one field leaves the other bits as they
 * were. GetEthernetLinkChange compares an online and an offline object and builds a numbered
 * message listing the changes that require going offline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Contains the definition of Ethernet Link Object
    /// </summary>
    [Serializable, TypeVersion("1.0")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EthernetLinkObject : CIPObject
    {
        /// <summary>
        /// Six bytes: the constructors allocate PhysicalAddress at this length, FromPacket reads
        /// this many bytes into it, and DataSize counts it.
        /// </summary>
        public static int PhysicalAddressLength = 6;

        /// <summary>
        /// Link speed as read from a four-byte field; the later members are alias names that share
        /// the values of the first three, so Speed_100M and Speed_100 compare equal.
        /// </summary>
        public enum eInfSpeed : uint
        {
            Speed_0 = 0,
            Speed_10 = 10,
            Speed_100 = 100,
            // Added for 136: its names for the values above.
            Mbps10 = Speed_10,
            Speed_None = Speed_0,
            Speed_10M = Speed_10,
            Speed_100M = Speed_100,
        }
        /// <summary>
        /// Twistedpair is the type both constructors assign by default.
        /// </summary>
        public enum eInterfaceType : byte
        {
            Unknown = 0,
            Internal = 1,
            Twistedpair = 2,
            Opticalfiber = 3
        }
        /// <summary>
        /// Unknown is the state both constructors assign by default.
        /// </summary>
        public enum eInterfaceState : byte
        {
            Unknown = 0,
            Enabled = 1,
            Disabled = 2,
            Testing = 3
        }
        /// <summary>
        /// Has no zero member: Enable is 1 and Disable is 2. FromPacket casts the raw byte without
        /// checking it, so any other byte becomes an unnamed value.
        /// </summary>
        public enum eAdminState : byte
        {
            Enable = 1,
            Disable = 2,
            // Added for 136: its names for the values above.
            Off = Disable,
            Disabled = Disable,
            Enabled = Enable,
        }

        /// <summary>
        /// Duplex values equal the single bit they occupy in CInterfaceFlags and CControlBits, so
        /// the getters can cast the shifted bit straight to this type.
        /// </summary>
        public enum eDuplexMode : uint
        {
            half = 0,
            full = 1,
            // Added for 136: its names for the values above.
            Half = half,
            Full = full,
        }
        /// <summary>
        /// Values 0 to 4 match the three-bit field at bits 2 to 4 of the interface flags; a raw
        /// field value of 5 to 7 casts to an unnamed value.
        /// </summary>
        public enum eNegotiationStatus : uint
        {
            Negotiationing = 0,
            Failed = 1,
            SpeedDetected = 2,
            Success = 3,
            NoNegotiation = 4
        }

        /// <summary>
        /// Wraps one 32-bit flag word: bit 0 is active link, bit 1 duplex, bits 2 to 4 negotiation
        /// status, bit 5 manual setting reset and bit 6 local hardware fault. Example: 0x0D gives
        /// link active, half duplex, and negotiation status (0x0D &amp; 0x1C) &gt;&gt; 2 = 3,
        /// Success.
        /// </summary>
        [Serializable]
        public class CInterfaceFlags
        {
            private uint interFlagData;
            /// <summary>
            /// A zero word reads as no link, half duplex, Negotiationing, and no reset or fault.
            /// </summary>
            public CInterfaceFlags()
            {
                interFlagData = 0;
            }
            public CInterfaceFlags(uint value)
            {
                interFlagData = value;
            }
            public bool ActiveLinkStatus
            {
                get
                {
                    return (interFlagData & 0x0001) != 0;
                }
                set
                {
                    // Each bit setter changes only its own bit: OR sets it, AND with the inverted
                    // mask clears it, and all other bits keep their values.
                    interFlagData = value ? interFlagData | 0x0001 : interFlagData & 0xFFFFFFFE;
                }
            }
            public eDuplexMode DuplexMode
            {
                get
                {
                    // Masking bit 1 and shifting it down gives 0 or 1, matching half and full.
                    return (eDuplexMode)((interFlagData & 0x0002) >> 1);
                }
                set
                {
                    // The aliases Half and Full share the values of half and full, so they reach
                    // the same cases; any other value clears bit 1 just as half does.
                    switch (value)
                    {
                        case eDuplexMode.half:
                            interFlagData = interFlagData & 0xFFFFFFFD;
                            break;
                        case eDuplexMode.full:
                            interFlagData = interFlagData | 0x00000002;
                            break;
                        default:
                            interFlagData = interFlagData & 0xFFFFFFFD;
                            break;

                    }
                }
            }
            public eNegotiationStatus NegotiationStatus
            {
                get
                {
                    return (eNegotiationStatus)((interFlagData & 0x001C) >> 2);
                }
                set
                {
                    // Every branch first clears bits 2 to 4 with mask 0xFFFFFFE3 and then ORs in
                    // the status shifted left by two, so Success (3) becomes 0x0C. An unknown
                    // value leaves the field at 0, Negotiationing.
                    switch (value)
                    {
                        case eNegotiationStatus.Negotiationing:
                            interFlagData = interFlagData & 0xFFFFFFE3;
                            break;
                        case eNegotiationStatus.Failed:
                            interFlagData = (interFlagData & 0xFFFFFFE3) | 0x00000004;
                            break;
                        case eNegotiationStatus.SpeedDetected:
                            interFlagData = (interFlagData & 0xFFFFFFE3) | 0x00000008;
                            break;
                        case eNegotiationStatus.Success:
                            interFlagData = (interFlagData & 0xFFFFFFE3) | 0x0000000C;
                            break;
                        case eNegotiationStatus.NoNegotiation:
                            interFlagData = (interFlagData & 0xFFFFFFE3) | 0x00000010;
                            break;
                        default:
                            interFlagData = interFlagData & 0xFFFFFFE3;
                            break;
                    }
                }
            }

            /// <summary>
            /// Bit 5 of the word, set and cleared in the same way as the link bit.
            /// </summary>
            public bool ManualSettingReset
            {
                get
                {
                    return (interFlagData & 0x0020) != 0;
                }
                set
                {
                    interFlagData = value ? interFlagData | 0x0020 : interFlagData & 0xFFFFFFDF;
                }
            }

            /// <summary>
            /// Bit 6 of the word; the mask 0xFFFFFFBF clears only that bit.
            /// </summary>
            public bool LocalHardwareFault
            {
                get
                {
                    return (interFlagData & 0x0040) != 0;
                }
                set
                {
                    interFlagData = value ? interFlagData | 0x0040 : interFlagData & 0xFFFFFFBF;
                }
            }

            /// <summary>
            /// Raw word that FromPacket uses to load all flags at once; it is hidden from property
            /// grids, which show the decoded bits instead.
            /// </summary>
            [Browsable(false)]
            public uint FlagValue
            {
                get { return interFlagData; }
                set { interFlagData = value; }
            }

            /// <summary>
            /// Four bytes, the width of the flag word in the packet layout that the outer DataSize
            /// sums.
            /// </summary>
            [Browsable(false)]
            public int DataSize
            {
                get { return 4; }
            }

            /// <summary>
            /// Two flag objects are equal when their raw words match, so every bit counts,
            /// including bits above 6 that no property exposes; null or another type gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool ret = false;
                if (obj != null)
                {
                    CInterfaceFlags intflags = obj as CInterfaceFlags;
                    if (intflags != null)
                    {
                        ret = (intflags.FlagValue == FlagValue);
                    }
                }
                return ret;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Eleven 32-bit interface counters; the parameterized constructor takes them in the same
        /// order that FromPacket reads them.
        /// </summary>
        [Serializable]
        public class CInterfaceCounters
        {
            public CInterfaceCounters()
            {
                InOctets = 0;
                InUcastPackets = 0;
                InNUcastPackets = 0;
                InDiscards = 0;
                InErrors = 0;
                InUnknownProtos = 0;
                OutOctets = 0;
                OutUcastPackets = 0;
                OutNUcastPackets = 0;
                OutDiscards = 0;
                OutErrors = 0;
            }
            public CInterfaceCounters(uint inoctets, uint inucastPackets, uint innucastPackets,
                                    uint indiscards, uint inerrors, uint inunknown,
                                    uint outoctets, uint outucastPackets, uint outnucastPackets,
                                    uint outdiscards, uint outerrors)
            {
                InOctets = inoctets;
                InUcastPackets = inucastPackets;
                InNUcastPackets = innucastPackets;
                InDiscards = indiscards;
                InErrors = inerrors;
                InUnknownProtos = inunknown;
                OutOctets = outoctets;
                OutUcastPackets = outucastPackets;
                OutNUcastPackets = outnucastPackets;
                OutDiscards = outdiscards;
                OutErrors = outerrors;
            }
            [Category("Ethernet Link Object Settings")]
            public uint InOctets
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint InUcastPackets
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint InNUcastPackets
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint InDiscards
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint InErrors
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint InUnknownProtos
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint OutOctets
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint OutUcastPackets
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint OutNUcastPackets
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint OutDiscards
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint OutErrors
            {
                get; set;
            }

            [Browsable(false)]
            public int DataSize
            {
                // Eleven counters of four bytes each give 44 bytes, which must stay in step with
                // the eleven reads in FromPacket.
                get { return 11 * 4; }
            }

            /// <summary>
            /// Equal only when all eleven counters match; a null or a different type returns false.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool ret = false;
                if (obj != null)
                {
                    CInterfaceCounters infcounters = obj as CInterfaceCounters;
                    if (infcounters != null)
                    {
                        ret = (infcounters.InOctets == InOctets
                                    && infcounters.InUcastPackets == InUcastPackets
                                    && infcounters.InNUcastPackets == InNUcastPackets
                                    && infcounters.InDiscards == InDiscards
                                    && infcounters.InErrors == InErrors
                                    && infcounters.InUnknownProtos == InUnknownProtos
                                    && infcounters.OutOctets == OutOctets
                                    && infcounters.OutUcastPackets == OutUcastPackets
                                    && infcounters.OutNUcastPackets == OutNUcastPackets
                                    && infcounters.OutDiscards == OutDiscards
                                    && infcounters.OutErrors == OutErrors);
                    }
                }
                return ret;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Twelve 32-bit media counters; the parameterized constructor takes them in the same order
        /// that FromPacket reads them.
        /// </summary>
        [Serializable]
        public class CMediaCounters
        {
            public CMediaCounters()
            {
                AlignmentErrors = 0;
                FCSErrors = 0;
                SingleCollisions = 0;
                MultipleCollisions = 0;
                SQETestErrors = 0;
                DeferredTransmissions = 0;
                LateCollisions = 0;
                ExcessiveCollisions = 0;
                MACTransmitErrors = 0;
                CarrierSenseErrors = 0;
                FrameTooLong = 0;
                MACReceiveErrors = 0;
            }
            public CMediaCounters(uint alignmenterrors, uint FCSerrors, uint singlecollisions,
                                    uint multiplecollisions, uint SQEtesterrors, uint deferredtransmissions,
                                    uint latecollisions, uint excessivecollisions, uint MACtransmiterrors,
                                    uint carriersenseerrors, uint frametoolong, uint MACreceiveerrors)
            {
                AlignmentErrors = alignmenterrors;
                FCSErrors = FCSerrors;
                SingleCollisions = singlecollisions;
                MultipleCollisions = multiplecollisions;
                SQETestErrors = SQEtesterrors;
                DeferredTransmissions = deferredtransmissions;
                LateCollisions = latecollisions;
                ExcessiveCollisions = excessivecollisions;
                MACTransmitErrors = MACtransmiterrors;
                CarrierSenseErrors = carriersenseerrors;
                FrameTooLong = frametoolong;
                MACReceiveErrors = MACreceiveerrors;
            }

            [Category("Ethernet Link Object Settings")]
            public uint AlignmentErrors
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint FCSErrors
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint SingleCollisions
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint MultipleCollisions
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint SQETestErrors
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint DeferredTransmissions
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint LateCollisions
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint ExcessiveCollisions
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint MACTransmitErrors
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint CarrierSenseErrors
            {
                get; set;
            }
            [Category("Ethernet Link Object Settings")]
            public uint FrameTooLong
            {
                get; set;
            }

            [Category("Ethernet Link Object Settings")]
            public uint MACReceiveErrors
            {
                get; set;
            }

            [Browsable(false)]
            public int DataSize
            {
                // Twelve counters of four bytes each give 48 bytes, matching the twelve reads in
                // FromPacket.
                get { return 12 * 4; }
            }

            /// <summary>
            /// Compares all twelve counters; the comparisons run in a different order from the
            /// fields but cover each field once.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool ret = false;
                if (obj != null)
                {
                    CMediaCounters mediacounters = obj as CMediaCounters;
                    if (mediacounters != null)
                    {
                        ret = (mediacounters.AlignmentErrors == AlignmentErrors
                                    && mediacounters.FCSErrors == FCSErrors
                                    && mediacounters.SingleCollisions == SingleCollisions
                                    && mediacounters.MultipleCollisions == MultipleCollisions
                                    && mediacounters.SQETestErrors == SQETestErrors
                                    && mediacounters.DeferredTransmissions == DeferredTransmissions
                                    && mediacounters.LateCollisions == LateCollisions
                                    && mediacounters.ExcessiveCollisions == ExcessiveCollisions
                                    && mediacounters.MACReceiveErrors == MACReceiveErrors
                                    && mediacounters.CarrierSenseErrors == CarrierSenseErrors
                                    && mediacounters.FrameTooLong == FrameTooLong
                                    && mediacounters.MACTransmitErrors == MACTransmitErrors);
                    }
                }
                return ret;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        [Serializable]
        public class CInterfaceControl
        {
            /// <summary>
            /// Sixteen-bit control word: bit 0 turns autonegotiation on and bit 1 selects the
            /// forced duplex. The other bits are kept as they were loaded.
            /// </summary>
            [Serializable]
            public class CControlBits
            {
                private ushort controlbitsData;
                public CControlBits()
                {
                    controlbitsData = 0;
                }
                public CControlBits(ushort value)
                {
                    controlbitsData = value;
                }
                public bool Autonegotiate
                {
                    get
                    {
                        return (controlbitsData & 0x0001) != 0;
                    }
                    set
                    {
                        // Bitwise operators on ushort produce int, so each result is cast back to
                        // ushort before it is stored.
                        controlbitsData = value ? (ushort)(controlbitsData | 0x0001) : (ushort)(controlbitsData & 0xFFFE);
                    }
                }

                public eDuplexMode ForcedDuplexMode
                {
                    get
                    {
                        return (eDuplexMode)((controlbitsData & 0x0002) >> 1);
                    }
                    set
                    {
                        // As in the flag word, an unknown duplex value clears the bit and so acts
                        // as half.
                        switch (value)
                        {
                            case eDuplexMode.half:
                                controlbitsData = (ushort)(controlbitsData & 0xFFFD);
                                break;
                            case eDuplexMode.full:
                                controlbitsData = (ushort)(controlbitsData | 0x0002);
                                break;
                            default:
                                controlbitsData = (ushort)(controlbitsData & 0xFFFD);
                                break;
                        }
                    }
                }

                [Browsable(false)]
                public ushort ControlBitsValue
                {
                    get { return controlbitsData; }
                    set { controlbitsData = value; }
                }

                /// <summary>
                /// Equality is on the raw sixteen-bit value, so two words that differ only in
                /// unnamed bits are still unequal.
                /// </summary>
                public override bool Equals(object obj)
                {
                    bool ret = false;
                    if (obj != null)
                    {
                        CInterfaceControl.CControlBits intcon = obj as CInterfaceControl.CControlBits;
                        if (intcon != null)
                        {
                            ret = (intcon.ControlBitsValue == ControlBitsValue);
                        }
                    }
                    return ret;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// The default control word 1 turns autonegotiation on with half duplex, and the forced
            /// speed is 0.
            /// </summary>
            public CInterfaceControl()
            {
                ControlBits = new CControlBits(1);
                ForcedInfSpeed = eInfSpeed.Speed_0;
            }
            public CInterfaceControl(ushort value, eInfSpeed speed)
            {
                ControlBits = new CControlBits(value);
                ForcedInfSpeed = speed;
            }

            [Category("Ethernet Link Object Settings")]
            public CControlBits ControlBits
            {
                get;
                set;
            }

            [Category("Ethernet Link Object Settings")]
            public eInfSpeed ForcedInfSpeed
            {
                get;
                set;
            }

            [Browsable(false)]
            public int DataSize
            {
                // Two bytes of control bits plus two bytes of speed. The speed enum is four bytes
                // wide in memory, but only two bytes are sent and read.
                get { return sizeof(ushort) + sizeof(ushort); }
            }

            /// <summary>
            /// Builds the four-byte attribute value that SetToServiceConversion sends, control bits
            /// first and forced speed second. Example: control 1 with speed 100 gives 01 00 64 00
            /// on a little-endian host, because BitConverter follows host byte order.
            /// </summary>
            public static explicit operator byte[](CInterfaceControl interfacecontrol)
            {
                int length = 0;
                int start = 0;
                byte[] controlbytes = System.BitConverter.GetBytes(interfacecontrol.ControlBits.ControlBitsValue);
                length += controlbytes.Count();
                int len2 = length; //Starting position for the speed field

                // The uint speed is cut to ushort, so only its low 16 bits are written.
                byte[] speedbytes = BitConverter.GetBytes((ushort)interfacecontrol.ForcedInfSpeed);
                length += speedbytes.Count();
                byte[] databytes = new byte[length];
                controlbytes.CopyTo(databytes, start);
                speedbytes.CopyTo(databytes, len2);
                return databytes;
            }

            public override bool Equals(object obj)
            {
                bool ret = false;
                if (obj != null)
                {
                    CInterfaceControl intcon = obj as CInterfaceControl;
                    if (intcon != null)
                    {
                        // The nested comparison uses CControlBits.Equals, which compares the raw
                        // word.
                        ret = (intcon.ControlBits.Equals(ControlBits)
                                && intcon.ForcedInfSpeed == ForcedInfSpeed);
                    }
                }
                return ret;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Uses instance 1; the second constructor takes the instance number and sets the same
        /// defaults: speed 0, all flags and counters zero, a zeroed address, autonegotiation on,
        /// twisted pair, unknown state and admin enabled.
        /// </summary>
        public EthernetLinkObject()
            : base(0xF6, 1)
        {
            InterfaceSpeed = eInfSpeed.Speed_0;
            InterfaceFlags = new CInterfaceFlags(0);
            PhysicalAddress = new byte[PhysicalAddressLength];
            Array.Clear(PhysicalAddress, 0, PhysicalAddressLength);
            InterfaceCounters = new CInterfaceCounters();
            MediaCounters = new CMediaCounters();
            InterfaceControl = new CInterfaceControl();
            InterfaceType = eInterfaceType.Twistedpair;
            InterfaceState = eInterfaceState.Unknown;
            AdminState = eAdminState.Enable;
        }

        public EthernetLinkObject(ushort instance)
            : base(0xF6, instance)
        {
            InterfaceSpeed = eInfSpeed.Speed_0;
            InterfaceFlags = new CInterfaceFlags(0);
            PhysicalAddress = new byte[PhysicalAddressLength];
            Array.Clear(PhysicalAddress, 0, PhysicalAddressLength);
            InterfaceCounters = new CInterfaceCounters();
            MediaCounters = new CMediaCounters();
            InterfaceControl = new CInterfaceControl();
            InterfaceType = eInterfaceType.Twistedpair;
            InterfaceState = eInterfaceState.Unknown;
            AdminState = eAdminState.Enable;
        }

        [Category("Ethernet Link Object Settings")]
        public eInfSpeed InterfaceSpeed
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public CInterfaceFlags InterfaceFlags
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public byte[] PhysicalAddress
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public CInterfaceCounters InterfaceCounters
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public CMediaCounters MediaCounters
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public CInterfaceControl InterfaceControl
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public eInterfaceType InterfaceType
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public eInterfaceState InterfaceState
        {
            get; set;
        }

        [Category("Ethernet Link Object Settings")]
        public eAdminState AdminState
        {
            get; set;
        }

        /// <summary>
        /// Byte count that a GET_ATTRIBUTE_ALL reply must hold: 4 speed + 4 flags + 6 address + 44
        /// interface counters + 48 media counters + 4 control + 3 single bytes = 113. It reads the
        /// nested DataSize values, so those objects must be non-null, and any added field must
        /// change this sum and the reads together.
        /// </summary>
        [Browsable(false)]
        public int DataSize
        {
            get
            {
                return sizeof(uint) +
                                InterfaceFlags.DataSize +
                                PhysicalAddressLength +
                                InterfaceCounters.DataSize +
                                MediaCounters.DataSize +
                                InterfaceControl.DataSize +
                                3 * sizeof(byte);
            }
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_EthernetLink;
        }

        /// <summary>
        /// DownloadOnly yields a download entry tied to the Set action. Every other value yields an
        /// upload entry tied to Get. The 23 is passed through unchanged.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.DownloadOnly)
            {
                return new UploadDownloadInfo(eUploadDownload.DownloadOnly,
                                            new List<Guid>() { SuperTDBConstants.GUID_Set }, 23);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.UploadOnly,
                                         new List<Guid>() { SuperTDBConstants.GUID_Get }, 23);
            }
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Both arguments are required, and an empty data array is rejected with the same
            // exception as a null one.
            if (cmd == null)
            {
                throw new ArgumentNullException();
            }

            if (data == null || data.Count() <= 0)
                throw new ArgumentNullException();

            // Only a GET_ATTRIBUTE_ALL reply is parsed; a reply to any other service code leaves
            // the object unchanged.
            if (cmd.ServiceCode() == (byte)ECIPServiceCode.GET_ATTRIBUTE_ALL)
            {
                // Data shorter than DataSize (113 bytes) is rejected before any field changes.
                // Longer data is accepted, and bytes past the layout are ignored.
                if (data.Count() < DataSize)
                {
                    throw new ArgumentException();
                }
                MemoryStream memfestream = new MemoryStream(data);
                BinaryReader memfebr = new BinaryReader(memfestream);
                // BinaryReader reads little-endian values, and the reads must follow the layout
                // summed by DataSize; moving any read shifts every field after it.
                this.InterfaceSpeed = (EthernetLinkObject.eInfSpeed)memfebr.ReadUInt32();

                // A nested object that was set to null after construction is recreated, so the
                // reads have somewhere to land.
                if (InterfaceFlags == null)
                {
                    InterfaceFlags = new CInterfaceFlags();
                }
                InterfaceFlags.FlagValue = memfebr.ReadUInt32();
                // Copies six address bytes into the existing array in place rather than allocating
                // a new one.
                memfebr.Read(PhysicalAddress, 0, PhysicalAddressLength);

                if (InterfaceCounters == null)
                {
                    InterfaceCounters = new CInterfaceCounters();
                }
                InterfaceCounters.InOctets = memfebr.ReadUInt32();
                InterfaceCounters.InUcastPackets = memfebr.ReadUInt32();
                InterfaceCounters.InNUcastPackets = memfebr.ReadUInt32();
                InterfaceCounters.InDiscards = memfebr.ReadUInt32();
                InterfaceCounters.InErrors = memfebr.ReadUInt32();
                InterfaceCounters.InUnknownProtos = memfebr.ReadUInt32();
                InterfaceCounters.OutOctets = memfebr.ReadUInt32();
                InterfaceCounters.OutUcastPackets = memfebr.ReadUInt32();
                InterfaceCounters.OutNUcastPackets = memfebr.ReadUInt32();
                InterfaceCounters.OutDiscards = memfebr.ReadUInt32();
                InterfaceCounters.OutErrors = memfebr.ReadUInt32();

                if (MediaCounters == null)
                {
                    MediaCounters = new CMediaCounters();
                }
                MediaCounters.AlignmentErrors = memfebr.ReadUInt32();
                MediaCounters.FCSErrors = memfebr.ReadUInt32();
                MediaCounters.SingleCollisions = memfebr.ReadUInt32();
                MediaCounters.MultipleCollisions = memfebr.ReadUInt32();
                MediaCounters.SQETestErrors = memfebr.ReadUInt32();
                MediaCounters.DeferredTransmissions = memfebr.ReadUInt32();
                MediaCounters.LateCollisions = memfebr.ReadUInt32();
                MediaCounters.ExcessiveCollisions = memfebr.ReadUInt32();
                MediaCounters.MACTransmitErrors = memfebr.ReadUInt32();
                MediaCounters.CarrierSenseErrors = memfebr.ReadUInt32();
                MediaCounters.FrameTooLong = memfebr.ReadUInt32();
                MediaCounters.MACReceiveErrors = memfebr.ReadUInt32();

                if (InterfaceControl == null)
                {
                    InterfaceControl = new CInterfaceControl();
                }
                // Control bits and forced speed are two bytes each here, and the speed is widened
                // to the uint enum.
                InterfaceControl.ControlBits.ControlBitsValue = memfebr.ReadUInt16();
                InterfaceControl.ForcedInfSpeed = (EthernetLinkObject.eInfSpeed)memfebr.ReadUInt16();

                // The last three single bytes are cast straight to their enums without range
                // checks.
                this.InterfaceType = (EthernetLinkObject.eInterfaceType)memfebr.ReadByte();
                this.InterfaceState = (EthernetLinkObject.eInterfaceState)memfebr.ReadByte();
                this.AdminState = (EthernetLinkObject.eAdminState)memfebr.ReadByte();
            }
        }

        /// <summary>
        /// Maps the three known action GUIDs to request lists; any other action goes to the base
        /// class.
        /// </summary>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (action == SuperTDBConstants.GUID_Get)
                return GetToServiceConversion();
            else if (action == SuperTDBConstants.GUID_Set)
                return SetToServiceConversion();
            else if (action == SuperTDBConstants.GUID_GetAndClear)
            {
                return GetAndClearToServiceConversion();
            }
            else
                return base.ActionToServiceConversion(action);
        }

        /// <summary>
        /// One read-all request for this instance, with FromPacket as the handler for its reply
        /// bytes.
        /// </summary>
        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            return new List<ICIPServiceCommand>()
            {
                GetAttributesAll(Instance, FromPacket)
            };
        }

        /// <summary>
        /// Writes only two attributes, in order: the four-byte interface control from the explicit
        /// conversion, then the one-byte admin state. Speed, flags, counters and address are not
        /// sent.
        /// </summary>
        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            List<ICIPServiceCommand> retlist = new List<ICIPServiceCommand>();
            byte[] controlbytes = (byte[])InterfaceControl;
            byte[] adminstatebyte = new byte[] { (byte)AdminState };
            retlist.Add(SetAttributeSingle(Instance, (byte)eEthernetAttribs.INTERFACECONTROL, controlbytes));
            retlist.Add(SetAttributeSingle(Instance, (byte)eEthernetAttribs.ADMINSTATE, adminstatebyte));
            return retlist;
        }
        /// <summary>
        /// Two requests with service code 0x4C and no payload, one aimed at the interface counters
        /// attribute and one at the media counters attribute.
        /// </summary>
        private List<ICIPServiceCommand> GetAndClearToServiceConversion()
        {
            return new List<ICIPServiceCommand>()
            {
               new CIPServiceRequestNoReply("EthernetLinkGetAndClear",
                                    0x4C,
                                    ClassCode,
                                    Instance,
                                    (byte)eEthernetAttribs.INTERACECECOUNTERS,
                                    null),
                new CIPServiceRequestNoReply("EthernetLinkGetAndClear",
                                    0x4C,
                                    ClassCode,
                                    Instance,
                                    (byte)eEthernetAttribs.MEDAICOUNTERS,
                                    null)
            };
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The same reference returns true at once. Otherwise base equality must hold, and then
        /// every field is compared: nested objects through their own Equals, and the address
        /// through Utility.ArrayCompare.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) { return true; }

            bool ret = false;

            if (base.Equals(obj))
            {
                EthernetLinkObject ethlnk = obj as EthernetLinkObject;
                if (ethlnk != null)
                {
                    ret = ((InterfaceSpeed == ethlnk.InterfaceSpeed)
                            && (InterfaceFlags.Equals(ethlnk.InterfaceFlags))
                            && (Utility.ArrayCompare(PhysicalAddress, ethlnk.PhysicalAddress))
                            && (InterfaceCounters.Equals(ethlnk.InterfaceCounters))
                            && (MediaCounters.Equals(ethlnk.MediaCounters))
                            && (InterfaceControl.Equals(ethlnk.InterfaceControl))
                            && (InterfaceType == ethlnk.InterfaceType)
                            && (InterfaceState == ethlnk.InterfaceState)
                            && (AdminState == ethlnk.AdminState));
                }
            }
            return ret;

        }

        /// <summary>
        /// Determines whether there was a change.
        /// </summary>
        /// <param name="onlineLinkObj">Online ethernet link object</param>
        /// <param name="offlineLinkObj">Offline ethernet link object</param>
        /// <param name="goOffline">OUT go offline flag</param>
        /// <param name="changeMsg">OUT change message.</param>
        /// <returns>If there has been a change.</returns>
        public static bool GetEthernetLinkChange(EthernetLinkObject onlineLinkObj,
                                        EthernetLinkObject offlineLinkObj,
                                        out bool goOffline, out string changeMsg)
        {
            // rc and goOffline are set together by every detected change, so they always end
            // equal.
            bool rc = false;
            goOffline = false;
            changeMsg = String.Empty;
            // Numbers the appended messages, starting from 1.
            int changeNumber = 1;
            // The checks run only when the admin states differ or the online port is enabled. When
            // both sides are disabled, nothing is compared and the method returns false with an
            // empty message.
            StringBuilder changeBuilder = new StringBuilder();

            //Admin state changes always go offline
            if (onlineLinkObj.AdminState != offlineLinkObj.AdminState ||
                ((onlineLinkObj.AdminState == EthernetLinkObject.eAdminState.Enable)))
            {
                // Port state has changed.
                if (onlineLinkObj.AdminState != offlineLinkObj.AdminState)
                {
                    // The resource format receives the running change number, so the messages come
                    // out numbered 1, 2, 3 in the order they are found.
                    changeBuilder.Append(String.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoPortStateChangeFormat, changeNumber));
                    ++changeNumber;
                    goOffline = true;
                    rc = true;
                }

                // Control settings are compared when the admin state changed, when autonegotiation
                // changed, or when online autonegotiation is off. With autonegotiation on at both
                // ends, differences in forced speed and duplex are not reported.
                if ((rc == true) ||
                    (onlineLinkObj.InterfaceControl.ControlBits.Autonegotiate != offlineLinkObj.InterfaceControl.ControlBits.Autonegotiate) ||
                    (!onlineLinkObj.InterfaceControl.ControlBits.Autonegotiate))
                {
                    if (onlineLinkObj.InterfaceControl.ControlBits.Autonegotiate != offlineLinkObj.InterfaceControl.ControlBits.Autonegotiate)
                    {
                        changeBuilder.Append(String.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoAutoNegotiateChangeFormat, changeNumber));
                        ++changeNumber;
                        goOffline = true;
                        rc = true;
                    }

                    // A speed pair of 0 and 10, in either order, is not reported. For example,
                    // online 100 against offline 10 is reported, while online 0 against offline 10
                    // is not.
                    if (onlineLinkObj.InterfaceControl.ForcedInfSpeed != offlineLinkObj.InterfaceControl.ForcedInfSpeed)
                    {
                        // 0 and 10 are the same to us.
                        if ((onlineLinkObj.InterfaceControl.ForcedInfSpeed != 0 || (uint)offlineLinkObj.InterfaceControl.ForcedInfSpeed != 10) &&
                           (onlineLinkObj.InterfaceControl.ForcedInfSpeed != EthernetLinkObject.eInfSpeed.Speed_10 || offlineLinkObj.InterfaceControl.ForcedInfSpeed != 0))
                        {
                            changeBuilder.Append(String.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoSpeedChangeFormat, changeNumber));
                            ++changeNumber;
                            goOffline = true;
                            rc = true;
                        }
                    }

                    // Compares only bit 1 of each control word; a difference there always counts
                    // as a change.
                    if (onlineLinkObj.InterfaceControl.ControlBits.ForcedDuplexMode != offlineLinkObj.InterfaceControl.ControlBits.ForcedDuplexMode)
                    {
                        changeBuilder.Append(String.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoDuplexityChangeFormat, changeNumber));
                        ++changeNumber;
                        goOffline = true;
                        rc = true;
                    }
                }
            }

            // Messages are joined in the order admin state, autonegotiation, speed, duplex, with
            // no separator added here.
            changeMsg = changeBuilder.ToString();
            return rc;
        }
    }
}
