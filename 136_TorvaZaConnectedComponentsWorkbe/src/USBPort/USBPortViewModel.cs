namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.USBPort
{
    using System;
    using System.Linq;
    using InfoModelBase;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;

    /// <summary>
    /// Brief tag description for USBPortViewModel.
    /// </summary>
    public class USBPortViewModel : CCWViewModelBase
    {
        /// <summary>
        /// To indicate whether show the USB disabled image
        /// </summary>
        private bool isShowPortDisabledImage;

        /// <summary>
        /// USB port object
        /// </summary>
        private USBComDriverObject usbComDriverObject = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="USBPortViewModel"/> class
        /// </summary>
        public USBPortViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="USBPortViewModel"/> class
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <param name="connectedController">The connected controller.</param>
        public USBPortViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
        }

        /// <summary>
        /// Gets the USB Status
        /// </summary>
        public string USBStatus
        {
            get
            {
                // usbComDriverObject is null until UpdateDataObjects finds it, so these getters
                // must not be read before that.
                if (usbComDriverObject.Status == USBComDriverObject.eStatus.enabled)
                {
                    return PresentationAndUIRes.PresentationAndUIEnabledRangeValue;
                }

                return PresentationAndUIRes.PresentationAndUIDisabledRangeValue;
            }
        }

        /// <summary>
        /// Gets the USB Suspend state
        /// </summary>
        public string USBSuspendState
        {
            get
            {
                if (usbComDriverObject.Suspend == true)
                {
                    return PresentationAndUIRes.USBSuspendSuspendedRangeValue;
                }

                return PresentationAndUIRes.USBSuspendNotSuspendedRangeValue;
            }
        }

        /// <summary>
        /// Gets or sets whether show the USB disabled image
        /// </summary>
        public bool ShowPortDisabledImage
        {
            get
            {
                return isShowPortDisabledImage;
            }

            set
            {
                // The image change is sent to the controller presenter only when the value
                // actually changes, avoiding redundant redraws.
                if (isShowPortDisabledImage == value)
                {
                    return;
                }

                isShowPortDisabledImage = value;

                ControllerPresenter.Instance.ChangeUSBStatusImage(this);
            }
        }

        /// <summary>
        /// Gets the USB bus type
        /// </summary>
        public string USBBusSpeed
        {
            get
            {
                // Selects the enum value that matches the port's current value and maps it to its
                // localized name; if nothing matches, FirstOrDefault returns null and ToString
                // throws.
                return Enum.GetValues(typeof(USBComDriverObject.eBus_Speed)).Cast<USBComDriverObject.eBus_Speed>()
                                                     .Where(x => x == usbComDriverObject.BusSpeed).GetBuSpeedLocalizedNames().FirstOrDefault().ToString();
            }
        }

        /// <summary>
        /// Gets the USB mode
        /// </summary>
        public string USBMode
        {
            get
            {
                return Enum.GetValues(typeof(USBComDriverObject.eMode)).Cast<USBComDriverObject.eMode>()
                                                     .Where(x => x == usbComDriverObject.Mode).GetModeLocalizedNames().FirstOrDefault().ToString();
            }
        }

        /// <summary>
        /// Gets the USB state
        /// </summary>
        public string USBState
        {
            get
            {
                return Enum.GetValues(typeof(USBComDriverObject.eState)).Cast<USBComDriverObject.eState>()
                                                     .Where(x => x == usbComDriverObject.State).GetModeLocalizedNames().FirstOrDefault().ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether usb status and be configured
        /// </summary>
        public bool IsUsbPortConfigurable
        {
            get
            {
                // Only controllers with firmware major revision above R7_MAJORVERSION allow the
                // port status to be configured.
                return this.DeviceInfoInstance.Controller.FWOSRevision.MajorRev > PPICDConstants.R7_MAJORVERSION;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether enable usb status
        /// Note: the default value is true
        /// </summary>
        public bool EnableUsbStatus
        {
            get
            {
                return usbComDriverObject.Status == USBComDriverObject.eStatus.enabled;
            }

            set
            {
                // Dirty monitoring is on only around this write, so a user change marks the
                // configuration modified while programmatic refreshes do not.
                SetEnableDirtyMonitor(true);

                usbComDriverObject.Status = value ? USBComDriverObject.eStatus.enabled : USBComDriverObject.eStatus.disabled;

                OnPropertyChanged("EnableUsbStatus");

                SetEnableDirtyMonitor(false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether disable usb status
        /// Note: the default value is false
        /// </summary>
        public bool DisableUsbStatus
        {
            get
            {
                // Mirrors EnableUsbStatus so two radio-button bindings stay consistent; setting it
                // writes the inverted value through EnableUsbStatus.
                return !this.EnableUsbStatus;
            }

            set
            {
                this.EnableUsbStatus = !value;
            }
        }

        /// <summary>
        /// Handle controller's isOnline state changes
        /// </summary>
        /// <param name="sender"> sender object </param>
        /// <param name="e"> event arguments </param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);

            if (IsOnline)
            {
                SubscribeUSBObjectDownloaded();
            }
            else
            {
                UnsubscribeUSBObjectDownloaded();
                // Offline, the disabled image is cleared, since UpdateUSBPortImage shows it only
                // while online after a successful download.
                UpdateUSBPortImage();
            }
        }

        /// <summary>
        /// Subscribe usb object is downloaded event
        /// </summary>
        private void SubscribeUSBObjectDownloaded()
        {
            // Removing the handler before adding it keeps one subscription when the controller
            // goes online more than once.
            ConnectedController.Instance.IsDownloadDone -= USBConfigIsDownloadDone;
            ConnectedController.Instance.IsDownloadDone += USBConfigIsDownloadDone;
        }

        /// <summary>
        /// Unsubscribe usb object is downloaded event
        /// </summary>
        private void UnsubscribeUSBObjectDownloaded()
        {
            ConnectedController.Instance.IsDownloadDone -= USBConfigIsDownloadDone;
        }

        /// <summary>
        /// Handle download done changes
        /// </summary>
        /// <param name="sender"> sender object </param>
        /// <param name="eventArgs"> event arguments </param>
        private void USBConfigIsDownloadDone(object sender, EventArgs eventArgs)
        {
            if (usbComDriverObject == null)
            {
                return;
            }

            UpdateUSBPortImage();
        }

        /// <summary>
        /// Refresh all PropertyNotifications.
        /// </summary>
        private void Refresh()
        {
            this.NotifyPropertyChanged("USBStatus");
            this.NotifyPropertyChanged("USBSuspendState");
            this.NotifyPropertyChanged("USBBusSpeed");
            this.NotifyPropertyChanged("USBMode");
            this.NotifyPropertyChanged("USBState");
        }

        /// <summary>
        /// Update USB Port image
        /// </summary>
        private void UpdateUSBPortImage()
        {
            if (IsOnline && ConnectedController.Instance.DownloadCommsConfigurationSuccess)
            {
                // The disabled image reflects the configured status only after the comms
                // configuration has downloaded successfully while online.
                ShowPortDisabledImage = usbComDriverObject.Status == USBComDriverObject.eStatus.disabled;
            }
            else
            {
                ShowPortDisabledImage = false;
            }
        }

        /// <summary>
        /// Update IDataObject-based properties of this instance.
        /// Called when device configuration changes.
        /// </summary>
        public virtual void UpdateDataObjects()
        {
            if (this.DeviceInfoInstance != null)
            {
                // Looked up again on every update because a configuration change can replace the
                // object; if it is not found, the old reference is kept.
                usbComDriverObject = this.DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_USB, ushort.MaxValue) as USBComDriverObject;
                if (usbComDriverObject != null)
                {
                    Refresh();
                    UpdateUSBPortImage();
                }
            }
        }
    }
}
