/*
 * Transaction that, while the session is online, tells the active device configuration to download
 * its safety configuration. Only when that returns true does it advance the state machine, and the
 * ChangeState result becomes the transaction's success. Failure handling reports the online status
 * and stops the transaction if the session is still online.
 */
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;

namespace TORLELIX.StateManager
{
  public sealed class DownloadSafetyTransaction : TransactionBase
  {
    #region Private fields

    private static BELMEMEXLogger logger_;

    #endregion

    #region Private Properties

    private static BELMEMEXLogger Logger
    {
			get
			{
				if(logger_ == null)
				{
          logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
				}
				return logger_;
			}
    }

    #endregion

    #region Constructor

    public DownloadSafetyTransaction(BELMEMEXStateManager mgr) : base(mgr)
    {
    }

			public DownloadSafetyTransaction(TransactionBase old) : base(old)
      {
      }

    #endregion
    #region Public methods

    public override bool CheckPreconditions()
    {
      Logger.DebugFormat("Check Preconditions");

			return Manager.Session.IsOnline;
    }
		
    public override void TakeCorrectiveAction() { }

    public override void Execute()
    {
      Logger.DebugFormat("Execute the action: download safety configuration.");

      // Read straight from DataMgr on each run, so it uses whichever configuration is active at
      // that moment.
      IDeviceConfiguration devConfig = Manager.DataMgr.ActiveDeviceConfiguration;

      // A false result leaves the state unchanged and Succeeded untouched here.
      if (devConfig.DownloadSafetyConfig())
      {
        Succeeded = Manager.ChangeState();
      }
    }

    public override bool CheckPostconditions()
    {
      Logger.DebugFormat("Check Postconditions");

      return Succeeded;
    }

    public override void HandleFailureStates()
    {
      Logger.DebugFormat("HandleFailureStates");

      HandleOfflineFailure(Manager.Session.IsOnline);
      if (Manager.Session.IsOnline)
      {
        StopTransaction();
      }
    }
  }

  #endregion
}
