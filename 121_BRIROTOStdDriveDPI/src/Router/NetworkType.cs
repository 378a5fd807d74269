namespace BRIROTO.StdDrive.DPI.Router 
{
	/// <summary>
	/// Network kind of the adapter; members after Unknown are implicitly numbered 1 to 3.
	/// </summary>
	public enum NetworkType : byte
	{
		Unknown = 0,
		EthernetIP,
		DeviceNet,
		ControlNet,
		// Other names callers use.
		Ethernet_IP = EthernetIP,
		ControlNET = ControlNet
	}
}
