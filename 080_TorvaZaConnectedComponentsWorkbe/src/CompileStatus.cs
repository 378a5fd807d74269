namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Tells whether the last compile still matches the project. The names the data model commits
  /// stand for these; Failed takes the next free value.
  /// </summary>
  public enum CompileStatus
  {
    UpToDate,
    NotUpToDate, Good,
    Failed,
    Passed = Good,
    Pass = Good,
    CompileOK = Good,
    Fail = Failed,
    CompileFailed = Failed,
    ModbusModified = NotUpToDate,
    CompileStatus_NotYetCompiled = NotUpToDate
  }
}
