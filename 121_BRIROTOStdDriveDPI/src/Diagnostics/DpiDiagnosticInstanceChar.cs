/*
 * Handles a diagnostic whose value is a single character. It parses text into internal or scaled
 * values, checks type and bounds, converts between the two forms and prints them. Conversion in
 * both directions uses the fixed arguments 1, 1, 1, 0 plus the descriptor's decimal places and
 * keeps the source timestamp. Scaled values print as a character when they are whole numbers from
 * 0 to 255; anything else prints as a number. ValidateScaled runs TryConvertScaledToInternal after
 * its bounds checks, so a scaled value is accepted only if it can also be unscaled.
 */
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using System;
using System.Globalization;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary>
    /// Objects of this class de-scale, scale, print, and parse for a simple single character value used by the drive.
    /// </summary>
    internal class DpiDiagnosticInstanceChar : DpiDiagnosticInstance
    {
        #region [ Constructors ]

        /// <summary>
        /// Adds no state of its own; owner and diagnostic number go straight to the base class.
        /// </summary>
        internal DpiDiagnosticInstanceChar(DpiDiagnosticClass owner, ushort diagNumber)
            : base(owner, diagNumber)
        {
        }

        #endregion

        #region [ Methods ]

        public override string GetInternalPrintedValue(decimal value)
        {
            // Internal values are always shown as numbers, never as characters; for example 65
            // prints as "65".
            return value.ToString();
        }

        public override string GetInternalPrintedValue(double value)
        {
            return value.ToString();
        }

        public override string GetScaledPrintedValue(decimal value)
        {
            // Only whole values in byte range become a character. For example, 65 passes and
            // decodes one byte through OtherEncoding.WestEurope, while 65.5 fails the truncate
            // test and 300 fails the range test, so both print as numbers.
            if (value == decimal.Truncate(value) && value >= 0 && value <= byte.MaxValue)
            {
                // BitConverter returns several bytes here, but only the first one is decoded and
                // only the first resulting char is used.
                return OtherEncoding.WestEurope.GetChars(BitConverter.GetBytes((byte)value), 0, 1)[0].ToString();
            }
            else
            {
                return value.ToString();
            }
        }

        public override string GetScaledPrintedValue(double value)
        {
            // Same rule as the decimal overload. NaN never equals its truncation, so it falls
            // through to the numeric text.
            if (value == Math.Truncate(value) && value >= 0 && value <= byte.MaxValue)
            {
                return OtherEncoding.WestEurope.GetChars(BitConverter.GetBytes((byte)value), 0, 1)[0].ToString();
            }
            else
            {
                return value.ToString();
            }
        }

        public override ResultInfo TryParseInternal(string internalString, out KindredData<DpiParameterData> internalData)
        {
            // Cleared first so that every failure path leaves the out value null.
            internalData = null;

            DpiParameterData newChar;
            // Parsing is delegated to the last-read internal data, so the new value takes that
            // data's type and the call relies on LastRead being present.
            ResultInfo result = InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out newChar);
            if (!result.IsSuccess)
            {
                // Keeps the parser's error body but replaces its header with the out-of-range
                // header, filled with the port number and diagnostic number. The host variant is
                // used for virtual devices.
                result.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }

            // Parsed values are not min/max values and are stamped with the current UTC time.
            internalData = GetFullInternalData(newChar, false, DateTime.UtcNow);
            return result;
        }

        public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
        {
            scaledData = null;

            DpiParameterData newChar;
            // Mirrors TryParseInternal, but uses the last-read scaled data as the parser.
            ResultInfo result = ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out newChar);
            if (!result.IsSuccess)
            {
                result.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }

            scaledData = GetFullScaledData(newChar, false, DateTime.UtcNow);
            return result;
        }

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            // Make sure it is the right data type
            if (value.DataType != Descriptor.ParameterType())
            {
                // The type check runs before any bounds check and outside the lock, and a mismatch
                // is reported as Illegal.
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Illegal, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, value.ToString()))));
            }

            // Both bounds are read through Current_Unlocked, so they are read while LockObject_2
            // is held.
            lock (LockObject_2)
            {
                // Now make sure it is in bounds
                if (value > m_InternalMaximum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Max, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number), string.Format(Resources.BeyondMax, value.ToString(), m_InternalMaximum.Current_Unlocked.Value_Data.ToString()))));
                }
                if (value < m_InternalMinimum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Min, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number), string.Format(Resources.BeyondMin, value.ToString(), m_InternalMinimum.Current_Unlocked.Value_Data.ToString()))));
                }
            }

            // It is good
            return new ValidateResponse<DpiParameterData>(value);
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> value, out KindredData<DpiParameterData> internalData)
        {
            internalData = null;
            // Make sure it is the right data type
            if (value.Value_Data.DataType != Descriptor.ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Illegal, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.NotInteger, value.ToString()))));
            }

            ResultInfo result;
            lock (LockObject_2)
            {
                // Now make sure it is in bounds
                if (value.Value_Data > m_ScaledMaximum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Max, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number), string.Format(Resources.BeyondMax, value.ToString(), m_ScaledMaximum.Current_Unlocked.Value_Data.ToString()))));
                }
                if (value.Value_Data < m_ScaledMinimum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Min, new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header : Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number), string.Format(Resources.BeyondMin, value.ToString(), m_ScaledMinimum.Current_Unlocked.Value_Data.ToString()))));
                }
            }

            // Bounds passing is not enough; the value must also unscale. That conversion also
            // fills the out internalData, and a conversion failure becomes an Illegal result
            // carrying the conversion's own message.
            result = TryConvertScaledToInternal(value, false, out internalData);
            if (!result.IsSuccess)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Illegal, result.ErrorMessage));
            }

            // It is good
            return new ValidateResponse<DpiParameterData>(value.Value_Data);
        }

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            if (internalData.Value_Data.DataType != Descriptor.ParameterType())
            {
                // A type mismatch throws instead of returning a failure result, so callers must
                // check the type first, as the validate methods do.
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }

            DpiParameterData newChar = internalData.Value_Data.ScaleValue(1, 1, 1, 0, Descriptor.GetDecimalPlaces());

            // The timestamp comes from the source data, so converting a value does not make it
            // look newly read.
            scaledData = GetFullScaledData(newChar, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }

            DpiParameterData newChar;
            // Unscaling can fail, unlike scaling; on failure its result is returned unchanged with
            // internalData null.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(1, 1, 1, 0, Descriptor.GetDecimalPlaces(), out newChar);
            if (!result.IsSuccess)
            {
                internalData = null;
                return result;
            }

            internalData = GetFullInternalData(newChar, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        public override KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            // The internal display text is the value's own ToString, alongside its real and
            // integer forms.
            return new KindredData<DpiParameterData>(utcTime, internalValue, internalValue.ToString(), internalValue.Value_Real, internalValue.Value_Integer);
        }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            // The cast assumes every scaled value is a DpiChar, so any other data type throws
            // InvalidCastException. The display text is the character itself rather than its
            // number.
            char theChar = ((DpiChar)scaledValue).Value;
            return new KindredData<DpiParameterData>(utcTime, scaledValue, theChar.ToString(CultureInfo.CurrentCulture), scaledValue.Value_Real, scaledValue.Value_Integer);
        }
        #endregion
    }
}
