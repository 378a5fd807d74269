/*
 * Contract for one state machine state that knows its manager and yields the state and transaction
 * that follow it.
 */
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine
{
    public interface IState
    {
        IStateMgr StateMgr { get; }

        bool InProgress { get; }

        IState NextState();

        ITransaction NextTransaction();
    }
}
