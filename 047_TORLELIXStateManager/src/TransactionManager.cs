using System.Reflection;
using TORLELIX.Logger;
using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Coordinate multiple state machines. For example, executing state 
    /// machine M_A might require complicated set up of state machines M1, M2 and M3. 
    /// This must be done to ensure that all setup state M1, M2 and M3 have been completed. 
    /// </summary>
    public class TransactionManager
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public TransactionManager()
        {
        }

        #endregion

        #region private properties
        /// <summary>
        /// Guards transaction_, running_ and preemptingTransaction_, which Run can touch from
        /// several threads while a stream is executing.
        /// </summary>
        private object lockObject_ = new object();

        private static BELMEMEXLogger logger_;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static BELMEMEXLogger Logger
        {
            get
            {
                if (null == logger_)
                {
                    // Created lazily. Two threads racing here may each create a logger, and the
                    // last write wins.
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        /// <summary>
        /// The transaction that the transaction manager is executing.
        /// </summary>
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

        /// <summary>
        /// Flag that indicates that the transaction manager is executing.
        /// </summary>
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

        /// <summary>
        /// The transaction waiting to pre-empt the current transaction stream.
        /// </summary>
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

        /// <summary>
        /// Marker to flag when there is no new transaction waiting to
        /// be added to the execution pipeline.
        /// </summary>
        internal bool NoPreemptingTransaction
        {
            get
            {
                lock (lockObject_)
                {
                    return (null == preemptingTransaction_);
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Start execution of a new transaction.
        /// </summary>
        /// <param name="transaction"></param>
        public void Run(ITransaction transaction)
        {
            bool newTransaction = true;
            lock (lockObject_)
            {
                // A second Run while a stream is executing does not start another loop. It only
                // parks the new transaction and returns, and the running loop picks it up. A later
                // caller overwrites an earlier parked transaction that has not yet been taken.
                if (true == running_)
                {
                    newTransaction = false;
                    preemptingTransaction_ = transaction;
                    Logger.InfoFormat("Transaction stream is being pre-empted: {0}.", transaction);
                }
                else
                {
                    // Clearing any stale pre-empting transaction before setting running_ makes
                    // sure the new stream starts from the transaction it was given.
                    transaction_ = transaction;
                    preemptingTransaction_ = null;
                    running_ = true;
                    Logger.InfoFormat("Transaction stream has been initiated: {0}.", transaction);
                }
            }

            // Only the call that set running_ runs this loop, so at any moment just one thread
            // executes transactions.
            while (newTransaction)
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

                // The check for a parked transaction and the clearing of running_ happen under one
                // lock. Otherwise a Run arriving between them could park a transaction that nobody
                // would ever execute.
                lock (lockObject_)
                {
                    if (null != preemptingTransaction_)
                    {
                        transaction = preemptingTransaction_;
                        transaction_ = preemptingTransaction_;
                        preemptingTransaction_ = null;
                    }
                    else
                    {
                        running_ = false;
                        newTransaction = false;
                    }
                }
                Logger.InfoFormat("Transaction stream has been terminated");
            }
        }

        /// <summary>
        /// Run a transaction stream based off the provided transaction.
        /// 
        /// Each transaction follows the same generic procedure:
        /// 1. Check if a new transaction has arrived, if so, break 
        ///    from the loop.
        /// 2. Check the preconditions. If the preconditions don't 
        ///    pass, perform a corrective action and return a 
        ///    transaction to direct the flow to resolve the problem.
        /// 3. Execute the task.
        /// 4. Check the postconditions. If any of the postconditions 
        ///    don't pass, deal with it.
        /// 
        /// Following a successful completion of the previous 
        /// transaction, the next transaction is chosen and returned 
        /// for execution. If the chain is exhausted, execution halts.
        /// </summary>
        /// <param name="transaction"></param>
        void RunToCompletion(ITransaction transaction)
        {
            // Loop until there are no more transactions available.
            while (null != transaction)
            {
                // Each stage checks again for a waiting pre-empting transaction, so a new request
                // skips the rest of the current transaction's stages. GetNextTransaction then
                // switches over to it.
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

                // Always called, even after stages were skipped, so a pending pre-emption is taken
                // here and not back in Run.
                transaction = GetNextTransaction(transaction);
            }
        }

        /// <summary>
        /// Returns a transaction based on if a preempting transaction exists or
        /// gets the next stage based on the currently running transaction.
        /// </summary>
        /// <param name="currentTransaction"></param>
        /// <returns></returns>
        ITransaction GetNextTransaction(ITransaction currentTransaction)
        {
            lock (lockObject_)
            {
                // A pre-empting transaction wins over the normal chain; the current transaction's
                // Next() is not consulted.
                if (null != preemptingTransaction_)
                {
                    transaction_ = preemptingTransaction_;
                    preemptingTransaction_ = null;
                }
                else
                {
                    // Next() asks the manager for its next transaction, so whatever state the
                    // transaction just changed into decides the follow-up.
                    transaction_ = currentTransaction.Next();
                }
                return transaction_;
            }
        }

        /// <summary>
        /// Check to ensure that a precondition has been met.
        /// </summary>
        /// <param name="trans"></param>
        void CheckPreconditionAndTakeCorrectiveAction(ITransaction trans)
        {
            // Preconditions are checked once here and once more in ExecuteTransaction, so a
            // corrective action that fixes the problem lets the transaction still run.
            if (!trans.CheckPreconditions()) 
            {
                // trans.TakeCorrectiveAction() is a generic equivalent of the BELMEMEX SimTrans checks 
                // that deal with problems that occur during execution like whether the simultaneous 
                // verify flag is set or whether the GLT needs to be downloaded prior to execution 
                // of a FILE_TRANS. 
                trans.TakeCorrectiveAction();
            }
        }

        /// <summary>
        /// Check the precondition(s) prior to executing the action.
        /// </summary>
        /// <param name="trans"></param>
        void ExecuteTransaction(ITransaction trans)
        {
            // Evaluated a second time after any corrective action; if it still fails, the
            // transaction is skipped but its postconditions are still checked.
            if (trans.CheckPreconditions())
            {
                trans.Execute();
            }
            else
            {
                Logger.InfoFormat("Skipping Transaction - preconditions were not met");
            }
        }

        /// <summary>
        /// Check postcondition after execution.
        /// </summary>
        /// <param name="trans"></param>
        void CheckPostconditionAndHandleFailureStates(ITransaction trans)
        {
            // Postconditions run even when Execute was skipped, so a transaction that leaves
            // Succeeded false goes through its failure handling.
            if (!trans.CheckPostconditions())
            {
                // trans.HandleFailureStates() is a generic equivalent of the BELMEMEX SimTrans checks
                // that manage what to do if one of the transactions in an overall process fails.
                trans.HandleFailureStates();
            }
        }

        #endregion

        #region Private variables

        /// <summary>
        /// The transaction that is currently being executed.
        /// </summary>
        ITransaction transaction_ = null;

        /// <summary>
        /// Flag that indicates that the transaction manager is executing the sequence.
        /// </summary>
        bool running_ = false;

        /// <summary>
        /// An transaction that pre-empts the current transaction stream.
        /// </summary>
        ITransaction preemptingTransaction_ = null;

        #endregion
    }
}
