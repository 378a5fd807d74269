/*
 * Checks a real-time clock setting for a date with a year in 2000..2098, a time of day within
 * range and a defined day of the week, unless every date and time field is zero.
 */
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class RealTimeClockValidator : CIPObjectValidator<RealTimeClock>
    {
        public RealTimeClockValidator(string tag) : base(tag) { }

        /// <summary>
        /// This constructor ignores the configuration attributes and leaves the tag empty.
        /// </summary>
        public RealTimeClockValidator(NameValueCollection attributes) : base(string.Empty) { }

        protected override void DoValidate(RealTimeClock objectToValidate, object currentTarget, string key, Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults valResults)
        {
            // An all-zero date and time is accepted without any check. A single non-zero field,
            // such as Seconds = 5 with everything else zero, runs the full validation, and the
            // zero year is then checked against the 2000..2098 range.
            if(objectToValidate.Year == 0 &&
                objectToValidate.Month == 0 &&
                objectToValidate.Day == 0 &&
                objectToValidate.Hours == 0 &&
                objectToValidate.Minutes == 0 &&
                objectToValidate.Seconds == 0)
            {
                return;
            }

            // Year, month and day go through one combined check, with years bounded to 2000..2098.
            ValidateYearMonthDayRange(valResults, currentTarget, "Year", "Month", "Day", objectToValidate.Year, objectToValidate.Month, objectToValidate.Day, 2098u, 2000u);

            ValidateRange(valResults, currentTarget, "Hour", objectToValidate.Hours, 23, 0);
            ValidateRange(valResults, currentTarget, "Mintue", objectToValidate.Minutes, 59, 0);
            ValidateRange(valResults, currentTarget, "Seconds", objectToValidate.Seconds, 59, 0);
            // The stored day-of-week value is checked against the RealTimeClock.eWeek enum.
            ValidateEnumValue(valResults, currentTarget, "DayOfWeek", objectToValidate.DayOfWeek, typeof(RealTimeClock.eWeek));
        }
    }
}
