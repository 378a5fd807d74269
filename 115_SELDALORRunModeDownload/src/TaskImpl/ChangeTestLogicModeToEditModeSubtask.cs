/*
 * Subtask whose Execute leaves test-logic mode through the RmdModeManager singleton taken when the
 * subtask is created.
 */
namespace SELDALOR.RunModeDownload.TaskImpl
{
    internal class ChangeTestLogicModeToEditModeSubtask : IRmdExecutableTask
    {
        private IRmdModeManager _rmdModeMgr = RmdModeManager.Instance;

        public void Execute()
        {
            _rmdModeMgr.ExitTestLogicMode();
        }
    }
}
