/*------------------------
PURPOSE:  A concrete implementation of a DPI diagnostic instance for a simple integer (decimal) value.
--------------------------*/
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.Drives.DPI;
using BRIROTO.DataModel.UseCommunication;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.AddIns.Edit;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary>
    /// Describes a diagnostic that holds a plain integer value. It parses text into values, prints
    /// them as bare numbers and checks them against internal or scaled limits. Parsing uses the
    /// type of the last value read as a template and then wraps the result with GetFullInternalData
    /// or GetFullScaledData. Validation checks the data type, then checks the current maximum and
    /// minimum while holding LockObject_2. ValidateScaled then also converts the value to its
    /// internal form. Conversion in both directions uses the factors from GetScales and the decimal
    /// places from the descriptor.
    /// </summary>
    class DpiDiagnosticInstanceInt : DpiDiagnosticInstance
    {
        internal DpiDiagnosticInstanceInt(DpiDiagnosticClass owner, ushort diagNumber)
            : base(owner, diagNumber)
        {
        }

        //overriding these versions of printing essentiall disables scaling
        public override string GetInternalPrintedValue(decimal value)
        {
            // Every printing overload returns the value's ToString unchanged, for both internal
            // and scaled values.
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

        private string GetOutOfRangeHeader()
        {
            IDpiModuleData module = Owner;
            // Chooses the host or the device form of the header and fills it with the port number
            // and this diagnostic's number.
            return string.Format(module.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, module.Port.Number, Number);
        }

        //internal
        public override ResultInfo TryParseInternal(string internalString, out KindredData<DpiParameterData> internalData)
        {
            // internalData is set to null first, so a failed parse always returns null data.
            internalData = null;

            DpiParameterData internalValue;
            // The last value read serves as a template, so the parsed value has the same
            // DpiParameterData type.
            ResultInfo result = InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out internalValue);
            if (result.IsSuccess == false)
            {
                // Parse errors keep their message but get this diagnostic's out-of-range header.
                result.ErrorMessage.Header = GetOutOfRangeHeader();
                return result;
            }
            internalData = GetFullInternalData(internalValue, false, DateTime.UtcNow);
            return result;
        }

        #region Scaling methods
        public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
        {
            scaledData = null;
            DpiParameterData scaledValue;
            // Same as internal parsing, but the scaled last value serves as the template.
            ResultInfo result = ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out scaledValue);
            if (result.IsSuccess == false)
            {
                result.ErrorMessage.Header = GetOutOfRangeHeader();
                return result;
            }
            scaledData = GetFullScaledData(scaledValue, false, DateTime.UtcNow);
            return result;
        }
        #endregion

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            //confirm correct data type
            if (value.DataType != ((DpiParameterDescriptor)Descriptor).ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Incompatible, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, value.ToString()))));
            }
            // The Current_Unlocked limits are read while holding LockObject_2, the lock the enum
            // subclass holds while rebuilding its table.
            lock (LockObject_2)
            {
                // Maximum is checked before minimum, so a value above the maximum reports
                // BeyondMax; the min check only runs if that one passes.
                if (value > m_InternalMaximum.Current_Unlocked.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMax, new ResultInfoErrorText(GetOutOfRangeHeader(), string.Format(Resources.BeyondMax, value.ToString(), m_InternalMaximum.Current_Unlocked.Value_Data.ToString()))));

                if (value < m_InternalMinimum.Current_Unlocked.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMin, new ResultInfoErrorText(GetOutOfRangeHeader(), string.Format(Resources.BeyondMin, value.ToString(), m_InternalMinimum.Current_Unlocked.Value_Data.ToString()))));
            }
            // On success, the same value is returned wrapped in a response.
            return new ValidateResponse<DpiParameterData>(value);
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> value, out KindredData<DpiParameterData> internalData)
        {
            // internalData stays null unless every check passes and the conversion succeeds.
            internalData = null;
            //confirm correct data type
            if (value.Value_Data.DataType != ((DpiParameterDescriptor)Descriptor).ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Incompatible, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, value.ToString()))));
            }

            lock (LockObject_2)
            {
                // The value is checked against the scaled limits, not the internal ones.
                if ((DpiParameterData)value > m_ScaledMaximum.Current_Unlocked.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMax, new ResultInfoErrorText(GetOutOfRangeHeader(), string.Format(Resources.BeyondMax, value.ToString(), m_ScaledMaximum.Current_Unlocked.Value_Data.ToString()))));

                if ((DpiParameterData)value < m_ScaledMinimum.Current_Unlocked.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.BeyondMin, new ResultInfoErrorText(GetOutOfRangeHeader(), string.Format(Resources.BeyondMin, value.ToString(), m_ScaledMinimum.Current_Unlocked.Value_Data.ToString()))));
            }

            // Converting to the internal form can still fail after the limits pass; that failure
            // is reported as Incompatible with the conversion's own message.
            ResultInfo res = TryConvertScaledToInternal(value, false, out internalData);
            if (res.IsSuccess == false)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Incompatible, res.ErrorMessage));
            }
            // The response carries the scaled value; the internal form is returned only through
            // internalData.
            return new ValidateResponse<DpiParameterData>((DpiParameterData)value);
        }

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            if (internalData.Value_Data.DataType != ((DpiParameterDescriptor)Descriptor).ParameterType())
            {
                throw new System.ArgumentException("Cannot convert a value that is a different data type");
            }

            // GetScales supplies the multiplier, divisor, base and offset used for scaling.
            ushort scaleMult, scaleDiv, scaleBase;
            Int16 scaleOffset;
            GetScales(out scaleMult, out scaleDiv, out scaleBase, out scaleOffset);

            // The descriptor's decimal places set the precision of the scaled result, which keeps
            // the internal value's timestamp.
            DpiParameterData value = internalData.Value_Data.ScaleValue(scaleMult, scaleDiv, scaleBase, scaleOffset, ((DpiParameterDescriptor)Descriptor).GetDecimalPlaces());
            scaledData = GetFullScaledData(value, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }
        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != ((DpiParameterDescriptor)Descriptor).ParameterType())
            {
                throw new System.ArgumentException("Cannot convert a value that is a different data type");
            }

            ushort scaleMult, scaleDiv, scaleBase;
            Int16 scaleOffset;
            GetScales(out scaleMult, out scaleDiv, out scaleBase, out scaleOffset);

            DpiParameterData value;
            // Undoes the scaling with the same factors; if this fails, internalData is set to
            // null.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(scaleMult, scaleDiv, scaleBase, scaleOffset, ((DpiParameterDescriptor)Descriptor).GetDecimalPlaces(), out value);
            if (result.IsSuccess == false)
            {
                internalData = null;
                return result;
            }
            internalData = GetFullInternalData(value, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        public override KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            // Bundles the timestamp, the value, its text, and its real and integer forms; isMinMax
            // does not change the text here.
            return new KindredData<DpiParameterData>(utcTime, internalValue, internalValue.ToString(), ((IKindredHelper)internalValue).Value_Real, ((IKindredHelper)internalValue).Value_Integer);
        }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            return new KindredData<DpiParameterData>(utcTime, scaledValue, scaledValue.ToString(), ((IKindredHelper)scaledValue).Value_Real, ((IKindredHelper)scaledValue).Value_Integer);
        }
    }
}
