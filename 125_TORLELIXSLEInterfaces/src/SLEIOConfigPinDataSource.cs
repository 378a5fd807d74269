/*
 * Option enums for muting, override, off-delay retrigger mode and time units, where several
 * members are second names for the same value.
 */
namespace TORLELIX.SLE.Interfaces
{
    public enum OverrideOptions
    {
        /// <summary>
        /// Enabled is set to 0, so Disabled is 1 and DCOverride equals Enabled.
        /// </summary>
        Enabled = 0,
        Disabled,
        // Override by DC inputs is the enabled override.
        DCOverride = Enabled
    }

    public enum FunctionBlockType
    {
        Muting,
        Override,
        SMF
    }

    public enum MuteType
    {
        TwoSensorTType,
        TwoSensorLType,
        FourSensor
    }

    public enum OFFDelayRetriggerableMode
    {
        Enabled,
        Disabled,
        Retriggerable = Enabled,
        NotRetriggerable = Disabled
    }

    public enum MutingLTypeTimeUnits : byte
    {
        Seconds,
        Minutes,
        Hours,
        Days,
        Second = Seconds,
        Minute = Minutes,
        Hour = Hours,
        Day = Days
    }
}
