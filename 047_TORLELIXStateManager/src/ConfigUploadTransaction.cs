/*
 * Transaction that, while the session is online, sends the active device configuration's
 * DeviceConfig through Session.UploadConfiguration. When that call succeeds it raises the
 * configuration's change notification and advances the state machine, recording the ChangeState
 * result as the transaction's success. On failure it reports the online status through
 * HandleOfflineFailure and stops the transaction if the session is still online.
 */
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;

namespace TORLELIX.StateManager
{
  public sealed class ConfigUploadTransaction : TransactionBase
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

    public ConfigUploadTransaction(BELMEMEXStateManager mgr) : base(mgr)
    {
		}

		public ConfigUploadTransaction(TransactionBase old) : base(old)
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
      Logger.DebugFormat("Execute the action: download non-safety configuration.");

      // When the session call returns false, the state is not advanced and Succeeded is not
      // written here.
      if (Manager.Session.UploadConfiguration(Manager.CurrentDeviceConfig.DeviceConfig))
      {
        Manager.CurrentDeviceConfig.OnConfigurationChanged(this, new System.EventArgs());

        Succeeded = Manager.ChangeState();
      }
    }
		
    public override bool CheckPostconditions()
    {
      Logger.DebugFormat("Check Postconditions");

			return Succeeded;
		}
		
    public override void HandleFailureStates() {
      Logger.DebugFormat("HandleFailureStates");

      HandleOfflineFailure(Manager.Session.IsOnline);
      if (Manager.Session.IsOnline)
      {
        StopTransaction();
      }
    }

    #endregion
  }
}
