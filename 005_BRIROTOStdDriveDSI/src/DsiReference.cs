/*
 * Models a drive's reference value as a parameter-like item. It owns internal and scaled value
 * wrappers plus two preload holders, and converts between the raw 16-bit internal form and the
 * scaled form using the scale base, multiplier, divisor and offset of its DsiParameterDescriptor.
 * Initialize caches the node's command reference and initializes the wrappers. LoadDefinitionData
 * sets the descriptor and fills the minimum, maximum, default and preload in both forms. The
 * GetFull* helpers attach a time stamp and text, double and decimal forms. Parsing and formatting
 * support decimal, hexadecimal and binary text.
 */
namespace BRIROTO.StdDrive.DSI
{
using BRIROTO.StdDrive.DPI;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using System;


internal class DsiReference : IDsiReference, IDsiParameterItem
    {
    internal DsiDriveNetworkIo m_owner;
    public DsiReference(DsiDriveNetworkIo owner)
        {
        m_owner = owner;
        m_internalValue = new DsiReferenceInternalValue(this);
        m_scaledValue = new DsiReferenceScaledValue(this);

        // Until LoadDefinitionData runs, both preloads read as an unsigned zero; the scaled one
        // has a divisor of 1.
        m_preloadInternal = new DsiReferencePreload<DsiInternalValue>
            {
            Owner = this,
            LastRead = new KindredData<DsiInternalValue>(new DsiInternalValue(0, DsiParameterType.UnsignedShort))
            };
            
            m_preloadScaled = new DsiReferencePreload<DsiScaledValue>
            {
            Owner = this,
            LastRead = new KindredData<DsiScaledValue>(new DsiScaledValue(0, DsiParameterType.UnsignedShort, (ushort)1))
            };
        }

    internal DsiCommandReference CmdRef { get; private set; }
    /// <summary>
    /// The explicit cast throws InvalidCastException if the node's command reference is not a
    /// DsiCommandReference.
    /// </summary>
    internal void Initialize()
        {
        CmdRef = (DsiCommandReference)m_owner.Node.CommandReference;
        m_internalValue.Initialize();
        m_scaledValue.Initialize();
        }
    /// <summary>
    /// Name is cleared and every value built here is stamped DateTime.MinValue. The method returns
    /// at the first failed conversion, so bounds set before that point stay in place while later
    /// ones keep their old values.
    /// </summary>
    internal ResultInfo LoadDefinitionData(DsiRefFdbkDefinitionData data)
        {
        Name = string.Empty;

        Units = data.ReferenceUnits;
        Descriptor = data.ReferenceDescriptor; // Must come before returning values

        ResultInfo convertedResult;
        // Each raw bound is rebuilt with the descriptor's parameter type and then scaled.
        // internalMinimumData is reused in turn for the maximum, the default and the preload.
        KindredData<DsiInternalValue> internalMinimumData = GetFullInternalData(new DsiInternalValue(data.ReferenceMinimum, Descriptor.ParameterType), DateTime.MinValue);

        convertedResult = TryConvertInternalToScaled(internalMinimumData, out KindredData<DsiScaledValue> scaledMinimumData);
        if (convertedResult.IsSuccess == false)
            {
            return convertedResult;
            }
        MinimumInternalData = internalMinimumData;
        MinimumScaledData = scaledMinimumData;

        internalMinimumData = GetFullInternalData(new DsiInternalValue(data.ReferenceMaximum, Descriptor.ParameterType), DateTime.MinValue);
        convertedResult = TryConvertInternalToScaled(internalMinimumData, out scaledMinimumData);
        if (convertedResult.IsSuccess == false)
            {
            return convertedResult;
            }
        MaximumInternalData = internalMinimumData;
        MaximumScaledData = scaledMinimumData;

        internalMinimumData = GetFullInternalData(new DsiInternalValue(data.ReferenceDefault, Descriptor.ParameterType), DateTime.MinValue);
        convertedResult = TryConvertInternalToScaled(internalMinimumData, out scaledMinimumData);
        if (convertedResult.IsSuccess == false)
            {
            return convertedResult;
            }
        DefaultInternalData = internalMinimumData;
        DefaultScaledData = scaledMinimumData;

        // The internal value's last-written data is reset for the new parameter type and scale
        // divisor, after the default and before the preload.
        m_internalValue.ClearLastWritten(data.ReferenceDescriptor.ParameterType, data.ReferenceDescriptor.ScaleDivisor);


        internalMinimumData = GetFullInternalData(new DsiInternalValue(data.ReferencePreload, Descriptor.ParameterType), DateTime.MinValue);
        convertedResult = TryConvertInternalToScaled(internalMinimumData, out scaledMinimumData);
        if (convertedResult.IsSuccess == false)
            {
            return convertedResult;
            }
        // Replaces the zero preloads seeded in the constructor.
        m_preloadInternal.LastRead = internalMinimumData;
        m_preloadScaled.LastRead = scaledMinimumData;

        return ResultInfo.GetSuccessResult();
        }

