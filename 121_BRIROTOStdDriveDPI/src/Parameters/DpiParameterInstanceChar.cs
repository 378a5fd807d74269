/*
 * Handles a drive parameter whose scaled form is shown as a single character while both internal
 * and scaled values are numbers. Strings are parsed by the last-read internal or scaled value.
 * Values are checked against the descriptor's type and the last-read minimum and maximum, then
 * converted between internal and scaled with fixed factors instead of the last-read scale factors.
 * Every parsed or converted value is wrapped into KindredData by GetFullInternalData or
 * GetFullScaledData, which store timestamp, value, display text and real and integer forms. Only
 * the scaled display text is a character.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// Parameter instance for character-typed parameters, overriding the printing, parsing,
    /// validation and conversion hooks of DpiParameterInstance.
    /// </summary>
    class DpiParameterInstanceChar : DpiParameterInstance
    {
        internal DpiParameterInstanceChar(DpiParameterClass owner, ushort parNumber) : base(owner, parNumber) { }

        #region Printed String Methods

        /// <summary>
        /// Internal values print as plain numbers, with no character rendering.
        /// </summary>
        public override string GetInternalPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public override string GetInternalPrintedValue(double value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Only an integral value from 0 to 255 is shown as a character: it is cut to a byte and
        /// passed to BitConverter.GetBytes, and the first returned byte is decoded with
        /// OtherEncoding.WestEurope. Anything else falls back to number text, so 65.5 prints as
        /// "65.5" and 300 prints as "300".
        /// </summary>
        public override string GetScaledPrintedValue(decimal value)
        {
            if (value == decimal.Truncate(value) && value >= byte.MinValue && value <= byte.MaxValue)
                return OtherEncoding.WestEurope.GetChars(BitConverter.GetBytes((byte)value), 0, 1)[0].ToString();
            return value.ToString();
        }

        /// <summary>
        /// Same rule as the decimal overload; NaN fails the Math.Truncate equality and infinities
        /// fail the byte range check, so both print as number text.
        /// </summary>
        public override string GetScaledPrintedValue(double value)
        {
            if (value == Math.Truncate(value) && value >= byte.MinValue && value <= byte.MaxValue)
                return OtherEncoding.WestEurope.GetChars(BitConverter.GetBytes((byte)value), 0, 1)[0].ToString();
            return value.ToString();
        }

        #endregion

        #region Scaled and Internal Conversion Methods

        /// <summary>
        /// The last-read internal value does the parsing through its TryCreateFromString.
        /// internalData stays null when parsing fails.
        /// </summary>
        public override ResultInfo TryParseInternal(string internalString, out KindredData<DpiParameterData> internalData)
        {
            internalData = null;
            DpiParameterData value;
            ResultInfo result = InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out value);
            if (!result.IsSuccess)
            {
                // Only the header of the parser's error is replaced, naming the port and parameter
                // number with the host wording when the owner is a virtual device; the parser's
                // message body is kept.
                result.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }
            // A parsed string is stamped with the current UTC time, not the time of any read.
            internalData = GetFullInternalData(value, false, DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Same flow as TryParseInternal, but the last-read scaled value parses the string and the
        /// result is wrapped as scaled data, so its display text is the character.
        /// </summary>
        public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
        {
            scaledData = null;
            DpiParameterData value;
            ResultInfo result = ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out value);
            if (!result.IsSuccess)
            {
                result.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }
            scaledData = GetFullScaledData(value, false, DateTime.UtcNow);
            return result;
        }

        #endregion

        #region Parameter Validation Methods

        /// <summary>
        /// Checks run in a fixed order: data type against the descriptor, then maximum, then
        /// minimum, and the first failure is returned. Both bounds are inclusive, so a value equal
        /// to the last-read maximum or minimum passes.
        /// </summary>
        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            // A type mismatch is returned as a rejection here, while the conversion methods below
            // throw ArgumentException for the same case.
            if (value.DataType != this.Descriptor.ParameterType())
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_InvalidType_Client, 
                    new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, value.ToString()))));

            lock (LockObject_2) // Min. and Max. values need to be valid pair as set in DpiParamterClass.ClearValidMinMax
            {
                if (value > m_InternalMaximum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_AboveMax_Client,
                            new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number),
                            string.Format(Resources.BeyondMax, value.ToString(), m_InternalMaximum.LastRead.Value_Data.ToString()))));
                if (value < m_InternalMinimum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_BelowMin_Client,
                            new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number),
                            string.Format(Resources.BeyondMin, value.ToString(), m_InternalMinimum.LastRead.Value_Data.ToString()))));
            }

            return new ValidateResponse<DpiParameterData>(value);
        }

        /// <summary>
        /// Range checks use the last-read scaled limits, and only then is the value converted to
        /// internal form. On success the scaled value is returned and the internal form comes back
        /// through internalData, which is null after any rejection.
        /// </summary>
        public override ValidateResponse<DpiParameterData> ValidateScaled(
            KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalData)
        {
            internalData = null;
            if (scaledData.Value_Data.DataType != this.Descriptor.ParameterType())
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_InvalidType_Client, 
                    new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, scaledData.Value_Data.ToString()))));

            lock (LockObject_2) // Min. and Max. values need to be valid pair as set in DpiParamterClass.ClearValidMinMax
            {
                if (scaledData.Value_Data > m_ScaledMaximum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_AboveMax_Client,
                            new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number),
                            string.Format(Resources.BeyondMax, scaledData.Value_Data.ToString(), m_ScaledMaximum.LastRead.Value_Data.ToString()))));
                if (scaledData.Value_Data < m_ScaledMinimum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_BelowMin_Client, 
                            new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number),
                            string.Format(Resources.BeyondMin, scaledData.Value_Data.ToString(), m_ScaledMinimum.LastRead.Value_Data.ToString()))));
            }

            // Conversion runs after the lock is released; a failure is reported as an invalid-type
            // rejection that carries the converter's own error message.
            ResultInfo convertResult = TryConvertScaledToInternal(scaledData, false, out internalData);
            if (!convertResult.IsSuccess) 
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_InvalidType_Client, convertResult.ErrorMessage));

            return new ValidateResponse<DpiParameterData>(scaledData.Value_Data);
        }

        /// <summary>
        /// Data of any type other than the descriptor's throws ArgumentException. The fixed
        /// arguments 1, 1, 1 and 0 stand where DpiParameterInstanceInt passes the last-read base,
        /// multiplier, divisor and offset; the descriptor's decimal places are still passed, and
        /// the internal timestamp is carried into the scaled data.
        /// </summary>
        public override ResultInfo TryConvertInternalToScaled(
            KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            if (internalData.Value_Data.DataType != this.Descriptor.ParameterType())
                throw new ArgumentException("Cannot convert a value that is a different data type");
            DpiParameterData scaled = internalData.Value_Data.ScaleValue(1, 1, 1, 0, Descriptor.GetDecimalPlaces());

            scaledData = GetFullScaledData(scaled, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Reverse of TryConvertInternalToScaled with the same fixed arguments. An unscale failure
        /// is returned with internalData null, and success keeps the scaled value's timestamp.
        /// </summary>
        public override ResultInfo TryConvertScaledToInternal(
            KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != this.Descriptor.ParameterType())
                throw new ArgumentException("Cannot convert a value that is a different data type");

            DpiParameterData internalValue;
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(1, 1, 1, 0, Descriptor.GetDecimalPlaces(), out internalValue);
            if (!result.IsSuccess)
            {
                internalData = null;
                return result;
            }
            internalData = GetFullInternalData(internalValue, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        #endregion

        #region KindredData Conversion Methods

        /// <summary>
        /// Display text for internal data is the value's own ToString, stored beside its real and
        /// integer forms.
        /// </summary>
        public override KindredData<DpiParameterData> GetFullInternalData(
            DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            return new KindredData<DpiParameterData>(utcTime, internalValue, internalValue.ToString(), 
                internalValue.Value_Real, internalValue.Value_Integer);
        }

        public override KindredData<DpiParameterData> GetFullScaledData(
            DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            // The scaled value is cast to DpiChar and its Value character becomes the display
            // text, while the real and integer fields still hold the number.
            char theChar = ((DpiChar)scaledValue).Value;
            return new KindredData<DpiParameterData>(utcTime, scaledValue, theChar.ToString(),
                scaledValue.Value_Real, scaledValue.Value_Integer);
        }

        #endregion
    }
}
