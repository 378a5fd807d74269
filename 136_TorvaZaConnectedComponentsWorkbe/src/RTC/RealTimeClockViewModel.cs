/*
 * Presents a controller's real-time clock for viewing and setting, together with battery state and
 * the run-mode and free-running clock options. UpdateDataObjects looks up the RealTimeClock data
 * object from DeviceInfoInstance. SetControllerDateTime then copies its date, time and battery
 * flags into notifying properties; it runs on each CIP data change and whenever the controller is
 * online after an online-state change. While online, a scan transaction periodically uploads the
 * RTC object, and going offline or CleanUp removes it. CommitDateTime writes the user's chosen
 * date and time, or one built from the computer's clock, back to the controller through an ad hoc
 * download of the wall clock object.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Collections.Generic;
using System.Windows;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using SELDALOR.ScanManager;
using SELDALOR.Micro800Controller;
using System.Linq;
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RTC
{
    public class RealTimeClockViewModel : CCWViewModelBase
    {
        #region Editable CLR properties

        private string _currentDate = String.Empty;
        private string _currentTime = String.Empty;

        /// <summary>
        /// The current hour
        /// </summary>
        private int _hour;
        /// <summary>
        /// Hours, Minutes and Seconds raise change notification on every set, even for an unchanged
        /// value, and never clamp. Out-of-range values are reported only through
        /// GetValidationError.
        /// </summary>
        public int Hours
        {
            get
            {
                return _hour;
            }
            set
            {
                _hour = value;
                NotifyPropertyChanged("Hours");
            }
        }

        /// <summary>
        /// The current second
        /// </summary>
        private int _seconds;
        public int Seconds
        {
            get
            {
                return _seconds;
            }
            set
            {
                _seconds = value;
                NotifyPropertyChanged("Seconds");
            }
        }

        /// <summary>
        /// The current Minute
        /// </summary>
        private int _minutes;
        public int Minutes
        {
            get
            {

                return _minutes;
            }
            set
            {
                _minutes = value;
                NotifyPropertyChanged("Minutes");
            }
        }

        /// <summary>
        /// Indicate if the RTC time change at run mode is configurable by user.
        /// </summary>
        public bool IsRunModeClockChangeConfigurable { get { return this.rtcDataModel.IsRunModeClockChangeConfigurable; } }

        /// <summary>
        /// indicate the real time clock can change at the run mode or not.
        /// </summary>
        public bool IsRunModeClockChangeEnabled
        {
            // Reads and writes go straight to rtcDataModel, so these properties need
            // UpdateDataObjects to have found the model first.
            get { return this.rtcDataModel.IsRunModeClockChangeEnabled; }
            set
            {
                // The change guard makes NotifyConfigurationChanged fire only when the stored flag
                // actually changes, not when a binding writes back the same value.
                if (this.rtcDataModel.IsRunModeClockChangeEnabled != value)
                {
                    this.rtcDataModel.IsRunModeClockChangeEnabled = value;
                    NotifyPropertyChanged("IsRunModeClockChangeEnabled");
                    NotifyConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// Indicate if the RTC uses a Free Running option is supported.
        /// </summary>
        public bool IsFreeRunningRtcSupported { get { return SuperTDB.Instance.IsFreeRunningRtcOptionSupported; } }

        /// <summary>
        /// indicate the real time clock run with the Free running RTC option.
        /// </summary>
        public bool IsFreeRunningRtcEnabled
        {
            get { return this.rtcDataModel.IsFreeRunningRtcOptionEnabled; }
            set
            {
                // Same guard as IsRunModeClockChangeEnabled, applied to the data model's
                // IsFreeRunningRtcOptionEnabled flag.
                if (this.rtcDataModel.IsFreeRunningRtcOptionEnabled != value)
                {
                    this.rtcDataModel.IsFreeRunningRtcOptionEnabled = value;
                    NotifyPropertyChanged("IsFreeRunningRtcEnabled");
                    NotifyConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// The current selected date from the DatePicker
        /// </summary>
        public DateTime SelectedDate
        {
            // Raises no change notification. CommitDateTime reads only its year, month and day,
            // and only when UseComputersCurrentTime is false.
            get;
            set;
        }

        /// <summary>
        /// Currrent date from the controller
        /// </summary>
        public string CurrentDate
        {
            get
            {
                return _currentDate;
            }
            set
            {
                if (value != this._currentDate)
                {
                    this._currentDate = value;
                    NotifyPropertyChanged("CurrentDate");
                }
            }
        }


        /// <summary>
        /// Current time from the controller
        /// </summary>
        public string CurrentTime
        {
            get
            {
                return _currentTime;
            }
            set
            {
                if (value != this._currentTime)
                {
                    this._currentTime = value;
                    NotifyPropertyChanged("CurrentTime");
                }
            }
        }

        /// <summary>
        /// Checkbox option for Using the current system time of the computer
        /// </summary>
        bool _useComputersCurrentTime;
        /// <summary>
        /// Selects which branch CommitDateTime uses: computer time on the CurrentDate day, or the
        /// SelectedDate day with Hours, Minutes and Seconds.
        /// </summary>
        public bool UseComputersCurrentTime
        {
            get
            {
                return this._useComputersCurrentTime;
            }
            set
            {
                if (value != this._useComputersCurrentTime)
                {
                    this._useComputersCurrentTime = value;
                    NotifyPropertyChanged("UseComputersCurrentTime");
                }
            }
        }

        #endregion Editable CLR properties


        #region Read-Only CLR properties


        DateTime _controllerDate;
        public DateTime ControllerDateTime
        {
            get
            {
                return _controllerDate;
            }

            // In the shown code this setter, and those of BatteryLow and BatteryDead, are called
            // only from SetControllerDateTime.
            private set
            {
                if (value != this._controllerDate)
                {
                    this._controllerDate = value;
                    NotifyPropertyChanged("ControllerDateTime");
                }
            }
        }



        /// <summary>
        /// Indicates if the current controller supports SD Card PlugIn
        /// </summary>
        public bool IsSdCardPlugInSupported { get { return SuperTDB.Instance.IsSdCardPlugInSupported; } }

        bool _batteryLow = false;
        public bool BatteryLow
        {
            get
            {
                return _batteryLow;
            }
            // Also notifies BatteryStatus, because that text is derived from this flag and from
            // BatteryDead.
            private set
            {
                if (value != this._batteryLow)
                {
                    this._batteryLow = value;
                    NotifyPropertyChanged("BatteryLow");
                    NotifyPropertyChanged("BatteryStatus");
                }
            }
        }
        
        bool batteryDead = false;
        public bool BatteryDead
        {
            get
            {
                return batteryDead;
            }
            private set
            {
                if (value != this.batteryDead)
                {
                    this.batteryDead = value;
                    NotifyPropertyChanged("BatteryDead");
                    NotifyPropertyChanged("BatteryStatus");
                }
            }
        }

        public string BatteryStatus
        {
            get
            {
                // Dead takes priority over Low, so the dead text is shown when both flags are set.
                // While offline both flags are ignored and the not-available text is returned.
                if (IsOnline)
                {
                    if (this.BatteryDead)
                        return PresentationAndUIRes.BatteryLevelDead;
                    else if (this.BatteryLow)
                        return PresentationAndUIRes.BatteryLevelLow;
                    else
                        return PresentationAndUIRes.BatteryLevelNormal;
                }
                else
                {
                    return PresentationAndUIRes.NotAvailableContent;
                }
                
            }
        }

        private bool _isRTCAvailable = false;

        /// <summary>
        /// Set from rtcDataModel.RTCPresent in UpdateDataObjects. The setter additionally notifies
        /// MemoryModuleStatusMessage.
        /// </summary>
        public bool IsRTCAvailable
        {
            get
            {
                return this._isRTCAvailable;
            }
            private set
            {
                if (value != this._isRTCAvailable)
                {
                    this._isRTCAvailable = value;
                    NotifyPropertyChanged("IsRTCAvailable");
                    NotifyPropertyChanged("MemoryModuleStatusMessage");
                }
            }
        }

        public DateTime MinDate
        {
            get
            {
                // The earliest selectable date is 1 January of the lower year bound.
                return new DateTime(PPICDConstants.RTCYearBounds[0], 1, 1);
            }
        }

        public DateTime MaxDate
        {
            get
            {
                // One tick before 1 January of the year after the upper bound, which is the last
                // instant of that bound year. For an upper bound Y, the result is 31 December of Y
                // at 23:59:59.9999999.
                return (new DateTime(PPICDConstants.RTCYearBounds[1] + 1, 1, 1)) - new TimeSpan(1);
            }
        }

        /// <summary>
        /// Fixed picker ranges: 0 to 23 for hours and 0 to 59 for minutes and seconds.
        /// </summary>
        public int RTCHourMin
        {
            get
            {
                return 0;
            }
        }

        public int RTCHourMax
        {
            get
            {
                return 23;
            }
        }

        public int RTCMinutesMin
        {
            get
            {
                return 0;
            }
        }

        public int RTCMinutesMax
        {
            get
            {
                return 59;
            }
        }

        public int RTCSecondsMin
        {
            get
            {
                return 0;
            }
        }

        public int RTCSecondsMax
        {
            get
            {
                return 59;
            }
        }
        #endregion Read-Only CLR properties

        #region Automatic Updating

        /// <summary>
        /// Scan item that asks the connected controller to upload the RTC CIP object each time the
        /// scan manager executes it.
        /// </summary>
        private class RTCUploadTransaction : ScanItemTransaction
        {
            // Implementing the automatic uploading of the date/time for the clock to update with the controller clock.
            private ConnectedController connectedControllerInstance;

            public RTCUploadTransaction(RealTimeClockViewModel parent)
            {
                // The controller is captured once at construction. Because UploadTransaction
                // creates this object lazily and reuses it, a later change of the parent's
                // ConnectedControllerInstance is not seen here.
                this.connectedControllerInstance = parent.ConnectedControllerInstance;
            }

            public override string Name
            {
                get
                {
                    return this.GetType().Name;
                }
            }

            public override void Execute(object obj)
            {
                if (this.connectedControllerInstance != null)
                {
                    // Does nothing if the parent had no controller when this transaction was
                    // created.
                    this.connectedControllerInstance.UploadCipObject(SuperTDBConstants.GUID_RTCFile, true);
                }
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        RTCUploadTransaction uploadTransaction;
        /// <summary>
        /// A single lazily created instance lets the Remove in IsAutoUpdating receive the same
        /// object that Add registered.
        /// </summary>
        private RTCUploadTransaction UploadTransaction
        {
            get
            {
                if (uploadTransaction == null)
                {
                    uploadTransaction = new RTCUploadTransaction(this);
                }
                return uploadTransaction;
            }
        }

        bool isAutoUpdating;
        /// <summary>
        /// Write-only switch. The change guard means the transaction is added to the scan manager,
        /// at the slow clock rate, once per false-to-true transition. Remove runs only on a
        /// true-to-false transition, so setting false while already off does nothing.
        /// </summary>
        private bool IsAutoUpdating
        {
            set
            {
                if (value != isAutoUpdating)
                {
                    isAutoUpdating = value;

                    if (isAutoUpdating)
                    {
                        ConnectedControllerInstance.ScanManager.Add(SELDALOR.ScanManager.ScanManager.SCAN_RATE_SLOW_CLOCK, UploadTransaction, this);
                    }
                    else
                    {
                        ConnectedControllerInstance.ScanManager.Remove(UploadTransaction);
                    }
                }
            }
        }
        #endregion Automatic Updating

        #region Commands


        private RelayCommand commitDateTimeCommand;
        public RelayCommand CommitDateTimeCommand
        {
            get
            {
                if (commitDateTimeCommand == null)
                {
                    // Created once and then reused, so every binding gets the same command
                    // instance.
                    commitDateTimeCommand = new RelayCommand(this.CommitDateTime);
                }
                return commitDateTimeCommand;
            }
        }



        /// <summary>
        /// Method to save the date and time set by the user to Controller 
        /// </summary>
        /// <param name="parameter">Window parameters</param>
        private void CommitDateTime(object parameter)
        {
            // The dialog passed as the command parameter is closed first. A null or non-Window
            // parameter is ignored, and the time is still built and downloaded.
            Window window = parameter as Window;
            if (window != null)
            {
                window.Close();
            }

            DateTime toAssign;

            // In this branch the date comes from the CurrentDate string and only the time of day
            // comes from the computer's local DateTime.Now.
            if (UseComputersCurrentTime)
            {
                // Add computer's Current DateTime here
                TimeSpan currentTimeOfDay = DateTime.Now.TimeOfDay;
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // text it cannot parse, which would happen after the window is already closed.
                toAssign = Convert.ToDateTime(CurrentDate);
                toAssign = toAssign.AddHours(currentTimeOfDay.Hours);
                toAssign = toAssign.AddMinutes(currentTimeOfDay.Minutes);
                toAssign = toAssign.AddSeconds(currentTimeOfDay.Seconds);
            }
            else
            {
                // Set Date time from Window
                toAssign = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day);
                // Components are added rather than set. For example, Hours 13, Minutes 5 and
                // Seconds 9 give 13:05:09 on the selected day, while an hour of 24 would roll into
                // the next day because nothing here checks ranges.
                toAssign = toAssign.AddHours(Hours);
                toAssign = toAssign.AddMinutes(Minutes);
                toAssign = toAssign.AddSeconds(Seconds);
            }

            //Find the DataModel object.
            WallClockTimeObject adhocWallClockObject = DeviceInfo.Instance.FindObject<WallClockTimeObject>(SuperTDBConstants.GUID_WallClockTime);
            // Each component is copied as an unsigned value into the wall clock object found by
            // GUID. In the manual branch Millisecond is always 0, so UTCUSecond receives 0.
            adhocWallClockObject.UTCYear = (UInt32)toAssign.Year;
            adhocWallClockObject.UTCMonth = (UInt32)toAssign.Month;
            adhocWallClockObject.UTCDay = (UInt32)toAssign.Day;
            adhocWallClockObject.UTCHour = (UInt32)toAssign.Hour;
            adhocWallClockObject.UTCMinute = (UInt32)toAssign.Minute;
            adhocWallClockObject.UTCSecond = (UInt32)toAssign.Second;
            adhocWallClockObject.UTCUSecond = (UInt32)toAssign.Millisecond;
            // The new time reaches the controller only through this ad hoc download. None of this
            // view model's displayed properties are changed here.
            DeviceInfo.AdHocDownloadCIPObject(adhocWallClockObject);
        }

        /// <summary>
        /// Copies the date/time and both battery flags from the data model, and does nothing when
        /// there is no model. The private setters' guards mean only differing values raise
        /// notifications.
        /// </summary>
        private void SetControllerDateTime()
        {
            if (this.rtcDataModel != null)
            {
                ControllerDateTime = this.rtcDataModel.DateTime;
                BatteryLow = this.rtcDataModel.BatteryLow;
                BatteryDead = this.rtcDataModel.BatteryDead;
            }
        }

        /// <summary>
        /// Only this constructor subscribes to CIPObjectDataChanged; the constructor taking
        /// IDeviceInfo and a controller does not. CleanUp detaches the handler in either case,
        /// which is harmless when nothing was attached.
        /// </summary>
        public RealTimeClockViewModel()
        {
            DeviceInfoInstance.CIPObjectDataChanged += this.OnCIPObjectDataChanged;
        }

        public RealTimeClockViewModel(IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController) : base(deviceInfo, connectedController)
        {
        }

        #endregion Commands

        /// <summary>
        /// Data objects Value Injection
        /// </summary>
        private void OnCIPObjectDataChanged(object sender, CIPObjectChangedEventArgs e)
        {
            // Order matters: UpdateDataObjects must refresh rtcDataModel before
            // SetControllerDateTime copies values from it.
            UpdateDataObjects();
            SetControllerDateTime();
        }

        /// <summary>
        /// Set Date Time to default
        /// </summary>
        public void SetDefaultTime()
        {
            // Seeds the editable hour, minute and second fields from the controller's clock and
            // refreshes the read-only values. It does nothing while no data model is known.
            if (rtcDataModel != null)
            {
                this.Hours = this.rtcDataModel.DateTime.Hour;
                this.Minutes = this.rtcDataModel.DateTime.Minute;
                this.Seconds = this.rtcDataModel.DateTime.Second;
                this.SetControllerDateTime();
                NotifyPropertyChanged("Hours");
                NotifyPropertyChanged("Seconds");
                NotifyPropertyChanged("Minutes");
            }
            
        }

        /// <summary>
        /// The real-time clock data model.
        /// </summary>
        RealTimeClock rtcDataModel;

        /// <summary>
        /// Method to get the Real-Time Clock Data Model
        /// </summary>
        /// <returns></returns>
        public RealTimeClock GetRTCDataModel()
        {
            return rtcDataModel;
        }

        /// <summary>
        /// This function extracts information through all data object and then 
        /// gets called initially on first constructor initialization and then on every
        /// data change event.
        /// </summary>
        public virtual void UpdateDataObjects()
        {
            // Dirty monitoring is switched off around the refresh and back on at the end, so the
            // property changes made here happen while it is disabled.
            this.SetEnableDirtyMonitor(false);

            // Need to wait until the controller has some value for the files avialable for the current controller before we populate our CIP
            // files
            if (DeviceInfoInstance != null)
            {
                // The model is replaced on every call. A missing or differently typed object
                // leaves rtcDataModel null, and SetControllerDateTime and SetDefaultTime then skip
                // their work.
                this.rtcDataModel = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_RTCFile, UInt16.MaxValue) as RealTimeClock;

                if (this.rtcDataModel != null)
                {
                    // When no model is found, IsRTCAvailable keeps its previous value.
                    this.IsRTCAvailable = this.rtcDataModel.RTCPresent;
                }
            }

            this.SetEnableDirtyMonitor(true);
        }
        
        /// <summary>
        /// To manage dynamic change between online/offline 
        /// </summary>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            // IsOnline is read after the base handler has run. Polling starts when it is true and
            // stops when it is false.
            base.ControllerIsOnlineChanged(sender, e);
            IsAutoUpdating = IsOnline;

            if (IsOnline && rtcDataModel != null)  // When the controller Changes the states
            {
                // Update data model with values from controller
                SetControllerDateTime();
            }
        }

        /// <summary>
        /// Only Hours, Minutes and Seconds are validated. Any other property name yields null,
        /// meaning no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string errorString = null;
            if (propertyName.Equals("Hours"))
            {
                return RealTimeClockValidator.ValidateHour(Hours);
            }
            else if (propertyName.Equals("Minutes"))
            {
                return RealTimeClockValidator.ValidateMinutes(Minutes);
            }
            else if (propertyName.Equals("Seconds"))
            {
                return RealTimeClockValidator.ValidateSeconds(Seconds);
            }

            return errorString;
        }

        public override void CleanUp()
        {
            try
            {
                // Stopping the polling and detaching the handler happen in the try, so
                // base.CleanUp still runs in the finally block even if either step throws.
                this.IsAutoUpdating = false;
                DeviceInfoInstance.CIPObjectDataChanged -= this.OnCIPObjectDataChanged;
            }
            finally
            {
                base.CleanUp();
            }
        }

    }
}
