/*
 * Validates the fields of an FB axis for the motion configuration tabs and builds the localized
 * error text shown when a field is out of range. The view models register the axis being edited
 * through SetCurrentFBAxis, and their GetValidationError override calls the one-argument Validate,
 * which dispatches on the view-model property name. Ranges, minimums and defaults are read from
 * SuperTDB.Instance.FBMotion on every call rather than cached. Soft-limit checks depend on each
 * other and on StepsPerRev and TravelPerRev, so a change to one field can change the result for
 * another.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    #region Using Directives
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800.Motion;    
    #endregion

    public static class FBAxisValidator
    {
        #region Instance Fields
        /// <summary>
        /// Axis shared by every caller of the one-argument Validate; it holds whichever axis was
        /// passed last to SetCurrentFBAxis.
        /// </summary>
        private static FBAxis currentFBAxis = null;
        /// <summary>
        /// Scratch bounds that the StepsPerRev and TravelPerRev checks overwrite and then use to
        /// format the message.
        /// </summary>
        private static double minValue = 0;
        private static double maxValue = 0;
        #endregion

        #region Public Methods  

        public static string Validate(string propertyName)
        {
            return Validate(currentFBAxis, propertyName);
        }

        /// <summary>
        /// Returns null when the value is acceptable or not checked, otherwise a localized message.
        /// The cases are view-model property names, such as StepsPerRevolution, not FBAxis property
        /// names.
        /// </summary>
        public static string Validate(FBAxis currentFBAxis, string propertyName)
        {
            // No axis registered yet means there is nothing to validate, so no error is reported.
            if (currentFBAxis == null)
            {
                return null;
            }

            // A paired axis reports no errors for any of these fields.
            if (currentFBAxis.PairingFlag == true)
            {
                return null;
            }

            switch (propertyName)
            {
                case "UserPositionUnit":
                    // An invalid unit gives a fixed message; a valid one falls through to the
                    // final return null.
                    if (!Validators.ValidateASCIIText(currentFBAxis.UserPositionUnit))
                    {
                        return PresentationAndUIRes.MotionAxisMotorLoadInvalidPosUnitMessage;
                    }

                    break;
                case "StepsPerRevolution":
                    return FBAxisValidator.ValidateFBAxisStepsPerRev(currentFBAxis.StepsPerRev);

                case "TravelPerRevolution":
                    return FBAxisValidator.ValidateFBAxisTravelPerRev(currentFBAxis, currentFBAxis.TravelPerRev);

                case "UpperSoftLimitValue":
                    return FBAxisValidator.ValidateFBAxisUpperLimits(currentFBAxis);

                case "LowerSoftLimitValue":
                    return FBAxisValidator.ValidateFBAxisLowerLimits(currentFBAxis);

                default:
                    return null;
            }

            return null;
        }

        public static string ValidateFBAxisStepsPerRev(double value)
        {
            // Bounds are refreshed on every call because the shared fields are also written by the
            // TravelPerRev check.
            minValue = SuperTDB.Instance.FBMotion._StepsPerRev.Min;
            maxValue = SuperTDB.Instance.FBMotion._StepsPerRev.Max;

            // The RangeValidator's own message is discarded; a non-null result only signals
            // failure, and the method's message is built from the metadata bounds instead.
            if (new RangeValidator(minValue, maxValue, value,
                                        string.Empty,
                                        string.Empty).Validate() != null)
            {
                return string.Format(PresentationAndUIRes.MotionFBAxisStepsperRevInvalidMessage, minValue, maxValue);
            }

            return null;
        }

        public static string ValidateFBAxisTravelPerRev(FBAxis fbAxis, double value)
        {
            minValue = SuperTDB.Instance.FBMotion._TravelPerRev.Min;
            maxValue = SuperTDB.Instance.FBMotion._TravelPerRev.Max;

            if (new RangeValidator(minValue, maxValue, value,
                                        string.Empty,
                                        string.Empty).Validate() != null)
            {
                // The unit is the third format argument, so the message can show it. fbAxis may be
                // null here, in which case an empty unit is used.
                return string.Format(PresentationAndUIRes.MotionFBAxisTravelperRevInvalidMessage, minValue, maxValue, fbAxis != null ? fbAxis.UserPositionUnit : string.Empty);
            }

            return null;
        }

        public static string ValidateMotionEngExecTime(ushort value)
        {
            // The bounds come from the MotionEngExecTimeMin and MotionEngExecTimeMax properties.
            IValueValidator validator = new RangeValidator(MotionEngExecTimeMin, MotionEngExecTimeMax, value, string.Empty, string.Empty);
            if (validator.Validate() != null)
            {
                // The message gives the bounds in milliseconds using the localized unit caption.
                string task300PeriodUnit = PresentationAndUIRes.MotionAxisMotorLoadMilliSecValue;
                return string.Format(PresentationAndUIRes.MotionEngExecutionInvalidCaption, MotionEngExecTimeMin, MotionEngExecTimeMax, task300PeriodUnit);
            }
            return null;
        }

        public static string ValidateFBAxisUpperLimits(FBAxis currentFBAxis)
        {
            // A disabled limit is never range-checked, whatever value it holds.
            if (currentFBAxis.UpperSoftLimitFlag == SoftwareLimitUse.Disabled)
            {
                return null;
            }

            return CreateValueValidator(currentFBAxis, "UpperSoftLimitValue").Validate();
        }

        public static string ValidateFBAxisLowerLimits(FBAxis currentFBAxis)
        {
            if (currentFBAxis.LowerSoftLimitFlag == SoftwareLimitUse.Disabled)
            {
                return null;
            }

            return CreateValueValidator(currentFBAxis, "LowerSoftLimitValue").Validate();
        }
        #endregion        

        #region Helpers
        /// <summary>
        /// Builds a LimitsRangeValidator for one soft limit. It passes the other limit as a bound
        /// only when that limit is enabled and lies within its own metadata range after scaling by
        /// the steps-per-travel ratio. Only the two soft-limit names produce a validator; any other
        /// name gives null.
        /// </summary>
        private static IValueValidator CreateValueValidator(FBAxis fbAxis, string propertyName)
        {
            string name = string.Empty;
            string displayValue = string.Empty;

            // This local hides the static maxValue field, so building a limit validator leaves the
            // shared field unchanged.
            double maxValue = -1;
            double? otherMin = null;
            double? otherMax = null;

            // Limits are entered in user units, and the metadata ranges are compared against
            // values multiplied by this ratio. For example, with a ratio of 200, a lower limit of
            // 2.5 is checked as 500.
            double stepsPerTravelRatio = FBAxisValidator.GetStepsPerTravelRatio(fbAxis);

            switch (propertyName)
            {
                case "UpperSoftLimitValue":
                    // The lower limit bounds the upper one only while it is enabled and itself
                    // valid; otherwise otherMin stays null.
                    if (fbAxis.LowerSoftLimitFlag == SoftwareLimitUse.Enabled)
                    {
                        if (Validators.ValidateValueRange(
                            SuperTDB.Instance.FBMotion._LowerSWLimValue.Min,
                            SuperTDB.Instance.FBMotion._LowerSWLimValue.Max,
                            fbAxis.LowerSWLimitValue * stepsPerTravelRatio))
                        {
                            otherMin = MathUtils.ConvertToDouble(fbAxis.LowerSWLimitValue);
                        }
                    }

                    double cipMotionMinValue = SuperTDB.Instance.FBMotion._UpperSWLimValue.Min;
                    maxValue = SuperTDB.Instance.FBMotion._UpperSWLimValue.Max;
                    name = PresentationAndUIRes.MotionAxisLimitsUpperSoftLimitCaption;
                    displayValue = fbAxis.UserPositionUnit;
                    // otherMax carries the upper limit's own value into the validator alongside
                    // the bounds.
                    otherMax = MathUtils.ConvertToDouble(fbAxis.UpperSWLimitValue);

                    return new MotionValidators.LimitsRangeValidator(
                        cipMotionMinValue, maxValue, otherMin, otherMax, name,
                        displayValue, stepsPerTravelRatio, MotionValidators.LimitsRangeValidator.LimitType.UpperLimit);
                case "LowerSoftLimitValue":
                    double motorMinValue = SuperTDB.Instance.FBMotion._LowerSWLimValue.Min;
                    maxValue = SuperTDB.Instance.FBMotion._LowerSWLimValue.Max;
                    // Mirror of the upper-limit case: a valid, enabled upper limit becomes
                    // otherMax, and otherMin carries the lower limit's own value.
                    if (fbAxis.UpperSoftLimitFlag == SoftwareLimitUse.Enabled)
                    {
                        if (Validators.ValidateValueRange(
                            SuperTDB.Instance.FBMotion._UpperSWLimValue.Min,
                            SuperTDB.Instance.FBMotion._UpperSWLimValue.Max,
                            fbAxis.UpperSWLimitValue * stepsPerTravelRatio))
                        {
                            otherMax = MathUtils.ConvertToDouble(fbAxis.UpperSWLimitValue);
                        }
                    }

                    name = PresentationAndUIRes.MotionAxisLimitsLowerSoftLimitCaption;
                    displayValue = fbAxis.UserPositionUnit;
                    otherMin = MathUtils.ConvertToDouble(fbAxis.LowerSWLimitValue);

                    return new MotionValidators.LimitsRangeValidator(
                           motorMinValue, maxValue, otherMin, otherMax, name,
                           displayValue, stepsPerTravelRatio, MotionValidators.LimitsRangeValidator.LimitType.LowerLimit);
            }

            return null;
        }

        /// <summary>
        /// Returns StepsPerRev divided by TravelPerRev when both are within their metadata ranges.
        /// When either is out of range, it falls back to the ratio of the metadata defaults, or to
        /// 1 if the default travel is zero. For example, 1000 steps per 5 units gives 200.
        /// </summary>
        public static double GetStepsPerTravelRatio(FBAxis fbAxis)
        {
            double motorStepsPerTravelRatio = 1;
            if (Validators.ValidateValueRange(SuperTDB.Instance.FBMotion._StepsPerRev.Min, SuperTDB.Instance.FBMotion._StepsPerRev.Max, (double)fbAxis.StepsPerRev) &&
                Validators.ValidateValueRange(SuperTDB.Instance.FBMotion._TravelPerRev.Min, SuperTDB.Instance.FBMotion._TravelPerRev.Max, (double)fbAxis.TravelPerRev))
            {
                motorStepsPerTravelRatio = (fbAxis.StepsPerRev / fbAxis.TravelPerRev);
            }
            else if (System.Convert.ToSingle(SuperTDB.Instance.FBMotion._TravelPerRev.Def) != 0)
            {
                motorStepsPerTravelRatio = (System.Convert.ToSingle(SuperTDB.Instance.FBMotion._StepsPerRev.Def) / System.Convert.ToSingle(SuperTDB.Instance.FBMotion._TravelPerRev.Def));
            }

            return motorStepsPerTravelRatio;
        }

        /// <summary>
        /// Must be called before the one-argument Validate can report anything; the base view
        /// model's SetFBAxis does this.
        /// </summary>
        public static void SetCurrentFBAxis(FBAxis fbAxis)
        {
            currentFBAxis = fbAxis;
        }

        public static FBAxis GetCurrentFBAxis()
        {
            return currentFBAxis;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Both bounds are read from the motion engine interval metadata each time they are
        /// accessed.
        /// </summary>
        public static int MotionEngExecTimeMin
        {
            get
            {
                return TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.SuperTDB.Instance.FBMotion._McEngInterval.Min;
            }
        }

        public static int MotionEngExecTimeMax
        {
            get
            {
                return TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.SuperTDB.Instance.FBMotion._McEngInterval.Max;
            }
        }
        #endregion
    }
}
