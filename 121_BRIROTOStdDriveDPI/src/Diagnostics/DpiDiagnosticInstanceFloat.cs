using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DeviceLogix;
using ElnoVan;
using System.Globalization;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{/// <summary>
    ///An object that describes the attributes of a Diagnostic for a DPI Faceplated device.
    ///It is designed to handle floating point parameters.
    ///</summary>
    internal class DpiDiagnosticInstanceFloat : DpiDiagnosticInstance
    {
        #region Initialization Methods

        /// <summary>
        /// Initializes a new instance of the DpiDiagnosticInstanceFloat class.
        /// </summary>
        /// <param name="owner">The module that is the owner of this diagnostic.</param>
        /// <param name="parNumber">The ParameterNumber that defines this class.</param>
        internal DpiDiagnosticInstanceFloat(DpiDiagnosticClass owner, UInt16 parNumber)
            : base(owner, parNumber) { }

        #endregion

        #region String Conversion Methods

        /// <summary>
        /// Gets the Internal Value in a printable value format.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>An object equivalent to ToString() to represent the object without any rounding or clamping beyond that used by DPILib.</returns>
        public override String GetInternalPrintedValue(Decimal value)
        {
            // Uses the current culture's default formatting with no fixed number of decimals.
            return (value.ToString());
        }

        /// <summary>
        /// Gets the Internal Value in a printable value format.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>An object equivalent to ToString() to represent the object without any rounding or clamping beyond that used by DPILib.</returns>
        public override String GetInternalPrintedValue(Double value)
        {
            // Uses the current culture's default formatting with no fixed number of decimals.
            return (value.ToString());
        }

        /// <summary>
        /// Gets the Scaled Value in a printable format.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>An object equivalent to ToString() to represent this object showing its scaled value including any rounding or clamping used by DPILib.</returns>
        public override String GetScaledPrintedValue(Decimal value)
        {
            // The decimal overload does not apply the descriptor's decimal places, unlike the
            // double overload below.
            return value.ToString();
        }

        /// <summary>
        /// Gets the Scaled Value in a printable format.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>An object equivalent to ToString() to represent this object showing its scaled value including any rounding or clamping used by DPILib.</returns>
        public override String GetScaledPrintedValue(Double value)
        {
            // Formats in the UI culture and is limited by the descriptor's decimal places and the
            // floating-point maximum decimals. This matches the text stored by GetFullScaledData.
            return Math2.ToString(value, CultureInfo.CurrentUICulture, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals());
        }

        /// <summary>
        /// Tries to Parse an Internal String.
        /// </summary>
        /// <param name="internalString">The string to convert into its internal value.</param>
        /// <param name="internalData">If conversion was Successful, the resulting value.</param>
        /// <returns>The result of the conversion.</returns>
        public override ResultInfo TryParseInternal(String internalString, out KindredData<DpiParameterData> internalData)
        {
            // Cleared first so that every failure path leaves the out value null.
            internalData = null;
            DpiParameterData value;

            //Attempt the conversion
            ResultInfo r = InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out value);
            // On failure the header of the returned error is replaced. It names the port and the
            // diagnostic number and uses the host wording when the owner is a virtual device.
            if (!(r.IsSuccess))
            {
                //Handle the returned error
                r.ErrorMessage.Header = String.Format(
                    Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header,
                    Owner.Port.Number,
                    Number);
                return r;
            }
            // A successful parse is stamped with the current UTC time and wrapped with its text
            // and numeric forms. No range validation is done here.
            internalData = GetFullInternalData(value, false, DateTime.UtcNow);
            return r;
        }

        /// <summary>
        /// Tries to Parse a Scaled String.
        /// </summary>
        /// <param name="scaledString">The string to convert into its scaled value.</param>
        /// <param name="scaledData">If conversion was Successful, the resulting value.</param>
        /// <returns>The result of the conversion.</returns>
        public override ResultInfo TryParseScaled(String scaledString, out KindredData<DpiParameterData> scaledData)
        {
            // Cleared first so that every failure path leaves the out value null.
            scaledData = null;
            DpiParameterData value;

            //Attempt the conversion
            ResultInfo r = ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out value);
            // Parsing goes through the data type of the last scaled read, so the input is
            // interpreted as that parameter's type. Failure gets the same port and number header
            // as the internal parse.
            if (!(r.IsSuccess))
            {
                //Handle the returned error
                r.ErrorMessage.Header = String.Format(
                    Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header,
                    Owner.Port.Number,
                    Number);
                return r;
            }
            // The parse result is not checked against the scaled limits. ValidateScaled is a
            // separate step.
            scaledData = GetFullScaledData(value, false, DateTime.UtcNow);
            return r;
        }
        #endregion

        #region Data Validation Methods

        /// <summary>
        /// Validates the passed DpiParameterValue against the Live-Runtime Limits for Internal Values.
        /// </summary>
        /// <param name="value">The DpiParameterValue to check.</param>
        /// <returns>The result of the verification.</returns>
        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            // A value whose data type differs from the parameter type fails fatally before any
            // limit is compared.
            if (value.DataType != Descriptor.ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.FatalError, 
                    new ResultInfoErrorText(Resources.IllegalValue_Header, String.Format(Resources.NotInteger, value.ToString()))));
            }
            
            //Check the Min and Max
            lock (LockObject_2)
            {
                // The maximum is checked before the minimum. If the limits ever cross, a value
                // above the maximum is reported as AboveMaximum even when it is also below the
                // minimum.
                if (value > m_InternalMaximum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.AboveMaximum,
                        new ResultInfoErrorText(String.Format(
                        Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header,
                        Owner.Port.Number,
                        Number),
                        String.Format(Resources.BeyondMax, value.ToString(), m_InternalMaximum.Current_Unlocked.Value_Data.ToString()))));
                }
                // Reached only when the value is not above the maximum. A value equal to either
                // limit passes, because both comparisons are strict.
                if (value < m_InternalMinimum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BelowMinimum,
                        new ResultInfoErrorText(String.Format(
                        Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header,
                        Owner.Port.Number,
                        Number),
                        String.Format(Resources.BeyondMin, value.ToString(), m_InternalMinimum.Current_Unlocked.Value_Data.ToString()))));
                }
            }

            return new ValidateResponse<DpiParameterData>(value);
        }

        /// <summary>
        /// Validates the passed DpiParameterValue against the Live-Runtime Limits for Scaled values.
        /// </summary>
        /// <param name="value">The DpiParameterValue to check.</param>
        /// <param name="internalData">The internal value converted from the scaled value, if successful.</param>
        /// <returns>The result of the verification.</returns>
        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> value, out KindredData<DpiParameterData> internalData)
        {
            internalData = null;
            // The type is checked on the wrapped data, not on the KindredData itself.
            if (value.Value_Data.DataType != Descriptor.ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.FatalError,
                    new ResultInfoErrorText(Resources.IllegalValue_Header, String.Format(Resources.NotInteger, value.ToString()))));
            }

            //Check the Min and Max
            lock (LockObject_2)
            {
                // The same ordered limit check is done on the scaled side, using the scaled limits
                // read under the same lock.
                if ((DpiParameterData)value > m_ScaledMaximum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.AboveMaximum,
                        new ResultInfoErrorText(String.Format(
                        Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header,
                        Owner.Port.Number,
                        Number),
                        String.Format(Resources.BeyondMax, value.ToString(), m_ScaledMaximum.Current_Unlocked.Value_Data.ToString()))));
                }
                if ((DpiParameterData)value < m_ScaledMinimum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BelowMinimum,
                        new ResultInfoErrorText(String.Format(
                        Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header,
                        Owner.Port.Number,
                        Number),
                        String.Format(Resources.BeyondMin, value.ToString(), m_ScaledMinimum.Current_Unlocked.Value_Data.ToString()))));
                }
            }
            //This has a one-to-one conversion internally to live, so add the internal here.
            ResultInfo r = TryConvertScaledToInternal(value, false, out internalData);
            if (!(r.IsSuccess))
            {
                // A conversion failure is reported as a fatal validation error and carries the
                // converter's own message.
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.FatalError, r.ErrorMessage)); 
            }


            // The original scaled value is returned when it passes. The converted internal value
            // reaches the caller only through internalData.
            return new ValidateResponse<DpiParameterData>((DpiParameterData)value);
        }
        #endregion

        #region External Conversion Methods
        /// <summary>
        /// Converts the internal value into the scaled value with rounding to the nearest value permitted by the Part.
        /// </summary>
        /// <param name="internalData">The internal value to convert.</param>
        /// <param name="isMinMax">Whether or not this is a Min or a Max (or a Grounding).</param>
        /// <param name="scaledData">The value after scaling is complete.</param>
        /// <returns>The result of the conversion.</returns>
        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            // A type mismatch is a programming error here, so it throws instead of returning a
            // failed ResultInfo as the parse methods do.
            if (internalData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }
            UInt16 multiplier;
            UInt16 divisor;
            UInt16 decimalPlaces;
            Int16 offset;
            GetScales(out multiplier, out divisor, out decimalPlaces, out offset);
            // The scaling factors from GetScales are applied to the raw real value. The result is
            // then shaped by the descriptor's decimal places and the floating-point maximum
            // decimals, so the scaled value may be rounded.
            DpiParameterData scaledverter = ((DpiReal)internalData.Value_Data).ScaleValue(multiplier, divisor, decimalPlaces, offset, 
                Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals());

            // The timestamp of the internal reading is kept instead of taking the current time.
            scaledData = GetFullScaledData(scaledverter, isMinMax, internalData.UtcTimeStamp);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Converts the scaled value into the internal value, if they currently perfectly match then the internal value will still result.
        /// </summary>
        /// <param name="scaledData">The scaled value to change.</param>
        /// <param name="isMinMax">Whether or not this is a Min or a Max (or a Grounding).</param>
        /// <param name="internalData">The value after unscaling is complete.</param>
        /// <returns>The Result of the conversion.</returns>
        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            // Same type guard as the internal-to-scaled direction. A mismatch throws instead of
            // producing a result.
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }
            UInt16 multiplier;
            UInt16 divisor;
            UInt16 decimalPlaces;
            Int16 offset;
            GetScales(out multiplier, out divisor, out decimalPlaces, out offset);

            DpiParameterData unscaleverter;
            // The inverse of the scaling in TryConvertInternalToScaled. Only the descriptor's
            // decimal places are passed here, not the floating-point maximum decimals. Unscaling
            // can fail, and failure is returned rather than thrown.
            ResultInfo r = scaledData.Value_Data.TryUnscaleValue(multiplier, divisor, decimalPlaces, offset, Descriptor.GetDecimalPlaces(), out unscaleverter);
            if (!(r.IsSuccess))
            {
                // On failure internalData stays null, so callers must check the result before
                // using it.
                internalData = null;
                return r;
            }
            // The scaled value's timestamp is carried over, so both representations of one reading
            // share the same time.
            internalData = GetFullInternalData(unscaleverter, isMinMax, scaledData.UtcTimeStamp);
            return r;
        }

        /// <summary>
        /// Gets the Full Representation of the Passed in value in its Internal-Type name (Internal). No Validation is performed on this data.
        /// </summary>
        /// <param name="internalValue">The internal type column to work with.</param>
        /// <param name="isMinMax">Whether or not this is a Min or a Max (or a Grounding).</param>
        /// <param name="utcTime">Time of the item to set.</param>
        /// <returns>The fully converted KindredData object.</returns>
        public override KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            // The display text is built from the real value as a double, using the UI culture and
            // the same decimal limits as the scaled text. The real and integer views come from
            // IKindredHelper on the same data. isMinMax is not used here.
            return new KindredData<DpiParameterData>(
                utcTime,
                internalValue,
                Math2.ToString((Double)((DpiReal)internalValue).Value, CultureInfo.CurrentUICulture, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals()),
                ((IKindredHelper)internalValue).Value_Real, 
                ((IKindredHelper)internalValue).Value_Integer);
        }

        /// <summary>
        /// Gets the Full Representation of the Passed in value in its Scaled-Type name (External). No Validation is performed on this data.
        /// </summary>
        /// <param name="scaledValue">The scaled type column to work with.</param>
        /// <param name="isMinMax">Whether or not this is a Min or a Max (or a Grounding).</param>
        /// <param name="utcTime">Time of the item to set.</param>
        /// <returns>The fully converted KindredData object.</returns>
        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            // Built the same way as GetFullInternalData, so internal and scaled data of one
            // parameter format identically. No limits are applied.
            return new KindredData<DpiParameterData>(
                utcTime,
                scaledValue,
                Math2.ToString((Double)((DpiReal)scaledValue).Value, CultureInfo.CurrentUICulture, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals()),
                ((IKindredHelper)scaledValue).Value_Real,
                ((IKindredHelper)scaledValue).Value_Integer);
        }
        #endregion
    }
}
