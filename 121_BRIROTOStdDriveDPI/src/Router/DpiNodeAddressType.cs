/*
 * Tells how a node address is encoded; 0 marks an invalid address.
 */
namespace BRIROTO.StdDrive.DPI.Router
{
    public enum DpiNodeAddressType : int
    {
        Invalid            = 0,
        SingleByteAddress  = 1,
        IPv4Address        = 2,
        IPv6Address        = 3
    }
}
