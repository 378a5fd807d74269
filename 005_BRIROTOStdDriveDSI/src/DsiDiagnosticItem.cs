/*
 * Builds and configures parameter items for a diagnostics owner. Create makes sure there is
 * definition data and, if allowed, a language name, then picks a subclass from the parameter type,
 * and finally lets the new item load its definition data. DsiDiagnosticItem is the plain
 * diagnostic item, and the two enum subclasses add named values on top of the same value wrappers.
 * The CreateInternal and CreateScaled overrides make the base build diagnostic value objects, so
 * the retyped accessors can cast to IDsiDiagnosticValue.
 */
using System;
using System.Diagnostics;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    class DsiDiagnosticItem : DsiParameterItem, IDsiDiagnosticItem
    {
        private static ILog logger = LogManager.GetLogger(typeof(DsiDiagnosticItem));

        protected internal override string ParameterX()
        {
            return Properties.Resources.DiagnosticX;
        }

        /// <summary>
        /// Returns a ResultInfo and hands out the item only through parItem. On success didInitFrom
        /// gains the DefinitionData flag whenever this method or TryLoadDefinitionData had to fetch
        /// data. Any exception is logged and returned as an ExceptionResult instead of being
        /// thrown.
        /// </summary>
        internal static ResultInfo Create(
            DsiParameters owner,
            ushort parameter,
            DsiParameterItemDefinitionDataV2 definitionData,
            DsiParameterItemLanguageDataV2 languageData,
            ProgressTask progressTask,
            InitializeFrom canInitFrom,
            out InitializeFrom didInitFrom,
            out DsiParameterItem parItem)
        {
            parItem = null;
            didInitFrom = InitializeFrom.None;

            try
            {
                ResultInfo result;
                // When no definition data is passed in, TryGetBasicDefinitionData fills
                // definitionData and also overwrites languageData. A failure there ends Create
                // before any item exists.
                if (definitionData == null)
                {
                    /* Get Basic Drive Definition Data */
                    result = TryGetBasicDefinitionData(owner, parameter, out definitionData, out languageData);
                    if (!result.IsSuccess) { return result; }
                    didInitFrom |= InitializeFrom.DefinitionData;
                }

                /* Get Diagnostics language specific definition data (if desired) */
                if ((languageData == null) && canInitFrom.IsBitSetUInt32(InitializeFrom.DefinitionData))
                {
                    string strName, strUnitAbbr;
                    ushort usNumberOfDecimals, usMinimumScaled, usMaximumScaled;
                    // This device query runs only when no language data was supplied and the
                    // caller allows fetching from definition data. From the reply, only strName is
                    // kept, and the unit, decimals and scaled limits are discarded.
                    var response = owner.ParTranslator.GetDefinitionData(owner.Port, parameter,
                        owner.DeviceInfo.Unicode, out strName, out strUnitAbbr,
                        out usNumberOfDecimals, out usMinimumScaled, out usMaximumScaled);
                    if (!response.ResultInfo.IsSuccess)
                    {
                        return response.ResultInfo;
                    }

                    languageData = new DsiParameterItemLanguageDataV2 { Name = strName };
                    didInitFrom |= InitializeFrom.DefinitionData;
                }

                /* Create specific type */
                if ((definitionData.Descriptor.ParameterType == DsiParameterType.Boolean)
                    || (definitionData.Descriptor.ParameterType == DsiParameterType.BitEnum))
                {
                    // Boolean and BitEnum parameters both share the bit-enum item.
                    // DsiParameterItemBitEnum.TryLoadDefinitionData stops early for Boolean, so a
                    // Boolean item gets no enumeration names.
                    parItem = new DsiDiagnosticItemBitEnum(owner, parameter);
                }
                else if (definitionData.Descriptor.ParameterType == DsiParameterType.ValueEnum)
                {
                    parItem = new DsiDiagnosticItemValueEnum(owner, parameter);
                }
                else
                {
                    parItem = new DsiDiagnosticItem(owner, parameter);
                }

                /* Try init common data with best gathered definition data */
                result = parItem.TryLoadDefinitionData(definitionData, languageData, progressTask,
                    canInitFrom, ref didInitFrom);
                // On a failed load the item is dropped, so the caller receives null together with
                // the failing result.
                if (!result.IsSuccess) { parItem = null; }
                return result;
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled) { logger.Error("Exception", ex); }
                return new ExceptionResult(ex);
            }
        }

        internal DsiDiagnosticItem(DsiParameters owner, ushort parameter)
            : base(owner, parameter)
        {
        }

        /// <summary>
        /// Type save accessor
        /// </summary>
        public new IDsiDiagnostics Owner { [DebuggerStepThrough] get { return base.Owner as IDsiDiagnostics; } }

        /// <summary>
        /// Type save accessor
        /// </summary>
        public new IDsiDiagnosticValue<DsiInternalValue> InternalValue { get { return base.InternalValue as IDsiDiagnosticValue<DsiInternalValue>; } }

        /// <summary>
        /// Type save accessor
        /// </summary>
        public new IDsiDiagnosticValue<DsiScaledValue> ScaledValue { get { return base.ScaledValue as IDsiDiagnosticValue<DsiScaledValue>; } }

        /// <summary>
        /// Value factories called by the base item. Returning diagnostic value types here is what
        /// lets the InternalValue and ScaledValue accessors' as-casts produce a non-null diagnostic
        /// value.
        /// </summary>
        protected override DsiParameterInternalValue CreateInternal(
            KindredData<DsiInternalValue> value)
        {
            return new DsiDiagnosticInternalValue(this, value);
        }

        protected override DsiParameterScaledValue CreateScaled(KindredData<DsiScaledValue> value)
        {
            return new DsiDiagnosticScaledValue(this, value);
        }
    }
}
