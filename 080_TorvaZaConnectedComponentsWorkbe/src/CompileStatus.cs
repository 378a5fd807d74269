namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Tells whether the last compile still matches the project.
  /// </summary>
  public enum CompileStatus
  {
    UpToDate,
    NotUpToDate, Good
  }
}
