/*
 * Models one device as a set of modules on numbered ports, held both as the base node's
 * sub-elements and as the sorted m_ports list that UpdatePorts refills from them. Display data
 * (name, description, image) comes from the primary module's host and device info. Image, manual
 * and help files are found by trying file names built from hex ID fields, from most to least
 * specific. The node can be built four ways: from a DSI ID (choosing a revision), from a stored
 * port-to-module map, by a port-by-port upload through the translator, or by a port rearrangement,
 * and the PortsChanged event is raised after the last three. Language databases are created by
 * writing each language to the device, resetting it and blocking on a ManualResetEvent until the
 * reconnect handler signals. Initialize must build DsiXmlLimiting before any member that
 * classifies IDs is used.
 */
namespace BRIROTO.StdDrive.DSI {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using log4net;
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DSI.DPI;
    using BRIROTO.StdDrive.DSI.Flt;
    using BRIROTO.StdDrive.DSI.HostInfo;
    using BRIROTO.StdDrive.DSI.Router;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.NodeChange;
    using BRIROTO.DataModel.V1Files;
    using BRIROTO.DataModel.Storage;
    using BRIROTO.Comm;
    using BRIROTO.Comm.Message;
    using BRIROTO.DataModel.Package;
    using BRIROTO.DataModel.UseComm;
    using BRIROTO.GUI.Utilities;
    using ElnoVan;

    /// <summary>
    /// Modules sit on byte-numbered ports as SubElements. Nearly every ID decision here (drive or
    /// accessory, config-sensitive compatibility, allowed brand, hidden devices) goes through
    /// DsiXmlLimiting, which only Initialize assigns.
    /// </summary>
    public class DsiNode : BRIROTO.DataModel.Node, IDsiNode {
        #region Ctor/IDispose

        /// <summary>
        /// m_roPorts is built once over m_ports, and UpdatePorts clears and refills that same list
        /// instead of replacing it, so Ports always refers to the current list. The upload and
        /// download helpers are created here with this node as their owner.
        /// </summary>
        public DsiNode() : base() {
            m_roPorts = new ReadOnlyDictionary<byte, Module>(m_ports);
            m_uploadNode = new DsiUploadNode(this);
            m_downloadNode = new DsiDownloadNode(this);
        }
        #endregion

        /// <summary>
        /// Shared by all instances; the catch blocks below log only when the error level is enabled
        /// and then turn the exception into a null or failure result.
        /// </summary>
        internal static ILog logger = LogManager.GetLogger(typeof(DsiNode));

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected static readonly Version Version1 = new Version(1, 0);

        #region IDsiNode Properties

        /// <summary>
        /// Assigned only in Initialize, as a DsiPortManagement for this node;
        /// LoadConfigurationData(ModuleId) uses it to add a required first peripheral.
        /// </summary>
        public IDsiModuleManagement ModuleManagement { get; private set; }
        public DsiNodeOptions Options { get; set; }
        /// <summary>
        /// Hides the base member with an 'as' cast, so it yields null when the cache is not an
        /// IDsiNode.
        /// </summary>
        public new IDsiNode ChildCache { [DebuggerStepThrough]get { return base.ChildCache as IDsiNode; } }
        public new IDsiNode BaseCache { [DebuggerStepThrough]get { return base.BaseCache as IDsiNode; } }
        public IDsiUploadNode UploadNode { [DebuggerStepThrough]get { return m_uploadNode; } }
        public IDsiDownloadNode DownloadNode { [DebuggerStepThrough]get { return m_downloadNode; } }
        /// <summary>
        /// Returns false at each missing step (no primary module, no host info, no catalog data)
        /// instead of throwing; only catalog data decides the true case.
        /// </summary>
        public bool IsMultiDrive {
            get {
                Module primaryModule = this.PrimaryModule;
                if (primaryModule.IsNull()) return false;
                IDsiHostInfo hostInfo;
                if (!primaryModule.Data_TryGetValue<IDsiHostInfo>(out hostInfo)) return false;
                if (hostInfo.CatalogData.IsNull()) return false;
                return hostInfo.CatalogData.IsMultidrive;
            }
        }

        /// <summary>
        /// Unlike IsMultiDrive this reads the host info with Data_GetValue and no checks, so
        /// callers need a primary module that carries IDsiHostInfo.
        /// </summary>
        public bool IsPf52x {
            get { return this.PrimaryModule.Data_GetValue<IDsiHostInfo>().IsPf520_Single; }
        }
        #endregion

        #region IDsiNode Ports
        /// <summary>
        /// Raised at the end of Rearrange, of the stored-config load and of UploadConfigData, with
        /// the port changes each one collected.
        /// </summary>
        protected WeakEvent<PortsChanged> m_portsChangedEvent = new WeakEvent<PortsChanged>();
        /// <summary>
        /// Sorted by port number and rebuilt only by UpdatePorts; a sub-element that is not a
        /// Module is stored as null because of the 'as' cast.
        /// </summary>
        protected SortedList<byte, Module> m_ports = new SortedList<byte, Module>();

        /// <summary>
        /// Starts unsignaled; CreateLanguageDbs resets it before each device reset and then blocks
        /// on it until ManageConnection_ReconnectFinishing sets it.
        /// </summary>
        private ManualResetEvent dbCreateFinished = new ManualResetEvent(false);

        /// <summary>
        /// Read-only access for callers; it changes only when UpdatePorts runs, so it can lag
        /// behind SubElements right after an Element_* call.
        /// </summary>
        public ReadOnlyDictionary<byte, Module> Ports {
            [DebuggerStepThrough]get { return m_roPorts; }
        }
        private ReadOnlyDictionary<byte, Module> m_roPorts;

        private DsiUploadNode m_uploadNode;
        private DsiDownloadNode m_downloadNode;
        /// <summary>
        /// Null means no major revision filter. CreateNode sets it, the stored-config load replaces
        /// it only when the store holds one, and SaveConfigData writes it back to the store.
        /// </summary>
        internal HashSet<int> m_validMajorRevs; // Used if only certain major revs are used from DB - can occur in replacement mode
        /// <summary>
        /// The progress sub-task that ReconnectProgressTask_Update forwards reconnect progress to;
        /// CreateLanguageDbs swaps it for each language and finally for the restore step.
        /// </summary>
        private LongTaskData m_DbCreateTask;

