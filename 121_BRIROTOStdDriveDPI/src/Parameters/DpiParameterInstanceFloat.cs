/*
 * Handles a drive parameter whose value is a DpiReal floating-point number: it formats values as
 * text, parses text into parameter data, checks values against the stored minimum and maximum, and
 * converts between internal and scaled forms. Parsing and conversion both end in
 * GetFullInternalData or GetFullScaledData, which wrap the value with a timestamp and display
 * text. ValidateScaled range-checks the value and then calls TryConvertScaledToInternal, so a
 * scaled value only passes if it can also be turned back into an internal one. Range checks read
 * the shared minimum and maximum under LockObject_2.
 */
using System;
using System.Globalization;
using BRIROTO.BasicObjects.Translator;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Direx;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using Entity = BRIROTO.DataModel.Entity;

namespace BRIROTO.StdDrive.DPI.Parameters
    {
    internal class DpiParameterInstanceFloat : DpiParameterInstance
        {
        /// <summary>
        /// Adds no state of its own; the owner class and parameter number go straight to the base
        /// instance.
        /// </summary>
        internal DpiParameterInstanceFloat(DpiParameterClass owner, ushort parNumber) : base(owner, parNumber) { }

		#region Value manipulation

        /// <summary>
        /// Uses the default ToString, so the current culture sets the decimal separator and no
        /// decimal-place limit from the descriptor is applied.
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

		/// <summary>
		/// Unlike the decimal overload, this rounds to the descriptor's decimal places, capped by
		/// the extended descriptor's floating-point maximum, and formats with the UI culture rather
		/// than the current culture.
		/// </summary>
		public override string GetScaledPrintedValue(double value)
			{
            return Math2.ToString(value, CultureInfo.CurrentUICulture, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals());
			}

		#endregion Value manipulation
        
		#region Validate value

        public override ResultInfo TryParseInternal(string internalString, out KindredData<DpiParameterData> internalData)
        {
            internalData = null;

            // The last read internal value serves as the template that parses the text, so parsing
            // follows that value's data type.
            ResultInfo operationResult = InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out DpiParameterData internalValue);
            if (!operationResult.IsSuccess)
                {
                // The header names the owner's port number and this parameter number; virtual
                // devices get the host wording.
                operationResult.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number);
                return operationResult;
                }
            // The parsed value is stamped with the current UTC time and marked as not a min/max
            // value.
            internalData = GetFullInternalData(internalValue, false, DateTime.UtcNow);
            return operationResult;
            }

        public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
            {
            scaledData = null;

            // Same steps as TryParseInternal, but the last read scaled value is the template and
            // the result is built as scaled data.
            ResultInfo operationResult = ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out DpiParameterData scaledValue);
            if (!operationResult.IsSuccess)
                {
                operationResult.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number);
                return operationResult;
                }
            scaledData = GetFullScaledData(scaledValue, false, DateTime.UtcNow);
            return operationResult;
            }

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value) // Checks if is integer and range
			{
            // A value whose data type differs from the descriptor's parameter type is rejected
            // before any comparison is made.
            if (value.DataType != Descriptor.ParameterType())
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Error, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, value.ToString()))));

            // Check maximum and minimum
            lock (LockObject_2)
                {
                // The bounds are inclusive: with a maximum of 100.0, a value of 100.0 passes and
                // 100.5 returns BeyondMax.
                if (value > m_InternalMaximum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMax, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number), string.Format(Resources.BeyondMax, value.ToString(), m_InternalMaximum.LastRead.Value_Data.ToString()))));
                // The maximum is tested first, so only a value at or below the maximum can reach
                // the BeyondMin result.
                if (value < m_InternalMinimum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMin, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number), string.Format(Resources.BeyondMin, value.ToString(), m_InternalMinimum.LastRead.Value_Data.ToString()))));
                }
            // On success the same value comes back unchanged, wrapped as a valid response.
            return new ValidateResponse<DpiParameterData>(value);
            }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalData)
            {
            // Stays null on every early return; it is only set once the conversion below runs.
            internalData = null;
            // Check value
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Error, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, scaledData.Value_Data.ToString()))));

            // Check maximum and minimum
            lock (LockObject_2)
                {
                // Compares against the scaled limits, not the internal ones, because the incoming
                // value is in scaled units.
                if (scaledData.Value_Data > m_ScaledMaximum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMax,
                                            new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number),
                                                                    string.Format(Resources.BeyondMax, scaledData.Value_Data.ToString(), m_ScaledMaximum.LastRead.Value_Data.ToString()))));
                if (scaledData.Value_Data < m_ScaledMinimum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(
                        new ValidateResultInfo(ValidateResult.BeyondMin, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.ParamHostOutOfRange_Header : Resources.ParamOutOfRange_Header, Owner.Port.Number, Number),
                                                string.Format(Resources.BeyondMin, scaledData.Value_Data.ToString(), m_ScaledMinimum.LastRead.Value_Data.ToString()))));
                }

            //check for the possibility of conversion errors
            ResultInfo conversionResult = TryConvertScaledToInternal(scaledData, false, out internalData);
            // A value inside the scaled range can still fail when it is unscaled, and that failure
            // is reported as a general Error carrying the conversion's message.
            if (!conversionResult.IsSuccess)
                {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Error, conversionResult.ErrorMessage));
                }

            // The caller gets the scaled value in the response and the converted internal value
            // through internalData.
            return new ValidateResponse<DpiParameterData>(scaledData.Value_Data);
            }
		#endregion Validate value

		#region Conversion

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
            {
            // The check comes before the DpiReal cast below, so a wrong type surfaces as an
            // ArgumentException and not as a cast failure.
            if (internalData.Value_Data.DataType != Descriptor.ParameterType())
                throw new ArgumentException("Cannot convert a value that is a different data type");

            // The multiplier, divisor, offset multiplier and offset addend are passed unchanged to
            // the DpiReal scaling call; the arithmetic happens there.
            GetScales_2(out ushort mult, out ushort div, out ushort offsetMult, out short offsetAdd);

            DpiParameterData scaledValue = ((DpiReal)internalData.Value_Data).ScaleValue(mult, div, offsetMult, offsetAdd, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals());
            // The scaled value keeps the timestamp of the internal value it came from, and this
            // path always reports success.
            scaledData = GetFullScaledData(scaledValue, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
            }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
            {
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
                throw new ArgumentException("Cannot convert a value that is a different data type");

            GetScales_2(out ushort mult, out ushort div, out ushort offsetMult, out short offsetAdd);

            // Unlike the forward direction, unscaling can fail; it is also given the decimal
            // places but not the floating-point maximum.
            ResultInfo operationResult = scaledData.Value_Data.TryUnscaleValue(mult, div, offsetMult, offsetAdd, Descriptor.GetDecimalPlaces(), out DpiParameterData valueInternal);
            if (!operationResult.IsSuccess)
                {
                // Set to null so the out parameter is assigned on the failure path too.
                internalData = null;
                return operationResult;
                }
            
            internalData = GetFullInternalData(valueInternal, isMinMax, scaledData.UtcTimeStamp);
            return operationResult;
            }

        public override KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
            {
            // The display text is built with the current culture and the same decimal-place limits
            // used for printing; isMinMax is taken but not used here.
            return new KindredData<DpiParameterData>(utcTime, internalValue, Math2.ToString(((DpiReal)internalValue).Value, CultureInfo.CurrentCulture, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals()), internalValue.Value_Real, internalValue.Value_Integer);
            }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
            {
            // Mirrors GetFullInternalData, so internal and scaled values get text and numeric
            // fields in the same way.
            return new KindredData<DpiParameterData>(utcTime, scaledValue, Math2.ToString(((DpiReal)scaledValue).Value, CultureInfo.CurrentCulture, Descriptor.GetDecimalPlaces(), ExtendedDescriptor.GetFPMaxDecimals()), scaledValue.Value_Real, scaledValue.Value_Integer);
            }
		#endregion Conversion
		}
    }
