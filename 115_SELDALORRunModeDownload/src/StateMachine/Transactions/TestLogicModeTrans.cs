/*
 * A transaction with no behaviour of its own beyond TransactionBase.
 */
namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal class TestLogicModeTrans : TransactionBase
    {
        public TestLogicModeTrans(IStateMgr stateMgr):base(stateMgr)
		{}
    }
}
