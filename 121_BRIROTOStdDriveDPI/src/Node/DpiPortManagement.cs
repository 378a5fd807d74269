/*
 * Plans and applies which peripheral module sits on which numbered port of a node whose host
 * module offers ports 1 to 14. Each request first builds a working port map with InitialValidation
 * and then edits it through DoAdd and DoRemove. A displaced peripheral is re-placed by
 * AddPeripheral, and misplaced ones are repaired by CorrectPeripherals; the two call each other
 * until ModificationCount passes MaxModfications. Trials run on cloned maps so that alternatives
 * stay independent, and a finished map goes through UpdateChanges with a node before it is
 * returned. Arrangements reach a node only through DoDisplace and DoDisplaceInternal, which call
 * Rearrange, and the rating, host-swap and transfer checks work on offline clones of the owner.
 */
namespace BRIROTO.StdDrive.DPI.Node
{

	#region Using Directives
	using log4net;

	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using BRIROTO.DataModel.AddIns;
	using BRIROTO.DataModel.Storage;
	using BRIROTO.StdDrive.DPI.DeviceInfo;
	using BRIROTO.StdDrive.DPI.PeripheralPorts;
	using BRIROTO.StdDrive.DPI.Properties;
	using BRIROTO.StdDrive.DPI.RatingTable;
	using BRIROTO.StdDrive.DPI.SystemId;
	using ElnoVan;

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using Module = BRIROTO.DataModel.Module;
	using System.Threading;

	#endregion Using Directives

	/// <summary>
	/// Handles the availability of system ids for ports and peripherals.
	/// </summary>
	internal class DpiPortManagement : IDpiPortManagement
	{
		#region Static Fields

		/// <summary>
		/// The log instance for logging information.
		/// </summary>
		private static ILog logger = LogManager.GetLogger(typeof(DpiPortManagement));

		#endregion Static Fields

		#region Fields

		/// <summary>
		/// <see cref="DpiNodeXml"/> entity.
		/// </summary>
		private DpiNodeXml m_dpiNodeXml;

		/// <summary>
		/// Holds the owner Node.
		/// </summary>
		private DpiNode m_Owner;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DpiPortManagement"/> class.
		/// </summary>
		/// <param name="node">Node (<see cref="DpiNode"/>) entity.</param>
		/// <param name="xmlInfo">XmlInfo (<see cref="DpiNodeXml"/>) entity.</param>
		public DpiPortManagement(DpiNode node, DpiNodeXml xmlInfo)
		{
			// Both references are stored as given and are not checked. m_Owner is the node that
			// the public requests work on by default, and m_dpiNodeXml supplies the brand, the
			// host ID ranges and the family and configuration rules.
			m_Owner = node;
			m_dpiNodeXml = xmlInfo;
		}

		#endregion Constructors

		#region Delegates

		/// <summary>
		/// Adjusts the peripheral list on a port insertion..
		/// </summary>
		/// <param name="toAdjust">&#160;Adjustment List (<see cref="DpiAdjustPeripherals"/>)&#160;<paramref name="toAdjust"/>.</param>
		/// <param name="periph">
		/// Pheriph (<see cref="DpiPortInfo"/>)&#160;<paramref name="periph"/>.
		/// </param>
		/// <param name="port">Port number.&#160;<paramref name="port"/>.</param>
		/// <param name="lockType">Lock Type.. <paramref name="lockType"/>.</param>
		/// <returns>value of type <see cref="ResultInfo"/>.</returns>
		private delegate ResultInfo AdjustPeriph(ref DpiAdjustPeripherals toAdjust, DpiPortInfo periph, int port, DpiPortLocked lockType);

		#endregion Delegates

		#region IDpiPortManagement Members

		/// <summary>
		/// Gets <see cref="IDpiDeletePeripheral"/> entity.
		/// </summary>
		/// <param name="port">Port number. <paramref name="port"/>.</param>
		/// <returns>value of type <see cref="ResponseMessage{IDpiDeletePeripheral}"/>.</returns>
		public ResponseMessage<IDpiDeletePeripheral> GetDeleteNoShuffle(int port)
		{
			// Unlike GetDelete, this path skips InitialValidation. The method computes no physical
			// blocks or host locks itself, and the remaining peripherals are not re-placed after
			// the removal.
			var originalPort = m_Owner.GetPort(port);
			if (originalPort == null)
				return new ResponseMessage<IDpiDeletePeripheral>(new ResultInfo(new ResultInfoErrorText(Resources.CantDelete_Header, string.Format(Resources.NoPort_Message, port))));

			string originalPortDescription = Resources.UnkDevice;
			var deviceModule = originalPort.DefaultModule;
			IDpiDeviceInfoClass devInfoClass;
			if (deviceModule.Data_TryGetValue(out devInfoClass))
				originalPortDescription = devInfoClass.DeviceDescription;

			// The module on the port is compared by reference with the owner's primary module, so
			// the host cannot be deleted through this call. The description is used only in that
			// error text.
			if (ReferenceEquals(deviceModule, m_Owner.PrimaryModule))
				return new ResponseMessage<IDpiDeletePeripheral>(new ResultInfo(new ResultInfoErrorText(Resources.CantDelete_Header, string.Format(Resources.NoDeleteHost, originalPortDescription, port))));

			// A fresh adjustment object over the owner. RemovePeripheralFromPortNoShuffle only
			// blanks the port entry, and UpdateChanges is then run with the owner before the map
			// is returned.
			DpiAdjustPeripherals toAdjust = new DpiAdjustPeripherals(m_Owner);
			var result = this.RemovePeripheralFromPortNoShuffle(ref toAdjust, port);
			toAdjust.UpdateChanges(m_Owner);
			return new ResponseMessage<IDpiDeletePeripheral>(null, result, toAdjust, DateTime.UtcNow);
		}

		/// <summary>
		/// Gets <see cref="IDpiDeletePeripheral"/> entity.
		/// </summary>
		/// <param name="port">Port number. <paramref name="port"/>.</param>
		/// <returns>value of type <see cref="ResponseMessage{IDpiDeletePeripheral}"/>.</returns>
		public ResponseMessage<IDpiDeletePeripheral> GetDelete(int port)
		{
			var originalPort = m_Owner.GetPort(port);
			if (originalPort == null)
				return new ResponseMessage<IDpiDeletePeripheral>(new ResultInfo(new ResultInfoErrorText(Resources.CantDelete_Header, string.Format(Resources.NoPort_Message, port))));

			string originalPortDescription = Resources.UnkDevice;
			IDpiDeviceInfoClass devInfoClass;
			// A port may hold a real module, a virtual one or both. The real one is preferred for
			// the description and for the host test.
			var module = originalPort.Real ?? originalPort.Virtual;
			if (module.Data_TryGetValue(out devInfoClass))
				originalPortDescription = devInfoClass.DeviceDescription;

            if (ReferenceEquals(module, this.m_Owner.Node.PrimaryModule))
                return new ResponseMessage<IDpiDeletePeripheral>(new ResultInfo(new ResultInfoErrorText(Resources.CantDelete_Header, string.Format(Resources.NoDeleteHost, originalPortDescription, port))));

            DpiAdjustPeripherals toAdjust;
			// Passing the port as originalPort locks its current entry as HostPort while the map
			// is built. A newPort of -1 makes validation lenient, so a second host or a peripheral
			// with no allowed port is tolerated rather than reported.
			var initResult = this.InitialValidation(port, -1, originalPortDescription, this.m_Owner, out toAdjust);
			if (!initResult.IsSuccess)
				return new ResponseMessage<IDpiDeletePeripheral>(initResult);

			// RemovePeripheralFromPort blanks the entry and then calls CorrectPeripherals with
			// deletion disallowed. A failed re-placement of another peripheral therefore comes
			// back as the result, and the adjusted map is still returned with it.
			var result = this.RemovePeripheralFromPort(ref toAdjust, port);
			toAdjust.UpdateChanges(m_Owner);
			return new ResponseMessage<IDpiDeletePeripheral>(null, result, toAdjust, DateTime.UtcNow);
		}

		/// <summary>
		/// Looks in the device database and returns all peripherals that may be added to the node.
		/// </summary>
		/// <returns>
		/// A list of all peripherals that may be added, sorted by name. Only one is returned per product family.
		/// </returns>
		public ResponseMessage<List<IDpiAddPeripheralInfo>> GetNewPeripherals()
		{
			// When the brand is not found in the database, the call succeeds with an empty list
			// instead of returning an error.
			List<IDpiAddPeripheralInfo> result = new List<IDpiAddPeripheralInfo>();
			IDatabaseSearcher brandSearcher;
			if (!DpiId.TryGetBrand(this.m_Owner.DatabaseSearcher, m_dpiNodeXml.Brand, out brandSearcher))
				return new ResponseMessage<List<IDpiAddPeripheralInfo>>(new List<IDpiAddPeripheralInfo>(), DateTime.UtcNow);

			DpiAdjustPeripherals toAdjust;
			// Lenient validation (-1, -1) over the owner. The resulting map is the common starting
			// point for every candidate below, and AddMovePeriph clones it for each trial, so
			// candidates do not affect one another.
			var initResult = this.InitialValidation(-1, -1, string.Empty, this.m_Owner, out toAdjust);
			if (!initResult.IsSuccess)
				return new ResponseMessage<List<IDpiAddPeripheralInfo>>(initResult);

			// GetNewPeripherals_Family supplies only IDs and group names. GetDriverNameImage is
			// then called on the list, and the loop reads Description, DriverCode, Image and
			// PreferredDefaultPort from each entry.
			List<DeviceImageInfo> allFamilies = this.GetNewPeripherals_Family(m_dpiNodeXml.Brand, toAdjust.WorkingNode);

			toAdjust.WorkingNode.GetDriverNameImage(allFamilies);
			foreach (DeviceImageInfo devInfo in allFamilies)
			{
				// Entries with neither a real nor a virtual ID have nothing to add and are
				// skipped.
				if (devInfo.ID.Value1 == null && devInfo.ID.Value2 == null)
					continue;

				DpiPortInfo portInfo = new DpiPortInfo
				{
					ID = devInfo.ID,
					Description = devInfo.Description,
					DriverCode = devInfo.DriverCode,

					PreferredDefaultPort = devInfo.PreferredDefaultPort,

					OriginalPort = -1,
					Port = -1,
					PortLocked = DpiPortLocked.Unlocked,
					CopyDataFromOriginal = false,
					OwnerPort = -1
				};

				// Allowed ports are the host ports whose compatible drivers include this
				// DriverCode. A device with no allowed port, or a host without peripheral port
				// data, drops the candidate before any placement is tried.
				this.SetAvailablePorts(portInfo, toAdjust.WorkingNode.PrimaryModule);
				if (portInfo.AvailablePorts == null || portInfo.AvailablePorts.Count == 0)
					continue;

				// All workable placements are collected (stopAtFirstSuccess is false), and each
				// records the candidate as its PrimaryChange. A failure, such as a reached
				// quantity limit or no workable port, drops only this device and is logged at
				// debug level.
				var peripherals = this.AddPeripheral(toAdjust, portInfo, DpiPortLocked.PrimaryAdjustment, false, true);

				if (!peripherals.ResultInfo.IsSuccess)
				{
					if (logger.IsDebugEnabled)
						logger.Debug(peripherals.ResultInfo);

					continue;
				}

				// UpdateChanges is run with the owner for each alternative, so every offered add
				// carries its own change data.
				foreach (DpiAdjustPeripherals perChange in peripherals.ResponseData)
					perChange.UpdateChanges(m_Owner);

				result.Add(new DpiAddPeriphInfo { DeviceId = devInfo.ID, GroupName = devInfo.GroupName, Image = devInfo.Image, Name = devInfo.Description, PreferredPort = devInfo.PreferredDefaultPort, ValidAdds = peripherals.ResponseData.Cast<IDpiAddPeripheral>() });
			}

			// Sorting by Name with the shared comparer happens once, after all candidates have
			// been gathered.
			result.Sort((a, b) => NaturalStringComparer.InvariantInstance.Compare(a.Name, b.Name));
			return new ResponseMessage<List<IDpiAddPeripheralInfo>>(result, DateTime.UtcNow);
		}

