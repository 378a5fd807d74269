/*
 * Handles a drive parameter held as an integer, whose scaled value is derived from the internal
 * one through four last-read factors: base, multiplier, divisor and offset. Strings are parsed by
 * the last-read internal or scaled value and validated against the descriptor's type and the
 * last-read limits. Values are converted both ways with ScaleValue and TryUnscaleValue, and each
 * conversion takes all four factors at once from GetScales. Results are wrapped by
 * GetFullInternalData or GetFullScaledData into KindredData holding timestamp, value, display text
 * and real and integer forms. LockObject_2 is taken both for the limit checks and for reading the
 * factors.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// Parameter instance for integer-typed parameters, overriding the printing, parsing,
    /// validation and conversion hooks of DpiParameterInstance.
    /// </summary>
    class DpiParameterInstanceInt : DpiParameterInstance
    {
        internal DpiParameterInstanceInt(DpiParameterClass owner, ushort parNumber) : base(owner, parNumber) { }

        /// <summary>
        /// The four scale factors as last read, taken under one lock so a conversion never mixes
        /// factors from two different reads.
        /// </summary>
        private void GetScales(out ushort baseScale, out ushort multiplier, out ushort divisor, out short offset)
        {
            lock (LockObject_2)
            {
                // The out values are filled in the order the converters pass them on to ScaleValue
                // and TryUnscaleValue: base, multiplier, divisor, offset.
                baseScale = m_Base.LastRead.Value_Data;
                multiplier = m_Multiplier.LastRead.Value_Data;
                divisor = m_Divisor.LastRead.Value_Data;
                offset = m_Offset.LastRead.Value_Data;
            }
        }

        #region Printed String Methods

        /// <summary>
        /// Integer parameters print numbers unchanged on both the internal and the scaled side; no
        /// value is rendered as a character.
        /// </summary>
        public override string GetInternalPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public override string GetInternalPrintedValue(double value)
        {
            return value.ToString();
        }

        public override string GetScaledPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public override string GetScaledPrintedValue(double value)
        {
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
        /// result is wrapped as scaled data.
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
        /// Range checks use the last-read scaled limits; the internal limits are not applied to the
        /// converted value. On success the scaled value is returned and its internal form comes
        /// back through internalData, which is null after any rejection.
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

            // Conversion runs after the lock is released and takes its own factor snapshot; a
            // failure is reported as an invalid-type rejection that carries the converter's error
            // message.
            ResultInfo convertResult = TryConvertScaledToInternal(scaledData, false, out internalData);
            if (!convertResult.IsSuccess)
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Rejected_InvalidType_Client, convertResult.ErrorMessage));

            return new ValidateResponse<DpiParameterData>(scaledData.Value_Data);
        }

        /// <summary>
        /// Data of any type other than the descriptor's throws ArgumentException. The scaled value
        /// is produced by ScaleValue from the four factors and the descriptor's decimal places, and
        /// the internal timestamp is carried into the scaled data.
        /// </summary>
        public override ResultInfo TryConvertInternalToScaled(
            KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            if (internalData.Value_Data.DataType != this.Descriptor.ParameterType())
                throw new ArgumentException("Cannot convert a value that is a different data type");
            ushort m1, m2, d1;
            short i1;
            // The snapshot is taken at call time, so the factors used are the ones current now,
            // not those in force at the value's timestamp.
            this.GetScales(out m1, out m2, out d1, out i1);
            DpiParameterData scaled = internalData.Value_Data.ScaleValue(m1, m2, d1, i1, Descriptor.GetDecimalPlaces());

            scaledData = GetFullScaledData(scaled, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Reverse of TryConvertInternalToScaled with one factor snapshot per call. The scaled
        /// value's timestamp is kept on success.
        /// </summary>
        public override ResultInfo TryConvertScaledToInternal(
            KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != this.Descriptor.ParameterType())
                throw new ArgumentException("Cannot convert a value that is a different data type");
            ushort m1, m2, d1;
            short i1;
            this.GetScales(out m1, out m2, out d1, out i1);

            DpiParameterData internalValue;
            // An unscale failure is returned as it is, with internalData set to null.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(m1, m2, d1, i1, Descriptor.GetDecimalPlaces(), out internalValue);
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

        /// <summary>
        /// Scaled display text is also the value's ToString, unlike the character parameter, which
        /// shows a character.
        /// </summary>
        public override KindredData<DpiParameterData> GetFullScaledData(
            DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            return new KindredData<DpiParameterData>(utcTime, scaledValue, scaledValue.ToString(),
                scaledValue.Value_Real, scaledValue.Value_Integer);
        }

        #endregion
    }
}
