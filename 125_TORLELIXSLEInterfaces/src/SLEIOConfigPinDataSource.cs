namespace TORLELIX.SLE.Interfaces
{
    public enum OverrideOptions
    {
        /// <summary>
        /// Enabled has the value 0, which is the default of the enum.
        /// </summary>
        Enabled = 0,
        Disabled
    }

    public enum FunctionBlockType
    {
        Muting,
        Override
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
        Disabled
    }

    /// <summary>
    /// Stored as a byte.
    /// </summary>
    public enum MutingLTypeTimeUnits : byte
    {
        Seconds,
        Minutes,
        Hours,
        Days
    }
}