		/// <summary>
		/// Add Initial Validation.
		/// </summary>
		/// <param name="originalPort">Original PortNumber.</param>
		/// <param name="newPort">NewPort passed.</param>
		/// <param name="description">description of port.</param>
		/// <param name="workingNode">working node.</param>
		/// <param name="toAdjust">Adjusted peripheral struct.</param>
		/// <returns>result status of method.</returns>
		private ResultInfo InitialValidation(int originalPort, int newPort, string description, DpiNode workingNode, out DpiAdjustPeripherals toAdjust)
		{
			// Builds the working port map that every planning operation starts from. The port
			// named by originalPort is locked as HostPort so repairs leave it alone. A newPort
			// below zero skips the errors for a second host and for a peripheral with no allowed
			// port. toAdjust is assigned even when an error is returned, and some callers use its
			// WorkingNode without checking the result.
			toAdjust = new DpiAdjustPeripherals(workingNode);

			// maxModifications stays 0, so every map built here gets a MaxModfications of 2 unless
			// the caller raises it, as DoMultipleModuleReplacements does.
			int maxModifications = 0;
			IDpiPeripheralPortClass peripheralPorts;
			PortBitFlags portsAvailable = 0;

			List<int> tempPorts = new List<int>();

			// When the host has no peripheral port object, the mask stays 0 and only ports that
			// already hold modules get entries.
			toAdjust.WorkingNode.PrimaryModule.Data_TryGetValue(out peripheralPorts);
			if (peripheralPorts != null)
				portsAvailable = peripheralPorts.AvailablePeripheralPorts;

			// Bits 1 through 14 of the mask name the host's peripheral ports; bit 0 and bits 15
			// and above are never read. For a mask with bits 1, 2 and 5 set, ports 1, 2 and 5 get
			// empty Unlocked entries.
			for (ushort i = 1; i < 15; ++i)
			{
				if (((ushort)portsAvailable & (ushort)(1 << i)) != 0)
					tempPorts.Add(i);
			}

			foreach (int index in tempPorts)
			{
				toAdjust.newPortInfo[index] = new DpiPortInfo
				{
					ID = new ValuePair<DpiId, DpiSiId>(null, null),
					Port = index,
					OriginalPort = index,
					PortLocked = DpiPortLocked.Unlocked,
					OwnerPort = -1
				};
			}

			// Occupied ports then overwrite the empty entries. An occupied port outside the mask
			// still gets an entry under its own number.
			foreach (KeyValuePair<byte, DpiPort> kvp in toAdjust.WorkingNode.Ports)
			{
				Module acquiredModule = kvp.Value.Real ?? kvp.Value.Virtual;
				IDpiDeviceInfoClass devInfo;
				acquiredModule.Data_TryGetValue(out devInfo);
				DpiPortInfo portInfo = new DpiPortInfo
				{
					DriverCode = devInfo == null ? (ushort)0 : devInfo.SiDriverCode,
					Description = devInfo == null ? Resources.UnkDevice : devInfo.DeviceDescription,
					ID = new ValuePair<DpiId, DpiSiId>(kvp.Value.Real == null ? null : (DpiId)kvp.Value.Real.ModuleID, kvp.Value.Virtual == null ? null : (DpiSiId)kvp.Value.Virtual.ModuleID),

					OriginalPort = kvp.Key,
					Port = kvp.Key,
					PortLocked = kvp.Key == originalPort ? DpiPortLocked.HostPort : DpiPortLocked.Unlocked,
					OwnerPort = -1,
					PreferredDefaultPort = -1
				};

				SetAvailablePorts(portInfo, toAdjust.WorkingNode.PrimaryModule);
				toAdjust.newPortInfo[kvp.Key] = portInfo;

				DriverInfo availableDriver;
				// A driver with AdditionalSlots occupies neighbouring ports: the sign sets the
				// direction and the low seven bits set the count. For a device on port 4 with
				// AdditionalSlots 2, ports 5 and 6 become PhysicallyBlocked with OwnerPort 4, but
				// only if they exist in the map and are still Unlocked.
				if (portInfo.AvailablePorts != null && portInfo.AvailablePorts.TryGetValue(kvp.Key, out availableDriver) && availableDriver.AdditionalSlots != 0)
				{
					int incrementValue = availableDriver.AdditionalSlots > 0 ? 1 : -1;
					byte slots = (byte)(availableDriver.AdditionalSlots & 127);
					for (int i = 1; i <= slots; ++i)
					{
						byte currentIndex = (byte)(kvp.Key + i * incrementValue);
						DpiPortInfo blockedPortInfo;
						if (toAdjust.newPortInfo.TryGetValue(currentIndex, out blockedPortInfo) && blockedPortInfo.PortLocked == DpiPortLocked.Unlocked)
						{
							blockedPortInfo.PortLocked = DpiPortLocked.PhysicallyBlocked;
							blockedPortInfo.OwnerPort = kvp.Key;
						}
					}
				}
			}

			// PrimaryChange describes the operation being planned. Its ID is copied from the entry
			// at originalPort when one exists and is empty otherwise.
			toAdjust.MaxModfications = maxModifications + 2;
			toAdjust.PrimaryChange = new DpiPortInfo
			{
				OriginalPort = originalPort,
				Port = newPort,
				Description = description,
				ID = toAdjust.newPortInfo.ContainsKey(originalPort) ? toAdjust.newPortInfo[originalPort].ID : new ValuePair<DpiId, DpiSiId>(null, null),
				OwnerPort = -1
			};

			// This pass finds the host and any peripherals sitting on ports they are not allowed
			// on. The first entry, in map enumeration order, whose real ID is in the
			// PrimaryModules range becomes the host.
			int hostPort = -1;
			List<DpiPortInfo> connectionsToPreserve = new List<DpiPortInfo>();
			List<int> connectionsToRemove = new List<int>();
			foreach (DpiPortInfo modInfo in toAdjust.newPortInfo.Values)
			{
				if (modInfo.ID.Value1 == null && modInfo.ID.Value2 == null)
					continue;

				if (modInfo.ID.Value1 != null && m_dpiNodeXml.PrimaryModules.IsIdInRange(modInfo.ID.Value1))
				{
					if (hostPort == -1)
					{
						modInfo.PortLocked = DpiPortLocked.HostPort;
						hostPort = modInfo.Port;

						// The host module does not allow changes, only removal
						modInfo.AvailablePorts = new SortedList<int, DriverInfo>();
						continue;
					}
					else
					{
						// In lenient mode a second host is skipped and left where it is. It is
						// neither treated as the host nor checked for a disallowed port.
						if (newPort < 0)
							continue;

						string errText = Resources.IllegalConfiguration_Header;
						string errDescription = Resources.MoreThanOneHost_Message;
						string[] faultCauses = new string[] { Resources.NoMultidrive_Cause1 };
						string[] solutions = new string[] { string.Format(Resources.RemoveDevice_Solution1, modInfo.Description, modInfo.OriginalPort) };
						return new ResultInfo(new ResultInfoErrorText(errText, errDescription, faultCauses, solutions));
					}
				}

				// A peripheral the host accepts on no port is an error only in strict mode. In
				// lenient mode it stays where it is.
				if (modInfo.AvailablePorts == null || modInfo.AvailablePorts.Count == 0)
				{
					if (newPort < 0)
						continue;

					string errText = Resources.IllegalConfiguration_Header;
					string errDescription = string.Format(Resources.InvalidPeripheral_Message, modInfo.Description, modInfo.OriginalPort);
					string[] faultCauses = new string[] { Resources.NoMultidrive_Cause1 };
					string[] solutions = new string[] { string.Format(Resources.RemoveDevice_Solution1, modInfo.Description, modInfo.OriginalPort) };
					return new ResultInfo(new ResultInfoErrorText(errText, errDescription, faultCauses, solutions));
				}
				else if (!modInfo.AvailablePorts.ContainsKey(modInfo.Port))
					connectionsToRemove.Add(modInfo.Port);
			}

			// Misplaced peripherals are lifted out only after the enumeration has ended, because
			// DoRemove writes into the map being enumerated. Each returned entry has its Port set
			// to -1.
			foreach (int port in connectionsToRemove)
			{
				connectionsToPreserve.Add(this.DoRemove(toAdjust, port));
			}

			// A map without any host is rejected in both modes, after the misplaced peripherals
			// have already been lifted out of toAdjust.
			if (hostPort == -1)
				return new ResultInfo(new ResultInfoErrorText(Resources.IllegalConfiguration_Header, Resources.NoHost_Message));

			// Each lifted peripheral is re-placed on its first workable port. On success toAdjust
			// becomes the returned copy, and every lock except HostPort is cleared so the caller's
			// operation starts unlocked. A peripheral that cannot be placed stays out of the map,
			// and success is still returned.
			foreach (DpiPortInfo modInfo in connectionsToPreserve)
			{
				var resp = this.AddPeripheral(toAdjust, modInfo, DpiPortLocked.Unlocked, true, false);

				if (resp.ResultInfo.IsSuccess)
				{
					toAdjust = resp.ResponseData[0];
					foreach (DpiPortInfo modifyInfo in toAdjust.newPortInfo.Values)
					{
						if (modifyInfo.PortLocked != DpiPortLocked.HostPort)
							modifyInfo.PortLocked = DpiPortLocked.Unlocked;
					}
				}
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Add peripheral to adjacent port methods.
		/// </summary>
		/// <param name="toAdjust">The ad toAdjust.</param>
		/// <param name="toAdd">Port info.</param>
		/// <param name="lockType">type of lock.</param>
		/// <param name="stopAtFirstSuccess">Flag to stop at first success.</param>
		/// <param name="makePrimary">Flag for primary.</param>
		/// <returns>response status.</returns>
		private ResponseMessage<List<DpiAdjustPeripherals>> AddPeripheral(DpiAdjustPeripherals toAdjust, DpiPortInfo toAdd, DpiPortLocked lockType, bool stopAtFirstSuccess, bool makePrimary)
		{
			// Adding is AddMovePeriph with AddPeripheralToPort as the step and the quantity-limit
			// check switched on. Displaced peripherals re-placed through AddPeriphBackIn and
			// CorrectPeripherals also come through here, so their limits are checked as well.
			return this.AddMovePeriph(toAdjust, toAdd, lockType, stopAtFirstSuccess, makePrimary, this.AddPeripheralToPort, Resources.UnableToAdd, true);
		}

		/// <summary>
		/// Adds moved peripheral method.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="periph">Port info.</param>
		/// <param name="lockType">type of lock.</param>
		/// <param name="stopAtFirstSuccess">stops method.</param>
		/// <param name="makePrimary">Flag only used for add operation.</param>
		/// <param name="adjustMethod">how type of move this is.</param>
		/// <param name="failString">reason why failed.</param>
		/// <param name="bAddingNewPeripheral">is adding new peripheral.</param>
		/// <returns>response status.</returns>
		private ResponseMessage<List<DpiAdjustPeripherals>> AddMovePeriph(DpiAdjustPeripherals toAdjust, DpiPortInfo periph, DpiPortLocked lockType, bool stopAtFirstSuccess, bool makePrimary, AdjustPeriph adjustMethod, string failString, bool bAddingNewPeripheral)
		{
			// Tries periph on each of its allowed ports and returns one independent adjusted map
			// for each port that works. toAdjust itself is not changed: each trial runs on a clone
			// of the map and a clone of periph, and the step may replace the cloned map through
			// its ref parameter.
			List<DpiAdjustPeripherals> toReturn = new List<DpiAdjustPeripherals>();

			// A null AvailablePorts means SetAvailablePorts found no peripheral port object on the
			// host. An empty list instead falls through to the generic failString error.
			if (periph.AvailablePorts == null)
			{
				string errText = Resources.IllegalConfiguration_Header;
				string errDescription = string.Format(Resources.InvalidPeripheral_Message, periph.Description, periph.OriginalPort);
				string[] faultCauses = new string[] { Resources.NoMultidrive_Cause1 };
				return new ResponseMessage<List<DpiAdjustPeripherals>>(new ResultInfo(new ResultInfoErrorText(errText, errDescription, faultCauses, new string[] { string.Format(Resources.RemoveDevice_Solution1, periph.Description, periph.OriginalPort) })));
			}

			// The limit is checked once for each allowed port's driver before any placement. If
			// any of them has a QuantityLimit already reached in the map, the whole add is
			// refused, even if another port's driver would allow it.
			if (bAddingNewPeripheral)
			{
				foreach (KeyValuePair<int, DriverInfo> kvp in periph.AvailablePorts)
				{
					if (kvp.Value.QuantityLimit > 0 && this.WillDeviceExceedQuantityLimit(kvp.Value, toAdjust))
						return new ResponseMessage<List<DpiAdjustPeripherals>>(new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, Resources.CantExceedQuantityLimit, null, new string[] { Resources.CantChange_Solution1 })));
				}
			}

			// Pass 0 considers only empty, unblocked ports and pass 1 only occupied or blocked
			// ones, so placements that displace nothing are found and listed first. The break on
			// success leaves only the current pass; the second pass still runs, and callers that
			// want one answer take element 0, the earliest success.
			for (int checkPass = 0; checkPass < 2; ++checkPass)
			{
				foreach (KeyValuePair<int, DriverInfo> kvp in periph.AvailablePorts)
				{
					if (toAdjust.newPortInfo.ContainsKey(kvp.Key))
					{
						// A blocked port is usable only when the device that owns the block is
						// Unlocked and can therefore be pushed away. Any other lock on the target
						// excludes it.
						if (toAdjust.newPortInfo[kvp.Key].PortLocked == DpiPortLocked.PhysicallyBlocked)
						{
							if (toAdjust.newPortInfo[toAdjust.newPortInfo[kvp.Key].OwnerPort].PortLocked == DpiPortLocked.Unlocked)
							{
								// Do nothing, just continue to the availability check
							}
							else
								continue;
						}
						else if (toAdjust.newPortInfo[kvp.Key].PortLocked != DpiPortLocked.Unlocked)
							continue;

						DriverInfo availableDriver;
						// If the driver at this port also claims neighbouring slots, every slot
						// port present in the map must be Unlocked or PhysicallyBlocked. A slot
						// held under any other lock rules this port out.
						if (periph.AvailablePorts != null && periph.AvailablePorts.TryGetValue(kvp.Key, out availableDriver) && availableDriver.AdditionalSlots != 0)
						{
							bool isValidAssumption = true;
							int incrementValue = availableDriver.AdditionalSlots > 0 ? 1 : -1;
							byte slots = (byte)(availableDriver.AdditionalSlots & 127);
							for (int i = 1; i <= slots; ++i)
							{
								byte currentIndex = (byte)(kvp.Key + i * incrementValue);
								DpiPortInfo blockedPortInfo;
								if (toAdjust.newPortInfo.TryGetValue(currentIndex, out blockedPortInfo) && blockedPortInfo.PortLocked != DpiPortLocked.Unlocked && blockedPortInfo.PortLocked != DpiPortLocked.PhysicallyBlocked)
								{
									isValidAssumption = false;
									break;
								}
							}

							if (!isValidAssumption)
								continue;
						}

						if (checkPass == 0 && (toAdjust.newPortInfo[kvp.Key].ID.Value1 != null || toAdjust.newPortInfo[kvp.Key].ID.Value2 != null || toAdjust.newPortInfo[kvp.Key].PortLocked == DpiPortLocked.PhysicallyBlocked))
							continue;

						if (checkPass == 1 && toAdjust.newPortInfo[kvp.Key].ID.Value1 == null && toAdjust.newPortInfo[kvp.Key].ID.Value2 == null && toAdjust.newPortInfo[kvp.Key].PortLocked != DpiPortLocked.PhysicallyBlocked)
							continue;

						// Cloning here keeps the alternatives apart: whether the trial fails or
						// succeeds, toAdjust is unchanged for the next port.
						DpiAdjustPeripherals tempPeriph = toAdjust.Clone();
						DpiPortInfo cloneInfo = periph.Clone();
						var result = adjustMethod(ref tempPeriph, cloneInfo, kvp.Key, lockType);

						// After the device lands, each slot port receives a dummy
						// PhysicallyBlocked entry owned by this port. It is placed through
						// AddPeripheralToPort, so any device sitting there is displaced and
						// re-placed. With AdditionalSlots 2 at port 4, dummies go to ports 5 and
						// 6; the first failure stops the loop and the trial is not returned.
						if (result.IsSuccess && periph.AvailablePorts != null && periph.AvailablePorts.TryGetValue(kvp.Key, out availableDriver) && availableDriver.AdditionalSlots != 0)
						{
							int incrementValue = availableDriver.AdditionalSlots > 0 ? 1 : -1;
							byte slots = (byte)(availableDriver.AdditionalSlots & 127);
							for (int i = 1; i <= slots; ++i)
							{
								byte currentIndex = (byte)(kvp.Key + i * incrementValue);
								DpiPortInfo dummyBlockedPort = new DpiPortInfo { AvailablePorts = null, CopyDataFromOriginal = false, Description = null, DriverCode = 0, ID = new ValuePair<DpiId, DpiSiId>(null, null), OriginalPort = currentIndex, OwnerPort = kvp.Key, Port = currentIndex, PortLocked = DpiPortLocked.PhysicallyBlocked, PreferredDefaultPort = -1 };

								DpiPortInfo modifyPort = tempPeriph.NewPortInfo[currentIndex];
								// When the slot still holds a device at its own original position,
								// the dummy's OriginalPort is set to -1 so the dummy does not
								// claim that position.
								if (modifyPort.ID.Value1 != null || modifyPort.ID.Value2 != null)
								{
									if (modifyPort.OriginalPort == currentIndex)
										dummyBlockedPort.OriginalPort = -1;
								}

								result = this.AddPeripheralToPort(ref tempPeriph, dummyBlockedPort, currentIndex, DpiPortLocked.PhysicallyBlocked);
								if (!result.IsSuccess)
									break;
							}
						}

						// PrimaryChange is set on the clone even when the trial failed, but only
						// successful clones are returned.
						if (makePrimary)
							tempPeriph.PrimaryChange = cloneInfo;

						if (result.IsSuccess)
						{
							toReturn.Add(tempPeriph);
							if (stopAtFirstSuccess)
								break;
						}
					}
				}
			}

			// Successes are returned with DateTime.MinValue as their time stamp. When there are
			// none, failString is formatted with the peripheral's description.
			if (toReturn.Count > 0)
				return new ResponseMessage<List<DpiAdjustPeripherals>>(toReturn, DateTime.MinValue);

            return new ResponseMessage<List<DpiAdjustPeripherals>>(new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, string.Format(failString, periph.Description), null, new string[] { Resources.CantChange_Solution1 })));
		}

		/// <summary>
		/// Checks to see if a device will exceed the quantity limit for the driver.
		/// </summary>
		/// <param name="port"> port details. </param>
		/// <param name="toAdjust"> holds info about device. </param>
		/// <returns> true if the limit is reached. </returns>
		private bool WillDeviceExceedQuantityLimit(DriverInfo port, DpiAdjustPeripherals toAdjust)
		{
			// Counts map entries with the same DriverCode as the port's driver and returns true
			// once the count reaches QuantityLimit. With a limit of 2 and two such devices already
			// in the map, the result is true, so a third is refused. With a limit of 0 the first
			// match makes the counter 1, which never equals 0, so the result is false.
			int counter = 0;

			foreach (DpiPortInfo device in toAdjust.newPortInfo.Values)
			{
				if (device.DriverCode == port.DriverCode)
				{
					counter++;
					if (counter == port.QuantityLimit)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adds peripheral to all available ports.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="toAdd">Port info.</param>
		/// <param name="port">port to add to.</param>
		/// <param name="lockType">locked state.</param>
		/// <returns>result status.</returns>
		private ResultInfo AddPeripheralToPort(ref DpiAdjustPeripherals toAdjust, DpiPortInfo toAdd, int port, DpiPortLocked lockType)
		{
			// Places toAdd on the port and locks it with lockType so later steps of the same chain
			// do not move it again, then finds a home for whatever was displaced. The lock is
			// written through the map after DoAdd has stored toAdd there.
			DpiPortInfo removedPeriph = this.DoAdd(toAdjust, toAdd, port);
			toAdjust.newPortInfo[port].PortLocked = lockType;

			return this.AddPeriphBackIn(ref toAdjust, removedPeriph);
		}

		/// <summary>
		/// Adds peripheral to traget port.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="toAdd">Port info.</param>
		/// <param name="port">port to add to.</param>
		/// <returns>result.</returns>
		private DpiPortInfo DoAdd(DpiAdjustPeripherals toAdjust, DpiPortInfo toAdd, int port)
		{
			// Swaps toAdd into the port and returns what was there. If the port was only
			// physically blocked, the device that owns the block is lifted out instead and
			// returned. Otherwise, when the displaced entry still has a positive Port, the blocks
			// it owned are released. For a device on port 4 with slots 5 and 6, adding onto 5
			// removes the device from 4 and returns it, while adding onto 4 returns it and unlocks
			// ports 5 and 6.
			DpiPortInfo removedPeriph = toAdjust.newPortInfo[port];
			toAdd.Port = port;
			toAdjust.newPortInfo[port] = toAdd;

			if (removedPeriph.PortLocked == DpiPortLocked.PhysicallyBlocked)
				removedPeriph = this.DoRemove(toAdjust, removedPeriph.OwnerPort);

			if (removedPeriph.Port > 0)
			{
				this.RemovePhysicalBlocksByOwner(toAdjust, removedPeriph.Port);
			}

			return removedPeriph;
		}

		/// <summary>
		/// Used when the original port has driver slots that will block ports.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="ownerPortNum">Original owner port.</param>
		private void RemovePhysicalBlocksByOwner(DpiAdjustPeripherals toAdjust, int ownerPortNum)
		{
			// Every entry whose OwnerPort equals ownerPortNum becomes Unlocked with no owner.
			// Dummy block entries carry no IDs, so they turn back into free ports.
			foreach (DpiPortInfo perInfo in toAdjust.newPortInfo.Values)
			{
				if (perInfo.OwnerPort != ownerPortNum)
					continue;

				perInfo.OwnerPort = -1;
				perInfo.PortLocked = DpiPortLocked.Unlocked;
			}
		}

		/// <summary>
		/// Adds the a removed peripheral back into the collection.
		/// </summary>
		/// <param name="toAdjust">port that was moved.</param>
		/// <param name="displacedPeripheral">Peripheral to put back.</param>
		/// <returns>result status.</returns>
		private ResultInfo AddPeriphBackIn(ref DpiAdjustPeripherals toAdjust, DpiPortInfo displacedPeripheral)
		{
			// A displaced entry with an ID is a peripheral and is re-placed on its first workable
			// port with the AdjustedOnce lock, which stops later steps of the same chain from
			// displacing it again. An empty displaced entry needs no new home, so the map is
			// checked for misplaced peripherals instead. The adjusted copy goes back to the caller
			// through ref.
			if (displacedPeripheral.ID.Value1 != null || displacedPeripheral.ID.Value2 != null)
			{
				var pushedReplace = this.AddPeripheral(toAdjust, displacedPeripheral, DpiPortLocked.AdjustedOnce, true, false);
				if (!pushedReplace.ResultInfo.IsSuccess)
					return pushedReplace.ResultInfo;

				toAdjust = pushedReplace.ResponseData[0];
				return ResultInfo.GetSuccessResult();
			}
			else
				return this.CorrectPeripherals(ref toAdjust, false);
		}

		/// <summary>
		/// corrects peripheral list.
		/// </summary>
		/// <param name="toAdjust">Ports that were moved.</param>
		/// <param name="allowDelete">true if can delete, false if not.</param>
		/// <returns>result status.</returns>
		private ResultInfo CorrectPeripherals(ref DpiAdjustPeripherals toAdjust, bool allowDelete)
		{
			// The guard runs before ModificationCount is incremented. Starting from a count of 0
			// with the default MaxModfications of 2, three calls on the same map run and the
			// fourth returns Unsolvable.
			if (toAdjust.ModificationCount > toAdjust.MaxModfications)
				return new ResultInfo(new ResultInfoErrorText(Resources.Unsolvable_Header, Resources.Unsolvable_Message, null, new string[] { Resources.CantChange_Solution1 }));

			toAdjust.ModificationCount++;

			int emptyPort;
			bool isCurrentPortValid;
			int portToClear = -1;
			// Looks for the first placed, non-host peripheral whose current port is not among its
			// allowed ports. Empty entries, the host and devices with no allowed ports are
			// skipped.
			foreach (DpiPortInfo portInfo in toAdjust.newPortInfo.Values)
			{
				if (portInfo.ID.Value1 == null && portInfo.ID.Value2 == null)
					continue;

				if (portInfo.PortLocked == DpiPortLocked.HostPort)
					continue;

				if (portInfo.AvailablePorts == null || portInfo.AvailablePorts.Count == 0)
					continue;

				emptyPort = -1;
				isCurrentPortValid = false;
				// AvailablePorts is sorted, so the scan stops at the current port when that port
				// is allowed. For a misplaced device the whole list is scanned, and emptyPort ends
				// as the highest-numbered empty, unblocked allowed port, or -1. A device on an
				// allowed port is left alone whatever emptyPort holds.
				foreach (KeyValuePair<int, DriverInfo> pair in portInfo.AvailablePorts)
				{
					if (pair.Key == portInfo.Port)
					{
						isCurrentPortValid = true;
						break;
					}

					if (toAdjust.newPortInfo[pair.Key].ID.Value1 == null && toAdjust.newPortInfo[pair.Key].ID.Value2 == null && toAdjust.newPortInfo[pair.Key].PortLocked != DpiPortLocked.PhysicallyBlocked)
						emptyPort = pair.Key;
				}

				if (isCurrentPortValid && emptyPort == -1)
					continue;

				if (!isCurrentPortValid)
				{
					// A PrimaryAdjustment entry is the device the caller asked for and is not
					// moved. Instead, portToClear records the empty allowed port found for it, and
					// the scan continues.
					if (portInfo.PortLocked == DpiPortLocked.PrimaryAdjustment)
					{
						if (logger.IsErrorEnabled)
							logger.Error("Illegal Port for Primary Module, but no other empty ports available!");
						portToClear = emptyPort;
					}
					else
					{
						// Any other misplaced device is lifted out, unlocked and re-added on its
						// first workable port. If that fails and allowDelete is set, the device
						// stays removed and correction restarts on the rest of the map; without
						// allowDelete the failure is returned. Only one misplaced device is
						// handled directly per call, and others can be reached through the nested
						// corrections of the re-add.
						this.DoRemove(toAdjust, portInfo.Port);
						portInfo.PortLocked = DpiPortLocked.Unlocked;
						var pushedReplace = this.AddPeripheral(toAdjust, portInfo, DpiPortLocked.AdjustedOnce, true, false);
						if (!pushedReplace.ResultInfo.IsSuccess)
						{
							if (allowDelete)
								return this.CorrectPeripherals(ref toAdjust, true);

							return pushedReplace.ResultInfo;
						}

						toAdjust = pushedReplace.ResponseData[0];
						return ResultInfo.GetSuccessResult();
					}
				}
			}

			// No primary device recorded a port, so the map is accepted.
			if (portToClear == -1)
				return ResultInfo.GetSuccessResult();

			// Entries that are primary, host or empty are passed over. If none of the rest can use
			// portToClear, the loop ends and Unsolvable is returned.
			foreach (DpiPortInfo portInfo in toAdjust.newPortInfo.Values)
			{
				if (portInfo.PortLocked == DpiPortLocked.PrimaryAdjustment || portInfo.PortLocked == DpiPortLocked.HostPort || portInfo.ID.Value1 == null && portInfo.ID.Value2 == null)
					continue;

				// The code looks for a device that lists portToClear among its allowed ports, and
				// moves it there.
				if (portInfo.AvailablePorts == null || !portInfo.AvailablePorts.ContainsKey(portToClear))
					continue;

				// The move runs with AdjustedOnce, and its result, including any nested
				// re-placement, becomes the result of this call.
				return this.MovePeripheralToPort(ref toAdjust, portInfo, portToClear, DpiPortLocked.AdjustedOnce);
			}

			return new ResultInfo(new ResultInfoErrorText(Resources.Unsolvable_Header, Resources.Unsolvable_Message, null, new string[] { Resources.CantChange_Solution1 }));
		}

		/// <summary>
		/// Enables moving a peripheral to another open port.
		/// Moved to new port and then token back in.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="toMove">Port info.</param>
		/// <param name="port">port to add to.</param>
		/// <param name="lockType">locked state.</param>
		/// <returns>result status.</returns>
		private ResultInfo MovePeripheralToPort(ref DpiAdjustPeripherals toAdjust, DpiPortInfo toMove, int port, DpiPortLocked lockType)
		{
			// DoRemove resets Port on the object held in the map. When toMove is a separate object
			// from that map entry, toMove.Port still names the old port for the block release that
			// follows. Any occupant of the target is then re-placed through AddPeriphBackIn.
			this.DoRemove(toAdjust, toMove.Port);
			this.RemovePhysicalBlocksByOwner(toAdjust, toMove.Port);

			DpiPortInfo removedPeriph = this.DoAdd(toAdjust, toMove, port);
			// The lock is set on toMove after DoAdd, which stored that same object in the map.
			toMove.PortLocked = lockType;

			return this.AddPeriphBackIn(ref toAdjust, removedPeriph);
		}

		/// <summary>
		/// Removes peripheral to all available ports.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="port">port to add to.</param>
		/// <returns>result.</returns>
		private DpiPortInfo DoRemove(DpiAdjustPeripherals toAdjust, int port)
		{
			// Leaves an empty, Unlocked entry at the port with the same Port and OriginalPort -1,
			// and marks the returned entry as unplaced by setting its Port to -1. Blocks owned by
			// the removed device are not released here; MovePeripheralToPort, for example, does
			// that itself.
			DpiPortInfo toReturn = toAdjust.newPortInfo[port];
			toAdjust.newPortInfo[port] = new DpiPortInfo { Port = port, OriginalPort = -1, PortLocked = DpiPortLocked.Unlocked, OwnerPort = -1 };
			toReturn.Port = -1;

			return toReturn;
		}

		/// <summary>
		/// Removes peripheral from port and corrects remaining peripherals.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="port">port to add to.</param>
		/// <returns>value of type <see cref="ResultInfo"/>.</returns>
		private ResultInfo RemovePeripheralFromPort(ref DpiAdjustPeripherals toAdjust, int port)
		{
			this.DoRemove(toAdjust, port);

			// Correction runs without deletion, so a peripheral that cannot be re-placed makes the
			// whole removal report failure.
			return this.CorrectPeripherals(ref toAdjust, false);
		}

		/// <summary>
		/// Removes peripheral from port without correcting remaining peripherals.
		/// </summary>
		/// <param name="toAdjust">Orig Port.</param>
		/// <param name="port">port to add to.</param>
		/// <returns>value of type <see cref="ResultInfo"/>.</returns>
		private ResultInfo RemovePeripheralFromPortNoShuffle(ref DpiAdjustPeripherals toAdjust, int port)
		{
			// Only the entry is blanked. Other peripherals, and any blocks owned by the removed
			// device, stay as they are.
			this.DoRemove(toAdjust, port);

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Sets available ports.
		/// </summary>
		/// <param name="portInfo">port details.</param>
		/// <param name="hostModule">host module being listed agains.</param>
		private void SetAvailablePorts(DpiPortInfo portInfo, Module hostModule)
		{
			// Fills portInfo.AvailablePorts with the host ports whose compatible drivers include
			// one with the device's DriverCode, each mapped to the first such DriverInfo. Null
			// means the host has no peripheral port object; an empty list means the device is
			// excluded or fits nowhere. The list is sorted by port, which sets the order in which
			// AddMovePeriph and CorrectPeripherals try ports.
			IDpiPeripheralPortClass peripheralPorts;
			hostModule.Data_TryGetValue(out peripheralPorts);
			if (peripheralPorts == null)
			{
				portInfo.AvailablePorts = null;
				return;
			}


			SortedList<int, DriverInfo> toReturn = new SortedList<int, DriverInfo>();

			// Check to see if this module is a later module that is only supported on the newest Host module
			if (portInfo.ID.IsNotNull() && portInfo.ID.Value1.IsNotNull() && peripheralPorts.IsPeripheralExcluded(portInfo.ID.Value1))
			{
				portInfo.AvailablePorts = toReturn;
				return;
			}

			foreach (KeyValuePair<ushort, IDpiPeripheralPortInstance> kvp in peripheralPorts.PeripheralPorts)
			{
				foreach (DriverInfo driversAvail in kvp.Value.CompatibleDrivers)
				{
					if (driversAvail.DriverCode == portInfo.DriverCode)
					{
						toReturn.Add(kvp.Key, driversAvail);
						break;
					}
				}
			}

			portInfo.AvailablePorts = toReturn;
		}

		/// <summary>
		/// Gets peripherals that are compatible for a given port.
		/// </summary>
		/// <param name="brand">Driverbase brand.</param>
		/// <param name="nodeForSearch">Node For search.</param>
		/// <returns>list of device image info.</returns>
		private List<DeviceImageInfo> GetNewPeripherals_Family(RaStdDrvBrandCode brand, DpiNode nodeForSearch)
		{
			// Builds one candidate ID pair for each eligible family, or for each eligible
			// configuration of families in the ModulesByConfig range, all matched against the
			// node's host ID. Only ID and GroupName are set here. A virtual version of 0.0
			// (noVersion) is treated below as the pass-through case.
			ValuePair<DpiId, DpiSiId> result = default(ValuePair<DpiId, DpiSiId>);
			DeviceImageInfo toAdd;
			string groupName;
			Version noVersion = new Version(0, 0);

			var allFamilies = DpiId.GetAllFamilyCustom(nodeForSearch.DatabaseSearcher, brand);
			List<DeviceImageInfo> results = new List<DeviceImageInfo>();
			foreach (var family in allFamilies)
			{
				// groupName is set by this call and overwritten by the per-configuration check for
				// configuration families, so each entry carries the group of its own
				// configuration.
				if (!this.m_dpiNodeXml.CanBePeripheralModule(family.Value1.FamilyCode, out groupName))
					continue;

				if (this.m_dpiNodeXml.ModulesByConfig.IsIdInRange(family.Value1))
				{
					var config = DpiId.GetAllConfigs(family.Value2, family.Value1);
					foreach (var cfg in config)
					{
						if (!this.m_dpiNodeXml.CanBePeripheralModule(cfg.Value1.FamilyCode, cfg.Value1.ConfigCode, out groupName))
							continue;

						// A first SiCompatible database is used as found unless its virtual
						// version is 0.0.
						if (DpiId.TryGetFirstDatabaseInConfig(cfg.Value2, nodeForSearch.PrimaryModule.ModuleID as DpiId, cfg.Value1, false, DpiIdType.SiCompatible, out result))
						{
							if (result.Value2.Version == noVersion)
							{

							// This is a pass through config, look for largest Rev
							var New = DpiId.GetAllDatabasesInConfig(cfg.Value2, nodeForSearch.PrimaryModule.ModuleID as DpiId, cfg.Value1, false, DpiIdType.SiCompatible);
							Version currentSiVersion = new Version(0, 0);
							Version currentVirtualVersion = new Version(0, 0);

							ValuePair<DpiId, DpiSiId> selectedSi = new ValuePair<DpiId, DpiSiId>(null, null);
							ValuePair<DpiId, DpiSiId> selectedVirtual = new ValuePair<DpiId, DpiSiId>(null, null);
							bool hasResultSi = false;
							bool hasResultVirtual = false;
							// Two best picks are tracked by real version: one over all databases
							// and one over only those whose virtual version is not 0.0, and the
							// second wins when it exists. With real versions 1.0, 2.0 and 4.0
							// whose virtual versions are 0.0, 3.0 and 0.0, the first pick is the
							// 4.0 entry and the chosen one is the 2.0 entry. Because of >=, ties
							// go to the later entry.
							foreach (var db in New)
							{
								if (db.Value1.Version >= currentVirtualVersion)
								{
									selectedVirtual = db;
									currentVirtualVersion = db.Value1.Version;
									hasResultVirtual = true;
								}

								if (db.Value2.Version == noVersion)
									continue;

								if (db.Value1.Version >= currentSiVersion)
								{
									selectedSi = db;
									currentSiVersion = db.Value1.Version;
									hasResultSi = true;
								}
							}

							if (hasResultSi)
								result = selectedSi;
							else if (hasResultVirtual)
								result = selectedVirtual;
							}
						}
						else
						{
							// When there is no SiCompatible database, a Full one is required. The
							// highest version wins, read from the real ID or else the virtual ID,
							// with ties going to the later entry.
							if (!DpiId.TryGetFirstDatabaseInConfig(cfg.Value2, nodeForSearch.PrimaryModule.ModuleID as DpiId, cfg.Value1, false, DpiIdType.Full, out result))
								continue;

							// This is a pass through config, look for largest Rev
							var New = DpiId.GetAllDatabasesInConfig(cfg.Value2, nodeForSearch.PrimaryModule.ModuleID as DpiId, cfg.Value1, false, DpiIdType.Full);
							Version currentVersion = new Version(0, 0);
							foreach (var db in New)
							{
								Version theVersion;
								if (!ReferenceEquals(db.Value1, null))
									theVersion = db.Value1.Version;
								else if (!ReferenceEquals(db.Value2, null))
									theVersion = db.Value2.Version;
								else
									theVersion = null;

								if (!ReferenceEquals(theVersion, null) && theVersion >= currentVersion)
								{
									result = db;
									currentVersion = theVersion;
								}
							}
						}

						// Even if it is listed as the only option, if it is a custom module, make sure there is a virtual version available
						if (!ReferenceEquals(result.Value1, null) && ReferenceEquals(result.Value2, null))
						{
							// The candidate is built only to inspect its device info. It is kept
							// when it cannot be built, has no device info, supports
							// VirtualObjects, or has an SiCompatible database, in which case that
							// database replaces result. Otherwise it is skipped.
							DpiExactDevice ready = new DpiExactDevice(nodeForSearch, result.Value1, result.Value2, this.m_dpiNodeXml);
							var test = ready.CreateMe();
							IDpiDeviceInfoClass devInfoClass;
							if (!test.ResultInfo.IsSuccess || !test.ResponseData.DefaultModule.Data_TryGetValue(out devInfoClass) || devInfoClass.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualObjects) || DpiId.TryGetFirstDatabaseInConfig(cfg.Value2, nodeForSearch.PrimaryModule.ModuleID as DpiId, cfg.Value1, false, DpiIdType.SiCompatible, out result))
							{
								/*do nothing */
							}
							else
								continue;
						}

						toAdd = new DeviceImageInfo();
						toAdd.ID = result;
						toAdd.GroupName = groupName;
						results.Add(toAdd);
					}
				}
				else
				{
					// Families outside ModulesByConfig are looked up directly among the custom
					// databases. Without a match, the family contributes nothing.
					if(DpiId.TryGetFirstDatabaseInCustom(family.Value2, nodeForSearch.PrimaryModule.ModuleID as DpiId, family.Value1, true, DpiIdType.Full, out result))
                    {
						toAdd = new DeviceImageInfo();
						toAdd.ID = result;
						toAdd.GroupName = groupName;
						results.Add(toAdd);
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Provides a list of all the valid connections for an address in the node.
		/// </summary>
		/// <param name="port">Port number.</param>
		/// <returns>
		/// A list of IDs which can be added to the node at the given port.
		/// </returns>
		public ResponseMessage<List<IDpiAddPeripheralInfo>> GetNewPeripherals(int port)
		{
			// Searches the owner. UpdateFixedPeripherals calls the internal form with a working
			// clone instead.
			return this.GetNewPeripheralsInternal(port, this.m_Owner);
		}

		/// <summary>
		/// Gets New Peripherals.
		/// </summary>
		/// <param name="port">port to start with.</param>
		/// <param name="nodeToSearch">node to look in.</param>
		/// <returns>list.</returns>
		protected ResponseMessage<List<IDpiAddPeripheralInfo>> GetNewPeripheralsInternal(int port, DpiNode nodeToSearch)
		{
			List<IDpiAddPeripheralInfo> result = new List<IDpiAddPeripheralInfo>();

			IDatabaseSearcher brandSearcher;
			if (!DpiId.TryGetBrand(nodeToSearch.DatabaseSearcher, m_dpiNodeXml.Brand, out brandSearcher))
				return new ResponseMessage<List<IDpiAddPeripheralInfo>>(new List<IDpiAddPeripheralInfo>(), DateTime.UtcNow);

			DpiAdjustPeripherals toAdjust;
			// Strict validation: originalPort and newPort are both the target, so a second host or
			// a peripheral with no allowed port fails the whole request, and the target's current
			// occupant starts locked as HostPort.
			var initResult = this.InitialValidation(port, port, string.Empty, nodeToSearch, out toAdjust);
			if (!initResult.IsSuccess)
				return new ResponseMessage<List<IDpiAddPeripheralInfo>>(initResult);

			List<DeviceImageInfo> allFamilies = this.GetNewPeripherals_Family(m_dpiNodeXml.Brand, toAdjust.WorkingNode);

			toAdjust.WorkingNode.GetDriverNameImage(allFamilies);
			foreach (DeviceImageInfo devInfo in allFamilies)
			{
				if (devInfo.ID.Value1 == null && devInfo.ID.Value2 == null)
					continue;

				DpiPortInfo portInfo = new DpiPortInfo
				{
					ID = devInfo.ID,
					Description = devInfo.Description,
					DriverCode = devInfo.DriverCode,

					PreferredDefaultPort = devInfo.PreferredDefaultPort,

					OriginalPort = -1,
					Port = -1,
					PortLocked = DpiPortLocked.Unlocked,
					CopyDataFromOriginal = false,
					OwnerPort = -1
				};

				this.SetAvailablePorts(portInfo, toAdjust.WorkingNode.PrimaryModule);
				// Only devices allowed on this exact port are offered.
				if (portInfo.AvailablePorts == null || !portInfo.AvailablePorts.ContainsKey(port))
					continue;

				// Each candidate works on its own clone of the map and is placed straight onto the
				// port with AddPeripheralToPort. That skips AddMovePeriph's two-pass search, this
				// candidate's quantity-limit check and the claiming of its slot ports. Any
				// occupant is displaced and re-placed elsewhere.
				var adjustPeriphs = toAdjust.Clone();
				var resInfo = this.AddPeripheralToPort(ref adjustPeriphs, portInfo, port, DpiPortLocked.PrimaryAdjustment);

				if (!resInfo.IsSuccess)
				{
					if (logger.IsDebugEnabled)
						logger.Debug(resInfo);

					continue;
				}

				// UpdateChanges is run with the node that was searched, which is the owner when
				// this is called through GetNewPeripherals(int).
				adjustPeriphs.PrimaryChange = portInfo;
				adjustPeriphs.UpdateChanges(adjustPeriphs.WorkingNode);
				List<DpiAdjustPeripherals> peripherals = new List<DpiAdjustPeripherals>();
				peripherals.Add(adjustPeriphs);
				// Each offered device has exactly one valid add, at the requested port, and
				// PreferredPort is that port rather than the device's own preference.
				result.Add(new DpiAddPeriphInfo { DeviceId = devInfo.ID, GroupName = devInfo.GroupName, Image = devInfo.Image, Name = devInfo.Description, PreferredPort = port, ValidAdds = peripherals.Cast<IDpiAddPeripheral>() });
			}

			// UpdateFixedPeripherals uses element 0 of this sorted list, so the first name in this
			// order is the one it tries.
			result.Sort((a, b) => NaturalStringComparer.InvariantInstance.Compare(a.Name, b.Name));
			return new ResponseMessage<List<IDpiAddPeripheralInfo>>(result, DateTime.UtcNow);
		}

		/// <summary>
		/// Gets all possible moves to other ports for specified peripheral.
		/// </summary>
		/// <param name="port">Port number. <paramref name="port"/>.</param>
		/// <returns>value of type <see cref="ResponseMessage{List}"/>.</returns>
		public ResponseMessage<List<IDpiMovePeripheral>> GetAllPortsForPeripheral(int port)
		{
			DpiAdjustPeripherals toAdjust;
			List<IDpiMovePeripheral> result = new List<IDpiMovePeripheral>();

			// Lenient validation over the owner, after which the entry at port is offered for
			// moves. An empty port, or the host, whose allowed-port list InitialValidation
			// empties, yields no moves and an error.
			var initResult = this.InitialValidation(-1, -1, string.Empty, this.m_Owner, out toAdjust);
			if (!initResult.IsSuccess)
				return new ResponseMessage<List<IDpiMovePeripheral>>(initResult);

			DpiPortInfo portInfo;
			if (!toAdjust.newPortInfo.TryGetValue(port, out portInfo))
				return new ResponseMessage<List<IDpiMovePeripheral>>(new ResultInfo(new ResultInfoErrorText(Resources.CantMove_Header, string.Format(Resources.NoPort_Message, port))));


			// Every workable target port is returned as its own adjusted map, with the moved
			// device as PrimaryChange and locked PrimaryAdjustment. No quantity check applies to a
			// move.
			var allMoves = this.MovePeripheral(toAdjust, portInfo, DpiPortLocked.PrimaryAdjustment, true);
			if (!allMoves.ResultInfo.IsSuccess)
				return new ResponseMessage<List<IDpiMovePeripheral>>(allMoves.ResultInfo);

			foreach (DpiAdjustPeripherals perChange in allMoves.ResponseData)
			{
				perChange.UpdateChanges(this.m_Owner);
				result.Add(perChange);
			}

			return new ResponseMessage<List<IDpiMovePeripheral>>(result, DateTime.UtcNow);
		}

		/// <summary>
		/// Moves a peripheral that previously existed at a port.
		/// </summary>
		/// <param name="toAdjust">Ports that were moved.</param>
		/// <param name="toMove">Orig Port.</param>
		/// <param name="lockType">locked state.</param>
		/// <param name="makePrimary">Flag only used for add operation.</param>
		/// <returns>response status.</returns>
		private ResponseMessage<List<DpiAdjustPeripherals>> MovePeripheral(DpiAdjustPeripherals toAdjust, DpiPortInfo toMove, DpiPortLocked lockType, bool makePrimary)
		{
			// Moving reuses AddMovePeriph with MovePeripheralToPort as the step, UnableToMove as
			// failString and the quantity check switched off.
			return this.AddMovePeriph(toAdjust, toMove, lockType, false, makePrimary, this.MovePeripheralToPort, Resources.UnableToMove, false);
		}

		/// <summary>
		/// Shifts all ports by specified amount.
		/// </summary>
		/// <param name="toChange">list to change.</param>
		/// <returns>results of change.</returns>
		public ResultInfo DoDisplace(IDpiPortDisplace toChange)
		{
			if (ReferenceEquals(toChange, null))
				throw new ArgumentNullException("toChange");

			// An arrangement is applied only when the node allows read-write access and is not
			// connected. Otherwise an error is returned and nothing changes.
			if (this.m_Owner.CanRead().CanWork != CanWork.ReadWriteAllowed || this.m_Owner.Node.Connection.IsConnected)
				return new ResultInfo(new ResultInfoErrorText(Resources.CantChangePorts_Header, Resources.ArrangePortsOnline_Message));

			return this.DoDisplaceInternal(toChange);
		}

		/// <summary>
		/// Internal to class - shifts all ports by specified amount.
		/// </summary>
		/// <param name="toChange">list to change.</param>
		/// <returns>results of change.</returns>
		internal ResultInfo DoDisplaceInternal(IDpiPortDisplace toChange)
		{
			// Applies a planned arrangement to the owner without DoDisplace's access and
			// connection check; DoMultipleModuleReplacements calls it this way. An argument of the
			// wrong type throws ArgumentException.
			IDpiToRearrange arrange = toChange as IDpiToRearrange;
			if (ReferenceEquals(arrange, null))
				throw new ArgumentException("toChange is incorrect type", "toChange");

			Dictionary<int, SortedList<int, MelvizaModuleStoreSection>> replaceConfigsOfNewPorts = new Dictionary<int, SortedList<int, MelvizaModuleStoreSection>>();

			ResultInfo result = ResultInfo.GetSuccessResult();
			try
			{
				// Before Rearrange replaces the modules, configuration is saved from the original
				// port of each entry flagged CopyDataFromOriginal. This happens only when the
				// planned IDs differ from what is there now and are not both empty. Key 0 holds
				// the real module's data and key 1 the virtual module's, stored under the entry's
				// new port.
				foreach (DpiPortInfo portChange in arrange.NewPortInfo.Values)
				{
					if (portChange.CopyDataFromOriginal)
					{
						var originalPort = this.m_Owner.GetPort(portChange.OriginalPort);
						if (originalPort != null)
						{
							Module exist = originalPort.Real;
							Module exisV = originalPort.Virtual;
							DpiId existing = null;
							DpiSiId existV = null;
							if (exist != null)
								existing = (DpiId)exist.ModuleID;
							if (exisV != null)
								existV = (DpiSiId)exisV.ModuleID;

							if (existing != portChange.ID.Value1 || existV != portChange.ID.Value2)
							{
								if (portChange.ID.Value1 != null || portChange.ID.Value2 != null)
								{
									SortedList<int, MelvizaModuleStoreSection> configs = new SortedList<int, MelvizaModuleStoreSection>();

									if (exist != null)
									{
										configs.Add(0, exist.SaveConfigData(SaveConfigOptions.None));
									}

									if (exisV != null)
									{
										configs.Add(1, exisV.SaveConfigData(SaveConfigOptions.None));
									}
                                    replaceConfigsOfNewPorts[portChange.Port] = configs;
								}
							}
						}
					}
				}

				// The saved sections are loaded only after Rearrange, into the modules now on the
				// new ports, with LeaveInternal. A port that no longer exists is skipped.
				result = this.m_Owner.Rearrange(arrange);

				foreach (KeyValuePair<int, SortedList<int, MelvizaModuleStoreSection>> kvp in replaceConfigsOfNewPorts)
				{
					var port = this.m_Owner.GetPort(kvp.Key);
					if (port != null)
					{
						if (kvp.Value.ContainsKey(0))
							port.Real.LoadConfigData(kvp.Value[0], LoadConfigOptions.LeaveInternal);
						if (kvp.Value.ContainsKey(1))
							port.Virtual.LoadConfigData(kvp.Value[1], LoadConfigOptions.LeaveInternal);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from saving, Rearrange or loading becomes an ExceptionResult.
				// Changes made before the exception are not undone here.
				result = new ExceptionResult(ex);
			}

			return result;
		}

		/// <summary>
		/// Tries to correct the ports of peripherals so that it forms a valid node.
		/// </summary>
		/// <returns>list of valid ports.</returns>
		public ResponseMessage<IDpiPortDisplace> GetModuleCorrection()
		{
			DpiAdjustPeripherals toAdjust;

			// Lenient validation already re-places misplaced peripherals, and CorrectPeripherals
			// then runs a further correction without deletion. The response carries both the
			// result, which may be a failure, and the adjusted map.
			var initResult = this.InitialValidation(-1, -1, string.Empty, this.m_Owner, out toAdjust);
			if (!initResult.IsSuccess)
				return new ResponseMessage<IDpiPortDisplace>(initResult);

			var result = this.CorrectPeripherals(ref toAdjust, false);
			toAdjust.UpdateChanges(this.m_Owner);

			return new ResponseMessage<IDpiPortDisplace>(null, result, toAdjust, DateTime.UtcNow);
		}

		/// <summary>
		/// Provides a list of all the valid connections for an address in the node.
		/// </summary>
		/// <param name="port">Port number to replace.</param>
		/// <param name="compatibleFamilies">If true, both compatible and exact matches are used.</param>
		/// <returns> A dictionary of IDs which can replace a module in the node. </returns>
		public ResponseMessage<List<IDpiExchangeModule>> GetModuleExchanges(int port, bool compatibleFamilies)
		{
			return GetModuleExchangesInternal(m_Owner, port, compatibleFamilies);
		}

		/// <summary>
		/// Gets Module exchanges.
		/// </summary>
		/// <param name="nodeToUse">node to use.</param>
		/// <param name="port">Port number to replace.</param>
		/// <param name="compatibleFamilies">If true, both compatible and exact matches are used.</param>
		/// <returns> A dictionary of IDs which can replace a module in the node. </returns>
		protected ResponseMessage<List<IDpiExchangeModule>> GetModuleExchangesInternal(DpiNode nodeToUse, int port, bool compatibleFamilies)
		{
			var portObj = nodeToUse.GetPort(port);
			if (portObj == null)
				return new ResponseMessage<List<IDpiExchangeModule>>(new ResultInfo(new ResultInfoErrorText(Resources.CantReplace_Header, string.Format(Resources.NoPort_Message, port))));

			string defaultDescr = Resources.UnkDevice;
			string configDescr = Resources.UnkDevice;

			IDpiDeviceInfoClass devInfoClass;
			var module = portObj.Real ?? portObj.Virtual;
			if (module.Data_TryGetValue(out devInfoClass))
			{
				defaultDescr = devInfoClass.DeviceDescription;
				configDescr = devInfoClass.ConfigText;
			}

			DpiAdjustPeripherals toAdjust;
			// The validation result is not checked here. Only toAdjust.WorkingNode is used
			// afterwards, for the host ID and the related-ID search.
			this.InitialValidation(port, port, defaultDescr, nodeToUse, out toAdjust);
			string toUse;
			// Modules in the ModulesByFamily range are described by their configuration text and
			// other modules by the device description. The chosen text goes with every exchange
			// offered.
			if (this.m_dpiNodeXml.ModulesByFamily.IsIdInRange((DpiId)module.ModuleID))
				toUse = configDescr;
			else
				toUse = defaultDescr;

			ValuePair<DpiId, DpiSiId> modId = new ValuePair<DpiId, DpiSiId>(portObj.Real == null ? null : (DpiId)portObj.Real.ModuleID, portObj.Virtual == null ? null : (DpiSiId)portObj.Virtual.ModuleID);

			IList<byte> useCodes = null;
			// With compatibleFamilies set, the search also uses the current device's
			// CompatibleFamilyCodes. When the flag is off or there is no device info, null is
			// passed.
			if (compatibleFamilies && devInfoClass != null)
                useCodes = devInfoClass.CompatibleFamilyCodes; 

            List<DpiExactDevice> related = toAdjust.WorkingNode.GetRelatedIDs(modId,useCodes,toAdjust.WorkingNode.PrimaryModule.ModuleID as DpiId);
			List<IDpiExchangeModule> toReturn = new List<IDpiExchangeModule>();
			foreach (DpiExactDevice exactDevice in related)
			{
				toReturn.Add(new DpiExchangePeripheral(exactDevice, port, exactDevice.Name, portObj, toUse));
			}

			return new ResponseMessage<List<IDpiExchangeModule>>(toReturn, DateTime.UtcNow);
		}

		/// <summary>
		/// Forces a module to replace the one at the specified port.
		/// </summary>
		/// <param name="port">Number of the port to replace.</param>
		/// <param name="replacement">Information about the peripheral.</param>
		/// <returns> The port displacement holding the replacement. </returns>
		public ResponseMessage<IDpiPortDisplace> ForceModuleReplacement(int port, DpiPort replacement)
		{
			DpiAdjustPeripherals toAdjust;
			// No validation check, placement rule, quantity limit or correction applies: the old
			// entry is blanked and the replacement IDs take its place. DoAdd then finds the empty
			// entry DoRemove left, whose Port is the target, and releases the blocks the old
			// device owned from there.
			this.InitialValidation(-1, -1, string.Empty, this.m_Owner, out toAdjust);
			DoRemove(toAdjust, port);

			DpiPortInfo newReplace = new DpiPortInfo
			{
				Port = -1,
				OriginalPort = port,
				CopyDataFromOriginal = false,
				PortLocked = DpiPortLocked.PrimaryAdjustment,
				ID = new ValuePair<DpiId, DpiSiId>(replacement.Real == null ? null : (DpiId)replacement.Real.ModuleID, replacement.Virtual == null ? null : (DpiSiId)replacement.Virtual.ModuleID),
				OwnerPort = -1
			};

            DoAdd(toAdjust, newReplace, port);

			// UpdateChanges is run with the owner; nothing is applied to the node here.
			toAdjust.UpdateChanges(this.m_Owner);
			return new ResponseMessage<IDpiPortDisplace>(toAdjust, DateTime.UtcNow);
		}

		/// <summary>
		/// Gets module list to replace current port.
		/// </summary>
		/// <param name="port">Port number. <paramref name="port"/>.</param>
		/// <param name="replacement">replacement module.</param>
		/// <returns>value of type <see cref="ResponseMessage{IDpiPortDisplace}"/>.</returns>
		public ResponseMessage<IDpiPortDisplace> GetModuleReplacement(int port, DpiPort replacement)
		{
			DpiAdjustPeripherals toAdjust;
			var initValidation = this.InitialValidation(-1, -1, string.Empty, this.m_Owner, out toAdjust);
			if (!initValidation.IsSuccess)
				return new ResponseMessage<IDpiPortDisplace>(initValidation);

			// Passing primaryChange as true makes the replacement entry the map's PrimaryChange. A
			// failure is returned without the map, and success is returned with it.
			ResultInfo response = this.CreateValidReplacement(ref toAdjust, replacement, (byte)port, true);
			if (!response.IsSuccess)
				return new ResponseMessage<IDpiPortDisplace>(response);

			return new ResponseMessage<IDpiPortDisplace>(null, response, toAdjust, DateTime.UtcNow);
		}

		/// <summary>
		/// Tries to correct the ports of peripherals so that it forms a valid node.
		/// </summary>
		/// <param name="toAdjust"> To adjust. </param>
		/// <param name="portToMatch">The port To Match.</param>
		/// <param name="port"> Port. </param>
		/// <param name="primaryChange"> Primary Change. </param>
		/// <returns><see cref="ResultInfo" />.</returns>
		private ResultInfo CreateValidReplacement(ref DpiAdjustPeripherals toAdjust, DpiPort portToMatch, byte port, bool primaryChange)
		{
			// Puts the modules of portToMatch on the port in the map. The steps are: look up the
			// driver and description, adapt a virtual module to the current host, check the
			// placement, claim slot ports, and finally correct the rest of the map with deletion
			// allowed.
			ValuePair<DpiId, DpiSiId> replacment = new ValuePair<DpiId, DpiSiId>(portToMatch.Real == null ? null : (DpiId)portToMatch.Real.ModuleID, portToMatch.Virtual == null ? null : (DpiSiId)portToMatch.Virtual.ModuleID);

			// A port missing from the map gets a plain entry so the lookups below succeed.
			if (!toAdjust.newPortInfo.ContainsKey(port))
				toAdjust.newPortInfo[port] = new DpiPortInfo { Port = port, OriginalPort = port };

			ResultInfo results = ResultInfo.GetSuccessResult();

			// Get the new port details
			List<DeviceImageInfo> getInformation = new List<DeviceImageInfo>();
			getInformation.Add(new DeviceImageInfo { ID = replacment });
			// GetDriverNameImage on a one-item list supplies the description and DriverCode for
			// the replacement IDs.
			toAdjust.WorkingNode.GetDriverNameImage(getInformation);

			bool isHost = false;
			if (toAdjust.NewPortInfo[port].PortLocked == DpiPortLocked.HostPort)
				isHost = true;

			// CopyDataFromOriginal lets DoDisplaceInternal carry the configuration from the
			// original port across.
			DpiPortInfo portInfo = new DpiPortInfo
			{
				Description = getInformation[0].Description,
				Port = -1,
				OriginalPort = port,
				CopyDataFromOriginal = true,
				PortLocked = DpiPortLocked.PrimaryAdjustment,
				ID = replacment,
				OwnerPort = -1,
				DriverCode = getInformation[0].DriverCode
			};

			// If the host has changed, correct the driver ids
			bool gotHost;

            DpiPort primary = toAdjust.WorkingNode.GetPort(toAdjust.WorkingNode.PrimaryModule, out gotHost);
			byte currentPort = primary.Number;
			// A virtual module bound to a different host than the one now in the map is swapped
			// for the closest variant bound to that host. If there is none, the replacement fails.
			if (portToMatch.Virtual != null && ((DpiSiId)portToMatch.Virtual.ModuleID).HostId != toAdjust.NewPortInfo[currentPort].ID.Value1)
			{
				results = GetCompatiblePeripheralForHost(toAdjust.NewPortInfo[currentPort].ID.Value1, portInfo, out portInfo);
				if (!results.IsSuccess)
				{
					return results;
				}
			}

			// Removing the old device before the checks means it is not counted against its
			// replacement's quantity limit.
			this.SetAvailablePorts(portInfo, toAdjust.WorkingNode.PrimaryModule);
            this.DoRemove(toAdjust, port);

			if (!isHost)
			{
				// A replacement that is not allowed at the port is refused. For a host replacement
				// these checks are skipped.
				if (portInfo.AvailablePorts == null || !portInfo.AvailablePorts.ContainsKey(port))
					return new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, string.Format(Resources.UnableToAdd, portInfo.Description), null, new string[] { Resources.CantChange_Solution1 }));

				if (this.WillDeviceExceedQuantityLimit(portInfo.AvailablePorts[port], toAdjust))
					return new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, Resources.CantExceedQuantityLimit, null, new string[] { Resources.CantChange_Solution1 }));
			}
			
			// DoAdd finds the empty entry left by DoRemove, so blocks the old device owned from
			// this port are released before the new device's slots are claimed.
			this.DoAdd(toAdjust, portInfo, port);
	
			DriverInfo availableDriver;
			// The replacement's slot ports get dummy block entries through AddPeripheralToPort,
			// which pushes any device sitting there onto another port.
			if (portInfo.AvailablePorts != null && portInfo.AvailablePorts.TryGetValue(port, out availableDriver) && availableDriver.AdditionalSlots != 0)
			{
				int incrementValue = availableDriver.AdditionalSlots > 0 ? 1 : -1;
				byte slots = (byte)(availableDriver.AdditionalSlots & 127);
				for (int i = 1; i <= slots; ++i)
				{
					byte currentIndex = (byte)(port + i * incrementValue);
					DpiPortInfo dummyBlockedPort = new DpiPortInfo { AvailablePorts = null, CopyDataFromOriginal = false, Description = null, DriverCode = 0, ID = new ValuePair<DpiId, DpiSiId>(null, null), OriginalPort = currentIndex, OwnerPort = port, Port = currentIndex, PortLocked = DpiPortLocked.PhysicallyBlocked, PreferredDefaultPort = -1 };

					DpiPortInfo modifyPort = toAdjust.NewPortInfo[currentIndex];
					if (modifyPort.ID.Value1 != null || modifyPort.ID.Value2 != null)
					{
						if (modifyPort.OriginalPort == currentIndex)
							dummyBlockedPort.OriginalPort = -1;
					}

					results = this.AddPeripheralToPort(ref toAdjust, dummyBlockedPort, currentIndex, DpiPortLocked.PhysicallyBlocked);
				}
			}

            // DoAdd replaced the entry and dropped its lock, so a host has its HostPort lock set
            // again.
            if (isHost)
                toAdjust.newPortInfo[port].PortLocked = DpiPortLocked.HostPort;

            if (primaryChange)
                toAdjust.PrimaryChange = toAdjust.newPortInfo[port];

            // Correction runs with deletion allowed, so a misplaced peripheral that cannot be
            // re-placed is left out instead of failing the replacement. The final result comes
            // from UpdateChanges with the working node.
            results = this.CorrectPeripherals(ref toAdjust, true);
			if (!results.IsSuccess)
				return results;

            return toAdjust.UpdateChanges(toAdjust.WorkingNode);
		}

        /// <summary>
        /// Gets Required Ports.
        /// </summary>
        /// <returns>required ports.</returns>
        public ResponseMessage<List<byte>> GetRequiredPorts()
        {
            return this.GetRequiredPortsInternal(this.m_Owner);
        }

        /// <summary>
        /// Gets Required Ports.
        /// </summary>
        /// <param name="nodeToCheck">node to check.</param>
        /// <returns>required ports.</returns>
        protected ResponseMessage<List<byte>> GetRequiredPortsInternal(DpiNode nodeToCheck)
        {
			// Returns the ports on which the host requires virtual devices. A host without the
			// VirtualAccess_Router bit, or with a RequiredVirtualDevs mask of zero, yields an
			// empty list. Missing device info or a missing port object is an error.
			List<byte> results = new List<byte>();
            IDpiDeviceInfoClass dpiDeviceInfo;
            if (!nodeToCheck.PrimaryModule.Data_TryGetValue(out dpiDeviceInfo))
                return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(Resources.CantGetRequiredPortInfo_Header, Resources.CantGetDeviceInfo_Message)));

			if (!dpiDeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualAccess_Router))
				return new ResponseMessage<List<byte>>(results, DateTime.UtcNow);

			IDpiPeripheralPortClass ports;
            nodeToCheck.PrimaryModule.Data_TryGetValue(out ports);
			if (ports == null)
                return new ResponseMessage<List<byte>>(new ResultInfo(new ResultInfoErrorText(Resources.CantGetRequiredPortInfo_Header, Resources.CantGetPeripheralPortsObject_Message)));

			if (ports.RequiredVirtualDevs == 0)
				return new ResponseMessage<List<byte>>(results, DateTime.UtcNow);

			// Bits 1 to 14 are read, so a mask with bits 2 and 5 set gives [2, 5].
			for (byte index = 1; index < 15; ++index)
			{
				if (((ushort)ports.RequiredVirtualDevs & (ushort)(1 << index)) > 0)
					results.Add(index);
			}

			return new ResponseMessage<List<byte>>(results, DateTime.UtcNow);
		}

		/// <summary>
		/// Provides a list of all the valid connections for an address in the node
		/// which cover an entire module family.
		/// </summary>
		/// <param name="port">Port number.</param>
		/// <returns> A dictionary of IDs which can replace a module in the node. </returns>
		public ResponseMessage<List<IDpiExchangeModule>> GetFamilyExchanges(int port)
		{
			var portObj = this.m_Owner.GetPort(port);
			if (portObj == null)
				return new ResponseMessage<List<IDpiExchangeModule>>(new ResultInfo(new ResultInfoErrorText(Resources.CantReplace_Header, string.Format(Resources.NoPort_Message, port))));

			string defaultDescr = Resources.UnkDevice;
			IDpiDeviceInfoClass devInfoClass;
			var module = portObj.Real ?? portObj.Virtual;
			if (module.Data_TryGetValue(out devInfoClass))
			{
				defaultDescr = devInfoClass.DeviceDescription;
				// A module with CustomCode 0 is described by its family text plus any extra family
				// text, and a customized module by its customization text.
				if (((DpiId)module.ModuleID).CustomCode == 0)
				{
					defaultDescr = devInfoClass.FamilyText;
					if (!string.IsNullOrEmpty(devInfoClass.ExtraFamilyText))
						defaultDescr += " " + devInfoClass.ExtraFamilyText;
				}
				else
					defaultDescr = devInfoClass.CustomizationText;
			}

			DpiAdjustPeripherals toAdjust;
			// The validation result is ignored; only the working node is needed for
			// GetRelatedFamilies.
			this.InitialValidation(port, port, defaultDescr, this.m_Owner, out toAdjust);

			List<DpiExactDevice> related = toAdjust.WorkingNode.GetRelatedFamilies(portObj);
			List<IDpiExchangeModule> toReturn = new List<IDpiExchangeModule>();
			foreach (DpiExactDevice exactDevice in related)
			{
				toReturn.Add(new DpiExchangePeripheral(exactDevice, port, exactDevice.Name, portObj, defaultDescr));
			}

			return new ResponseMessage<List<IDpiExchangeModule>>(toReturn, DateTime.UtcNow);
		}

		/// <summary>
		/// Gets clarified port names to display.
		/// </summary>
		/// <returns>port texts to display.</returns>
		public ResponseMessage<SortedList<int, string>> GetPortTextsToDisplay()
		{
			// Builds display labels keyed by port. Each port in the host mask (bits 1 to 14)
			// starts with its bare number, each occupied port with device info becomes its number
			// and family text, and ports claimed by a device's additional slots get the
			// blocked-port message.
			SortedList<int, string> results = new SortedList<int, string>();

			PortBitFlags availablePorts = 0;
			IDpiPeripheralPortClass peripheralPorts;
			this.m_Owner.PrimaryModule.Data_TryGetValue(out peripheralPorts);
			if (peripheralPorts != null)
				availablePorts = peripheralPorts.AvailablePeripheralPorts;

			for (ushort i = 1; i < 15; ++i)
			{
				if (((ushort)availablePorts & (ushort)(1 << i)) != 0)
					results.Add(i, i.ToString());
			}

			IDpiDeviceInfoClass infoClass;
			Module theModule;
			foreach (KeyValuePair<byte, DpiPort> kvp in this.m_Owner.Ports)
			{
				theModule = kvp.Value.Real ?? kvp.Value.Virtual;

				if (!theModule.Data_TryGetValue(out infoClass))
					continue;

				// Occupied ports outside the mask are added here too. A device label and a blocked
				// label for the same port overwrite each other, and the one written last in the
				// order of Ports stays.
				results[kvp.Key] = kvp.Key + " - " + infoClass.FamilyText;

				var siDriverCode = infoClass.SiDriverCode;
				IDpiPeripheralPortInstance useit;
				if (peripheralPorts != null && peripheralPorts.PeripheralPorts.TryGetValue(kvp.Key, out useit))
				{
					foreach (DriverInfo driversAvail in useit.CompatibleDrivers)
					{
						// Every matching driver with slots writes labels. With AdditionalSlots 2
						// on port 4, ports 5 and 6 are labelled as blocked by that family.
						if (driversAvail.DriverCode == siDriverCode && driversAvail.AdditionalSlots != 0)
						{
							int incrementValue = driversAvail.AdditionalSlots > 0 ? 1 : -1;
							byte slots = (byte)(driversAvail.AdditionalSlots & 127);
							for (int i = 1; i <= slots; ++i)
							{
								byte currentIndex = (byte)(kvp.Key + i * incrementValue);
								results[currentIndex] = currentIndex + " - " + string.Format(Resources.PysicallyBlockedPort_Message, infoClass.FamilyText);
							}
						}
					}
				}
			}

			return new ResponseMessage<SortedList<int, string>>(results, DateTime.UtcNow);
		}

		/// <summary>
		/// Sets the rating for an individual module.
		/// </summary>
		/// <param name="port"> Port. </param>
		/// <param name="rating"> Rating. </param>
		/// <returns> <see cref="ResultInfo" />. </returns>
		public ResultInfo SetRating(int port, IDpiRatingInfo rating)
		{
			return this.SetRatingInternal(this.m_Owner, port, rating);
		}

		/// <summary>
		/// Sets the rating for an individual module.
		/// </summary>
		/// <param name="nodeToSet">node to set ratings for.</param>
		/// <param name="port"> Port. </param>
		/// <param name="rating"> Rating. </param>
		/// <returns> <see cref="ResultInfo" />. </returns>
		protected ResultInfo SetRatingInternal(DpiNode nodeToSet, int port, IDpiRatingInfo rating)
		{
			DpiPort portInfo = nodeToSet.GetPort(port);
			if (portInfo == null)
				return new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, string.Format(Resources.NoPort_Message, port)));

			Module module = portInfo.Real ?? portInfo.Virtual;
			IDpiRatingTable ratingTable;
			// The real module is preferred. Without a rating table on it, the call fails before
			// the connection is checked.
			if (!module.Data_TryGetValue(out ratingTable))
				return new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, Resources.CantGetRatingInfo_Msg));

			// Online, the rating code must already equal the last value read from the device, and
			// only the options are written, synchronously and with Immediate priority. Offline,
			// both the code and the options go through ChangeOfflineRating.
			if (nodeToSet.Connection.IsOnline)
			{
				if (ratingTable.RatingCode.LastRead.Value_Data != rating.RatingCode)
					return new ResultInfo(new ResultInfoErrorText(Resources.CantChange_Header, Resources.CantChangeRatingCodeOnline_Message));

				var response = ratingTable.ActiveRatingOptions.SynchronousWrite(rating.RatingOptions, MessagePriority.Immediate);
				return response.ResultInfo;
			}

			return ratingTable.ChangeOfflineRating(rating.RatingCode, rating.RatingOptions);
		}

		/// <summary>
		/// Tries to correct the ports of peripherals so that it forms a valid node with to a new primary change.
		/// </summary>
		/// <param name="toChange"> To change. </param>
		/// <param name="selectedRating"> Rating to set, or NULL to leave unchanged. </param>
		/// <param name="bAddRequiredPeripherals"> If true, auto-add required peripherals if needed .</param>
		/// <returns>
		/// Correction of peripherals.
		/// </returns>
		public ResponseMessage<IDpiPortDisplace> GetCorrectedPeripheralsForPrimaryChange(IDpiPortDisplace toChange, IDpiRatingInfo selectedRating, bool bAddRequiredPeripherals)
		{
			// A wrong argument type is returned inside the response as an ArgumentException rather
			// than thrown.
			IDpiToRearrange arrange = toChange as IDpiToRearrange;
			if (ReferenceEquals(arrange, null))
				return new ResponseMessage<IDpiPortDisplace>(new ArgumentException("exchanges is incorrect type", "exchanges"));

			bool isChanging;
			DpiPort originalPort = this.m_Owner.GetPort(this.m_Owner.PrimaryModule, out isChanging);
			byte portNum = originalPort.Number;

			// A plan that does not include the host port is returned unchanged.
			if (!arrange.NewPortInfo.ContainsKey(portNum))
				return new ResponseMessage<IDpiPortDisplace>(toChange, DateTime.UtcNow);

			DpiPortInfo hostInfo = arrange.NewPortInfo[portNum];
			IDpiDeviceInfoClass primaryDeviceInfo;
			uint currentRating = 0;
			bool bCanChangeRating = false;
			// The rating can change only when the current host supports a rating table object and
			// actually has one; currentRating is that table's last read code.
			if (originalPort.DefaultModule.Data_TryGetValue(out primaryDeviceInfo) && primaryDeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTableObj))
			{
				IDpiRatingTable primaryRatingInfo;
				if (originalPort.DefaultModule.Data_TryGetValue(out primaryRatingInfo))
				{
					currentRating = primaryRatingInfo.RatingCode.LastRead.Value_Data;
					bCanChangeRating = true;
                }
			}

            DpiAdjustPeripherals toAdjust;
			// All trial work happens on an offline clone loaded with the owner's configuration, so
			// the owner itself is not changed.
			DpiNode workingNode = this.m_Owner.CloneAndInitOffline() as DpiNode;
			workingNode.m_dynamicInitOnly = true; // fast init ok
			workingNode.LoadConfigData(this.m_Owner.SaveConfigData(SaveConfigOptions.None), LoadConfigOptions.LeaveInternal);
			var initResult = this.InitialValidation(-1, -1, string.Empty, workingNode, out toAdjust);
			if (!initResult.IsSuccess)
				return new ResponseMessage<IDpiPortDisplace>(initResult);

            bool bChangedHosts = false;

			// When the planned host's real ID differs from the current one, the planned entries
			// are put into the map by reference. The host entry becomes PrimaryChange and gets
			// CopyDataFromOriginal set, which also changes that entry in the caller's plan.
			// Peripherals bound to the old host are then swapped for variants of the new one.
			if (hostInfo.ID.Value1 != originalPort.DpiId)
			{
				foreach (KeyValuePair<int, DpiPortInfo> pair in arrange.NewPortInfo)
				{
					int tempPortNum = pair.Key;
					toAdjust.newPortInfo[tempPortNum] = pair.Value;
					if (tempPortNum == portNum)
					{
						toAdjust.PrimaryChange = pair.Value;
						toAdjust.newPortInfo[tempPortNum].CopyDataFromOriginal = true;
					}
				}

				var portNewId = hostInfo.ID.Value1;
				this.CheckPeripheralsWithNewHost(ref toAdjust, portNum, portNewId);
                bChangedHosts = true;
            }

            if (bCanChangeRating && selectedRating != null && currentRating != selectedRating.RatingCode)
            {
                // After a host swap, the plan is first applied to the clone so that the rating is
                // set on the new host and the peripherals are checked against its ports.
                // DoDisplace's result is not checked.
                if (bChangedHosts)
                {
                    toAdjust.UpdateChanges(toAdjust.WorkingNode);
                    toAdjust.WorkingNode.PortManagement.DoDisplace(toAdjust);
                }

                this.CheckExistingPeripheralsWithNewRating(ref toAdjust, portNum, selectedRating, bAddRequiredPeripherals);
			}

			// The returned map goes through UpdateChanges with the owner, not with the clone.
			toAdjust.UpdateChanges(this.m_Owner);
			return new ResponseMessage<IDpiPortDisplace>(toAdjust, DateTime.UtcNow);
        }

		/// <summary>
		/// Checks Existing Peripherals using a given rating.
		/// </summary>
		/// <param name="toAdjust">peripherals to adjust.</param>
		/// <param name="primaryPortNumber">primary port.</param>
		/// <param name="selectedRating">rating to use.</param>
		/// <param name="bAddRequiredPeripherals">add required peripherals.</param>
		private void CheckExistingPeripheralsWithNewRating(ref DpiAdjustPeripherals toAdjust, byte primaryPortNumber, IDpiRatingInfo selectedRating, bool bAddRequiredPeripherals)
		{
			IDpiPeripheralPortClass peripheralPorts;
			// Nothing is done when the host has no peripheral port object or reports it
			// unsupported, or when setting the rating on the working node fails; the caller is not
			// told about any of these.
			if (!toAdjust.WorkingNode.PrimaryModule.Data_TryGetValue(out peripheralPorts) || !peripheralPorts.IsSupported)
				return;

			// SetRating will use the node rating table, and must exist b4 doDisplace
			ResultInfo result = this.SetRatingInternal(toAdjust.WorkingNode, primaryPortNumber, selectedRating);
			if (!result.IsSuccess)
				return;

			Thread.Sleep(50); // give the offlinereadonlynode a chance to update the database with new calculated scan time before getting newvperipheralports
			this.RecursiveCheckExistingPeripheralsWithNewRating(ref toAdjust, primaryPortNumber, selectedRating, peripheralPorts);

            // Required virtual ports are filled only after the invalid peripherals have been
            // handled.
            if (bAddRequiredPeripherals)
            {
                ResponseMessage<List<byte>> requiredPortsResponse = this.GetRequiredPortsInternal(toAdjust.WorkingNode);
                if (requiredPortsResponse.ResultInfo.IsSuccess && requiredPortsResponse.ResponseData.Count > 0)
                {
                    this.UpdateFixedPeripherals(ref toAdjust, requiredPortsResponse.ResponseData);
                }
            }

            return;
		}

		/// <summary>
		/// Updates fixed peripherals.
        /// This method assumes the primary host has been handled before it applies.
        /// This method adds in the required virtual devices to toAdjust from the PortList;
        /// via GetNewPeripheralsInternal(portNumber) and adding the first available one.
		/// So the port control has been initialied before this call
		/// </summary>
		/// <param name="toAdjust">peripherals to adjust.</param>
		/// <param name="portList">port List.</param>
        private void UpdateFixedPeripherals(ref DpiAdjustPeripherals toAdjust, List<byte> portList)
        {
            foreach (byte portNumber in portList)
            {
                // A required port that is missing from the map gets an empty entry so it can be
                // filled.
                if (!toAdjust.NewPortInfo.ContainsKey(portNumber))
                {
                    toAdjust.newPortInfo[portNumber] = new DpiPortInfo
                    {
                        ID = new ValuePair<DpiId, DpiSiId>(null, null),
                        Port = portNumber,
                        OriginalPort = portNumber,
                        PortLocked = DpiPortLocked.Unlocked,
                        OwnerPort = -1
                    };

                }
                if (!toAdjust.NewPortInfo[portNumber].ID.Value1.IsNotNull() && !toAdjust.NewPortInfo[portNumber].ID.Value2.IsNotNull())
                {
                    // Candidates come from a new search on the working node, which rebuilds its
                    // own map from the node's current ports rather than using toAdjust. Only the
                    // first candidate by sorted name is tried, using the entry from its own valid
                    // add for this port.
                    var peripherals = this.GetNewPeripheralsInternal(portNumber, toAdjust.WorkingNode);
                    if (!peripherals.ResultInfo.IsSuccess)
                    {
                        logger.Error(string.Format("PortManagement.GetNewPeripherals returned error for port {0}", portNumber));
                        continue;
                    }
                    else if (peripherals.ResponseData.Count == 0)
                    {
                        logger.Error(string.Format("Port management returned no peripherals for required port: {0}", portNumber));
                        continue;
                    }
                    else
                    {
                        foreach (IDpiAddPeripheral peri in peripherals.ResponseData[0].ValidAdds)
                        {
                            if (peri.NewPortNumber == portNumber)
                            {
                                IDpiToRearrange iDpiToRearrange = peri as IDpiToRearrange;
                                DpiPortInfo toAdd = iDpiToRearrange.NewPortInfo[portNumber];
                                // The entry taken from the candidate's map is placed with
                                // AdjustedOnce. The first success ends the search for this port; a
                                // failure is logged and the next valid add, if any, is tried.
                                var result = this.AddPeripheralToPort(ref toAdjust, toAdd, portNumber, DpiPortLocked.AdjustedOnce);
                                if (result.IsSuccess)
                                    break;

                                logger.Error(string.Format("DoDisplace returned an error for port {0}", portNumber));
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Checks all peripherals using a given rating.
		/// </summary>
		/// <param name="toAdjust">peripherals to adjust.</param>
		/// <param name="primaryPortNumber">primary port.</param>
		/// <param name="selectedRating">rating to use.</param>
		/// <param name="peripheralPorts">ports to check.</param>
		private void RecursiveCheckExistingPeripheralsWithNewRating(ref DpiAdjustPeripherals toAdjust, byte primaryPortNumber, IDpiRatingInfo selectedRating, IDpiPeripheralPortClass peripheralPorts)
		{
			DpiPortInfo devInfo;

			// Finds the first non-host peripheral that is either on a port the host no longer
			// offers or on a port whose compatible drivers lack its DriverCode. That peripheral is
			// lifted out, its allowed ports are recomputed and it is re-placed. The scan then
			// restarts from the beginning because the map changed. A device that cannot be
			// re-placed stays removed, since the re-place result is ignored.
			foreach (KeyValuePair<int, DpiPortInfo> kvp in toAdjust.newPortInfo)
			{
				if (kvp.Key == primaryPortNumber)
					continue;

				if (kvp.Value.ID.Value1 == null && kvp.Value.ID.Value2 == null)
					continue;

				if (!peripheralPorts.PeripheralPorts.ContainsKey((ushort)kvp.Key))
				{
					// This device may no longer be valid due to slot limiting, remove it and correct other peripherals
					devInfo = this.DoRemove(toAdjust, kvp.Key);
					this.SetAvailablePorts(devInfo, toAdjust.WorkingNode.PrimaryModule);
					this.AddPeriphBackIn(ref toAdjust, devInfo);

					this.RecursiveCheckExistingPeripheralsWithNewRating(ref toAdjust, primaryPortNumber, selectedRating, peripheralPorts);
					return;
				}

				bool isValid = false;
				foreach (DriverInfo info in peripheralPorts.PeripheralPorts[(ushort)kvp.Key].CompatibleDrivers)
				{
					if (info.DriverCode == kvp.Value.DriverCode)
					{
						isValid = true; // Ok device is fine
						break;
					}
				}

				if (isValid)
					continue;

				devInfo = this.DoRemove(toAdjust, kvp.Key);
				this.SetAvailablePorts(devInfo, toAdjust.WorkingNode.PrimaryModule);
				this.AddPeriphBackIn(ref toAdjust, devInfo);

				this.RecursiveCheckExistingPeripheralsWithNewRating(ref toAdjust, primaryPortNumber, selectedRating, peripheralPorts);
				return;
			}
		}

		/// <summary>
		/// Checks all peripherals using a given host while keeping the same family.
		/// </summary>
		/// <param name="toAdjust">peripherals to adjust.</param>
		/// <param name="primaryPortNumber">primary port.</param>
		/// <param name="newHostId">host to scan with.</param>
		private void CheckPeripheralsWithNewHost(ref DpiAdjustPeripherals toAdjust, byte primaryPortNumber, DpiId newHostId)
		{
			DpiPortInfo toChange, temp;
			// Finds the first non-host entry whose virtual module is bound to a host other than
			// newHostId, swaps it for a compatible variant on the same port, and restarts the scan
			// because the map changed. Entries without a virtual ID are never changed.
			foreach (KeyValuePair<int, DpiPortInfo> kvp in toAdjust.newPortInfo)
			{
				if (kvp.Key == primaryPortNumber)
					continue;

				if (kvp.Value.ID.Value2 == null)
					continue;

				DpiSiId theId = kvp.Value.ID.Value2;
				if (theId.HostId.Equals(newHostId))
					continue;
				
				toChange = this.DoRemove(toAdjust, kvp.Key);
				ResultInfo newReplace = this.GetCompatiblePeripheralForHost(newHostId, toChange, out temp);

                // Without a variant, the port stays empty but keeps the old description. Since
                // that entry no longer has a virtual ID, the restart does not visit it again.
                if (newReplace.IsSuccess)
                { 
                    this.DoAdd(toAdjust, temp, kvp.Key);
                }
                else
                    toAdjust.newPortInfo[kvp.Key].Description = toChange.Description;

				this.CheckPeripheralsWithNewHost(ref toAdjust, primaryPortNumber, newHostId);
				return;
			}
		}


        /// <summary>
        /// Gets peripheral for host.
        /// </summary>
        /// <param name="newHostId">new Host</param>
        /// <param name="oldPort">old Port info</param>
        /// <param name="newPort">new Port info</param>
        /// <returns>result info.</returns>
		private ResultInfo GetCompatiblePeripheralForHost(DpiId newHostId, DpiPortInfo oldPort, out DpiPortInfo newPort)
		{
			// An entry without a virtual ID is returned as the same object, with success.
			newPort = null;

			if (oldPort.ID.Value2 == null)
			{
				newPort = oldPort;
				return ResultInfo.GetSuccessResult();
			}

			DpiPortInfo clone = oldPort.Clone();
			bool checkVersion = clone.ID.Value1 != null;

			// The search runs on the owner node whatever map the caller is working on. Every
			// device found is built with CreateMe, and failed builds are dropped.
			var searchResults = this.m_Owner.GetRelatedIDs(clone.ID, null, newHostId);
			if (searchResults.Count == 0)
				return new ResultInfo(new ResultInfoErrorText(Resources.InvalidModule, Resources.NoCompatibleDatabases));

			DpiSiId currentVersion = clone.ID.Value2;
			List<DpiPort> allPort = new List<DpiPort>();
			foreach (DpiExactDevice dev in searchResults)
			{
				var checkPort = dev.CreateMe();
				if (checkPort.ResultInfo.IsSuccess)
					allPort.Add(checkPort.ResponseData);
			}

			DpiPort toUse = null;
            // When a real module is present, candidates with the same real version are preferred,
            // provided there are any.
            if (checkVersion)
			{
				var possibilites = new List<DpiPort>();
                foreach (DpiPort check in allPort)
				{
                    if(check.Real.ModuleID.Version == oldPort.ID.Value1.Version)
						possibilites.Add(check);
				}

				if (possibilites.Count > 0)
					allPort = possibilites;
			}

			// A candidate with the same virtual version as before wins at once. Otherwise the
			// highest virtual version is kept, the earliest one on ties. With a current virtual
			// version of 2.0 and candidates 1.0, 3.0 and 2.0, the 2.0 candidate wins; with only
			// 1.0 and 3.0, the 3.0 candidate wins.
			foreach (DpiPort port in allPort)
			{
				DpiSiId currentVersion2 = (DpiSiId)port.Virtual.ModuleID;
				if (currentVersion2.Version == currentVersion.Version)
				{
					toUse = port;
					break;
				}

				if (toUse == null)
					toUse = port;
				else if (currentVersion2.Version > toUse.Virtual.ModuleID.Version)
					toUse = port;
			}

			if (toUse == null)
				return new ResultInfo(new ResultInfoErrorText(Resources.InvalidModule, Resources.NoCompatibleDatabases));

			IDpiDeviceInfoClass devInfo;
			// The clone takes the new IDs, description and driver code, loses its port, is marked
			// HostChange and asks for its configuration to be copied from the original port.
			if (toUse.DefaultModule.Data_TryGetValue(out devInfo))
			{
				clone.Description = devInfo.DeviceDescription;
				clone.DriverCode = devInfo.SiDriverCode;

				clone.ID.Value1 = toUse.Real == null ? null : (DpiId)toUse.Real.ModuleID;
				clone.ID.Value2 = toUse.Virtual == null ? null : (DpiSiId)toUse.Virtual.ModuleID;
				clone.Port = -1;
				clone.CopyDataFromOriginal = true;
				clone.PortLocked = DpiPortLocked.HostChange;
				clone.OwnerPort = -1;
				newPort = clone;
				return ResultInfo.GetSuccessResult();
			}

			return new ResultInfo(new ResultInfoErrorText(Resources.InvalidModule, Resources.FailedToFindValidReplacement));
		}

        /// <summary>
        /// Does multiple module replacements.
        /// </summary>
        /// <param name="nodeToMatch">node to match.</param>
        /// <param name="portsToCheck">port list.</param>
        /// <returns>result info.</returns>
		public ResultInfo DoMultipleModuleReplacements(IDpiNode nodeToMatch, IList<byte> portsToCheck)
		{
			// Makes the owner's listed ports match nodeToMatch and applies the result in a single
			// DoDisplaceInternal call. With MaxModfications at 20, up to 21 correction calls can
			// run on this shared map instead of 3.
			DpiAdjustPeripherals toAdjust;
			var initResult = this.InitialValidation(-1, -1, string.Empty, this.m_Owner, out toAdjust);
			if (!initResult.IsSuccess)
				return initResult;

			ResultInfo results;

			toAdjust.MaxModfications = 20;
			bool isChanging;
			DpiPort port = this.m_Owner.GetPort(this.m_Owner.PrimaryModule, out isChanging);
			byte currentPort = port.Number;
            // When the host port is listed and differs, the host is replaced first and peripherals
            // bound to the old host are re-bound. Later replacements are therefore checked against
            // the new host's ports and drivers.
            if (portsToCheck.Contains(currentPort) && toAdjust.NewPortInfo[currentPort].ID.Value1 != nodeToMatch.Ports[currentPort].BasicId)
			{
				results = this.CreateValidReplacement(ref toAdjust, nodeToMatch.Ports[currentPort], currentPort, false);
				if (!results.IsSuccess)
					return results;

				var newHost = toAdjust.NewPortInfo[currentPort].ID.Value1;
				CheckPeripheralsWithNewHost(ref toAdjust, currentPort, newHost);
				toAdjust.UpdateChanges(this.m_Owner);
            }

			foreach (byte key in portsToCheck)
			{
                DpiPort replacement = nodeToMatch.Ports[key];
                DpiPortInfo existing = toAdjust.NewPortInfo[key];
                DpiId replacementId = null;
                if (existing.ID.Value1 != null || existing.ID.Value2 != null)
                {
                    // The existing main ID is the real ID or, for a virtual-only device, the main
                    // ID derived from its virtual ID.
                    replacementId = existing.ID.Value1 == null ? existing.ID.Value2.GetMainId() : existing.ID.Value1;
                }

                // A port is skipped when its main ID already matches and its virtual module, if it
                // has one, is bound to the host now in the map.
                if (replacementId == replacement.BasicId && (existing.ID.Value2 == null || existing.ID.Value2.HostId == toAdjust.NewPortInfo[currentPort].ID.Value1))
                    continue;

                // The first failed replacement aborts the whole operation before anything is
                // applied to the node.
                results = this.CreateValidReplacement(ref toAdjust, replacement, key, false);
				if (!results.IsSuccess)
					return results;
			}

			// The node is changed only when the map recorded changed ports, and DoDisplace's
			// read-write and connection check is bypassed.
			if (toAdjust.ChangedPorts.Count > 0)
				return this.DoDisplaceInternal(toAdjust);

            return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Gets all valid transfer ports between devices.
		/// </summary>
		/// <param name="nodeToCompare"> Node previously loaded into this object that changes have been made to. </param>
		/// <param name="portsToCheck"> Ports that may have changes, but should be checked to see if they can be replaced.  Changed ports that are not in the collection are not considered. </param>
		/// <returns> Two Lists:  zero or more Ok to transfer ports and zero or more for ports that cannot be transferred. </returns>
		public ResponseMessage<SortedList<byte, IDpiCanTransferDevice>> GetValidTransferPorts(IDpiNode nodeToCompare, IList<byte> portsToCheck)
		{
			SortedList<byte, IDpiCanTransferDevice> replacementsThatWork = new SortedList<byte, IDpiCanTransferDevice>();
			DpiAdjustPeripherals toAdjust;

			// Each port of nodeToCompare is tried on an offline copy of the owner. Successful
			// transfers stay applied to that copy, so later ports are checked against them, and
			// the owner itself is not changed.
			DpiNode workingNode = this.m_Owner.CloneAndInitOffline() as DpiNode;
			workingNode.m_dynamicInitOnly = true; // fast init ok
			workingNode.LoadConfigData(this.m_Owner.SaveConfigData(SaveConfigOptions.None), LoadConfigOptions.LeaveInternal);

			bool isChanging;
			DpiPort primaryDpiPort = nodeToCompare.GetPort(nodeToCompare.PrimaryModule, out isChanging);
			byte primaryPort = primaryDpiPort.Number;
			bool primaryShouldGoFirst = portsToCheck.Contains(primaryPort);
			// The order is: the listed ports as given, then every other port of nodeToCompare
			// except its host port, then the host port last if it was not listed. For a list [3]
			// on a node with ports 1, 2 and 3 and host port 1, the order is 3, 2, 1.
			List<byte> portsToCheckWithPrimaryFirst = new List<byte>(portsToCheck);
			foreach (byte key in nodeToCompare.Ports.Keys)
			{
				if (!portsToCheck.Contains(key) && key != primaryPort)
					portsToCheckWithPrimaryFirst.Add(key);
			}

			if (!primaryShouldGoFirst)
				portsToCheckWithPrimaryFirst.Add(primaryPort);

			bool ShouldClone = true;
			DpiNode baseNode = workingNode;
			foreach (byte portIndex in portsToCheckWithPrimaryFirst)
			{
				// Only the first port, and the first port after a failed DoDisplace, work on a
				// fresh clone of baseNode; the other ports reuse baseNode directly. After each
				// successful transfer, baseNode becomes the working node that holds it.
				if (ShouldClone)
				{
					workingNode = baseNode.CloneAndInitOffline() as DpiNode;
					workingNode.m_dynamicInitOnly = true; // fast init ok
					workingNode.LoadConfigData(baseNode.SaveConfigData(SaveConfigOptions.None), LoadConfigOptions.LeaveInternal);
					ShouldClone = false;
				}
				else
					workingNode = baseNode;

				// The map is rebuilt for every port from the current working node. A validation
				// failure aborts the whole check instead of marking only this port.
				var initResult = this.InitialValidation(-1, -1, string.Empty, workingNode, out toAdjust);

				DpiCanTransferDevice info = new DpiCanTransferDevice();
				if (!initResult.IsSuccess)
				{
					return new ResponseMessage<SortedList<byte, IDpiCanTransferDevice>>(initResult);
				}

				// Each early exit records a reason without setting CanTransfer: the port is
				// missing in the target, absent from the working map, or blocked by another port's
				// slots.
				if (!nodeToCompare.Ports.ContainsKey(portIndex))
				{
					info.TransferInfoMessage = Resources.TransferInfo_PortDoesNotExist;
					replacementsThatWork.Add(portIndex, info);
					continue;
				}

                if (!toAdjust.newPortInfo.ContainsKey(portIndex))
				{
					info.TransferInfoMessage = Resources.TransferInfo_UnsupportedPortInTarget;
					replacementsThatWork.Add(portIndex, info);
					continue;
				}

                if (toAdjust.newPortInfo[portIndex].PortLocked == DpiPortLocked.PhysicallyBlocked)
				{
                    info.TransferInfoMessage = string.Format(Resources.TransferInfo_BlockedPort, toAdjust.newPortInfo[portIndex].OwnerPort);
					replacementsThatWork.Add(portIndex, info);
					continue;
				}

				IDpiRatingTable originalRatingTable = null;

                DpiPortDifference differences = DpiPortDifference.None;
			
                // Only an occupied port is compared, and DpiInterpreter.IsCompatible must accept
                // the module differences.
                if (toAdjust.newPortInfo[portIndex].ID.Value1 != null || toAdjust.newPortInfo[portIndex].ID.Value2 != null)
				{
					differences = toAdjust.WorkingNode.ComparePort(portIndex, nodeToCompare);
					if (!DpiInterpreter.IsCompatible(differences))
					{
						info.TransferInfoMessage = Resources.TransferInfo_Incompatible;
						replacementsThatWork.Add(portIndex, info);
						continue;
					}
				}

                // The replacement is planned by the working node's own PortManagement, so its map
                // comes from that node and not from m_Owner.
                var isValidCheck = toAdjust.WorkingNode.PortManagement.GetModuleReplacement(portIndex, nodeToCompare.Ports[portIndex]);
				if (!isValidCheck.ResultInfo.IsSuccess)
				{
					info.TransferInfoMessage = isValidCheck.ResultInfo.ErrorMessage.Message;
					replacementsThatWork.Add(portIndex, info);
					continue;
				}

                // A plan flagged ExtraChangesNeeded is reported with its ExtraChangesMessage and
                // is not applied.
                if (isValidCheck.ResponseData.ExtraChangesNeeded)
			    {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine(Resources.TransferInfo_ExtraChanges);
                    message.Append(isValidCheck.ResponseData.ExtraChangesMessage);
                    info.TransferInfoMessage = message.ToString();
                    replacementsThatWork.Add(portIndex, info);
                    continue;
                }

                nodeToCompare.Ports[portIndex].DefaultModule.Data_TryGetValue(out originalRatingTable);

                // When the ratings differ and the target module has a rating table, its rating
                // code and options are applied through GetCorrectedPeripheralsForPrimaryChange on
                // the working node, without adding required peripherals.
                if (differences.IsBitSetUInt32(DpiPortDifference.Rating) && originalRatingTable.IsNotNull())
                {
                    DpiRatingOptionInfo selectedRating = new DpiRatingOptionInfo();
                    selectedRating.RatingCode = originalRatingTable.RatingCode.LastRead.Value_Data;
                    selectedRating.RatingOptions = originalRatingTable.ActiveRatingOptions.LastRead.Value_Data;
                    var exchangesCorrected = toAdjust.WorkingNode.PortManagement.GetCorrectedPeripheralsForPrimaryChange(isValidCheck.ResponseData, selectedRating, false);
                    if (!exchangesCorrected.ResultInfo.IsSuccess)
                    {
                        info.TransferInfoMessage = exchangesCorrected.ResultInfo.ErrorMessage.Message;
                        replacementsThatWork.Add(portIndex, info);
                        continue;
                    }

                    if (exchangesCorrected.ResponseData.ExtraChangesNeeded)
                    {
                        StringBuilder message = new StringBuilder();
                        message.AppendLine(Resources.TransferInfo_ExtraChanges);
                        message.Append(exchangesCorrected.ResponseData.ExtraChangesMessage);
                        info.TransferInfoMessage = message.ToString();
                        replacementsThatWork.Add(portIndex, info);
                        continue;
                    }
                }

                // The plan from GetModuleReplacement is applied to the working node. A failure
                // marks the port and forces a fresh clone of baseNode for the next port.
                var result = toAdjust.WorkingNode.PortManagement.DoDisplace(isValidCheck.ResponseData);
                if (!result.IsSuccess)
                {
                    ShouldClone = true;
                    info.TransferInfoMessage = Resources.TransferInfo_UnexpectedErr;
                    replacementsThatWork.Add(portIndex, info);
                    continue;
                }

                info.CanTransfer = true;
				replacementsThatWork.Add(portIndex, info);
                baseNode = toAdjust.WorkingNode;
			}

			return new ResponseMessage<SortedList<byte, IDpiCanTransferDevice>>(replacementsThatWork, DateTime.UtcNow);
		}

		#endregion IDpiPortManagement Members
	}
}
