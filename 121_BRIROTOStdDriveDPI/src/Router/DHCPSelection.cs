/*
 * Names three address-source choices, numbered 0, 1 and 2 in the order they are declared.
 */
namespace BRIROTO.StdDrive.DPI.Router 
{
	public enum DHCPSelection
	{
		Parameters = 0,
		BootP,
		DHCP,
	}
}
