namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Which diagnostic view was chosen; None is the default value.
  /// </summary>
  public enum DiagnosePortType
  {
    None,
    EthernetDiagnose,
    SerialPortDiagnose,
    USBPortDiagnose,
    FaultDiagnose,
    ControllerDiagnose,
    DeviceNetDiagnose
  }
}
