/*
 * Raises a synchronous RmdModeChange event that carries the mode read from the mode manager when
 * Execute runs. Both managers are taken when the subtask is constructed.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    internal class FireRmdModeChangeEventSubtask : IRmdExecutableTask
    {
        private IEventManager eventManager = RmdUtilities.GetRmdEventManager();
        private IRmdModeManager rmdModeManager = RmdModeManager.Instance;
        public void Execute()
        {
            eventManager.FireSync(RmdEventTypes.RmdModeChange, this, new RmdModeChangedEventArgs(rmdModeManager.GetMode()));
        }
    }

}
