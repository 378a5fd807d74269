/*
 * Peer status values 0–3 in declared order: off, waiting, running, faulted.
 */
namespace BRIROTO.StdDrive.DPI.CommIo
{
    public enum DpiPeerStatus
    {
        Off,
        Waiting,
        Running,
        Faulted
    }
}
