/*
 * Handles a parameter whose value is a reference to another parameter on the node. The value is
 * held as an unsigned 32-bit integer and interpreted, printed and checked through DpiIndirect.
 * Initialize first forces the descriptor to unsigned Int32, then runs base initialization, then
 * fills ZeroText from saved language data, from the device, or with an empty string. The language
 * save, load and reload methods keep ZeroText in step with the base text. No numeric scaling is
 * applied. GetAllAvailableReferences lists candidate targets per port, filtered by this
 * parameter's datalink and writable flags.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// Shown members keep ZeroText and reinterpret values as references; everything else is
    /// inherited from the Int32 parameter base.
    /// </summary>
    internal class DpiParameterInstanceExtParRef : DpiParameterInstanceInt, IDpiParameterInstanceExtParRef
    {
        #region Construction and Initialization

        internal DpiParameterInstanceExtParRef(DpiParameterClass owner, ushort parNumber) : base(owner, parNumber)
        {
        }

        protected internal override ResultInfo Initialize(ItemInitializeInfo itemInfo)
        {
            // Runs before base.Initialize, which receives the same itemInfo, so the base works
            // with the corrected descriptor. Its result is overwritten because it only ever
            // returns success.
            ResultInfo result = InitializeDescriptor(itemInfo);

            result = base.Initialize(itemInfo);
            if (!result.IsSuccess)
            {
                return result;
            }

            result = InitializeZeroText(itemInfo);
            // A cancel requested during zero text loading turns even a successful result into a
            // canceled one.
            return itemInfo.ProgressTask.Cancel ? ResultInfo.GetCanceledResult() : result;
        }

        private ResultInfo InitializeDescriptor(ItemInitializeInfo itemInfo)
        {
            // The descriptor in the definition data is patched when that data is present;
            // otherwise the OfflineFull descriptor is patched. Both branches apply the same two
            // checks, and mismatches are logged without stopping initialization.
            if (!ReferenceEquals(itemInfo.ItemDefData, null))
            {
                if (itemInfo.ItemDefData.Descriptor.ParameterType() != DpiParameterType.Int32)
                {
                    DpiParameterClass.logger.Error("Parameter reference has incorrect data type");
                    // Clears all six data type bits, then sets DataTypeBit3 alone as the new data
                    // type field.
                    itemInfo.ItemDefData.Descriptor &= ~(DpiParameterDescriptor.DataTypeBit0 | DpiParameterDescriptor.DataTypeBit1 | DpiParameterDescriptor.DataTypeBit2 | DpiParameterDescriptor.DataTypeBit3 | DpiParameterDescriptor.DataTypeBit4 | DpiParameterDescriptor.DataTypeBit5);
                    itemInfo.ItemDefData.Descriptor |= DpiParameterDescriptor.DataTypeBit3;
                }
                // A reference is treated as unsigned, matching the uint conversions in
                // GetScaledPrintedValue and GetUIntToWrite, so the sign bit is removed.
                if (itemInfo.ItemDefData.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.SignType))
                {
                    DpiParameterClass.logger.Error("Parameter reference has signed data type");
                    itemInfo.ItemDefData.Descriptor &= ~DpiParameterDescriptor.SignType;
                }
            }
            else
            {
                if (itemInfo.OfflineFull.DpiDescriptor.ParameterType() != DpiParameterType.Int32)
                {
                    DpiParameterClass.logger.Error("Parameter reference has incorrect data type");
                    itemInfo.OfflineFull.DpiDescriptor &= ~(DpiParameterDescriptor.DataTypeBit0 | DpiParameterDescriptor.DataTypeBit1 | DpiParameterDescriptor.DataTypeBit2 | DpiParameterDescriptor.DataTypeBit3 | DpiParameterDescriptor.DataTypeBit4 | DpiParameterDescriptor.DataTypeBit5);
                    itemInfo.OfflineFull.DpiDescriptor |= DpiParameterDescriptor.DataTypeBit3;
                }
                if (itemInfo.OfflineFull.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.SignType))
                {
                    DpiParameterClass.logger.Error("Parameter reference has signed data type");
                    itemInfo.OfflineFull.DpiDescriptor &= ~DpiParameterDescriptor.SignType;
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        private ResultInfo InitializeZeroText(ItemInitializeInfo itemInfo)
        {
            // Cached language data takes priority. Without it, the text is read from the device
            // only when language comes from the connection and UseZeroText is set; otherwise it is
            // empty.
            DpiParameterInstanceReferenceLanguageData refLangData = itemInfo.ItemLangData as DpiParameterInstanceReferenceLanguageData;
            if (!ReferenceEquals(refLangData, null))
            {
                ZeroText = refLangData.ZeroText;
            }
            else if (itemInfo.LangFromConnection && ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.UseZeroText))
            {
                ResultInfo result = ReadZeroText(itemInfo.ProgressTask);
                if (!result.IsSuccess)
                {
                    return result;
                }
                // Records that initialization had to contact the device.
                itemInfo.DidInitializeFrom |= InitializeFrom.FromDevice;
            }
            else
            {
                ZeroText = string.Empty;
            }
            return ResultInfo.GetSuccessResult();
        }

        internal override void SaveLanguageData(ref DpiParameterInstanceLanguageData langData)
        {
            // Replaces the caller's object with the reference-specific subtype before the base
            // fills in the shared fields, so those fields land in the new instance.
            langData = new DpiParameterInstanceReferenceLanguageData { ZeroText = ZeroText };
            base.SaveLanguageData(ref langData);
        }

        internal override void LoadLanguageData(DpiParameterInstanceLanguageData langData)
        {
            base.LoadLanguageData(langData);   // call immediate base

            // A direct cast, so a language data object of any other type throws
            // InvalidCastException here. InitializeZeroText uses a soft cast instead.
            DpiParameterInstanceReferenceLanguageData refLangData = (DpiParameterInstanceReferenceLanguageData)langData;
            ZeroText = refLangData.ZeroText;
        }

        internal override ResultInfo ReloadLanguageData(ProgressTask progressTask)
        {
            ResultInfo result = base.ReloadLanguageData(progressTask);
            if (!result.IsSuccess)
            {
                return result;
            }
            // Reload always goes to the device for the zero text, even when UseZeroText is clear,
            // and only after the base text reloaded successfully.
            return ReadZeroText(progressTask);
        }

        private ResultInfo ReadZeroText(ProgressTask progressTask)
        {
            // With DisallowZero set, SelfValidate rejects a zero reference, so no text is fetched.
            // The empty ZeroText then makes GetTextForZero fall back to Owner.DisabledText.
            if (!ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DisallowZero))
            {
                ResponseMessage<string> response = InternalOwner.Translator.ReadZeroText(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);
                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }
                // Checked after the read but before storing, so a canceled read keeps the previous
                // ZeroText.
                if (progressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                lock (LockObject_2)
                {
                    ZeroText = response.ResponseData.TrimNullWhite();
                }
            }
            else
            {
                ZeroText = string.Empty;
            }
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region IDpiBasicParameterItem Members

        public override string GetScaledPrintedValue(decimal value)
        {
            // Only values in 0..uint.MaxValue can be references; anything else, such as -1, is
            // printed as a plain number.
            if (value < 0 || value > uint.MaxValue)
            {
                return value.ToString();
            }
            DpiIndirect indirect = new DpiIndirect(Owner.Node, (uint)value, false, GetTextForZero());
            return indirect.ScaledValue.Value_String;
        }

        public override string GetScaledPrintedValue(double value)
        {
            if (value < 0 || value > uint.MaxValue)
            {
                return ((decimal)value).ToString();
            }
            // The cast drops any fraction, so 12.9 is interpreted as reference 12.
            DpiIndirect indirect = new DpiIndirect(Owner.Node, (uint)value, false, GetTextForZero());
            return indirect.ScaledValue.Value_String;
        }

        #endregion

        #region IDpiParameterInstanceParRef Members

        public string ZeroText { get; private set; }

        #endregion

        #region Useful Stuff

        public string GetTextForZero()
        {
            // Null or empty ZeroText falls back to the owner's disabled text.
            return string.IsNullOrEmpty(ZeroText) ? Owner.DisabledText : ZeroText;
        }

        #endregion

        #region Scaling

        public override ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData)
        {
            // An ordinary numeric string is accepted by the base parser; the slot/parameter text
            // form is tried only when that fails.
            ResultInfo result = base.TryParseScaled(scaledString, out scaledData);
            if (result.IsSuccess)
            {
                return result;
            }

            // The text must match Resources.IndirectString with exactly two values: a byte slot
            // (0–255) and a ushort parameter (0–65535). For example, a slot of 300 fails
            // byte.TryParse and ends in the error below.
            if (scaledString.TryParseFormattedString(Resources.IndirectString, out IList<string> strings, out IList<string> values) &&
                values.Count == 2 && byte.TryParse(values[0], out byte slot) && ushort.TryParse(values[1], out ushort parameter))
            {
                // The reference is built from slot and parameter, and its scaled form becomes the
                // parsed result.
                scaledData = new DpiIndirect(Owner.Node, slot, parameter, null, GetTextForZero()).ScaledValue;
                return ResultInfo.GetSuccessResult();
            }

            scaledData = null;
            return new ResultInfo(new ResultInfoErrorText(Resources.IllegalValue_Header, string.Format(Resources.InvalidSelectionX, scaledString)));
        }

        #endregion

        #region Validation

        public override ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value)
        {
            // Base range and type checks run first; the reference check only runs on values that
            // pass them.
            ValidateResponse<DpiParameterData> response = base.ValidateInternal(value);
            if (!response.ResultInfo.IsSuccess)
            {
                return response;
            }

            return SelfValidate(value);
        }

        public override ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalData)
        {
            ValidateResponse<DpiParameterData> response = base.ValidateScaled(scaledData, out internalData);
            if (!response.ResultInfo.IsSuccess)
            {
                return response;
            }

            // The scaled value is checked rather than internalData; with no scaling applied, both
            // hold the same number.
            response = SelfValidate(scaledData.Value_Data);
            if (!response.ResultInfo.IsSuccess)
            {
                return response;
            }

            return response;
        }

        private ValidateResponse<DpiParameterData> SelfValidate(DpiParameterData value)
        {
            // Checked in order: a disabled reference is judged by DisallowZero, then a
            // non-disabled one must resolve to an existing parameter item.
            DpiIndirect indirect = new DpiIndirect(Owner.Node, value.GetUIntToWrite(), false, GetTextForZero());
            if (indirect.IsDisabled)
            {
                if (ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DisallowZero))
                {
                    return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.InvalidData, new ResultInfoErrorText(Resources.DisallowZero_Header, Resources.DisallowZero_Message)));
                }
                return new ValidateResponse<DpiParameterData>(value);
            }
            // No parameter item means the decoded slot and parameter pair names nothing known on
            // the node; both are quoted in the message.
            if (indirect.ParameterItem == null)
            {
                return new ValidateResponse<DpiParameterData>(new ValidateResultInfo(ValidateResult.InvalidData, new ResultInfoErrorText(Resources.InvalidParRef_Header, string.Format(Resources.InvalidParRef_Message, indirect.Slot, indirect.Parameter))));
            }
            return new ValidateResponse<DpiParameterData>(value);
        }

        #endregion

        #region ValidateAndConvert

        public override ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            // A type mismatch throws rather than returning a failed ResultInfo.
            if (internalData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }
            // The result is then rebuilt by GetFullScaledData, which passes isMinMax as false
            // regardless of the caller's flag.
            DpiParameterData scaledValue = internalData.Value_Data.ScaleValue(1, 1, 1, 0, 0);   // no scaling applied for indirect parameter
            scaledData = GetFullScaledData(scaledValue, false, internalData.UtcTimeStamp);
            return ResultInfo.GetSuccessResult();
        }

        public override ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            if (scaledData.Value_Data.DataType != Descriptor.ParameterType())
            {
                throw new ArgumentException("Cannot convert a value that is a different data type");
            }
            // On failure the out value is null and the unscale error is returned unchanged.
            ResultInfo result = scaledData.Value_Data.TryUnscaleValue(1, 1, 1, 0, 0, out DpiParameterData dpiInternData);   // no scaling applied for indirect parameter
            if (!result.IsSuccess)
            {
                internalData = null;
                return result;
            }
            internalData = GetFullInternalData(dpiInternData, isMinMax, scaledData.UtcTimeStamp);
            return result;
        }

        public override KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            // Only the raw unsigned value and the timestamp survive. The returned data is
            // DpiIndirect's scaled form with the current zero text, and isMinMax is not used.
            DpiIndirect indirect = new DpiIndirect(Owner.Node, scaledValue.GetUIntToWrite(), false, GetTextForZero());
            return indirect.ScaledValue.ChangeTime(utcTime);
        }

        #endregion

        #region Indirect

        public SortedList<ushort, DpiParRefList> GetAllAvailableReferences()
        {
            // Keyed by port number, kept in ascending order. Add throws if two devices report the
            // same port number.
            SortedList<ushort, DpiParRefList> internalReferences = new SortedList<ushort, DpiParRefList>();
            List<Module> devices = new List<Module>();

            foreach (DpiPort port in InternalOwner.Node.Ports.Values)
            {
                // Port 0 contributes its real module. Every other port contributes only its
                // virtual module and is skipped when it has none.
                if (port.Number == 0)
                {
                    devices.Add(port.Real);
                }
                else if (port.Virtual != null)
                {
                    devices.Add(port.Virtual);
                }
            }

            bool writableOnly = ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.WritableReferencedParam);
            foreach (Module device in devices)
            {
                IDpiBasicParameters ipc = device.Data_GetValue<IDpiParameterClass>();
                List<ushort> pars = GetParameters(device.Data_GetValue<IDpiParameterClass>(), writableOnly);
                // The list's key is taken from the diagnostic class's port, and both parameter and
                // diagnostic numbers are filtered with the same flags.
                ipc = device.Data_GetValue<IDpiDiagnosticClass>();
                List<ushort> diags = GetParameters(ipc, writableOnly);
                internalReferences.Add(ipc.Port.Number, new DpiParRefList(pars, diags));
            }

            return internalReferences;
        }

        private List<ushort> GetParameters(IDpiBasicParameters parameters, bool writableOnly)
        {
            List<ushort> pars = new List<ushort>();
            // When this reference is itself a datalink (in or out), targets that are datalinks are
            // skipped. Datalink-in references also skip targets marked NotDatalinkIn. For example,
            // a datalink-in reference with WritableReferencedParam set keeps only writable,
            // non-datalink targets without NotDatalinkIn.
            bool isDatalinkIn = ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DatalinkIn);
            bool allowDl = isDatalinkIn || ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DatalinkOut);

            foreach (IDpiBasicParameterItem par in parameters.Parameters.Values)
            {
                if (allowDl && (par.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DatalinkIn) || par.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.DatalinkOut)))
                {
                    continue;
                }
                if (isDatalinkIn && par.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.NotDatalinkIn))
                {
                    continue;
                }
                if (writableOnly)
                {
                    if (par.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable))
                    {
                        pars.Add(par.Number);
                    }
                }
                else
                {
                    pars.Add(par.Number);
                }
            }
            return pars;
        }

        public KindredData<DpiParameterData> GetInternalValue(IDpiBasicParameterItem referencedItem)
        {
            // Builds the indirect form from the referenced item itself rather than from a stored
            // number, returning the value that would point to that item.
            DpiIndirect indirect = new DpiIndirect(referencedItem);
            return indirect.InternalValue;
        }

        public KindredData<DpiParameterData> GetScaledValue(IDpiBasicParameterItem referencedItem)
        {
            DpiIndirect indirect = new DpiIndirect(referencedItem);
            return indirect.ScaledValue;
        }

        #endregion
    }
}
