/*
 * Represents one drive feedback value as a parameter-like item that has limits and two views, raw
 * internal and scaled. LoadDefinitionData must run first: it stores the descriptor, works out the
 * minimum, maximum and default in both forms, and fills both value objects with zero placeholders.
 * SetLastRead then turns each raw 16-bit reading into internal and scaled data, caches it in the
 * two value objects and reports both to the caller's change list. Conversion, formatting, parsing
 * and range checks all read Descriptor for the parameter type and scale factors. Read, write and
 * online-read requests throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiFeedback : IDsiFeedback, IDsiParameterItem
    {
        /// <summary>
        /// Drive I/O owner; GetFullScaledData reads its RefFdbkDefinition timestamp, and parse
        /// errors quote its Port.
        /// </summary>
        private DsiDriveNetworkIo m_owner;
        /// <summary>
        /// The unscaled and scaled views each hold a reference back to this item and change only
        /// through SetLastRead calls made from this class.
        /// </summary>
        private DsiFeedbackInternalValue m_internalValue;
        private DsiFeedbackScaledValue m_scaledValue;
        public DsiFeedback(DsiDriveNetworkIo owner)
        {
            m_owner = owner;
            m_internalValue = new DsiFeedbackInternalValue(this);
            m_scaledValue = new DsiFeedbackScaledValue(this);
        }

        /// <summary>
        /// Descriptor is assigned before any conversion because GetFullInternalData and
        /// TryConvertInternalToScaled read its type and scale fields. The limits are converted in
        /// order, and the first failed conversion is returned at once, which leaves that limit and
        /// the later ones unchanged.
        /// </summary>
        internal ResultInfo LoadDefinitionData(DsiRefFdbkDefinitionData data)
        {
            Name = string.Empty;
            Units = data.FeedbackUnits;
            Descriptor = data.FeedbackDescriptor;

            ResultInfo result;

            // Limits get the DateTime.MinValue timestamp, the same marker the value objects carry
            // before any reading.
            KindredData<DsiInternalValue> minInternal = GetFullInternalData(new DsiInternalValue(data.FeedbackMinimum, Descriptor.ParameterType), DateTime.MinValue);
            KindredData<DsiScaledValue> minScaled;

            result = this.TryConvertInternalToScaled(minInternal, out minScaled);

            if (!result.IsSuccess)
                return result;

            MinimumInternalData = minInternal;
            MinimumScaledData = minScaled;

            KindredData<DsiInternalValue> maxInternal = GetFullInternalData(new DsiInternalValue(data.FeedbackMaximum, Descriptor.ParameterType), DateTime.MinValue);
            KindredData<DsiScaledValue> maxScaled;

            result = this.TryConvertInternalToScaled(maxInternal, out maxScaled);

            if (!result.IsSuccess)
                return result;

            MaximumInternalData = maxInternal;
            MaximumScaledData = maxScaled;

            KindredData<DsiInternalValue> defaultInternal = GetFullInternalData(new DsiInternalValue(data.FeedbackDefault, Descriptor.ParameterType), DateTime.MinValue);
            KindredData<DsiScaledValue> defaultScaled;

            result = this.TryConvertInternalToScaled(defaultInternal, out defaultScaled);

            if (!result.IsSuccess)
                return result;

            DefaultInternalData = defaultInternal;
            DefaultScaledData = defaultScaled;

            //load these up with dummy data. 
            this.m_internalValue.SetLastRead(new KindredData<DsiInternalValue>(DateTime.MinValue, new DsiInternalValue(0, data.FeedbackDescriptor.ParameterType), 0.ToString(),
                0, 0));

            // Built with the definition's type and divisor, unlike the constructor placeholder in
            // DsiFeedbackScaledValue, which uses UnsignedShort and divisor 1.
            DsiScaledValue rawScaledValue = new DsiScaledValue(0, data.FeedbackDescriptor.ParameterType, data.FeedbackDescriptor.ScaleDivisor);
            this.m_scaledValue.SetLastRead(new KindredData<DsiScaledValue>(DateTime.MinValue, rawScaledValue, rawScaledValue.ToString(), 0, 0));

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The cached values change only when conversion succeeds. Two entries, internal then
        /// scaled, are still appended to toReadSend in every case, and each carries the conversion
        /// result so the receiver can tell when an update failed.
        /// </summary>
        internal void SetLastRead(ushort lastRead, DateTime time, List<DataChangingDatum> toReadSend)
        {
            DsiInternalValue rawInternalValue = new DsiInternalValue(lastRead, Descriptor.ParameterType);
            KindredData<DsiInternalValue> kdInternal = GetFullInternalData(rawInternalValue, time);
            KindredData<DsiScaledValue> kdScaled = null;

            ResultInfo result = TryConvertInternalToScaled(kdInternal, out kdScaled);

            if (result.IsSuccess)
            {
                this.m_internalValue.SetLastRead(kdInternal);
                this.m_scaledValue.SetLastRead(kdScaled);
            }

            toReadSend.Add(new DataChangingDatum(kdInternal, this.InternalValue, result));
            toReadSend.Add(new DataChangingDatum(kdScaled, this.ScaledValue, result));
        }

        #region IDsiFeedback Members

        public IDsiDriveNetworkIo Owner
        {
            get { return m_owner; }
        }

        public IDsiFeedbackValue<DsiInternalValue> InternalValue
        {
            get { return m_internalValue; }
        }

        public IDsiFeedbackValue<DsiScaledValue> ScaledValue
        {
            get { return m_scaledValue; }
        }

        #endregion

        #region IDsiParameterItem Members

       

        /// <summary>
        /// Seen as a parameter item, this feedback has no parameter collection, so this returns
        /// null; the drive owner is reached through the public Owner.
        /// </summary>
        IDsiParameters IDsiParameterItem.Owner
        {
            get { return null; }
        }

        public DsiParameterDescriptor Descriptor { get; private set; }

        public string Name { get; private set; }

        public string Units { get; private set; }

        public ushort Number { get; private set; }

        /// <summary>
        /// The value is first cut to ushort and retagged with the descriptor's type, then scaled
        /// with the descriptor's base, multiplier, divisor and offset, keeping the input timestamp.
        /// The result is always success.
        /// </summary>
        public ResultInfo TryConvertInternalToScaled(KindredData<DsiInternalValue> internalData, out KindredData<DsiScaledValue> scaledData)
        {
            DsiInternalValue rawInternal = new DsiInternalValue((ushort)internalData.Value_Data.Value, Descriptor.ParameterType);

            DsiScaledValue rawScaled = rawInternal.ScaleValue(Descriptor.ScaleBase, Descriptor.ScaleMultiplier, Descriptor.ScaleDivisor, Descriptor.ScaleOffset);
            scaledData = GetFullScaledData(rawScaled, internalData.UtcTimeStamp);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// internalData is filled even when TryUnscaleValue fails, from whatever it produced, so
        /// callers must check the returned result before using the data.
        /// </summary>
        public ResultInfo TryConvertScaledToInternal(KindredData<DsiScaledValue> scaledData, out KindredData<DsiInternalValue> internalData)
        {
            DsiScaledValue rawScaled = new DsiScaledValue(scaledData.Value_Data.Value, Descriptor.ParameterType, Descriptor.ScaleDivisor);

            DsiInternalValue rawInternal;
            internalData = null;
            ResultInfo result = rawScaled.TryUnscaleValue(Descriptor.ScaleBase, Descriptor.ScaleMultiplier, Descriptor.ScaleDivisor, Descriptor.ScaleOffset, out rawInternal);

            internalData = GetFullInternalData(rawInternal, scaledData.UtcTimeStamp);

            return result;
        }

        /// <summary>
        /// Cuts the value to 16 bits and gives it the descriptor's type; the text is the typed
        /// value's own ToString, and both numbers come from its Value.
        /// </summary>
        public KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DateTime utcTime)
        {
            internalValue = new DsiInternalValue((ushort)internalValue.Value, Descriptor.ParameterType);

            return new KindredData<DsiInternalValue>(utcTime, internalValue, internalValue.ToString(), (double)internalValue.Value, (decimal)(long)internalValue.Value);
        }

        /// <summary>
        /// Unlike the overload above, the text and numbers come from the unsigned input itself, so
        /// for a signed parameter 65535 is printed as 65535.
        /// </summary>
        public KindredData<DsiInternalValue> GetFullInternalData(ushort internalValue, DateTime utcTime)
        {
            DsiInternalValue rawInternal = new DsiInternalValue(internalValue, Descriptor.ParameterType);

            return new KindredData<DsiInternalValue>(utcTime, rawInternal, internalValue.ToString(),
                (double)internalValue, (decimal)internalValue);
        }

        /// <summary>
        /// The printed text stays empty while the owner's RefFdbkDefinition still has the
        /// DateTime.MinValue timestamp. The decimal form goes through long and drops the fraction:
        /// 12.7 gives 12.7 as double and 12 as decimal.
        /// </summary>
        public KindredData<DsiScaledValue> GetFullScaledData(DsiScaledValue scaledValue, DateTime utcTime)
        {
            scaledValue = new DsiScaledValue(scaledValue.Value, Descriptor.ParameterType, Descriptor.ScaleDivisor);

            string printedValue = scaledValue.ToString();

            if (this.Owner.RefFdbkDefinition.LastRead.UtcTimeStamp == DateTime.MinValue)
                printedValue = string.Empty;


            return new KindredData<DsiScaledValue>(utcTime, scaledValue, printedValue,
                (double)scaledValue.Value, (decimal)(long)scaledValue.Value);
        }

        /// <summary>
        /// The text is the double's own ToString and is never blanked; the decimal form is again
        /// truncated through long.
        /// </summary>
        public KindredData<DsiScaledValue> GetFullScaledData(double scaledValue, DateTime utcTime)
        {

            DsiScaledValue rawScaled = new DsiScaledValue(scaledValue, Descriptor.ParameterType, Descriptor.ScaleDivisor);

            return new KindredData<DsiScaledValue>(utcTime, rawScaled, scaledValue.ToString(),
                scaledValue, (decimal)(long)scaledValue);
        }

        /// <summary>
        /// Set by LoadDefinitionData; the range checks below depend on these limits.
        /// </summary>
        public KindredData<DsiInternalValue> MinimumInternalData { get; private set; }

        public KindredData<DsiInternalValue> MaximumInternalData { get; private set; }

        public KindredData<DsiInternalValue> DefaultInternalData { get; private set; }

        public KindredData<DsiScaledValue> MinimumScaledData { get; private set; }

        public KindredData<DsiScaledValue> MaximumScaledData { get; private set; }

        public KindredData<DsiScaledValue> DefaultScaledData { get; private set; }


        #endregion

        #region IDsiParameterItem Members

        IDsiParameterValue<DsiInternalValue> IDsiParameterItem.InternalValue
        {
            get { return m_internalValue; }
        }

        IDsiParameterValue<DsiScaledValue> IDsiParameterItem.ScaledValue
        {
            get { return m_scaledValue; }
        }


        #endregion

        /// <summary>
        /// Checks the maximum first; a value equal to a limit passes.
        /// </summary>
        public ValidateResultInfo IsValueInRange(DsiInternalValue internalValue)
        {
            if (internalValue > MaximumInternalData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Above_Range,
                    new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                    string.Format(Resources.BeyondMax, internalValue.ToString(), MaximumInternalData.Value_Data.ToString())));
            }
            else if (internalValue < MinimumInternalData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Below_Range,
                    new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                    string.Format(Resources.BeyondMin, internalValue.ToString(), MinimumInternalData.Value_Data.ToString())));
            }

            return ValidateResultInfo.GetSuccessResult();
        }

        public ValidateResultInfo IsValueInRange(DsiScaledValue scaledValue)
        {
            if (scaledValue > MaximumScaledData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Above_Range,
                    new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                    string.Format(Resources.BeyondMax, scaledValue.ToString(), MaximumScaledData.Value_Data.ToString())));
            }
            else if (scaledValue < MinimumScaledData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Below_Range,
                    new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                    string.Format(Resources.BeyondMin, scaledValue.ToString(), MinimumScaledData.Value_Data.ToString())));
            }

            return ValidateResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Decimal reuses the timestamped overload. Hexadecimal and binary format the value cut to
        /// 16 bits, and all three stamp the current UTC time.
        /// </summary>
        public KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DpiParStrFormat format)
        {
            string sVal;
            switch (format)
            {
                case DpiParStrFormat.Decimal:
                    return this.GetFullInternalData(internalValue, DateTime.UtcNow);
                case DpiParStrFormat.Hexadecimal:
                    sVal = ((ushort)internalValue.Value).ToHexString();
                    break;
                case DpiParStrFormat.Binary:

                    sVal = ((ushort)internalValue.Value).ToBitString();

                    // Splits the bit string after its eighth character into two groups; Insert
                    // throws if the string is shorter than eight characters.
                    sVal = sVal.Insert(8, " ");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("format");
            }

            return new KindredData<DsiInternalValue>(DateTime.UtcNow, new DsiInternalValue(internalValue.Value, Descriptor.ParameterType), sVal,
                (double)internalValue.Value, (decimal)internalValue.Value);
        }

        /// <summary>
        /// On failure this returns an error result and leaves internalData null. The value is
        /// checked only against the 16-bit bounds of the parameter type, and it is stored as its
        /// unsigned bit pattern.
        /// </summary>
        public ResultInfo TryParseInternal(string internalString, DpiParStrFormat format, out KindredData<DsiInternalValue> internalData)
        {

            internalData = null;
            int signedValue;
            double internalValue;
            switch (format)
            {
                case DpiParStrFormat.Decimal:

                    //first try to parse it as an integer. If that fails, parse it as a double. 
                    if (!int.TryParse(internalString, out signedValue))
                    {
                        // A non-integer such as "12.9" keeps 12.9 for the range check but is
                        // truncated to 12 for the stored value.
                        if (!double.TryParse(internalString, out internalValue))
                        {
                            return new ResultInfo(CommonStrings.NotANumberError(internalString));
                        }

                        signedValue = (int)internalValue;
                    }
                    else
                    {
                        internalValue = signedValue;
                    }

                    break;
                case DpiParStrFormat.Hexadecimal:
                    try
                    {
                        // Bad digits, or a value too large for Int64, throw and are reported as
                        // not a number.
                        long val = Convert.ToInt64(internalString, 16);
                        // For signed parameters, a 16-bit pattern is read as two's complement:
                        // "FFFF" becomes -1 and "8000" becomes -32768. Larger values are kept as
                        // they are and fail the range check.
                        if (Descriptor.ParameterType == DsiParameterType.SignedShort && val >= 0 && val <= ushort.MaxValue)
                            val = (short)val;
                        internalValue = val;
                        signedValue = (int)val;
                    }
                    catch
                    {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString));
                    }
                    break;
                case DpiParStrFormat.Binary:

                    try
                    {
                        // Spaces are removed so the grouped text from the binary display format
                        // parses back.
                        string internalStringProcessed = internalString.Replace(" ", string.Empty);
                        long val = Convert.ToInt64(internalStringProcessed, 2);
                        if (Descriptor.ParameterType == DsiParameterType.SignedShort && val >= 0 && val <= ushort.MaxValue)
                            val = (short)val;
                        internalValue = val;
                        signedValue = (int)val;
                    }
                    catch
                    {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString));
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("format");
            }

            //validate their range
            int minValue;
            int maxValue;

            // Signed parameters accept -32768 to 32767, and all others 0 to 65535. The comparison
            // uses the double, so 65535.5 is rejected; the messages quote the loaded limits.
            if (Descriptor.ParameterType == DsiParameterType.SignedShort)
            {
                minValue = short.MinValue;
                maxValue = short.MaxValue;
            }
            else
            {
                minValue = ushort.MinValue;
                maxValue = ushort.MaxValue;
            }

            if (internalValue < minValue)
            {
                return new ResultInfo(new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, this.Owner.Port, this.Number),
                    string.Format(
                    Resources.BeyondMin, internalString, MinimumInternalData.Value_Data.ToString())));
            }

            if (internalValue > maxValue)
            {
                return new ResultInfo(new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, this.Owner.Port, this.Number), string.Format(
                    Resources.BeyondMax, internalString, MaximumInternalData.Value_Data.ToString())));
            }

            // Negative signed values are stored as their bit pattern: -1 becomes 65535, tagged
            // SignedShort.
            DsiInternalValue newInternalValue = new DsiInternalValue((ushort)signedValue, this.Descriptor.ParameterType);
            internalData = GetFullInternalData(newInternalValue, DateTime.UtcNow);

            return ResultInfo.GetSuccessResult();

        }


        #region IDsiParameterItem Members

        public IDsiOnlineReadFull OnlineReadFull
        {
            get { throw new NotSupportedException(); }
        }

        #endregion


        /// <summary>
        /// Has no effect; the value objects already throw on every write.
        /// </summary>
        public void WriteProtect(bool disableWrites, string reason)
        {
        }
    }
}
