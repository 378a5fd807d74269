/*
 * Hosts the run mode download commands inside Visual Studio. Initialize registers eight menu
 * commands, offers a lazily created IRmdStatusQuerierService, and subscribes to build,
 * controller-online, mode-change and feature-permission events. Before a menu item is shown, its
 * query handler asks the status querier from RmdFacade to set Checked, Enabled and Visible, and
 * the cached mode flags swap toolbar icons when they change. Command callbacks build a fresh
 * StateMachine.RmcStateMgr and toggle whatever mode the querier reports. Build and mode-change
 * events recompute the untested and uncommitted changes cache from the previous compiled, compiled
 * and running image info.
 */
namespace SELDALOR.RunModeDownload.Vsx
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Security;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.CommandBars;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using IMicro800ConnectedController = TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.IMicro800ConnectedController;
    using System.Windows.Threading;
    using ZalveLia.ZalveLia5.Internal.Control;
    using EnvDTE;
    using ZalveLia.VisualStudio.Util;

    [Guid(GuidList.guidRunModeDownloadVsxPkgVersionGuidString)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    public sealed partial class RunModeDownloadVsxPackage : Package, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed as the command bar ID to FindCommandBar, together with guidCtMenu, in
        /// GetTargetCommandBar.
        /// </summary>
        private const uint DSPBAR = 0x1100;

        /// <summary>
        /// Lock that makes the lazy creation in RmdStatusQuerierService produce a single instance
        /// when it is called from several threads.
        /// </summary>
        private readonly object _syncroObj = new object();
        private IRmdStatusQuerierService _rmdStatusQuerierService;
        private SELDALOR.FeatureMatrix.ICcwFeatureMatrixService _ccwFeatureMatrixService;
        /// <summary>
        /// Becomes true only after a successful registration, so EnterRMDModeCallback tries to
        /// register again on each click until one succeeds.
        /// </summary>
        private bool _registeredToEventListener = false;
        /// <summary>
        /// Null until the last step of Initialize, so RefreshButtonIcons can only be used after
        /// Initialize has run.
        /// </summary>
        private Dispatcher uiDispatcher;
        private EnvDTE.BuildEvents buildEvents_;

        /// <summary>
        /// Cached modes, compared in the property setters so that toolbar icons and button status
        /// are only touched when a value really changes.
        /// </summary>
        private bool _inRunModeChangeMode;
        private bool _isDeveloperEdition;
        private bool _inTestLogicMode;

        /// <summary>
        /// Pictures loaded once at construction. UpdateIconOfButton picks the in-mode or exit-mode
        /// picture of each pair and compares it by reference with the button's current picture.
        /// </summary>
        stdole.IPictureDisp inRmdModePictureDisp = RmdIconConverter.GetIPictureDispFromImage(Resources.InRmd);
        stdole.IPictureDisp exitRmdModePictureDisp = RmdIconConverter.GetIPictureDispFromImage(Resources.ExitRmd);
        stdole.IPictureDisp inTestLogicPictureDisp = RmdIconConverter.GetIPictureDispFromImage(Resources.EnterTestLogic);
        stdole.IPictureDisp exitTestLogicPictureDisp = RmdIconConverter.GetIPictureDispFromImage(Resources.ExitTestLogic);

        [SecurityCritical]
        public RunModeDownloadVsxPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }

        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();

            // Each command pairs the command set GUID with an ID from PkgCmdIDList. The callback
            // runs when the item is invoked, and the BeforeQueryStatus handler sets its state just
            // before it is shown. No command is registered if the menu service is missing.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID EnterRMDMenuCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.cmdidEnterRmdMode);
                OleMenuCommand EnterRMDMenuItem = new OleMenuCommand(EnterRMDModeCallback, EnterRMDMenuCommandID);
                EnterRMDMenuItem.BeforeQueryStatus += this.QueryEnterRMDMode;
                mcs.AddCommand(EnterRMDMenuItem);

                CommandID EnterTestlogicCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.cmdidEnterTestlogic); 
                OleMenuCommand EnterTestlogicMenuItem = new OleMenuCommand(this.EnterTestLogicCallback, EnterTestlogicCommandID);
                EnterTestlogicMenuItem.BeforeQueryStatus += this.QueryEnterTestLogic;
                mcs.AddCommand(EnterTestlogicMenuItem);

                CommandID EnterAcceptCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.cmdidAccept); 
                OleMenuCommand EnterAcceptMenuItem = new OleMenuCommand(this.EnterAcceptCallback, EnterAcceptCommandID);
                EnterAcceptMenuItem.BeforeQueryStatus += this.QueryEnterAccept;
                mcs.AddCommand(EnterAcceptMenuItem);

                CommandID EnterCancelCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.cmdidCancel); 
                OleMenuCommand EnterCancelMenuItem = new OleMenuCommand(this.EnterCancelCallback, EnterCancelCommandID);
                EnterCancelMenuItem.BeforeQueryStatus += this.QueryEnterCancel;
                mcs.AddCommand(EnterCancelMenuItem);

                // Both device menu RMD commands share EnterRMDModeCallback, which toggles based on
                // the current state, so either item enters or quits depending on the mode. Their
                // query handlers show only the item that matches the state.
                CommandID EnterRMDCommandInDeviceMenuCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.fakecmdidEnterRmdMode); 
                OleMenuCommand EnterRMDCommandInDeviceMenuItem = new OleMenuCommand(EnterRMDModeCallback, EnterRMDCommandInDeviceMenuCommandID);
                EnterRMDCommandInDeviceMenuItem.BeforeQueryStatus += this.QueryEnterRMDModeCommandInDeviceMenu;
                mcs.AddCommand(EnterRMDCommandInDeviceMenuItem);

                CommandID ExitRMDCommandInDeviceMenuCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.fakecmdidExitRmdMode);
                OleMenuCommand ExitRMDCommandInDeviceMenuItem = new OleMenuCommand(EnterRMDModeCallback, ExitRMDCommandInDeviceMenuCommandID);
                ExitRMDCommandInDeviceMenuItem.BeforeQueryStatus += this.QueryExitRMDModeCommandInDeviceMenu;
                mcs.AddCommand(ExitRMDCommandInDeviceMenuItem);

                // Same pattern for test logic: both device menu items run EnterTestLogicCallback,
                // which toggles.
                CommandID EnterTestLogicCommandInDeviceMenuCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.fakecmdidEnterTestLogic);
                OleMenuCommand EnterTestLogicCommandInDeviceMenuItem = new OleMenuCommand(EnterTestLogicCallback, EnterTestLogicCommandInDeviceMenuCommandID);
                EnterTestLogicCommandInDeviceMenuItem.BeforeQueryStatus += this.QueryEnterTestLogicCommandInDeviceMenu;
                mcs.AddCommand(EnterTestLogicCommandInDeviceMenuItem);

                CommandID ExitTestLogicCommandInDeviceMenuCommandID = new CommandID(GuidList.guidRMDCmdSet, (int)PkgCmdIDList.fakecmdidExitTestLogic);
                OleMenuCommand ExitTestLogicCommandInDeviceMenuItem = new OleMenuCommand(EnterTestLogicCallback, ExitTestLogicCommandInDeviceMenuCommandID);
                ExitTestLogicCommandInDeviceMenuItem.BeforeQueryStatus += this.QueryExitTestLogicCommandInDeviceMenu;
                mcs.AddCommand(ExitTestLogicCommandInDeviceMenuItem);
            }

            // Loads the package identified by GuidList.guidAcfVsxPkgString through the shell. The
            // returned package and the result code are not used.
            Guid guidAcfVsxPackage = new Guid(GuidList.guidAcfVsxPkgString);
            IVsShell shell = GetService(typeof(IVsShell)) as IVsShell;
            if (null != shell)
            {
                IVsPackage acfVsxPackage;
                shell.LoadPackage(ref guidAcfVsxPackage, out acfVsxPackage);
            }
            IServiceContainer serviceContainer = this;
            ServiceCreatorCallback callback = new ServiceCreatorCallback(this.CreateService);
            // Proffers IRmdStatusQuerierService through CreateService. Passing true promotes the
            // service to the parent container so other packages can request it.
            serviceContainer.AddService(typeof(IRmdStatusQuerierService), callback, true);

            // Must be fetched before SubscribeFeaturePermissionAccessEvent runs, because its
            // GetRmdFeature call reads this field.
            _ccwFeatureMatrixService = GetService(typeof(SELDALOR.FeatureMatrix.ICcwFeatureMatrixService)) as SELDALOR.FeatureMatrix.ICcwFeatureMatrixService;
            this.SubscribeBuildEvent();
            SubscribeIsOnlineChangedEvent();
            SubscribeRmcModeChangedEvent();
            SubscribeFeaturePermissionAccessEvent();
            // The field starts false, so the setter only calls UpdateRmdModeButtonStatus here if
            // the edition check returns true.
            IsDeveloperEdition = RmdFacade.IsDeveloperEdition();
            SetMainThreadDispatcher();
        }
        private void SubscribeFeaturePermissionAccessEvent()
        {
            SELDALOR.Micro800Feature.RmdFeature rmdFeature = GetRmdFeature();
            // Removing the handler before adding it keeps a single handler attached if this runs
            // more than once.
            rmdFeature.GlobalFeatureMatrix.FeaturePermissionAccessChanged -= OnFeaturePermissionAccessChanged;
            rmdFeature.GlobalFeatureMatrix.FeaturePermissionAccessChanged += OnFeaturePermissionAccessChanged;
        }

        private void SubscribeRmcModeChangedEvent()
        {
            RmdFacade.Subscribe<RmdModeChangedEventArgs>(RmdEventTypes.RmdModeChanged, OnRmdModeChanged);
        }

        /// <summary>
        /// Stores the dispatcher of the thread running Initialize; RefreshButtonIcons later posts
        /// its work back to this thread.
        /// </summary>
        private void SetMainThreadDispatcher()
        {
            uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        #region EnterRmc

        /// <summary>
        /// Toggle for both the toolbar RMD command and the device menu RMD commands. It quits when
        /// the querier reports RMD and enters otherwise, then raises PropertyChanged with a fixed
        /// name.
        /// </summary>
        private void EnterRMDModeCallback(object sender, EventArgs e)
        {
            if (!_registeredToEventListener)
            {
                _registeredToEventListener = RegisterToEventListener();
            }

            var stateMgr = new StateMachine.RmcStateMgr();
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            if (iRmdStatusQuerier.IsInRmd())
            {
                stateMgr.QuitRmc();
            }
            else
            {
                stateMgr.EnterRmc();
            }

            this.NotifyPropertyChanged("RunModeDownloadVsxPackage.RunModeChange");
        }

        /// <summary>
        /// Returns false when CCWSingleton cannot supply the shell utilities service, which leaves
        /// _registeredToEventListener false.
        /// </summary>
        private bool RegisterToEventListener()
        {
            ICCWShellUtilities svc = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (svc == null)
            {
                return false;
            }
            return svc.RegisterToEventListener(this);
        }

        /// <summary>
        /// Posts work to the UI dispatcher without waiting and reads fresh state there. It calls
        /// UpdateIconOfButton directly, so the cached mode fields keep their old values.
        /// </summary>
        internal void RefreshButtonIcons()
        {
            this.uiDispatcher.BeginInvoke(() =>
            {
                IRmdStatusQuerier iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
                UpdateIconOfButton(inRmdModePictureDisp, exitRmdModePictureDisp, iRmdStatusQuerier.IsInRmd(), (int)PkgCmdIDList.cmdidEnterRmdMode);
                UpdateIconOfButton(inTestLogicPictureDisp, exitTestLogicPictureDisp, iRmdStatusQuerier.IsInTestLogic(), (int)PkgCmdIDList.cmdidEnterTestlogic);
            });
        }
        /// <summary>
        /// Set from QueryEnterRMDMode on every query, and the change check means the command bar is
        /// only searched when the mode actually flips. Example: starting from false, the values
        /// true, true, false cause two icon updates.
        /// </summary>
        private bool InRunModeChangeMode
        {
            get
            {
                return _inRunModeChangeMode;
            }
            set
            {
                if (_inRunModeChangeMode != value)
                {
                    _inRunModeChangeMode = value;
                    
                    UpdateIconOfButton(inRmdModePictureDisp, exitRmdModePictureDisp, value, (int)PkgCmdIDList.cmdidEnterRmdMode);
                }
            }
        }

        /// <summary>
        /// Changed by Initialize and by feature permission events. Only a real change calls
        /// UpdateRmdModeButtonStatus with null.
        /// </summary>
        private bool IsDeveloperEdition
        {
            get
            {
                return _isDeveloperEdition;
            }
            set
            {
                if (_isDeveloperEdition != value)
                {
                    _isDeveloperEdition = value;

                    RmdFacade.UpdateRmdModeButtonStatus(null);
                }
            }
        }

        /// <summary>
        /// Checked mirrors the RMD state and Enabled follows whether the RMC UI is enabled. Visible
        /// needs both the device feature and the developer edition.
        /// </summary>
        private void QueryEnterRMDMode(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var enterRmdModeMenuCommand = sender as OleMenuCommand;
            enterRmdModeMenuCommand.Checked = iRmdStatusQuerier.IsInRmd();
            enterRmdModeMenuCommand.Enabled = iRmdStatusQuerier.IsRmcUiEnabled();

            enterRmdModeMenuCommand.Visible = RmdFacade.IsRmdFeatureExistingInDevice() && RmdFacade.IsDeveloperEdition();
            // Updates the cached flag, which swaps the button icon if the state changed.
            InRunModeChangeMode = iRmdStatusQuerier.IsInRmd();
        }


        private bool InTestLogicMode
        {
            get
            {
                return _inTestLogicMode;
            }
            set
            {
                if (_inTestLogicMode != value)
                {
                    _inTestLogicMode = value;
                    UpdateIconOfButton(inTestLogicPictureDisp, exitTestLogicPictureDisp, value, (int)PkgCmdIDList.cmdidEnterTestlogic);
                }
            }
        }

        /// <summary>
        /// Unlike the RMD query, this handler never sets Visible. Enabled depends on the mode:
        /// outside test logic it needs test logic to be available, and inside it needs RMD plus an
        /// enabled RMC UI.
        /// </summary>
        private void QueryEnterTestLogic(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var enterTestLogicMenuCommand = sender as OleMenuCommand;

            // Sets the field that the device menu test logic queries read for their Visible state.
            InTestLogicMode = iRmdStatusQuerier.IsInTestLogic();
            enterTestLogicMenuCommand.Checked = InTestLogicMode;
            if (!InTestLogicMode)
                enterTestLogicMenuCommand.Enabled = iRmdStatusQuerier.IsTestLogicAvailable();
            else
                enterTestLogicMenuCommand.Enabled = iRmdStatusQuerier.IsInRmd() && iRmdStatusQuerier.IsRmcUiEnabled();
        }

        /// <summary>
        /// Toggles test logic on a fresh state manager. Unlike EnterRMDModeCallback, it neither
        /// registers with the event listener nor raises PropertyChanged.
        /// </summary>
        private void EnterTestLogicCallback(object sender, EventArgs e)
        {
            var stateMgr = new StateMachine.RmcStateMgr();
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            if (iRmdStatusQuerier.IsInTestLogic())
            {
                stateMgr.QuitTestLogic();
            }
            else
            {
                stateMgr.EnterTestLogic();
            }
        }

        /// <summary>
        /// Enabled comes from IsAcceptAvailable, and Visible uses the same feature and edition test
        /// as the RMD command.
        /// </summary>
        private void QueryEnterAccept(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var enterAcceptMenuCommand = sender as OleMenuCommand;
            enterAcceptMenuCommand.Enabled = iRmdStatusQuerier.IsAcceptAvailable();
            enterAcceptMenuCommand.Visible = RmdFacade.IsRmdFeatureExistingInDevice() && RmdFacade.IsDeveloperEdition();
        }

        /// <summary>
        /// Accept and cancel each run one state manager action: AcceptLogic here and RevertLogic in
        /// EnterCancelCallback.
        /// </summary>
        private void EnterAcceptCallback(object sender, EventArgs e)
        {
            var stateMgr = new StateMachine.RmcStateMgr();
            stateMgr.AcceptLogic();
        }

        /// <summary>
        /// Mirrors QueryEnterAccept, with IsCannelAvaliabe deciding Enabled.
        /// </summary>
        private void QueryEnterCancel(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var enterCancelMenuCommand = sender as OleMenuCommand;
            enterCancelMenuCommand.Enabled = iRmdStatusQuerier.IsCannelAvaliabe();
            enterCancelMenuCommand.Visible = RmdFacade.IsRmdFeatureExistingInDevice() && RmdFacade.IsDeveloperEdition();
        }

        private void EnterCancelCallback(object sender, EventArgs e)
        {
            var stateMgr = new StateMachine.RmcStateMgr();
            stateMgr.RevertLogic();
        }

        /// <summary>
        /// The device menu enter item is always checked and is shown only while in RMD. The exit
        /// item below is unchecked and is shown only outside RMD, so the state decides which item
        /// of the pair appears.
        /// </summary>
        private void QueryEnterRMDModeCommandInDeviceMenu(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var enterRmdCommandInDeviceMenu = sender as OleMenuCommand;
            enterRmdCommandInDeviceMenu.Checked = true;
            enterRmdCommandInDeviceMenu.Enabled = iRmdStatusQuerier.IsRmcUiEnabled();
            enterRmdCommandInDeviceMenu.Visible = iRmdStatusQuerier.IsInRmd() &&
                                                  RmdFacade.IsRmdFeatureExistingInDevice() &&
                                                  RmdFacade.IsDeveloperEdition();
        }

        private void QueryExitRMDModeCommandInDeviceMenu(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var exitRmdCommandInDeviceMenu = sender as OleMenuCommand;
            exitRmdCommandInDeviceMenu.Checked = false;
            exitRmdCommandInDeviceMenu.Enabled = iRmdStatusQuerier.IsRmcUiEnabled();
            exitRmdCommandInDeviceMenu.Visible = !iRmdStatusQuerier.IsInRmd() &&
                                                  RmdFacade.IsRmdFeatureExistingInDevice() &&
                                                  RmdFacade.IsDeveloperEdition();
        }

        /// <summary>
        /// Visibility reads the cached _inTestLogicMode last set by QueryEnterTestLogic instead of
        /// asking the querier, so it reflects the most recent toolbar query.
        /// </summary>
        private void QueryEnterTestLogicCommandInDeviceMenu(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var enterTestLogicCommandInDeviceMenu = sender as OleMenuCommand;
            enterTestLogicCommandInDeviceMenu.Checked = true;
            enterTestLogicCommandInDeviceMenu.Enabled = iRmdStatusQuerier.IsTestLogicAvailable();
            enterTestLogicCommandInDeviceMenu.Visible = _inTestLogicMode &&
                                                        RmdFacade.IsRmdFeatureExistingInDevice() &&
                                                        RmdFacade.IsDeveloperEdition();
        }

        /// <summary>
        /// Complement of the previous handler: unchecked, and shown while the cached flag says test
        /// logic is off.
        /// </summary>
        private void QueryExitTestLogicCommandInDeviceMenu(object sender, EventArgs e)
        {
            var iRmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            var exitTestLogicCommandInDeviceMenu = sender as OleMenuCommand;
            exitTestLogicCommandInDeviceMenu.Checked = false;
            exitTestLogicCommandInDeviceMenu.Enabled = iRmdStatusQuerier.IsTestLogicAvailable();
            exitTestLogicCommandInDeviceMenu.Visible = !_inTestLogicMode &&
                                                        RmdFacade.IsRmdFeatureExistingInDevice() &&
                                                        RmdFacade.IsDeveloperEdition();
        }

        #endregion EnterRmc

        #region ServiceCreator
        /// <summary>
        /// Answers only requests from this package's own container, and only for
        /// IRmdStatusQuerierService. Any other container or type gets null.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (container != this)
            {
                return null;
            }

            if (typeof(IRmdStatusQuerierService) == serviceType)
            {
                return this.RmdStatusQuerierService;
            }

            return null;
        }

        /// <summary>
        /// Created on first access under _syncroObj and reused afterwards, with this package passed
        /// to RmdStatusQuerierService.
        /// </summary>
        public IRmdStatusQuerierService RmdStatusQuerierService
        {
            get
            {
                lock (_syncroObj)
                {
                    return _rmdStatusQuerierService ?? (_rmdStatusQuerierService = new RmdStatusQuerierService(this));
                }
            }
        }
        #endregion ServiceCreator


        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }
        #endregion PropertyChanged

        /// <summary>
        /// Leaves the icon alone in three cases: the button is not found on the command bar, the
        /// chosen picture is null, or the button already shows that same picture object.
        /// </summary>
        void UpdateIconOfButton(stdole.IPictureDisp inModePic, stdole.IPictureDisp exitModePic, bool inMode, int commandID)
        {
            CommandBarButton buttonButton = GetRmdCommandButton(commandID);
            stdole.IPictureDisp picOfButton = GetPicOfRmdCommandButton(inModePic, exitModePic, inMode);
            if (buttonButton != null && picOfButton != null && buttonButton.Picture != picOfButton)
            {
                buttonButton.Picture = (stdole.StdPicture)picOfButton;
            }
        }

        stdole.IPictureDisp GetPicOfRmdCommandButton(stdole.IPictureDisp inModePic, stdole.IPictureDisp exitModePic, bool inMode)
        {
            return inMode ? inModePic : exitModePic;
        }


        /// <summary>
        /// Walks the controls of the target command bar and asks DTE for each control's command set
        /// GUID and ID. It returns the first control that matches both RmdConst.guidRMDCmdSet and
        /// commandID, and returns null when nothing matches or the match is not a CommandBarButton.
        /// </summary>
        CommandBarButton GetRmdCommandButton( int commandID)
        {
            CommandBar ctMenuBar = GetTargetCommandBar();
            DTE dte = (DTE)VsServiceUtils.GetGlobalService(typeof(DTE));
            foreach (CommandBarControl ctmenuBarItem in ctMenuBar.Controls)
            {
                string bstrGuid;
                int dwId;
                dte.Commands.CommandInfo(ctmenuBarItem, out bstrGuid, out dwId);
                // The GUID string from CommandInfo is parsed here so it can be compared with the
                // Guid constant.
                Guid guidCmdSetWhereIdOccurs = new Guid(bstrGuid);
                if (guidCmdSetWhereIdOccurs == RmdConst.guidRMDCmdSet && dwId == commandID)
                {
                    return ctmenuBarItem as CommandBarButton;

                }
            }
            return null;
        }

        /// <summary>
        /// Finds the command bar identified by guidCtMenu and DSPBAR through IVsProfferCommands.
        /// </summary>
        CommandBar GetTargetCommandBar()
        {
            Guid ctMenu = new Guid(RmdConst.guidCtMenu);
            EnvDTE.IVsProfferCommands prof = VsServiceUtils.GetGlobalService(typeof(EnvDTE.IVsProfferCommands)) as EnvDTE.IVsProfferCommands;
            CommandBar ctMenuBar = prof.FindCommandBar(IntPtr.Zero, ref ctMenu, DSPBAR) as CommandBar;
            return ctMenuBar;
        }

        /// <summary>
        /// Skips the subscription when no connected controller instance exists.
        /// </summary>
        void SubscribeIsOnlineChangedEvent()
        {
            var connectedController = SELDALOR.Micro800Controller.ConnectedController.Instance;
            if (connectedController == null)
                return;

            connectedController.IsOnlineChanged -= OnIsOnineChanged;
            connectedController.IsOnlineChanged += OnIsOnineChanged;
        }

        /// <summary>
        /// Acts only on an OnlineChange event from an IMicro800ConnectedController that reports
        /// going offline while the querier says RMD is active. In that case it quits RMD through a
        /// new state manager.
        /// </summary>
        void OnIsOnineChanged(object sender, EventArgs e)
        {
            var args = e as SELDALOR.Micro800Controller.OnlineChange;
            if (args == null)
                return;

            // We expect the controller type to be Micro800 ONLY
            IMicro800ConnectedController controller = sender as IMicro800ConnectedController;
            if (controller == null)
                return;

            if (args.IsOnline)
                return;

            // Offline
            // If not already in RMD, exiting RMD and UTC actions are not needed
            IRmdStatusQuerier rmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            if (!rmdStatusQuerier.IsInRmd())
                return;

            var stateMgr = new StateMachine.RmcStateMgr();
            stateMgr.QuitRmc(false, true);
        }

        private void SubscribeBuildEvent()
        {
            // Kept in buildEvents_ so the events object lives as long as the subscription.
            DTE dte = GetService(typeof(DTE)) as DTE;
            if (dte == null)
            {
                return;
            }
            buildEvents_ = dte.Events.BuildEvents;
            buildEvents_.OnBuildBegin += OnBuildBegin;
            buildEvents_.OnBuildDone += OnBuildDone;
        }

        /// <summary>
        /// Runs when any build starts, and the two flags go straight to RmdFacade.
        /// </summary>
        void OnBuildBegin(vsBuildScope Scope, vsBuildAction Action)
        {
            RmdFacade.UpdateVariableRmdRestrictState(true, true);
        }

        /// <summary>
        /// After a build, recomputes the untested and uncommitted changes cache from the previous
        /// compiled image, the new compiled image and the controller's current running image.
        /// </summary>
        void OnBuildDone(vsBuildScope Scope, vsBuildAction Action)
        {
            SELDALOR.Micro800Controller.ConnectedController controller = SELDALOR.Micro800Controller.ConnectedController.Instance;
            IIsa5ResourceImageInfo previousCompiledImage = AcfUtil.GetPreviousCompiledImageInfo();
            IIsa5ResourceImageInfo compiledImageInfo = AcfUtil.GetCompiledImageInfo();
            IIsa5ResourceImageInfo runningImageInfo = controller.RunningImageInfo;
            RmdFacade.RefreshUntestUncommittedChangesCache(controller, previousCompiledImage, compiledImageInfo, runningImageInfo);
        }

        /// <summary>
        /// Same cache refresh as OnBuildDone, but it first refreshes the controller's image info so
        /// the running image reflects the new mode.
        /// </summary>
        void OnRmdModeChanged(object sender, RmdModeChangedEventArgs args)
        {
            SELDALOR.Micro800Controller.ConnectedController controller = SELDALOR.Micro800Controller.ConnectedController.Instance;
            controller.RefreshControllerImageInfo();
            IIsa5ResourceImageInfo previousCompiledImage = AcfUtil.GetPreviousCompiledImageInfo();
            IIsa5ResourceImageInfo compiledImageInfo = AcfUtil.GetCompiledImageInfo();
            IIsa5ResourceImageInfo runningImageInfo = controller.RunningImageInfo;
            RmdFacade.RefreshUntestUncommittedChangesCache(controller, previousCompiledImage, compiledImageInfo, runningImageInfo);
        }

        /// <summary>
        /// Looks up the feature by its key; the as cast yields null when the result is not an
        /// RmdFeature.
        /// </summary>
        SELDALOR.Micro800Feature.RmdFeature GetRmdFeature()
        {
            return _ccwFeatureMatrixService.Find("Run_Mode_Download") as SELDALOR.Micro800Feature.RmdFeature;
        }

        /// <summary>
        /// Re-evaluates the edition; the setter only acts when the answer has changed.
        /// </summary>
        void OnFeaturePermissionAccessChanged(object sender, ZalveLia.Acf.Core.Rights.FeaturePermissionAccessEventArgs args)
        {
            IsDeveloperEdition = RmdFacade.IsDeveloperEdition();
        }
    }
}
