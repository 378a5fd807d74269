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
    }
}
