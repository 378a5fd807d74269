using System.Reflection;
using SELDALOR.Logger;

namespace SELDALOR.TransactionManager
{
    public interface ITransaction
    {
        // returns whether preconditions have been met for this transaction
        bool CheckPreconditions();
        // if preconditions are not met, take
        // corrective action, if possible
        void TakeCorrectiveAction();
        // executes this transaction
        void Execute();
        // returns whether postconditions have been met
        bool CheckPostconditions();
        // called if postconditions are not met after execution
        void HandleFailureStates();
        // returns next transaction to execute or null if no next transaction
        ITransaction Next();
    }

    public class TransactionManager
    {
        /// <summary>
        /// Logger is named after the declaring type, TransactionManager.
        /// </summary>
        private static readonly CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private object lockObject_ = new object();
        private ITransaction transaction_;
        private bool running_;
        private ITransaction preemptingTransaction_;

        internal ITransaction Transaction
        {
            get
            {
                lock (lockObject_)
                {
                    return transaction_;
                }
            }
        }

        internal bool Running
        {
            get
            {
                lock (lockObject_)
                {
                    return running_;
                }
            }
        }

        internal ITransaction PreemptingTransaction
        {
            get
            {
                lock (lockObject_)
                {
                    return preemptingTransaction_;
                }
            }
        }

        internal bool NoPreemptingTransaction
        {
            get
            {
                lock (lockObject_)
                {
                    return preemptingTransaction_ == null;
                }
            }
        }

        /// <summary>
        /// Runs the specified transaction. 
        /// Note that if multiple threads call Run, this
        /// will cause the later call to abort the 
        /// execution of the earlier call. It will then
        /// execute in that thread the complete transaction
        /// flow originating with the later call.
        /// </summary>
        public void Run(ITransaction transaction)
        {
            bool keepLooping = true;
            // One lock guards transaction_, running_ and preemptingTransaction_; every read and
            // write of them goes through it.
            lock (lockObject_)
            {
                if (running_ == false)
                {
                    transaction_ = transaction;
                    preemptingTransaction_ = null;
                    running_ = true;

                    // transaction must be non-null here, since ToString is called on it.
                    logger_.InfoFormat("Transaction stream has been initiated: {0}.", transaction.ToString());
                }
                else
                {
                    // Another thread owns the loop, so this call only hands over its transaction
                    // and returns at once; the running thread will execute it.
                    keepLooping = false;
                    // If several calls arrive during one phase, only the last one is kept.
                    preemptingTransaction_ = transaction;

                    logger_.InfoFormat("Transaction stream is being pre-empted: {0}.", transaction.ToString());
                }
            }

            while (keepLooping)
            {
                try
                {
                    RunToCompletion(transaction);
                }
                catch
                {
                    lock (lockObject_)
                    {
                        running_ = false;
                    }
                    throw;
                }
                lock (lockObject_)
                {
                    // A preemption may arrive after the last transaction of a stream finished, so
                    // it is picked up here and run as a new stream on this thread.
                    if (preemptingTransaction_ != null)
                    {
                        transaction_ = preemptingTransaction_;
                        transaction = preemptingTransaction_;
                        preemptingTransaction_ = null;
                    }
                    else
                    {
                        // Cleared under the same lock that is taken when a transaction is handed
                        // over, so a later Run either sees running_ true and is picked up by this
                        // loop, or sees false and starts its own loop.
                        running_ = false;
                        keepLooping = false;
                    }
                }

                logger_.InfoFormat("Transaction stream has been terminated");
            }
        }

        /// <summary>
        /// Run a transaction stream until termination.
        /// </summary>
        private void RunToCompletion(ITransaction transaction)
        {
            // A preempting request is checked between every phase, so the current transaction
            // stops at the next phase boundary; the loop then jumps to the preempting transaction
            // through GetNextTransaction rather than calling Next on the current one.
            for (;
            transaction != null;
            transaction = GetNextTransaction(transaction))
            {
                // Reads the flag under the lock each time; a preemption that arrives during a
                // phase only takes effect before the next phase.
                if (NoPreemptingTransaction)
                {
                    CheckPreconditionAndTakeCorrectiveAction(transaction);
                }
                if (NoPreemptingTransaction)
                {
                    ExecuteTransaction(transaction);
                }
                if (NoPreemptingTransaction)
                {
                    CheckPostconditionAndHandleFailureStates(transaction);
                }
            }
        }

        /// <summary>
        /// Returns next transaction to run from this one.
        /// normally running the next transaction after the given one,
        /// but if there is a pre-empting transaction, that one instead.
        /// </summary>
        private ITransaction GetNextTransaction(ITransaction currentTransaction)
        {
            lock (lockObject_)
            {
                // Taking the preempting transaction clears it, so the phase checks in
                // RunToCompletion see no preemption and run its phases.
                if (preemptingTransaction_ != null)
                {
                    transaction_ = preemptingTransaction_;
                    preemptingTransaction_ = null;
                }
                else
                {
                    // A null from Next ends the stream.
                    transaction_ = currentTransaction.Next();
                }

                return transaction_;
            }
        }

        /// <summary>
        /// Check preconditions to running the transaction, and take
        /// corrective action before running it.
        /// </summary>
        private void CheckPreconditionAndTakeCorrectiveAction(ITransaction trans)
        {
            if (!trans.CheckPreconditions())
            {
                trans.TakeCorrectiveAction();
            }
        }

        /// <summary>
        /// Execute a transaction.
        /// </summary>
        private void ExecuteTransaction(ITransaction trans)
        {
            // Preconditions are checked again after corrective action; if they still fail, only
            // Execute is skipped, while the postcondition check still runs.
            if (trans.CheckPreconditions())
            {
                trans.Execute();
            }
            else
            {
                logger_.InfoFormat("Skipping Transaction - preconditions were not met");
            }
        }

        /// <summary>
        /// Check postconditions after running the transaction, and
        /// handle possible failure states if postconditions are not met.
        /// </summary>
        private void CheckPostconditionAndHandleFailureStates(ITransaction trans)
        {
            if (!trans.CheckPostconditions())
            {
                trans.HandleFailureStates();
            }
        }
    }
}