    #region IDsiReference
    public IDsiDriveNetworkIo Owner
        {
        [System.Diagnostics.DebuggerStepThrough]
        get
            {
            return m_owner;
            }
        }

    DsiReferenceInternalValue m_internalValue;
    public IDsiReferenceValue<DsiInternalValue> InternalValue
        {
        [System.Diagnostics.DebuggerStepThrough]
        get
            {
            return m_internalValue;
            }
        }
    DsiReferenceScaledValue m_scaledValue;
    public IDsiReferenceValue<DsiScaledValue> ScaledValue
        {
        [System.Diagnostics.DebuggerStepThrough]
        get
            {
            return m_scaledValue;
            }
        }
    DsiReferencePreload<DsiInternalValue> m_preloadInternal;
    public IDsiReferencePreload<DsiInternalValue> PreloadInternalValue
        {
        [System.Diagnostics.DebuggerStepThrough]
        get
            {
            return m_preloadInternal;
            }
        }
        DsiReferencePreload<DsiScaledValue> m_preloadScaled; 
        public IDsiReferencePreload<DsiScaledValue> PreloadScaledValue
            {
            [System.Diagnostics.DebuggerStepThrough]
            get
                {
                return m_preloadScaled;
                }
        }
        #endregion
        #region IDsiParameterItem


        IDsiParameters IDsiParameterItem.Owner
            {
            get
                {
                //Not Needed, and there is no Dsi Parameters for Reference
                return null;
                }
            }

        public DsiParameterDescriptor Descriptor
            {
            get;
            private set;
            }

