using System;
using SELDALOR.DataAccessor;
using SELDALOR.Micro800Controller;
using SELDALOR.ProductVersion;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// The controller side that keeps the placed modules: it answers for the expansion slots of the
    /// controller's configuration (the DeviceInfo registered as CCWSingleton.Provider_DeviceInfo),
    /// attaches the I/O module manager to itself and registers itself as
    /// CCWSingleton.Provider_IOModuleKeeper, where the controller parts read it. It hands on the connected
    /// controller's online, state, download-done, upload-finished and build-began events and the configuration's
    /// changes; BeforeDownload, BeforeUpload and the project's open, close, export and import have no source in this
    /// code base (the Micro800 package raises them).
    /// </summary>
    public class ModuleKeeper : IModuleKeeper
    {
        public ModuleKeeper()
        {
            // Device info is read once, here. If it is null, configuration changes are never
            // forwarded, even if device info is registered later.
            IDeviceInfo deviceInfo = DeviceInfo;
            if (deviceInfo != null)
            {
                // Each lambda reads the event field when the device event fires, so handlers added
                // after construction are still reached.
                deviceInfo.CIPObjectDataChanged += (sender, e) => Raise(CIPObjectDataChanged);
                deviceInfo.ConfigurationRefreshed += (sender, e) => Raise(ConfigDataRefreshed);
            }

            // ConnectedController.Instance keeps these handlers, and through them this keeper, for
            // as long as it lives. Each new keeper adds its own set.
            ConnectedController.Instance.IsOnlineChanged += (sender, e) =>
            {
                EventHandler<OnlineStateChangeEventArgs> handler = OnlineStateChanged;
                if (handler != null)
                {
                    // The flag is read from the controller at raise time; the incoming args are
                    // not used.
                    handler(this, new OnlineStateChangeEventArgs(IsOnline));
                }
            };
            ConnectedController.Instance.ControllerStateChanged += (sender, e) =>
            {
                EventHandler<ControllerStateChangedEventArgs> handler = ControllerStateChanged;
                if (handler != null)
                {
                    // Args that are not an IControllerStateChange reach listeners as null.
                    handler(this, new ControllerStateChangedEventArgs(e as IControllerStateChange));
                }
            };
            ConnectedController.Instance.IsDownloadDone += (sender, e) => Raise(AfterDownload);
            ConnectedController.Instance.IsUploadingModeChanged += (sender, e) =>
            {
                // The cast throws for any other args. Only a finished upload raises AfterUpload;
                // the start of an upload raises nothing.
                if (((DownloadUploadChangeArgs)e).IsFinished)
                {
                    Raise(AfterUpload);
                }
            };
            ConnectedController.Instance.IsBuildBegan += (sender, e) => Raise(StartBuild);

            // This instance is not yet registered as Provider_IOModuleKeeper while the manager is
            // created, so the manager gets it through the argument.
            IOModuleMgr = IOModuleManagerCreator.CreateIOModuleManager(this);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_IOModuleKeeper, this);
        }

        public event EventHandler AfterDownload;

        public event EventHandler AfterUpload;

        public event EventHandler BeforeDownload;

        public event EventHandler BeforeUpload;

        public event EventHandler<ControllerStateChangedEventArgs> ControllerStateChanged;

        public event EventHandler<OnlineStateChangeEventArgs> OnlineStateChanged;

        public event EventHandler ProjectClosed;

        public event EventHandler ProjectExported;

        public event EventHandler ProjectImproted;

        public event EventHandler ProjectOpen;

        public event EventHandler ConfigDataRefreshed;

        public event EventHandler CIPObjectDataChanged;

        public event EventHandler StartBuild;

        public IIOModuleManager IOModuleMgr { get; private set; }

        /// <summary>
        /// Whether the project's controller is connected.
        /// </summary>
        public bool IsOnline
        {
            get { return ConnectedController.Instance.IsOnline; }
        }

        private static IDeviceInfo DeviceInfo
        {
            get { return CCWSingleton.Instance.GetDeviceInfo(); }
        }

        private static ExpansionIOConfig ExpansionConfig
        {
            get
            {
                IDeviceInfo deviceInfo = DeviceInfo;
                return deviceInfo == null ? null : deviceInfo.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);
            }
        }

        public string GetControllerCatalogName()
        {
            IDeviceInfo deviceInfo = DeviceInfo;
            return deviceInfo == null || deviceInfo.Controller == null ? null : deviceInfo.Controller.CatalogID;
        }

        public Version GetControllerFWOSVersion()
        {
            IDeviceInfo deviceInfo = DeviceInfo;
            if (deviceInfo == null || deviceInfo.Controller == null || deviceInfo.Controller.FWOSRevision == null)
            {
                return null;
            }

            // Only major and minor are set, so Build is -1, and 1.2 compares as less than 1.2.0.
            return new Version(deviceInfo.Controller.FWOSRevision.MajorRev, deviceInfo.Controller.FWOSRevision.MinorRev);
        }

        /// <summary>
        /// The product's version, as the module package checks read it.
        /// </summary>
        public Version GetCCWVersionInfo()
        {
            // Version.Parse throws if the product version string is not in version form.
            return Version.Parse(CCWProductVersion.GetVersion());
        }

        public bool IsEmptySlot(byte moduleID)
        {
            // This is also true when there is no expansion configuration or when the ID's category
            // is not INPUT.
            return FindModule(moduleID) == null;
        }

        public ushort GetModuleID(ushort slotId, ModuleType moduleType)
        {
            if (moduleType == ModuleType.EXPANSION_DEVICE)
            {
                return ExpansionIOConfig.GetNEOModuleID(slotId);
            }

            return IOModuleManager.GetModuleID(moduleType, slotId);
        }

        public bool GetDataAccessor(byte moduleID, out IConfigDataAccessor dataAccessor)
        {
            dataAccessor = FindModule(moduleID);
            return dataAccessor != null;
        }

        /// <summary>
        /// upModuleID is never set, and on a false return every ref keeps its value.
        /// </summary>
        public bool GetModuleInfoFromCCW(byte moduleID, ref ushort? upModuleID, ref ushort vendorID, ref ushort prodType, ref ushort prodCode, ref ushort revision, ref IConfigDataAccessor dataAccessor)
        {
            IOObjectExpansion module = FindModule(moduleID);
            if (module == null)
            {
                return false;
            }

            vendorID = module.ConfigElement.VendorID;
            prodType = module.ConfigElement.ProductType;
            prodCode = module.ConfigElement.ProductCode;
            revision = module.ConfigElement.SeriesRev;
            dataAccessor = module;
            return true;
        }

        public ushort GetModuleCount(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ModuleType moduleType)
        {
            ExpansionIOConfig config = ExpansionConfig;
            // Only expansion devices are counted; other types and a missing configuration give 0.
            if (moduleType != ModuleType.EXPANSION_DEVICE || config == null)
            {
                return 0;
            }

            return config.GetModuleCount(vendorID, prodType, prodCode, revision);
        }

        /// <summary>
        /// The expansion module whose ID (0x20 and its slot) is given; null for an empty slot.
        /// </summary>
        private static IOObjectExpansion FindModule(byte moduleID)
        {
            ExpansionIOConfig config = ExpansionConfig;
            // Only IDs whose category decodes to INPUT are looked up.
            if (config == null || IOModuleManager.GetCategoryFromModuleID(moduleID) != Categories.INPUT)
            {
                return null;
            }

            // A found object that is not an IOObjectExpansion counts as an empty slot.
            return config.FindModule(ExpansionIOConfig.GetSlotID(moduleID)) as IOObjectExpansion;
        }

        private void Raise(EventHandler handler)
        {
            // The delegate was copied into the parameter, so an unsubscription after the check
            // cannot make it null.
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
