using CCWLogger = SELDALOR.Logger;
using System.Windows.Forms;
using SELDALOR.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// transaction that resets the state machine to idle
    /// </summary>
    public sealed class IdleTransaction : DownloadUploadTransactionBase
    {
        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="IdleTransaction" /> class. 
        /// </summary>
        /// <param name="mgr">The c.f.manager context (Tally object).</param>
        public IdleTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdleTransaction" /> class. 
        /// </summary>
        /// <param name="old">old transaction (simple copy ctor)</param>
        public IdleTransaction(DownloadUploadTransactionBase old)
            : base(old)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Check Preconditions
        /// </summary>
        /// <returns>true, if preconditions satisfied</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");

            // Resetting to idle needs no conditions, so this transaction always runs.
            return true;
        }

        /// <summary>
        /// attempt to fix unsatisfied preconditions.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
        }

        /// <summary>
        /// Execute the transaction
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: reset the state machine.");

            // The jump is requested before ChangeState so that the state change moves the manager
            // to idle.
            Manager.CauseJumpToIdle();

            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check Postconditions
        /// </summary>
        /// <returns>true, if postconditions satisfied</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            // HandleFailureStates does nothing, so a false result here leads to no dialog and no
            // change of operation.
            return Succeeded;
        }

        /// <summary>
        /// Handle Failure States
        /// </summary>
        public override void HandleFailureStates()
        {
            // no failure states here.
        }

        #endregion  
        #region Fields
        /// <summary>
        /// logger
        /// </summary>
        private static CCWLogger.CCWLogger logger_ = CCWLogger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Fields
    }
}
