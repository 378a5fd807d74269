/*
 * Plans a rearrangement of a node's peripheral ports and turns it into confirmation text and a
 * port-by-port change set. Callers fill newPortInfo with the intended state of each port and set
 * PrimaryChange, then call UpdateChanges. UpdateChanges sends each entry through GetStringText,
 * which classifies it as a delete, replacement, exchange, move or insertion. For each entry it
 * appends message lines, records from/to pairs in changedPorts and stages new port contents in
 * toChange. GetToChange later turns the staged contents into sub-elements, so it depends on
 * UpdateChanges having run and stored the node manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiAdjustPeripherals : IDpiToRearrange, IDpiMovePeripheral, IDpiAddPeripheral, IDpiDeletePeripheral, IDpiPortDisplace
    {
        #region Private/Internal backend

        /// <summary>
        /// Intended state of every port, keyed by the entry's target port number (Clone rebuilds it
        /// that way).
        /// </summary>
        internal SortedList<int, DpiPortInfo> newPortInfo = new SortedList<int, DpiPortInfo>();
        /// <summary>
        /// From/to port pairs from the last UpdateChanges; -1 on either side means no port, e.g.
        /// (4, -1) is a removal from port 4 and (-1, 4) an insertion into it.
        /// </summary>
        internal List<DpiPortChange> changedPorts = new List<DpiPortChange>();
        /// <summary>
        /// Port number to the DpiPort that should end up there; a null value means the port is to
        /// be emptied. Rebuilt by each UpdateChanges and read by GetToChange.
        /// </summary>
        private Dictionary<int, DpiPort> toChange = new Dictionary<int, DpiPort>();

        private string m_modificationMessage = null;
        internal int ModificationCount = 0;
        internal int MaxModfications = 0;

        /// <summary>
        /// The user's own change; its text becomes the headline of the message and it supplies
        /// NewPortNumber and OldPortNumber. Must be set before UpdateChanges runs.
        /// </summary>
        internal DpiPortInfo PrimaryChange = null;

        /// <summary>
        /// Stored by UpdateChanges and used afterwards by GetToChange to resolve ports and
        /// sub-elements.
        /// </summary>
        private DpiNode m_nodeManager; 
        private string m_extraChangesString = null;

        public string ExtraChangesMessage
        {
            get
            {
                return m_extraChangesString;
            }
        }

        public string ModificationMessage
        {
            get 
            {
                return m_modificationMessage;
            }
        }

        /// <summary>
        /// True when ports other than the primary one need changes too, i.e. when message lines
        /// remain after the headline has been taken.
        /// </summary>
        public bool ExtraChangesNeeded
        {
            get;
            private set;
        }

        /// <summary>
        /// Clears changedPorts and toChange first, so repeated calls don't accumulate pairs. The
        /// primary change is processed before the others so its lines lead the message. If any
        /// entry fails, its error is returned at once. In that case the message properties keep
        /// their earlier values, while changedPorts and toChange hold the partial result.
        /// </summary>
        internal ResultInfo UpdateChanges(DpiNode nodeManager)
        {
            m_nodeManager = nodeManager;
            changedPorts.Clear();
            toChange.Clear();
            ResultInfo retVal;
            var toChangeString = new StringBuilder();
            var otherChangesString = new StringBuilder();
            var changes = new List<string>();

            retVal = GetStringText(PrimaryChange, nodeManager, changes);
            if (!retVal.IsSuccess)
            {
                return retVal;
            }

            // GetStringText adds its main action last, after any deletion of a displaced occupant,
            // so the last line is the headline. Example: moving a device from port 3 onto an
            // occupied port 5 yields the delete line for port 5, then the move line. The move
            // becomes the headline and the delete stays as an extra change.
            if (changes.Count > 0)
            {
                toChangeString.AppendLine(Resources.Confirm);
                toChangeString.AppendLine(changes[changes.Count - 1]);
                changes.RemoveAt(changes.Count - 1);
            }
            // Every other planned port is checked, since moving or adding the primary device can
            // force deletions or moves elsewhere.
            foreach (var otherPort in newPortInfo.Values)
            {
                // The primary's own target port was handled above.
                if (otherPort.Port != PrimaryChange.Port)
                {
                    // Excludes only one case: the primary is a deletion (target -1) and this entry
                    // has no original port while sitting on the port the primary vacates.
                    if (otherPort.Port != PrimaryChange.OriginalPort || (PrimaryChange.Port != -1 || otherPort.OriginalPort != -1))
                    {
                        // Physically blocked ports produce no lines, pairs or staged content.
                        if (otherPort.PortLocked != DpiPortLocked.PhysicallyBlocked)
						{
							retVal = GetStringText(otherPort, nodeManager, changes);
							if (!retVal.IsSuccess)
							{
								return retVal;
							}
                        }
                    }
                }
            }

            if (changes.Count > 0)
            {
                foreach (var oneChange in changes)
                {
                    otherChangesString.AppendLine(oneChange);
                }
                // The extra lines get a different header depending on whether the primary change
                // produced a headline of its own.
                if (toChangeString.Length > 0)
                {
                    toChangeString.AppendLine(Resources.ConfirmAlso);
                }
                else
                {
                    toChangeString.AppendLine(Resources.ConfirmCorrection);
                }
                toChangeString.Append(otherChangesString.ToString());
            }

            // The extra-changes text excludes the headline, while the modification message carries
            // the headers and all lines.
            m_extraChangesString = otherChangesString.ToString();
            m_modificationMessage = toChangeString.ToString();
            ExtraChangesNeeded = (changes.Count > 0);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Classifies one entry by comparing its target ID with what the node currently holds at
        /// its original and target ports, checking the cases in a fixed order. The first matching
        /// case adds lines to text, records pairs in changedPorts and stages the port's new content
        /// in toChange. An entry that matches no case yields the Confirm_Invalid error.
        /// </summary>
        internal ResultInfo GetStringText(DpiPortInfo change, DpiNode nodeManager, List<string> text)
        {
            // Value1 takes the real module's ID and Value2 the virtual module's; either stays null
            // when that half is absent or the port is empty.
            var origInfo = new ValuePair<DpiId, DpiSiId>(null, null);
            var newInfo = new ValuePair<DpiId, DpiSiId>(null, null);

            DpiPort origPort = nodeManager.GetPort(change.OriginalPort);
            if (origPort != null)
            {
                if (origPort.Real != null)
                    origInfo.Value1 = (DpiId)origPort.Real.ModuleID;
                if (origPort.Virtual != null)
                    origInfo.Value2 = (DpiSiId)origPort.Virtual.ModuleID;
            }

            DpiPort newPort = nodeManager.GetPort(change.Port);
            if (newPort != null)
            {
                if (newPort.Real != null)
                    newInfo.Value1 = (DpiId)newPort.Real.ModuleID;
                if (newPort.Virtual != null)
                    newInfo.Value2 = (DpiSiId)newPort.Virtual.ModuleID;
            }

            // A deletion needs an entry that still names a device but has no target port. The
            // staged null does not overwrite anything already staged for that port.
            if (!Object.ReferenceEquals(change.ID.Value1, null) || !Object.ReferenceEquals(change.ID.Value2, null))
            {
                // Deletion condition
                if (change.OriginalPort != -1 && change.Port == -1)
                {
                    text.Add(String.Format(Resources.ConfirmDelete, change.Description, change.OriginalPort));
                    changedPorts.Add(new DpiPortChange(change.OriginalPort, -1));
                    if (!toChange.ContainsKey(change.OriginalPort))
                    {
                        toChange[change.OriginalPort] = null;
                    }
                    return ResultInfo.GetSuccessResult();
                }
            }

            // Reached with no target port only when the entry names no device. An entry with
            // neither port is a no-op, but an unnamed entry coming from a real port is rejected.
            if (change.Port == -1)
            {
                if (change.OriginalPort == -1)
                    return ResultInfo.GetSuccessResult();
                return new ResultInfo(
                    new ResultInfoErrorText(
                        Resources.CantChangePorts_Header,
                        Resources.Confirm_Invalid));
            }

            // Replacement condition
            if (change.Port != -1 && change.OriginalPort == -1 &&
                   (change.ID.Value1 == null && change.ID.Value2 == null &&
                    (newInfo.Value1 != null || newInfo.Value2 != null)))
            {
                // If a pending entry moves the current occupant away from this port, nothing needs
                // deleting here.
                foreach (DpiPortInfo otherInfo in newPortInfo.Values)
                {
                    if (otherInfo.OriginalPort == change.Port)
                    {
                        return ResultInfo.GetSuccessResult();
                    }
                }

                // Otherwise the occupant is removed and its port staged as emptied; the line uses
                // the entry's own description.
                text.Add(String.Format(Resources.ConfirmDelete, change.Description, change.Port));

                changedPorts.Add(new DpiPortChange(change.Port, -1));
                toChange[change.Port] = null;
                return ResultInfo.GetSuccessResult();
            }

            // Exchange/re-initialize condition
            if (change.Port != -1 && (change.OriginalPort == change.Port) &&
                    ((change.ID.Value1 != origInfo.Value1) ||
                     (change.ID.Value2 != origInfo.Value2)) )
            {
                // Same port, different ID. The exchange branch runs only when both the entry and
                // the port's current content name a device. Other combinations go to the later
                // checks, e.g. an insertion into an empty port.
                if (!Object.ReferenceEquals(change.ID.Value1, null) || !Object.ReferenceEquals(change.ID.Value2, null))
                {
                    if (!Object.ReferenceEquals(origInfo.Value1, null) || !Object.ReferenceEquals(origInfo.Value2, null))
                    {
                        // Normal exchange
                        string origStr;
                        IDpiDeviceInfoClass tempDeviceInfo;
                        // origInfo naming a device means origPort was found, so its DefaultModule
                        // can be read; the description falls back to UnkDevice when the module has
                        // no device info.
                        if (origPort.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out tempDeviceInfo))
                        {
                            origStr = tempDeviceInfo.DeviceDescription;
                        }
                        else
                        {
                            origStr = Resources.UnkDevice;
                        }

                        // On both sides the version comes from the real ID when present, otherwise
                        // from the virtual ID.
                        string origVerStr = (origInfo.Value1 != null) ? origInfo.Value1.Version.ToString()
                                                                     : origInfo.Value2.Version.ToString();

                        string changeVerStr = (change.ID.Value1 != null) ? change.ID.Value1.Version.ToString()
                                                                        : change.ID.Value2.Version.ToString();

                        // A host-initiated change is still recorded as a (port, port) pair, just
                        // without a confirmation line.
                        if (change.PortLocked != DpiPortLocked.HostChange)
                        {
                            text.Add(String.Format(Resources.ConfirmExchange, origStr, origVerStr, change.Description, changeVerStr));
                        }
                        changedPorts.Add(new DpiPortChange(change.Port, change.Port));
                        
                        // If the new port cannot be built, this branch does not return and the
                        // later checks are tried instead.
                        ResponseMessage<DpiPort> newMSet = nodeManager.GetUninitializedNewPort(nodeManager, change.ID.Value1, change.ID.Value2);
                        if (newMSet.ResultInfo.IsSuccess)
                        {
                            toChange[change.Port] = newMSet.ResponseData;
                            return ResultInfo.GetSuccessResult();
                        }
                    }
                }
            }

            // Same condition
            if (change.OriginalPort == change.Port && 
                   change.ID.Value1 == origInfo.Value1 && change.ID.Value2 == origInfo.Value2)
            {
                return ResultInfo.GetSuccessResult();
            }

            // Both virtual IDs are copied into DpiId values built from the same six fields, so the
            // move check below compares them as DpiId, like the real IDs. origV2 holds the entry's
            // ID and newV2 the one currently on the original port.
            DpiId origV2 = null;
            DpiId newV2 = null;
            if (change.ID.Value2 != null)
            {
                origV2 = new DpiId
                    (change.ID.Value2.Version, change.ID.Value2.BrandCode, change.ID.Value2.FamilyCode, change.ID.Value2.ConfigCode, change.ID.Value2.CustomCode, change.ID.Value2.CustomVersion);
            }
            if (origInfo.Value2 != null)
            {
                newV2 = new DpiId
                    (origInfo.Value2.Version, origInfo.Value2.BrandCode, origInfo.Value2.FamilyCode, origInfo.Value2.ConfigCode, origInfo.Value2.CustomCode, origInfo.Value2.CustomVersion);
            }

            // Drag condition
            if (change.OriginalPort != change.Port && change.ID.Value1 == origInfo.Value1 && origV2 == newV2)
            {
                // A move needs an entry that names a device whose ID matches what sits on its
                // original port. If the target port is occupied, the occupant is deleted unless it
                // is itself moving away.
                if (!Object.ReferenceEquals(change.ID.Value1, null) || !Object.ReferenceEquals(change.ID.Value2, null))
                {
                    if (!Object.ReferenceEquals(newInfo.Value1, null) || !Object.ReferenceEquals(newInfo.Value2, null))
                    {
                        bool hasChanged = false;
                        foreach (DpiPortInfo otherInfo in newPortInfo.Values)
                        {
                            if (otherInfo.OriginalPort == change.Port)
                            {
                                hasChanged = true;
                                break;
                            }
                        }

                        // The occupant also counts as moving when the target is the primary
                        // change's original port, which covers two devices swapping ports.
                        if (PrimaryChange.OriginalPort == change.Port)
                        {
                            hasChanged = true;
                        }

                        if (!hasChanged)
                        {
                            string destStr;
                            IDpiDeviceInfoClass tempDeviceInfo;
                            // newInfo naming a device means newPort exists. The description comes
                            // from the real module's device info, then the virtual module's, then
                            // UnkDevice.
                            if (newPort.Real != null && newPort.Real.Data_TryGetValue<IDpiDeviceInfoClass>(out tempDeviceInfo))
                            {
                                destStr = tempDeviceInfo.DeviceDescription;
                            }
                            else if (newPort.Virtual != null && newPort.Virtual.Data_TryGetValue<IDpiDeviceInfoClass>(out tempDeviceInfo))
                            {
                                destStr = tempDeviceInfo.DeviceDescription;
                            }
                            else
                            {
                                destStr = Resources.UnkDevice;
                            }
                            text.Add(String.Format(Resources.ConfirmDelete, destStr, change.Port));
                            changedPorts.Add(new DpiPortChange(change.Port, -1));
                        }
                    }

                    text.Add(String.Format(Resources.ConfirmMove, change.Description, change.OriginalPort, change.Port));
                    changedPorts.Add(new DpiPortChange(change.OriginalPort, change.Port));
                    
                    // The target receives the existing port object from the original port, so the
                    // moved device keeps its current content.
                    toChange[change.Port] = origPort;
                    return ResultInfo.GetSuccessResult();
                }
            }

            // Insertion condition
            if (change.ID.Value1 != null || change.ID.Value2 != null)
            {
                // Insertion: the entry names a device, its original port is empty, and it either
                // stays on that port or has no original port at all.
                if (origInfo.Value1 == null && origInfo.Value2 == null)
                {
                    if (change.Port == change.OriginalPort || change.OriginalPort == -1)
                    {
                        if (newInfo.Value1 != null || newInfo.Value2 != null)
                        {
                            bool hasChanged = false;
                            foreach (DpiPortInfo otherInfo in newPortInfo.Values)
                            {
                                if (otherInfo.OriginalPort == change.Port)
                                {
                                    hasChanged = true;
                                    break;
                                }
                            }

                            // As with moves, an occupant that no pending entry moves away is
                            // deleted first, so its line precedes the add line.
                            if (!hasChanged)
                            {
                                string destStr;
                                IDpiDeviceInfoClass tempDeviceInfo;
                                if (newPort.Real != null && newPort.Real.Data_TryGetValue<IDpiDeviceInfoClass>(out tempDeviceInfo))
                                {
                                    destStr = tempDeviceInfo.DeviceDescription;
                                }
                                else if (newPort.Virtual != null && newPort.Virtual.Data_TryGetValue<IDpiDeviceInfoClass>(out tempDeviceInfo))
                                {
                                    destStr = tempDeviceInfo.DeviceDescription;
                                }
                                else
                                {
                                    destStr = Resources.UnkDevice;
                                }
                                text.Add(String.Format(Resources.ConfirmDelete, destStr, change.Port));
                                changedPorts.Add(new DpiPortChange(change.Port, -1));
                            }
                        }

                        text.Add(String.Format(Resources.ConfirmAdd, change.Description, change.Port));
                        changedPorts.Add(new DpiPortChange(-1, change.Port));
                        // The add line and pair are recorded before the build is tried; on success
                        // an uninitialized port built from both ID halves is staged for the
                        // target.
                        ResponseMessage<DpiPort> newMSet = nodeManager.GetUninitializedNewPort(nodeManager, change.ID.Value1, change.ID.Value2);
                        if (newMSet.ResultInfo.IsSuccess)
                        {
                            toChange[change.Port] = newMSet.ResponseData;
                            return ResultInfo.GetSuccessResult();
                        }

                        // Fails when the new port cannot be built.
                        return newMSet.ResultInfo;
                    }
                }
            }

            // Reached when no case fits, for example a device that already exists on one port
            // being moved to another with a different ID.
            return new ResultInfo(
                new ResultInfoErrorText(
                    Resources.CantChangePorts_Header,
                    Resources.Confirm_Invalid));
        }
        #endregion

        #region IDpiToRearrange members

        public List<DpiPortChange> ChangedPorts
        {
            get
            {
                return changedPorts;
            }
        }

        public SortedList<int, DpiPortInfo> NewPortInfo
        {
            get
            {
                return newPortInfo;
            }
        }


        /// <summary>
        /// Staged null values stay null to mark ports to empty. Otherwise an existing sub-element
        /// for the DpiPort is reused, or a new ModuleSet is created. The first failed creation
        /// aborts the whole result. Requires an earlier UpdateChanges, since it uses the node
        /// manager stored there.
        /// </summary>
        public ResponseMessage<Dictionary<int, SubElement>> GetToChange()
        {
            var retVal = new Dictionary<int, SubElement>();

            foreach (KeyValuePair<int, DpiPort> oneChange in toChange)
            {
                DpiPort origPort = m_nodeManager.GetPort(oneChange.Key);
                if (oneChange.Value == null)
                {
                    retVal.Add(oneChange.Key, null);
                    continue;
                }

                SubElement newModSet = m_nodeManager.FindSubElementForDpiPort(oneChange.Value);
                if (newModSet == null)
                {
                    ResponseMessage<ModuleSet> createdModSet = DpiNode.CreateModuleSetForNewPort(oneChange.Value);
                    if (!createdModSet.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<Dictionary<int, SubElement>>(createdModSet.ResultInfo);
                    }
                    newModSet = createdModSet.ResponseData;
                }
                retVal.Add(oneChange.Key, newModSet);
            }

            return new ResponseMessage<Dictionary<int, SubElement>>(retVal, DateTime.UtcNow);
        }

        /// <summary>
        /// Both numbers come straight from PrimaryChange; -1 means no port on that side.
        /// </summary>
        public int NewPortNumber
        {
            get
            {
                return PrimaryChange.Port;
            }
        }

        public int OldPortNumber
        {
            get
            {
                return PrimaryChange.OriginalPort;
            }
        }

        public bool RequiredPortEmpty
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        public DpiNode WorkingNode { get; private set; } 

        public DpiAdjustPeripherals(DpiNode workingNode)
        {
            WorkingNode = workingNode;
        }

        private DpiAdjustPeripherals()
        {
        }

        /// <summary>
        /// Copies the messages, counters and working node, plus clones of PrimaryChange and every
        /// port entry, each keyed by its Port. changedPorts, toChange, the node manager and
        /// ExtraChangesNeeded are not copied. Run UpdateChanges on the clone before reading them or
        /// calling GetToChange. Two entries with the same Port would make Add throw.
        /// </summary>
        public DpiAdjustPeripherals Clone()
        {
            var retVal = new DpiAdjustPeripherals
            {
                m_modificationMessage = this.m_modificationMessage,
                ModificationCount = this.ModificationCount,
                MaxModfications = this.MaxModfications,
                PrimaryChange = this.PrimaryChange.Clone(),
                WorkingNode = this.WorkingNode,
                m_extraChangesString = this.m_extraChangesString
            };
            foreach (var onePortInfo in this.newPortInfo.Values)
            {
                retVal.newPortInfo.Add(onePortInfo.Port, onePortInfo.Clone());
            }
            return retVal;
        }
    }
}
