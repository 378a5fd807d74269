/*
 * Implements its enable interface as four network-enable value properties that callers can read
 * but only this class can set.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    class DpiTorrozaCommIoEnable : IDpiTorrozaCommIoEnable
    {
        public DpiTorrozaCommIoEnable()
        {
        }

        public IDpiTorrozaNetworkEnableValue IoConfig { get; private set; }

        public IDpiTorrozaNetworkEnableValue IoActual { get; private set; }

        public IDpiTorrozaNetworkEnableValue ToDriveMs { get; private set; }

        public IDpiTorrozaNetworkEnableValue ToNetworkMs { get; private set; }
    }
}
