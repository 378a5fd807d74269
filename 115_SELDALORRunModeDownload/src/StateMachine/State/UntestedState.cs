/*
 * Picks the state and transaction that follow the untested state from the current user action and
 * operation verb, and for the Go verb also from whether untested changes exist.
 * HaveUntestedChanges collects the previous and current compiled image info plus the image running
 * on the connected controller and hands them to RmcStateManager for the comparison. NextState and
 * NextTransaction each run that check on their own, so it is evaluated once per method call.
 */
namespace SELDALOR.RunModeDownload.StateMachine.State
{
    using SELDALOR.TransactionManager;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.StateMachine;
    using IState = SELDALOR.RunModeDownload.StateMachine.IState;
    using UserAction = SELDALOR.RunModeDownload.StateMachine.UserAction;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using ZalveLia.ZalveLia5.Internal.Control;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

    /// <summary>
    /// Defines the Untested state class for R800PD project.
    /// </summary>
    internal class UntestedState : StateBase
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the UntestedState class.
        /// Constructor that takes the state manager
        /// </summary>
        /// <param name="stateMgr">the state manager</param>
        public UntestedState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        #endregion

        /// <summary>
        /// check if there any untested change
        /// </summary>
        /// <returns>whether there any untested change</returns>
        protected virtual bool HaveUntestedChanges()
        {
            // The controller singleton supplies the running image, while the two compiled images
            // come from AcfUtil.
            SELDALOR.Micro800Controller.ConnectedController connectedController = SELDALOR.Micro800Controller.ConnectedController.Instance;
            IIsa5ResourceImageInfo previousImageInfo = AcfUtil.GetPreviousCompiledImageInfo();
            IIsa5ResourceImageInfo compiledImageInfo = AcfUtil.GetCompiledImageInfo();
            IIsa5ResourceImageInfo runningImageInfo = connectedController.RunningImageInfo;
            // Virtual, so a subclass can supply the answer without reading the controller or the
            // compiled images.
            return RmcStateManager.HaveUntestedChanges(previousImageInfo, compiledImageInfo, runningImageInfo);
        }

        /// <summary>
        /// Give the next state.
        /// </summary>
        /// <returns>Return the next state object</returns>
        public override IState NextState()
        {
            switch (_stateMgr.CurrentUserAction)
            {
                // Entering and quitting RMC take the same path here, unlike NextTransaction, which
                // handles them separately.
                case UserAction.EnterRmc:
                case UserAction.QuitRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        // Exit Rmc
                        case EVerbs.Go:
                            // Untested changes send the machine to idle; with none, it moves on to
                            // the uncommitted state.
                            if (HaveUntestedChanges())
                            {
                                return new IdleState(_stateMgr);
                            }
                            else
                            {
                                return new UncommittedState(_stateMgr);
                            }

                        // Any verb other than Go ends in idle without checking the images.
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);
                    }

                    break;
            }

            // Other user actions make this state the next state.
            return this;
        }

        /// <summary>
        /// Give the next transaction.
        /// </summary>
        /// <returns>Return the next transaction object</returns>
        public override ITransaction NextTransaction()
        {
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.QuitRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        // Exit Rmc
                        case EVerbs.Go:
                            // Untested changes pair with the RMC mode change transaction and none
                            // with the uncommitted-quit transaction, matching the idle and
                            // uncommitted states chosen by NextState.
                            if (HaveUntestedChanges())
                            {
                                return new StateMachine.Transactions.ChangeRmcModeTrans(_stateMgr);
                            }
                            else
                            {
                                return new StateMachine.Transactions.QuitRmcUncommittedTrans(_stateMgr);
                            }

                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new StateMachine.Transactions.IdleTransaction(_stateMgr);
                    }

                    break;
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        // Go on entering RMC picks its transaction without the untested-changes
                        // check that NextState still runs for the same pair.
                        case EVerbs.Go:
                            return new StateMachine.Transactions.EnterRmcUncommittedTrans(_stateMgr);

                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new StateMachine.Transactions.IdleTransaction(_stateMgr);
                    }

                    break;
            }

            // Other user actions yield no transaction.
            return null;
        }
    }
}
