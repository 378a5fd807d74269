/*
 * Peer config codes: 0 off, 1 command reference, 2–5 to drive A–D, 6–9 to network A–D.
 */
namespace BRIROTO.StdDrive.DPI.CommIo
{
    public enum DpiTorrozaIoPeerConfig
    {
        Off = 0,
        CommandReference = 1,
        ToDriveA = 2,
        ToDriveB = 3,
        ToDriveC = 4,
        ToDriveD = 5,
        ToNetworkA = 6,
        ToNetworkB = 7,
        ToNetworkC = 8,
        ToNetworkD = 9
    }
}
