namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Threading;
    using SELDALOR.Micro800.Globalization;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.LCDModule;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Startup;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.General;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RTC;
    using Micro800CommunicationWrapper;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// View Model for the controller diagnostic page
    /// </summary>
    public class ControllerDiagnosticViewModel : SystemStatusUpdater, IDiagnosticPageViewModel
    {   
        /// <summary>
        /// Memory card view model
        /// </summary>
        private SDCardViewModel MemoryCardViewModel;

        /// <summary>
        /// Startup view model
        /// </summary>
        private StartupViewModel StartupViewModel;

        /// <summary>
        /// General view model
        /// </summary>
        private GeneralViewModel GeneralViewModel;

        /// <summary>
        /// RTC view model
        /// </summary>
        private RealTimeClockViewModel RTCViewModel;

        /// <summary>
        /// LCDModule view model
        /// </summary>
        private LCDModuleViewModel LCDModuleViewModel;

        /// <summary>
        /// Holder for the offline system status object
        /// </summary>
        private SystemStatus offlineSystemStatus;

        #region Online Module

        /// <summary>
        /// Holder for the online module name
        /// </summary>
        private string _onlineModule = string.Empty;

        /// <summary>
        /// Holder for the online module List
        /// </summary>
        private ObservableCollection<OnlineModule> _onlineModuleList;

        #endregion

        #region Controller Diagnostic Values

        /// <summary>
        /// Controller Mode Behavior value
        /// </summary>
        private string _modeBehaviorControllerValue = PresentationAndUIRes.NotAvailableContent;
        
        /// <summary>
        /// Controller load memory value
        /// </summary>
        private string _loadMemoryControllerValue = PresentationAndUIRes.NotAvailableContent;

        #endregion
        #region Memory Module Values

        /// <summary>
        /// Memory Module Mode Behavior Value
        /// </summary>
        private string _modeBehaviorMemModuleValue = PresentationAndUIRes.NotAvailableContent;

        /// <summary>
        /// Memory Module Fault Override Value
        /// </summary>
        private string _faultOverrideMemModuleValue = PresentationAndUIRes.NotAvailableContent;

        /// <summary>
        /// Memory Module Load Memory Value 
        /// </summary>
        private string _loadMemModuleValue = PresentationAndUIRes.NotAvailableContent;

        /// <summary>
        /// Memory Module Load Logical Value 
        /// </summary>
        private string _includeLogicalMemoryValue = PresentationAndUIRes.NotAvailableContent;

        /// <summary>
        /// Memory Module Catalog ID Value 
        /// </summary>
        private string _catalogIDMemModuleValue = PresentationAndUIRes.NotAvailableContent;

        /// <summary>
        /// Memory Module Version Value 
        /// </summary>
        private string _versionMemModuleValue = PresentationAndUIRes.NotAvailableContent;
 
        #endregion
        /// <summary>
        /// Holder for the Mode Behavior warning Visibility
        /// </summary>
        private bool _showModeBehaviorWarning;

        /// <summary>
        /// Holder for the Fault Override warning visibility
        /// </summary>
        private bool _showFaultOverrideWarning;

        /// <summary>
        /// Holder for the Load on power-up warning visibility
        /// </summary>
        private bool _showloadOnPowerUpWarning;

        /// <summary>
        /// Holder for the Overwrite Ethernet warning visibility
        /// </summary>
        private bool _showoverwriteEthernetWarning;

        /// <summary>
        /// Holder for the IncludeLogicalValues warning visibility
        /// </summary>
        private bool _showIncludeLogicalValuesWarning;

        /// <summary>
        /// Holder for the CatalogID warning visibility
        /// </summary>
        private bool _showCatalogIDWarning;

        /// <summary>
        /// Holder for the ProjectVersion warning visibility
        /// </summary>
        private bool _showProjectVersionWarning;

        /// <summary>
        /// Holder for the _isMemoryModulePresent state
        /// </summary>
        private bool isMemoryModulePresent;

        /// <summary>
        /// Whether Controller is Selected
        /// </summary>
        public bool _isControllerSelected;

        /// <summary>
        /// Holder for the compatibility message visibility
        /// </summary>
        private bool isCompatibilityMessageVisible;

        /// <summary>
        /// Holder for the memory card not present message visibility
        /// </summary>
        private bool isMemoryCardNotPresentMessageVisible;

        /// <summary>
        /// Holder for the memory module present message visibility
        /// </summary>
        private bool isMemoryModulePresentMessageVisible;

        /// <summary>
        /// Initializes a new instance of the ControllerDiagnosticViewModel class
        /// </summary>
        public ControllerDiagnosticViewModel(SDCardViewModel memoryCardViewModel, StartupViewModel startupViewModel, GeneralViewModel generalViewModel, RealTimeClockViewModel rtcViewModel, LCDModuleViewModel lcdModuleViewModel)
        {   
            // Keeps the five child view models for the page's lifetime; any of them may be null,
            // so every getter that reads one checks it first and falls back to NotAvailableContent
            // or false. CleanUp calls CleanUp on each non-null one, so this class tears them down.
            MemoryCardViewModel = memoryCardViewModel;
            StartupViewModel = startupViewModel;
            GeneralViewModel = generalViewModel;
            RTCViewModel = rtcViewModel;
            LCDModuleViewModel = lcdModuleViewModel;

            // Events are hooked before anything else so a status or memory module change raised
            // during the rest of construction still reaches the handlers.
            InitializeEvents();
            // The offline status is read before the list is built because the project-side getters
            // read it, and they can be evaluated as soon as SelectedOnlineModuleName raises its
            // change notifications.
            SetOfflineSystemStatusObject();
            // The collection must exist before SetOnlineModuleList, which clears and fills it
            // instead of replacing it.
            OnlineModuleLst = new ObservableCollection<OnlineModule>();
            // This assigns SelectedOnlineModuleName, which sets IsControllerSelected and through
            // it can call ShowWarningIndicators, so all the references it reads are already
            // assigned here.
            SetOnlineModuleList();

            if (GeneralViewModel != null)
            {
                GeneralViewModel.UpdateIdentityObject();
                GeneralViewModel.UpdateSystemStatusObject();
            }
        }

        /// <summary>
        /// Gets Project Mode Behavior Value
        /// </summary>
        public string ModeBehaviorProjectValue
        {
            get
            {
                if (offlineSystemStatus != null)
                {
                    // Any nonzero RunOnPowerUp counts as remote run, so 1 and 2 both give
                    // StartupRemoteRunMode; only 0 gives last power-down mode.
                    if (offlineSystemStatus.RunOnPowerUp != 0)
                    {
                        return PresentationAndUIRes.StartupRemoteRunMode;
                    }

                    return PresentationAndUIRes.StartupLastPowerDownMode;
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Project Fault Override Value
        /// </summary>
        public string FaultOverrideProjectValue
        {
            get
            {
                if (offlineSystemStatus != null)
                {
                    // Only exactly 1 means clear fault; 0 or any other value shows do-not-clear.
                    // This is not the reverse of the nonzero test in ModeBehaviorProjectValue, so
                    // the two fields must not be assumed to share an encoding.
                    if (offlineSystemStatus.OverrideFaultOnPowerUp != 1)
                    {
                        return PresentationAndUIRes.StartupDoNotClearFault;
                    }

                    return PresentationAndUIRes.StartupClearFault;
                }
                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Project LoadMemory Value
        /// </summary>
        public string LoadMemoryProjectValue
        {
            get
            {
                // Project load memory is only shown when the startup page reports a memory module;
                // otherwise NotAvailableContent is returned even when the project has a load
                // setting.
                if (StartupViewModel != null && StartupViewModel.IsMemoryModulePresent)
                {
                    return OfflineLoadMemoryValue;
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Project LoadEthernet Value
        /// </summary>
        public string LoadEthernetProjectValue
        {
            get
            {
                if (offlineSystemStatus != null && StartupViewModel != null && StartupViewModel.IsMemoryModulePresent)
                {
                    // The result of GetLoadOnPowerUpSetting is compared as localized text, so this
                    // works only while both sides use the same EnumExtender description for
                    // LoadNothing.
                    if (OfflineLoadMemoryValue.Equals(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadNothing)))
                    {
                        return PresentationAndUIRes.NotApplicableContent;
                    }
                    else
                    {
                        // offlineSystemStatus is null-checked in the outer condition, so a null
                        // status returns NotAvailableContent before this line.
                        if (!offlineSystemStatus.IgnoreEthernetSettings)
                        {
                            // The logic here is inverted: IgnoreEthernetSettings false maps to the
                            // Enable text and true to Disable. The controller getter has the same
                            // mapping with its branches swapped, so equal flags give equal
                            // strings.
                            return PresentationAndUIRes.EthernetLinkStateEnableRangeValue;
                        }
                        else
                        {
                            return PresentationAndUIRes.EthernetLinkStateDisableRangeValue;
                        }
                    }
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Project CatalogID Value
        /// </summary>
        public string CatalogIDProjectValue
        {
            get
            {
                if (GeneralViewModel != null)
                {                    
                    // The controller-side CatalogIDControllerValue returns this same
                    // GeneralViewModel.CatalogID, so the controller catalog warning compares a
                    // value with itself and stays off while the view model exists.
                    return GeneralViewModel.CatalogID;
                }
                
                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Project IncludeLogicalValue
        /// </summary>
        public string IncludeLogicalProjectValue
        {
            get
            {
                if (offlineSystemStatus != null && StartupViewModel != null && StartupViewModel.IsMemoryModulePresent)
                {
                    // Same mapping as the controller and memory module versions, so a mismatch
                    // warning reflects a real difference in the flag and not in wording.
                    return offlineSystemStatus.MMLoadLogicalValue == true ? PresentationAndUIRes.DiagnosticLogicalValueIncludedLabel : PresentationAndUIRes.DiagnosticLogicalValueNotIncludedLabel;
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Project Version Value
        /// </summary>
        public string VersionProjectValue
        {
            get
            {
                if (GeneralViewModel != null)
                {
                    return GeneralViewModel.ControllerProjectVersion;
                }
                
                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        #region Controller Diagnostic Values

        /// <summary>
        /// Gets or sets Controller Mode Behavior Value
        /// </summary>
        public string ModeBehaviorControllerValue
        {
            get
            {
                return _modeBehaviorControllerValue;
            }

            set
            {
                // value.Equals on a null value throws, so callers must always assign a non-null
                // string. The other string setters call Equals on the stored field instead, and
                // that field is never null because it starts as NotAvailableContent.
                if (!value.Equals(_modeBehaviorControllerValue))
                {
                    _modeBehaviorControllerValue = value;
                    NotifyPropertyChanged("ModeBehaviorControllerValue");
                }
            }
        }

        /// <summary>
        /// Gets Controller Fault Override Value
        /// </summary>
        public string FaultOverrideControllerValue
        {
            get
            {
                if (StartupViewModel != null)
                {
                    // Taken directly from the startup page label, so a mismatch with
                    // FaultOverrideProjectValue shows only when that label text is not one of
                    // StartupClearFault or StartupDoNotClearFault.
                    return StartupViewModel.OverrideFaultOnPowerUpLabel;
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets or sets Controller LoadMemory Value
        /// </summary>
        public string LoadMemoryControllerValue
        {
            get
            {
                return _loadMemoryControllerValue;
            }

            set
            {
                if (!_loadMemoryControllerValue.Equals(value))
                {
                    _loadMemoryControllerValue = value;
                    NotifyPropertyChanged("LoadMemoryControllerValue");
                }
            }
        }

        /// <summary>
        /// Gets Controller LoadEthernet Value
        /// </summary>
        public string LoadEthernetControllerValue
        {
            get
            {
                if (StartupViewModel != null && SystemStatus != null)
                {
                    // SystemStatus is the online status held by the base class. The LoadNothing
                    // test mirrors the project getter, so both sides show NotApplicableContent
                    // when nothing is loaded on power-up.
                    if (OnlineLoadMemoryValue.Equals(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadNothing)))
                    {
                        return PresentationAndUIRes.NotApplicableContent;
                    }
                    else
                    {
                        if (SystemStatus.IgnoreEthernetSettings)
                        {
                            return PresentationAndUIRes.EthernetLinkStateDisableRangeValue;
                        }
                        else
                        {
                            return PresentationAndUIRes.EthernetLinkStateEnableRangeValue;
                        }
                    }
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Controller IncludeLogical Value
        /// </summary>
        public string IncludeLogicalControllerValue
        {
            get
            {
                if (SystemStatus != null)
                {
                    return SystemStatus.MMLoadLogicalValue == true ? PresentationAndUIRes.DiagnosticLogicalValueIncludedLabel : PresentationAndUIRes.DiagnosticLogicalValueNotIncludedLabel;
                }
                
                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Controller CatalogID Value
        /// </summary>
        public string CatalogIDControllerValue
        {
            get
            {
                if (GeneralViewModel != null)
                {                    
                    // Same source as CatalogIDProjectValue.
                    return GeneralViewModel.CatalogID;
                }
                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets Controller Version Value
        /// </summary>
        public string VersionControllerValue
        {
            get
            {
                // Reads the version through the comms utility target name on every get, and each
                // binding refresh queries it again.
                if (IsOnline)
                {
                    return GetControllerProjectVersion();
                }
                else
                {
                    return PresentationAndUIRes.NotAvailableContent;
                }
            }
        }

        #endregion
        #region Memory Module Values

        /// <summary>
        /// Gets or sets MemoryModule Mode Behavior Value
        /// </summary>
        public string ModeBehaviorMemModuleValue
        {
            get
            {
                return _modeBehaviorMemModuleValue;
            }

            set
            {
                if (!_modeBehaviorMemModuleValue.Equals(value))
                {
                    _modeBehaviorMemModuleValue = value;
                    NotifyPropertyChanged("ModeBehaviorMemModuleValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets MemoryModule Fault Override Value
        /// </summary>
        public string FaultOverrideMemModuleValue
        {
            get
            {
                return _faultOverrideMemModuleValue;
            }

            set
            {
                if (!_faultOverrideMemModuleValue.Equals(value))
                {
                    _faultOverrideMemModuleValue = value;
                    NotifyPropertyChanged("FaultOverrideMemModuleValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets MemoryModule LoadMemory Value
        /// </summary>
        public string LoadMemModuleValue
        {
            get
            {
                return _loadMemModuleValue;
            }

            set
            {
                if (!_loadMemModuleValue.Equals(value))
                {
                    _loadMemModuleValue = value;
                    NotifyPropertyChanged("LoadMemModuleValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets MemoryModule IncludeLogical Value
        /// </summary>
        public string IncludeLogicalMemoryValue
        {
            get
            {
                return _includeLogicalMemoryValue;
            }

            set
            {
                if (!_includeLogicalMemoryValue.Equals(value))
                {
                    _includeLogicalMemoryValue = value;
                    NotifyPropertyChanged("IncludeLogicalMemoryValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets MemoryModule CatalogID Value
        /// </summary>
        public string CatalogIDMemModuleValue
        {
            get
            {
                return _catalogIDMemModuleValue;
            }

            set
            {
                if (!_catalogIDMemModuleValue.Equals(value))
                {
                    _catalogIDMemModuleValue = value;
                    NotifyPropertyChanged("CatalogIDMemModuleValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets MemoryModule Version Value
        /// </summary>
        public string VersionMemModuleValue
        {
            get
            {
                return _versionMemModuleValue;
            }

            set
            {
                if (!_versionMemModuleValue.Equals(value))
                {
                    _versionMemModuleValue = value;
                    NotifyPropertyChanged("VersionMemModuleValue");
                }
            }
        }

        #endregion

        #region Mismatched Warnings Indicator

        /// <summary>
        /// Gets or sets Mode Behavior Warning Indicator
        /// </summary>
        public bool ShowModeBehaviorWarning
        {
            get
            {
                return _showModeBehaviorWarning;
            }

            set
            {
                if (!value.Equals(_showModeBehaviorWarning))
                {
                    _showModeBehaviorWarning = value;
                    NotifyPropertyChanged("ShowModeBehaviorWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets Fault Override Warning Indicator
        /// </summary>
        public bool ShowFaultOverrideWarning
        {
            get
            {
                return _showFaultOverrideWarning;
            }

            set
            {
                if (!value.Equals(_showFaultOverrideWarning))
                {
                    _showFaultOverrideWarning = value;
                    NotifyPropertyChanged("ShowFaultOverrideWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets Load on power-up Warning Indicator
        /// </summary>
        public bool ShowloadOnPowerUpWarning
        {
            get
            {
                return _showloadOnPowerUpWarning;
            }

            set
            {
                if (!value.Equals(_showloadOnPowerUpWarning))
                {
                    _showloadOnPowerUpWarning = value;
                    NotifyPropertyChanged("ShowloadOnPowerUpWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets Overwrite Ethernet Warning Indicator
        /// </summary>
        public bool ShowoverwriteEthernetWarning
        {
            get
            {
                return _showoverwriteEthernetWarning;
            }

            set
            {
                if (!value.Equals(_showoverwriteEthernetWarning))
                {
                    _showoverwriteEthernetWarning = value;
                    NotifyPropertyChanged("ShowoverwriteEthernetWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets IncludeLogicalValues Warning Indicator
        /// </summary>
        public bool ShowIncludeLogicalValuesWarning
        {
            get
            {
                return _showIncludeLogicalValuesWarning;
            }

            set
            {
                if (!value.Equals(_showIncludeLogicalValuesWarning))
                {
                    _showIncludeLogicalValuesWarning = value;
                    NotifyPropertyChanged("ShowIncludeLogicalValuesWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets CatalogID Warning Indicator
        /// </summary>
        public bool ShowCatalogIDWarning
        {
            get
            {
                return _showCatalogIDWarning;
            }

            set
            {
                if (!value.Equals(_showCatalogIDWarning))
                {
                    _showCatalogIDWarning = value;
                    NotifyPropertyChanged("ShowCatalogIDWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets ProjectVersion Warning Indicator
        /// </summary>
        public bool ShowProjectVersionWarning
        {
            get
            {
                return _showProjectVersionWarning;
            }

            set
            {
                if (!value.Equals(_showProjectVersionWarning))
                {
                    _showProjectVersionWarning = value;
                    NotifyPropertyChanged("ShowProjectVersionWarning");
                }
            }
        }

        /// <summary>
        /// Gets Mode Behavior Warning Message
        /// </summary>
        public string ModeBehaviorWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticModeBehaviorWarning, SelectedOnlineModuleName);
            }
        }

        /// <summary>
        /// Gets Fault Override Warning Message
        /// </summary>
        public string FaultOverrideWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticFaultOverrideWarning, SelectedOnlineModuleName);
            }
        }

        /// <summary>
        /// Gets Load on Power-up Warning Message 
        /// </summary>
        public string LoadOnPowerUpWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticLoadOnPowerUpWarning, SelectedOnlineModuleName);
            }
        }

        /// <summary>
        /// Gets Overwrite Ethernet Warning Message 
        /// </summary>
        public string OverwriteEthernetWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticOverwriteEthernetWarning, SelectedOnlineModuleName);
            }
        }

        /// <summary>
        /// Gets IncludeLogicalValues Warning Message 
        /// </summary>
        public string IncludeLogicalWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticIncludeLogicalWarning, SelectedOnlineModuleName);
            }
        }

        /// <summary>
        /// Gets CatalogID Warning Message 
        /// </summary>
        public string CatalogIDWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticCatalogIDWarning, SelectedOnlineModuleName);
            }
        }

        /// <summary>
        /// Gets ProjectVersion Warning Message 
        /// </summary>
        public string ProjectVersionWarning
        {
            get
            {
                return string.Format(PresentationAndUIRes.DiagnosticProjectVersionWarning, SelectedOnlineModuleName);
            }
        }
        #endregion

        /// <summary>
        /// To indicate whether ethernet settings are available
        /// </summary>
        public bool IsEthernetSettingsAvailable
        {
            get
            {
                return StartupViewModel != null && ((StartupViewModel.IsMicro820() || StartupViewModel.IsMicro850() || StartupViewModel.IsMicro870()));
            }
        }

        /// <summary>
        /// Gets whether loadAlways is supported 
        /// </summary>
        public bool IsIncludeLogicalValueSupported
        {
            get
            {
                // Operator precedence matters here. The < comparison is evaluated first and then
                // compared with false, so this reads "major revision is not below the Micro810 R7
                // major version". The result is true only for a non-810 controller at or above
                // that revision. A null Controller gives false.
                return DeviceInfoInstance.Controller != null && !DeviceInfoInstance.Controller.IsMicro810() && DeviceInfoInstance.Controller.FWOSRevision.MajorRev < TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants.MICRO810_R7_MAJORVERSION == false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether device is Micro810
        /// </summary>
        public bool IsMicro810
        {
            get
            {
                return StartupViewModel != null ? StartupViewModel.IsMicro810() : false;
            }
        }

        /// <summary>
        /// Gets whether controller identity is available
        /// </summary>
        public bool IsControllerIdentityAvailable
        {
            get
            {
                return IsOnline && !IsInRmdMode();
            }
        }

        /// <summary>
        /// Gets project controller firmware revision
        /// </summary>
        public string FirmwareRevision
        {
            get
            {
                if (ConnectedControllerInstance == null || ConnectedControllerInstance.ConnectedDeviceIdentity == null)
                {
                    return String.Empty;
                }

                return ConnectedControllerInstance.ConnectedDeviceIdentity.Revision.FWOSRevisionString;
            }
        }

        /// <summary>
        /// Gets project Controller series
        /// </summary>
        public string Series
        {
            get
            {
                // GeneralViewModel is not null-checked in Series, FirmwareBootCodeRevision or
                // SerialNumber, unlike the value getters. These three throw when it is null, and
                // RefreshControllerValues notifies all three.
                IdentityObject identityObject = GeneralViewModel.GetIdentityObject();

                // Need to check the string for null because it may be sent null by IOX
                if (identityObject == null || string.IsNullOrWhiteSpace(identityObject.Assigned_Name))
                {
                    return string.Empty;
                }

                // The boot revision string is parsed as a double, so the series depends on both
                // the assigned name and the boot code revision.
                return ControllerSeries.GetSeriesByAssignedNameBootRevision(identityObject.Assigned_Name, Utility.DoubleParse(FirmwareBootCodeRevision));
            }
        }

        /// <summary>
        /// Gets project controller firmware boot code version
        /// </summary>
        public string FirmwareBootCodeRevision
        {
            get
            {
                return GeneralViewModel.BootRevision;
            }
        }

        /// <summary>
        /// Gets project Controller serial number
        /// </summary>
        public string SerialNumber
        {
            get
            {
                string serialNumber = string.Empty;

                IdentityObject identityObject = GeneralViewModel.GetIdentityObject();

                if (identityObject != null)
                {
                    // The serial number is shown in the default ToString form of its type, with no
                    // formatting applied.
                    serialNumber = identityObject.SerialNumber.ToString();
                }

                return serialNumber;
            }
        }

        /// <summary>
        /// Gets the project controller version for the given target
        /// </summary>
        /// <param name="TargetName">Target name</param>
        /// <returns>Project Controller Version</returns>
        private string GetProjectControllerVersion(string TargetName)
        {
            if (MemoryCardViewModel == null)
            {
                return PresentationAndUIRes.NotAvailableContent;
            }

            return MemoryCardViewModel.GetProjectControllerVersion(TargetName);
        }

        /// <summary>
        /// To show the mismatch warning indicators against controller or memory module
        /// </summary>
        /// <param name="isControllerSelected">Whether controller is selected</param>
        public void ShowWarningIndicators(bool isControllerSelected)
        {
            // The controller column is compared with the project on all seven rows. The memory
            // module column never raises an Ethernet warning, because the module's Ethernet
            // setting is not compared.
            if (isControllerSelected)
            {
                // Each comparison is on display strings, so two NotAvailableContent values count
                // as a match and raise no warning. Example: no memory module gives
                // NotAvailableContent for both project and module load memory, so
                // ShowloadOnPowerUpWarning is false.
                ShowModeBehaviorWarning = !ModeBehaviorProjectValue.Equals(ModeBehaviorControllerValue);
                ShowFaultOverrideWarning = !FaultOverrideProjectValue.Equals(FaultOverrideControllerValue);
                ShowloadOnPowerUpWarning = !LoadMemoryProjectValue.Equals(LoadMemoryControllerValue);
                // Short-circuits on controllers without Ethernet settings, so the getters are not
                // evaluated and the warning is forced off.
                ShowoverwriteEthernetWarning = IsEthernetSettingsAvailable && !LoadEthernetProjectValue.Equals(LoadEthernetControllerValue);
                // On unsupported controllers the include-logical getters are not notified by the
                // refresh methods, so they are not compared either.
                ShowIncludeLogicalValuesWarning = IsIncludeLogicalValueSupported && !IncludeLogicalProjectValue.Equals(IncludeLogicalControllerValue);
                ShowCatalogIDWarning = !CatalogIDProjectValue.Equals(CatalogIDControllerValue);
                ShowProjectVersionWarning = !VersionProjectValue.Equals(VersionControllerValue);
            }
            else
            {
                ShowModeBehaviorWarning = !ModeBehaviorProjectValue.Equals(ModeBehaviorMemModuleValue);
                ShowFaultOverrideWarning = !FaultOverrideProjectValue.Equals(FaultOverrideMemModuleValue);
                ShowloadOnPowerUpWarning = !LoadMemoryProjectValue.Equals(LoadMemModuleValue);
                ShowoverwriteEthernetWarning = false;
                ShowIncludeLogicalValuesWarning = IsIncludeLogicalValueSupported && !IncludeLogicalProjectValue.Equals(IncludeLogicalMemoryValue);
                ShowCatalogIDWarning = !CatalogIDProjectValue.Equals(CatalogIDMemModuleValue);
                ShowProjectVersionWarning = !VersionProjectValue.Equals(VersionMemModuleValue);
            }
        }

        /// <summary>
        /// Gets or sets whether memory module is present
        /// </summary>
        public bool IsMemoryModulePresent
        {
            get
            {
                return isMemoryModulePresent;
            }

            set
            {
                if (!isMemoryModulePresent.Equals(value))
                {
                    isMemoryModulePresent = value;
                    NotifyPropertyChanged("IsMemoryModulePresent");
                }
            }
        }

        /// <summary>
        /// Gets whether project user program is compatible with memory module
        /// </summary>
        public string UserProgramCompatibleValue
        {
            get
            {
                if (IsOnline && IsMemoryModulePresent && MemoryModule != null)
                {
                    // Empty text, not an incompatible caption, when offline or with no module, so
                    // the summary row appears blank.
                    return MemoryModule.UserProgramCompatible == false ? PresentationAndUIRes.IncompatibleCaption : PresentationAndUIRes.CompatibleCaption;
                }
                else
                {
                    return
                        string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets whether project user program is compatible with memory module
        /// </summary>
        public override bool IsUserProgramCompatible
        {
            get
            {
                return IsOnline && IsMemoryModulePresent && MemoryModule != null && MemoryModule.UserProgramCompatible;
            }
        }

        /// <summary>
        /// Gets whether password of memory module and user project match
        /// </summary>
        public string PasswordMismatchValue
        {
            get
            {
                if (IsOnline && IsMemoryModulePresent && SystemStatus != null)
                {
                    // MMPasswordMismatch is converted with Convert.ToBoolean, so any nonzero value
                    // counts as a mismatch.
                    if (Convert.ToBoolean(SystemStatus.MMPasswordMismatch))
                    {
                        // When the controller itself is not protected, the no-password message is
                        // appended after the different caption, separated by a single space.
                        return SystemStatus.IsProtected == true ? PresentationAndUIRes.DifferentCpation : string.Format("{0} {1}", PresentationAndUIRes.DifferentCpation, PresentationAndUIRes.ControllerNoPasswordMessage);
                    }
                    else
                    {
                        return PresentationAndUIRes.SimilarCaption;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets project LoadMemory value
        /// </summary>
        private string OfflineLoadMemoryValue
        {
            get
            {
                if (offlineSystemStatus != null)
                {
                    // Only the project-side value applies the Micro810 LCD module check. The
                    // online value always reads the status flags.
                    return GetLoadOnPowerUpSetting(true, offlineSystemStatus);
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets online LoadMemory value
        /// </summary>
        private string OnlineLoadMemoryValue
        {
            get
            {
                if (SystemStatus != null)
                {
                    return GetLoadOnPowerUpSetting(false, SystemStatus);
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Gets memory module LoadMemory value
        /// </summary>
        private string LoadMemoryModuleValue
        {
            get
            {
                if (MemoryModule != null)
                {
                    // LoadAlways wins over LoadOnMemoryError when both are set, matching the
                    // precedence in GetLoadOnPowerUpSetting, so equal flags give equal strings on
                    // both sides.
                    if (MemoryModule.LoadAlways)
                    {
                        return TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadAlways);
                    }
                    else if (MemoryModule.LoadOnMemoryError)
                    {
                        return TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadonmemoryError);
                    }
                    else
                    {
                        return TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadNothing);
                    }
                }

                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        #region Online Modules List

        /// <summary>
        /// Gets or sets Online Module  List
        /// </summary>
        public ObservableCollection<OnlineModule> OnlineModuleLst
        {
            get
            {
                return _onlineModuleList;
            }

            set
            {
                _onlineModuleList = value;
                NotifyPropertyChanged("OnlineModuleLst");
            }
        }

        /// <summary>
        /// Gets or sets Online Module Name
        /// </summary>
        public string SelectedOnlineModuleName
        {
            get
            {
                return _onlineModule;
            }

            set
            {
                // A null assignment is ignored. An equal name does nothing, so
                // IsControllerSelected and the warnings are recomputed only on a real change.
                if (value != null && !_onlineModule.Equals(value))
                {
                    _onlineModule = value;

                    // The case-insensitive match against the controller caption decides which
                    // column is compared. Any other name, including the memory type caption or a
                    // stale saved name, selects the memory module side.
                    IsControllerSelected = _onlineModule.Equals(PresentationAndUIRes.DeviceInfoTreeControllerCaption, StringComparison.OrdinalIgnoreCase);

                    // The choice is stored in CommonDiagnoseFunction so SetOnlineModuleList can
                    // restore it the next time the list is rebuilt.
                    CommonDiagnoseFunction.ControllerDiagnosticSelectedModuleName = value;
                    NotifyPropertyChanged("SelectedOnlineModuleName");
                    // The seven warning messages embed the selected name, so each must be
                    // re-notified when it changes.
                    NotifyPropertyChanged("ModeBehaviorWarning");
                    NotifyPropertyChanged("FaultOverrideWarning");
                    NotifyPropertyChanged("LoadOnPowerUpWarning");
                    NotifyPropertyChanged("OverwriteEthernetWarning");
                    NotifyPropertyChanged("IncludeLogicalWarning");
                    NotifyPropertyChanged("CatalogIDWarning");
                    NotifyPropertyChanged("ProjectVersionWarning");
                }
            }
        }

        /// <summary>
        /// Gets or sets IsControllerSelected
        /// </summary>
        public bool IsControllerSelected
        {
            get
            {
                return _isControllerSelected;
            }

            set
            {
                if (!_isControllerSelected.Equals(value))
                {
                    _isControllerSelected = value;
                    NotifyPropertyChanged("IsControllerSelected");

                    // The warnings are recomputed only when the selection flips. Refresh and the
                    // event handlers call ShowWarningIndicators themselves for data changes.
                    ShowWarningIndicators(value);
                }
            }
        }

        #endregion

        #region Summary

        /// <summary>
        /// Gets project compatibility property label with memory type
        /// </summary>
        public string ProjectCompatibilitySummary
        {
            get
            {
                return string.Format(PresentationAndUIRes.MemoryModuleCompatibilityComparisonLabel, MemoryType);
            }
        }

        /// <summary>
        /// Gets password property label with memory type
        /// </summary>
        public string PasswordSummary
        {
            get
            {
                return string.Format(PresentationAndUIRes.MemoryModulePasswordComparisonLabel, MemoryType);
            }
        }

        /// <summary>
        /// Gets memory label with memory type
        /// </summary>
        public string MemorySummary
        {
            get
            {
                // Micro820 uses a card-specific message without the memory type. All others format
                // the memory type, which is empty for an unrecognised controller.
                if (DeviceInfoInstance != null && DeviceInfoInstance.Controller != null && DeviceInfoInstance.Controller.IsMicro820())
                {
                    return PresentationAndUIRes.NoMemoryCardAvailableContent;
                }

                return string.Format(PresentationAndUIRes.NoMemoryModuleAvailableContent, MemoryType);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether compatibility message visibility
        /// </summary>
        public bool IsCompatibilityMessageVisible
        {
            get
            {
                return isCompatibilityMessageVisible;
            }

            set
            {
                if (isCompatibilityMessageVisible != value)
                {
                    isCompatibilityMessageVisible = value;
                    NotifyPropertyChanged("IsCompatibilityMessageVisible");
                }                
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether message visibility when memory card is not present for micro830/850/870
        /// </summary>
        public bool IsMemoryCardNotPresentMessageVisible
        {
            get
            {
                return isMemoryCardNotPresentMessageVisible;
            }

            set
            {
                if (isMemoryCardNotPresentMessageVisible != value)
                {
                    isMemoryCardNotPresentMessageVisible = value;
                    NotifyPropertyChanged("IsMemoryCardNotPresentMessageVisible");
                }
            }        
        }

        /// <summary>
        /// Gets or sets a value indicating whether message visibility when memory module is not present
        /// </summary>
        public bool IsMemoryModulePresentMessageVisible
        {
            get
            {
                return isMemoryModulePresentMessageVisible;
            }

            set
            {
                 if (isMemoryModulePresentMessageVisible != value)
                {
                    isMemoryModulePresentMessageVisible = value;
                    NotifyPropertyChanged("IsMemoryModulePresentMessageVisible");
                }               
            }
        }     
        #endregion

        #region Public Methods

        /// <summary>
        /// To initialize events
        /// </summary>
        public void InitializeEvents()
        {
            // Removing before adding keeps the handlers attached exactly once even if this public
            // method is called repeatedly.
            IsSystemStatusObjectChanged -= OnSystemStatusObjectChanged;
            IsSystemStatusObjectChanged += OnSystemStatusObjectChanged;

            IsMemoryModuleObjectChanged -= OnMemoryModuleObjectChanged;
            IsMemoryModuleObjectChanged += OnMemoryModuleObjectChanged;
        }

        /// <summary>
        /// To Set Online Module
        /// </summary>
        public void SetOnlineModuleList()
        {
            OnlineModuleLst.Clear();
            // Index 0 is always the memory side, so a first-time selection defaults to the memory
            // module column and not to the controller.
            OnlineModuleLst.Add(new OnlineModule(MemoryType));
            OnlineModuleLst.Add(new OnlineModule(PresentationAndUIRes.DeviceInfoTreeControllerCaption));
            
            // to set a default value in SelectedOnlineModuleName whenever restoring Online modules the first time.
            var deviceName = CommonDiagnoseFunction.ControllerDiagnosticSelectedModuleName;
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                SelectedOnlineModuleName = OnlineModuleLst[0].Name;
            }
            else
            {
                // A saved name that matches neither entry is still accepted; it selects the memory
                // side because it is not the controller caption.
                SelectedOnlineModuleName = deviceName;
            }
        }
        
        /// <summary>
        /// Used to set memory module object
        /// </summary>
        /// <param name="memModule">Memory Module</param>
        public void SetmemoryModuleObject(MemoryModule memModule)
        {
            MemoryModule = memModule;
        }

        /// <summary>
        /// To set event handling flag
        /// </summary>
        /// <param name="flag">Boolean whether to enable Event Handling</param>
        public void SetEventHandlingFlag(bool flag)
        {
            // Gates only OnMemoryModuleObjectChanged; status change events are still handled while
            // this is false.
            m_benableEventHandling = flag;
        }

        #endregion

        private bool m_benableEventHandling = true;

        /// <summary>
        /// Gets memory type which is either sd card or memory module
        /// </summary>
        private string MemoryType
        {
            get
            {
                // The returned caption is also the first online module's name, and it is empty
                // when the controller type is unknown or null.
                if(DeviceInfoInstance.Controller != null)
                {
                    if(DeviceInfoInstance.Controller.IsMicro810())
                    {
                        return PresentationAndUIRes.LCDModuleCaption;
                    }
                    else if(DeviceInfoInstance.Controller.IsMicro820())
                    {
                        return PresentationAndUIRes.DeviceInfoTreeSDCardCaption;
                    }
                    else if (DeviceInfoInstance.Controller.IsMicro830() || DeviceInfoInstance.Controller.IsMicro850() || DeviceInfoInstance.Controller.IsMicro870())
                    {
                        return PresentationAndUIRes.ControllerCtrlMemoryModuleCaption;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// To refresh diagnostic data each timer tick
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Argument</param>
        private void OnSystemStatusObjectChanged(object sender, EventArgs e)
        {
            // The event may arrive off the UI thread. Invoke runs the refresh synchronously on the
            // dispatcher so that bindings and the observable state are touched only there.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (IsOnline)
                {
                    Refresh();
                }
                else
                {
                    // Going offline only clears the presence flag. The other displayed values keep
                    // their last online state until the next Refresh.
                    IsMemoryModulePresent = false;
                }
            }));
        }

        /// <summary>
        /// To refresh diagnositc data on memory module for micro830/850/870
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Argument</param>
        private void OnMemoryModuleObjectChanged(object sender, EventArgs e)
        {
            if (!m_benableEventHandling)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (IsOnline)
                {
                    // Presence is rechecked before RefreshMemoryValues, because that method shows
                    // NotAvailableContent for every memory row when no module is present.
                    IsMemoryModulePresent = CheckMemoryModuleIsPresent();                    
                    RefreshMemoryValues();

                    ShowWarningIndicators(IsControllerSelected);
                }
            }));
        }

        /// <summary>
        /// To refresh diagnostics and summary
        /// </summary>
        public void Refresh()
        {
            // Step order matters here. The offline status and presence are set first because the
            // project getters read them, the controller values are assigned before the memory
            // values, and warnings run last once every compared value is current.
            SetOfflineSystemStatusObject();
            IsMemoryModulePresent = CheckMemoryModuleIsPresent();

            NotifyPropertyChanged("IsEthernetSettingsAvailable");
            NotifyPropertyChanged("IsIncludeLogicalValueSupported");
            RefreshProjectValues();
            RefreshControllerValues();
            RefreshMemoryValues();
            NotifyPropertyChanged("MemoryType");
            RefreshSummary();
            NotifyPropertyChanged("SelectedOnlineModuleName");
            NotifyPropertyChanged("IsControllerSelected");
            NotifyPropertyChanged("FirmwareRevision");
            // This notifies the name as spelled; a binding on a differently spelled property would
            // not update.
            NotifyPropertyChanged("IsSimualtor");

            ShowWarningIndicators(IsControllerSelected);
        }

        /// <summary>
        /// To refresh controller summary properties
        /// </summary>
        private void RefreshSummary()
        {            
            NotifyPropertyChanged("UserProgramCompatibleValue");
            NotifyPropertyChanged("IsUserProgramCompatible");
            NotifyPropertyChanged("PasswordMismatchValue");

            NotifyPropertyChanged("PasswordSummary");
            NotifyPropertyChanged("MemorySummary");
            NotifyPropertyChanged("ProjectCompatibilitySummary");
        }

        public void RefreshMemoryValues()
        {
            if (IsMemoryModulePresent)
            {
                // Every memory module value is derived from MemoryModule, except catalog and
                // version, which come from MemoryCardViewModel without a null check.
                ModeBehaviorMemModuleValue = GetModeBehaviorMemoryModuleValue();
                FaultOverrideMemModuleValue = GetFaultOverrideMemoryModuleValue();
                LoadMemModuleValue = LoadMemoryModuleValue;
                IncludeLogicalMemoryValue = GetIncludeLogicalMemoryValue();
                CatalogIDMemModuleValue = GetCatalogIDMempryModuleValue();
                VersionMemModuleValue = GetVersionMemoryModuleValue();
            }
            else
            {
                ModeBehaviorMemModuleValue = PresentationAndUIRes.NotAvailableContent;
                FaultOverrideMemModuleValue = PresentationAndUIRes.NotAvailableContent;
                LoadMemModuleValue = PresentationAndUIRes.NotAvailableContent;
                IncludeLogicalMemoryValue = PresentationAndUIRes.NotAvailableContent;
                CatalogIDMemModuleValue = PresentationAndUIRes.NotAvailableContent;
                VersionMemModuleValue = PresentationAndUIRes.NotAvailableContent;
            }
        }
        
        /// <summary>
        /// To refresh controller diagnostic values
        /// </summary>
        public void RefreshControllerValues()
        {
            // These two are assigned and not just notified, because ShowWarningIndicators reads
            // the stored fields and not the live source.
            ModeBehaviorControllerValue = GetModeBehaviorControllerValue();
            NotifyPropertyChanged("FaultOverrideControllerValue");

            LoadMemoryControllerValue = OnlineLoadMemoryValue;
            // Notifications for unsupported rows are skipped, matching the short-circuit in
            // ShowWarningIndicators.
            if (IsEthernetSettingsAvailable)
            {
                NotifyPropertyChanged("LoadEthernetControllerValue");
            }

            if (IsIncludeLogicalValueSupported)
            {
                NotifyPropertyChanged("IncludeLogicalControllerValue");
            }

            NotifyPropertyChanged("CatalogIDControllerValue");
            NotifyPropertyChanged("VersionControllerValue");
            NotifyPropertyChanged("Series");
            NotifyPropertyChanged("SerialNumber");
            NotifyPropertyChanged("FirmwareBootCodeRevision");
        }

        /// <summary>
        /// To refresh project diagnostic values.
        /// </summary>
        private void RefreshProjectValues()
        {
            NotifyPropertyChanged("ModeBehaviorProjectValue");
            NotifyPropertyChanged("FaultOverrideProjectValue");
            NotifyPropertyChanged("LoadMemoryProjectValue");

            if (IsEthernetSettingsAvailable)
            {
                NotifyPropertyChanged("LoadEthernetProjectValue");
            }

            if (IsIncludeLogicalValueSupported)
            {
                NotifyPropertyChanged("IncludeLogicalProjectValue");
            }

            NotifyPropertyChanged("CatalogIDProjectValue");
            NotifyPropertyChanged("VersionProjectValue");
        }

        /// <summary>
        /// To get controller project version
        /// </summary>
        /// <returns>Controller Project Version</returns>
        private string GetControllerProjectVersion()
        {
            string targetName = SELDALOR.CommsUtility.CCWCommsUtility.GetIXLTargetName();

            return GetProjectControllerVersion(targetName);
        }

        /// <summary>
        /// Gets load on power-up setting
        /// </summary>
        /// <param name="LCDModuleCheck">Whether to check for the LCD module</param>
        /// <param name="systemStatus">System Status</param>
        /// <returns>LoadMemory value</returns>
        private string GetLoadOnPowerUpSetting(bool LCDModuleCheck, SystemStatus systemStatus)
        {
            // This is to check if the LCD Module is present or not for Micro810, in case of project.
            // For the other Controllers, this particular Controller check will not return from here.
            if (LCDModuleCheck)
            {
                // DeviceInfoInstance.Controller is not null-checked here. The LCD check hides the
                // project load value only when the LCD view model exists and reports no module
                // added; a null LCD view model falls through to the status flags.
                if (DeviceInfoInstance != null && DeviceInfoInstance.Controller.IsMicro810())
                {
                    if (LCDModuleViewModel != null && LCDModuleViewModel.LCDModuleAdded == false)
                    {
                        return PresentationAndUIRes.NotAvailableContent;
                    }
                }
            }

            // Exactly 1 is required for each flag. LoadAlways takes precedence over load on error,
            // and any other value means LoadNothing.
            if (systemStatus.LoadAlways == 1)
            {
                return TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadAlways);
            }
            else if (systemStatus.MMLoadOnError == 1)
            {
                return TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadonmemoryError);
            }
            else
            {
                return TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard.EnumExtender.GetLocalizedDescription(LoadMemoryOperation.LoadNothing);
            }
        }

        /// <summary>
        /// To check whether memory module is present
        /// </summary>
        /// <returns>Boolean value whether memory module is present</returns>
        private bool CheckMemoryModuleIsPresent()
        {
            if (StartupViewModel != null)
            {
                if (StartupViewModel.IsMicro810())
                {
                    bool lcdModulePresent = IsLcdModulePresent();
                    // Micro810 and Micro820 never show the card-not-present message; presence
                    // drives both the module and compatibility messages together.
                    IsMemoryCardNotPresentMessageVisible = false;
                    IsMemoryModulePresentMessageVisible = lcdModulePresent;
                    IsCompatibilityMessageVisible = lcdModulePresent;                    

                    // LCD Module for 810 is handled as a small memory module, same as 820's SD Card
                    return lcdModulePresent;
                }
                else if (StartupViewModel.IsMicro820())
                {
                    bool memoryCardAvailable = IsMemoryCardAvailable();
                    IsMemoryCardNotPresentMessageVisible = false;
                    IsMemoryModulePresentMessageVisible = memoryCardAvailable;
                    IsCompatibilityMessageVisible = memoryCardAvailable;

                    return memoryCardAvailable;
                }
                else if (StartupViewModel.IsMicro830() || StartupViewModel.IsMicro850() || StartupViewModel.IsMicro870())
                {
                    bool rtcPluginModulePresent = IsRtcPluginModulePresent();
                    bool memoryCardAvailable = IsMemoryCardAvailable();

                    // This should be rtcplugin module present
                    // && this should be memory card available
                    IsCompatibilityMessageVisible = rtcPluginModulePresent && memoryCardAvailable;

                    // This should be plugin module present
                    // && this should be memory card not available
                    IsMemoryCardNotPresentMessageVisible = rtcPluginModulePresent && !memoryCardAvailable;                    

                    // This should be plugin module present
                    IsMemoryModulePresentMessageVisible = rtcPluginModulePresent;

                    // A plug-in module without a memory card counts as absent for comparison,
                    // while the messages still show the module and the missing card.
                    if(rtcPluginModulePresent && !memoryCardAvailable)
                    {
                        return false;
                    }

                    return rtcPluginModulePresent;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether LCD module is present
        /// </summary>
        /// <returns>LCD module is present</returns>
        private bool IsLcdModulePresent()
        {
            if (LCDModuleViewModel == null)
            {
                return false;
            }

            return LCDModuleViewModel.IsLCDModulePresent;
        }

        /// <summary>
        /// Checks whether RTc plugin module is present
        /// </summary>
        /// <returns>Rtc Plugin Module is present</returns>
        private bool IsRtcPluginModulePresent()
        {
            // The RTC objects are refreshed before reading IsRTCAvailable, so the presence check
            // reflects the current controller data.
            UpdateRTCDataObjects();

            if (RTCViewModel == null)
            {
                return false;
            }

            return RTCViewModel.IsRTCAvailable;
        }

        /// <summary>
        /// Checks whether memory card is available
        /// </summary>
        /// <returns>Memory card is available</returns>
        private bool IsMemoryCardAvailable()
        {
            if (MemoryCardViewModel == null)
            {
                return false;
            }

            return MemoryCardViewModel.SDCardAvailableValue;
        }

        /// <summary>
        /// To update RTC data objects
        /// </summary>
        private void UpdateRTCDataObjects()
        {
            if (DeviceInfoInstance != null)
            {
                if (RTCViewModel != null)
                {
                    RTCViewModel.UpdateDataObjects();
                }
            }
        }

        /// <summary>
        /// Returns Controller mode behavior value
        /// </summary>
        /// <returns>Mode Behavior Value</returns>
        private string GetModeBehaviorControllerValue()
        {
            if (StartupViewModel != null)
            {
                return StartupViewModel.RunPowerUpLabel;
            }
            else
            {
                return PresentationAndUIRes.NotAvailableContent;
            }
        }

        /// <summary>
        /// Returns memory module mode behavior value
        /// </summary>
        /// <returns>Memory Module Mode Behavior Value</returns>
        private string GetModeBehaviorMemoryModuleValue()
        {
            if (MemoryModule != null)
            {
                if (MemoryModule.ModeBehavior)
                {
                    return PresentationAndUIRes.StartupRemoteRunMode;
                }
                else
                {
                    return PresentationAndUIRes.StartupLastPowerDownMode;
                }
            }

            return PresentationAndUIRes.NotAvailableContent;
        }

        /// <summary>
        /// Return memory module fault override value
        /// </summary>
        /// <returns>Memory Module Fault Override Value</returns>
        private string GetFaultOverrideMemoryModuleValue()
        {
            if (MemoryModule != null)
            {
                if (!MemoryModule.FaultOverride)
                {
                    return PresentationAndUIRes.StartupDoNotClearFault;
                }
                else
                {
                    return PresentationAndUIRes.StartupClearFault;
                }
            }

            return PresentationAndUIRes.NotAvailableContent;
        }

        /// <summary>
        /// Return memory module include logical values
        /// </summary>
        /// <returns>Memory Module Logical Value</returns>
        private string GetIncludeLogicalMemoryValue()
        {
            if (MemoryModule != null)
            {
                return MemoryModule.LogicalValue == true ? PresentationAndUIRes.DiagnosticLogicalValueIncludedLabel : PresentationAndUIRes.DiagnosticLogicalValueNotIncludedLabel;
            }

            return PresentationAndUIRes.NotAvailableContent;
        }

        /// <summary>
        /// Return memory module CatalogID value
        /// </summary>
        /// <returns>Memory Module CatalogID Value</returns>
        private string GetCatalogIDMempryModuleValue()
        {
            // MemoryCardViewModel is dereferenced without a null check, so this is reached only
            // through RefreshMemoryValues when a module is present. An empty or null ID shows
            // NotAvailableContent.
            if (!string.IsNullOrEmpty(MemoryCardViewModel.CatalogIDValue))
            {
                return MemoryCardViewModel.CatalogIDValue;
            }

            return PresentationAndUIRes.NotAvailableContent;
        }

        /// <summary>
        /// Return memory module version value
        /// </summary>
        /// <returns>Memory Module Version Value</returns>
        private string GetVersionMemoryModuleValue()
        {
            if (!string.IsNullOrEmpty(MemoryCardViewModel.UserProgramTargetVersionValue))
            {
                return MemoryCardViewModel.UserProgramTargetVersionValue;
            }

            return PresentationAndUIRes.NotAvailableContent;
        }

        /// <summary>
        /// To set the offline system status object
        /// </summary>
        private void SetOfflineSystemStatusObject()
        {
            if (DeviceInfoInstance != null)
            {
                // UInt16.MaxValue is passed as the instance argument to FindObject. A failed
                // lookup or a different type leaves null, and the project getters then show
                // NotAvailableContent.
                offlineSystemStatus = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_StatusFile, UInt16.MaxValue) as SystemStatus;
            }
        }

        /// <summary>
        /// Handles download change
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Argument</param>
        protected override void OnDownloadingModeChanged(object sender, EventArgs e)
        {
            base.OnDownloadingModeChanged(sender, e);

            // Controller values are re-read after a download completes, since the controller
            // settings may now match the project.
            if (IsOnline && !IsDownloading)
            {
                RefreshControllerValues();
                ShowWarningIndicators(IsControllerSelected);
                // The returned version is discarded; the call queries the target again without
                // storing anything.
                GetControllerProjectVersion();
            }
        }

        /// <summary>
        /// Connection status change
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Argument</param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);

            if (!IsOnline)
            {
                // Going offline closes the tool window, not just clearing its values.
                CloseDiagnoseToolWindow();
            }
            else
            {
                GetControllerProjectVersion();
            }
        }

        /// <summary>
        /// Handles upload change
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Argument</param>
        protected override void OnUploadingModeChanged(object sender, EventArgs e)
        {
            base.OnUploadingModeChanged(sender, e);

            // An upload changes the project side, so only project values and warnings are
            // refreshed.
            if (IsUploadingFinished)
            {
                RefreshProjectValues();
                ShowWarningIndicators(IsControllerSelected);
            }
        }

        #region Cleanup

        /// <summary>
        /// To unhook event 
        /// To release resource
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                // Handlers are detached first so no dispatcher refresh runs against child view
                // models that are being cleaned up.
                IsSystemStatusObjectChanged -= OnSystemStatusObjectChanged;
                IsMemoryModuleObjectChanged -= OnMemoryModuleObjectChanged;

                if (MemoryCardViewModel != null)
                {
                    MemoryCardViewModel.CleanUp();
                }

                if (StartupViewModel != null)
                {
                    StartupViewModel.CleanUp();
                }

                if (GeneralViewModel != null)
                {
                    GeneralViewModel.CleanUp();
                }

                if (RTCViewModel != null)
                {
                    RTCViewModel.CleanUp();
                }

                if (LCDModuleViewModel != null)
                {
                    LCDModuleViewModel.CleanUp();
                }
            }
            catch (Exception ex)
            {
                // A failure in one child's CleanUp is logged and skips the remaining children, but
                // base.CleanUp in finally still runs.
                CCWViewModelBase.Logger.Error("Error in cleaning up ControllerDiagnosticViewModel class: " + ex.Message);
            }
            finally
            {
                base.CleanUp();
            }
        }
        #endregion
    }
}