        /// <summary>
        /// Subscriptions go straight to m_portsChangedEvent; the event is not raised from here.
        /// </summary>
        public event EventHandler<PortsChanged> PortsChanged {
            [DebuggerStepThrough]add { m_portsChangedEvent.Add(value); }
            [DebuggerStepThrough]remove { m_portsChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Gets the DSI XML Limiting structure for this Node.
        /// </summary>
        internal DsiXmlLimiting DsiXmlLimiting { get; private set; }

        #endregion

        #region IDsiNode Name/Description/LargeImage

        /// <summary>
        /// Gets the Name of this Node.  Name is based on the associated PrimaryModule.
        /// </summary>
        public override string Name {
            // Tries the catalog name from host info first and falls back to the device family
            // text. The unknown-device text is returned only when there is no catalog name and no
            // device info, and an empty string when there is no primary module at all.
            get {
                if (object.ReferenceEquals(this.PrimaryModule, null)) return string.Empty;
                string catalogName = null;
                IDsiHostInfo rData;
                // Host info without catalog data leaves catalogName null, which sends the lookup
                // on to device info.
                if (this.PrimaryModule.Data_TryGetValue<IDsiHostInfo>(out rData) && rData.CatalogData.IsNotNull())
                    catalogName = rData.CatalogData.Name;
                if (string.IsNullOrEmpty(catalogName)) {
                    IDsiDeviceInfo deviceInfo;
                    if (this.PrimaryModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                        catalogName = deviceInfo.FamilyText;
                    else
                        return Properties.Resources.UnkDevice;
                }
                return catalogName;
            }
        }

        /// <summary>
        /// Gets the Description of this Node.  Description is based on the associated PrimaryModule.
        /// </summary>
        public override string Description {
            // No catalog lookup here: the description comes only from device info, with the
            // unknown-device text when the primary module has none.
            get {
                if (object.ReferenceEquals(this.PrimaryModule, null)) return string.Empty;
                IDsiDeviceInfo deviceInfo;
                if (!this.PrimaryModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                    return Properties.Resources.UnkDevice;
                return deviceInfo.DeviceDescription;
            }
        }

        /// <summary>
        /// Gets the large image for this Node.
        /// </summary>
        public override Image LargeImage {
            // Fallback chain: catalog icon, then the device info image, then the UnknownDevice
            // resource; null is returned only when there is no primary module.
            get {
                if (object.ReferenceEquals(this.PrimaryModule, null)) return null;
                Image largeImg = null;
                IDsiHostInfo rData;
                if (this.PrimaryModule.Data_TryGetValue<IDsiHostInfo>(out rData) && rData.CatalogData.IsNotNull())
                    largeImg = rData.CatalogData.Icon;
                if (largeImg.IsNull()) {
                    IDsiDeviceInfo deviceInfo;
                    if (this.PrimaryModule.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo))
                        largeImg = deviceInfo.Image;
                    else
                        largeImg = Properties.Resources.UnknownDevice;
                }
                return largeImg;
            }
        }

        /// <summary>
        /// Works on any module, not only the primary one, and uses device info only; catalog data
        /// is ignored here, unlike Name and LargeImage. The module argument must not be null.
        /// </summary>
        public override ModuleInfo GetModuleInfo(Module module) {
            ModuleInfo rInfo = new ModuleInfo();
            IDsiDeviceInfo deviceInfo;
            if (module.Data_TryGetValue<IDsiDeviceInfo>(out deviceInfo)) {
                rInfo.Name = deviceInfo.FamilyText;
                rInfo.Description = deviceInfo.DeviceDescription;
                rInfo.LargeImage = deviceInfo.Image;
            }
            else {
                rInfo.Name = Properties.Resources.UnkDevice;
                rInfo.Description = Properties.Resources.UnkDevice;
                rInfo.LargeImage = Properties.Resources.UnknownDevice;
            }
            return rInfo;
        }

        /// <summary>
        /// Looks in an Images folder under the XmlPath of the standard-drive-level searcher, and
        /// returns null when there is no searcher or no folder. XmlPath is joined directly to
        /// "Images\\", so it must already end in a separator.
        /// </summary>
        public Image GetImage(DsiId id) {
            try {
                IDatabaseSearcher searcher = RaStdDriveId.GetStdDriveLevel(this.DatabaseSearcher);
                if (searcher == null)
                    return null;
                string imagePath = searcher.XmlPath + "Images\\";
                if (!Directory.Exists(imagePath))
                    return null;

                // Most specific name first. For brand 0x01, family 0x2A, custom 0x0003 and config
                // 0x04 the candidates are "012A000304.gif", then "012A0003.gif", "012A.gif" and
                // "01.gif", and the first one that exists wins.
                string txtId = string.Format("{0:X2}{1:X2}{2:X4}{3:X2}.gif", (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode);
                FileInfo fi = new FileInfo(imagePath + txtId);
                if (fi.Exists)
                    return Image.FromFile(fi.FullName);

                txtId = string.Format("{0:X2}{1:X2}{2:X4}.gif", (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode);
                fi = new FileInfo(imagePath + txtId);
                if (fi.Exists)
                    return Image.FromFile(fi.FullName);

                txtId = string.Format("{0:X2}{1:X2}.gif", (byte)id.BrandCode, (byte)id.FamilyCode);
                fi = new FileInfo(imagePath + txtId);
                if (fi.Exists)
                    return Image.FromFile(fi.FullName);

                txtId = string.Format("{0:X2}.gif", (byte)id.BrandCode);
                fi = new FileInfo(imagePath + txtId);
                if (fi.Exists)
                    return Image.FromFile(fi.FullName);

                return null;
            }
            catch (Exception e) {
                if (logger.IsErrorEnabled) logger.Error("Unexpected exception: GetImage", e);
                return null;
            }
        }

        /// <summary>
        /// Searches twelve PDF names under the help folder of the common program files directory
        /// and returns the first path that exists, or null. Each name starts with the text of
        /// ModuleCatalogIdPart('T', 3). Then come four hex digits of a language code and the ID
        /// fields in brand, family, custom, config order.
        /// </summary>
        public string GetUserManualLocation(DsiId id) {
            try {
                string manualRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Fenlevio\\Help\\";
                ModuleCatalogIdPart manTypeId = new ModuleCatalogIdPart('T', 3);
                // Language comes first within each ID level: the UI culture LCID, then its neutral
                // culture's LCID, then the two fixed codes. Only after that is the ID shortened by
                // dropping config, then custom. For UI LCID 1031 (0x0407) and the ID above, the
                // first name is the prefix followed by "0407012A000304.pdf".
                string txtId = string.Format("{0}{1:X4}{2:X2}{3:X2}{4:X4}{5:X2}.pdf", manTypeId, System.Threading.Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}{1:X4}{2:X2}{3:X2}{4:X4}{5:X2}.pdf", manTypeId, ElnoVan.CultureHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentUICulture).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}0409{1:X2}{2:X2}{3:X4}{4:X2}.pdf", manTypeId, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}0009{1:X2}{2:X2}{3:X4}{4:X2}.pdf", manTypeId, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode, (byte)id.ConfigCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                // Second level: the same four language tries without the config byte.
                txtId = string.Format("{0}{1:X4}{2:X2}{3:X2}{4:X4}.pdf", manTypeId, System.Threading.Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}{1:X4}{2:X2}{3:X2}{4:X4}.pdf", manTypeId, ElnoVan.CultureHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentUICulture).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}0409{1:X2}{2:X2}{3:X4}.pdf", manTypeId, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}0009{1:X2}{2:X2}{3:X4}.pdf", manTypeId, (byte)id.BrandCode, (byte)id.FamilyCode, (ushort)id.CustomCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                // Last level: brand and family only.
                txtId = string.Format("{0}{1:X4}{2:X2}{3:X2}.pdf", manTypeId, System.Threading.Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}{1:X4}{2:X2}{3:X2}.pdf", manTypeId, ElnoVan.CultureHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentUICulture).LCID, (byte)id.BrandCode, (byte)id.FamilyCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}0409{1:X2}{2:X2}.pdf", manTypeId, (byte)id.BrandCode, (byte)id.FamilyCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                txtId = string.Format("{0}0009{1:X2}{2:X2}.pdf", manTypeId, (byte)id.BrandCode, (byte)id.FamilyCode);
                if (File.Exists(manualRoot + txtId))
                    return manualRoot + txtId;

                return null;
            }
            catch (Exception e) {
                if (logger.IsErrorEnabled) logger.Error("Unexpected exception: GetUserManualLocation", e);
                return null;
            }
        }

        /// <summary>
        /// Help files use a different field order from images and manuals: LCID, brand, family,
        /// config, custom. The ID is never shortened; only the language varies across the four
        /// tries.
        /// </summary>
        public string GetDeviceHelpLocation(DsiId id) {
            try {
                string helpRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Fenlevio\\Help\\";
                string filenameBase;
                byte configByte = 0;
                // When the ID's config codes vary, config is written as 00 so one help file covers
                // every config. Example: LCID 0x0407, brand 01, family 2A, config 04 and custom
                // 0003 give "0407012A040003.chm", or "0407012A000003.chm" in that case.
                if (!this.IdHasMultipleConfigCodes(id))
                    configByte = (byte)id.ConfigCode;
                filenameBase = string.Format("{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}.chm", System.Threading.Thread.CurrentThread.CurrentUICulture.LCID, (byte)id.BrandCode, (byte)id.FamilyCode, configByte, (ushort)id.CustomCode);
                FileInfo fi = new FileInfo(helpRoot + filenameBase);
                if (fi.Exists)
                    return helpRoot + filenameBase;

                filenameBase = string.Format("{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}.chm", ElnoVan.CultureHelper.GetNeutralCulture(System.Threading.Thread.CurrentThread.CurrentUICulture).LCID, (byte)id.BrandCode, (byte)id.FamilyCode, configByte, (ushort)id.CustomCode);
                fi = new FileInfo(helpRoot + filenameBase);
                if (fi.Exists)
                    return helpRoot + filenameBase;

                filenameBase = string.Format("0409{0:X2}{1:X2}{2:X2}{3:X4}.chm", (byte)id.BrandCode, (byte)id.FamilyCode, configByte, (ushort)id.CustomCode);
                fi = new FileInfo(helpRoot + filenameBase);
                if (fi.Exists)
                    return helpRoot + filenameBase;

                filenameBase = string.Format("0009{0:X2}{1:X2}{2:X2}{3:X4}.chm", (byte)id.BrandCode, (byte)id.FamilyCode, configByte, (ushort)id.CustomCode);
                fi = new FileInfo(helpRoot + filenameBase);
                if (fi.Exists)
                    return helpRoot + filenameBase;
                return null;
            }
            catch (Exception e) {
                if (logger.IsErrorEnabled) logger.Error("Unexpected exception: GetDeviceHelpLocation", e);
                return null;
            }
        }

        #endregion


        /// <summary>
        /// Rebuilds a DsiId from every part of whatever ModuleId it gets, so later 'as DsiId' casts
        /// on the result succeed.
        /// </summary>
        public override ModuleId GetProperId(ModuleId id) {
            return DsiId.CreateId(id.AllIdParts);
        }

        /// <summary>
        /// Returns -1 for null and for a module owned by another node; otherwise the module's
        /// Index, which is its port key in SubElements.
        /// </summary>
        public int GetPort(Module port) {
            if (object.ReferenceEquals(port, null) || !object.ReferenceEquals(port.Node, this)) return -1;
            return port.Index;
        }

        /// <summary>
        /// Returns null both for an empty port and for a sub-element that is not a Module.
        /// </summary>
        public Module GetPort(int port) {
            SubElement subElem;
            if (!this.SubElements.TryGetValue(port, out subElem)) return null;
            return subElem as Module;
        }

        /// <summary>
        /// Sets what port the ConnectedModule property of this Node.  ConnectedModule is the port of the device which
        /// the network cable will connect to.  This is often not the primary module, but with embedded colored comm it
        /// will be that port.
        /// </summary>
        public void SetConnectedModule(int port) {
            // Refused while online; an unused port number clears ConnectedModule, because GetPort
            // returns null for it.
            if (this.Connection.IsOnline) throw new InvalidOperationException("Cannot set connected module when online");
            this.ConnectedModule = GetPort(port);
        }

        /// <summary>
        /// Test if this ID have two or more configuration codes based on XML limiting
        /// </summary>
        public bool IdHasMultipleConfigCodes(ModuleId id) {
            // Non-DSI IDs give false. Otherwise the result is the inverse of ModulesByConfig range
            // membership, the same test that decides the compatibility rule and the config-less
            // help file name.
            DsiId idToCheck = id as DsiId;
            if (object.ReferenceEquals(idToCheck, null)) return false;
            return !this.DsiXmlLimiting.ModulesByConfig.IsIdInRange(idToCheck);
        }

        /// <summary>
        /// Configuration and definition loading share the same per-port weight.
        /// </summary>
        protected override uint GetConfigLoadRatio(Module module) {
            return GetLoadRatio(module);
        }

        protected override uint GetDefinitionLoadRatio(Module module) {
            return GetLoadRatio(module);
        }

        /// <summary>
        /// Reads the weight from the host info's peripheral table, keyed by port. It falls back to
        /// 100 when there is no primary module or host info, when the module is not on this node
        /// (port -1), or when the port is not listed.
        /// </summary>
        private uint GetLoadRatio(Module module) {
            IDsiHostInfo hostInfo;
            PeripheralData peripheral;
            int port = this.GetPort(module);
            if (this.PrimaryModule.IsNull() || !this.PrimaryModule.Data_TryGetValue<IDsiHostInfo>(out hostInfo) || port < 0 || !hostInfo.PeripheralInfo.TryGetValue((byte)port, out peripheral)) {
                return 100;
            }
            return peripheral.LoadRatio;
        }

        /// <summary>
        /// Equal IDs always match. Otherwise only module1's ID chooses the rule: inside the
        /// ModulesByConfig range, family and config code must both match; outside it, family alone
        /// is enough. Brand and custom code are not compared on either path. Example: family 0x2A
        /// config 1 against family 0x2A config 2 matches only when the first ID is outside that
        /// range. Both modules must carry DSI IDs.
        /// </summary>
        public override bool AreModulesCompatible(Module module1, Module module2) {
            DsiId id1 = module1.ModuleID as DsiId;
            DsiId id2 = module2.ModuleID as DsiId;
            if (object.ReferenceEquals(id1, null) || object.ReferenceEquals(id2, null)) return false;
            if (id1.Equals(id2)) return true;
            if (this.DsiXmlLimiting.ModulesByConfig.IsIdInRange(id1)) {
                if (id1.FamilyCode == id2.FamilyCode && id1.ConfigCode == id2.ConfigCode)
                    return true;
            }
            else {
                if (id1.FamilyCode == id2.FamilyCode)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does the same as AreModulesCompatible, but on the module IDs
        /// </summary>
        /// <param name="moduleId1"></param>
        /// <param name="moduleId2"></param>
        internal bool AreIdsCompatible(ModuleId moduleId1, ModuleId moduleId2) {
            DsiId id1 = moduleId1 as DsiId;
            DsiId id2 = moduleId2 as DsiId;
            if (object.ReferenceEquals(id1, null) || object.ReferenceEquals(id2, null)) return false;
            if (id1.Equals(id2)) return true;
            if (this.DsiXmlLimiting.ModulesByConfig.IsIdInRange(id1)) {
                if (id1.FamilyCode == id2.FamilyCode && id1.ConfigCode == id2.ConfigCode)
                    return true;
            }
            else {
                if (id1.FamilyCode == id2.FamilyCode)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For a DSI ID this is exactly the negation of IsAccessory; a non-DSI ID is neither a
        /// drive nor an accessory.
        /// </summary>
        public bool IsDrive(ModuleId id) {
            DsiId dsiId = id as DsiId;
            if (dsiId == null) return false;
            return !this.DsiXmlLimiting.AccessoryModules.IsIdInRange(dsiId);
        }

        public bool IsAccessory(ModuleId id) {
            DsiId dsiId = id as DsiId;
            if (dsiId == null) return false;
            return this.DsiXmlLimiting.AccessoryModules.IsIdInRange(dsiId);
        }

        /// <summary>
        /// The primary module must carry device info, otherwise an error response is built and
        /// nothing is sent. ExecutePccc messages need write permission and every other service
        /// needs read permission. A successful check still fails unless CanWork is Possible, so
        /// offline states return the NeedOnline error.
        /// </summary>
        public OnlineResponseMessage SendGeneric(DpiMessage message) {
            IDsiDeviceInfo devInfo;
            if (!base.PrimaryModule.Data_TryGetValue<IDsiDeviceInfo>(out devInfo)) {
                return new OnlineResponseMessage() { OriginalMessage = message, ResultInfo = new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnableToSend_Header, Properties.Resources.SendGeneric_NoModule)) };
            }
            CanWorkResult strCanWork;
            if (message.ServiceType == DpiService.ExecutePccc) {
                strCanWork = this.CanWrite();
            }
            else {
                strCanWork = this.CanRead();
            }
            if (!strCanWork.IsSuccess) {
                return new OnlineResponseMessage() { OriginalMessage = message, ResultInfo = strCanWork };
            }
            if (strCanWork.CanWork != CanWork.Possible) {
                return new OnlineResponseMessage() { OriginalMessage = message, ResultInfo = new ResultInfo(new ResultInfoErrorText(Properties.Resources.NeedOnline_Header, Properties.Resources.NeedOnline)) };
            }
            // Assumes the translator implements IDsiNodeTranslator; the 'as' cast gives null
            // otherwise.
            IDsiNodeTranslator translator = this.Translator as IDsiNodeTranslator;
            return translator.SendGeneric(message);
        }

        /// <summary>
        /// Reads only the configuration data of the modules, synchronously through the upload
        /// helper.
        /// </summary>
        public override ResponseMessage UploadModuleData(LongTaskData taskData) {
            return this.UploadNode.SynchronousRead(taskData, DsiUploadDataOptions.ConfigData);
        }

        /// <summary>
        /// Marks the node dirty and clears the last-written command state before any change. The
        /// primary and connected port numbers are recorded first, because the module objects on
        /// those ports may be replaced.
        /// </summary>
        internal ResultInfo Rearrange(IDsiToRearrange toAdjust, IDictionary<byte, MelvizaModuleStoreSection> moduleConfig) {
            this.IsDirty = true;
            (this.CommandReference as DsiCommandReference).ClearLastWritten();

            Module oldModuleSelf;
            int oldPrimaryPort = this.GetPort(this.PrimaryModule);
            int oldConnectedPort = this.GetPort(this.ConnectedModule);

            // Nothing is changed when the replacement set can't be built; its failure result is
            // returned as is.
            ResponseMessage<Dictionary<int, SubElement>> rToReplace = toAdjust.GetToChange();
            if (!rToReplace.ResultInfo.IsSuccess) return rToReplace.ResultInfo;

            this.Element_Rearrange(this, rToReplace.ResponseData);

            ResultInfo initResult = ResultInfo.GetSuccessResult();
            // Initializes children of each replaced module and stops at the first failed data
            // init. Even then the primary and connected modules and the port list are still
            // restored below, and the failure is returned at the end.
            foreach (var item in rToReplace.ResponseData.Values) {
                oldModuleSelf = item as Module;
                if (oldModuleSelf == null) continue;
                oldModuleSelf.InitializeChildren();
                if (!oldModuleSelf.DataInitResult.IsSuccess) {
                    initResult = oldModuleSelf.DataInitResult;
                    break;
                }
            }

            // The primary module becomes whatever now sits on the old primary port. The connected
            // module is re-read only when it became null, so a surviving connected module keeps
            // its object.
            this.PrimaryModule = this.GetPort(oldPrimaryPort);
            if (this.ConnectedModule == null) this.ConnectedModule = this.GetPort(oldConnectedPort);



            // Must come before the config loop, which finds modules through Ports.
            UpdatePorts();

            if (moduleConfig.IsNotNull()) {
                // Config sections are applied by port key; sections for ports that are empty after
                // the rearrangement are ignored.
                foreach (var item in moduleConfig) {
                    if (this.Ports.TryGetValue(item.Key, out oldModuleSelf))
                        oldModuleSelf.LoadConfigData(item.Value, LoadConfigOptions.None);
                }
            }

            // Listeners get the change list from the rearrangement source even when a child init
            // failed.
            m_portsChangedEvent.Invoke(this, new PortsChanged(toAdjust.ChangedPorts));
            return initResult;
        }

        /// <summary>
        /// Lists the devices that can be added for this node's brand, or an empty list when the
        /// brand has no searcher. A family inside the ModulesByConfig range gives one entry per
        /// config, each at its first revision. Any other family gives one entry from its first
        /// database.
        /// </summary>
        public override IList<INewDeviceData> GetNewNodes() {
            List<INewDeviceData> rList = new List<INewDeviceData>();
            List<INewDeviceData> configList = new List<INewDeviceData>();
            IDatabaseSearcher searcher;
            if (!DsiId.TryGetBrand(this.DatabaseSearcher, this.DsiXmlLimiting.Brand, out searcher)) return rList;

            var families = DsiId.GetAllFamilies(searcher);
            INewDeviceData tmp;
            bool isMulti;
            DsiId idToCreate;
            // A scratch clone reused for every candidate; GetNewSingleNode overwrites its port 0
            // each time, and the using block disposes it at the end.
            using (DsiNode nodeBuf = (DsiNode)this.CloneAndInitOffline()) {
                foreach (var item in families) {
                    // Families whose level number exceeds uint.MaxValue are skipped before the
                    // byte cast below.
                    if (item.CurrentLevel.Number > uint.MaxValue) continue;

                    if (this.DsiXmlLimiting.ModulesByConfig.IsFamilyInRange((byte)item.CurrentLevel.Number)) {
                        foreach (var config in DsiId.GetAllConfigs(item)) {
                            idToCreate = DsiId.GetFirstRev(config, true);
                            tmp = this.GetNewSingleNode(idToCreate, nodeBuf, out isMulti);
                            // Multidrive candidates are kept apart so that they end up after all
                            // single-drive ones.
                            if (!tmp.IsNull()) if (isMulti) configList.Add(tmp); else rList.Add(tmp);
                        }
                    }
                    else {
                        idToCreate = DsiId.GetFirstDatabase(item, true);
                        tmp = this.GetNewSingleNode(idToCreate, nodeBuf, out isMulti);
                        if (!tmp.IsNull()) if (isMulti) configList.Add(tmp); else rList.Add(tmp);
                    }
                }
            }

            // Each group is sorted with a natural string order, so "Drive 9" comes before "Drive
            // 10", and multidrive entries are then appended after the single-drive ones.
            rList.Sort((a, b) => NaturalStringComparer.InvariantInstance.Compare(a.Name, b.Name));
            configList.Sort((a, b) => NaturalStringComparer.InvariantInstance.Compare(a.Name, b.Name));

            rList.AddRange(configList);
            return rList;
        }

        /// <summary>
        /// Returns null for a null ID, or when the catalog's module data GUIDs for the ID lack
        /// IDsiHostInfo; that check happens before any module is built. A module is then created on
        /// the buffer's port 0 and must have both device and host info with successful init
        /// results.
        /// </summary>
        private INewDeviceData GetNewSingleNode(DsiId baseID, DsiNode nodeBuf, out bool isMultiDrive) {
            isMultiDrive = false;
            if (baseID == null) return null;

            Module primaryModule;
            DsiNewDevice node;
            IDsiDeviceInfo testDevInfo;
            IDsiHostInfo testHostInfo;

            ResponseMessage<HashSet<Guid>> rGuids = ObjectCatalog.GetModuleDataGuid_NoVer(baseID);
                        if (!rGuids.ResultInfo.IsSuccess || !rGuids.ResponseData.Contains(typeof(IDsiHostInfo).GUID)) return null;
            primaryModule = Module.Create(baseID, nodeBuf).ResponseData;
            if (primaryModule == null) return null;
            this.Element_SetAt(nodeBuf, 0, primaryModule);
            if (!primaryModule.Data_TryGetValue<IDsiDeviceInfo>(out testDevInfo) || !testDevInfo.InitResult.IsSuccess) return null;
            if (!primaryModule.Data_TryGetValue<IDsiHostInfo>(out testHostInfo) || !testHostInfo.InitResult.IsSuccess) return null;

            // The result wraps a fresh offline clone of this node. Its flag is the same test as
            // IdHasMultipleConfigCodes(baseID).
            node = new DsiNewDevice((DsiNode)this.CloneAndInitOffline(), baseID, !this.DsiXmlLimiting.ModulesByConfig.IsIdInRange(baseID));
            // The primary module must be set before Name is read, since Name is derived from it
            // (catalog name, then family text).
            nodeBuf.PrimaryModule = primaryModule;
            node.Name = nodeBuf.Name;

            // The catalog icon is preferred over the device info image, matching the order
            // LargeImage uses.
            if (testHostInfo.CatalogData.IsNotNull() && testHostInfo.CatalogData.Icon.IsNotNull()) {
                node.Image = testHostInfo.CatalogData.Icon;
            }
            else {
                node.Image = testDevInfo.Image;
            }

            // isMultiDrive stays false when there is no catalog data.
            if (testHostInfo.CatalogData.IsNotNull()) {
                isMultiDrive = testHostInfo.CatalogData.IsMultidrive;
            }

            return node;
        }

        /// <summary>
        /// Replaces port 0 of this node with a new module for the ID, or returns null if it can't
        /// be created. PrimaryModule and UpdatePorts are not touched, so Ports and the primary
        /// module don't reflect the change.
        /// </summary>
        internal Module SetAt0_BufferTest(DsiId id) {
            Module module = Module.Create(id, this).ResponseData;
            if (module == null) return null;
            this.Element_SetAt(this, 0, module);
            return module;
        }

        /// <summary>
        /// Returns the ID unchanged when keepRevIfValid is set and a V1 or V2 database exists for
        /// it. Otherwise it lists revisions and returns null if there are none. The list keeps the
        /// config when the ID is in the ModulesByConfig range and spans all configs otherwise.
        /// </summary>
        public DsiId TryGetBestRev(DsiId id, bool keepRevIfValid, HashSet<int> validMajorRevs)
        {
            if (keepRevIfValid)
            {
                if (DatabasesV1.DoesDatabaseExist(id) || DatabasesV2.DoesDatabaseExist(id))
                    return id;
            }
            List<DsiId> allIds;
            bool keepConfig = this.DsiXmlLimiting.ModulesByConfig.IsIdInRange(id);
            if (keepConfig)
            {
                allIds = DsiId.GetAllRev(this.DatabaseSearcher, id, true);
            }
            else
            {
                allIds = DsiId.GetAllRevCfg(this.DatabaseSearcher, id, true);
            }
            if (allIds.Count == 0) return null;
            // The version 0.0 seed is beaten by any allowed revision. If the filter rejects every
            // revision, this seed itself is returned.
            DsiId rDsiId = new DsiId(new Version(0, 0), this.DsiXmlLimiting.Brand, 0, 0);
            foreach (var possibleId in allIds)
            {
                // Picks the highest version whose major number passes the filter; a null filter
                // allows every major. Example: revisions 1.3, 2.1 and 3.0 with the filter {1, 2}
                // give 2.1.
                if (possibleId.Version > rDsiId.Version)
                {
                    if (!validMajorRevs.IsNotNull() || validMajorRevs.Contains(possibleId.Version.Major))
                    {
                        rDsiId = possibleId;
                    }
                }
            }
            return rDsiId;
        }

        /// <summary>
        /// Gets an empty node from the catalog for the ID and keeps the optional major revision
        /// filter on it. It then loads the configuration for the ID, which may have been swapped
        /// for a better revision first. An exception during loading disposes the node and returns
        /// an ExceptionResult.
        /// </summary>
        public static ResponseMessage<DsiNode> CreateNode(DsiId id, bool logixLogicForBestRev, IEnumerable<int> validMajorRevs)
        {
            ResponseMessage<Node> rNode = ObjectCatalog.GetNode(id);
            if (!rNode.ResultInfo.IsSuccess)
                return new ResponseMessage<DsiNode>(rNode);
            DsiNode rDsiNode = (DsiNode)rNode.ResponseData;
            if (validMajorRevs.IsNotNull())
                rDsiNode.m_validMajorRevs = new HashSet<int>(validMajorRevs);

            // The revision search prefers the exact ID, then one with the same version in another
            // config, then the highest allowed version, and keeps the ID when nothing is listed.
            // Example: for version 2.1 config 3, where the list has 1.5 config 3 and 2.1 config 1,
            // the ID becomes 2.1 config 1.
            if (logixLogicForBestRev)
            {
                List<DsiId> allIds;
                DsiId bestId = null;
                bool keepConfig = rDsiNode.DsiXmlLimiting.ModulesByConfig.IsIdInRange(id);
                if (keepConfig)
                {
                    allIds = DsiId.GetAllRev(rDsiNode.DatabaseSearcher, id, true);
                }
                else
                {
                    allIds = DsiId.GetAllRevCfg(rDsiNode.DatabaseSearcher, id, true);
                }
                DsiId maxRev = new DsiId(new Version(0, 0), rDsiNode.DsiXmlLimiting.Brand, 0, 0);
                bool hasOriginalId = false;
                foreach (var possibleId in allIds)
                {
                    // Revisions whose major number fails the filter are ignored entirely, so they
                    // can't become the maximum or the same-version match.
                    if (!rDsiNode.m_validMajorRevs.IsNotNull() || rDsiNode.m_validMajorRevs.Contains(possibleId.Version.Major))
                    {
                        if (possibleId.Version > maxRev.Version)
                        {
                            maxRev = possibleId;
                        }
                        // Finding the exact ID ends the search, and the ID is kept as given.
                        if (possibleId.Equals(id))
                        {
                            hasOriginalId = true;
                            break;
                        }
                        if (possibleId.Version == id.Version)
                        {
                            bestId = possibleId;
                        }
                    }
                }
                if (!hasOriginalId)
                {
                    if (bestId.IsNotNull())
                    {
                        id = bestId;
                    }
                    else if (allIds.Count > 0)
                    {
                        id = maxRev; // This may or may not work depending on if the DB exists - no making a great deal of effort here...
                    }

                }
            }


            try
            {
                // Runs through LoadConfigurationData(ModuleId) below, which rebuilds the node's
                // ports from this ID.
                ResultInfo rInfo = rDsiNode.LoadConfigData(id);
                if (!rInfo.IsSuccess)
                    return new ResponseMessage<DsiNode>(rInfo);
                // Don't bother testing the connection here - the caller will have to initialize/go online to make known to CIP Files anyway
            }
            catch (Exception e)
            {
                rDsiNode.Dispose();
                return new ResponseMessage<DsiNode>(new ExceptionResult(e));
            }
            return new ResponseMessage<DsiNode>(rDsiNode, DateTime.UtcNow);
        }

        /// <summary>
        /// A non-DSI ID or the wrong brand throws ArgumentException, while an ID that fails
        /// IsCompatiblePrimaryModule returns an error result. All three checks happen before the
        /// node is touched.
        /// </summary>
        protected override ResultInfo LoadConfigurationData(ModuleId id)
        {
            DsiId primary = id as DsiId;
            if (primary == null) throw new ArgumentException("ID must be a DSI ID", "id");
            if (((DsiId)id).BrandCode != this.DsiXmlLimiting.Brand) throw new ArgumentException("ID must have proper brand code: " + this.DsiXmlLimiting.Brand, "id");
            if (!this.IsCompatiblePrimaryModule(id))
            {
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.InvalidID_Header, Properties.Resources.InvalidId_Message));
            }

            ResponseMessage<Module> rModule = Module.Create(id, this);
            if (!rModule.ResultInfo.IsSuccess) return rModule.ResultInfo;
            Module moduleInitial = rModule.ResponseData;

            // The node is cleared before the new module is placed, so from here on any failure
            // leaves the node holding only this module.
            this.Element_Clear(this);
            bool isAccessory = this.DsiXmlLimiting.AccessoryModules.IsIdInRange((DsiId)id);
            // Accessory IDs go on port 5 and all others on port 0, the same choice the
            // stored-config load and the upload make when picking the primary port.
            this.Element_SetAt(this, isAccessory ? 5 : 0, moduleInitial);
                        moduleInitial.InitializeChildren();
            this.PrimaryModule = moduleInitial;
            this.UpdatePorts();

            // Hands DsiId.GetAllRevCfg for this ID to ThreadInvoker.BeginInvoke without waiting
            // for it or using its result.
            ThreadInvoker.BeginInvoke<IDatabaseSearcher, DsiId, bool, List<DsiId>>(DsiId.GetAllRevCfg, base.DatabaseSearcher, (DsiId)id, false);

            var initResult = moduleInitial.DataInitResult;
            // A failed data init is returned after the node was rebuilt, so the module stays in
            // place.
            if (!initResult.IsSuccess) return moduleInitial.DataInitResult;

            IDsiHostInfo hostInfo;
            if (this.PrimaryModule.Data_TryGetValue<IDsiHostInfo>(out hostInfo)) {
                // When the host requires a first peripheral, one is added only if exactly one
                // candidate exists, using that candidate's first valid add. Zero or several
                // candidates leave the node as is and still succeed. A failed displace is
                // returned.
                if (hostInfo.RequiredFirstPeriph) {
                    ResultInfo rInfo;

                    ResponseMessage<List<IDsiAddPeripheralInfo>> rNewModList = ModuleManagement.GetNewPeripherals();
                    // All others will fail, and if they're all optional (e.g. if you just move a to b), so what?  Why fail?
                    if (rNewModList.ResultInfo.IsSuccess && rNewModList.ResponseData.Count == 1) {
                        rInfo = this.ModuleManagement.DoDisplace(rNewModList.ResponseData[0].ValidAdds.First());
                        if (!rInfo.IsSuccess) return rInfo;
                    }
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The store is marked V1 compatible unless host info reports IsPf520_Single or the catalog
        /// marks the device as multidrive. With no primary module or no host info it stays
        /// compatible.
        /// </summary>
        public override MelvizaNodeStore GetNewConfigObj() {
            MelvizaNodeStore nodeStore = new DsiNodeManagerConfigDataV2();
            ((DsiNodeManagerConfigDataV2)nodeStore).IsV1Compatible = true;
            IDsiHostInfo hostInfo;
            if (this.PrimaryModule.IsNotNull() && this.PrimaryModule.Data_TryGetValue<IDsiHostInfo>(out hostInfo)) {
                ((DsiNodeManagerConfigDataV2)nodeStore).IsV1Compatible &= !hostInfo.IsPf520_Single;
                if (hostInfo.CatalogData.IsNotNull())
                    ((DsiNodeManagerConfigDataV2)nodeStore).IsV1Compatible &= !hostInfo.CatalogData.IsMultidrive;
            }
            return nodeStore;
        }

        /// <summary>
        /// RealPorts maps each port number to an index in modules, filled in ascending port order.
        /// Example: ports 0, 2 and 5 give RealPorts {0→0, 2→1, 5→2} and modules in that order.
        /// PrimaryPort and ConnectedPort are -1 when unset.
        /// </summary>
        protected override void SaveConfigData(out MelvizaNodeStore data, out List<Module> modules) {
            modules = new List<Module>();
            DsiNodeManagerConfigDataV2 dsiConfig = new DsiNodeManagerConfigDataV2() {
                RealPorts = new Dictionary<int, int>(), PrimaryPort = this.GetPort(this.PrimaryModule), ConnectedPort = this.GetPort(this.ConnectedModule),
                IsV1Compatible = true,
                ValidMajorRevs = m_validMajorRevs
            };
            // Here V1 compatibility depends only on whether the primary module is an accessory;
            // the primary ID must be a DsiId for this cast.
            if (this.PrimaryModule.IsNotNull())
                dsiConfig.IsV1Compatible = !this.DsiXmlLimiting.AccessoryModules.IsIdInRange((DsiId)this.PrimaryModule.ModuleID);

            List<int> usedPorts = this.SubElements.Keys.ToList();
            usedPorts.Sort();
            SubElement item;
            foreach (var id in usedPorts) {
                item = this.SubElements[id];
                dsiConfig.RealPorts[item.Index] = modules.Count;
                // A non-Module sub-element is added as null, which still keeps the indices in
                // RealPorts aligned with the list.
                modules.Add(item as Module);
            }
            data = dsiConfig;
        }

        /// <summary>
        /// Blocks a full upload when the base refuses it, or when a successful opening read of the
        /// support bits shows BootMode. A failed read or missing device info does not block it.
        /// </summary>
        public override bool CanUploadFull {
            get {
                bool baseRes = base.CanUploadFull;
                if (!baseRes) return false;
                IDsiDeviceInfo devInfo;
                if (base.PrimaryModule.Data_TryGetValue(out devInfo)) {
                    if (UpdateValue.OpeningRead<DsiSupportBits>(devInfo.SupportBits, MessagePriority.Normal).ResultInfo.IsSuccess && devInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootMode)) {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Clears and refills from SubElements; every path that changes sub-elements calls it
        /// afterwards so that Ports agrees with them.
        /// </summary>
        private void UpdatePorts() {
            m_ports.Clear();
            foreach (var port in this.SubElements)
                m_ports[(byte)port.Key] = port.Value as Module;
        }

        /// <summary>
        /// DsiXmlLimiting is built from the XML first, before the helper objects are created with
        /// this node; every ID classification member relies on it being set.
        /// </summary>
        protected override InitResult Initialize(XmlNode xmlNode)
        {
            this.DsiXmlLimiting = new DsiXmlLimiting(xmlNode);
            this.ModuleManagement = new DsiPortManagement(this);
            this.StatusFeedback = new DsiStatusFeedback(this);
            this.Control = new DsiControl(this);
            this.CommandReference = new DsiCommandReference(this);
            return new InitResult(DsiModuleData.Version1, 0);
        }

        /// <summary>
        /// Rebuilds the ports from a V2 store and keeps module objects where it can: the same
        /// object or a compatible ID is restored, anything else is added as new. Ports missing from
        /// the store, or holding hidden devices, are removed. The method returns TotalInitResult
        /// after all modules are initialized.
        /// </summary>
        protected override ResultInfo LoadConfigurationData(MelvizaNodeStore loadObject, List<Module> modules, LoadConfigOptions options) {
            DsiNodeManagerConfigDataV2 dsiConfig = (DsiNodeManagerConfigDataV2)loadObject;
            if (dsiConfig.ValidMajorRevs.IsNotNull()) {
                m_validMajorRevs = dsiConfig.ValidMajorRevs;
            }
            // Only when wholly offline with PreserveConnectedComm set. The connected module's ID
            // and port are remembered so that the matching port can be found again after the
            // rebuild.
            if (this.Connection.IsWhollyOffline() && this.Options.HasBit(DsiNodeOptions.PreserveConnectedComm)) {
                this.SavedConnection.LastConnection = null; // Must do this so that we don't startup a timer that will conflict.
            }
            int oldPort;
            byte oldConnPort = 0;
            DsiId oldConnId = null;
            if (this.Connection.IsWhollyOffline() && this.Options.HasBit(DsiNodeOptions.PreserveConnectedComm) && this.ConnectedModule.IsNotNull()) {
                oldConnId = (DsiId)this.ConnectedModule.ModuleID;
                oldConnPort = (byte)this.GetPort(this.ConnectedModule);
            }

            Module storeModule;
            // The primary module's brand is checked before any change and a wrong brand throws. A
            // store without an entry for its PrimaryPort skips this check.
            if (dsiConfig.RealPorts.ContainsKey(dsiConfig.PrimaryPort)) {
                storeModule = modules[dsiConfig.RealPorts[dsiConfig.PrimaryPort]];
                if (((DsiId)storeModule.ModuleID).BrandCode != this.DsiXmlLimiting.Brand)
                    throw new ArgumentException("ID of PrimaryModule must have proper brand code: " + this.DsiXmlLimiting.Brand, "loadObject");
            }
            try {
                NodeInfo thisNodeInfo = NodeInfo.Create(this, null).ResponseData;
                // A copy of the current ports; each entry is removed as its port is reloaded, so
                // what is left at the end are the ports to delete.
                Dictionary<byte, Module> oldPorts = new Dictionary<byte, Module>(this.Ports);

                Module oldModToSet;
                // Port 5 counts as the primary for the compatibility check when the store has it;
                // the PrimaryModule assignment below still uses the stored PrimaryPort.
                byte primaryPort = dsiConfig.RealPorts.ContainsKey(5) ? (byte)5 : (byte)0;
                while (thisNodeInfo.CurrentCondition.Count > 0) thisNodeInfo.TemporaryRemove(thisNodeInfo.CurrentCondition.Keys.First());
                foreach (var normalItem in dsiConfig.RealPorts) {
                    storeModule = modules[normalItem.Value];

                    // An incompatible primary module returns an error result at once, without
                    // removing the leftover ports or raising the event.
                    if (normalItem.Key == primaryPort && !this.IsCompatiblePrimaryModule(storeModule.ModuleID)) {
                        return new ResultInfo(new ResultInfoErrorText(Properties.Resources.InvalidID_Header, Properties.Resources.InvalidId_Message));
                    }

                    // Hidden devices are skipped, so their port stays in oldPorts and any old
                    // module there is deleted below.
                    if (!this.DsiXmlLimiting.IsDeviceHidden((DsiId)storeModule.ModuleID)) {
                        oldPorts.TryGetValue((byte)normalItem.Key, out oldModToSet);
                        this.Element_SetAt(this, normalItem.Key, storeModule);
                        // Same object: the device is restored on its own port. Compatible ID:
                        // restored with the new module. Otherwise it counts as a new add, which
                        // decides what listeners see in ChangedPorts.
                        if (RefEqualityExtensions.RefEquals(oldModToSet, storeModule))
                            thisNodeInfo.RestoreDevice((byte)normalItem.Key, (byte)normalItem.Key);
                        else if (oldModToSet.IsNotNull() && this.AreIdsCompatible(oldModToSet.ModuleID, storeModule.ModuleID))
                            thisNodeInfo.RestoreDevice((byte)normalItem.Key, storeModule);
                        else
                            thisNodeInfo.Add((byte)normalItem.Key, storeModule);
                        if (normalItem.Key == dsiConfig.PrimaryPort) this.PrimaryModule = storeModule;
                        if (normalItem.Key == dsiConfig.ConnectedPort) this.ConnectedModule = storeModule;
                        oldPorts.Remove((byte)normalItem.Key);
                    }
                }
                // Now delete the remainder.
                foreach (var item in oldPorts.Keys) {
                    this.Element_Remove(this, item);
                }

                thisNodeInfo.DeleteRemainder();
                this.UpdatePorts();
                // Every module is initialized with a progress task that has no callbacks; failures
                // surface through TotalInitResult.
                this.InitAllModules(new ProgressTask(null, null));

                if (oldConnId.IsNotNull()) {
                    // GetMatchingPort keeps the old port if it still holds a compatible module,
                    // else takes the first compatible port; with none it returns -1, and the
                    // connected module becomes null.
                    oldPort = GetMatchingPort(oldConnPort, oldConnId);
                    this.ConnectedModule = GetPort(oldPort);
                }

                this.m_portsChangedEvent.Invoke(this, new PortsChanged(thisNodeInfo.ChangedPorts));
            }
            catch (Exception e) {
                if (logger.IsErrorEnabled) logger.Error("Unexpected exception: LoadConfigData2", e);
                return new ExceptionResult(e);
            }

            return this.TotalInitResult;
        }

        /// <summary>
        /// Compatible only when both nodes use exactly the same port numbers and each port's
        /// ModuleID compares equal under the ModuleId != operator. The two loops cover ports
        /// present on only one side.
        /// </summary>
        protected override ReconnectType GetCompatibility(INode other) {
            DsiNode otherAsNode = (DsiNode)other;
            Module portToCheck;
            foreach (var item in this.Ports) {
                if (!otherAsNode.Ports.TryGetValue(item.Key, out portToCheck))
                    return ReconnectType.NotCompatible;
                if (portToCheck.ModuleID != item.Value.ModuleID)
                    return ReconnectType.NotCompatible;
            }
            foreach (var item in otherAsNode.Ports) {
                if (!this.Ports.TryGetValue(item.Key, out portToCheck))
                    return ReconnectType.NotCompatible;
                if (portToCheck.ModuleID != item.Value.ModuleID)
                    return ReconnectType.NotCompatible;
            }

            return ReconnectType.Compatible;
        }

        /// <summary>
        /// Needs a successful read check and a non-offline state. The current ports are recorded as
        /// removals before the node is cleared, so listeners see old ports leave and uploaded ones
        /// arrive.
        /// </summary>
        protected override ResponseMessage UploadConfigData(LongTaskData taskData) {
            CanWorkResult strCanWork = this.CanRead();
            if (!strCanWork.IsSuccess) {
                return new ResponseMessage(null, strCanWork, DateTime.UtcNow);
            }
            else if (strCanWork.CanWork == CanWork.Offline) {
                return new ResponseMessage(null, new ResultInfo(CommonStrings.OfflineUploadError()), DateTime.UtcNow);
            }

            IDsiNodeTranslator translator = this.Translator as IDsiNodeTranslator;
            ResultInfo resInfo = ResultInfo.GetSuccessResult();
            ResponseMessage<List<byte>> rReadPorts;
            ResponseMessage<int> rReadConnectedPort;
            ResponseMessage<ModuleId> rReadId;
            ResponseMessage<Module> rReadMod;
            IList<ProgressTask> tasks;
            Module newMod;
            int start;
            IDsiDeviceInfo devInfo;
            IDsiHostInfo hostInfo;
            PortsChanged changedPorts = new PortsChanged();
            foreach (var item in this.Ports) {
                changedPorts.ChangedPorts.Add(new PortChange(item.Key, (DsiId)item.Value.ModuleID, -1, null));
            }
            // Clearing happens outside the try, so the finally block raises the event on every
            // exit after this point, including failures and cancels.
            this.Element_Clear(this);
            try {
                rReadPorts = translator.GetPorts();
                if (!rReadPorts.ResultInfo.IsSuccess) {
                    return rReadPorts;
                }
                // A successful port read can still carry a message. The user then answers a modal
                // Yes/No dialog, and No cancels the upload.
                if (rReadPorts.ResultInfo.ErrorMessage.Message != string.Empty) {
                    ResultInfoForm errorForm = new ResultInfoForm(rReadPorts.ResultInfo, Properties.Resources.ContinueWithoutPorts_Question, ResultMessageBoxButtons.YesNo);
                    DialogResult diaResult = errorForm.ShowDialog();
                    if (diaResult == DialogResult.No) {
                        return new ResponseMessage(null, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
                    }
                }
                rReadConnectedPort = translator.GetConnectedPort();
                if (!rReadConnectedPort.ResultInfo.IsSuccess) {
                    return rReadConnectedPort;
                }
                // If the device reports port 5, it is the primary port; otherwise port 0 is.
                bool isAccessory = rReadPorts.ResponseData.Contains(5);
                byte primaryPort = isAccessory ? (byte)5 : (byte)0;
                // Accessory ports don't cost much
                List<uint> ratios = new List<uint>();
                // Progress weights: the primary port gets 100 and the others 20. For ports [0, 5]
                // in accessory mode, port 0 gets 100 and port 5 gets 20; for ports [0, 1, 2] the
                // weights are 100, 20 and 20.
                foreach (var item in rReadPorts.ResponseData) {
                    if (isAccessory) {
                        ratios.Add(item == 5 ? 20U : 100U);
                    }
                    else {
                        ratios.Add(item == 0 ? 100U : 20U);
                    }
                }
                tasks = taskData.ProgressTask.CreateSubTasks(ratios);
                for (start = 0; start < rReadPorts.ResponseData.Count; start++) {
                    if (taskData.ProgressTask.Cancel) {
                        return new ResponseMessage(null, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
                    }

                    byte item = rReadPorts.ResponseData[start];
                    // A failed ID read aborts the upload with the port number and connection path
                    // in the message.
                    rReadId = translator.GetID(item);
                    if (!rReadId.ResultInfo.IsSuccess) {
                        return new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantMakeId_Header, String.Format(Properties.Resources.CantMakeID, item.ToString(), this.Translator.Connection.ConnectionPath))), DateTime.UtcNow);
                    }
                    // Hidden devices are skipped before any module is built, so their progress
                    // sub-task is never used.
                    if (this.DsiXmlLimiting.IsDeviceHidden((DsiId)rReadId.ResponseData)) {
                        continue;
                    }

                    if (item == primaryPort && !this.IsCompatiblePrimaryModule(rReadId.ResponseData)) {
                        return new ResponseMessage(taskData.UserToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.InvalidID_Header, Properties.Resources.InvalidId_Message)), DateTime.UtcNow);
                    }
                    
                    // Each module reports its progress to the sub-task at the same index as its
                    // port in the reported list.
                    rReadMod = Module.Create(rReadId.ResponseData, this, tasks[start]);
                    if (!rReadMod.ResultInfo.IsSuccess) {
                        return new ResponseMessage(null, rReadMod.ResultInfo, DateTime.UtcNow);
                    }
                    newMod = rReadMod.ResponseData;
                    // The primary and connected modules are set as soon as their ports are read,
                    // and UpdatePorts runs on each pass so Ports stays current while the loop goes
                    // on.
                    this.Element_SetAt(this, item, newMod);
                    changedPorts.ChangedPorts.Add(new PortChange(-1, null, item, (DsiId)newMod.ModuleID));
                    if (item == primaryPort)
                        this.PrimaryModule = newMod;
                    if (item == rReadConnectedPort.ResponseData)
                        this.ConnectedModule = newMod;

                    this.UpdatePorts();

                    // Included primarily to kick off the DB Checker
                    newMod.InitializeChildren();

                    if (taskData.ProgressTask.Cancel) {
                      return new ResponseMessage(null, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
                    }
                    else if (!newMod.DataInitResult.IsSuccess) {
                      return new ResponseMessage(null, newMod.DataInitResult, DateTime.UtcNow);
                    }

                    // If drivePort was boot mode, don't upload the children - issue discovered in very early testing as the children were wrong
                    // so with the new dynamic leaf nodes - we just don't initialize them
                    if (item == primaryPort && base.PrimaryModule.Data_TryGetValue(out devInfo) && UpdateValue.OpeningRead<DsiSupportBits>(devInfo.SupportBits, MessagePriority.Normal).ResultInfo.IsSuccess && devInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootMode)) {
                        break;
                    }
                    // Hands GetAllRevCfg for this module's ID to ThreadInvoker.BeginInvoke without
                    // waiting for it or using its result.
                    ThreadInvoker.BeginInvoke<IDatabaseSearcher, DsiId, bool, List<DsiId>>(DsiId.GetAllRevCfg, base.DatabaseSearcher, (DsiId)rReadId.ResponseData, false);
                }
                if (taskData.ProgressTask.Cancel) {
                  return new ResponseMessage(null, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
                }
                // Rebuild ports in case a child was invalidate and went offline
                this.UpdatePorts();
                // After the loop the node must have a primary module of the limiting brand that
                // carries host info; otherwise an error is returned.
                if (this.PrimaryModule == null) {
                    return new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText(Properties.Resources.IllegalConfiguration_Header, Properties.Resources.NoHost_Message)), DateTime.UtcNow);
                }
                else if (((DsiId)base.PrimaryModule.ModuleID).BrandCode != this.DsiXmlLimiting.Brand) {
                    return new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText(Properties.Resources.InvalidID_Header, Properties.Resources.InvalidId_Message)), DateTime.UtcNow);
                }

                if (!this.PrimaryModule.Data_TryGetValue(out hostInfo)) {
                    return new ResponseMessage(null, new ResultInfo(new ResultInfoErrorText(Properties.Resources.IllegalConfiguration_Header, Properties.Resources.NoHost_Message)), DateTime.UtcNow);
                }
            }
            catch (Exception ex) {
                if (logger.IsErrorEnabled) logger.Error("Unexpected exception: UploadConfigData", ex);
                return new ResponseMessage(null, new ExceptionResult(ex), DateTime.UtcNow);
            }
            finally {
                // Runs on every exit from the try, so listeners always get the removals plus
                // whatever ports were added before the stop.
                this.m_portsChangedEvent.Invoke(this, changedPorts);
            }

            return new ResponseMessage(null, resInfo, DateTime.UtcNow);
        }















        #region Clone / Clear Old Stuff

        /// <summary>
        /// Returns a new, empty DsiNode; this method copies no configuration.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiNode();
        }


        #endregion

        /// <summary>
        /// StatusFeedback, CommandReference and Control are assigned only in Initialize.
        /// </summary>
        public IDsiStatusFeedback StatusFeedback { get; private set; }
        public IDsiCommandReference CommandReference { get; private set; }
        public IDsiControl Control { get; private set; }
        /// <summary>
        /// Null when the translator does not implement IDsiNodeTranslator.
        /// </summary>
        internal IDsiNodeTranslator NodeMgrTranslator { [DebuggerStepThrough]get { return this.Translator as IDsiNodeTranslator; } }

        /// <summary>
        /// Throws without a base cache. A port whose module has its own base cache is reset from
        /// it. Otherwise it copies the saved config of the module on the same port of the base
        /// node, if that module is compatible and has no child cache. It returns the ports that
        /// were reset; other ports are left alone.
        /// </summary>
        public ResponseMessage<IEnumerable<byte>> ResetCompatibleModuleDataFromBaseCache() {
            List<byte> portsReset = new List<byte>();
            if (this.BaseCache == null) throw new InvalidOperationException("No Base Cache");
            Module baseModule;
            foreach (var port in this.Ports) {
                if (port.Value.BaseCache != null) {
                    port.Value.ResetConfigDataFromBaseCache(LoadConfigOptions.DoNotCallOnConfigLoadingStatic | LoadConfigOptions.DoNotCallChildInitializeForRefresh);
                    portsReset.Add(port.Key);
                }
                else if ((this.BaseCache as DsiNode).Ports.TryGetValue(port.Key, out baseModule) && this.AreModulesCompatible(port.Value, baseModule) && baseModule.ChildCache == null) {
                    port.Value.LoadConfigData(baseModule.SaveConfigData(SaveConfigOptions.None), LoadConfigOptions.None);
                    portsReset.Add(port.Key);
                }
            }
            return new ResponseMessage<IEnumerable<byte>>(portsReset, DateTime.UtcNow);
        }

        /// <summary>
        /// Throws when this port is empty, then asks the other node for the port that best matches
        /// this port's module ID.
        /// </summary>
        public int GetMatchingPortInOtherNode(IDsiNode otherNode, byte thisPort) {
            Module thisModule = this.GetPort(thisPort);
            if (thisModule.IsNull()) throw new ArgumentOutOfRangeException("thisPort", "GetMatchingPortInOtherNode can only work with ports that currently exist in this Node");
            return ((DsiNode)otherNode).GetMatchingPort(thisPort, (DsiId)thisModule.ModuleID);
        }

        /// <summary>
        /// Prefers the same port number when it holds a compatible module, then the first
        /// compatible port found in Ports, and returns -1 when none matches. Example: a family 0x2A
        /// device moved from port 1 to port 3, with port 1 now holding family 0x10, gives 3. The
        /// given ID is always the first argument, so its range decides the compatibility rule.
        /// </summary>
        private int GetMatchingPort(byte oldPort, DsiId id) {
            Module oldModule = this.GetPort(oldPort);
            if (oldModule.IsNotNull() && this.AreIdsCompatible(id, (DsiId)oldModule.ModuleID)) return oldPort;
            foreach (var item in this.Ports) {
                if (this.AreIdsCompatible(id, (DsiId)item.Value.ModuleID)) return item.Key;
            }
            return -1;
        }

        /// <summary>
        /// Each port module with router data is refreshed with ForceUpdate before its network is
        /// read.
        /// </summary>
        public List<NodeAddress> GetNodeAddresses() {
            List<NodeAddress> rAddresses = new List<NodeAddress>();
            IDsiRouter router;
            foreach (var port in this.Ports.Values) {
                if (port.Data_TryGetValue(out router)) {
                    router.ForceUpdate();
                    switch (router.Network) {
                        case NetworkType.EthernetIP:
                            // An EthernetIP router without an address is skipped, and the four
                            // bytes are copied into a new IPv4Address. ControlNet and DeviceNet
                            // use the single-byte address, and any other network type adds
                            // nothing.
                            if (router.IPAddress == null) continue;
                            IPv4Address addr = new IPv4Address { IPAddressByte0 = router.IPAddress.IPAddressByte0, IPAddressByte1 = router.IPAddress.IPAddressByte1, IPAddressByte2 = router.IPAddress.IPAddressByte2, IPAddressByte3 = router.IPAddress.IPAddressByte3 };
                            rAddresses.Add(new NodeAddress(NodeAddress.EthernetIPNodeTypeGuid, addr));
                            break;
                        case NetworkType.ControlNet:
                            rAddresses.Add(new NodeAddress(NodeAddress.ControlNetNodeTypeGuid, router.SingleByteAddress));
                            break;
                        case NetworkType.DeviceNet:
                            rAddresses.Add(new NodeAddress(NodeAddress.DeviceNetNodeTypeGuid, router.SingleByteAddress));
                            break;
                    }
                }
            }

            return rAddresses;
        }
        /// <summary>
        /// Creates language databases by writing each language to the device, resetting it and
        /// waiting for the reconnect. The original language is then written back with one more
        /// reset. It needs an online translator and returns success at once when there is nothing
        /// to create.
        /// </summary>
        public override ResultInfo CreateLanguageDbs(LongTaskData taskData, BRIROTO.DataModel.DbLanguagesToCreate langs, bool forceRecreate, bool recreateCurrentLang) {
            m_DbCreateTask = taskData;
            if (langs == BRIROTO.DataModel.DbLanguagesToCreate.None && !recreateCurrentLang) {
                return ResultInfo.GetSuccessResult();
            }
            if (!this.Translator.Connection.IsOnline) {
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.CannotCreateDatabases, Properties.Resources.MustBeOnline));
            }
            // Builds a fresh node on the same connection with a full config upload and delegates
            // to it with recreateCurrentLang false, so this recursion stops after one level.
            if (recreateCurrentLang) {
                // Make a new node just to be safe
                CommNodeCreator nCreator = new CommNodeCreator();
                ResponseMessage<INode> rNewNode = nCreator.CreateNode(taskData, null, (CommConnection)this.Translator.Connection, Guid.Empty, ForceReloadOptions.FullConfigUpload);
                if (!rNewNode.ResultInfo.IsSuccess) return rNewNode.ResultInfo;
                return rNewNode.ResponseData.CreateLanguageDbs(taskData, langs, forceRecreate, false);
            }

            DeviceLanguage.IDsiDeviceLanguageClass devLang;
            // Without language data on the primary module there is no work, and success is
            // returned.
            if (!this.PrimaryModule.Data_TryGetValue(out devLang)) return ResultInfo.GetSuccessResult();
            var curLang = devLang.Language.LastRead.Value_Data;
            List<StdDrvLanguage> langsToCreate = new List<StdDrvLanguage>();
            StdDrvLanguage newLang;
            // All: every available language except the current one. UILanguage: English when it is
            // available and not current, plus the language mapped from the UI culture LCID when
            // one exists, is not already listed and is not current. Any other value leaves the
            // list empty.
            if (langs == DbLanguagesToCreate.All) {
                langsToCreate = new List<StdDrvLanguage>(devLang.Language.AvailableLanguages);
                if (langsToCreate.Contains(curLang)) langsToCreate.Remove(curLang);
            }
            else if (langs == DbLanguagesToCreate.UILanguage) {
                if (curLang != StdDrvLanguage.English) {
                    if (devLang.Language.AvailableLanguages.Contains(StdDrvLanguage.English)) langsToCreate.Add(StdDrvLanguage.English);
                }
                if (DsiDisplayLanguage.TryGetLanguageForLcid(System.Globalization.CultureInfo.CurrentUICulture.LCID, out newLang) && !langsToCreate.Contains(newLang) && newLang != curLang)
                {
                    langsToCreate.Add(newLang);
                }
            }
            // Unless forced, languages already in the display-language data's AvailableLanguages
            // are dropped from the list.
            if (!forceRecreate) {
                IDsiDisplayLanguage dispLangData;
                if (!this.PrimaryModule.Data_TryGetValue(out dispLangData))
                    return new ResultInfo(new ResultInfoErrorText(Properties.Resources.CannotCreateDatabases, Properties.Resources.FailedToAccessLanguageData));
                var origList = new List<StdDrvLanguage>(langsToCreate);
                foreach (var item in origList) {
                    if (dispLangData.AvailableLanguages.Contains(item)) {
                        langsToCreate.Remove(item);
                    }
                }
            }
            if (langsToCreate.Count == 0) return ResultInfo.GetSuccessResult();
            IDsiDriveNetworkIo netIo;
            // Refused while the network status Active bit is set, because each language needs a
            // device reset.
            if (this.PrimaryModule.Data_TryGetValue(out netIo)) {
                netIo.StatusBits.ReadSource.SynchronousRead(MessagePriority.Normal);
                if (netIo.StatusBits.LastRead.Value_Data.IsBitSetUInt16(DsiNetworkStatuses.Active)) {
                    return new ResultInfo(new ResultInfoErrorText(Properties.Resources.CannotCreateDatabases, Properties.Resources.CantResetWithDriveRunning));
                }
            }

            ResultInfo rReturn = ResultInfo.GetSuccessResult();
            // One weight of 100 per language plus 5 for the restore step. With two languages the
            // weights are [100, 100, 5], so the restore step is about 2.4 percent of the bar.
            List<uint> percents = new List<uint>();
            foreach (var item in langsToCreate) {
                percents.Add(100);
            }
            // Add the 5% for original language write
            percents.Add(5);
            var tasks = taskData.ProgressTask.CreateSubTasks(percents);

            try {
                for (int start = 0; start < langsToCreate.Count; start++) {
                    newLang = langsToCreate[start];
                    // Reconnect progress for this language goes to its own sub-task through
                    // m_DbCreateTask.
                    m_DbCreateTask = new LongTaskData(tasks[start], taskData);
                    // langsToCreate can never contain the current language
                    if (newLang == curLang) continue;

                    // A failed language write stops the loop, but the finally block still restores
                    // the original language unless the task was canceled.
                    rReturn = devLang.Language.SynchronousWrite(newLang, MessagePriority.Normal).ResultInfo;
                    if (!rReturn.IsSuccess) break;

                    // Reset before the handlers are hooked, so WaitOne waits for this reconnect
                    // and not for a signal left over from an earlier one.
                    dbCreateFinished.Reset();
                    // Make the reconnect handler only ask for the firstbyte
                    this.ManageConnection.ReloadOptions = ForceReloadOptions.ReloadFirstByte;

                    // Hooked before ForceReconnect so that the finishing event can't be missed.
                    this.ManageConnection.ReconnectFinishing += new EventHandler<ReconnectReply>(ManageConnection_ReconnectFinishing);
                    IDsiFaults fltData;
                    if (this.PrimaryModule.Data_TryGetValue(out fltData)) {
                        // Reconnection is held off until the device info's TestConnection
                        // succeeds, with a 15-second TimeSpan passed along.
                        this.ManageConnection.DelayReconnectUntilSuccess(fltData.DeviceInfo.TestConnection, new System.TimeSpan(0, 0, 15));
                        // A failed reset does not stop the loop, but its result stays in rReturn,
                        // because the finally block only overwrites a successful result.
                        rReturn = fltData.FaultService.SynchronousWrite(DsiFaultService.ResetDevice, MessagePriority.User).ResultInfo;
                    }

                    this.ManageConnection.ForceReconnect();


                    taskData.ProgressTask.UpdateCompletion(string.Format(Properties.Resources.CreatingLanguageDatabase, StdDrvHelper.ToLocalString(newLang)));
                    this.ManageConnection.ReconnectTask.TaskData.ProgressTask.Update += new EventHandler<ProgressUpdateInfo>(ReconnectProgressTask_Update);
                    // Wait until we're done.
                    dbCreateFinished.WaitOne();
                    this.ManageConnection.ReconnectFinishing -= new EventHandler<ReconnectReply>(ManageConnection_ReconnectFinishing);
                    this.ManageConnection.ReconnectTask.TaskData.ProgressTask.Update -= new EventHandler<ProgressUpdateInfo>(ReconnectProgressTask_Update);
                    // Reload options go back to DoNotReloadConfig after each language so that
                    // later reconnects don't reload only the first byte.
                    this.ManageConnection.ReloadOptions = ForceReloadOptions.DoNotReloadConfig;
                    // Returning here still runs the finally block, which sees the cancel and skips
                    // restoring the original language.
                    if (taskData.ProgressTask.Cancel) return ResultInfo.GetCanceledResult();
                }
            }
            finally {
                // Speed is the only real reason we write the language back before creating the DBs - so keep with that motif with dangling penalty
                // Make sure we don't try to change this back if we bailed out
                if (!taskData.ProgressTask.Cancel) {
                    taskData.ProgressTask.UpdateCompletion(null);
                    // The last sub-task, the one with weight 5, receives the progress of the
                    // restore reconnect.
                    m_DbCreateTask = new LongTaskData(tasks[tasks.Count - 1], taskData);
                    devLang.Language.SynchronousWrite(curLang, MessagePriority.Normal); // Just ignore failures as we can't do anything about it anyway at this point
                    IDsiFaults fltData;
                    if (this.PrimaryModule.Data_TryGetValue(out fltData)) {
                        dbCreateFinished.Reset();
                        this.ManageConnection.ReconnectFinishing += new EventHandler<ReconnectReply>(ManageConnection_ReconnectFinishing);
                        this.ManageConnection.DelayReconnectUntilSuccess(fltData.DeviceInfo.TestConnection, new System.TimeSpan(0, 0, 15));
                        var rTemp = fltData.FaultService.SynchronousWrite(DsiFaultService.ResetDevice, MessagePriority.User).ResultInfo;
                        // Keeps the first failure: the restore reset result replaces rReturn only
                        // when rReturn is still a success.
                        if (rReturn.IsSuccess) rReturn = rTemp;
                        this.ManageConnection.ForceReconnect();

                        this.ManageConnection.ReconnectTask.TaskData.ProgressTask.Update += new EventHandler<ProgressUpdateInfo>(ReconnectProgressTask_Update);
                        // Wait until we're done.
                        dbCreateFinished.WaitOne();
                        this.ManageConnection.ReconnectFinishing -= new EventHandler<ReconnectReply>(ManageConnection_ReconnectFinishing);
                        this.ManageConnection.ReconnectTask.TaskData.ProgressTask.Update -= new EventHandler<ProgressUpdateInfo>(ReconnectProgressTask_Update);
                        this.ManageConnection.ReloadOptions = ForceReloadOptions.DoNotReloadConfig;
                    }
                }


            }
            return rReturn;
        }

        /// <summary>
        /// Hooked only around each wait in CreateLanguageDbs; it just releases the blocked thread.
        /// </summary>
        private void ManageConnection_ReconnectFinishing(object sender, ReconnectReply e)
        {
            dbCreateFinished.Set();
        }

        /// <summary>
        /// Forwards the reconnect progress to the current database sub-task. When the user cancels
        /// that sub-task, the reconnect task is canceled too, which ends the wait.
        /// </summary>
        private void ReconnectProgressTask_Update(object sender, ProgressUpdateInfo e) {
            if (m_DbCreateTask.IsNotNull()) {
                if (m_DbCreateTask.ProgressTask.Cancel) {
                    this.ManageConnection.ReconnectTask.CancelTask();
                }
                m_DbCreateTask.ProgressTask.UpdateCompletion(e.PercentDone, e.CurrentTask);
            }
        }

        /// <summary>
        /// Has catalog classification data
        /// </summary>
        internal bool Try_GetCatalogClassification(out string[] list) {
            return this.DsiXmlLimiting.Try_GetCatalogClassification(out list);
        }
    }
}
