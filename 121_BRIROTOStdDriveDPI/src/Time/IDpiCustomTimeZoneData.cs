using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    /// <summary> The user-defined time zone of the drive clock: read and written as a whole.</summary>
    public interface IDpiCustomTimeZoneData : IDpiTimeZoneData, IWritableValue<DpiTimeZoneData>
    {
    }
}
