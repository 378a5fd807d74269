namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Interface for CCW Build Manager
  /// </summary>
  public interface ICCWBuildManager
  {
    /// <summary>
    /// interface method BuildAll
    /// </summary>	
    bool BuildAll(object parent, string configName, IErrorTaskService errorTaskService, bool isDownloadProcess, ref int buildErrorNums, ref int buildWarningNums);
  }
}
