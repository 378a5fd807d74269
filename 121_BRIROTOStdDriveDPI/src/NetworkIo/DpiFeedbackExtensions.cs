/*
 * Adapts the network-IO feedback to the basic-parameter item interface so it can be handled like a
 * drive parameter. Each descriptor and conversion member asks the owner for reference/feedback
 * information at call time and branches three ways: classic scaled information first, SI float
 * information second, neither last. Conversions between internal and scaled values go through
 * ScaleValue or TryUnscaleValue, then GetFullScaledData or GetFullInternalData, which build
 * timestamped KindredData with display text. Members with no counterpart for a feedback return
 * null or zero. Nothing is cached, so every result follows whatever information the owner reports
 * at that moment.
 */
namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using BRIROTO.StdDrive.DPI.PeripheralPorts;
    using BRIROTO.StdDrive.DPI.Properties;
    using ElnoVan;
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// The feedback portion of a <see cref="DpiNetworkIo"/>, with extensions to support <see cref="IDpiBasicParameterItem"/>.
    /// </summary>
    partial class DpiFeedback :
        IDpiBasicParameterItem
    {
        #region IDpiBasicParameterItem Members

        /// <summary>
        /// Returns null through the interface; the feedback's owner is exposed instead by the
        /// public Owner property, which returns the network IO module.
        /// </summary>
        IDpiBasicParameters IDpiBasicParameterItem.Owner
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        public IDpiOnlineReadFull OnlineReadFull
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        /// <summary>
        /// Gives the descriptor that matches how UpdateLastRead decodes the raw word: the
        /// drive-supplied descriptor for classic information, a fixed combination of data-type bits
        /// plus the sign flag for SI information (whose raw word is read as a float), and None when
        /// neither is available.
        /// </summary>
        public DpiParameterDescriptor Descriptor
        {
            get
            {
                ReferenceAndFeedbackInformation refFdbkInfo;
                SIReferenceAndFeedbackInformation siRefFdbkInfo;
                m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);
                // Classic information is checked first, so if the owner reports both kinds, the SI
                // branch is never reached.
                if (!ReferenceEquals(refFdbkInfo, null))
                    return (DpiParameterDescriptor)refFdbkInfo.FeedbackDescriptor;
                else if (!ReferenceEquals(siRefFdbkInfo, null))
                    return DpiParameterDescriptor.DataTypeBit2 | DpiParameterDescriptor.DataTypeBit3 | DpiParameterDescriptor.SignType;
                else
                    return DpiParameterDescriptor.None;
            }
        }

        public DpiParameterExtendedDescriptor ExtendedDescriptor
        {
            get
            {
                ReferenceAndFeedbackInformation refFdbkInfo;
                SIReferenceAndFeedbackInformation siRefFdbkInfo;
                m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);
                // Classic feedback carries its decimal places in the ordinary descriptor, so no
                // extended descriptor is needed there.
                if (refFdbkInfo.IsNotNull())
                    return DpiParameterExtendedDescriptor.None;
                else if (siRefFdbkInfo.IsNotNull())
                {
                    DpiParameterExtendedDescriptor desc = DpiParameterExtendedDescriptor.None;
                    // Packs the SI display settings into the flags value; for example, max
                    // decimals 3 and significant digits 5 give 0x30000 | 0x5000 = 0x35000.
                    desc |= (DpiParameterExtendedDescriptor)(siRefFdbkInfo.FeedbackMaxDecimals << 16);
                    desc |= (DpiParameterExtendedDescriptor)(siRefFdbkInfo.FeedbackSignificantDigits << 12);
                    return desc;
                }
                else
                    return DpiParameterExtendedDescriptor.None;
            }
        }

        /// <summary>
        /// The explicit interface minimum and maximum properties return the same objects as the
        /// public properties in the other part of the class.
        /// </summary>
        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MinimumInternalData
        {
            [DebuggerStepThrough]
            get { return m_minimumInternalValue; }
        }

        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MaximumInternalData
        {
            [DebuggerStepThrough]
            get { return m_maximumInternalValue; }
        }

        /// <summary>
        /// A feedback has no default value, so both default-data properties return null.
        /// </summary>
        public IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultInternalData
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MinimumScaledData
        {
            [DebuggerStepThrough]
            get { return m_minimumScaledValue; }
        }

        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MaximumScaledData
        {
            [DebuggerStepThrough]
            get { return m_maximumScaledValue; }
        }

        public IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultScaledData
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        /// <summary>
        /// The scaling factors are not exposed as items; the conversion methods read base,
        /// multiplier, divisor and offset directly from the owner's reference/feedback information.
        /// </summary>
        public IDpiBasicParameterOnOffInfo<ushort> Multiplier
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        public IDpiBasicParameterOnOffInfo<ushort> Base
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        public IDpiBasicParameterOnOffInfo<ushort> Divisor
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        public IDpiBasicParameterOnOffInfo<short> Offset
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        public IDpiBasicParameterText Name
        {
            [DebuggerStepThrough]
            get { return null; }
        }

        IDpiBasicParameterText IDpiBasicParameterItem.Units
        {
            [DebuggerStepThrough]
            get { return m_units; }
        }

        /// <summary>
        /// Always 0, since a feedback is not addressed by a parameter number.
        /// </summary>
        public ushort Number
        {
            get { return default(ushort); }
        }

        /// <summary>
        /// Converts an internal value to its scaled form using the owner's current information. On
        /// success the result is stamped with the current UTC time, not with the timestamp of
        /// internalData. With neither kind of information available, it returns an error result
        /// built from resource text with two listed causes, and scaledData is null.
        /// </summary>
        public ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);
            if (refFdbkInfo.IsNotNull())
            {
                var desc = (DpiParameterDescriptor)refFdbkInfo.FeedbackDescriptor;
                // Classic path: decimal places come from the feedback descriptor, the same source
                // that GetFeedbackValues uses for live reads.
                var extData = internalData.Value_Data.ScaleValue(refFdbkInfo.FeedbackBase, refFdbkInfo.FeedbackMultiplier, refFdbkInfo.FeedbackDivisor, refFdbkInfo.FeedbackOffset, desc.GetDecimalPlaces());
                scaledData = GetFullScaledData(extData, isMinMax, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else if (siRefFdbkInfo.IsNotNull())
            {
                // SI path: the identity factors 1, 1, 1, 0 leave the magnitude unchanged, so only
                // significant digits and max decimals shape the result. The cast requires
                // internalData to hold a DpiReal, otherwise an InvalidCastException is thrown.
                var extData = ((DpiReal)internalData.Value_Data).ScaleValue(1, 1, 1, 0, siRefFdbkInfo.FeedbackSignificantDigits, siRefFdbkInfo.FeedbackMaxDecimals);
                scaledData = GetFullScaledData(extData, isMinMax, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                scaledData = null;
                return new ResultInfo(new ResultInfoErrorText(
                    Resources.NoRefFdbk_Header,
                    Resources.NoRefFdbk_Message,
                    new string[]
                    {
                        Resources.NoRefFdbk_Cause1,
                        Resources.NoRefFdbk_Cause2
                    }, null));
            }
        }
        /// <summary>
        /// Reverse of TryConvertInternalToScaled. A failed unscale result is returned unchanged
        /// with internalData set to null, so callers must check IsSuccess before using the output.
        /// </summary>
        public ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);
            if (refFdbkInfo.IsNotNull())
            {
                var desc = (DpiParameterDescriptor)refFdbkInfo.FeedbackDescriptor;
                ResultInfo result = scaledData.Value_Data.TryUnscaleValue(refFdbkInfo.FeedbackBase, refFdbkInfo.FeedbackMultiplier, refFdbkInfo.FeedbackDivisor, refFdbkInfo.FeedbackOffset, desc.GetDecimalPlaces(), out DpiParameterData intData);
                if (!result.IsSuccess)
                {
                    internalData = null;
                    return result;
                }
                else
                {
                    internalData = GetFullInternalData(intData, isMinMax, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }
            }
            else if (siRefFdbkInfo.IsNotNull())
            {
                // The SI unscale passes significant digits but not max decimals, because the
                // internal value carries no display decimals.
                ResultInfo result = ((DpiReal)scaledData.Value_Data).TryUnscaleValue(1, 1, 1, 0, siRefFdbkInfo.FeedbackSignificantDigits, out DpiParameterData intData);
                if (!result.IsSuccess)
                {
                    internalData = null;
                    return result;
                }
                else
                {
                    internalData = GetFullInternalData(intData, isMinMax, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }
            }
            else
            {
                internalData = null;
                return new ResultInfo(new ResultInfoErrorText(
                    Resources.NoRefFdbk_Header,
                    Resources.NoRefFdbk_Message,
                    new string[]
                    {
                        Resources.NoRefFdbk_Cause1,
                        Resources.NoRefFdbk_Cause2
                    }, null));
            }
        }

        IDpiBasicParameterValue IDpiBasicParameterItem.InternalValue
        {
            [DebuggerStepThrough]
            get { return m_internalValue; }
        }

        IDpiBasicParameterValue IDpiBasicParameterItem.ScaledValue
        {
            [DebuggerStepThrough]
            get { return m_scaledValue; }
        }

        #endregion

        #region Data Methods

        /// <summary>
        /// Internal text uses plain ToString with no fixed decimal count, matching the internal
        /// KindredData built in GetFeedbackValues.
        /// </summary>
        public KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            return new KindredData<DpiParameterData>(
                utcTime,
                internalValue,
                internalValue.ToString(),
                ((IKindredHelper)internalValue).Value_Real,
                ((IKindredHelper)internalValue).Value_Integer);
        }

        /// <summary>
        /// Builds scaled KindredData whose text uses the fixed-point format "f" plus the decimal
        /// count, in the current UI culture. For example, 2 decimal places give the format string
        /// "f2". Because it queries the owner again, its format follows the owner's current
        /// information, not the information used to compute scaledValue.
        /// </summary>
        public KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);
            if (refFdbkInfo.IsNotNull())
            {
                DpiParameterDescriptor desc = (DpiParameterDescriptor)refFdbkInfo.FeedbackDescriptor;
                byte decPlaces = desc.GetDecimalPlaces();
                // Same text format that GetFeedbackValues uses for live scaled reads, so converted
                // and read values display alike.
                return new KindredData<DpiParameterData>(utcTime, scaledValue, scaledValue.ToString("f" + decPlaces.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentUICulture), ((IKindredHelper)scaledValue).Value_Real, ((IKindredHelper)scaledValue).Value_Integer);
            }
            else if (siRefFdbkInfo.IsNotNull())
                return new KindredData<DpiParameterData>(utcTime, scaledValue, scaledValue.ToString("f" + siRefFdbkInfo.FeedbackMaxDecimals.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentUICulture), ((IKindredHelper)scaledValue).Value_Real, ((IKindredHelper)scaledValue).Value_Integer);
            else
                return new KindredData<DpiParameterData>(utcTime, scaledValue, scaledValue.ToString(), ((IKindredHelper)scaledValue).Value_Real, ((IKindredHelper)scaledValue).Value_Integer);
        }

        #endregion
    }
}
