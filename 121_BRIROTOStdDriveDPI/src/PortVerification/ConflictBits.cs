/*
 * Holds the five conflict flag sets read from a port's verification object and their union, which
 * lets a caller test for any conflict with one value; all are fixed at construction.
 */
using BRIROTO.StdDrive.DPI.PeripheralPorts; 

namespace BRIROTO.StdDrive.DPI.PortVerification
{        
    public class ConflictBits
    {
        public PortBitFlags Conflicts { get; private set; }
        public PortBitFlags Changed { get; private set; }
        public PortBitFlags Incompatible { get; private set; }
        public PortBitFlags Broken { get; private set; }
        public PortBitFlags Duplicate { get; private set; }
        public PortBitFlags NvsCorrupt { get; private set; }

        public ConflictBits( PortBitFlags changed, PortBitFlags incompatible, PortBitFlags broken, PortBitFlags duplicate, PortBitFlags nvsCorrupt )
        {
            // Bitwise OR of the five sets: for example, changed 0x0001 and broken 0x0004 give
            // Conflicts 0x0005.
            Conflicts = changed | incompatible | broken | duplicate | nvsCorrupt;
            Changed = changed;
            Incompatible = incompatible;
            Broken = broken;
            Duplicate = duplicate;
            NvsCorrupt = nvsCorrupt;
        }
    }
}
