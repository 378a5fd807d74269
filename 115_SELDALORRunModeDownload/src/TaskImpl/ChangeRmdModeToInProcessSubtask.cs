/*
 * Subtask that switches the shared RmdModeManager instance into RMD mode when executed, and does
 * nothing else.
 */
using SELDALOR.RunModeDownload;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    class ChangeRmdModeToInProcessSubtask : IRmdExecutableTask
    {
        public void Execute()
        {
            _rmdModeMgr.EnterRmdMode();
        }

        private IRmdModeManager _rmdModeMgr = RmdModeManager.Instance;
    }
}
