using BRIROTO.StdDrive.DPI.Time;
using Xunit;

namespace DriveModels.Tests
{
    // J121.5: a drive clock value as it is shown.
    public class DpiTimeTests
    {
        [Fact]
        public void AClockValueShowsAsDateAndAnElapsedTimerAsDuration()
        {
            var clock = new DpiTimerValueData(DpiTimerType.RealTimeClock, 250, 7, 5, 13, 29, 2, 2024);
            Assert.Equal("2024-02-29 13:05:07.250", DpiTimerValueData.GetFormattedString(DpiTimerType.RealTimeClock, clock));

            var elapsed = new DpiTimerValueData(DpiTimerType.ElapsedTime, 0, 0, 0, 25, 0, 0, 0);
            Assert.Equal("1.01:00:00", DpiTimerValueData.GetFormattedString(DpiTimerType.ElapsedTime, elapsed));
        }

        [Fact]
        public void ADayPastTheMonthIsNoDate()
        {
            var clock = new DpiTimerValueData(DpiTimerType.RealTimeClock, 0, 0, 0, 0, 29, 2, 2023);
            Assert.False(DpiTimerValueData.ContainsValidData(clock));
            Assert.Equal(new System.DateTime(), clock.GetAsDateTime());
        }

        [Fact]
        public void DaylightTimeStartsOnTheRulesSunday()
        {
            // UTC-5, one daylight hour from the second Sunday of March to the first Sunday of November, 2:00.
            var rule = new DpiTimeZoneData(300, 11, 0, 1, 2, 0, 0, -60, 3, 0, 2, 2, 0, 0);
            // 1 March 2026 is a Sunday, so daylight time began on 8 March.
            var clock = new DpiTimerValueData(DpiTimerType.RealTimeClock, 0, 0, 0, 12, 10, 3, 2026);
            Assert.Equal(new System.DateTime(2026, 3, 10, 8, 0, 0), BRIROTO.StdDrive.DPI.DpiTime.AdjustForTimeZone(clock, rule));
        }
    }
}
