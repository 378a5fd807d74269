namespace BRIROTO.StdDrive.DSI
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using BasicObjects;
  using DataModel;
  using DataModel.Package;
  using DataModel.Storage;
  using DataModel.UseComm;
  using DataModel.V1Files;
  using ElnoVan;

  #endregion

  /// <summary>
  /// Manages peripherals connected to a host.
  /// </summary>
  internal class DsiPortManagement : IDsiModuleManagement
  {
    private DsiNode m_node;

    /// <summary>
    /// Creates a new instance of <see cref="DsiPortManagement"/>.
    /// </summary>
    /// <param name="node">The DSI Node that is handling these ports.</param>
    public DsiPortManagement(DsiNode node)
    {
      m_node = node;
    }

    /// <summary>
    /// Gets or sets the dictionary of text to use for port descriptions.
    /// </summary>
    /// <value>The description overrides.</value>
    public IDictionary<int, string> DescriptionOverrides { get; set; }

    #region IDsiModuleManagement members

    /// <summary>
    /// Returns information for removing a device, including what happens when that port device is removed.
    /// </summary>
    /// <param name="port">The port to be deleted, or -1 if the request applies to the host itself.</param>
    /// <returns>Information for prompting the user ((re)using IDsiDeletePeripheral, or if a host, IDsiDeleteHost) or an error message in IDsiUnsuccessfulInfo.</returns>
    public ResponseMessage<IDsiDeletePeripheral> GetDelete(int port)
    {
      ResponseMessage<IDsiDeletePeripheral> removalPort = GetDeleteNoShuffle(port);
      if (!removalPort.ResultInfo.IsSuccess)
      {
        return removalPort;
      }

      var removal = (NodeInfo)removalPort.ResponseData;

      // On hosts with ordered ports, deleting a port shifts the following peripherals down by one
      // to fill the gap. The shift stops at the first host port whose accepted driver codes are
      // not a subset of the previous port's codes. For example, deleting port 2 moves the device
      // in port 3 into port 2, then port 4 into port 3, and so on.
      if (removal.HostInfo.IsOrderedPorts && removal.HostInfo.PeripheralInfo.ContainsKey((byte)port))
      {
        byte matchThisPort = (byte)port;
        byte matchNextPort = (byte)(port + 1);
        HostInfo.PeripheralData matchNextData;
        // The superset test compares the host ports' accepted codes, not the installed devices. A
        // later check confirms that each device actually fits its new slot.
        while (removal.HostInfo.PeripheralInfo.TryGetValue(matchNextPort, out matchNextData) &&
               removal.HostInfo.PeripheralInfo[matchThisPort].DriverCodes.IsSupersetOf(matchNextData.DriverCodes))
        {
          PortInfo remainder;
          // An empty next port is skipped without advancing matchThisPort, so the following device
          // can still drop into the slot being filled.
          if (!removal.CurrentCondition.TryGetValue(matchNextPort, out remainder))
          {
            ++matchNextPort;
            continue;
          }

          // The device in the next port must be accepted by the slot it moves into. Otherwise the
          // shift ends here and the remaining devices keep their ports.
          if (!removal.HostInfo.PeripheralInfo[matchThisPort].DriverCodes.Contains(remainder.DriverCode))
          {
            break;
          }

          // The device is removed before it is restored at the lower port. RestoreDevice reads
          // from the temporarily removed set, so this order is required.
          removal.TemporaryRemove(matchNextPort);
          removal.RestoreDevice(matchNextPort, matchThisPort);
          ++matchThisPort;
          ++matchNextPort;
        }
      }

      // Any devices still held as temporarily removed after the shift are turned into real
      // deletes.
      removal.DeleteRemainder();

      return new ResponseMessage<IDsiDeletePeripheral>(removal, DateTime.UtcNow);
    }

    /// <summary>
    /// Returns information for removing a device, including what happens when that port device is removed.  This does
    /// not produce possible replacements for the removed port as would <see cref="GetDelete(int)"/>, which may lead to
    /// some ports being masked or invalid peripheral data requiring GetDelete for port reordering.
    /// </summary>
    /// <param name="port">The port to be deleted, or -1 if the request applies to the host itself.</param>
    /// <returns>Information for prompting the user ((re)using IDsiDeletePeripheral, or if a host, IDsiDeleteHost) or an error message in IDsiUnsuccessfulInfo.</returns>
    public ResponseMessage<IDsiDeletePeripheral> GetDeleteNoShuffle(int port)
    {
      Module delModule = m_node.GetPort(port);
      if (delModule.IsNull())
      {
        return new ResponseMessage<IDsiDeletePeripheral>(
            new ResultInfo(new ResultInfoErrorText(
                Properties.Resources.CantDelete_Header,
                string.Format(Properties.Resources.NoPort_Message, port))));
      }

      // The module carrying the current communication connection cannot be deleted while the
      // PreserveConnectedComm option is set.
      if (EnumHelper.IsBitSetUInt32(m_node.Options, DsiNodeOptions.PreserveConnectedComm) && delModule.RefEquals(m_node.ConnectedModule))
      {
        return new ResponseMessage<IDsiDeletePeripheral>(
            new ResultInfo(new ResultInfoErrorText(
                Properties.Resources.CantDelete_Header,
                Properties.Resources.CantDeleteConnComm_Message)));
      }

      // The primary module is the host itself and is never deleted through this path.
      if (delModule.RefEquals(m_node.PrimaryModule))
      {
        string description = Properties.Resources.UnkDevice;
        IDsiDeviceInfo devInfo;
        if (delModule.Data_TryGetValue(out devInfo))
        {
          description = devInfo.DeviceDescription;
        }

        return new ResponseMessage<IDsiDeletePeripheral>(
            new ResultInfo(new ResultInfoErrorText(
                Properties.Resources.CantDelete_Header,
                string.Format(Properties.Resources.NoDeleteHost, description, port))));
      }

      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      if (!currentPort.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<IDsiDeletePeripheral>(currentPort);
      }

      NodeInfo delNode = currentPort.ResponseData;
      // The cast to byte assumes the port is already known to exist. GetPort returned a module for
      // this port number above.
      delNode.Delete((byte)port);

      return new ResponseMessage<IDsiDeletePeripheral>(delNode, DateTime.UtcNow);
    }

    /// <summary>
    /// Returns information for adding a new peripheral.
    /// </summary>
    /// <param name="periphId">The identity of the peripheral needing to be installed.</param>
    /// <param name="exactIdMatch">True if the database must be ported exactly, otherwise false to substitute a different database version as necessary.</param>
    /// <param name="configData">Optional data for the module being configured, or null if no default configuration is necessary.</param>
    /// <returns>IDsiAddPeripheralInfo, or an error message in IDsiUnsuccessfulInfo.</returns>
    public ResponseMessage<IDsiAddPeripheralInfo> GetNewPeripheral(DsiId periphId, bool exactIdMatch, MelvizaModuleStoreSection configData)
    {
      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      if (!currentPort.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<IDsiAddPeripheralInfo>(currentPort);
      }

      if (currentPort.ResponseData.HostInfo.IsNull())
      {
        // A host with no port layout cannot take peripherals, so an error result with empty text
        // is returned.
        return new ResponseMessage<IDsiAddPeripheralInfo>(new ResultInfo(new ResultInfoErrorText()));
      }

      NodeInfo nodeInfo = currentPort.ResponseData;

      PortInfo toAdd;
      if (exactIdMatch)
      {
        // An exact match is accepted only if a database exists for the identity in either the V2
        // or the V1 store.
        if (!DatabasesV2.DoesDatabaseExist(periphId) && !DatabasesV1.DoesDatabaseExist(periphId))
        {
          return new ResponseMessage<IDsiAddPeripheralInfo>(
              new ResultInfo(new ResultInfoErrorText(
                  Properties.Resources.NoDb_Header, Properties.Resources.NoDb_Message)));
        }

        toAdd = PortInfo.Create_New(periphId, nodeInfo.BufferNode);
      }
      else
      {
        ResponseMessage<PortInfo> adding = GetNewPeripheral_BestRev(periphId, nodeInfo);
        if (!adding.ResultInfo.IsSuccess)
        {
          return new ResponseMessage<IDsiAddPeripheralInfo>(adding.ResultInfo);
        }

        toAdd = adding.ResponseData;
      }

      // The configuration travels with the candidate so that DoDisplaceInternal can apply it once
      // the add is committed.
      toAdd.ModuleConfig = configData;

      DsiAddPeriphInfo info = TestAddPeripheral(toAdd, nodeInfo);
      if (info.IsNotNull())
      {
        return new ResponseMessage<IDsiAddPeripheralInfo>(info, DateTime.UtcNow);
      }

      return new ResponseMessage<IDsiAddPeripheralInfo>(new ResultInfo(new ResultInfoErrorText()));
    }

    /// <summary>
    /// Returns a list of information for adding new peripherals for all valid peripherals.
    /// </summary>
    /// <returns>A list of IDsiAddPeripheralInfo.</returns>
    public ResponseMessage<List<IDsiAddPeripheralInfo>> GetNewPeripherals()
    {
      List<IDsiAddPeripheralInfo> info = new List<IDsiAddPeripheralInfo>();
      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      if (!currentPort.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<List<IDsiAddPeripheralInfo>>(currentPort);
      }

      if (currentPort.ResponseData.HostInfo.IsNull())
      {
        return new ResponseMessage<List<IDsiAddPeripheralInfo>>(new List<IDsiAddPeripheralInfo>(), DateTime.UtcNow);
      }

      NodeInfo nodeInfo = currentPort.ResponseData;

      ResponseMessage<List<PortInfo>> adding = GetNewPeripherals_Family(nodeInfo);
      if (!adding.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<List<IDsiAddPeripheralInfo>>(adding);
      }

      foreach (PortInfo toAdd in adding.ResponseData)
      {
        IDsiAddPeripheralInfo testFit = TestAddPeripheral(toAdd, nodeInfo);
        if (testFit.IsNotNull())
        {
          info.Add(testFit);
        }
      }

      info.Sort((a, b) => NaturalStringComparer.InvariantInstance.Compare(a.Name, b.Name));

      return new ResponseMessage<List<IDsiAddPeripheralInfo>>(info, DateTime.UtcNow);
    }

    private DsiAddPeriphInfo TestAddPeripheral(PortInfo portInfo, NodeInfo nodeInfo)
    {
      // overRide becomes true at the first empty host port. On ordered hosts, no port after it is
      // tried, because devices cannot shift across a gap.
      bool overRide = false;
      List<IDsiAddPeripheral> adds = new List<IDsiAddPeripheral>();

      foreach (HostInfo.PeripheralData hostPort in nodeInfo.HostInfo.PeripheralInfo.Values)
      {
        if (nodeInfo.HostInfo.IsOrderedPorts)
        {
          if (overRide)
          {
            break;
          }
        }

        // An empty port is still tried before the flag takes effect. The first gap is therefore
        // itself a valid place to add.
        if (!nodeInfo.CurrentCondition.ContainsKey(hostPort.Port))
        {
          overRide = true;
        }

        NodeInfo candidate = TryAddPeripheralToPort(nodeInfo, portInfo, hostPort);
        if (candidate.IsNotNull())
        {
          adds.Add(candidate);
        }
      }

      if (adds.Count == 0)
      {
        return null;
      }

      string groupname;
      m_node.DsiXmlLimiting.TextStrings.GetText(portInfo.GroupCategory, out groupname);
      // The offer takes its display name from the first valid placement. Every placement is of the
      // same device.
      return new DsiAddPeriphInfo
      {
        DeviceId = portInfo.CurrentId,
        GroupName = groupname,
        Image = portInfo.Image,
        Name = ((NodeInfo)adds[0]).Name,
        ValidAdds = adds
      };
    }

    private NodeInfo TryAddPeripheralToPort(NodeInfo startingPoint, PortInfo startingToAdd, HostInfo.PeripheralData hostPort)
    {
      // The port must accept the candidate's driver code before anything is cloned.
      if (!hostPort.DriverCodes.Contains(startingToAdd.DriverCode))
      {
        return null;
      }

      NodeInfo clone = startingPoint.Clone();
      PortInfo toAdd = startingToAdd.Clone();
      PortInfo current;
      if (clone.CurrentCondition.TryGetValue(hostPort.Port, out current))
      {
        // A port already changed in this plan is not displaced a second time. This stops the
        // recursion from cycling.
        if (current.IsModified)
        {
          return null;
        }

        // Temporarily remove the port and try again in the same configuration.
        clone.TemporaryRemove(hostPort.Port);
      }

      // If the device being placed was displaced earlier in this plan, it is restored from the
      // held-aside set. This keeps its identity and configuration instead of adding a new device.
      if (clone.RemainderPorts.ContainsKey((byte)toAdd.OriginalPort))
      {
        clone.RestoreDevice((byte)toAdd.OriginalPort, hostPort.Port);
      }
      else
      {
        clone.Add(hostPort.Port, toAdd);
      }

      // The port was empty, so nothing was displaced and the placement is complete.
      if (current.IsNull())
      {
        return clone;
      }

      List<HostInfo.PeripheralData> matchPorts = new List<HostInfo.PeripheralData>();
      HostInfo.PeripheralData afterPort;
      // On ordered hosts, a displaced device may only move to the next port up. If that port is
      // the last one, the whole placement fails.
      if (clone.HostInfo.IsOrderedPorts)
      {
        if (clone.HostInfo.PeripheralInfo.TryGetValue((byte)(hostPort.Port + 1), out afterPort))
        {
          matchPorts.Add(afterPort);
        }
        else
        {
          return null;
        }
      }
      else
      {
        // On unordered hosts, the displaced device may try every port. The IsModified check above
        // ends the recursion.
        matchPorts.AddRange(clone.HostInfo.PeripheralInfo.Values);
      }

      foreach (HostInfo.PeripheralData port in matchPorts)
      {
        // Each recursive call places the device that was just displaced. The first complete chain
        // found wins.
        NodeInfo successful = TryAddPeripheralToPort(clone, current, port);
        if (successful.IsNotNull())
        {
          return successful;
        }
      }

      return null;
    }

    private ResponseMessage<PortInfo> GetNewPeripheral_BestRev(DsiId id, NodeInfo nodeInfo)
    {
      List<DsiId> allRevisions;

      if (m_node.IdHasMultipleConfigCodes(id))
      {
        allRevisions = DsiId.GetAllRevCfg(m_node.DatabaseSearcher, id, false);
      }
      else
      {
        allRevisions = DsiId.GetAllRev(m_node.DatabaseSearcher, id, false);
      }

      if (allRevisions.Count == 0)
      {
        return new ResponseMessage<PortInfo>(
            new ResultInfo(new ResultInfoErrorText(
                Properties.Resources.NoDb_Header, Properties.Resources.NoDb_Message)));
      }

      // The newest version is chosen. Among equal versions, the earliest in the list is kept.
      DsiId toAdd = allRevisions[0];
      foreach (DsiId current in allRevisions)
      {
        if (current.Version > toAdd.Version)
        {
          toAdd = current;
        }
      }

      return new ResponseMessage<PortInfo>(PortInfo.Create_New(toAdd, nodeInfo.BufferNode), DateTime.UtcNow);
    }

    private ResponseMessage<List<PortInfo>> GetNewPeripherals_Family(NodeInfo nodeInfo)
    {
      var toAdd = new List<PortInfo>();
      IDatabaseSearcher brandSearcher;
      if (!DsiId.TryGetBrand(m_node.DatabaseSearcher, m_node.DsiXmlLimiting.Brand, out brandSearcher))
      {
        return new ResponseMessage<List<PortInfo>>(new List<PortInfo>(), DateTime.UtcNow);
      }

      foreach (IDatabaseSearcher familySearcher in DsiId.GetAllFamilies(brandSearcher))
      {
        // Family numbers above 255 are skipped because the limit checks below take a byte.
        if (familySearcher.CurrentLevel.Number > byte.MaxValue)
        {
          continue;
        }

        bool familyHandled = false;
        foreach (HostInfo.PeripheralData peripheralConnection in nodeInfo.HostInfo.PeripheralInfo.Values)
        {
          foreach (var driverCode in peripheralConnection.DriverCodes)
          {
            ModuleIdRangeSet allowedFamilies;
            if (!m_node.DsiXmlLimiting.DriverCodeToIdRange.TryGetValue(driverCode, out allowedFamilies))
            {
              continue;
            }

            if (!allowedFamilies.IsFamilyInRange((byte)familySearcher.CurrentLevel.Number))
            {
              continue;
            }

            // Families that are listed by configuration produce one candidate for each
            // configuration code. All other families produce a single best-revision candidate.
            if (m_node.DsiXmlLimiting.ModulesByConfig.IsFamilyInRange((byte)familySearcher.CurrentLevel.Number))
            {
              toAdd.AddRange(GetNewPeripherals_Config(nodeInfo, familySearcher));
            }
            else
            {
              DsiId bestRev = GetBestRev_Family(familySearcher);
              if (bestRev.IsNull())
              {
                continue;
              }

              PortInfo info = PortInfo.Create_New(bestRev, nodeInfo.BufferNode);
              if (info.IsNotNull())
              {
                toAdd.Add(info);
              }
            }

            // Each family is added only once, even if several ports or driver codes allow it.
            familyHandled = true;
            break;
          }

          if (familyHandled)
          {
            break;
          }
        }
      }

      return new ResponseMessage<List<PortInfo>>(toAdd, DateTime.UtcNow);
    }

    private DsiId GetBestRev_Family(IDatabaseSearcher familySearcher)
    {
      // The first database is the fallback. A configuration replaces it only when its version is
      // strictly higher.
      DsiId best = DsiId.GetFirstDatabase(familySearcher, false);
      if (best.IsNull())
      {
        return best;
      }

      IDatabaseSearcher oneSearcher = null;
      Version oneVersion = null;
      foreach (IDatabaseSearcher config in DsiId.GetAllConfigs(familySearcher))
      {
        if (DsiId.TryGetBestVersion(config, out oneSearcher, out oneVersion) && oneVersion > best.Version)
        {
          // oneSearcher and oneVersion are passed by reference across configurations. Only the
          // version returned for this call is compared.
          best = new DsiId(oneVersion, m_node.DsiXmlLimiting.Brand, (uint)familySearcher.CurrentLevel.Number, (uint)config.CurrentLevel.Number);
        }
      }

      return best;
    }

    private IEnumerable<PortInfo> GetNewPeripherals_Config(NodeInfo nodeInfo, IDatabaseSearcher familySearcher)
    {
      var toAdd = new List<PortInfo>();
      IDatabaseSearcher oneSearcher = null;
      Version oneVersion = null;
      foreach (IDatabaseSearcher config in DsiId.GetAllConfigs(familySearcher))
      {
        if (!DsiId.TryGetBestVersion(config, out oneSearcher, out oneVersion))
        {
          continue;
        }

        DsiId oneBest = new DsiId(oneVersion, m_node.DsiXmlLimiting.Brand, (uint)familySearcher.CurrentLevel.Number, (uint)config.CurrentLevel.Number);
        PortInfo info = PortInfo.Create_New(oneBest, nodeInfo.BufferNode);
        // Hidden devices are left out. A null PortInfo from creation is also skipped.
        if (!m_node.DsiXmlLimiting.IsDeviceHidden(oneBest) && info.IsNotNull())
        {
          toAdd.Add(info);
        }
      }

      return toAdd;
    }

    /// <summary>
    /// Returns information for using <seealso cref="IDsiMovePeripheral"/> to move a module from port to port.
    /// </summary>
    /// <param name="port">Port to be moved.</param>
    /// <returns>ResponseMessage containing a list of all possible moves where IDsiMovePeripheral is an isolated move operation.</returns>
    public ResponseMessage<List<IDsiMovePeripheral>> GetAllPortsForPeripheral(int port)
    {
      List<IDsiMovePeripheral> retValue = new List<IDsiMovePeripheral>();

      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      if (!currentPort.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<List<IDsiMovePeripheral>>(currentPort);
      }

      if (currentPort.ResponseData.HostInfo.IsNull())
      {
        return new ResponseMessage<List<IDsiMovePeripheral>>(retValue, DateTime.UtcNow);
      }

      NodeInfo toReorder = currentPort.ResponseData;
      if (!toReorder.CurrentCondition.ContainsKey((byte)port))
      {
        return new ResponseMessage<List<IDsiMovePeripheral>>(retValue, DateTime.UtcNow);
      }

      bool overRide = false;
      PortInfo target;
      // If target is empty, or is the primary module, just give the translate-only case back and ignore the rest.
      if (!toReorder.CurrentCondition.TryGetValue((byte)port, out target) || m_node.GetPort(m_node.PrimaryModule) == port)
      {
        NodeInfo noChange = toReorder.Clone();
        noChange.NonChange((byte)port);
        retValue.Add(noChange);
        return new ResponseMessage<List<IDsiMovePeripheral>>(retValue, DateTime.UtcNow);
      }

      foreach (HostInfo.PeripheralData portData in toReorder.HostInfo.PeripheralInfo.Values)
      {
        // If we have the ordering port setting, do not look past the first empty port since
        // no other modules should shift along with it.  This will not proceed to insert.
        if (toReorder.HostInfo.IsOrderedPorts)
        {
          if (overRide)
          {
            break;
          }
        }

        // If we've seen a port that isn't installed, no other modules should shift with it.
        if (!toReorder.CurrentCondition.ContainsKey(portData.Port))
        {
          overRide = true;
        }

        // If we have the ordering port setting and the override flag, the port we insert this between
        // must be greater than or equal to the port we are dragging along.  After that port does not work.
        if (toReorder.HostInfo.IsOrderedPorts)
        {
          // After a gap on an ordered host, insertion points past the dragged port are not
          // offered.
          if (overRide && port < portData.Port)
          {
            break;
          }
        }

        // If we found the port we are looking for, it is directly compatible and pushes no other modules out.
        if (portData.Port == port)
        {
          NodeInfo sameInsert = toReorder.Clone();
          sameInsert.NonChange((byte)port);
          retValue.Add(sameInsert);
        }
        else
        {
          NodeInfo reorder = TryMovePeripheralToPort(toReorder, target, portData);
          if (reorder.IsNotNull())
          {
            retValue.Add(reorder);
          }
        }
      }

      // A no-change entry is appended when there are no options, or when every option lies below
      // the source port. This keeps the "stay here" choice available.
      if (retValue.Count == 0 || retValue[retValue.Count - 1].NewPortNumber < port)
      {
        NodeInfo append = toReorder.Clone();
        append.NonChange((byte)port);
        retValue.Add(append);
      }

      return new ResponseMessage<List<IDsiMovePeripheral>>(retValue, DateTime.UtcNow);
    }

    /// <summary>
    /// Moves a module from one port to another and returns the <see cref="NodeInfo"/>
    /// from the operation or null if the move failed.
    /// </summary>
    /// <param name="startingPoint">The starting point for the move operation.</param>
    /// <param name="portToMove">The port to move.</param>
    /// <param name="moveIntoData">The HostInfo.PeripheralData at the location being moved to.</param>
    /// <returns>The NodeInfo from the resulting move, or null for failure.</returns>
    private NodeInfo TryMovePeripheralToPort(NodeInfo startingPoint, PortInfo portToMove, HostInfo.PeripheralData moveIntoData)
    {
      if (!moveIntoData.DriverCodes.Contains(portToMove.DriverCode))
      {
        return null;
      }

      NodeInfo clone = startingPoint.Clone();
      PortInfo toMove = portToMove.Clone();
      PortInfo current;
      if (clone.CurrentCondition.TryGetValue(moveIntoData.Port, out current))
      {
        if (current.IsModified)
        {
          return null;
        }

        HostInfo.PeripheralData originalPort;

        // A swap needs the displaced device to fit the mover's original port. A negative
        // OriginalPort means the mover has no original port to swap into.
        if (toMove.OriginalPort < 0 ||
            !startingPoint.HostInfo.PeripheralInfo.TryGetValue((byte)toMove.OriginalPort, out originalPort) ||
            !originalPort.DriverCodes.Contains(current.DriverCode))
        {
          return null;
        }

        // Temporarily remove the port and try again in the same configuration.
        clone.TemporaryRemove(moveIntoData.Port);
      }

      // The mover is set aside and then restored into the target port. For a swap, the displaced
      // device then takes the mover's old port.
      clone.TemporaryRemove((byte)toMove.OriginalPort);
      clone.RestoreDevice((byte)toMove.OriginalPort, moveIntoData.Port);

      if (current.IsNull())
      {
        return clone;
      }

      clone.RestoreDevice(moveIntoData.Port, (byte)toMove.OriginalPort);
      return clone;
    }

    /// <summary>
    /// Does the work to displace the specified ports using IDsiPortDisplaceInfo that had last been returned
    /// from either GetAllPortsForPeripheral, GetModuleCorrection, or GetModuleReplacement.
    /// </summary>
    /// <param name="toChange">The object returned from GetAllPortsForPeripheral, GetModuleCorrection, or
    /// GetModuleReplacement containing the ports to change.</param>
    /// <returns>A result detailing the success or failure of the operation.</returns>
    public ResultInfo DoDisplace(IDsiPortDisplaceInfo toChange)
    {
      if (ReferenceEquals(toChange, null))
      {
        throw new ArgumentNullException("toChange");
      }

      // Rearranging is allowed only while the node can be read and the drive is offline.
      if (m_node.CanRead().CanWork != CanWork.Yes || m_node.Node.Connection.IsConnected)
      {
        return new ResultInfo(new ResultInfoErrorText(
            Properties.Resources.CantChangePorts_Header, Properties.Resources.ArrangePortsOnline_Message));
      }

      return DoDisplaceInternal(toChange);
    }

    internal ResultInfo DoDisplaceInternal(IDsiPortDisplaceInfo toChange)
    {
      IDsiToRearrange typedToChange = toChange as IDsiToRearrange;
      if (ReferenceEquals(typedToChange, null))
      {
        throw new ArgumentException("toChange is incorrect type", "toChange");
      }

      Dictionary<byte, MelvizaModuleStoreSection> configData = new Dictionary<byte, MelvizaModuleStoreSection>();
      Module module;
      ResultInfo ret = ResultInfo.GetSuccessResult();

      try
      {
        foreach (PortChange changedPorts in typedToChange.ChangedPorts)
        {
          // Configuration is saved only for modules whose identity changes at their new port. A
          // NewPort of -1 means the module is deleted, so nothing is saved for it.
          module = m_node.GetPort(changedPorts.OriginalPort);
          if (module != null)
          {
            if (changedPorts.NewPort != -1)
            {
              if (module.ModuleID != typedToChange.CurrentCondition[(byte)changedPorts.NewPort].CurrentId)
              {
                configData[(byte)changedPorts.NewPort] = module.SaveConfigData(SaveConfigOptions.Normal);
              }
            }
          }
        }

        // Explicit configuration supplied for a port takes precedence over the saved
        // configuration, because it is written second.
        foreach (var entryKeyValue in typedToChange.CurrentCondition)
        {
          if (entryKeyValue.Value.ModuleConfig.IsNotNull())
          {
            configData[entryKeyValue.Key] = entryKeyValue.Value.ModuleConfig;
          }
        }

        ret = m_node.Rearrange(typedToChange, configData);
      }
      catch (Exception ex)
      {
        ret = new ExceptionResult(ex);
      }

      return ret;
    }

    /// <summary>
    /// Returns a list of information for exchanging a device in a port for new revs of the same device.
    /// </summary>
    /// <param name="port">The port to be exchanged.  The internal device cannot not be another device type.</param>
    /// <returns>IDsiModuleExchangeInfo, or an error message in IDsiUnsuccessfulInfo.</returns>
    public ResponseMessage<List<IDsiExchangeModule>> GetModuleExchanges(int port)
    {
      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      if (!currentPort.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<List<IDsiExchangeModule>>(currentPort);
      }

      NodeInfo removal = currentPort.ResponseData;

      List<IDsiExchangeModule> retValue = new List<IDsiExchangeModule>();

      Module targetMod = m_node.GetPort(port);
      if (targetMod == null)
      {
        return new ResponseMessage<List<IDsiExchangeModule>>(
            new ResultInfo(new ResultInfoErrorText(
                Properties.Resources.CantReplace_Header,
                string.Format(Properties.Resources.NoPort_Message, port))));
      }

      DsiId current = (DsiId)targetMod.ModuleID;
      bool isLocalHost = targetMod.RefEquals(m_node.PrimaryModule);
      // For the local host, only revisions whose major version is in the valid set are offered. A
      // null set allows all of them.
      HashSet<int> validMajorRevs = m_node.m_validMajorRevs;
      bool isProgrammable = m_node.IdHasMultipleConfigCodes(current);

      List<DsiId> allRevisions;
      if (isProgrammable)
      {
        allRevisions = DsiId.GetAllRevCfg(m_node.DatabaseSearcher, current, isLocalHost);
      }
      else
      {
        allRevisions = DsiId.GetAllRev(m_node.DatabaseSearcher, current, isLocalHost);
      }

      PortInfo portInfo;
      NodeInfo withReplacement;
      Dictionary<uint, PortInfo> padPorts = new Dictionary<uint, PortInfo>();
      foreach (DsiId id in allRevisions)
      {
        if (isLocalHost && validMajorRevs.IsNotNull())
        {
          if (!validMajorRevs.Contains(id.Version.Major))
          {
            continue;
          }
        }

        withReplacement = removal.Clone();
        
        // Revisions that share a configuration code reuse the port data from the first such
        // revision, so each offer remains a single exchange.
        if (padPorts.TryGetValue(id.ConfigCode, out portInfo))
        {
          // The idea is to not cause an exchange to create a delete/add pair.  The actual port has to reload since the
          // versions may fall out of supported databases for that comm, but the final exchange should only have an
          //  exchange necessary.
          withReplacement.ChangeDeviceId((byte)port, id, portInfo, isProgrammable);
        }
        else
        {
          withReplacement.ChangeDeviceId((byte)port, id);
          padPorts[id.ConfigCode] = withReplacement.CurrentCondition[(byte)port];
        }

        retValue.Add(withReplacement);
      }

      return new ResponseMessage<List<IDsiExchangeModule>>(retValue, DateTime.UtcNow);
    }

    /// <summary>
    /// Returns information for replacing a device in a port with a different device.
    /// </summary>
    /// <param name="port">The port to be replaced.</param>
    /// <param name="replacement">The replacement device.</param>
    /// <returns>IDsiModuleAddInfo, or an error message in IDsiUnsuccessfulInfo.</returns>
    public ResponseMessage<IDsiPortDisplaceInfo> GetModuleReplacement(int port, DsiId replacement)
    {
      Module targetMod = m_node.GetPort(port);
      if (targetMod == null)
      {
        return new ResponseMessage<IDsiPortDisplaceInfo>(
            new ResultInfo(new ResultInfoErrorText(
                Properties.Resources.CantReplace_Header,
                string.Format(Properties.Resources.NoPort_Message, port))));
      }

      // The replacement must be compatible with the current module's identity. Otherwise an error
      // with no message text is returned.
      if (!m_node.AreIdsCompatible(replacement, targetMod.ModuleID))
      {
        return new ResponseMessage<IDsiPortDisplaceInfo>(
            new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantReplace_Header, string.Empty)));
      }

      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      if (!currentPort.ResultInfo.IsSuccess)
      {
        return new ResponseMessage<IDsiPortDisplaceInfo>(currentPort);
      }

      NodeInfo removal = currentPort.ResponseData;
      removal.ChangeDeviceId((byte)port, replacement);

      return new ResponseMessage<IDsiPortDisplaceInfo>(removal, DateTime.UtcNow);
    }

    /// <summary>
    /// Gets the correct addressing for the modules currently in each port, including any hosts which have an incorrect addressing scheme.
    /// </summary>
    /// <returns>IDsiModuleCorrectionInfo, or error text in IDsiUnsuccessfulInfo.</returns>
    public ResponseMessage<IDsiPortDisplaceInfo> GetModuleCorrection()
    {
      // The correction is simply the current node state. Any errors from creating it are passed
      // through unchanged.
      ResponseMessage<NodeInfo> currentPort = NodeInfo.Create(m_node, DescriptionOverrides);
      return new ResponseMessage<IDsiPortDisplaceInfo>(
          null, currentPort.ResultInfo, currentPort.ResponseData, currentPort.ReceiveTimeStamp);
    }

    /// <summary>
    /// Gets a sorted list of the data indices and text for each port that contains modules.
    /// </summary>
    /// <returns>The text strings and index tags to use when presenting a list of the ports.</returns>
    public ResponseMessage<SortedList<int, string>> GetPortTextsToDisplay()
    {
      SortedList<int, string> portInfo = new SortedList<int, string>();
      IDsiDeviceInfo deviceInfo;
      foreach (System.Collections.Generic.KeyValuePair<byte, Module> qPort in m_node.Ports)
      {
        // Ports whose module has no device information are left out of the list.
        if (qPort.Value.Data_TryGetValue(out deviceInfo))
        {
          portInfo.Add(qPort.Key, deviceInfo.FamilyText);
        }
      }

      return new ResponseMessage<SortedList<int, string>>(portInfo, DateTime.UtcNow);
    }

    #endregion
  }
}
