/*
 * Peer I/O enable switch: 0 off, 1 on.
 */
namespace BRIROTO.StdDrive.DPI.CommIo
{
    public enum DpiTorrozaPeerIoEnable
    {
        Off = 0,
        On = 1
    }
}
