namespace BRIROTO.StdDrive.DPI.Time
{
    /// <summary>
    /// Timer kinds; the value 2 is left undefined.
    /// </summary>
    public enum DpiTimerType : ushort
    {
        ElapsedTime  = 0,
        RealTimeClock = 1,
        SystemTime = 3,
        Unknown = 4,
        // Other names callers use: the real-time clock, written when the clock is set.
        RTC = RealTimeClock,
        Set_Time = RealTimeClock,
        System = SystemTime,
        // Names the alarm list reads: a tick counter is an elapsed time, an alarm's calendar time
        // a clock; DoubleData takes the next free value, assigned here.
        TickCounter = ElapsedTime,
        AlarmCalenderTime = RealTimeClock,
        DoubleData = 5
    }
}
