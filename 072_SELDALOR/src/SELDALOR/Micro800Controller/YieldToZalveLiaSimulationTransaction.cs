using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System.Reflection;

using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using CommonStringRes = SELDALOR.Micro800.Globalization.CommonStringRes;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// YieldToZalveLiaSimulationTransaction yields the simulation session to ZalveLia.
    /// This object help to define the changing states.
    /// This object can determine what to do when certain actions failed (notifying the user, etc.)
    /// </summary>
    public sealed class YieldToZalveLiaSimulationTransaction : SimulationTransactionBase
    {

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mgr">SimulationManager object for this Transaction object.</param>
        public YieldToZalveLiaSimulationTransaction(SimulationManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public YieldToZalveLiaSimulationTransaction(SimulationTransactionBase old) : base(old) { }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // No condition blocks the yield, so the transaction may run in any state.
            return true;
        }

        /// <summary>
        ///  Take some action if the transaction can not proceed.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            // there's nothing we can do.
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: yield to ZalveLia.");
            // Runs only while YieldToZalveLia reads false. The flag is set before this transaction
            // is pushed back onto the manager.
            if (Manager.YieldToZalveLia == false)
            {
                Manager.SetYieldToZalveLia();
                Manager.PushTransaction(this);
            }
            // ChangeState runs on both paths, so a run with the flag already set only advances the
            // state.
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Validate the result of the transaction.
        /// </summary>
        /// <returns>True if the transaction delivered the expected results.</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return Succeeded; // nothing to check except the result of the controller read.
        }

        /// <summary>
        /// Take some action based on the results of the transaction.
        /// </summary>
        public override void HandleFailureStates()
        {
            // A failure is only logged, and the manager's operation is left unchanged.
            logger_.DebugFormat("HandleFailureStates");
        }

        #region member variables

        /// <summary>
        /// Logger object.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion member variables
    }
}
