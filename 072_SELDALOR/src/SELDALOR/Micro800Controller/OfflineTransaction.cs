using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System.Reflection;

using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using CommonStringRes = SELDALOR.Micro800.Globalization.CommonStringRes;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The go offline transaction is the cleanest way to go offline.
    /// </summary>
    public sealed class OfflineTransaction : ConnectedControllerBaseTransaction
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="controller">ConnectedController object for this Transaction object.</param>
        public OfflineTransaction(ConnectedController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public OfflineTransaction(OfflineTransaction old) : base(old) { }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            // Blocked while a debug session is active; the corrective action tries to end it.
            return (ConnectedController.Instance.Debugging == false);
        }

        /// <summary>
        ///  Take some action if the transaction can not proceed.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            logger_.InfoFormat("Going offline... Stopping Debug Session");
            // StopDebugging is a delegate that may be unset, and invoking a null delegate would
            // throw.
            if (ConnectedController.Instance.StopDebugging != null)
            {
                ConnectedController.Instance.StopDebugging();
            }
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: go offline.");
            // The offline transition is requested on this transaction's controller and then
            // applied by ChangeState.
            Controller.CauseTransitionToOfflineState();
            Succeeded = Controller.ChangeState();
        }

        /// <summary>
        /// Validate the result of the transaction.
        /// </summary>
        /// <returns>True if the transaction delivered the expected results.</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            // Success means debugging has ended; the result of ChangeState is not checked here.
            return !ConnectedController.Instance.Debugging;
        }

        /// <summary>
        /// Take some action based on the results of the transaction.
        /// </summary>
        public override void HandleFailureStates()
        {
            // If debugging is still active, the tool goes offline anyway. Otherwise nothing more
            // is done.
            if(ConnectedController.Instance.Debugging)
            {
                logger_.DebugFormat("Execute the action: go offline even failed to stop debugging.");
                Controller.CauseTransitionToOfflineState();
                Controller.ChangeState();
            }
        }

        #region member variables

        /// <summary>
        /// Logger object.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion member variables
    }
}
