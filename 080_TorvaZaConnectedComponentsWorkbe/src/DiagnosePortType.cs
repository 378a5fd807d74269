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
    Invalid = 10,
    Network = 11,
    Faults = FaultDiagnose,
    Controller = ControllerDiagnose,
    Device = ControllerDiagnose,
    Fault = FaultDiagnose,
    Server = 16,
    Embedded = 17,
    MemoryModule = 18,
    MemBakModule = 19,
    EthernetPort = EthernetDiagnose,
    DeviceNetPort = DeviceNetDiagnose,
    USBPort = USBPortDiagnose,
    UsbPort = USBPortDiagnose,
    DNET = DeviceNetDiagnose,
    Serial_Serial = SerialPortDiagnose,
}
}
