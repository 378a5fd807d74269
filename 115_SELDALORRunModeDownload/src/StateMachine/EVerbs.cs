/*
 * Operation the state machine applies to the current user action. TestLogicState treats Go like
 * Skip and Stop like Restart.
 */
namespace SELDALOR.RunModeDownload.StateMachine
{
    public enum EVerbs
    {
        Go = 0,
        Skip = 1,
        Stop = 2,
        Restart = 3,
    }
}
