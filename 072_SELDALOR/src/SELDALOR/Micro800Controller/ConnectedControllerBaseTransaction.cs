using System;


using SELDALOR.TransactionManager;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// ConnectedControllerBaseTransaction is the common ancestor of all connected controller transactions.
    /// </summary>
    public abstract class ConnectedControllerBaseTransaction : ITransaction
    {
        /// <summary>
        /// Gets/sets the Controller property.
        /// It is settable on construction.
        /// </summary>
        public ConnectedController Controller { get; private set; }

        /// <summary>
        /// Gets/sets Succeeded property.
        /// </summary>
        public bool Succeeded { get; protected set; }

        /// <summary>
        /// Parameterless construction is blocked so every transaction is created with a controller
        /// to act on.
        /// </summary>
        private ConnectedControllerBaseTransaction()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Controller instance</param>
        protected ConnectedControllerBaseTransaction(ConnectedController controller)
        {
            // Controller is fixed here and never changed afterwards; Next() relies on it being
            // set.
            this.Controller = controller;
            this.Succeeded = false;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="anotherTransaction">An existing instance of ControllerBaseTransaction</param>
        protected ConnectedControllerBaseTransaction(ConnectedControllerBaseTransaction anotherTransaction)
        {
            this.Controller = anotherTransaction.Controller;
            // A copy takes the controller but not the outcome, so a repeated transaction always
            // starts as not succeeded.
            this.Succeeded = false;
        }

        /// <summary>
        /// CheckPreconditions
        /// </summary>
        /// <returns>true if the preconditions are met.</returns>
        public virtual bool CheckPreconditions()
        {
            // Each hook throws until a subclass overrides it, so a subclass must override every
            // hook the transaction manager calls on it.
            throw new NotImplementedException();
        }

        /// <summary>
        /// TakeCorrectiveAction()
        /// </summary>
        public virtual void TakeCorrectiveAction()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public virtual void Execute()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// CheckPostconditions
        /// </summary>
        /// <returns>true if the postconditions are met.</returns>
        public virtual bool CheckPostconditions()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// HandleFailureStates
        /// </summary>
        public virtual void HandleFailureStates()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Return the next transaction to perform for the controller.
        /// </summary>
        /// <returns>The next ITransaction to perform.</returns>
        public ITransaction Next()
        {
            // The next step is decided by the controller's state, not by this transaction, so the
            // order of steps lives in the controller.
            return Controller.NextTransaction();
        }
    }
}
