/*
 * State before a device connection exists. Under NONE it moves to ConnectedState by way of a
 * ConnectDeviceTransaction. Under TERMINATE, IDLE or CANCEL it heads to IdleState through an
 * IdleTransaction.
 */
using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
  public class UnconnectedState : StateBase
  {
    #region Constructors

    public UnconnectedState(BELMEMEXStateManager mgr) : base(mgr)
		{}

		public UnconnectedState(IState prevState) : base(prevState)
		{}

		#endregion
    #region Public methods

    public override IState NextState()
    {
      switch (Manager.StateMachineOperation)
      {
        case StateMachineVerbs.NONE:
          return new ConnectedState(this);

        case StateMachineVerbs.TERMINATE:
        case StateMachineVerbs.IDLE:
        case StateMachineVerbs.CANCEL:
          return new IdleState(this);

        default:
          // Returning this same instance makes ChangeState report no change; for these operations
          // NextTransaction returns null.
          return this;
      }
    }

    public override ITransaction NextTransaction()
    {
      switch (Manager.StateMachineOperation)
      {
        case StateMachineVerbs.NONE:
          return new ConnectDeviceTransaction(Manager);

        case StateMachineVerbs.TERMINATE:
        case StateMachineVerbs.IDLE:
        case StateMachineVerbs.CANCEL:
          return new IdleTransaction(Manager);

			default:
          return null;
      }
    }
    #endregion
  }
}
