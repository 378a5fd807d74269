/*
 * Exposes a 16-bit program checksum and a 32-bit NVSCRC as changing values, each also offered as
 * hex text.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	public interface IDsiProgramChecksum :
		IReadableValue<ushort>,
		IChangingValue<ushort>,
		IIntegerFormat
	{
		IDsiDeviceInfo Owner { get; }
		string AsHex { get; }
	}

	public interface IDsiNVSCRC :
		IReadableValue<uint>,
		IChangingValue<uint>,
		IIntegerFormat
	{
		IDsiDeviceInfo Owner { get; }
		string AsHex { get; }
	}
}
