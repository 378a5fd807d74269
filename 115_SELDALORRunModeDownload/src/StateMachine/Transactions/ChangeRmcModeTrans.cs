/*
 * Switches run mode change on or off for the current user action. It calls the Rmdd operations
 * service, runs the matching RMD mode task, may then enter test mode or go offline, and finally
 * asks the state manager to change state, storing the result in Succeeded.
 */
using System.Diagnostics;
using ZalveLia.ZalveLia5.Control.Iec61131;
using SELDALOR.Logger;
using System.Reflection;
using DiagDebug = System.Diagnostics.Debug;
using ZalveLia.CCW.ClientBase.Rmdd;
using ZalveLia.CCW.ClientBase.Dts;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
  class ChangeRmcModeTrans : TransactionBase
  {
    private static CCWLogger logger   = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static CCWLogger Logger
    {
        get
        {
            if (logger == null)
              logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            return logger;
        }
    }
    public ChangeRmcModeTrans(IStateMgr stateMgr)
      : base(stateMgr)
    {

    }

    #region ITransaction Members
    
    public override void Execute()
    {
        ICcwRmddOperations ccwRmddOp = RmdUtilities.GetCcwRmddOperations();
        TaskTypes taskType = TaskTypes.EnterRmdMode;
        // Any action other than QuitRmc or EnterRmc skips the Rmdd service call but still runs the
        // default EnterRmdMode task.
        if (Manager.CurrentUserAction == UserAction.QuitRmc)
        {
            ccwRmddOp.ExitRunModeChange(RmcStateManager.StopDebugging);
            taskType = TaskTypes.ExitRmdMode;
        }
        else if (Manager.CurrentUserAction == UserAction.EnterRmc)
        {
            ccwRmddOp.EnterRunModeChange();
            taskType = TaskTypes.EnterRmdMode;
        }
        
        IRmdExecutableTask rmdModeChangeTask = RmdFacade.GetExecutableTask(taskType);
        rmdModeChangeTask.Execute();

        // This runs after the mode task, so the helper's IsInRmd check can see the new mode. The
        // helper returns early if test logic is already active.
        if (RmcStateManager.EnterTestMode && Manager.CurrentUserAction == UserAction.EnterRmc)
        {
          RmdUtilities.EnterTestModeForUncommittedChanges();
        }

        if (RmcStateManager.GoOffline && Manager.CurrentUserAction == UserAction.QuitRmc)
        {
          ConnectedController.GoOffline();
        }
        Succeeded = Manager.ChangeState();
    }
    #endregion
  }
}
