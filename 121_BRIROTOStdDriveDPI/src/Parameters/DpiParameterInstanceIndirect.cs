/*
 * Models an integer parameter whose value points at another parameter by slot and parameter
 * number, plus a bit index when the extended descriptor's IndirectMode bit is set. Initialize runs
 * in a fixed order: it corrects the descriptor, runs base initialization, sets IsDigitalIndirect,
 * then fills ZeroText and the selector list. Each of those comes from cached definition or
 * language data when present, or else is read from the device through the owner's Translator.
 * Printing, parsing, validation and scaled conversion all decode the raw UInt32 through
 * DpiIndirect, using GetTextForZero for the disabled case. GetAllAvailableReferences combines the
 * selector list with other ports' indirect lists to build per-port choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// This holds a parameter instance and any extra information needed to keep that instance
    /// up to date when it is used in the full MELVIZA context.
    /// </summary>
    internal class DpiParameterInstanceIndirect : DpiParameterInstanceInt, IDpiParameterInstanceIndirect
    {
        #region Variables

        /// <summary>
        /// Backing store for SelectorList. It is filled only by InitializeIndirectList or
        /// ReadIndirectList, and SaveDefinitionData copies it.
        /// </summary>
        private List<ushort> m_SelectorList = new List<ushort>();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">The parameter class that owns this instance.</param>
        /// <param name="parNumber">The parameter that is assigned to this instance.</param>
        internal DpiParameterInstanceIndirect(DpiParameterClass owner, UInt16 parNumber) : base(owner, parNumber)
        {
            // ReadOnlyCollection wraps the list rather than copying it, so items added later
            // during Initialize show through this view.
            SelectorList = new ReadOnlyCollection<UInt16>(m_SelectorList);
        }

        #endregion

        #region General Properties

        /// <summary>
        /// When true, values carry a bit index as well as slot and parameter, and the Decimal and
        /// Double printing overloads multiply the value by 100 before decoding.
        /// </summary>
        public Boolean IsDigitalIndirect { get; private set; }

        #endregion

        #region Initialize

        #region Public

        /// <summary>
        /// Initializes this item with everything it needs to operate.
        /// </summary>
        /// <param name="itemInfo">What items are available and what item should be used for initialization.</param>
        protected override internal ResultInfo Initialize(ItemInitializeInfo itemInfo)
        {
            // Order is very important here because if there is a problem parsing out the rev data
            // it will be part of the rev data
            ResultInfo result = InitializeDescriptor(itemInfo);

            // InitializeDescriptor always returns success, so overwriting its result loses
            // nothing. Running it first means base.Initialize sees the descriptor after any
            // correction.
            result = base.Initialize(itemInfo);

            if (!result.IsSuccess)
            { return result; }

            // Must follow base.Initialize, because ExtendedDescriptor is read here and
            // InitializeZeroText and SelfValidate depend on this flag.
            IsDigitalIndirect = (ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.IndirectMode));

            // ZeroText MUST be initialized after extended descriptor is set
            result = InitializeZeroText(itemInfo);
            // Cancellation is checked before the failure result, so a cancelled task reports
            // cancellation even if the zero text step also failed.
            if (itemInfo.ProgressTask.Cancel)
            { return ResultInfo.GetCanceledResult(); }

            if (!result.IsSuccess)
            { return result; }

            // Finally set the indirect list
            result = InitializeIndirectList(itemInfo);
            if (itemInfo.ProgressTask.Cancel)
            { return ResultInfo.GetCanceledResult(); }

            // Returns the selector list result as is, so a read failure there is passed back to
            // the caller.
            return result;
        }

        #endregion

        #region Private

        /// <summary>
        /// Uses the cached definition descriptor when ItemDefData exists, otherwise the offline
        /// descriptor. A wrong type or a set SignType bit is logged and corrected in place instead
        /// of failing initialization.
        /// </summary>
        private ResultInfo InitializeDescriptor(ItemInitializeInfo itemInfo)
        {
            // Set the default
            if (!ReferenceEquals(itemInfo.ItemDefData, null))
            {
                if (itemInfo.ItemDefData.Descriptor.ParameterType() != DpiParameterType.Int32)
                {
                    DpiParameterClass.logger.Error("Parameter reference has incorrect data type");
                    unchecked
                    {
                        // UInt32.MaxValue - 0x70007 is 0xFFF8FFF8, so the AND clears the bits in
                        // 0x70007 and the OR then sets DataTypeBit3.
                        itemInfo.ItemDefData.Descriptor &= (DpiParameterDescriptor)(UInt32.MaxValue - 0x70007);
                        itemInfo.ItemDefData.Descriptor |= DpiParameterDescriptor.DataTypeBit3;
                    }
                }
                if (itemInfo.ItemDefData.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.SignType))
                {
                    DpiParameterClass.logger.Error("Parameter reference has signed data type");
                    unchecked
                    {
                        // UInt32.MaxValue - 0x8 is 0xFFFFFFF7, so only the bit masked by 0x8 is
                        // cleared.
                        itemInfo.ItemDefData.Descriptor &= (DpiParameterDescriptor)(UInt32.MaxValue - 0x8);
                    }
                }
            }
            else
            {
                // Same correction as the cached branch, but applied to the offline descriptor.
                if (itemInfo.OfflineFull.DpiDescriptor.ParameterType() != DpiParameterType.Int32)
                {
                    DpiParameterClass.logger.Error("Parameter reference has incorrect data type");
                    unchecked
                    {
                        itemInfo.OfflineFull.DpiDescriptor &= (DpiParameterDescriptor)(UInt32.MaxValue - 0x70007);
                        itemInfo.OfflineFull.DpiDescriptor |= DpiParameterDescriptor.DataTypeBit3;
                    }
                }
                if (itemInfo.OfflineFull.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.SignType))
                {
                    DpiParameterClass.logger.Error("Parameter reference has signed data type");
                    unchecked
                    {
                        itemInfo.OfflineFull.DpiDescriptor &= (DpiParameterDescriptor)(UInt32.MaxValue - 0x8);
                    }
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Picks ZeroText from one of three sources: cached reference language data, a device read
        /// when the language comes from the connection and UseZeroText is set, or an empty string
        /// otherwise.
        /// </summary>
        private ResultInfo InitializeZeroText(ItemInitializeInfo itemInfo)
        {
            // The as-cast gives null for any other language data type, which sends control to the
            // device read or the empty default.
            DpiParameterInstanceReferenceLanguageData langData = itemInfo.ItemLangData as DpiParameterInstanceReferenceLanguageData;
            if (!ReferenceEquals(langData, null))
            {
                ZeroText = langData.ZeroText;
            }
            else if (itemInfo.LangFromConnection && ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.UseZeroText))
            {
                // ReadZeroText itself sets ZeroText, and leaves it empty without a device read
                // when DisallowZero is set.
                ResultInfo result = ReadZeroText(itemInfo.ProgressTask);
                if (!result.IsSuccess)
                { return result; }

                // Records that language data was pulled from the device.
                itemInfo.DidInitializeFrom |= InitializeFrom.Lang;
            }
            else
            {
                ZeroText = String.Empty;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Takes the selector list from cached indirect definition data if present, otherwise reads
        /// it from the device. Entries are appended, not replaced.
        /// </summary>
        private ResultInfo InitializeIndirectList(ItemInitializeInfo itemInfo)
        {
            // Any definition data that is not the indirect subtype, or null, falls to the device
            // read.
            DpiParameterInstanceIndirectDefinitionData defData = itemInfo.ItemDefData as DpiParameterInstanceIndirectDefinitionData;
            if (!ReferenceEquals(defData, null))
            {
                m_SelectorList.AddRange(defData.SelectorList);
            }
            else
            {
                ResultInfo result = ReadIndirectList(itemInfo.ProgressTask);
                if (!result.IsSuccess)
                { return result; }
                // Records the device read in DidInitializeFrom, using the Lang flag.
                itemInfo.DidInitializeFrom |= InitializeFrom.Lang;
            }

            return ResultInfo.GetSuccessResult();
        }

        private ResultInfo ReadIndirectList(ProgressTask progressTask)
        {
            // Asks the translator for this parameter's list using the owner's port number and
            // virtual flag.
            ResponseMessage<List<UInt16>> response = InternalOwner.Translator.ReadIndirectList(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, progressTask);
            if (!response.ResultInfo.IsSuccess)
            { return response.ResultInfo; }

            // A cancel after a successful read discards the response, leaving m_SelectorList
            // unchanged.
            if (progressTask.Cancel)
            { return ResultInfo.GetCanceledResult(); }

            m_SelectorList.AddRange(response.ResponseData);

            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #endregion

        #region Item Data Storage

        /// <summary>
        /// Replaces the incoming container with the indirect subtype, holding a copy of the
        /// selector list, before base fills it. InitializeIndirectList later recognizes this type
        /// on reload.
        /// </summary>
        internal override void SaveDefinitionData(ref DpiParameterInstanceDefinitionData definitionData)
        {
            definitionData = new DpiParameterInstanceIndirectDefinitionData()
            {
                SelectorList = new List<UInt16>(m_SelectorList),
            };

            base.SaveDefinitionData(ref definitionData);
        }

        /// <summary>
        /// Uses the reference language subtype so that InitializeZeroText can restore ZeroText from
        /// it.
        /// </summary>
        internal override void SaveLanguageData(ref DpiParameterInstanceLanguageData langData)
        {
            langData = new DpiParameterInstanceReferenceLanguageData()
            {
                ZeroText = ZeroText,
            };

            base.SaveLanguageData(ref langData);
        }

        internal override void LoadLanguageData(DpiParameterInstanceLanguageData langData)
        {
            base.LoadLanguageData(langData);

            // A direct cast, so language data of any other type throws InvalidCastException here.
            DpiParameterInstanceReferenceLanguageData referenceData = (DpiParameterInstanceReferenceLanguageData)langData;
            ZeroText = referenceData.ZeroText;
        }

        /// <summary>
        /// Reloads base language data first and stops on failure. Unlike Initialize, it does not
        /// check UseZeroText before reading the zero text.
        /// </summary>
        internal override ResultInfo ReloadLanguageData(ProgressTask progressTask)
        {
            ResultInfo result = base.ReloadLanguageData(progressTask);
            if (!result.IsSuccess)
            { return result; }

            return ReadZeroText(progressTask);
        }

        private ResultInfo ReadZeroText(ProgressTask progressTask)
        {
            // With DisallowZero set, no device read happens and ZeroText becomes empty, so
            // GetTextForZero falls back to the owner's disabled text.
            if (!ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DisallowZero))
            {
                ResponseMessage<String> response = InternalOwner.Translator.ReadZeroText(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);
                if (!response.ResultInfo.IsSuccess)
                { return response.ResultInfo; }

                if (progressTask.Cancel)
                { return ResultInfo.GetCanceledResult(); }

                // The device string is trimmed with TrimNullWhite before it is stored under
                // LockObject_2.
                lock (LockObject_2)
                { ZeroText = response.ResponseData.TrimNullWhite(); }
            }
            else
            {
                ZeroText = String.Empty;
            }

            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region Value Conversion

        #region Public

        /// <summary>
        /// For digital indirects the value is scaled first, for example 1.5 becomes 150. The cast
        /// below truncates any remaining fraction before DpiIndirect decodes it.
        /// </summary>
        public override String GetScaledPrintedValue(Decimal value)
        {
            if (IsDigitalIndirect)
            {
                value *= 100;
            }

            // The range check runs after scaling, so an out-of-range digital value prints as the
            // ×100 figure.
            if (value < 0 || value > UInt32.MaxValue)
            {
                return value.ToString();
            }

            DpiIndirect indirect = new DpiIndirect(Owner.Node, (UInt32)value, IsDigitalIndirect, GetTextForZero());
            return indirect.ScaledValue.Value_String;

        }

        /// <summary>
        /// Double overload of the Decimal version: it scales by 100 for digital indirects, then
        /// decodes through DpiIndirect when the value fits a UInt32.
        /// </summary>
        public override String GetScaledPrintedValue(Double value)
        {
            if (IsDigitalIndirect)
            {
                value *= 100;
            }

            if (value < 0 || value > UInt32.MaxValue)
            {
                Decimal maxValue = new Decimal(0, 0, (Int32)(UInt32)value, false, IsDigitalIndirect ? (Byte)2 : (Byte)0);
                return maxValue.ToString();
            }

            // The double-to-UInt32 cast truncates toward zero, for example 317.9 becomes 317.
            DpiIndirect indirect = new DpiIndirect(Owner.Node, (UInt32)value, IsDigitalIndirect, GetTextForZero());
            return indirect.ScaledValue.Value_String;
        }

        /// <summary>
        /// Tries the base parser first. Only if that fails does it try the bracketed slot/parameter
        /// form that matches the current mode.
        /// </summary>
        public override ResultInfo TryParseScaled(String scaledString, out KindredData<DpiParameterData> scaledData)
        {
            ResultInfo result = base.TryParseScaled(scaledString, out scaledData);
            if (result.IsSuccess)
            { return result; }

            if (IsDigitalIndirect)
            {
                // Some people like to write indirect values like "Indirect[3,1728,0]" but this is not
                // an actually thing and the StringFormat does not understand this so we need to handle
                // that case here
                IList<String> sections;
                IList<String> values;
                // The values list holds the captured fields, for example "Indirect[3,1728,0]"
                // gives "3", "1728" and "0".
                if (scaledString.TryParseFormattedString(Resources.IndirectStringWithBit, out sections, out values))
                {
                    // Exactly three fields are required. If any one fails to parse, such as a slot
                    // of "300" that does not fit a Byte, the error below is returned.
                    if (values.Count == 3)
                    {
                        Byte slot;
                        UInt16 param;
                        Byte bit;
                        if (Byte.TryParse(values[0], out slot) && UInt16.TryParse(values[1], out param) && Byte.TryParse(values[2], out bit))
                        {
                            // The parsed parts are packed by DpiIndirect, and its scaled value
                            // becomes the result.
                            scaledData = new DpiIndirect(Owner.Node, slot, param, bit, GetTextForZero()).ScaledValue;
                            return ResultInfo.GetSuccessResult();
                        }
                    }
                }
            }
            else
            {
                // Some people like to write indirect values like "Indirect[3,1728]" but this is not
                // an actually thing and the StringFormat does not understand this so we need to handle
                // that case here
                IList<String> sections;
                IList<String> values;
                if (scaledString.TryParseFormattedString(Resources.IndirectString, out sections, out values))
                {
                    // The non-digital form takes exactly two fields, and the bit is passed as
                    // null.
                    if (values.Count == 2)
                    {
                        Byte slot;
                        UInt16 param;
                        if (Byte.TryParse(values[0], out slot) && UInt16.TryParse(values[1], out param))
                        {
                            scaledData = new DpiIndirect(Owner.Node, slot, param, default(Byte?), GetTextForZero()).ScaledValue;
                            return ResultInfo.GetSuccessResult();
                        }
                    }
                }
            }

            // Every unmatched path ends here, with null data and an error that quotes the original
            // text.
            scaledData = null;
            return new ResultInfo(new ResultInfoErrorText(Resources.IllegalValue_Header, String.Format(Resources.InvalidSelectionX, scaledString)));
        }

        #endregion

        #region Validation

        /// <summary>
        /// Base validation runs first, and its failure is returned unchanged before the
        /// indirect-specific checks.
        /// </summary>
        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            ValidateResponse<DpiParameterData> response = base.ValidateInternal(value);
            if (!response.ResultInfo.IsSuccess)
            { return response; }

            return SelfValidate(value);
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalData)
        {
            ValidateResponse<DpiParameterData> response = base.ValidateScaled(scaledData, out internalData);
            if (!response.ResultInfo.IsSuccess)
            { return response; }

            // Checks the scaled input value, not the internalData produced by the base call.
            response = SelfValidate(scaledData.Value_Data);
            if (!response.ResultInfo.IsSuccess)
            { return response; }

            return response;
        }

        /// <summary>
        /// Decodes the raw UInt32 and applies the checks in order. A disabled value passes unless
        /// DisallowZero is set. The target parameter must exist. In digital mode it must also be a
        /// bit item, and the bit must fit its width.
        /// </summary>
        private ValidateResponse<DpiParameterData> SelfValidate(DpiParameterData value)
        {
            DpiIndirect indirect = new DpiIndirect(Owner.Node, value.GetUIntToWrite(), IsDigitalIndirect, GetTextForZero());

            if (indirect.IsDisabled)
            {
                if (ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DisallowZero))
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ValidationFailed, new ResultInfoErrorText(Resources.DisallowZero_Header, Resources.DisallowZero_Message)));
                }
                else
                {
                    return new ValidateResponse<DpiParameterData>(value);
                }
            }

            // A null ParameterItem means the slot/parameter pair did not resolve, and the message
            // reports both numbers.
            if (ReferenceEquals(indirect.ParameterItem, null))
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ValidationFailed, new ResultInfoErrorText(Resources.InvalidParRef_Header, String.Format(Resources.InvalidParRef_Message, indirect.Slot, indirect.Parameter))));
            }

            if (IsDigitalIndirect)
            {
                if (!(indirect.ParameterItem is IDpiBasicParameterItemBit))
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ValidationFailed, new ResultInfoErrorText(Resources.InvalidParRef_Header, String.Format(Resources.InvalidParRefBit_Message, indirect.Slot, indirect.Parameter))));
                }

                Boolean isOverFlow = false;
                // Only the three Bool types are range-checked, so Bool_16 accepts bit 15 and
                // rejects bit 16. Any other type passes this step.
                switch (indirect.ParameterItem.Descriptor.ParameterType())
                {
                    case DpiParameterType.Bool_8:
                        if (indirect.Bit >= 8)
                        {
                            isOverFlow = true;
                        }
                        break;
                    case DpiParameterType.Bool_16:
                        if (indirect.Bit >= 16)
                        {
                            isOverFlow = true;
                        }
                        break;
                    case DpiParameterType.Bool_32:
                        if (indirect.Bit >= 32)
                        {
                            isOverFlow = true;
                        }
                        break;
                }

                if (isOverFlow)
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.ValidationFailed, new ResultInfoErrorText(Resources.InvalidParRef_Header, String.Format(Resources.InvalidParRefBitTooHigh_Message, indirect.Slot, indirect.Parameter, indirect.Bit))));
                }
            }

            return new ValidateResponse<DpiParameterData>(value);
        }

        #endregion

        #region Conversions

        /// <summary>
        /// A data type mismatch with the descriptor throws instead of returning a failure.
        /// Otherwise the value is scaled with fixed arguments and the descriptor's decimal places,
        /// then decoded by GetFullScaledData.
        /// </summary>
        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, Boolean isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            if (internalData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }

            DpiParameterData value = internalData.Value_Data.ScaleValue(1, 1, 1, 0, Descriptor.GetDecimalPlaces());
            scaledData = GetFullScaledData(value, isMinMax, internalData.UtcTimeStamp);

            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, Boolean isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }

            DpiParameterData value;
            // Reverses the scaling from TryConvertInternalToScaled. On failure internalData is
            // null and the failing result is returned.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(1, 1, 1, 0, Descriptor.GetDecimalPlaces(), out value);
            if (!result.IsSuccess)
            {
                internalData = null;
                return result;
            }

            internalData = GetFullInternalData(value, isMinMax, scaledData.UtcTimeStamp);

            return result;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// isMinMax is not used. The scaled form always comes from DpiIndirect, with the timestamp
        /// replaced by utcTime.
        /// </summary>
        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, Boolean isMinMax, DateTime utcTime)
        {
            DpiIndirect indirect = new DpiIndirect(Owner.Node, scaledValue.GetUIntToWrite(), IsDigitalIndirect, GetTextForZero());

            return indirect.ScaledValue.ChangeTime(utcTime);
        }

        #endregion

        #endregion

        #region Indirect

        /// <summary>
        /// This contains a list of all possible selctor options for the indirect value
        /// </summary>
        public ReadOnlyCollection<UInt16> SelectorList { get; private set; }

        #region Public

        /// <summary>
        /// Returns a map keyed by port number from the owner's node. Each entry holds the selectors
        /// offered on that port, and ports without a parameter class or without any selectors are
        /// left out.
        /// </summary>
        public SortedList<UInt16, DpiParRefList> GetAllAvailableReferences()
        {
            SortedList<UInt16, DpiParRefList> allRefLists = new SortedList<ushort, DpiParRefList>();

            foreach (DpiPort port in Owner.Node.Ports.Values)
            {
                Module module;
                // Port 0 uses its real module and every other port its virtual one.
                if (port.Number == 0)
                {
                    module = port.Real;
                }
                else
                {
                    module = port.Virtual;
                }

                IDpiParameterClass paramClass;
                if (module != null && module.Data_TryGetValue<IDpiParameterClass>(out paramClass))
                {
                    List<UInt16> availableList = new List<UInt16>();
                    List<UInt16> suppListedList = new List<UInt16>();

                    // Get the master port specific list
                    if (port.Number == Owner.Port.Number)
                    {
                        // The owner's own port uses this instance's selector list in the order it
                        // was read, without sorting.
                        availableList.AddRange(SelectorList);
                    }

                    // Then get the other supported list
                    else
                    {
                        foreach (KeyValuePair<DpiIndirectTypeSpecificInstances, ReadOnlyCollection<UInt16>> kvp in paramClass.IndirectLists)
                        {
                            // The key is mapped to a bit position: shift = 65536 - key, so key
                            // 65535 tests bit 1 and key 65534 tests bit 2. C# masks an int shift
                            // count to its low five bits.
                            Int32 shift = (UInt16.MaxValue - (UInt16)kvp.Key) + 1;
                            if ((((UInt32)ExtendedDescriptor) & (1 << shift)) != 0)
                            {
                                availableList.AddRange(kvp.Value);
                            }
                        }
                        // Lists merged from several indirect types are sorted so they read in
                        // ascending order.
                        availableList.Sort();
                    }

                    // Finally we may need to add any non supported selectors
                    if (availableList.Count != 0 || suppListedList.Count != 0)
                    {
                        allRefLists.Add(port.Number, new DpiParRefList(availableList, suppListedList));
                    }
                }
            }

            return allRefLists;
        }

        #endregion

        #endregion

        #region Internal Value

        #region Public

        /// <summary>
        /// The bit argument is used only in digital mode. Otherwise a null bit is passed and the
        /// bit is ignored.
        /// </summary>
        public KindredData<DpiParameterData> GetInternalValue(IDpiBasicParameterItem referencedItem, Byte bit)
        {
            // If we get passed a bit get the parameter we need
            if (IsDigitalIndirect)
            {
                DpiIndirect indirect = new DpiIndirect(referencedItem, bit);
                return indirect.InternalValue;
            }
            else
            {
                DpiIndirect indirect = new DpiIndirect(referencedItem, default(Byte?));
                return indirect.InternalValue;
            }
        }

        #endregion

        #endregion

        #region Scaled Value

        #region Public

        /// <summary>
        /// Same mode choice as GetInternalValue, but returns the scaled form.
        /// </summary>
        public KindredData<DpiParameterData> GetScaledValue(IDpiBasicParameterItem referencedItem, Byte bit)
        {
            // If we get passed a bit get the parameter we need
            if (IsDigitalIndirect)
            {
                DpiIndirect indirect = new DpiIndirect(referencedItem, bit);
                return indirect.ScaledValue;
            }
            else
            {
                DpiIndirect indirect = new DpiIndirect(referencedItem, default(Byte?));
                return indirect.ScaledValue;
            }
        }

        public String ZeroText { get; private set; }

        /// <summary>
        /// A null or empty ZeroText falls back to the owner's DisabledText. This text is what
        /// DpiIndirect is given for the disabled value throughout the class.
        /// </summary>
        public String GetTextForZero()
        {
            if (!String.IsNullOrEmpty(ZeroText))
            {
                return ZeroText;
            }
            else
            {
                return Owner.DisabledText;
            }
        }

        #endregion

        #endregion
    }
}
