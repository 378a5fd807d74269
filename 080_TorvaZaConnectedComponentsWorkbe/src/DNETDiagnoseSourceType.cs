namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Where DeviceNet diagnostics are read from; it is stored in DeviceNetDiagnoseSourceValue.
  /// </summary>
  public enum DNETDiagnoseSourceType
  {
    Default,
    Module,
    // Added for 136 (names its callers read; no value given): the next free values.
    Online = 2,
    Offline = 3,
    DeviceListSourceType = 4,
}
}
