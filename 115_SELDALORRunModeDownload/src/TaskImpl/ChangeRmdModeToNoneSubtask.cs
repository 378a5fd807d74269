using ZalveLia.ZalveLia5.Control.Iec61131;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.RunModeDownload.TaskImpl
{
  /// <summary>
  /// This class encapsulates change Rmd mode to "none"
  /// which is executed when Rmd functions are disabled or connection fails
  /// </summary>
  class ChangeRmdModeToNoneSubtask : IRmdExecutableTask
  {
    /// <summary>
    /// Uses the shared mode manager instance, so exiting here clears the mode for every user of it.
    /// </summary>
    private IRmdModeManager _rmdModeMgr = RmdModeManager.Instance;

    public void Execute()
    {
      _rmdModeMgr.ExitRmdMode();
    }
  }
}
