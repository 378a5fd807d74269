/*
 * Range-checks the hour, minute and second of a real-time clock setting against inclusive bounds
 * kept as public constants. Each validator returns null when the value is in range. Otherwise it
 * returns a localized message, built from that field's resource format string filled with its
 * lower and upper bound.
 */
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.RTC
{
    public static class RealTimeClockValidator
    {
        public const int RTCHourMin = 0;
        public const int RTCHourMax = 23;
        public const int RTCMinutesMin = 0;
        public const int RTCMinutesMax = 59;
        public const int RTCSecondsMin = 0;
        public const int RTCSecondsMax = 59;

        public static string ValidateHour(int value)
        {
            // Both bounds are inclusive, so 0 and 23 return null, while -1 or 24 return the error
            // message.
            if ((value < RTCHourMin) || (value > RTCHourMax))
            {
                return string.Format(PresentationAndUIRes.RTCHoursValidationError, RTCHourMin, RTCHourMax);
            }
            return null;
        }
        public static string ValidateMinutes(int value)
        {
            if ((value < RTCMinutesMin) || (value > RTCMinutesMax))
            {
                return string.Format(PresentationAndUIRes.RTCMinutesValidationError, RTCMinutesMin, RTCMinutesMax);
            }
            return null;
        }
        public static string ValidateSeconds(int value)
        {
            if ((value < RTCSecondsMin) || (value > RTCSecondsMax))
            {
                return string.Format(PresentationAndUIRes.RTCSecondsValidationError, RTCSecondsMin, RTCSecondsMax);
            }
            return null;
        }
    }
}
