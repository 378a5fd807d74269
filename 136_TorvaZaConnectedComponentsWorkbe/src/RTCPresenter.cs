/*
 * Presents a controller's real-time clock to the UI as a set of property descriptors: presence,
 * embedded, auto-update, battery low, enabled, date/time, summer time and remote-mode state. It
 * also offers three actions: sync with the PC clock, show current, and download. One shared
 * instance is built lazily. When device configuration refreshes, that instance is disposed and
 * dropped, so the next access builds a fresh one. The instance listens to online,
 * controller-state, remote-mode and CIP object events, and each handler recomputes RTC presence
 * and action availability. Edits from outside flow through ChangeValue into the RealTimeClock
 * object. Values pushed back from that object use the presenter itself as initiator, so they are
 * not written back.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using SELDALOR.UI.Framework;
    using SELDALOR.Micro800Controller;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.ScanManager;
    using SELDALOR.RunModeDownload;

    public sealed class RTCPresenter: UPModulePresenter {
        /// <summary>
        /// Holds the shared instance. It is set by the Instance getter and cleared by
        /// StaticDeviceInfo_ConfigurationRefreshing.
        /// </summary>
        private static RTCPresenter instance;

        public static readonly object IsRTCEnabledPropID = "IsRTCEnabled";
        public static readonly object IsBatteryLowPropID = "IsBatteryLow";

        #region Dispose pattern
        private bool isDisposed = false;
        /// <summary>
        /// isDisposed guards against removing the handlers twice, but the base Dispose is called
        /// every time.
        /// </summary>
        protected override void Dispose(bool isDisposing) {
            if (!isDisposed) {
                if (isDisposing) {
                    // Switching auto-update off first takes UploadTransaction out of the scan
                    // manager before the handlers are removed.
                    IsAutoUpdating = false;

                    DeviceInfo.Instance.CIPObjectDataChanged -= DeviceInfo_CIPObjectDataChanged;
                    ConnectedController.Instance.IsOnlineChanged -= Controller_IsOnlineChanged;
                    ConnectedController.Instance.ControllerStateChanged -= ConnectedController_ControllerStateChange;
                    RmdFacade.Unsubscribe<RmdModeChangedEventArgs>(RmdEventTypes.RmdModeChanged, RmdModeChanged);
                }
                isDisposed = true;
            }
            base.Dispose(isDisposing);
        }
        #endregion

        /// <summary>
        /// Runs once per type. The refresh handler it adds is not removed in Dispose, so it
        /// outlives every instance.
        /// </summary>
        static RTCPresenter() {
            // Subscribe to device info events:
            DeviceInfo.Instance.ConfigurationRefreshing += StaticDeviceInfo_ConfigurationRefreshing;
        }

        //  For each slot, there will be a new instance of the RTC object.  
        //  To get the 0 Index RTC use Instance even if there is no RTC Module we will always return an instance of RTCPresenter
        public static RTCPresenter Instance {
            get {
                if (instance == null) {
                    // Micro810 and Micro820 get a null slot, which marks the embedded RTC. Every
                    // other controller uses slot 0. An instance is returned even when no RTC
                    // module exists.
                    if (DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820()) { 
                        //  Embedded RTC can only be at slot 0
                        instance = new RTCPresenter(null);
                    } else {
                        //  If we are passed our embedded slot for the controller then pass null.  Otherwise 0
                        instance = new RTCPresenter(0);
                    }
                }
                return instance;
            }
        }

        private static void StaticDeviceInfo_ConfigurationRefreshing(object sender, EventArgs e) {
            if (instance != null) {
                // Disposing removes the event handlers the old instance added, so it stops
                // reacting before it is dropped.
                instance.Dispose(); // Release subscribers (to ChangeValue reqs from controller).
                instance = null;
            }
        }

        public event EventHandler<RTCActionEventArgs> ActionUnavailable;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invoke.
        /// </summary>
        public void OnActionUnavailable(RTCAction action) {
            EventHandler<RTCActionEventArgs> actionUnavailable = ActionUnavailable;
            if (actionUnavailable != null) {
                actionUnavailable(this, new RTCActionEventArgs { ActionType = action });
            }
        }

        /// <summary>
        /// Presence is updated first because both availability checks read RTCIsPresent.
        /// </summary>
        public void UpdateRTCActions() {
            UpdateRTCIsPresent();
            ShowCurrentRTCActionUpdateAvailable();
            DownloadRTCActionIsUpdateAvailable();
        }

        private RTCPresenter(int? slot) : base(slot) {

            // IsRTCPresentProp is created lazily by its getter, so reading it here is what builds
            // it.
            SupportedProperties.Add(IsRTCPresentProp);
            IsEmbeddedProp = new PropDescriptor<bool>(this) { Text = "Is RTC Embedded", IsReadOnly = true };
            SupportedProperties.Add(IsEmbeddedProp);
            IsAutoUpdatingProp = new PropDescriptor<bool>(this) { Text = PresentationAndUIRes.RTCIsAutoUpdatingCaption };
            SupportedProperties.Add(IsAutoUpdatingProp);
            IsBatteryLowProp = new PropDescriptor<bool>(this) { ID = IsBatteryLowPropID, Text = PresentationAndUIRes.RTCRTCBatteryCaption, IsReadOnly = true };
            SupportedProperties.Add(IsBatteryLowProp);
            IsRTCEnabledProp = new PropDescriptor<bool>(this) { ID = IsRTCEnabledPropID, Text = PresentationAndUIRes.RTCEnabledCheckCaption };
            SupportedProperties.Add(IsRTCEnabledProp);
            DateTime minDateTime = new DateTime(PPICDConstants.RTCYearBounds[0], 1, 1);
            // The upper bound is one tick before 1 January of the year after RTCYearBounds[1]. For
            // an upper year Y, that is 31 December of Y at 23:59:59.9999999.
            DateTime maxDateTime = new DateTime(PPICDConstants.RTCYearBounds[1] + 1, 1, 1) - new TimeSpan(1);
            DateTimeProp = new PropDescriptor<DateTime>(this) { ID = "DateTime", Text = PresentationAndUIRes.RTCDateTimeCaption, RawValueRange = new[] { minDateTime, maxDateTime } };
            SupportedProperties.Add(DateTimeProp);
            IsSummerTimeProp = new PropDescriptor<bool>(this) { Text = PresentationAndUIRes.RTCIsSummerTimeCaption };
            SupportedProperties.Add(IsSummerTimeProp);

            IsInRmdModeProp = new PropDescriptor<bool>(this);
            SupportedProperties.Add(IsInRmdModeProp);

            // This is captured before the state-change subscription because
            // IsDownloadRtcActionAvailable reads its CurrentControllerMode.
            LastControllerState = ConnectedController.Instance.ControllerState;

            // Subscribe to device info events:
            DeviceInfo.Instance.CIPObjectDataChanged += DeviceInfo_CIPObjectDataChanged;
            ConnectedController.Instance.IsOnlineChanged += Controller_IsOnlineChanged;
            ConnectedController.Instance.ControllerStateChanged += ConnectedController_ControllerStateChange;
            RmdFacade.Subscribe<RmdModeChangedEventArgs>(RmdEventTypes.RmdModeChanged, RmdModeChanged);

            // This runs after the subscriptions. Offline or with no RTC, it assigns
            // IsAutoUpdating, and that setter also computes the initial availability of the show
            // and download actions.
            UpdateRTCIsPresent();
        }

        public PropDescriptor<bool> IsRTCPresentProp {
            get {
                return isRTCPresentProp ?? (isRTCPresentProp = new PropDescriptor<bool>(this) { Text = "Is RTC Present", IsReadOnly = true });
            }
        }

        public PropDescriptor<bool> IsEmbeddedProp {
            get;
            private set;
        }

        public PropDescriptor<bool> IsAutoUpdatingProp {
            get;
            private set;
        }

        public PropDescriptor<bool> IsBatteryLowProp {
            get;
            private set;
        }

        public PropDescriptor<bool> IsRTCEnabledProp {
            get;
            private set;
        }        

        public PropDescriptor<bool> IsInRmdModeProp {
            get;
            private set;
        }

        public PropDescriptor<DateTime> DateTimeProp {
            get;
            private set;
        }

        public PropDescriptor<bool> IsSummerTimeProp {
            get;
            private set;
        }

        public ActionDescriptor SyncWithPCClockAction {
            get {
                return syncWithPCClockAction ?? (syncWithPCClockAction = new ActionDescriptor(this, PresentationAndUIRes.RTCRTCSyncWithPCClockCaption) {
                    Action = () =>
                    {
                        // Auto-update is turned off first because DownloadRTC throws while it is
                        // on.
                        if (IsAutoUpdating) {
                            IsAutoUpdating = false;
                        }
                        // Passing the action, not this, as initiator makes ChangeValue write
                        // DateTime.Now into the RealTimeClock object.
                        ChangeValue(DateTimeProp, DateTime.Now, syncWithPCClockAction);
                        // When offline or with no RTC present, the new time stays local and is not
                        // downloaded.
                        if (ConnectedController.Instance.IsOnline && RTCIsPresent) {
                            DownloadRTC();
                        }
                        return null;
                    }
                });
            }
        }

        private void SyncWithPCClockActionUpdateAvailable() {
            // Availability here depends only on remote-mode status, not on the online state.
            bool isAvailable = !IsInRmdMode();
            SyncWithPCClockAction.IsAvailable = isAvailable;
        }

        public ActionDescriptor ShowCurrentRTCAction {
            get {
                return showCurrentRTCAction ?? (showCurrentRTCAction = new ActionDescriptor(this, PresentationAndUIRes.RTCRTCShowCurrentCaption) {
                    Action = () =>
                    {
                        IsAutoUpdating = true;
                        return null;
                    }
                });
            }
        }

        private void ShowCurrentRTCActionUpdateAvailable() {
            bool isAvailable =IsShowCurrentRTCActionAvailable();
            // ActionUnavailable fires on every call that finds the action unavailable, even if it
            // already was unavailable.
            if (!isAvailable) {
                OnActionUnavailable(RTCAction.ShowCurrentRTC);
            }
            ShowCurrentRTCAction.IsAvailable = isAvailable;
        }

        private bool IsShowCurrentRTCActionAvailable() {
            if (!ConnectedController.Instance.IsOnline) { return false; }
            if (!RTCIsPresent) { return false; }
            if (IsAutoUpdating) { return false; }
            if (IsInRmdMode()) { return false; }

            return true;
        }

        public ActionDescriptor DownloadRTCAction {
            get {
                return downloadRTCAction ?? (downloadRTCAction = new ActionDescriptor(this, PresentationAndUIRes.RTCRTCDownloadCaption) {
                    Action = () =>
                    {
                        // DownloadRTC either returns null or throws when the presenter state does
                        // not allow a download.
                        return DownloadRTC();
                    }
                });
            }
        }

        private void DownloadRTCActionIsUpdateAvailable() {
            bool isAvailable = IsDownloadRtcActionAvailable();
            if (!isAvailable) {
                OnActionUnavailable(RTCAction.DownloadRTC);
            }
            DownloadRTCAction.IsAvailable = isAvailable;
        }

        private bool IsDownloadRtcActionAvailable() {
            if (!ConnectedController.Instance.IsOnline) { return false; }
            // Download, unlike show-current, is also blocked while the controller is in Program
            // mode.
            if (LastControllerState.CurrentControllerMode == ControllerMode.Program) { return false; }
            if (!RTCIsPresent) { return false; }
            if (IsAutoUpdating) { return false; }
            if (IsInRmdMode()) { return false; }
            return true;
        }

        private RealTimeClock RealTimeClock {
            get {
                return realTimeClock;
            }
            set {
                // The test compares references, so changes made inside the same object are not
                // pushed again through this setter.
                if (!object.ReferenceEquals(value, realTimeClock)) {
                    realTimeClock = value;
                    // The new object is still stored, but nothing is pushed while IsBatteryLowProp
                    // is unassigned.
                    if (IsBatteryLowProp == null) { return; }
                    // Passing this as initiator makes ChangeValue forward these values to the base
                    // without writing them back into the clock.
                    ChangeValue(IsBatteryLowProp, realTimeClock.BatteryLow, this);
                    ChangeValue(IsRTCEnabledProp, realTimeClock.RTCEnable, this);
                    ChangeValue(DateTimeProp, realTimeClock.DateTime, this);
                    ChangeValue(IsSummerTimeProp, realTimeClock.SummerTime, this);
                }
            }
        }

        private bool RTCIsPresent {
            get {
                return rtcIsPresent;
            }
            set {
                // A change notification goes out only when the value actually flips.
                if (value != rtcIsPresent) {
                    rtcIsPresent = value;
                    ChangeValue(IsRTCPresentProp, rtcIsPresent, this);
                }
            }
        }

        private void UpdateRTCIsPresent() {
            // Embedded controllers always have an RTC. Online, presence comes from the RTCPresent
            // flag of a freshly uploaded clock object, and a failed upload counts as not present.
            // Offline, the physical ID configured for slot 0 decides.
            if (DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820()) {
                RTCIsPresent = true;
            } else if (ConnectedController.Instance.IsOnline) {
                var realTimeClock = RealTimeClock.Upload(false) as RealTimeClock;
                RTCIsPresent = (realTimeClock != null) ? realTimeClock.RTCPresent : false;

            } else {
                ushort slot0 = UPConfigPresenter.Instance.GetPhysicalID(0);
                RTCIsPresent = PPICDConstants.IsUPRealTimeClock(slot0);
            }
            // Auto-update can only run while online and with an RTC present.
            if (!ConnectedController.Instance.IsOnline || !RTCIsPresent) {
                IsAutoUpdating = false;
            }
        }

        private bool IsAutoUpdating {
            get {
                return isAutoUpdating;
            }
            set {
                // When the value is true, the cached UploadTransaction is registered with the scan
                // manager at the slow clock rate. When false, that same object is removed.
                if (value != isAutoUpdating) {
                    isAutoUpdating = value;
                    if (isAutoUpdating) {
                            ConnectedController.Instance.ScanManager.Add(ScanManager.SCAN_RATE_SLOW_CLOCK, UploadTransaction, this);
                    } else {
                            ConnectedController.Instance.ScanManager.Remove(UploadTransaction);
                    }
                    ChangeValue(IsAutoUpdatingProp, isAutoUpdating, this);
                }

                // These two calls sit outside the change check, so every assignment refreshes
                // availability, even when the value did not change.
                ShowCurrentRTCActionUpdateAvailable();
                DownloadRTCActionIsUpdateAvailable();
            }
        }

        private RTCUploadTransaction UploadTransaction {
            get {
                // One instance is created and kept, so Remove receives the same object that Add
                // registered.
                if (uploadTransaction == null) {
                    uploadTransaction = new RTCUploadTransaction();
                }
                return uploadTransaction;
            }
        }

        private IControllerStateChange LastControllerState { get; set; }

        private IUPModule UPModule { get; set; }

        protected override void GetConfigObjects() {
            base.GetConfigObjects();
            // Looks up the RTC configuration object by its file GUID. The RealTimeClock setter
            // then pushes its values out.
            RealTimeClock = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance.FindObject<RealTimeClock>(SuperTDBConstants.GUID_RTCFile);
        }

        protected override object GetRawValue(PropDescriptor propDesc) {
            object rawValue = null;
            bool rawValueRetrieved = false;

            // With no RealTimeClock, every property, including presence and auto-update, falls
            // back to the base presenter.
            if (RealTimeClock != null) {
                // The catalog ID is replaced by UPModule's name only for non-embedded controllers
                // that have a UPModule.
                if (propDesc == CatalogIDProp && !TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance.Controller.IsMicro810() && !TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance.Controller.IsMicro820() && UPModule != null) {
                    rawValue = UPModule.Name;
                    rawValueRetrieved = true;
                } else if (propDesc == IsRTCPresentProp) {
                    rawValue = RTCIsPresent;
                    rawValueRetrieved = true;
                } else if (propDesc == IsEmbeddedProp) {
                    rawValue = (TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance.Controller.IsMicro810() || TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance.Controller.IsMicro820());
                    rawValueRetrieved = true;
                } else if (propDesc == IsAutoUpdatingProp) {
                    rawValue = IsAutoUpdating;
                    rawValueRetrieved = true;
                } else if (propDesc == IsBatteryLowProp) {
                    rawValue = RealTimeClock.BatteryLow;
                    rawValueRetrieved = true;
                } else if (propDesc == IsRTCEnabledProp) {
                    rawValue = RealTimeClock.RTCEnable;
                    rawValueRetrieved = true;
                } else if (propDesc == DateTimeProp) {
                    rawValue = RealTimeClock.DateTime;
                    rawValueRetrieved = true;
                } else if (propDesc == IsSummerTimeProp) {
                    rawValue = RealTimeClock.SummerTime;
                    rawValueRetrieved = true;
                } else if (propDesc == IsInRmdModeProp) {
                    rawValue = IsInRmdMode();
                    rawValueRetrieved = true;
                }
            }

            if (!rawValueRetrieved) {
                rawValue = base.GetRawValue(propDesc);
            }
            return rawValue;
        }

        public override void ChangeValue(IdentifiedValue value, object initiator) {
            Utility.VerifyParamNotNull(value, "value");
            // A change the presenter started itself is only forwarded to the base. Changes from
            // any other initiator are first written into the clock object.
            if (initiator != this) {
                if (value.PropDesc == IsAutoUpdatingProp) {
                    IsAutoUpdating = (bool)value.Value;
                } else if (value.PropDesc == IsRTCEnabledProp && RealTimeClock != null) {
                    RealTimeClock.RTCEnable = (bool)value.Value;
                    // Turning the RTC on also clips the stored date/time through ClipDateTime.
                    if (RealTimeClock.RTCEnable) {
                        RealTimeClock.ClipDateTime();
                    }
                    // ChangedCIPObject marks the clock object as edited.
                    ChangedCIPObject = RealTimeClock;
                } else if (value.PropDesc == DateTimeProp && RealTimeClock != null) {
                    RealTimeClock.DateTime = (DateTime)value.Value;
                    ChangedCIPObject = RealTimeClock;
                } else if (value.PropDesc == IsSummerTimeProp && RealTimeClock != null) {
                    RealTimeClock.SummerTime = (bool)value.Value;
                    ChangedCIPObject = RealTimeClock;
                }
            }
            // The base receives every change, whoever the initiator is.
            base.ChangeValue(value, initiator);
        }

        private void Controller_IsOnlineChanged(object sender, EventArgs e) {
            UpdateRTCIsPresent();
            ShowCurrentRTCActionUpdateAvailable();
            DownloadRTCActionIsUpdateAvailable();

            // Sync availability depends only on remote mode, but it is refreshed here along with
            // the others.
            SyncWithPCClockActionUpdateAvailable();
        }

        private void RmdModeChanged(object sender, RmdModeChangedEventArgs e) {
            UpdateRTCIsPresent();
            ShowCurrentRTCActionUpdateAvailable();
            DownloadRTCActionIsUpdateAvailable();

            SyncWithPCClockActionUpdateAvailable();
            // The new remote-mode state is pushed with this as initiator, so ChangeValue only
            // forwards it.
            var rmdIV = new IdentifiedValue(IsInRmdModeProp, IsInRmdMode()); 
            ChangeValue(rmdIV, this);
        }

        private bool IsInRmdMode() {
            return RmdFacade.GetRmdStatusQuerier().IsInRmd();
        }

        private void DeviceInfo_CIPObjectDataChanged(object sender, CIPObjectChangedEventArgs e) {
            // Null arguments and removals are ignored. Only RealTimeClock objects replace the
            // current clock, and other CIP objects are skipped.
            if ((e == null) || e.ObjectWasRemoved) {
                return;
            }
            var changedRealTimeClock = e.CIPObject as RealTimeClock;
            if (changedRealTimeClock != null) {
                RealTimeClock = changedRealTimeClock;
            }
        }

        private void ConnectedController_ControllerStateChange(object sender, EventArgs e) {
            // An event argument of any other type is stored as null.
            ControllerStateChange controllerStateChange = e as ControllerStateChange;
            LastControllerState = controllerStateChange;
            DownloadRTCActionIsUpdateAvailable();   //  Needed to catch programming mode state change
        }

        private object DownloadRTC() {
            // The same conditions that disable the download action make this throw. Callers such
            // as SyncWithPCClockAction turn auto-update off first.
            if (!ConnectedController.Instance.IsOnline || !RTCIsPresent || IsAutoUpdating) {
                throw new InvalidOperationException("Bad presenter state when trying to download RTC object.");               
            }
            // After a successful download with the RTC enabled, auto-update restarts, and through
            // its setter the show and download actions become unavailable again.
            if (RealTimeClock.Download() && RealTimeClock.RTCEnable) {
                IsAutoUpdating = true;
            }                                                                                                       
            return null;
        }

        private RealTimeClock realTimeClock;
        private bool rtcIsPresent;
        private bool isAutoUpdating;

        private PropDescriptor<bool> isRTCPresentProp;

        private ActionDescriptor syncWithPCClockAction;
        private ActionDescriptor showCurrentRTCAction;
        private ActionDescriptor downloadRTCAction;

        private RTCUploadTransaction uploadTransaction;

        /// <summary>
        /// A scan item that requests an upload of the RTC file object each time the scan manager
        /// executes it. The argument is ignored.
        /// </summary>
        private class RTCUploadTransaction : ScanItemTransaction {
            public override string Name {
                get { return GetType().Name; }
            }
            public override void Execute(object obj) {
                ConnectedController.Instance.UploadCipObject(SuperTDBConstants.GUID_RTCFile, true);
            }
        }
    }

    /// <summary>
    /// Tells ActionUnavailable subscribers which action was just found to be unavailable.
    /// </summary>
    public class RTCActionEventArgs : EventArgs {
        public RTCAction ActionType { get; set; }
    }
}
