/*
 * Contract for the manager that drives the run-mode state machine. A user action is initiated, an
 * EVerbs operation steers it, and ChangeState and NextTransaction advance it. A transaction can
 * register itself with SuspendTransaction and be picked up again through ResumeTransaction;
 * ProjSynchupTransaction does this around a download or upload.
 */
using System;
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine
{
    public interface IStateMgr
    {
        bool InProgress { get; }

        EVerbs StateMachineOperation { get; }

        UserAction CurrentUserAction { get; }

        string UserActionAsCaption { get; }

        string UserActionAsName { get; }

        event EventHandler InProgressChanged;

        bool InitiateUserAction(UserAction newUserAction);

        void ChangeOperation(EVerbs newOperation);

        bool ChangeState();

        ITransaction NextTransaction();

        void Reset();

        void SuspendTransaction(ITransaction xaction);

        bool ResumeTransaction(bool stop);

        bool IsTransactionSuspended(ITransaction transaction);
    }
}
