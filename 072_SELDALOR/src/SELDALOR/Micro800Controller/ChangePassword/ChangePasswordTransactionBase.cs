using System;
using SELDALOR.TransactionManager;
using SELDALOR.Micro800.AuthenticationProtocol;

namespace SELDALOR.Micro800Controller.ChangePassword
{
    /// <summary>
    /// ChangePasswordTransactionBase
    /// </summary>
    public abstract class ChangePasswordTransactionBase : ITransaction
    {
        /// <summary>
        /// Gets/sets Manager
        /// It is settable only on construction.
        /// </summary>
        public ChangePasswordWorkflowManager Manager { get; private set; }

        /// <summary>
        /// Gets/sets UserActionName
        /// </summary>
        public String UserActionName { get; private set; }

        /// <summary>
        /// Gets/sets UserActionNameToLog
        /// </summary>
        public String UserActionNameToLog { get; private set; }

        /// <summary>
        /// Gets/sets Succeeded
        /// </summary>
        public bool Succeeded { get; protected set; }

        /// <summary>
        /// Parameterless construction is blocked so every transaction has a manager.
        /// </summary>
        private ChangePasswordTransactionBase() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">Owner</param>
        protected ChangePasswordTransactionBase(ChangePasswordWorkflowManager manager)
        {
            this.Manager = manager;

            // The action name is read from the manager at construction; a later change to the
            // manager's user action does not update these names.
            Operation action = this.Manager.CurrentUserAction;
            this.UserActionName = this.GetUserActionName(action);
            // The enum name is kept for logs, separate from the display name shown to the user.
            this.UserActionNameToLog = action.ToString();

            this.Succeeded = false;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="anotherTransaction">An existing instance of ChangePasswordTransactionBase</param>
        protected ChangePasswordTransactionBase(ChangePasswordTransactionBase anotherTransaction)
        {
            // A copy shares the manager but reads the current user action again, so its names can
            // differ from the original's.
            this.Manager = anotherTransaction.Manager;

            Operation action = this.Manager.CurrentUserAction;
            this.UserActionName = this.GetUserActionName(action);
            this.UserActionNameToLog = action.ToString();

            // The outcome is not copied; a repeated transaction starts as not succeeded.
            this.Succeeded = false;
        }

        /// <for>This method MUST be overridden where necessary in subclasses</for>
        ///
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public virtual bool CheckPreconditions()
        {
            throw new NotImplementedException();
        }

        /// <for>This method MUST be overridden where necessary in subclasses</for>
        ///
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public virtual void TakeCorrectiveAction()
        {
            throw new NotImplementedException();
        }

        /// <for>This method MUST be overridden where necessary in subclasses</for>
        ///
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public virtual void Execute()
        {
            throw new NotImplementedException();
        }

        /// <for>This method MUST be overridden where necessary in subclasses</for>
        ///
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public virtual bool CheckPostconditions()
        {
            throw new NotImplementedException();
        }

        /// <for>This method MUST be overridden where necessary in subclasses</for>
        ///
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public virtual void HandleFailureStates()
        {
            throw new NotImplementedException();
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public ITransaction Next()
        {
            // Order of steps is decided by the manager's state, not by the transaction.
            return this.Manager.NextTransaction();
        }

        #region Internal members

        private String GetUserActionName(Operation action)
        {
            return SecureKeyExchangeText.GetAuthenticationActionName(action);
        }

        protected String CreateFailedOperationMessage(String headline, String msgBody, Boolean tryAgain)
        {
            // Failure messages carry the display name of the user action this transaction was
            // built for.
            return SecureKeyExchangeText.CreateFailedOperationMessage(this.UserActionName, headline, msgBody, tryAgain);
        }

        #endregion Internal members
    }
}
