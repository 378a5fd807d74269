/*
 * Flag bits for network capabilities that combine by OR, so 0x5 means NodeAddressWritable plus
 * DHCPEnableSupported.
 */
using System;

namespace BRIROTO.StdDrive.DPI.Router
{
	[FlagsAttribute]
	public enum DpiNetworkDescriptorOptions : ulong
	{
        None = 0,
        NodeAddressWritable    = 0x00000001,
        EtherNetIPSupported    = 0x00000002,
        DHCPEnableSupported    = 0x00000004,
        SwitchesActiveSupported = 0x00000008
	}
}
