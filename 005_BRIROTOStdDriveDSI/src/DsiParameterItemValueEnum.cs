/*
 * Treats a parameter's internal value as one of a set of named values, keyed by a byte. The names
 * come from supplied enumeration language data or from a device query covering the range between
 * the minimum and maximum internal values. LoadLanguageData can replace them later and then
 * refreshes the scaled data. GetFullScaledData swaps in the name when the integer value has one,
 * and TryParseScaled accepts a name before falling back to the base number parser. Names exist
 * only after TryLoadDefinitionData or LoadLanguageData has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI
{
    using ElnoVan;

    /// <summary>
    /// Parameter for internal value interpretation as a value enumeration.
    /// </summary>
    class DsiParameterItemValueEnum : DsiParameterItem, IDsiParameterEnumItem
    {
        private static ILog logger = LogManager.GetLogger(typeof(DsiParameterItemValueEnum));

        /// <summary>
        /// Read-only views wrapping the backing fields, so they always show the current names after
        /// every reload.
        /// </summary>
        public ReadOnlyDictionary<byte, string> EnumValues { get; private set; }
        public ReadOnlyCollection<KeyValuePair<byte, string>> EnumList { get; private set; }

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
        protected internal DsiParameterItemValueEnum(DsiParameters owner, ushort parameter)
            : base(owner, parameter)
        {
            // Made once over the fields, so the fields must be refilled in place and never
            // reassigned.
            EnumValues = new ReadOnlyDictionary<byte, string>(m_EnumValues);
            EnumList = new ReadOnlyCollection<KeyValuePair<byte, string>>(m_EnumList);
        }

        protected internal override DsiParameterItemLanguageDataV2 GetLanguageData()
        {
            var itemData = base.GetLanguageData();
            // Returns a separate copy of the names, which is not changed by later reloads.
            return new DsiParameterItemEnumLanguageDataV2
            {
                Name = itemData.Name,
                Enumerations = new Dictionary<byte, string>(m_EnumValues)
            };
        }

        /// <summary>
        /// Same order of steps as the bit-enum version, without the Boolean shortcut. The device
        /// range here is the minimum to maximum internal value, not a bit range.
        /// </summary>
        protected internal override ResultInfo TryLoadDefinitionData(DsiParameterItemDefinitionDataV2 definitionData,
            DsiParameterItemLanguageDataV2 languageData, ProgressTask progressTask, InitializeFrom canInitFrom,
            ref InitializeFrom didInitFrom)
        {
            /* Process common base data */
            var result = base.TryLoadDefinitionData(
                definitionData, languageData, progressTask, canInitFrom, ref didInitFrom);
            if (!result.IsSuccess) { return (result); }

            /* If we have enumeration-language data, load it */
            var itemEnumData = languageData as DsiParameterItemEnumLanguageDataV2;
            // Supplied pairs are added without clearing first. A repeated key makes Dictionary.Add
            // throw, and this method does not catch it.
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
                // No language data and no device access leaves the item with no names, but the
                // result is still success.
                m_EnumList.Clear();
                m_EnumValues.Clear();
                return ResultInfo.GetSuccessResult();
            }

            /* Retrieve all possible enumeration descriptions from device */
            if ((MinimumInternalData.Value_Data.Value < 0x00)
                || (MinimumInternalData.Value_Data.Value > 0xFF)
                || (MaximumInternalData.Value_Data.Value < 0x00)
                || (MaximumInternalData.Value_Data.Value > 0xFF))
            {
                // The out-of-range case is only logged. The device request below still goes out,
                // using the limits cast to byte.
                if (logger.IsWarnEnabled)
                {
                    logger.Warn("Min-Max of parameter is beyond what a value-enum can get enumerations for");
                }
            }

            // Names are requested for the value range, so a minimum of 0 and a maximum of 5 ask
            // for values 0..5.
            var getEnums = ParOwner.ParTranslator.GetEnumerations(ParOwner.DeviceInfo.Port,
                Number, ParOwner.DeviceInfo.Unicode,
                (byte)MinimumInternalData.Value_Data.Value,
                (byte)MaximumInternalData.Value_Data.Value,
                progressTask);
            if (!getEnums.ResultInfo.IsSuccess) { return (getEnums.ResultInfo); }

            foreach (var kvp in getEnums.ResponseData)
            {
                var newkvp = new KeyValuePair<byte, string>(kvp.Key, kvp.Value.TrimNullWhite());
                m_EnumList.Add(newkvp);
                m_EnumValues.Add(newkvp.Key, newkvp.Value);
            }

            // Only the device path marks didInitFrom. The language-data path above returns without
            // changing it.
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

            // Runs after the names are replaced, since GetFullScaledData reads m_EnumValues when
            // it builds the display text.
            UpdateScaledData();
        }

        protected internal override ResultInfo LoadLanguageData(ProgressTask progressTask)
        {
            var result = base.LoadLanguageData(progressTask);
            if (!result.IsSuccess) { return result; }

            /* Retrieve all possible enumeration descriptions from device */
            if ((MinimumInternalData.Value_Data.Value < 0x00)
                || (MinimumInternalData.Value_Data.Value > 0xFF)
                || (MaximumInternalData.Value_Data.Value < 0x00)
                || (MaximumInternalData.Value_Data.Value > 0xFF))
            {
                if (logger.IsWarnEnabled)
                {
                    logger.Warn("Min-Max of parameter is beyond what a value-enum can get enumerations for");
                }
            }

            var getEnums = ParOwner.ParTranslator.GetEnumerations(ParOwner.DeviceInfo.Port,
                Number, ParOwner.DeviceInfo.Unicode,
                (byte)MinimumInternalData.Value_Data.Value,
                (byte)MaximumInternalData.Value_Data.Value,
                progressTask);
            if (!getEnums.ResultInfo.IsSuccess) { return (getEnums.ResultInfo); }

            // The old names are cleared only after the device call succeeds. On failure the method
            // returns early with the previous names and without calling UpdateScaledData.
            m_EnumList.Clear();
            m_EnumValues.Clear();
            foreach (var kvp in getEnums.ResponseData)
            {
                var newkvp = new KeyValuePair<byte, string>(kvp.Key, kvp.Value.TrimNullWhite());
                m_EnumList.Add(newkvp);
                m_EnumValues.Add(newkvp.Key, newkvp.Value);
            }

            UpdateScaledData();

            return ResultInfo.GetSuccessResult();
        }

        public override KindredData<DsiScaledValue> GetFullScaledData(DsiScaledValue scaledValue, DateTime utcTime)
        {
            var retVal = base.GetFullScaledData(scaledValue, utcTime);

            // Name substitution applies only to ValueEnum data and to integers 0..255, which fit
            // the byte key. Any other value keeps the base text.
            if (retVal.Value_Data.DataType != DsiParameterType.ValueEnum)
            {
                return retVal;
            }

            if ((retVal.Value_Integer < 0) || (retVal.Value_Integer > 0xFF))
            {
                return retVal;
            }

            string str;
            // With names {3:"Stopped"}, a value of 3 is shown as "Stopped". A value of 7 with no
            // entry keeps the base text.
            if (m_EnumValues.TryGetValue((byte)retVal.Value_Integer, out str))
            {
                retVal = new KindredData<DsiScaledValue>(retVal.UtcTimeStamp, retVal.Value_Data,
                    str, retVal.Value_Real, retVal.Value_Integer);
            }

            return retVal;
        }

        public override KindredData<DsiScaledValue> GetFullScaledData(double scaledValue, DateTime utcTime)
        {
            // Converts the double with this item's type and scale divisor, then goes through the
            // name lookup above.
            var scaled = new DsiScaledValue(scaledValue, Descriptor.ParameterType, Descriptor.ScaleDivisor);
            return GetFullScaledData(scaled, utcTime);
        }

        internal override ResultInfo TryParseScaled(string scaledString,
            out KindredData<DsiScaledValue> scaledData)
        {
            /* Check for parsing as one of the enum strings */
            foreach (var kvp in m_EnumValues)
            {
                // Names are compared against the whole input without trimming and without regard
                // to case. For example, "stopped" gives 3, but " Stopped" with a leading space
                // falls through to number parsing.
                if (string.Equals(kvp.Value, scaledString, StringComparison.OrdinalIgnoreCase))
                {
                    var scaled = new DsiScaledValue(kvp.Key, Descriptor.ParameterType, Descriptor.ScaleDivisor);
                    scaledData = GetFullScaledData(scaled, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }
            }

            /* Check for parsing as a number */
            return base.TryParseScaled(scaledString, out scaledData);
        }
    }
}
