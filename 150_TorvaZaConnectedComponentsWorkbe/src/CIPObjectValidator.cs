using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Globalization = SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for CIPObject type.
    /// </summary>
    /// <typeparam name="T">The type to validate.</typeparam>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public abstract class CIPObjectValidator<T> : Validator<T>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public CIPObjectValidator(string tag) : base(string.Empty, tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">The config attributes.</param>
        public CIPObjectValidator(NameValueCollection attributes): base(string.Empty, string.Empty) { }

        /// <summary> default validation template.</summary>
        protected override string DefaultMessageTemplate
        {
            // Every call in this class passes its own formatted message, so the default template
            // is left empty.
            get { return string.Empty; }
        }

        /// <summary>
        /// This function is used for overriding.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The validation result.</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
        protected abstract override void DoValidate(T objectToValidate, object currentTarget, string key, ValidationResults valResults);

        /// <summary>
        /// Validates enum value.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The target to validate.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="type">The type of value.</param>
        protected virtual void ValidateEnumValue(ValidationResults valResults, object currentTarget, string memberName, Enum value, Type type)
        {
            // Enum.IsDefined accepts only a value that equals a declared member; an unnamed value,
            // including a combination of members, is reported.
            if (!Enum.IsDefined(type, value))
            {
                // The message gets the raw value and the enum type's short name, and the result is
                // logged against memberName.
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidEnumValueMsgTemplateMessage, value, type.Name), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for byte type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The target to validate.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, byte value, byte max, byte min)
        {
            // Both bounds are inclusive. Callers pass max before min, but the message lists min
            // before max.
            if (value < min || value > max)
            {
                // The member name appears both in the message text and as the key of the result.
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for ushort type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, ushort value, ushort max, ushort min)
        {
            // Inclusive range, with arguments in (value, max, min) order as in the other
            // overloads.
            if (value < min || value > max)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for short type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, short value, short max, short min)
        {
            // The short overload can take negative bounds. The check is inclusive at both ends.
            if (value < min || value > max)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for uint type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, uint value, uint max, uint min)
        {
            // Inclusive range for uint. A min of 0 makes only the upper bound matter.
            if (value < min || value > max)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for ulong type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The target to validate.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, ulong value, ulong max, ulong min)
        {
            // Inclusive range for ulong, with the same argument order as the other overloads.
            if (value < min || value > max)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for long type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, long value, long max, long min)
        {
            // Callers widen bit fields and small values to long, which makes this the overload
            // they reach.
            if (value < min || value > max)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for double type.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="memberName">The name of the value to validate.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        protected virtual void ValidateRange(ValidationResults valResults, object currentTarget, string memberName, double value, double max, double min)
        {
            // NaN fails both comparisons, so a NaN value logs nothing here.
            if (value < min || value > max)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberName, value, min, max), currentTarget, memberName);
            }
        }

        /// <summary>
        /// Range validation for Year/Month/DayOfMonth.
        /// </summary>
        /// <param name="valResults">The validation result.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="memberNameYear">Year part.</param>
        /// <param name="memberNameMonth">Month part.</param>
        /// <param name="memberNameDay">DayOfMonth part.</param>
        /// <param name="year">Member value for year.</param>
        /// <param name="month">Member value for month.</param>
        /// <param name="day">Day value.</param>
        /// <param name="maxYear">The maximum value of year.</param>
        /// <param name="minYear">The minimum value of year.</param>
        protected virtual void ValidateYearMonthDayRange(ValidationResults valResults, object currentTarget, string memberNameYear, string memberNameMonth, string memberNameDay, uint year, uint month, uint day, uint maxYear, uint minYear)
        {
            // The year is checked first. If it is out of range, the month and day are never
            // examined.
            if (year < minYear || year > maxYear)
            {
                this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberNameYear, year, minYear, maxYear), currentTarget, memberNameYear);
                // Returning here means an invalid year yields exactly one result, and that result
                // is against the year member.
                return;
            }

            // Leap year
            bool isLeapYear = ((year % 400 == 0) && (year % 3200 != 0)) || (year % 4 == 0 && year % 100 != 0 || (year % 3200 == 0 && year % 172800 == 0));
            // Day limits depend on the month. February's limit also depends on the leap-year flag
            // above.
            switch (month)
            {
                // February allows days 1 to 29 in a leap year and days 1 to 28 otherwise.
                case 2:
                    if (isLeapYear)
                    {
                        if (day < 1 || day > 29)
                        {
                            // Literal bounds 1 and 29 are placed into the same min/max message as
                            // the plain range checks.
                            this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberNameDay, day, 1, 29), currentTarget, memberNameDay);
                        }
                    }
                    else if (day < 1 || day > 28)
                    {
                        this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberNameDay, day, 1, 28), currentTarget, memberNameDay);
                    }

                    break;
                // Months with 31 days.
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    if (day < 1 || day > 31)
                    {
                        this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberNameDay, day, 1, 31), currentTarget, memberNameDay);
                    }

                    break;
                // Months with 30 days.
                case 4:
                case 6:
                case 9:
                case 11:
                    if (day < 1 || day > 30)
                    {
                        this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberNameDay, day, 1, 30), currentTarget, memberNameDay);
                    }

                    break;
                // Any month outside 1 to 12 is reported against the month member, and the day is
                // then left unchecked.
                default:
                    this.LogValidationResult(valResults, string.Format(Globalization.ValidationRes.CipObjectInvalidMaxMinValueMsgTemplateMessage, memberNameMonth, month, 1, 12), currentTarget, memberNameMonth);
                    break;
            }
        }

        /// <summary>
        /// Gets the message string for inconsistent members.
        /// </summary>
        /// <param name="member0name">The name of member0.</param>
        /// <param name="member0value">The value of member0.</param>
        /// <param name="member1name">The name of member1.</param>
        /// <param name="member1value">The value of member1.</param>
        /// <returns>Message for inconsistent members.</returns>
        protected string GetInconsistentMembersMessage(string member0name, object member0value, string member1name, object member1value)
        {
            // Used when two members are each valid alone but do not fit together. Both names and
            // both values go into the text.
            return string.Format(Globalization.ValidationRes.CipOjbectInconsistentMembersMsgTemplateMessage, member0name, member0value, member1name, member1value);
        }

        /// <summary>
        /// Gets the message string for invaild min/max values.
        /// </summary>
        /// <param name="member0name">The name of member0.</param>
        /// <param name="member0value">The value of member0.</param>
        /// <param name="member1name">The name of member1.</param>
        /// <param name="member1value">The value of member1.</param>
        /// <returns>Message for invalid min/max values.</returns>
        protected string GetInvalidMinMaxValueMessage(string member0name, object member0value, string member1name, object member1value)
        {
            // Used when a lower limit exceeds its upper limit. The first pair is the lower member
            // and the second is the upper member.
            return string.Format(Globalization.ValidationRes.CipObjectInvalidRangeValueMsgTemplateMessage, member0name, member0value, member1name, member1value);
        }
    }
}
