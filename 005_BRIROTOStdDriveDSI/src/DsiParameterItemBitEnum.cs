/*
 * Treats a parameter's internal value as a 16-bit set of flags, each bit index (0–15) having an
 * optional name. The names are loaded in one of three ways: copied from supplied enumeration
 * language data, queried from the device for bits 0 up to the highest set bit of the maximum
 * internal value, or reloaded later by LoadLanguageData. GetFullScaledData renders a value as a
 * 16-digit binary string. TryParseScaled accepts binary text, a number handled by the base, or
 * flag names separated by spaces, commas or pipes. The names exist only after
 * TryLoadDefinitionData or LoadLanguageData has run. Until then, name parsing finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI
{
    using ElnoVan;

    /// <summary>
    /// Parameter for internal value interpretation as a bit enumeration.
    /// </summary>
    class DsiParameterItemBitEnum : DsiParameterItem, IDsiParameterEnumItem
    {
        private static ILog logger = LogManager.GetLogger(typeof(DsiParameterItemBitEnum));

        /// <summary>
        /// Public read-only views over m_EnumValues and m_EnumList. Because they wrap the fields
        /// rather than copy them, they always show the current contents after any Clear or Add
        /// below.
        /// </summary>
        public ReadOnlyDictionary<byte, string> EnumValues { get; private set; }
        public ReadOnlyCollection<KeyValuePair<byte, string>> EnumList { get; private set; }

        /// <summary>
        /// Bit index to name, used for name parsing and by GetLanguageData. m_EnumList holds the
        /// same pairs in the order they were added.
        /// </summary>
        Dictionary<byte, string> m_EnumValues
            = new Dictionary<byte, string>();
        List<KeyValuePair<byte, string>> m_EnumList
            = new List<KeyValuePair<byte, string>>();

        /// <summary>
        /// Internal-use constructor.  All remaining initialization is performed by
        /// <see cref="TryLoadDefinitionData"/> or <see cref="LoadLanguageData(ProgressTask)"/>.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="parameter"></param>
        protected internal DsiParameterItemBitEnum(DsiParameters owner, ushort parameter)
            : base(owner, parameter)
        {
            // The wrappers are made once here, so the two fields must never be replaced, only
            // cleared and refilled.
            EnumValues = new ReadOnlyDictionary<byte, string>(m_EnumValues);
            EnumList = new ReadOnlyCollection<KeyValuePair<byte, string>>(m_EnumList);
        }

        protected internal override DsiParameterItemLanguageDataV2 GetLanguageData()
        {
            var itemData = base.GetLanguageData();
            // The enumerations are copied into a new dictionary, so later reloads do not change
            // the returned language data.
            return new DsiParameterItemEnumLanguageDataV2
            {
                Name = itemData.Name,
                Enumerations = new Dictionary<byte, string>(m_EnumValues)
            };
        }

        /// <summary>
        /// Runs the base load first. Then, in order, it stops for Boolean, uses enumeration
        /// language data if present, clears the names if device access is not allowed, and
        /// otherwise queries the device. Only the device path adds the DefinitionData flag to
        /// didInitFrom.
        /// </summary>
        protected internal override ResultInfo TryLoadDefinitionData(DsiParameterItemDefinitionDataV2 definitionData,
            DsiParameterItemLanguageDataV2 languageData, ProgressTask progressTask, InitializeFrom canInitFrom, ref InitializeFrom didInitFrom)
        {
            /* Process common base data */
            var result = base.TryLoadDefinitionData(
                definitionData, languageData, progressTask, canInitFrom, ref didInitFrom);
            if (!result.IsSuccess) { return (result); }

            /* If this is a boolean, we're done. */
            if (definitionData.Descriptor.ParameterType == DsiParameterType.Boolean) { return (result); }

            /* If we have enumeration-language data, load it */
            var itemEnumData = languageData as DsiParameterItemEnumLanguageDataV2;
            // Pairs are appended without clearing first. Dictionary.Add throws on a repeated key,
            // and the exception is not caught in this method.
            if (itemEnumData != null)
            {
                foreach (var kvp in itemEnumData.Enumerations)
                {
                    m_EnumList.Add(kvp);
                    m_EnumValues.Add(kvp.Key, kvp.Value);
                }
                return ResultInfo.GetSuccessResult();
            }

            /* We can't use a device to retrieve language data, so we're done. */
            if (!canInitFrom.IsBitSetUInt32(InitializeFrom.DefinitionData))
            {
                // With no language data and no device access, the item ends up with no names but
                // still reports success.
                m_EnumList.Clear();
                m_EnumValues.Clear();
                return ResultInfo.GetSuccessResult();
            }

            /* Retrieve all possible enumeration descriptions from device */
            byte lo = 0x00;
            byte hi = 0x00;
            // hi becomes the highest set bit among bits 15..0 of the maximum. For example, max
            // 0x00A0 gives hi 7, so names are requested for bits 0..7. A maximum of 0, or one with
            // only higher bits set, leaves hi at 0.
            int max = MaximumInternalData.Value_Data.Value;
            for (int i = 15; i >= 0; i--)
            {
                if ((max & (1 << i)) != 0)
                {
                    hi = (byte)i;
                    break;
                }
            }

            // The device returns names keyed by bit index. Each name is passed through
            // TrimNullWhite before it is stored.
            var getEnums = ParOwner.ParTranslator.GetEnumerations(ParOwner.DeviceInfo.Port,
                Number, ParOwner.DeviceInfo.Unicode, lo, hi, progressTask);
            if (!getEnums.ResultInfo.IsSuccess) { return (getEnums.ResultInfo); }

            foreach (var kvp in getEnums.ResponseData)
            {
                var newkvp = new KeyValuePair<byte, string>(kvp.Key, kvp.Value.TrimNullWhite());
                m_EnumList.Add(newkvp);
                m_EnumValues.Add(newkvp.Key, newkvp.Value);
            }

            didInitFrom |= InitializeFrom.DefinitionData;

            /* We're done */
            return ResultInfo.GetSuccessResult();
        }

        protected internal override void LoadLanguageData(DsiParameterItemLanguageDataV2 itemData)
        {
            base.LoadLanguageData(itemData);

            var itemEnumData = itemData as DsiParameterItemEnumLanguageDataV2;

            m_EnumList.Clear();
            m_EnumValues.Clear();
            foreach (var kvp in itemEnumData.Enumerations)
            {
                m_EnumList.Add(kvp);
                m_EnumValues.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Reloads names from the device after the base reload. The existing names are cleared only
        /// once the device call has succeeded, so a failed call leaves the old names in place.
        /// </summary>
        protected internal override ResultInfo LoadLanguageData(ProgressTask progressTask)
        {
            var result = base.LoadLanguageData(progressTask);
            if (!result.IsSuccess) { return result; }

            /* Retrieve all possible enumeration descriptions from device */
            byte lo = 0x00;
            byte hi = 0x00;
            int max = MaximumInternalData.Value_Data.Value;
            for (int i = 15; i >= 0; i--)
            {
                if ((max & (1 << i)) != 0)
                {
                    hi = (byte)i;
                    break;
                }
            }

            var getEnums = ParOwner.ParTranslator.GetEnumerations(ParOwner.DeviceInfo.Port,
                Number, ParOwner.DeviceInfo.Unicode, lo, hi, progressTask);
            if (!getEnums.ResultInfo.IsSuccess) { return (getEnums.ResultInfo); }

            m_EnumList.Clear();
            m_EnumValues.Clear();
            foreach (var kvp in getEnums.ResponseData)
            {
                var newkvp = new KeyValuePair<byte, string>(kvp.Key, kvp.Value.TrimNullWhite());
                m_EnumList.Add(newkvp);
                m_EnumValues.Add(newkvp.Key, newkvp.Value);
            }

            return ResultInfo.GetSuccessResult();
        }

        public override KindredData<DsiScaledValue> GetFullScaledData(DsiScaledValue scaledValue, DateTime utcTime)
        {
           var retVal = base.GetFullScaledData(scaledValue, utcTime);

           // Only BitEnum and Boolean values get the binary text. Any other type keeps the base's
           // formatting.
           if ((retVal.Value_Data.DataType != DsiParameterType.BitEnum)
               && (retVal.Value_Data.DataType != DsiParameterType.Boolean))
           {
               /* We don't handle special formatting below, so just return */
               return retVal;
           }

           // The binary form covers exactly 16 bits, so integers outside 0..65535 keep the base
           // text.
           if ((retVal.Value_Integer < 0) || (retVal.Value_Integer > 0xFFFF))
           {
               /* Can't handle special formatting below, so return */
               return retVal;
           }

           /* Construct a nice looking formatted string */
           StringBuilder sb = new StringBuilder(17);
           // The string is built from the most significant bit down. For example, 0x0105 becomes
           // "00000001 00000101", which is why the capacity is 17 (16 digits plus one space).
           int value = (int)retVal.Value_Data.Value;
           for (int i = 15; i >= 0; i--)
           {
               sb.Append(((value & (1 << i)) == 0) ? '0' : '1');
               // The space is added right after bit 8 is written, which separates the high byte
               // from the low byte.
               if (i == 8) { sb.Append(' '); }
           }

           retVal = new KindredData<DsiScaledValue>(retVal.UtcTimeStamp, retVal.Value_Data,
               sb.ToString(), retVal.Value_Real, retVal.Value_Integer);
           return retVal;
        }

        /// <summary>
        /// Wraps the double in a DsiScaledValue using this item's type and scale divisor, then
        /// reuses the binary formatting above.
        /// </summary>
        public override KindredData<DsiScaledValue> GetFullScaledData(double scaledValue, DateTime utcTime)
        {
            var scaled = new DsiScaledValue(scaledValue, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            return GetFullScaledData(scaled, utcTime);
        }

        internal override ResultInfo TryParseScaled(string scaledString,
            out KindredData<DsiScaledValue> scaledData)
        {
            scaledData = null;

            try
            {
                // Surrounding whitespace is removed first, so " 101 " is handled like "101".
                scaledString = scaledString.Trim();
                ushort scaled;

                /* Handle in simple binary input first */
                if (scaledString.IndexNotOfAny('0', '1') == -1)
                {
                    // Base-2 conversion, so "101" gives 5. More than 16 digits overflows UInt16,
                    // and that exception is caught below and returned as an ExceptionResult.
                    scaled = System.Convert.ToUInt16(scaledString, 2);
                    var scaledValue = new DsiScaledValue(scaled, Descriptor.ParameterType,
                        Descriptor.ScaleDivisor);
                    scaledData = GetFullScaledData(scaledValue, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }

                /* Check for parsing as a number */
                var result = base.TryParseScaled(scaledString, out scaledData);

                /* Parse as a delimitted string of enumerations */
                if (!result.IsSuccess)
                {
                    // Reached only when the base cannot read the text as a number. Spaces, commas
                    // and pipes are all treated as separators, and empty pieces are dropped.
                    var splits = scaledString.Split(new char[] { ' ', ',', '|' },
                        StringSplitOptions.RemoveEmptyEntries);
                    // Each matched option's bit is OR-ed in, so a repeated name has no extra effect.
                    scaled = 0;
                    foreach (var str in splits)
                    {
                        bool found = false;
                        foreach (var enumRec in m_EnumValues)
                        {
                            if (string.Equals(str, enumRec.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                // Names are matched without regard to case, and each match ORs in
                                // its bit. With names {0:"Run", 2:"Fault"}, the input "run|Fault"
                                // gives 1 | 4 = 5.
                                scaled |= (ushort)(1 << enumRec.Key);
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            // A single unknown name fails the whole parse. The message includes
                            // both the full input and the piece that did not match.
                            return new ResultInfo(new ResultInfoErrorText(
                                DataModel.CommonStrings.Header_InvalidValue(),
                                string.Format(Properties.Resources.InvalidBitString,
                                scaledString, str)));
                        }
                    }

                    var scaledValue = new DsiScaledValue(scaled, Descriptor.ParameterType,
                        Descriptor.ScaleDivisor);
                    scaledData = GetFullScaledData(scaledValue, DateTime.UtcNow);
                }

                return ResultInfo.GetSuccessResult();
            }
            catch (Exception ex)
            {
                // Any exception thrown while parsing, such as a conversion overflow, becomes an
                // ExceptionResult instead of being thrown.
                return (new ExceptionResult(ex));
            }
        }
    }
}
