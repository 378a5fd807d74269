/*
 * Binds remote LCD settings to two configuration objects on the device: the LCD configuration and
 * the boot message configuration, both located by UpdateDataObjects. Each property reads or writes
 * a field of one of those objects, and most setters raise change notification only when the stored
 * value actually changes. While the controller is online, IsAutoUpdating registers a scan
 * transaction that periodically uploads the LCD status and refreshes ConnectionStatus. Going
 * offline or calling CleanUp removes that transaction again. The properties dereference both
 * objects directly, so UpdateDataObjects must have filled them before any binding reads them.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RemoteLCD
{
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using System;
    using System.Linq;
    using LCDModule;
    using General;
    using SELDALOR.Micro800Controller;
    using SELDALOR.UI.Framework;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using Micro800DeviceDetailsMetadata.RemoteLCD;
    using InfoModelBase;
    using CCWSingletons;
    using SELDALOR.CCWShellUtilities;
    using SELDALOR.ScanManager;

    public class RemoteLCDViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Only the parameterless constructor fills this, and ShowLCDDisplayToolWindow does nothing
        /// while it is null.
        /// </summary>
        protected ICCWShellUtilities CCWShellUtilities;
        /// <summary>
        /// Holds the single NUL character; CustomizedBootMessage cuts the stored text at its first
        /// occurrence.
        /// </summary>
        private readonly string ZERO = "\0";
        
        /// <summary>
        /// True while the upload transaction is registered with the scan manager.
        /// </summary>
        private bool isAutoUpdating;
        private RemoteLCDUploadTransaction uploadTransaction;
        private RemoteLCDConfig remoteLCDObject;
        private RemoteLCDBootMessageConfig remoteLCDCBM;
        private RelayCommand showLCDDisplayToolWindowAction = null;


        public RemoteLCDViewModel()
        {
            SetEnableDirtyMonitor(true);
            if (CCWShellUtilities == null)
            {
                // The as-cast yields null if the provider returns another type; the constructor
                // then logs the error and returns without the shell utilities.
                CCWShellUtilities =  CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities; 
                if (CCWShellUtilities == null)
                {
                    Logger.Error("Unable to get ICCWShellUtilities!");
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not look up the shell utilities.
        /// </summary>
        public RemoteLCDViewModel(TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.IDeviceInfo deviceInfo, ConnectedController controller)
            : base(deviceInfo, controller)
        {
            SetEnableDirtyMonitor(true);
        }

        public bool IsAutoUpdating
        {
            get
            {
                return isAutoUpdating;
            }
            set
            {
                // Acting only on a real change means setting the same value twice does not add the
                // transaction again or remove it again.
                if (value != isAutoUpdating)
                {
                    isAutoUpdating = value;
                    if (isAutoUpdating)
                    {
                        // The transaction is added at the slow clock rate. This view model is
                        // registered as the argument that Execute casts back to call
                        // UpdateRemoteLCDOnlineStatus.
                        ConnectedControllerInstance.ScanManager.Add(ScanManager.SCAN_RATE_SLOW_CLOCK, UploadTransaction, this);
                    }
                    else
                    {                        
                        ConnectedControllerInstance.ScanManager.Remove(UploadTransaction);
                    }

                    NotifyPropertyChanged("IsAutoUpdating");
                }
            }
        }

        public virtual void UpdateDataObjects()
        {
            if (DeviceInfoInstance != null)
            {
                // Both lookups use as-casts, so a missing or differently typed object leaves the
                // field null; when DeviceInfoInstance is null, both fields keep their old values.
                remoteLCDObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_RemoteLCDConfig, 0xFFFF) as RemoteLCDConfig;
                remoteLCDCBM = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_RemoteLCDBootConfig, 0xFFFF) as RemoteLCDBootMessageConfig;
            }
        }

        public void UpdateRemoteLCDOnlineStatus()
        {
            RemoteLCDConfig RemoteLCD = new RemoteLCDConfig();

            // IsOnline is checked first, so no upload is attempted while offline. A fresh object
            // receives the uploaded values, and only its LCDStatus is copied into the stored
            // configuration, leaving the user's settings untouched.
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(RemoteLCD))
            {
                remoteLCDObject.LCDStatus = RemoteLCD.LCDStatus;
                NotifyPropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// Created once and reused, so the Remove call in IsAutoUpdating gets the same instance
        /// that Add registered.
        /// </summary>
        private RemoteLCDUploadTransaction UploadTransaction
        {
            get
            {
                if (uploadTransaction == null)
                {
                    uploadTransaction = new RemoteLCDUploadTransaction();
                }
                return uploadTransaction;
            }
        }

        private class RemoteLCDUploadTransaction : ScanItemTransaction
        {
            public override string Name
            {
                get { return this.GetType().Name; }
            }

            /// <summary>
            /// Any argument that is not a RemoteLCDViewModel is ignored.
            /// </summary>
            public override void Execute(object obj)
            {
                RemoteLCDViewModel amo = obj as RemoteLCDViewModel;
                if (amo != null)
                {
                    amo.UpdateRemoteLCDOnlineStatus();
                }
            }
        }

        public bool RemoteLCDConfigured
        {
            get
            {
                return remoteLCDObject.UserConfigured;
            }
            set
            {
                if (remoteLCDObject.UserConfigured != value)
                {
                    remoteLCDObject.UserConfigured = value;
                    OnPropertyChanged("RemoteLCDConfigured");

                    // since Remote LCD is configured, 
                    // you must select a diagnostic file for the RTU controller
                    if (remoteLCDObject.UserConfigured)
                    {
                        // Switches the DF1 driver's error detection to CRC and resets the serial
                        // port object to its defaults.
                        SetErrorDetectionToCRC();
                    }

                    // remove LCD variables if Remote LCD gets un-configured
                    if (value == false)
                    {
                        RemoteLCDValidator.RemoveAllLCDVariables();
                    }
                }
            }
        }

        public bool IsProjectVersion8AndAbove
        {
            get
            {
                // True when the controller firmware's major revision reaches the R8 constant; this
                // gates IsTimeIntervalSelected.
                return DeviceInfoInstance.Controller.FWOSRevision.MajorRev >= PPICDConstants.R8_MAJORVERSION;
            }
        }

        public System.Collections.Generic.IEnumerable<BacklightMode> BacklightModeValues
        {
            get
            {
                // Yields every BacklightMode member, in declaration order, as the list of choices.
                return Enum.GetValues(typeof(BacklightMode)).Cast<BacklightMode>();
            }
        }

        public BacklightMode SelectedBacklightMode
        {
            set
            {

                //LCD mode shall be updated only in bits 0-2
                ushort bMode = (ushort)value;
                // The mode occupies bits 0-2 of ControlWord, and the other bits are preserved. For
                // example, ControlWord 0x00A5 with mode 2 becomes 0x00A0 after the mask and 0x00A2
                // after the OR. A mode value above 7 keeps only its low bits, so 9 is stored as 1.
                bMode = (ushort)(bMode & 0x0007);
                remoteLCDObject.ControlWord = (ushort)(remoteLCDObject.ControlWord & 0xFFF8); //reset only bits 0-2
                remoteLCDObject.ControlWord = (ushort)(remoteLCDObject.ControlWord | bMode); //update new  backlight mode

                OnPropertyChanged("SelectedBacklightMode");
                // IsTimeIntervalSelected is derived from the mode, so bound views must re-read it
                // as well.
                NotifyPropertyChanged("IsTimeIntervalSelected");
            }
            get
            {
                return (BacklightMode)(((ushort)(remoteLCDObject.ControlWord & 0x0007)));
            }
        }

        public RemoteLCD_ConnectionStatus ConnectionStatus
        {
            get
            {
                // The stored status is returned only while online and only when it equals a
                // defined RemoteLCD_ConnectionStatus value. Any other code, or any state while
                // offline, reports NotConnected.
                if (IsOnline && Enum.GetValues(typeof(RemoteLCD_ConnectionStatus)).Cast<int>().Contains(remoteLCDObject.LCDStatus))
                {
                    return ((RemoteLCD_ConnectionStatus)remoteLCDObject.LCDStatus);
                }
                return RemoteLCD_ConnectionStatus.NotConnected;
            }
        }

        public bool P_Button
        {
            set
            {
                // The device field stores 1 or 0. Notification fires only if the stored number
                // actually changed, and the getter treats only 1 as true.
                ushort P_Button = remoteLCDObject.P_Button; // remember the initial value to determine value change below
                remoteLCDObject.P_Button = value ? (ushort)1 : (ushort)0;
                if(P_Button != remoteLCDObject.P_Button) // compare the new value against the initial value to see if a value change occurred
                {
                    OnPropertyChanged("P_Button"); // notify the change
                }
            }
            get
            {
                return remoteLCDObject.P_Button == 1 ? true : false;
            }
        }

        public ushort LCDContrast
        {
            set
            {
                // Range checking is not done here; GetValidationError reports an out-of-range
                // contrast through RemoteLCDValidator.
                if (remoteLCDObject.LCDContrast != value)
                {
                    remoteLCDObject.LCDContrast = value;
                    OnPropertyChanged("LCDContrast");
                }
            }
            get
            {
                return remoteLCDObject.LCDContrast;
            }
        }

        public ushort BacklightTime
        {
            set
            {
                // As with contrast, validity is reported by GetValidationError rather than
                // enforced in the setter.
                if (remoteLCDObject.BacklightTime != value)
                {
                    remoteLCDObject.BacklightTime = value;
                    OnPropertyChanged("BacklightTime");
                }
            }
            get
            {
                return remoteLCDObject.BacklightTime;
            }
        }

        public bool IsTimeIntervalSelected
        {
            get
            {
                // Below firmware major version 8 this is always false, whatever mode is stored.
                if (IsProjectVersion8AndAbove)
                {
                    return (SelectedBacklightMode.Equals(BacklightMode.Interval));
                }
                return false;
            }
        }


        public RemoteLCD_CBM_FONT BootMessageFont
        {
            set
            {
                if (remoteLCDCBM.CBMFont != (ushort)value)
                {
                    remoteLCDCBM.CBMFont = (ushort)value;
                    OnPropertyChanged("BootMessageFont");
                }
            }
            get
            {
                // A stored number that is not a defined font reads back as Font2, while the raw
                // number stays in the configuration as written.
                if (Enum.GetValues(typeof(RemoteLCD_CBM_FONT)).Cast<int>().Contains(remoteLCDCBM.CBMFont))
                {
                    return ((RemoteLCD_CBM_FONT)(remoteLCDCBM.CBMFont));
                }
                return RemoteLCD_CBM_FONT.Font2;
            }
        }

        public ushort BootMessageDisplayTime
        {
            set
            {
                if (remoteLCDCBM.CBM_Time != value)
                {
                    remoteLCDCBM.CBM_Time = value;
                    OnPropertyChanged("BootMessageDisplayTime");
                }
            }
            get
            {
                return remoteLCDCBM.CBM_Time;
            }
        }

        // String will have values till "\0", rest all is garbage. Below code gets trims the substring till "\0"
        public string CustomizedBootMessage
        {
            set
            {
                // The comparison uses the raw stored string, which may still contain the NUL and
                // trailing data. Writing back the trimmed text from the getter therefore counts as
                // a change and replaces the stored value.
                if ((remoteLCDCBM.BootMessage == null) || (!remoteLCDCBM.BootMessage.Equals(value)))
                {
                    remoteLCDCBM.BootMessage = value;
                    OnPropertyChanged("CustomizedBootMessage");
                }
            }
            get
            {
                string strTemp = remoteLCDCBM.BootMessage;
                if (strTemp != null && strTemp.Contains(ZERO))
                {
                    // For example, a stored "Hi\0abc" gives IndexOf 2 and returns "Hi". Text
                    // without a NUL is returned whole, and null passes through.
                    strTemp = strTemp.Substring(0, strTemp.IndexOf(ZERO));
                }
                return strTemp;
            }
        }

        public override void CleanUp()
        {
            try
            {
                // Turning auto-update off removes the scan transaction; the finally block makes
                // sure base cleanup still runs if that removal throws.
                IsAutoUpdating = false;
            }
            finally
            {
                base.CleanUp();
            }
        }

        protected override void ControllerIsOnlineChanged(object sender, System.EventArgs e)
        {
            // Going online starts the periodic status upload. Going offline stops it and
            // re-announces ConnectionStatus, which now reports NotConnected because IsOnline is
            // false.
            base.ControllerIsOnlineChanged(sender, e);
            if (IsOnline)
            {
                IsAutoUpdating = true;
            }
            else
            {
                IsAutoUpdating = false;
                NotifyPropertyChanged("ConnectionStatus"); // since status changes
            }
        }

        protected override string GetValidationError(string propertyName)
        {

            string error = null;

            // Each recognised property is checked against its current value; any other property
            // name yields null, meaning no error.
            if (propertyName == "BacklightTime")
            {
                error = RemoteLCDValidator.ValidateBacklightTime(BacklightTime);
            }
            else if (propertyName == "LCDContrast")
            {
                error = RemoteLCDValidator.ValidateLCDContrast(LCDContrast);
            }
            else if (propertyName == "CustomizedBootMessage")
            {
                // The boot message text is validated together with the selected font.
                error = RemoteLCDValidator.ValidateBootMessageText(BootMessageFont, CustomizedBootMessage);
            }
            else if (propertyName == "BootMessageDisplayTime")
            {
                error = RemoteLCDValidator.ValidateBootMessageDisplayTime(BootMessageDisplayTime);
            }

            return error;
        }

        // Open the LCD tool window
        private void ShowLCDDisplayToolWindow()
        {
            if (CCWShellUtilities != null)
            {
                bool showReasonCode, showCST;
                // The two visibility flags are read from the configuration presenter and passed on
                // to the tool window.
                ConfigPresenterUtilities.GetColumnVisibility(out showReasonCode, out showCST);
                Micro800Utility.ShowLCDDisplayToolWindow(showReasonCode, showCST, false);
            }
        }

        private void SetErrorDetectionToCRC()
        {
            if (DeviceInfoInstance != null)
            {               
                 // Each object is looked up independently, and either step is skipped when its
                 // object is not found.
                 DF1ComDriverObject objectiChannelConfig = DeviceInfoInstance.FindObject(
                                           SuperTDBConstants.GUID_DF1, 0xFFFF) as DF1ComDriverObject;
                 if (objectiChannelConfig != null)
                 {
                     objectiChannelConfig.ErrorDetection = DF1ComDriverObject.eErrorDetection.CRC;
                 }

                SerialPortObject obj = DeviceInfoInstance.FindObject(
                                          SuperTDBConstants.GUID_SerialPort, 0xFFFF) as SerialPortObject;
                if (obj != null)
                {
                    // Called after the DF1 change, so the serial port falls back to its defaults
                    // whenever the remote LCD becomes configured.
                    obj.ResetDefaultValues();
                }
            }
        }

        public RelayCommand ShowLCDDisplayToolWindowAction
        {
            get
            {
                if (showLCDDisplayToolWindowAction == null)
                {
                    // Created on first access and reused; the command parameter is ignored.
                    showLCDDisplayToolWindowAction = new RelayCommand(
                        param => ShowLCDDisplayToolWindow());
                }

                return showLCDDisplayToolWindowAction;
            }
        }
    }
}
