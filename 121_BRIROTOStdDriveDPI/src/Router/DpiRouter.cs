/*
 * Holds the network-side settings of a DPI drive port (router) and keeps its network address
 * values in step with the drive parameters that store them. InitializeDpi first walks the child
 * elements of the XML load node. From them it picks the parameters that back the node address,
 * gateway, subnet and DHCP selection, and builds sync objects whose write callbacks are the
 * Update* methods. It then decides Supported, restores the instance count, network text, address
 * size, descriptor and address range from definition data or reads them from the device, and sets
 * HasSyncInfo. The Sync* methods pass a new value to those sync objects only while the connection
 * is wholly offline and HasSyncInfo is true, and ForceUpdate asks them to refresh.
 * SaveDefinitionData captures the same fields that the definition-data branch of InitializeDpi
 * restores.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Messages;
using ElnoVan;
using ElnoVan.Storage;
using CIP = BRIROTO.Cip.Basic;

using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;


namespace BRIROTO.StdDrive.DPI.Router
{
    /// <summary>
    /// Router module data that is also definition module data, so its network configuration can be
    /// saved with SaveDefinitionData and later restored by InitializeDpi instead of being read from
    /// the device.
    /// </summary>
    class DpiRouter : DpiModuleData, IDpiRouter, IDefinitionModuleData
    {
        #region Members
        /// <summary>
        /// Passed to the base constructor, so every DpiRouter, including those made by
        /// CloneWithoutData, carries this identifier.
        /// </summary>
        internal const string IDpiRouterGuid = "87845762-FB32-44dd-8335-DAC850329735";

        /// <summary>
        /// Names of the XML child elements matched in InitializeDpi. XmlEnumValue is an attribute
        /// on the NetworkType element, and XmlEnabled and XmlDisabled are attributes on the BootP
        /// element; an element with any other name is ignored.
        /// </summary>
        private const string XmlVirtual = @"Virtual";
        private const string XmlReal = @"Real";
        private const string XmlSupportsDescriptor = @"SupportsDescriptor";
        private const string XmlNetworkDescriptor = @"NetworkDescriptor";
        private const string XmlNetConfig = @"NetConfigParameter";
        private const string XmlNetActual = @"NetActualParameter";
        private const string XmlIPAddress = @"IPAddress";
        private const string XmlGateway = @"Gateway";
        private const string XmlSubnet = @"Subnet";
        private const string XmlNetworkType = @"NetworkType";
        private const string XmlEnumValue = @"EnumValue";
        private const string XmlBootP = @"BootP";
        private const string XmlDHCPOnly = @"DHCPOnly";
        private const string XmlEnabled = @"Enabled";
        private const string XmlDisabled = @"Disabled";
        private const string XmlDHCPConfig = @"DHCPConfig";
        private const string XmlDHCPActual = @"DHCPActual";


        /// <summary>
        /// Property objects built in the constructor with this router as owner. The Update*
        /// callbacks write through them; for example UpdateGatewayAddress writes m_gatewayAddress
        /// and UpdateDHCP writes m_dhcpEnable.
        /// </summary>
        private DpiNetworkNodeAddress m_networkNodeAddress;
        private DpiNetworkStatusBits m_networkStatus;
        private DpiGatewayAddress m_gatewayAddress;
        private DpiNetworkMask m_networkMask;
        private DpiBootPEnable m_bootpEnable;
        private DpiDHCPEnable m_dhcpEnable;
        private DpiSwitchesActive m_switchesActive;
        
        /// <summary>
        /// Created in InitializeDpi only when the XML names the parameters behind them; otherwise
        /// they stay null, and HasSyncInfo records whether the ones the network type needs exist.
        /// </summary>
        private SingleByteParameterSync m_singleByteAddressSync;
        private IPAddressParameterSync m_nodeAddressSync;
        private IPAddressParameterSync m_gatewayAddressSync;
        private IPAddressParameterSync m_subnetAddressSync;
        private DHCPParameterSync m_dhcpSync;
        #endregion

        #region Constructor
        /// <summary>
        /// Returns a new router with fresh property objects and none of this instance's sync
        /// objects or initialized values.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiRouter();
        }

        public DpiRouter()
            : base(new Guid(IDpiRouterGuid))
        {
            m_networkNodeAddress = new DpiNetworkNodeAddress(this);
            m_networkStatus = new DpiNetworkStatusBits(this);
            m_gatewayAddress = new DpiGatewayAddress(this);
            m_networkMask = new DpiNetworkMask(this);
            m_bootpEnable = new DpiBootPEnable(this);
            m_dhcpEnable = new DpiDHCPEnable(this);
            m_switchesActive = new DpiSwitchesActive(this);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Parses the XML into sync objects and settings, then fills the network configuration from
        /// definition data or device reads. It returns the first failing read's result, or a
        /// canceled result, and otherwise success. The finally block reports completion on every
        /// exit path.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.None;
            progressTask.UpdateCompletion(0.0, Resources.SettingUpRouterInfo);

            // With no Real or Virtual element, real devices are supported and virtual ones are
            // not; bool.TryParse writes false on bad text, so a malformed value turns the flag
            // off.
            bool isRealClass = true;
            bool isVirtualClass = false;

            IDpiParameterClass parameters;
            // parameters may stay null; each lookup below checks IsNotNull before using it.
            Owner.Data_TryGetValue(out parameters);

            XmlConfigInfo configInfo = new XmlConfigInfo();
            // Elements are handled in document order. Order matters when two elements set the same
            // property: NetConfigParameter sets SizeOfNetworkNodeAddress to 1 and IPAddress sets
            // it to 4, so the later element wins until the definition-data or device branch
            // assigns the size again.
            foreach (XmlNode childNode in loadNode.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case @XmlVirtual:
                        bool.TryParse(childNode.InnerText, out isVirtualClass);
                        break;
                    case @XmlReal:
                        bool.TryParse(childNode.InnerText, out isRealClass);
                        break;
                    case @XmlNetConfig:
                        {
                            ushort paramNumber = 0;
                            // The same text goes into configInfo and into the local used for the
                            // lookup; non-numeric text gives 0 for both.
                            ushort.TryParse(childNode.InnerText, out configInfo.ConfigParamNumber);
                            ushort.TryParse(childNode.InnerText, out paramNumber);
                            IDpiParameterInstance tmpParam;
                            // The sync object and NetAddressConfigParameter are set only when the
                            // numbered parameter exists, so a missing parameter leaves
                            // m_singleByteAddressSync null and HasSyncInfo false on ControlNet or
                            // DeviceNet.
                            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber, out tmpParam))
                            {
                                NetAddressConfigParameter = tmpParam;
                                m_singleByteAddressSync = new SingleByteParameterSync((DpiParameterInstance)NetAddressConfigParameter, SizeOfNetworkNodeAddress,
                                                                                        UpdateSingleByteAddress);
                                SizeOfNetworkNodeAddress = 1;
                            }
                        }
                        break;
                    case @XmlNetActual:
                        {
                            ushort paramNumber = 0;
                            ushort.TryParse(childNode.InnerText, out configInfo.ActualParamNumber);
                            ushort.TryParse(childNode.InnerText, out paramNumber);
                            IDpiParameterInstance tmpParam;
                            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber, out tmpParam))
                            {
                                NetAddressActualParameter = tmpParam;
                            }
                        }
                        break;
                    case @XmlSupportsDescriptor:
                        bool.TryParse(childNode.InnerText, out configInfo.SupportsDescriptor);
                        break;
                    case @XmlIPAddress:
                        // One child per octet is needed; ParseIPAddress reads only the first four,
                        // and fewer than four skips the element entirely, leaving the sync object
                        // null.
                        if (childNode.ChildNodes.Count >= 4)
                        {
                            m_nodeAddressSync = ParseIPAddress(childNode.ChildNodes, UpdateIPAddress);
                            SizeOfNetworkNodeAddress = 4;
                        }
                        break;
                    case @XmlGateway:
                        if (childNode.ChildNodes.Count >= 4)
                        {
                            m_gatewayAddressSync = ParseIPAddress(childNode.ChildNodes, UpdateGatewayAddress);
                        }
                        break;
                    case @XmlSubnet:
                        if (childNode.ChildNodes.Count >= 4)
                        {
                            m_subnetAddressSync = ParseIPAddress(childNode.ChildNodes, UpdateSubnetAddress);
                        }
                        break;
                    case @XmlNetworkType:
                        {
                            int networkType;
                            // The parsed enum value is narrowed to a byte before the cast to
                            // NetworkType; non-numeric text gives 0.
                            int.TryParse(childNode.Attributes[XmlEnumValue].Value, out networkType);
                            Network = (NetworkType)(byte)networkType;
                        }
                        break;
                    case @XmlBootP:
                        // TryParse already yields 0 on failure; the explicit reset keeps 0 as the
                        // value meaning no BootP parameter was given.
                        if (!ushort.TryParse(childNode.InnerText, out configInfo.BootPParamNumber))
                        {
                            configInfo.BootPParamNumber = 0;
                        }
                        // Each Enabled or Disabled attribute adds one entry mapping the selection
                        // to its parameter value. Unparseable text falls back to 1 for Enabled and
                        // 0 for Disabled; for example Enabled="x" stores 1.
                        foreach (XmlAttribute attrib in childNode.Attributes)
                        {
                            switch (attrib.Name)
                            {
                                case @XmlEnabled:
                                    {
                                        int parseVal;
                                        if (!int.TryParse(attrib.Value, out parseVal))
                                        {
                                            parseVal = 1;
                                        }
                                        configInfo.BootPSelections.Add(BootPSelection.Enabled, parseVal);
                                        break;
                                    }
                                case @XmlDisabled:
                                    {
                                        int parseVal;
                                        if (!int.TryParse(attrib.Value, out parseVal))
                                        {
                                            parseVal = 0;
                                        }
                                        configInfo.BootPSelections.Add(BootPSelection.Disabled, parseVal);
                                        break;
                                    }
                            }
                        }
                        break;
                    case @XmlDHCPOnly:
                        {
                            // DHCPOnly ends up true only when the element text parses as true.
                            bool tmpValue = false;
                            if (!bool.TryParse(childNode.InnerText, out tmpValue))
                            {
                                tmpValue = false;
                            }
                            DHCPOnly = tmpValue;

                            break;
                        }
                    case @XmlDHCPConfig:
                        {
                            ushort paramNumber;
                            // Non-numeric text gives parameter number 0, which is then looked up
                            // like any other number.
                            ushort.TryParse(childNode.InnerText, out paramNumber);
                            // Default values for the three DHCP selections unless attributes
                            // override them: with no attributes, Parameters is 1, BOOTP is 2 and
                            // DHCP is 3. An attribute with unparseable text sets its value to 0,
                            // because int.TryParse writes 0 on failure.
                            int parametersDHCP = 1;
                            int value = 2;
                            int dhcp = 3;

                            foreach (XmlAttribute attrib in childNode.Attributes)
                            {
                                switch (attrib.Name)
                                {
                                    case "Parameters":
                                        int.TryParse(attrib.Value, out parametersDHCP);
                                        break;
                                    case "BOOTP":
                                        int.TryParse(attrib.Value, out value);
                                        break;
                                    case "DHCP":
                                        int.TryParse(attrib.Value, out dhcp);
                                        break;
                                }
                            }

                            IDpiParameterInstance tmpParam;
                            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber, out tmpParam))
                            {
                                // Built only when the parameter exists; UpdateDHCP is its write
                                // callback, and HasSyncInfo later requires it only when the
                                // descriptor supports both DHCP enable and switches active.
                                m_dhcpSync = new DHCPParameterSync((DpiParameterInstance)tmpParam,
                                                                    parametersDHCP,
                                                                    value,
                                                                    dhcp,
                                                                    UpdateDHCP);
                            }

                            break;
                        }
                    case @XmlNetworkDescriptor:
                        {
                            ushort data;
                            // The text is read as hexadecimal, so "1F" gives 31; unparseable text
                            // gives 0, a descriptor with no option bits set.
                            ushort.TryParse(childNode.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out data);
                            NetworkDescriptor = (DpiNetworkDescriptorOptions)data;
                            break;
                        }
                }
            }


            // A device is supported only when its kind matches an enabled class flag. For example,
            // a virtual device loaded from XML with no Virtual element is unsupported, because
            // isVirtualClass stays false.
            Supported = ((IsRealDevice && isRealClass) ||
                         (IsVirtualDevice && isVirtualClass));

            // try/finally makes the final progress update run on every return, including the early
            // cancel and error returns.
            try
            {
                DpiRouterDefinitionData definitionInitData = null;
                
                // Nothing below runs for an unsupported router or a device in boot mode;
                // didInitializeFrom then stays None and the result is still success.
                if (Supported && !DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
                {
                    // The range comes from the configured parameter's scaled minimum and maximum.
                    // The maximum is capped at 255, so a scaled maximum of 300 gives 255, while
                    // the minimum is cast to a byte directly.
                    if (Network == NetworkType.ControlNet || Network == NetworkType.DeviceNet)
                    {
                        //Range of Address
                        if (NetAddressConfigParameter.IsNotNull())
                        {
                            MinNodeAddress = new SingleByteAddress((byte)((DpiParameterInstance)NetAddressConfigParameter).MinimumScaledData.LastRead.Value_Integer);
                            byte maxAddress = byte.MaxValue;
                            if (((DpiParameterInstance)NetAddressConfigParameter).MaximumScaledData.LastRead.Value_Integer < maxAddress)
                            {
                                maxAddress = (byte)((DpiParameterInstance)NetAddressConfigParameter).MaximumScaledData.LastRead.Value_Integer;
                            }
                            MaxNodeAddress = new SingleByteAddress(maxAddress);
                        }
                    }

                    // Definition data takes priority: when both source bits are set, only this
                    // branch runs. It also replaces the range computed just above.
                    if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.FromDefinitionData))
                    {
                        definitionInitData = loadObject as DpiRouterDefinitionData;
                        NumberOfInstances = definitionInitData.NumberOfInstances;
                        NetworkText = definitionInitData.NetworkText;
                        SizeOfNetworkNodeAddress = definitionInitData.SizeOfNetworkNodeAddress;
                        NetworkDescriptor  = definitionInitData.NetworkDescriptor;

                        // The addresses are rebuilt using the descriptor and address size restored
                        // just above, so those two must be assigned first.
                        MinNodeAddress = DpiRouterNodeAddress.Create(definitionInitData.MinAddress, NetworkDescriptor, SizeOfNetworkNodeAddress);
                        MaxNodeAddress = DpiRouterNodeAddress.Create(definitionInitData.MaxAddress, NetworkDescriptor, SizeOfNetworkNodeAddress);

                        didInitializeFrom |= InitializeFrom.FromDefinitionData;
                    }
                    else if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.FromDevice))
                    {
                        // After each read, cancellation is checked before the result, so a cancel
                        // wins over an error. The first failure returns at once, leaving
                        // properties set by earlier reads in place.
                        ResponseMessage<ushort> numberOfInstanceResponse = Translator.ReadNumberOfInstances(Port.Number, IsVirtualDevice, MessagePriority.Background);
                        if (progressTask.Cancel == true)
                        {
                            return ResultInfo.GetCanceledResult();
                        }
                        if (!numberOfInstanceResponse.ResultInfo.IsSuccess)
                        {
                            return numberOfInstanceResponse.ResultInfo;
                        }
                        NumberOfInstances = numberOfInstanceResponse.ResponseData;

                        ResponseMessage<string> networkTextResponse = Translator.ReadNetworkText(Port.Number, IsVirtualDevice, MessagePriority.Background);
                        if (progressTask.Cancel == true)
                        {
                            return ResultInfo.GetCanceledResult();
                        }
                        if (!networkTextResponse.ResultInfo.IsSuccess)
                        {
                            return networkTextResponse.ResultInfo;
                        }
                        NetworkText = networkTextResponse.ResponseData.TrimNullWhite();

                        ResponseMessage<byte> sizeofAddressResponse = Translator.ReadSizeOfNetworkNodeAddress(Port.Number, IsVirtualDevice, MessagePriority.Background);
                        if (progressTask.Cancel == true)
                        {
                            return ResultInfo.GetCanceledResult();
                        }
                        if (!sizeofAddressResponse.ResultInfo.IsSuccess)
                        {
                            return sizeofAddressResponse.ResultInfo;
                        }
                        SizeOfNetworkNodeAddress = sizeofAddressResponse.ResponseData;

                        // When the XML sets SupportsDescriptor to false (the default is true),
                        // NetworkDescriptor keeps the value from the NetworkDescriptor element, or
                        // 0 if there was none.
                        if (configInfo.SupportsDescriptor)
                        {
                            ResponseMessage<DpiNetworkDescriptorOptions> addressType = Translator.ReadNetworkDescriptorBits( Port.Number, IsVirtualDevice, MessagePriority.Background);
                            if (progressTask.Cancel == true)
                            {
                                return ResultInfo.GetCanceledResult();
                            }
                            if (!addressType.ResultInfo.IsSuccess)
                            {
                                return addressType.ResultInfo;
                            }
                            NetworkDescriptor = addressType.ResponseData;
                        }

                        //Range of Address
                        {
                            // Both range reads take the descriptor and address size, so they must
                            // follow the reads that set those.
                            ResponseMessage<DpiRouterNodeAddress> minRangeResponse = Translator.ReadNetworkMinNodeAddress(Port.Number, IsVirtualDevice, NetworkDescriptor, SizeOfNetworkNodeAddress, MessagePriority.Background);
                            if (progressTask.Cancel == true)
                            {
                                return ResultInfo.GetCanceledResult();
                            }
                            if (!minRangeResponse.ResultInfo.IsSuccess)
                            {
                                return minRangeResponse.ResultInfo;
                            }
                            MinNodeAddress = minRangeResponse.ResponseData;

                            ResponseMessage<DpiRouterNodeAddress> maxRangeResponse = Translator.ReadNetworkMaxNodeAddress(Port.Number, IsVirtualDevice, NetworkDescriptor, SizeOfNetworkNodeAddress, MessagePriority.Background);
                            if (progressTask.Cancel == true)
                            {
                                return ResultInfo.GetCanceledResult();
                            }
                            if (!maxRangeResponse.ResultInfo.IsSuccess)
                            {
                                return maxRangeResponse.ResultInfo;
                            }
                            MaxNodeAddress = maxRangeResponse.ResponseData;
                        }

                        didInitializeFrom |= InitializeFrom.FromDevice;
                    }

                    // Both descriptor bits are required. The result decides whether BootP comes
                    // from definition data, whether the DHCP sync object is required and started,
                    // and (recomputed in UpdateIPAddress) whether address writes depend on
                    // SwitchesActive.
                    bool supportsDHCPAndSwitchesActive =
                                        NetworkDescriptor.IsBitSetUInt64(DpiNetworkDescriptorOptions.DHCPEnableSupported) &&
                                        NetworkDescriptor.IsBitSetUInt64(DpiNetworkDescriptorOptions.SwitchesActiveSupported);

                    if (Network == NetworkType.EthernetIP && supportsDHCPAndSwitchesActive == false)
                    {
                        //BOTP will be a definition data item regardless because there is no current way to read this
                        m_bootpEnable.Initialize(configInfo.BootPParamNumber, configInfo.BootPSelections);
                        m_bootpEnable.ParametersInitialized();
                    }


                    // For EthernetIP, sync needs the node, subnet and gateway sync objects. With
                    // DHCP support, it also needs the DHCP sync object.
                    if (Network == NetworkType.EthernetIP)
                    {
                        // HasSyncInfo reflects which sync objects the XML produced; for EthernetIP
                        // all three address syncs must exist.
                        HasSyncInfo = (m_nodeAddressSync.IsNotNull() && m_subnetAddressSync.IsNotNull() && m_gatewayAddressSync.IsNotNull());
                        if (supportsDHCPAndSwitchesActive)
                        {
                            HasSyncInfo = HasSyncInfo && m_dhcpSync.IsNotNull();
                        }
                    }
                    else if (Network == NetworkType.ControlNet || Network == NetworkType.DeviceNet)
                    {
                        // For ControlNet and DeviceNet only the single-byte address sync is
                        // needed; every other network type has no sync info.
                        HasSyncInfo = (m_singleByteAddressSync.IsNotNull());
                    }
                    else
                    {
                        HasSyncInfo = false;
                    }

                    // Updates start only when the connection is wholly offline. The ControlNet and
                    // DeviceNet branch needs no parameters check, because its sync object exists
                    // only if the parameter was found.
                    if (Node.Connection.IsWhollyOffline())
                    {
                        if (Network == NetworkType.EthernetIP && HasSyncInfo && parameters.IsNotNull())
                        {
                            // This assumes every sync object implied by HasSyncInfo exists.
                            m_nodeAddressSync.StartUpdates();
                            m_gatewayAddressSync.StartUpdates();
                            m_subnetAddressSync.StartUpdates();
                            if (supportsDHCPAndSwitchesActive)
                            {
                                m_dhcpSync.StartUpdates();
                            }
                        }
                        else if (Network == NetworkType.ControlNet || Network == NetworkType.DeviceNet)
                        {
                            if (HasSyncInfo)
                            {
                                m_singleByteAddressSync.StartUpdates();
                            }
                        }
                    }

                    // FromNothing marks a supported router that was initialized without definition
                    // data or device reads, as distinct from None for one that skipped
                    // initialization.
                    if (didInitializeFrom == InitializeFrom.None)
                    {
                        didInitializeFrom = InitializeFrom.FromNothing;
                    }
                }
                
                return ResultInfo.GetSuccessResult();
            }
            finally
			{
				progressTask.UpdateCompletion(1.0, String.Empty);
			}
        }

        /// <summary>
        /// True only when the connection is both connected and online.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                return Node.Connection.IsConnected && Node.Connection.IsOnline;
            }
        }
        /// <summary>
        /// Set only in InitializeDpi; ForceUpdate and the Sync* methods do nothing while it is
        /// false.
        /// </summary>
        private bool HasSyncInfo { get; set; }

        #endregion

        #region IDpiRouter Overrides and Properties

        /// <summary>
        /// Decided in InitializeDpi from the device kind and the Real and Virtual XML flags.
        /// </summary>
        public bool Supported { get; private set; }

        public NetworkType Network { get; private set; }
        public IDpiNetworkNodeAddress NetworkNodeAddress { get { return m_networkNodeAddress; } }
        public IDpiNetworkStatusBits NetworkStatus { [DebuggerStepThrough] get { return m_networkStatus; } }
        public IDpiGatewayAddress GatewayAddress { [DebuggerStepThrough] get { return m_gatewayAddress; } }
        public IDpiNetworkMask NetworkMask { [DebuggerStepThrough] get { return m_networkMask; } }
        public IDpiBootPEnable BootPEnable { get { return m_bootpEnable; } }
        public bool DHCPOnly { get; private set; }
        public IDpiDHCPEnable DHCPEnable { get { return m_dhcpEnable; } }
        public IDpiSwitchesActive SwitchesActive { get { return m_switchesActive; } }
        public DpiNetworkDescriptorOptions NetworkDescriptor { get; private set; }
        #endregion

        #region Network Config Properties

        public ushort NumberOfInstances { get; private set; }

        public string NetworkText { get; private set; }

        public Byte SizeOfNetworkNodeAddress { get; private set; }
        public DpiRouterNodeAddress MinNodeAddress { get; private set; }
        public DpiRouterNodeAddress MaxNodeAddress { get; private set; }

        #endregion

        #region Translator

        /// <summary>
        /// Narrows the base translator with 'as', so this is null when the base translator does not
        /// implement IDpiRouterTranslator.
        /// </summary>
        internal IDpiRouterTranslator Translator { [DebuggerStepThrough] get { return base.Translator as IDpiRouterTranslator; } }
        #endregion

        #region IDefinitionModuleData Members

        public uint DefinitionLoadRatio
        {
            get { return 5; }
        }

        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiRouterDefinitionData();
        }

        /// <summary>
        /// Captures the fields that the definition-data branch of InitializeDpi restores, so a
        /// later load can skip the device reads.
        /// </summary>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            return new DpiRouterDefinitionData()
            {
                NumberOfInstances = NumberOfInstances,
                NetworkText = NetworkText,
                SizeOfNetworkNodeAddress = SizeOfNetworkNodeAddress,
                NetworkDescriptor = NetworkDescriptor,

                MinAddress = MinNodeAddress.GetDefinitionData(),
                MaxAddress = MaxNodeAddress.GetDefinitionData()
            };
        }

        #endregion

        #region Special Device Addition for Service
        /// <summary>
        /// Set during XML parsing when NetConfigParameter or NetActualParameter names an existing
        /// parameter; otherwise null.
        /// </summary>
        public IDpiParameterInstance NetAddressConfigParameter { get; private set; }
        public IDpiParameterInstance NetAddressActualParameter { get; private set; }
        #endregion

        /// <summary>
        /// Refreshes every sync object the network type uses. For EthernetIP the DHCP sync is
        /// refreshed only if it was built, since it may be absent; for ControlNet and DeviceNet the
        /// actual-address parameter is also re-read synchronously.
        /// </summary>
        public void ForceUpdate()
        {
            if (HasSyncInfo)
            {
                if (Network == NetworkType.EthernetIP)
                {
                    m_nodeAddressSync.ForceUpdate();
                    m_subnetAddressSync.ForceUpdate();
                    m_gatewayAddressSync.ForceUpdate();
                    if (m_dhcpSync.IsNotNull())
                    {
                        m_dhcpSync.ForceUpdate();
                    }
                }
                else if (Network == NetworkType.ControlNet || Network == NetworkType.DeviceNet)
                {
                    m_singleByteAddressSync.ForceUpdate();
                    NetAddressActualParameter.ScaledValue.SynchronousRead(MessagePriority.Background);
                }
            }
        }

        #region Anon Functions

        /// <summary>
        /// Write callback given to the single-byte sync; it writes the node address property and
        /// returns that write's result.
        /// </summary>
        public ResultInfo UpdateSingleByteAddress(SingleByteAddress nodeAddress)
        {
            return m_networkNodeAddress.SynchronousWrite(nodeAddress, MessagePriority.Background).ResultInfo;
        }

        /// <summary>
        /// Write callback for the node address sync. The write is skipped, and success returned,
        /// only when the descriptor supports both DHCP enable and switches active and the last
        /// SwitchesActive read equals 1; with either descriptor bit missing, the address is always
        /// written.
        /// </summary>
        public ResultInfo UpdateIPAddress(DpiIPv4Address nodeAddress)
        {
            bool supportsDHCPAndSwitchesActive =
                        NetworkDescriptor.IsBitSetUInt64(DpiNetworkDescriptorOptions.DHCPEnableSupported) &&
                        NetworkDescriptor.IsBitSetUInt64(DpiNetworkDescriptorOptions.SwitchesActiveSupported);

            if ((supportsDHCPAndSwitchesActive && SwitchesActive.LastRead.Value_Data != 1) ||
                supportsDHCPAndSwitchesActive == false)
            {
                return m_networkNodeAddress.SynchronousWrite(nodeAddress, MessagePriority.Background).ResultInfo;
            }

            return ResultInfo.GetSuccessResult();
        }

        public ResultInfo UpdateGatewayAddress(DpiIPv4Address nodeAddress)
        {
            return m_gatewayAddress.SynchronousWrite(nodeAddress, MessagePriority.Background).ResultInfo;
        }

        public ResultInfo UpdateSubnetAddress(DpiIPv4Address nodeAddress)
        {
            return m_networkMask.SynchronousWrite(nodeAddress, MessagePriority.Background).ResultInfo;
        }

        public ResultInfo UpdateBootP(bool enable)
        {
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Maps a selection to the DHCP enable index: Parameters 0, BootP 1, DHCP 2. This is the
        /// reverse of the mapping in SyncDHCP. Any other value returns an error result without
        /// writing.
        /// </summary>
        public ResultInfo UpdateDHCP(DHCPSelection selection)
        {
            byte index;
            switch (selection)
            {
                case DHCPSelection.BootP:
                    index = 1;
                    break;

                case DHCPSelection.DHCP:
                    index = 2;
                    break;

                case DHCPSelection.Parameters:
                    index = 0;
                    break;

                default:
                    return new ResultInfo(new ResultInfoErrorText());
            }

            return m_dhcpEnable.SynchronousWrite(index, MessagePriority.Background).ResultInfo;
        }

        /// <summary>
        /// Reads the first four child nodes as octet parameter numbers, in order. Non-numeric text,
        /// or a number above 255, gives 0; for example "300" gives 0. An octet whose parameter is
        /// missing, or is not a DpiParameterInstance, is passed to the sync object as null.
        /// </summary>
        private IPAddressParameterSync ParseIPAddress(XmlNodeList childNodes, Func<DpiIPv4Address, ResultInfo> callback)
        {
            IDpiParameterClass parameters;
            // As in InitializeDpi, a missing parameter class is tolerated; every octet is then
            // passed as null.
            Owner.Data_TryGetValue(out parameters);

            byte paramNumber0;
            byte.TryParse(childNodes[0].InnerText, out paramNumber0);
            byte paramNumber1;
            byte.TryParse(childNodes[1].InnerText, out paramNumber1);
            byte paramNumber2;
            byte.TryParse(childNodes[2].InnerText, out paramNumber2);
            byte paramNumber3;
            byte.TryParse(childNodes[3].InnerText, out paramNumber3);

            IDpiParameterInstance d;
            DpiParameterInstance part0 = null;
            DpiParameterInstance part1 = null;
            DpiParameterInstance part2 = null;
            DpiParameterInstance part3 = null;
            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber0, out d))
            {
                part0 = d as DpiParameterInstance;
            }
            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber1, out d))
            {
                part1 = d as DpiParameterInstance;
            }
            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber2, out d))
            {
                part2 = d as DpiParameterInstance;
            }
            if (parameters.IsNotNull() && parameters.Parameters.TryGetValue(paramNumber3, out d))
            {
                part3 = d as DpiParameterInstance;
            }

            // The octets are passed in XML child order, with a size of 4 and the caller's write
            // callback.
            return new IPAddressParameterSync(part0, part1, part2, part3, 4, callback);
        }

        #endregion

        #region XmlConfigInfo

        /// <summary>
        /// Collects XML values that InitializeDpi needs after the parsing loop. SupportsDescriptor
        /// starts true, so the descriptor is read from the device unless the XML turns it off.
        /// </summary>
        internal class XmlConfigInfo
        {
            public ushort ConfigParamNumber;
            public ushort ActualParamNumber;
            public ushort BootPParamNumber;

            public NetworkType Network;

            public bool SupportsDescriptor = true;

            /// <summary>
            /// Filled from the BootP element's attributes and passed to m_bootpEnable.Initialize
            /// for EthernetIP routers that lack DHCP and switches-active support.
            /// </summary>
            public Dictionary<BootPSelection, int> BootPSelections = new Dictionary<BootPSelection, int>();
        }
        #endregion
        /// <summary>
        /// Passes a new node address to the parameters only while wholly offline with sync info.
        /// The address must be the subtype that matches the network (IPv4 for EthernetIP, single
        /// byte for DeviceNet and ControlNet), or the cast throws. Other networks, or an online
        /// connection, return success without any change.
        /// </summary>
        public ResultInfo SyncNetworkNodeAddress(DpiRouterNodeAddress address)
        {
            if (Node.Connection.IsWhollyOffline() && HasSyncInfo)
            {
                if (Network == NetworkType.EthernetIP)
                {
                    return m_nodeAddressSync.SynchronizeParametersWithObject((DpiIPv4Address)address);
                }
                if (Network == NetworkType.DeviceNet || Network == NetworkType.ControlNet)
                {
                    return m_singleByteAddressSync.SynchronizeParametersWithObject((SingleByteAddress)address);
                }
            }
            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Offline with sync info, the gateway value goes to the gateway sync; otherwise this
        /// returns success with no change.
        /// </summary>
        public ResultInfo SyncGatewayAddress(DpiIPv4Address nodeAddress)
        {
            if (Node.Connection.IsWhollyOffline() && HasSyncInfo)
            {
                return m_gatewayAddressSync.SynchronizeParametersWithObject(nodeAddress);
            }
            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Offline with sync info, the subnet value goes to the subnet sync; otherwise this returns
        /// success with no change.
        /// </summary>
        public ResultInfo SyncSubnetAddress(DpiIPv4Address nodeAddress)
        {
            if (Node.Connection.IsWhollyOffline() && HasSyncInfo)
            {
                return m_subnetAddressSync.SynchronizeParametersWithObject(nodeAddress);
            }
            return ResultInfo.GetSuccessResult();
        }
        public ResultInfo SyncBootP(byte enable)
        {
            if (Node.Connection.IsWhollyOffline() && HasSyncInfo)
            {
            }
            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Maps the raw value to a selection: 0 Parameters, 1 BootP, 2 DHCP. For example, 2 passes
        /// DHCP to the DHCP sync, while 5 returns an error result before the sync is touched. This
        /// is the reverse of the mapping in UpdateDHCP.
        /// </summary>
        public ResultInfo SyncDHCP(byte value)
        {
            if (Node.Connection.IsWhollyOffline() && HasSyncInfo)
            {
                DHCPSelection selection = DHCPSelection.Parameters;
                if (value == 0)
                {
                    selection = DHCPSelection.Parameters;
                }
                else if (value == 1)
                {
                    selection = DHCPSelection.BootP;
                }
                else if (value == 2)
                {
                    selection = DHCPSelection.DHCP;
                }
                else
                {
                    return new ResultInfo(new ResultInfoErrorText());
                }

                return m_dhcpSync.SynchronizeParametersWithObject(selection);
            }
            return ResultInfo.GetSuccessResult();
        }
    }
}
