/*
 * Checks motion-axis settings on a PTO object against the minimum and maximum limits in a shared
 * MotionTDB, and returns a localized error string or null. Callers first store the TDB, the PTO
 * and the current axis in static fields through the Set methods. The range properties, the
 * one-argument Validate and the RPM conversions all read those fields. Validate skips properties
 * that are currently inactive. CreateValueValidator then builds a validator for the named
 * property, sometimes capped by another property's value when that one validates cleanly, and that
 * validator produces the message. Soft limits use a nested validator that narrows each limit's
 * range by the opposite enabled limit, and axis names are checked against identifier rules.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    using System;
    using System.Text.RegularExpressions;

    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800.Motion;
    using static SELDALOR.Micro800.Motion.CIPMotion;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// Contains a set of validation methods for motion values
    /// </summary>
    public static class MotionValidators
    {
        #region Constants

        /// <summary>
        /// The maximum allowed length for an axis name (AXIS_1).
        /// </summary>
        public const int MAXIMUM_AXIS_NAME_LENGTH = 40;

        #endregion Constants

        #region Static and Constant Fields

        /// <summary>
        /// Shared by every caller and set through SetMotionTDB. The range properties,
        /// GetStepsPerTravelRatio and the RPM conversions read it without a null check, so it must
        /// be set before they run. Validate and ValidateMotionEngineProperty return null while it
        /// is unset.
        /// </summary>
        private static MotionTDB motionTDB;
        /// <summary>
        /// The PTO set by SetPTO. The one-argument Validate and both RPM conversions read this
        /// field, even when a different PTO is passed to the two-argument Validate.
        /// </summary>
        private static PTO pto;
        /// <summary>
        /// Axis stored by SetCurrentAxis and handed back unchanged by GetCurrentAxis.
        /// </summary>
        private static Axis cuurentAxis;

        #endregion Static and Constant Fields

        /// <summary>
        /// Represents the list of all error codes returned from the IEC61131 name validation routine
        /// </summary>
        public enum IEC61131NameErrors
        {
            /// <summary>
            /// The values are distinct bits so they can be OR-combined. ValidateIEC61131Name sets
            /// at most one of them per call, because its checks are exclusive branches.
            /// </summary>
            NameLengthZero = 0x01, 
            NameLengthExceeds40 = 0x02, 
            NameHasInvalidCharacters = 0x04
        }

        #region Public Properties

        /// <summary>
        /// Gets a value indicating the minimum Motion Engine Execution time interval. The value is in milli-seconds.
        /// </summary>
        public static int MotionEngExecTimeMin
        {
            // Reads straight from the stored TDB, so it throws NullReferenceException if
            // SetMotionTDB has not been called.
            get
            {
                return motionTDB._McEngInterval.Min;
            }
        }

        /// <summary>
        /// Gets a value indicating the maximum Motion Engine Execution time interval. The value is in milli-seconds.
        /// </summary>
        public static int MotionEngExecTimeMax
        {
            // Upper bound of the same interval that ValidateMotionEngineProperty checks for
            // "MotionEngExecTime".
            get
            {
                return motionTDB._McEngInterval.Max;
            }
        }

        /// <summary>
        /// Gets a value indicating the minimum Motor Direction Change Delay time interval. The value is in milli-seconds.
        /// </summary>
        public static int ChangeDelayTimeMin
        {
            // Same bounds that CreateValueValidator uses for "MotorDirectionChangeDelayTime".
            get
            {
                return motionTDB._Direction._ChangeDelay.Min;
            }
        }

        /// <summary>
        /// Gets a value indicating the maximum Motor Direction Change Delay time interval. The value is in milli-seconds.
        /// </summary>
        public static int ChangeDelayTimeMax
        {
            get
            {
                return motionTDB._Direction._ChangeDelay.Max;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Replaces the shared PTO for all later calls. It must be set before Validate(string),
        /// VelocityToRPM, RPMToVelocity, or the validation of any RPM property, because the RPM
        /// conversions read this field.
        /// </summary>
        public static void SetPTO(PTO _pto)
        {
            pto = _pto;
        }

        /// <summary>
        /// Stores the axis in shared static state; GetCurrentAxis returns the same reference until
        /// the next call.
        /// </summary>
        public static void SetCurrentAxis(Axis _axis)
        {
            cuurentAxis = _axis;
        }

        public static Axis GetCurrentAxis()
        {
            return cuurentAxis;
        }

        /// <summary>
        /// Sets the motion task data used for validation.
        /// </summary>
        /// <param name="_motionTDB">Motion Task data Class</param>
        public static void SetMotionTDB(MotionTDB _motionTDB)
        {
            // Overwrites the static limits, so every later validation and every range property
            // uses the new TDB.
            motionTDB = _motionTDB;
        }

        /// <summary>
        /// Gets the ratio of number of steps per revolution to travel per revolution.
        /// </summary>
        /// <param name="_pto">Input PTO instance.</param>
        /// <returns>Returns ratio of number of steps per revolution to travel per revolution. If _StepsPerRev or _TravelPerRev are not valid then returns 1 .</returns>
        public static double GetStepsPerTravelRatio(PTO _pto)
        {
            // 1 is kept when the PTO values are out of range and the TDB default travel is zero,
            // which avoids dividing by that zero.
            double ratio = 1;

            // Both PTO values must lie within their TDB ranges to be used. For example, 1000 steps
            // per revolution and 5 units of travel give a ratio of 200 steps per unit. _pto must
            // be non-null here.
            if (Validators.ValidateValueRange(motionTDB._StepsPerRev.Min, motionTDB._StepsPerRev.Max, _pto.StepsPerRev) && Validators.ValidateValueRange(motionTDB._TravelPerRev.Min, motionTDB._TravelPerRev.Max, _pto.TravelPerRev))
            {
                ratio = _pto.StepsPerRev / _pto.TravelPerRev;
            }
            else if (Convert.ToSingle(motionTDB._TravelPerRev.Def) != 0)
            {
                // Otherwise the TDB defaults give the ratio; for example, defaults of 200 steps
                // and 1 unit give 200.
                ratio = Convert.ToSingle(motionTDB._StepsPerRev.Def) / Convert.ToSingle(motionTDB._TravelPerRev.Def);
            }

            return ratio;
        }

        /// <summary>
        /// Checks one motion-engine setting by name. Only "MotionEngExecTime" is recognised; any
        /// other name, or an unset TDB, returns null, meaning no error.
        /// </summary>
        public static string ValidateMotionEngineProperty(string propertyName, int propertyValue)
        {
            string name = string.Empty;
            string unit = string.Empty;
            int min = -1;
            int max = -1;

            if (motionTDB == null)
            {
                return null;
            }

            if (propertyName == "MotionEngExecTime")
            {
                min = motionTDB._McEngInterval.Min;
                max = motionTDB._McEngInterval.Max;

                name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionEngineExecTimeCaption);
                unit = PresentationAndUIRes.MotionAxisMotorLoadMilliSecValue;
            }
            else
            {
                return null;
            }

            // Uses the five-argument RangeValidator constructor, which takes no steps-per-travel
            // ratio, unlike the PTO validators below.
            var validator = new RangeValidator(min, max, propertyValue, name, unit);
            return validator.Validate();
        }

        /// <summary>
        /// Validate a relevant PTO property against relevant TDB constants
        /// </summary>
        /// <param name="propertyName">Name of a PTO property</param>
        /// <returns>String containing a validation error, or null if no error</returns>
        public static string Validate(string propertyName)
        {
            // Uses the PTO from SetPTO. While none is set, the two-argument overload receives null
            // and reports no error.
            return Validate(pto, propertyName);
        }

        /// <summary>
        /// Validate a relevant PTO property against relevant TDB constants
        /// </summary>
        /// <param name="propertyName">Name of a PTO property</param>
        /// <param name="_pto">Reference to the PTO to validate against</param>
        /// <returns>String containing a validation error, or null if no error</returns>
        public static string Validate(PTO _pto, string propertyName)
        {
            // A missing TDB or PTO counts as nothing to check rather than as an error, so callers
            // get null.
            if (motionTDB == null || _pto == null)
            {
                return null;
            }

            // This switch only short-circuits properties that are inactive or need a text check.
            // Every other name, and each case here that breaks, goes on to CreateValueValidator.
            switch (propertyName)
            {
                case "UserPositionUnit":
                    // When ValidateASCIIText rejects the unit, a fixed message is returned;
                    // otherwise the unit returns null without any range check.
                    if (!Validators.ValidateASCIIText(_pto.UserPositionUnit))
                    {
                        return PresentationAndUIRes.MotionAxisMotorLoadInvalidPosUnitMessage;
                    }
                    return null;
                case "EStopVelocity":
                case "EStopVelocityRPM":
                case "EStopDeceleration":
                case "EStopJerk":
                    // Emergency-stop values are not checked while the stop type is fast stop. For
                    // any other stop type they go on to their range validators.
                    if (_pto.EmergencyStopStopType == EmergencyStopType.StopTypeFastStop)
                    {
                        return null;
                    }
                    break;
                case "UpperSoftLimitValue":
                    // A soft limit that is switched off is never range-checked, whatever value it
                    // holds.
                    if (_pto.UpperSWLimOn == SoftwareLimitUse.Off)
                    {
                        return null;
                    }
                    break;
                case "LowerSoftLimitValue":
                    if (_pto.LowerSWLimOn == SoftwareLimitUse.Off)
                    {
                        return null;
                    }
                    break;
            }
            // CreateValueValidator returns null for unknown property names, so an unrecognised
            // name gives no error here.
            var validator = CreateValueValidator(_pto, propertyName);
            return validator == null ? null : validator.Validate();
        }

        /// <summary>
        /// Returns the message for the first rule the name breaks, or null if the name is accepted.
        /// The rules are: empty, longer than MAXIMUM_AXIS_NAME_LENGTH, or not a valid identifier.
        /// The name must not be null, since Length is read first.
        /// </summary>
        public static string ValidateIEC61131Name(string name)
        {
            int nameErrorCode = 0;
            string errorMessage = null;
            if (name.Length == 0)
            {
                nameErrorCode |= Convert.ToInt32(IEC61131NameErrors.NameLengthZero);
                errorMessage = PresentationAndUIRes.MotionAxisConfigNameIsEmpty;
            }
            else if (name.Length > MAXIMUM_AXIS_NAME_LENGTH)
            {
                nameErrorCode |= Convert.ToInt32(IEC61131NameErrors.NameLengthExceeds40);
                errorMessage = PresentationAndUIRes.MotionAxisConfigNameLengthError;
            }
            else
            {
                // Case-insensitive: a letter or underscore followed by letters, digits or
                // underscores. For example, "Axis_1" passes, while "1Axis" and "Axis-1" fail.
                bool IsMatchingPattern = Regex.IsMatch(name, "^[a-z_]([a-z_]|[0-9])*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                // The pattern needs at least one character before the final underscore, so "Axis_"
                // matches and is rejected. A name that is only "_" does not match here and, having
                // passed the first pattern, is accepted.
                bool IsendingWithUnderscore = Regex.IsMatch(name, "^.+[_]$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                // Double underscores anywhere are rejected, for example "Axis__1", even though the
                // first pattern alone allows them.
                bool ContainsUndersSequence = name.Contains("__");
                if (ContainsUndersSequence || IsendingWithUnderscore || !IsMatchingPattern)
                {
                    nameErrorCode |= Convert.ToInt32(IEC61131NameErrors.NameHasInvalidCharacters);
                    errorMessage = PresentationAndUIRes.MotionAxisConfigNameInvalidChars;
                }
            }

            // A name that passes every check leaves errorMessage null.
            return errorMessage;
        }

        #endregion Public Methods

        #region Methods

        /// <summary>
        /// Create a relevant IValidator object for the property specified
        /// </summary>
        /// <param name="_pto">Target PTO to validate</param>
        /// <param name="propertyName">PTO property name</param>
        /// <returns>Returns IValidator object. May return null</returns>
        private static IValueValidator CreateValueValidator(PTO _pto, string propertyName)
        {
            string name = string.Empty;
            string unit = string.Empty;
            // -1 marks a value that no case set. secondaryMax stays -1 unless a capping property
            // validates, and that later decides which validator class is built.
            double min = -1, max = -1, value = -1, secondaryMax = -1;
            // Nullable bounds used only by the soft-limit cases. Null means the opposite limit
            // does not narrow the range.
            double? maxValue = null;
            double? minValue = null;

            string secondaryMaxName = string.Empty;

            // isActual stays false only for the direction delay, steps per revolution and travel
            // per revolution, and for those the ratio passed on is 0. isRPM asks the validator to
            // convert the bounds, value and cap to RPM.
            bool isActual = false;
            bool isRPM = false;

            // Computed once before the switch, so every case, including the soft limits, uses the
            // same steps-per-travel scale taken from the given PTO.
            double ratio = GetStepsPerTravelRatio(_pto);

            switch (propertyName)
            {
                case "MotorDirectionChangeDelayTime":
                    min = motionTDB._Direction._ChangeDelay.Min;
                    max = motionTDB._Direction._ChangeDelay.Max;
                    value = MathUtils.ConvertToDouble(_pto.DirectionChangeDelay);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisMotorLoadDirectionChangeDelayTimeCaption);
                    unit = PresentationAndUIRes.MotionAxisMotorLoadMilliSecValue;
                    break;
                case "StepsPerRevolution":
                    min = motionTDB._StepsPerRev.Min;
                    max = motionTDB._StepsPerRev.Max;
                    value = MathUtils.ConvertToDouble(_pto.StepsPerRev);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisMotorLoadPulsesPerRevCaption);
                    break;
                case "TravelPerRevolution":
                    min = motionTDB._TravelPerRev.Min;
                    max = motionTDB._TravelPerRev.Max;
                    value = MathUtils.ConvertToDouble(_pto.TravelPerRev);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisMotorLoadTravelPerRevCaption);
                    unit = _pto.UserPositionUnit;
                    break;
                case "StartStopVelocity":
                    min = motionTDB._OffsetVelocity.Min;
                    max = motionTDB._OffsetVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.OffsetVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsStartStopVelocityCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.MotionAxisMotorLoadSecValue);
                    // Validate is called recursively for MaxVelocity, whose case has no cap of its
                    // own, so the recursion stops after one level. Only when that call returns
                    // null or empty is the maximum velocity passed on as a second upper bound.
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxVelocity")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    }

                    isActual = true;
                    break;
                // Same bounds and value as StartStopVelocity, but isRPM has the validator convert
                // them, and the cap, to RPM. The conversion uses the travel per revolution of the
                // PTO set through SetPTO.
                case "StartStopVelocityRPM":
                    min = motionTDB._OffsetVelocity.Min;
                    max = motionTDB._OffsetVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.OffsetVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsStartStopVelocityCaption);
                    unit = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsRpmCaption);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxVelocity")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    }

                    isActual = true;
                    isRPM = true;
                    break;
                // MaxVelocity has no cap of its own. It is the cap that the start/stop, e-stop,
                // homing and creep velocities look up.
                case "MaxVelocity":
                    min = motionTDB._MaximumVelocity.Min;
                    max = motionTDB._MaximumVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.MotionAxisMotorLoadSecValue);
                    isActual = true;
                    break;
                case "MaxVelocityRPM":
                    min = motionTDB._MaximumVelocity.Min;
                    max = motionTDB._MaximumVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    unit = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsRpmCaption);
                    isActual = true;
                    isRPM = true;
                    break;
                // Also serves as the cap for HomingAcceleration, just as MaxDeceleration and
                // MaxJerk cap the homing deceleration and jerk.
                case "MaxAcceleration":
                    min = motionTDB._MaximumAcceleration.Min;
                    max = motionTDB._MaximumAcceleration.Max;
                    value = MathUtils.ConvertToDouble(_pto.MaximumAcceleration);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxAccelerationCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondSquareCaption);
                    isActual = true;
                    break;
                case "MaxDeceleration":
                    min = motionTDB._MaximumDecelaration.Min;
                    max = motionTDB._MaximumDecelaration.Max;
                    value = MathUtils.ConvertToDouble(_pto.MaximumDecelaration);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxDecelerationCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondSquareCaption);
                    isActual = true;
                    break;
                case "MaxJerk":
                    min = motionTDB._MaximumJerk.Min;
                    max = motionTDB._MaximumJerk.Max;
                    value = MathUtils.ConvertToDouble(_pto.MaximumJerk);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxJerkCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondCubeCaption);
                    isActual = true;
                    break;
                // Reached only when the stop type is not fast stop, since Validate returns earlier
                // otherwise. It is still capped by a maximum velocity that validates.
                case "EStopVelocity":
                    min = motionTDB._EmergencyStop._EOffsetVelocity.Min;
                    max = motionTDB._EmergencyStop._EOffsetVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.EmergencyStopEOffsetVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisEStopVelocityCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.MotionAxisMotorLoadSecValue);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxVelocity")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    }

                    isActual = true;
                    break;
                case "EStopVelocityRPM":
                    min = motionTDB._EmergencyStop._EOffsetVelocity.Min;
                    max = motionTDB._EmergencyStop._EOffsetVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.EmergencyStopEOffsetVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisEStopVelocityCaption);
                    unit = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsRpmCaption);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxVelocity")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    }

                    isActual = true;
                    isRPM = true;
                    break;
                case "EStopDeceleration":
                    min = motionTDB._EmergencyStop._Decelaration.Min;
                    max = motionTDB._EmergencyStop._Decelaration.Max;
                    value = MathUtils.ConvertToDouble(_pto.EmergencyStopDecelaration);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisEStopDecelerationCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondSquareCaption);
                    isActual = true;
                    break;
                case "EStopJerk":
                    min = motionTDB._EmergencyStop._Jerk.Min;
                    max = motionTDB._EmergencyStop._Jerk.Max;
                    value = MathUtils.ConvertToDouble(_pto.EmergencyStopJerk);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisEStopJerkCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondCubeCaption);
                    isActual = true;
                    break;
                case "HomingVelocity":
                    min = motionTDB._HomeVelocity.Min;
                    max = motionTDB._HomeVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.HomeVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisHomingVelocityCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.MotionAxisMotorLoadSecValue);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxVelocity")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    }

                    isActual = true;
                    break;
                case "HomingAcceleration":
                    min = motionTDB._HomeAcceleration.Min;
                    max = motionTDB._HomeAcceleration.Max;
                    value = MathUtils.ConvertToDouble(_pto.HomeAcceleration);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisHomingAccelerationCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondSquareCaption);
                    // Homing acceleration is capped by MaxAcceleration rather than by MaxVelocity,
                    // so the cap has the same unit as the value.
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxAcceleration")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumAcceleration);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxAccelerationCaption);
                    }

                    isActual = true;
                    break;
                case "HomingDeceleration":
                    min = motionTDB._HomeDecelaration.Min;
                    max = motionTDB._HomeDecelaration.Max;
                    value = MathUtils.ConvertToDouble(_pto.HomeDecelaration);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisHomingDecelerationCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondSquareCaption);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxDeceleration")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumDecelaration);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxDecelerationCaption);
                    }

                    isActual = true;
                    break;
                case "HomingJerk":
                    min = motionTDB._HomeJerk.Min;
                    max = motionTDB._HomeJerk.Max;
                    value = MathUtils.ConvertToDouble(_pto.HomeJerk);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisHomingJerkCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.SecondCubeCaption);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxJerk")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumJerk);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxJerkCaption);
                    }
                    isActual = true;
                    break;
                case "CreepVelocity":
                    min = motionTDB._HomeCreepVelocity.Min;
                    max = motionTDB._HomeCreepVelocity.Max;
                    value = MathUtils.ConvertToDouble(_pto.HomeCreepVelocity);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisHomingCreepVelocityCaption);
                    unit = string.Format("{0}/{1}", _pto.UserPositionUnit, PresentationAndUIRes.MotionAxisMotorLoadSecValue);
                    if (string.IsNullOrEmpty(Validate(_pto, "MaxVelocity")))
                    {
                        secondaryMax = MathUtils.ConvertToDouble(_pto.MaximumVelocity);
                        secondaryMaxName = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisDynamicsMaxVelocityCaption);
                    }

                    isActual = true;
                    break;
                // Home offset is checked only against its TDB range, with no cap from another
                // property.
                case "HomeOffset":
                    min = motionTDB._HomeOffset.Min;
                    max = motionTDB._HomeOffset.Max;
                    value = MathUtils.ConvertToDouble(_pto.HomeOffset);
                    name = Validators.GetFriendlyLabelName(PresentationAndUIRes.MotionAxisHomingHomeOffsetCaption);
                    unit = _pto.UserPositionUnit;
                    isActual = true;
                    break;
                // Returns directly instead of breaking, so the ratio is passed on unchanged and no
                // secondary cap applies.
                case "UpperSoftLimitValue":
                    // The lower limit narrows the upper limit's range only when it is switched on
                    // and, scaled by ratio, lies within the TDB lower-limit range. For example, a
                    // lower limit of 2.5 with a ratio of 200 is checked as 500.
                    if (_pto.LowerSWLimOn == SoftwareLimitUse.On)
                    {
                        if (Validators.ValidateValueRange(motionTDB._LowerSWLimValue.Min, motionTDB._LowerSWLimValue.Max, _pto.LowerSWLimValue * ratio))
                        {
                            minValue = MathUtils.ConvertToDouble(_pto.LowerSWLimValue);
                        }
                    }

                    min = motionTDB._UpperSWLimValue.Min;
                    max = motionTDB._UpperSWLimValue.Max;
                    name = PresentationAndUIRes.MotionAxisLimitsUpperSoftLimitCaption;
                    unit = _pto.UserPositionUnit;
                    isActual = true;
                    // Always set, so LimitsRangeValidator can read UpperValue.Value for an upper
                    // limit.
                    maxValue = MathUtils.ConvertToDouble(_pto.UpperSWLimValue);

                    return new LimitsRangeValidator(
                        min,
                        max,
                        minValue,
                        maxValue,
                        name,
                        unit,
                        ratio,
                        LimitsRangeValidator.LimitType.UpperLimit);

                // Mirror of the upper case: a switched-on upper limit within its scaled TDB range
                // becomes the ceiling for the lower limit.
                case "LowerSoftLimitValue":
                    min = motionTDB._LowerSWLimValue.Min;
                    max = motionTDB._LowerSWLimValue.Max;
                    if (_pto.UpperSWLimOn == SoftwareLimitUse.On)
                    {
                        if (Validators.ValidateValueRange(motionTDB._UpperSWLimValue.Min, motionTDB._UpperSWLimValue.Max, _pto.UpperSWLimValue * ratio))
                        {
                            maxValue = MathUtils.ConvertToDouble(_pto.UpperSWLimValue);
                        }
                    }

                    value = MathUtils.ConvertToDouble(_pto.LowerSWLimValue);
                    name = PresentationAndUIRes.MotionAxisLimitsLowerSoftLimitCaption;
                    unit = _pto.UserPositionUnit;
                    isActual = true;
                    // minValue always holds the lower limit here, and LimitsRangeValidator takes
                    // it as the value to check.
                    minValue = MathUtils.ConvertToDouble(_pto.LowerSWLimValue);
                    return new LimitsRangeValidator(
                        min,
                        max,
                        minValue,
                        maxValue,
                        name,
                        unit,
                        ratio,
                        LimitsRangeValidator.LimitType.LowerLimit); 
                // I/O assignments are not ranges, so IOConflictValidator receives the property
                // name and the PTO instead.
                case "DriveEnableOutput":
                case "InPositionInputInput":
                case "DriveReadyInput":
                case "HomeMarkerInputPort":
                    return new IOConflictValidator(propertyName, _pto);
                // Unknown names give null, which Validate turns into no error.
                default:
                    return null;
            }
            // Only the three cases that never set isActual reach this point with the ratio zeroed:
            // the direction delay, steps per revolution and travel per revolution.
            if (!isActual)
            {
                ratio = 0;
            }

            // A secondary cap exists only if the capping property validated; in that case the
            // cap-aware validator is built, otherwise the plain range validator.
            if (secondaryMax != -1)
            {
                return new MotionRangeValidatorWithSecondaryMax(
                           min,
                           max,
                           value,
                           name,
                           secondaryMax,
                           secondaryMaxName,
                           unit,
                           ratio,
                           isRPM);
            }

            return new MotionRangeValidator(
                min,
                max,
                value,
                name,
                unit,
                ratio,
                isRPM);
        }

        /// <summary>
        /// Range validator for one soft limit. The opposite limit, when given, tightens the range,
        /// and the bound taken from it is shown with the exclusive note.
        /// </summary>
        internal class LimitsRangeValidator : RangeValidator
        {
            public LimitType Type { get; set; }

            public double? UpperValue { get; set; }

            public double? LowerValue { get; set; }

            /// <summary>
            /// True once the opposite limit has replaced Min or Max. It drives both the exclusive
            /// note and the equal-limits message.
            /// </summary>
            private bool customRangeInEffect = false;

            /// <summary>
            /// Passes 0.0 as the value to the base and then sets Value from the limit being
            /// checked. The value for the chosen type must be non-null, since .Value is read.
            /// </summary>
            public LimitsRangeValidator(double min, double max, double? lowerValue, double? upperValue, string name, string unit, double ratio, LimitType limitType)
                : base(min, max, 0.0, name, unit, ratio)
            {
                this.UpperValue = upperValue;
                this.LowerValue = lowerValue;
                this.Type = limitType;

                if (limitType == LimitType.UpperLimit)
                {
                    this.Value = this.UpperValue.Value;

                    // A lower limit raises Min only when it is above the TDB minimum. For example,
                    // a TDB range of -1000 to 1000 and a lower limit of 10 give the upper limit a
                    // range of 10 to 1000.
                    if (this.LowerValue.HasValue && this.LowerValue.Value > this.Min)
                    {
                        this.Min = this.LowerValue.Value;
                        this.customRangeInEffect = true;
                    }
                }
                else if (limitType == LimitType.LowerLimit)
                {
                    this.Value = this.LowerValue.Value;

                    // Mirror case: an upper limit below the TDB maximum becomes Max for the lower
                    // limit.
                    if (this.UpperValue.HasValue && this.UpperValue.Value < this.Max)
                    {
                        this.Max = this.UpperValue.Value;
                        this.customRangeInEffect = true;
                    }
                }
            }

            public enum LimitType
            {
                UpperLimit,
                LowerLimit
            }

            /// <summary>
            /// Marks the maximum shown for a lower limit as exclusive when that maximum came from
            /// the upper limit; GetMinString does the same for an upper limit's minimum.
            /// </summary>
            protected override string GetMaxString()
            {
                if (this.Type == LimitType.LowerLimit && this.customRangeInEffect)
                {
                    return base.GetMaxString() + " (" + PresentationAndUIRes.MotionAxisLimitsWarningExclusive + ")";
                }
                else
                {
                    return base.GetMaxString();
                }
            }

            protected override string GetMinString()
            {
                if (this.Type == LimitType.UpperLimit && this.customRangeInEffect)
                {
                    return base.GetMinString() + " (" + PresentationAndUIRes.MotionAxisLimitsWarningExclusive + ")";
                }
                else
                {
                    return base.GetMinString();
                }
            }

            public override string Validate()
            {
                if (this.customRangeInEffect)
                {
                    // Equal limits, for example lower 10 and upper 10, get their own message
                    // before the base range check runs. The check happens only when the range was
                    // narrowed by the other limit.
                    if (this.UpperValue == this.LowerValue)
                    {
                        return this.GetEqualErrorMessage();
                    }
                    else
                    {
                        return base.Validate();
                    }
                }
                else
                {
                    return base.Validate();
                }
            }

            /// <summary>
            /// Formats the lower- or upper-limit warning resource with the min and max strings,
            /// including any exclusive note, and the unit.
            /// </summary>
            private string GetEqualErrorMessage()
            {
                return string.Format(
                    this.Type == LimitType.LowerLimit ? PresentationAndUIRes.MotionAxisLimitsLowerSoftLimitWarning : PresentationAndUIRes.MotionAxisLimitsUpperSoftLimitWarning,
                    this.GetMinString(),
                    this.GetMaxString(),
                    this.Unit);
            }
        }

        /// <summary>
        /// The base receives bounds and value in velocity units. For RPM fields they are converted
        /// after construction, so the base constructor sees the unconverted numbers.
        /// </summary>
        internal class MotionRangeValidator : RangeValidator
        {
            public MotionRangeValidator(double min, double max, double value, string name, string unit, double ratio, bool isRPM)
                : base(min, max, value, name, unit, ratio)
            {
                if (isRPM)
                {
                    this.Min = VelocityToRPM(this.Min);
                    this.Max = VelocityToRPM(this.Max);
                    this.Value = VelocityToRPM(this.Value);
                }
            }
        }

        /// <summary>
        /// Like MotionRangeValidator, but it also converts the secondary maximum, so the cap is in
        /// the same unit as the value.
        /// </summary>
        internal class MotionRangeValidatorWithSecondaryMax : RangeValidatorWithSecondaryMax
        {
            public MotionRangeValidatorWithSecondaryMax(double min, double max, double value, string name, double secondaryMax, string secondaryMaxName, string unit, double ratio, bool isRPM)
                : base(min, max, value, name, secondaryMax, secondaryMaxName, unit, ratio)
            {
                if (isRPM)
                {
                    this.Min = VelocityToRPM(this.Min);
                    this.Max = VelocityToRPM(this.Max);
                    this.Value = VelocityToRPM(this.Value);
                    this.SecondaryMax = VelocityToRPM(this.SecondaryMax);
                }
            }
        }

        /// <summary>
        /// Converts per-second velocity in user units to revolutions per minute, using the travel
        /// per revolution of the PTO set through SetPTO. For example, 10 units/s with 5 units per
        /// revolution gives 10 * 60 / 5 = 120 RPM.
        /// </summary>
        public static double VelocityToRPM(double velocity)
        {
            float travelPerRev = pto.TravelPerRev;
            // An out-of-range travel per revolution falls back to the TDB default.
            if (!Validators.ValidateValueRange(motionTDB._TravelPerRev.Min, motionTDB._TravelPerRev.Max, pto.TravelPerRev))
            {
                travelPerRev = Convert.ToSingle(motionTDB._TravelPerRev.Def);

                // A zero default becomes 1 so the fallback never divides by zero.
                if (travelPerRev == 0)
                {
                    travelPerRev = 1;
                }
            }

            return (velocity * 60) / MathUtils.ConvertToDouble(travelPerRev);
        }

        /// <summary>
        /// Inverse of VelocityToRPM, with the same fallback for travel per revolution. For example,
        /// 120 RPM with 5 units per revolution gives 120 * 5 / 60 = 10 units/s, returned as a
        /// float.
        /// </summary>
        public static float RPMToVelocity(float rpm)
        {
            float travelPerRev = pto.TravelPerRev;
            if (!Validators.ValidateValueRange(motionTDB._TravelPerRev.Min, motionTDB._TravelPerRev.Max, pto.TravelPerRev))
            {
                travelPerRev = Convert.ToSingle(motionTDB._TravelPerRev.Def);

                if (travelPerRev == 0)
                {
                    travelPerRev = 1;
                }
            }

            return Convert.ToSingle((MathUtils.ConvertToDouble(rpm) * travelPerRev) / 60);
        }

        #endregion Methods
    }
}
