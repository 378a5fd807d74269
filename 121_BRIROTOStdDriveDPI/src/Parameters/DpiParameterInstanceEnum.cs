/*
 * Represents a drive parameter whose integer values map to text labels keyed by byte. The labels
 * come from saved language data or, when initialization is allowed to use the connection, from the
 * translator reading the device's enum texts across the parameter's internal min..max range. Both
 * paths clear and refill two parallel stores, a sorted lookup and an ordered list, which are
 * exposed through read-only wrappers. Printing, parsing and validation then consult the sorted
 * lookup, so a whole number in 0..255 with a defined key shows as its label and any other value
 * shows as its number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// Type for enumerated values
    /// </summary>
    internal class DpiParameterInstanceEnum : DpiParameterInstanceInt, IDpiParameterInstanceEnum
    {
        /// <summary>
        /// Sorted by key, so Keys[i] and Values[i] stay paired; TryParseScaled relies on that
        /// pairing. SortedList.Add throws on a duplicate key.
        /// </summary>
        private SortedList<byte, string> m_Enumerations = new SortedList<byte, string>();
        /// <summary>
        /// Holds the same entries as m_Enumerations, but in the order they were received; every
        /// refill clears and adds to both together.
        /// </summary>
        private List<KeyValuePair<byte, string>> m_EnumList = new List<KeyValuePair<byte, string>>();

        internal DpiParameterInstanceEnum(DpiParameterClass owner, ushort parNumber) : base(owner, parNumber)
        {
            // The wrappers are built once over these exact instances, so clearing and refilling in
            // place shows through them; replacing the backing collections would leave EnumValues
            // and EnumList stale.
            EnumValues = new ReadOnlySortedList<byte, string>(m_Enumerations);
            EnumList = new ReadOnlyCollection<KeyValuePair<byte, string>>(m_EnumList);
        }

        /// <summary>
        /// Initializes the parameter and its enumerations from loaded language data or from the connection
        /// </summary>
        protected internal override ResultInfo Initialize(DpiParameterInstance.ItemInitializeInfo itemInfo)
        {
            // The base class is initialized first, and enumerations are only read once it
            // succeeds.
            var res = base.Initialize(itemInfo);
            if (!res.IsSuccess)
            {
                return res;
            }

            res = InitializeEnums(itemInfo);
            // Cancellation is checked after the enum step, so a cancel raised during the read
            // turns even a successful result into a canceled one.
            if (itemInfo.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            return res;
        }

        private ResultInfo InitializeEnums(DpiParameterInstance.ItemInitializeInfo itemInfo)
        {
            // The as-cast gives null when the language data is absent or of another type; if the
            // connection may not be used either, both stores end up empty and success is still
            // returned.
            DpiParameterInstanceEnumLanguageData langData = itemInfo.ItemLangData as DpiParameterInstanceEnumLanguageData;
            m_EnumList.Clear();
            m_Enumerations.Clear();
            if(!object.ReferenceEquals(langData, null))
            {
                foreach (var val in langData.Enumerations)
                {
                    m_EnumList.Add(val);
                    m_Enumerations.Add(val.Key, val.Value);
                }
            }
            else if(itemInfo.LangFromConnection)
            {
                var res = ReadEnumerations(itemInfo.ProgressTask);
                if (!res.IsSuccess)
                {
                    return res;
                }
                // Marked only after a successful read, so the shared itemInfo shows that the
                // connection supplied the data.
                itemInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            return ResultInfo.GetSuccessResult();
        }

        internal override void SaveLanguageData(ref DpiParameterInstanceLanguageData langData)
        {
            // The enum-specific object is created before the base call so the base can add its own
            // fields to it; the ref replaces whatever the caller passed in. Only the keyed table
            // is copied, not the received order.
            langData = new DpiParameterInstanceEnumLanguageData()
            {
                Enumerations = new Dictionary<byte, string>(EnumValues)
            };
            base.SaveLanguageData(ref langData);
        }

        internal override void LoadLanguageData(DpiParameterInstanceLanguageData langData)
        {
            base.LoadLanguageData(langData);
            // A direct cast, unlike InitializeEnums, so passing language data of another type
            // throws InvalidCastException.
            var enumLangData = (DpiParameterInstanceEnumLanguageData)langData;
            m_EnumList.Clear();
            m_Enumerations.Clear();
            foreach (var val in enumLangData.Enumerations)
            {
                m_EnumList.Add(val);
                m_Enumerations.Add(val.Key, val.Value);
            }
        }

        internal override ResultInfo ReloadLanguageData(ProgressTask progressTask)
        {
            var res = base.ReloadLanguageData(progressTask);
            if (!res.IsSuccess)
            {
                return res;
            }
            // Refetches labels from the device after the base reload, replacing whatever was
            // loaded before.
            return ReadEnumerations(progressTask);
        }

        private ResultInfo ReadEnumerations(ProgressTask progressTask)
        {
            // The request range comes from the active offline internal limits. Example: min -5 and
            // max 300 are clamped to 0 and 255 before the byte casts.
            var minVal = m_InternalMinimum.ActiveOfflineValue.Value_Integer;
            var maxVal = m_InternalMaximum.ActiveOfflineValue.Value_Integer;
            // Out-of-range limits are logged and clamped to 0..255, so the byte casts below cannot
            // overflow.
            if (minVal < 0 || minVal > 255 || maxVal < 0 || maxVal > 255)
            {
                if (DpiParameterClass.logger.IsWarnEnabled)
                    DpiParameterClass.logger.Warn("Min-Max of parameter is beyond what a value-enum can get enumerations for");
                minVal = Math.Min(Math.Max(minVal, 0m), 255m);
                maxVal = Math.Min(Math.Max(maxVal, 0m), 255m);
            }

            ResponseMessage<List<KeyValuePair<byte, string>>> resp;
            // The two translator calls take the same arguments and differ only in which text read
            // is used.
            if(InternalOwner.IsInternational)
            {
                resp = InternalOwner.Translator.ReadIntnlEnumText(InternalOwner.Port.Number,
                                                            InternalOwner.IsVirtualDevice,
                                                            Number, 
                                                            (byte)minVal, (byte)maxVal,
                                                            progressTask);
            }
            else
            {
                resp = InternalOwner.Translator.ReadEnumText(InternalOwner.Port.Number,
                                                            InternalOwner.IsVirtualDevice,
                                                            Number,
                                                            (byte)minVal, (byte)maxVal,
                                                            progressTask);
            }


            if (!resp.ResultInfo.IsSuccess)
            {
                return resp.ResultInfo;
            }

            if(progressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }

            // Both stores are cleared and refilled under LockObject_2, so code holding that lock
            // never sees one of them half-built.
            lock (LockObject_2)
            {
                m_EnumList.Clear();
                m_Enumerations.Clear();
                foreach (var val in resp.ResponseData)
                {
                    // Only labels read from the device are trimmed; labels from language data are
                    // stored as given.
                    var newKVP = new KeyValuePair<byte, string>(val.Key, val.Value.TrimNullWhite());
                    m_EnumList.Add(newKVP);
                    m_Enumerations.Add(newKVP.Key, newKVP.Value);
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        public override string GetScaledPrintedValue(decimal value)
        {
            string enumText;
            // The range test runs before the byte cast so the cast stays within 0..255; a missing
            // key falls back to the numeric text.
            if(value >= 0 && value <= 255 && EnumValues.TryGetValue((byte)value, out enumText))
            {
                return enumText;
            }
            return value.ToString();
        }
        public override string GetScaledPrintedValue(double value)
        {
            string enumText;
            // This overload also requires a whole number, so 2.5 prints as "2.5" even when key 2
            // has a label.
            if (value >= 0 && value <= 255 && value == Math.Truncate(value) && EnumValues.TryGetValue((byte)value, out enumText))
            {
                return enumText;
            }
            return value.ToString();
        }

        public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
        {
            // Labels are compared case-insensitively in key order, and the first match wins; the
            // matching key becomes internal data that is then converted to scaled form.
            for(int i = 0; i < EnumValues.Count; i++)
            {
                if(string.Compare(scaledString, EnumValues.Values[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    KindredData<DpiParameterData> internalData = GetFullScaledData(DpiParameterData.Create(EnumValues.Keys[i], Descriptor), false, DateTime.UtcNow);
                    return TryConvertInternalToScaled(internalData, false, out scaledData);
                }
            }
            // Text matching no label, such as "3", falls through to the base numeric parse.
            return base.TryParseScaled(scaledString, out scaledData);
        }

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            var baseResp = base.ValidateInternal(value);
            if(!baseResp.ResultInfo.IsSuccess)
            {
                return baseResp;
            }
            // Runs only after the base checks pass. A value is rejected when it is fractional,
            // outside 0..255 or has no label; e.g. 7 against labels {0,1,2} gives NotComplaint.
            var dpiVal = (DpiInteger)value;
            if (dpiVal.Value != Math.Truncate(dpiVal.Value) 
                || dpiVal.Value < 0 
                || dpiVal.Value > 255 
                || !EnumValues.ContainsKey((byte)dpiVal.Value))
            {
                return new ValidateResponse<DpiParameterData>(
                   new ValidateResultInfo(
                       ValidateResult.NotComplaint,
                       new ResultInfoErrorText(
                           Resources.IllegalValue_Header,
                           string.Format(Resources.ValueEnumNotDefined_Message, value))));
            }
            return baseResp;
        }
        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalData)
        {
            var baseResp = base.ValidateScaled(scaledData, out internalData);
            if (!baseResp.ResultInfo.IsSuccess)
            {
                return baseResp;
            }
            // Applies the same whole-number, range and defined-key test to the scaled value after
            // the base has validated it.
            var dpiVal = (DpiInteger)(scaledData.Value_Data);
            if (dpiVal.Value != Math.Truncate(dpiVal.Value)
                || dpiVal.Value < 0
                || dpiVal.Value > 255
                || !EnumValues.ContainsKey((byte)dpiVal.Value))
            {
                return new ValidateResponse<DpiParameterData>(
                   new ValidateResultInfo(
                       ValidateResult.NotComplaint,
                       new ResultInfoErrorText(
                           Resources.IllegalValue_Header,
                           string.Format(Resources.ValueEnumNotDefined_Message, scaledData.Value_Data))));
            }
            return baseResp;
        }

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            // A mismatched data type throws rather than returning a failed ResultInfo.
            if (internalData.Value_Data.DataType != DpiParameterExtensions.ParameterType(Descriptor))
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }

            // Scales with the fixed arguments 1,1,1,0,0, then attaches the label text through
            // GetFullScaledData.
            var scaledValue = internalData.Value_Data.ScaleValue(1, 1, 1, 0, 0);
            scaledData = GetFullScaledData(scaledValue, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != DpiParameterExtensions.ParameterType(Descriptor))
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }
            DpiParameterData newData;
            // On failure, internalData is set to null and the conversion's own result is returned.
            ResultInfo convRes = scaledData.Value_Data.TryUnscaleValue(1, 1, 1, 0, 0, out newData);
            if (!convRes.IsSuccess)
            {
                internalData = null;
                return convRes;
            }

            internalData = GetFullInternalData(newData, isMinMax, scaledData.UtcTimeStamp);
            return convRes;
        }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            string scaledPrinted;
            var intValue = (DpiInteger)(scaledValue);
            // The checks run in order, so a fractional or out-of-range value never reaches the
            // byte cast and falls back to its numeric text.
            if(intValue.Value != Math.Truncate(intValue.Value) 
                || intValue.Value < 0
                || intValue.Value > 255
                || !EnumValues.TryGetValue((byte)intValue.Value, out scaledPrinted))
            {
                scaledPrinted = scaledValue.ToString();
            }
            // Min/max entries always carry the plain numeric text instead of a label.
            return new KindredData<DpiParameterData>(
                utcTime,
                scaledValue,
                isMinMax ? scaledValue.ToString() : scaledPrinted,
                scaledValue.Value_Real, 
                scaledValue.Value_Integer
                );
        }

        /// <summary>
        /// Read-only view over m_Enumerations, used for every lookup in this class.
        /// </summary>
        public ReadOnlySortedList<byte, string> EnumValues { get; private set; }
        /// <summary>
        /// Read-only view over m_EnumList, keeping the order in which entries were loaded.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<byte, string>> EnumList { get; private set; }        
    }
}
