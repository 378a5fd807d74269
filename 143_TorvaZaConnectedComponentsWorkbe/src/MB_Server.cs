/*
 * Keeps the Modbus server address mapping table for a Micro800 device and turns it into a download
 * packet. The constructor loads the table from an XML configuration file and registers the object
 * with the variable reference monitor. Editing methods change the shared mappingTable in place,
 * and some of them raise VariableReferenceChanged so variable viewers can follow renames and
 * removals. SetModified marks the Modbus compile status as modified and reports the registered
 * mapping object as edited. ToPacket first strips empty entries, then writes a count followed by
 * one record per mapping, resolving each variable's data type as it goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalveLia.Acf.Control.Iec61131.Aam;
using CcwUtilityLibrary;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using System.Reflection;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using ZalveLia.Acf;
using ZalveLia.Acf.Control;
using TorvaZa.ConnectedComponentsWorkbench.DeviceStoreBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using ZalveLia.ZalveLia5.Aam;
using ZalveLia.Acf.Vsx.Base;
using IxlStandard10.Vsx.Base;
using System.Threading;
using System.Xml.Linq;
using System.Reflection.Emit;
using System.Diagnostics;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// The fields marked NonSerialized are left out of the serialized form, and the mapping table
    /// is rebuilt from the XML file by InitializeMapping.
    /// </summary>
    [Serializable, TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeVersion("1.0")]
    public class MB_Server : CIPFile, SELDALOR.RunModeDownload.VariableMarker.IVariableConsumer, IMBAddrMapTable
    {
        #region Data Members
        /// <summary>
        /// Created once by InitializeMapping and cleared on later calls rather than replaced, so
        /// references obtained through MappingTable stay attached to the live list.
        /// </summary>
        [NonSerialized]
        private SortableBindingList<ModbusServerMapping> mappingTable;

        /// <summary>
        /// Shared by all instances and created lazily by the Logger property.
        /// </summary>
        [NonSerialized]
        private static SELDALOR.Logger.CCWLogger logger = null;

        /// <summary>
        /// Backing delegate for MappingTableChanged, updated without locks by the custom add and
        /// remove accessors.
        /// </summary>
        [NonSerialized]
        private EventHandler<EventArgs> mappingTableChanged = null;
        #endregion

        #region Properties

        #region IVariableConsumer Members
        /// <summary>
        /// Returns a deferred query, so each enumeration reflects the table as it is then; entries
        /// with empty names are included as they are.
        /// </summary>
        public IEnumerable<string> GetReferencedVariableName()
        {
            return MappingTable.Select(mbMapItem => mbMapItem.VariableName);
        }

        /// <summary>
        /// Backing delegate for VariableReferenceChanged.
        /// </summary>
        [NonSerialized]
        private SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler mVarRefChgdEventMB;

        /// <summary>
        /// Brief: Call this event to notify variable Monitor that this variable is removed from or renamed in Modbus Address Mapping
        /// </summary>
        public event SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler VariableReferenceChanged
        {
            // Lock-free subscribe: combine the handler with a snapshot of the field, then store it
            // only if the field still equals that snapshot; if another thread changed it
            // meanwhile, CompareExchange returns the newer value and the loop retries with it.
            add
            {
                SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler tempEvent = this.mVarRefChgdEventMB;
                SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler a;
                do
                {
                    a = tempEvent;
                    SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler value2 = (SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler)Delegate.Combine(a, value);
                    tempEvent = Interlocked.CompareExchange<SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler>(ref this.mVarRefChgdEventMB, value2, a);
                }
                while (tempEvent != a);
            }
            // Same compare-and-retry loop with Delegate.Remove; removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler tempEvent = this.mVarRefChgdEventMB;
                SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler a;
                do
                {
                    a = tempEvent;
                    SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler value2 = (SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler)Delegate.Remove(a, value);
                    tempEvent = Interlocked.CompareExchange<SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventHandler>(ref this.mVarRefChgdEventMB, value2, a);
                }
                while (tempEvent != a);
            }
        }

        /// <summary>
        /// Notify variable reference changed action to subscribed ViewModel 
        /// </summary>
        /// <param name="action">changed action type</param>
        private void OnVarRefChanged(SELDALOR.RunModeDownload.VariableMarker.VarRefChangedAction action, string varName)
        {
            // Nothing is raised when there are no subscribers.
            if (this.mVarRefChgdEventMB != null)
            {
                // A removal carries the single affected name and no list of original names.
                this.mVarRefChgdEventMB(this, new SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventArgs(action, new List<string> { varName }, null));
            }
        }

        /// <summary>
        /// Rename notification: the new name goes in the first list and the previous name in the
        /// second.
        /// </summary>
        private void OnVarRefChanged(string newVarName, string oriVarName)
        {
            if (this.mVarRefChgdEventMB != null)
            {
                this.mVarRefChgdEventMB(this, new SELDALOR.RunModeDownload.VariableMarker.VarRefChangedEventArgs(SELDALOR.RunModeDownload.VariableMarker.VarRefChangedAction.Rename, new List<string> { newVarName }, new List<string> { oriVarName }));
            }
        }
        #endregion

        #region Public Properties
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.CCWLogger Logger
        {
            get
            {
                // Created on first use; GetCurrentMethod here is this getter, so DeclaringType is
                // MB_Server.
                if (logger == null)
                {
                    logger = SELDALOR.Logger.CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        public ZalveLia.Acf.Control.IAcfResource Resource
        {
            get
            {
                // Looked up through the bridge manager on every access; the 'as' cast yields null
                // when the stored value is not an IAcfResource.
                ICCWBridgeManager cCWBridgeManager = CCWSingleton.Instance.GetCCWBridgeManager();
                return cCWBridgeManager.GetValue( ( CCWBridgeManagerConstants.Resource ) ) as IAcfResource;
            }
        }

        public string XmlFilePath
        {
            get
            {
                // This is a directory; GetMbCfgFilePathName appends the configuration file name to
                // it.
                return MappingUtility.GetXmlFileFullPath();
            }
        }

        public SortableBindingList<ModbusServerMapping> MappingTable
        {
            get { return this.mappingTable; }
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// The table is filled before registration, so the monitor sees the loaded entries if it
        /// reads them during Register.
        /// </summary>
        public MB_Server() : base(291, 0u)
        {
            this.InitializeMapping();
            SELDALOR.RunModeDownload.VariableMarker.VarRefMonitor.Instance.Register(this);
        }
        #endregion

        #region Event Definition

        public event EventHandler<EventArgs> MappingTableChanged
        {
            add
            {
                // Same compare-and-retry subscription loop as VariableReferenceChanged.
                EventHandler<EventArgs> h = this.mappingTableChanged;
                EventHandler<EventArgs> original;
                do
                {
                    original = h;
                    EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(original, value);
                    h = Interlocked.CompareExchange(ref this.mappingTableChanged, combined, original);
                } 
                while (h != original);
            }
            remove
            {
                EventHandler<EventArgs> h = this.mappingTableChanged;
                EventHandler<EventArgs> original;
                do
                {
                    original = h;
                    EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Remove(original, value);
                    h = Interlocked.CompareExchange(ref this.mappingTableChanged, combined, original);
                } 
                while (h != original);
            }
        }

        private void OnMappingTableChanged()
        {
            // SetModified runs only when a handler is attached, so loading with no subscribers
            // does not mark the configuration as modified.
            if (mappingTableChanged != null)
            {
                SetModified();
                mappingTableChanged(this, new EventArgs());
            }
        }
        #endregion

        #region SetModified
        /// <summary>
        /// Static, and it acts on the MB_Server registered in DeviceInfo under GUID_MODBUSMAP
        /// rather than on any particular caller; the compile-status commit is skipped when no
        /// bridge manager is available.
        /// </summary>
        public static void SetModified()
        {
            ICCWBridgeManager cCWBridgeManager = CCWSingleton.Instance.GetCCWBridgeManager();
            if (cCWBridgeManager != null)
            {
                cCWBridgeManager.Commit((CCWBridgeManagerConstants.ModbusCompileStatus), (CompileStatus.ModbusModified));
            }

            MB_Server me = DeviceInfo.Instance.FindObject<MB_Server>(SuperTDBConstants.GUID_MODBUSMAP);
            DeviceInfo.Instance.EditedConfiguationChanged(me);
        }
        #endregion

        #region Mapping
        /// <summary>
        /// When the configuration file is missing, the table stays empty and no change event is
        /// raised, but the server status is still updated.
        /// </summary>
        public void InitializeMapping()
        {
            if (this.mappingTable == null)
            {
                this.mappingTable = new SortableBindingList<ModbusServerMapping>();
            }
            else
            {
                this.mappingTable.Clear();
            }

            string path = GetMbCfgFilePathName();
            if (MappingUtility.XMLFileExist(path))
            {
                ModbusServerXMLAccessor accessor = new ModbusServerXMLAccessor(path);
                accessor.LoadMappingTable(this.mappingTable);
                this.OnMappingTableChanged();
            }

            UpdateMbServerStatus();
        }

        /// <summary>
        /// return Modbus Address Mapping configuration file path
        /// </summary>
        protected virtual string GetMbCfgFilePathName()
        {
            // Virtual, so a derived class can load from a different file.
            return Path.Combine(this.XmlFilePath, "MbSrvConf.xml");
        }

        /// <summary>
        /// Update Modbus server status based on the MbSrvConf.xml
        /// </summary>
        protected virtual void UpdateMbServerStatus()
        {
            // Called at the end of every InitializeMapping, whether or not the file existed.
            MappingUtility.UpdateMBServerStatus(this);
        }

        /// <summary>
        /// Remove empty mapping entries from DataModel
        /// </summary>
        public void RemoveEmptyMap()
        {
            // Because && binds tighter than ||, an entry is removed when its address is empty and
            // either its variable name is empty, or the name is "..." and the parent is empty or
            // the given GUID string. For example, address "" with name "..." and parent "" is
            // removed, but "..." under any other parent is kept. The comparisons use string.Empty,
            // so null values do not match. ToList materializes the matches before removal, so the
            // table is not changed while it is being enumerated.
            List<ModbusServerMapping> toBeRemovedItems = this.MappingTable.Where(g => (g.ModbusAddress == string.Empty) &&
                                                                                (g.VariableName == string.Empty || g.VariableName == "..." &&
                                                                                        (g.ParentName == string.Empty || g.ParentName == "{F3C5471C-AF56-4a82-B3F2-867780634428}"))).ToList();
            foreach (ModbusServerMapping item in toBeRemovedItems)
            {
                this.MappingTable.Remove(item);
            }
        }

        public void SortMapEntries()
        {
            // Copies the entries, empties the live list one item at a time, and then refills the
            // same list instance.
            List<ModbusServerMapping> tempMList = mappingTable.ToList();

            while (mappingTable.Count > 0)
            {
                mappingTable.RemoveAt(0);
            }

            // Orders by RegisterType, then by PDUAddress; for example, entries with (type 1, addr
            // 5), (type 0, addr 9) and (type 1, addr 2) become (0,9), (1,2), (1,5). List.Sort is
            // not stable, so entries with equal keys may change their relative order.
            tempMList.Sort((x, y) => (x.RegisterType > y.RegisterType) ? 1 : ((x.RegisterType < y.RegisterType) ? -1 : (x.PDUAddress > y.PDUAddress) ? 1 : ((x.PDUAddress < y.PDUAddress) ? -1 : 0)));

            // Sorting also drops entries whose variable name or Modbus address is null or empty;
            // they are not added back.
            tempMList = tempMList.Where(x => !string.IsNullOrEmpty(x.VariableName) && !string.IsNullOrEmpty(x.ModbusAddress)).ToList();
            foreach (ModbusServerMapping item in tempMList)
            {
                mappingTable.Add(item);
            }
        }

        #region Adding and Modifying Mapping Entries
        public void UpdateVA(ModbusServerMapping mappingItem, uint vaAddress)
        {
            if (mappingItem != null)
            {
                // A null item is ignored.
                mappingItem.UpdateVA(vaAddress);
            }
        }

        /// <summary>Adds a mapping of the variable at the default address of its type; null, with the reason, when the type cannot be mapped.</summary>
        public ModbusServerMapping AddNewMapping(IAcfVariable var, out string errorMessage)
        {
            errorMessage = null;
            // The temporary mapping with address "0" is used only to obtain the variable info that
            // picks the default address; the type is then checked against the register type
            // implied by that address.
            ModbusServerMapping mapping = new ModbusServerMapping(null, "0", var);
            string address = MappingUtility.GetDefaultAddressBasedOnDataType(mapping.MBVarInfo);
            if (!MappingUtility.IsValidDataType(var, MappingUtility.GetRegisterTypeFromMBAddr(address)))
            {
                // On failure the message holds the variable name, or an empty string when no
                // variable was given.
                errorMessage = var == null ? string.Empty : var.Name;
                return null;
            }
            // The mapping is added at its default address with a VA of 0.
            mapping.UpdateMapping(var, null, address, 0);
            this.MappingTable.Add(mapping);
            return mapping;
        }

        /// <summary>Adds the imported mappings whose address is not mapped yet; true when the table was read.</summary>
        public bool MergeImportMappingTable(SortableBindingList<ModbusServerMapping> importedTable)
        {
            // Entries are compared by ModbusAddress only, and an existing entry wins. Each
            // accepted entry is added to the table right away, so a second imported entry with the
            // same address is also skipped. Imported objects are added by reference.
            if (importedTable == null)
            {
                return false;
            }
            foreach (ModbusServerMapping mapping in importedTable)
            {
                if (!this.MappingTable.Any(m => m.ModbusAddress == mapping.ModbusAddress))
                {
                    this.MappingTable.Add(mapping);
                }
            }
            return true;
        }

        public bool ModifyMapping(int index, IAcfVariable var, string defDataType, string modbusAddress, uint vaAddress, bool bShowMessage)
        {
            // The row index is tried first; if it is out of range, the first entry with the given
            // address is used instead.
            ModbusServerMapping mappingItem = GetMapppingItem(index);
            if (mappingItem == null)
            {
                mappingItem = GetMapppingItem(modbusAddress);
            }
            if (mappingItem == null)
            {
                Logger.DebugFormat("Selected mapping item is invalid: rowIndex={0}, MBAddr={1}", index, modbusAddress);
                return false;
            }

            bool updateSucceed = false;
            // The variable is checked against the register type of the existing entry. An empty
            // address skips validation, while a non-empty one must be valid for a mapping built
            // with the new data type; the reason for rejection is discarded.
            if (MappingUtility.IsValidDataType(var, mappingItem.RegisterType))
            {
                ModbusServerMapping tempMapping = new ModbusServerMapping(defDataType, "0", var);
                InvalidMBAddr reason;
                if (string.IsNullOrEmpty(modbusAddress) || tempMapping.IsValidMBAddr(modbusAddress, out reason))
                {
                    //Get original Variable before updatingMapping
                    string oriVarName = mappingItem.VariableName;

                    // The rename event below fires after every successful update, even when the
                    // variable name did not change.
                    mappingItem.UpdateMapping(var, defDataType, modbusAddress, vaAddress);

                    //Notify Variable viewer of the variable that uses chanls update in this map item
                    OnVarRefChanged(MappingUtility.GetVariableName(var), oriVarName);
                    updateSucceed = true;
                }
            }
            return updateSucceed;
        }

        public void RemoveMapping(ModbusServerMapping item)
        {
            // Items that are not in the table are ignored, and no event is raised for them.
            if (!MappingTable.Contains(item))
            {
                return;
            }
            MappingTable.Remove(item);

            //Notify remove case to Variable Viewer
            OnVarRefChanged(SELDALOR.RunModeDownload.VariableMarker.VarRefChangedAction.Remove, item.VariableName);
        }

        public void RemoveMapping(int index)
        {
            // index + 1 > Count is the same as index >= Count. Unlike the overload that takes an
            // item, this one raises no variable reference event.
            if (index < 0 || index + 1 > MappingTable.Count)
            {
                return;
            }
            MappingTable.RemoveAt(index);
        }

        private ModbusServerMapping GetMapppingItem(int index)
        {
            ModbusServerMapping mapItem = null;
            // Returns null for a negative or out-of-range index.
            if ((index >= 0) && (index < mappingTable.Count))
            {
                mapItem = mappingTable[index];
            }
            return mapItem;
        }

        private ModbusServerMapping GetMapppingItem(string modbusAddress)
        {
            ModbusServerMapping mapItem = null;
            if (!string.IsNullOrEmpty(modbusAddress))
            {
                // When several entries share the address, the first in table order is returned.
                var mapItems = this.MappingTable.Where(g => g.ModbusAddress == modbusAddress);
                if (mapItems.Count() > 0)
                {
                    mapItem = mapItems.First();
                }
            }
            return mapItem;
        }
        #endregion
        #endregion

        #region Download/Upload Package Related Functions
        
        /// <summary>
        /// Get the Download/Upload packet specific information.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // For a download, an info object is returned only when the target file is up to date
            // or the table is empty; otherwise the result is null. An upload always gets one.
            IUploadDownloadInfo udInfo = null;
            if (uploadDownloadType == eUploadDownload.Download)
            {
                if (MappingUtility.IsTargetFileUpToDate() || mappingTable.Count == 0)
                {
                    udInfo = new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Download }, 13);
                }
            }
            else
            {
                udInfo = new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 13);
            }
            return udInfo;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
        }

        /// <summary>
        /// Serialize DM into a byte array to be sent over the network. 
        /// </summary>
        /// <returns>Serialized DM data bytes</returns>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {            
            // Delete the empty map entries before Modbus download
            RemoveEmptyMap();

            // If no entries to download, set 1st value, the number of entries to 0
            if (mappingTable.Count == 0)
            {
                return new byte[2] { 0x00, 0x00 };
            }

            // Write Modbus packet
            OptimusWriter writer = new OptimusWriter();
            ushort itemCount = 0;
            // The count is taken after RemoveEmptyMap and truncated to ushort, so 65536 entries
            // would become 0 and make the method return null.
            itemCount = (ushort)(from modbusRegMap in MappingTable
                                                   select modbusRegMap).Count();
            // Each record holds the PDU address, a register-type attribute byte, a converted
            // data-type byte, the VA, and the data size in bits; for example, a 4-byte type writes
            // 32.
            if (itemCount > 0)
            {
                writer.Add(itemCount);
                foreach (ModbusServerMapping modbusRegMap in MappingTable)
                {
                    // A missing or invalid variable aborts the whole packet with an
                    // ApplicationException after logging it; the records written so far are never
                    // returned.
                    IAcfVariable mappedVariable = AcfUtil.GetIAcfVariable(modbusRegMap.VariableName, modbusRegMap.ParentName);
                    if ((mappedVariable == null) || (mappedVariable.Status == AcfElementStatus.Invalid))
                    {
                        string errorMsg = string.Format("IAcfVariable does not exist for mapping item: {0}", modbusRegMap.VariableName);
                        Logger.Error(errorMsg);
                        throw new ApplicationException(errorMsg);
                    }

                    // Find data type
                    IAcfDataType varDataType = mappedVariable.DataType;
                    // Sub-element names are encoded with the element type of the array rather than
                    // the array's own type.
                    if (MappingUtility.IsSubElement(modbusRegMap.VariableName))
                    {
                        varDataType = MappingUtility.GetSubElementTypeForArray(mappedVariable);
                        if (varDataType == null)
                        {
                            string errorMsg = string.Format("Data Type does not match for mapping item: {0}", modbusRegMap.VariableName);
                            Logger.Error(errorMsg);
                            throw new ApplicationException(errorMsg);
                        }
                    }

                    // Package and convert 
                    writer.Add(modbusRegMap.PDUAddress);
                    writer.Add((byte)MappingUtility.GetModbusDataTypeAttribute(modbusRegMap.RegisterType));

                    byte packagedDataType = 0;
                    packagedDataType = (byte)MappingUtility.GetDataTypeConversion(varDataType);
                    writer.Add(packagedDataType);
                    
                    writer.Add(modbusRegMap.VA);
                    writer.Add((ushort)(MappingUtility.GetDataTypeSize(varDataType) * 8));
                }
                return writer.Data.ToArray();
            }
            // Reached only when the truncated count is 0, since an empty table already returned
            // two zero bytes.
            return null;
        }

        public override Guid GetCategory()
        {
            return SuperTDBConstants.CAT_AddressMapping;
        }
        /// <summary>
        /// This is the same key SetModified uses to find the registered mapping object in
        /// DeviceInfo.
        /// </summary>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_MODBUSMAP;
        }

        #endregion
    }
}
