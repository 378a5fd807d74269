/*------------------------
PURPOSE:  A concrete implementation of a DPI diagnostic instance for a enumerated integer (decimal) value.  They must have enumerations
--------------------------*/
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.Drives.DPI;
using BRIROTO.DataModel.UseCommunication;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using BRIROTO.DataModel.AddIns;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary>
    /// Describes a diagnostic whose byte-sized integer values each stand for a text entry, such as
    /// a named state. The byte-to-text table is filled in one of two ways: from saved language
    /// data, or by reading it from the connected device across the diagnostic's internal minimum
    /// and maximum. Initialize and ReloadLanguageData run the base class step first and fill the
    /// table only if that step succeeds. Printing, parsing, validation and building scaled data all
    /// look values up in this table. Scaling is an identity step: factors of 1, offset 0 and no
    /// decimal places, so scaled values equal internal values.
    /// </summary>
    class DpiDiagnosticInstanceEnum : DpiDiagnosticInstanceInt, IDpiDiagnosticInstanceEnum
    {
        /// <summary>
        /// A read-only view of m_Enumerations sorted by key; EnumList beside it keeps the entries
        /// in the order they arrived.
        /// </summary>
        public ReadOnlySortedList<byte, string> EnumValues { get; private set; }
        public ReadOnlyCollection<KeyValuePair<byte, string>> EnumList { get; private set; }

        /// <summary>
        /// Both collections are always cleared and refilled together; SortedList.Add throws
        /// ArgumentException if a source gives the same key twice.
        /// </summary>
        private SortedList<byte, string> m_Enumerations = new SortedList<byte, string>();
        private List<KeyValuePair<byte, string>> m_EnumList = new List<KeyValuePair<byte, string>>();

        internal DpiDiagnosticInstanceEnum(DpiDiagnosticClass owner, UInt16 parNumber)
            : base(owner, parNumber)
        {
            // The read-only wrappers wrap the live collections, so later refills show through them
            // without setting the properties again.
            EnumValues = new ReadOnlySortedList<byte, string>(m_Enumerations);
            EnumList = new ReadOnlyCollection<KeyValuePair<byte, string>>(m_EnumList);
        }

        #region initialization
        protected internal override ResultInfo Initialize(ItemInitializeInfo itemInfo)
        {
            // If the base class initialization fails, the enum table is left as it was and that
            // failure is returned.
            ResultInfo result = base.Initialize(itemInfo);
            if (result.IsSuccess == false)
                return result;

            result = InitializeEnums(itemInfo);
            // Cancellation is checked after the enum step, so a cancel during the device read is
            // reported as canceled rather than as the read's own result.
            if (itemInfo.ProgressTask.Cancel == true)
                return ResultInfo.GetCanceledResult();

            return result;
        }

        private ResultInfo InitializeEnums(ItemInitializeInfo itemInfo)
        {
            DpiDiagnosticInstanceEnumLanguageData langData = itemInfo.ItemLangData as DpiDiagnosticInstanceEnumLanguageData;

            // If neither language flag is set, both collections stay empty and success is still
            // returned.
            m_EnumList.Clear();
            m_Enumerations.Clear();

            //primary language sources
            if (itemInfo.LangFromSaved == true)
            {
                // Saved entries are copied in their stored order without the trimming that the
                // device read applies.
                foreach (KeyValuePair<byte, string> val in langData.Enumerations)
                {
                    m_EnumList.Add(val);
                    m_Enumerations.Add(val.Key, val.Value);
                }
            }
            else if (itemInfo.LangFromConnection == true)
            {
                ResultInfo result = ReadEnumerations(itemInfo.ProgressTask);
                if (result.IsSuccess == false)
                    return result;

                // Marks that data came from the connection only after a successful read.
                itemInfo.DidInitializeFrom |= InitializeFrom.FromConnection;
            }

            return ResultInfo.GetSuccessResult();
        }
        #endregion

        internal override void SaveLanguageData(ref DpiDiagnosticInstanceLanguageData langData)
        {
            // The enum-specific data object is created here first, then handed by reference to the
            // base class. The dictionary is built from the sorted view, so it is a separate copy
            // of the current table.
            langData = new DpiDiagnosticInstanceEnumLanguageData()
            {
                Enumerations = new Dictionary<byte, string>(EnumValues)
            };

            base.SaveLanguageData(ref langData);
        }
        internal override void LoadLanguageData(DpiDiagnosticInstanceLanguageData langData)
        {
            base.LoadLanguageData(langData);

            // The direct cast throws InvalidCastException if the data is not the enum-specific
            // type; the base class load has already run by then.
            DpiDiagnosticInstanceEnumLanguageData myLangData = (DpiDiagnosticInstanceEnumLanguageData)langData;
            m_EnumList.Clear();
            m_Enumerations.Clear();
            foreach (KeyValuePair<byte, string> val in myLangData.Enumerations)
            {
                m_EnumList.Add(val);
                m_Enumerations.Add(val.Key, val.Value);
            }
        }
        internal override ResultInfo ReloadLanguageData(ProgressTask progressTask)
        {
            ResultInfo result = base.ReloadLanguageData(progressTask);
            if (result.IsSuccess == false)
                return result;
            // The enum texts are read again only after the base reload succeeds.
            return ReadEnumerations(progressTask);
        }

        private ResultInfo ReadEnumerations(ProgressTask progressTask)
        {
            // The range requested from the device comes from the last values read for the internal
            // minimum and maximum.
            Decimal min = m_InternalMinimum.LastRead.Value_Integer;
            Decimal max = m_InternalMaximum.LastRead.Value_Integer;
            //just in-case
            if (min < 0 || min > 255 || max < 0 || max > 255)
            {
                if (DpiDiagnosticClass.logger.IsWarnEnabled == true)
                    DpiDiagnosticClass.logger.Warn("Min-Max of Diagnostic is beyond what a value-enum can get enumerations for");
                // Clamps both ends to 0..255 so the byte casts below cannot overflow; for example,
                // min -5 and max 300 become a request for 0..255.
                min = Math.Min(Math.Max(min, 0m), 255m);
                max = Math.Min(Math.Max(max, 0m), 255m);
            }

            ResponseMessage<List<KeyValuePair<byte, string>>> message;
            // The international and plain requests take the same port, virtual-device flag,
            // diagnostic number and range.
            if (InternalOwner.IsInternational == true)
            {
                message = InternalOwner.Translator.ReadIntnlEnumText(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, (byte)min, (byte)max, progressTask);
            }
            else
            {
                message = InternalOwner.Translator.ReadEnumText(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, (byte)min, (byte)max, progressTask);
            }

            // On a failed read or a cancel, the method returns before the table is cleared, so the
            // previous entries are kept.
            if (message.ResultInfo.IsSuccess == false)
                return message.ResultInfo;

            if (progressTask.Cancel == true)
                return ResultInfo.GetCanceledResult();

            KeyValuePair<byte, string> intnlPair;
            // The table is cleared and refilled while holding LockObject_2, the same lock the base
            // class takes when it validates values. Holding it means readers under that lock never
            // see a half-built table.
            lock (LockObject_2)
            {
                m_EnumList.Clear();
                m_Enumerations.Clear();
                foreach (KeyValuePair<byte, string> oriPair in message.ResponseData)
                {
                    // Each text from the device is trimmed with TrimNullWhite before it is stored.
                    intnlPair = new KeyValuePair<byte, string>(oriPair.Key, oriPair.Value.TrimNullWhite());

                    m_EnumList.Add(intnlPair);
                    m_Enumerations.Add(intnlPair.Key, intnlPair.Value);
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        #region Printing methods
        public override string GetScaledPrintedValue(decimal value)
        {
            string retVal;
            // Values from 0 to 255 are looked up after the byte cast; values outside that range,
            // or without an entry, print as the plain number.
            if (value >= 0 && value <= 255 && EnumValues.TryGetValue((byte)value, out retVal) == true)
                return retVal;
            return value.ToString();
        }

        public override string GetScaledPrintedValue(double value)
        {
            string retVal;
            // Unlike the decimal version, this one also needs a whole number, so 3.5 prints as
            // "3.5" even if key 3 has a text.
            if (value >= 0 && value <= 255 && value == Math.Truncate(value) && EnumValues.TryGetValue((byte)value, out retVal) == true)
                return retVal;
            return value.ToString();
        }
        #endregion

        #region Scaling methods
       public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
        {
            // Matches the text against every entry in key order, ignoring case, and the first
            // match wins; for example, "running" matches an entry "Running".
            for (int i = 0; i != EnumValues.Count; ++i)
            {
                if (string.Compare(scaledString, EnumValues.Values[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    scaledData = GetFullScaledData(DpiParameterData.Create(EnumValues.Keys[i], (DpiParameterDescriptor)Descriptor), false, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }
            }

            // If no text matches, the string is parsed as a number by the integer base class, so
            // "7" still works.
            return base.TryParseScaled(scaledString, out scaledData);
        }
        #endregion

        public override BRIROTO.BasicObjects.ValidateResponse<BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterData> ValidateInternal(BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterData value)
        {
            // The base class checks the data type and the current minimum and maximum first.
            var baseVal = base.ValidateInternal(value);
            if (baseVal.ResultInfo.IsSuccess == false)
            {
                return baseVal;
            }

            //per our rules
            DpiInteger num = (DpiInteger)value;
            // Even a value inside the limits is rejected as Incompatible if it is fractional,
            // outside 0..255 or has no entry. For example, 4 fails when the table holds only 0, 1
            // and 2.
            if (num.Value != Math.Truncate(num.Value) || num.Value < 0 || num.Value > 255 || EnumValues.ContainsKey((byte)num.Value) == false)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Incompatible, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.ValueEnumNotDefined_Message, value))));
            }
            return baseVal;
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> value, out KindredData<DpiParameterData> internalData)
        {
            // The base class also fills internalData through its conversion. internalData keeps
            // that value even when the enum check below rejects the value.
            var baseVal = base.ValidateScaled(value, out internalData);
            if (baseVal.ResultInfo.IsSuccess == false)
            {
                return baseVal;
            }

            //per our rules
            DpiInteger num = (DpiInteger)(DpiParameterData)value;
            if (num.Value != Math.Truncate(num.Value) || num.Value < 0 || num.Value > 255 || EnumValues.ContainsKey((byte)num.Value) == false)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Incompatible, new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.ValueEnumNotDefined_Message, value))));
            }
            return baseVal;
        }

        /// <summary>
        /// A different data type throws instead of returning a failed result.
        /// </summary>
        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            if (internalData.Value_Data.DataType != ((DpiParameterDescriptor)Descriptor).ParameterType())
            {
                throw new System.ArgumentException("Cannot convert a value that is a different data type");
            }
            // Scaling by 1/1 with base 1, offset 0 and 0 decimal places leaves the value
            // unchanged.
            DpiParameterData value = internalData.Value_Data.ScaleValue(1, 1, 1, 0, 0);
            scaledData = GetFullScaledData(value, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != ((DpiParameterDescriptor)Descriptor).ParameterType())
            {
                throw new System.ArgumentException("Cannot convert a value that is a different data type");
            }
            DpiParameterData value;
            // If unscaling fails, internalData is set to null and the failure is returned.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(1, 1, 1, 0, 0, out value);
            if (result.IsSuccess == false)
            {
                internalData = null;
                return result;
            }
            internalData = GetFullInternalData(value, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            DpiInteger val = (DpiInteger)scaledValue;
            string valStr;
            // The text falls back to the value's own string when the value is not a whole number
            // in 0..255 with an entry.
            if (val.Value != Math.Truncate(val.Value) || val.Value < 0 || val.Value > 255 || EnumValues.TryGetValue((byte)val.Value, out valStr) == false)
            {
                valStr = scaledValue.ToString();
            }

            // Minimum and maximum values always get numeric text; other values get the enum text
            // when there is one.
            return new KindredData<DpiParameterData>(utcTime, scaledValue, isMinMax ? scaledValue.ToString() : valStr, ((IKindredHelper)scaledValue).Value_Real, ((IKindredHelper)scaledValue).Value_Integer);
        }
    }
}
