/*
 * Represents one numbered drive parameter, keeping its value both as a raw 16-bit internal number
 * and as a scaled number derived from the descriptor's scale factors. Create fetches definition
 * and language data from the device when they are not supplied, picks the subclass by parameter
 * type and loads limits and defaults. Reads and writes come in synchronous and callback forms and
 * go to the device when CanRead or CanWrite reports OnLine; otherwise they are served from the
 * cached values. Every path updates the two value holders together under nested locks, internal
 * first and then scaled, and reports changes through the owner's FireDataRead.
 */
using System;
using System.Collections.Generic;

using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI.Properties;

using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiParameterItem : IDsiParameterItem
    {
        #region Data Members

        /// <summary>
        /// One logger shared by every instance; errors are written only when error logging is
        /// enabled.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(DsiParameterItem));

        /// <summary>
        /// Collection that created this item; it supplies the port, device info, the ParTranslator
        /// used for every device request, the read and write permission checks, and the
        /// data-changed event.
        /// </summary>
        private DsiParameters m_owner;

        /// <summary>
        /// Holders for the current value in its two forms. They are replaced in
        /// TryLoadDefinitionData and serve as lock objects on every read and write path, always
        /// locked internal first, then scaled, so no two paths can take them in opposite order.
        /// </summary>
        private DsiParameterInternalValue m_internalValue;
        private DsiParameterScaledValue m_scaledValue;

        /// <summary>
        /// Null means writes are allowed; any non-null string, including an empty one, makes
        /// CanWrite fail with this text as the error header.
        /// </summary>
        private string m_protectReason;

        #endregion

        #region Properties

        /// <summary>
        /// Three accessors return the same owner, differing only in visibility and declared type.
        /// </summary>
        protected DsiParameters ParOwner { get { return m_owner; } }
        internal DsiParameters InternalOwner { get { return m_owner; } }

        public IDsiParameters Owner { get { return m_owner; } }

        public DsiParameterDescriptor Descriptor { get; protected set; }

        /// <summary>
        /// Created in the constructor and bound to this item.
        /// </summary>
        public IDsiOnlineReadFull OnlineReadFull { get; private set; }

        public string Name { get; protected set; }

        public string Units { get; protected set; }

        /// <summary>
        /// Set only by the constructor, so it stays fixed for the item's life; it addresses the
        /// parameter in every device request and appears in error headers.
        /// </summary>
        public ushort Number { get; private set; }

        /// <summary>
        /// Limits and default in raw form. TryLoadDefinitionData, UpdateScaledData and
        /// UpdateStaticForOnlineFull set each one together with its scaled counterpart below.
        /// </summary>
        public KindredData<DsiInternalValue> MinimumInternalData { get; protected set; }
        public KindredData<DsiInternalValue> MaximumInternalData { get; protected set; }
        public KindredData<DsiInternalValue> DefaultInternalData { get; protected set; }

        public KindredData<DsiScaledValue> MinimumScaledData { get; protected set; }
        public KindredData<DsiScaledValue> MaximumScaledData { get; protected set; }
        public KindredData<DsiScaledValue> DefaultScaledData { get; protected set; }

        public IDsiParameterValue<DsiInternalValue> InternalValue { get { return m_internalValue; } }
        public IDsiParameterValue<DsiScaledValue> ScaledValue { get { return m_scaledValue; } }

        #endregion

        #region Public Implementation

        /// <summary>
        /// Factory for a fully loaded item. Missing definition data is fetched from the device, and
        /// so is missing language data when canInitFrom allows Communications; didInitFrom gains
        /// Communications whenever a request was made. The parameter type then selects the class,
        /// and the item loads its limits and default. On any failure parItem is null and the
        /// returned result carries the reason; an exception is logged and returned as an
        /// ExceptionResult instead of being thrown.
        /// </summary>
        internal static ResultInfo Create(DsiParameters owner, ushort parameter, DsiParameterItemDefinitionDataV2 definitionData, DsiParameterItemLanguageDataV2 languageData, ProgressTask progressTask, InitializeFrom canInitFrom, out InitializeFrom didInitFrom, out DsiParameterItem parItem)
        {
            // Outputs are set first so that every early return leaves them at null and no flags.
            parItem = null;

            didInitFrom = default(InitializeFrom);

            try
            {
                ResultInfo resInfo;

                if (definitionData == null)
                {
                    // This fetch fills languageData as well, replacing whatever language data the
                    // caller passed in.
                    resInfo = TryGetBasicDefinitionData(owner, parameter, out definitionData, out languageData);
                    if (resInfo.IsSuccess == false)
                    {
                        return resInfo;
                    }
                    didInitFrom = didInitFrom | InitializeFrom.Communications;
                }

                // Language data is only fetched when still missing and the caller allows
                // Communications; otherwise it stays null and TryLoadDefinitionData sets an empty
                // Name.
                if ((languageData == null) && EnumHelper.IsBitSetUInt32(canInitFrom, InitializeFrom.Communications))
                {
                    string name, displayFormat;
                    ushort extendedMin, definedMin, definedMax;

                    // Only the name output is kept; the other outputs of this request are
                    // discarded.
                    ResponseMessage<DsiParameterDescriptor> response = owner.ParTranslator.GetDefinitionData(owner.Port, parameter, owner.DeviceInfo.Unicode, out name, out displayFormat, out extendedMin, out definedMin, out definedMax);

                    if (response.ResultInfo.IsSuccess == false)
                    {
                        return response.ResultInfo;
                    }

                    languageData = new DsiParameterItemLanguageDataV2 { Name = name.TrimNullWhite() };

                    didInitFrom = didInitFrom | InitializeFrom.Communications;
                }

                // Boolean and BitEnum share one subclass, ValueEnum has its own, and every other
                // type uses this base class.
                if (definitionData.Descriptor.ParameterType == DsiParameterType.Boolean || definitionData.Descriptor.ParameterType == DsiParameterType.BitEnum)
                {
                    parItem = new DsiParameterItemBitEnum(owner, parameter);
                }
                else if (definitionData.Descriptor.ParameterType == DsiParameterType.ValueEnum)
                {
                    parItem = new DsiParameterItemValueEnum(owner, parameter);
                }
                else
                {
                    parItem = new DsiParameterItem(owner, parameter);
                }

                // Virtual, so a subclass's override runs here and can load its extra data.
                resInfo = parItem.TryLoadDefinitionData(definitionData, languageData, progressTask, canInitFrom, ref didInitFrom);
                if (resInfo.IsSuccess == false)
                {
                    // Cleared so that a caller never receives an item whose loading failed part
                    // way.
                    parItem = null;
                    return resInfo;
                }

                return resInfo;
            }
            catch (Exception e)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Exception", e);
                }
                return new ExceptionResult(e);
            }
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Protected, so items come only from Create or subclasses. Descriptor stays null until
        /// TryLoadDefinitionData runs, and the conversion and formatting members read
        /// Descriptor.ParameterType, so loading must come before any of them is used.
        /// </summary>
        protected DsiParameterItem(DsiParameters owner, ushort parameter)
        {
            m_owner = owner;
            Number = parameter;
            OnlineReadFull = new DsiOnlineReadFull(this);
        }

        /// <summary>
        /// Reads the descriptor, units, minimum, maximum and default of one parameter from the
        /// device in one request and packs them into fresh definition and language records. On
        /// failure it logs, leaves both outputs null and returns the device's result.
        /// </summary>
        internal static ResultInfo TryGetBasicDefinitionData(DsiParameters parameters, ushort parameterNumber, out DsiParameterItemDefinitionDataV2 definitionData, out DsiParameterItemLanguageDataV2 languageData)
        {
            definitionData = null;
            languageData = null;

            string name;
            string units;
            ushort min;
            ushort max;
            ushort def;

            ResponseMessage<DsiParameterDescriptor> response = parameters.ParTranslator.GetDefinitionData(parameters.DeviceInfo.Port,
                parameterNumber, parameters.DeviceInfo.Unicode, out name, out units, out min, out max, out def);

            if (response.ResultInfo.IsSuccess == false)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(response.ResultInfo);
                }
                return response.ResultInfo;
            }

            // Units and name are passed through TrimNullWhite; the limits are stored as the raw
            // 16-bit values the device returned.
            definitionData = new DsiParameterItemDefinitionDataV2
                {
                    Descriptor = response.ResponseData,
                    Units = units.TrimNullWhite(),
                    Minimum = min,
                    Maximum = max,
                    Default = def
                };

            languageData = new DsiParameterItemLanguageDataV2
                {
                    Name = name.TrimNullWhite()
                };

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Applies definition and language data in order: Name, Units and Descriptor come first
        /// because each GetFullInternalData and conversion call reads Descriptor. Minimum, maximum
        /// and default are each built as a raw value stamped DateTime.MinValue, converted to scaled
        /// form, and stored only if that succeeds. A failure returns at once, leaving earlier
        /// limits already set and the later ones unchanged.
        /// </summary>
        protected internal virtual ResultInfo TryLoadDefinitionData(DsiParameterItemDefinitionDataV2 definitionData, DsiParameterItemLanguageDataV2 languageData, ProgressTask progressTask,
            InitializeFrom canInitFrom, ref InitializeFrom didInitFrom)
        {
            Name = languageData == null ? string.Empty : languageData.Name;

            Units = definitionData.Units;

            Descriptor = definitionData.Descriptor;

            // The limit is wrapped with the descriptor's type; for example a raw minimum of 0
            // becomes the internal minimum 0 and is then scaled with the descriptor's four scale
            // factors.
            KindredData<DsiInternalValue> minInternal = GetFullInternalData(new DsiInternalValue(definitionData.Minimum, Descriptor.ParameterType), DateTime.MinValue);
            KindredData<DsiScaledValue> minScaled;
            ResultInfo resInfo = TryConvertInternalToScaled(minInternal, out minScaled);
            if (resInfo.IsSuccess == false)
            {
                return resInfo;
            }

            MinimumInternalData = minInternal;
            MinimumScaledData = minScaled;

            KindredData<DsiInternalValue> maxInternal = GetFullInternalData(new DsiInternalValue(definitionData.Maximum, Descriptor.ParameterType), DateTime.MinValue);
            // The same local receives the scaled maximum here and the scaled default further down.
            resInfo = TryConvertInternalToScaled(maxInternal, out minScaled);
            if (resInfo.IsSuccess == false)
            {
                return resInfo;
            }

            MaximumInternalData = maxInternal;
            MaximumScaledData = minScaled;

            KindredData<DsiInternalValue> defInternal = GetFullInternalData(new DsiInternalValue(definitionData.Default, Descriptor.ParameterType), DateTime.MinValue);
            resInfo = TryConvertInternalToScaled(defInternal, out minScaled);
            if (resInfo.IsSuccess == false)
            {
                return resInfo;
            }

            DefaultInternalData = defInternal;
            DefaultScaledData = minScaled;

            // The value holders are rebuilt from the default pair, which also replaces the objects
            // the read and write paths lock on.
            m_internalValue = CreateInternal(defInternal);
            m_scaledValue = CreateScaled(minScaled);

            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Overridable hook so subclasses can supply their own holder types; the base versions wrap
        /// the given starting value.
        /// </summary>
        protected virtual DsiParameterInternalValue CreateInternal(KindredData<DsiInternalValue> value)
        {
            return new DsiParameterInternalValue(this, value, true);
        }
        protected virtual DsiParameterScaledValue CreateScaled(KindredData<DsiScaledValue> value)
        {
            return new DsiParameterScaledValue(this, value);
        }

        /// <summary>
        /// Formats a raw value for display in the requested base and stamps it with the current UTC
        /// time. Decimal uses the ordinary overload. Hexadecimal and binary keep the raw value in
        /// the numeric fields and only change the text; the binary text gets a space inserted after
        /// its eighth character, which needs a string of at least eight characters. Any other
        /// format throws ArgumentOutOfRangeException.
        /// </summary>
        public KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DpiParStrFormat format)
        {
            switch (format)
            {
                case DpiParStrFormat.Decimal:
                    return GetFullInternalData(internalValue, DateTime.UtcNow);
                case DpiParStrFormat.Hexadecimal:
                    string valueStr = Math2.ToHexString((ushort)internalValue.Value);
                    return new KindredData<DsiInternalValue>(DateTime.UtcNow, new DsiInternalValue(internalValue.Value, Descriptor.ParameterType), valueStr, internalValue.Value, (decimal)internalValue.Value);
                case DpiParStrFormat.Binary:
                    string valueBin = Math2.ToBitString((ushort)internalValue.Value);
                    valueBin = valueBin.Insert(8, " ");
                    return new KindredData<DsiInternalValue>(DateTime.UtcNow, new DsiInternalValue(internalValue.Value, Descriptor.ParameterType), valueBin, internalValue.Value, (decimal)internalValue.Value);
                default: throw new ArgumentOutOfRangeException("format");
            }
        }

        /// <summary>
        /// The decimal shorthand used by the value holders.
        /// </summary>
        internal virtual ResultInfo TryParseInternal(string internalString, out KindredData<DsiInternalValue> internalData)
        {
            return TryParseInternal(internalString, DpiParStrFormat.Decimal, out internalData);
        }

        /// <summary>
        /// Turns user text into a raw value checked against the bounds of the 16-bit type. Decimal
        /// text is tried as an int, then as a double truncated toward zero, so "12.7" yields 12.
        /// Hex and binary text is parsed as Int16 for SignedShort and as UInt16 otherwise, so the
        /// hex text FFFF gives -1 or 65535. On success internalData is stamped with the current UTC
        /// time; unparsable text returns a not-a-number error and leaves internalData null.
        /// </summary>
        public ResultInfo TryParseInternal(string internalString, DpiParStrFormat format, out KindredData<DsiInternalValue> internalData)
        {
            internalData = null;

            int parseInt;

            double value;

            switch (format)
            {
                case DpiParStrFormat.Decimal:
                    if (int.TryParse(internalString, out parseInt) == false)
                    {
                        if (double.TryParse(internalString, out value) == false)
                        {
                            return new ResultInfo(CommonStrings.NotANumberError(internalString))
                                {
                                    ErrorMessage =
                                        {
                                            Header =
                                                string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number)
                                        }
                                };
                        }
                        // The range check below uses the untruncated double, so "65535.5" is
                        // rejected as too large even though its truncated part would fit.
                        parseInt = (int)value;
                    }
                    else
                    {
                        value = parseInt;
                    }
                    break;
                case DpiParStrFormat.Hexadecimal:
                    try
                    {
                        if (Descriptor.ParameterType == DsiParameterType.SignedShort)
                        {
                            long tempLong = Convert.ToInt16(internalString, 16);
                            value = tempLong;
                            parseInt = (int)tempLong;
                        }
                        else
                        {
                            long tempLong = Convert.ToUInt16(internalString, 16);
                            value = tempLong;
                            parseInt = (int)tempLong;
                        }
                        // The text is replaced with its decimal form so that range errors quote
                        // the value in decimal.
                        internalString = parseInt.ToString();
                    }
                    catch //convert failed
                    {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString))
                            {
                                ErrorMessage =
                                    {
                                        Header =
                                            string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number)
                                    }
                            };
                    }
                    break;
                case DpiParStrFormat.Binary:
                    try
                    {
                        // Spaces are removed first, so the spaced text made by the binary display
                        // format parses back.
                        string tempBin = internalString.Replace(" ", string.Empty);
                        if (Descriptor.ParameterType == DsiParameterType.SignedShort)
                        {
                            long tempLong = Convert.ToInt16(tempBin, 2);
                            value = tempLong;
                            parseInt = (int)tempLong;
                        }
                        else
                        {
                            long tempLong = Convert.ToUInt16(tempBin, 2);
                            value = tempLong;
                            parseInt = (int)tempLong;
                        }
                        internalString = parseInt.ToString();
                    }
                    catch //convert failed
                    {
                        return new ResultInfo(CommonStrings.NotANumberError(internalString))
                        {
                            ErrorMessage =
                                {
                                    Header =
                                        string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number)
                                }
                        };
                    }
                    break;
                default: throw new ArgumentOutOfRangeException("format");
            }

            int minInt;
            int maxInt;

            // These are the limits of the 16-bit type only: -32768 to 32767 for SignedShort, 0 to
            // 65535 otherwise. The parameter's own minimum and maximum are compared in
            // IsValueInRange, although the messages below quote them.
            if (Descriptor.ParameterType == DsiParameterType.SignedShort)
            {
                minInt = Int16.MinValue;
                maxInt = Int16.MaxValue;
            }
            else
            {
                minInt = UInt16.MinValue;
                maxInt = UInt16.MaxValue;
            }

            if (value < minInt)
            {
                return new ResultInfo(new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number), 
                    string.Format(Resources.BeyondMin, internalString, ((DsiInternalValue)MinimumInternalData.Value_Data).ToString())));
            }
            
            if (value > maxInt)
            {
                return new ResultInfo(new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number), 
                    string.Format(Resources.BeyondMax, internalString, ((DsiInternalValue)MaximumInternalData.Value_Data).ToString())));
            }

            // A negative signed value is carried as its 16-bit pattern, -1 becoming 65535, with
            // the parameter type passed alongside.
            DsiInternalValue tryInternal = new DsiInternalValue((ushort)parseInt, Descriptor.ParameterType);

            internalData = GetFullInternalData(tryInternal, DateTime.UtcNow);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Parsing is delegated to the current scaled reading, which serves as the template for the
        /// scale settings, so ScaledValue.LastRead must be set. On failure only the error header is
        /// replaced with this parameter's port and number; on success the value is stamped with the
        /// current UTC time.
        /// </summary>
        internal virtual ResultInfo TryParseScaled(string scaledString, out KindredData<DsiScaledValue> scaledData)
        {
            scaledData = null;
            DsiScaledValue tryScaled;

            ResultInfo resInfo = ((DsiScaledValue)ScaledValue.LastRead.Value_Data).TryCreateFromString(scaledString, out tryScaled);
            if (resInfo.IsSuccess == false)
            {
                resInfo.ErrorMessage.Header = string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number);
            }
            else
            {
                scaledData = GetFullScaledData(tryScaled, DateTime.UtcNow);
            }

            return resInfo;
        }

        /// <summary>
        /// Rebuilds the raw value with the descriptor's type and applies the descriptor's base,
        /// multiplier, divisor and offset. The scaled result keeps the input's timestamp, so both
        /// forms of one reading share a time. This base version always reports success.
        /// </summary>
        public virtual ResultInfo TryConvertInternalToScaled(KindredData<DsiInternalValue> internalData, out KindredData<DsiScaledValue> scaledData)
        {
            DsiInternalValue internalValue = new DsiInternalValue((ushort)internalData.Value_Data.Value, Descriptor.ParameterType);
            DsiScaledValue scaledValue = internalValue.ScaleValue(Descriptor.ScaleBase, Descriptor.ScaleMultiplier, Descriptor.ScaleDivisor, Descriptor.ScaleOffset);

            scaledData = GetFullScaledData(scaledValue, ((KindredData)internalData).UtcTimeStamp);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The scaled value is rebuilt with the descriptor's type and divisor and then unscaled
        /// with the same four factors. internalData is built from whatever the unscale produced,
        /// even when the result it returns is a failure, and takes the scaled input's timestamp.
        /// </summary>
        public virtual ResultInfo TryConvertScaledToInternal(KindredData<DsiScaledValue> scaledData, out KindredData<DsiInternalValue> internalData)
        {
            DsiScaledValue scaledValue = new DsiScaledValue(scaledData.Value_Data.Value, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            internalData = null;
            DsiInternalValue internalValue;
            ResultInfo resInfo = scaledValue.TryUnscaleValue(Descriptor.ScaleBase, Descriptor.ScaleMultiplier, Descriptor.ScaleDivisor, Descriptor.ScaleOffset, out internalValue);

            internalData = GetFullInternalData(internalValue, ((KindredData)scaledData).UtcTimeStamp);

            return resInfo;
        }

        /// <summary>
        /// Rewraps the raw value with the descriptor's type, so a value created with another type
        /// is normalised before its display text is taken.
        /// </summary>
        public virtual KindredData<DsiInternalValue> GetFullInternalData(DsiInternalValue internalValue, DateTime utcTime)
        {
            internalValue = new DsiInternalValue((ushort)internalValue.Value, Descriptor.ParameterType);
            return new KindredData<DsiInternalValue>(utcTime, internalValue, internalValue.ToString(), internalValue.Value, (long)internalValue.Value);
        }
        /// <summary>
        /// Unlike the overload above, the display text here is the raw unsigned number itself, so a
        /// SignedShort pattern such as 65535 is shown as 65535.
        /// </summary>
        public virtual KindredData<DsiInternalValue> GetFullInternalData(ushort internalValue, DateTime utcTime)
        {
            DsiInternalValue tempInternal = new DsiInternalValue(internalValue, Descriptor.ParameterType);
            return new KindredData<DsiInternalValue>(utcTime, tempInternal, internalValue.ToString(), internalValue, internalValue);
        }

        /// <summary>
        /// Rewraps with the descriptor's type and divisor; the long field holds the value truncated
        /// toward zero.
        /// </summary>
        public virtual KindredData<DsiScaledValue> GetFullScaledData(DsiScaledValue scaledValue, DateTime utcTime)
        {
            scaledValue = new DsiScaledValue(scaledValue.Value, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            return new KindredData<DsiScaledValue>(utcTime, scaledValue, scaledValue.ToString(), scaledValue.Value, (long)scaledValue.Value);
        }
        /// <summary>
        /// The display text is the plain double text, and the long field is the value truncated
        /// toward zero, so 12.9 stores 12.
        /// </summary>
        public virtual KindredData<DsiScaledValue> GetFullScaledData(double scaledValue, DateTime utcTime)
        {
            DsiScaledValue tempScaled = new DsiScaledValue(scaledValue, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            return new KindredData<DsiScaledValue>(utcTime, tempScaled, scaledValue.ToString(), scaledValue, (long)scaledValue);
        }

        /// <summary>
        /// The maximum is tested before the minimum, so a value outside both limits reports Over.
        /// Both messages quote the value and the limit it broke; a value inside the limits gives
        /// success.
        /// </summary>
        public virtual ValidateResultInfo IsValueInRange(DsiInternalValue internalValue)
        {
            if (internalValue > MaximumInternalData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Over, new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number), 
                    string.Format(Resources.BeyondMax, ((DsiInternalValue)internalValue).ToString(), MaximumInternalData.Value_Data.ToString())));
            }

            if (internalValue < MinimumInternalData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Under, new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number), 
                    string.Format(Resources.BeyondMin, ((DsiInternalValue)internalValue).ToString(), MinimumInternalData.Value_Data.ToString())));
            }

            return ValidateResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// The same check against the scaled limits, which track the internal ones only while both
        /// were derived with the current scale factors.
        /// </summary>
        public virtual ValidateResultInfo IsValueInRange(DsiScaledValue scaledValue)
        {
            if (scaledValue > MaximumScaledData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Over, new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number), 
                    string.Format(Resources.BeyondMax, scaledValue.ToString(), MaximumScaledData.Value_Data.ToString())));
            }

            if (scaledValue < MinimumScaledData.Value_Data)
            {
                return new ValidateResultInfo(ValidateResult.Under, new ResultInfoErrorText(
                    string.Format(Resources.ParamOutOfRange_Header, Owner.Port, Number), 
                    string.Format(Resources.BeyondMin, scaledValue.ToString(), MinimumScaledData.Value_Data.ToString())));
            }

            return ValidateResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Asynchronous write of a raw value. Each step runs only if the one before succeeded: the
        /// holder's Validate, building the internal and scaled pair stamped with the current UTC
        /// time, then CanWrite. The first failure is posted to the callback through ThreadInvoker
        /// and nothing is recorded or sent.
        /// </summary>
        internal void BeginWriteInternal(DsiInternalValue data, MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
        {
            KindredData<DsiInternalValue> internalData = null;
            KindredData<DsiScaledValue> scaledData = null;

            ResultInfo resInfo = ((IWritableValue<DsiInternalValue>)InternalValue).Validate(data).ResultInfo;

            CanWorkResult canWork = null;

            if (resInfo.IsSuccess)
            {
                internalData = GetFullInternalData(data, DateTime.UtcNow);
                resInfo = TryConvertInternalToScaled(internalData, out scaledData);
            }

            if (resInfo.IsSuccess)
            {
                canWork = CanWrite();
                // The CanWorkResult is kept separately because BeginWrite needs its online or
                // offline mode.
                resInfo = canWork;
            }

            if (resInfo.IsSuccess == false)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DsiInternalValue>>(userToken, resInfo));
                }
                return;
            }

            // The token carries both forms of the value, so whichever completion path runs can
            // update both holders; only the internal callback is set.
            WriteToken token = new WriteToken { UserToken = userToken, InternalCallback = callback, ScaledCallback = null, InternalData = internalData, ScaledData = scaledData };

            BeginWrite(token, priority, canWork);
        }
        /// <summary>
        /// Mirror of BeginWriteInternal that starts from a scaled value, derives the raw value
        /// through TryConvertScaledToInternal, and reports to the scaled callback.
        /// </summary>
        internal void BeginWriteScaled(DsiScaledValue data, MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
        {
            KindredData<DsiInternalValue> internalData = null;
            KindredData<DsiScaledValue> scaledData = null;

            ResultInfo resInfo = ((IWritableValue<DsiScaledValue>)ScaledValue).Validate(data).ResultInfo;

            CanWorkResult canWork = null;

            if (resInfo.IsSuccess)
            {
                scaledData = GetFullScaledData(data, DateTime.UtcNow);
                resInfo = TryConvertScaledToInternal(scaledData, out internalData);
            }

            if (resInfo.IsSuccess)
            {
                canWork = CanWrite();
                resInfo = canWork;
            }

            if (resInfo.IsSuccess == false)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DsiScaledValue>>(userToken, resInfo));
                }
                return;
            }

            WriteToken token = new WriteToken { UserToken = userToken, InternalCallback = null, ScaledCallback = callback, InternalData = internalData, ScaledData = scaledData };

            BeginWrite(token, priority, canWork);
        }

        /// <summary>
        /// Records the pair as LastWritten before the outcome is known. Online, the raw value is
        /// sent with the token as user state and WriteHandler finishes the write; offline,
        /// OfflineWrite applies it at once.
        /// </summary>
        internal virtual void BeginWrite(WriteToken token, MessagePriority priority, CanWorkResult canWork)
        {
            lock (m_internalValue)
            {
                lock (m_scaledValue)
                {
                    m_internalValue.LastWritten = token.InternalData;

                    m_scaledValue.LastWritten = token.ScaledData;
                }
            }

            if (canWork.CanWork == CanWork.OnLine)
            {
                // Only the raw 16-bit value goes to the device; the scaled form stays in the
                // token.
                m_owner.ParTranslator.SetValue(m_owner.DeviceInfo.Port, Number, (ushort)token.InternalData.Value_Data.Value, token, priority, WriteHandler);
                return;
            }

            OfflineWrite(token);
        }

        /// <summary>
        /// Applies a write without the device: the written pair becomes LastRead, a data-changed
        /// event carries both values, and the callbacks present are posted through ThreadInvoker.
        /// It always reports success, stamped with the token's internal timestamp.
        /// </summary>
        internal ResponseMessage OfflineWrite(WriteToken token)
        {
            lock (m_internalValue)
            {
                lock (m_scaledValue)
                {
                    m_internalValue.LastRead = token.InternalData;
                    m_scaledValue.LastRead = token.ScaledData;
                }
            }
            ResponseMessage<KindredData<DsiInternalValue>> internalResponse = new ResponseMessage<KindredData<DsiInternalValue>>(token.UserToken, ResultInfo.GetSuccessResult(), token.InternalData, token.InternalData.UtcTimeStamp);

            ResponseMessage<KindredData<DsiScaledValue>> scaledResponse = new ResponseMessage<KindredData<DsiScaledValue>>(token.UserToken, ResultInfo.GetSuccessResult(), token.ScaledData, token.ScaledData.UtcTimeStamp);

            List<DataChangingDatum> list = new List<DataChangingDatum>();
            list.Add(new DataChangingDatum(token.InternalData, m_internalValue, true, ResultInfo.GetSuccessResult()));
            list.Add(new DataChangingDatum(token.ScaledData, m_scaledValue, ResultInfo.GetSuccessResult()));

            m_owner.FireDataRead(new DataChangingInfo(list));


            if (token.InternalCallback != null)
            {
                ThreadInvoker.BeginInvoke(token.InternalCallback, internalResponse);
            }

            if (token.ScaledCallback != null)
            {
                ThreadInvoker.BeginInvoke(token.ScaledCallback, scaledResponse);
            }

            return new ResponseMessage(token.UserToken, ResultInfo.GetSuccessResult(), token.InternalData.UtcTimeStamp);
        }

        /// <summary>
        /// Completes an online write. Both values are restamped with the device's receive time
        /// before anything else. LastRead and the data-changed event are updated only on success,
        /// while the callbacks always receive the result; they are invoked directly on this
        /// handler's thread rather than posted through ThreadInvoker.
        /// </summary>
        private void WriteHandler(ResponseMessage<ushort> response)
        {
            WriteToken token = (WriteToken)response.UserToken;

            token.InternalData = token.InternalData.ChangeTime(response.ReceiveTimeStamp);
            token.ScaledData = token.ScaledData.ChangeTime(response.ReceiveTimeStamp);

            if (response.ResultInfo.IsSuccess == true)
            {
                lock (m_internalValue)
                {
                    lock (m_scaledValue)
                    {
                        m_internalValue.LastRead = token.InternalData;

                        m_scaledValue.LastRead = token.ScaledData;
                    }
                }
                //Events
                List<DataChangingDatum> dataRead = new List<DataChangingDatum>();
                dataRead.Add(new DataChangingDatum(token.InternalData, m_internalValue, true, response.ResultInfo));
                dataRead.Add(new DataChangingDatum(token.ScaledData, m_scaledValue, response.ResultInfo));
                m_owner.FireDataRead(new DataChangingInfo(dataRead));
            }

            if (token.InternalCallback != null)
            {
                token.InternalCallback(new ResponseMessage<KindredData<DsiInternalValue>>(token.UserToken, response.ResultInfo, token.InternalData, response.ReceiveTimeStamp));
            }

            if (token.ScaledCallback != null)
            {
                token.ScaledCallback(new ResponseMessage<KindredData<DsiScaledValue>>(token.UserToken, response.ResultInfo, token.ScaledData, response.ReceiveTimeStamp));
            }
        }

        /// <summary>
        /// Blocking write of a raw value, going through the same checks as BeginWriteInternal. A
        /// failure is reported as a data-changed event with null data on the internal holder and as
        /// the returned message. On success the returned data is the pair built here, stamped when
        /// the write started.
        /// </summary>
        internal ResponseMessage<KindredData<DsiInternalValue>> SyncWriteInternal(DsiInternalValue data, MessagePriority priority)
        {
            KindredData<DsiInternalValue> internalData = null;
            KindredData<DsiScaledValue> scaledData = null;

            ResultInfo resInfo = ((IWritableValue<DsiInternalValue>)InternalValue).Validate(data).ResultInfo;

            CanWorkResult canWork = null;

            if (resInfo.IsSuccess)
            {
                internalData = GetFullInternalData(data, DateTime.UtcNow);
                resInfo = TryConvertInternalToScaled(internalData, out scaledData);
            }
            if (resInfo.IsSuccess)
            {
                canWork = CanWrite();
                resInfo = canWork;
            }

            if (resInfo.IsSuccess == false)
            {
                m_owner.FireDataRead(new DataChangingInfo(new DataChangingDatum(null, m_internalValue, true, resInfo)));

                return new ResponseMessage<KindredData<DsiInternalValue>>(resInfo);
            }

            // No user token or callbacks: the caller receives the result from the return value
            // instead.
            WriteToken token = new WriteToken { UserToken = null, InternalCallback = null, ScaledCallback = null, InternalData = internalData, ScaledData = scaledData };

            ResponseMessage res = SyncWrite(token, priority, canWork);

            return new ResponseMessage<KindredData<DsiInternalValue>>(res) { ResponseData = internalData };
        }
        /// <summary>
        /// Mirror of SyncWriteInternal starting from a scaled value; failures are reported on the
        /// internal holder here too.
        /// </summary>
        internal ResponseMessage<KindredData<DsiScaledValue>> SyncWriteScaled(DsiScaledValue data, MessagePriority priority)
        {
            KindredData<DsiInternalValue> internalData = null;
            KindredData<DsiScaledValue> scaledData = null;

            ResultInfo resInfo = ((IWritableValue<DsiScaledValue>)ScaledValue).Validate(data).ResultInfo;

            CanWorkResult canWork = null;

            if (resInfo.IsSuccess)
            {
                scaledData = GetFullScaledData(data, DateTime.UtcNow);
                resInfo = TryConvertScaledToInternal(scaledData, out internalData);
            }

            if (resInfo.IsSuccess)
            {
                canWork = CanWrite();
                resInfo = canWork;
            }

            if (resInfo.IsSuccess == false)
            {
                m_owner.FireDataRead(new DataChangingInfo(new DataChangingDatum(null, m_internalValue, true, resInfo)));

                return new ResponseMessage<KindredData<DsiScaledValue>>(resInfo);
            }

            WriteToken token = new WriteToken { UserToken = null, InternalCallback = null, ScaledCallback = null, InternalData = internalData, ScaledData = scaledData };

            ResponseMessage res = SyncWrite(token, priority, canWork);

            return new ResponseMessage<KindredData<DsiScaledValue>>(res) { ResponseData = scaledData };
        }

        /// <summary>
        /// Returns a text resource; virtual so subclasses can supply another.
        /// </summary>
        protected internal virtual string ParameterX()
        {
            return Resources.ParameterX;
        }

        /// <summary>
        /// Carries one write through its completion path: the caller's token, at most one callback
        /// per form, and the value pair, whose timestamps are replaced once the device answers.
        /// </summary>
        internal class WriteToken
        {
            public Object UserToken;
            public Response<KindredData<DsiInternalValue>> InternalCallback;
            public Response<KindredData<DsiScaledValue>> ScaledCallback;
            public KindredData<DsiInternalValue> InternalData;
            public KindredData<DsiScaledValue> ScaledData;
        }
        /// <summary>
        /// Blocking counterpart of BeginWrite. LastWritten is recorded first; online, the device
        /// call blocks, both values are restamped with the receive time, and LastRead plus the
        /// data-changed event are updated only on success. Callbacks present are invoked directly.
        /// Offline the write goes through OfflineWrite, whose message always reports success.
        /// </summary>
        internal virtual ResponseMessage SyncWrite(WriteToken token, MessagePriority priority, CanWorkResult canWork)
        {
            lock (m_internalValue)
            {
                lock (m_scaledValue)
                {
                    m_internalValue.LastWritten = token.InternalData;

                    m_scaledValue.LastWritten = token.ScaledData;
                }
            }

            if (canWork.CanWork == CanWork.OnLine)
            {
                ResponseMessage<ushort> response = m_owner.ParTranslator.SetValue(m_owner.DeviceInfo.Port, Number, (ushort)token.InternalData.Value_Data.Value, priority);
                token.InternalData = token.InternalData.ChangeTime(response.ReceiveTimeStamp);
                token.ScaledData = token.ScaledData.ChangeTime(response.ReceiveTimeStamp);

                ResponseMessage<KindredData<DsiInternalValue>> internalResponse = new ResponseMessage<KindredData<DsiInternalValue>>(token.UserToken, response.ResultInfo, token.InternalData, token.InternalData.UtcTimeStamp);

                ResponseMessage<KindredData<DsiScaledValue>> scaledResponse = new ResponseMessage<KindredData<DsiScaledValue>>(token.UserToken, response.ResultInfo, token.ScaledData, token.ScaledData.UtcTimeStamp);

                if (response.ResultInfo.IsSuccess == true)
                {
                    //Lastread should be tracking the PP values
                    lock (m_internalValue)
                    {
                        lock (m_scaledValue)
                        {
                            m_internalValue.LastRead = token.InternalData;

                            m_scaledValue.LastRead = token.ScaledData;
                        }
                    }

                    List<DataChangingDatum> dataRead = new List<DataChangingDatum>();
                    dataRead.Add(new DataChangingDatum(token.InternalData, m_internalValue, true, ResultInfo.GetSuccessResult()));
                    dataRead.Add(new DataChangingDatum(token.ScaledData, m_scaledValue, ResultInfo.GetSuccessResult()));
                    m_owner.FireDataRead(new DataChangingInfo(dataRead));
                }

                if (token.InternalCallback != null)
                {
                    token.InternalCallback(internalResponse);
                }

                if (token.ScaledCallback != null)
                {
                    token.ScaledCallback(scaledResponse);
                }

                return response;
            }

            return OfflineWrite(token);
        }

        /// <summary>
        /// Asynchronous read. TestRead already reports any refusal to the event and callbacks, so a
        /// failure simply returns. Online, ReadHandler finishes the read; offline, InternalRead
        /// serves the cached pair.
        /// </summary>
        internal void BeginRead(MessagePriority priority, object userToken, IChangingValue source, Response<KindredData<DsiInternalValue>> internalCallback, Response<KindredData<DsiScaledValue>> scaledCallback)
        {
            ReadToken token = new ReadToken { UserToken = userToken, InternalCallback = internalCallback, ScaledCallback = scaledCallback };

            CanWorkResult resInfo = TestRead(token, source);

            if (resInfo.IsSuccess == false)
            {
                return;
            }

            if (resInfo.CanWork == CanWork.OnLine)
            {
                m_owner.ParTranslator.GetValue(m_owner.DeviceInfo.Port, Number, token, priority, ReadHandler);
                return;
            }

            ResponseMessage<KindredData<DsiInternalValue>> internalData;
            ResponseMessage<KindredData<DsiScaledValue>> scaledData;
            InternalRead(token, out internalData, out scaledData);
        }

        /// <summary>
        /// Asks CanRead and, if reading is not possible, fires a data-changed event with null data
        /// for the given source and posts the error to each callback present. The result is
        /// returned either way so that the caller can choose its path.
        /// </summary>
        internal CanWorkResult TestRead(ReadToken token, IChangingValue source)
        {
            CanWorkResult resInfo = CanRead();

            if (resInfo.IsSuccess == false)
            {
                m_owner.FireDataRead(new DataChangingInfo(new DataChangingDatum(null, source, resInfo)));

                if (token.InternalCallback != null)
                {
                    ThreadInvoker.BeginInvoke(token.InternalCallback, new ResponseMessage<KindredData<DsiInternalValue>>(token.UserToken, resInfo));
                }
                if (token.ScaledCallback != null)
                {
                    ThreadInvoker.BeginInvoke(token.ScaledCallback, new ResponseMessage<KindredData<DsiScaledValue>>(token.UserToken, resInfo));
                }
            }

            return resInfo;
        }

        /// <summary>
        /// Serves the cached LastRead pair as a fresh reading: both values take the current UTC
        /// time, are written back to the holders, and are reported through the data-changed event,
        /// the output messages and any callbacks, all as success.
        /// </summary>
        internal void InternalRead(ReadToken readToken, out ResponseMessage<KindredData<DsiInternalValue>> internalData, out ResponseMessage<KindredData<DsiScaledValue>> scaledData)
        {
            KindredData<DsiInternalValue> liveInternal;
            KindredData<DsiScaledValue> liveScaled;
            lock (m_internalValue)
            {
                lock (m_scaledValue)
                {
                    liveInternal = m_internalValue.LastRead;
                    liveScaled = m_scaledValue.LastRead;
                    //date times are intentionally ignored - need an accurate internal, scaled date may be in the future due to lost time in offline mode

                    liveInternal = liveInternal.ChangeTime(DateTime.UtcNow);
                    // The scaled copy takes the internal timestamp rather than its own, so both
                    // forms of the reading carry one time.
                    liveScaled = liveScaled.ChangeTime(liveInternal.UtcTimeStamp);

                    m_internalValue.LastRead = liveInternal;
                    m_scaledValue.LastRead = liveScaled;
                }
            }

            List<DataChangingDatum> dataRead = new List<DataChangingDatum>();
            dataRead.Add(new DataChangingDatum(liveInternal, m_internalValue, ResultInfo.GetSuccessResult()));
            dataRead.Add(new DataChangingDatum(liveScaled, m_scaledValue, ResultInfo.GetSuccessResult()));
            m_owner.FireDataRead(new DataChangingInfo(dataRead));
            internalData = new ResponseMessage<KindredData<DsiInternalValue>>(readToken.UserToken, ResultInfo.GetSuccessResult(), liveInternal, liveInternal.UtcTimeStamp);
            scaledData = new ResponseMessage<KindredData<DsiScaledValue>>(readToken.UserToken, ResultInfo.GetSuccessResult(), liveScaled, liveScaled.UtcTimeStamp);


            if (readToken.InternalCallback != null)
            {
                ThreadInvoker.BeginInvoke(readToken.InternalCallback, internalData);
            }
            if (readToken.ScaledCallback != null)
            {
                ThreadInvoker.BeginInvoke(readToken.ScaledCallback, scaledData);
            }
        }

        /// <summary>
        /// Carries a read's caller token and callbacks through ParTranslator.GetValue to
        /// ReadHandler.
        /// </summary>
        internal class ReadToken
        {
            public Object UserToken;
            public Response<KindredData<DsiInternalValue>> InternalCallback;
            public Response<KindredData<DsiScaledValue>> ScaledCallback;
        }
        /// <summary>
        /// Completes an online read. The raw value is wrapped and stamped with the receive time
        /// even when the device reported a failure; the scaled value is derived only on success and
        /// otherwise stays null. The holders change only on success, while the event and callbacks
        /// always run with the result.
        /// </summary>
        internal void ReadHandler(ResponseMessage<ushort> response)
        {
            ReadToken token = (ReadToken)response.UserToken;

            DsiInternalValue tryInternalValue = new DsiInternalValue(response.ResponseData, Descriptor.ParameterType);
            KindredData<DsiInternalValue> internalData = GetFullInternalData(tryInternalValue, response.ReceiveTimeStamp);

            KindredData<DsiScaledValue> scaledData = null;

            if (response.ResultInfo.IsSuccess == true)
            {
                // A conversion failure replaces the device's success, so holders, event and
                // callbacks all see it.
                response.ResultInfo = TryConvertInternalToScaled(internalData, out scaledData);
            }

            ResponseMessage<KindredData<DsiInternalValue>> internalResponse = new ResponseMessage<KindredData<DsiInternalValue>>(token.UserToken, response.ResultInfo, internalData, internalData.UtcTimeStamp);

            // The scaled reply uses the internal timestamp because scaledData can be null here.
            ResponseMessage<KindredData<DsiScaledValue>> scaledResponse = new ResponseMessage<KindredData<DsiScaledValue>>(token.UserToken, response.ResultInfo, scaledData, internalData.UtcTimeStamp);

            if (internalResponse.ResultInfo.IsSuccess == true)
            {
                lock (m_internalValue)
                {
                    lock (m_scaledValue)
                    {
                        m_internalValue.LastRead = internalData;
                        m_scaledValue.LastRead = scaledData;
                    }
                }
            }

            List<DataChangingDatum> dataRead = new List<DataChangingDatum>();
            dataRead.Add(new DataChangingDatum(internalData, m_internalValue, response.ResultInfo));
            dataRead.Add(new DataChangingDatum(scaledData, m_scaledValue, response.ResultInfo));
            m_owner.FireDataRead(new DataChangingInfo(dataRead));

            if (token.InternalCallback != null)
            {
                ThreadInvoker.BeginInvoke(token.InternalCallback, internalResponse);
            }

            if (token.ScaledCallback != null)
            {
                ThreadInvoker.BeginInvoke(token.ScaledCallback, scaledResponse);
            }
        }

        /// <summary>
        /// Virtual hook; the base version defers to the owner's read permission.
        /// </summary>
        protected virtual CanWorkResult CanRead()
        {
            return m_owner.CanRead();
        }

        /// <summary>
        /// A write-protect reason takes priority over the owner's check; it becomes the error
        /// header with empty text.
        /// </summary>
        protected internal virtual CanWorkResult CanWrite()
        {
            if (m_protectReason.IsNotNull())
            {
                return new CanWorkResult(new ResultInfoErrorText(m_protectReason, string.Empty));
            }

            CanWorkResult canWork = m_owner.CanWrite();
            if (canWork.IsSuccess == false)
            {
                return canWork;
            }
            return canWork;
        }

        /// <summary>
        /// Passing true protects the item; a null reason is turned into an empty string so that
        /// protection still takes effect. Passing false clears it and ignores the reason.
        /// </summary>
        public void WriteProtect(bool disableWrites, string reason)
        {
            if (disableWrites == true)
            {
                if (reason.IsNull()) reason = string.Empty;

                m_protectReason = reason;
                return;
            }
            m_protectReason = null;
        }

        /// <summary>
        /// Blocking read. Refusal by TestRead returns its result with null outputs. Online, a
        /// failed device read or conversion leaves the outputs null and the holders unchanged; a
        /// failed device read still reaches the event with null data, while a failed conversion
        /// returns before it. Offline, the cached pair is served through InternalRead and its
        /// scaled message is returned.
        /// </summary>
        internal ResponseMessage SyncRead(MessagePriority priority, IChangingValue source, out KindredData<DsiInternalValue> internalData, out KindredData<DsiScaledValue> scaledData)
        {
            internalData = null;
            scaledData = null;

            ReadToken token = new ReadToken { UserToken = null, InternalCallback = null, ScaledCallback = null };

            CanWorkResult resInfo = TestRead(token, source);

            if (resInfo.IsSuccess == false)
            {
                return new ResponseMessage(null, resInfo, DateTime.UtcNow);
            }

            ResultInfo readResult = ResultInfo.GetSuccessResult();

            if (resInfo.CanWork == CanWork.OnLine)
            {
                ResponseMessage<ushort> response = m_owner.ParTranslator.GetValue(m_owner.DeviceInfo.Port, Number, priority);

                // The device's result is combined into the starting success value, so a device
                // failure makes readResult fail.
                readResult |= response.ResultInfo;

                if (readResult.IsSuccess)
                {
                    DsiInternalValue tryInternalValue = new DsiInternalValue(response.ResponseData, Descriptor.ParameterType);
                    internalData = GetFullInternalData(tryInternalValue, response.ReceiveTimeStamp);

                    readResult = TryConvertInternalToScaled(internalData, out scaledData);

                    if (readResult.IsSuccess == false)
                    {
                        return new ResponseMessage(null, readResult, response.ReceiveTimeStamp);
                    }

                    lock (m_internalValue)
                    {
                        lock (m_scaledValue)
                        {
                            m_internalValue.LastRead = internalData;
                            m_scaledValue.LastRead = scaledData;
                        }
                    }
                }

                List<DataChangingDatum> dataRead = new List<DataChangingDatum>();
                dataRead.Add(new DataChangingDatum(internalData, m_internalValue, readResult));
                dataRead.Add(new DataChangingDatum(scaledData, m_scaledValue, readResult));
                m_owner.FireDataRead(new DataChangingInfo(dataRead));

                return new ResponseMessage(null, readResult, response.ReceiveTimeStamp);
            }

            ResponseMessage<KindredData<DsiInternalValue>> internalResponse;
            ResponseMessage<KindredData<DsiScaledValue>> scaledResponse;

            InternalRead(token, out internalResponse, out scaledResponse);

            internalData = internalResponse.ResponseData;
            scaledData = scaledResponse.ResponseData;

            return scaledResponse;
        }

        /// <summary>
        /// Sets internal and scaled back to defaults, with a user specified time.
        /// </summary>
        /// <param name="utcTimeStamp"></param>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            // Sets both holders to the default pair restamped with the given time; no data-changed
            // event is raised.
            m_scaledValue.LastRead = DefaultScaledData.ChangeTime(utcTimeStamp);
            m_internalValue.LastRead = DefaultInternalData.ChangeTime(utcTimeStamp);
        }

        /// <summary>
        /// Only the name comes from language data.
        /// </summary>
        protected internal virtual void LoadLanguageData(DsiParameterItemLanguageDataV2 itemData)
        {
            Name = itemData.Name;
        }

        /// <summary>
        /// Re-reads the name from the device and replaces Name only when the request succeeds; the
        /// other outputs of the request are discarded.
        /// </summary>
        protected internal virtual ResultInfo LoadLanguageData(ProgressTask progressTask)
        {
            string name, displayFormat;
            ushort extMin, min, max;
            ResponseMessage<DsiParameterDescriptor> response = m_owner.ParTranslator.GetDefinitionData(m_owner.Port, Number, m_owner.DeviceInfo.Unicode,
                out name, out displayFormat, out extMin, out min, out max);

            if (response.ResultInfo.IsSuccess == false)
            {
                return response.ResultInfo;
            }

            Name = name.TrimNullWhite();

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Rederives every scaled limit and the current scaled reading from the internal ones, so
        /// that after the descriptor's scale factors change the two forms agree again. It needs
        /// InternalValue.LastRead to be set.
        /// </summary>
        protected void UpdateScaledData()
        {
            KindredData<DsiScaledValue> scaled;
            TryConvertInternalToScaled(MinimumInternalData, out scaled);
            MinimumScaledData = scaled;
            TryConvertInternalToScaled(MaximumInternalData, out scaled);
            MaximumScaledData = scaled;
            TryConvertInternalToScaled(DefaultInternalData, out scaled);
            DefaultScaledData = scaled;
            TryConvertInternalToScaled(InternalValue.LastRead, out scaled);
            m_scaledValue.LastRead = scaled;
        }
        
        /// <summary>
        /// Used to update the non-streamed properties of the Pririmex version of this DsiParameterItem.
        /// </summary>
        /// <param name="data">DsiOnlineFull object containing the updated information</param>
        /// <param name="timestamp">UtcTimeStamp for this read</param>
        internal void UpdateStaticForOnlineFull(DsiOnlineFull data, DateTime timestamp)
        {
            // Descriptor is replaced before the limits are rebuilt because each conversion reads
            // its scale factors. The limits take the read's timestamp rather than
            // DateTime.MinValue and come from the ushort overload, so their display text is the
            // raw number.
            Name = data.Name;
            Units = data.Units;
            Descriptor = data.Descriptor;
            MinimumInternalData = GetFullInternalData((ushort)data.Minimum, timestamp);
            KindredData<DsiScaledValue> minimumScaled;
            TryConvertInternalToScaled(MinimumInternalData, out minimumScaled);
            MinimumScaledData = minimumScaled;
            MaximumInternalData = GetFullInternalData((ushort)data.Maximum, timestamp);
            KindredData<DsiScaledValue> maximumScaled;
            TryConvertInternalToScaled(MaximumInternalData, out maximumScaled);
            MaximumScaledData = maximumScaled;
            DefaultInternalData = GetFullInternalData((ushort)data.Default, timestamp);
            KindredData<DsiScaledValue> defaultScaled;
            TryConvertInternalToScaled(DefaultInternalData, out defaultScaled);
            DefaultScaledData = defaultScaled;
        }
        #endregion
        #region Config Data

        /// <summary>
        /// Read-only parameters are skipped and count as success. Otherwise the cached value is
        /// written back through the blocking internal path at low priority, which may go to the
        /// device or stay offline, depending on CanWrite.
        /// </summary>
        public virtual ResultInfo DownloadConfigData()
        {
            if (Descriptor.ReadOnly)
            {
                return ResultInfo.GetSuccessResult();
            }

            return SyncWriteInternal(InternalValue.LastRead.Value_Data, MessagePriority.Low).ResultInfo;
        }
        /// <summary>
        /// Internal use only. Offline use only. Loads internal data according to passed params and then re-caclulates scaled data.
        /// </summary>
        /// <param name="toLoad"></param>
        /// <param name="utcTimeStamp"></param>
        /// <param name="options"></param>
        public virtual void LoadConfigData(DsiParameterItemConfigDataV2 toLoad, DateTime utcTimeStamp, LoadConfigOptions options)
        {
            // The stored raw value is stamped with the given time and converted; if the conversion
            // fails, the error is logged and both holders keep their previous values.
            KindredData<DsiInternalValue> internalData = GetFullInternalData(new DsiInternalValue(toLoad.Value, Descriptor.ParameterType), utcTimeStamp);

            KindredData<DsiScaledValue> scaledData;
            ResultInfo resInfo = TryConvertInternalToScaled(internalData, out scaledData);
            if (resInfo.IsSuccess == false)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Could not load instance data - per response:");
                    logger.Error(resInfo);
                }
                return;
            }

            // The holders are set directly, without the holder locks and without a data-changed
            // event.
            m_internalValue.LastRead = internalData;
            m_scaledValue.LastRead = scaledData;
        }

        /// <summary>
        /// The reverse of TryLoadDefinitionData: the current descriptor, units and raw limits are
        /// packed into a new definition record, with each limit cast to its 16-bit pattern.
        /// </summary>
        internal virtual DsiParameterItemDefinitionDataV2 GetDefinitionData()
        {
            DsiParameterItemDefinitionDataV2 definition = new DsiParameterItemDefinitionDataV2
                {
                    Descriptor = Descriptor,
                    Minimum = (ushort)MinimumInternalData.Value_Data.Value,
                    Maximum = (ushort)MaximumInternalData.Value_Data.Value,
                    Default = (ushort)DefaultInternalData.Value_Data.Value,
                    Units = Units
                };

            return definition;
        }

        protected internal virtual DsiParameterItemLanguageDataV2 GetLanguageData()
        {
            return new DsiParameterItemLanguageDataV2
                {
                    Name = Name
                };
        }

        /// <summary>
        /// Always fills data with the current raw value as a 16-bit pattern. The result tells
        /// whether it differs from the default, so a value equal to the default returns false even
        /// though data is set.
        /// </summary>
        internal virtual bool GetConfigData(out DsiParameterItemConfigDataV2 data)
        {
            KindredData<DsiInternalValue> curr = InternalValue.LastRead;
            data = new DsiParameterItemConfigDataV2
                {
                    Value = (ushort)curr.Value_Data.Value
                };

            return (curr.Value_Data.Value != DefaultInternalData.Value_Data.Value);
        }
        #endregion
    }
}
