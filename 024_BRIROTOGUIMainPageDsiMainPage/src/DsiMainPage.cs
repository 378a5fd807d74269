/*
 * Adapts a DSI device node to the main page and network-configuration interfaces. Assigning
 * DeviceRootNode rebuilds the module port list, prepares the title label, connect button and
 * connected label, and subscribes to the node's PortsChanged event. Each port change is then
 * translated into GenericPortChange items and passed asynchronously to the PortChange callback.
 * The class also builds address editors for EtherNet/IP, ControlNet and DeviceNet router ports and
 * writes the edited values back. Slot deletion, control bars, disconnecting and import/export
 * commands all act on the same root node. UdcHost, Win32Window and NodeChange should be set before
 * DeviceRootNode, because the setter copies them into the module ports and the connect button.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Correlation.DsiScreens;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.Router;
using BRIROTO.GUI.MainPage.IMainPage;
using System.Drawing;
using ElnoVan;
using BRIROTO.GUI.InfoControls.DsiInfoControls;
using BRIROTO.GUI.Correlation.MelvizaCorrelation;
using BRIROTO.DataModel.UseFile;


namespace BRIROTO.GUI.MainPage.DsiMainPage
{
  /// <summary>
  /// The fixed GUID is this class's COM identity; changing it gives the class a different identity
  /// for COM clients.
  /// </summary>
  [Guid("6C5117FA-4254-4BD9-835C-07E76350A7B3")]
  public class DsiMainPage : IMainPage.IMainPage, INetworkConfig
  {
    #region Construction

    private IWin32Window              m_Win32Window;
    /// <summary>
    /// Holds the current root only when it is an IDsiNode; otherwise it is null.
    /// </summary>
    private IDsiNode                  m_DeviceRootNode;
    /// <summary>
    /// Rebuilt from the node's ports each time a DSI root node is assigned.
    /// </summary>
    private List<ModulePort>          m_ModuleList               = new List<ModulePort>();
    private Label                     m_TitleLabel;
    private ConnectButton             m_ConnectButton;
    private Connected                 m_ConnectedLabel;
    
    private Action<Node>              m_NodeChange;
    private Action<List<GenericPortChange>> m_PortChange;
    private ThreadInvoker             m_mainInvoker              = ThreadInvoker.Current;
    /// <summary>
    /// Created once; its DeviceRootNode is synchronized lazily in CanAddPage.
    /// </summary>
    private TabPage_Add               m_AddTabPage               = new TabPage_Add();

    /// <summary>
    /// Required by com
    /// </summary>
    public DsiMainPage()
    {
      m_ConnectButton = new ConnectButton();
      m_TitleLabel = new Label();
      m_ConnectedLabel = new Connected();
    }

    public DsiMainPage(IBaseUserControl.IUDCHost iUDCHost)
    {
      this.iUDCHost = iUDCHost;
      // Only the private iUDCHost field and the button receive this host; the public UdcHost
      // auto-property, which module ports and import/export use, is separate and is not set here.
      m_ConnectButton = new ConnectButton(this.iUDCHost);
      m_TitleLabel = new Label();
      m_ConnectedLabel = new Connected();
    }
    #endregion Construction

    public bool AcceptReconnection(INode node)
    {
      // Any node is accepted for reconnection, with no check.
      return true;
    }

    #region IMainPage

    public IWin32Window Win32Window
    {
      set
      {
        m_Win32Window = value;
        // Pushes the window to the existing button so later changes reach it; SetupConnectButton
        // copies it again whenever the root changes.
        if (m_ConnectButton != null)
          m_ConnectButton.Win32Window = m_Win32Window;
      }
      get { return m_Win32Window; }
    }

    public Type DevicePageType
    {
      get { return typeof(DsiDevicePage); }
    }
    private IBaseUserControl.IUDCHost iUDCHost;
    public IBaseUserControl.IUDCHost UdcHost { get; set; }

    public INode DeviceRootNode
    {
      set
      {
        // Unsubscribes from the previous root before replacing it, so reassigning the same node
        // does not leave two subscriptions.
        if (m_DeviceRootNode != null)
        {
          m_DeviceRootNode.PortsChanged -= DSIPortsChanged;
        }
        if (value is IDsiNode)
        {
          // Only the DSI branch clears and refills the module list; after a non-DSI value, the
          // list keeps its previous entries.
          m_DeviceRootNode = value as IDsiNode;

          m_ModuleList.Clear();
          foreach (Module aModule in m_DeviceRootNode.Ports.Values)
          {
            // One ModulePort per port entry, flagged as primary when the module is the node's
            // PrimaryModule; UdcHost is read at this moment.
            m_ModuleList.Add(new ModulePort(m_DeviceRootNode.GetPort(aModule), m_DeviceRootNode.PrimaryModule == aModule, aModule, aModule.Node, UdcHost));
          }
        }
        else
        {
          m_DeviceRootNode = null;
        }
        // The connect-button and connected-label setups return early on a null root; the title
        // label only has its border reset.
        SetupTitleLabel();
        SetupConnectButton();
        SetupConnectedLabel();

        // Reads back through the getter, which casts to Node, so the subscription happens only
        // when the root is both an IDsiNode and a Node.
        IDsiNode aDsiNode = DeviceRootNode as IDsiNode;
        if (aDsiNode != null)
        {
          aDsiNode.PortsChanged += DSIPortsChanged;
        }
      }
      get { return m_DeviceRootNode as Node; }
    }

    public List<ModulePort> ModuleList
    {
      get { return m_ModuleList; }
    }

    public Label TitleLabel
    {
      get { return m_TitleLabel; }
    }

    public Button ConnectButton
    {
      get { return m_ConnectButton; }
    }

    public Label ConnectedLabel
    {
      get { return m_ConnectedLabel; }
    }

    public PictureBox LockedImage
    {
      // This page provides no locked-state image.
      get { return null; }
    }

    public Action<Node> NodeChange
    {
      set
      {
        m_NodeChange = value;
        // Keeps the button's callback in step with the page's callback.
        if (m_ConnectButton != null)
          m_ConnectButton.CallWhenNodeChange = m_NodeChange;
      }
      get { return m_NodeChange; }
    }

    public Action<List<GenericPortChange>> PortChange
    {
      // Invoked from DSIPortsChanged with the list of translated port changes.
      set { m_PortChange = value; }
      get { return m_PortChange; }
    }

    public TabPage AddTabPage
    {
      get
      {
        return m_AddTabPage;
      }
    }

    /// <summary>
    /// The add page is shown while the device is not connected and has peripherals to add (as the DPI main page).
    /// </summary>
    public bool CanAddPage
    {
      get
      {
        // Re-points the add page only when the root has changed, but refreshes its information on
        // every query. For example, a connected device yields false whatever peripherals are
        // available.
        if (DeviceRootNode != m_AddTabPage.DeviceRootNode)
          m_AddTabPage.DeviceRootNode = DeviceRootNode;
        m_AddTabPage.RefreshInformation();
        return !DeviceRootNode.Connection.IsConnected && m_AddTabPage.AvailablePeripherals;
      }
    }
    
    /// <summary>
    /// No resources need releasing here.
    /// </summary>
    public void CustomDispose()
    {
    }


    public void DeleteSlot(int slot)
    {
      // Asks module management what deleting this slot would change; on failure, the error is
      // shown and nothing is deleted.
      ResponseMessage<IDsiDeletePeripheral> possibleDeletions = (DeviceRootNode as IDsiNode).ModuleManagement.GetDelete(slot);
      if (!possibleDeletions.ResultInfo.IsSuccess)
      {
        TaskManager.ShowIfError(possibleDeletions.ResultInfo, m_Win32Window);
        return;
      }
      IDsiDeletePeripheral aDelete = possibleDeletions.ResponseData;

      System.Windows.Forms.DialogResult rslt = System.Windows.Forms.DialogResult.Cancel;

      // The user sees the deletion's modification message and must confirm with OK.
      rslt = MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, aDelete.ModificationMessage, global::BRIROTO.GUI.MainPage.DsiMainPage.Properties.Resources.DeleteTitle, System.Windows.Forms.MessageBoxButtons.OKCancel);

      if (rslt ==  System.Windows.Forms.DialogResult.OK)
      {
        // The deletion plan is carried out only after confirmation, and any failure is reported to
        // the user.
        ResultInfo aDeletePerformaed = (DeviceRootNode as IDsiNode).ModuleManagement.DoDisplace(aDelete);
        TaskManager.ShowIfError(aDeletePerformaed, m_Win32Window);
      }
    }

    /// <summary>
    /// Create the controlbar, if necessary.  Return null if not.
    /// </summary>
    /// <param name="currentModulePort"></param>
    /// <returns></returns>
    public ControlBarWpf CreateControlBar(ModulePort currentModulePort)
    {
      // A control bar is produced only for a DSI drive module: device info present, NonDrive
      // support bit clear, IsDrive true, and the connection both online and connected.
      Module aPort = (Module)currentModulePort.Module;

      if (aPort != null && aPort.Node is IDsiNode)
      {
        //Is this a digital drive?
        IDsiDeviceInfo devInfo = null;
        // When the data is missing, devInfo stays null, and the IsNotNull check below then skips
        // the control bar.
        aPort.Data_TryGetValue<IDsiDeviceInfo>(out devInfo);
        IDsiNode aDsiNode = aPort.Node as IDsiNode;

        if (devInfo.IsNotNull() == true && EnumHelper.IsBitSetUInt16(devInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.NonDrive) == false
          && aDsiNode.IsDrive(aPort.ModuleID) == true && aPort.Node.Connection.IsOnline == true && aPort.Node.Connection.IsConnected == true)
        {
          DsiControlBarToolBar currentControlBar = new DsiControlBarToolBar();
          // If the toolbar cannot build itself for this port, the method falls through and returns
          // null.
          if (currentControlBar.CreateControlBar(currentModulePort) == true)
            return currentControlBar;
        }
      }
      return null;
    }

    public ResultInfo Disconnect(bool uploadRequested, bool allowCancel, IWin32Window topWindow, Action<Node> nodeChanged)
    {
      // Disconnecting is delegated entirely to ModalProcess for this root node.
      return ModalProcess.Disconnect(DeviceRootNode as IDsiNode, uploadRequested, allowCancel, topWindow, nodeChanged);
    }
    
    /// <summary>
    /// Returns the module for the given port.
    /// </summary>
    /// <param name="modulePort"></param>
    /// <returns></returns>
    public Module GetModuleForModulePort(ModulePort modulePort)
    {
      return (Module)modulePort.Module;
    }

    public event EventHandler<ElnoVan.EventArgs<INode>> DeleteRequested
    {
      // Handlers are attached to ModalProcess.DeleteNode rather than to this instance, so every
      // page that subscribes shares the same event source.
      add    { ModalProcess.DeleteNode += value; }
      remove { ModalProcess.DeleteNode -= value; }
    }
    #endregion IMainPage

    public bool VerifyConnection()
    {
      // The connection is always reported as verified.
      return true;
    }

    /// <summary>
    /// Setup the title label
    /// </summary>
    private void SetupTitleLabel()
    {
      // The border is reset even when there is no root node.
      m_TitleLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
      if (DeviceRootNode == null) return;
      IDsiDeviceInfo aDeviceInfo = (DeviceRootNode as IDsiNode).PrimaryModule.Data_GetValue<IDsiDeviceInfo>();

      m_TitleLabel.Text = DeviceRootNode.Name;
      // Keeps the current font family and sets the size to 14 points.
      m_TitleLabel.Font = new System.Drawing.Font(m_TitleLabel.Font.FontFamily, 14);

      m_TitleLabel.AutoSize = true;
      m_TitleLabel.AutoEllipsis = true;
      // Disables mnemonics so an '&' in a node name is shown literally instead of underlining the
      // next character.
      m_TitleLabel.UseMnemonic = false;
    }

    /// <summary>
    /// Setup the connect button
    /// </summary>
    private void SetupConnectButton()
    {
      if (DeviceRootNode == null) return;

      m_ConnectButton.DeviceRootNode = DeviceRootNode;
      m_ConnectButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      m_ConnectButton.AutoSize = true;
      // Copies the current callback and window; their setters keep the button updated after this.
      m_ConnectButton.CallWhenNodeChange = NodeChange;
      m_ConnectButton.Win32Window = Win32Window;
    }

    /// <summary>
    /// Setup the connected ready label
    /// </summary>
    private void SetupConnectedLabel()
    {
      // Without a root node, the label keeps its previous node binding.
      if (DeviceRootNode == null) return;

      m_ConnectedLabel.DeviceRootNode = DeviceRootNode;
      m_ConnectedLabel.Anchor = AnchorStyles.None;
    }

    private void DSIPortsChanged(object sender, PortsChanged e)
    {
      try
      {
        // Builds one GenericPortChange for each changed port, carrying the old and new port
        // numbers and a fresh ModulePort for the new port.
        List<GenericPortChange> anArg = new List<GenericPortChange>();
        foreach (PortChange p in e.ChangedPorts)
        {
          GenericPortChange aChg = new GenericPortChange();
          aChg.nNewPort = p.NewPort;
          aChg.nOldPort = p.OriginalPort;
          {
          //Create the Modulepart only for this port.
          Module aPort = (DeviceRootNode as IDsiNode).GetPort(p.NewPort);
          // The new ModulePort is flagged as primary when the module at the new port is the root's
          // PrimaryModule.
          aChg.NewModulePort = new ModulePort(p.NewPort, aPort == DeviceRootNode.PrimaryModule, aPort, DeviceRootNode, UdcHost);
          }
          anArg.Add(aChg);
        }
        //sends the notice to update Primary.
        var toInvoke = new Action<List<GenericPortChange>>(m_PortChange);
        // The callback runs asynchronously, not on the event's call stack.
        ThreadInvoker.BeginInvoke(toInvoke, anArg);
      }
      catch { }

    }

    #region IMainPage Members

    public void DisconnectWithoutUpload()
    {
      // Disconnects without upload and without a cancel option, parenting any dialogs to the
      // current process window.
      Disconnect(false, false, Win32WindowWrapper.CurrentProcessWindow, NodeChange);
    }
    #endregion

    #region INetworkConfig Members

    public List<INetworkConfigData> GetNetworkConfigControls(List<NodeAddress> usedAddresses)
    {
      // Produces one editor per port that carries both device info and router data and whose
      // network is EtherNet/IP, ControlNet or DeviceNet; all other ports are skipped.
      List<INetworkConfigData> aRtrn = new List<INetworkConfigData>();

      IDsiNode dsiDev = DeviceRootNode as IDsiNode;
      foreach (KeyValuePair<byte, Module> aPort in dsiDev.Ports)
      {
        IDsiRouter aRouter;
        IDsiDeviceInfo aDevInfo;
        if (aPort.Value.Data_TryGetValue<IDsiDeviceInfo>(out aDevInfo) && aPort.Value.Data_TryGetValue<IDsiRouter>(out aRouter))
        {
          if (aRouter.Network == NetworkType.EthernetIP)  //EtherNetPort
          {
            // Yields labels such as "Port 2: " followed by the device description.
            string aDevDescription = "Port " + aPort.Key.ToString() + ": " + aDevInfo.DeviceDescription;
            IPv4Address aStartIP = aRouter.IPAddress;
            IPv4Address nextAvailableIP = new IPv4Address() { IPAddressByte0 = aStartIP.IPAddressByte0, IPAddressByte1 = aStartIP.IPAddressByte1, IPAddressByte2 = aStartIP.IPAddressByte2, IPAddressByte3 = aStartIP.IPAddressByte3 };
            // Starts from the router's current IP, copied byte by byte, and asks NodeAddress for
            // the next address not found in usedAddresses.
            nextAvailableIP = NodeAddress.GetNextAvailableIPAddress(nextAvailableIP, usedAddresses);
            IPv4Address aSubnet = aRouter.SubnetAddress;
            IPv4Address aSubnetIP = new IPv4Address() { IPAddressByte0 = aSubnet.IPAddressByte0, IPAddressByte1 = aSubnet.IPAddressByte1, IPAddressByte2 = aSubnet.IPAddressByte2, IPAddressByte3 = aSubnet.IPAddressByte3 };
            IPv4Address aGateway = aRouter.GatewayAddress;
            IPv4Address aGatewayIP = new IPv4Address() { IPAddressByte0 = aGateway.IPAddressByte0, IPAddressByte1 = aGateway.IPAddressByte1, IPAddressByte2 = aGateway.IPAddressByte2, IPAddressByte3 = aGateway.IPAddressByte3 };

            EthernetIPEditControl aIpCntrl = new EthernetIPEditControl();
            // The port's module is passed as the token so ApplyNetworkValues can find the router
            // again.
            aIpCntrl.Initialize(nextAvailableIP, aSubnetIP, aGatewayIP, NodeAddress.EthernetIPNodeTypeGuid, aPort.Value);

            aRtrn.Add(new NetworkConfigData(aIpCntrl, aDevDescription));
          }
          else if (aRouter.Network == NetworkType.ControlNet)
          {
            byte minAllowed = aRouter.MinimumAddress;
            byte maxAllowed = aRouter.MaximumAddress;
            // Picks the next free ControlNet address between minAllowed and maxAllowed, starting
            // from the router's current address.
            byte nextAvailableAddress = NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.ControlNetNodeTypeGuid, aRouter.SingleByteAddress, minAllowed, maxAllowed, usedAddresses);

            SingleByteAddressEditControl singleAddressControl = new SingleByteAddressEditControl();
            singleAddressControl.Initialize(nextAvailableAddress, minAllowed, maxAllowed, NodeAddress.ControlNetNodeTypeGuid, aPort.Value);
            aRtrn.Add(new NetworkConfigData(singleAddressControl, "Port " + aPort.Key.ToString() + ": " + aDevInfo.DeviceDescription));

          }
          else if (aRouter.Network == NetworkType.DeviceNet)
          {
            byte minAllowed = aRouter.MinimumAddress;
            byte maxAllowed = aRouter.MaximumAddress;
            // Uses the same scheme as ControlNet, but checks used addresses under the DeviceNet
            // node type.
            byte nextAvailableAddress = NodeAddress.GetNextAvailableSingleByteAddress(NodeAddress.DeviceNetNodeTypeGuid, aRouter.SingleByteAddress, minAllowed, maxAllowed, usedAddresses);

            SingleByteAddressEditControl singleAddressControl = new SingleByteAddressEditControl();
            singleAddressControl.Initialize(nextAvailableAddress, minAllowed, maxAllowed, NodeAddress.DeviceNetNodeTypeGuid, aPort.Value);
            aRtrn.Add(new NetworkConfigData(singleAddressControl, "Port " + aPort.Key.ToString() + ": " + aDevInfo.DeviceDescription));
          }
        }
      }
      return aRtrn;
    }

    #region INetworkConfig Members


    public void ApplyNetworkValues(List<INetworkConfigData> controls)
    {
      // Each control leads back to its router through the Module stored as UserToken; controls
      // without a module or router data are skipped.
      foreach (INetworkConfigData aNetCntrl in controls)
      {
        if (aNetCntrl.Control is SingleByteAddressEditControl)
        {
          SingleByteAddressEditControl aByteEdit = (SingleByteAddressEditControl)aNetCntrl.Control;
          Module aModule = aByteEdit.UserToken as Module;
          if (aModule.IsNotNull())
          {
            IDsiRouter aRouter;
            if (aModule.Data_TryGetValue<IDsiRouter>(out aRouter))
            {
              // The editor's value is narrowed to a byte; its range was set from the router's
              // minimum and maximum.
              aRouter.SingleByteAddress = (byte)aByteEdit.Value;
            }
          }
        }
        else if (aNetCntrl.Control is EthernetIPEditControl)
        {
          EthernetIPEditControl aIPEdit = (EthernetIPEditControl)aNetCntrl.Control;
          Module aModule = aIPEdit.UserToken as Module;
          if (aModule.IsNotNull())
          {
            IDsiRouter aRouter;
            if (aModule.Data_TryGetValue<IDsiRouter>(out aRouter))
            {
              // Only the IP address is written back; the subnet and gateway shown in the editor
              // are not applied here.
              aRouter.IPAddress = aIPEdit.IPAddress;
            }
          }
        }
      }

    }

    #endregion
    #endregion

    #region IMainPage Members


    public void ExecuteCommand(GeneralCommandTypes command)
    {
      switch (command)
      {
        case GeneralCommandTypes.Import:
          {
            DsiImportFile anImportFile = new DsiImportFile();

            // Imported data goes into the primary module using the UdcHost property.
            anImportFile.ImportData(m_DeviceRootNode.PrimaryModule, UdcHost);
            break;
          }
        case GeneralCommandTypes.Export:
          {
            // Unless the connection reports being wholly offline, the device is uploaded first; an
            // upload failure shows the error and cancels the export.
            if (!m_DeviceRootNode.Connection.IsWhollyOffline())//Only Upload if connected to slot.
            {
              ModalProcessModuleInfo aProcessInfo = new ModalProcessModuleInfo();
              aProcessInfo.ModulePort = m_DeviceRootNode.PrimaryModule.Index;
              aProcessInfo.Node = m_DeviceRootNode;
              aProcessInfo.NodeName = m_DeviceRootNode.Description;
              ResultInfo anInfo = ModalProcess.StandardUpload(aProcessInfo, Win32Window, UdcHost);
              if (!anInfo.IsSuccess)
              {
                TaskManager.ShowIfError(anInfo, Win32Window);
                return;
              }
            }

            ExportFile anExportFile = new ExportFile();
            // Export always works from the primary module, whether or not an upload took place.
            anExportFile.ExportData(m_DeviceRootNode.PrimaryModule, UdcHost);
            break;
          }
      }
    }

    public bool QueryCommand(GeneralCommandTypes command)
    {
      switch (command)
      {
        case GeneralCommandTypes.Import:
          {
            // Import is offered only when the connection is wholly offline and the data is not
            // flagged NotCompatible.
            if (!m_DeviceRootNode.Connection.IsWhollyOffline())
              return false;

            NodeCompatibility exportCompatibility, importCompatibility; //Compatiblity between data's type and node
            DsiImportFile.CanImportExport(m_DeviceRootNode.PrimaryModule, out exportCompatibility, out importCompatibility);
            if (importCompatibility.IsBitSet(NodeCompatibility.NotCompatible))
              return false;
            return true;
          }
        case GeneralCommandTypes.Export:
          {
            NodeCompatibility exportCompatibility, importCompatibility; //Compatiblity between data's type and node
            // Export depends only on compatibility, not on the connection state.
            DsiImportFile.CanImportExport(m_DeviceRootNode.PrimaryModule, out exportCompatibility, out importCompatibility);
            if (exportCompatibility.IsBitSet(NodeCompatibility.NotCompatible))
              return false;

            return true;
          }
      }
      // Any other command is reported as unavailable.
      return false;
    }

    #endregion
  }
}
