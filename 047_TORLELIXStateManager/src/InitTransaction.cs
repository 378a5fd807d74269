/*
 * Transaction that performs no device work: while the session is online it advances the state
 * machine one step and takes the ChangeState result as its success. It acts as the opening step of
 * a user action, so later states can supply the transactions that talk to the device.
 */
using System;
using System.Reflection;
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.ServicesProvider;
using TORLELIX.Utility;
using TORLELIX.Vsx.Globalization;

namespace TORLELIX.StateManager
{
  public sealed class InitTransaction : TransactionBase
  {
    #region Private fields

    private static BELMEMEXLogger logger_;

    #endregion

    #region Private Properties

    private static BELMEMEXLogger Logger
    {
      get
      {
        if (logger_ == null)
        {
          logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      }
    }

    #endregion

    #region Constructor

    public InitTransaction(BELMEMEXStateManager mgr) : base(mgr)
		{

		}

		public InitTransaction(TransactionBase old) : base(old)
		{
		}

		#endregion
		#region Public methods

		public override Boolean CheckPreconditions()
		{
      Logger.DebugFormat("Check Preconditions");

      return Manager.Session.IsOnline;
		}

		public override void TakeCorrectiveAction() {
      Logger.DebugFormat("TakeCorrectiveAction");
     }

		public override void Execute()
		{
      Logger.DebugFormat("Execute: initiate {0}.", UserActionNameToLog);

      // True only if the current state returned a different state object; a state that stays put
      // yields false.
      Succeeded = Manager.ChangeState();
    }

		public override Boolean CheckPostconditions()
		{
      Logger.DebugFormat("Check Postconditions");

      return Succeeded;
    }

		public override void HandleFailureStates()
		{
      Logger.DebugFormat("HandleFailureStates");

      // Unlike the other transactions shown, it does not call StopTransaction when the session is
      // still online.
      HandleOfflineFailure(Manager.Session.IsOnline);
		}

		#endregion
	}
}
