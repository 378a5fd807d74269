/*
 * User actions the state manager can run, where Idle (zero) means no action. TestLogicState
 * handles only the last four.
 */
namespace SELDALOR.RunModeDownload.StateMachine
{
    public enum UserAction
    {
        Idle = 0,
        EnterRmc = 1,
        QuitRmc = 2,
        ConnectedDesign = 3,
        ConnectedDebug = 4,
        EnterTestLogic = 5,
        QuitTestLogic = 6,
        AcceptLogic = 7,
        RevertLogic = 8,
    }
}
