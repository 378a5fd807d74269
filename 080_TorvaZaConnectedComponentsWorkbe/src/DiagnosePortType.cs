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
    DeviceNetDiagnose,
    // Added for 136 (names its callers read): aliases where a member of the same meaning stands, else the next free values.
    DeviceNet = DeviceNetDiagnose,
    SerialPort = SerialPortDiagnose,
    Ethernet = EthernetDiagnose,
    Invalid = 7,
    Network = 8,
    Faults = FaultDiagnose,
    Controller = ControllerDiagnose,
    Device = ControllerDiagnose,
    Fault = FaultDiagnose,
    Server = 9,
    Embedded = 10,
    MemoryModule = 11,
    MemBakModule = 12,
    EthernetPort = EthernetDiagnose,
    DeviceNetPort = DeviceNetDiagnose,
    USBPort = USBPortDiagnose,
    UsbPort = USBPortDiagnose,
    DNET = DeviceNetDiagnose,
    Serial_Serial = SerialPortDiagnose,
}
}
