using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800Controller;
using SELDALOR.ScanManager;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface {
        /// <summary>
    /// Provide SystemStatus monitor and memory mudule monitor.
    /// </summary>
    public abstract class SystemStatusUpdater : DiagnoseViewModelBase {
        //System Status
        #region SystemStatus Monitor

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemStatusUpdater" /> class.
        /// </summary>
        public SystemStatusUpdater()
            : base() {
            // Both constructors subscribe and read the memory module; CleanUp unsubscribes.
            ConnectedControllerInstance.SystemStatusChanged += new EventHandler(ControllerSystemStatusChanged);
            RefreshMemoryModule();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemStatusUpdater" /> class.
        /// </summary>
        /// <param name="deviceInfo"> The instance of device info.</param>
        public SystemStatusUpdater(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController) {
            // Without a controller nothing is subscribed, as in the base; without a device info no
            // memory module is read.
            if (ConnectedControllerInstance != null) {
                ConnectedControllerInstance.SystemStatusChanged += new EventHandler(ControllerSystemStatusChanged);
            }
            if (DeviceInfoInstance != null) {
                RefreshMemoryModule();
            }
        }
        public event EventHandler IsMemoryModuleObjectChanged;

        public event EventHandler IsSystemStatusObjectChanged;

        public event EventHandler IsProgramModeChanged;

        public event EventHandler IsOnlineModeChanged;

        public event EventHandler IsDownloadingModeChanged;

        /// <summary>
        /// The scan transaction that uploads the memory module object while auto updating.
        /// </summary>
        private static MmUploadTransaction uploadTransaction;

        private bool isPasswordMismatchChanged;

        private bool isMemoryCardPresent;

        private bool isUserProgramCompatible;

        private bool isAutoUpdating;

        private bool isFaulted;

        private bool isInProgMode;

        private SystemStatus systemStatusObj;

        private MemoryModule memoryModuleObj;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private MmUploadTransaction UploadTransaction {
            get {
                // Created lazily so that Add and Remove in IsAutoUpdating always refer to the same
                // object.
                if (uploadTransaction == null) {
                    uploadTransaction = new MmUploadTransaction(this);
                }

                return uploadTransaction;
            }
        }

        /// <summary>
        /// Get or Set a property that determines whether the memory module password mismatches.
        /// </summary>
        /// <value>
        ///     True if the memory module password mismatches.
        /// </value>
        public bool IsPasswordMismatchChanged {
            get {
                return isPasswordMismatchChanged;
            }

            set {
                if (value != isPasswordMismatchChanged) {
                    isPasswordMismatchChanged = value;
                    NotifyPropertyChanged("IsPasswordMismatchChanged");
                }
            }
        }

        /// <summary>
        /// Get or Set the property that determines whether the memory module are present.
        /// </summary>
        /// <value>
        ///   True if the memory module are present.
        /// </value>
        public bool IsMemoryCardPresent {
            get {
                return isMemoryCardPresent;
            }

            set {
                if (value != isMemoryCardPresent) {
                    isMemoryCardPresent = value;
                    NotifyPropertyChanged("IsMemoryCardPresent");
                }
            }
        }

        /// <summary>
        /// Get or Set the property that determines whether the user program are compatible.
        /// </summary>
        /// <value>
        ///   True if the user program are compatible.
        /// </value>
        public virtual bool IsUserProgramCompatible {
            get {
                return isUserProgramCompatible;
            }

            set {
                if (value != isUserProgramCompatible) {
                    isUserProgramCompatible = value;
                    NotifyPropertyChanged("IsUserProgramCompatible");
                }
            }
        }

        /// <summary>
        /// Get or Set a property that determines whether the auto updating 
        /// </summary>
        /// <value>
        ///     True if updating automatically.
        /// </value>
        public bool IsAutoUpdating {
            get { return isAutoUpdating; }
            set {
                if (value != isAutoUpdating) {
                    isAutoUpdating = value;
                    // Without a controller the flag still changes, but no scan is added or
                    // removed.
                    if (this.ConnectedControllerInstance != null) {
                        if (isAutoUpdating) {
                            // While auto updating, the memory module object is uploaded at the
                            // slow clock scan rate.
                            this.ConnectedControllerInstance.ScanManager.Add(ScanManager.SCAN_RATE_SLOW_CLOCK, UploadTransaction, null);
                        } else {
                            this.ConnectedControllerInstance.ScanManager.Remove(UploadTransaction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the protocol controller has a major or
        /// non-recoverable error.
        /// </summary>
        /// <remarks>
        /// When set to True, the protocol controller has a major or non-recoverable error. The
        /// protocol controller stops all PCCC communication over the communication links
        /// and indicates this state on the front of the device with the status LED.
        /// 
        /// When set to False, the protocol controller has no major or non-recoverable error.
        /// </remarks> <value>
        /// True if has a major or non-recoverable error, otherwise false.
        /// </value>
        protected bool IsFaulted {
            get {
                return isFaulted;
            }

            set {
                if (value != isFaulted) {
                    // Offline the stored value is forced to false, whatever is assigned, so a
                    // stale fault is not shown.
                    if (IsOnline == true) {
                        isFaulted = value;
                    }
                    else {
                        isFaulted = false;
                    }
                    // Raised whenever the requested value differs, even when being offline leaves
                    // the stored value unchanged.
                    this.OnSystemStatusObjectChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the protocol controller is scanning in program
        /// mode.
        /// </summary>
        /// <remarks>
        ///   True if is scanning in program mode, otherwise false.
        /// </remarks>
        protected bool IsInProgMode {
            get {
                return isInProgMode;
            }

            set {
                if (value != isInProgMode) {
                    // Same offline rule as IsFaulted: program mode reads false while offline.
                    if (IsOnline == true) {
                        isInProgMode = value;
                    }
                    else {
                        isInProgMode = false;
                    }

                    this.OnProgramModeChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets SystemStatus.
        /// </summary>
        protected SystemStatus SystemStatus {
            get {
                return systemStatusObj;
            }

            set {
                // The first assignment raises the status event; later changes refresh the memory
                // module instead, because they compare by reference.
                if (systemStatusObj == null) {
                    systemStatusObj = value;
                    OnSystemStatusObjectChanged(new EventArgs());
                }
                else if (value != systemStatusObj) {
                    systemStatusObj = value;
                    RefreshMemoryModule();
                }
            }
        }

        /// <summary>
        /// Gets or sets memory module instance.
        /// </summary>
        protected MemoryModule MemoryModule {
            get {
                return memoryModuleObj;
            }

            set {
                // The first assignment always raises, even when the value is null; later changes
                // are compared with Equals. Setting a non-null value back to null throws.
                if (memoryModuleObj == null) {
                    memoryModuleObj = value;
                    OnMemoryModuleObjectChanged(new EventArgs());
                }
                else if (!memoryModuleObj.Equals(value)) {
                    memoryModuleObj = value;
                    OnMemoryModuleObjectChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Update the system status.
        /// </summary>
        /// <param name="state">System Status Change event object</param>
        protected void UpdateSystemStatus(Object state) {
            SystemStatus tmp = null;

            // Online, the status comes from the change event when there is one, and otherwise from
            // an ad hoc upload.
            if (IsOnline == true) {
                // cast state
                if (state != null) {
                    SystemStatusChange systemStatusChangeEvent = state as SystemStatusChange;
                    if (systemStatusChangeEvent != null) {
                        // The status copy is taken before StatusObject is read, so tmp holds the
                        // current status.
                        systemStatusChangeEvent.GetCopyOfCurrStatus();
                        tmp = systemStatusChangeEvent.StatusObject;
                    }
                } else if (!DeviceInfo.AdHocUploadSystemStatus(out tmp)) {
                    tmp = null;
                }
            }
            // Offline or after a failed upload, the status falls back to the object held by
            // DeviceInfoInstance.
            if (tmp == null && DeviceInfoInstance != null) {
              tmp = DeviceInfoInstance.FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile);
            }
            if (tmp != null) {
                // Program mode is set before SystemStatus so that ProgramModeChanged handlers run
                // before the memory module refresh.
                IsInProgMode = tmp.IsInProgramMode;
                SystemStatus = tmp;
                IsFaulted = tmp.IsFaulted;
                // The conversion treats any nonzero MMPasswordMismatch as true, and the event is
                // raised only when the flag flips.
                if (IsPasswordMismatchChanged != Convert.ToBoolean(tmp.MMPasswordMismatch)) {
                    IsPasswordMismatchChanged = Convert.ToBoolean(tmp.MMPasswordMismatch);
                    OnSystemStatusObjectChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Resfresh the memory module.
        /// </summary>
        public void RefreshMemoryModule() {
            // 0xFFFF is passed as the instance argument to FindObject, as it stands.
            MemoryModule = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_MemoryModule, 0xFFFF) as MemoryModule;

            if (MemoryModule == null) {
                return;
            }

            // Presence and compatibility are copied only while online; offline,
            // IsMemoryCardPresent is cleared by ControllerIsOnlineChanged.
            if (ConnectedControllerInstance != null && ConnectedControllerInstance.IsOnline) {
                if (IsMemoryCardPresent != MemoryModule.MemoryModulePresent || IsUserProgramCompatible != MemoryModule.UserProgramCompatible) {
                    IsMemoryCardPresent = MemoryModule.MemoryModulePresent;
                    IsUserProgramCompatible = MemoryModule.UserProgramCompatible; 
                    OnSystemStatusObjectChanged(new EventArgs());
                    OnMemoryModuleObjectChanged(new EventArgs());
                }
            }
        }

        protected virtual void OnDownloadingModeChanged(EventArgs e) {
            if (IsDownloadingModeChanged != null) {
                IsDownloadingModeChanged(this, e);
            }
        }

        protected virtual void OnlineModeChanged(EventArgs e) {
            if (IsOnlineModeChanged != null) {
                IsOnlineModeChanged(this, e);
            }
        }


        /// <summary>
        /// Indicates SystemStatus is updated.
        /// </summary>
        /// <param name="e">System state updated</param>
        protected virtual void OnSystemStatusObjectChanged(EventArgs e) {
            if (IsSystemStatusObjectChanged != null) {
                IsSystemStatusObjectChanged(this, e);
            }
        }

        /// <summary>
        /// Indicates SystemStatus is updated.
        /// </summary>
        /// <param name="e">System state updated</param>
        protected virtual void OnProgramModeChanged(EventArgs e) {
            if (IsProgramModeChanged != null) {
                IsProgramModeChanged(this, e);
            }
        }


        /// <summary>
        /// Indicates Memory Module status is updated.
        /// </summary>
        /// <param name="e">System state updated</param>
        protected virtual void OnMemoryModuleObjectChanged(EventArgs e) {
            if (IsMemoryModuleObjectChanged != null) {
                IsMemoryModuleObjectChanged(this, e);
            }
        }

        /// <summary>
        /// Event is received when the controller reports a system status change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ControllerSystemStatusChanged(object sender, EventArgs e) {
            SystemStatusChange systemStatusChangeEvent = e as SystemStatusChange;
            UpdateSystemStatus(systemStatusChangeEvent);
        }

        /// <summary>
        /// Event is receive when the On/Off-line state changed,
        /// change the state of ui elements according to the device's online/offline state
        /// </summary>
        /// <param name="sender"> The source of the event.</param>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e) {
            base.ControllerIsOnlineChanged(sender, e);
            if (IsOnline) {
                // Going online starts the periodic memory module upload.
                IsAutoUpdating = true;
            }
            else {
                IsAutoUpdating = false;
                IsMemoryCardPresent = false;
                // Passing null while offline reloads the status from DeviceInfoInstance, and the
                // IsFaulted and IsInProgMode setters force both flags to false.
                UpdateSystemStatus(null);
            }
            OnSystemStatusObjectChanged(new EventArgs());
        }

        /// <summary>
        /// Evnet is received when the debug mode change
        /// </summary>
        /// <param name="sender"> The source of the event.</param>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void OnDebugModeChanged(object sender, EventArgs e) {
            base.OnDebugModeChanged(sender, e);
            if (IsOnline == true) {
                OnSystemStatusObjectChanged(new EventArgs());
            }
        }

        public override void CleanUp() {
            try {
                if (this.ConnectedControllerInstance != null) {
                    // finally makes sure base.CleanUp runs even if unsubscribing throws.
                    this.IsAutoUpdating = false;
                    this.ConnectedControllerInstance.SystemStatusChanged -= ControllerSystemStatusChanged;
                }
            }
            finally {
                base.CleanUp();
            }

        }

        #endregion

        private class MmUploadTransaction : ScanItemTransaction {
            private readonly SELDALOR.Micro800Controller.ConnectedController connectedControllerInstance;

            public MmUploadTransaction(SystemStatusUpdater parent) {
                // The controller is captured once; the transaction does not follow later changes
                // to the parent's controller.
                this.connectedControllerInstance = parent.ConnectedControllerInstance;
            }

            public override string Name {
                get { return this.GetType().Name; }
            }

            public override void Execute(object obj) {
                if (this.connectedControllerInstance != null) {
                    // Execute only requests the upload. The result is expected to reach this view
                    // model through FindObject in RefreshMemoryModule.
                    this.connectedControllerInstance.UploadCipObject(SuperTDBConstants.GUID_MemoryModule, true);
                }
            }
        }
    }
}