        public string Name
            {
            get;
            private set;
            }
        public string Units
            {
            get;
            private set;
            }
        public ushort Number
            {
            get;
            private set;
            }
        /// <summary>
        /// Depends on Descriptor, so it cannot work before LoadDefinitionData sets it. The value is
        /// narrowed to ushort, scaled with the descriptor's base, multiplier, divisor and offset,
        /// and keeps the input's time stamp. Every path that completes returns success, so a
        /// conversion failure surfaces as an exception.
        /// </summary>
        public ResultInfo TryConvertInternalToScaled(KindredData<DsiInternalValue> internalData, out KindredData<DsiScaledValue> scaledData)
            {
            DsiInternalValue readInternalConverterValue = new DsiInternalValue((ushort)internalData.Value_Data.Value, Descriptor.ParameterType);

            DsiScaledValue t;
            t = readInternalConverterValue.ScaleValue(Descriptor.ScaleBase, Descriptor.ScaleMultiplier, Descriptor.ScaleDivisor, Descriptor.ScaleOffset);

            scaledData = GetFullScaledData(t, internalData.UtcTimeStamp);

            return ResultInfo.GetSuccessResult();
            }
        /// <summary>
        /// Unlike the other direction, this passes back the result of TryUnscaleValue. internalData
        /// is built from t whatever that result is.
        /// </summary>
        public ResultInfo TryConvertScaledToInternal(KindredData<DsiScaledValue> scaledData, out KindredData<DsiInternalValue> internalData)
            {
            DsiScaledValue scaledValue = new DsiScaledValue(scaledData.Value_Data.Value, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            internalData = null;

            DsiInternalValue t;
            var result = scaledValue.TryUnscaleValue(Descriptor.ScaleBase, Descriptor.ScaleMultiplier, Descriptor.ScaleDivisor, Descriptor.ScaleOffset, out t);
            internalData = GetFullInternalData(t, scaledData.UtcTimeStamp);

            return result;
            }
        /// <summary>
        /// Re-creates the value with the descriptor's current parameter type, so a value carrying
        /// another type is normalised before wrapping.
        /// </summary>
        public KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DateTime utcTime)
            {
            internalValue = new DsiInternalValue((ushort)internalValue.Value, Descriptor.ParameterType);
            return new KindredData<DsiInternalValue>(utcTime, internalValue,
                ((object)internalValue).ToString(), (double)internalValue.Value, (decimal)(long)internalValue.Value);
            }
        public KindredData<DsiInternalValue> GetFullInternalData(ushort internalValue, DateTime utcTime)
            {
            DsiInternalValue value = new DsiInternalValue(internalValue, Descriptor.ParameterType);
            return new KindredData<DsiInternalValue>(utcTime, value, internalValue.ToString(), (double)internalValue, (decimal)(long)internalValue);
            }
        /// <summary>
        /// The decimal form goes through long and drops any fraction, while the double form keeps
        /// it.
        /// </summary>
        public KindredData<DsiScaledValue> GetFullScaledData(DsiScaledValue scaledValue, DateTime utcTime)
            {
            scaledValue = new DsiScaledValue(scaledValue.Value, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            return new KindredData<DsiScaledValue>(utcTime, scaledValue,
                ((object)scaledValue).ToString(), (double)scaledValue.Value, (decimal)(long)scaledValue.Value);
            }
        /// <summary>
        /// (decimal)(long) truncates toward zero, so 12.75 gets a decimal form of 12 while the
        /// double form stays 12.75. The text comes from double.ToString in the current culture.
        /// </summary>
        public KindredData<DsiScaledValue> GetFullScaledData(double scaledValue, DateTime utcTime)
            {
            DsiScaledValue value = new DsiScaledValue(scaledValue, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            return new KindredData<DsiScaledValue>(utcTime, value, scaledValue.ToString(), scaledValue, (decimal)(long)scaledValue);
            }

        /// <summary>
        /// These stay null until LoadDefinitionData reaches their step. IsValueInRange and the
        /// error text in TryParseInternal read them without a null check.
        /// </summary>
        public KindredData<DsiInternalValue> MinimumInternalData { get; private set; }
        public KindredData<DsiInternalValue> MaximumInternalData { get; private set; }
        public KindredData<DsiInternalValue> DefaultInternalData { get; private set; }
        public KindredData<DsiScaledValue> MinimumScaledData { get; private set; }
        public KindredData<DsiScaledValue> MaximumScaledData { get; private set; }
        public KindredData<DsiScaledValue> DefaultScaledData { get; private set; }


        /// <summary>
        /// These return the same wrapper objects as InternalValue and ScaledValue, so both views
        /// share state.
        /// </summary>
        IDsiParameterValue<DsiInternalValue> IDsiParameterItem.InternalValue
            {
            [System.Diagnostics.DebuggerStepThrough]
            get
                {
                return m_internalValue;
                }
            }
        IDsiParameterValue<DsiScaledValue> IDsiParameterItem.ScaledValue
            {
            [System.Diagnostics.DebuggerStepThrough]
            get
                {
                return m_scaledValue;
                }
            }


        #region IsValueInRange(DsiInternalValue internalValue)
        /// <summary>
        /// The maximum is checked before the minimum, using DsiInternalValue's comparison
        /// operators, so only one error is ever returned.
        /// </summary>
        public ValidateResultInfo IsValueInRange(DsiInternalValue internalValue)
            {
            if (internalValue > MaximumInternalData.Value_Data)
                {
                return new ValidateResultInfo(ValidateResult.Maximum, new ResultInfoErrorText(CommonStrings.Header_OutofRange(), String.Format(Properties.Resources.BeyondMax, internalValue.ToString(), MaximumInternalData.Value_Data.ToString())));
                }

            if (internalValue < MinimumInternalData.Value_Data)
                {
                return new ValidateResultInfo(ValidateResult.Minimum, new ResultInfoErrorText(CommonStrings.Header_OutofRange(), String.Format(Properties.Resources.BeyondMin, internalValue.ToString(), MinimumInternalData.Value_Data.ToString())));
                }
            return ValidateResultInfo.GetSuccessResult();
            }
        #endregion
        #region IsValueInRange(DsiScaledValue scaledValue)
        public ValidateResultInfo IsValueInRange(DsiScaledValue scaledValue)
            {
            if (scaledValue > MaximumScaledData.Value_Data)
                {
                return new ValidateResultInfo(ValidateResult.Maximum, new ResultInfoErrorText(CommonStrings.Header_OutofRange(), String.Format(Properties.Resources.BeyondMax, scaledValue.ToString(), MaximumScaledData.Value_Data.ToString())));
                }

            if (scaledValue < MinimumScaledData.Value_Data)
                {
                return new ValidateResultInfo(ValidateResult.Minimum, new ResultInfoErrorText(CommonStrings.Header_OutofRange(), String.Format(Properties.Resources.BeyondMin, scaledValue.ToString(), MinimumScaledData.Value_Data.ToString())));
                }
            return ValidateResultInfo.GetSuccessResult();

            }
        #endregion

        /// <summary>
        /// Decimal text comes from the time-stamped overload. Hexadecimal and binary text come from
        /// Math2; the binary string gets a space after its eighth character, which TryParseInternal
        /// strips again.
        /// </summary>
        public  KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DpiParStrFormat format)
            {
            string strData;
            switch (format)
                {
                case DpiParStrFormat.Decimal:
                    return GetFullInternalData(internalValue, DateTime.UtcNow);

                case DpiParStrFormat.Hexadecimal:
                    strData = Math2.ToHexString((ushort)internalValue.Value);
                    break;
                case DpiParStrFormat.Binary:
                    strData = Math2.ToBitString((ushort)internalValue.Value);
                    strData = strData.Insert(8, " ");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format));
                }
            return new KindredData<DsiInternalValue>(DateTime.UtcNow,
                new DsiInternalValue(internalValue.Value, Descriptor.ParameterType),
                strData, (double)internalValue.Value, (decimal)internalValue.Value);
            }

