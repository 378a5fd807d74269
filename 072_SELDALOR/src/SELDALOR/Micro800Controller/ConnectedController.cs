using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

using EnvDTE;
using EnvDTE80;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;


using SELDALOR.PipeBase;
using ZalveLia.ZalveLia5.Internal.Control;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Globalization;
using ZalveLia.Acf.DebugEngine;

using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.IXL;
using SELDALOR.Micro800.Globalization;
using SELDALOR.CommsUtility;
using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.Micro800Controller.ChangePassword;
using SELDALOR.UI.Framework;
using SELDALOR.TransactionManager;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Constants = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants;

namespace SELDALOR.Micro800Controller
{
    public class ConnectedController : IMicro800ConnectedController, System.ComponentModel.INotifyPropertyChanged
    {

        // Constant member for UploadDownloadStatus Class
        public const int ERR_NONE = 0;
        /// <summary>
        /// Result codes of ValidateConnectedDevice, tested in order: no identity or a product code
        /// of 0 gives 1, a device type other than 14 gives 2, a product name, type or code mismatch
        /// gives 3, and a revision-only mismatch gives 4.
        /// </summary>
        public const int ERR_INVALID_IDENTITY_OBJ = 1;
        public const int ERR_NOT_A_MICRO800_CONTROLLER = 2;
        public const int ERR_INCOMPATIBLE_CONTROLLER = 3;
        public const int ERR_INCOMPATIBLE_REVISION = 4;

        // Constant members for Micro800Controller
        private const string MICRO800CAMLIB_TYPE = "SELDALOR.Vsx.Micro800CamLibrary";
        /// <summary>
        /// IsMicro800Context accepts a selection whose project name or runtime type name equals
        /// either this value or MICRO800CAMLIB_TYPE, ignoring case.
        /// </summary>
        private const string MICRO800PROJECT_TYPE = "Controller";

        /// <summary>
        /// In a static field initializer GetCurrentMethod returns the type initializer, so
        /// DeclaringType resolves to ConnectedController and the logger is named after this class.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The one shared controller; the static constructor fills it and the instance constructor
        /// is private, so no other instance is created outside this class.
        /// </summary>
        public static ConnectedController Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Creating the instance here also registers it with the shell event listener and as
        /// Provider_Micro800ConnectedController, so the first touch of the type wires it into the
        /// service registry.
        /// </summary>
        static ConnectedController()
        {
            Instance = new ConnectedController();
        }

        /// <summary>
        /// Backing flag for IsConnectionLost, read and written only while holding stateLock_;
        /// GoOffline clears it on each call.
        /// </summary>
        bool _isConnectionLost;
        /// <summary>
        /// Monitor.Enter with the ref flag lets finally release the lock only if it was really
        /// taken, so an exception during acquisition does not lead to an unmatched Exit; the same
        /// pattern recurs in Reset, SelectedPath and the transition helpers.
        /// </summary>
        public bool IsConnectionLost
        {
            get
            {
                var resultTaken = false;
                try
                {
                    Monitor.Enter(stateLock_, ref resultTaken);
                    return (_isConnectionLost);
                }
                finally
                {
                    if (resultTaken) Monitor.Exit(stateLock_);
                }
            }
            set
            {
                var resultTaken = false;
                try    
                {
                    
                    Monitor.Enter(stateLock_, ref resultTaken);       
                    _isConnectionLost = value;
                }
                finally
                {
                    if (resultTaken) Monitor.Exit(stateLock_);
                }
            }
        }

        /// <summary>
        /// Public delegate field raised by OnConfigSolutionTargetChanged whenever
        /// UpdateConfigurationSolutionTarget stores a target different from the previous one.
        /// </summary>
        public EventHandler<SelectedTargetChangeEventArgs> ConfigSolutionTargetChanged;

        /// <summary>
        /// Order matters: the UI context is captured, the two periodic scan transactions are
        /// registered, the machine starts Offline, and both lock objects exist before Reset runs,
        /// because Monitor.Enter on a null stateLock_ would throw ArgumentNullException.
        /// </summary>
        private ConnectedController(){
            // Captured from the thread running the static constructor; ShowDownloadOptionDialog
            // later marshals its dialog onto this context with Send.
            uicontext = SynchronizationContext.Current;
            ICCWShellUtilities CCWShell = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (CCWShell != null)
            {
                CCWShell.RegisterToEventListener(this);
                       }

            // Starts as a default status so the first UpdateControllerState comparison has a
            // previous value.
            previousSystemStatus_ = new SystemStatus();
            ScanManager = new SELDALOR.ScanManager.ScanManager(this, SELDALOR.ScanManager.ScanManager.TIMER_INTERVAL_QUANTUM);

            // Connectivity is polled at the slow clock rate and system status re-read at the slow
            // data rate; both transactions get this controller as context, and long operations
            // stop and restart the scan manager around them.
            ScanManager.Add(SELDALOR.ScanManager.ScanManager.SCAN_RATE_SLOW_CLOCK, new IsConnectedTransaction(), this);
            ScanManager.Add(SELDALOR.ScanManager.ScanManager.SCAN_RATE_SLOW_DATA, new UploadSystemStatusTransaction(), this);

            // Setup state machine operation
            connectMgr_ = new SELDALOR.TransactionManager.TransactionManager();
            // The machine starts idle, with the Offline verb and an OfflineState, so nothing
            // connects until GoOnline changes the verb.
            StateMachineOperation = eVerbs.Offline;
            onlineState_ = new OfflineState(this);
            stateLock_ = new object();
            controllerPasswordLock_ = new object();
            
            CheckIdentity = true;
            // The target is kept as an int so Interlocked.Exchange can swap it;
            // UpdateConfigurationSolutionTarget compares the swapped-out value to detect real
            // changes.
            previousConfigSlnTarget_ = (int)ConfigSolutionsTarget.Target;

            Reset();

            // Both managers report through InProgressChanged_EventHandler, which turns any
            // in-progress change into ControllerStateChanged with the OperationInProgress hint.
            DownloadUploadMgr = new DownloadUploadManager(this);
            DownloadUploadMgr.InProgressChanged += InProgressChanged_EventHandler;

            SimulationMgr = new SimulationManager(this);
            SimulationMgr.InProgressChanged += InProgressChanged_EventHandler;

            // Registered after both managers exist, so a consumer fetching this service gets a
            // controller whose managers are already set.
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_Micro800ConnectedController, this);

            // Download starts disabled until EnableDownload recomputes it with a project selected.
            _enableDownload = false;
            
        }

        /// <summary>
        /// Looked up anew on every access, so it reflects whichever shell service is registered now
        /// and may be null if none is.
        /// </summary>
        internal ICCWShellUtilities CCWShellUtils {
            get {
                return CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            }
        }

        /// <summary>
        /// Falls back to the product family name of the project's controller; the connected
        /// device's assigned name is used only when IsConnected succeeds and that name is
        /// non-empty. IsConnected may itself call GoOffline if its probe finds the link gone.
        /// </summary>
        public string TargetName
        {
            get
            {
                string targetName = DeviceInfo.Instance.Controller.ProductFamilyName;
                if (IsConnected() && ConnectedDeviceIdentity != null && !string.IsNullOrEmpty(ConnectedDeviceIdentity.Assigned_Name))
                {
                    targetName = ConnectedDeviceIdentity.Assigned_Name;
                }
                return targetName;
            }
        }

        public CIPProductID ProductID
        {
            get { return DeviceInfo.Instance.Controller.ProductID; }
        }

        /// <summary>
        /// Answers false when the shell service is unavailable, so GetDebugStatus passes this check
        /// with no shell registered.
        /// </summary>
        public bool IsProjectDirty
        {
            get
            {
                ICCWShellUtilities shellUtils = CCWShellUtils;
                if (shellUtils == null)
                {
                    return false;
                }
                return shellUtils.IsProjectDirty();
            }
        }

        /// <summary>
        /// Answers false without a shell service, so GetDebugStatus then disables debugging.
        /// </summary>
        public bool IsCompilationUpToDate
        {
            get
            {
                ICCWShellUtilities shellUtils = CCWShellUtils;
                if (shellUtils == null)
                {
                    return false;
                }
                return shellUtils.IsCompilationUpToDate();
            }
        }

