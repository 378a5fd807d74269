/*
 * Holds a communication module's network addressing: a one-byte node address for DeviceNet and
 * ControlNet, or IP, subnet, gateway, BootP and DHCP settings for EtherNet/IP. InitializeDsi reads
 * catalog XML, looks up the listed parameter numbers in the owner's parameter collection and
 * builds sync objects that bind those parameters to the Update* callbacks. Callbacks store a field
 * and raise its event, while the public setters also write back through the sync. Sync fields stay
 * null until InitializeDsi builds them, so it must run before setters or ForceUpdate. Save, load
 * and comparison all read the same fields.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

#endregion

namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    ///   DsiRouter
    /// </summary>
    public class DsiRouter : DsiModuleData, IDsiRouter, IComparableModuleData
    {
        /// <summary>
        /// Identifier handed to the base constructor, so every instance, including those made by
        /// CloneWithoutData, carries the same module-data id.
        /// </summary>
        internal const string IDsiRouterGuid = "BE96FD39-B32B-4543-B526-53DB1174F974";
        /// <summary>
        /// Parameter numbers gathered during InitializeDsi for the configured node address and for
        /// the configured and actual IP octets. Gateway and subnet octets are not added. Duplicates
        /// are kept, so a catalog listing the same parameter twice yields it twice.
        /// </summary>
        private readonly List<ushort> m_addrPars = new List<ushort>();

        /// <summary>
        ///   Constructor
        /// </summary>
        public DsiRouter()
            : base(new Guid(IDsiRouterGuid))
        {
            DHCPSupported = false;
            // The read-only view wraps m_addrPars itself, so numbers appended later by
            // InitializeDsi show through AddressParameters without reassigning it.
            AddressParameters = new ReadOnlyCollection<ushort>(m_addrPars);
        }

        /// <summary>
        /// Builds the sync objects from the catalog node's children and then starts the ones the
        /// network type needs. It never reads from the store, always reports NotInitialized and
        /// always returns success, even when nodes or parameters are missing. A child whose text
        /// fails to parse leaves the parameter number at 0, and 0 is then looked up like any other
        /// number.
        /// </summary>
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode,
                                                    ProgressTask progressTask, InitializeFrom canInitializeFrom,
                                                    out InitializeFrom didInitializeFrom)
        {
            // Nothing to do from database
            didInitializeFrom = InitializeFrom.NotInitialized;

            // Report progress
            progressTask.UpdateCompletion(0, Resources.SettingUpRouterInfo);

            // Initialize XML from catalog
            ushort param;


            // Loop for just output configuration
            IDsiParameters parameters;
            // The return value is ignored, so parameters may be null; each lookup below checks it
            // before use and simply builds nothing when it is missing.
            Owner.Data_TryGetValue(out parameters);

            // Children are handled in document order. A second node with the same name replaces
            // the sync built by the first, while its parameter numbers are appended to m_addrPars
            // again.
            foreach (XmlNode node in loadNode.ChildNodes)
            {
                // Names not listed below are skipped without error.
                switch (node.Name)
                {
                        // Get network address
                    case "NetConfigParameter":
                        // Parse param value
                        ushort.TryParse(node.InnerText, out param);

                        // See if config data has changed from device (which may not have been connected)
                        IDsiParameterItem item;
                        // Only a parameter that exists in the collection is recorded and bound.
                        // Its scaled minimum and maximum become the address limits, so with no
                        // match MinimumAddress and MaximumAddress keep their default of 0.
                        if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(param, out item))
                        {
                            m_addrPars.Add(param);
                            // Set object
                            m_configByteAddressSync =
                                new SingleByteParameterSync((DsiParameterItem) item, UpdateSingleByteAddress, this);
                            // Change limits if possible
                            MinimumAddress =
                                (byte)((DsiParameterItem)item).MinimumScaledData.Value_Integer;
                            MaximumAddress =
                                (byte)((DsiParameterItem)item).MaximumScaledData.Value_Integer;
                        }
                        break;

                        // Get network address actual
                    case "NetActualParameter":
                        // Parse param value
                        ushort.TryParse(node.InnerText, out param);

                        // See if config data has changed from device (which may not have been connected)
                        if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(param, out item))
                        {
                            // Set object
                            m_actualByteAddressSync =
                                new SingleByteParameterSync((DsiParameterItem) item, UpdateActualByteAddress, this);
                        }
                        break;

                        // Get IP address
                    case "IPAddress":
                        // An address needs four child nodes, one per octet; with fewer the sync is
                        // not built and the field keeps its earlier value, null if none.
                        if (node.ChildNodes.Count < 4)
                        {
                            break;
                        }
                        List<ushort> pars;
                        // ParseIPAddress always returns a sync and lists all four parameter
                        // numbers, whether or not they were found, so m_addrPars gets four entries
                        // here each time.
                        m_ipAddressSync = ParseIPAddress(node.ChildNodes, UpdateIPAddress, out pars);
                        m_addrPars.AddRange(pars);
                        break;

                        // Get Actual IP address
                    case "ActualIPAddress":
                        if (node.ChildNodes.Count < 4)
                        {
                            break;
                        }
                        m_actualIPAddressSync = ParseIPAddress(node.ChildNodes, UpdateActualIPAddress, out pars);
                        m_addrPars.AddRange(pars);
                        break;

                        // Get gateway address
                    case "Gateway":
                        if (node.ChildNodes.Count < 4)
                        {
                            break;
                        }
                        // Unlike the configured and actual IP, the gateway's parameter numbers go
                        // to pars but are not added to m_addrPars.
                        m_gatewayAddressSync = ParseIPAddress(node.ChildNodes, UpdateGatewayAddress, out pars);
                        break;

                        // Get subnet
                    case "Subnet":
                        if (node.ChildNodes.Count < 4)
                        {
                            break;
                        }
                        m_subnetAddressSync = ParseIPAddress(node.ChildNodes, UpdateSubnetAddress, out pars);
                        break;

                        // Get network type
                    case "NetworkType":
                        int enumValue;
                        // A non-numeric EnumValue leaves enumValue at 0, which is then cast
                        // through byte to NetworkType.
                        int.TryParse(node.Attributes["EnumValue"].Value, out enumValue);
                        Network = (NetworkType) (byte) enumValue;
                        break;

                        // Get BootP
                    case "BootP":
                        // Parse param value
                        ushort.TryParse(node.InnerText, out param);
                        // Raw parameter values that mean on and off, defaulting to 1 and 0 unless
                        // the node's Enabled or Disabled attributes give others; CompareToDefaults
                        // later checks the parameter default against these through the sync.
                        int enabled = 1;
                        int disabled = 0;
                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            switch (attribute.Name)
                            {
                                case "Enabled":
                                    int.TryParse(attribute.Value, out enabled);
                                    break;

                                case "Disabled":
                                    int.TryParse(attribute.Value, out disabled);
                                    break;
                            }
                        }
                        // See if config data has changed from device (which may not have been connected)
                        if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(param, out item))
                        {
                            // Set object
                            m_bootPSync =
                                new BootPParameterSync((DsiParameterItem) item, enabled, disabled, UpdateBootP, this);
                        }
                        break;

                        // Get DHCP
                    case "DHCP":
                        // Parse param value
                        ushort.TryParse(node.InnerText, out param);
                        // Raw parameter values for the three IP sources; attributes named
                        // Parameters, BootP or DHCP override the defaults, and unknown attribute
                        // names are ignored.
                        int paramsSetting = (int) DHCPSelection.Parameters;
                        int bootpSetting = 1;
                        int dhcpSetting = 2;

                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            switch (attribute.Name)
                            {
                                case "Parameters":
                                    int.TryParse(attribute.Value, out paramsSetting);
                                    break;

                                case "BootP":
                                    int.TryParse(attribute.Value, out bootpSetting);
                                    break;

                                case "DHCP":
                                    int.TryParse(attribute.Value, out dhcpSetting);
                                    break;
                            }
                        }

                        // See if config data has changed from device (which may not have been connected)
                        if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(param, out item))
                        {
                            // Set object
                            m_dhcpSync =
                                new DhcpParameterSync((DsiParameterItem) item, paramsSetting, bootpSetting, dhcpSetting,
                                                      UpdateDHCP, this);
                        }
                        // Set whenever a DHCP node is present, even when its parameter was not
                        // found and m_dhcpSync stays null; the DHCP setter then only stores the
                        // value and raises its event.
                        DHCPSupported = true;
                        break;
                }
            }

            // Need to start updating specific device objects (since when these components
            // changed it could have been a multiple paramter...
            if (Network == NetworkType.ControlNet || Network == NetworkType.DeviceNet)
            {
                // Node-address updates start only after the whole catalog node has been read, so
                // the sync objects for DeviceNet and ControlNet must have been built by
                // "NetConfigParameter" and "NetActualParameter" by this point. If either is
                // missing from the catalog or from the drive's parameters, it is not started.
                if (RefEqualityExtensions.IsNotNull(m_configByteAddressSync))
                {
                    // Starting the config sync here, after the loop, means every node has already
                    // been read, so the address limits set above are in place.
                    m_configByteAddressSync.StartUpdates();
                }
                if (RefEqualityExtensions.IsNotNull(m_actualByteAddressSync))
                {
                    m_actualByteAddressSync.StartUpdates();
                }

                // Set the rest of the object fields to defaults so that we can be compared later.
                m_ipAddress = new IPv4Address(0, 0, 0, 0);
                // Giving every address field a value lets SaveConfigData and the compare methods
                // read all four addresses on a DeviceNet or ControlNet module.
                m_actualIPAddress = new IPv4Address(0, 0, 0, 0);
                m_gatewayAddress = new IPv4Address(0, 0, 0, 0);
                m_subnetAddress = new IPv4Address(0, 0, 0, 0);
            }
            else if (Network == NetworkType.EthernetIP && RefEqualityExtensions.IsNotNull(parameters))
            {
                // On EtherNet/IP the configured IP, subnet and gateway syncs are started without a
                // check, so the catalog must supply all three with at least four children each.
                // Without a parameter collection their octets are null and none is started.
                // Actual IP, BootP and DHCP are optional and are started only if they were built.
                m_ipAddressSync.StartUpdates();
                m_subnetAddressSync.StartUpdates();
                m_gatewayAddressSync.StartUpdates();
                if (RefEqualityExtensions.IsNotNull(m_actualIPAddressSync))
                {
                    m_actualIPAddressSync.StartUpdates();
                }

                if (RefEqualityExtensions.IsNotNull(m_bootPSync))
                {
                    m_bootPSync.StartUpdates();
                }

                if (RefEqualityExtensions.IsNotNull(m_dhcpSync))
                {
                    m_dhcpSync.StartUpdates();
                }
            }

            // Success is returned whatever was found; callers that need a given sync must check
            // the field or the IsValid methods.
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// All sync objects are left to the base class; nothing here releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            /* No additional disposible fields */
            base.Dispose(disposing);
        }

        #region Public Properties

        /// <summary>
        /// Read-only view of m_addrPars, filled by InitializeDsi.
        /// </summary>
        public ReadOnlyCollection<ushort> AddressParameters { get; private set; }
        /// <summary>
        ///   Network address configuration parameter
        /// </summary>
        public IDsiParameterItem NetAddressConfigParameter { get; private set; }

        /// <summary>
        ///   One of Ethernet, DeviceNet, or ControlNet
        /// </summary>
        public NetworkType Network { get; private set; }

        /// <summary>
        ///   Single byte address
        /// </summary>
        public byte SingleByteAddress
        {
            // Reads the cached field, which Update* callbacks and LoadConfigData keep current.
            get { return m_singleByteAddress; }
            set
            {
                m_singleByteAddress = value;

                if (RefEqualityExtensions.IsNotNull(OnSingleByteChanged))
                {
                    OnSingleByteChanged(this, new PropertyChangedEventArgs("SingleByteAddress"));
                }

                // The value is written back to the parameter through the config sync, which must
                // have been built by InitializeDsi; UpdateSingleByteAddress stores and notifies
                // but does not write back.
                m_configByteAddressSync.SynchronizeParametersWithObject(m_singleByteAddress);
            }
        }

        /// <summary>
        /// No setter; the value changes only through UpdateActualByteAddress or LoadConfigData.
        /// </summary>
        public byte ActualByteAddress
        {
            get { return m_actualByteAddress; }
        }

        /// <summary>
        ///   Minimum possible node address
        /// </summary>
        /// 
        /// <value> The minimum address. </value>
        public byte MinimumAddress { get; private set; }

        /// <summary>
        ///   Maximum possible node address
        /// </summary>
        /// 
        /// <value> The maximum address. </value>
        public byte MaximumAddress { get; private set; }

        /// <summary>
        ///   IP4 address
        /// </summary>
        public IPv4Address IPAddress
        {
            get { return m_ipAddress; }
            set
            {
                m_ipAddress = value;

                if (RefEqualityExtensions.IsNotNull(OnIPChanged))
                {
                    OnIPChanged(this, new PropertyChangedEventArgs("IPAddress"));
                }
                // Requires m_ipAddressSync, which exists only after an IPAddress node with at
                // least four children was read.
                m_ipAddressSync.SynchronizeParametersWithObject(m_ipAddress);
            }
        }

        public IPv4Address ActualIPAddress
        {
            get { return m_actualIPAddress; }
            set
            {
                m_actualIPAddress = value;

                if (RefEqualityExtensions.IsNotNull(OnActualIPChanged))
                {
                    OnActualIPChanged(this, new PropertyChangedEventArgs("ActualIPAddress"));
                }
                m_actualIPAddressSync.SynchronizeParametersWithObject(m_actualIPAddress);
            }
        }

        /// <summary>
        /// Reports false when no IP sync was built, so callers can test this before reading
        /// IPAddressError.
        /// </summary>
        public bool IsIPAddressValid()
        {
            if (m_ipAddressSync == null)
            {
                return false;
            }
            return (m_ipAddressSync.IsValid());
        }

        public String IPAddressError
        {
            get
            {
                // The error text is taken from the sync object. When no sync was built there is
                // no error text.
                if (!IsIPAddressValid())
                {
                    return RefEqualityExtensions.IsNotNull(m_ipAddressSync) ? m_ipAddressSync.AddressError : String.Empty;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Same rule as IsIPAddressValid but for the actual address: false when no sync exists.
        /// </summary>
        public bool IsActualIPAddressValid()
        {
            if (m_actualIPAddressSync == null)
            {
                return false;
            }
            return (m_actualIPAddressSync.IsValid());
        }

        public String ActualIPAddressError
        {
            get
            {
                if (!IsActualIPAddressValid())
                {
                    // The sync is checked here as well, so a module without an actual-IP node gets
                    // an empty error string.
                    return RefEqualityExtensions.IsNotNull(m_actualIPAddressSync) ? m_actualIPAddressSync.AddressError : String.Empty;
                }
                return String.Empty;
            }
        }

        /// <summary>
        ///   Subnet address
        /// </summary>
        public IPv4Address SubnetAddress
        {
            get { return m_subnetAddress; }
            set
            {
                m_subnetAddress = value;

                if (RefEqualityExtensions.IsNotNull(OnSubnetChanged))
                {
                    OnSubnetChanged(this, new PropertyChangedEventArgs("SubnetAddress"));
                }
                m_subnetAddressSync.SynchronizeParametersWithObject(m_subnetAddress);
            }
        }

        /// <summary>
        /// Unlike the IP checks there is no null test, so a Subnet node with at least four children
        /// must have been read.
        /// </summary>
        public bool IsSubnetValid()
        {
            return (m_subnetAddressSync.IsValid());
        }

        /// <summary>
        /// Empty when the subnet is valid; otherwise the sync's own error text is returned.
        /// </summary>
        public String SubnetError
        {
            get
            {
                if (!IsSubnetValid())
                {
                    return m_subnetAddressSync.AddressError;
                }
                return String.Empty;
            }
        }

        /// <summary>
        ///   Gateway address
        /// </summary>
        public IPv4Address GatewayAddress
        {
            get { return m_gatewayAddress; }
            set
            {
                m_gatewayAddress = value;

                if (RefEqualityExtensions.IsNotNull(OnGatewayChanged))
                {
                    OnGatewayChanged(this, new PropertyChangedEventArgs("GatewayAddress"));
                }
                m_gatewayAddressSync.SynchronizeParametersWithObject(m_gatewayAddress);
            }
        }

        /// <summary>
        /// Needs m_gatewayAddressSync, built only from a Gateway node with at least four children.
        /// </summary>
        public bool IsGatewayValid()
        {
            return (m_gatewayAddressSync.IsValid());
        }

        public String GatewayError
        {
            get
            {
                if (!IsGatewayValid())
                {
                    return m_gatewayAddressSync.AddressError;
                }
                return String.Empty;
            }
        }

        /// <summary>
        ///   Get/set whether this is bootp enabled
        /// </summary>
        public bool BootP
        {
            get { return m_bootP; }
            set
            {
                m_bootP = value;

                if (RefEqualityExtensions.IsNotNull(OnBootPChanged))
                {
                    OnBootPChanged(this, new PropertyChangedEventArgs("BootP"));
                }

                // BootP is optional in the catalog, so the write-back is skipped when no BootP
                // parameter was bound, leaving only the stored value and the event.
                if (RefEqualityExtensions.IsNotNull(m_bootPSync))
                {
                    m_bootPSync.SynchronizeParametersWithObject(m_bootP);
                }
            }
        }

        /// <summary>
        /// True only once InitializeDsi has read a DHCP node; CompareToDefaults and Compare use it
        /// to pick DHCP over BootP as the IP source.
        /// </summary>
        public bool DHCPSupported { get; private set; }

        public DHCPSelection DHCP
        {
            get { return m_dhcp; }
            set
            {
                m_dhcp = value;

                if (RefEqualityExtensions.IsNotNull(OnDHCPChanged))
                {
                    OnDHCPChanged(this, new PropertyChangedEventArgs("DHCP"));
                }

                // As with BootP, a missing DHCP parameter leaves only the stored value and the
                // event.
                if (RefEqualityExtensions.IsNotNull(m_dhcpSync))
                {
                    m_dhcpSync.SynchronizeParametersWithObject(m_dhcp);
                }
            }
        }
        #endregion

        /// <summary>
        ///   Force a value update from the drive
        /// </summary>
        public void ForceUpdate()
        {
            // Asks each bound sync to re-read its parameters for the current network type. The
            // EtherNet/IP path calls the IP, subnet and gateway syncs without a null check, as the
            // ControlNet/DeviceNet path does for both byte syncs; any other network type does
            // nothing.
            if (Network == NetworkType.EthernetIP)
            {
                m_ipAddressSync.ForceUpdate();
                m_subnetAddressSync.ForceUpdate();
                m_gatewayAddressSync.ForceUpdate();
                if (RefEqualityExtensions.IsNotNull(m_bootPSync))
                {
                    m_bootPSync.ForceUpdate();
                }
                if (RefEqualityExtensions.IsNotNull(m_dhcpSync))
                {
                    m_dhcpSync.ForceUpdate();
                }
            }
            else if (Network == NetworkType.ControlNet || Network == NetworkType.DeviceNet)
            {
                m_configByteAddressSync.ForceUpdate();
                m_actualByteAddressSync.ForceUpdate();
            }
        }

        /// <summary>
        /// Callback given to the config-address sync. It stores the value and raises the event but,
        /// unlike the SingleByteAddress setter, does not write back to the parameter, and it always
        /// returns success.
        /// </summary>
        public ResultInfo UpdateSingleByteAddress(byte nodeAddress)
        {
            m_singleByteAddress = nodeAddress;

            if (RefEqualityExtensions.IsNotNull(OnSingleByteChanged))
            {
                OnSingleByteChanged(this, new PropertyChangedEventArgs("SingleByteAddress"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the actual-address sync; the only path besides LoadConfigData that changes
        /// ActualByteAddress.
        /// </summary>
        public ResultInfo UpdateActualByteAddress(byte nodeAddess)
        {
            m_actualByteAddress = nodeAddess;
            if (RefEqualityExtensions.IsNotNull(OnActualByteChanged))
            {
                OnActualByteChanged(this, new PropertyChangedEventArgs("ActualByteAddress"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the configured-IP sync; same store-and-notify pattern with no write back.
        /// </summary>
        public ResultInfo UpdateIPAddress(IPv4Address ipAddress)
        {
            m_ipAddress = ipAddress;

            if (RefEqualityExtensions.IsNotNull(OnIPChanged))
            {
                OnIPChanged(this, new PropertyChangedEventArgs("IPAddress"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the actual-IP sync.
        /// </summary>
        public ResultInfo UpdateActualIPAddress(IPv4Address ipAddress)
        {
            m_actualIPAddress = ipAddress;

            if (RefEqualityExtensions.IsNotNull(OnActualIPChanged))
            {
                OnActualIPChanged(this, new PropertyChangedEventArgs("ActualIPAddress"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the subnet sync.
        /// </summary>
        public ResultInfo UpdateSubnetAddress(IPv4Address ipAddress)
        {
            m_subnetAddress = ipAddress;

            if (RefEqualityExtensions.IsNotNull(OnSubnetChanged))
            {
                OnSubnetChanged(this, new PropertyChangedEventArgs("SubnetAddress"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the gateway sync.
        /// </summary>
        public ResultInfo UpdateGatewayAddress(IPv4Address ipAddress)
        {
            m_gatewayAddress = ipAddress;

            if (RefEqualityExtensions.IsNotNull(OnGatewayChanged))
            {
                OnGatewayChanged(this, new PropertyChangedEventArgs("GatewayAddress"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the BootP sync, which receives the raw parameter value already turned into
        /// a bool.
        /// </summary>
        public ResultInfo UpdateBootP(bool bootP)
        {
            m_bootP = bootP;

            if (RefEqualityExtensions.IsNotNull(OnBootPChanged))
            {
                OnBootPChanged(this, new PropertyChangedEventArgs("BootP"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Callback for the DHCP sync, which receives a DHCPSelection.
        /// </summary>
        public ResultInfo UpdateDHCP(DHCPSelection dhcp)
        {
            m_dhcp = dhcp;

            if (RefEqualityExtensions.IsNotNull(OnDHCPChanged))
            {
                OnDHCPChanged(this, new PropertyChangedEventArgs("DHCP"));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Reads the first four child nodes' text as the parameter numbers of octets 0 to 3, in
        /// order. For children "100", "101", "102", "103" the out list is [100, 101, 102, 103]
        /// whether or not those parameters exist. Text that fails to parse gives 0. Children past
        /// the fourth are ignored, and the caller must ensure there are at least four.
        /// </summary>
        private IPAddressParameterSync ParseIPAddress(XmlNodeList childNodes,
                                                      Func<IPv4Address, ResultInfo> callback,
                                                      out List<ushort> pars)
        {
            IDsiParameters parameters;
            // As in InitializeDsi, a missing parameter collection is tolerated; every octet is
            // then passed on as null.
            Owner.Data_TryGetValue(out parameters);

            ushort b0Param;
            ushort.TryParse(childNodes[0].InnerText, out b0Param);
            ushort b1Param;
            ushort.TryParse(childNodes[1].InnerText, out b1Param);
            ushort b2Param;
            ushort.TryParse(childNodes[2].InnerText, out b2Param);
            ushort b3Param;
            ushort.TryParse(childNodes[3].InnerText, out b3Param);
            pars = new List<ushort>();
            pars.Add(b0Param);
            pars.Add(b1Param);
            pars.Add(b2Param);
            pars.Add(b3Param);

            IDsiParameterItem tParam;

            // The as cast gives null for an item of another type, so an unmatched or wrong-typed
            // octet reaches the sync as null instead of throwing.
            DsiParameterItem b0Item = null;
            if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(b0Param, out tParam))
            {
                b0Item = tParam as DsiParameterItem;
            }

            DsiParameterItem b1Item = null;
            if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(b1Param, out tParam))
            {
                b1Item = tParam as DsiParameterItem;
            }

            DsiParameterItem b2Item = null;
            if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(b2Param, out tParam))
            {
                b2Item = tParam as DsiParameterItem;
            }

            DsiParameterItem b3Item = null;
            if (RefEqualityExtensions.IsNotNull(parameters) && parameters.Parameters.TryGetValue(b3Param, out tParam))
            {
                b3Item = tParam as DsiParameterItem;
            }
            // A sync is always returned, even when all four octets are null, and the callback
            // receives values in the order octet 0 to 3.
            return new IPAddressParameterSync(b0Item, b1Item, b2Item, b3Item, callback, this);
        }

        /// <summary>
        /// Each event fires from both the public setter and the matching Update* callback, with the
        /// property name in the arguments; handlers cannot tell which path raised it.
        /// </summary>
        public event PropertyChangedEventHandler OnIPChanged;
        public event PropertyChangedEventHandler OnActualIPChanged;
        public event PropertyChangedEventHandler OnSubnetChanged;
        public event PropertyChangedEventHandler OnGatewayChanged;
        public event PropertyChangedEventHandler OnSingleByteChanged;
        public event PropertyChangedEventHandler OnActualByteChanged;
        public event PropertyChangedEventHandler OnBootPChanged;
        public event PropertyChangedEventHandler OnDHCPChanged;

        /// <summary>
        ///   Save Config Data
        /// </summary>
        /// 
        /// <returns> </returns>
        public MelvizaModuleDataStore SaveConfigData()
        {
            // Builds the store from the public getters. The nested indexer initializers write into
            // the arrays the DsiRouterConfigData already holds, so those arrays must exist with at
            // least four slots. The actual IP address is not saved, and DHCP is stored as its
            // integer value.
            var confData = new DsiRouterConfigData
                               {
                                   SingleByteAddress = SingleByteAddress,
                                   ActualByteAddress = ActualByteAddress,
                                   BootP = BootP,
                                   DHCP = (int) DHCP,
                                   IpAddress =
                                       {
                                           [0] = IPAddress.IPAddressByte0,
                                           [1] = IPAddress.IPAddressByte1,
                                           [2] = IPAddress.IPAddressByte2,
                                           [3] = IPAddress.IPAddressByte3
                                       },
                                   SubnetAddress =
                                       {
                                           [0] = SubnetAddress.IPAddressByte0,
                                           [1] = SubnetAddress.IPAddressByte1,
                                           [2] = SubnetAddress.IPAddressByte2,
                                           [3] = SubnetAddress.IPAddressByte3
                                       },
                                   GatewayAddress =
                                       {
                                           [0] = GatewayAddress.IPAddressByte0,
                                           [1] = GatewayAddress.IPAddressByte1,
                                           [2] = GatewayAddress.IPAddressByte2,
                                           [3] = GatewayAddress.IPAddressByte3
                                       },
                                   DataGuid = DataGuid,
                                   ModuleID = new UnknownId(Owner.ModuleID.AllIdParts),
                                   SavedVersion = ConfigDataVersion
                               };
            // The caller receives the new store; nothing here keeps a reference to it.
            return confData;
        }

        /// <summary>
        ///   Load Cofig Data
        /// </summary>
        /// 
        /// <param name="loadObject"> </param>
        /// <param name="options"> Configuration loading options </param>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            // Cast store to actual object type
            var confData = (DsiRouterConfigData) loadObject;
            // Fields are set directly, so no change events fire; each bound sync is then told the
            // value with the store's timestamp without writing to the parameter.
            m_singleByteAddress = confData.SingleByteAddress;
            if (RefEqualityExtensions.IsNotNull(m_configByteAddressSync))
            {
                m_configByteAddressSync.SynchParametersWithObjectNoWrite(m_singleByteAddress, confData.UtcTimeStamp);
            }

            if (RefEqualityExtensions.IsNotNull(m_subnetAddressSync))
            {
                m_subnetAddressSync.SynchParametersWithObjectNoWrite(m_subnetAddress, confData.UtcTimeStamp);
            }

            // No sync is told about the actual byte address, since it is only read from the
            // parameter.
            m_actualByteAddress = confData.ActualByteAddress;


            m_bootP = confData.BootP;
            if (RefEqualityExtensions.IsNotNull(m_bootPSync))
            {
                m_bootPSync.SynchParametersWithObjectNoWrite(m_bootP, confData.UtcTimeStamp);
            }

            // The stored integer is cast straight back to DHCPSelection, mirroring the cast in
            // SaveConfigData.
            m_dhcp = (DHCPSelection) confData.DHCP;
            if (RefEqualityExtensions.IsNotNull(m_dhcpSync))
            {
                m_dhcpSync.SynchParametersWithObjectNoWrite(m_dhcp, confData.UtcTimeStamp);
            }

            // Octets are copied one by one into the existing m_ipAddress before its sync is told,
            // so the sync sees all four new values at once.
            m_ipAddress.IPAddressByte0 = confData.IpAddress[0];
            m_ipAddress.IPAddressByte1 = confData.IpAddress[1];
            m_ipAddress.IPAddressByte2 = confData.IpAddress[2];
            m_ipAddress.IPAddressByte3 = confData.IpAddress[3];
            if (RefEqualityExtensions.IsNotNull(m_ipAddressSync))
            {
                m_ipAddressSync.SynchParametersWithObjectNoWrite(m_ipAddress, confData.UtcTimeStamp);
            }

            // Subnet octets are copied the same way, then its sync is told with the same
            // timestamp.
            m_subnetAddress.IPAddressByte0 = confData.SubnetAddress[0];
            m_subnetAddress.IPAddressByte1 = confData.SubnetAddress[1];
            m_subnetAddress.IPAddressByte2 = confData.SubnetAddress[2];
            m_subnetAddress.IPAddressByte3 = confData.SubnetAddress[3];
            if (RefEqualityExtensions.IsNotNull(m_subnetAddressSync))
            {
                m_subnetAddressSync.SynchParametersWithObjectNoWrite(m_subnetAddress, confData.UtcTimeStamp);
            }

            // Gateway last; the actual IP address is not restored, matching SaveConfigData.
            m_gatewayAddress.IPAddressByte0 = confData.GatewayAddress[0];
            m_gatewayAddress.IPAddressByte1 = confData.GatewayAddress[1];
            m_gatewayAddress.IPAddressByte2 = confData.GatewayAddress[2];
            m_gatewayAddress.IPAddressByte3 = confData.GatewayAddress[3];
            if (RefEqualityExtensions.IsNotNull(m_gatewayAddressSync))
            {
                m_gatewayAddressSync.SynchParametersWithObjectNoWrite(m_gatewayAddress, confData.UtcTimeStamp);
            }
        }

        /// <summary>
        /// Returns one table with Category, Source and Default columns comparing current values
        /// with the parameter defaults. Rows depend on Network; for any type other than DeviceNet,
        /// ControlNet or EtherNet/IP the table is empty.
        /// </summary>
        public DataSet CompareToDefaults()
        {
            var ds = new DataSet(Resources.Communications);

            var table = new ModuleDataTable(Resources.Communications, CompareTableType.Compare);

            var diff = new DataColumn(Resources.Category, typeof (string));
            var source = new DataColumn(Resources.Source, typeof (string));
            var def = new DataColumn(Resources.Default, typeof (string));

            table.Columns.Add(diff);
            table.Columns.Add(source);
            table.Columns.Add(def);

            // Get the network type
            switch (Network)
            {
                case NetworkType.DeviceNet:
                case NetworkType.ControlNet:
                    string resource = Resources.ControlNet;
                    if (Network == NetworkType.DeviceNet)
                    {
                        resource = Resources.DeviceNet;
                    }

                    // Add comm stuff
                    table.Rows.Add(Resources.NetworkType, resource, resource);
                    // The default comes from the config-address sync's parameter, so that sync
                    // must have been built.
                    table.Rows.Add(Resources.Configured, SingleByteAddress.ToString(),
                                   m_configByteAddressSync.Parameter.DefaultInternalData.Value_String);
                    break;

                case NetworkType.EthernetIP:
                    // Add comm stuff
                    table.Rows.Add(Resources.NetworkType, Resources.EthernetIP, Resources.EthernetIP);
                    // Without DHCP support or BootP the source is Manual and the default column
                    // stays empty.
                    string sourceType = Resources.Manual;
                    string defType = string.Empty;
                    if (DHCPSupported)
                    {
                        // DHCPSelection values map to resource text: Parameters gives Manual,
                        // BootP gives BootP, DHCP gives DHCP, anything else Unknown.
                        sourceType = DHCP == DHCPSelection.Parameters
                                         ? Resources.Manual
                                         : DHCP == DHCPSelection.BootP ? Resources.BootP :
                                           DHCP == DHCPSelection.DHCP ? Resources.DHCP : Resources.Unknown;
                        if (RefEqualityExtensions.IsNotNull(m_dhcpSync))
                        {
                            // The parameter's raw default is matched against the three raw values
                            // given when the sync was built. With the catalog defaults BootP=1 and
                            // DHCP=2, a parameter default of 2 gives DHCP and one of 1 gives
                            // BootP; no match gives Unknown, and no sync leaves the column empty.
                            defType = m_dhcpSync.Parameter.DefaultInternalData.Value_Integer ==
                                      m_dhcpSync.ParamtersValue
                                          ? Resources.Manual
                                          : m_dhcpSync.Parameter.DefaultInternalData.Value_Integer ==
                                            m_dhcpSync.BootPValue
                                                ? Resources.BootP
                                                :
                                                    m_dhcpSync.Parameter.DefaultInternalData.Value_Integer
                                                    ==
                                                    m_dhcpSync.DHCPValue
                                                        ? Resources.DHCP
                                                        : Resources.Unknown;
                        }
                    }
                    else if (BootP)
                    {
                        sourceType = Resources.BootP;
                        if (RefEqualityExtensions.IsNotNull(m_bootPSync))
                        {
                            // With the default raw values Disabled=0 and Enabled=1, a parameter
                            // default of 0 reads Manual and 1 reads BootP.
                            defType = m_bootPSync.Parameter.DefaultInternalData.Value_Integer ==
                                      m_bootPSync.DisabledValue
                                          ? Resources.Manual
                                          : m_bootPSync.Parameter.DefaultInternalData.Value_Integer ==
                                            m_bootPSync.EnabledValue
                                                ? Resources.BootP
                                                : Resources.Unknown;
                        }
                    }

                    table.Rows.Add(Resources.IPSettingSource, sourceType, defType);
                    // The address defaults come from the syncs, so the IP, subnet and gateway
                    // syncs must all exist on EtherNet/IP.
                    table.Rows.Add(Resources.IPAddress, IPAddress.ToString(), m_ipAddressSync.Default);
                    table.Rows.Add(Resources.SubnetAddress, SubnetAddress.ToString(), m_subnetAddressSync.Default);
                    table.Rows.Add(Resources.GatewayAddress, GatewayAddress.ToString(), m_gatewayAddressSync.Default);
                    break;
            }

            ds.Tables.Add(table);
            return ds;
        }

        /// <summary>
        /// Compares this module with target in Category, Source and Target columns. When target is
        /// null or holds no IDsiRouter data, the source values are listed against NotApplicable.
        /// Otherwise the network-type row is always added and the detail rows only when both
        /// modules use the same network.
        /// </summary>
        public DataSet Compare(Module target)
        {
            var ds = new DataSet(Resources.Communications);

            bool isRouter = !ReferenceEquals(target, null);
            IDsiRouter other = null;
            if (isRouter)
            {
                // The lookup result replaces the null check, so a target without router data takes
                // the NotApplicable branch and other stays unused.
                isRouter = target.Data_TryGetValue(out other);
            }
            var table = new ModuleDataTable(Resources.Communications, CompareTableType.Compare);
            // Columns added by name alone are string-typed, matching the strings put in every row.
            table.Columns.Add(Resources.Category);
            table.Columns.Add(Resources.Source);
            table.Columns.Add(Resources.Target);
            if (isRouter)
            {
                // Get text for this network type
                string source = Resources.Unknown;
                // A network type other than the three known ones reads Unknown on either side.
                if (Network == NetworkType.DeviceNet)
                {
                    source = Resources.DeviceNet;
                }
                else if (Network == NetworkType.ControlNet)
                {
                    source = Resources.ControlNet;
                }
                else if (Network == NetworkType.EthernetIP)
                {
                    source = Resources.EthernetIP;
                }

                string target1 = Resources.Unknown;
                if (other.Network == NetworkType.DeviceNet)
                {
                    target1 = Resources.DeviceNet;
                }
                else if (other.Network == NetworkType.ControlNet)
                {
                    target1 = Resources.ControlNet;
                }
                else if (other.Network == NetworkType.EthernetIP)
                {
                    target1 = Resources.EthernetIP;
                }

                // Add network type to both
                table.Rows.Add(Resources.NetworkType, source, target1);

                // Only do the rest if these are the same comm types
                if (Network == other.Network)
                {
                    // Do other comparisons...
                    switch (Network)
                    {
                        case NetworkType.DeviceNet:
                        case NetworkType.ControlNet:
                            table.Rows.Add(Resources.Configured, SingleByteAddress.ToString(),
                                           other.SingleByteAddress.ToString());
                            break;

                        case NetworkType.EthernetIP:
                            string sourceType = Resources.Manual;
                            // Source and target IP sources are derived by the same rule: DHCP
                            // setting when DHCP is supported, else BootP when on, else Manual.
                            if (DHCPSupported)
                            {
                                sourceType = DHCP == DHCPSelection.Parameters
                                                 ? Resources.Manual
                                                 : DHCP == DHCPSelection.BootP ? Resources.BootP :
                                                   DHCP == DHCPSelection.DHCP ? Resources.DHCP : Resources.Unknown;
                            }
                            else if (BootP)
                            {
                                sourceType = Resources.BootP;
                            }

                            string targetType = Resources.Manual;
                            if (other.DHCPSupported)
                            {
                                targetType = other.DHCP == DHCPSelection.Parameters
                                                 ? Resources.Manual
                                                 : other.DHCP == DHCPSelection.BootP
                                                       ? Resources.BootP
                                                       : other.DHCP == DHCPSelection.DHCP ? Resources.DHCP : Resources.Unknown;
                            }
                            else if (other.BootP)
                            {
                                targetType = Resources.BootP;
                            }
                            table.Rows.Add(Resources.IPSettingSource, sourceType, targetType);
                            table.Rows.Add(Resources.IPAddress, IPAddress.ToString(), other.IPAddress.ToString());
                            table.Rows.Add(Resources.SubnetAddress, SubnetAddress.ToString(),
                                           other.SubnetAddress.ToString());
                            table.Rows.Add(Resources.GatewayAddress, GatewayAddress.ToString(),
                                           other.GatewayAddress.ToString());
                            break;
                    }
                }
            }
            else
            {
                // Only the source side is filled; target cells read NotApplicable, and unknown
                // network types add no rows.
                switch (Network)
                {
                    case NetworkType.DeviceNet:
                    case NetworkType.ControlNet:
                        string resource = Resources.ControlNet;
                        if (Network == NetworkType.DeviceNet)
                        {
                            resource = Resources.DeviceNet;
                        }

                        // Add comm stuff
                        table.Rows.Add(Resources.NetworkType, resource, Resources.NotApplicable);
                        table.Rows.Add(Resources.Configured, SingleByteAddress.ToString(), Resources.NotApplicable);
                        break;

                    case NetworkType.EthernetIP:
                        // Add comm stuff
                        table.Rows.Add(Resources.NetworkType, Resources.EthernetIP, Resources.NotApplicable);
                        string typeT = Resources.Manual;
                        if (DHCPSupported)
                        {
                            typeT = DHCP == DHCPSelection.Parameters
                                        ? Resources.Manual
                                        : DHCP == DHCPSelection.BootP ? Resources.BootP :
                                          DHCP == DHCPSelection.DHCP ? Resources.DHCP : Resources.Unknown;
                        }
                        else if (BootP)
                        {
                            typeT = Resources.BootP;
                        }
                        table.Rows.Add(Resources.IPSettingSource, typeT, Resources.NotApplicable);
                        table.Rows.Add(Resources.IPAddress, IPAddress.ToString(), Resources.NotApplicable);
                        table.Rows.Add(Resources.SubnetAddress, SubnetAddress.ToString(), Resources.NotApplicable);
                        table.Rows.Add(Resources.GatewayAddress, GatewayAddress.ToString(), Resources.NotApplicable);
                        break;
                }
            }

            ds.Tables.Add(table);
            return ds;
        }

        /// <summary>
        /// Always true, so callers may call Compare for any router, including when target is null.
        /// </summary>
        public bool CanCompare
        {
            get { return true; }
        }

        /// <summary>
        /// Cached values read by the getters and persisted by SaveConfigData; updated by the
        /// setters, the Update* callbacks and LoadConfigData.
        /// </summary>
        private byte m_singleByteAddress;
        private byte m_actualByteAddress;
        private IPv4Address m_ipAddress;
        private IPv4Address m_actualIPAddress;
        private IPv4Address m_subnetAddress;
        private IPv4Address m_gatewayAddress;
        private bool m_bootP;
        private DHCPSelection m_dhcp;
        /// <summary>
        /// Sync objects binding fields to parameters. Each stays null until InitializeDsi builds it
        /// from a matching catalog node, and several members use them without checking.
        /// </summary>
        private SingleByteParameterSync m_configByteAddressSync;
        private SingleByteParameterSync m_actualByteAddressSync;
        private IPAddressParameterSync m_ipAddressSync;
        private IPAddressParameterSync m_actualIPAddressSync;
        private IPAddressParameterSync m_gatewayAddressSync;
        private IPAddressParameterSync m_subnetAddressSync;
        private BootPParameterSync m_bootPSync;
        private DhcpParameterSync m_dhcpSync;

        /// <summary>
        /// Returns a bare instance with the same module-data id; no addresses, syncs or parameter
        /// numbers carry over, so the clone needs its own InitializeDsi.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiRouter();
        }
    }
}
