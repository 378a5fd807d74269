namespace SELDALOR.CustomControls.DNetScanNodeControl
{
    /// <summary>
    /// What a DeviceNet node address holds, as the scan node view shows it.
    /// </summary>
    public enum ScanStatusEnum
    {
        NoNode,
        NormalNode,
        ScannerNode,
        IOModule,
        NonIO
    }

    /// <summary>
    /// One node of a DeviceNet scan: its address and status.
    /// </summary>
    public class DNetScanNodeData
    {
        public int Address { get; set; }

        public ScanStatusEnum Status { get; set; }
    }
}
