/*
 * A transaction with no behaviour of its own beyond TransactionBase.
 */
namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal class InitTransaction : TransactionBase
    {
        public InitTransaction(IStateMgr stateMgr):base(stateMgr)
        {
        }
    }
}
