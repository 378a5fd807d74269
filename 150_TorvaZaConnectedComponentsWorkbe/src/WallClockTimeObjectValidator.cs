/*
 * Checks the UTC and local clock readings of a wall-clock time object, using the same set of
 * bounds for each. The whole time value is checked against a fixed upper constant. Year, month and
 * day go through ValidateYearMonthDayRange with years 1 to 9999, followed by the hour, minute,
 * second and sub-second fields. Each failing field adds its own result to the shared collection.
 */
using System.Collections.Specialized;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Registered with Enterprise Library configuration as a custom validator.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class WallClockTimeObjectValidator : CIPObjectValidator<WallClockTimeObject>
    {
        public WallClockTimeObjectValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Attributes are unused, and the tag is empty.
        /// </summary>
        public WallClockTimeObjectValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        /// <summary>
        /// The UTC and local blocks run in that order and independently, so a bad UTC hour does not
        /// stop the local checks.
        /// </summary>
        protected override void DoValidate(WallClockTimeObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // UTC Time
            ValidateRange(valResults, currentTarget, "CurrentUTCTime", objectToValidate.CurrentUTCTime, 253402300799999L, 0L);
            // Year, month and day go to one helper together with three member names and the year
            // bounds 9999 and 1, maximum first.
            ValidateYearMonthDayRange(valResults, currentTarget, "CurrentUTCTimeYear", "CurrentUTCTimeMonth", "CurrentUTCTimeDay",
                objectToValidate.UTCYear, objectToValidate.UTCMonth, objectToValidate.UTCDay,
                9999u, 1u);
            // The clock fields are inclusive: hour 0 to 23, and minute and second 0 to 59, so a
            // second value of 60 is reported.
            ValidateRange(valResults, currentTarget, "UTCHour", objectToValidate.UTCHour, 23u, 0u);
            ValidateRange(valResults, currentTarget, "UTCMintue", objectToValidate.UTCMinute, 59u, 0u);
            ValidateRange(valResults, currentTarget, "UTCSecond", objectToValidate.UTCSecond, 59u, 0u);
            // The sub-second field allows 0 to 999999.
            ValidateRange(valResults, currentTarget, "UTCUSSecond", objectToValidate.UTCUSecond, 999999u, 0u);

            // Local time
            ValidateRange(valResults, currentTarget, "CurrentLocalTime", objectToValidate.CurrentLocalTime, 253402300799999L, 0L);
            // The local date uses the same helper and year bounds as the UTC date.
            ValidateYearMonthDayRange(valResults, currentTarget, "CurrentLocalTimeYear", "CurrentLocalTimeMonth", "CurrentLocalTimeDay",
                objectToValidate.LocalYear, objectToValidate.LocalMonth, objectToValidate.LocalDay,
                9999u, 1u);
            // The local hour, minute, second and sub-second limits repeat the UTC ones exactly.
            ValidateRange(valResults, currentTarget, "LocalHour", objectToValidate.LocalHour, 23u, 0u);
            ValidateRange(valResults, currentTarget, "LocalMintue", objectToValidate.LocalMinute, 59u, 0u);
            ValidateRange(valResults, currentTarget, "LocalSecond", objectToValidate.LocalSecond, 59u, 0u);
            ValidateRange(valResults, currentTarget, "LocalUSSecond", objectToValidate.LocalUSecond, 999999u, 0u);
        }
    }
}
