/*
 * Drives the run-mode change state machine for the connected controller. Each public entry point
 * records the context that later transactions read, such as whether the controller was online and
 * whether to check for uncommitted changes. It then hands a user action to InitiateUserAction in
 * the base class. The uncommitted and untested change checks are computed once per instance and
 * cached, so one manager answers them the same way for the rest of its life.
 */
using System.Reflection;
using ZalveLia.ZalveLia5.Internal.Control;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using SELDALOR.Micro800Controller;
namespace SELDALOR.RunModeDownload.StateMachine
{
    public class RmcStateMgr : StateMgrBase
    {
        /// <summary>
        /// This is set by EnterRmc and QuitRmc before the action starts. Transactions read it
        /// through DetectUncommittedChange to decide whether to prompt the user.
        /// </summary>
        private bool _detectUncommittedChange;
        /// <summary>
        /// This is a snapshot of the controller's online state, taken when an action is initiated
        /// rather than read live.
        /// </summary>
        private bool isOnlineAtInitiation;
        private static CCWLogger logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RmcStateMgr()
            : base()
        {
        }
        public override CCWLogger Logger
        {
            get { return logger; }
        }
        internal virtual bool IsOnlineAtInitiation
        {
            get { return isOnlineAtInitiation; }
        }
        internal virtual bool DetectUncommittedChange
        {
            get { return _detectUncommittedChange; }
        }

        /// <summary>
        /// Dirty solution items count as out of date before the controller is asked, so unsaved
        /// edits always give false.
        /// </summary>
        protected virtual bool IsCompilationUptodate()
        {
            if (SolutionItemsUtil.CheckForDirty())
            {
                return false;
            }
            return SELDALOR.Micro800Controller.ConnectedController.Instance.IsCompilationUpToDate;
        }
        protected virtual bool IsRmcInProcess()
        {
            IRmdStatusQuerier m_RmdQuerier = RmdFacade.GetRmdStatusQuerier();
            return m_RmdQuerier.IsInRmd();
        }
        internal bool StopDebugging
        {
            get; set;
        }
        internal bool EnterTestMode
        {
            get; set;
        }
        internal bool GoOffline
        {
            get; set;
        }
        /// <summary>
        /// A null value means the check has not run yet. Once it holds a value, that value is
        /// returned for as long as this manager instance exists.
        /// </summary>
        private bool? haveUncommittedChanges = null;

        internal bool HaveUncommittedChanges(IMicro800ConnectedController connectedController)
        {
            if (haveUncommittedChanges.HasValue)
            {
                return haveUncommittedChanges.Value;
            }

            // When detection is off, this returns false without filling the cache. A later call
            // made with detection on can still run the real check.
            if (!DetectUncommittedChange)
            {
                return false;
            }
            haveUncommittedChanges = RmdUtilities.HaveUncommittedChanges(connectedController);

            return haveUncommittedChanges.HasValue && haveUncommittedChanges.Value;
        }
        /// <summary>
        /// Cached the same way as haveUncommittedChanges. Only the first call's image infos count,
        /// and later arguments are ignored once a value is stored.
        /// </summary>
        private bool? haveUntestedChanges = null;

        internal bool HaveUntestedChanges(IIsa5ResourceImageInfo previousImageInfo, 
            IIsa5ResourceImageInfo compiledImageInfo,
            IIsa5ResourceImageInfo runningImageInfo)
        {
            if (haveUntestedChanges.HasValue)
            {
                return haveUntestedChanges.Value;
            }

            haveUntestedChanges = RmdUtilities.HaveUntestedChanges(previousImageInfo, compiledImageInfo, runningImageInfo);

            return haveUntestedChanges.HasValue && haveUntestedChanges.Value;
        }
        internal virtual bool IsOnline
        {
            get
            {
                return SELDALOR.Micro800Controller.ConnectedController.Instance.IsOnline;
            }
        }

        public bool EnterRmc(bool detectUncommittedChange = true)
        {
            return EnterRmc(detectUncommittedChange, IsOnline);
        }
        /// <summary>
        /// Both fields are written before InitiateUserAction, because the first transaction is
        /// created and run inside that call and reads them.
        /// </summary>
        public bool EnterRmc(bool detectUncommittedChange,bool isOnline)
        {
            _detectUncommittedChange = detectUncommittedChange;
            isOnlineAtInitiation = isOnline;
            return InitiateUserAction(UserAction.EnterRmc);
        }
        public bool QuitRmc(bool detectUncommittedChange = true,bool stopDebug = false)
        {
            // Stored for later transactions, which read StopDebugging through the manager.
            StopDebugging = stopDebug;
            _detectUncommittedChange = detectUncommittedChange;
            // The online state is sampled now, at the moment the quit is initiated.
            isOnlineAtInitiation = IsOnline;
            return InitiateUserAction(UserAction.QuitRmc);
        }
        public bool EnterTestLogic()
        {
            isOnlineAtInitiation = IsOnline;
            return InitiateUserAction(UserAction.EnterTestLogic);
        }
        public bool QuitTestLogic()
        {
            isOnlineAtInitiation = IsOnline;
            return InitiateUserAction(UserAction.QuitTestLogic);
        }
        public bool AcceptLogic()
        {
            isOnlineAtInitiation = IsOnline;
            return InitiateUserAction(UserAction.AcceptLogic);
        }
        public bool RevertLogic()
        {
            isOnlineAtInitiation = IsOnline;
            return InitiateUserAction(UserAction.RevertLogic);
        }
    }
}
