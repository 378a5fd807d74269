/*
 * Connects the root node of a DPI device to the GUI's main-page and network-configuration
 * contracts. Setting DeviceRootNode does most of the work: it rebuilds the shown module ports,
 * binds the shared controls to the node, moves the PortsChanged subscription onto it and follows
 * its BaseCache chain. Port changes reported by the device are turned into GenericPortChange lists
 * and posted to the PortChange callback through ThreadInvoker. The network-config methods read
 * router data from each port to build address editors, then write the edited node addresses back.
 * QueryCommand gates file import and export on connection state and compatibility bits, and
 * ExecuteCommand runs them.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRIROTO.GUI.MainPage.DpiMainPage
{
    using System;
    using System.Runtime.InteropServices;
    using System.Drawing;

    using BRIROTO.DataModel;
    using BRIROTO.DataModel.UseFile;
    using BRIROTO.StdDrive.DPI;
    using BRIROTO.StdDrive.DPI.Node;
    using BRIROTO.StdDrive.DPI.DeviceInfo;
    using BRIROTO.StdDrive.DPI.Router;
    using BRIROTO.GUI.MainPage.IMainPage;
    using BRIROTO.GUI.Correlation.DpiScreens;
    using BRIROTO.BasicObjects;
    using ElnoVan;
    using BRIROTO.GUI.InfoControls.DpiInfoControls;
    using BRIROTO.GUI.PortVerification.DpiPortVerification;
    using BRIROTO.GUI.IBaseUserControl;
    using BRIROTO.GUI.Utilities;
    using BRIROTO.GUI.Correlation.MelvizaCorrelation;
    using DpiDataModel = BRIROTO.StdDrive.DPI.DeviceInfo;

	/// <summary>
	/// Serves one root node at a time; most members dereference DeviceRootNode, so it should be set
	/// to an IDpiNode before they are used.
	/// </summary>
	[Guid("96A5527E-5798-4AC8-A9E1-AC4B3B3E6911")]
	public class DpiMainPage : IMainPage, INetworkConfig
	{
		#region Member Variables
		// Win32Varaibles
		private IWin32Window m_Win32Window = null;

		// Model Values
		private IDpiNode m_DeviceRootNode = null;
		/// <summary>
		/// The setter fills this same list instance again rather than replacing it, so callers
		/// holding the reference returned by ModuleList see the new ports.
		/// </summary>
		private List<ModulePort> m_ModuleList = new List<ModulePort>();

		// Controls
		private Label m_TitleLabel = null;
		private ConnectButton m_ConnectButton = null;
		private Image_PortLocked m_testPortLockIcon = null;
		private Connected m_ConnectedLabel = null;

        /// <summary>
        /// Forwarded to the connect button by the NodeChange setter and again by
        /// SetupConnectButton.
        /// </summary>
        private Action<Node> m_NodeChange = null;
		private Action<List <GenericPortChange>> m_PortChange = null;

		/// <summary>
		/// Holds the last node reached by following BaseCache from the current root, or null when
		/// no DPI root is set; the setter also checks it before removing the old handler.
		/// </summary>
		private IDpiNode m_DeviceNodeBaseCache = null;

		/// <summary>
		/// Created once and reused; CanAddPage rebinds its root only when the root object has
		/// changed.
		/// </summary>
		TabPage_Add m_AddTabPage = new TabPage_Add();

		/// <summary>
		/// Set only by the host-taking constructor; the rest of the class reads the UdcHost
		/// property instead.
		/// </summary>
		private IUDCHost iUDCHost;

		#endregion

		#region Constructor
		/// <summary>
		/// UdcHost stays null with this constructor, so every ModulePort built later receives a
		/// null host.
		/// </summary>
		public DpiMainPage ()
		{
			m_ConnectButton = new ConnectButton ();
			m_TitleLabel = new Label ();
			m_ConnectedLabel = new Connected ();

			// The lock icon is a 24 by 24 picture that zooms to fill whatever cell it is docked
			// into.
			m_testPortLockIcon = new Image_PortLocked ();
			m_testPortLockIcon.Size =  new Size (24, 24);
			m_testPortLockIcon.Dock = DockStyle.Fill;
			m_testPortLockIcon.SizeMode = PictureBoxSizeMode.Zoom;
		}
		#endregion

        #region Constructor
        /// <summary>
        /// Performs the same control setup as the default constructor, and also stores the host
        /// that ModulePorts created in the DeviceRootNode setter and in DPIPortsChanged will
        /// receive.
        /// </summary>
        public DpiMainPage(IUDCHost iUDCHost)
        {
            this.iUDCHost = iUDCHost;
            UdcHost = iUDCHost;
            m_ConnectButton = new ConnectButton ();
            m_TitleLabel = new Label ();
            m_ConnectedLabel = new Connected ();

            m_testPortLockIcon = new Image_PortLocked ();
            m_testPortLockIcon.Size =  new Size (24, 24);
            m_testPortLockIcon.Dock = DockStyle.Fill;
            m_testPortLockIcon.SizeMode = PictureBoxSizeMode.Zoom;
        }
        #endregion

		#region IMainPage Implementation

		/// <summary>
		/// Determines if the current node will accept reconnection
		/// this requires checking that the new node has the same ports
		/// as the current node
        /// especially important is checking that there are no
        /// incompatible peripherals with ports shared by both nodes
		/// </summary>
		/// <param name="node">the new node</param>
		/// <returns>true if the current node accepts the new node</returns>
        public bool AcceptReconnection(INode node)
        {
            // The result comes from port verification of the current root node cast to IDpiNode,
            // with true passed as the second argument.
            return DpiPortVerificationGui.PassesPortVerification((IDpiNode)DeviceRootNode, true);
        }

		/// <summary>
		/// The Win32Window object for this process
		/// </summary>
		public IWin32Window Win32Window {
			get { return m_Win32Window; }
			// The value is also pushed to the connect button at once; SetupConnectButton copies it
			// again whenever the root changes.
			set { 
				m_Win32Window = value; 
				if (m_ConnectButton != null)
					m_ConnectButton.Win32Window = m_Win32Window;
			}
		}

		/// <summary>
		/// The page type Device bar components should link to
		/// </summary>
		public Type DevicePageType {
			// Device bar components link to DpiDevicePage for this client.
			get { return typeof(DpiDevicePage); }
		}

		/// <summary>
		/// <for DSABuilder use only> <para> When building multiple device pages off a single main page
		/// this host must be set from the UserDeviceCache.getHost method
		/// <para> 
		/// This host MUST contain a root scanner host
		/// For single device clients, it may contain a single page host which has root device node as its device cache
		/// This should typically not contain wires
		/// </summary>
        public IUDCHost UdcHost
        {
            // Auto-property, assigned only by the host-taking constructor or by an outside caller.
            get; set;
        }

		/// <summary>
		/// The root device of this client
		/// </summary>
		public INode DeviceRootNode {

			// The stored node is returned through an as-cast to Node, so an IDpiNode that is not a
			// Node reads back as null and is treated as absent by the setup methods.
			get { return m_DeviceRootNode as Node; }
			set {
                // Keeps the previous root so its PortsChanged handler can be detached before the
                // field is overwritten.
                var deviceRoot = m_DeviceRootNode;
                if (m_DeviceNodeBaseCache != null && m_PortsChangedEventForCurrentDeviceRootNode != null)
                {
                    deviceRoot.PortsChanged -= m_PortsChangedEventForCurrentDeviceRootNode;
                    m_PortsChangedEventForCurrentDeviceRootNode = null;
                }

                // Any value that is not an IDpiNode, null included, clears the root; in that
                // branch ModuleList is not cleared and keeps the previous root's ports.
                if (value is IDpiNode)
                {
                    m_DeviceRootNode = value as IDpiNode;

                    // Add Needed Modules to list
                    m_ModuleList.Clear();
                    foreach (DpiPort port in m_DeviceRootNode.Ports.Values)
                    {
                        // Each port becomes a ModulePort whose flag is true when the node's
                        // primary module is the same object as the port's Real or Virtual module;
                        // a port whose Virtual object is the primary module gets true even if Real
                        // is a different object.
                        m_ModuleList.Add(new ModulePort(port.Number, ReferenceEquals(port.Node.PrimaryModule, port.Real) || ReferenceEquals(port.Node.PrimaryModule, port.Virtual), port, port.Node, UdcHost));
                    }
                }
                else
                {
                    m_DeviceRootNode = null;
                }
                // Setup Controls
                SetupTitleLabel();
                SetupConnectButton();
                SetupConnectedLabel();
                SetupSecurityImage();
                // Reads the node back through the getter, so a new subscription is made only when
                // the node is both an IDpiNode and a Node.
                deviceRoot = DeviceRootNode as IDpiNode;

                if (deviceRoot != null)
                {
                    deviceRoot = DeviceRootNode as IDpiNode;
                    // The delegate is kept in a field so the same instance can later be removed,
                    // either here or in CustomDispose.
                    m_PortsChangedEventForCurrentDeviceRootNode = DPIPortsChanged;
                    deviceRoot.PortsChanged += m_PortsChangedEventForCurrentDeviceRootNode;
                    m_DeviceNodeBaseCache = deviceRoot;

                    // Walks BaseCache links to the end; for a chain root, A, B with B.BaseCache
                    // null, the cache field ends up holding B.
                    while (m_DeviceNodeBaseCache.BaseCache != null)
                    {
                        m_DeviceNodeBaseCache = m_DeviceNodeBaseCache.BaseCache;
                    }
                }
                else
                {
                    m_DeviceNodeBaseCache = null;
                }

            }
		}

		/// <summary>
		/// The list of ports to be displayed on this client
		/// </summary>
		public List <ModulePort> ModuleList {
			get { return m_ModuleList; }
		}
		
		/// <summary>
		/// The control title field
		/// </summary>
		public Label TitleLabel {
			get { return m_TitleLabel; }
		}

		/// <summary>
		/// The connect button
		/// </summary>
		public Button ConnectButton {
			get { return m_ConnectButton; }
		}

		/// <summary>
		/// The connection status message
		/// </summary>
		public Label ConnectedLabel {
			get { return m_ConnectedLabel; }
		}

		/// <summary>
		/// The security location image
		/// </summary>
		public PictureBox LockedImage {
			get { return m_testPortLockIcon; }
		}

		/// <summary>
		/// Called when the node changes in the control
		/// </summary>
		public Action<Node> NodeChange {
			get { return m_NodeChange; }
			set { 
				m_NodeChange = value;
				if (m_ConnectButton != null)
					m_ConnectButton.CallWhenNodeChange = m_NodeChange;
			}
		}

		/// <summary>
		/// Called when the port map has changed
		/// </summary>
		public Action<List <GenericPortChange>> PortChange {
			get { return m_PortChange; }
			// Invoked from DPIPortsChanged through ThreadInvoker; unlike NodeChange, it is not
			// forwarded to any control.
			set { m_PortChange = value;	}
		}

		public bool CanAddPage
		{
			get
			{
				// This is a reference comparison, so the add page is rebound only when the root
				// object changes, while RefreshInformation runs on every query.
				if (DeviceRootNode != m_AddTabPage.DeviceRootNode) 
				          m_AddTabPage.DeviceRootNode = DeviceRootNode;
				m_AddTabPage.RefreshInformation();
				// A page can be added only while the root is not connected and the refreshed add
				// page reports available peripherals.
				return !DeviceRootNode.Connection.IsConnected && m_AddTabPage.AvailablePeripherals;
			}
		}

		/// <summary>
		/// The Add Peripheral
		/// </summary>
		public TabPage AddTabPage {
			get { return m_AddTabPage; }
		}

		#endregion

        #region Implemented Methods

        /// <summary>
        /// Dispose all dpi peripheral watch guis and managed resources.
        /// </summary>
		public void CustomDispose()
		{
            // Removes only the handler this class attached and nulls the field, so a second call
            // does nothing.
            if (m_DeviceRootNode != null && m_PortsChangedEventForCurrentDeviceRootNode != null) 
            { 
                m_DeviceRootNode.PortsChanged -= m_PortsChangedEventForCurrentDeviceRootNode;
                m_PortsChangedEventForCurrentDeviceRootNode = null;
            }
        }

        /// <summary>
        /// Perform delete of peripheral in control bar
        /// </summary>
        /// <param name="slot">the current port being deleted</param>
        public void DeleteSlot(int slot)
        {
            // GetDelete only prepares the confirmation data for the slot; nothing is removed until
            // the user confirms.
            ResponseMessage<IDpiDeletePeripheral> result = (DeviceRootNode as IDpiNode).PortManagement.GetDelete(slot);

            // Check Verify Message
            if (result.ResponseData != null && result.ResponseData != null)
            {
                IDpiDeletePeripheral dpiData = result.ResponseData;
                DialogResult yesNo = DialogResult.Cancel;
                // The answer starts as Cancel, and only OK from the localized box passes the same
                // data object on to DoDisplace.
                yesNo = MessageBoxLocalized.Show(Win32Window, dpiData.ModificationMessage, BRIROTO.GUI.MainPage.DpiMainPage.Properties.Resources.DeleteTitle, MessageBoxButtons.OKCancel);
                if (yesNo == DialogResult.OK)
                {
                    (DeviceRootNode as IDpiNode).PortManagement.DoDisplace(dpiData);
                }
            }
        }
        
        public void DisconnectWithoutUpload()
        {
            // Disconnects without an upload and without allowing cancel, using the current process
            // window rather than Win32Window, and reports node changes to NodeChange.
            Disconnect(false, false, Win32WindowWrapper.CurrentProcessWindow, NodeChange);
        }

        public ControlBarWpf CreateControlBar(ModulePort currentModulePort)
        {
            // Control bars are built only for DPI ports; any other module yields null.
            if (currentModulePort.Module is DpiPort)
            {
                Module module = currentModulePort.Node.PrimaryModule;

                IDpiDeviceInfoClass devInfo;
                // Whether the lookup succeeded is judged by the IsNotNull check that follows, not
                // by the return value.
                module.Data_TryGetValue(out devInfo);

                // All five conditions must hold: device info is present, the SupportsIEEE754
                // constant option bit is clear, the node is online, the last-read support bits are
                // not boot mode, and the node is connected; otherwise the method falls through to
                // null.
                if (devInfo.IsNotNull() &&
                    !devInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.SupportsIEEE754) &&
                    module.Node.Connection.IsOnline &&
                    !DpiInterpreter.IsInBootMode(devInfo.SupportBits.LastRead.Value_Data) &&
                    module.Node.Connection.IsConnected
                    )
                {
                    DpiControlBarToolBar controlBar = new DpiControlBarToolBar();
                    controlBar.Dock = DockStyle.Fill;
                    controlBar.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
                    controlBar.Visible = false; // Default Not Visable, Tabs are responsible for display

                    // If the toolbar cannot build itself for this port, it is discarded and null
                    // is returned.
                    if (controlBar.CreateControlBar(currentModulePort))
                    {
                        return controlBar;
                    }
                }
            }
            return null;
        }

        public ResultInfo Disconnect(bool uploadRequested, bool allowCancel, IWin32Window topWindow, Action<Node> nodeChanged)
        {
            // The whole disconnect flow, including upload and cancel handling, is delegated to
            // DpiModalProcess for the current root, and its ResultInfo is returned unchanged.
            return DpiModalProcess.Disconnect((IDpiNode)DeviceRootNode, uploadRequested, allowCancel, topWindow, nodeChanged);
        }

        /// <inheritdoc />
        public BRIROTO.DataModel.Module GetModuleForModulePort(ModulePort modulePort)
        {
            // The direct cast throws InvalidCastException if the module is not a DpiPort;
            // otherwise the Real module is returned when present, else the Virtual one.
            BRIROTO.StdDrive.DPI.DpiPort port = (BRIROTO.StdDrive.DPI.DpiPort)modulePort.Module;
            return port.Real ?? port.Virtual;
        }
        #endregion Implemented Methods

        #region Exposed Events
        /// <summary>
        /// The accessors forward to DpiModalProcess.DeleteNode, reached through the type name, so
        /// handlers join that shared event rather than one per page and must be removed to be
        /// detached.
        /// </summary>
        public event EventHandler<EventArgs<INode>> DeleteRequested
        {
            add
            {
                DpiModalProcess.DeleteNode += value;
            }
            remove
            {
                DpiModalProcess.DeleteNode -= value;
            }
        }
        public bool VerifyConnection()
        {
            // Only a root that is both connected and online is verified; a disconnected or offline
            // root returns true without any check.
            if (DeviceRootNode.Connection.IsConnected && DeviceRootNode.Connection.IsOnline && !DpiPortVerificationGui.PassesPortVerification((IDpiNode)DeviceRootNode))
            {
                return false;
            }

            return true;
        }
        #endregion Exposed Events

        #region Generic IDpiMainpage Methods
        /// <summary>
        /// Setup title label text
        /// </summary>
        void SetupTitleLabel()
        {
            if (DeviceRootNode == null)
                return;
            DpiDataModel.IDpiDeviceInfoClass deviceInfo = (DeviceRootNode as IDpiNode).PrimaryModule.Data_GetValue<DpiDataModel.IDpiDeviceInfoClass>();

            /* Title Label setup */
            m_TitleLabel.Text = DeviceRootNode.Name;
            // Keeps the current font family at size 14; a new Font object is created each time the
            // root is set.
            m_TitleLabel.Font = new Font(m_TitleLabel.Font.FontFamily, 14);
            m_TitleLabel.AutoSize = true;
            m_TitleLabel.AutoEllipsis = true;
            // With mnemonics off, an ampersand in the node name is shown literally instead of
            // marking an access key.
            m_TitleLabel.UseMnemonic = false;
        }

        /// <summary>
        /// Setup connect button
        /// </summary>
        void SetupConnectButton()
        {
            if (DeviceRootNode == null)
                return;
            // Connect Button
            m_ConnectButton.DeviceRootNode = DeviceRootNode;
            // GrowAndShrink together with AutoSize lets the button resize to fit its content in
            // both directions.
            m_ConnectButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_ConnectButton.AutoSize = true;
            // The current NodeChange and Win32Window are copied again, so the button is up to date
            // even if they were set before the root.
            m_ConnectButton.CallWhenNodeChange = NodeChange;
            m_ConnectButton.Win32Window = Win32Window;
        }

        /// <summary>
        /// Setup connected label with properties
        /// </summary>
        void SetupConnectedLabel()
        {
            if (DeviceRootNode == null)
                return;
            m_ConnectedLabel.DeviceRootNode = DeviceRootNode;
            // Anchor None keeps the label positioned relative to the centre of its container
            // instead of tied to an edge.
            m_ConnectedLabel.Anchor = AnchorStyles.None;
        }

        /// <summary>
        /// Setup security image with node
        /// </summary>
        void SetupSecurityImage()
        {
            if (DeviceRootNode == null)
                return;
            // The lock image reads its state from the root node it is given here.
            m_testPortLockIcon.DeviceRootNode = DeviceRootNode;
        }
        #endregion

        #region Port Change

        /// <summary>
        /// Holds the delegate currently attached to the root's PortsChanged event; null means
        /// nothing is attached.
        /// </summary>
        private EventHandler<DpiPortsChanged> m_PortsChangedEventForCurrentDeviceRootNode = null;

        /// <summary>
        /// Port change event handler.
        /// Create new generic port changes when a port change is detected on the device
        /// </summary>
        /// <param name="sender">rootnode</param>
        /// <param name="e">containing the changes</param>
        void DPIPortsChanged(object sender, DpiPortsChanged e)
        {
            try
            {
                List<GenericPortChange> portChanges = new List<GenericPortChange>();
                foreach (DpiPortChange change in e.ChangedPorts)
                {
                    GenericPortChange portchange = new GenericPortChange();
                    portchange.nNewPort = change.NewPort;
                    portchange.nOldPort = change.OriginalPort;
                    // The port at the new number may be missing, in which case the ModulePort
                    // below gets a null port and a null node.
                    DpiPort port = (DeviceRootNode as IDpiNode).GetPort(change.NewPort);
                    // Here the primary flag compares the primary module's Index with the new port
                    // number, unlike the reference check in the setter; with primary index 1 and a
                    // change to port 1 the flag is true.
                    portchange.NewModulePort = new ModulePort(change.NewPort, (DeviceRootNode as IDpiNode).PrimaryModule.Index == change.NewPort, port, port == null ? null : port.Node, UdcHost);
                    portChanges.Add(portchange);
                }
                // The list is posted asynchronously to m_PortChange; any exception raised while
                // building or posting it, including one from an unset PortChange, is dropped by
                // the empty catch, and no list is delivered.
                ThreadInvoker.BeginInvoke(new Action<List<GenericPortChange>>(m_PortChange), portChanges);
            }
            catch { }
        }
        #endregion Port Change
        #region INetworkConfig Implementation

        
        public List<INetworkConfigData> GetNetworkConfigControls(List<NodeAddress> usedAddresses)
        {
            // Gets one entry for each port whose default module has both device info and router
            // data and whose network is EthernetIP, ControlNet or DeviceNet; all other ports add
            // nothing.
            List<INetworkConfigData> result = new List<INetworkConfigData>();
            IDpiNode node = DeviceRootNode as IDpiNode;
            
            foreach (KeyValuePair<byte,DpiPort> kp in node.Ports)
            {
                DpiDataModel.IDpiDeviceInfoClass deviceInfo;
                IDpiRouter router;
                
                if (kp.Value.DefaultModule.Data_TryGetValue<DpiDataModel.IDpiDeviceInfoClass>(out deviceInfo) &&
                    kp.Value.DefaultModule.Data_TryGetValue<IDpiRouter>(out router)
                    )
                {
                    if(router.Network == NetworkType.EthernetIP )
                    {
                        // The label has the form "Port 2: " followed by the device description.
                        string name = "Port " + kp.Key.ToString() + ": " + deviceInfo.DeviceDescription;
                        
                        DpiIPv4Address deviceAddressDpi = (DpiIPv4Address)router.NetworkNodeAddress.LastRead.Value_Data;
                        IPv4Address deviceAddress = new IPv4Address(){
                            IPAddressByte0 = deviceAddressDpi.IPAddressByte0,
                            IPAddressByte1 = deviceAddressDpi.IPAddressByte1,
                            IPAddressByte2 = deviceAddressDpi.IPAddressByte2,
                            IPAddressByte3 = deviceAddressDpi.IPAddressByte3
                        };
                        
                        // Starting from the device's last-read address, NodeAddress supplies the
                        // next address not taken in usedAddresses.
                        deviceAddress =NodeAddress.GetNextAvailableIPAddress(deviceAddress, usedAddresses);
                             
                        // The same local is reused for the mask and then the gateway, with the
                        // four bytes copied into a new IPv4Address each time.
                        deviceAddressDpi = (DpiIPv4Address)router.NetworkMask.LastRead.Value_Data;
                        IPv4Address netmask = new IPv4Address(){
                            IPAddressByte0= deviceAddressDpi.IPAddressByte0,
                            IPAddressByte1 = deviceAddressDpi.IPAddressByte1,
                            IPAddressByte2 = deviceAddressDpi.IPAddressByte2,
                            IPAddressByte3 = deviceAddressDpi.IPAddressByte3
                        };
                        
                        deviceAddressDpi = (DpiIPv4Address)router.GatewayAddress.LastRead.Value_Data;
                        IPv4Address gateway = new IPv4Address(){
                            IPAddressByte0= deviceAddressDpi.IPAddressByte0,
                            IPAddressByte1 = deviceAddressDpi.IPAddressByte1,
                            IPAddressByte2 = deviceAddressDpi.IPAddressByte2,
                            IPAddressByte3 = deviceAddressDpi.IPAddressByte3
                        };
                        
                        BRIROTO.GUI.Utilities.EthernetIPEditControl entry = new BRIROTO.GUI.Utilities.EthernetIPEditControl();
                        // The port is handed to the editor as its user token so ApplyNetworkValues
                        // can find the router again.
                        entry.Initialize(deviceAddress, netmask, gateway, 
                                                    NodeAddress.EthernetIPNodeTypeGuid, kp.Value);
                        result.Add(new NetworkConfigData(entry, name));
                    }
                    else if(router.Network == NetworkType.ControlNet )
                    {
                        // The limits come straight from the router; each cast throws if the value
                        // is not a SingleByteAddress.
                        byte min = ((SingleByteAddress)router.MinNodeAddress).Value;
                        byte max = ((SingleByteAddress)router.MaxNodeAddress).Value;
                        // The proposed address is worked out from the last-read node address, the
                        // min and max limits and the addresses already used, keyed by the
                        // ControlNet type guid.
                        byte controlNetAddress = NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.ControlNetNodeTypeGuid, ((SingleByteAddress)router.NetworkNodeAddress.LastRead.Value_Data).Value, min, max, usedAddresses);
                        BRIROTO.GUI.Utilities.SingleByteAddressEditControl entry = new BRIROTO.GUI.Utilities.SingleByteAddressEditControl();
                        entry.Initialize(controlNetAddress, min, max, 
                                                    NodeAddress.ControlNetNodeTypeGuid, kp.Value);
                        result.Add(new NetworkConfigData(entry, "Port " + kp.Key.ToString() + ": " + deviceInfo.DeviceDescription));
                    }
                    else if (router.Network == NetworkType.DeviceNet)
                    {
                        // Follows the same steps as the ControlNet branch, differing only in the
                        // DeviceNet type guid passed to NodeAddress and to the editor.
                        byte min = ((SingleByteAddress)router.MinNodeAddress).Value;
                        byte max = ((SingleByteAddress)router.MaxNodeAddress).Value;
                        byte deviceNetAddress = NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.DeviceNetNodeTypeGuid, ((SingleByteAddress)router.NetworkNodeAddress.LastRead.Value_Data).Value, min, max, usedAddresses);
                        BRIROTO.GUI.Utilities.SingleByteAddressEditControl entry = new BRIROTO.GUI.Utilities.SingleByteAddressEditControl();
                        entry.Initialize(deviceNetAddress, min, max, 
                                                    NodeAddress.DeviceNetNodeTypeGuid, kp.Value);
                        result.Add(new NetworkConfigData(entry, "Port " + kp.Key.ToString() + ": " + deviceInfo.DeviceDescription));
                    }
                }
            }
            return result;
        }

        
        public void ApplyNetworkValues(List<INetworkConfigData> controls)
        {
            // Works by editor type: single-byte editors and EthernetIP editors are handled, and
            // any other control is skipped.
            foreach (INetworkConfigData data in controls)
            {
                if (data.Control is BRIROTO.GUI.Utilities.SingleByteAddressEditControl)
                {
                    BRIROTO.GUI.Utilities.SingleByteAddressEditControl control =
                        (BRIROTO.GUI.Utilities.SingleByteAddressEditControl)data.Control;

                    // The user token is the DpiPort set in Initialize; entries without a port or
                    // whose default module no longer has router data are skipped.
                    DpiPort port = control.UserToken as DpiPort;
                    IDpiRouter router;
                    if (port.IsNotNull() && port.DefaultModule.Data_TryGetValue(out router))
                    {
                        SingleByteAddress address = new SingleByteAddress((byte)control.Value);
                        // Only the node address is written back, one high-priority write per entry
                        // in list order.
                        router.NetworkNodeAddress.SynchronousWrite(address, MessagePriority.High);
                    }
                }
                else if (data.Control is BRIROTO.GUI.Utilities.EthernetIPEditControl)
                {
                    BRIROTO.GUI.Utilities.EthernetIPEditControl control =
                        (BRIROTO.GUI.Utilities.EthernetIPEditControl)data.Control;

                    DpiPort port = control.UserToken as DpiPort;
                    IDpiRouter router;
                    if (port.IsNotNull() && port.DefaultModule.Data_TryGetValue(out router))
                    {
                        // Only the IP address is written; the netmask and gateway shown in the
                        // editor are not sent.
                        DpiIPv4Address anAddress = new DpiIPv4Address(control.IPAddress.IPAddressByte0, control.IPAddress.IPAddressByte1, control.IPAddress.IPAddressByte2, control.IPAddress.IPAddressByte3, 4);
                        router.NetworkNodeAddress.SynchronousWrite(anAddress, MessagePriority.High);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void ExecuteCommand(GeneralCommandTypes command)
        {
            switch (command)
            {
                case GeneralCommandTypes.ImportFile:
                    {
                        {
                            // Import works on the port holding the primary module; this method
                            // does no connection check of its own, since QueryCommand allows
                            // import only when wholly offline.
                            DpiPort dpiPort = m_DeviceRootNode.GetPort(m_DeviceRootNode.PrimaryModule, out _);
                            DpiImportFile importFile = new DpiImportFile();

                            importFile.ImportData(dpiPort, this.UdcHost);
                        }
                        break;
                    }
                case GeneralCommandTypes.ExportFile:
                    {
                        // When the device is not wholly offline, its data is uploaded first, and a
                        // failed upload shows the error and skips the export; when it is wholly
                        // offline, the primary module is exported as it stands.
                        if (m_DeviceRootNode.Connection.IsWhollyOffline() == false)
                        {
                            DpiPort dpiPort = m_DeviceRootNode.GetPort(m_DeviceRootNode.PrimaryModule, out _);
                            DpiModalProcess standardUploadInveractive = new DpiModalProcess();
                            var result = standardUploadInveractive.StandardUpload(dpiPort, Win32Window, m_DeviceRootNode.Description, true, UdcHost);

                            if (result.IsSuccess == false)
                            {
                                TaskManager.ShowIfError(result, Win32Window);
                                break;
                            }
                        }

                        {
                            ExportFile exportFile = new ExportFile();

                            exportFile.ExportData(m_DeviceRootNode.PrimaryModule, this.UdcHost);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <inheritdoc />
        public bool QueryCommand(GeneralCommandTypes command)
        {
            switch (command)
            {
                case GeneralCommandTypes.ImportFile:
                    {
                        // Import is offered only when the connection is wholly offline.
                        if(m_DeviceRootNode.Connection.IsWhollyOffline() == false)
                        {
                            return false;
                        }

                        DpiPort port = this.m_DeviceRootNode.GetPort(m_DeviceRootNode.PrimaryModule, out _);

                        // CanImportExport returns import compatibility in its first out parameter
                        // and export compatibility in its second; each case reads only its own.
                        DpiImportFile.CanImportExport(port, out NodeCompatibility compatibility, out _);

                        // The Successful bit must be set; any other outcome disables the command.
                        if (compatibility.IsBitSetUInt32(NodeCompatibility.Successful) == false)
                        {
                            return false;
                        }

                        return true;
                    }
                case GeneralCommandTypes.ExportFile:
                    {
                        DpiPort port = this.m_DeviceRootNode.GetPort(m_DeviceRootNode.PrimaryModule, out _);

                        DpiImportFile.CanImportExport(port, out _, out NodeCompatibility compatibility);

                        if (compatibility.IsBitSetUInt32(NodeCompatibility.Successful) == false)
                        {
                            return false;
                        }

                        return true;
                    }
                default:
                    // Commands other than import and export are never offered.
                    return false;
            }
        }

        #endregion INetworkConfig Implementation
    }
}