        /// <summary>
        /// Set once in the constructor; download, upload, online change, soft-mode change and debug
        /// finish stop and restart it so its periodic transactions pause during those operations.
        /// </summary>
        public IScanManager ScanManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Delegates to the current IConnectState: AccessAuthenticationState,
        /// CheckPasswordStatusState and OnlineState report true, while OfflineState,
        /// UnconnectedState and ConnectedState report false.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                var resultTaken = false;
                try
                {
                    Monitor.Enter(stateLock_, ref resultTaken);
                    return onlineState_.IsOnline;
                }
                finally
                {
                    if (resultTaken) Monitor.Exit(stateLock_);
                }
            }
        }
              

        #region ICIPDevice Implementation

      
        #region IsOnlineChanged Event & Handling

        // Accessors for information about the virtual connection to the device.
        public event EventHandler IsOnlineChanged;
		/// <summary>
		/// Communication path chosen through SetSelectedPath or SelectPathToDevice; guarded by
		/// stateLock_, cleared by Reset, and consulted through HasValidSelectedPath by the state
		/// machine.
		/// </summary>
		private string cipPath_;

        /// <summary>
        /// Handles build, debug and user-action tracking when the configuration target is the
        /// simulator.
        /// </summary>
        private SimulationManager SimulationMgr;
        private int previousConfigSlnTarget_;

        /// <summary>
        /// Interlocked.Exchange copies the stored target into a local, and the property is true
        /// only when that integer is 0; the download, upload, debug, build and online-change entry
        /// points branch on it.
        /// </summary>
        public bool IsConfigSlnTargetOnline
        {
            get
            {
                int target = 0;
                Interlocked.Exchange(ref target, previousConfigSlnTarget_);

                return 0 == target;
            }  
        }

        /// <summary>
        /// Copying the delegate into a local before the null check means a subscriber removed
        /// between check and call cannot cause a NullReferenceException; the other raisers using
        /// Interlocked.Exchange follow the same pattern.
        /// </summary>
        public virtual void OnConfigSolutionTargetChanged(SelectedTargetChangeEventArgs e)
        {
            EventHandler<SelectedTargetChangeEventArgs> handler = null;
            Interlocked.Exchange<EventHandler<SelectedTargetChangeEventArgs>>(ref handler, this.ConfigSolutionTargetChanged);
            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// Same read as IsConfigSlnTargetOnline, returned as the enum instead of compared with 0.
        /// </summary>
        public ConfigSolutionsTarget CurrentConfigSolutionTarget
        {
            get
            {
                int target = 0;
                Interlocked.Exchange(ref target, previousConfigSlnTarget_);
                return (ConfigSolutionsTarget)target;
            }            
        }

        /// <summary>
        /// On going online comms data is refreshed first; the image-info cache is rebuilt before
        /// handlers run so they see current RunningImageInfo and StoredImageInfo, and connection
        /// permission is released only after handlers have seen an offline change.
        /// </summary>
        protected virtual void OnIsOnlineChanged(EventArgs e)
        {
            
            if (IsOnline)
            {
                DeviceInfo.Instance.UpdateCommsData();
            }
            
            RefreshControllerImageInfo();
            EventHandler handler = null;
            Interlocked.Exchange<EventHandler>(ref handler, this.IsOnlineChanged);
            if (handler != null)
            {
                handler(this, e);
            }

            if (!IsOnline)
            {
                CCWControllerConnectionManager.Instance.ReleaseConnPermission();
            }
            
            NotifyPropertyChanged("ConnectedController.IsOnlineChanged");
        }
        #endregion

        /// <summary>
        /// Fetch controller cached image info from local copies
        /// </summary>
        public void RefreshControllerImageInfo()
        {
            // Offline clears both caches, so IsCrcMatchWithController returns false instead of
            // comparing against image info from an earlier connection.
            if (IsOnline)
            {
                _cachedRunningImageInfo = AcfUtil.GetRunningImageInfo();
                _cachedStoredImageInfo = AcfUtil.GetStoredImageInfo();
                                       
            }
            else
            {
                _cachedRunningImageInfo = null;
                _cachedStoredImageInfo = null;
            }
        }

        #region ConnectionCompleted Event & Handling
        
        /// <summary>
        /// Carries the action passed to GoOnline, letting ConnectionCompleted subscribers know what
        /// the connection was requested for.
        /// </summary>
        public class ConnectionCompletedEventArgs : System.EventArgs
        {
            public TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction CurrentAction
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Raised by GoOnline only when the controller already reports online by the time GoOnline
        /// reaches its end.
        /// </summary>
        public event EventHandler<ConnectionCompletedEventArgs> ConnectionCompleted;
        
        protected virtual void OnConnectionCompleted(ConnectionCompletedEventArgs e)
        {
            EventHandler<ConnectionCompletedEventArgs> handler = null;
            Interlocked.Exchange<EventHandler<ConnectionCompletedEventArgs>>(ref handler, this.ConnectionCompleted);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Raised by IsCrcMatchWithController after a completed image comparison; it is passed null
        /// as its EventArgs, so handlers receive a null argument.
        /// </summary>
        public event EventHandler PostCrcCheck;
        protected virtual void OnPostCrcCheck(EventArgs e)
        {
            EventHandler handler = null;
            Interlocked.Exchange<EventHandler>(ref handler, this.PostCrcCheck);
            if (handler != null)
            {
                handler(this, e);
            }
        }


        #region SystemStatusChanged Event & Handling

        /// <summary>
        /// False whenever offline, regardless of the cached status.
        /// </summary>
        public bool IsInDownload
        {
            get
            {
                return IsOnline && CurrentSystemStatus.IsInDownload;
            }
        }

        public event EventHandler SystemStatusChanged;
        /// <summary>
        /// Raised by UploadSystemStatus with the freshly read status when it is called with
        /// fireEvents true and the read succeeds.
        /// </summary>
        protected virtual void OnSystemStatusChanged(SystemStatusChange e)
        {
            EventHandler handler = null;
            Interlocked.Exchange<EventHandler>(ref handler, this.SystemStatusChanged);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region ControllerStateChanged Event & Handling
        /// <summary>
        /// Builds a fresh snapshot on each read from the cached status with the ActionCompleted
        /// hint; the user action comes from the download/upload manager when the target is selected
        /// and from the simulation manager otherwise.
        /// </summary>
        public IControllerStateChange ControllerState
        {
            get
            {
                SystemStatus systemStatus = new SystemStatus();
                Interlocked.Exchange<SystemStatus>(ref systemStatus, previousSystemStatus_);
                return new ControllerStateChange(ControllerStateChangeHint.ActionCompleted, 
                    systemStatus, CurrentConfigSolutionTarget == ConfigSolutionsTarget.Target ? DownloadUploadMgr.InProgressUserAction :SimulationMgr.CurrentUserAction);
            }
        }

        /// <summary>
        /// ConrollerStateChanged event, raised whenever online state is changed
        /// </summary>
        public event EventHandler ControllerStateChanged;
        /// <summary>
        /// Logs, raises ControllerStateChanged, then sends the ControllerStateChanged tag through
        /// PropertyChanged.
        /// </summary>
        protected virtual void OnControllerStateChanged(ControllerStateChange e)
        {
            EventHandler handler = null;
            Interlocked.Exchange<EventHandler>(ref handler, this.ControllerStateChanged);

            logger_.Debug("OnControllerStateChanged");
            if (handler != null)
            {
                handler(this, e);
            }
            NotifyPropertyChanged("ConnectedController.ControllerStateChanged");
        }

        /// <summary>
        /// Replaces the cache with a default SystemStatus so the next comparison in
        /// UpdateControllerState starts from defaults; ChangeState calls it when the machine lands
        /// in OfflineState.
        /// </summary>
        private void ResetControllerState()
        {
            Interlocked.Exchange<SystemStatus>(ref previousSystemStatus_, new SystemStatus());
        }

        private void UpdateControllerState(SystemStatus currState, bool fireEvents)
        {
            // The new status is compared with the cached one; only a hint other than
            // ActionCompleted stores it and, with fireEvents, raises ControllerStateChanged, so a
            // status judged unchanged leaves the cache and listeners untouched.
            SystemStatus prevState = new SystemStatus();
            Interlocked.Exchange<SystemStatus>(ref prevState, previousSystemStatus_);
            logger_.Debug("Update Controller State");
            //Update the SystemStatus

            ControllerStateChangeHint hint = ControllerStateChange.DetectControllerStateChange(currState, prevState);
            if (hint != ControllerStateChangeHint.ActionCompleted)
            {
                Interlocked.Exchange<SystemStatus>(ref previousSystemStatus_, currState);
                if (fireEvents) {
                    OnControllerStateChanged(new ControllerStateChange(hint, currState, IsConfigSlnTargetOnline ? DownloadUploadMgr.InProgressUserAction : SimulationMgr.CurrentUserAction));
                }
            }
        }

        public void UpdateConfigurationSolutionTarget(TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ConfigSolutionsTarget currConfigSlnTarget)
        {
            // Interlocked.Exchange stores the new target and returns the old one, so the event and
            // simulator start or stop run only on a real change. Example: stored Target, called
            // with Simulation, raises the event and runs StartSimulator; a second Simulation call
            // does nothing.
            if (Interlocked.Exchange(ref previousConfigSlnTarget_, (int)currConfigSlnTarget) != (int)currConfigSlnTarget)
            {
                OnConfigSolutionTargetChanged(new SelectedTargetChangeEventArgs(currConfigSlnTarget));
                if (currConfigSlnTarget == TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ConfigSolutionsTarget.Simulation)
                {
                    StartSimulator();
                }
                else if (currConfigSlnTarget == TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ConfigSolutionsTarget.Target)
                {
                    StopSimulation();
                }
            }
        }
        #endregion

        #region GoOnline()

        public void GoOnline(UserAction goOnlineInAction)
        {
            // Does nothing unless the target configuration is selected.
            if (IsConfigSlnTargetOnline)
            {
                logger_.Debug("Going online");

                TransactionManager.ITransaction goOnlineTransaction = null;
                // The verb switch and the choice of transaction are taken together under
                // stateLock_; the transaction then runs outside the lock. A repeated call while
                // the verb is already Online starts no new transaction.
                lock(stateLock_) {
                    if (StateMachineOperation != eVerbs.Online) {
                        StateMachineOperation = eVerbs.Online;
                        goOnlineTransaction = NextTransaction();
                    }
                }
                
                // Remembered so ChangeState can pass it along in the OnlineChange arguments of
                // IsOnlineChanged.
                goOnlineInAction_ = goOnlineInAction;

                if (goOnlineTransaction != null) {
                    connectMgr_.Run(goOnlineTransaction);
                }

                //Show warning if the user is NOT downloading first in the connected mode
                if (CurrentSystemStatus.IsInDownload && goOnlineInAction == UserAction.Upload)
                {
                    String dialogTitle = ControllerStatusRes.WorkflowMsgBox_Caption;
                    string strFront = String.Format(ControllerStatusRes.UploadActionDisallowedError1, TargetName);
                    string strEnd = strFront + "\n" + ControllerStatusRes.UploadActionDisallowedError2;
                    MessageBoxButtons dialogButtons = MessageBoxButtons.OK;
                    CCWMessageBox.Show(strEnd, dialogTitle, dialogButtons, MessageBoxIcon.Error);
                }

                // Only raised if the machine already reports online here; otherwise this call
                // raises no ConnectionCompleted.
                if (IsOnline) {
                    OnConnectionCompleted(new ConnectionCompletedEventArgs() { CurrentAction = goOnlineInAction });
                }
            }
            
        }
        #endregion

        #region GoOffline()

        /// <summary>
        /// Requests offline unless the verb is already Offline or Restart; a pending Restart is
        /// left for ChangeState, which turns it back into Online once the machine reaches
        /// OfflineState.
        /// </summary>
        public void GoOffline()
        {
            // Time to tell the transaction manager to start talking to the controller
            TransactionManager.ITransaction goOfflineTransaction = null;
            lock (stateLock_) {
                if (StateMachineOperation != eVerbs.Offline
                    && StateMachineOperation != eVerbs.Restart) {
                    StateMachineOperation = eVerbs.Offline;
                    goOfflineTransaction = NextTransaction();
                }
            }
            if (goOfflineTransaction != null) {
                // Scanning stops before the offline transaction runs, and the download, upload and
                // online-change flags are cleared afterwards.
                this.ScanManager.Stop();
                connectMgr_.Run(goOfflineTransaction);

                if (Downloading) {
                    Downloading = false;
                }
                if (Uploading) {
                    Uploading = false;
                }
                if (OnlineChanging) {
                    OnlineChanging = false;
                }              
            }
            // Cleared on every call, even when no transaction was started.
            IsConnectionLost = false;
            
                
        }
        #endregion

        #region Download()

        /// <summary>
        /// Flags start false so an early exit reports no download. With the target selected and the
        /// manager idle, it goes online with the Download action if needed, stops scanning, shows
        /// the output window and starts the download; Downloading mirrors whether the manager
        /// actually started, and scanning resumes at once if it did not.
        /// </summary>
        public void Download()
        {
            Downloading = false;
            DownloadCommsConfigurationSuccess = false;
            
            if (IsConfigSlnTargetOnline && !DownloadUploadMgr.InProgress)
            {
                if (!IsOnline)
                {
                    GoOnline(UserAction.Download);
                }

                if (IsOnline) 
                {
                    this.ScanManager.Stop();
                    CCWShellUtils.BringUpOutputWindow();
                    
                    DownloadUploadMgr.StartDownload();
                    Downloading = DownloadUploadMgr.InProgress;
                    if (IsOnline && !DownloadUploadMgr.InProgress)
                    {                                    
                            this.ScanManager.Start();         
                    }
                }
            }
            // Raised in every case, with finished set to false.
            OnDownloadingModeChanged(new DownloadUploadChangeArgs(Downloading, false));

        }

        /// <summary>
        /// Acts only while the manager's action is Download; the image-info cache is refreshed so
        /// it reflects what was just sent. Afterwards scanning resumes if the link still answers,
        /// otherwise the user is warned and the controller goes offline.
        /// </summary>
        public void FinishDownload()
        {
            if (IsConfigSlnTargetOnline && DownloadUploadMgr.InProgressUserAction == UserAction.Download)
            {
               
                DownloadUploadMgr.FinishDownload();
                RefreshControllerImageInfo();
                Downloading = false;
                OnDownloadingModeChanged(new DownloadUploadChangeArgs(Downloading, true));
                OnDownloadDone(new System.EventArgs());

                if (IsOnline)
                {
                    if (IsConnected())
                    {    
                         this.ScanManager.Start();
                    }
                    else
                    {
                        CCWMessageBox.Show(ControllerStatusRes.ConnectionLostMessage,
                                                   ControllerStatusRes.ConnectionLostCaption,
                                                   MessageBoxButtons.OK,
                                                   MessageBoxIcon.Warning
                                                   );
                        GoOffline();
                    }    
                }
                
            }
        }
        #endregion

        #region Upload()

        /// <summary>
        /// Uploading is set before the checks and cleared only when the manager is not in progress
        /// after StartUpload. StartUpload is called even if GoOnline left the controller offline;
        /// scanning is stopped only when online and restarted if no upload started.
        /// </summary>
        public void Upload()
        {
            UploadFinished = false;
            Uploading = true;
            
            if (IsConfigSlnTargetOnline && !DownloadUploadMgr.InProgress) 
            {
                if (!IsOnline)
                {
                    GoOnline(UserAction.Upload);
                }

                if (IsOnline)
                {
                    this.ScanManager.Stop();
                }
                DownloadUploadMgr.StartUpload();

                if (IsOnline && !DownloadUploadMgr.InProgress)
                {
                        this.ScanManager.Start();
                }

                if (!DownloadUploadMgr.InProgress)
                {
                    Uploading = false;
                }

                OnUploadingModeChanged(new DownloadUploadChangeArgs(Uploading, UploadFinished));
                
            }

        }

        /// <summary>
        /// Acts only while an upload is in progress and the manager yields to ZalveLia.
        /// terminateUpload chooses Terminate over FinishUpload, and either one reports whether the
        /// project was committed.
        /// </summary>
        public void FinishUpload(bool terminateUpload)
        {
            if (IsConfigSlnTargetOnline && DownloadUploadMgr.InProgressUserAction == UserAction.Upload && DownloadUploadMgr.YieldToZalveLia)
            {
                bool commited = false;
                if (terminateUpload)
                {
                    commited = DownloadUploadMgr.Terminate();
                }
                else 
                {
                    commited = DownloadUploadMgr.FinishUpload();
                }
                                
                // Marked finished whether or not the project was committed; a commit also clears
                // WasBuiltAfterOpen and saves the project.
                UploadFinished = true;
                Uploading = false;
                
                if (commited)
                {
                    WasBuiltAfterOpen = false;
                }
                
                if (commited)
                    CCWShellUtils.ExecuteSave();                
                    
                OnUploadingModeChanged(new DownloadUploadChangeArgs(Uploading, UploadFinished));
                
                if (commited)
                    CCWShellUtils.ExecuteSave();

                // Same tail as FinishDownload: resume scanning if the link still answers,
                // otherwise warn and go offline.
                if (IsOnline)
                {
                    if (IsConnected())
                    {
                        this.ScanManager.Start();
                    }
                    else
                    {
                        CCWMessageBox.Show(ControllerStatusRes.ConnectionLostMessage,
                                               ControllerStatusRes.ConnectionLostCaption,
                                               MessageBoxButtons.OK,
                                               MessageBoxIcon.Warning
                                               );
                        GoOffline();
                    }    
                }
          
            }
        }

        #endregion


        #region Debug

        /// <summary>
        /// Routes to the download/upload manager when the target is selected and to the simulation
        /// manager otherwise; OnDebugModeChanged calls it when a debug session begins.
        /// </summary>
        public void StartDebug()
        {
            if (IsConfigSlnTargetOnline)
            {
                DownloadUploadMgr.StartDebug();
            }
            else {
                SimulationMgr.StartDebug();
            }
        }

        /// <summary>
        /// Each branch finishes only if its manager reports Debug as the action in progress; for
        /// the target, scanning resumes afterwards.
        /// </summary>
        public void FinishDebug()
        {
            if (IsConfigSlnTargetOnline) {
                if (DownloadUploadMgr.InProgressUserAction == UserAction.Debug)
                {
                    DownloadUploadMgr.FinishDebug();

                    ResumeScan();
                }
            }
            else {
                if (SimulationMgr.InProgressUserAction == UserAction.Debug)
                {
                    SimulationMgr.FinishDebug();
                }
            }
        }

        #endregion

        #region Build

        /// <summary>
        /// Records that a build happened since the project was opened (a committed upload clears
        /// this) and routes the build to the manager for the selected target; OnBuildBegin calls
        /// it.
        /// </summary>
        public void StartBuild()
        {
            if (!WasBuiltAfterOpen) { WasBuiltAfterOpen = true; }

            if (IsConfigSlnTargetOnline)
            {
                DownloadUploadMgr.StartBuild();
            }
            else {
                SimulationMgr.StartBuild();
            }
        }

        /// <summary>
        /// For the target the manager is finished only when Build is its action in progress; the
        /// simulation manager is finished unconditionally.
        /// </summary>
        public void FinishBuild()
        {
            if (IsConfigSlnTargetOnline)
            {
                if (DownloadUploadMgr.InProgressUserAction == UserAction.Build)
                {
                    DownloadUploadMgr.FinishBuild();
                }
            }
            else {
                SimulationMgr.FinishBuild();
            }
        }
        #endregion

        #region OnlineChange
        /// <summary>
        /// OnlineChanging mirrors whether the manager actually entered an online change; with the
        /// simulator selected it stays false and only the mode event is raised.
        /// </summary>
        public void StartOnlineChange()
        {
            OnlineChanging = false;
            if (IsConfigSlnTargetOnline)
            {
                if (IsOnline)
                {
                    this.ScanManager.Stop();
                }
                DownloadUploadMgr.StartOnlineChange();
                OnlineChanging = DownloadUploadMgr.InProgress;
            }

            OnDownloadingModeChanged(new DownloadUploadChangeArgs(OnlineChanging, false));
        }

        /// <summary>
        /// Scanning resumes even when no online change was in progress, provided the target is
        /// selected and online.
        /// </summary>
        public void FinishOnlineChange()
        {
            if (DownloadUploadMgr.InProgressUserAction == UserAction.OnlineChange)
            {
                DownloadUploadMgr.FinishOnlineChange();
                OnlineChanging = false;
                OnDownloadingModeChanged(new DownloadUploadChangeArgs(OnlineChanging, true));
            }

            ResumeScan();
        }
        #endregion

        #region Scanning

        /// <summary>
        /// Suspend and resume apply only to the target while online; with the simulator selected or
        /// offline they do nothing.
        /// </summary>
        public void SuspendScan()
        {
            if (IsConfigSlnTargetOnline && IsOnline)
            {
                this.ScanManager.Stop();
            }
        }

        public void ResumeScan()
        {
            if (IsConfigSlnTargetOnline && IsOnline)
            {
                this.ScanManager.Start();
            }
        }

        #endregion

        #region Simulation

        /// <summary>
        /// Runs under stateLock_. If the verb is not Offline, the user is warned: online gives
        /// OK/Cancel, anything else only OK. Cancel invokes chgConfigSlnToTarget; OK goes offline,
        /// and GoOffline re-enters stateLock_ on the same thread, which Monitor allows because it
        /// is reentrant.
        /// </summary>
        public void StartSimulator()
        {
            lock(stateLock_) {
                if (StateMachineOperation != eVerbs.Offline) {
                    DialogResult userResp = DialogResult.Cancel;
                    string msgCaption = ControllerStatusRes.ConnectedControllerSimulationCaption;
                    string msgToUser = ControllerStatusRes.ConnectedControllerSimulationProceedMessage;
                    MessageBoxButtons msgType = MessageBoxButtons.OK;
                    if (IsOnline) {
                        msgToUser = ControllerStatusRes.ConnectedControllerTransToSimulationModeMessage;
                        msgType = MessageBoxButtons.OKCancel;
                    }
                    userResp = MessageBox.Show (msgToUser, msgCaption, msgType, MessageBoxIcon.Warning);
                    if (userResp ==  DialogResult.Cancel) {
                        chgConfigSlnToTarget(ZalveLia.Acf.Globalization.Debugger.Online);
                    }
                    else if (userResp ==  DialogResult.OK) {
                        GoOffline();
                    }
                }
            }
        }

        public void StopSimulation() 
        {
        }
        #endregion

        /// <summary>
        /// Both return false without contacting the controller when offline; otherwise they send a
        /// soft-mode change and resume scanning.
        /// </summary>
        public bool ProgramMode()
        {
            if (IsOnline)
            {
                return SetControllerModeToProgram();
            }
            return false;            
        }

        public bool RunMode()
        {
            if (IsOnline)
            {
                return SetControllerModeToRun();
            }
            return false;
        }

        /// <summary>
        /// Raw state of the shared connection manager; unlike IsConnected it does not probe the
        /// pipe.
        /// </summary>
        public bool Connected
        {
            get { return CCWControllerConnectionManager.Instance.Connected; }
        }

        public bool DownloadCommsConfigurationSuccess { get; private set; }

        /// <summary>
        /// Probes the pipe only when the manager already reports a connection. If the manager
        /// reports disconnected after the probe, the state machine is sent offline before the probe
        /// result is returned.
        /// </summary>
        public bool IsConnected()
        {
            if (Connected)
            {
                bool retVal = CCWControllerConnectionManager.Instance.PipeClient.IsConnected();
                if (!Connected)
                {
                    GoOffline();
                }
                return retVal;
            }

            return false;
        }

        /// <summary>
        /// The public form fires state and status events on every successful read.
        /// </summary>
        public bool UploadSystemStatus()
        {
            bool fireEvents = true;
            return UploadSystemStatus(fireEvents);
        }
        
        internal bool UploadSystemStatus(bool fireEvents)
        {
            // Returns false at once when not connected.
            if (Connected == false)
                return false;

            logger_.Debug("Upload System Status");
            SystemStatus status;
            // DeviceInfo performs the read; status is only used when it returns true. A dropped
            // connection after the read sends the machine offline, and a successful read updates
            // the cached state before SystemStatusChanged is raised.
            bool retVal = DeviceInfo.AdHocUploadSystemStatus(out status);
            if (!Connected)
            {
                GoOffline();
            }
            if (retVal == true)
            {
                UpdateControllerState(status, fireEvents);
                if (fireEvents) {
                    OnSystemStatusChanged(new SystemStatusChange(status));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Writes the desired status when connected; with uploadToConfirm the status is read back
        /// through the event-firing path so the cache and listeners see the result. The return
        /// value reflects only the write.
        /// </summary>
        public bool DownloadSystemStatus(SystemStatus desiredState, bool uploadToConfirm)
        {
            bool retVal = false;
            if (Connected)
            {
                retVal = DeviceInfo.AdHocDownloadSystemStatus(desiredState);
                if (!Connected)
                {
                    GoOffline();
                }

                if (uploadToConfirm)
                {
                    UploadSystemStatus();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Acts only for the target while online; elsewhere it returns true but leaves
        /// DownloadCommsConfigurationSuccess false. Example: when the user answers No to the
        /// go-offline warning, proceedToDownload and goOffline become false, nothing is downloaded,
        /// the method returns true and the success flag is false.
        /// </summary>
        internal bool DownloadCommsConfiguration(out bool goOffline)
        {
            bool retVal = true;
            goOffline = false;
            bool proceedToDownload = true;
            if (IsConfigSlnTargetOnline && IsOnline)
            {
                logger_.DebugFormat("Download communication configuration - STARTED.");

                String responseNeeded = ControllerStatusRes.ConnectedControllerDownloadEthernetWarning;
                // responseNeeded enters as the default warning text and may come back changed as
                // the text shown to the user.
                proceedToDownload = DeviceInfo.Instance.ProposeCommsDownload(out goOffline, ref responseNeeded);
                if (goOffline)
                {
                    string dialogTitle = "Connected Components Workbench";
                    MessageBoxButtons dialogButtons = MessageBoxButtons.YesNo;

                    DialogResult dialogResult = CCWMessageBox.Show(responseNeeded, dialogTitle, dialogButtons, MessageBoxIcon.Warning);
                    if (dialogResult != DialogResult.Yes)
                    {
                        proceedToDownload = false;
                        goOffline = false;    // not going offline
                    }
                }

                // Determined that we are going off line and we are currently in download.
                // Need to clean up.
                if (goOffline && DownloadUploadMgr.ControllerStatus.IsInDownload)
                {
                    CCWShellUtils.ResetDownloadMode();
                    DownloadUploadMgr.UpdateControllerStatus(false);
                }

                if (proceedToDownload)
                {
                    retVal = DeviceInfo.Instance.DownloadCommsConfiguration();
                }

                logger_.DebugFormat("Download communication configuration - COMPLETED.");

                // Success needs both the user's consent and a true result from DeviceInfo; callers
                // get retVal back separately.
                DownloadCommsConfigurationSuccess = proceedToDownload && retVal;
            }
            else
            {
                DownloadCommsConfigurationSuccess = false;
            }
            return retVal;
        }


        /// <summary>
        /// Builds and shows the dialog synchronously on the captured UI context through Send, so
        /// selected is set before the switch runs. The message depends on uncommitted changes, and
        /// an extra line appears when the controller is not in Program mode.
        /// </summary>
        public int ShowDownloadOptionDialog()
        {
            SELDALOR.CustomControls.CommandLinkItem selected = null;
            uicontext.Send((o) =>     
                    {
                        SELDALOR.CustomControls.CommandLinkDialog downloadWizardDlg = new SELDALOR.CustomControls.CommandLinkDialog();
                        downloadWizardDlg.Title = SELDALOR.Micro800.Globalization.PresentationAndUIRes.DownloadConfirmationDialogTitle;
                        if (HaveUncommittedChanges())
                        {
                            downloadWizardDlg.Message = SELDALOR.Micro800.Globalization.PresentationAndUIRes.RmcUncommittedDownloadWarningMsg;
                        }

                        else
                        {
                            downloadWizardDlg.Message = SELDALOR.Micro800.Globalization.PresentationAndUIRes.LogicalDownloadWarningMessage;
                        }
                        if (this.GetCurrentControllerMode() != ControllerMode.Program)
                        {
                            downloadWizardDlg.ExtendedMessage = SELDALOR.Micro800.Globalization.PresentationAndUIRes.SwitchToProgramModeMessage;
                        }
                        downloadWizardDlg.HelpTopic = "DataValue_DownloadUpload";
                        List<SELDALOR.CustomControls.CommandLinkItem> commandItems = new List<SELDALOR.CustomControls.CommandLinkItem>();
                        commandItems.Add(new SELDALOR.CustomControls.CommandLinkItem((int)Micro800MessageBoxResult.ProjectOnly, SELDALOR.Micro800.Globalization.PresentationAndUIRes.DownloadProjectOnly));
                        commandItems.Add(new SELDALOR.CustomControls.CommandLinkItem((int)Micro800MessageBoxResult.ProjectwithLogicalValue, SELDALOR.Micro800.Globalization.PresentationAndUIRes.DownloadProjectWithLogicalValue));
                        downloadWizardDlg.ShowDialogWindow(MainWindowWrapper.GetMainWindow(), commandItems);
                        selected = downloadWizardDlg.SelectedItem;
                    },
                    null);

            // Mapping: no selection gives 0, project only gives ProjectOnly, project with logical
            // values gives ProjectOnly OR ProjectwithLogicalValue so callers can test each bit,
            // and any other command ID gives Cancel.
            int returnValue = 0;
            if (selected != null)
            {
                switch (selected.CommandID)
                { 
                    case ((int)Micro800MessageBoxResult.ProjectOnly):
                        returnValue = ((int)Micro800MessageBoxResult.ProjectOnly);
                        break;

                    case ((int)Micro800MessageBoxResult.ProjectwithLogicalValue):
                        returnValue = ((int)Micro800MessageBoxResult.ProjectOnly | (int)Micro800MessageBoxResult.ProjectwithLogicalValue);
                        break;

                    default:
                        returnValue = ((int)Micro800MessageBoxResult.Cancel);
                        break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Passes false to the shared logical-value call, while the upload method passes true.
        /// Without a shell service the result stays SR_FAIL, so only an explicit SR_SUCCESS returns
        /// true.
        /// </summary>
        internal bool DownloadLogicalValuesConfiguration()
        {
            ZalveLia_RESULT result = ZalveLia_RESULT.SR_FAIL;
            if (CCWShellUtils != null)
            {
                logger_.DebugFormat("Download logical values configuration - STARTED.");
                result = CCWShellUtils.ExecuteLogicalValueUploadDownload(false);
                logger_.DebugFormat("Download logical values configuration - COMPLETED with return value:{0}", result);
            }

            return result == ZalveLia_RESULT.SR_SUCCESS;

        }

        /// <summary>
        /// Passes true to the same shell call; its result is not examined, and the method returns
        /// true in both branches.
        /// </summary>
        internal bool UploadLogicalValuesConfiguration()
        {
            if (CCWShellUtils != null)
            {
                logger_.DebugFormat("Upload logical values configuration - STARTED.");
                CCWShellUtils.ExecuteLogicalValueUploadDownload(true);
                logger_.DebugFormat("Upload logical values configuration - COMPLETED.");
            }
            return true;
        }

        /// <summary>
        /// Throws ArgumentException for null or for anything not a CIPObject, before any connection
        /// check; when not connected it returns false without downloading.
        /// </summary>
        public bool DownloadCipObject(object obj)
        {
            bool retVal = false;
            CIPObject cipObj = obj as CIPObject;
            if (cipObj == null)
            {
                throw new System.ArgumentException("Object is null or does not derive from CIPObject.", "obj");
            }

            if (Connected)
            {
                retVal = cipObj.Download();
                if (!Connected)
                {
                    GoOffline();
                }
            }
          
            return retVal;            
        }

        /// <summary>
        /// Looks up the object held by DeviceInfo by class ID and instance; returns null when not
        /// connected or not found, else whatever that object's Upload returns, with
        /// updateDeviceInfo passed straight through.
        /// </summary>
        public object UploadCipObject(Guid classID, ushort instanceID, bool updateDeviceInfo)
        {
            CIPObject cipObj = null;
            if (Connected)
            {
                logger_.Debug("Upload CIP object.");
                CIPObject foundObj = DeviceInfo.Instance.FindObject(classID, instanceID) as CIPObject;
                if (foundObj != null)
                {
                    cipObj = foundObj.Upload(updateDeviceInfo);
                }
                if (!Connected)
                {
                    GoOffline();
                }
            }
            
            return cipObj;
        }

        /// <summary>
        /// Uses ushort.MaxValue as the instance ID, the same value OnBuildBegin uses to find the
        /// datalog and recipe objects.
        /// </summary>
        public object UploadCipObject(Guid classID, bool updateDeviceInfo)
        {
            return UploadCipObject(classID, ushort.MaxValue, updateDeviceInfo);
        }

        /// <summary>
        /// Reports Disconnected without touching the pipe when the manager is not connected.
        /// </summary>
        public BRIROTO.BasicObjects.ConnectionStatus GetConnectionStatus()
        {
            // Check to see if we are online
            if (Connected == false)
                return BRIROTO.BasicObjects.ConnectionStatus.Disconnected;

            BRIROTO.BasicObjects.ConnectionStatus retVal = CCWControllerConnectionManager.Instance.PipeClient.GetConnectionStatus();
            if (!Connected)
            {
                GoOffline();
            }
            return retVal;
        }

        /// <summary>
        /// Returns 0 and leaves bTimedOut untouched when not connected; otherwise the pipe sets
        /// bTimedOut.
        /// </summary>
        public ushort GetGeneralStatus(ref bool bTimedOut)
        {
            // Check to see if we are online
            if (Connected == false)
                return 0;

            ushort res = CCWControllerConnectionManager.Instance.PipeClient.GetGeneralStatus(ref bTimedOut);
            if (!Connected)
            {
                GoOffline();
            }
            return res;
        }

        /// <summary>
        /// Returns false without sending when not connected; cipParam is passed by ref to the pipe.
        /// </summary>
        public bool SendMessage(ref PipeTransaction cipParam)
        {
            if (Connected == false)
                return false;

            bool retVal = CCWControllerConnectionManager.Instance.PipeClient.SendMessage(ref cipParam);
            if (!Connected)
            {
                GoOffline();
            }
            return retVal;
        }
        #endregion ICIPDevice Implementation

        #region State Machine: public interfaces

        /// <summary>
        /// Requested direction of the state machine; each IConnectState reads it to pick its next
        /// stage and transaction. GoOnline, GoOffline and ChangeOperation write it under
        /// stateLock_, while ChangeState writes it after releasing the lock when turning Restart
        /// into Online.
        /// </summary>
        public eVerbs StateMachineOperation
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the verb without running any transaction; the state machine acts on it at its next
        /// NextState or NextTransaction call.
        /// </summary>
        public void ChangeOperation(eVerbs newOperation)
        {
            logger_.DebugFormat("Change operation from {0} to {1}", this.StateMachineOperation.ToString(), newOperation.ToString());
            lock (stateLock_)
            {
                this.StateMachineOperation = newOperation;
            }
        }

        /// <summary>
        /// Advances exactly one step and reports whether the state object changed. Landing in
        /// OfflineState with Restart pending re-arms Online without events; otherwise OfflineState
        /// resets the cached status and raises IsOnlineChanged even if the machine was already
        /// offline.
        /// </summary>
        public bool ChangeState()
        {
            IConnectState prevState, currState;
            bool result;

            lock (stateLock_)
            {
                prevState = onlineState_;
                onlineState_ = prevState.NextState();
                currState = onlineState_;
            }

            // Reference comparison: a state that stays returns this from NextState, making result
            // false.
            result = (currState != prevState);
            if (currState.GetType() == typeof(OfflineState))
            {
                if (this.StateMachineOperation == eVerbs.Restart) {
                    this.StateMachineOperation = eVerbs.Online;
                }
                else {
                    //fire events
                    ResetControllerState();
                    OnIsOnlineChanged(new OnlineChange(IsOnline, this.goOnlineInAction_));
                    LastOnlineStatus = false;
                }
            }
            else if (result && currState.GetType() == typeof(OnlineState))
            {
                // Status is uploaded with events before IsOnlineChanged, so subscribers see a
                // fresh controller state.
                UploadSystemStatus(true);
                OnIsOnlineChanged(new OnlineChange(IsOnline, this.goOnlineInAction_));
                LastOnlineStatus = true;
            }

            return result;
        }

        /// <summary>
        /// Asks the current state for the transaction that moves it forward; OnlineState returns
        /// null while Online, and OfflineState returns null for any verb other than Online.
        /// </summary>
        public TransactionManager.ITransaction NextTransaction()
        {
            TransactionManager.ITransaction transaction;
            lock (stateLock_)
            {
                transaction = onlineState_.NextTransaction();
            }
            return transaction;
        }

        /// <summary>
        /// Searches the cache under stateLock_ with the caller's predicate; an entry that matches
        /// but is not a T yields null, just as no match does.
        /// </summary>
        public T FindObject<T>(Func<ICIPConfigObject, bool> predicate) where T : class, ICIPConfigObject
        {
            T foundObj;
            lock (stateLock_)
            {
                foundObj = cacheList.FirstOrDefault(predicate) as T;
            }
            return foundObj;
        }

        /// <summary>
        /// Cache of configuration objects, guarded by stateLock_ and emptied by Reset.
        /// </summary>
        List<ICIPConfigObject> cacheList = new List<ICIPConfigObject>();
        /// <summary>
        /// Each cached entry's Matches against obj decides replacement; the bool from the shared
        /// ReplaceOrAdd helper is passed through.
        /// </summary>
        public bool ReplaceOrAddObject(ICIPConfigObject obj)
        {
            bool wasAdded;
            lock(stateLock_)
            {
                wasAdded = TorvaZa.ConnectedComponentsWorkbench.Utilities.Collections.ReplaceOrAdd<ICIPConfigObject>(cacheList, cipObj => cipObj.Matches(obj), obj);
            }
            return wasAdded;
        }

        #region Cached identity object

        /// <summary>
        /// Both accessors work on DeepCopy results under stateLock_, so callers are given
        /// DeepCopy's result rather than the field itself; an empty cache reads as null.
        /// </summary>
        public IdentityObject ConnectedDeviceIdentity
        {
            get
            {
                IdentityObject result;
                lock (stateLock_)
                {
                    result = (connectedDeviceIdentity_ == null) ? null : connectedDeviceIdentity_.DeepCopy() as IdentityObject;
                }
                return result;
            }

            private set
            {
                lock (stateLock_)
                {
                    connectedDeviceIdentity_ = value.DeepCopy() as IdentityObject;
                }
            }
        }
        /// <summary>
        /// Written only through the private setter by UploadIdentityObject; ValidateConnectedDevice
        /// reads the field directly, and its callers here take stateLock_ first.
        /// </summary>
        private IdentityObject connectedDeviceIdentity_;

        #endregion

        #region Cached IXLConfigClass

        /// <summary>
        /// Same copy-on-read and copy-on-write pattern as the identity, but under
        /// controllerPasswordLock_ so protection data does not share the state-machine lock.
        /// </summary>
        public IXLConfigClass ConnectedDeviceProtectionClass
        {
            get
            {
                IXLConfigClass result;
                lock (controllerPasswordLock_)
                {
                    result = (controllerPasswordProtectionClass_ == null) ? null : controllerPasswordProtectionClass_.DeepCopy() as IXLConfigClass;
                }
                return result;
            }

            private set
            {
                lock (controllerPasswordLock_)
                {
                    controllerPasswordProtectionClass_ = value.DeepCopy() as IXLConfigClass;
                }
            }
        }
        private IXLConfigClass controllerPasswordProtectionClass_;
        #endregion

        #region Cached IXLConfig

        /// <summary>
        /// Protection status read back by UploadIXLConfigObject; its KeyedState drives
        /// ConnectedDeviceIsActive, ConnectedDeviceIsPasswordProtected and
        /// ConnectedDeviceActiveOwnerID, and its owner string gates AccessAuthenticationState.
        /// </summary>
        public IXLConfiguration ConnectedDeviceProtectionStatus
        {
            get
            {
                IXLConfiguration result;
                lock (controllerPasswordLock_)
                {
                    result = (controllerPasswordStatus_ == null) ? null : controllerPasswordStatus_.DeepCopy() as IXLConfiguration;
                }
                return result;
            }

            private set
            {
                lock (controllerPasswordLock_)
                {
                    controllerPasswordStatus_ = value.DeepCopy() as IXLConfiguration;
                }
            }
        }
        private IXLConfiguration controllerPasswordStatus_;

        /// <summary>
        /// Set only by CheckControllerPassword; CheckPasswordStatusState advances to OnlineState
        /// once it is true.
        /// </summary>
        public bool IsPasswordCheckPassed
        {
            get
            {
                return passwdCheckPassed_;
            }
            private set
            {
                passwdCheckPassed_ = value;
            }
        }
                
        internal byte[] GetSavedPasswordOfDevice()
        {
            byte[] retVal = new byte[0];
            return retVal;
        }
        
        private bool passwdCheckPassed_;

        /// <summary>
        /// Check to see if the given password is the same as the controller.
        /// </summary>
        /// <param name="resourceID"></param>
        /// <returns></returns>
        public bool CheckControllerPassword(ushort resourceID)
        {
            bool passwordOK = CCWControllerConnectionManager.Instance.PipeClient.CheckControllerPassword(resourceID, GetSavedPasswordOfDevice());

            // The outcome is kept for the state machine before being returned.
            IsPasswordCheckPassed = passwordOK;
            return passwordOK;
        }

        /// <summary>
        /// Set the controller password.
        /// </summary>
        /// <param name="resourceID"></param>
        /// <param name="oldPassword">Password previously associated with the connid</param>
        /// <param name="newPassword">Password to store associated with the connid</param>
        /// <returns></returns>
        public bool SetControllerPassword(ushort resourceID, string oldPassword, string newPassword)
        {
            byte[] byteNewPassword = new byte[0];
            byte[] byteOldPassword = new byte[0];
          
            return CCWControllerConnectionManager.Instance.PipeClient.SetControllerPassword(resourceID, byteOldPassword, byteNewPassword);
        }


        #endregion

        /// <summary>
        /// Resets state to default values
        /// </summary>
        private void Reset()
        {
            // Runs under stateLock_: clearing the path makes HasValidSelectedPath false, which,
            // once the verb is not Online, sends Unconnected, Connected and CheckPasswordStatus
            // states to OfflineState; the cache is emptied and identity checking re-enabled.
            var resultTaken = false;
            try
            {
                Monitor.Enter(stateLock_, ref resultTaken);
                this.cipPath_ = null;
                this.cacheList.Clear();
                this.CheckIdentity = true;    

            }
            finally
            {
                if (resultTaken) Monitor.Exit(stateLock_);
            }
            
        }

        /// <summary>
        /// Read under stateLock_; null until a path is set and again after Reset.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                var resultTaken = false;
                try
                {
                    Monitor.Enter(stateLock_, ref resultTaken);
                    return (this.cipPath_);
                }
                finally
                {
                    if (resultTaken) Monitor.Exit(stateLock_);
                }
            }
        }
        
        public void SetSelectedPath(string path)
        {
            var resultTaken = false;
            try
            {
                Monitor.Enter(stateLock_, ref resultTaken);
                this.cipPath_ = path;
            }
            finally
            {
                if (resultTaken) Monitor.Exit(stateLock_);
            }

            // Raised outside the lock, so handlers may read the path.
            OnControllerPathChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called when the path to the controller was set (the device header page subscribes and checks it for null).</summary>
        public EventHandler OnControllerPathChangedEvent;
                
        #endregion

        #region State Machine: public properties

        /// <summary>
        /// Hands back the cached SystemStatus reference, which UpdateControllerState and
        /// ResetControllerState replace whole.
        /// </summary>
        internal SystemStatus CurrentSystemStatus
        {
            get
            {
                
                SystemStatus systemStatus = new SystemStatus();
                Interlocked.Exchange<SystemStatus>(ref systemStatus, previousSystemStatus_);
                return systemStatus;
            }
        }
        #endregion

        #region State Machine: public property implementations

        internal void CauseTransitionToOfflineState()
        {
            // Despite its name, isNotInUnconnectedState is true when the machine is in
            // UnconnectedState. Both flags are read under the lock and acted on after it: Offline
            // does nothing, Unconnected only resets with no disconnect issued, and any later stage
            // forces a pipe disconnect before Reset. Example: from OnlineState the pipe is
            // disconnected and the path cleared.
            bool isNotInUnconnectedState = false;
            bool isNotInOfflineState = false;

            var resultTaken = false;
            try
            {
                Monitor.Enter(stateLock_, ref resultTaken);
                isNotInOfflineState = (onlineState_.GetType() != typeof(OfflineState));
                isNotInUnconnectedState = (onlineState_.GetType() == typeof(UnconnectedState));
            }
            finally
            {
                if (resultTaken) Monitor.Exit(stateLock_);
            }
            
            if (isNotInOfflineState)
            {
                if (isNotInUnconnectedState)
                {
                    logger_.Debug("Going offline - no connection to close.");
                }
                else
                {
                    logger_.Debug("Going offline - issuing manual disconnect to close connection.");

                    //force disconnect 
                    CCWControllerConnectionManager.Instance.PipeClient.Disconnect();
                }
                //change the logic state to offline
                this.Reset();
            }

        }

        /// <summary>
        /// True only for a non-null, non-empty path; OfflineState needs it to leave Offline, and
        /// later stages drop back to Offline without it.
        /// </summary>
        internal bool HasValidSelectedPath
        {
            get
            {
                var selectedPath = this.SelectedPath;
                return (selectedPath != null && selectedPath.Length > 0);
            }
        }

        /// <summary>
        /// A null result from the browser leaves the current path unchanged.
        /// </summary>
        internal void SelectPathToDevice()
        {
            string formatedPath = new CCWCommsUtility().BrowseForDevice();
            if (formatedPath != null)
            {
                this.SetSelectedPath(formatedPath);
            }
        }

        /// <summary>
        /// The path is copied under the lock and used outside it; with no path nothing is sent to
        /// the pipe.
        /// </summary>
        internal void ConnectToDevice()
        {
            string path;
            var resultTaken = false;
            try
            {
                Monitor.Enter(stateLock_, ref resultTaken);
                path = cipPath_;
            }
            finally
            {
                if (resultTaken) Monitor.Exit(stateLock_);
            }
            //connect
            if (path != null)
            {
                logger_.DebugFormat("Micro800ConnectedController: connect");                
                CCWControllerConnectionManager.Instance.PipeClient.SetCIPPath(path);
            }
        }

        /// <summary>
        /// Unlike CauseTransitionToOfflineState, this leaves the path and cache in place.
        /// </summary>
        internal void DisconnectFromDevice()
        {
            logger_.DebugFormat("Micro800ConnectedController: disconnect");

            // Need to notify the connmgr to release the connID
            CCWControllerConnectionManager.Instance.PipeClient.Disconnect();
        }
        #endregion

        #region State Machine: helper functions

        /// <summary>
        /// The uploaded identity is stored through the copying setter; ValidateConnectedDevice
        /// checks it later.
        /// </summary>
        internal void UploadIdentityObject()
        {
            // Upload Identity
            IdentityObject retObj = DeviceInfo.AdHocUploadIdentity();
            this.ConnectedDeviceIdentity = retObj;
        }

        /// <summary>
        /// Returns whether a protection class was read; on failure the previously cached class is
        /// kept.
        /// </summary>
        internal bool UploadIXLConfigClass()
        {
            IXLConfigClass retObj = DeviceInfo.UploadIXLConfigClass();
            if (retObj != null)
            { 
                // Found the object.
                this.ConnectedDeviceProtectionClass = retObj;
                logger_.DebugFormat("UploadIXLConfigClass completed. Revision: {0}{1}.", retObj.Revision, (retObj.SupportsAuthentication ? " - supports protection" : string.Empty));
                return true;
            }

            // Didn't find the object.
            logger_.DebugFormat("UploadIXLConfigClass failed.");
            return false;
        }

        /// <summary>
        /// Returns whether a protection status was read; on failure the previously cached status is
        /// kept.
        /// </summary>
        internal bool UploadIXLConfigObject()
        {
            IXLConfiguration retObj = DeviceInfo.UploadIXLConfig();
            if (retObj != null)
            {
                // Found the object.
                this.ConnectedDeviceProtectionStatus = retObj;
                logger_.DebugFormat("UploadIXLConfigObject completed. KeyedState: {0}.", retObj.KeyedState);
                return true;
            }

            // Didn't find the object.
            logger_.DebugFormat("UploadIXLConfiguration failed.");
            return false;
        }

        /// <summary>
        /// Checks run in order and the first failure wins; any name, device-type or product-code
        /// mismatch bit gives ERR_INCOMPATIBLE_CONTROLLER before revision is considered. Example:
        /// OtherProductCode with OtherProductRev returns ERR_INCOMPATIBLE_CONTROLLER,
        /// OtherProductRev alone returns ERR_INCOMPATIBLE_REVISION, and a nonzero code with neither
        /// kind falls through to ERR_NONE.
        /// </summary>
        internal int ValidateConnectedDevice() 
        {
            if (connectedDeviceIdentity_ == null || connectedDeviceIdentity_.ProductCode == 0) 
            {
                return ERR_INVALID_IDENTITY_OBJ;
            }

            if (connectedDeviceIdentity_.ProductID.DeviceType != 14)
            {
                return ERR_NOT_A_MICRO800_CONTROLLER;
            }

            CIPProductID.DeviceCompatibilityCode compatibilityCode = CIPProductID.GetConnectionCompatibilityCode(connectedDeviceIdentity_.ProductID, DeviceInfo.Instance.Controller.ProductID);
            if (compatibilityCode != CIPProductID.DeviceCompatibilityCode.None)
            {
                if (((CIPProductID.DeviceCompatibilityCode.OtherProductName 
                    | CIPProductID.DeviceCompatibilityCode.OtherDeviceType 
                    | CIPProductID.DeviceCompatibilityCode.OtherProductCode) 
                    & compatibilityCode) != 0)
                {
                    return ERR_INCOMPATIBLE_CONTROLLER;
                }
                else if ((compatibilityCode & CIPProductID.DeviceCompatibilityCode.OtherProductRev) == CIPProductID.DeviceCompatibilityCode.OtherProductRev)
                {
                    return ERR_INCOMPATIBLE_REVISION;
                }
            }

            return ERR_NONE;
        }

        /// <summary>
        /// With CheckIdentity false this returns false; ConnectedState tests !CheckIdentity first,
        /// so a skipped check lets it proceed without calling this.
        /// </summary>
        internal bool IsValidTargetDevice()
        {
            lock (stateLock_)
            {
                if (CheckIdentity && ValidateConnectedDevice() == ERR_NONE)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null identity gives ERR_INVALID_IDENTITY_OBJ without calling ValidateConnectedDevice;
        /// unlike IsValidTargetDevice it ignores CheckIdentity.
        /// </summary>
        internal int IdentityCheckErrorCode()
        {
            lock (stateLock_)
            {
                if (connectedDeviceIdentity_ != null)
                {
                    return ValidateConnectedDevice();
                }
            }
            return ERR_INVALID_IDENTITY_OBJ; 
        }

        /// <summary>
        /// Lets ConnectedState advance without validating the identity; Reset turns the check back
        /// on.
        /// </summary>
        internal void SkipIdentityCheck()
        {
            lock (stateLock_)
            {
                CheckIdentity = false;
            }
        }

        /// <summary>
        /// DownloadErrors is cleared first in every case. The target while online downloads the
        /// configuration, the simulator returns true with nothing sent, and the target while
        /// offline returns false.
        /// </summary>
        public bool PerformDownload()
        {
            bool retVal = false;
            DeviceInfo.Instance.DownloadErrors.Clear();
            if (IsConfigSlnTargetOnline && IsOnline)
            {
                logger_.DebugFormat("SELDALOR.VSX: Download before Execution: Controller Config Download");
                retVal = DeviceInfo.Instance.DownloadConfiguration();
                logger_.DebugFormat("SELDALOR.VSX: Download before Execution: Controller Config Download - COMPLETED");
            }
            else if (CurrentConfigSolutionTarget == ConfigSolutionsTarget.Simulation)
            {
                logger_.WarnFormat("SELDALOR.VSX: Target Selected is Simulation : Nothing to download");
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Same three cases as PerformDownload: upload while the target is online, true for the
        /// simulator, false for the target while offline.
        /// </summary>
        public bool PerformUpload()
        {
            bool retVal = false;
            if (IsConfigSlnTargetOnline && IsOnline)
            {
                logger_.DebugFormat("SELDALOR.VSX: Upload after Execution: Performing Controller Config Upload");
                retVal = DeviceInfo.Instance.UploadConfiguration();
                logger_.DebugFormat("SELDALOR.VSX: Upload after Execution: Controller Config Upload - COMPLETED");
            }
            else if (CurrentConfigSolutionTarget == ConfigSolutionsTarget.Simulation)
            {
                logger_.WarnFormat("SELDALOR.VSX: Target Selected is Simulation : Nothing to Upload");
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// With no CAM project selected the last computed value is returned unchanged; otherwise it
        /// is recomputed and cached. EnableDebug and EnableBuild follow the same rule.
        /// </summary>
        public bool EnableUpload
        {
            get
            {
                if (AcfUtil.GetSelectedCamProject() == null)
                    return _enableUpload;

                _enableUpload = GetUploadStatus();
                return _enableUpload;

            }
        }

        /// <summary>
        /// Each condition can only clear the flag, so upload needs the target selected, an idle
        /// manager, a matching project, no debug session, and no download in progress on an online
        /// controller.
        /// </summary>
        bool GetUploadStatus()
        {
            var enableUpload = true;

            if (!IsConfigSlnTargetOnline)
            {
                enableUpload = false;
            }

            if (DownloadUploadMgr.InProgress)
            {
                enableUpload = false;
            }

            if (!IsMicro800Context())
            {
                enableUpload = false;
            }

            if (Debugging)
            {
                enableUpload = false;
            }

            if (IsOnline && CurrentSystemStatus.IsInDownload)
            {
                enableUpload = false;
            }
            return enableUpload;
        }

        private bool _enableUpload;

        /// <summary>
        /// Controls availability of the Download context menu
        /// </summary>
        public bool EnableDownload
        {
            // Like EnableUpload, but raises PropertyChanged with EnableDownload only when the
            // recomputed value differs from the cached one.
            get
            {
                if (AcfUtil.GetSelectedCamProject() == null)
                    return _enableDownload;

                var enableDownload = GetDownloadStatus();
                if (_enableDownload != enableDownload) {
                    _enableDownload = enableDownload;
                    NotifyPropertyChanged("EnableDownload");
                }

                return _enableDownload;

            }
        }

        /// <summary>
        /// Same gates as upload without the in-download check.
        /// </summary>
        bool GetDownloadStatus()
        {
            var enableDownload = true;

            if (!IsConfigSlnTargetOnline)
            {
                enableDownload = false;
            }

            if (DownloadUploadMgr.InProgress)
            {
                enableDownload = false;
            }

            if (!IsMicro800Context())
            {
                enableDownload = false;
            }

            if (Debugging)
            {
                enableDownload = false;
            }
            return enableDownload;
        }

        /// <summary>
        /// Not cached: recomputed on each read, and needs the target, an idle manager, a matching
        /// project and a started resource in ControllerState, which reflects the last cached
        /// status.
        /// </summary>
        public bool EnableOnlineChange
        {
            get
            {
                if (!IsConfigSlnTargetOnline)
                {
                    return false;
                }

                if (DownloadUploadMgr.InProgress)
                {
                    return false;
                }

                if (!IsMicro800Context())
                {
                    return false;
                }

                if (!ControllerState.IsResourceStarted)
                {
                    return false;
                }	

                return true;
            }
        }

        public bool EnableDebug
        {
            get
            {

                if (AcfUtil.GetSelectedCamProject() == null)
                    return _enableDebug;

                _enableDebug = GetDebugStatus();
                return _enableDebug;

            }
        }

        /// <summary>
        /// Debug also needs an up-to-date compile, a clean project, an online controller and a
        /// started resource; IsProjectDirty and IsCompilationUpToDate both read false with no shell
        /// service.
        /// </summary>
        bool GetDebugStatus()
        {
            var enableDebug = true;

            if (!IsConfigSlnTargetOnline)
            {
                enableDebug = false;
            }

            if (DownloadUploadMgr.InProgress)
            {
                enableDebug = false;
            }

            if (!IsCompilationUpToDate)
            {
                enableDebug = false;
            }

            if (IsProjectDirty)
            {
                enableDebug = false;
            }

            if (!IsOnline)
            {
                enableDebug = false;
            }

            if (!ControllerState.IsResourceStarted)
            {
                enableDebug = false;
            }

            if (!IsMicro800Context())
            {
                enableDebug = false;
            }

            return enableDebug;
        }
        
        public bool EnableBuild
        {
            get
            {
                if (AcfUtil.GetSelectedCamProject() == null)
                    return _enableBuild;

                _enableBuild = GetBuildStatus();
                return _enableBuild;

            }
        }

        /// <summary>
        /// Build is blocked only by a manager operation, a debug session or a non-matching project;
        /// it needs neither the target nor a connection.
        /// </summary>
        bool GetBuildStatus()
        {
            var enableBuild = true;

            if (DownloadUploadMgr.InProgress)
            {
                enableBuild = false;
            }

            if (Debugging)
            {
                enableBuild = false;
            }

            if (!IsMicro800Context())
            {
                enableBuild = false;
            }
            return enableBuild;
        }

        /// <summary>
        /// Needs a selected CAM project; the ACF project's name is compared when one is selected,
        /// otherwise the CAM project's runtime type name. Example: a project named controller
        /// matches because the comparison ignores case.
        /// </summary>
        public bool IsMicro800Context()
        {
            var camProject = AcfUtil.GetSelectedCamProject();

            if (null == camProject)
            {
                return false;
            }

            var acfProject = AcfUtil.GetCurrentSelectedProject();
            var typeString = (acfProject != null) ? acfProject.Name : camProject.GetType().ToString();

            return (typeString.Equals(MICRO800PROJECT_TYPE, StringComparison.OrdinalIgnoreCase) ||
                        typeString.Equals(MICRO800CAMLIB_TYPE, StringComparison.OrdinalIgnoreCase));
        }
        
 
        /// <summary>
        /// Set false by Upload and true by FinishUpload; sent as the finished flag of the uploading
        /// event.
        /// </summary>
        public bool UploadFinished { get; set; }
        public DownloadUploadManager DownloadUploadMgr {
            get;
            private set;
        }

        // Public method to set the target to download mode
        internal bool SetControllerToDownload() 
        {
            return CCWControllerConnectionManager.Instance.PipeClient.DownloadMode(GetSavedPasswordOfDevice());
        }

        public bool SetControllerModeToRun()
        {
            return SetControllerSoftMode(TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.SoftModeChange.Run, true);
        }

        public bool SetControllerModeToProgram()
        {
            return SetControllerSoftMode(TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.SoftModeChange.Program, true);
        }

        /// <summary>
        /// None or offline returns false with scanning untouched. Otherwise scanning stops, the
        /// mode is mapped to its soft-mode change and written with read-back confirmation; scanning
        /// restarts only if resumeScanning is true and the controller is still online, so a false
        /// flag leaves it stopped for the caller.
        /// </summary>
        internal bool SetControllerSoftMode(TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.SoftModeChange desiredMode, bool resumeScanning)
        {
            if (desiredMode == TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.SoftModeChange.None)
                return false;

            if (!IsOnline)
                return false;

            this.ScanManager.Stop();
            SystemStatus desiredStatus = new SystemStatus();
            TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants.SoftModeChange newSoftMode = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants.SoftModeChange.None;
            switch (desiredMode)
            {
                case TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.SoftModeChange.Run: newSoftMode = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants.SoftModeChange.SetRunMode; break;
                case TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.SoftModeChange.Program: newSoftMode = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants.SoftModeChange.SetProgramMode; break;
            }
            desiredStatus.SoftModeChange = newSoftMode;
            bool retVal = DownloadSystemStatus(desiredStatus, true);
            
            if (resumeScanning && IsOnline)
            {
                this.ScanManager.Start();
            }
            
            return retVal;
        }

        /// <summary>
        /// Fired by both managers; reuses the cached status, reports OperationInProgress, and picks
        /// the user action by selected target as ControllerState does.
        /// </summary>
        private void InProgressChanged_EventHandler(object sender, EventArgs e)
        {
            SystemStatus systemStatus = new SystemStatus();
            Interlocked.Exchange<SystemStatus>(ref systemStatus, previousSystemStatus_);
            this.OnControllerStateChanged(new ControllerStateChange(ControllerStateChangeHint.OperationInProgress,
                    systemStatus, CurrentConfigSolutionTarget == ConfigSolutionsTarget.Target ? DownloadUploadMgr.InProgressUserAction : SimulationMgr.CurrentUserAction));
        }

        /// <summary>
        /// A null string with clearWindow true clears the general pane without writing text.
        /// </summary>
        internal void ClearOutputWindow()
        {
            WriteToOutputWindow(null, true);
        }

        /// <summary>
        /// Example: Build complete becomes ------ Build complete ------ followed by a line break.
        /// </summary>
        internal void WriteHeadOrFootToOutputWindow(string localizedString)
        {
            WriteLineToOutputWindow(localizedString, "------ {0} ------");
        }

        internal void WriteLineToOutputWindow(string localizedString)
        {
            WriteLineToOutputWindow(localizedString, "{0}");
        }

        /// <summary>
        /// A null string or format writes nothing.
        /// </summary>
        private static void WriteLineToOutputWindow(string localizedString, string format)
        {
            if (localizedString == null || format == null)
            {
                return;
            }

            StringBuilder line = new StringBuilder(String.Format(format, localizedString));
            line.AppendLine();
            WriteToOutputWindow(line.ToString(), false);
        }

        /// <summary>
        /// Looks up the shell service on each call; without one the output is dropped.
        /// </summary>
        private static void WriteToOutputWindow(string localizedOutputStringOrNull, bool clearWindow)
        {
            ICCWShellUtilities shellUtils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (shellUtils != null)
            {
                shellUtils.WriteToOutputWindowGeneralPane(localizedOutputStringOrNull, clearWindow);
            }
        }

        #endregion State Machine: public property implementations

        #region State Machine: implementation of public interfaces

        /// <summary>
        /// Contract for each connection stage: NextState picks the following stage from the
        /// controller's verb and live checks, and NextTransaction supplies the work to run in this
        /// stage. Stages hold only the controller reference and are replaced rather than changed.
        /// </summary>
        public interface IConnectState
        {
            IConnectState NextState();

            ConnectedController Controller
            {
                get;
            }

            bool IsOnline
            {
                get;
            }

            TransactionManager.ITransaction NextTransaction();
        }

        /// <summary>
        /// Restart is ignored by GoOffline, and ChangeState turns it into Online once the machine
        /// reaches OfflineState, from which the Online verb starts a new connect.
        /// </summary>
        public enum eVerbs
        {
            Offline = 0,
            Online = 1,
            Restart = 2,
        }

        /// <summary>
        /// Starting stage: it leaves only for Online with a valid path, its Online transaction
        /// selects a path, and under any other verb it offers no transaction.
        /// </summary>
        public  class OfflineState : IConnectState
        {
            public OfflineState(ConnectedController device)
            {
                Controller = device;
            }

            public OfflineState(IConnectState prevState)
            {
                Controller = prevState.Controller;
            }

            public IConnectState NextState()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        if (Controller.HasValidSelectedPath) { return new UnconnectedState(this); }
                        break;
                }
                return this;
            }

            public ConnectedController Controller
            {
                get;
                private set;
            }

            public bool IsOnline
            {
                get { return false; }
            }

            public TransactionManager.ITransaction NextTransaction()
            {
            
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        return new SelectPathTransaction(Controller);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Path known but not yet connected: Online moves on once IsConnected succeeds and resets
        /// the authentication attempt counter; any other verb returns to Offline only after the
        /// path is cleared.
        /// </summary>
        public class UnconnectedState : IConnectState
        {
            public UnconnectedState(ConnectedController device)
            {
                Controller = device;
            }

            public UnconnectedState(IConnectState prevState)
            {
                Controller = prevState.Controller;
            }

            public IConnectState NextState()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        if (Controller.IsConnected()) { Controller.ConnectedDeviceAuthenticationAttemptCounter = 0; return new ConnectedState(this); }
                        break;
                    default:
                        if (!Controller.HasValidSelectedPath) { return new OfflineState(this); }
                        break;
                }
                return this;
            }

            public ConnectedController Controller
            {
                get;
                private set;
            }

            public bool IsOnline
            {
                get { return false; }
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        return new ConnectDeviceTransaction(Controller);
                    default:
                        return new OfflineTransaction(Controller);
                }
            }
        }

        /// <summary>
        /// Identity stage: while Online it runs CheckIdentityTransaction and advances when checking
        /// is off or passes, choosing authentication if the protection class supports it; otherwise
        /// it returns to Offline when the path is gone or the link no longer answers.
        /// </summary>
        public class ConnectedState : IConnectState
        {
            public ConnectedState(ConnectedController device)
            {
                Controller = device;
            }

            public ConnectedState(IConnectState prevState)
            {
                Controller = prevState.Controller;
            }

            public IConnectState NextState()
            {
                switch (Controller.StateMachineOperation) 
                {
                    case eVerbs.Online:
                        if (!Controller.CheckIdentity || Controller.IsValidTargetDevice())
                        {
                            if (Controller.ConnectedDeviceProtectionClass.SupportsAuthentication)
                            {
                                return new AccessAuthenticationState(this);
                            }
                            else
                            {
                                return new CheckPasswordStatusState(this);
                            }
                        }
                        break;
                    default:
                        if (!Controller.HasValidSelectedPath || !Controller.IsConnected()) 
                        {
                            return new OfflineState(this);
                        }
                        break;
                }
                return this;
            }

            public ConnectedController Controller
            {
                get;
                private set;
            }

            public bool IsOnline
            {
                get { return false; }
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        return new CheckIdentityTransaction(Controller);
                    default:
                        return new OfflineTransaction(Controller);
                }
            }
        }

        /// <summary>
        /// First stage that reports IsOnline true; it runs AccessAuthenticationTransaction while
        /// Online and leaves only through the owner match or the lost-connection check.
        /// </summary>
        public class AccessAuthenticationState : IConnectState
        {
            public AccessAuthenticationState(ConnectedController device)
            {
                Controller = device;
            }

            public AccessAuthenticationState(IConnectState prevState)
            {
                Controller = prevState.Controller;
            }

            public IConnectState NextState() 
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        // The && short-circuits, so the owner string is read only when
                        // ConnectedDeviceIsActive, which is false when no protection status is
                        // cached.
                        if (Controller.ConnectedDeviceIsActive && Controller.ConnectedDeviceProtectionStatus.OwnerIDString == OwnerID.MyOwnerID.ToString())
                        {
                            return new CheckPasswordStatusState(this); 
                        }

                        // Note that we don't fall through to CheckPasswordStatus.  True - the controller's state is not
                        // active for the tool.  But, reauthentication is never called unless the controller says it is
                        // still active for the CCW owner_id.  So this state precludes connecting to a controller in
                        // protected state by the tool.
                        // At this point, the only flow that concerns us is where the tool owns the controller.

                        break;
                    default:
                        if (!Controller.IsConnected())
                        {
                            return new OfflineState(this); 
                        }
                        break;
                }

                return this;
            }

            public ConnectedController Controller
            {
                get;
                private set;
            }

            public bool IsOnline
            {
                get { return true; }
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        return new AccessAuthenticationTransaction(Controller);
                    default:
                        return new OfflineTransaction(Controller);
                }
            }
        }

        /// <summary>
        /// Waits for IsPasswordCheckPassed while Online; under other verbs it drops to Offline only
        /// when the path is cleared, without probing the connection.
        /// </summary>
        public class CheckPasswordStatusState : IConnectState
        {
            public CheckPasswordStatusState(ConnectedController device)
            {
                Controller = device;
            }

            public CheckPasswordStatusState(IConnectState prevState)
            {
                Controller = prevState.Controller;
            }

            public IConnectState NextState()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        if (Controller.IsPasswordCheckPassed) { return new OnlineState(this); }
                        break;
                    default:
                        if (!Controller.HasValidSelectedPath)
                        {
                            return new OfflineState(this);
                        }
                        break;
                }
                return this;
            }

            public ConnectedController Controller
            {
                get;
                private set;
            }

            public bool IsOnline
            {
                get { return true; }
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        return new CheckPasswordstatusTransaction(Controller);
                    default:
                        return new OfflineTransaction(Controller);
                }
            }
        }

        /// <summary>
        /// Steady stage: Online keeps it here with no transaction; any other verb yields
        /// OfflineTransaction and moves to Offline when the path is gone or the link no longer
        /// answers.
        /// </summary>
        public class OnlineState : IConnectState
        {
            public OnlineState(ConnectedController device)
            {
                Controller = device;
            }

            public OnlineState(IConnectState prevState)
            {
                Controller = prevState.Controller;
            }

            public IConnectState NextState()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        break;
                    default:
                        if (!Controller.HasValidSelectedPath || !Controller.IsConnected())
                        {
                            return new OfflineState(this);
                        }
                        break;
                }
                return this;
            }

            public ConnectedController Controller
            {
                get;
                private set;
            }

            public bool IsOnline
            {
                get { return true; }
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                switch (Controller.StateMachineOperation)
                {
                    case eVerbs.Online:
                        // Null tells the caller there is nothing more to run while online.
                        return null;
                    default:
                        return new OfflineTransaction(Controller);
                }
            }
        }
        #endregion

        #region ICIPController implementation

        #region Ctrl Job Cycles

        /// <summary>
        /// Get current controller mode information
        /// </summary>
        /// <returns>Controller Mode</returns>
        public TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ControllerMode GetCurrentControllerMode()
        {
            // ControllerState builds a new object on each read, so the mode comes from the cached
            // system status.
            if (ControllerState != null)
            {
                return ControllerState.CurrentControllerMode;
            }

            return TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ControllerMode.Unknown;
        }

        #endregion

        #endregion


        #region Build, Download, Debug and other events

        /// <summary>
        /// IsDebugModeChanged event, supposed to raise when debug context is changed
        /// </summary>
        public event EventHandler IsDebugModeChanged;

        /// <summary>
        /// IsBuildModeChanged event, supposed to raise when build context is changed
        /// </summary>
        public event EventHandler IsBuildModeChanged;

        /// <summary>
        /// IsBuildBegan event, supposed to raise when build started
        /// </summary>
        public event EventHandler IsBuildBegan;


        /// <summary>
        /// IsBuildDone event, supposed to raise when build done
        /// </summary>
        public event EventHandler IsBuildDone;

        /// <summary>
        /// IsDownloadDone event, supposed to raise when download done
        /// </summary>
        public event EventHandler IsDownloadDone;

        /// <summary>
        /// IsDownloadModeChanged event, supposed to raise when download happens
        /// </summary>
        public event EventHandler IsDownloadingModeChanged;

        /// <summary>
        /// IsUploadModeChanged event, supposed to raise when upload happens
        /// </summary>
        public event EventHandler IsUploadingModeChanged;

        /// <summary>
        /// Stop Debugging - called when the connection is lost while in debugging.  It is a method exported by the VSX
        /// </summary>
        public Action StopDebugging;

        /// <summary>
        /// Start Debugging - called when the disconnect is detected
        /// </summary>
        public Action<bool> StartDebugging;

        /// <summary>
        /// Host-supplied callback; StartSimulator invokes it with the online debugger name when the
        /// user cancels the switch to simulation.
        /// </summary>
        public delegate void ChangeConfigSlnToTarget(string targetName);
        public ChangeConfigSlnToTarget chgConfigSlnToTarget;

        public Action SetConfigSolutionToTargetOnProject;

        public delegate string GetLoadedProjectTargetName();
        public GetLoadedProjectTargetName GetProjectTargetName;

        /// <summary>
        /// Stored as a long set to 1 or 0 so Interlocked.Exchange can write it; the getter copies
        /// the field into a local through Interlocked.Exchange and compares with 0. Downloading,
        /// Building and OnlineChanging use the same scheme.
        /// </summary>
        public bool Debugging
        {
            get
            {
                long result = 0L;
                Interlocked.Exchange(ref result, debugging_);
                return (result != 0L);
            }

            private set
            {
                long dbg = value ? 1 : 0;
                Interlocked.Exchange(ref debugging_, dbg);
            }
        }

        /// <summary>
        /// Backed by a volatile bool instead of the Interlocked scheme of the neighbouring flags.
        /// </summary>
        public bool Uploading
        {
            get
            {
                return (uploading_);
            }
            private set
            {
                uploading_ = value;
            }
        }

        public bool Downloading
        {
            get
            {
                long result = 0L;
                Interlocked.Exchange(ref result, downloading_);
                return (result != 0L);
            }

            private set
            {
                long download = value ? 1 : 0;
                Interlocked.Exchange(ref downloading_, download);
            }
        }

        public bool Building
        {
            get
            {
                long result = 0L;
                Interlocked.Exchange(ref result, building_);
                return (result != 0L);
            }

            private set
            {
                long build = value ? 1 : 0;
                Interlocked.Exchange(ref building_, build);
            }
        }

        public bool OnlineChanging
        {
            get
            {
                long result = 0L;
                Interlocked.Exchange(ref result, onlineChanging_);
                return (result != 0L);
            }

            set
            {
                long onlineChange = value ? 1 : 0;
                Interlocked.Exchange(ref onlineChanging_, onlineChange);
            }
        }
        
        public int GetBuildWarningNumber()
        {
            return CCWShellUtils.GetBuildWarningNumber();
        }

        public void ExecuteBuild()
        {
            CCWShellUtils.ExecuteBuild();
        }

        /// <summary>
        /// Asks the shell to download only when the compiled image is current; otherwise nothing
        /// happens.
        /// </summary>
        public void ExecuteDownload()
        {
            if (CCWShellUtils.IsCompilationUpToDate())
            {
                CCWShellUtils.ExecuteDownload();
            }
        }

        /// <summary>
        /// Matches the EnvDTE build-done signature; clean actions are ignored. Otherwise the build
        /// is finished with the manager, Building is cleared, and the mode, build-done and property
        /// notifications follow in that order.
        /// </summary>
        private void OnBuildDone(vsBuildScope Scope, vsBuildAction Action)
        {
            if (Action == vsBuildAction.vsBuildActionClean)
            {
                //Do not do anything for build clean
                return;
            }

            logger_.InfoFormat("OnBuildDone");

            FinishBuild();
            Building = false;
            OnBuildModeChanged(new BuildChangeArgs(Building));
            HandleBuildDone(new BuildChangeArgs(false));

            NotifyPropertyChanged("ConnectedController.BuildDone");
        }

        /// <summary>
        /// Before the build starts, IsBuildBegan is raised, the error task list is cleared and each
        /// datalog and recipe set is marked valid with no message, so messages from an earlier
        /// build are gone; then the manager starts the build and Building is set.
        /// </summary>
        private void OnBuildBegin(vsBuildScope Scope, vsBuildAction Action)
        {
            if (Action == vsBuildAction.vsBuildActionClean)
            {
                //Do not do anything for build clean
                return;
            }

            HandleBuildBegan(new BuildChangeArgs(true));
            ICCWBridgeManagerServer bridgeServer = CCWSingleton.Instance.GetCCWBridgeManagerServer();
            if (bridgeServer != null)
            {
                IErrorTaskService errorTaskService = bridgeServer.GetValue(CCWBridgeManagerConstants.ErrorTaskService) as IErrorTaskService;
                if (errorTaskService != null)
                {
                    errorTaskService.Clear();
                }
                DatalogObject obj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_DatalogConfig, ushort.MaxValue) as DatalogObject;
                if (obj != null && obj.DLG_Manager.DatalogConfig.DLGRCP_Set != null)
                {
                    foreach (DLGRCP_Set dlgrcp in obj.DLG_Manager.DatalogConfig.DLGRCP_Set)
                    {
                        dlgrcp.ErrorMsg = String.Empty;
                        dlgrcp.Valid = true;
                    }
                }
                {
                    RecipeObject recipeObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_RecipeConfig, ushort.MaxValue) as RecipeObject;
                    if (recipeObj != null && recipeObj.RCP_Manager.RecipeConfig.DLGRCP_Set != null)
                    {
                        foreach (DLGRCP_Set dlgrcp in recipeObj.RCP_Manager.RecipeConfig.DLGRCP_Set)
                        {
                            dlgrcp.ErrorMsg = String.Empty;
                            dlgrcp.Valid = true;
                        }
                    }
                }
            }
            logger_.InfoFormat("OnBuildBegin");

            StartBuild();
            Building = true;
            OnBuildModeChanged(new BuildChangeArgs(Building));
            NotifyPropertyChanged("ConnectedController.BuildBegin");
        }

        public bool WasBuiltAfterOpen { get; set; }
        
        #region UploadDownload

        /// <summary>
        /// Needs a live link and both the compiled and cached running image info, otherwise false
        /// with isVersionMatch false. The version comparison is reported apart from the CRC
        /// comparison that forms the result, and PostCrcCheck is raised only on this completed
        /// path.
        /// </summary>
        public bool IsCrcMatchWithController(out bool isVersionMatch)
        {
            // Initialize
            isVersionMatch = false;

            // Check to see if we are online
            if (this.IsConnected() == false)
                return false;

            IIsa5ResourceImageInfo compiledImageInfo = AcfUtil.GetCompiledImageInfo();
            if (compiledImageInfo == null || _cachedRunningImageInfo == null)
                return false; // Couldn't get an ack for image info.  Can't continue.

            isVersionMatch = (compiledImageInfo.Version == _cachedRunningImageInfo.Version);
            OnPostCrcCheck(null); //Check if a notification to firmware widget needs to be refreshed up

            return (compiledImageInfo.Crc == _cachedRunningImageInfo.Crc);
        }
        
        /// <summary>
        /// IsOnlineChanged event handler, called to check debug with IsDebugMode
        /// </summary>
        /// <param name="sender">Event registars</param>
        /// <param name="args">Event arguments</param>
        
        private void IsOnlineChanged_EventHandler(object sender, System.EventArgs args)
        {
            // Subscribed only while a target debug session runs; losing the online state during
            // debugging asks the host to stop through StopDebugging, if it is set.
            if (Debugging && !IsOnline)
            {
                logger_.InfoFormat("Stopping Debug Session - connection lost");
                if (StopDebugging != null)
                {
                    StopDebugging();
                }
            }
        }

        /// <summary>
        /// IsDebugModeChanged event fire function, used by other event handler
        /// </summary>
        /// <param name="dbgMode">New context value</param>
        
        private void OnDebugModeChanged(AcfDBGMODE dbgMode)
        {
            // NoDebug ends an active session: the watcher is removed, the manager finishes, then
            // the flag and event follow. Any other mode starts a session if none is active; for
            // the target it is kept only when the manager reports Debug and the controller is
            // online, else cancelled at once. With the simulator selected the session stays active
            // without a watcher.
            logger_.InfoFormat("Debug Session change notification - {0}", dbgMode.ToString());
            if (dbgMode == AcfDBGMODE.NoDebug)
            {
                if (Debugging)
                {
                    logger_.InfoFormat("Ending Debug Session");
                    IsOnlineChanged -= IsOnlineChanged_EventHandler;
                    FinishDebug();
                    Debugging = false;
                    
                    OnIsDebugModeChanged(new DebugChangeArgs(Debugging));
                }
            }
            else
            {
                if (!Debugging)
                {
                    Debugging = true;
                    OnIsDebugModeChanged(new DebugChangeArgs(Debugging));
                    StartDebug();
                    
                    if (IsConfigSlnTargetOnline) {
                        if (DownloadUploadMgr.InProgressUserAction == TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction.Debug && IsOnline)//controlling only for controller connection
                        {
                            logger_.InfoFormat("Starting Debug Session");
                            // Removing before adding keeps the watcher from being subscribed
                            // twice.
                            IsOnlineChanged -= IsOnlineChanged_EventHandler;
                            IsOnlineChanged += IsOnlineChanged_EventHandler;
                        }
                        else
                        {
                            //Debug Session is not in progress, but dbgmode is not in AcfDBGMODE.NoDebug
                            logger_.InfoFormat("Cancelling Debug Session");
                            if (StopDebugging != null)
                            {
                                StopDebugging();
                            }
                            Debugging = false;
                            OnIsDebugModeChanged(new DebugChangeArgs(Debugging));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the event then the property tag; PropertyChanged subscribers match these tag
        /// strings exactly as written.
        /// </summary>
        protected virtual void OnIsDebugModeChanged(DebugChangeArgs e)
        {
            if (this.IsDebugModeChanged != null)
            {
                this.IsDebugModeChanged(this, e);
            }
            NotifyPropertyChanged("ConnnectedController.DebugModeChanged");
        }

        protected virtual void OnBuildModeChanged(BuildChangeArgs e)
        {
            if (this.IsBuildModeChanged != null)
            {
                this.IsBuildModeChanged(this, e);
            }
            NotifyPropertyChanged("ConnnectedController.BuildModeChanged");
        }

        protected virtual void OnDownloadingModeChanged(DownloadUploadChangeArgs e)
        {
            if (this.IsDownloadingModeChanged != null)
            {
                this.IsDownloadingModeChanged(this, e);
            }
            NotifyPropertyChanged("ConnnectedController.DownloadingModeChanged");
        }

        /// <summary>
        /// Unlike the other raisers, no PropertyChanged tag follows.
        /// </summary>
        protected virtual void OnDownloadDone(EventArgs e)
        {
            if (this.IsDownloadDone != null)
            {
                this.IsDownloadDone(this, e);
            }
        }

        protected virtual void OnUploadingModeChanged(DownloadUploadChangeArgs e)
        {
            if (this.IsUploadingModeChanged != null)
            {
                this.IsUploadingModeChanged(this, e);
            }

            NotifyPropertyChanged("ConnnectedController.UploadingModeChanged");
        }

        protected virtual void HandleBuildDone(BuildChangeArgs e)
        {
            if (this.IsBuildDone != null)
            {
                this.IsBuildDone(this, e);
            }
        }

        protected virtual void HandleBuildBegan(BuildChangeArgs e)
        {
            if (this.IsBuildBegan != null)
            {
                this.IsBuildBegan(this, e);
            }
        }
        
        #endregion
        #region Password

        /// <summary>
        /// True by default and after Reset; only SkipIdentityCheck clears it.
        /// </summary>
        public bool CheckIdentity
        {
            get;
            private set;
        }
        private bool _enableDownload;
        private bool _enableDebug;
        private bool _enableBuild;
        private SELDALOR.TransactionManager.TransactionManager connectMgr_;

        /// <summary>
        /// Check if the connection is online on last used
        /// </summary>
        /// <returns></returns>
        public bool LastOnlineStatus { get; private set; }

        #endregion


        /// <summary>
        /// Current stage of the connection state machine; replaced by ChangeState under stateLock_.
        /// </summary>
        private IConnectState onlineState_;
        /// <summary>
        /// Guards onlineState_, the verb switch in GoOnline, GoOffline and ChangeOperation, the
        /// selected path, the identity copy, the object cache and IsConnectionLost.
        /// </summary>
        private object stateLock_;
        /// <summary>
        /// Separate lock for the cached protection class and status.
        /// </summary>
        private object controllerPasswordLock_;

       
        #endregion

        #region Notify Data Bind

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler before invoking; the names sent are event tags such as
        /// ConnectedController.IsOnlineChanged rather than property names, except EnableDownload.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                var handler = PropertyChanged;
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion

        #region Controller Image Information

        /// <summary>
        /// Running image information inside the controller cached locally
        /// </summary>
        public IIsa5ResourceImageInfo RunningImageInfo
        {
            get { return _cachedRunningImageInfo; }
        }

        /// <summary>
        /// Stored image information inside the controller cached locally
        /// </summary>
        public IIsa5ResourceImageInfo StoredImageInfo
        {
            get { return _cachedStoredImageInfo; }
        }        

        /// <summary>
        /// Filled by RefreshControllerImageInfo when online and nulled when offline.
        /// </summary>
        IIsa5ResourceImageInfo _cachedRunningImageInfo;
        IIsa5ResourceImageInfo _cachedStoredImageInfo;

        /// <summary>
        /// Check if the there are some uncommitted changes, or the controller has a different build from the tool
        /// </summary>
        /// <returns></returns>
        public bool HaveUncommittedChanges()
        {
            // Offline means no uncommitted changes. Online with either cache missing throws
            // ApplicationException, so RefreshControllerImageInfo must have run. A stored CRC of 0
            // also gives false; otherwise the answer is whether running and stored image info fail
            // to match.
            if (!IsOnline) 
            {
                return false;
            }

            if (_cachedRunningImageInfo == null)
            {
                throw new ApplicationException("Failed to get running image info from controller");
            }
            
            if (_cachedStoredImageInfo == null)
            {
                throw new ApplicationException("Failed to get stored image info from controller");
            }
            
            if (_cachedStoredImageInfo.Crc != 0 && !AcfUtil.IsImageInfoMatch(_cachedRunningImageInfo, _cachedStoredImageInfo))
            {
                return true;
            }            

            return false;
        }       


        #endregion

        #region XLC / Password - functionalities

        /// <summary>
        /// Major version placed into the device key built by TargetID.
        /// </summary>
        private static readonly ushort R6_MAJORVERSION = 6;

        public string MyOwnerIDString
        {
            get
            {
                //Flush owner id from memory. CCW will pick up new owner id saved in memory
                string strOwnerId = OwnerID.MyOwnerID.ToString();
                OwnerID ownerId = OwnerID.CreateFromXML(strOwnerId);
                return OwnerID.MyOwnerID.ToString();
            }
        }

        /// <summary>
        /// string representation of target device
        /// </summary>
        public string TargetID
        {
            // Builds the key from the connected identity's vendor, device type and product code
            // plus R6_MAJORVERSION; the password-related authentication calls send it with each
            // request.
            get
            {
                return CIPStandard.GenerateDeviceKey(this.ConnectedDeviceIdentity.VendorID,
                    (ushort)this.ConnectedDeviceIdentity.DeviceType,
                    this.ConnectedDeviceIdentity.ProductCode,
                    R6_MAJORVERSION);
            }
        }

        /// <summary>
        /// Check if the device support password/locking properties
        /// </summary>
        public bool ConnectedDeviceSupportsAuthentication
        {
            // False when no protection class is cached.
            get
            {
                IXLConfigClass protectionClass = this.ConnectedDeviceProtectionClass;
                return (protectionClass != null && protectionClass.SupportsAuthentication == true);
            }
        }

        /// <summary>
        /// Check if the controller is active.  If the controller is active, then asking for ActiveOwnerID will no longer return the state of the controller but will
        /// instead return MyOwnerID for the tool.
        /// </summary>
        public bool ConnectedDeviceIsActive
        {
            // Active means KeyedState is Unlocked or Responding; without protection support or
            // cached status it is false.
            get
            {
                IXLConfigClass protectionClass = this.ConnectedDeviceProtectionClass;
                if (protectionClass != null && protectionClass.SupportsAuthentication == true)
                {
                    IXLConfiguration protectionState = this.ConnectedDeviceProtectionStatus;
                    if (protectionState != null)
                    {
                        IXLConfigStandard.KeyedState keyedState =  this.ConnectedDeviceProtectionStatus.KeyedState;
                        return (keyedState == IXLConfigStandard.KeyedState.Unlocked || keyedState == IXLConfigStandard.KeyedState.Responding) ? true : false;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gives back the owner ID of the controller.  If the controller is not active, won't give back the controller owner id.
        /// </summary>
        public OwnerID ConnectedDeviceActiveOwnerID
        {
            // Returns the owner parsed from the status only in the same Unlocked or Responding
            // states; otherwise null.
            get
            {
                IXLConfigClass protectionClass = this.ConnectedDeviceProtectionClass;
                if (protectionClass != null && protectionClass.SupportsAuthentication == true)
                {
                    IXLConfiguration protectionState = this.ConnectedDeviceProtectionStatus;
                    if (protectionState != null)
                    {
                        IXLConfigStandard.KeyedState keyedState = this.ConnectedDeviceProtectionStatus.KeyedState;
                        if (keyedState == IXLConfigStandard.KeyedState.Unlocked || keyedState == IXLConfigStandard.KeyedState.Responding)
                        {
                            return OwnerID.CreateFromXML(protectionState.OwnerIDString);
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Check if the controller has password set.  If the controller has a password set and either the tool or another PC(Logix tool) has ownership, then the tool will not establish connection until reauthenticated.
        /// </summary>
        public bool ConnectedDeviceIsPasswordProtected
        {
            // Protected means Matched or Responding, so a Responding controller counts as both
            // active and protected.
            get
            {
                IXLConfigClass protectionClass = this.ConnectedDeviceProtectionClass;
                if (protectionClass != null && protectionClass.SupportsAuthentication == true)
                {

                    IXLConfiguration protectionState = this.ConnectedDeviceProtectionStatus;
                    if (protectionState != null)
                    {
                        IXLConfigStandard.KeyedState keyedState = protectionState.KeyedState;
                        return (keyedState == IXLConfigStandard.KeyedState.Matched || keyedState == IXLConfigStandard.KeyedState.Responding) ? true : false;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Cached accounting for number of times user has attempted to enter password when prompted to authenticate
        /// </summary>
        public int ConnectedDeviceAuthenticationAttemptCounter { get; private set; }

        /// <summary>
        /// Check if the maximum number of allowed failed attempts is already reached.
        /// </summary>
        public bool ConnectedDeviceAuthenticationTooManyFailedAttempts
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Cached accounting for the number of times user has attempted to enter current password when prompted to change password.
        /// </summary>
        public int ConnectedDeviceChangePasswordAttemptCounter { get; private set; }

        /// <summary>
        /// Set Password on the controller - works with the IXLSet_Password service.
        /// </summary>
        /// <returns>Return true if this process was started</returns>
        public bool StartSetPassword()
        {
            // If the device supports protection...
            // Must be connected to a device
            // Device must support password locking
            // Device must not already be protected - just unlocked.
            if (IsConnected() && ConnectedDeviceSupportsAuthentication && !ConnectedDeviceIsPasswordProtected)
            {
                // The change-password attempt counter starts from zero for each new workflow; the
                // change and clear workflows reset it the same way.
                ConnectedDeviceChangePasswordAttemptCounter = 0;
                ChangePasswordWorkflowManager dialogWorkflow = new ChangePasswordWorkflowManager(this);
                return dialogWorkflow.StartSetPassword();
            }

            return false;
        }

        /// <summary>
        /// Change existing password on the controller - works with the IXLSet_Password service.
        /// </summary>
        /// <returns>Return true if this process was started</returns>
        public bool StartChangePassword()
        {
            // If the device supports protection...
            // Must be connected to a deive.
            // Device must support password locking
            // Device must already be password protected - if unlocked, then it will not let you change - need to clear the password first.
            if (IsConnected() && ConnectedDeviceSupportsAuthentication && ConnectedDeviceIsPasswordProtected)
            {
                ConnectedDeviceChangePasswordAttemptCounter = 0;
                ChangePasswordWorkflowManager dialogWorkflow = new ChangePasswordWorkflowManager(this);
                return dialogWorkflow.StartChangePassword();
            }

            return false;
        }

        /// <summary>
        /// Clear existing password on the controller - works with the IXLSet_Password service.
        /// </summary>
        /// <returns>Return true if this process was started</returns>
        public bool StartClearPassword()
        {
            // If the device supports protection...
            // Must be connected to a deive.
            // Device must support password locking
            // Device must already be password protected - if unlocked, then you can't clear what's not already there - need to set the password first.
            if (IsConnected() && ConnectedDeviceSupportsAuthentication && ConnectedDeviceIsPasswordProtected)
            {
                ConnectedDeviceChangePasswordAttemptCounter = 0;
                ChangePasswordWorkflowManager dialogWorkflow = new ChangePasswordWorkflowManager(this);
                return dialogWorkflow.StartClearPassword();
            }

            return false;
        }

        /// <summary>
        /// Counts only a key mismatch reported by a connected controller with no comms failure;
        /// other errors, including comms failures, leave the counter unchanged. Verified-access
        /// authentication feeds this counter.
        /// </summary>
        internal void CountChallengeKeyMismatch(AuthenticationErrorObject errorObject)
        {
            if (errorObject != null
                && errorObject.Connected == true
                && errorObject.CommsFailure == false
                && errorObject.GeneralStatus == IXLConfigStandard.CIPResponse_GeneralStatus.Privilege_Violation_Failure
                && errorObject.ExtendedError == IXLConfigStandard.PrivilegeViolation_ExtendedError.NonMatchKeyValue)
            {
                ++ConnectedDeviceAuthenticationAttemptCounter;
            }
        }

        /// <summary>
        /// Same filter, feeding the change-password counter used by the change and clear
        /// operations.
        /// </summary>
        internal void CountChangeKeyMismatch(AuthenticationErrorObject errorObject)
        {
            if (errorObject != null
                && errorObject.Connected == true
                && errorObject.CommsFailure == false
                && errorObject.GeneralStatus == IXLConfigStandard.CIPResponse_GeneralStatus.Privilege_Violation_Failure
                && errorObject.ExtendedError == IXLConfigStandard.PrivilegeViolation_ExtendedError.NonMatchKeyValue)
            {
                ++ConnectedDeviceChangePasswordAttemptCounter;
            }
        }

        /// <summary>
        /// Unverified access and set-password results are returned without touching either counter.
        /// </summary>
        public AuthenticationErrorObject AuthenticateConnection_UnverifiedAccess(IXLConfigStandard.KeyedState keyedState)
        {
            var clientMod = CCWControllerConnectionManager.Instance.PipeClient; 
             return clientMod.Authenticate_UnverifiedAccess(keyedState, MyOwnerIDString);
        }

        public AuthenticationErrorObject AuthenticateConnection_VerifiedAccess(IXLConfigStandard.KeyedState keyedState, System.Security.SecureString password)
        {
            var clientMod = CCWControllerConnectionManager.Instance.PipeClient; 
            // Sends the tool's owner string and the target key with the password; a key-mismatch
            // reply increments the authentication attempt counter.
            AuthenticationErrorObject errorObject = clientMod.Authenticate_VerifiedAccess(keyedState, MyOwnerIDString, TargetID, password);
            CountChallengeKeyMismatch(errorObject);
            return errorObject;
        }

        public AuthenticationErrorObject AuthenticateConnection_SetPassword(IXLConfigStandard.KeyedState keyedState, System.Security.SecureString password)
        {
            var clientMod = CCWControllerConnectionManager.Instance.PipeClient; 
           return clientMod.Authenticate_SetPassword(keyedState, MyOwnerIDString, TargetID, password);
        }

        public AuthenticationErrorObject AuthenticateConnection_ChangePassword(IXLConfigStandard.KeyedState keyedState, System.Security.SecureString oldPassword, System.Security.SecureString newPassword)
        {
            var clientMod = CCWControllerConnectionManager.Instance.PipeClient;
            // Change and clear results feed the change-password attempt counter.
            AuthenticationErrorObject errorObject = clientMod.Authenticate_ChangePassword(keyedState, MyOwnerIDString, TargetID, oldPassword, newPassword);
            CountChangeKeyMismatch(errorObject);
            return errorObject;
        }

        public AuthenticationErrorObject AuthenticateConnection_ClearPassword(IXLConfigStandard.KeyedState keyedState, System.Security.SecureString password)
        {
            var clientMod = CCWControllerConnectionManager.Instance.PipeClient; 
            AuthenticationErrorObject errorObject = clientMod.Authenticate_ClearPassword(keyedState, MyOwnerIDString, TargetID, password);
            CountChangeKeyMismatch(errorObject);
            return errorObject;
        }
        #endregion

        /// <summary>
        /// Last status accepted by UpdateControllerState; swapped whole through
        /// Interlocked.Exchange and read by ControllerState, CurrentSystemStatus and
        /// InProgressChanged_EventHandler.
        /// </summary>
        private SystemStatus previousSystemStatus_;
        private TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction goOnlineInAction_;
        private SynchronizationContext uicontext;
        private EnvDTE.BuildEvents buildEvents_;
        private long downloading_;
        private volatile bool uploading_;
        private long building_;
        private long onlineChanging_;
        private long debugging_;

    }
}
