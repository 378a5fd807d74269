/*
 * Peer I/O enable codes: 0 off, 1 command reference, 2 custom.
 */
namespace BRIROTO.StdDrive.DPI.CommIo
{
    public enum DpiSiPeerIoEnable
    {
        Off = 0,
        CommandReference = 1,
        Custom = 2
    }
}
