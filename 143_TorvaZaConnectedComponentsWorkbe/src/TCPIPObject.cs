/*
 * Models a device's TCP/IP interface object as a set of designer-visible settings. It turns the
 * writable attributes into byte payloads for Set requests and parses Get responses back into the
 * same fields. Each attribute lives in a nested class: flag words keep the raw 32-bit value and
 * expose single bits as booleans, while names, paths and addresses keep their wire layout.
 * ActionToServiceConversion is the entry point: a Get action yields one Get-attribute command per
 * attribute, each handled by FromPacket, and a Set action yields payloads built by the explicit
 * byte-array operators. The Verify methods, AutoGenerateSubMaskValue and the static helpers check
 * a stored address setup and compare an online object with an offline one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Serializable, with an expandable type converter so each nested attribute object opens as its
    /// own group of properties. Both constructors pass the class code and the instance number to
    /// the CIPObject base and create every nested object, so no attribute property starts out null.
    /// </summary>
    [Serializable()]
    [TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeVersionAttribute("1.0")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TCPIPObject : CIPObject
    {
        #region Property

        #region Constant
        /// <summary>
        /// These dotted-string constants are compared with the whole text from
        /// Utility.ConvertUINTToIPString or with single fields split from it, so each check is an
        /// exact text match rather than a numeric one.
        /// </summary>
        public const string BroadcastIP = "255.255.255.255";
        public const string ZeroIP = "0.0.0.0";
        /// <summary>
        /// Unlike its neighbours this one is numeric. The first field is parsed with UInt16Parse,
        /// and VerifyIP and VerifyGateway reject any value of 224 or more, such as 239 or 250.
        /// </summary>
        public const uint MulticastIPFirstField = 224;
        public const string ClassAIPFirstFieldInvalid = "127";
        public const string IPFirstFieldInvalidZero = "0";
        public const string IPLastFieldInvalidZero = "0";
        public const string IPLastFieldInvalidMax = "255";
        public const string LinkLocalIPFirstFieldInvalid = "169";
        public const string LinkLocalIPSecondFieldInvalid = "254";
        /// <summary>
        /// AutoGenerateSubMaskValue returns one of these masks, chosen by the first field of the IP
        /// address and the class limits below. A first field of 0–127 gives the first mask, 128–191
        /// the second, 192–223 the third, and anything higher the last.
        /// </summary>
        private const string classASubnetMask = "255.0.0.0";
        private const string classBSubnetMask = "255.255.0.0";
        private const string classCSubnetMask = "255.255.255.0";
        private const string classDSubnetMask = "240.0.0.0";
        private const int classAIPMaxValue = 127;
        private const int classBIPMaxValue = 191;
        private const int classCIPMaxValue = 223;
        /// <summary>
        /// A valid IPv4 string must split into this many dot-separated fields. Any other count
        /// makes the Verify methods fail and makes AutoGenerateSubMaskValue return 0.
        /// </summary>
        private const int ipFieldNumber = 4;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public TCPIPObject()
            : base(0xF5, 1)
        {

            // The status word starts at 0, so InterfaceConfigureStatus reads NotConfigured and
            // every status flag is clear.
            this.Status = new CStatus(0);
            // By the masks in CConfigCapability, 0x94 is 0x80 | 0x10 | 0x04: AcdCapable,
            // ConfigurationSettable and DHCPClient are set, and the BOOTP and DNS bits are clear.
            // This line must run before InterfaceConfiguration is assigned, because that setter
            // reads ConfigurationSettable and would otherwise find ConfigCapability null.
            this.ConfigCapability = new CConfigCapability(0x94);
            // 0x02 puts 2 in the low nibble, so StartupConfig reads DHCPStartup and DNSEnable is
            // off. With this default, SetToServiceConversion leaves out the interface
            // configuration payload.
            this.ConfControl = new CConfControl(0x02);
            // The path size of 2 counts 16-bit words, which matches the four bytes given here;
            // FromPacket doubles the word count in the same way when it reads a path.
            byte[] linkpath = { 0x20, 0xF6, 0x24, 0x01 };
            this.PhysicalLink = new CPhysicalLink(0x02, linkpath);
            // This assignment only takes effect because the capability word set above has
            // ConfigurationSettable on.
            this.InterfaceConfiguration = new CInterfaceConfiguration();
            // This goes through the HostName setter, so host_name becomes an empty byte array
            // rather than null. AddHeader needs that, since it reads data.Length.
            this.HostName = string.Empty;
            this.ConflictDetected = new CLastConflictDetected();
            // Address conflict detection is selected by default, and SetToServiceConversion always
            // sends this value as one byte, 1 or 0.
            SelectACD = true;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but with a caller-chosen instance number
        /// instead of 1; the two bodies must be kept in step.
        /// </summary>
        public TCPIPObject(UInt16 instance)
            : base(0xF5, instance)
        {

            this.Status = new CStatus(0);
            this.ConfigCapability = new CConfigCapability(0x94);
            this.ConfControl = new CConfControl(0x02);
            byte[] linkpath = { 0x20, 0xF6, 0x24, 0x01 };
            this.PhysicalLink = new CPhysicalLink(0x02, linkpath);
            this.InterfaceConfiguration = new CInterfaceConfiguration();
            this.HostName = string.Empty;
            this.ConflictDetected = new CLastConflictDetected();
            SelectACD = true;
        }

        /// <summary>
        /// ReadOnly affects only the designer. FromPacket still overwrites the whole status word
        /// from a Get response.
        /// </summary>
        [ReadOnly(true)]
        [Category("TCP/IP Object Settings")]
        [Description("Interface status")]
        public CStatus Status { get; set; }

        /// <summary>
        /// Read-only in the designer, yet its bits gate other behaviour: ConfigurationSettable
        /// decides whether InterfaceConfiguration can be replaced, and IsStartupAvailable and
        /// GetInternetProtocolChange read this object too.
        /// </summary>
        [Description("Interface capability flags")]
        [Category("TCP/IP Object Settings")]
        [ReadOnly(true)]
        public CConfigCapability ConfigCapability { get; set; }

        /// <summary>
        /// Its StartupConfig decides three things: whether the Verify methods check anything,
        /// whether SetToServiceConversion sends the address block, and whether
        /// GetInternetProtocolChange compares addresses.
        /// </summary>
        [Category("TCP/IP Object Settings")]
        [Description("Interface control flags")]
        public CConfControl ConfControl { get; set; }

        /// <summary>
        /// Filled from the path-size word and path bytes of a Get response. SetToServiceConversion
        /// never sends it.
        /// </summary>
        [ReadOnly(true)]
        [Category("TCP/IP Object Settings")]
        [Description("Path to physical link object")]
        public CPhysicalLink PhysicalLink { get; set; }

        /// <summary>
        /// Replacing the whole object is refused silently when ConfigurationSettable is off: the
        /// old value stays and no exception is raised. Editing the fields of the returned object is
        /// not gated.
        /// </summary>
        [Category("TCP/IP Object Settings")]
        [Description("TCP/IP network interface configuration")]
        public CInterfaceConfiguration InterfaceConfiguration
        {
            get
            {
                return infConfigData;
            }
            set
            {
                if (this.ConfigCapability.ConfigurationSettable)
                {
                    infConfigData = value;
                }
            }
        }

        [Category("TCP/IP Object Settings")]
        public string HostName
        {
            get
            {
                StringBuilder namebuilder = new StringBuilder();
                // A null array, or one longer than MaxHostnameLength (64 bytes), reads back as an
                // empty string, so the getter never returns null.
                if (host_name != null && host_name.Length <= MaxHostnameLength)
                {
                    ASCIIEncoding asciiencoding = new ASCIIEncoding();
                    namebuilder.Append(asciiencoding.GetString(host_name));

                }
                return namebuilder.ToString();
            }
            set
            {
                // Null values and strings over 64 characters are ignored, leaving the previous
                // bytes. Accepted text is stored as ASCII, and ASCIIEncoding turns any non-ASCII
                // character into '?'.
                if (value != null && value.Length <= MaxHostnameLength)
                {
                    ASCIIEncoding asciiencoding = new ASCIIEncoding();
                    host_name = asciiencoding.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// FromPacket fills this with BinaryReader.ReadBoolean, which treats any nonzero byte as
        /// true.
        /// </summary>
        [Category("TCP/IP Object Settings")]
        public bool SelectACD { get; set; }

        /// <summary>Seconds without traffic after which the controller closes an encapsulation connection.</summary>
        [Category("TCP/IP Object Settings")]
        public ushort InactivityTimeout { get; set; } = DefaultInactivityTimeout;

        /// <summary>
        /// Neither this flag nor InactivityTimeout is read or written by FromPacket,
        /// SetToServiceConversion or Equals.
        /// </summary>
        [Category("TCP/IP Object Settings")]
        public bool InactivityTimeoutEnabled { get; set; }

        /// <summary>
        /// Initial value of InactivityTimeout, inside the 1–3600 range that VerifyInactivityTimeout
        /// checks.
        /// </summary>
        public const ushort DefaultInactivityTimeout = 120;

        /// <summary>
        /// These limits are fixed values exposed as instance properties. The InactivityTimeout
        /// setter does not apply them, so a value such as 0 or 4000 is stored and only
        /// VerifyInactivityTimeout reports it.
        /// </summary>
        public ushort MinInactivityTimeout
        {
            get { return 1; }
        }

        public ushort MaxInactivityTimeout
        {
            get { return 3600; }
        }

        /// <summary>The timeout lies within its limits.</summary>
        public bool VerifyInactivityTimeout()
        {
            // Both bounds are inclusive: 1 and 3600 pass, 0 and 3601 fail.
            return InactivityTimeout >= MinInactivityTimeout && InactivityTimeout <= MaxInactivityTimeout;
        }

        [Category("TCP/IP Object Settings")]
        [Description("Structure containing information related to the last conflict detected")]
        public CLastConflictDetected ConflictDetected { get; set; }

        /// <summary>
        /// Smallest possible total size of the attribute data: 4 + 4 + 4 + 2 + 22 + 2 + 1 + 35 = 74
        /// bytes. That is the fixed part of each attribute plus the host-name length word and one
        /// more byte. Hidden from the designer.
        /// </summary>
        [Browsable(false)]
        public int MinDataSize
        {
            get
            {
                // Each term comes from a nested object, so all five must be non-null when this is
                // read. Their sizes are constants and do not depend on the stored names or path.
                return Status.DataSizeOfStatus + ConfigCapability.DataSizeOfConfigcapability
                    + ConfControl.DataSizeOfConfigControl + PhysicalLink.MindataSizeOfPhysicalLink
                    + InterfaceConfiguration.MinDataSizeOfInfConfiguration + NameHeaderLength + 1
                    + ConflictDetected.DataSizeOfLastConflictDetected;
            }
        }

        /// <summary>
        /// Reads the IsMicro850 flag of the shared SuperTDB instance on every access; nothing is
        /// cached.
        /// </summary>
        private bool isSupportBuildTask
        {
            get
            {
                return SuperTDB.Instance.IsMicro850;
            }
        }
        #endregion Property

        #region Declarations
        #region Constants
        /// <summary>
        /// Size of the 16-bit length word written before host and domain names by AddHeader and by
        /// the interface configuration operator, and read first by FromPacket.
        /// </summary>
        public static int NameHeaderLength = 2;
        /// <summary>
        /// Fixed buffer lengths for the conflict record: a 6-byte MAC and a 28-byte ARP message.
        /// With the activity byte they make the 35 bytes of DataSizeOfLastConflictDetected.
        /// </summary>
        public static int RemoteMacLength = 6;
        public static int ARPMessageLength = 28;
        /// <summary>
        /// Counted in 16-bit words, not bytes: FromPacket reads PathSize * 2 bytes, so 6 allows up
        /// to 12 path bytes.
        /// </summary>
        private static readonly UInt16 MaxPhysicalLinkPathSize = 6;
        /// <summary>
        /// These byte limits apply both when names are set as strings and when they are parsed. A
        /// longer name from a device is skipped, and the old value stays.
        /// </summary>
        private static readonly UInt16 MaxHostnameLength = 64;
        private static readonly UInt16 MaxDomainNameLength = 48;
        #endregion Constants

        #region Enumerations
        /// <summary>
        /// Enumeration values for startup configuration of interface
        /// </summary>
        public enum eStartupConfig : uint
        {
            /// <summary>
            /// Manual startup configuration
            /// </summary>
            StoreStartup = 0,
            /// <summary>
            /// BOOTP startup configuration
            /// </summary>
            BootpStartup = 1,
            /// <summary>
            /// DHCP startup configuration
            /// </summary>
            DHCPStartup = 2,
            // Added for 136: its names for the values above.
            BOOTP = BootpStartup,
            /// <summary>
            /// The aliases share the numeric values of StoreStartup and BootpStartup, so switch
            /// cases and equality tests written with either name match both.
            /// </summary>
            Stored = StoreStartup,
        }
        /// <summary>
        /// Enumeration for Interface configuration statuses
        /// </summary>
        public enum eConfigStatus : uint
        {
            /// <summary>
            /// Interface is initialized but not configured
            /// </summary>
            NotConfigured = 0,
            /// <summary>
            /// Interface Configuration Attribute has been initialized by the TCP/IP Addresses via BOOTP or DHCP.
            /// </summary>
            ConfServer = 1,
            /// <summary>
            /// Interface Configuration Attribute has been initialized by the TCP/IP Addresses via correctly stored non-volatile memory.
            /// </summary>
            ConfHardware = 2,
        }

        /// <summary>
        /// Values run from 0 to 3 in declaration order. FromPacket casts the received byte without
        /// a range check, so other values can appear.
        /// </summary>
        public enum eACDMode : byte
        {
            NoConflictDetected = 0,
            ProbeIpv4Address,
            OngoingDetection,
            SemiActiveProbe,
        }

        #endregion Enumerations

        #region PrivateVariables
        /// <summary>
        /// Set this before a Set action to make SetToServiceConversion include the conflict record.
        /// It is false by default and is not part of Equals.
        /// </summary>
        public bool DownloadACDInfo = false;

        /// <summary>
        /// Backing field for InterfaceConfiguration, written only through its gated setter.
        /// </summary>
        private CInterfaceConfiguration infConfigData;

        /// <summary>
        /// The host name is kept as raw ASCII bytes, without length word or padding. FromPacket
        /// writes it directly from response bytes, applying the same 64-byte limit as the HostName
        /// setter.
        /// </summary>
        private byte[] host_name;
        #endregion PrivateVariables

        /// <summary>
        /// Status of the interface
        /// </summary>
        [Serializable()]
        public class CStatus
        {
            /// <summary>
            /// Raw 32-bit status word. Bits 0–3 hold the configuration status and bits 4–7 hold the
            /// McastPending, InterfaceConfigPending, AcdStatus and AcdFault flags; higher bits are
            /// kept as read.
            /// </summary>
            private uint statusData;

            /// <summary>
            /// Constructor of the CStatus
            /// </summary>
            public CStatus()
            {
                statusData = 0;
            }

            /// <summary>
            /// Constructor of the CStatus by passing the data
            /// </summary>
            /// <param name="value">
            /// Data of CStatus
            /// </param>
            public CStatus(uint value)
            {
                statusData = value;
            }

            /// <summary>
            /// Interface Configuration status
            /// </summary>
            public eConfigStatus InterfaceConfigureStatus
            {
                get
                {
                    // Casts the low nibble straight to the enum, so nibble values 3–15 come back
                    // as unnamed eConfigStatus values.
                    return (eConfigStatus)(statusData & 15);
                }
                set
                {
                    // Each case clears the low nibble before setting the new code, leaving every
                    // flag bit untouched. An unnamed value falls to default and becomes
                    // NotConfigured.
                    switch (value)
                    {
                        case eConfigStatus.NotConfigured:
                            {
                                statusData &= 0xFFFFFFF0;
                                break;
                            }
                        case eConfigStatus.ConfServer:
                            {
                                statusData = (statusData & 0xFFFFFFF0) | 0x1;
                                break;
                            }
                        case eConfigStatus.ConfHardware:
                            {
                                statusData = (statusData & 0xFFFFFFF0) | 0x02;
                                break;
                            }
                        default:
                            {
                                statusData &= 0xFFFFFFF0;
                                break;
                            }
                    }
                }
            }
            /// <summary>
            /// Multicast Pending.If <true>, then a change has been made to the TCP/IP Interface 
            /// Configure's Multicast Configure Attribute that requires the device to be reset.
            /// </summary>
            public bool McastPending
            {
                get
                {
                    return ((statusData & 0x10) != 0);
                }
                set
                {
                    // Sets or clears only bit 4 (0x10); the mask 0xFFFFFFEF is that bit's
                    // complement. The flag setters below follow the same pattern for bits 5, 6 and
                    // 7.
                    statusData = value ? statusData | 16 : statusData & 0xFFFFFFEF;
                }
            }
            /// <summary>
            /// Interface Configuration Pending. If <true>, then a change has been made to the TCP/IP 
            /// Interface Configure Attribute that requires the device to be reset.
            /// </summary>
            public bool InterfaceConfigPending
            {
                get
                {
                    return ((statusData & 0x20) != 0);
                }
                set
                {
                    statusData = value ? statusData | 32 : statusData & 0xFFFFFFDF;
                }
            }
            /// <summary>
            /// The Status of ACD Detection. This bit is set when an address conflict is detected 
            /// and the ACD method has replaced the address.
            /// </summary>
            public bool AcdStatus
            {
                get
                {
                    return ((statusData & 64) != 0);
                }
                set
                {
                    statusData = value ? statusData | 64 : statusData & 0xFFFFFFBF;
                }
            }

            /// <summary>The address conflict detection found a fault (bit 7, after AcdStatus).</summary>
            public bool AcdFault
            {
                get
                {
                    return ((statusData & 128) != 0);
                }
                set
                {
                    statusData = value ? statusData | 128 : statusData & 0xFFFFFF7F;
                }
            }

            /// <summary>
            /// The whole word as read from or written to the device. FromPacket assigns it in one
            /// step, replacing every bit.
            /// </summary>
            [Browsable(false)]
            public uint StatusValue
            {
                get
                {
                    return statusData;
                }
                set
                {
                    statusData = value;
                }
            }

            /// <summary>
            /// Four bytes, the length of the uint word. FromPacket rejects shorter status data with
            /// ArgumentException.
            /// </summary>
            [Browsable(false)]
            public int DataSizeOfStatus
            {
                get
                {
                    return 4;
                }
            }
            /// <summary>
            /// Equal when the other object is a CStatus holding the same raw word, including bits
            /// that no property exposes.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                if (obj != null)
                {
                    CStatus stsobj = obj as CStatus;
                    if (stsobj != null)
                    {
                        result = stsobj.StatusValue == this.StatusValue;
                    }
                }
                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Capability of the interface
        /// </summary>
        [Serializable()]
        public class CConfigCapability
        {
            /// <summary>
            /// Raw capability word. Each property below maps one bit, from 0x01 for BOOTPClient up
            /// to 0x80 for AcdCapable.
            /// </summary>
            private uint configcapabilityData;

            public CConfigCapability()
            {
                configcapabilityData = 0;
            }
            public CConfigCapability(uint value)
            {
                configcapabilityData = value;
            }

            /// <summary>
            /// Capable of obtaining network configuration via BOOTP
            /// </summary>
            public bool BOOTPClient
            {
                get
                {
                    return (configcapabilityData & 0x01) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x01 : configcapabilityData & 0xfffffffe;
                }
            }

            /// <summary>
            /// Capable of resolving DNS Names.
            /// </summary>
            public bool DNSClient
            {
                get
                {
                    return (configcapabilityData & 0x02) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x02 : configcapabilityData & 0xfFFFFFFd;
                }
            }

            /// <summary>
            /// Capable of obtaining network configuration via DHCP.
            /// </summary>
            public bool DHCPClient
            {
                get
                {
                    return (configcapabilityData & 0x04) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x04 : configcapabilityData & 0xfffffffb;
                }
            }
            /// <summary>
            /// Capable of sending an update to the DNS as defined in RFC2671
            /// </summary>
            public bool DHCPDNSUpdate
            {
                get
                {
                    return (configcapabilityData & 0x08) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x08 : configcapabilityData & 0xfffffff7;
                }
            }

            /// <summary>
            /// Interface Config Attribute is settable.
            /// </summary>
            public bool ConfigurationSettable
            {
                get
                {
                    // Read by the InterfaceConfiguration setter and by IsStartupAvailable for
                    // stored startup. Restoreconfiguration turns this bit on.
                    return (configcapabilityData & 0x10) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x10 : configcapabilityData & 0xffffffef;
                }
            }

            /// <summary>
            /// Hardware Configurable Interface. This device is not a soft device and configuration is performed
            /// </summary>
            public bool HardwareConfigurable
            {
                get
                {
                    return (configcapabilityData & 0x20) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x20 : configcapabilityData & 0xffffffdf;
                }
            }

            /// <summary>
            /// Requires reset after completing the configuration by one of the following ways:
            /// Power cycling the device Issuing the Reset common service. Enabling the interface via the Enable Interface common service.
            /// </summary>
            public bool RequiresReset
            {
                get
                {
                    // GetInternetProtocolChange reads this on the online object; when it is set,
                    // goOffline is cleared.
                    return (configcapabilityData & 0x40) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x40 : configcapabilityData & 0xffffffbf;
                }
            }

            /// <summary>
            /// Bit 7 (0x80). It is set in the default 0x94 word and set again by
            /// Restoreconfiguration.
            /// </summary>
            public bool AcdCapable
            {
                get
                {
                    return (configcapabilityData & 0x80) != 0;
                }
                set
                {
                    configcapabilityData = value ? configcapabilityData | 0x80 : configcapabilityData & 0xFFFFFF7F;
                }
            }


            [Browsable(false)]
            public uint CapabilityValue
            {
                get
                {
                    return configcapabilityData;
                }
                set
                {
                    configcapabilityData = value;
                }
            }

            [Browsable(false)]
            public int DataSizeOfConfigcapability
            {
                get
                {
                    return 4;
                }
            }
            /// <summary>
            /// Compares the raw capability words only.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                if (obj != null)
                {
                    CConfigCapability capobj = obj as CConfigCapability;
                    if (capobj != null)
                    {
                        result = (capobj.CapabilityValue == this.CapabilityValue);
                    }
                }
                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Control flags of TCP/IP Interface
        /// </summary>
        [Serializable()]
        public class CConfControl
        {
            /// <summary>
            /// Raw control word: the low nibble is the startup configuration and bit 4 is the DNS
            /// enable flag.
            /// </summary>
            private uint configcontrolData;

            public CConfControl()
            {
                configcontrolData = 0;
            }
            public CConfControl(uint value)
            {
                configcontrolData = value;
            }
            /// <summary>
            /// Startup configuration
            /// </summary>
            public eStartupConfig StartupConfig
            {
                get
                {
                    // Casts the low nibble to eStartupConfig. Values 3–15 give unnamed members,
                    // which IsStartupAvailable treats as unavailable and for which
                    // GetStartupMessage returns no caption.
                    return (eStartupConfig)(configcontrolData & 15);
                }
                set
                {
                    // Same nibble-replacing pattern as CStatus: flag bits survive, and an unknown
                    // value falls to default, which stores StoreStartup.
                    switch (value)
                    {
                        case eStartupConfig.StoreStartup:
                            {
                                configcontrolData &= 0xFFFFFFF0;
                                break;
                            }
                        case eStartupConfig.BootpStartup:
                            {
                                configcontrolData = (configcontrolData & 0xFFFFFFF0) | 0x1;
                                break;
                            }
                        case eStartupConfig.DHCPStartup:
                            {
                                configcontrolData = (configcontrolData & 0xFFFFFFF0) | 0x2;
                                break;
                            }
                        default:
                            {
                                configcontrolData &= 0xFFFFFFF0;
                                break;
                            }
                    }
                }
            }

            /// <summary>
            /// If <true>, the device shall resolve host names using the DNS.
            /// </summary>
            public bool DNSEnable
            {
                get
                {
                    return ((configcontrolData & 0x10) != 0);
                }
                set
                {
                    configcontrolData = value ? configcontrolData | 16 : configcontrolData & 0xFFFFFFEF;
                }
            }

            [Browsable(false)]
            public uint ControlValue
            {
                get
                {
                    return configcontrolData;
                }
                set
                {
                    configcontrolData = value;
                }
            }

            /// <summary>
            /// Return full size of the ConfiguratoinControlOfTCPIP
            /// </summary>
            [Browsable(false)]
            public int DataSizeOfConfigControl
            {
                get
                {
                    return 4;
                }
            }

            /// <summary>
            /// Explicit conversion operator
            /// </summary>
            /// <param name="confcontrol">
            /// Control flags of TCP/IP Interface
            /// </param>
            /// <returns>
            /// The byte array containing the CConfControl data
            /// </returns>
            public static explicit operator byte[](CConfControl confcontrol)
            {
                // Produces exactly the four bytes of ControlValue from BitConverter, in the
                // machine's byte order. For the default 0x02 on a little-endian machine that is 02
                // 00 00 00.
                int size = 0;
                int controlvalueoffset = 0;
                byte[] controlvalue = BitConverter.GetBytes(confcontrol.ControlValue);
                size += controlvalue.Count();

                byte[] TcpipConfigCtrlArray = new byte[size];
                controlvalue.CopyTo(TcpipConfigCtrlArray, controlvalueoffset);

                return TcpipConfigCtrlArray;
            }
            /// <summary>
            /// Equal when the raw control words match.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                if (obj != null)
                {
                    CConfControl ctrlobj = obj as CConfControl;
                    if (ctrlobj != null)
                    {
                        result = (ctrlobj.ControlValue == this.ControlValue);
                    }
                }
                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Structure contain data about Physical Link used by the Device.
        /// </summary>
        [Serializable()]
        public class CPhysicalLink
        {
            /// <summary>
            /// Leaves PathSize at 0 and Path null. FromPacket uses this constructor when
            /// PhysicalLink is null, then fills both.
            /// </summary>
            public CPhysicalLink()
            {
            }
            public CPhysicalLink(UInt16 pathsize, byte[] linkpath)
            {
                // A size above 6 words leaves the object as the empty constructor would, with
                // PathSize 0 and Path null. The length of linkpath is not checked against
                // pathsize.
                if (pathsize <= MaxPhysicalLinkPathSize)
                {
                    this.PathSize = pathsize;
                    this.Path = linkpath;
                }
            }

            /// <summary>
            /// Size of physical link object path.
            /// </summary>
            [Description("Path to physical link object ")]
            public UInt16 PathSize { get; set; }

            /// <summary>
            /// Segment of logical path.
            /// </summary>
            [Description("Path to physical link object")]
            public byte[] Path { get; set; }

            /// <summary>
            /// Two bytes, the path-size word alone; the path itself adds PathSize * 2 bytes.
            /// </summary>
            [Browsable(false)]
            public int MindataSizeOfPhysicalLink
            {
                get
                {
                    return 2;
                }
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                bool result = false;
                if (obj != null)
                {
                    CPhysicalLink phyLinkObj = obj as CPhysicalLink;
                    if (phyLinkObj != null)
                    {
                        // Both the path size and the path bytes must match; the bytes are compared
                        // with Utility.ArrayCompare.
                        result = (phyLinkObj.PathSize == this.PathSize)
                            && Utility.ArrayCompare(phyLinkObj.Path, this.Path);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Network configuration of the TCP/IP Network Interface.
        /// </summary>
        [Serializable()]
        public class CInterfaceConfiguration
        {
            /// <summary>
            /// The domain name is kept as ASCII bytes without header or padding. The byte-array
            /// operator reads this field directly.
            /// </summary>
            private byte[] domainName;

            /// <summary>
            /// Every address starts at 0 and the domain at an empty array, so the byte-array
            /// operator finds a non-null name.
            /// </summary>
            public CInterfaceConfiguration()
            {
                this.IPAddress = 0;
                this.NetworkMask = 0;
                this.GatewayAddress = 0;
                this.NameServer = 0;
                this.NameServer2 = 0;
                this.DomainName = string.Empty;
            }
            public CInterfaceConfiguration(uint ipaddress, uint networkmask, uint gatewayaddress, uint nameserver, uint nameserver2, string domainname)
            {
                this.IPAddress = ipaddress;
                this.NetworkMask = networkmask;
                this.GatewayAddress = gatewayaddress;
                this.NameServer = nameserver;
                this.NameServer2 = nameserver2;
                this.DomainName = domainname;
            }

            /// <summary>
            /// Interface's IP Address.
            /// </summary>
            [Category("TCP/IP Object Settings")]
            public uint IPAddress { get; set; }

            [Category("TCP/IP Object Settings")]
            public uint NetworkMask { get; set; }

            [Category("TCP/IP Object Settings")]
            public uint GatewayAddress { get; set; }

            [Category("TCP/IP Object Settings")]
            public uint NameServer { get; set; }

            [Category("TCP/IP Object Settings")]
            public uint NameServer2 { get; set; }

            /// <summary>
            /// Same rules as HostName but with a 48-byte limit. Null or longer values are ignored
            /// on set, and stored bytes over the limit read back as empty.
            /// </summary>
            [Category("TCP/IP Object Settings")]
            public string DomainName
            {
                get
                {
                    StringBuilder domainbuilder = new StringBuilder();
                    if (domainName != null && domainName.Length <= MaxDomainNameLength)
                    {
                        ASCIIEncoding asciiencoding = new ASCIIEncoding();
                        domainbuilder.Append(asciiencoding.GetString(domainName));

                    }
                    return domainbuilder.ToString();
                }
                set
                {
                    if (value != null && value.Length <= MaxDomainNameLength)
                    {
                        ASCIIEncoding asciiencoding = new ASCIIEncoding();
                        domainName = asciiencoding.GetBytes(value);
                    }
                }
            }

            /// <summary>
            /// 22 bytes: five 4-byte addresses and the 2-byte domain length word, before any name
            /// bytes.
            /// </summary>
            [Browsable(false)]
            public int MinDataSizeOfInfConfiguration
            {
                get
                {
                    return 22;
                }
            }

            /// <summary>
            /// Explicit conversion operator to convert CInterfaceConfiguration structure to byte array
            /// </summary>
            /// <param name="interfaceconfiguration">
            /// TCP/IP Network Interface.
            /// </param>
            /// <returns>
            /// The byte array containing the CInterfaceConfiguration data.
            /// </returns>
            public static explicit operator byte[](CInterfaceConfiguration interfaceconfiguration)
            {
                // Lays out the attribute as five 4-byte addresses, then a 2-byte domain length,
                // the name bytes, and a pad byte if the length is odd. Each offset variable
                // records where the next part starts. Example: the domain "plant" (5 bytes) gives
                // 20 + 2 + 5 + 1 = 28 bytes, with the length word holding 5 and the last byte 0.
                int size = 0;
                int offset = 0;

                byte[] ipaddress = BitConverter.GetBytes(interfaceconfiguration.IPAddress);
                size += ipaddress.Count();
                int offset1 = size;

                byte[] networkmask = BitConverter.GetBytes(interfaceconfiguration.NetworkMask);
                size += networkmask.Count();
                int offset2 = size;

                byte[] gatewayaddress = BitConverter.GetBytes(interfaceconfiguration.GatewayAddress);
                size += gatewayaddress.Count();
                int offset3 = size;

                byte[] nameserver = BitConverter.GetBytes(interfaceconfiguration.NameServer);
                size += nameserver.Count();
                int offset4 = size;

                byte[] nameserver2 = BitConverter.GetBytes(interfaceconfiguration.NameServer2);
                size += nameserver2.Count();
                int offset5 = size;

                // The length word carries the unpadded length, so a reader knows to skip the pad
                // byte.
                byte[] name_header = new byte[NameHeaderLength];
                BitConverter.GetBytes((UInt16)interfaceconfiguration.domainName.Length).CopyTo(name_header, 0);

                int name_size;
                // An odd length gets one extra byte so the name ends on a 16-bit boundary. An even
                // length such as 4 gives exactly 2 + 4 bytes.
                if (interfaceconfiguration.domainName.Length % 2 == 1) // lenght isn't even
                {
                    name_size = NameHeaderLength + interfaceconfiguration.domainName.Length + 1; // 1 byte must be added to make it even 
                }
                else // lenght is even; nothing to do
                {
                    name_size = NameHeaderLength + interfaceconfiguration.domainName.Length;
                }

                byte[] domainname = new byte[name_size];
                if ((name_header != null) && (domainname != null))
                {
                    name_header.CopyTo(domainname, 0); // add domain name's header

                    // add domain name
                    interfaceconfiguration.domainName.CopyTo(domainname, NameHeaderLength);

                    if (interfaceconfiguration.domainName.Length % 2 == 1) // lenght isn't even
                    {
                        // add 1 extra byte
                        domainname[name_size - 1] = 0;
                    }
                }
                size += domainname.Count();

                // By now size holds 20 plus the padded name block. Each part is copied at the
                // offset captured right after that part was sized.
                byte[] tcpipinfconfig = new byte[size];
                ipaddress.CopyTo(tcpipinfconfig, offset);
                networkmask.CopyTo(tcpipinfconfig, offset1);
                gatewayaddress.CopyTo(tcpipinfconfig, offset2);
                nameserver.CopyTo(tcpipinfconfig, offset3);
                nameserver2.CopyTo(tcpipinfconfig, offset4);
                domainname.CopyTo(tcpipinfconfig, offset5);
                return tcpipinfconfig;
            }
            /// <summary>
            /// Compares the five addresses and the domain as decoded strings, so two objects with
            /// the same text are equal even though they hold separate byte arrays.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                if (obj != null)
                {
                    CInterfaceConfiguration infcfgobj = obj as CInterfaceConfiguration;
                    if (infcfgobj != null)
                    {
                        result = (infcfgobj.IPAddress == this.IPAddress) && (infcfgobj.NetworkMask == this.NetworkMask)
                            && (infcfgobj.GatewayAddress == this.GatewayAddress) && (infcfgobj.NameServer == this.NameServer)
                            && (infcfgobj.NameServer2 == this.NameServer2) && (infcfgobj.DomainName == this.DomainName);

                    }
                }
                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            /// <summary>
            /// Copies values into an existing object. DomainName goes through the setter, so the
            /// target gets its own freshly encoded array and the 48-character limit is applied
            /// again.
            /// </summary>
            public void CopyTo(CInterfaceConfiguration config)
            {
                config.IPAddress = this.IPAddress;
                config.NetworkMask = this.NetworkMask;
                config.GatewayAddress = this.GatewayAddress;
                config.NameServer = this.NameServer;
                config.NameServer2 = this.NameServer2;
                config.DomainName = this.DomainName;
            }
        }

        /// <summary>
        /// The last detected address conflict: an activity byte, the remote MAC and the captured
        /// ARP message, 35 bytes on the wire.
        /// </summary>
        [Serializable()]
        public class CLastConflictDetected
        {
            /// <summary>
            /// The arrays are allocated at their fixed lengths and zeroed. FromPacket and Clear
            /// rely on this, since they write into the existing arrays.
            /// </summary>
            public CLastConflictDetected()
            {
                AcdActivity = eACDMode.NoConflictDetected;
                RemoteMAC = new byte[RemoteMacLength];
                Array.Clear(RemoteMAC, 0, RemoteMacLength);
                ArpPdu = new byte[ARPMessageLength];
                Array.Clear(ArpPdu, 0, ARPMessageLength);
            }

            public CLastConflictDetected(eACDMode acdactivity, byte[] remotemac, byte[] arppdu)
            {
                AcdActivity = acdactivity;

                // A MAC or ARP array of the wrong length is ignored, and that property stays null;
                // no default array is allocated here.
                if (remotemac.Count() == RemoteMacLength)
                {
                    RemoteMAC = remotemac;
                }

                if (arppdu.Count() == ARPMessageLength)
                {
                    ArpPdu = arppdu;
                }
            }
            [Category("TCP/IP Object Settings")]
            [ReadOnly(true)]
            public eACDMode AcdActivity { get; set; }

            [ReadOnly(true)]
            [Category("TCP/IP Object Settings")]
            public byte[] RemoteMAC { get; set; }

            [ReadOnly(true)]
            [Category("TCP/IP Object Settings")]
            public byte[] ArpPdu { get; set; }

            /// <summary>
            /// 1 + 6 + 28 = 35 bytes. FromPacket requires at least this much before it parses the
            /// record.
            /// </summary>
            [Browsable(false)]
            public int DataSizeOfLastConflictDetected
            {
                get
                {
                    return 35;
                }
            }

            /// <summary>
            /// Zeroes the contents in place, keeping both arrays and their lengths.
            /// </summary>
            public void Clear()
            {
                AcdActivity = eACDMode.NoConflictDetected;
                Array.Clear(RemoteMAC, 0, RemoteMAC.Length);
                Array.Clear(ArpPdu, 0, ArpPdu.Length);
            }


            /// <returns>
            /// The byte array containing the CLastConflictDetected'S data
            /// </returns>
            public static explicit operator byte[](CLastConflictDetected conflictdetected)
            {

                // The size is built up part by part: 1 byte for the activity, then the actual
                // lengths of RemoteMAC and ArpPdu, giving 35 bytes for default-sized arrays. The
                // offsets put the MAC at byte 1 and the ARP message at byte 7.
                int size = 0;

                byte acdactivity = (byte)conflictdetected.AcdActivity;
                size += sizeof(byte);
                int offset1 = size;

                byte[] remotemac = conflictdetected.RemoteMAC;
                size += remotemac.Count();
                int offset2 = size;

                byte[] arppdu = conflictdetected.ArpPdu;
                size += arppdu.Count();

                byte[] lastconflictdetected = new byte[size];
                lastconflictdetected[0] = acdactivity;
                remotemac.CopyTo(lastconflictdetected, offset1);
                arppdu.CopyTo(lastconflictdetected, offset2);

                return lastconflictdetected;
            }

            /// <summary>
            /// Equality looks at the activity and the remote MAC; ArpPdu does not take part.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                if (obj != null)
                {
                    CLastConflictDetected lastcondetect = obj as CLastConflictDetected;
                    if (lastcondetect != null)
                    {
                        result = (lastcondetect.AcdActivity == this.AcdActivity) 
                            && Utility.ArrayCompare(lastcondetect.RemoteMAC, this.RemoteMAC);
                    }
                }
                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        #endregion Declarations

        #region Implementation

        #region Interface Method Implementation
        /// <summary>
        /// Retrieve a GUID for the Object
        /// </summary>
        /// <returns>
        /// ServiceID GUID
        /// </returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_TCPIP;
        }

        /// <summary>
        /// Download pairs with the Set action GUID, and any other value pairs with the Get action
        /// GUID; each call builds a fresh UploadDownloadInfo.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Set }, 22);
            }

            return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Get }, 22);
        }
        /// <summary>
        /// Interprets service response based on service code of command packet
        /// </summary>
        /// <param name="cmd">
        /// A reference to a service command packet
        /// </param>
        /// <param name="data">
        /// Byte array data
        /// </param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Null data and empty data both raise ArgumentNullException, so a zero-length response
            // is treated like a missing one.
            if (cmd == null)
            {
                throw new System.ArgumentNullException();
            }

            if (data == null || data.Count() <= 0)
            {
                throw new System.ArgumentNullException();
            }

            // Only Get responses are parsed; any other service code is ignored without error. The
            // attribute number then picks one branch, and each branch checks the length before
            // reading with BinaryReader, which reads little-endian. An unknown attribute falls
            // through with no change.
            if (cmd.ServiceCode() == (byte)(ePackets.GetCommand))
            {
                // Every branch reads from the start of the data, so each attribute's value must
                // begin at byte 0 of the response.
                MemoryStream buf = new MemoryStream(data);
                BinaryReader reader = new BinaryReader(buf);
                if (cmd.Attribute() == (byte)(ePacketAttribute.AttributeInterfaceStatus))
                {
                    if (data.Count() < Status.DataSizeOfStatus)
                    {
                        throw new System.ArgumentException();
                    }
                    if (this.Status == null)
                    {
                        this.Status = new CStatus();
                    }
                    // Reads only the first 4 bytes; any extra bytes in the response are ignored.
                    Status.StatusValue = reader.ReadUInt32();
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.AttributeConfigCapability))
                {
                    if (data.Count() < ConfigCapability.DataSizeOfConfigcapability)
                    {
                        throw new System.ArgumentException();
                    }
                    if (this.ConfigCapability == null)
                    {
                        this.ConfigCapability = new CConfigCapability();
                    }
                    ConfigCapability.CapabilityValue = reader.ReadUInt32();
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.AttributeInterfaceControl))
                {
                    if (data.Count() < ConfControl.DataSizeOfConfigControl)
                    {
                        throw new System.ArgumentException();
                    }
                    if (this.ConfControl == null)
                    {
                        this.ConfControl = new CConfControl();
                    }
                    ConfControl.ControlValue = reader.ReadUInt32();
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.AttributePhysicalLinkObject))
                {
                    if (this.PhysicalLink == null)
                    {
                        this.PhysicalLink = new CPhysicalLink();
                    }
                    if (data.Count() < PhysicalLink.MindataSizeOfPhysicalLink)
                    {
                        throw new System.ArgumentException();
                    }
                    // The path size is a word count: a value of 2 needs 2 + 4 = 6 bytes of data
                    // and reads 4 path bytes. A size above 6 is skipped entirely, leaving PathSize
                    // and Path as they were.
                    UInt16 pathsize = reader.ReadUInt16();
                    if (pathsize <= MaxPhysicalLinkPathSize)
                    {
                        PhysicalLink.PathSize = pathsize;
                        if (data.Count() < (PhysicalLink.MindataSizeOfPhysicalLink + (PhysicalLink.PathSize * 2)))
                        {
                            throw new System.ArgumentException();
                        }
                        PhysicalLink.Path = new byte[pathsize * 2];
                        reader.Read(PhysicalLink.Path, 0, (pathsize * 2));
                    }
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.AttributeInterfaceConfig))
                {
                    if (this.InterfaceConfiguration == null)
                    {
                        this.InterfaceConfiguration = new CInterfaceConfiguration();
                    }
                    if (data.Count() < InterfaceConfiguration.MinDataSizeOfInfConfiguration)
                    {
                        throw new System.ArgumentException();
                    }
                    // Addresses are read in the order the byte-array operator writes them: IP,
                    // mask, gateway, name server, then the second name server.
                    InterfaceConfiguration.IPAddress = reader.ReadUInt32();
                    InterfaceConfiguration.NetworkMask = reader.ReadUInt32();
                    InterfaceConfiguration.GatewayAddress = reader.ReadUInt32();
                    InterfaceConfiguration.NameServer = reader.ReadUInt32();
                    InterfaceConfiguration.NameServer2 = reader.ReadUInt32();
                    UInt16 domainnamelength = reader.ReadUInt16();
                    // MinDataSizeOfInfConfiguration already counts the length word, so this
                    // requires 22 bytes plus the whole name, but not the pad byte. Example: a
                    // length of 5 needs at least 27 bytes.
                    if (data.Count() < InterfaceConfiguration.MinDataSizeOfInfConfiguration + domainnamelength)
                    {
                        throw new System.ArgumentException();
                    }
                    // A zero length clears the domain. A length over 48 leaves the previous domain
                    // in place, even though the addresses above were already updated.
                    if (domainnamelength == 0)
                    {
                        InterfaceConfiguration.DomainName = string.Empty;
                    }
                    else if (domainnamelength <= MaxDomainNameLength)
                    {
                        StringBuilder domainbuilder = new StringBuilder();
                        byte[] domainNameByteArray = new byte[domainnamelength];
                        reader.Read(domainNameByteArray, 0, domainnamelength);
                        ASCIIEncoding asciiencoding = new ASCIIEncoding();
                        domainbuilder.Append(asciiencoding.GetString(domainNameByteArray));
                        InterfaceConfiguration.DomainName = domainbuilder.ToString();
                    }
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.AttributeInterfaceHostName))
                {
                    // The host name arrives as a 2-byte length followed by the ASCII bytes. As
                    // with the domain, a length of 0 empties it and a length over 64 leaves
                    // host_name unchanged.
                    if (data.Count() < NameHeaderLength)
                        throw new System.ArgumentException(); // cannot parse
                    UInt16 hostnamelength = reader.ReadUInt16();
                    if (data.Count() < NameHeaderLength + hostnamelength)
                        throw new System.ArgumentException(); // not all data is available
                    if (hostnamelength == 0)
                    {
                        // allocate a 0-length string and return it
                        this.host_name = new byte[0];
                    }
                    else if (hostnamelength <= MaxHostnameLength)
                    {
                        // allocate the string and return it
                        this.host_name = new byte[hostnamelength];
                        // Writes straight into the backing array, so HostName returns the new text
                        // at once.
                        reader.Read(host_name, 0, hostnamelength);
                    }
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.SelectACD))
                {
                    if (data.Count() < 1)
                    {
                        throw new System.ArgumentException();
                    }
                    // One byte; any nonzero value reads as true.
                    this.SelectACD = reader.ReadBoolean();
                }
                else if (cmd.Attribute() == (byte)(ePacketAttribute.ConflictDetected))
                {
                    // Reads into the existing RemoteMAC and ArpPdu arrays at offset 0, so they
                    // must already be 6 and 28 bytes long, as the default constructor makes them.
                    if (data.Count() < ConflictDetected.DataSizeOfLastConflictDetected)
                    {
                        throw new System.ArgumentException();
                    }
                    if (this.ConflictDetected == null)
                    {
                        this.ConflictDetected = new CLastConflictDetected();
                    }
                    // The layout matches the byte-array operator: the activity byte, then 6 MAC
                    // bytes, then 28 ARP bytes.
                    this.ConflictDetected.AcdActivity = (eACDMode)reader.ReadByte();
                    reader.Read(ConflictDetected.RemoteMAC, 0, RemoteMacLength);
                    reader.Read(ConflictDetected.ArpPdu, 0, ARPMessageLength);
                }
            }
        }

        /// <summary>
        /// Convert action to service
        /// </summary>
        /// <param name="action">
        /// GUID of the action
        /// </param>
        /// <returns>
        /// A list of service commands or null if failure
        /// </returns>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            // Get and Set are handled here; every other action GUID goes to the base class.
            if (action == SuperTDBConstants.GUID_Get)
            {
                return this.GetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_Set)
            {
                return this.SetToServiceConversion();
            }

            return base.ActionToServiceConversion(action);
        }

        /// <summary>
        /// CCW converts GET action into service.
        /// </summary>
        /// <returns>
        /// A list of service commands
        /// </returns>
        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            // Builds one Get-attribute command per attribute, all at this object's instance and
            // all with FromPacket as the handler, so each response is parsed by the branch for its
            // attribute.
            List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();

            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeInterfaceStatus), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeConfigCapability), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeInterfaceControl), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributePhysicalLinkObject), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeInterfaceConfig), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeInterfaceHostName), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.SelectACD), FromPacket));
            cmdList.Add(GetAttributeSingle(Instance, (byte)(ePacketAttribute.ConflictDetected), FromPacket));
            return cmdList;
        }

        /// <summary>
        /// CCW converts SET action into service.
        /// </summary>
        /// <returns>
        /// A list of service commands
        /// </returns>
        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            // All payloads are built first, then only some are added: the control word always, the
            // address block only for stored startup, the ACD selection always, and the conflict
            // record only when DownloadACDInfo is set.
            List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();
            byte[] tcpipconfigctrl = (byte[])ConfControl;
            byte[] tcpipconfig = (byte[])InterfaceConfiguration;
            byte[] host_name = AddHeader(this.host_name);
            byte[] selectACD = { (byte)(this.SelectACD ? 1 : 0) };
            byte[] conflictdetected = (byte[])ConflictDetected;
            cmdList.Add(SetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeInterfaceControl), tcpipconfigctrl));
            // Only stored startup writes the address block; under BOOTP or DHCP startup it is left
            // out of the list.
            if ((ConfControl.StartupConfig == eStartupConfig.StoreStartup))
            {
                cmdList.Add(SetAttributeSingle(Instance, (byte)(ePacketAttribute.AttributeInterfaceConfig), tcpipconfig));
            }
            cmdList.Add(SetAttributeSingle(Instance, (byte)(ePacketAttribute.SelectACD), selectACD));
            if (this.DownloadACDInfo)
            {
                cmdList.Add(SetAttributeSingle(Instance, (byte)(ePacketAttribute.ConflictDetected), conflictdetected));
            }
            return cmdList;
        }
        /// <summary>
        /// Prefixes the data with its 16-bit length and pads an odd length to even, the same layout
        /// the interface configuration operator uses for the domain name. Example: the 3 bytes of
        /// "abc" become 2 + 3 + 1 = 6 bytes, with length word 3 and a final 0 byte. Empty data
        /// gives just the 2-byte header holding 0.
        /// </summary>
        private byte[] AddHeader(byte[] data)
        {
            byte[] name_header = new byte[NameHeaderLength];

            BitConverter.GetBytes((UInt16)data.Length).CopyTo(name_header, 0);

            int name_size;
            if (data.Length % 2 == 1) // lenght isn't even
            {
                name_size = NameHeaderLength + data.Length + 1; // 1 byte must be added to make it even 
            }
            else // lenght is even; nothing to do
            {
                name_size = NameHeaderLength + data.Length;
            }

            byte[] final = new byte[name_size];
            if ((name_header != null) && (final != null))
            {
                name_header.CopyTo(final, 0); // add name's header

                // add name
                data.CopyTo(final, NameHeaderLength);

                if (data.Length % 2 == 1) // lenght isn't even
                {
                    // add 1 extra byte
                    final[name_size - 1] = 0;
                }
            }
            return final;
        }

        #endregion Interface Method Implementation

        #region Method_Overrides

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current Object.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Please see MSDN  documentation.
        /// </summary>
        /// <param name="obj"> object derived from ICCWCIPObject </param>
        /// <returns> true if objects are equal; false otherwise </returns>
        public override bool Equals(object obj)
        {
            // The same reference is equal at once. Otherwise base.Equals must hold before the
            // TCP/IP parts are compared.
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            bool result = false;
            if (base.Equals(obj))
            {
                TCPIPObject otherTcpIpObject = obj as TCPIPObject;
                if (otherTcpIpObject != null)
                {
                    // Compares every attribute that the services read or send, but not
                    // InactivityTimeout, InactivityTimeoutEnabled or DownloadACDInfo. Host names
                    // are compared as decoded strings. Each nested object must be non-null on this
                    // side, since its Equals is called on it.
                    result = this.Status.Equals(otherTcpIpObject.Status)
                        && this.ConfigCapability.Equals(otherTcpIpObject.ConfigCapability)
                        && this.ConfControl.Equals(otherTcpIpObject.ConfControl)
                        && this.PhysicalLink.Equals(otherTcpIpObject.PhysicalLink)
                        && this.InterfaceConfiguration.Equals(otherTcpIpObject.InterfaceConfiguration)
                        && this.HostName == otherTcpIpObject.HostName
                        && this.SelectACD == otherTcpIpObject.SelectACD
                        && this.ConflictDetected.Equals(otherTcpIpObject.ConflictDetected);
                }
            }

            return result;
        }
        #endregion Method_Overrides

        #region ServiceMethodsImplementation


        /// <summary>
        /// Turns on the settable and ACD capability bits, switches startup to DHCP and empties the
        /// host name. Addresses, the ACD selection and the conflict data are left as they are.
        /// </summary>
        public void Restoreconfiguration()
        {
            this.ConfigCapability.ConfigurationSettable = true;
            this.ConfigCapability.AcdCapable = true;
            this.ConfControl.StartupConfig = eStartupConfig.DHCPStartup;
            this.HostName = string.Empty;
        }
        /// <summary>
        /// Zeroes only the ARP message; the activity and the remote MAC keep their values.
        /// </summary>
        public void ARPmessageClear()
        {
            Array.Clear(this.ConflictDetected.ArpPdu, 0, this.ConflictDetected.ArpPdu.Length);
        }

        /// <summary>
        /// Only stored startup is checked; with BOOTP, DHCP or any other mode the method returns
        /// true. The address is turned into dotted text, which must split into four fields.
        /// </summary>
        public bool VerifyIP()
        {
            if (this.ConfControl.StartupConfig == eStartupConfig.StoreStartup)
            {
                string iPAddress = Utility.ConvertUINTToIPString(InterfaceConfiguration.IPAddress);
                string[] iPFields = iPAddress.Split('.');
                if (iPFields != null && iPFields.Length == ipFieldNumber)
                {
                    if ((iPFields[0] == ClassAIPFirstFieldInvalid) || (Utility.UInt16Parse(iPFields[0]) >= MulticastIPFirstField)
                        || (iPFields[3] == IPLastFieldInvalidZero) || (iPFields[3] == IPLastFieldInvalidMax) || iPAddress == BroadcastIP || iPAddress == ZeroIP
                        || (iPFields[0] == LinkLocalIPFirstFieldInvalid && iPFields[1] == LinkLocalIPSecondFieldInvalid)
                        || (iPFields[0] == IPFirstFieldInvalidZero))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        public bool VerifySubnet()
        {
            if (this.ConfControl.StartupConfig == eStartupConfig.StoreStartup)
            {
                string networkMask = Utility.ConvertUINTToIPString(this.InterfaceConfiguration.NetworkMask);

                if (networkMask == BroadcastIP)
                {
                    return false;
                }
            }
            return true;
        }
        public bool VerifyGateway()
        {
            if (this.ConfControl.StartupConfig == eStartupConfig.StoreStartup)
            {
                string gatewayAddress = Utility.ConvertUINTToIPString(this.InterfaceConfiguration.GatewayAddress);

                // If gateway is set to 0 do not perform gateway validation.
                if (gatewayAddress.Equals(ZeroIP))
                {
                    return true;
                }


                string[] gatewayFields = gatewayAddress.Split('.');
                uint networkMask = this.InterfaceConfiguration.NetworkMask;

                // A zero mask is replaced by the class-based mask from AutoGenerateSubMaskValue,
                // so the same-network test below still has a mask to apply.
                if (networkMask == 0)
                {
                    networkMask = AutoGenerateSubMaskValue();
                }

                if (gatewayFields != null && gatewayFields.Length == ipFieldNumber)
                {
                    bool invalidValue = ((this.InterfaceConfiguration.IPAddress & networkMask) != (this.InterfaceConfiguration.GatewayAddress & networkMask));
                    // Same field rules as VerifyIP, except the last field may be 0 or 255 as long
                    // as the whole address is not 255.255.255.255.
                    if ((gatewayFields[0] == ClassAIPFirstFieldInvalid) || (Utility.UInt16Parse(gatewayFields[0]) >= MulticastIPFirstField)
                        || (gatewayAddress == BroadcastIP)
                        || (gatewayFields[0] == LinkLocalIPFirstFieldInvalid && gatewayFields[1] == LinkLocalIPSecondFieldInvalid)
                        || invalidValue || (gatewayFields[0] == IPFirstFieldInvalidZero))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public uint AutoGenerateSubMaskValue()
        {
            int firstField;
            uint iPAddressValue = InterfaceConfiguration.IPAddress;

            string iPAddress = Utility.ConvertUINTToIPString(iPAddressValue);


            string[] iPFields = iPAddress.Split('.');
            if (iPFields != null && iPFields.Length == ipFieldNumber)
            {
                firstField = Utility.Int32Parse(iPFields[0]);
                // Byte.MinValue is 0. Because this branch has already taken 0–127, each later
                // branch needs to test only an upper bound.
                if ((firstField >= Byte.MinValue) && (firstField <= classAIPMaxValue))
                {
                    return Utility.ConvertIPStringToUINT(classASubnetMask);
                }
                else if (firstField <= classBIPMaxValue)
                {
                    return Utility.ConvertIPStringToUINT(classBSubnetMask);
                }
                else if (firstField <= classCIPMaxValue)
                {
                    return Utility.ConvertIPStringToUINT(classCSubnetMask);
                }
                return Utility.ConvertIPStringToUINT(classDSubnetMask);
            }
            return 0;
        }

        #endregion ServiceMethodsImplementation

        #region STATIC_METHODS

        /// <summary>
        /// Each startup mode is available only when its capability bit is set: stored needs
        /// ConfigurationSettable, BOOTP needs BOOTPClient and DHCP needs DHCPClient. Any other
        /// value returns false. Example: the default 0x94 capability makes stored and DHCP
        /// available but not BOOTP.
        /// </summary>
        public static bool IsStartupAvailable(eStartupConfig startup, CConfigCapability capability)
        {
            bool available = false;
            switch (startup)
            {
                case eStartupConfig.StoreStartup:
                    if (capability.ConfigurationSettable)
                    {
                        available = true;
                    }
                    break;
                case eStartupConfig.BootpStartup:
                    if (capability.BOOTPClient)
                    {
                        available = true;
                    }
                    break;
                case eStartupConfig.DHCPStartup:
                    if (capability.DHCPClient)
                    {
                        available = true;
                    }
                    break;
            }
            return available;
        }


        /// <summary>
        /// Returns the resource caption for each of the three startup modes; any other value gets
        /// an empty string.
        /// </summary>
        public static String GetStartupMessage(eStartupConfig startup)
        {
            string message = "";
            switch (startup)
            {
                case eStartupConfig.StoreStartup:
                    message = DataAndMetadataRes.TCPIPObjectStaticStartupCaption;
                    break;
                case eStartupConfig.BootpStartup:
                    message = DataAndMetadataRes.TCPIPObjectBOOTPStartupCaption;
                    break;
                case eStartupConfig.DHCPStartup:
                    message = DataAndMetadataRes.TCPIPObjectDHCPStartupCaption;
                    break;
            }
            return message;
        }

        /// <summary>
        /// Compares an online object with an offline one and returns whether any compared setting
        /// differs. goOffline is set when the startup mode differs or, under stored startup, an
        /// address differs. changeMsg collects the numbered change entries.
        /// </summary>
        public static bool GetInternetProtocolChange(TCPIPObject onlineTCPIPObj, TCPIPObject offlineTCPIPObj, out bool goOffline, out string changeMsg)
        {
            bool hasChange = false;
            goOffline = false;
            changeMsg = string.Empty;
            // Numbers the message entries from 1; each detected change takes the next number.
            int logCount = 1;
            StringBuilder sb = new StringBuilder();

            // Any startup change counts as a change and sets goOffline. A message is added only
            // for stored-to-DHCP or DHCP-to-stored, yet a change involving BOOTP still uses up a
            // number.
            if (onlineTCPIPObj.ConfControl.StartupConfig != offlineTCPIPObj.ConfControl.StartupConfig)
            {
                if (onlineTCPIPObj.ConfControl.StartupConfig == eStartupConfig.StoreStartup && offlineTCPIPObj.ConfControl.StartupConfig == eStartupConfig.DHCPStartup)
                {
                    sb.Append(string.Format(DataAndMetadataRes.DeviceInfoStarupStaticToDHCPFormat, logCount));
                }
                else if (onlineTCPIPObj.ConfControl.StartupConfig == eStartupConfig.DHCPStartup && offlineTCPIPObj.ConfControl.StartupConfig == eStartupConfig.StoreStartup)
                {
                    sb.Append(string.Format(DataAndMetadataRes.DeviceInfoStarupDHCPToStaticFormat, logCount));
                }
                logCount++;
                goOffline = true;
                hasChange = true;
            }

            // Addresses are compared only when the offline object uses stored startup. Example:
            // online DHCP and offline stored with a new IP gives entry 1 for the mode change and
            // entry 2 for the IP.
            if (offlineTCPIPObj.ConfControl.StartupConfig == eStartupConfig.StoreStartup)
            {
                if (onlineTCPIPObj.InterfaceConfiguration.IPAddress != offlineTCPIPObj.InterfaceConfiguration.IPAddress)
                {
                    sb.Append(string.Format(DataAndMetadataRes.DeviceInfoIPAddressChangeFormat, logCount));
                    logCount++;
                    goOffline = true;
                    hasChange = true;
                }

                if (onlineTCPIPObj.InterfaceConfiguration.NetworkMask != offlineTCPIPObj.InterfaceConfiguration.NetworkMask)
                {
                    sb.Append(string.Format(DataAndMetadataRes.DeviceInfoSubnetMaskChangeFormat, logCount));
                    logCount++;
                    goOffline = true;
                    hasChange = true;
                }

                if (onlineTCPIPObj.InterfaceConfiguration.GatewayAddress != offlineTCPIPObj.InterfaceConfiguration.GatewayAddress)
                {
                    sb.Append(string.Format(DataAndMetadataRes.DeviceInfoGatewayAddressChangeFormat, logCount));
                    logCount++;
                    goOffline = true;
                    hasChange = true;  
                }
            }

            // A change in the ACD selection counts as a change, but it adds no message and does
            // not set goOffline.
            if (onlineTCPIPObj.SelectACD != offlineTCPIPObj.SelectACD)
            {
                hasChange = true;
            }

            // When the online device reports RequiresReset, goOffline is cleared whatever was
            // found above; hasChange and the message stay.
            if (onlineTCPIPObj.ConfigCapability.RequiresReset == true)
            {
                goOffline = false;
            }
            
            // The message is empty when only SelectACD changed or when a startup change had no
            // caption.
            changeMsg = sb.ToString();
            return hasChange;
        }

        #endregion STATIC_METHODS

        #endregion Implementation

    }
}
