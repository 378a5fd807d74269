using System.Diagnostics;
using System.Threading;
using SELDALOR.Logger;
using System.Reflection;
using DiagDebug = System.Diagnostics.Debug;
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.CCW.ClientBase.Rmdd;
using SELDALOR.CustomControls;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
  /// <summary>
  ///  This class implements a transaction that is called when a state is entered.
  ///  Responsibilities of this class is to prompt the users for their choice of the Uncommitted Changes and
  ///  then execute the choice.
  /// </summary>
  abstract class UncommittedTrans : TransactionBase
  {
    private static CCWLogger logger   = null;
    protected SynchronizationContext syncContext;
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
        protected abstract CommandLinkDialog ShowRmcOptionWindow();
        protected abstract void ExecuteRmcAction(RmcAction result);

    protected UncommittedTrans(IStateMgr stateMgr)
      : base(stateMgr)
    {
      // Captured at construction so the dialog can later be shown on the creating thread, normally
      // the UI thread.
      syncContext = SynchronizationContext.Current;
    }

    #region private method

    protected virtual RmcAction PromptAndGetChoice()
    {
            CommandLinkItem selected = null;
                    
            // Send blocks until the dialog closes, so the selection is read only after the user
            // has chosen.
            syncContext.Send(o =>
                                   {
          CommandLinkDialog rmdOption = ShowRmcOptionWindow();
          selected = rmdOption.SelectedItem;
        }, null);
      
      if (selected != null)
      {
      return (RmcAction)selected.CommandID;
    }

    // Closing the dialog without a choice is treated as Cancel.
    return RmcAction.Cancel;

        }    
    
    #endregion

    #region ITransaction Members
    /// <summary>
    /// execute the Transaction.
    /// If If uncommitted changes are found, prompt the choice and execute the choice.
    /// In the end, a "set" operation to the corresponding state manager.
    /// Note that the state manager will not actually update its state until the go to state() method is called on the state manager module
    /// </summary>
    public override void Execute()
    {
        if(RmcStateManager.HaveUncommittedChanges(ConnectedController))
        {
                RmcAction result = PromptAndGetChoice();
                ExecuteRmcAction(result);
        }
        
      Succeeded = Manager.ChangeState();
    }
    #endregion
  }

  class EnterRmcUncommittedTrans : UncommittedTrans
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

    public EnterRmcUncommittedTrans(IStateMgr stateMgr)
      : base(stateMgr)
    {

    }
    /// <summary>
    /// No prompt is shown on entry; the decision is made in Execute instead.
    /// </summary>
    protected override RmcAction  PromptAndGetChoice()
    {
            return RmcAction.Cancel;
    }
        
        protected override CommandLinkDialog ShowRmcOptionWindow()
        {
            return null;
        }

    protected override void ExecuteRmcAction(RmcAction result)
    {
        
    }
    public override void Execute()
    {
      // Test mode is requested only for uncommitted changes with no untested ones; untested
      // changes leave the flag unchanged.
      if(RmcStateManager.HaveUncommittedChanges(ConnectedController) && !RmcStateManager.HaveUntestedChanges(PreviousImageInfo, CompiledImageInfo, RunningImageInfo))
      {
        RmcStateManager.EnterTestMode = true;
      }
      Succeeded = Manager.ChangeState();
    }
  }
}
