/*
 * Keeps the per-slot module records of a controller's universal ports and serializes them as a
 * count followed by one record per slot. Adding or removing a module runs a fixed sequence: the
 * CIP object manager, an optional HSC reformat, the device's IOConfig, the slot record with its
 * valid-port count, and finally the ConfigurationChanged event. SyncWithUPAutoConfig compares each
 * slot with the auto-detected UPAutoConfig and adds, replaces or removes modules to match it.
 * Module objects come from the shared DeviceInfo and metadata lookups, so several operations
 * depend on those objects being present. FromPacket holds back events while it rebuilds the slot
 * array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// One Micro800 device detail configuration object for RunModeDownload Operation
    ///Please keep format from version to version, NO change allowed if your object need upload to device
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public class UniversalPortConfig : CIPFile
    {
        /// <summary>
        /// Module name strings; the static constructor maps each module ID to one of these, and
        /// GetModuleNameString returns them.
        /// </summary>
        public const string UPM2080BACKUPMEM = "2080-BACKUPMEM";
        public const string UPM2080MEMBAKRTC = "2080-MEMBAK-RTC";
        public const string UPM2080RTC = "2080-RTC";
        public const string UPM2080SERIALISOL = "2080-SERIALISOL";
        public const string UPM2080LCD = "2080-LCD";
        public const string UPM2080TRIMPOT6 = "2080-TRIMPOT6";
        public const string UPM2080IF2 = "2080-IF2";
        public const string UPM2080IF4 = "2080-IF4";
        public const string UPM2080OF2 = "2080-OF2";
        public const string UPM2080TC2 = "2080-TC2";
        public const string UPM2080RTD2 = "2080-RTD2";

        /// <summary>
        /// Set only while FromPacket runs, so OnConfigurationChanged raises nothing during a packet
        /// load; it is not serialized, so it reads false after deserialization.
        /// </summary>
        [NonSerialized]
        private bool m_holdOnEvent = false;
        /// <summary>
        /// Created lazily by UPRevSelector; it is not serialized, so it is rebuilt on first access
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        private IUPRevSelector _upRevSelector;

        /// <summary>
        /// Slot count; the constructors, NumberOfUniversalPort, Modules and FromPacket each keep it
        /// equal to m_Modules.Length.
        /// </summary>
        private ushort m_NumberOfUP;
        /// <summary>
        /// Count of occupied slots, raised by AddUPModuleForUniversalPortConfig and lowered by
        /// RemoveUPModuleForUniversalPortConfig; ToPacket does not write it.
        /// </summary>
        private ushort m_NumberOfValidUP;
        /// <summary>
        /// One record per slot; an empty slot carries the invalid module ID.
        /// </summary>
        private UPModuleConfig[] m_Modules;

        public delegate void ConfigChangedHandler(object obj, UPMConfigChangegEventArgs eventArg);

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public UniversalPortConfig()
            : base(310, 0u)
        {
            // The default instance has no ports, so ToPacket writes only the count.
            m_NumberOfUP = 0;
            m_Modules = new UPModuleConfig[0];
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="numberOfUP">number of universal port</param>
        public UniversalPortConfig(ushort numberOfUP)
            : base(310, 0u)
        {
            // More than five ports is rejected with ArgumentException before any state is set.
            if (numberOfUP > 5)
            { throw new ArgumentException(); }

            // A new instance always starts with zero ports and an empty slot array, so this test only
            // skips the reallocation when zero is asked for; every created slot starts empty with the invalid module ID.
            m_Modules = new UPModuleConfig[0];
            if (m_NumberOfUP != numberOfUP)
            {
                if (numberOfUP == 0)
                { 
                    m_Modules = new UPModuleConfig[0];                
                }
                else
                {
                    m_Modules = new UPModuleConfig[numberOfUP];
                    for (int i = 0; i < numberOfUP; i++)
                    {
                        m_Modules[i] = new UPModuleConfig();
                        m_Modules[i].ModuleID = PPICDConstants.INVALID_MODULE_ID;
                    }
                }
                m_NumberOfUP = numberOfUP;
            }
        }
        #endregion  //Constructor
        #region NameTableDataProvider
        /// <summary>module info table declaration and initialization  </summary>
        private static Dictionary<ushort, string> m_ModuleDict = null;

        /// <summary>
        /// Initialize the Name Table
        /// </summary>
        static UniversalPortConfig()
        {
            // Dictionary.Add throws on a repeated key, so every module ID listed here must be
            // distinct or type initialization fails.
            m_ModuleDict = new Dictionary<ushort, string>();
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_BACKUPMEM, UPM2080BACKUPMEM);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_MEMBAK_RTC, UPM2080MEMBAKRTC);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_RTC, UPM2080RTC);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_SERIALISOL, UPM2080SERIALISOL);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_LCD, UPM2080LCD);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_Trimpot6, UPM2080TRIMPOT6);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_IF2, UPM2080IF2);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_IF4, UPM2080IF4);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_OF2, UPM2080OF2);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_TC2, UPM2080TC2);
            m_ModuleDict.Add((ushort)PPICDConstants.ModuleID.UPMID_2080_RTD2, UPM2080RTD2);
        }
        #endregion  //NameTableDataProvider

        /// <summary>
        /// Created on first access under a lock on this instance, so concurrent first readers get
        /// the same selector; derived classes may override the property.
        /// </summary>
        public virtual IUPRevSelector UPRevSelector
        {
            get
            {
                lock (this)
                {
                    if (_upRevSelector == null)
                    {
                        _upRevSelector = new UPSuitableRevSelector();
                    }
                } 
                return _upRevSelector;

            }
        }

        public ushort NumberOfUniversalPort
        {
            get { return m_NumberOfUP; }
            set
            {
                // Assigning the current value does nothing, so FileSize is recomputed only when
                // the count changes.
                if (m_NumberOfUP != value)
                {
                    int oldLength = m_Modules.Length;
                    // Array.Resize keeps existing records and drops those past the new length;
                    // e.g. going from 2 to 4 keeps slots 0 and 1 and the loop fills slots 2 and 3
                    // with empty records, while going from 4 to 2 discards slots 2 and 3.
                    Array.Resize(ref m_Modules, value);
                    m_NumberOfUP = value;
                    for (int i = oldLength; i < value; i++)
                    {
                        m_Modules[i] = new UPModuleConfig();
                        m_Modules[i].ModuleID = PPICDConstants.INVALID_MODULE_ID;
                    }
                    // File size is one module record per slot plus the count field, e.g. three
                    // slots give three records plus the count.
                    FileSize = m_NumberOfUP * PPICDConstants.UPMInfoBytesLen + PPICDConstants.UPMNumBytesLen;
                }
            }
        }

        public ushort NumberOfValidUP
        {
            get { return m_NumberOfValidUP; }
            set { m_NumberOfValidUP = value; }
        }

        public UPModuleConfig[] Modules
        {
            get { return m_Modules; }
            set
            {
                // A different length reallocates the array and recomputes FileSize; with an equal
                // length the existing array is reused and overwritten element by element.
                if (m_Modules.Length != value.Length)
                {
                    m_NumberOfUP = (ushort)value.Length;
                    m_Modules = new UPModuleConfig[m_NumberOfUP];
                    FileSize = m_NumberOfUP * PPICDConstants.UPMInfoBytesLen + PPICDConstants.UPMNumBytesLen;
                }
                // Array.Copy copies the elements of value into this object's own array, so later
                // resizing of the caller's array does not change the slot count here.
                Array.Copy(value, m_Modules, m_NumberOfUP);
            }
        }

        public event ConfigChangedHandler ConfigurationChanged;
        /// <summary>
        /// Called after each add, remove or mode change with the affected slot; does nothing while
        /// m_holdOnEvent is set or no handler is attached.
        /// </summary>
        private void OnConfigurationChanged(int slot)
        {
            if (m_holdOnEvent)
            {
                return;
            }

            if (ConfigurationChanged != null)
            {
                UPMConfigChangegEventArgs args = new UPMConfigChangegEventArgs(DataModelEventArgs.eHint.UPMConfigChange, slot);
                ConfigurationChanged(this, args);
            }
        }

        /// <summary>
        /// Get the module ID configured in the given slot.
        /// </summary>
        /// <param name="slot">slot index</param>
        /// <returns>The module ID of the slot.
        /// Return the invalid module ID if the slot does not exist</returns>
        public ushort GetUPModuleModuleID(int slot)
        {
            ushort moduleID = PPICDConstants.INVALID_MODULE_ID;
            // Only the upper bound is checked: a slot at or past the array length yields the
            // invalid module ID instead of an exception.
            if (Modules != null && slot < Modules.Length)
            {
                moduleID = Modules[slot].ModuleID;
            }
            
            return moduleID;
        }

        /// <summary>
        /// Get the count number of the same module in universal port device
        /// </summary>
        /// <param name="upModuleID">module id</param>
        /// <param name="vendorID">vendor id</param>
        /// <param name="revision">major number of revision</param>
        /// <param name="ingoreRev">ignore revision or not</param>
        /// <returns>count</returns>
        public ushort GetModuleCount(ushort? upModuleID, ushort vendorID, ushort revision, bool ingoreRev)
        {
            // Counts slots whose record matches by vendor and module ID, and by revision unless
            // ingoreRev is true; a null upModuleID matches nothing, so the result is 0.
            int count = Modules.Where(moduleConfig => IsSameUpm(upModuleID, vendorID, revision, moduleConfig, ingoreRev)).Count();

            return (ushort)(count);
        }

        private bool IsSameUpm(ushort? upModuleID, ushort vendorID, ushort revision, UPModuleConfig moduleConfig, bool ignoreRev)
        {
            if (ignoreRev)
            {
                // The ?? 0 only supplies a value for the comparison; the trailing null test still
                // forces false, so a slot with module ID 0 is not matched by a null ID.
                return moduleConfig.VendorID == vendorID && moduleConfig.ModuleID== (upModuleID ?? 0) && (upModuleID != null);
            }
            else
            {
                // The record's ushort is lifted to ushort? here, and a null upModuleID already
                // makes the module-ID test false.
                return (moduleConfig.VendorID == vendorID) && (moduleConfig.ModuleID == upModuleID) && (upModuleID != null)
                    && (moduleConfig.Revision == revision);
            }
        }

        /// <summary>
        /// This method will return the module name string if argument moduleID was found in table.
        /// </summary>
        /// <param name="moduleID">the key used to find the related module string</param>
        public static string GetModuleNameString(ushort moduleID)
        {
            // IDs not in the table return an empty string rather than throwing.
            string strModuleName = string.Empty;
            if (m_ModuleDict!= null && m_ModuleDict.ContainsKey(moduleID))
            {
                strModuleName = m_ModuleDict[moduleID];
            }
            return strModuleName;
        }

        /// <summary>
        /// Order matters: the CIP object is added for the module as passed, then an HSC module may
        /// be swapped for its general or motion form before IOConfig and the slot record see it.
        /// The event is skipped when controllerChange is true.
        /// </summary>
        public virtual void AddUPModule(int slot, IUPModule upModule, bool bSyncWithIOConfig, bool controllerChange=false)
        {
            AddConfigCIPObjectForUP(upModule, slot);
            if (PPICDConstants.IsUPIOHSC((ushort)upModule.PhysicalID))
            {
                upModule = FormatHSCModulePerWorkingMode(slot, upModule);
            }
            if (bSyncWithIOConfig)
            {
                this.SyncWithIOConfigForAddOrReplaceModule(slot, upModule);
            }
            // The slot record stores the module's physical ID as its module ID, along with vendor
            // and revision.
            AddUPModuleForUniversalPortConfig(slot, upModule);
            if (!controllerChange)
                OnConfigurationChanged(slot);
        }
        //when universal port is a hsc, format it according to its motion working mode
        private IUPModule FormatHSCModulePerWorkingMode(int slot,IUPModule upModule)
        {
            // With no motion HSC application object, or no record for this slot, the module is
            // returned unchanged.
            var motionHSCCip = DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
            if(motionHSCCip==null)
                return upModule;
            var motionHSC = motionHSCCip.ConfiguredMotionHSC.FirstOrDefault(c => c.SlotID == slot + 1);//hsc attribute is 1 based index
            if(motionHSC==null)
                return upModule;
            var motionHSCApplicationMode = motionHSC.MotionHSCApplicationMode;
            // FBMotion needs the metadata's UPIOModule, GeneralIO needs a plain UPModule; any
            // other combination already fits the mode and is returned as is.
            if (motionHSCApplicationMode == eMotionHscMode.FBMotion && !(upModule is UPIOModule))//need transform general module to hsc module
            {
                upModule = Micro800DeviceDetailsMetadata.SuperTDB.Instance.GetUPModule((ushort)upModule.VendorID, (ushort)upModule.PhysicalID, (ushort)upModule.ModuleRev);
            }
            else if (motionHSCApplicationMode == eMotionHscMode.GeneralIO && (upModule is UPIOModule))//need transform hsc module to general module
            {
                upModule = ConstructNewUPModule(upModule);
            }
            return upModule;
        }

        private IUPModule ConstructNewUPModule(IUPModule upIOModule)
        {

            // Modules that are not IUPIOModule need no conversion and are returned unchanged.
            if (!(upIOModule is IUPIOModule))
                return upIOModule;
            //UPIOModule is Immutable, here construct corresponding general up module
            UPModule updModule = new UPModule();
            updModule.Name = upIOModule.Name;
            updModule.PhysicalID = upIOModule.PhysicalID;
            updModule.FWOSRevision = upIOModule.FWOSRevision;
            updModule.ModuleRev = upIOModule.ModuleRev;
            updModule.ProductCode = upIOModule.ProductCode;
            updModule.ProductType = upIOModule.ProductType;
            updModule.VendorID = upIOModule.VendorID;
            return updModule;

        }
       
        private void AddConfigCIPObjectForUP(IUPModule upModule, int slot)
        {
            // Modules absent from the metadata (see IsIOFrameworkModule) get no CIP object.
            if (IsIOFrameworkModule(upModule))
                return;
            var upCIPManager = GetUPCIPManager();
            upCIPManager.AddCIPUP(upModule, slot);
        }

        /// <summary>
        /// Returns a new manager on each call; derived classes can override it to supply another.
        /// </summary>
        protected virtual IUPCIPManager GetUPCIPManager()
        {
            return new UPCIPManager();
        }

        /// <summary>
        /// An IO module is added to IOConfig for the slot; any other module deletes the slot's
        /// IOConfig entry, so replacing an IO module with a general one leaves no stale IO entry.
        /// Nothing happens when IOConfig is not found.
        /// </summary>
        protected virtual void SyncWithIOConfigForAddOrReplaceModule(int slot, IUPModule iUP)
        {
            IOConfig ioConfig = DeviceInfo.Instance.FindObject<IOConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_IOConfig);
            if (ioConfig == null)
                return;
            if (iUP is IUPIOModule)
            {
                ioConfig.AddUPModule(slot, iUP);
            }
            else
            {
                ioConfig.DeleteUPModule(slot);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for an empty slot. The module object is read before the
        /// slot record is cleared because the CIP removal needs it; the event is always raised,
        /// whatever bSyncWithIOConfig is.
        /// </summary>
        public virtual void RemoveUPModule(int slot, bool bSyncWithIOConfig)
        {
            IUPModule upModule = GetUPModuleObject(slot);
            if(upModule == null)
                throw new InvalidOperationException(string.Format("Cannot delete empty slot {0}", slot));
            RemoveConfigCIPObjectForUP(upModule, slot);
            if (bSyncWithIOConfig)
            {               
                this.SyncWithIOConfigForRemoveModule(slot);            
            }
            RemoveUPModuleForUniversalPortConfig(slot);        
            OnConfigurationChanged(slot);
        }

        private void RemoveConfigCIPObjectForUP(IUPModule upModule, int slot)
        {
            if (IsIOFrameworkModule(upModule))
                return;
            var upCIPManager = GetUPCIPManager();
            upCIPManager.DeleteCIPUP(upModule, slot);
        }


        /// <summary>
        /// Does nothing when the device has no IOConfig object.
        /// </summary>
        protected virtual void SyncWithIOConfigForRemoveModule(int slot)
        {
            IOConfig ioConfig = DeviceInfo.Instance.FindObject<IOConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_IOConfig);
            if (ioConfig != null)
            {
                ioConfig.DeleteUPModule(slot);
            }
        }

        /// <summary>
        /// Returns null for an empty slot; the index is used directly, so a slot past the array
        /// throws IndexOutOfRangeException.
        /// </summary>
        private IUPModule GetUPModuleObject(int slot)
        {
            UPModuleConfig moduleConfig = Modules[slot];
            if (moduleConfig.ModuleID != PPICDConstants.INVALID_MODULE_ID)
            {
                //read immutable version from Metadata
                return moduleConfig.UPModule;
            }

            return null;
        }

        /// <summary>
        /// Returns true if at least one slot was added, replaced or removed.
        /// </summary>
        public bool SyncWithUPAutoConfig()
        {
            UPAutoConfig upAutoConfig = GetUPAutoConfig();           
            return DiscoverUPConfigByAutoConfig(upAutoConfig);
        }

        private bool DiscoverUPConfigByAutoConfig(UPAutoConfig upAutoConfig)
        {
            bool bModified = false;
            // Iterates over the auto configuration's port count, and each index is also used on
            // this object's Modules.
            for (int index = 0; index < upAutoConfig.NumberOfUniversalPort; index++)
            {
                if (DiscoverUPConfigBySlot(upAutoConfig, index))
                    bModified = true;
            }
            return bModified;
        }

        /// <summary>
        /// Per slot: detected and configured with a different vendor or physical ID leads to a
        /// replace; detected but empty here leads to an add; not detected but configured leads to a
        /// remove; otherwise nothing. A revision difference alone leaves the slot unchanged,
        /// because only vendor and physical ID are compared.
        /// </summary>
        private bool DiscoverUPConfigBySlot(UPAutoConfig upAutoConfig, int index)
        {
            IUPModule autoUPModule = GetAutoUPModule(upAutoConfig, index);
            IUPModule configUPModule = GetUPModuleObject(index);


            if (IsNotEmptyInAutoConfig(autoUPModule))
            {
                int vendorID = autoUPModule.VendorID;
                int physicalID = autoUPModule.PhysicalID;
                // The revision selector picks the module that is actually added; it is evaluated
                // even when the slot ends up unchanged.
                var rightModule = GetRightModule(autoUPModule);
                {
                    if (HasDownloadUPConfigInSlot(configUPModule))
                    {
                        if (IsDifferentModuleBetweenAutoAndConfig(configUPModule, vendorID, physicalID))
                        {                            
                            ReplaceUPModule(index, rightModule);
                            return true;
                        }

                    }
                    else
                    {
                        // Adds with IOConfig sync and raises the event, since controllerChange
                        // defaults to false.
                        this.AddUPModule(index, rightModule, true);
                        return true;
                    }
                }
            }
            else
            {
                if (HasDownloadUPConfigInSlot(configUPModule))
                {
                    this.RemoveUPModule(index, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both halves sync IOConfig and raise ConfigurationChanged, so one replacement produces
        /// two events for the slot.
        /// </summary>
        private void ReplaceUPModule(int index, IUPModule rightUPModule)
        {
            this.RemoveUPModule(index, true);
            this.AddUPModule(index, rightUPModule, true);
        }

        private bool IsDifferentModuleBetweenAutoAndConfig(IUPModule configUPModule, int autoVenderID, int autoPhysicalID)
        {
            return configUPModule.VendorID != autoVenderID || configUPModule.PhysicalID != autoPhysicalID;
        }

        private bool HasDownloadUPConfigInSlot( IUPModule configUPModule)
        {
            return configUPModule != null;
        }

        private bool IsNotEmptyInAutoConfig(IUPModule autoUPModule)
        {
            return autoUPModule != null;
        }

        private IUPModule GetAutoUPModule(UPAutoConfig upAutoConfig, int index)
        {            
            // A null UPModule on the auto record is treated as nothing detected in that slot.
            return upAutoConfig.Modules[index].UPModule;
        }

        private UPAutoConfig GetUPAutoConfig()
        {
            // Looks the auto configuration up by GUID through GetDeviceInfo, which derived classes
            // can override.
            return GetDeviceInfo().FindObject<UPAutoConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_UPAutoConfig);
        }

        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Instance;
        }

        private IUPModule GetRightModule(IUPModule upModule)
        {
            IUPModule newModule = UPRevSelector.GetSituableUPModuleForDiscover(upModule);
            return newModule;
        }

        /// <summary>
        /// True only for a non-null module with no metadata entry for its vendor, physical ID and
        /// revision; null gives false.
        /// </summary>
        protected virtual bool IsIOFrameworkModule(IUPModule iUP)
        {
            return iUP != null
                && Micro800DeviceDetailsMetadata.SuperTDB.Instance.GetUPModule((ushort)iUP.VendorID, (ushort)iUP.PhysicalID, (ushort)iUP.ModuleRev) == null;
        }

        /// <summary>
        /// Returns false without changes when the slot is at or past the array length; callers
        /// adjust NumberOfValidUP only on true.
        /// </summary>
        private bool SetUPModule(int slot, ushort moduleID, ushort vendorID, ushort revisionID)
        {
            if (slot < Modules.Length)
            {
                Modules[slot].ModuleID = moduleID;
                Modules[slot].VendorID = vendorID;
                Modules[slot].Revision = revisionID;
                return true;
            }
            return false;
        }

        private void AddUPModuleForUniversalPortConfig(int slot, IUPModule iUP)
        {
            // A successful write raises the valid-port count by one.
            if (SetUPModule(slot, (ushort)iUP.PhysicalID, (ushort)iUP.VendorID, (ushort)iUP.ModuleRev))
            {
                NumberOfValidUP += 1;
            }
        }

        private void RemoveUPModuleForUniversalPortConfig(int slot)
        {
            // Clearing writes the invalid module, vendor and revision values into the record, and
            // the valid-port count drops by one.
            if (SetUPModule(slot, PPICDConstants.INVALID_MODULE_ID, PPICDConstants.ModuleVendorID_INVALID, PPICDConstants.ModuleProductRevision_INVALID))
            {
                NumberOfValidUP -= 1;
            }
        }

        /// <summary>
        /// Any type other than Upload or Download returns null.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Upload)
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 12);
            }
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid>() { SuperTDBConstants.GUID_Download }, 12);
            }
            return null;
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_UPConfig;
        }

        /// <summary>
        /// Sets the working mode of the slot's (0-based) motion HSC record, then formats the module
        /// for it.
        /// </summary>
        public void ChangeHSCModuleMode(int slot, eMotionHscMode mode)
        {
            // The motion HSC record is looked up by slot + 1 because its slot IDs are 1-based; if
            // none exists, the mode is not stored, but the module is still reformatted from the
            // current state.
            var motionHSCCip = DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
            var motionHSC = motionHSCCip == null ? null : motionHSCCip.ConfiguredMotionHSC.FirstOrDefault(c => c.SlotID == slot + 1);
            if (motionHSC != null)
            {
                motionHSC.MotionHSCApplicationMode = mode;
            }

            ChangeHSCModuleMode(slot);
        }

        public void ChangeHSCModuleMode(int slot)
        {
            // Reformats the slot's module for its current working mode and updates only IOConfig;
            // the slot record and the CIP object stay as they are, and the event is raised.
            IUPModule upModule = FormatHSCModulePerWorkingMode(slot, Modules[slot].UPModule);
            SyncWithIOConfigForAddOrReplaceModule(slot, upModule);
            OnConfigurationChanged(slot);
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Holds back ConfigurationChanged for the whole load.
            m_holdOnEvent = true;
            MemoryStream stream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(stream);
            // The first UInt16 of the packet is the port count; the property setter resizes the
            // array and updates FileSize.
            NumberOfUniversalPort = reader.ReadUInt16();
            FileSize = m_NumberOfUP * PPICDConstants.UPMInfoBytesLen + PPICDConstants.UPMNumBytesLen;
            // A packet shorter than its count demands is rejected before any module record is
            // read; e.g. a count of 2 needs the count field plus two records.
            if (data.Length < FileSize)
            {
                throw new ArgumentException();
            }
            // Fresh records replace those made by the resize, so each slot is filled only from the
            // packet.
            m_Modules = new UPModuleConfig[m_NumberOfUP];
            for (int i = 0; i < m_NumberOfUP; i++)
            {
                m_Modules[i] = new UPModuleConfig();
                m_Modules[i].FromPacket(reader);
            }
            m_holdOnEvent = false;
        }

        /// <summary>
        /// The layout mirrors FromPacket: the ushort count, then each slot's record in slot order.
        /// </summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();
            writer.Add(m_NumberOfUP);
            for (int i = 0; i < m_NumberOfUP; i++)
            {
                m_Modules[i].ToPacket(writer);
            }
            FileSize = m_NumberOfUP * PPICDConstants.UPMInfoBytesLen + PPICDConstants.UPMNumBytesLen;
            return writer.Data.ToArray();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            bool bEqual = false;
            if (base.Equals(obj))
            {
                UniversalPortConfig other = obj as UniversalPortConfig;
                if (other != null)
                {
                    // Equal when the base comparison holds and both have the same port count and
                    // module arrays that Utility.ArrayCompare judges equal.
                    bEqual = NumberOfUniversalPort == other.NumberOfUniversalPort && Utility.ArrayCompare(Modules, other.Modules);
                }
            }
            return bEqual;
        }
    }
}
