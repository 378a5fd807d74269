using System;
using System.Collections.Generic;
using System.Text;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.HostInfo;
using BRIROTO.StdDrive.DSI.PeriphInfo;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Represents a node that is being re-arranged.
    /// This is used instead of a full DsiNode to handle more easily the moves from odd modules.
    /// </summary>
    internal class NodeInfo : IDsiToRearrange, IDsiMovePeripheral, IDsiAddPeripheral, IDsiDeletePeripheral, IDsiExchangeModule, IDsiPortDisplaceInfo
    {
        #region Properties
        /// <summary>
        /// Gets the changes for the current session (oldest first).
        /// Don't add here, use the methods to start a change (Delete/Start_Move/Add/Move/Exchange), then call ApplyChange when conditions are right.
        /// </summary>
        public List<PortInfo> Changes { get; private set; }

        /// <summary>
        /// Gets the current condition of this device (this is the condition including all changes)
        /// </summary>
        public Dictionary<byte, PortInfo> CurrentCondition { get; private set; }

        /// <summary>
        /// Gets the collection of ports that have been deleted
        /// </summary>
        public Dictionary<byte, PortInfo> DeletedPorts { get; private set; }

        /// <summary>
        /// Gets the collection of ports that have been removed by a Start_Move command but not finished yet
        /// </summary>
        public Dictionary<byte, PortInfo> RemainderPorts { get; private set; }

        /// <summary>
        /// Gets the buffer node. This is used to test the addition of new devices.
        /// </summary>
        public DsiNode BufferNode
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_bufferNode; }
        }

        /// <summary>
        /// Gets a value indicating whether to do a submodule or expansion port change to make this change work.
        /// </summary>
        /// <remarks>This indicates that changes beyond the first must be handled</remarks>
        public bool ExtraChangesNeeded
        {
            get { return this.Changes.Count > 1; }
        }

        /// <summary>
        /// Gets the HostInfo of the node in question
        /// </summary>
        public IDsiHostInfo HostInfo { get; private set; }
        #endregion

        #region Constructor (s)
        /// <summary>
        /// Constructs a NodeInfo
        /// </summary>
        private NodeInfo()
        {
            this.Changes = new List<PortInfo>();
            this.CurrentCondition = new Dictionary<byte, PortInfo>();
            this.DeletedPorts = new Dictionary<byte, PortInfo>();
            this.RemainderPorts = new Dictionary<byte, PortInfo>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <returns>A new object</returns>
        public NodeInfo Clone()
        {
            // The clone gets its own buffer node and deep copies of every port state, but shares
            // the owner, host info and description overrides with this instance.
            NodeInfo result = new NodeInfo { m_bufferNode = (DsiNode)this.m_bufferNode.CloneAndInitOffline(), m_owner = this.m_owner, HostInfo = this.HostInfo, m_descriptionOverrides = this.m_descriptionOverrides };

            // Changes holds references to the old PortInfo objects, not to the clones below, so
            // entries here are not the same objects as those in the clone's dictionaries.
            result.Changes.AddRange(this.Changes);

            foreach (var item in this.CurrentCondition)
            {
                result.CurrentCondition.Add(item.Key, item.Value.Clone());
            }

            foreach (var item in this.DeletedPorts)
            {
                result.DeletedPorts.Add(item.Key, item.Value.Clone());
            }

            foreach (var item in this.RemainderPorts)
            {
                result.RemainderPorts.Add(item.Key, item.Value.Clone());
            }

            return result;
        }

        /// <summary>
        /// Creates a new instance of this class from the given node, or null if the node is not a supported
        /// startign point
        /// </summary>
        /// <param name="startingPoint">The node to base information on.</param>
        /// <param name="overrides">Text override descriptions.</param>
        /// <returns>A new info object, or null.</returns>
        public static ResponseMessage<NodeInfo> Create(IDsiNode startingPoint, IDictionary<int, string> overrides)
        {
            NodeInfo res = new NodeInfo();
            res.m_owner = startingPoint;
            // An offline clone is used so that test placements of new devices never touch the real
            // node.
            res.m_bufferNode = (DsiNode)startingPoint.CloneAndInitOffline();
            res.m_descriptionOverrides = overrides;

            // Store host-info
            if (startingPoint.PrimaryModule.IsNotNull())
            {
                IDsiHostInfo newHostInfo;
                // A primary module without host info is rejected as an illegal configuration
                // instead of leaving HostInfo null.
                if (!startingPoint.PrimaryModule.Data_TryGetValue<IDsiHostInfo>(out newHostInfo))
                {
                    return new ResponseMessage<NodeInfo>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.IllegalConfiguration_Header, Properties.Resources.NoHost_Message)));
                }

                // The value was already fetched by the TryGet above; this reads it again through
                // the direct getter.
                res.HostInfo = startingPoint.PrimaryModule.Data_GetValue<IDsiHostInfo>();
            }

            foreach (var item in startingPoint.Ports)
            {
                // Every existing device starts with its original and current port equal, so
                // nothing is modified until a change method runs.
                res.CurrentCondition.Add(item.Key, new PortInfo(item.Key, item.Value));
            }

            return new ResponseMessage<NodeInfo>(res, DateTime.UtcNow);
        }


        /// <summary>
        /// Constructs a string containing all port changes handled by this instance
        /// </summary>
        /// <returns>User-readable information about the changes</returns>
        public string GetConfirmationMessage()
        {
            // A pending Start_Move would leave a device in neither the current nor the deleted
            // set, so the message would be incomplete.
            if (this.RemainderPorts.Count != 0)
            {
                throw new InvalidOperationException("Cannot modify a partially solved port change");
            }

            if (this.Changes.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();
            result.AppendLine(Properties.Resources.Confirm);
            // The first change is the one the user asked for; the rest are listed under a separate
            // heading as consequences.
            result.AppendLine(this.Changes[0].ChangeMessage);

            if (this.Changes.Count > 1)
            {
                result.AppendLine();
                result.AppendLine(Properties.Resources.ConfirmAlso);

                for (int ix = 1; ix < this.Changes.Count; ix++)
                {
                    result.AppendLine(this.Changes[ix].ChangeMessage);
                }
            }

            return result.ToString();
        }


        /// <summary>
        /// Deletes an item
        /// </summary>
        /// <param name="port">The port to delete</param>
        public void Delete(byte port)
        {
            // Throws KeyNotFoundException if the port is empty.
            PortInfo pInfo = this.CurrentCondition[port];

            // Each port may be changed once per session; a second change would overwrite the first
            // change's message and port.
            if (pInfo.IsModified)
            {
                throw new InvalidOperationException("Attempting to delete a device/port that has already been modified");
            }

            string overrideDescription = string.Empty;
            if (this.m_descriptionOverrides.IsNotNull())
            {
                // TryGetValue sets the out value to null when the port has no override;
                // UpdateCurrentPort turns null into an empty string.
                this.m_descriptionOverrides.TryGetValue(port, out overrideDescription);
            }

            pInfo.UpdatePortToDelete(overrideDescription);
            
            this.CurrentCondition.Remove(port);
            // Keyed by the original port so a deleted device cannot clash with a device later
            // added to that port number.
            this.DeletedPorts.Add((byte)pInfo.OriginalPort, pInfo);
            this.Changes.Add(pInfo);
        }


        /// <summary>
        /// Temporary removal of a port awaiting addition
        /// </summary>
        /// <param name="port">The port to remove</param>
        /// <returns>The PortInfo that was removed</returns>
        public PortInfo TemporaryRemove(byte port)
        {
            PortInfo pInfo;
            // An empty port returns null, so the caller must check before restoring.
            if (!this.CurrentCondition.TryGetValue(port, out pInfo))
            {
                return null;
            }

            this.CurrentCondition.Remove(port);
            // Keyed by original port, which RestoreDevice and DeleteRemainder use to find it
            // again.
            this.RemainderPorts.Add((byte)pInfo.OriginalPort, pInfo);

            return pInfo;
        }

        /// <summary>
        /// Restores a temporary removed device
        /// </summary>
        /// <param name="originalPort">The original port number in the module</param>
        /// <param name="newPort">The new port number in the module</param>
        public void RestoreDevice(byte originalPort, byte newPort)
        {
            // originalPort must be a key of RemainderPorts, or this throws.
            PortInfo pInfo = this.RemainderPorts[originalPort];

            if (pInfo.IsModified)
            {
                throw new InvalidOperationException("Attempting to start of move of a device/port that has already been modified");
            }

            this.RemainderPorts.Remove(originalPort);

            string overrideDescription = string.Empty;
            if (this.m_descriptionOverrides.IsNotNull())
            {
                this.m_descriptionOverrides.TryGetValue(originalPort, out overrideDescription);
            }

            // The description override is looked up by the original port, so a moved device keeps
            // the text given for where it came from.
            pInfo.UpdatePort(newPort, m_owner.IdHasMultipleConfigCodes(pInfo.OriginalId), overrideDescription);
            this.CurrentCondition.Add(newPort, pInfo);

            // Put back on the same port it is not a change, so it is left out of the confirmation
            // list.
            if (pInfo.CurrentPort != pInfo.OriginalPort)
            {
                this.Changes.Add(pInfo);
            }
        }


        /// <summary>
        /// Restores a temporary removed device
        /// </summary>
        /// <param name="oldPort">The original port number in the module</param>
        /// <param name="newModule">The new device in that port</param>
        public void RestoreDevice(byte oldPort, Module newModule)
        {
            // The device goes back into its old port; only its id changes.
            PortInfo pInfo = this.RemainderPorts[oldPort];

            if (pInfo.IsModified)
            {
                throw new InvalidOperationException("Attempting to start of move of a device/port that has already been modified");
            }

            pInfo.UpdateId(newModule);

            this.RemainderPorts.Remove(oldPort);
            this.CurrentCondition.Add(oldPort, pInfo);

            // Always recorded, even if the new module has the same id as before.
            this.Changes.Add(pInfo);
        }


        /// <summary>
        /// Deletes all ports left in the temporary removal dictionary (to be called at the last moment possible to avoid losing a port)
        /// </summary>
        public void DeleteRemainder()
        {
            // Mark all as removed
            string overrideDescription;
            // Changes are made to the values while enumerating, which is allowed because the
            // dictionary itself is not modified until Clear runs after the loop.
            foreach (var pInfo in this.RemainderPorts.Values)
            {
                overrideDescription = string.Empty;
                if (this.m_descriptionOverrides.IsNotNull())
                {
                    this.m_descriptionOverrides.TryGetValue(pInfo.OriginalPort, out overrideDescription);
                }

                pInfo.UpdatePortToDelete(overrideDescription);
                // Throws if a device deleted earlier already holds that original port key.
                this.DeletedPorts.Add((byte)pInfo.OriginalPort, pInfo);
                this.Changes.Add(pInfo);
            }

            // Clear
            this.RemainderPorts.Clear();
        }


        /// <summary>
        /// Adds a new device to a port.
        /// </summary>
        /// <param name="port">The port number.</param>
        /// <param name="id">The new ID to add.</param>
        /// <returns>A PortInfo detailing the addition</returns>
        public PortInfo Add(byte port, DsiId id)
        {
            // Create_New returns null when the buffer node cannot place the id; the next call then
            // throws a NullReferenceException on IsModified.
            PortInfo pInfo = PortInfo.Create_New(id, this.m_bufferNode);

            this.Add(port, pInfo);
            return pInfo;
        }

        /// <summary>
        /// Adds a new device to a port
        /// </summary>
        /// <param name="port">The port number.</param>
        /// <param name="module">The module to add.</param>
        /// <returns>A PortInfo detailing the addition</returns>
        public PortInfo Add(byte port, Module module)
        {
            // -1 as the original port marks a brand-new device, which makes UpdateCurrentPort
            // write an add message.
            PortInfo pInfo = new PortInfo(-1, module);
            this.Add(port, pInfo);
            return pInfo;
       }


        /// <summary>
        /// Adds a new device to a port
        /// </summary>
        /// <param name="port">The port number.</param>
        /// <param name="info">The new info to add.</param>
        public void Add(byte port, PortInfo info)
        {
            if (info.IsModified)
            {
                throw new InvalidOperationException("Attempting to add a device/port that has already been modified");
            }

            // New devices never use description overrides, since overrides are keyed by existing
            // ports.
            info.UpdatePort(port, m_owner.IdHasMultipleConfigCodes(info.OriginalId), string.Empty);

            // Dictionary.Add throws if the target port is still occupied, so the occupant must be
            // moved or removed first.
            this.CurrentCondition.Add(port, info);
            this.Changes.Add(info);
        }


        /// <summary>
        /// This method is used to move a single device on the node.
        /// </summary>
        /// <param name="oldPort">The existing port of the item to move</param>
        /// <param name="newPort">The new port for the item to move to</param>
        public void MoveToEmptyPort(byte oldPort, byte newPort)
        {
            PortInfo pInfo = this.CurrentCondition[oldPort];

            if (pInfo.IsModified)
            {
                throw new InvalidOperationException("Attempting to move a device/port that has already been modified");
            }

            string overrideDescription = string.Empty;
            if (this.m_descriptionOverrides.IsNotNull())
            {
                this.m_descriptionOverrides.TryGetValue(oldPort, out overrideDescription);
            }

            // Removing before re-adding lets a device move to its own port, though then IsModified
            // stays false and an empty message is added.
            this.CurrentCondition.Remove(oldPort);
            pInfo.UpdatePort(newPort, m_owner.IdHasMultipleConfigCodes(pInfo.OriginalId), overrideDescription);
            this.CurrentCondition.Add(newPort, pInfo);
            this.Changes.Add(pInfo);
        }

        /// <summary>
        /// This method is used to move a device and change its id.
        /// </summary>
        /// <param name="port">The port to modify</param>
        /// <param name="id">The new Id</param>
        /// <remarks>This is used when the type of device needs to be changed (for some reason) and a removal/add pair is not convenient.</remarks>
        public void ChangeDeviceId(byte port, DsiId id, PortInfo newTextInfo, bool multiConfigCodes)
        {
            PortInfo pInfo = this.CurrentCondition[port];

            if (pInfo.IsModified)
            {
                throw new InvalidOperationException("Attempting to change the ID of a device/port that has already been modified");
            }

            // Only the id changes; the port and CurrentCondition key stay as they are.
            pInfo.UpdateId(id, newTextInfo, multiConfigCodes);
            this.Changes.Add(pInfo);
        }


        /// <summary>
        /// This method is used to move a device and change its id.
        /// </summary>
        /// <param name="port">The port to modify</param>
        /// <param name="newId">The new Id</param>
        /// <remarks>This is used when the type of device needs to be changed (for some reason) and a removal/add pair is not convenient.</remarks>
        public void ChangeDeviceId(byte port, DsiId newId)
        {
            PortInfo pInfo = this.CurrentCondition[port];

            if (pInfo.IsModified)
            {
                throw new InvalidOperationException("Attempting to change the ID of a device/port that has already been modified");
            }

            pInfo.UpdateId(newId, this.BufferNode);
            this.Changes.Add(pInfo);
        }

        /// <summary>
        /// Marks a port as unmodified
        /// </summary>
        /// <param name="port">The port to not modify</param>
        public void NonChange(byte port)
        {
            // Records an untouched port so it is listed among the changes without its state being
            // altered.
            this.Changes.Add(this.CurrentCondition[port]);
        }

        /// <summary>
        /// Gets a list that describes port Ids before and after the mods handled by this instance
        /// </summary>
        /// <returns>Port Ids before and after the mods handled by this instance</returns>
        public List<PortChange> ChangedPorts
        {
            get
            {
                if (this.RemainderPorts.Count != 0)
                {
                    throw new InvalidOperationException("Cannot modify a partially solved port change");
                }

                List<PortChange> result = new List<PortChange>();
                foreach (PortInfo info in this.DeletedPorts.Values)
                {
                    // -1 as the new port with a null id describes a deletion.
                    result.Add(new PortChange(info.OriginalPort, info.OriginalId, -1, null));
                }

                foreach (PortInfo info in this.CurrentCondition.Values)
                {
                    if (info.IsModified)
                    {
                        result.Add(new PortChange(info.OriginalPort, info.OriginalId, info.CurrentPort, info.CurrentId));
                    }
                }

                return result;
            }
        }
        #endregion

        #region IDsiToRearrange Members

        /// <summary>
        /// Gets a dictionary of the items to change.
        /// </summary>
        /// <returns>Ports whose modules should be sent to melviza to change.</returns>
        public ResponseMessage<Dictionary<int, SubElement>> GetToChange()
        {
            Dictionary<int, SubElement> toChange = new Dictionary<int, SubElement>();

            foreach (var item in this.DeletedPorts)
            {
                // A null entry tells the receiver to empty that port.
                toChange[item.Key] = null;
            }

            foreach (var item in this.CurrentCondition)
            {
                if (item.Value.IsModified)
                {
                    Module newModule = null;

                    // Case 1 : Id has not changed (just port)
                    if (item.Value.OriginalId == item.Value.CurrentId)
                    {
                        // Only the port changed, so the existing module, with its configuration,
                        // is taken from the owner at its original port.
                        newModule = m_owner.GetPort(item.Value.OriginalPort);
                    }

                    // Case 2 : Id has changed
                    if (newModule.IsNull())
                    {
                        // A changed id, or an original port with no module, needs a fresh module
                        // of the current id.
                        var moduleResp = Module.Create(item.Value.CurrentId, null);
                        if (!moduleResp.ResultInfo.IsSuccess)
                        {
                            // Stops at the first failure and returns no partial result.
                            return new ResponseMessage<Dictionary<int, SubElement>>(moduleResp.ResultInfo);
                        }

                        newModule = moduleResp.ResponseData;
                    }

                    // Keyed by the current port; if a device moved into a deleted port, this
                    // overwrites the null set above.
                    toChange[item.Key] = newModule;
                }
            }

            return new ResponseMessage<Dictionary<int, SubElement>>(toChange, DateTime.UtcNow);
        }

        #endregion // IDsiToRearrange Members

        #region IDsiAddPeripheral Members

        /// <summary>
        /// Gets the new port number
        /// </summary>
        public int NewPortNumber
        {
            // These accessors throw ArgumentOutOfRangeException when no change has been made yet.
            get { return this.Changes[0].CurrentPort; }
        }

        #endregion

        #region IDsiMovePeripheral Members

        /// <summary>
        /// Gets the old port number
        /// </summary>
        public int OldPortNumber
        {
            get { return this.Changes[0].OriginalPort; }
        }

        #endregion

        #region IDsiModProgress Members
        /// <summary>
        /// Gets a string describing the change
        /// </summary>
        public string ModificationMessage
        {
            get
            {
                return this.GetConfirmationMessage();
            }
        }
        #endregion

        #region IDsiExchangeModule Members

        /// <summary>
        /// Gets the new device ID
        /// </summary>
        public DsiId DeviceId
        {
            get { return this.Changes[0].CurrentId; }
        }

        #endregion

        #region IDsiAddPeripheral Members

        /// <summary>
        /// Gets a string describing the new device.
        /// </summary>
        public string Name
        {
            get { return this.Changes[0].Description; }
        }

        #endregion

        #region Fields
        /// <summary>
        /// The owner node whose counterpart this class represents
        /// </summary>
        IDsiNode m_owner;

        /// <summary>
        /// A node to use to show module configurations in the panels changed
        /// </summary>
        DsiNode m_bufferNode;

        /// <summary>
        /// A mapping of ports and text descriptions to use in place of the device name
        /// </summary>
        IDictionary<int, string> m_descriptionOverrides;
        #endregion
    }

    /// <summary>
    /// Contains information regarding a port before and after re-arrangement.
    /// </summary>
    class PortInfo
    {
        #region Properties
        /// <summary>
        /// Gets the original port number
        /// </summary>
        public int OriginalPort { get; private set; }

        /// <summary>
        /// Gets the original ID of the item in the port
        /// </summary>
        public DsiId OriginalId { get; private set; }

        /// <summary>
        /// Gets the text family description of the device originally in the port
        /// </summary>
        public string OriginalFamilyText { get; private set; }

        /// <summary>
        /// Gets the text description of the device originally in the port
        /// </summary>
        public string OriginalConfigText { get; private set; }

        /// <summary>
        /// Gets or sets the current configuration of this module.
        /// </summary>
        public BRIROTO.DataModel.Storage.MelvizaModuleStoreSection ModuleConfig { get; set; }

        /// <summary>
        /// Gets the current port number
        /// </summary>
        public int CurrentPort
        {
            get { return this.m_currentPort; }
        }

        /// <summary>
        /// Signifies that this port has been deleted
        /// </summary>
        public void UpdatePortToDelete(string overrideDescription)
        {
            UpdateCurrentPort(-1, false, overrideDescription);
        }

        /// <summary>
        /// Updates the current port number
        /// </summary>
        /// <param name="value">The port number</param>
        public void UpdatePort(byte value, bool multiConfigCodes, string overrideDescription)
        {
            UpdateCurrentPort(value, multiConfigCodes, overrideDescription);
        }

        /// <summary>
        /// Changes the port number
        /// </summary>
        /// <param name="value">The value of the new port number (-1 signifies a deletion)</param>
        private void UpdateCurrentPort(int value, bool multiConfigCodes, string overrideDescription)
        {
            if (value != this.m_currentPort)
            {
                this.m_currentPort = value;
                // Any change resets the description, so text from a previous state is never kept.
                this.Description = overrideDescription ?? string.Empty;

                // Deletion is tested first so a deleted new device still reads as a delete.
                if (value == -1)
                {
                    if (string.IsNullOrEmpty(this.Description))
                    {
                        // Trim removes the space left when one of the two texts is empty or null.
                        this.Description = string.Format("{0} {1}", this.OriginalFamilyText, this.OriginalConfigText).Trim();
                    }
                    this.ChangeMessage = string.Format(Properties.Resources.ConfirmDelete, this.Description, this.OriginalPort);
                    return;
                }

                // A new device has original port -1, so any real port here is an addition.
                if (OriginalPort == -1)
                {
                    if (string.IsNullOrEmpty(this.Description))
                    {
                        // With several configuration codes for one id, the family text alone names
                        // the device for an addition.
                        if (multiConfigCodes)
                        {
                            this.Description = this.OriginalFamilyText;
                        }
                        else
                        {
                            this.Description = string.Format("{0} {1}", this.OriginalFamilyText, this.OriginalConfigText).Trim();
                        }
                    }
                    this.ChangeMessage = string.Format(Properties.Resources.ConfirmAdd, this.Description, this.CurrentPort);
                    return;
                }

                if (this.CurrentPort != this.OriginalPort)
                {
                    if (string.IsNullOrEmpty(this.Description))
                    {
                        this.Description = this.OriginalFamilyText;
                    }
                    this.ChangeMessage = string.Format(Properties.Resources.ConfirmMove, this.Description, this.OriginalPort, this.CurrentPort);
                    return;
                }

                // Back on its original port: nothing to confirm.
                this.ChangeMessage = string.Empty;
            }
        }

        /// <summary>
        /// Gets the id of the device after a move
        /// </summary>
        public DsiId CurrentId
        {
            get { return this.m_currentId; }
        }

        /// <summary>
        /// Gets the text family description of the device related to this node
        /// </summary>
        public string CurrentFamilyText { get; set; }

        /// <summary>
        /// Gets the text description of the device related to this node
        /// </summary>
        public string CurrentConfigText { get; set; }

        /// <summary>
        /// Gets the driver code of the device
        /// </summary>
        public DsiDriverCode DriverCode { get; private set; }

        /// <summary>
        /// Gets the type category of the device
        /// </summary>
        public string GroupCategory { get; private set; }

        /// <summary>
        /// Gets or sets an image of the module.
        /// </summary>
        public System.Drawing.Image Image { get; set; }

        /// <summary>
        /// Gets the description of the device.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets a message that describes the change to the device
        /// </summary>
        public string ChangeMessage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether an item has been modified.
        /// </summary>
        public bool IsModified
        {
            // Either a different port or a different id counts; -1 as current port means deleted.
            get { return (this.OriginalPort != this.CurrentPort || this.OriginalId != this.CurrentId); }
        }
        #endregion // Properties

        /// <summary>
        /// Clones the object
        /// </summary>
        /// <returns>An object identical to this one</returns>
        public PortInfo Clone()
        {
            return new PortInfo
            {
                CurrentFamilyText = this.CurrentFamilyText,
                CurrentConfigText = this.CurrentConfigText,
                m_currentId = this.CurrentId,
                m_currentPort = this.CurrentPort,
                DriverCode = this.DriverCode,
                Image = this.Image,
                OriginalFamilyText = this.OriginalFamilyText,
                OriginalConfigText = this.OriginalConfigText,
                OriginalId = this.OriginalId,
                OriginalPort = this.OriginalPort,
                GroupCategory = this.GroupCategory,
                Description = this.Description,
                ChangeMessage = this.ChangeMessage,
                ModuleConfig = this.ModuleConfig
            };
        }
        private PortInfo()
        {
        }
        /// <summary>
        /// Constructs a PortInfo structure
        /// </summary>
        /// <param name="port">The port to use for this PortInfo</param>
        /// <param name="module">The module to use in the PortInfo</param>
        public PortInfo(int port, Module module)
        {
            this.OriginalPort = port;
            this.m_currentPort = port;

            // The module's id is cast to DsiId, so the module must carry a DSI id.
            this.OriginalId = (DsiId)module.ModuleID;
            this.m_currentId = this.OriginalId;

            this.Description = string.Empty;
            this.ChangeMessage = string.Empty;

            IDsiPeriphInfo periphInfo;
            // Driver code and category stay at their defaults when peripheral info is missing or
            // failed to initialize.
            if (module.Data_TryGetValue<IDsiPeriphInfo>(out periphInfo) && periphInfo.InitResult.IsSuccess)
            {
                this.DriverCode = periphInfo.DriverCode;
                this.GroupCategory = periphInfo.Category;
            }

            IDsiDeviceInfo info;
            // Without device info, both texts and the image stay null.
            if (module.Data_TryGetValue<IDsiDeviceInfo>(out info) && info.InitResult.IsSuccess)
            {
                this.OriginalFamilyText = info.FamilyText;
                this.OriginalConfigText = info.ConfigText;
                this.CurrentFamilyText = this.OriginalFamilyText;
                this.CurrentConfigText = this.OriginalConfigText;
                this.Image = info.Image;
            }
        }


        #region Public Methods
        /// <summary>
        /// Creates a carrier for a new module.
        /// </summary>
        /// <param name="id">The id of the new device.</param>
        /// <param name="bufferNode">The node to use to buffer the device</param>
        /// <returns>A new PortInfo structure, or null on error.</returns>
        public static PortInfo Create_New(DsiId id, DsiNode bufferNode)
        {
            // The device is placed in port 0 of the buffer node to obtain its module and
            // descriptive data.
            Module module = bufferNode.SetAt0_BufferTest(id);
            if (module.IsNull())
            {
                return null;
            }

            return new PortInfo(-1, module);
        }


        /// <summary>
        /// Updates the module Id.
        /// </summary>
        /// <param name="id">The new module id.</param>
        /// <param name="newTextInfo">The new description of the card.</param>
        public void UpdateId(DsiId id, PortInfo newTextInfo, bool multiConfigCodes)
        {
            this.m_currentId = id;
            this.CurrentFamilyText = newTextInfo.CurrentFamilyText;
            this.CurrentConfigText = newTextInfo.CurrentConfigText;
            this.UpdateDescriptionAndChangeForIdChange(multiConfigCodes);
        }

        /// <summary>
        /// Updates the module Id.
        /// </summary>
        /// <param name="id">The new module id.</param>
        /// <param name="bufferNode">The node to use to buffer the device</param>
        public void UpdateId(DsiId id, DsiNode bufferNode)
        {
            this.m_currentId = id;
            // A null module has no data or node to read, so the buffer node answers the
            // config code question instead.
            Module module = bufferNode.SetAt0_BufferTest(this.CurrentId); // It's ok if null
            if (module.IsNull())
            {
                this.UpdateDescriptionAndChangeForIdChange(((IDsiNode)bufferNode).IdHasMultipleConfigCodes(this.CurrentId));
                return;
            }

            this.UpdateForIdChange(module);
        }

        /// <summary>
        /// Updates the module Id.
        /// </summary>
        /// <param name="module">The new module to add.</param>
        public void UpdateId(Module module)
        {
            this.m_currentId = (DsiId)module.ModuleID;
            this.UpdateForIdChange(module);
        }

        private void UpdateForIdChange(Module module)
        {
            IDsiDeviceInfo info;
            if (module.Data_TryGetValue<IDsiDeviceInfo>(out info) && info.InitResult.IsSuccess)
            {
                this.CurrentFamilyText = info.FamilyText;
                this.CurrentConfigText = info.ConfigText;
                this.Image = info.Image;
            }
            // The module's node is cast to IDsiNode to ask whether the new id has several config
            // codes.
            this.UpdateDescriptionAndChangeForIdChange(((IDsiNode)module.Node).IdHasMultipleConfigCodes(this.CurrentId));
        }

        private void UpdateDescriptionAndChangeForIdChange(bool multiConfigCodes)
        {
            string originalText;
            string newText;
            // With several config codes the config text tells versions apart, so both texts are
            // shown.
            if (multiConfigCodes)
            {
                originalText = string.Format("{0} {1}", this.OriginalFamilyText, this.OriginalConfigText).Trim();
                newText = string.Format("{0} {1}", this.CurrentFamilyText, this.CurrentConfigText).Trim();
                this.Description = this.CurrentConfigText;
            }
            else
            {
                originalText = this.OriginalFamilyText;
                newText = this.CurrentFamilyText;
                this.Description = this.CurrentFamilyText;
            }
            // Versions are written major dot three-digit minor, for example 2.005 for major 2 and
            // minor 5.
            this.ChangeMessage = string.Format(Properties.Resources.ConfirmExchange, originalText, string.Format("{0:D}.{1:D3}", this.OriginalId.Version.Major, this.OriginalId.Version.Minor), newText, string.Format("{0:D}.{1:D3}", this.CurrentId.Version.Major, this.CurrentId.Version.Minor));
        }
        #endregion // Public Methods

        #region Overrides
        /// <summary>
        /// Gets a string representation of the object
        /// </summary>
        /// <returns>A string representation of the object</returns>
        public override string ToString()
        {
            return this.CurrentFamilyText + " " + this.CurrentConfigText;
        }
        #endregion

        #region Fields
        /// <summary>
        /// The current port number
        /// </summary>
        private int m_currentPort;

        /// <summary>
        /// The current device id
        /// </summary>
        private DsiId m_currentId;
        #endregion
    }
}
