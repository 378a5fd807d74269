/*
 * Models a drive parameter whose value is a bit field. Initialize works in a fixed order: it may
 * refresh the descriptor from the device, runs the base setup, derives BitEnumMask and
 * AvailableBits, then loads the bit names. Those names come from language data or from the device.
 * The save and load overrides carry the mask and the names through definition and language data.
 * m_EnumList and m_Enumerations are always cleared and refilled together and are exposed through
 * EnumList and EnumValues. Validation checks the data type, then the min/max limits under
 * LockObject_2, then rejects bits outside AvailableBits. Scaling goes through GetScales_2.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceBit : DpiParameterInstance, IDpiParameterInstanceBit
    {
        /// <summary>
        /// Holds the mask read from the device or from stored definition data when the descriptor
        /// has UsesBitEnumMask. Otherwise it is uint.MaxValue, so the mask removes nothing.
        /// SaveDefinitionData persists it.
        /// </summary>
        public uint BitEnumMask { get; private set; }
        /// <summary>
        /// Bits a value may set: BitEnumMask ANDed with the maximum's offline integer. Both
        /// validation methods and ReadEnumerations read it. Bit 31 lands in the int's sign bit, and
        /// the later (uint) casts of Data keep the bit pattern.
        /// </summary>
        public BitVector32 AvailableBits { get; private set; }

        /// <summary>
        /// Bit names keyed by bit number. SortedList.Add throws ArgumentException on a duplicate
        /// key, so a duplicate bit in device or language data fails the fill.
        /// </summary>
        private SortedList<byte, String> m_Enumerations = new SortedList<byte, string>();
        public ReadOnlySortedList<byte, String> EnumValues { get; private set; }

        /// <summary>
        /// Keeps the pairs in the order they arrived, next to the sorted lookup. Every fill path
        /// adds each pair to both collections.
        /// </summary>
        private List<KeyValuePair<byte, String>> m_EnumList = new List<KeyValuePair<byte, string>>();
        public ReadOnlyCollection<KeyValuePair<byte, string>> EnumList { get; private set; }

        internal DpiParameterInstanceBit(DpiParameterClass owner, ushort parNumber)
            : base(owner, parNumber)
        {
            EnumValues = new ReadOnlySortedList<byte, string>(m_Enumerations);
            // ReadOnlyCollection is a view over m_EnumList, so EnumList shows later Clear/Add
            // calls without being reassigned.
            EnumList = new ReadOnlyCollection<KeyValuePair<byte, string>>(m_EnumList);
        }

        /// <summary>
        /// Initialize data definition
        /// </summary>
        protected internal override ResultInfo Initialize(ItemInitializeInfo itemInfo)
        {
            // Runs first because it can replace itemInfo.ItemDefData.Descriptor before
            // base.Initialize consumes the definition data. Cancellation is checked before the
            // result, so a cancel wins over a failure.
            ResultInfo result = UpdateItemInfo(itemInfo);
            if( itemInfo.ProgressTask.Cancel )
                return ResultInfo.GetCanceledResult();
            else if( !result.IsSuccess )
                return result;

            result = base.Initialize(itemInfo);
            if( !result.IsSuccess )
                return result;

            // Must follow base.Initialize, which this step relies on for Descriptor and the
            // maximum value it reads.
            result = InitializeBitMask(itemInfo);
            if( itemInfo.ProgressTask.Cancel )
                return ResultInfo.GetCanceledResult();
            else if( !result.IsSuccess )
                return result;

            // Comes after InitializeBitMask because reading names from the device uses
            // AvailableBits to bound the range. A failed result is returned unchanged unless the
            // task was canceled.
            result = InitializeEnums(itemInfo);
            if( itemInfo.ProgressTask.Cancel )
                return ResultInfo.GetCanceledResult();

            return result;
        }

        private ResultInfo UpdateItemInfo(ItemInitializeInfo itemInfo)
        {
            // Only older saved data (SavedVersion below Version1) with a non-CSF translator gets
            // its descriptor re-read. It is also skipped when there is no full data or no
            // translator.
            if (itemInfo.FullData.IsNull() || itemInfo.FullData.SavedVersion >= DpiModuleData.Version1 ||
                InternalOwner.Translator.IsNull() || (InternalOwner.Translator.GetType() == typeof(DpiParameterCsfTranslator)))
                return ResultInfo.GetSuccessResult();

            // Reads the full parameter record by port number and parameter number. The
            // virtual-device flag is passed through.
            var readResponse = InternalOwner.Translator.ReadOfflineReadFull(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);
            if (!readResponse.ResultInfo.IsSuccess)
                return readResponse.ResultInfo;

            // Records that the definition now partly comes from the device.
            itemInfo.DidInitializeFrom |= InitializeFrom.Device;
            itemInfo.ItemDefData.Descriptor = readResponse.ResponseData.DpiDescriptor;
            return readResponse.ResultInfo;
        }

        private ResultInfo InitializeBitMask(ItemInitializeInfo itemInfo)
        {
            // The as-cast yields null when the definition data is absent or is not bit-specific,
            // which forces the device read below.
            var defData = itemInfo.ItemDefData as DpiParameterInstanceBitDefinitionData;
            if (EnumHelper.IsBitSetUInt32(Descriptor, DpiParameterDescriptor.UsesBitEnumMask))
            {
                // Reads from the device when there is no bit definition data. It also does so when
                // the saved data predates Version1 and the database came from the connection.
                // Otherwise it trusts the stored mask.
                if (ReferenceEquals(defData, null) || (!itemInfo.FullData.IsNull() && itemInfo.FullData.SavedVersion < DpiModuleData.Version1 && itemInfo.DbFromConnection))
                {
                    var response = InternalOwner.Translator.ReadBitEnumMask(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);
                    if (!response.ResultInfo.IsSuccess)
                        return response.ResultInfo;
                    this.BitEnumMask = response.ResponseData;
                    itemInfo.DidInitializeFrom |= InitializeFrom.Device;
                }
                else
                    this.BitEnumMask = defData.BitEnumMask;
                // Example: mask 0x0F and maximum 0x3C give AvailableBits 0x0C, so only bits 2 and
                // 3 may be set.
                this.AvailableBits = new BitVector32((int)(this.BitEnumMask & (uint)this.MaximumInternalData.ActiveOfflineValue.Value_Integer));
            }
            else
            {
                // Without a device mask, the maximum's offline integer alone decides which bits
                // are available.
                this.BitEnumMask = uint.MaxValue;
                this.AvailableBits = new BitVector32((int)(uint)this.MaximumInternalData.ActiveOfflineValue.Value_Integer);
            }

            return ResultInfo.GetSuccessResult();
        }

        private ResultInfo InitializeEnums(ItemInitializeInfo itemInfo)
        {
            // Null when the language data is absent or is not enum language data.
            var langData = itemInfo.ItemLangData as DpiParameterInstanceEnumLanguageData;

            // Both collections are cleared before refilling so that repeated initialization does
            // not hit duplicate keys in m_Enumerations.
            this.m_EnumList.Clear();
            this.m_Enumerations.Clear();
            if (!ReferenceEquals(langData, null))
            {
                foreach (var pair in langData.Enumerations)
                {
                    this.m_EnumList.Add(pair);
                    this.m_Enumerations.Add(pair.Key, pair.Value);
                }
            }
            else if (itemInfo.LangFromConnection)
            {
                var readEnumResult = this.ReadEnumerations(itemInfo.ProgressTask);
                if( !readEnumResult.IsSuccess )
                    return readEnumResult;
                itemInfo.DidInitializeFrom |= InitializeFrom.Device;
            }

            return ResultInfo.GetSuccessResult();
        }

        internal override void SaveDefinitionData(ref DpiParameterInstanceDefinitionData definitionData)
        {
            // Replaces the caller's object with the bit-specific subclass holding the mask before
            // the base fills the common fields.
            definitionData = new DpiParameterInstanceBitDefinitionData() { BitEnumMask = this.BitEnumMask };
            base.SaveDefinitionData(ref definitionData);
        }

        internal override void SaveLanguageData(ref DpiParameterInstanceLanguageData langData)
        {
            // Copies the names into a new Dictionary, so later changes to this parameter do not
            // alter the saved data.
            langData = new DpiParameterInstanceEnumLanguageData() { Enumerations = new Dictionary<byte, string>(this.EnumValues) };
            base.SaveLanguageData(ref langData);
        }

        internal override void LoadLanguageData(DpiParameterInstanceLanguageData langData)
        {
            // The base runs first. The direct cast then throws InvalidCastException for non-enum
            // language data, unlike InitializeEnums, which just skips it.
            base.LoadLanguageData(langData);

            DpiParameterInstanceEnumLanguageData enumLang = (DpiParameterInstanceEnumLanguageData)langData;
            this.m_EnumList.Clear();
            this.m_Enumerations.Clear();
            foreach (var pair in enumLang.Enumerations)
            {
                this.m_EnumList.Add(pair);
                this.m_Enumerations.Add(pair.Key, pair.Value);
            }
        }

        internal override ResultInfo ReloadLanguageData(ProgressTask progressTask)
        {
            // The base reload must succeed before the bit names are re-read from the device and
            // replace the current ones.
            var result = base.ReloadLanguageData(progressTask);
            if (!result.IsSuccess)
                return result;

            return this.ReadEnumerations(progressTask);
        }

        /// <summary>
        /// Reads the bit names from the device.
        /// </summary>
        private ResultInfo ReadEnumerations(ProgressTask progressTask)
        {
            // Cleared before the descriptor test, so a parameter without the Enum flag ends up
            // with no names at all.
            this.m_EnumList.Clear();
            this.m_Enumerations.Clear();
            // Read enumerations
            if (EnumHelper.IsBitSetUInt32(Descriptor, DpiParameterDescriptor.Enum))
            {
                var ba = this.AvailableBits;
                // The result bounds the highest entry requested, starting from 0. A negative
                // result is logged and clamped to 0, so entry 0 is still requested.
                int maxValue = Math2.MostSignificantBitSet((uint)ba.Data);
                if (maxValue < 0)
                {
                    DpiParameterClass.logger.Warn("Max value for bit-enum is 0");
                    maxValue = 0;
                }

                ResponseMessage<List<KeyValuePair<byte, String>>> response;
                // International devices use the international text read; both calls take the same
                // port, parameter and range.
                if (InternalOwner.IsInternational)
                    response = InternalOwner.Translator.ReadIntnlEnumText(
                            InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, 0, (byte)maxValue, progressTask);
                else
                    response = InternalOwner.Translator.ReadEnumText(
                            InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, 0, (byte)maxValue, progressTask);

                if (!response.ResultInfo.IsSuccess)
                    return response.ResultInfo;
                // Cancellation is checked only after a successful read, so a read error is
                // reported even if the task was canceled.
                if (progressTask.Cancel)
                    return ResultInfo.GetCanceledResult();

                // Fills under LockObject_2, the lock the validation methods also take.
                lock (LockObject_2)
                {
                    foreach (var pair in response.ResponseData)
                    {
                        // Each name passes through StringExtensions.TrimNullWhite before it is
                        // stored in both collections.
                        var item = new KeyValuePair<byte, string>(pair.Key, StringExtensions.TrimNullWhite(pair.Value));
                        m_EnumList.Add(item);
                        m_Enumerations.Add(item.Key, item.Value);
                    }
                }   // end lock (LockObject_2)
            }

            return ResultInfo.GetSuccessResult();
        }

        // ================== Scale / Unscale ==================

        #region IDpiBasicParameterItem
        public override String GetInternalPrintedValue(decimal value)
        {
            // Values outside 0..uint.MaxValue print as plain decimals. Values inside print as
            // uppercase hex without a prefix, and the cast truncates fractions: 255.7 becomes 255,
            // then "FF".
            if (value < 0 || value > uint.MaxValue)
                return value.ToString();
            else
                return ((uint)value).ToString("X");
        }

        public override string GetInternalPrintedValue(double value)
        {
            // Same rule as the decimal overload: out-of-range values print as numbers, in-range
            // values are truncated to uint and printed as hex.
            if (value < 0 || value > uint.MaxValue)
                return value.ToString();
            else
                return ((uint)value).ToString("X");
        }

        public override string GetScaledPrintedValue(decimal value)
        {
            // In-range values are rebuilt as DpiParameterData with this descriptor, so the
            // descriptor decides how the text looks.
            if (value < 0 || value > uint.MaxValue)
                return value.ToString();
            else
                return DpiParameterData.Create((uint)value, Descriptor).ToString();
        }

        public override string GetScaledPrintedValue(double value)
        {
            // Unlike the decimal overload, this one passes the rebuilt value through ScaleValue(1,
            // 1, 1, 0, 0) before formatting.
            if (value < 0 || value > uint.MaxValue)
                return value.ToString();
            else
                return DpiParameterData.Create((uint)value, Descriptor).ScaleValue(1, 1, 1, 0, 0).ToString();
        }

        public override ResultInfo TryParseInternal(String internalString, out KindredData<DpiParameterData> internalData)
        {
            // Stays null on failure, so callers must check the result first.
            internalData = null;

            DpiParameterData internalValue;
            // Parsing is delegated to the last read value, so the accepted format follows that
            // value's type. On failure the header is replaced with an out-of-range header naming
            // port and parameter, and virtual devices get the host variant.
            var result = this.InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out internalValue);
            if (!result.IsSuccess)
            {
                result.ErrorMessage.Header =
                    String.Format(Owner.IsVirtualDevice ? BRIROTO.StdDrive.DPI.Properties.Resources.ParamHostOutOfRange_Header :
                                    BRIROTO.StdDrive.DPI.Properties.Resources.ParamOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }
            // Stamped with the current UTC time and marked as not a min/max value.
            internalData = GetFullInternalData(internalValue, false, DateTime.UtcNow);
            return result;
        }

        public override ResultInfo TryParseScaled(String scaledString, out KindredData<DpiParameterData> scaledData)
        {
            scaledData = null;

            DpiParameterData scaledValue;
            // Same approach as TryParseInternal, using the last read scaled value as the parser.
            var result = this.ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out scaledValue);
            if (!result.IsSuccess)
            {
                result.ErrorMessage.Header =
                    String.Format(Owner.IsVirtualDevice ? BRIROTO.StdDrive.DPI.Properties.Resources.ParamHostOutOfRange_Header :
                                    BRIROTO.StdDrive.DPI.Properties.Resources.ParamOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }
            scaledData = GetFullScaledData(scaledValue, false, DateTime.UtcNow);
            return result;
        }

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            // The type check comes first, so a value of another data type never reaches the limit
            // comparisons.
            if (value.DataType != DpiParameterExtensions.ParameterType(Descriptor))
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Failure,
                                    new ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.IllegalValue_Header,
                                        String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.NotInteger, value.ToString()))));

            // The limits are read under LockObject_2 so the comparison uses a consistent pair of
            // values.
            lock (LockObject_2)
            {
                if (value > this.m_InternalMaximum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ErrorIsMax,
                                                    new ResultInfoErrorText(
                                                            String.Format(Owner.IsVirtualDevice ? BRIROTO.StdDrive.DPI.Properties.Resources.ParamHostOutOfRange_Header :
                                                                                    BRIROTO.StdDrive.DPI.Properties.Resources.ParamOutOfRange_Header,
                                                                                Owner.Port.Number, Number),
                                                            String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.BeyondMax,
                                                                            value.ToString(), this.m_InternalMaximum.LastRead.Value_Data.ToString()))));
                else if (value < this.m_InternalMinimum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ErrorIsMin,
                                                    new ResultInfoErrorText(
                                                            String.Format(Owner.IsVirtualDevice ? BRIROTO.StdDrive.DPI.Properties.Resources.ParamHostOutOfRange_Header :
                                                                                    BRIROTO.StdDrive.DPI.Properties.Resources.ParamOutOfRange_Header,
                                                                                Owner.Port.Number, Number),
                                                            String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.BeyondMin,
                                                                            value.ToString(), this.m_InternalMinimum.LastRead.Value_Data.ToString()))));
            }


            // Example: AvailableBits 0x0C and value 0x05 give bits 0x04, which differs from 0x05,
            // so validation fails. The message shows the whole value rebuilt as a bit array.
            uint val = ((DpiBitArray)value).GetUIntToWrite();
            uint bits = val & (uint)AvailableBits.Data;
            if (val != bits)
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Failure,
                                    new ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.IllegalValue_Header,
                                        String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.BitStringHasBadActiveBit_Message,
                                            new DpiBitArray(BitConverter.GetBytes(val), 0, Descriptor).ToString()))));

            // A passing value is returned unchanged.
            return new ValidateResponse<DpiParameterData>(value);
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData,
            out KindredData<DpiParameterData> internalData)
        {
            internalData = null;
            // Applies the same type, range and available-bit checks as ValidateInternal, but to
            // the scaled value and scaled limits.
            if (scaledData.Value_Data.DataType != DpiParameterExtensions.ParameterType(Descriptor))
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Failure,
                                    new ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.IllegalValue_Header,
                                        String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.NotInteger, scaledData.Value_Data.ToString()))));

            lock (LockObject_2)
            {
                if (scaledData.Value_Data > this.m_ScaledMaximum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ErrorIsMax,
                                                    new ResultInfoErrorText(
                                                            String.Format(Owner.IsVirtualDevice ? BRIROTO.StdDrive.DPI.Properties.Resources.ParamHostOutOfRange_Header :
                                                                                    BRIROTO.StdDrive.DPI.Properties.Resources.ParamOutOfRange_Header,
                                                                                Owner.Port.Number, Number),
                                                            String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.BeyondMax,
                                                                            scaledData.Value_Data.ToString(), this.m_ScaledMaximum.LastRead.Value_Data.ToString()))));
                else if (scaledData.Value_Data < this.m_ScaledMinimum.LastRead.Value_Data)
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ErrorIsMin,
                                                    new ResultInfoErrorText(
                                                            String.Format(Owner.IsVirtualDevice ? BRIROTO.StdDrive.DPI.Properties.Resources.ParamHostOutOfRange_Header :
                                                                                    BRIROTO.StdDrive.DPI.Properties.Resources.ParamOutOfRange_Header,
                                                                                Owner.Port.Number, Number),
                                                            String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.BeyondMin,
                                                                            scaledData.Value_Data.ToString(), this.m_ScaledMinimum.LastRead.Value_Data.ToString()))));
            }

            uint val = ((DpiBitArray)scaledData.Value_Data).GetUIntToWrite();
            uint bits = val & (uint)AvailableBits.Data;
            if (val != bits)
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Failure,
                                    new ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.IllegalValue_Header,
                                        String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.BitStringHasBadActiveBit_Message,
                                            new DpiBitArray(BitConverter.GetBytes(val), 0, Descriptor).ToString()))));

            // Conversion to internal form runs only after all checks pass. On success,
            // internalData is filled through the out parameter while the scaled value is what gets
            // returned.
            ResultInfo cvt = this.TryConvertScaledToInternal(scaledData, false, out internalData);
            if (!cvt.IsSuccess)
            {
                // A conversion failure becomes a Failure validation result carrying the
                // conversion's error message.
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Failure, cvt.ErrorMessage));
            }
            return new ValidateResponse<DpiParameterData>(scaledData.Value_Data);
        }

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, 
            bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            // A type mismatch throws instead of returning a failed ResultInfo, unlike the
            // validation methods.
            if (internalData.Value_Data.DataType != DpiParameterExtensions.ParameterType(Descriptor))
                throw new ArgumentException("Cannot convert a value that is a different data type");

            ushort reg550, reg525Num, reg525Den;
            short preExp;
            // GetScales_2 supplies the four scale factors. ScaleValue receives them together with
            // the descriptor's decimal places.
            GetScales_2(out reg550, out reg525Num, out reg525Den, out preExp);
            DpiParameterData scaledValue = internalData.Value_Data.ScaleValue(reg550, reg525Num,
                                                reg525Den, preExp, DpiParameterExtensions.GetDecimalPlaces(Descriptor));
            // Keeps the input's timestamp rather than stamping the current time.
            scaledData = GetFullScaledData(scaledValue, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, 
            bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != DpiParameterExtensions.ParameterType(Descriptor))
                throw new ArgumentException("Cannot convert a value that is a different data type");

            ushort reg550, reg525Num, reg525Den;
            short preExp;

            GetScales_2(out reg550, out reg525Num, out reg525Den, out preExp);
            DpiParameterData internalValue;
            // Unscaling can fail. In that case internalData is set to null and the failure result
            // is passed back.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(reg550, reg525Num, reg525Den, preExp,
                                                    DpiParameterExtensions.GetDecimalPlaces(Descriptor), out internalValue);
            if (!result.IsSuccess)
            {
                internalData = null;
                return result;
            }
            // On success the internal value keeps the scaled input's timestamp and the caller's
            // isMinMax flag.
            internalData = GetFullInternalData(internalValue, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        public override KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            // Bundles the timestamp, the value, its string form and its real and integer readings.
            // isMinMax is accepted but not used here.
            return new KindredData<DpiParameterData>(utcTime, internalValue, internalValue.ToString(), 
                                                        internalValue.Value_Real, internalValue.Value_Integer);
        }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            // Built exactly like GetFullInternalData, so internal and scaled data carry the same
            // fields for a bit parameter.
            return new KindredData<DpiParameterData>(utcTime, scaledValue, scaledValue.ToString(), scaledValue.Value_Real, scaledValue.Value_Integer);
        }
        #endregion
    }
}
