/*
 * Models a bit-field diagnostic item on a drive: it tracks which bits the device allows, keeps a
 * text label per bit, and parses, validates and scales values for it. Initialize runs its steps in
 * a fixed order. First it may refresh the descriptor from the connection, then it runs the base
 * setup. Next it builds the allowed-bit mask from the last-read maximum, and last it loads labels
 * from saved language data or from the device. Labels live in two parallel collections, one sorted
 * by key and one in source order. Every path that fills them clears both first and adds each pair
 * to both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary>
    /// Bit-enumeration variant of the diagnostic instance; values are bit arrays whose set bits
    /// must fall inside AvailableBits.
    /// </summary>
    internal class DpiDiagnosticInstanceBit :DpiDiagnosticInstance, IDpiDiagnosticInstanceBit
    {
        /// <summary>
        /// Extended to hold the enumeration values
        /// </summary>
        private SortedList<byte, string> m_Enumerations = new SortedList<Byte, string>();
        /// <summary>
        /// Holds the same pairs as m_Enumerations, but in the order they arrived from language data
        /// or the device rather than sorted by key.
        /// </summary>
        private List<KeyValuePair<byte, string>> m_EnumList = new List<KeyValuePair<byte, string>>();

        #region Properties
        /// <summary>
        /// Mask that holds the bits currently available in this parameter
        /// </summary>
        public BitVector32 AvailableBits
        {
            // Set only by InitializeBitMask; until then it is an empty vector, so validation
            // rejects every set bit.
            get;
            private set;
        }

        /// <summary>
        /// Determines the string equivalent of an unscaled data
        /// </summary>
        public ReadOnlySortedList<byte, string> EnumValues
        {
            get;
            private set;
        }

        /// <summary>
        /// Read-only wrapper over m_EnumList, so callers see later Clear and Add calls without
        /// needing a new reference.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<byte, string>> EnumList
        {
            get;
            private set;
        }
        #endregion

        #region Construction
        internal DpiDiagnosticInstanceBit(DpiDiagnosticClass owner, UInt16 diagNumber)
            : base(owner, diagNumber)
        {
            // The wrappers are created once here and the backing fields are never reassigned, so
            // the exposed properties stay valid across every reload of the labels.
            EnumValues = new ReadOnlySortedList<byte, string>(m_Enumerations);
            EnumList = new ReadOnlyCollection<KeyValuePair<byte, string>>(m_EnumList);
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Initializes various fields within this instance.  Used to allow live polling of the device.
        /// </summary>
        protected internal override ResultInfo Initialize(ItemInitializeInfo itemInfo)
        {
            // Runs before base.Initialize so that any descriptor read from the device is already
            // in itemInfo.ItemDefData when the base step runs.
            ResultInfo result = UpdateItemInfo(itemInfo);
            // Cancellation is checked before the result, so a canceled task reports as canceled
            // even when the step also failed.
            if (itemInfo.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            if (!result.IsSuccess)
            {
                return result;
            }

            result = base.Initialize(itemInfo);
            if (!result.IsSuccess)
            {
                return result;
            }

            // The mask must exist before the labels are read, because ReadEnumerations sizes its
            // device request from AvailableBits.
            result = InitializeBitMask(itemInfo);
            if (itemInfo.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }
            if (!result.IsSuccess)
            {
                return result;
            }

            // The enum result is returned as is, whether it succeeded or failed, unless the task
            // was canceled.
            result = InitializeEnums(itemInfo);
            if (itemInfo.ProgressTask.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }

            return result;
        }

        private ResultInfo UpdateItemInfo(ItemInitializeInfo itemInfo)
        {
            // Nothing is read when there is no full definition data, when that data was saved at
            // Version1 or later, or when no translator exists; only older saved definitions
            // trigger a device read.
            if (itemInfo.FullDefData.IsNull() ||
                itemInfo.FullDefData.SavedVersion >= DpiModuleData.Version1 ||
                this.InternalOwner.Translator.IsNull())
            {
                return ResultInfo.GetSuccessResult();
            }

            ResponseMessage<DpiDiagnosticOnlineFull> response;

            // Asks the device for the full record of this diagnostic number on the owner's port,
            // honoring the virtual-device flag.
            response = this.InternalOwner.Translator.ReadFullInfo(this.InternalOwner.Port.Number, 
                this.InternalOwner.IsVirtualDevice, this.Number, MessagePriority.Normal);
            if (!response.ResultInfo.IsSuccess)
            {
                return response.ResultInfo;
            }

            // Only the descriptor is taken from the response; the flag is OR-ed in so any other
            // sources already recorded are kept.
            itemInfo.ItemDefData.Descriptor = response.ResponseData.DpiDiagnosticDescriptor;
            itemInfo.DidInitializeFrom |= InitializeFrom.Connection;

            return response.ResultInfo;
        }

        private ResultInfo InitializeBitMask(ItemInitializeInfo itemInfo)
        {
            // Casting through uint and then int keeps the low 32 bits as a raw pattern, so bit 31
            // survives as a negative int; for example, a maximum of 0x0000000B makes bits 0, 1 and
            // 3 available.
            AvailableBits = new BitVector32((int)(uint)(MaximumInternalData.LastRead.Value_Integer));
            return ResultInfo.GetSuccessResult();
        }
        private ResultInfo InitializeEnums(ItemInitializeInfo itemInfo)
        {
            // The as cast yields null when the language data is missing or of another type, which
            // sends control to the device branch.
            DpiDiagnosticInstanceEnumLanguageData enumLangData = itemInfo.ItemLangData as DpiDiagnosticInstanceEnumLanguageData;

            m_EnumList.Clear();
            m_Enumerations.Clear();

            // Saved labels take precedence; the device is read only when there are none and
            // LangFromConnection is set, and otherwise both collections stay empty and success is
            // returned.
            if (!object.ReferenceEquals(enumLangData, null))
            {
                
                foreach (KeyValuePair<byte, string> e in enumLangData.Enumerations)
                {
                    m_EnumList.Add(e);
                    // SortedList.Add throws ArgumentException on a duplicate key, so the source
                    // must not repeat a bit index.
                    m_Enumerations.Add(e.Key, e.Value);
                }
            }
            else if (itemInfo.LangFromConnection)
            {
                ResultInfo result;

                // ReadEnumerations clears both collections again itself; on failure its result is
                // returned and the connection flag is not set.
                result = ReadEnumerations(itemInfo.ProgressTask);
                if (!result.IsSuccess)
                {
                    return result;
                }
                itemInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region Converters
        /// <summary>
        /// Returns a string that represents the hexidecimal value of the Value field.
        /// </summary>
        public override string GetInternalPrintedValue(decimal value)
        {
            // Values outside the UInt32 range print in plain decimal form; values in range are
            // truncated to an integer and printed in hex, so 255 gives "FF" and 10.7 gives "A".
            if (value < 0  || value > UInt32.MaxValue)
            {
                return value.ToString();
            }
            return ((UInt32)value).ToString("X");
        }

        public override string GetInternalPrintedValue(double value)
        {
            if (value < 0 || value > UInt32.MaxValue)
            {
                return value.ToString();
            }
            return ((UInt32)value).ToString("X");
        }

        /// <summary>
        /// The scaled value in a bit enumeration is the same as the unscaled value.
        /// </summary>
        public override string GetScaledPrintedValue(decimal value)
        {
            if (value < 0 || value > UInt32.MaxValue)
            {
                return value.ToString();
            }


            // The text comes from a data object built with this item's descriptor, so the
            // descriptor's type decides the printed format.
            return DpiParameterData.Create((uint)value, Descriptor).ToString();
        }

        public override string GetScaledPrintedValue(double value)
        {
            if (value < 0 || value > UInt32.MaxValue)
            {
                return value.ToString();
            }
            // Unlike the decimal overload, this one passes the value through ScaleValue with unit
            // factors and zero offset and decimals before printing.
            return DpiParameterData.Create((uint)value, Descriptor).ScaleValue(1, 1, 1, 0, 0).ToString();
        }
        #endregion

        #region Processing
        public override ResultInfo TryParseInternal(string internalString,
            out KindredData<DpiParameterData> internalData)
        {
            internalData = null;

            DpiParameterData value;

            // Parsing goes through the last-read internal value, so the string is read as the same
            // data type the device returned.
            ResultInfo result = InternalValue.LastRead.Value_Data.TryCreateFromString(internalString, out value);
            if (!result.IsSuccess)
            {
                // This message has formatting specific to the enumeration -- need to add Port and Diag information to the message header.
                result.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ?
                                                            Resources.DiagnosticHostOutOfRange_Header :
                                                            Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number);
                // The returned result carries the reworded header, and internalData stays null.
                return result;
            }

            // A successful parse is stamped with the current UTC time and marked as not a min or
            // max value.
            internalData = GetFullInternalData(value, false, DateTime.UtcNow);
            return result;
        }

        public override ResultInfo TryParseScaled(string scaledString, 
            out KindredData<DpiParameterData> scaledData)
        {
            scaledData = null;

            DpiParameterData value;
            ResultInfo result = ScaledValue.LastRead.Value_Data.TryCreateFromString(scaledString, out value);
            if (!result.IsSuccess)
            {
                // This message has formatting specific to the enumeration -- need to add Port and Diag information to the message header.
                result.ErrorMessage.Header = string.Format(Owner.IsVirtualDevice ?
                                                            Resources.DiagnosticHostOutOfRange_Header :
                                                            Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number);
                return result;
            }

            scaledData = GetFullScaledData(value, false, DateTime.UtcNow);
            return result;
        }

       

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            // The type check comes first, so the casts to DpiBitArray further down see only values
            // of the descriptor's type.
            if (value.DataType != Descriptor.ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Invalid,
                    new ResultInfoErrorText(Resources.IllegalValue_Header,
                        string.Format(Resources.NotInteger, value.ToString()))));
            }
            // Bounds are compared while holding LockObject_2, the same lock ReadEnumerations holds
            // while filling labels. A value above the maximum is reported as CorrectableMax before
            // the minimum is checked.
            lock (LockObject_2)
            {
                if (value > m_InternalMaximum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.CorrectableMax,
                        new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header :
                        Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number),
                        string.Format(Resources.BeyondMax, value.ToString(),
                        m_InternalMaximum.Current_Unlocked.Value_Data.ToString()))));
                }

                if (value < m_InternalMinimum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.CorrectableMin,
                        new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header :
                        Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number),
                        string.Format(Resources.BeyondMin, value.ToString(),
                        m_InternalMinimum.Current_Unlocked.Value_Data.ToString()))));
                }
            }

            // Any requested bit outside the mask makes the value Invalid. With mask 0x0B, 0x09
            // passes, but 0x0D masks to 0x09, which differs, so it is rejected. The message shows
            // the whole requested pattern, not just the offending bits.
            uint bitsToChange = ((DpiBitArray)value).GetUIntToWrite();
            uint maskedValue = bitsToChange & ((uint)AvailableBits.Data);

            if (bitsToChange != maskedValue)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Invalid,
                    new ResultInfoErrorText(Resources.IllegalValue_Header,
                        string.Format(Resources.BitStringHasBadActiveBit_Message, 
                        new DpiBitArray(BitConverter.GetBytes(bitsToChange), 0, (DpiParameterDescriptor)Descriptor).ToString()))));
            }
            return new ValidateResponse<DpiParameterData>(value);
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> value, out KindredData<DpiParameterData> internalData)
        {
            internalData = null;
            
            // Runs the same type, bound and mask checks as ValidateInternal, but against the
            // scaled bounds; internalData stays null unless every check passes.
            if (value.Value_Data.DataType != Descriptor.ParameterType())
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Invalid,
                    new ResultInfoErrorText(Resources.IllegalValue_Header,
                        string.Format(Resources.NotInteger, value.ToString()))));
            }
            lock (LockObject_2)
            {
                if ((DpiParameterData)value > m_ScaledMaximum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.CorrectableMax,
                        new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header :
                        Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number),
                        string.Format(Resources.BeyondMax, value.ToString(),
                        m_ScaledMaximum.Current_Unlocked.Value_Data.ToString()))));
                }

                if ((DpiParameterData)value < m_ScaledMinimum.Current_Unlocked.Value_Data)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.CorrectableMin,
                        new ResultInfoErrorText(string.Format(Owner.IsVirtualDevice ? Resources.DiagnosticHostOutOfRange_Header :
                        Resources.DiagnosticOutOfRange_Header, Owner.Port.Number, Number),
                        string.Format(Resources.BeyondMin, value.ToString(),
                        m_ScaledMinimum.Current_Unlocked.Value_Data.ToString()))));
                }
            }
            
            //make sure no active bits were specified for bits that should not be active 
            uint bitsToChange = ((DpiBitArray)(DpiParameterData)value).GetUIntToWrite();
            uint maskedValue = bitsToChange & ((uint)AvailableBits.Data);

            if (bitsToChange != maskedValue)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Invalid,
                    new ResultInfoErrorText(Resources.IllegalValue_Header,
                        string.Format(Resources.BitStringHasBadActiveBit_Message,
                        new DpiBitArray(BitConverter.GetBytes(bitsToChange), 0, (DpiParameterDescriptor)Descriptor).ToString()))));
            }

            // Conversion runs last, and its output becomes the out parameter while the response
            // carries the scaled value unchanged; a failed conversion turns into Invalid with the
            // conversion's own message.
            ResultInfo result = TryConvertScaledToInternal(value, false, out internalData);
            if (!result.IsSuccess)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.Invalid,
                    result.ErrorMessage));
            }

            return new ValidateResponse<DpiParameterData>((DpiParameterData)value);
        }

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax,
            out KindredData<DpiParameterData> scaledData)
        {
            // A type mismatch throws here rather than returning a failed result, so callers must
            // check the type first, as the validators do.
            if (internalData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }

            UInt16 a, b, d;
            Int16 e;

            // The scaling factors from GetScales and the descriptor's decimal places feed the
            // conversion; TryConvertScaledToInternal uses the same factors for the reverse step.
            GetScales(out a, out b, out d, out e);
            DpiParameterData scaledValue = internalData.Value_Data.ScaleValue(a, b, d, e, Descriptor.GetDecimalPlaces());

            // The input's timestamp is carried over, so the scaled value keeps the time of the
            // internal reading.
            scaledData = GetFullScaledData(scaledValue, isMinMax, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax,
            out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }
            UInt16 a, b, d;
            Int16 e;

            GetScales(out a, out b, out d, out e);
            DpiParameterData internalValue;

            // If unscaling fails, internalData is set to null and the unscale result is passed
            // back unchanged.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(a, b, d, e, Descriptor.GetDecimalPlaces(), out internalValue);
            
            if (!result.IsSuccess)
            {
                internalData = null;
                return result;
            }

            internalData = GetFullInternalData(internalValue, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        public override KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            // isMinMax does not change the result; the value is stored along with its text, real
            // and integer forms under the given time.
            return new KindredData<DpiParameterData>(utcTime, internalValue,
                internalValue.ToString(), internalValue.Value_Real,
                internalValue.Value_Integer);
        }

        /// <summary>
        /// Built the same way as GetFullInternalData, so scaled and internal wrappers differ only
        /// in the value passed in.
        /// </summary>
        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            return new KindredData<DpiParameterData>(utcTime, scaledValue,
                scaledValue.ToString(), scaledValue.Value_Real,
                scaledValue.Value_Integer);
        }
        #endregion

        /// <summary>
        /// Initializes this diagnostic instance by reading the enumerations
        /// from the device.
        /// </summary>
        private ResultInfo ReadEnumerations(ProgressTask progressTask)
        {
            //empty our current list and dictionary
            m_EnumList.Clear();
            // Both collections are cleared before the descriptor check and before the device read,
            // so a failed or skipped read leaves no labels at all.
            m_Enumerations.Clear();

            //Enumerations are only available for enum and bit types
            if (Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Enum))
            {
                // The highest set bit of the mask sets the upper bound of the label request. A
                // negative index is logged as an empty mask and clamped to 0, so the request still
                // covers bit 0.
                int maxIndex = Math2.MostSignificantBitSet((uint)AvailableBits.Data);
                if (maxIndex < 0)
                {
                    DpiDiagnosticClass.logger.Warn("Max value for bit-enum is 0");
                    maxIndex = 0;
                }
                //determine which translation method we should use
                ResponseMessage<List<KeyValuePair<byte, string>>> response;

                // The International flag only picks which translator call is made; both get the
                // same port, virtual flag, number and index range.
                if (InternalOwner.IsInternational)
                {
                    response = InternalOwner.Translator.ReadIntnlEnumText(InternalOwner.Port.Number,
                        InternalOwner.IsVirtualDevice, Number, 0, (byte)maxIndex, progressTask);
                }
                else
                {
                    response = InternalOwner.Translator.ReadEnumText(InternalOwner.Port.Number,
                        InternalOwner.IsVirtualDevice, Number, 0, (byte)maxIndex, progressTask);
                }
                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }
                // Cancellation is checked after success, so a read that completed but was canceled
                // still discards its data.
                if (progressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }

                // Each label has null and white characters trimmed before it is stored, and a
                // duplicate key from the device makes SortedList.Add throw.
                lock (LockObject_2)
                {
                    foreach (KeyValuePair<byte, string> pair in response.ResponseData)
                    {
                        KeyValuePair<byte, string> newPair = new KeyValuePair<byte, string>(pair.Key, pair.Value.TrimNullWhite());
                        m_EnumList.Add(newPair);
                        m_Enumerations.Add(newPair.Key, newPair.Value);
                    }
                }
            }
                
            return ResultInfo.GetSuccessResult();
        }

        internal override void SaveDefinitionData(ref DpiDiagnosticInstanceDefinitionData definitionData)
        {
            // The caller's object is replaced with the bit-specific type before the base fills it,
            // so the caller receives the derived definition data.
            definitionData = new DpiDiagnosticInstanceBitDefinitionData();
            base.SaveDefinitionData(ref definitionData);
        }

        internal override void SaveLanguageData(ref DpiDiagnosticInstanceLanguageData langData)
        {
            // Labels are copied into a new dictionary, so the saved data does not share
            // m_Enumerations; InitializeEnums later reads this same type back.
            langData = new DpiDiagnosticInstanceEnumLanguageData() { Enumerations = new Dictionary<Byte, String>(EnumValues) };
            base.SaveLanguageData(ref langData);
        }

        internal override void LoadLanguageData(DpiDiagnosticInstanceLanguageData langData)
        {
            base.LoadLanguageData(langData);

            // A direct cast, so language data of any other type throws InvalidCastException
            // instead of being skipped.
            DpiDiagnosticInstanceEnumLanguageData enumData = (DpiDiagnosticInstanceEnumLanguageData)langData;

            m_EnumList.Clear();
            m_Enumerations.Clear();

            foreach (KeyValuePair<byte, string> kvp in enumData.Enumerations)
            {
                m_EnumList.Add(kvp);
                m_Enumerations.Add(kvp.Key, kvp.Value);
            }
        }

        internal override ResultInfo ReloadLanguageData(ProgressTask progressTask)
        {
            ResultInfo result;

            // The base reload runs first, and its failure leaves the labels untouched. After that,
            // labels are always re-read from the device, even when saved ones exist.
            result = base.ReloadLanguageData(progressTask);

            if (!result.IsSuccess)
            {
                return result;
            }

            return ReadEnumerations(progressTask);
        }

        
    }
}
