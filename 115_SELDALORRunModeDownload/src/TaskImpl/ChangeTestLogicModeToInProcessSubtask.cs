/*
 * Switches the shared RmdModeManager instance into test logic mode when run as a subtask.
 */
namespace SELDALOR.RunModeDownload.TaskImpl
{
    internal class ChangeTestLogicModeToInProcessSubtask : IRmdExecutableTask
    {
        private IRmdModeManager _rmdModeMgr = RmdModeManager.Instance;

        public void Execute()
        {
            _rmdModeMgr.EnterTestLogicMode();
        }
    }
}
