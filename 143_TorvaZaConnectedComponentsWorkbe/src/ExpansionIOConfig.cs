/*
 * Keeps the expansion I/O configuration of a controller as an ordered list of expansion modules,
 * converts it to and from a binary packet, and rearranges the modules when they are added, moved,
 * inserted, deleted or compacted. Each module's 1-based slot is stored inside its ModuleID (0x20
 * with the slot in the low five bits). GetNEOModuleID and GetSlotID convert between the two forms,
 * and FindModule looks modules up by that ID. Every public edit rewrites the affected modules'
 * ModuleIDs, keeps NumberOfExpansionObjects in step with the list, and then raises
 * ConfigurationChanged. The event reports 0-based slot indices and, for slides, the list of
 * old-to-new slot moves.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using SELDALOR.IOFramework;
    using SELDALOR.Logger;
    using TorvaZa.ConnectedComponentsWorkbench.BridgedObjects;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// A CIP file holding all expansion modules of the controller. The list is kept in ascending
    /// slot order by the editing methods, and the packet methods write and read it in that order.
    /// </summary>
    [Serializable]
    [TypeVersionAttribute("1.0")]
    public class ExpansionIOConfig : CIPFile
    {
        /// <summary>
        /// Backing delegate for ConfigurationChanged. It is marked non-serialized, so subscribers
        /// are not saved with the object and must subscribe again after deserialization.
        /// </summary>
        [NonSerialized]
        private ConfigChangedHandler eventHandler_;

        private static CCWLogger logger;

        /// <summary>
        /// Gets the static logger for this class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            // Created on first use. GetCurrentMethod here is the property getter, so its
            // DeclaringType is ExpansionIOConfig.
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// Builds a ModuleID by setting bit 0x20 on the slot and keeping the low byte. For example,
        /// slot 3 gives 0x23.
        /// </summary>
        public static ushort GetNEOModuleID(uint slot)
        {
            const ushort ExpansionModuleStart = 0x20;
            uint sl = ExpansionModuleStart | slot;

            return (ushort)(sl & 0xFF);
        }

        /// <summary>
        /// Inverse of GetNEOModuleID: keeps only the low five bits, so 0x23 gives slot 3.
        /// </summary>
        public static uint GetSlotID(ushort moduleID)
        {
            uint sl = (uint)moduleID & 0x1F;
            return sl;
        }

        /// <summary>
        /// The values count up from 0 in declaration order, so _16Mbps, which the default
        /// constructor uses, is stored as 8.
        /// </summary>
        public enum eExpansionIOBaudRate : int
        {
            MaximumPossible,
            _125Kbps,
            _250Kbps,
            _500Kbps,
            _1Mbps,
            _2Mbps,
            _4Mbps,
            _8Mbps,
            _16Mbps
        };

        /// <summary>
        /// Modules in slot order. NumberOfExpansionObjects is reset from this list's Count after
        /// each add and insert.
        /// </summary>
        private List<IOObject> expansionIOConfigs_ = new List<IOObject>();

        /// <summary>
        /// Lock-free subscribe and unsubscribe. If another thread changes the field between the
        /// read and CompareExchange, the exchange returns a different delegate and the loop retries
        /// with it.
        /// </summary>
        public event ConfigChangedHandler ConfigurationChanged
        {
            add
            {
                ConfigChangedHandler handler = this.eventHandler_;
                ConfigChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    ConfigChangedHandler value2 = (ConfigChangedHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<ConfigChangedHandler>(ref this.eventHandler_, value2, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                ConfigChangedHandler handler = this.eventHandler_;
                ConfigChangedHandler handler2;
                do
                {
                    handler2 = handler;
                    ConfigChangedHandler value2 = (ConfigChangedHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<ConfigChangedHandler>(ref this.eventHandler_, value2, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// An empty configuration with no modules and the highest baud rate.
        /// </summary>
        public ExpansionIOConfig()
            : base((ushort)SuperTDBConstants.TagIDs.ExpansionIOConfig, (uint)CIPFileConstants.FileNumbers.Configuration_POINT_IOConfiguration)
        {
            this.NumberOfExpansionObjects = 0;
            this.ExpansionIOBaudRate = (ushort)ExpansionIOConfig.eExpansionIOBaudRate._16Mbps;
        }

        /// <summary>
        /// A null list is treated as empty. This constructor does not set the baud rate, so
        /// ExpansionIOBaudRate stays 0 (MaximumPossible).
        /// </summary>
        public ExpansionIOConfig(List<IOObject> objs)
            : base((ushort)SuperTDBConstants.TagIDs.ExpansionIOConfig, (uint)CIPFileConstants.FileNumbers.Configuration_POINT_IOConfiguration)
        {
            if (objs == null)
            {
                objs = new List<IOObject>();
            }

            this.expansionIOConfigs_.AddRange(objs);
            this.NumberOfExpansionObjects = (ushort)objs.Count;
        }

        /// <summary>
        /// Count of modules written to and read from the packet. Edits recompute it, except
        /// DeleteExpansionIOModule, which decrements it.
        /// </summary>
        public ushort NumberOfExpansionObjects { get; set; }

        public ushort ExpansionIOBaudRate { get; set; }

        /// <summary>The scan interval that the modules of a custom interval share (expansion I/O page).</summary>
        public ScanPriority CustomScanPriority { get; set; } = ScanPriority.Priority1;

        /// <summary>All modules start their scans on the same cycle (scan init 0) instead of staggered.</summary>
        public bool IsSyncInitial { get; set; }

        /// <summary>
        /// Checks the optional setting of each module: only a module that can be missing without changing the
        /// addresses of the others may be optional, so an optional module must not be followed by a required one.
        /// </summary>
        public void ValidateExpansionModulesOptionalStatus()
        {
            // Walks from the highest slot down. requiredAfter turns true once a required module
            // has been seen above the current slot. Example: slot 1 optional and slot 2 required;
            // slot 2 is seen first, then slot 1 is marked invalid. Modules without an
            // ExpansionIOConfigElement are skipped and do not affect the flag.
            bool requiredAfter = false;
            foreach (IOObject module in this.ExpansionIOConfigs.OrderByDescending(o => o.GetSlotID()))
            {
                ExpansionIOConfigElement element = module.GetConfigElement() as ExpansionIOConfigElement;
                if (element == null)
                {
                    continue;
                }
                element.IsOptionalStatusValid = !element.IsOptionalModule || !requiredAfter;
                requiredAfter |= !element.IsOptionalModule;
            }
        }

        /// <summary>
        /// Returns the backing list itself, not a copy. Changes made through it do not update
        /// NumberOfExpansionObjects and raise no event.
        /// </summary>
        public IList<IOObject> ExpansionIOConfigs
        {
            get
            {
                return this.expansionIOConfigs_;
            }
        }

        /// <summary>
        /// Reads the Micro850 flag of the SuperTDB singleton on every access.
        /// </summary>
        private bool isSupportBuildTask
        {
            get
            {
                return TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsMicro850;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The base comparison must pass first. Then the count, the baud rate and each module are
        /// compared in list order, so the same modules in a different order are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            bool isEquals = false;
            if (base.Equals(obj))
            {
                ExpansionIOConfig configuration = obj as ExpansionIOConfig;
                if (configuration != null)
                {
                    isEquals =
                        this.NumberOfExpansionObjects == configuration.NumberOfExpansionObjects
                        && this.ExpansionIOBaudRate == configuration.ExpansionIOBaudRate
                        && this.expansionIOConfigs_.SequenceEqual(configuration.expansionIOConfigs_);
                }
            }

            return isEquals;
        }

        /// <summary>
        /// Packet layout: a count, the baud rate, one structure element per module, two 16-bit
        /// trailer words when there are modules, then each module's config element and, when
        /// present, its data element.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, Byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(ms);

            // The stored count is one more than the module count when modules exist. For example,
            // 4 is read as 3 modules. A stored 0 or 1 is kept as is.
            this.NumberOfExpansionObjects = reader.ReadUInt16();
            if (this.NumberOfExpansionObjects > 1)
            {
                this.NumberOfExpansionObjects -= 1;
            }

            this.ExpansionIOBaudRate = reader.ReadUInt16();

            this.expansionIOConfigs_.Clear();

            int i;
            // Any structure element whose type is not Expansion stops the read with an exception,
            // so a partially read packet leaves the list with only the modules before it.
            for (i = 0; i < this.NumberOfExpansionObjects; i++)
            {
                IOObjectStructureElement e = new IOObjectStructureElement(new FixupTable());
                e.FromPacket(reader);

                IOObject io = null;

                // Each element is parsed against a throwaway FixupTable. SetObjectStructureElement
                // copies only its index and type into the module's own element.
                switch (e.IOObjectType)
                {
                    case (ushort)IOObjectStructureElement.eIOType.Expansion:

                        io = new IOObjectExpansion();

                        break;
                }

                if (io != null)
                {
                    io.SetObjectStructureElement(e);
                    this.expansionIOConfigs_.Add(io);
                }
                else
                {
                    Logger.Error("throws NullReferenceException for IOObject is null when read config data and ");
                    throw new NullReferenceException("Bad data in offline file");
                }
            }

            // Skips the two trailer words that ToPacket writes as 5 and 0.
            if (this.NumberOfExpansionObjects > 0)
            {
                reader.ReadUInt16();
                reader.ReadUInt16();
            }

            // configuration elements
            foreach (IOObject o in this.expansionIOConfigs_)
            {
                // Config elements are read first because the data element is present only when the
                // config element's AddressOffset is above 0.
                PacketElement pe = o.GetConfigElement();
                pe.FromPacket(reader);

                if (pe.AddressOffset > 0)
                {
                    PacketElement pedata = o.GetDataElement();
                    pedata.FromPacket(reader);
                }
            }
        }

        /// <summary>
        /// Mirrors FromPacket: the count plus one when modules exist, the baud rate, all structure
        /// elements, the 5 and 0 trailer, then each module's config and data elements.
        /// </summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();

            int count = expansionIOConfigs_.Count;

            // The header uses NumberOfExpansionObjects, while the choice of +1 and the loops below
            // use the list's real count.
            if (count > 0)
            {
                writer.Add((ushort)(this.NumberOfExpansionObjects + 1));
            }
            else
            {
                writer.Add(this.NumberOfExpansionObjects);
            }

            writer.Add(this.ExpansionIOBaudRate);

            // Each module's FixupTable is cleared before its structure element is written, so
            // fixups from an earlier call do not pile up.
            foreach (IOObject o in this.expansionIOConfigs_)
            {
                o.FixupTable.Clear();
                o.GetObjectStructureElement().ToPacket(writer);
            }

            if (count > 0)
            {
                writer.Add((ushort)5);
                writer.Add((ushort)(0));
            }

            // Unlike FromPacket, the data element is always written here. Fixup then runs on the
            // writer after each module's elements.
            foreach (IOObject o in this.expansionIOConfigs_)
            {
                o.GetConfigElement().ToPacket(writer);
                o.GetDataElement().ToPacket(writer);
                o.Fixup(writer);
            }

            // FileSize records the length of the packet just built.
            this.FileSize = (uint)writer.Count;
            return writer.Data.ToArray();
        }

        /// <summary>
        /// Download and upload differ only in the operation type and metadata GUID; both use the
        /// point I/O configuration service code.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(uploadDownloadType, new List<Guid>() { TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.SuperTDBConstants.GUID_Download }, (byte)CIPFileConstants.ServiceCodes.Point_IO_Configuration);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.SuperTDBConstants.GUID_Upload }, (byte)CIPFileConstants.ServiceCodes.Point_IO_Configuration);
            }
        }

        public override Guid GetGuid()
        {
            return TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.SuperTDBConstants.GUID_ExpansionIOConfig;
        }

        public delegate void ConfigChangedHandler(object obj, NEOConfigChangedEventArgs eventArg);

        /// <summary>
        /// Places a module at the slot its ModuleID already holds. Any module already in that slot
        /// is deleted first, which raises a Remove event before the caller's event.
        /// </summary>
        private void AddExpansionModule(IOObjectExpansion expansionModule)
        {
            int slot = expansionModule.GetSlotID();
            if (FindModule((uint)slot) != null)
            {
                DeleteExpansionIOModule((uint)slot);
            }

            bool added = false;
            // Inserts before the first module with a higher slot, keeping the list ascending.
            // Example: slots 1 and 3 plus a new slot 2 give 1, 2, 3. The break stops the loop
            // right after the insert, so the list is not iterated after it changes.
            foreach (IOObject obj in this.expansionIOConfigs_)
            {
                if (slot < obj.GetSlotID())
                {
                    this.expansionIOConfigs_.Insert(this.expansionIOConfigs_.IndexOf(obj), expansionModule);
                    added = true;
                    break;
                }
            }

            if (!added)
            {
                this.expansionIOConfigs_.Add(expansionModule);
            }

            // Recounted from the list because a replaced module was removed above.
            this.NumberOfExpansionObjects = (ushort)expansionIOConfigs_.Count;
        }

        /// <summary>
        /// Insert expansion module
        /// </summary>
        /// <param name="expansionModule">expansion module which will be added</param>
        /// <param name="slidingActions">the slot modules which will be sliding</param>
        /// <param name="oldSlotID">the old slot ID of expansion module which we will do sliding. If it is a new module, we pass in NULL value. </param>
        private void InsertExpansionIO(IOObjectExpansion expansionModule, ref IList<NEOConfigChangedEventArgs.SlidingAction> slidingActions, int? oldSlotID)
        {
            // Its slot was set from the config data or by the caller before this call.
            int newSlotID = expansionModule.GetSlotID();

            if (oldSlotID == null || newSlotID < oldSlotID)
            {
                // this is operation to add a new module or move an existing module up
                int lastModuleIndex = -1;
                // Walks from the end so higher modules move first. Example: slots 1, 2, 3 with a
                // new module at 2. Slot 3 becomes 4, recorded as (2,3); slot 2 becomes 3, recorded
                // as (1,2); slot 1 is untouched. The new module is inserted at index 1.
                for (int i = this.expansionIOConfigs_.Count - 1; i >= 0; i--)
                {
                    if (this.expansionIOConfigs_[i].GetSlotID() >= newSlotID)
                    {
                        // During a move up, only the modules between the new slot and the vacated
                        // old slot shift.
                        if (oldSlotID != null && this.expansionIOConfigs_[i].GetSlotID() > oldSlotID)
                        {
                            continue;
                        }

                        ExpansionIOConfigElement lastModule = this.expansionIOConfigs_[i].GetConfigElement() as ExpansionIOConfigElement;
                        int oldSlot = this.expansionIOConfigs_[i].GetSlotID();
                        int newSlot = this.expansionIOConfigs_[i].GetSlotID() + 1;

                        // Sliding actions use 0-based indices, hence the minus one.
                        slidingActions.Add(new NEOConfigChangedEventArgs.SlidingAction(oldSlot - 1, newSlot - 1));

                        lastModule.ModuleID = GetNEOModuleID((uint)newSlot);

                        // ModuleID was just raised, so this compares the original slot with
                        // newSlotID. It holds for every shifted module, and the loop leaves the
                        // lowest such index.
                        if (this.expansionIOConfigs_[i].GetSlotID() - 1 >= newSlotID)
                        {
                            lastModuleIndex = i;
                        }
                    }
                }

                // If no module shifted, the new module has the highest slot and is appended.
                if (lastModuleIndex != -1)
                {
                    this.expansionIOConfigs_.Insert(lastModuleIndex, expansionModule);
                }
                else
                {
                    this.expansionIOConfigs_.Add(expansionModule);
                }
            }
            else
            {
                // operation to move an existing module down
                int lastModuleIndex = -1;

                // Moving down: modules between the old and new slot each move one slot lower. The
                // first module beyond the new slot gives the insertion index. Example: slots 1, 2,
                // 3, 4 with 1 moved to 3. Slots 2 and 3 become 1 and 2, slot 4 stops the loop, and
                // the module is inserted before it.
                for (int i = 0; i < this.expansionIOConfigs_.Count; i++)
                {
                    if (this.expansionIOConfigs_[i].GetSlotID() > oldSlotID)
                    {
                        if (this.expansionIOConfigs_[i].GetSlotID() <= newSlotID)
                        {
                            ExpansionIOConfigElement currModule = this.expansionIOConfigs_[i].GetConfigElement() as ExpansionIOConfigElement;
                            int oldSlot = this.expansionIOConfigs_[i].GetSlotID();
                            int newSlot = this.expansionIOConfigs_[i].GetSlotID() - 1;

                            slidingActions.Add(new NEOConfigChangedEventArgs.SlidingAction(oldSlot - 1, newSlot - 1));

                            currModule.ModuleID = GetNEOModuleID((uint)newSlot);
                        }
                        else
                        {
                            lastModuleIndex = i;
                            break;
                        }
                    }
                }

                if (lastModuleIndex != -1)
                {
                    this.expansionIOConfigs_.Insert(lastModuleIndex, expansionModule);
                }
                else
                {
                    this.expansionIOConfigs_.Add(expansionModule);
                }
            }

            // Remove modules that is more than the maximum number of expansion modules
            this.expansionIOConfigs_.RemoveAll(o => o.GetSlotID() > SuperTDB.Instance.NumNEO);

            // Recounted after the trim, since modules pushed past NumNEO were dropped.
            this.NumberOfExpansionObjects = (ushort)this.expansionIOConfigs_.Count;
        }

        /// <summary>
        /// The module of the configuration data: an expansion power supply for the generic product type (the one
        /// module with no I/O of its own, see the expansion presenter's power supply rules), else an I/O module.
        /// </summary>
        private static IOObjectExpansion CreateExpansionModule(IDictionary<String, Object> configData)
        {
            object productType;
            // Convert.ToUInt16 throws if the product type value is not a number that fits in 16
            // bits.
            if (configData != null && configData.TryGetValue(IOObjectExpansion.ConfigKeyProductType, out productType) &&
                productType != null && Convert.ToUInt16(productType) == (ushort)ProductType.Generic)
            {
                return new PowerSupplyObjectExpansion(configData);
            }
            return new IOObjectExpansion(configData);
        }

        /// <summary>
        /// Add a new expansion module
        /// </summary>
        /// <param name="configData">configuration data for IO module</param>
        public void AddExpansionModule(IDictionary<String, Object> configData)
        {
            IOObjectExpansion expansionModule = CreateExpansionModule(configData);

            this.AddExpansionModule(expansionModule);

            // The event's new slot is 0-based. A module already in that slot is replaced, and its
            // Remove event is raised first.
            this.OnConfigurationChanged(null, expansionModule.GetSlotID() - 1, NEOConfigChangedEventArgs.eOperationType.Add, null);
        }

        /// <summary>
        /// Move an existing expansion module
        /// </summary>
        /// <param name="oldIndex">Old slot index</param>
        /// <param name="newIndex">New slot index</param>
        public void MoveExpansionModule(uint oldIndex, uint newIndex)
        {
            // Indices are 0-based and slots 1-based. If no module sits in the old slot, the lookup
            // yields null and the ModuleID assignment below throws NullReferenceException.
            IOObjectExpansion expansionModule = FindModule(oldIndex + 1) as IOObjectExpansion;

            this.expansionIOConfigs_.Remove(expansionModule);
            expansionModule.ConfigElement.ModuleID = GetNEOModuleID(newIndex + 1);
            
            // Any module already in the target slot is deleted, not shifted.
            this.AddExpansionModule(expansionModule);

            this.OnConfigurationChanged((int)oldIndex, (int)newIndex, NEOConfigChangedEventArgs.eOperationType.UpdateSlot, null);
        }

        public void InsertExpansionIO(IDictionary<String, Object> configData)
        {
            // Unlike AddExpansionModule, modules at or after the new slot move one higher instead
            // of being replaced, and any that pass NumNEO are dropped.
            IOObjectExpansion expansionModule = CreateExpansionModule(configData);

            IList<NEOConfigChangedEventArgs.SlidingAction> slidingActions = new List<NEOConfigChangedEventArgs.SlidingAction>();
            this.InsertExpansionIO(expansionModule, ref slidingActions, null);

            this.OnConfigurationChanged(null, expansionModule.GetSlotID() - 1, NEOConfigChangedEventArgs.eOperationType.Insert, slidingActions);
        }

        /// <summary>
        /// Move an existing expansion module
        /// </summary>
        /// <param name="oldIndex">Old slot index</param>
        /// <param name="newIndex">New slot index</param>
        public void InsertExpansionIO(uint oldIndex, uint newIndex)
        {
            // Same precondition as MoveExpansionModule: a module must be in slot oldIndex + 1.
            IOObjectExpansion expansionModule = FindModule(oldIndex + 1) as IOObjectExpansion;

            this.expansionIOConfigs_.Remove(expansionModule);
            expansionModule.ConfigElement.ModuleID = GetNEOModuleID(newIndex + 1);

            IList<NEOConfigChangedEventArgs.SlidingAction> slidingActions = new List<NEOConfigChangedEventArgs.SlidingAction>();
            // The 1-based old slot selects the move branch of the private InsertExpansionIO.
            // Modules between the two slots slide to close the gap and make room.
            this.InsertExpansionIO(expansionModule, ref slidingActions, (int)oldIndex + 1);

            this.OnConfigurationChanged((int)oldIndex, (int)newIndex, NEOConfigChangedEventArgs.eOperationType.InsertMove, slidingActions);
        }

        /// <summary>
        /// Takes a 1-based slot. It does nothing when the slot is empty, and then raises no event.
        /// </summary>
        public void DeleteExpansionIOModule(uint slot)
        {
            IOObject targetModule = FindModule(slot);
            if (targetModule != null)
            {
                this.expansionIOConfigs_.Remove(targetModule);

                // Decremented rather than recounted, so it stays right only if it matched the list
                // before the removal.
                this.NumberOfExpansionObjects = (ushort)(this.NumberOfExpansionObjects - 1);
                this.OnConfigurationChanged(targetModule.GetSlotID() - 1, null, NEOConfigChangedEventArgs.eOperationType.Remove, null);
            }
        }

        /// <summary>
        /// Find subwindow expansion module by slot ID
        /// Return null if there is no module in this slot ID.
        /// </summary>
        /// <param name="slot">Slot of module</param>
        /// <returns>The module in the slot.</returns>
        public IOObject FindModule(uint slot)
        {
            // Only IOObjectExpansion entries with a config element are matched. The whole ModuleID
            // is compared, and the first match wins.
            foreach (IOObject obj in this.expansionIOConfigs_)
            {
                IOObjectExpansion neoModule = obj as IOObjectExpansion;
                if (neoModule != null && neoModule.ConfigElement != null)
                {
                    ushort moduleID = neoModule.ConfigElement.ModuleID;
                    if (moduleID == GetNEOModuleID(slot))
                    {
                        return neoModule;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Closes gaps by giving the module at list index i slot i + 1. This relies on the list
        /// being in ascending slot order. Example: slots 1, 3 and 5 become 1, 2 and 3, with actions
        /// (2,1) and (4,2). Modules only move down, and the event is raised even when nothing
        /// moved.
        /// </summary>
        public void SlidingExpansionIO()
        {
            IList<NEOConfigChangedEventArgs.SlidingAction> slidingActions = new List<NEOConfigChangedEventArgs.SlidingAction>();
            for (int i = 0; i < this.expansionIOConfigs_.Count; i++)
            {
                IOObject obj = this.expansionIOConfigs_[i];
                if (obj.GetSlotID() > i + 1)
                {
                    ExpansionIOConfigElement module = obj.GetConfigElement() as ExpansionIOConfigElement;
                    int oldSlot = obj.GetSlotID();
                    int newSlot = i + 1;

                    slidingActions.Add(new NEOConfigChangedEventArgs.SlidingAction(oldSlot - 1, newSlot - 1));
                    module.ModuleID = GetNEOModuleID((uint)newSlot);
                }
            }

            this.OnConfigurationChanged(null, null, NEOConfigChangedEventArgs.eOperationType.Sliding, slidingActions);
        }

        /// <summary>
        /// Counts modules whose vendor, product type, product code and series revision all match.
        /// </summary>
        public ushort GetModuleCount(ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            ushort count = 0;
            foreach (IOObject obj in this.ExpansionIOConfigs)
            {
                IOObjectExpansion module = obj as IOObjectExpansion;
                if (this.IsSameExp(vendorID, prodType, prodCode, revision, module))
                {
                    count++;
                }
            }

            return count;
        }

        private bool IsSameExp(ushort vendorID, ushort prodType, ushort prodCode, ushort revision, IOObjectExpansion expansion)
        {
            return expansion.ConfigElement.VendorID == vendorID
                        && expansion.ConfigElement.ProductType == prodType
                        && expansion.ConfigElement.ProductCode == prodCode
                        && expansion.ConfigElement.SeriesRev == revision;
        }

        /// <summary>
        /// Does nothing without subscribers. Every change is raised with the Download hint.
        /// </summary>
        private void OnConfigurationChanged(int? oldSlot, int? newSlot, NEOConfigChangedEventArgs.eOperationType operationType, IList<NEOConfigChangedEventArgs.SlidingAction> sildingActions)
        {
            if (this.eventHandler_ != null)
            {
                NEOConfigChangedEventArgs eventArg = new NEOConfigChangedEventArgs(DataModelEventArgs.eHint.Download, oldSlot, newSlot, operationType, sildingActions);
                this.eventHandler_(this, eventArg);
            }
        }

        /// <summary>
        /// Builds the dictionary that CreateExpansionModule and the element constructors consume,
        /// with the ModuleID derived from the 1-based slot.
        /// </summary>
        public IDictionary<String, Object> FormatExpasnionIOConfigData(ModuleSelectedEventArgs e, uint slot)
        {
            IDictionary<String, Object> configData = new Dictionary<String, Object>();
            configData.Add(IOObjectExpansion.ConfigKeyModuleID,                 GetNEOModuleID(slot));
            configData.Add(IOObjectExpansion.ConfigKeyNumberOfOutputChannels,   e.OutputDataCount);
            configData.Add(IOObjectExpansion.ConfigKeyNumberOfInputChannels,    e.InputDataCount);
            configData.Add(IOObjectExpansion.ConfigKeyVendorID,                 e.VendorID);
            configData.Add(IOObjectExpansion.ConfigKeyProductType,              e.ProdType);
            configData.Add(IOObjectExpansion.ConfigKeyProductCode,              e.ProdCode);
            configData.Add(IOObjectExpansion.ConfigKeySeriesRev,                e.Revision);

            // The module data comes from the accessor's single named item. When it is absent, the
            // size and data keys are left out.
            byte[] data = (byte[])e.DataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            if (data != null)
            {
                // The size is counted in 16-bit words, so 6 bytes give 3.
                configData.Add(IOObjectExpansion.ConfigKeySizeOfIOData,     data.Length / 2);
                configData.Add(IOObjectExpansion.ConfigKeyData,             data);
            }

            return configData;
        }

        /// <summary>
        /// Same as the overload above, taking identity, counts and data from an IIOModule instead.
        /// </summary>
        public IDictionary<String, Object> FormatExpasnionIOConfigData(IIOModule e, uint slot)
        {
            IDictionary<String, Object> configData = new Dictionary<String, Object>();
            configData.Add(IOObjectExpansion.ConfigKeyModuleID,                 GetNEOModuleID(slot));
            configData.Add(IOObjectExpansion.ConfigKeyNumberOfOutputChannels,   e.OutputDataCount);
            configData.Add(IOObjectExpansion.ConfigKeyNumberOfInputChannels,    e.InputDataCount);
            configData.Add(IOObjectExpansion.ConfigKeyVendorID,                 e.VendorID);
            configData.Add(IOObjectExpansion.ConfigKeyProductType,              e.ProductType);
            configData.Add(IOObjectExpansion.ConfigKeyProductCode,              e.ProductCode);
            configData.Add(IOObjectExpansion.ConfigKeySeriesRev,                e.ModuleRevision);

            byte[] data = (byte[])e.DataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            if (data != null)
            {
                configData.Add(IOObjectExpansion.ConfigKeySizeOfIOData,     data.Length / 2);
                configData.Add(IOObjectExpansion.ConfigKeyData,             data);
            }

            return configData;
        }

        /// <summary>
        /// Reads back an existing module's values in the same dictionary form, with the size taken
        /// from the element instead of the data length.
        /// </summary>
        public IDictionary<String, Object> GetConfigDataFromDataModel(uint slot)
        {
            IDictionary<String, Object> configData = new Dictionary<String, Object>();
            // A module must be in this slot; otherwise the property reads below throw
            // NullReferenceException.
            IOObjectExpansion module = this.FindModule(slot) as IOObjectExpansion;
            configData.Add(IOObjectExpansion.ConfigKeyModuleID,                 GetNEOModuleID(slot));
            configData.Add(IOObjectExpansion.ConfigKeyNumberOfOutputChannels,   module.ConfigElement.NumberOfOutputChannels);
            configData.Add(IOObjectExpansion.ConfigKeyNumberOfInputChannels,    module.ConfigElement.NumberOfInputChannels);
            configData.Add(IOObjectExpansion.ConfigKeySizeOfIOData,             module.ConfigElement.SizeOfIOData);
            configData.Add(IOObjectExpansion.ConfigKeyVendorID,                 module.ConfigElement.VendorID);
            configData.Add(IOObjectExpansion.ConfigKeyProductType,              module.ConfigElement.ProductType);
            configData.Add(IOObjectExpansion.ConfigKeyProductCode,              module.ConfigElement.ProductCode);
            configData.Add(IOObjectExpansion.ConfigKeySeriesRev,                module.ConfigElement.SeriesRev);
            configData.Add(IOObjectExpansion.ConfigKeyData,                     module.DataElement.Data);

            return configData;
        }
    }
}
