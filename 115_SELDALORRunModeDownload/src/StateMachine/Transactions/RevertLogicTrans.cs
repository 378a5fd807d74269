/*
 * Transaction that adds nothing to TransactionBase except passing the state manager to its
 * constructor.
 */
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.CCW.ClientBase.Rmdd;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
  class RevertLogicTrans : TransactionBase
  {
    public RevertLogicTrans(IStateMgr stateMgr)
      : base(stateMgr)
    {
    }    
  }
}
