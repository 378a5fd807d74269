/*
 * Exposes the firmware build as a readable ushort with integer formatting.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	public interface IDsiFirmwareBuild :
		IReadableValue<ushort>,
		IIntegerFormat
	{
		IDsiDeviceInfo Owner { get; }
	}
}
