/*
 * One device timer, addressed by TimerInstance. Its texts are plain strings, while its value,
 * descriptor and clock bits are value objects whose Owner is an IDpiTimer; the timer itself
 * belongs to an IDpiTime.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Time
{
    public interface IDpiTimer
    {
        String TimerText { get; }

        IDpiTimerValue TimerValue { get; }

        IDpiTimerDescriptor TimerDescriptor { get; }

        String InternationalTimerText { get; }

        IDpiClockStatusBits ClockStatus { get; }

        IDpiClockOptionsBits ClockOptions { get; }

        IDpiClockOptionsEnableBits ClockEnableOptions { get; }

        IDpiTime Owner { get; }

        UInt16 TimerInstance { get; }

        DpiTimerType TimerType { get; }
    }
}
