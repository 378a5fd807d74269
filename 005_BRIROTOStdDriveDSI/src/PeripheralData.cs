/*
 * Immutable record of one peripheral port, holding the port number, the load ratio and the port's
 * driver codes.
 */
using System;
using System.Collections.Generic;

using ElnoVan;

namespace BRIROTO.StdDrive.DSI.HostInfo
{
    public class PeripheralData
    {
        public byte Port { get; private set; }

        public UInt32 LoadRatio { get; private set; }

        public ReadOnlyHashSet<DsiDriverCode> DriverCodes { get; private set; }

        public PeripheralData(byte port, uint loadRatio, IEnumerable<DsiDriverCode> driverCodes)
        {
            this.Port = port;
            this.LoadRatio = loadRatio;
            // The codes are copied into a new HashSet, so duplicates collapse and later changes to
            // the source sequence do not show here.
            this.DriverCodes = new ReadOnlyHashSet<DsiDriverCode>(new HashSet<DsiDriverCode>(driverCodes));
        }
    }
}
