/*
 * Keeps one in-memory working configuration of CIP objects for a single controller and moves it
 * between controller defaults, the connected device and a persisted object store. Initialize loads
 * the controller's default objects. UploadConfiguration and DownloadConfiguration run each
 * object's upload or download verbs through CIPConnectionWrapper.ExecuteAction in sequence-number
 * order, and Read and Write restore and save the list. The list, the dirty flag and the
 * DeviceInfoState are shared state guarded by internalLock_. Changes are announced through
 * lock-free event accessors and PropertyChanged. UpdateCommsData must run before anything that
 * reads CurrentLinkType, such as GetCommsObjects, DownloadConfiguration or ProposeCommsDownload.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Runtime.CompilerServices;
    using SELDALOR.IOFramework;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
    using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using SELDALOR.Logger;
    using System.Xml.Linq;

    /// <summary>
    /// Serializable, but the event delegates marked NonSerialized are left out of any serialized
    /// copy. The object is reachable both through the static Instance and as a provider registered
    /// with CCWSingleton by its constructor.
    /// </summary>
    [Serializable]
    public sealed class DeviceInfo : IDeviceInfo, System.IDisposable, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// The type initializer runs once, before the first use of DeviceInfo, so Instance exists
        /// before any caller reads it; building it also runs the instance constructor, which
        /// registers that object with CCWSingleton.
        /// </summary>
        static DeviceInfo()
        {
            Instance = new DeviceInfo();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Instance singleton property
        /// </summary>
        public static IDeviceInfo Instance
        {
            get;
            private set;  // prevents external assignment
        }

        /// <summary>
        /// The list every lookup, upload, download and persistence step works on. It starts empty,
        /// Initialize swaps in the controller's default objects and Uninitialize sets it to null.
        /// The public setter replaces it outright without taking internalLock_ or touching the
        /// dirty flag.
        /// </summary>
        private List<ICIPConfigObject> workingConfiguration = new List<ICIPConfigObject>();   // working configuration

        /// <summary>
        /// Each construction logs and creates the lock and error list. It then registers this
        /// object as the DeviceInfo service provider and, only if shell utilities are registered,
        /// as an event listener. Nothing here loads a configuration; Initialize must be called
        /// before the object is usable.
        /// </summary>
        public DeviceInfo()
        {
            Logger.InfoFormat("Constructing {0} - Thread ID: 0x{1:8X}", GetType().Name, Thread.CurrentContext.ContextID);
            // Created first because almost every later member locks on it, including the state
            // property that Initialize sets.
            this.internalLock_ = new object();
            this._downloadErrors = new List<string>();
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_DeviceInfo, this);
            // Shell utilities may not be registered yet; in that case listener registration is
            // skipped, and nothing else in this class registers the listener.
            ICCWShellUtilities svcUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (svcUtils != null)
            {
                svcUtils.RegisterToEventListener(this);
            }

        }

        /// <summary>
        /// Finalizer path: Dispose(false) only marks the object disposed, because the managed
        /// cleanup that clears Instance is skipped when isDisposing is false.
        /// </summary>
        ~DeviceInfo()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Runs the managed cleanup and suppresses the finalizer, so cleanup happens at most once
        /// per object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops. On the managed path SyncRoot and the
        /// static Instance are cleared under internalLock_. After disposal Instance returns null
        /// for every caller, including code in this class that goes through Instance, such as the
        /// serial-port lookup in UploadConfiguration.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (!this.disposed)
            {
                if (isDisposing)
                {
                    Logger.InfoFormat(".............DeviceInfo object disposed.............");
                    lock (this.internalLock_)
                    {
                        this.SyncRoot = null;
                        Instance = null;
                    }
                }

                this.disposed = true;
            }

        }

        /// <summary>
        /// Private alias for WorkingConfiguration. All internal lookups read through it, so
        /// whatever list the public setter stores is what FindObject, upload and download see next.
        /// </summary>
        private List<ICIPConfigObject> CurrentConfiguration
        {
            get { return WorkingConfiguration; }
        }

        public List<ICIPConfigObject> WorkingConfiguration
        {
            get { return this.workingConfiguration; }
            set { this.workingConfiguration = value; }
        }

        /// <summary>
        /// Holds only what UpdateCommsData last read from the device; GetCommsObjects,
        /// IsCurrentLinkType, DownloadConfiguration and ProposeCommsDownload all read its ClassCode
        /// and Instance.
        /// </summary>
        public CIPTypeInfo CurrentLinkType
        {
            get { return currLinkType_; }
        }

        public object SyncRoot { get; private set; }

        #endregion

        #region Fields
        /// <summary>
        /// Set once by Dispose; keeps cleanup from running twice.
        /// </summary>
        private bool disposed = false;

        // CIP objects
        private CIPTypeInfo currLinkType_;   // Link type for current connection

        // thread sync object
        private object internalLock_;

        // logging
        private static CCWLogger logger;

        /// <summary>
        /// Computed in Initialize: true only when the controller's firmware major revision is at
        /// least 7 and IsMicro810() is false. For example, major revision 8 gives true and 6 gives
        /// false. The value is passed to the shell's EnableDataValueUploadDownload.
        /// </summary>
        private bool SupportDataValueUploadDownload;

        /// <summary>
        /// Updated only when Initialize receives a non-null path; Write() and Read() with no
        /// argument use it.
        /// </summary>
        private string defaultPersistencePath_;  // Windows hive/path where data is persisted

        // Events
        [NonSerialized]
        private EventHandler<CIPObjectChangedEventArgs> CIPObjectDataChanged_;

        /// <summary>
        /// Each backing delegate here is changed only by the CompareExchange loops in its event
        /// accessors, apart from IsWorkingConfigDirtyChanged_, which Uninitialize sets to null
        /// directly.
        /// </summary>
        [NonSerialized]
        private EventHandler ConfigurationRefreshing_;

        [NonSerialized]
        private EventHandler CIPObjectsRefreshed_;

        [NonSerialized]
        private EventHandler ConfigurationRefreshed_;

        [NonSerialized]
        private EventHandler UPConfigurationRefreshed_;

        [NonSerialized]
        private EventHandler UnInitialized_;

        /// <summary>
        /// Raised by ModuleAutoDiscover during an upload when either the universal port sync or the
        /// expansion IO sync returns true.
        /// </summary>
        private EventHandler ModuleAutoDiscovered_;

        // This is the event raised after restoration of the Controller data from the State (.ccw) file
        private EventHandler ConfigurationRestored_;

        // Ddownload Error message
        private List<string> _downloadErrors;

        
        /// <summary>
        /// Changed only through the IsWorkingConfigDirty setter, which raises notifications only
        /// when the value actually flips.
        /// </summary>
        private bool isWorkingConfigDirty;  // Working Configuration is dirty
        private EventHandler IsWorkingConfigDirtyChanged_;

        /// <summary>
        /// Read and written under internalLock_ through CurrentDeviceInfoState;
        /// IsDevInfoStateDataReady reports true only while it is ManualDormant.
        /// </summary>
        private DeviceInfoState currDevState;

        #endregion

        #region Properties

        #region Logger

        /// <summary>
        /// Created lazily on first access and shared by all instances through the static field. The
        /// constructor reads this property first, so the static logger field is already set when
        /// ProposeCommsDownload, UpdateCommsData and UpdateEthernetConfiguration use the field
        /// directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        #endregion Logger

        #endregion
        #region Events

        /// <summary>
        /// The add and remove accessors here and on every other event in this class avoid a lock.
        /// Each reads the current delegate, builds the combined or reduced delegate, and stores it
        /// only if the field still holds what was read, retrying otherwise. If two threads add
        /// handlers A and B at once, one CompareExchange fails; that thread rereads the field, now
        /// holding the other handler, and combines with it, so neither handler is lost.
        /// </summary>
        public event EventHandler<CIPObjectChangedEventArgs> CIPObjectDataChanged
        {
            add
            {
                EventHandler<CIPObjectChangedEventArgs> assumed;

                EventHandler<CIPObjectChangedEventArgs> newHandler;

                do
                {
                    assumed = this.CIPObjectDataChanged_;

                    newHandler = (EventHandler<CIPObjectChangedEventArgs>)Delegate.Combine(assumed, value);
                }
                while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.CIPObjectDataChanged_, newHandler, assumed), assumed));
            }
            // Delegate.Remove returns the same list when the handler isn't subscribed and null
            // when the last handler is removed, so the loop also ends in those cases.
            remove
            {
                EventHandler<CIPObjectChangedEventArgs> assumed;

                EventHandler<CIPObjectChangedEventArgs> newHandler;

                do
                {
                    assumed = this.CIPObjectDataChanged_;

                    newHandler = (EventHandler<CIPObjectChangedEventArgs>)Delegate.Remove(assumed, value);
                }
                while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.CIPObjectDataChanged_, newHandler, assumed), assumed));
            }
        }

        /// <summary>
        /// Invoked synchronously on the caller's thread. SetObject and RemoveObject raise it after
        /// leaving internalLock_, but Read raises it while still holding the lock, so handlers
        /// there run inside the lock.
        /// </summary>
        private void OnCIPObjectDataChanged(CIPObjectChangedEventArgs e)
        {
            if (this.CIPObjectDataChanged_ != null)
            {
                this.CIPObjectDataChanged_(this, e);
            }
        }

        public event EventHandler ConfigurationRefreshing
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.ConfigurationRefreshing_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ConfigurationRefreshing_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.ConfigurationRefreshing_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ConfigurationRefreshing_, newHandler, assumed), assumed));
            }
        }

        /// <summary>
        /// Raised at the start of Read and UploadConfiguration, before their lock is taken, and by
        /// NotifyConfigurationChanging. In Read and UploadConfiguration, ConfigurationRefreshed
        /// follows when they finish without an exception.
        /// </summary>
        private void OnConfigurationRefreshing(EventArgs e)
        {
            Logger.Info("Raising ConfigurationRefreshing...");

            if (this.ConfigurationRefreshing_ != null)
            {
                this.ConfigurationRefreshing_(this, e);
            }
        }

        public event EventHandler CIPObjectsRefreshed
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.CIPObjectsRefreshed_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.CIPObjectsRefreshed_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.CIPObjectsRefreshed_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.CIPObjectsRefreshed_, newHandler, assumed), assumed));
            }
        }

        /// <summary>
        /// The local handler fixes the invocation list at the moment it is read, so subscribers
        /// added or removed during the call don't change who is notified this time. This event
        /// fires just before the first ConfigurationRefreshed in Read, UploadConfiguration and
        /// NotifyConfigurationChanged.
        /// </summary>
        private void OnCIPObjectsRefreshed(EventArgs e)
        {
            Logger.Info("Raising CIPObjectsRefreshed...");

            EventHandler handler = this.CIPObjectsRefreshed_;
            Interlocked.Exchange(ref handler, this.CIPObjectsRefreshed_);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler ConfigurationRefreshed
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.ConfigurationRefreshed_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ConfigurationRefreshed_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.ConfigurationRefreshed_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ConfigurationRefreshed_, newHandler, assumed), assumed));

            }
        }

        /// <summary>
        /// Read, UploadConfiguration and NotifyConfigurationChanged raise this twice: once before
        /// the state becomes ManualDormant and once after. In Read and UploadConfiguration the
        /// first raise happens while the state is Restored or Uploaded. A handler there that checks
        /// IsDevInfoStateDataReady sees false first and true on the second raise.
        /// </summary>
        private void OnConfigurationRefreshed(EventArgs e)
        {
            Logger.Info("Raising ConfigurationRefreshed...");

            if (this.ConfigurationRefreshed_ != null)
            {
                this.ConfigurationRefreshed_(this, e);
            }
        }

        public event EventHandler UPConfigurationRefreshed
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.UPConfigurationRefreshed_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.UPConfigurationRefreshed_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.UPConfigurationRefreshed_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.UPConfigurationRefreshed_, newHandler, assumed), assumed));

            }
        }

        /// <summary>
        /// Raised only at the very end of UploadConfiguration, after the second
        /// ConfigurationRefreshed.
        /// </summary>
        private void OnUPConfigurationRefreshed(EventArgs e)
        {
            if (this.UPConfigurationRefreshed_ != null)
            {
                this.UPConfigurationRefreshed_(this, e);
            }
        }

        public event EventHandler UnInitialized
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.UnInitialized_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.UnInitialized_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.UnInitialized_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.UnInitialized_, newHandler, assumed), assumed));
            }
        }

        /// <summary>
        /// Called from Uninitialize while internalLock_ is held. These handlers and the
        /// PropertyChanged handlers that follow run inside the lock, after Controller and the
        /// working configuration have already been set to null.
        /// </summary>
        private void OnUnInitialized(EventArgs e)
        {
            Logger.Info("Raising UnInitialized...");

            if (this.UnInitialized_ != null)
            {
                this.UnInitialized_(this, e);
            }

            this.NotifyPropertyChanged("DeviceInfo.Uninitialized");
        }

        public event EventHandler ModuleAutoDiscovered
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.ModuleAutoDiscovered_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ModuleAutoDiscovered_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.ModuleAutoDiscovered_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ModuleAutoDiscovered_, newHandler, assumed), assumed));
            }
        }

        /// <summary>
        /// ModuleAutoDiscover calls this with a null argument, so handlers receive null rather than
        /// EventArgs.Empty. It runs inside UploadConfiguration's lock.
        /// </summary>
        private void OnModuleAutoDiscovered(EventArgs e)
        {
            Logger.Info("Raising ModuleAutoDiscovered...");

            if (this.ModuleAutoDiscovered_ != null)
            {
                this.ModuleAutoDiscovered_(this, e);
            }

            NotifyPropertyChanged("DeviceInfo.ModuleAutoDiscovered");
        }

        // This is the event raised after restoration of the Controller data from the State (.ccw) file
        public event EventHandler ConfigurationRestored
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;

                do
                {
                    assumed = this.ConfigurationRestored_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                }
                while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ConfigurationRestored_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;

                do
                {
                    assumed = this.ConfigurationRestored_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                }
                while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.ConfigurationRestored_, newHandler, assumed), assumed));
            }
        }

        /// <summary>
        /// No member of this class raises this event; other code raises it by calling this public
        /// method.
        /// </summary>
        public void OnConfigurationRestored(EventArgs e)
        {
            Logger.Info("Raising ConfigurationRestored...");

            if (this.ConfigurationRestored_ != null)
            {
                this.ConfigurationRestored_(this, e);
            }
        }

        #endregion


        /// <summary>
        /// Gets the Micro800Controller data structure
        /// </summary>
        public IMicro800Controller Controller { get; private set; }

        /// <summary>
        /// Consumed once by UploadConfiguration: if not empty, it is written to the identity
        /// object's Assigned_Name and then reset to null, so it applies to a single upload only.
        /// </summary>
        public string UserDefinedConfigName { get; set; }

        /// <summary>
        /// Initialize the DeviceInfo
        /// </summary>
        /// <param name="userName">User name (defaults to null for first time)</param>
        /// <param name="productID">VendorID, devicecode, productrev, etc</param>
        public void Initialize(CIPProductID productID, string userName, string path)
        {
            // All setup under internalLock_ follows a fixed order: persistence path, a new
            // controller, SuperTDB product data, controller initialization, compile-status reset,
            // default objects, then feature flags and state. The IO module subscription is done
            // after the lock is released. A repeated call replaces the controller and the whole
            // working configuration with fresh defaults.
            lock (this.internalLock_)
            {
                Logger.InfoFormat("Initializing {0}; userName = {1}", GetType().Name, userName);

                // A null path keeps the path from an earlier call, so the first call must supply
                // one for the check below to pass.
                this.defaultPersistencePath_ = path ?? this.defaultPersistencePath_;
                Utility.VerifyParamNotNullOrEmpty(this.defaultPersistencePath_, "this.defaultPersistencePath_");

                this.Controller = new Micro800Controller();
                // SuperTDB is given the product before the controller is initialized or asked for
                // defaults; other members read its controller-family and support flags.
                SuperTDB.Instance.Initialize(productID);

                // Initialize the controller
                this.Controller.Initialize(productID.Name, userName);

                this.InitializeBridgeObjects();

                // Load default controller settings
                this.workingConfiguration = this.Controller.GetDefaultConfiguration();

                // Freshly loaded defaults count as saved; the setter raises events only if the
                // flag was true before.
                this.IsWorkingConfigDirty = false;

                // Always false here, so the shell is always told the target does not support
                // optimized TIC code.
                bool isTicOptimizationSupported = false;
                this.SupportDataValueUploadDownload = this.Controller.FWOSRevision.MajorRev >= 7 && !this.Controller.IsMicro810();
                ICCWShellUtilities svcUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (svcUtils != null)
                {
                    svcUtils.SetTargetSupportsOptimizedTicCode(isTicOptimizationSupported);
                    svcUtils.EnableDataValueUploadDownload(this.SupportDataValueUploadDownload);
                }

                // The initialized flag gates Write. State Initialize is not ManualDormant, so
                // IsDevInfoStateDataReady stays false until a read, an upload or
                // NotifyConfigurationChanged completes.
                this.initialized = true;
                this.CurrentDeviceInfoState = DeviceInfoState.Initialize;

                this.NotifyPropertyChanged("DeviceInfo.Initialized");
            }

            // Monitor IOModuleMgr for changes
            IIOModuleManager moduleManager = this.GetIOModuleManager();
            // Removing before adding keeps a single subscription when Initialize runs more than
            // once; for an ordinary event, removing a handler that isn't subscribed does nothing.
            // A null manager means no subscription.
            if (moduleManager != null)
            {
                moduleManager.IOModuleConfigChanged -= this.OnIOModuleConfigChanged;
                moduleManager.IOModuleConfigChanged += this.OnIOModuleConfigChanged;
            }
        }

        private bool initialized { get; set; }

        /// <summary>
        /// Returns true if already intialized.
        /// </summary>
        public bool Initialized
        {
            get { return this.initialized; }
        }

        /// <summary>
        /// Resets the Modbus, datalog and recipe compile statuses to not yet compiled on every
        /// Initialize; skipped when no bridge manager is registered.
        /// </summary>
        private void InitializeBridgeObjects()
        {
            ICCWBridgeManager bridgeManager = CCWSingleton.Instance.GetCCWBridgeManager();
            if (bridgeManager != null)
            {
                bridgeManager.Commit(CCWBridgeManagerConstants.ModbusCompileStatus, CompileStatus.CompileStatus_NotYetCompiled);
                bridgeManager.Commit(CCWBridgeManagerConstants.DatalogCompileStatus, CompileStatus.CompileStatus_NotYetCompiled);
                bridgeManager.Commit(CCWBridgeManagerConstants.RecipeCompileStatus, CompileStatus.CompileStatus_NotYetCompiled);
            }
        }

        /// <summary>
        /// Everything, including the UnInitialized event, happens under internalLock_. Afterwards
        /// Controller and the configuration are null: the FindObject overloads return null and
        /// Write returns early. Members that use Controller or the list directly need Initialize to
        /// run again first.
        /// </summary>
        public void Uninitialize()
        {
            lock (this.internalLock_)
            {
                Logger.InfoFormat("Uninitializing {0}", GetType().Name);

                this.CurrentDeviceInfoState = DeviceInfoState.Offline;
                this.Controller = null;
                // Set before the dirty-change subscribers are dropped below, so they still hear a
                // final change to false if the configuration was dirty.
                this.IsWorkingConfigDirty = false;

                // SuperTDB is cleared of product data to match the controller being removed.
                SuperTDB.Instance.Initialize(null);

                this.workingConfiguration = null;

                this.IsWorkingConfigDirtyChanged_ = null;

                this.initialized = false;

                // Free monitoring of IOModuleMgr for changes
                IIOModuleManager moduleManager = this.GetIOModuleManager();
                if (moduleManager != null)
                {
                    // Matches the subscription made at the end of Initialize.
                    moduleManager.IOModuleConfigChanged -= this.OnIOModuleConfigChanged;
                }

                this.OnUnInitialized(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clear major fault from a connected controller
        /// After this call, the word, "MajorErrorHalted", will be 0
        /// </summary>
        /// <returns>True if download is successful</returns>
        public bool ClearMajorError()
        {
            // No upload happens first, unlike SetMajorErrorHalt, so every field of the written
            // status is whatever a new SystemStatus holds. The return value is the download result
            // alone.
            Logger.Debug("*** Downloading System Status (clear MajorErrorHalted)");

            SystemStatus statusFile = new SystemStatus();
            return AdHocDownloadSystemStatus(statusFile);
        }

        /// <summary>
        /// Set Major error halt from a connected controller
        /// </summary>
        /// <returns>True if download is successful</returns>
        public bool SetMajorErrorHalt(byte majorErrorHalt)
        {
            SystemStatus sysStatus;
            // A failed read returns false without writing anything to the controller.
            if (!AdHocUploadSystemStatus(out sysStatus))
            {
                return false;
            }

            // The status is read from the controller first, so only MajorErrorHalted differs in
            // what is written back.
            sysStatus.MajorErrorHalted = majorErrorHalt;

            return AdHocDownloadSystemStatus(sysStatus);
            }

        /// <summary>
        /// A null name does nothing. Read marks the configuration clean, so the flag is set back to
        /// true afterwards: an imported configuration counts as unsaved until the next Write().
        /// </summary>
        public void AfterImport(string persistenceFilename)
        {
            if (persistenceFilename != null)
            {
                Utility.VerifyParamNotNullOrEmpty(persistenceFilename, "Import PersistenceFilename");
                this.Read(persistenceFilename);

                lock(this.internalLock_)
                {
                    this.IsWorkingConfigDirty = true;
                }
            }
        }

        /// <summary>
        /// ReplaceOrAdd uses Matches to find an existing object to replace and otherwise adds
        /// cfgObject. The change event is raised after the lock is released, with false as the flag
        /// that RemoveObject passes as true.
        /// </summary>
        public void SetObject(ICIPConfigObject cfgObject)
        {
            lock (this.internalLock_)
            {
                this.CurrentConfiguration.ReplaceOrAdd(cipObj => cipObj.Matches(cfgObject), cfgObject);
            }

            this.OnCIPObjectDataChanged(new CIPObjectChangedEventArgs(cfgObject, false));
        }

        /// <summary>
        /// List.Remove matches by Equals and its result is ignored, so the removal event is raised
        /// even when the object wasn't in the list.
        /// </summary>
        public void RemoveObject(ICIPConfigObject cfgObject)
        {
            lock(this.internalLock_)
            {
                this.CurrentConfiguration.Remove(cfgObject);
            }

            this.OnCIPObjectDataChanged(new CIPObjectChangedEventArgs(cfgObject, true));
        }

        /// <summary>
        /// Force update of identity object
        /// </summary>
        /// <returns>Boolean constant indicates whether update is failed or not</returns>
        public bool UpdateIdentityObject()
        {
            IdentityObject idObject = AdHocUploadIdentity();
            this.SetObject(idObject);

            return true;
        }

        /// <summary>
        /// Force update of system status
        /// </summary>
        /// <returns>Boolean constant indicates whether update is successful or not</returns>
        public bool UpdateSystemStatus()
        {
            // The configuration is only updated when the upload succeeds; otherwise the stored
            // status object stays as it was and false is returned.
            SystemStatus sysStatus;
            if (!AdHocUploadSystemStatus(out sysStatus))
            {
                return false;
            }
            this.SetObject(sysStatus);

            return true;
        }

        #region CIP object setting/getting

        // Notify objects that configuration is changing
        public void NotifyConfigurationChanging()
        {
            // Only raises ConfigurationRefreshing; it neither changes state nor takes the lock.
            this.OnConfigurationRefreshing(EventArgs.Empty);
        }

        /// <summary>
        /// Follows the same closing sequence as Read and UploadConfiguration: objects refreshed,
        /// configuration refreshed, state ManualDormant, then configuration refreshed again so
        /// handlers can see the data-ready state.
        /// </summary>
        public void NotifyConfigurationChanged()
        {
            this.OnCIPObjectsRefreshed(EventArgs.Empty);
            this.OnConfigurationRefreshed(EventArgs.Empty);
            this.CurrentDeviceInfoState = DeviceInfoState.ManualDormant;

            this.OnConfigurationRefreshed(EventArgs.Empty);
        }

        /// <summary>
        /// Runs without internalLock_. Returns a new list each time, empty when there is no
        /// configuration or no object with that class GUID, so callers may change it without
        /// touching the working configuration.
        /// </summary>
        public List<ICIPConfigObject> FindObjects(Guid guid)
        {
            List<ICIPConfigObject> cipObjects = new List<ICIPConfigObject>();

            if (this.CurrentConfiguration != null)
            {
                cipObjects = this.CurrentConfiguration.FindAll(obj => obj.GetGuid() == guid);
            }

            return cipObjects;
        }

        /// <summary>
        /// Takes the first object the predicate accepts and only then casts it to T. If that first
        /// match is of another type, the result is null even when a later object of type T would
        /// also match. The lock is held while the predicate runs.
        /// </summary>
        public T FindObject<T>(Func<ICIPConfigObject, bool> predicate) where T : class, ICIPConfigObject
        {
            lock (this.internalLock_)
            {
                return this.CurrentConfiguration == null ? null : this.CurrentConfiguration.FirstOrDefault(predicate) as T;
            }
        }

        /// <summary>
        /// Generic version of FindObject that takes a ClassID (i.e. GuidID)
        /// </summary>
        public T FindObject<T>(Guid classID) where T : class, ICIPConfigObject
        {
            // Unlike the predicate overload, objects that are not T are filtered out before the
            // GUID test, so the result is the first T with that class ID.
            lock (this.internalLock_)
            {
                return this.CurrentConfiguration == null ?
                    null : this.CurrentConfiguration.OfType<T>().FirstOrDefault((T obj) => obj.GetGuid() == classID);
            }
        }

        /// <summary>
        /// Find an instance of a CIP object by class ID and instance
        /// Note raw GetObject returns null if not found, so we wrap it (FindObject suffix)
        /// </summary>
        /// <param name="classID">the object's class id</param>
        /// <param name="instance">the object's instance</param>
        /// <returns>the object corresponding to the class id and instance, if it exists</returns>
        public ICIPConfigObject FindObject(Guid classID, UInt16 instance)
        {
            // An instance of UInt16.MaxValue matches any instance, so FindObject(id, 65535)
            // returns the first object of that class. Guid.Empty or a missing configuration
            // returns null, and null entries in the list are skipped.
            lock (this.internalLock_)
            {
                if ((classID == Guid.Empty) || (this.CurrentConfiguration == null))
                {
                    return null;
                }

                return this.CurrentConfiguration
                    .FirstOrDefault(cipObj => ((cipObj != null) && (cipObj.GetGuid() == classID) && (instance == UInt16.MaxValue || instance == cipObj.CIPInstance())));
            }
        }

        /// <summary>
        /// Find an instance of a CIP object by class code and instance
        /// Note raw GetObject returns null if not found, so we wrap it (FindObject suffix)
        /// </summary>
        /// <param name="classCode">the object's class code</param>
        /// <param name="instance">the object's instance</param>
        /// <returns>the object corresponding to the class code and instance, if it exists</returns>
        public ICIPConfigObject FindObject(UInt16 classCode, UInt16 instance)
        {
            // Same matching as the GUID overload, keyed by the numeric CIP class code;
            // GetCommsObjects and ProposeCommsDownload call it with CurrentLinkType's ClassCode
            // and Instance.
            lock(this.internalLock_)
            {
                return (this.CurrentConfiguration == null) ?
                    null :
                    this.CurrentConfiguration
                        .FirstOrDefault(cipObj =>
                            ((cipObj != null) && (cipObj.CIPClass() == classCode) && (instance == UInt16.MaxValue /* all */ || instance == cipObj.CIPInstance())));
            }
        }

        #endregion

        #region Upload and Download
        /// <summary>
        /// Upload the configuration from the connected controller
        /// </summary>
        public bool UploadConfiguration()
        {
            // Refreshing is announced and the port object synchronised before internalLock_ is
            // taken. The rest of the upload runs inside the lock, and the closing events are
            // raised after it is released.
            OnConfigurationRefreshing(EventArgs.Empty);
            this.SyncCommunicationObjects();

            lock (this.internalLock_)
            {
                // The query is deferred: it is filtered and sorted only when the foreach below
                // enumerates it, still inside the lock. OrderBy is stable, so objects sharing a
                // sequence number keep their list order.
                var objectsToUpload = this.CurrentConfiguration

                    // Filter to those objects that are uploadable.
                    //
                    .Where(o => o.GetUploadDownloadInfo(eUploadDownload.Device2Config) != null)

                    // Order by sequence number (to ensure legit dependencies)
                    //
                    .OrderBy(o => o.GetUploadDownloadInfo(eUploadDownload.Device2Config).SequenceNumber)

                    // Convert to something easier to deal with (for verbs)
                    //
                    .Select(o =>
                        new
                        {
                            CIPObject = o,
                            Verbs = (o.GetUploadDownloadInfo(eUploadDownload.Device2Config) != null) ?
                                o.GetUploadDownloadInfo(eUploadDownload.Device2Config).Verbs :
                                null
                        });

                // The state stays Uploading if a verb throws, because the exception leaves the
                // method before Uploaded is set.
                CurrentDeviceInfoState = DeviceInfoState.Uploading;

            // Execute verbs for each object to read information from the processor into a working configuration
            // and update the controller with that configuration.
            foreach (var objToUpload in objectsToUpload)
            {
                if (objToUpload == null || objToUpload.Verbs == null)
                {
                    Logger.InfoFormat(string.Format(@"*** Not Uploading {0}", objToUpload.CIPObject.GetType().Name));
                    continue;
                }

                ICIPObject existingOfflineObject = null;

                // The snapshot is only taken for serializable types; it is what the dirty check
                // after the verbs compares the uploaded object against.
                if (objToUpload.CIPObject.GetType().IsSerializable)
                {
                    existingOfflineObject = objToUpload.CIPObject.DeepCopy();
                }

                // PPC obj should not get upload
                if ((objToUpload.CIPObject.GetGuid() == SuperTDBConstants.GUID_ASCII) ||
                    (objToUpload.CIPObject.GetGuid() == SuperTDBConstants.GUID_DF1) ||
                    (objToUpload.CIPObject.GetGuid() == SuperTDBConstants.GUID_Modbus))
                {

                    // A serial protocol object is uploaded only when a serial port object with the
                    // same instance exists and its ComDriver names that protocol. For example, if
                    // the port at an instance uses DF1, the DF1 object there is uploaded while the
                    // ASCII and Modbus objects for that instance are skipped. A missing port or
                    // NONE_USER_CONTROLLED skips all three. The lookup goes through the static
                    // Instance, not this object.
                    SerialPortObject serialObj = (SerialPortObject)Instance.FindObject(SuperTDBConstants.GUID_SerialPort, objToUpload.CIPObject.CIPInstance());
                    if (serialObj == null ||
                        serialObj.ComDriver == SerialPortObject.eComDriver.NONE_USER_CONTROLLED ||
                        (serialObj.ComDriver == SerialPortObject.eComDriver.DF1 && objToUpload.CIPObject.GetGuid() != SuperTDBConstants.GUID_DF1) ||
                        (serialObj.ComDriver == SerialPortObject.eComDriver.ASCII && objToUpload.CIPObject.GetGuid() != SuperTDBConstants.GUID_ASCII) ||
                        (serialObj.ComDriver == SerialPortObject.eComDriver.MODBUS_RTU && objToUpload.CIPObject.GetGuid() != SuperTDBConstants.GUID_Modbus)
                        )
                    {
                        continue;
                    }
                }

                // Issue a verb upload for each known verb
                objToUpload.Verbs.ForEach(verbID =>
                {
                    string objectName = objToUpload.CIPObject.GetType().Name;  // used in logging
                    Logger.InfoFormat("*** Uploading {0}", objectName);

                    // All verbs run in order. An exception from any of them is logged and
                    // rethrown, which ends the whole upload and skips the remaining objects and
                    // the closing events.
                    try
                    {
                        CIPConnectionWrapper.ExecuteAction(verbID, objToUpload.CIPObject);
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorFormat("Exception thrown while uploading {0}-{1}", objectName, e);
                        throw e;
                    }
                });

                // Once one object compares unequal, the flag becomes true and the
                // !IsWorkingConfigDirty guard stops all later comparisons; nothing in the loop
                // sets it back to false. TechnicalSupportFaultLog objects never affect the flag.
                if (existingOfflineObject != null &&
                        !(existingOfflineObject is TechnicalSupportFaultLog) &&
                        !this.IsWorkingConfigDirty)
                {
                    // Detect whether this object has changed or not
                    this.IsWorkingConfigDirty = !existingOfflineObject.Equals(objToUpload.CIPObject);
                }
            }

                // Matching CanDisableHistoricalLogCapability to the hardware as
                // OS does not currently support this featuer
                if (this.Controller.IsMicro810())
                {
                    // LCDPresent is only updated when both objects are in the configuration;
                    // otherwise it keeps its current value.
                    MemoryModule memObj = this.FindObject<MemoryModule>(SuperTDBConstants.GUID_MemoryModule);
                    LCDObject lcdObj = this.FindObject<LCDObject>(SuperTDBConstants.GUID_LCDOBJ);
                    if (memObj != null && lcdObj != null)
                    {
                        lcdObj.LCDPresent = memObj.MemoryModulePresent;
                    }
                }

                // Auto discover modules
                this.ModuleAutoDiscover();

                CurrentDeviceInfoState = DeviceInfoState.Uploaded;
            }

            OnCIPObjectsRefreshed(EventArgs.Empty);
            OnConfigurationRefreshed(EventArgs.Empty);
            
            // The name is applied only when it was set beforehand, and the identity object found
            // here is changed in place inside the working configuration.
            if (!string.IsNullOrEmpty(UserDefinedConfigName))
            {
                IdentityObject idObj = this.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
                idObj.Assigned_Name = UserDefinedConfigName;
                UserDefinedConfigName = null;
            }

            // Success is reported whenever the method gets this far; failures surface only as
            // exceptions thrown by the verbs.
            CurrentDeviceInfoState = DeviceInfoState.ManualDormant;

            OnConfigurationRefreshed(EventArgs.Empty);
            OnUPConfigurationRefreshed(EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// The universal port sync always runs; the expansion IO sync runs only when IsMicro850()
        /// is true and its object exists. If either returns true, the configuration is marked dirty
        /// and ModuleAutoDiscovered is raised once.
        /// </summary>
        private void ModuleAutoDiscover()
        {
            bool bAutoDiscovered = false;

            UniversalPortConfig upConfigObj = this.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            if (upConfigObj.SyncWithUPAutoConfig())
            {
                bAutoDiscovered = true;
            }

            if (this.Controller.IsMicro850())
            {
                ExpansionIOAutoConfig expIOAutoConfigObj = this.FindObject<ExpansionIOAutoConfig>(SuperTDBConstants.GUID_ExpansionIOAutoConfig);
                if (expIOAutoConfigObj != null && expIOAutoConfigObj.SyncWithExpansionIOConfig())
                {
                    bAutoDiscovered = true;
                }
            }

            if (bAutoDiscovered)
            {
                this.IsWorkingConfigDirty = true;
                this.OnModuleAutoDiscovered(null);
            }
        }

        /// <summary>
        /// Download current configuration to controller
        /// </summary>
        public bool DownloadConfiguration()
        {
            // Comms configuration must be downloaded last--after all other objects;
            // so we pull them out of the current configuration.
            List<ICIPConfigObject> commsConfiguration = this.GetCommsObjects(this.CurrentLinkType);
            // The copy is taken under the lock, and comms objects are removed from it by Equals,
            // so DownloadCommsConfiguration is the only path that sends them. Later changes to the
            // working list don't affect this download, though the objects themselves are shared
            // with it.
            List<ICIPConfigObject> configuration = new List<ICIPConfigObject>();
            lock (this.internalLock_)
            {
                configuration.AddRange(this.CurrentConfiguration);
                configuration.RemoveAll(obj => { return commsConfiguration.Contains(obj); });
            }

            // Download everything but the comms configuration
            return this.DownloadConfigurationInternal(configuration);
        }

        /// <summary>
        /// DownloadConfigurationInternal appends each failing object's description and failure
        /// message here; whether it is empty decides that method's return value.
        /// </summary>
        public List<string> DownloadErrors { get { return _downloadErrors; } }

        /// <summary>
        /// The whole download, including validation, runs under internalLock_. Validation failures
        /// are only logged and never stop the download.
        /// </summary>
        private bool DownloadConfigurationInternal(List<ICIPConfigObject> configuration)
        {
            lock (this.internalLock_)
            {
                // Order by sequence number (to ensure legit dependencies)
                var objectsToDownload = configuration

                    // Filter to those objects that are downloadable.
                    //
                    .Where(o => o.GetUploadDownloadInfo(eUploadDownload.Config2Device) != null)

                    // Order by sequence number (to ensure legit dependencies)
                    //
                    .OrderBy(o => o.GetUploadDownloadInfo(eUploadDownload.Config2Device).SequenceNumber)

                    // Convert to something easier to deal with
                    //
                    .Select(o =>
                        new
                        {
                            CIPObject = o,

                            // Some objects cannot be downloaded at this time.
                            //
                            Verbs = (o.GetUploadDownloadInfo(eUploadDownload.Config2Device) != null) ?
                                o.GetUploadDownloadInfo(eUploadDownload.Config2Device).Verbs :
                                null
                        });

                // Validate what is going to be downloaded
                var results = this.ValidateConfiguration(objectsToDownload.Select(o => o.CIPObject).ToList());
                if (results.Count() > 0)
                {
                    this.ReportValidationResults(results);
                }

                // Issue each (legit) verb to download data into the processor from the configuration
                foreach (var objToDownload in objectsToDownload)
                {
                    // Workaround for FW bug in pre Micro820 file for RTCFile
                    // If all the zero time bytes are local/utc offset bytes
                    // then don't download just return
                    if (objToDownload.CIPObject.GetGuid() == SuperTDBConstants.GUID_RTCFile &&
                        IsRTCDownloadSkipped(objToDownload.CIPObject as RealTimeClock))
                    {
                        continue;
                    }

                    // Skip download for UP for Micro810
                    if ((objToDownload.CIPObject.GetGuid() == SuperTDBConstants.GUID_UPConfig) &&
                        this.Controller.IsMicro810())
                    {
                        continue;
                    }

                    // Skip download for MotionHSC when feedback motion is not supported
                    if ((objToDownload.CIPObject.GetGuid() == SuperTDBConstants.GUID_MotionHSCApplicationCIP) &&
                        !SuperTDB.Instance.IsFeedbackMotionSupported)
                    {
                        continue;
                    }

                    // Reset for each object. Any verb returning nonzero marks the object failed,
                    // and each verb returning zero calls OnDownloaded. An object with one good and
                    // one failed verb therefore gets OnDownloaded once and still counts as failed.
                    // A thrown exception ends the whole download after logging.
                    bool objectSuccess = true;
                    objToDownload.Verbs.ForEach(verbID =>
                    {
                        string objectName = objToDownload.CIPObject.GetType().Name;  // used in logging
                        Logger.InfoFormat(string.Format(@"*** Downloading {0}", objectName));

                        int result;
                        
                        try
                        {
                            result = CIPConnectionWrapper.ExecuteAction(verbID, objToDownload.CIPObject);
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorFormat("Exception thrown while downloading {0}-{1}", objectName, e);
                            throw e;
                        }

                        if (result == 0)
                        {
                            objToDownload.CIPObject.OnDownloaded();
                        }
                        else
                        {
                            objectSuccess = false;
                        }
                    });
                    
                    // RTC failures are never reported. Because && binds tighter than ||, the inner
                    // test reads: not one of SerialPort, Modbus, ASCII or DF1, or instance equal
                    // to COMMSChannelID_EMBD_SERIAL_1. A failed DF1 object on another channel is
                    // therefore neither logged nor counted, and the method can still return true.
                    // The same failure on the embedded serial channel is reported.
                    if (!objectSuccess && objToDownload.CIPObject.GetGuid() != SuperTDBConstants.GUID_RTCFile)
                    {
                        if ((objToDownload.CIPObject.GetGuid() != SuperTDBConstants.GUID_SerialPort) &&
                            (objToDownload.CIPObject.GetGuid() != SuperTDBConstants.GUID_Modbus) &&
                            (objToDownload.CIPObject.GetGuid() != SuperTDBConstants.GUID_ASCII) &&
                            (objToDownload.CIPObject.GetGuid() != SuperTDBConstants.GUID_DF1) ||
                           (objToDownload.CIPObject.CIPInstance() == PPICDConstants.COMMSChannelID_EMBD_SERIAL_1))
                        {
                            // The same text goes to the error list and to the shell output pane;
                            // the pane write is skipped without notice when shell utilities are
                            // not registered.
                            _downloadErrors.Add(objToDownload.CIPObject.GetDescription() + " " + SELDALOR.Micro800.Globalization.PresentationAndUIRes.DownloadfailedMessage + "\r\n");
                            WriteOutputPane(objToDownload.CIPObject.GetDescription() + " " + SELDALOR.Micro800.Globalization.PresentationAndUIRes.DownloadfailedMessage + "\r\n");
                        }
                    }
            }
            }

            // True only when DownloadErrors holds no entries after this run's appends.
            return _downloadErrors.Count == 0;
        }

        /// <summary>
        /// Runs the first upload verb of a new PortClass before the upload query is evaluated. The
        /// result code is not checked, so a failure here does not stop UploadConfiguration.
        /// </summary>
        private void SyncCommunicationObjects()
        {
            PortClass portObject = new PortClass();
            IUploadDownloadInfo uploadInfo = portObject.GetUploadDownloadInfo(eUploadDownload.Device2Config);
            CIPConnectionWrapper.ExecuteAction(uploadInfo.Verbs.FirstOrDefault(), portObject);
        }

        /// <summary>
        /// Collects only the top-level results of CCWValidation.Validate for each object; nested
        /// results stay inside them for ReportValidationResults to walk.
        /// </summary>
        private ICollection<IValidationResult> ValidateConfiguration(List<ICIPConfigObject> configuration)
        {
            List<IValidationResult> errors = new List<IValidationResult>();

            // Validate all objects
            configuration.ForEach(cipObj =>
            {
                ICollection<IValidationResult> results = CCWValidation.Validate(cipObj);
                errors.AddRange(results);
            });

            return errors;
        }

        /// <summary>
        /// Logs each result and then recurses into its NestedResults, depth-first; a null
        /// collection ends that branch.
        /// </summary>
        private void ReportValidationResults(ICollection<IValidationResult> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {
                    Logger.ErrorFormat(result.Message);

                    // call report children
                    this.ReportValidationResults(result.NestedResults);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns true, meaning skip, in every case but one: a copy of the offline clock uploads
        /// successfully, the offline clock has RTCEnable set and the device clock does not. So
        /// offline enabled with the device disabled gives false and the clock is downloaded. Both
        /// enabled, or a failed upload, gives true. A null argument, which is also what a
        /// non-RealTimeClock object becomes, gives true.
        /// </summary>
        private bool IsRTCDownloadSkipped(RealTimeClock offlineRTCObj)
        {
            bool isSkipped = true;

            if (offlineRTCObj == null)
            {
                return isSkipped;
            }

            // The device values are read into a copy, so the offline object being downloaded keeps
            // its own values.
            RealTimeClock connectedRTCObj = offlineRTCObj.DeepCopy() as RealTimeClock;
            if (AdHocUploadCIPObject(connectedRTCObj) &&
                offlineRTCObj != null && offlineRTCObj.RTCEnable && !connectedRTCObj.RTCEnable)
            {
                isSkipped = false;
            }

            return isSkipped;
        }

        /// <summary>
        /// Determines whether a CIP object is supported by the current controller
        /// </summary>
        /// <param name="cipObj">CIP Object</param>
        /// <returns>Whether the CIP object is supported or not</returns>
        public bool IsCIPObjectSupported(ICIPConfigObject cipObj)
        {
            // ASCII objects are rejected when SuperTDB reports IsMicro810 and CIPMotion objects
            // when motion is unsupported; everything else is accepted. Read uses this check to
            // drop stored objects the current controller cannot hold.
            if ((cipObj.GetGuid() == SuperTDBConstants.GUID_ASCII) && (SuperTDB.Instance.IsMicro810))
            {
                return false;
            }
            else if ((cipObj.GetGuid() == SuperTDBConstants.GUID_CIPMotion) && (!SuperTDB.Instance.IsMotionSupported))
            {
                // Do not show motion drive if motion is not supported
                return false;
            }

            return true;
        }

        #region Current Link
        
        /// <summary>
        /// Reads the port object from the device and returns its entry port type. The upload result
        /// isn't checked, so a failed read yields whatever GetEntryPortType gives for a
        /// PortClass(true) holding no device data.
        /// </summary>
        private CIPTypeInfo GetCurrentLinkType()
        {
            Logger.InfoFormat("Get type information for current link object.");
            PortClass objPort = new PortClass(true);
            AdHocUploadCIPObject(objPort);

            return objPort.GetEntryPortType();
        }

        /// <summary>
        /// True when any object returned by GetCommsObjects has type info equal to info; for an
        /// Ethernet link that can be either the TCP/IP object or the Ethernet link object.
        /// </summary>
        public bool IsCurrentLinkType(CIPTypeInfo info)
        {
            List<ICIPConfigObject> commsConfiguration = GetCommsObjects(this.CurrentLinkType);
            bool isCurrent = commsConfiguration.Exists(obj => info.Equals(obj.GetTypeInfo()));
            return isCurrent;
        }

        #region Propose comms download

        /// <summary>
        /// Determine whether we wish to download the communication configuration (if necessary) when
        /// the integrated Controller Properties is about to be activated.
        /// This proposal perform the following actions:
        /// 1. Determines whether we are able to download the communication configuration for the current comms connection.
        /// 2. Determines whether comms ethernet settings changed for an ethernet connection
        ///          Network Settings - Ip Address, Subnet Mask, Gateway Address (Reset required, but okay to download on connection)
        ///          Network Topology - DHCP/BOOTP/Static (Reset required, but okay to download on connection)
        ///          Interface Speed/Duplex - Changes occurred online
        /// So if this call returns false, then we don't download the communication configuration; otherwise, we do.
        /// 
        /// </summary>
        /// <param name="goOffline">out - True if a download of communication configuration requires Go Offline (or Go To Edit Mode is already active) before download; false if we don't need to go offline first</param>
        /// <param name="message">out - A explanation of why we are downloading (or if we are not)</param>
        /// <returns>True if we wish to offer a download; false otherwise</returns>
        public bool ProposeCommsDownload(out bool goOffline, ref string message)
        {
            logger.DebugFormat("Propose communication configuration download - STARTED.");
            
            // Where we wish to go offline before communication download
            // If we only download the controller name, then most likely we don't want to go offline.
            // Any changes in IP Address, Interface rate, and so on may require us to go offline
            goOffline = false;

            // Determine whether we can download (if we don't support it, then return)
            bool yesToDownload = true;

            // With no comms object for the current link, false is returned while goOffline is
            // still false and message untouched, so the caller's message keeps its incoming value.
            ICIPConfigObject commsObj = this.FindObject(CurrentLinkType.ClassCode, CurrentLinkType.Instance);

            if (commsObj == null)
            {
                return false;   // something is wrong, we don't have the current link type or comms object
            }

            // For ethernet hardware, determine if internet protocol and/or ethernet link changes.
            if (commsObj.GetGuid() == SuperTDBConstants.GUID_TCPIP)
            {
                // Each object from GetCommsObjects, the TCP/IP object and its Ethernet link
                // object, is compared against its device counterpart.
                List<ICIPConfigObject> cipObjs = this.GetCommsObjects(this.CurrentLinkType);

                bool settingsChanged = false;
                string changeMsg = string.Empty;

                // Detect if ethernet link changes. Note - the get ethernet settings DOES do a AdHocUploadCipObject
                // also if there are no changes; this is a bad side affect
                foreach (var offlineObj in cipObjs)
                {
                    ICIPConfigObject connectedObj = offlineObj.DeepCopy() as ICIPConfigObject;

                    // Upload the ethernet objects (cloned so we don't change 'offlines' values)
                    if (AdHocUploadCIPObject(connectedObj) &&
                        connectedObj != null)
                    {
                        // settingsChanged receives the helper's goOffline output, not its return
                        // value, so here it means a compared setting asks for going offline, not
                        // merely that something differs. It is not reset for each object, so a
                        // failed upload leaves the previous object's result in place.
                        DeviceInfo.GetEthernetSettingsChange(connectedObj, offlineObj, out settingsChanged, out changeMsg);
                    }

                    if (settingsChanged)
                    {
                        goOffline = true;
                    }
                }
                
                // For Ethernet the download is always offered, and the same warning is returned
                // whether or not anything changed.
                message = SELDALOR.Micro800.Globalization.ControllerStatusRes.ConnectedControllerDownloadEthernetWarning;
            }
            else if (commsObj.GetGuid() == SuperTDBConstants.GUID_USB)
            {
                // We can support it for all firmware revisions (but do not go offline) except R2
                if (this.Controller.FWOSRevision.MajorRev > PPICDConstants.R7_MAJORVERSION)
                {
                    USBComDriverObject usbComDriverObj = commsObj as USBComDriverObject;
                    if (usbComDriverObj != null)
                    {
                        goOffline = (usbComDriverObj.Status == USBComDriverObject.eStatus.Disabled);
                        message = String.Format(SELDALOR.Micro800.Globalization.ControllerStatusRes.ConnectedControllerDownloadUSBWarning, Environment.NewLine);
                    }
                    else
                    {
                        yesToDownload = false;  // something is wrong: The object is not USBComDriverObject type
                    }
                }
                else
                {
                    yesToDownload = false;
                }
            }
            else if (commsObj.GetGuid() == SuperTDBConstants.GUID_SerialPort)
            {
                // yesToDownload is false when IsMicro810() is true, but the goOffline checks below
                // still run. On other controllers any driver except DF1 forces goOffline without
                // comparing settings.
                yesToDownload = !this.Controller.IsMicro810();
                SerialPortObject serialPort = commsObj as SerialPortObject;
                if (serialPort != null && serialPort.ComDriver != SerialPortObject.eComDriver.DF1 && !this.Controller.IsMicro810()) // goto offline always for default serial point for micro830
                {
                    goOffline = true;
                }
                else if (serialPort != null && serialPort.ComDriver == SerialPortObject.eComDriver.DF1)
                {
                    // offline detection of change in Serial object reset instance to -1
                    bool settingsChanged = false;
                    bool df1SettingsChanged = false;
                    SerialPortObject connectedObj = serialPort.DeepCopy() as SerialPortObject;
                    if (AdHocUploadCIPObject(connectedObj) &&
                        connectedObj != null)
                    {
                        // DetectSerialSettingsChange compares each field both ways, so it doesn't
                        // matter which of the two objects is passed first.
                        settingsChanged = this.DetectSerialSettingsChange(connectedObj, serialPort);
                    }

                    // DF1 detection of change
                    if (!settingsChanged)
                    {
                        // The DF1 driver object shares the serial port's instance; it is compared
                        // only when the port settings themselves are unchanged.
                        DF1ComDriverObject df1ComDriver = this.FindObject(SuperTDBConstants.GUID_DF1, serialPort.Instance) as DF1ComDriverObject;
                        DF1ComDriverObject df1Connectedobj = df1ComDriver.DeepCopy() as DF1ComDriverObject;
                        if (AdHocUploadCIPObject(df1Connectedobj) &&
                            df1Connectedobj != null)
                        {
                            df1SettingsChanged = this.DetectDF1SettingsChange(df1ComDriver, df1Connectedobj);
                        }
                    }

                    // Same as settingsChanged || df1SettingsChanged: a difference in either object
                    // asks for going offline.
                    goOffline = settingsChanged ? true : df1SettingsChanged;
                }

                message = SELDALOR.Micro800.Globalization.ControllerStatusRes.ConnectedControllerDownloadSerialPortWarning;
            }
            else
            {
                yesToDownload = false;  // we should never be here, since we don't configure other communication kinds
            }

            logger.DebugFormat("Propose communication configuration download: YesToDownload = {0}, GoOffline = {1}.", yesToDownload, goOffline);
            logger.DebugFormat("Propose communication configuration download - COMPLETED.");
            return yesToDownload;
        }

        /// <summary>
        /// Returns true at the first of eight serial fields that differs, and false when all match
        /// or either object is null.
        /// </summary>
        private bool DetectSerialSettingsChange(SerialPortObject offline, SerialPortObject online)
        {
            if (offline != null && online != null)
            {
                if (offline.ComDriver != online.ComDriver)
                {
                    return true;
                }

                if (offline.StopBits != online.StopBits)
                {
                    return true;
                }

                if (offline.BaudRate != online.BaudRate)
                {
                    return true;
                }

                if (offline.DataBits != online.DataBits)
                {
                    return true;
                }

                if (offline.Parity != online.Parity)
                {
                    return true;
                }

                if (offline.ControlLine != online.ControlLine)
                {
                    return true;
                }

                if (offline.RTSOffDelay != online.RTSOffDelay)
                {
                    return true;
                }

                if (offline.RTSSendDelay != online.RTSSendDelay)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true at the first of eleven DF1 driver fields that differs; when either object
        /// is null no change is reported.
        /// </summary>
        private bool DetectDF1SettingsChange(DF1ComDriverObject offline, DF1ComDriverObject online)
        {
            if (offline != null && online != null)
            {
                if (offline.ErrorDetection != online.ErrorDetection)
                {
                    return true;
                }

                if (offline.AckTimeout != online.AckTimeout)
                {
                    return true;
                }

                if (offline.StationAddress != online.StationAddress)
                {
                    return true;
                }

                if (offline.DuplicateDetection != online.DuplicateDetection)
                {
                    return true;
                }

                if (offline.EmbeddedResponseEnable != online.EmbeddedResponseEnable)
                {
                    return true;
                }

                if (offline.NakReceiveLimit != online.NakReceiveLimit)
                {
                    return true;
                }

                if (offline.DF1ENQTransmitLimit != online.DF1ENQTransmitLimit)
                {
                    return true;
                }

                if (offline.TransmitRetries != online.TransmitRetries)
                {
                    return true;
                }

                if (offline.ReplyMessageWait != online.ReplyMessageWait)
                {
                    return true;
                }

                if (offline.EOTSupression != online.EOTSupression)
                {
                    return true;
                }

                if (offline.PollingMode != online.PollingMode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Static and stateless. Dispatches on the online object's GUID: TCP/IP and Ethernet link
        /// objects go to their own type's comparison helper, and anything else returns false with
        /// goOffline false and an empty message. The offline object is cast with as, so a
        /// mismatched type reaches the helper as null.
        /// </summary>
        public static bool GetEthernetSettingsChange(ICIPConfigObject onlineObj, ICIPConfigObject offlineObj, out bool goOffline, out string changeMsg)
        {
            bool changeExists = false;

            goOffline = false;
            changeMsg = string.Empty;

            if (onlineObj == null || offlineObj == null)
            {
                return false;
            }
            else if (onlineObj.GetGuid() == SuperTDBConstants.GUID_TCPIP)
            {
                TCPIPObject tcpipOnline = onlineObj as TCPIPObject;
                TCPIPObject tcpipOffline = offlineObj as TCPIPObject;

                changeExists = TCPIPObject.GetInternetProtocolChange(tcpipOnline, tcpipOffline, out goOffline, out changeMsg);
            }
            else if (onlineObj.GetGuid() == SuperTDBConstants.GUID_EthernetLink)
            {
                EthernetLinkObject linkOnline = onlineObj as EthernetLinkObject;
                EthernetLinkObject linkOffline = offlineObj as EthernetLinkObject;

                changeExists = EthernetLinkObject.GetEthernetLinkChange(linkOnline, linkOffline, out goOffline, out changeMsg);
            }

            return changeExists;
        }

        #endregion

        /// <summary>
        /// Download the communication configuration from the offline configuration to the 
        /// connected controller. This does not take into account the mode operation property
        /// of the objects (Comms Edit versus Run)
        /// </summary>
        /// <returns>True if database is downloaded; otherwise false</returns>
        public bool DownloadCommsConfiguration()
        {
            // Downloads only the objects from GetCommsObjects through the same internal path, so
            // validation, ordering, the skip rules and DownloadErrors apply to them as well.
            List<ICIPConfigObject> commsConfiguration = this.GetCommsObjects(this.CurrentLinkType);

            return DownloadConfigurationInternal(commsConfiguration);
        }


        /// <summary>
        /// Get the appropriate comms object(s) for the current link type
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        public List<ICIPConfigObject> GetCommsObjects(CIPTypeInfo typeInfo)
        {
            // The list is built from CurrentLinkType. It holds the current comms object, plus the
            // Ethernet link object at the same instance for TCP/IP, or for a serial port the
            // driver object its ComDriver selects. No current comms object gives an empty list.
            List<ICIPConfigObject> commsConfiguration = new List<ICIPConfigObject>();

            ICIPConfigObject commsObj = this.FindObject(CurrentLinkType.ClassCode, CurrentLinkType.Instance);

            if (commsObj != null)
            {
                commsConfiguration.Add(commsObj);

                // If an ethernet link, then also include internet protocol.
                if (commsObj.GetGuid() == SuperTDBConstants.GUID_TCPIP)
                {
                    ICIPConfigObject linkObj = this.FindObject(SuperTDBConstants.GUID_EthernetLink, CurrentLinkType.Instance);
                    commsConfiguration.Add(linkObj);
                }
                else if (commsObj.GetGuid() == SuperTDBConstants.GUID_SerialPort)
                {
                    ICIPConfigObject df1ComDriverObj = null;
                    ICIPConfigObject asciiComDriverObj = null;
                    ICIPConfigObject modbusComDriverObj = null;
                    SerialPortObject serialPort = commsObj as SerialPortObject;
                    if (serialPort != null)
                    {
                        switch (serialPort.ComDriver)
                        {
                            case SerialPortObject.eComDriver.DF1:
                                df1ComDriverObj = this.FindObject(SuperTDBConstants.GUID_DF1, CurrentLinkType.Instance);
                                if (df1ComDriverObj != null)
                                {
                                    commsConfiguration.Add(df1ComDriverObj);
                                }
                                break;
                            case SerialPortObject.eComDriver.ASCII:
                                asciiComDriverObj = this.FindObject(SuperTDBConstants.GUID_ASCII, CurrentLinkType.Instance);
                                if (asciiComDriverObj != null)
                                {
                                    commsConfiguration.Add(asciiComDriverObj);
                                }
                                break;
                            case SerialPortObject.eComDriver.MODBUS_RTU:
                                modbusComDriverObj = this.FindObject(SuperTDBConstants.GUID_Modbus, CurrentLinkType.Instance);
                                if (modbusComDriverObj != null)
                                {
                                    commsConfiguration.Add(modbusComDriverObj);
                                }
                                break;
                            // Other ComDriver values, including NONE_USER_CONTROLLED, add no
                            // driver object.
                            default:
                                break;
                        }
                    }
                }
            }

            return commsConfiguration;
        }

        public void UpdateCommsData()
        {
            // Must run before any member that reads CurrentLinkType; the link is read from the
            // device on every call.
            this.currLinkType_ = this.GetCurrentLinkType();
            logger.DebugFormat("Update communication data: ClassCode = {0}, Instance = {1}", currLinkType_.ClassCode, currLinkType_.Instance);

            // Ethernet capabilities are refreshed only for controllers SuperTDB reports as
            // IsMicro850 or IsMicro820.
            if (SuperTDB.Instance.IsMicro850 || SuperTDB.Instance.IsMicro820)
            {
                this.UpdateEthernetConfiguration();
            }
        }

        /// <summary>
        /// For each TCP/IP object, a copy is uploaded and the offline object is reconciled with the
        /// device's capabilities. Mismatches are put to the user in modal message boxes, and Yes
        /// adopts the device value. The dirty flag is not changed here, and the list is read
        /// without internalLock_.
        /// </summary>
        public void UpdateEthernetConfiguration()
        {
            logger.DebugFormat("Update Ethernet capabilities: START");
            List<ICIPConfigObject> commsObjects = this.CurrentConfiguration.FindAll(cipObj => cipObj != null && cipObj.GetGuid() == SuperTDBConstants.GUID_TCPIP);
            foreach (var offlineObj in commsObjects)
            {
                ICIPConfigObject connectedObj = offlineObj.DeepCopy() as ICIPConfigObject;

                // Upload the ethernet objects (cloned so we don't change 'offlines' values)
                if (AdHocUploadCIPObject(connectedObj))
                {
                    TCPIPObject offlineTCPIP = offlineObj as TCPIPObject;
                    TCPIPObject connectedTCPIP = connectedObj as TCPIPObject;

                    if (!TCPIPObject.IsStartupAvailable(offlineTCPIP.ConfControl.StartupConfig, connectedTCPIP.ConfigCapability))
                    {
                        string startup = TCPIPObject.GetStartupMessage(offlineTCPIP.ConfControl.StartupConfig);
                        string message = string.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoCapabilityMismatch, startup);
                        string caption = "Connected Components Workbench";
                        MessageBoxButtons button = MessageBoxButtons.YesNo;
                        DialogResult result = MessageBox.Show(message, caption, button);
                        if (result == DialogResult.Yes)
                        {
                            // The BootP test reads the offline startup mode before the next line
                            // overwrites it, so the interface configuration is copied only when
                            // the offline side asked for BootP.
                            if (offlineTCPIP.ConfControl.StartupConfig == TCPIPObject.eStartupConfig.BootpStartup)
                            {
                                offlineTCPIP.InterfaceConfiguration = connectedTCPIP.InterfaceConfiguration;
                            }

                            offlineTCPIP.ConfControl.StartupConfig = connectedTCPIP.ConfControl.StartupConfig;
                        }
                    }

                    // Only an offline ACD selection that the device can't support prompts the
                    // user; Yes copies the device's ACD selection.
                    if (offlineTCPIP.SelectACD)
                    {
                        if (!connectedTCPIP.ConfigCapability.AcdCapable)
                        {
                            string message = SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoACDCapabilityMismatch;
                            string caption = "Connected Components Workbench";
                            MessageBoxButtons button = MessageBoxButtons.YesNo;
                            DialogResult result = MessageBox.Show(message, caption, button);
                            if (result == DialogResult.Yes)
                            {
                                offlineTCPIP.SelectACD = connectedTCPIP.SelectACD;
                            }
                        }
                    }

                    // These device values replace the offline ones after every successful upload,
                    // whatever the user answered above.
                    offlineTCPIP.ConfigCapability = connectedTCPIP.ConfigCapability;
                    offlineTCPIP.InterfaceConfiguration.NameServer = connectedTCPIP.InterfaceConfiguration.NameServer;
                    offlineTCPIP.InterfaceConfiguration.NameServer2 = connectedTCPIP.InterfaceConfiguration.NameServer2;
                    offlineTCPIP.InterfaceConfiguration.DomainName = connectedTCPIP.InterfaceConfiguration.DomainName;
                    offlineTCPIP.HostName = connectedTCPIP.HostName;
                }
            }
            logger.DebugFormat("Update Ethernet capabilities: COMPLETE");
        }
        #endregion

        #region Name/value objects get/set

        /// <summary>
        /// The setter is private. Each change raises IsWorkingConfigDirtyChanged and then
        /// PropertyChanged with DeviceInfo.WorkingConfigDirtyChanged, while setting the same value
        /// raises nothing.
        /// </summary>
        public bool IsWorkingConfigDirty
        {
            get
            {
                return this.isWorkingConfigDirty;
            }

            private set
            {
                if (value != this.isWorkingConfigDirty)
                {
                    this.isWorkingConfigDirty = value;
                    this.OnIsWorkingConfigDirtyChanged(EventArgs.Empty);

                    this.NotifyPropertyChanged("DeviceInfo.WorkingConfigDirtyChanged");
                }
            }
        }

        /// <summary>
        /// Uninitialize drops all subscribers, so they must subscribe again after the next
        /// Initialize.
        /// </summary>
        public event EventHandler IsWorkingConfigDirtyChanged
        {
            add
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.IsWorkingConfigDirtyChanged_;
                    newHandler = (EventHandler)Delegate.Combine(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.IsWorkingConfigDirtyChanged_, newHandler, assumed), assumed));
            }
            remove
            {
                EventHandler assumed;
                EventHandler newHandler;
                do
                {
                    assumed = this.IsWorkingConfigDirtyChanged_;
                    newHandler = (EventHandler)Delegate.Remove(assumed, value);
                } while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.IsWorkingConfigDirtyChanged_, newHandler, assumed), assumed));
            }
        } 

        private void OnIsWorkingConfigDirtyChanged(EventArgs e)
        {
            if (this.IsWorkingConfigDirtyChanged_ != null)
            {
                this.IsWorkingConfigDirtyChanged_(this, e);
            }
        }

        /// <summary>
        /// The argument is not inspected: any call marks the whole configuration dirty.
        /// </summary>
        public void EditedConfiguationChanged(ICIPConfigObject cfgObject)
        {
            lock(this.internalLock_)
            {
                this.IsWorkingConfigDirty = true;
            }
        }

        #endregion

        #region Persistence
        /// <summary>
        /// Persist the object configuration on the default persistance path
        /// </summary>
        public void Write()
        {
            // Does nothing before Initialize. Only this overload clears the dirty flag, so saving
            // elsewhere with Write(fileName) leaves the configuration marked unsaved.
            lock (this.internalLock_)
            {
                if (!this.initialized)
                {
                    return;
                }
            }

            this.Write(this.defaultPersistencePath_);
            this.IsWorkingConfigDirty = false;
        }

        /// <summary>
        /// Persist the object configuration on specified location
        /// </summary>
        /// <param name="fileName">Path to persist variable control config file into</param>
        public void Write(string fileName)
        {
            // The name is checked before the initialized test, so an empty name fails even when
            // uninitialized; an uninitialized object otherwise returns without writing.
            Utility.VerifyParamNotNullOrEmpty(fileName, "path");

            lock (this.internalLock_)
            {
                if (!this.initialized)
                {
                    return;
                }
            }

            Logger.InfoFormat("Writing persisted objects to: {0}", fileName);
            Logger.InfoFormat("    Controller user name = {0}", this.Controller.UserName);

            lock (this.internalLock_)
            {
                // The store is opened with true as its second argument, unlike in Read. It is
                // disposed when the block ends, also when the empty-list check throws.
                using (IObjectStore dataStore = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.ObjectStore.Open(fileName, true))
                {
                    if (this.WorkingConfiguration.Count == 0)
                    {
                        throw new InvalidOperationException("WorkingConfiguration is empty.  (Was Initialize() called?)");
                    }

                    // The header record, holding the controller's user name, catalog ID and
                    // firmware major and minor revisions, is written before the objects; both
                    // writes are keyed by the user name.
                    dataStore.Write(this.Controller.UserName, this.Controller.CatalogID, Controller.FWOSRevision.MajorRev, Controller.FWOSRevision.MinorRev);

                    dataStore.Write(this.Controller.UserName, this.WorkingConfiguration.ToArray());

                    // The Modbus map, datalog and recipe objects each also save their own XML
                    // through SaveToXMLFile with a null argument; any that are missing or of
                    // another type are skipped.
                    ICIPConfigObject mapcipObj = this.WorkingConfiguration.Find(O => O.GetGuid() == SuperTDBConstants.GUID_MODBUSMAP);
                    if (mapcipObj != null)
                    {
                        MB_Server mbServer = mapcipObj as MB_Server;
                        if (null != mbServer)
                        {
                            MappingUtility.SaveToXMLFile(mbServer, null);
                        }
                    }

                    ICIPConfigObject logcipObj = this.WorkingConfiguration.Find(O => O.GetGuid() == SuperTDBConstants.GUID_DatalogConfig);
                    if (logcipObj != null)
                    {
                        DatalogObject dto = logcipObj as DatalogObject;
                        if (null != dto)
                        {
                            dto.DLG_Manager.SaveToXMLFile(null);
                        }
                    }

                    ICIPConfigObject recCipObj = this.WorkingConfiguration.Find(O => O.GetGuid() == SuperTDBConstants.GUID_RecipeConfig);
                    if (recCipObj != null)
                    {
                        RecipeObject recipeObj = recCipObj as RecipeObject;
                        if (null != recipeObj)
                        {
                            recipeObj.RCP_Manager.SaveToXMLFile(null);
                        }
                    }
                }
            }
        }

        #endregion

        #region Import
        /// <summary>
        /// Restores the variable Control default config from Persistence
        /// </summary>
        public void Read()
        {
            // Uses the last non-null path given to Initialize.
            this.Read(this.defaultPersistencePath_);
        }

        /// <summary>
        /// Reads the variable Control default config from Persistence
        /// </summary>
        /// <param name="filename">Path to persist variable control objet configuration</param>
        public void Read(string filename)
        {
            // Restoring merges into the existing list instead of clearing it. Refreshing is raised
            // before the lock, each stored object is read and filtered under it, and the closing
            // events follow the same two-step sequence as UploadConfiguration.
            Utility.VerifyParamNotNullOrEmpty(filename, "filename");
            Logger.InfoFormat("Reading persisted objects from: {0}", filename);
            Logger.InfoFormat("    Controller user name = {0}", this.Controller.UserName);

            this.OnConfigurationRefreshing(EventArgs.Empty);

            lock (this.internalLock_)
            {
                this.CurrentDeviceInfoState = DeviceInfoState.Restoring;

                using (IObjectStore dataStore = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.ObjectStore.Open(filename))
                {
                    foreach (object obj in dataStore.Read(this.Controller.UserName, true, false))
                    {
                        ICIPConfigObject cipObj = (ICIPConfigObject)obj;

                        // A matching existing object is replaced and the change announced, but
                        // existing Modbus map, recipe and datalog objects are never replaced. A
                        // stored object that replaces nothing is added unless it is a Modbus map.
                        // Added objects raise no change event.
                        if (this.IsCIPObjectSupported(cipObj))
                        {
                            // Replace existing ...
                            if (this.WorkingConfiguration.Replace(
                                co =>
                                    co.Matches(cipObj) &&
                                    co.GetGuid() != SuperTDBConstants.GUID_MODBUSMAP &&
                                    co.GetGuid() != SuperTDBConstants.GUID_RecipeConfig &&
                                    co.GetGuid() != SuperTDBConstants.GUID_DatalogConfig, cipObj))
                            {
                                // Instance Set object
                                this.OnCIPObjectDataChanged(new CIPObjectChangedEventArgs(cipObj, false));
                            }
                            else if (cipObj.GetGuid() != SuperTDBConstants.GUID_MODBUSMAP)
                            {
                                // Or Add ...
                                this.WorkingConfiguration.Add(cipObj);
                            }
                        }
                    }
                }

                // Runs before the clean flag and Restored state are set, so restored serial
                // objects on a universal slot without the isolated serial module are dropped
                // straight away.
                this.CheckAndClearInvalidSerialisolCIPObjects();

                // Restored data counts as saved; AfterImport sets the flag back to true.
                this.IsWorkingConfigDirty = false;

                this.CurrentDeviceInfoState = DeviceInfoState.Restored;
            }

            this.OnCIPObjectsRefreshed(EventArgs.Empty);
            this.OnConfigurationRefreshed(EventArgs.Empty);
            this.CurrentDeviceInfoState = DeviceInfoState.ManualDormant;

            this.OnConfigurationRefreshed(EventArgs.Empty);
        }

        /// <summary>
        /// Gathers every serial port, DF1, ASCII and Modbus object first, then removes from the
        /// working list while looping over that separate list, so the list being changed is not the
        /// one enumerated. slot is the instance minus COMMSChannelID_UNIV_SLOT_MIN. An instance
        /// below that minimum gives a negative slot and is kept, and an instance one above it is
        /// checked at slot 1. Only a module name ordinally equal to 2080-SERIALISOL keeps the
        /// object.
        /// </summary>
        private void CheckAndClearInvalidSerialisolCIPObjects()
        {
            UniversalPortConfig UPConfigObj = this.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            List<ICIPConfigObject> serialPortObjs = new List<ICIPConfigObject>();
            serialPortObjs.AddRange(this.FindObjects(SuperTDBConstants.GUID_SerialPort));
            serialPortObjs.AddRange(this.FindObjects(SuperTDBConstants.GUID_DF1));
            serialPortObjs.AddRange(this.FindObjects(SuperTDBConstants.GUID_ASCII));
            serialPortObjs.AddRange(this.FindObjects(SuperTDBConstants.GUID_Modbus));
            foreach (var obj in serialPortObjs)
            {
                int slot = (obj.CIPInstance() - PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN);
                if (slot >= 0)
                {
                    string type = UniversalPortConfig.GetModuleNameString(UPConfigObj.GetUPModuleModuleID(slot));
                    if (!string.Equals(type, "2080-SERIALISOL", StringComparison.Ordinal))
                    {
                        workingConfiguration.Remove(obj);
                    }
                }
            }
        }
        #endregion

        #region Open Manual
        /// <summary>
        /// Opens the device specific manual
        /// </summary>
        /// <param name="manualFileName">File name of the device manual<</param>
        [SecurityCritical]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        public void OpenManualFile(string manualFileName)
        {
            // Only names containing .pdf, matched case-sensitively anywhere in the string, are
            // opened; any other name is ignored without a message. Process.Start hands the file to
            // its associated application.
            if (manualFileName.Contains(".pdf"))
            {
                try
                {
                    // Bug 155576: SecuityCritical thus Link demand (conflicting CA2122)

                    // http://msdn.microsoft.com/en-us/library/system.diagnostics.process.startinfo(v=vs.80).aspx
                    Process.Start(manualFileName);
                }
                catch (Win32Exception exc)
                {
                    // Native error 2 shows the file-not-found warning and 5 the access-denied
                    // warning. Any other Win32 error is caught and ignored, and other exception
                    // types propagate.
                    if (exc.NativeErrorCode == 2)
                    {
                        MessageBox.Show(String.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoErrorFileNotFoundMessage, exc.Message, manualFileName), "Connected Components Workbench", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else if (exc.NativeErrorCode == 5)
                    {
                        MessageBox.Show(String.Format(SELDALOR.Micro800.Globalization.DataAndMetadataRes.DeviceInfoErrorAccessDeniedMessage, exc.Message, manualFileName), "Connected Components Workbench", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }
        #endregion

        #region Handle External changes

        /// <summary>
        /// Any IO module configuration change marks the configuration dirty; the event arguments
        /// are not examined.
        /// </summary>
        private void OnIOModuleConfigChanged(object sender, ModuleConfigChangedEventArgs e)
        {
            lock (this.internalLock_)
            {
                this.IsWorkingConfigDirty = true;
            }
        }

        #endregion

        #region Helpers

        private IIOModuleManager GetIOModuleManager()
        {
            IIOModuleManager moduleManager = null;

            // The provider is cast directly, so a registered object of another type throws
            // InvalidCastException; with no provider the result is null.
            IModuleKeeper moduleKeeper = (IModuleKeeper)CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper);
            if (moduleKeeper != null)
            {
                moduleManager = moduleKeeper.IOModuleMgr;
            }

            return moduleManager;
        }

        #endregion

        #region Current Device Info state

        /// <summary>
        /// Getter and setter both lock internalLock_ around the field and log every access at info
        /// level.
        /// </summary>
        public DeviceInfoState CurrentDeviceInfoState
        {
            get
            {
                Logger.InfoFormat("Current DeviceInfo state:{0}", this.currDevState.ToString());

                lock (this.internalLock_)
                {
                    return this.currDevState;
                }
            }
            private set
            {
                lock (this.internalLock_)
                {
                    this.currDevState = value;
                }

                Logger.InfoFormat("Setting Current DeviceInfo state:{0}", this.currDevState.ToString());
            }
        }

        /// <summary>
        /// True only in ManualDormant, the state Read, UploadConfiguration and
        /// NotifyConfigurationChanged set at their end.
        /// </summary>
        public bool IsDevInfoStateDataReady
        {
            get
            {
                lock (this.internalLock_)
                {
                    return this.currDevState == DeviceInfoState.ManualDormant;
                }
            }
        }

        #endregion

        #region Output Pane write
        /// <summary>
        /// Does nothing when shell utilities are not registered. The message is passed on as is, so
        /// callers add their own line breaks.
        /// </summary>
        public void WriteOutputPane(string message)
        {
            ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtilities == null)
            {
                return;
            }
            
            ccwShellUtilities.WriteToOutputWindowGeneralPane(message, false);
        }
        #endregion

        #region Attributes
        /// <summary>
        /// On a failed upload a fresh object is returned instead of the partly filled one.
        /// </summary>
        public static IXLConfigClass UploadIXLConfigClass()
        {
                IXLConfigClass settings = new IXLConfigClass();
            if (AdHocUploadCIPObject(settings))
                {
                    return settings;
                }

            return new IXLConfigClass();
        }
        
        public static IXLConfiguration UploadIXLConfig()
        {
                IXLConfiguration settings = new IXLConfiguration();
            if (AdHocUploadCIPObject(settings))
                {
                    return settings;
                }

            return new IXLConfiguration();  // in case of failure return an empty one
        }




        /// <summary>
        /// The upload result is not checked; the identity object is returned whether or not the
        /// read succeeded.
        /// </summary>
        public static IdentityObject AdHocUploadIdentity()
        {
            IdentityObject identityObject = new IdentityObject();
            AdHocUploadCIPObject(identityObject);

            return identityObject;
        }

        /// <summary>
        /// statusFile is always a new object, even when false is returned.
        /// </summary>
        public static bool AdHocUploadSystemStatus(out SystemStatus statusFile)
        {
            statusFile = new SystemStatus();
            
            return AdHocUploadCIPObject(statusFile);
        }

        /// <summary>
        /// Returns the uploaded status, or a fresh SystemStatus when the upload fails.
        /// </summary>
        private SystemStatus AdHocUploadSystemStatus()
        {
            SystemStatus statusFile;
            if (AdHocUploadSystemStatus(out statusFile))
            {
                return statusFile;
            }

            return new SystemStatus();
        }

        public static bool AdHocDownloadSystemStatus(SystemStatus statusFile)
        {
            return AdHocDownloadCIPObject(statusFile);
        }

        /// <summary>
        /// The upload result is ignored; a port object is always returned.
        /// </summary>
        private PortClass AdHocUploadPortObject()
        {
            PortClass port = new PortClass();
            AdHocUploadCIPObject(port);

            return port;
        }

        // General upload for event driven uploads
        public static bool AdHocUploadCIPObject(ICIPConfigObject obj)
        {
            // Only the first Device2Config verb is executed; an object without upload info returns
            // false without any device call. Result code 0 means success, and any other code gives
            // false.
            IUploadDownloadInfo uploadInfo = obj.GetUploadDownloadInfo(eUploadDownload.Device2Config);
            if (uploadInfo == null)
            {
                return false;
            }

            int result = CIPConnectionWrapper.ExecuteAction(uploadInfo.Verbs.FirstOrDefault(), obj);

            return result == 0;
        }


        public static bool AdHocGetandClearCIPObject(ICIPConfigObject obj)
        {
            // Uses the fixed GetAndClear verb rather than the object's own upload or download
            // info.
            int result = CIPConnectionWrapper.ExecuteAction(SuperTDBConstants.GUID_GetAndClear, obj);

            return result == 0;
        }

        public static bool AdHocDownloadCIPObject(ICIPConfigObject obj)
        {
            // Counterpart of AdHocUploadCIPObject, running the first Config2Device verb instead.
            IUploadDownloadInfo uploadInfo = obj.GetUploadDownloadInfo(eUploadDownload.Config2Device);
            if (uploadInfo == null)
            {
                return false;
            }

            int result = CIPConnectionWrapper.ExecuteAction(uploadInfo.Verbs.FirstOrDefault(), obj);
            return result == 0;
        }
        #endregion

        #region Notifications

        /// <summary>
        /// The names sent are prefixed strings such as DeviceInfo.Initialized, not property names,
        /// so handlers must compare against these strings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying to a local first means the delegate invoked is the one that passed the null
            // check, even if the event field changes meanwhile.
            PropertyChangedEventHandler nameChanged = this.PropertyChanged;
            if (nameChanged != null)
            {
                PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
                nameChanged(this, eventArgs);
            }
        }

        #endregion
    }
}
