/*
 * Transaction type built on TransactionBase over a state manager, adding no behavior of its own.
 */
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    class AcceptLogicTrans : TransactionBase
    {
        public AcceptLogicTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
    }
}
