using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System.Reflection;

using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using CommonStringRes = SELDALOR.Micro800.Globalization.CommonStringRes;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The Idle transaction forces the state machine to function without workflow.
    /// </summary>
    public sealed class IdleSimulationTransaction : SimulationTransactionBase
    {

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mgr">SimulationManager object for this Transaction object.</param>
        public IdleSimulationTransaction(SimulationManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public IdleSimulationTransaction(SimulationTransactionBase old) : base(old) { }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // Always true, so the reset can run from any state.
            return true; // nothing to check now
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: reset the state machine.");
            // The jump to idle is requested first and then applied by ChangeState. Succeeded
            // reflects only that state change.
            Manager.CauseJumpToIdle();
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Validate the result of the transaction.
        /// </summary>
        /// <returns>True if the transaction delivered the expected results.</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return Succeeded; 
        }

        #region member variables

        /// <summary>
        /// Logger object.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion member variables
    }
}
