/*
 * Byte-backed alarm service codes: none, clear alarms, clear alarm queue.
 */
namespace BRIROTO.StdDrive.DPI.Alarms
{
	public enum DpiAlarmService : byte
	{
		None = 0x00,
		ClearAlarms = 0x01,
		ClearAlarmQueue = 0x02,
	}
}
