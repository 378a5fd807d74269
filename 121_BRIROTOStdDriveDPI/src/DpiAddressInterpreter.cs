/*
 * Picks the address format for a DPI node from the network descriptor flags and the data size in
 * bytes.
 */
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive;
using TELVEVIO.UTIL.MISC;
using BRIROTO.DataModel.GUI;
using BRIROTO.DataModel.Property;

namespace BRIROTO.StdDrive.DPI
{
    namespace Router
    {
        public static class DpiAddressInterpreter
        {
            public static DpiNodeAddressType AddressType(this DpiNetworkDescriptorOptions descriptor, byte dataSize)
            {
                if ((descriptor & DpiNetworkDescriptorOptions.EtherNetIPSupported)
                    == DpiNetworkDescriptorOptions.EtherNetIPSupported)
                {
                    // For example, with EtherNetIPSupported set, a size of 4 gives IPv4Address, 16
                    // gives IPv6Address, and 6 gives Invalid. Without the flag the size is ignored
                    // and SingleByteAddress is returned.
                    if (dataSize == 4)
                        return DpiNodeAddressType.IPv4Address;
                    else if (dataSize == 16)
                        return DpiNodeAddressType.IPv6Address;
                    else
                        return DpiNodeAddressType.Invalid;
                }
                else
                {
                    return DpiNodeAddressType.SingleByteAddress;
                }
            }

        }
    }
}