        /// <summary>
        /// The range check uses the full span of the parameter type: -32768..32767 for SignedShort,
        /// otherwise 0..65535. MinimumInternalData and MaximumInternalData only appear in the error
        /// text.
        /// </summary>
        public ResultInfo TryParseInternal(string internalString, DpiParStrFormat format, out KindredData<DsiInternalValue> internalData)
            {
            internalData = null;

            int iVal;
            double dVal;
            switch (format)
                {
                case DpiParStrFormat.Decimal:
                    // int is tried before double. "12.7" passes the range check as 12.7 and is
                    // stored truncated to 12.
                    if (int.TryParse(internalString, out iVal) == true)
                        {
                        dVal = (double)iVal;
                        }
                    else
                    if (double.TryParse(internalString, out dVal) == false)
                        {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString));
                        }
                    else
                        {
                        iVal = (int)dVal;
                        }
                    break;
                case DpiParStrFormat.Hexadecimal:
                    try
                        {
                        // For SignedShort, results from 0 to FFFF are folded into the signed
                        // range, so "FFFF" becomes -1 and passes, while other types keep 65535.
                        // "10000" (65536) is never folded and fails the maximum check.
                        var cValue = Convert.ToInt64(internalString, 16);
                        if (Descriptor.ParameterType == DsiParameterType.SignedShort && cValue >= 0 && cValue <= ushort.MaxValue)
                            cValue = (short)cValue;
                        dVal = (double)cValue;
                        iVal = (int)cValue;
                        }
                    catch
                        {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString));
                        }
                    break;
                case DpiParStrFormat.Binary:
                    try
                        {
                        // Spaces are removed first so grouped binary text parses back; the signed
                        // folding then matches the hexadecimal case.
                        var strData = internalString.Replace(" ", string.Empty);
                        var cValue = Convert.ToInt64(strData, 2);
                        if (Descriptor.ParameterType == DsiParameterType.SignedShort && cValue >= 0 && cValue <= ushort.MaxValue)
                            cValue = (short)cValue;
                        dVal = (double)cValue;
                        iVal = (int)cValue;
                        }
                    catch
                        {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString));
                        }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format));
                }

            int min;
            int max;
            if (Descriptor.ParameterType == DsiParameterType.SignedShort)
                {
                min = short.MinValue;
                max = short.MaxValue;
                }
            else
                {
                min = (int)ushort.MinValue;
                max = (int)ushort.MaxValue;
                }
            if (dVal < min)
                {

                return new ResultInfo(new ResultInfoErrorText(String.Format(Properties.Resources.ParamOutOfRange_Header, ((IDsiModuleData)(Owner)).Port, Number),
                    string.Format(Properties.Resources.BeyondMin, internalString, MinimumInternalData.Value_Data.ToString())));
                }
            if (dVal > max)
                {
                return new ResultInfo(new ResultInfoErrorText(String.Format(Properties.Resources.ParamOutOfRange_Header, ((IDsiModuleData)(Owner)).Port, Number),
                    string.Format(Properties.Resources.BeyondMax, internalString, MaximumInternalData.Value_Data.ToString())));
                }

            // The ushort cast keeps the low 16 bits, so -1 for a SignedShort is stored as 65535
            // with the signed type attached.
            internalData = GetFullInternalData(new DsiInternalValue((ushort)iVal, Descriptor.ParameterType), DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
            }


        /// <summary>
        /// There is no online read for a reference; any read throws NotSupportedException.
        /// </summary>
        public IDsiOnlineReadFull OnlineReadFull
            {
            get
                {
                throw new NotSupportedException();
                }
            }

        public void WriteProtect(bool disableWrites, string reason)
            {
            }
        #endregion
        }
}
