/*
 * Drives the header strip of a controller's device view. It exposes bindable state about the
 * connected controller (family name, hard or remote Run/Program mode, fault, password protection,
 * connection path, status text) and a set of lazily created commands for download, upload,
 * diagnostics, passwords, help, manuals and connecting. Most command availability comes from
 * actions on the singleton ConnectionPresenter and ControllerPresenter, while the work itself goes
 * to ConnectedControllerInstance, Micro800Utility, RmdFacade or tool windows fetched from
 * CCWBridgeManager. Controller events from the base class (online changed, state changed,
 * uploading changed) run RefreshProperties, which re-raises property notifications and asks WPF to
 * requery commands. The remote Run/Program toggle is kept in step with CurrentSoftSwitchMode
 * through a confirmation dialog, and is resynchronised from the controller whenever it goes online
 * or reports a new state.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.CCWShellUtilities;
using SELDALOR.IOFramework;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using SELDALOR.RunModeDownload;
using SELDALOR.ShellInterop;
using SELDALOR.UI.Framework;
using SELDALOR.UIHelper;
using Microsoft.Win32;
using ZalveLia.ZalveLia5.Internal.Control;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DeviceView
{
    #region DeviceHeaderViewModel

    /// <summary>
    /// View model bound by the device header view; most state lives in the controller, preferences
    /// or presenters, and this class re-raises notifications for it when the base class reports
    /// controller events.
    /// </summary>
    public class DeviceHeaderViewModel : CCWViewModelBase
    {
        #region Fields

        /// <summary>
        /// Registry key under HKEY_LOCAL_MACHINE that ShowManual reads to find the directory
        /// holding the user manuals.
        /// </summary>
        private const string SubKey = @"SOFTWARE\TorvaZa\Common\Help";
        /// <summary>
        /// Appended to the common program files folder when the registry gives no install
        /// directory; it has no trailing separator.
        /// </summary>
        private const string HelpDirectory = @"\Rockwell\Help";
        /// <summary>
        /// Suffix appended to the product family name when the controller is a simulator, so the
        /// header can tell the two apart.
        /// </summary>
        private const string SimulatorFamilyName = @" Sim";
        /// <summary>
        /// Starts as an empty string rather than null so the case-insensitive Equals in the
        /// CurrentControllerState setter can always be called on it.
        /// </summary>
        string _currentControllerState = string.Empty;

        readonly ControllerPresenter _controllerPresenter;
        readonly ConnectionPresenter _connectionPresenter;
        readonly DevicePreferenceManager _devicePreferenceManager;

        /// <summary>
        /// Bound to the remote mode toggle: true stands for Program and false for Run, the same
        /// mapping SetSoftSwitchmode uses.
        /// </summary>
        bool _switchControllerRemoteMode;
        bool _isRemoteModeEnabled;
        bool _isDiagnoseToggleChecked;
        bool _isSecureToggleChecked;
        bool _isHelpToggleChecked;

        /// <summary>
        /// Each command is created on first access and then cached, so every binding gets the same
        /// instance.
        /// </summary>
        RelayCommand _downloadCommand;
        RelayCommand _uploadCommand;
        RelayCommand _diagnoseCommand;
        RelayCommand _secureCommand;
        RelayCommand _axisMonitorCommand;

        RelayCommand _helpCommand;
        RelayCommand _manualCommand;

        RelayCommand _controllerDiagnoseCommand;
        RelayCommand _faultDiagnoseCommand;
        RelayCommand _networkDiagnoseCommand;

        RelayCommand _setPasswordCommand;
        RelayCommand _changePasswordCommand;
        RelayCommand _clearPasswordCommand;
        RelayCommand _communicationAccessCommand;

        RelayCommand _connectCommand;
        RelayCommand _disonnectCommand;

        RelayCommand _remoteModeSwitchCommand;
        RelayCommand _clearConnectionPathCommand;

        #endregion

        #region Constructors
        /// <summary>
        /// Takes the presenters and preference manager from their singletons and subscribes to path
        /// changes so ConnectionPath is re-read; CleanUp removes this subscription.
        /// </summary>
        public DeviceHeaderViewModel()
        {
            _controllerPresenter = ControllerPresenter.Instance;
            _connectionPresenter = ConnectionPresenter.Instance;
            _devicePreferenceManager = DevicePreferenceManager.Instance;

            ConnectedControllerInstance.OnControllerPathChangedEvent += new EventHandler(OnControllerPathChangedEventHandler);
        }

        /// <summary>
        /// Takes the controller and preference manager as arguments instead of from singletons.
        /// Unlike the parameterless constructor, it does not assign the presenter fields and does
        /// not subscribe to the path-changed event.
        /// </summary>
        public DeviceHeaderViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController, DevicePreferenceManager devicePreferenceManager)
            : base(deviceInfo, connectedController)
        {
            _devicePreferenceManager = devicePreferenceManager;
            ConnectedControllerInstance = connectedController;
        }
        #endregion
        /// <summary>
        /// The mode the view model believes the controller's soft switch is in. SetSoftSwitchmode
        /// derives it from the toggle, and SwitchRemoteMode updates it after sending a Run or
        /// Program request.
        /// </summary>
        ConnectionPresenter.SoftSwitch CurrentSoftSwitchMode { get; set; }

        #region Properties

        /// <summary>
        /// True only when a controller and its state exist and the state reports a major-error
        /// halt; it is checked before a remote mode switch is allowed.
        /// </summary>
        public bool IsFaulted
        {
            get { return ConnectedControllerInstance != null && ConnectedControllerInstance.ControllerState != null && ConnectedControllerInstance.ControllerState.IsMajorErrorHalted; }
        }

        /// <summary>
        /// Status text shown in the header, filled from GetControllerState on each controller state
        /// change.
        /// </summary>
        public string CurrentControllerState
        {
            get { return _currentControllerState; }
            set
            {
                // Null or empty values are ignored, and so is a value that differs only in letter
                // case. Once the text has been set it cannot be cleared to empty through this
                // setter.
                if (!string.IsNullOrEmpty(value) && !_currentControllerState.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    _currentControllerState = value;
                    NotifyPropertyChanged("CurrentControllerState");
                }
            }
        }
        
        /// <summary>
        /// Read directly from the SuperTDB singleton, so it changes only when RefreshProperties
        /// re-raises its notification.
        /// </summary>
        public bool IsAxisMonitorSupported
        {
            get { return SuperTDB.Instance.IsAxisMonitorSupported; }
        }

        /// <summary>
        /// Reads the presenter's current value for communication support; the view sees changes
        /// only after RefreshProperties notifies it.
        /// </summary>
        public bool IsNetworkDiagnoseSupported
        {
            get { return _controllerPresenter.IsCommunicationSupportedProp.GetCurrValue(); }
        }

        /// <summary>
        /// Returns an empty string when there is no device info or controller. Otherwise it returns
        /// the product family name, and for a simulator that name followed by the simulator suffix,
        /// so family F shows as "F Sim".
        /// </summary>
        public string ControllerFamilyName
        {
            get
            {
                string controllerFamilyName = string.Empty;
                if (DeviceInfoInstance != null && DeviceInfoInstance.Controller != null)
                {
                    controllerFamilyName = DeviceInfoInstance.Controller.ProductFamilyName;
                    if (DeviceInfoInstance.Controller.IsSimulator())
                    {
                       controllerFamilyName += SimulatorFamilyName;
                    }
                }
                return controllerFamilyName;
            }
        } 

        /// <summary>
        /// Raises a notification only on a real change, so setting the toggle back to its current
        /// value from UpdateSwitchControllerRemoteMode does not fire bindings.
        /// </summary>
        public bool SwitchControllerRemoteMode
        {
            get { return _switchControllerRemoteMode; }
            set
            {
                if (value == _switchControllerRemoteMode)
                {
                    return;
                }
                _switchControllerRemoteMode = value;
                NotifyPropertyChanged("SwitchControllerRemoteMode");
            }
        }

        /// <summary>
        /// Gates CanRemoteModeSwitchCommandExecute; OnControllerStateChanged copies the
        /// controller's remote flag into it while online.
        /// </summary>
        public bool IsRemoteModeEnabled
        {
            get { return _isRemoteModeEnabled; }
            set
            {
                if (_isRemoteModeEnabled.Equals(value))
                {
                    return;
                }
                _isRemoteModeEnabled = value;
                NotifyPropertyChanged("IsRemoteModeEnabled");
            }
        }

        /// <summary>
        /// Bound to the diagnose drop-down toggle. ShowDiagnoseWindow and ExecuteAxisMonitor reset
        /// it to false before they open their tool windows.
        /// </summary>
        public bool IsDiagnoseToggleChecked
        {
            get { return _isDiagnoseToggleChecked; }
            set
            {
                if (_isDiagnoseToggleChecked.Equals(value))
                {
                    return;
                }
                _isDiagnoseToggleChecked = value;
                NotifyPropertyChanged("IsDiagnoseToggleChecked");
            }
        }

        /// <summary>
        /// Bound to the secure drop-down toggle. Each of the three password actions and
        /// ShowCommunicationAccess reset it to false first.
        /// </summary>
        public bool IsSecureToggleChecked
        {
            get { return _isSecureToggleChecked; }
            set
            {
                if (_isSecureToggleChecked.Equals(value))
                {
                    return;
                }
                _isSecureToggleChecked = value;
                NotifyPropertyChanged("IsSecureToggleChecked");
            }
        }

        /// <summary>
        /// Bound to the help drop-down toggle; ShowManual resets it, ShowHelp leaves it as it is.
        /// </summary>
        public bool IsHelpToggleChecked
        {
            get { return _isHelpToggleChecked; }
            set
            {
                if (_isHelpToggleChecked.Equals(value))
                {
                    return;
                }
                _isHelpToggleChecked = value;
                NotifyPropertyChanged("IsHelpToggleChecked");
            }
        }
        
        /// <summary>
        /// The path is stored in the device preferences rather than in this class; with no
        /// preferences loaded the getter returns an empty string.
        /// </summary>
        public string ConnectionPath
        {
            get
            {
                if (null == _devicePreferenceManager.DevicePreferences)
                    return String.Empty;

                return _devicePreferenceManager.DevicePreferences.Micro800ConnectionPath;
            }
            set
            {
                // The new path goes to the controller only when preferences exist and the value
                // differs from the stored path, ignoring case. A change only in letter case is not
                // forwarded.
                if (_devicePreferenceManager.DevicePreferences != null && !value.Equals(_devicePreferenceManager.DevicePreferences.Micro800ConnectionPath, StringComparison.OrdinalIgnoreCase))
                {
                    ConnectedControllerInstance.SetSelectedPath(value);
                }

                // Notifies even when nothing was forwarded, so the view re-reads the stored path
                // and drops any edit that was not applied.
                NotifyPropertyChanged("ConnectionPath");
            }
        }

        /// <summary>
        /// Hard Run means the controller is online in Run mode while not under remote control, that
        /// is, the physical switch decides the mode.
        /// </summary>
        public bool IsHardRunMode
        {
            get 
            {
                return IsOnline && ConnectedControllerInstance != null && ConnectedControllerInstance.GetCurrentControllerMode() == ControllerMode.Run && IsRemoteMode == false; 
            }
        }

        /// <summary>
        /// Same test as IsHardRunMode, but for Program mode.
        /// </summary>
        public bool IsHardProgramMode
        {
            get 
            {
                return IsOnline && ConnectedControllerInstance != null && ConnectedControllerInstance.GetCurrentControllerMode() == ControllerMode.Program && IsRemoteMode == false; 
            }
        }

        /// <summary>
        /// Requires IsOnline before reading the controller state; the &amp;&amp; short-circuit
        /// skips the controller when offline.
        /// </summary>
        public bool IsRemoteMode
        {
            get { return IsOnline && ConnectedControllerInstance != null && ConnectedControllerInstance.ControllerState.IsRemote; }
        }

        /// <summary>
        /// Backed by the shared workbench preferences rather than a field, so a change here changes
        /// the stored preference, and a change made elsewhere shows only after RefreshDeviceGraphic
        /// notifies.
        /// </summary>
        public bool ShowDeviceGraphics
        {
            get { return CCWPreferencesDataAccess.ShowDeviceGraphics; }
            set
            {
                if (CCWPreferencesDataAccess.ShowDeviceGraphics.Equals(value))
                {
                    return;
                }
                CCWPreferencesDataAccess.ShowDeviceGraphics = value;
                NotifyPropertyChanged("ShowDeviceGraphics");
                                                          
            }
        }

        /// <summary>
        /// Like IsRemoteMode, reads the controller's state flag only while online and only when a
        /// controller is attached.
        /// </summary>
        public bool IsPasswordProtected
        {
            get { return IsOnline && ConnectedControllerInstance != null && ConnectedControllerInstance.ControllerState.IsPasswordProtected; }
        }

        /// <summary>
        /// Combines the online flag with the base class's IsInRmdMode check; RefreshProperties
        /// re-raises it on every controller event.
        /// </summary>
        public bool IsInRmcMode
        {
            get { return IsOnline && IsInRmdMode(); }
        }

        #endregion        

        #region Commands

        public RelayCommand DownloadCommand
        {
            // Whether Download is available is decided entirely by the connection presenter's
            // download action.
            get { return _downloadCommand ?? (_downloadCommand = new RelayCommand(param => ExecuteDownload(), CanDownloadCommandExecute)); }
        }

        public RelayCommand UploadCommand
        {
            get { return _uploadCommand ?? (_uploadCommand = new RelayCommand(param => ExecuteUpload(), CanUploadCommandExecute)); }
        }

        public RelayCommand DiagnoseCommand
        {
            get { return _diagnoseCommand ?? (_diagnoseCommand = new RelayCommand(param => ExecuteDiagnose(), CanDiagnoseCommandExecute)); }
        }

        public RelayCommand SecureCommand
        {
            get { return _secureCommand ?? (_secureCommand = new RelayCommand(param => ExecuteSecure(), CanSecureCommandExecute)); }
        }

        public RelayCommand AxisMonitorCommand
        {
            get { return _axisMonitorCommand ?? (_axisMonitorCommand = new RelayCommand(param => ExecuteAxisMonitor(), CanAxisMonitorCommandExecute)); }
        }

        public RelayCommand HelpCommand
        {
            get { return _helpCommand ?? (_helpCommand = new RelayCommand(param => ShowHelp(), CanHelpCommandExecute)); }
        }

        public RelayCommand ManualCommand
        {
            get { return _manualCommand ?? (_manualCommand = new RelayCommand(param => ShowManual(), CanManualCommandExecute)); }
        }

        /// <summary>
        /// The controller, fault and network diagnose commands share ShowDiagnoseWindow and differ
        /// only in the port type they pass: Device, Fault or Server.
        /// </summary>
        public RelayCommand ControllerDiagnoseCommand
        {
            get { return _controllerDiagnoseCommand ?? (_controllerDiagnoseCommand = new RelayCommand(param => ShowDiagnoseWindow(DiagnosePortType.Device), CanControllerDiagnoseCommandExecute)); }
        }

        public RelayCommand FaultDiagnoseCommand
        {
            get { return _faultDiagnoseCommand ?? (_faultDiagnoseCommand = new RelayCommand(param => ShowDiagnoseWindow(DiagnosePortType.Fault), CanFaultDiagnoseCommandExecute)); }
        }

        public RelayCommand NetworkDiagnoseCommand
        {
            get { return _networkDiagnoseCommand ?? (_networkDiagnoseCommand = new RelayCommand(param => ShowDiagnoseWindow(DiagnosePortType.Server), CanNetworkDiagnoseCommandExecute)); }
        }

        public RelayCommand SetPasswordCommand
        {
            get { return _setPasswordCommand ?? (_setPasswordCommand = new RelayCommand(param => SetPassword(), CanSetPasswordCommandExecute)); }
        }

        public RelayCommand ChangePasswordCommand
        {
            get { return _changePasswordCommand ?? (_changePasswordCommand = new RelayCommand(param => ChangePassword(), CanChangePasswordCommandExecute)); }
        }

        public RelayCommand ClearPasswordCommand
        {
            get { return _clearPasswordCommand ?? (_clearPasswordCommand = new RelayCommand(param => ClearPassword(), CanClearPasswordCommandExecute)); }
        }

        public RelayCommand CommunicationAccessCommand
        {
            get { return _communicationAccessCommand ?? (_communicationAccessCommand = new RelayCommand(param => ShowCommunicationAccess(), CanCommunicationAccessCommandExecute)); }
        }

        public RelayCommand ConnectCommand
        {
            get { return _connectCommand ?? (_connectCommand = new RelayCommand(param => Connect(), CanConnectCommandExecute)); }
        }

        /// <summary>
        /// Property name is spelled as it stands here, and XAML bindings must use that exact
        /// spelling.
        /// </summary>
        public RelayCommand DisonnectCommand
        {
            get { return _disonnectCommand ?? (_disonnectCommand = new RelayCommand(param => Disconnect(), CanDisconnectCommandExecute)); }
        }

        public RelayCommand RemoteModeSwitchCommand
        {
            get { return _remoteModeSwitchCommand ?? (_remoteModeSwitchCommand = new RelayCommand(param => SwitchRemoteMode(), CanRemoteModeSwitchCommandExecute)); }
        }

        public RelayCommand ClearConnectionPathCommand
        {
            get
            {
                // Availability comes from CanSelectConnectionPathCommandExecute, so the path can
                // be cleared only while offline and not building.
                return _clearConnectionPathCommand ??
                       (_clearConnectionPathCommand =
                        new RelayCommand(param => ClearConnectionPath(), CanSelectConnectionPathCommandExecute));
            }
        }
        
        #endregion

        #region Private Methods
        /// <summary>
        /// Raised by the controller when its selected path changes; the getter then reads the new
        /// value from the preferences.
        /// </summary>
        private void OnControllerPathChangedEventHandler(object sender, EventArgs e)
        {
            NotifyPropertyChanged("ConnectionPath");
        }
        

        #region CanExecute

        /// <summary>
        /// Changing the path while online or during a build is blocked, since the path is the one
        /// used to go online.
        /// </summary>
        private bool CanSelectConnectionPathCommandExecute(object Parameter)
        {
            return !IsOnline && !IsBuilding;
        }

        /// <summary>
        /// A remote mode switch needs an online controller that is not building, downloading or
        /// faulted and that reports remote mode (IsRemoteModeEnabled).
        /// </summary>
        private bool CanRemoteModeSwitchCommandExecute(object Parameter)
        {
            return IsOnline && !IsBuilding && !IsDownloading && IsRemoteModeEnabled && !IsFaulted;
        }

        /// <summary>
        /// Connect and Disconnect share this rule: blocked only while a build or download is in
        /// progress.
        /// </summary>
        private bool CanConnectCommandExecute(object Parameter)
        {
            return !IsBuilding && !IsDownloading;
        }

        private bool CanDisconnectCommandExecute(object Parameter)
        {
            return !IsBuilding && !IsDownloading;
        }

        private bool CanDownloadCommandExecute(object Parameter)
        {
            return _connectionPresenter.DownloadAction.IsAvailable;
        }

        private bool CanUploadCommandExecute(object Parameter)
        {
            return _connectionPresenter.UploadAction.IsAvailable;
        }

        private bool CanDiagnoseCommandExecute(object Parameter)
        {
            return _connectionPresenter.DiagnosesAction.IsAvailable;
        }

        private bool CanSecureCommandExecute(object Parameter)
        {
            // Secure needs the presenter's action to be available and also no build, download or
            // upload. OnUploadingModeChanged refreshes commands so this is rechecked when
            // uploading starts or stops.
            return !IsBuilding && !IsDownloading && _connectionPresenter.SecureAction.IsAvailable && ConnectedControllerInstance != null && !ConnectedControllerInstance.Uploading;
        }

        private bool CanAxisMonitorCommandExecute(object Parameter)
        {
            return _connectionPresenter.AxisMonitorAction.IsAvailable;
        }

        private bool CanControllerDiagnoseCommandExecute(object Parameter)
        {
            return _connectionPresenter.ControllerDiagnoseAction.IsAvailable;
        }

        private bool CanFaultDiagnoseCommandExecute(object Parameter)
        {
            return _connectionPresenter.FaultDiagnoseAction.IsAvailable;
        }

        private bool CanNetworkDiagnoseCommandExecute(object Parameter)
        {
            // In simulator mode network diagnosis and the three password commands are always
            // disabled, whatever the presenter reports.
            if (IsSimualtor)
            {
                return false;
            }
            return _connectionPresenter.NetworkDiagnoseAction.IsAvailable;
        }

        private bool CanSetPasswordCommandExecute(object Parameter)
        {
            if (IsSimualtor)
            {
                return false;
            }
            return _connectionPresenter.SetPasswordAction.IsAvailable;
        }

        private bool CanChangePasswordCommandExecute(object Parameter)
        {
            if (IsSimualtor)
            {
                return false;
            }
            return _connectionPresenter.ChangePasswordAction.IsAvailable;
        }

        private bool CanClearPasswordCommandExecute(object Parameter)
        {
            if (IsSimualtor)
            {
                return false;
            }
            return _connectionPresenter.ClearPasswordAction.IsAvailable;
        }

        /// <summary>
        /// Parameter is ignored; availability comes only from the connection presenter.
        /// </summary>
        private bool CanCommunicationAccessCommandExecute(object parameter)
        {
            return _connectionPresenter.CommunicationAccessAction.IsAvailable;
        }

        /// <summary>
        /// Help and manual availability come from the controller presenter instead of the
        /// connection presenter.
        /// </summary>
        private bool CanHelpCommandExecute(object parameter)
        {
            return _controllerPresenter.ShowHelpAction.IsAvailable;
        }

        private bool CanManualCommandExecute(object parameter)
        {
            return _controllerPresenter.ShowUserManualsAction.IsAvailable;
        }

        #endregion

        /// <summary>
        /// Sets the wait cursor, starts the download and restores the cursor in finally. Any
        /// exception is only logged by its message and is not passed on to the command caller.
        /// </summary>
        private void ExecuteDownload()
        {
            try
            {   // Show 'busy' cursor, let user know that something is happening...
                Cursor.Current = Cursors.WaitCursor;

                Micro800Utility.ExecuteDownload();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            finally
            {
                // Restore cursor
                Cursor.Current = Cursors.Default;
            }
        }

        private void ExecuteUpload()
        {
            try
            {   // Show 'busy' cursor, let user know that something is happening...
                Cursor.Current = Cursors.WaitCursor;

                // The upload runs only when the shell utilities service can be resolved as
                // ICCWShellUtilities; otherwise the command silently does nothing.
                if ((CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities) != null)
                {
                    Micro800Utility.ExecuteUpload(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            finally
            {
                // Restore cursor
                Cursor.Current = Cursors.Default;
            }
        }

        private void ExecuteDiagnose()
        {
        }

        private void ExecuteSecure()
        {
        }

        /// <summary>
        /// Closes the diagnose drop-down, then shows the motion tool window that CCWBridgeManager
        /// holds. ThrowOnFailure turns a failing HRESULT from Show into an exception, which is not
        /// caught here.
        /// </summary>
        private void ExecuteAxisMonitor()
        {
            IsDiagnoseToggleChecked = false;
            
            ToolWindowPane CCWPane = (ToolWindowPane)CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.MotionToolWindow);

            if (CCWPane != null)
            {
                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)CCWPane.Frame).Show());
            }
        }

        /// <summary>
        /// Shared diagnostic window opener for the three diagnose commands.
        /// </summary>
        private void ShowDiagnoseWindow(DiagnosePortType portType)
        {
            IsDiagnoseToggleChecked = false;

            // The shared CommonDiagnoseFunction settings must be written before the window is
            // shown, because the window is refreshed only on Show. The slot is reset to the
            // invalid channel ID and the protocol to EIP each time.
            CommonDiagnoseFunction.DiagnoseSelectedPortType = portType;
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            CommonDiagnoseFunction.EthernetSelectedProtocolType = EthernetProtocolType.EIP;
            
            ToolWindowPane CCWPane = (ToolWindowPane)CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.DiagnoseToolWindow);

            // If the bridge manager holds no diagnose window, the settings above are still changed
            // but nothing is shown.
            if (CCWPane == null)
            {
                return;
            }

            IVsWindowFrame windowFrame = (IVsWindowFrame)CCWPane.Frame;
            
            //Refresh the diagnostic window
            windowFrame.Hide();   
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
        }

        /// <summary>
        /// Password operations are started on the controller; when no controller is attached, only
        /// the toggle is reset.
        /// </summary>
        private void SetPassword()
        {
            IsSecureToggleChecked = false;
            if (ConnectedControllerInstance != null)
            {
                ConnectedControllerInstance.StartSetPassword();
            }
        }

        private void ChangePassword()
        {
            IsSecureToggleChecked = false;

            if (ConnectedControllerInstance != null)
            {
                ConnectedControllerInstance.StartChangePassword();
            }
        }

        private void ClearPassword()
        {
            IsSecureToggleChecked = false;
            if (ConnectedControllerInstance != null)
            {
                ConnectedControllerInstance.StartClearPassword();
            }
        }

        /// <summary>
        /// Column visibility for TCP/IP and serial is worked out by ConfigPresenterUtilities and
        /// passed on so the access window shows only the relevant columns.
        /// </summary>
        private void ShowCommunicationAccess()
        {
            IsSecureToggleChecked = false;
            if (CCWShellUtilities.Instance != null)
            {
                //Show the Communication Access Window
                bool showTcpIp;
                bool showSerial;
                ConfigPresenterUtilities.GetColumnVisibility(out showTcpIp, out showSerial);
                Micro800Utility.ShowCommunicationAccessWindow(showTcpIp, showSerial);
            }
        }

        /// <summary>
        /// Opens the help topic for the device details page; unlike the other drop-down actions, it
        /// leaves the help toggle as it is.
        /// </summary>
        private void ShowHelp()
        {
            Utility.DisplayF1HelpTopic("Micro800DeviceDetails");
        }

        /// <summary>
        /// Resolves a manual path in three steps: base directory from the registry or a fallback,
        /// then a file chosen by controller family, then the localised file or the default one. Any
        /// exception along the way is logged, not shown.
        /// </summary>
        private void ShowManual()
        {
            IsHelpToggleChecked = false;
            try
            {
                string ccwInstallPath = string.Empty;
                RegistryKey rkCCW = null;
                rkCCW = Registry.LocalMachine.OpenSubKey(SubKey, false);
                if (rkCCW != null)//if null this might be due to absence of VS
                {
                    // The second argument to GetValue is the default returned when the value is
                    // absent.
                    object ccwInstallPathObj = rkCCW.GetValue("CCWINSTALLDIR", 0);
                    if (ccwInstallPathObj != null)
                    {
                        ccwInstallPath = ccwInstallPathObj.ToString();
                    }
                }

                // Falls back to the common program files folder plus the help directory when the
                // key cannot be opened or yields an empty string.
                if (string.IsNullOrEmpty(ccwInstallPath))//if null or absence of VS
                {
                    ccwInstallPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + HelpDirectory;
                }

                // Each family has its own localised and default manual names; the 850 and 870
                // families share one manual.
                if (DeviceInfo.Instance.Controller.IsMicro810())
                {
                    ccwInstallPath = GetUserManualFileFullName(ccwInstallPath, PresentationAndUIRes.Controller810UserManualName, PresentationAndUIRes.Controller810DefaultUserManualName);
                }
                else if (DeviceInfo.Instance.Controller.IsMicro820())
                {
                    ccwInstallPath = GetUserManualFileFullName(ccwInstallPath, PresentationAndUIRes.Controller820UserManualName, PresentationAndUIRes.Controller820DefaultUserManualName);
                }
                else if (DeviceInfo.Instance.Controller.IsMicro830())
                {
                    ccwInstallPath = GetUserManualFileFullName(ccwInstallPath, PresentationAndUIRes.Controller830UserManualName, PresentationAndUIRes.Controller830DefaultUserManualName);
                }
                else if (DeviceInfo.Instance.Controller.IsMicro850() || DeviceInfo.Instance.Controller.IsMicro870())
                {
                    ccwInstallPath = GetUserManualFileFullName(ccwInstallPath, PresentationAndUIRes.Controller850UserManualName, PresentationAndUIRes.Controller850DefaultUserManualName);
                }
                else
                {
                    // For any other family the path is emptied; OpenManualFile then does nothing
                    // because the path has no ".pdf" in it.
                    ccwInstallPath = string.Empty;
                }

                OpenManualFile(ccwInstallPath);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(ex.Message, string.Empty);
            }
        }

        [System.Security.SecurityCritical]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        private void OpenManualFile(string manualFileName)
        {
            // The check is a case-sensitive substring test, so only paths containing lowercase
            // ".pdf" are opened; others are ignored without a message.
            if (manualFileName.Contains(".pdf"))
            {
                try
                {
                    // Hands the PDF path to Process.Start, which opens it with the program
                    // registered for the file type.
                    System.Diagnostics.Process.Start(manualFileName);
                }
                catch (System.ComponentModel.Win32Exception exception)
                {
                    // Win32 error 2 (file not found) is logged and shown as a warning. Error 5
                    // (access denied) is shown as a message box and not logged. Any other native
                    // error code is swallowed here.
                    if (exception.NativeErrorCode == 2)
                    {
                        Logger.ErrorFormat(DataAndMetadataRes.DeviceInfoErrorFileNotFoundMessage, exception.Message, manualFileName);
                        CCWMessageBox.ShowWarning(DataAndMetadataRes.PDFManualNotFound, PresentationAndUIRes.ConnectedComponentsCaption);
                    }
                    else if (exception.NativeErrorCode == 5)
                    {
                        System.Windows.MessageBox.Show(string.Format(DataAndMetadataRes.DeviceInfoErrorAccessDeniedMessage, exception.Message, manualFileName), PresentationAndUIRes.ConnectedComponentsCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }
            }
        }

        private string GetUserManualFileFullName(string defaultPath, string manualFileName, string defaultName)
        {
            // Inserts the UI language's two-letter ISO code in upper case into the manual name
            // format, e.g. a German UI gives "DE". The directory and file name are joined by plain
            // concatenation, so no separator is added.
            string fullFileName = defaultPath + string.Format(manualFileName, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant());
            if (!File.Exists(fullFileName.ToString()))
            {
                //go to the default one if the localized manual can't be found.
                fullFileName = defaultPath + defaultName;
            }
            return fullFileName;
        }

        /// <summary>
        /// Goes online with the SelectOnlinePath user action. GetControllerState relies on that
        /// action to show the connected text once the controller reports its state.
        /// </summary>
        private void Connect()
        {
            try
            {
                if (ConnectedControllerInstance != null)
                {
                    // Show 'busy' cursor, let user know that something is happening...
                    Cursor.Current = Cursors.WaitCursor;

                    Logger.DebugFormat("Executing ToggleOnlineAction (go online).");
                    ConnectedControllerInstance.GoOnline(UserAction.SelectOnlinePath); // launched by user.
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            finally
            {
                // Restore cursor
                Cursor.Current = Cursors.Default;
            }
        }

        private void Disconnect()
        {
            try
            {
                // Does nothing when already offline or when no controller is attached.
                if (IsOnline && ConnectedControllerInstance != null)
                {
                    IIsa5ResourceImageInfo previousCompiledImageInfo = Micro800Utility.GetPreviousCompiledImageInfo();
                    IIsa5ResourceImageInfo compiledImageInfo = Micro800Utility.GetCompiledImageInfo();
                    IIsa5ResourceImageInfo runningImage = ConnectedControllerInstance.RunningImageInfo;

                    // Compares the previous compiled image, the current compiled image and the
                    // image running on the controller. A non-blank message means there are pending
                    // changes the user should confirm before leaving.
                    string pendingChangeMessage = RmdFacade.BuildPendingChangeMessage(PresentationAndUIRes.DisconnectActionMessage, ConnectedControllerInstance, previousCompiledImageInfo, compiledImageInfo, runningImage);

                    if (!string.IsNullOrWhiteSpace(pendingChangeMessage))
                    {
                        // Answering No leaves the controller online with nothing changed.
                        // Answering Yes leaves the mode through RmdFacade before going offline.
                        if (MessageBox.Show(pendingChangeMessage, PresentationAndUIRes.DisconnectActionTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {
                            return;
                        }
                        RmdFacade.ExitRmcMode(false, true);
                    }

                    Logger.DebugFormat("Executing ToggleOnlineAction (go offline).");
                    // Show 'busy' cursor, let user know that something is happening...
                    Cursor.Current = Cursors.WaitCursor;
                    ConnectedControllerInstance.GoOffline();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            finally
            {
                // Restore cursor
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
        
        /// <summary>
        /// Returns true when the toggle already matches the current soft switch mode, so there is
        /// nothing to switch. Example: toggle true (Program) with CurrentSoftSwitchMode Program
        /// gives true; toggle false with mode Program gives false and a switch is attempted.
        /// </summary>
        bool QueryCurrentControllerSoftSwitchMode()
        {
            if (SwitchControllerRemoteMode && CurrentSoftSwitchMode == ConnectionPresenter.SoftSwitch.Program)
            {   // Remote & Program.
                return true;
            }
            else if (!SwitchControllerRemoteMode && CurrentSoftSwitchMode == ConnectionPresenter.SoftSwitch.Run)
            {   // Not remote mode & in Run mode.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs after the bound toggle has been flipped. It confirms the change, sends Run or
        /// Program to the controller and records the new mode. On Cancel it rebuilds the toggle
        /// from the controller's actual state so the view does not show a mode that was never
        /// applied.
        /// </summary>
        private void SwitchRemoteMode()
        {
            if (_connectionPresenter == null || QueryCurrentControllerSoftSwitchMode())
            {
                return;
            }
            // Make sure the user is prompted that change mode will affect the the controller state.
            // Note that disconnect will force to disable the remote switch button thus canvot run this path (but too risky t reean on it for sure).
            if (MessageBox.Show(string.Format(PresentationAndUIRes.ConnectionPresenterChangeControllerModeMessage, GetCurrentSoftSwitchmode(CurrentSoftSwitchMode), GetOppositeSoftSwitchmode(CurrentSoftSwitchMode)),
                                                                                    "Connected Components Workbench", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                // A false toggle requests Run and a true one Program, matching the mapping in
                // SetSoftSwitchmode.
                if (SwitchControllerRemoteMode == false)
                {
                    Logger.DebugFormat("Setting controller mode:  Run (Remote)");
                    ConnectedControllerInstance.RunMode();
                    CurrentSoftSwitchMode = ConnectionPresenter.SoftSwitch.Run;
                }
                else
                {
                    Logger.DebugFormat("Setting controller mode:  Program (Remote)");
                    ConnectedControllerInstance.ProgramMode();
                    CurrentSoftSwitchMode = ConnectionPresenter.SoftSwitch.Program;
                }
            }
            else
            {
                UpdateSwitchControllerRemoteMode();
            }
        }

        /// <summary>
        /// Re-raises every derived property that depends on controller state, then refreshes family
        /// name and path, and finally asks CommandManager to requery so commands tied to it
        /// re-evaluate their CanExecute checks.
        /// </summary>
        private void RefreshProperties()
        {
            NotifyPropertyChanged("IsHardProgramMode");
            NotifyPropertyChanged("IsHardRunMode");
            NotifyPropertyChanged("IsRemoteMode");
            NotifyPropertyChanged("IsPasswordProtected");
            NotifyPropertyChanged("IsNetworkDiagnoseSupported");
            NotifyPropertyChanged("IsAxisMonitorSupported");
            NotifyPropertyChanged("CurrentControllerState");
            NotifyPropertyChanged("IsFaulted");
            NotifyPropertyChanged("IsInRmcMode");
            UpdateControllerProperties();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Public so callers outside this class can refresh the family name and connection path
        /// after the device or its preferences change.
        /// </summary>
        public void UpdateControllerProperties()
        {
            NotifyPropertyChanged("ControllerFamilyName");
            NotifyPropertyChanged("ConnectionPath");
        }
        /// <summary>
        /// True maps to Program and false to Run. CurrentSoftSwitchMode is always derived from the
        /// toggle in this direction.
        /// </summary>
        void SetSoftSwitchmode(bool switchControllerRemoteMode)
        {
            CurrentSoftSwitchMode = switchControllerRemoteMode ? ConnectionPresenter.SoftSwitch.Program : ConnectionPresenter.SoftSwitch.Run;
        }
        /// <summary>
        /// The result depends on CurrentSoftSwitchMode rather than on the argument: Program gives
        /// the Run display text, otherwise the Program display text.
        /// </summary>
        string GetOppositeSoftSwitchmode(ConnectionPresenter.SoftSwitch softSwitch)
        {
            return CurrentSoftSwitchMode == ConnectionPresenter.SoftSwitch.Program ? DataAndMetadataRes.DisplayedModeRun : DataAndMetadataRes.DisplayedModeProgram;
        }
        /// <summary>
        /// Also reads CurrentSoftSwitchMode, returning the display text for Program when it is
        /// Program and for Run otherwise.
        /// </summary>
        string GetCurrentSoftSwitchmode(ConnectionPresenter.SoftSwitch softSwitch)
        {
            return CurrentSoftSwitchMode == ConnectionPresenter.SoftSwitch.Program ? DataAndMetadataRes.DisplayedModeProgram : DataAndMetadataRes.DisplayedModeRun;
        }

        /// <summary>
        /// The toggle is on only when the controller is under remote control and either in Program
        /// mode or downloading. Example: remote, Run and not downloading gives false, shown as Run.
        /// The &amp;&amp; short-circuit reads IsInDownload only when remote and not in Program
        /// mode.
        /// </summary>
        private void UpdateSwitchControllerRemoteMode()
        {
            SwitchControllerRemoteMode = IsRemoteMode && (IsProgramMode || ConnectedControllerInstance.IsInDownload);      
        }
        
        /// <summary>
        /// Goes through the ConnectionPath setter, so the empty path is forwarded to the controller
        /// unless the stored path is already empty.
        /// </summary>
        private void ClearConnectionPath()
        {
            ConnectionPath = string.Empty;
        }

        /// <summary>
        /// With no state-change data it shows the connected text when online and an empty string
        /// when offline. With data, while online, the SelectOnlinePath action also gives the
        /// connected text.
        /// </summary>
        private string GetControllerState(ControllerStateChange controllerState)
        {
            if (controllerState != null)
            {
                if (IsOnline)
                {
                    if (controllerState.CurrentUserAction.Equals(UserAction.SelectOnlinePath))
                    {
                        return PresentationAndUIRes.ConnectionIsOnlineConnectedRangeValue;
                    }
                }
                // Otherwise uses the first localised name of the current user action.
                // FirstOrDefault yields null when there are none, and the CurrentControllerState
                // setter then keeps the previous text.
                return controllerState.CurrentUserAction.GetLocalizedUserActionNames().FirstOrDefault();
            }

            return IsOnline ? PresentationAndUIRes.ConnectionIsOnlineConnectedRangeValue : string.Empty;
        }

        #endregion

        /// <summary>
        /// Utilize this function, if you have updated view model properties and
        /// want to notify the UI to re- process the device graphic.
        /// </summary>
        public void RefreshDeviceGraphic()
        {
            // Only raises the notification; the view reads the preference again through
            // ShowDeviceGraphics.
            NotifyPropertyChanged("ShowDeviceGraphics");
        }

        /// <summary>
        /// Unsubscribes the path-changed handler added by the parameterless constructor.
        /// base.CleanUp is in finally so it still runs if the unsubscription throws.
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                if (ConnectedControllerInstance.OnControllerPathChangedEvent != null)
                {
                    ConnectedControllerInstance.OnControllerPathChangedEvent -= OnControllerPathChangedEventHandler;
                }
            }
            finally
            {
                base.CleanUp();
            }
        }

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            // The base handler runs first, before the checks below read IsOnline.
            base.ControllerIsOnlineChanged(sender, e);
            //We need to handle the bahviour for switching mode in remote target rather than firing the action
            if (IsOnline && _connectionPresenter != null)
            {
                // On going online the toggle is rebuilt from the controller's state and
                // CurrentSoftSwitchMode is derived from it, so the first switch request compares
                // against the real mode.
                UpdateSwitchControllerRemoteMode();
                SetSoftSwitchmode(SwitchControllerRemoteMode);
            }
            // When offline, every dependent property is refreshed, so mode, password and fault
            // indicators read false again.
            if (!IsOnline)
            {
                RefreshProperties();
                CurrentControllerState = string.Empty;
            }
        }

        protected override void OnControllerStateChanged(object sender, EventArgs e)
        {
            // Refreshes after the base handler so the derived properties and command checks
            // reflect the new state.
            base.OnControllerStateChanged(sender, e);
            RefreshProperties();

            //We need to handle the bahviour for switching mode in remote target rather than firing the action
            if (IsOnline && _connectionPresenter != null)
            {
                // While online, whether the remote switch may be used follows the controller's
                // remote flag, and the toggle and soft switch mode are resynchronised from the
                // controller.
                IsRemoteModeEnabled = ConnectedControllerInstance.ControllerState.IsRemote;
                UpdateSwitchControllerRemoteMode();
                SetSoftSwitchmode(SwitchControllerRemoteMode);
            }
            // The event arguments are cast with as; anything other than ControllerStateChange
            // becomes null, and GetControllerState then falls back to the online or offline text.
            CurrentControllerState = GetControllerState(e as ControllerStateChange);
           
        }

        /// <summary>
        /// Refreshes so CanSecureCommandExecute, which checks the controller's Uploading flag, is
        /// re-evaluated when uploading starts or stops.
        /// </summary>
        protected override void OnUploadingModeChanged(object sender, EventArgs e)
        {
            base.OnUploadingModeChanged(sender, e);
            RefreshProperties();
        }
    }
    #endregion
}
