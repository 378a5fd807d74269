namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// The Ethernet protocol whose diagnostics are shown. The values are the next free ones, in
    /// the order the callers name them.
    /// </summary>
    public enum EthernetProtocolType
    {
        None,
        General,
        GeneralEthernet,
        EIP,
        Socket
    }
}
