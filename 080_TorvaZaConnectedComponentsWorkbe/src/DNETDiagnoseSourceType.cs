namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Where DeviceNet diagnostics are read from; it is stored in DeviceNetDiagnoseSourceValue.
  /// </summary>
  public enum DNETDiagnoseSourceType
  {
    Default,
    Module
  }
}
