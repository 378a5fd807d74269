/*
 * Presents a network I/O reference in two forms, the raw internal word exchanged with the drive
 * and a scaled value, and converts between them. Each conversion asks the owning DpiNetworkIo for
 * its reference/feedback information and branches on which kind is present. Integer information
 * scales by base, multiplier, divisor and offset, with decimals taken from a descriptor. SI
 * information holds a real value scaled 1:1 and limited by significant digits and maximum
 * decimals. With neither kind present, the methods return a NoRefFdbk error, and the class also
 * serves as a basic parameter item whose scaling, default and naming members stay empty.
 */
using System;
using System.Text;

using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    /// <summary>
    /// The scaling mode is not stored here but read from m_owner on each conversion, so a change in
    /// the owner's reference/feedback information takes effect on the next call.
    /// </summary>
    internal class DpiReference : IDpiReference, IDpiBasicParameterItem
    {
        #region Internal Variables
        /// <summary>
        /// Supplies the reference/feedback information that selects the scaling mode; internal
        /// access lets other classes in the same assembly reach the owner directly.
        /// </summary>
        internal DpiNetworkIo m_owner;

        /// <summary>
        /// Fields come in pairs: the first of each is built with true for the internal form and the
        /// second with false for the scaled form, as the constructor shows.
        /// </summary>
        private DpiReferenceValue m_internalValue;
        private DpiReferenceValue m_scaledValue;

        /// <summary>
        /// Minimum and maximum also serve the IDpiBasicParameterItem range members further down,
        /// while preload is exposed only through this class's own properties.
        /// </summary>
        private DpiRefNumericInfo m_minimumInternalValue;
        private DpiRefNumericInfo m_minimumScaledValue;

        private DpiRefNumericInfo m_maximumInternalValue;
        private DpiRefNumericInfo m_maximumScaledValue;

        private DpiRefNumericInfo m_preloadInternalValue;
        private DpiRefNumericInfo m_preloadScaledValue;

        /// <summary>
        /// The same units object is returned both as IDpiReferenceUnits and as the item's Units
        /// text.
        /// </summary>
        private DpiReferenceUnits m_units;

        #endregion

        #region Properties
        /// <summary>
        /// These members hand out the concrete fields as IDpiReference interface types; explicit
        /// IDpiBasicParameterItem members further down return the same objects under other
        /// interface types.
        /// </summary>
        public IDpiNetworkIo Owner { get { return m_owner; } }
        public IDpiReferenceValue InternalValue { get { return m_internalValue; } }
        public IDpiReferenceValue ScaledValue { get { return m_scaledValue; } }
        public IDpiRefNumericInfo MinimumInternalData { get { return m_minimumInternalValue; } }
        public IDpiRefNumericInfo MinimumScaledData { get { return m_minimumScaledValue; } }

        public IDpiRefNumericInfo MaximumInternalData { get { return m_maximumInternalValue; } }
        public IDpiRefNumericInfo MaximumScaledData { get { return m_maximumScaledValue; } }

        public IDpiRefNumericInfo PreloadInternalData { get { return m_preloadInternalValue; } }
        public IDpiRefNumericInfo PreloadScaledData { get { return m_preloadScaledValue; } }
        public IDpiReferenceUnits Units { get { return m_units; } }
        #endregion

        /// <summary>
        /// Only stores references and builds the child objects, each given this as its parent;
        /// nothing is read from the owner here.
        /// </summary>
        public DpiReference(DpiNetworkIo owner)
        {
            m_owner = owner;
            
            // true marks the internal drive-word form and false the scaled form; the same
            // convention runs through every field pair below.
            m_internalValue = new DpiReferenceValue(this, true);
            m_scaledValue = new DpiReferenceValue(this, false);

            m_maximumInternalValue = new DpiRefNumericInfo(this, true);
            m_maximumScaledValue = new DpiRefNumericInfo(this, false);

            m_minimumInternalValue = new DpiRefNumericInfo(this, true);
            m_minimumScaledValue = new DpiRefNumericInfo(this, false);

            m_preloadInternalValue = new DpiRefNumericInfo(this, true);
            m_preloadScaledValue = new DpiRefNumericInfo(this, false);

            m_units = new DpiReferenceUnits(this);
        }

        /// <summary>
        /// Initializes only the two value objects; range, preload and units objects are left as
        /// constructed.
        /// </summary>
        internal void Initialize()
        {
            m_internalValue.Initialize();
            m_scaledValue.Initialize();
        }

        /// <summary>
        /// Turns a scaled value back into the internal form, checking the SI information before the
        /// integer information. Any failure from the data object's own TryUnscaleValue is returned
        /// unchanged.
        /// </summary>
        internal ResultInfo TryUnscaleValue(DpiParameterData scaledValue, out DpiParameterData unscaledValue)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (!ReferenceEquals(siRefFdbkInfo, null))
            {
                // Base, multiplier and divisor of 1 with offset 0 make the factors neutral, so
                // only the significant-digit count shapes the result.
                return scaledValue.TryUnscaleValue(1, 1, 1, 0, siRefFdbkInfo.ReferenceSignificantDigits, out unscaledValue);
            }
            else if (!ReferenceEquals(refFdbkInfo, null))
            {
                // Integer mode passes the drive's scaling factors and the reference descriptor's
                // decimal places.
                return scaledValue.TryUnscaleValue(refFdbkInfo.ReferenceBase, refFdbkInfo.ReferenceMultiplier, refFdbkInfo.ReferenceDivisor, refFdbkInfo.ReferenceOffset, ((DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor).GetDecimalPlaces(), out unscaledValue);
            }
            else
            {
                // With no information of either kind the out value is null, so callers must check
                // the result before using it.
                unscaledValue = null;
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }
        }

        /// <summary>
        /// Mirror of TryUnscaleValue in the scaling direction, with the same SI-first order.
        /// ScaleValue returns its value directly, so both populated branches report success and
        /// only the missing-information case fails.
        /// </summary>
        internal ResultInfo TryScaleValue(DpiParameterData unscaledValue, out DpiParameterData scaledValue)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (!ReferenceEquals(siRefFdbkInfo, null))
            {
                scaledValue = unscaledValue.ScaleValue(1, 1, 1, 0, siRefFdbkInfo.ReferenceSignificantDigits);
                return ResultInfo.GetSuccessResult();
            }
            else if (!ReferenceEquals(refFdbkInfo, null))
            {
                scaledValue = unscaledValue.ScaleValue(refFdbkInfo.ReferenceBase, refFdbkInfo.ReferenceMultiplier, refFdbkInfo.ReferenceDivisor, refFdbkInfo.ReferenceOffset, ((DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor).GetDecimalPlaces());
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                scaledValue = null;
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }
        }

        /// <summary>
        /// Builds a data object from a raw 32-bit word the user supplies. In integer mode, an
        /// internal value is decoded from the word's bytes by the reference descriptor, while a
        /// scaled value is built by DpiInteger.GetScaledValue from the same number.
        /// </summary>
        internal ResultInfo GetValue(uint valueFromUser, bool isInternal, out DpiParameterData value)
        {
            // Assigned first so the error return still leaves a defined out value of null.
            value = null;

            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (!ReferenceEquals(siRefFdbkInfo, null))
            {
                // SI mode passes the word through BitConvert.ToSingle and tags the resulting
                // DpiReal with isInternal.
                value = new DpiReal(BitConvert.ToSingle(valueFromUser), isInternal);
            }
            else if (!ReferenceEquals(refFdbkInfo, null))
            {
                if (isInternal)
                {
                    // BitConverter.GetBytes yields the four bytes in the machine's byte order, and
                    // decoding starts at offset 0.
                    value = new DpiInteger(BitConverter.GetBytes(valueFromUser), 0, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);
                }
                else
                {
                    value = DpiInteger.GetScaledValue(valueFromUser, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);
                }
            }
            else
            {
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Float overload: SI mode uses the value as it is, while integer mode follows the same two
        /// paths as the uint overload.
        /// </summary>
        internal ResultInfo GetValue(float valueFromUser, bool isInternal, out DpiParameterData value)
        {
            value = null;

            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (!ReferenceEquals(siRefFdbkInfo, null))
            {
                value = new DpiReal(valueFromUser, isInternal);
            }
            else if (!ReferenceEquals(refFdbkInfo, null))
            {
                // Integer mode works on words, so the float is first turned into a 32-bit value
                // with BitConvert.ToUInt32.
                UInt32 uint32Value = BitConvert.ToUInt32(valueFromUser);

                if (isInternal)
                {
                    value = new DpiInteger(BitConverter.GetBytes(uint32Value), 0, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);
                }
                else
                {
                    value = DpiInteger.GetScaledValue(uint32Value, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);
                }
            }
            else
            {
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Double overload. SI mode narrows to float, which keeps only about seven significant
        /// digits.
        /// </summary>
        internal ResultInfo GetValue(double valueFromUser, bool isInternal, out DpiParameterData value)
        {
            value = null;

            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (!ReferenceEquals(siRefFdbkInfo, null))
            {
                value = new DpiReal((float)valueFromUser, isInternal);
            }
            else if (!ReferenceEquals(refFdbkInfo, null))
            {
                if (isInternal)
                {
                    // Casting to Int64 drops any fraction toward zero, so 12.9 becomes 12 and
                    // -12.9 becomes -12.
                    value = new DpiInteger((Int64)valueFromUser, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);
                }
                else
                {
                    // Converting a double outside decimal's range to decimal throws
                    // OverflowException, so such values are refused first with an out-of-range
                    // error. For example, 1e30 exceeds decimal.MaxValue (about 7.9e28) and returns
                    // here with value still null.
                    if (valueFromUser < (double)decimal.MinValue || valueFromUser > (double)decimal.MaxValue)
                    {
                        return new ResultInfo(CommonStrings.OutOfRangeError(valueFromUser.ToString(), decimal.MinValue.ToString(), decimal.MaxValue.ToString()));
                    }

                    // The decimal overload of GetScaledValue keeps the user's fraction, which the
                    // internal branch discards.
                    value = DpiInteger.GetScaledValue((decimal)valueFromUser, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);
                }
            }
            else
            {
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }

            return ResultInfo.GetSuccessResult();
        }

        #region Get Reference Data
        /// <summary>
        /// Integer-mode path for a word read from the drive. The descriptor decodes the word into
        /// the internal value, which is then scaled with the reference factors; both results are
        /// wrapped with the same timestamp, their display text and their real and integer views.
        /// </summary>
        internal void GetReferenceValues(UInt32 valueFromDrive, DateTime timestamp, ReferenceAndFeedbackInformation refFdbkInfo,
            out KindredData<DpiParameterData> internalData, out KindredData<DpiParameterData> scaledData)
        {
            DpiParameterDescriptor refDescriptor = (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor;

            // DpiParameterData.Create chooses the concrete data type from the descriptor.
            DpiParameterData unscaledValue = DpiParameterData.Create(valueFromDrive, (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor);

            // Read once so that scaling and the display format use the same number of decimals.
            byte decimalPlaces = refDescriptor.GetDecimalPlaces();

            DpiParameterData scaledValue = unscaledValue.ScaleValue(
                refFdbkInfo.ReferenceBase,
                refFdbkInfo.ReferenceMultiplier,
                refFdbkInfo.ReferenceDivisor,
                refFdbkInfo.ReferenceOffset,
                decimalPlaces);

            internalData = new KindredData<DpiParameterData>(timestamp,
                unscaledValue, unscaledValue.ToString(), unscaledValue.Value_Real, unscaledValue.Value_Integer);

            // The format string is built with invariant culture so it is plain "f" plus digits,
            // e.g. two decimal places give "f2". The number itself is rendered in the current UI
            // culture, such as 12.50 or 12,50.
            scaledData = new KindredData<DpiParameterData>(timestamp,
                scaledValue, scaledValue.ToString("f" + decimalPlaces.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.CurrentUICulture),
                scaledValue.Value_Real, scaledValue.Value_Integer);
        }

        /// <summary>
        /// SI-mode path: the drive value is already a float, so the internal form is that float.
        /// The scaled form is the same value limited by significant digits and maximum decimals,
        /// and its text uses the maximum-decimals count as fixed-point precision.
        /// </summary>
        internal void GetReferenceValues(Single valueFromDrive, DateTime timestamp, SIReferenceAndFeedbackInformation siRefFdbkInfo,
            out KindredData<DpiParameterData> internalData, out KindredData<DpiParameterData> scaledData)
        {
            DpiParameterData unscaledValue = new DpiReal(valueFromDrive);
            
            // The cast to DpiReal reaches the ScaleValue overload that also takes the
            // maximum-decimals limit.
            DpiParameterData scaledValue = ((DpiReal)unscaledValue).ScaleValue(1, 1, 1, 0,
                siRefFdbkInfo.ReferenceSignificantDigits, siRefFdbkInfo.ReferenceMaxDecimals);

            internalData = new KindredData<DpiParameterData>(timestamp,
                unscaledValue, unscaledValue.ToString(), unscaledValue.Value_Real, unscaledValue.Value_Integer);

            scaledData = new KindredData<DpiParameterData>(timestamp,
                scaledValue, scaledValue.ToString("f" + siRefFdbkInfo.ReferenceMaxDecimals.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.CurrentUICulture),
                scaledValue.Value_Real, scaledValue.Value_Integer);
        }

        /// <summary>
        /// Dispatcher for words from the drive. It checks the integer information before the SI
        /// information, which is the reverse of the order in TryUnscaleValue, TryScaleValue and
        /// GetValue.
        /// </summary>
        internal ResultInfo GetReferenceValues(UInt32 valueFromDrive, DateTime timestamp,
            out KindredData<DpiParameterData> internalData, out KindredData<DpiParameterData> scaledData)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (!ReferenceEquals(refFdbkInfo, null))
            {
                GetReferenceValues(valueFromDrive, timestamp, refFdbkInfo, out internalData, out scaledData);

                return ResultInfo.GetSuccessResult();
            }
            else if (!ReferenceEquals(siRefFdbkInfo, null))
            {
                // In SI mode the 32-bit word is passed through BitConvert.ToSingle before the
                // float overload runs.
                GetReferenceValues(BitConvert.ToSingle(valueFromDrive), timestamp, siRefFdbkInfo, out internalData, out scaledData);

                return ResultInfo.GetSuccessResult();
            }
            else
            {
                // Without any information, both out parameters are filled from
                // DpiReferenceValue.GetDefaultLastWritten rather than left null, alongside the
                // error result.
                internalData = DpiReferenceValue.GetDefaultLastWritten(timestamp, true);
                scaledData = DpiReferenceValue.GetDefaultLastWritten(timestamp, false);

                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }
        }

        /// <summary>
        /// Records a word last written to the drive into both value objects, internal first and
        /// then scaled. The dispatcher's result is not consulted, so when no reference/feedback
        /// information exists the default data it produced is what gets stored.
        /// </summary>
        internal void UpdateLastWritten(UInt32 data, DateTime timestamp)
        {
            KindredData<DpiParameterData> internalData, scaledData;

            GetReferenceValues(data, timestamp, out internalData, out scaledData);

            m_internalValue.SetLastWritten(internalData);
            m_scaledValue.SetLastWritten(scaledData);
        }
        #endregion

        #region Get Drive Data
        /// <summary>
        /// Packs a command word and a reference word into a CommandReference; either may be null,
        /// and nothing is read from this instance.
        /// </summary>
        internal CommandReference GetCmdRefData(UInt32? command, UInt32? reference)
        {
            return new CommandReference(command, reference);
        }
        #endregion

        #region IDpiBasicParameterItem Members
        /// <summary>
        /// Explicit so it does not collide with the public Owner of type IDpiNetworkIo; as a basic
        /// parameter item, the reference reports no owner.
        /// </summary>
        IDpiBasicParameters IDpiBasicParameterItem.Owner { get { return null; } }
        public IDpiOnlineReadFull OnlineReadFull { get { return null; } }

        /// <summary>
        /// Integer mode returns the drive's reference descriptor. SI mode has no descriptor from
        /// the drive, so one is assembled from the DataTypeBit2, DataTypeBit3 and SignType flags;
        /// with neither kind, 0 (no flags) is returned.
        /// </summary>
        public DpiParameterDescriptor Descriptor
        {
            get
            {
                ReferenceAndFeedbackInformation refFdbkInfo;
                SIReferenceAndFeedbackInformation siRefFdbkInfo;
                m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

                if (!ReferenceEquals(refFdbkInfo, null))
                {
                    return (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor;
                }
                else if (RefEqualityExtensions.IsNotNull(siRefFdbkInfo))
                    return DpiParameterDescriptor.DataTypeBit2 | DpiParameterDescriptor.DataTypeBit3 | DpiParameterDescriptor.SignType;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Only SI mode fills the extended descriptor, placing maximum decimals from bit 16 and
        /// significant digits from bit 12. For example, 3 decimals and 5 significant digits give (3
        /// &lt;&lt; 16) | (5 &lt;&lt; 12) = 0x30000 | 0x5000 = 0x35000. The two fields stay
        /// separate only while significant digits is below 16.
        /// </summary>
        public DpiParameterExtendedDescriptor ExtendedDescriptor
        {
            get
            {
                ReferenceAndFeedbackInformation refFdbkInfo;
                SIReferenceAndFeedbackInformation siRefFdbkInfo;
                m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

                if (RefEqualityExtensions.IsNotNull(refFdbkInfo))
                {
                    return 0;
                }
                else if (RefEqualityExtensions.IsNotNull(siRefFdbkInfo))
                {
                    DpiParameterExtendedDescriptor extended = 0;

                    extended |= (DpiParameterExtendedDescriptor)(siRefFdbkInfo.ReferenceMaxDecimals << 16);
                    extended |= (DpiParameterExtendedDescriptor)(siRefFdbkInfo.ReferenceSignificantDigits << 12);

                    return extended;
                }
                else
                    return 0;
            }
        }

        //Ranges
        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MinimumInternalData { get { return m_minimumInternalValue; } }
        /// <summary>
        /// Range members return the same minimum and maximum objects as the public properties,
        /// typed for the basic parameter interface; the default members return null because there
        /// are no defaults.
        /// </summary>
        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MaximumInternalData { get { return m_maximumInternalValue; } }

        public IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultInternalData { get { return null; } }

        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MinimumScaledData { get { return m_minimumScaledValue; } }
        IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MaximumScaledData { get { return m_maximumScaledValue; } }

        public IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultScaledData { get { return null; } }

        // Scaling Parameters
        public IDpiBasicParameterOnOffInfo<UInt16> Multiplier { get { return null; } }
        /// <summary>
        /// The scaling factors are not exposed as parameters; conversions read them from the
        /// owner's reference/feedback information instead.
        /// </summary>
        public IDpiBasicParameterOnOffInfo<UInt16> Base { get { return null; } }
        public IDpiBasicParameterOnOffInfo<UInt16> Divisor { get { return null; } }
        public IDpiBasicParameterOnOffInfo<Int16> Offset { get { return null; } }

        // Parameter Name & Units
        public IDpiBasicParameterText Name { get { return null; }  }
        /// <summary>
        /// Name is absent, but units are shared with the public Units property, and Number reports
        /// 0.
        /// </summary>
        IDpiBasicParameterText IDpiBasicParameterItem.Units { get { return m_units; } }

        public UInt16 Number { get { return 0; } }
        #endregion

        #region Value Conversion
        /// <summary>
        /// Converts a timestamped internal value into scaled form, checking the integer information
        /// first. The result carries DateTime.UtcNow rather than the input's timestamp, and its
        /// text comes from GetFullScaledData, which queries the owner again.
        /// </summary>
        public ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (RefEqualityExtensions.IsNotNull(refFdbkInfo))
            {
                DpiParameterDescriptor refDescriptor = (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor;

                DpiParameterData scaledValue = internalData.Value_Data.ScaleValue(refFdbkInfo.ReferenceBase, refFdbkInfo.ReferenceMultiplier, refFdbkInfo.ReferenceDivisor, refFdbkInfo.ReferenceOffset, refDescriptor.GetDecimalPlaces());

                scaledData = GetFullScaledData(scaledValue, isMinMax, DateTime.UtcNow);

                return ResultInfo.GetSuccessResult();
            }
            else if (RefEqualityExtensions.IsNotNull(siRefFdbkInfo))
            {
                // The cast requires the internal data to be a DpiReal in SI mode; any other type
                // throws InvalidCastException.
                DpiParameterData scaledValue = ((DpiReal)internalData.Value_Data).ScaleValue(1, 1, 1, 0, siRefFdbkInfo.ReferenceSignificantDigits, siRefFdbkInfo.ReferenceMaxDecimals);

                scaledData = GetFullScaledData(scaledValue, isMinMax, DateTime.UtcNow);

                return ResultInfo.GetSuccessResult();
            }
            else
            {
                scaledData = null;

                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }
        }

        /// <summary>
        /// Reverse of TryConvertInternalToScaled, with the same integer-first order and the same
        /// current-UTC timestamp on the result.
        /// </summary>
        public ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (RefEqualityExtensions.IsNotNull(refFdbkInfo))
            {
                DpiParameterDescriptor refDescriptor = (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor;

                ResultInfo result;

                DpiParameterData unscaledValue;
                result = scaledData.Value_Data.TryUnscaleValue(refFdbkInfo.ReferenceBase, refFdbkInfo.ReferenceMultiplier, refFdbkInfo.ReferenceDivisor, refFdbkInfo.ReferenceOffset, refDescriptor.GetDecimalPlaces(), out unscaledValue);

                // A failed unscale is passed back as it is, with internalData set to null.
                if (!result.IsSuccess)
                {
                    internalData = null;
                    return result;
                }

                internalData = GetFullInternalData(unscaledValue, isMinMax, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else if (RefEqualityExtensions.IsNotNull(siRefFdbkInfo))
            {
                ResultInfo result;

                DpiParameterData unscaledValue;
                // As in the other direction, SI mode requires the scaled data to be a DpiReal.
                result = ((DpiReal)scaledData.Value_Data).TryUnscaleValue(1, 1, 1, 0, siRefFdbkInfo.ReferenceSignificantDigits, out unscaledValue);

                internalData = GetFullInternalData(unscaledValue, isMinMax, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                internalData = null;
                return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NoRefFdbk_Header,
                    Properties.Resources.NoRefFdbk_Message,
                    new string[] { Properties.Resources.NoRefFdbk_Cause1, Properties.Resources.NoRefFdbk_Cause2 }, null));
            }
        }

        /// <summary>
        /// Same value objects as the public InternalValue and ScaledValue, seen through the basic
        /// parameter interface.
        /// </summary>
        IDpiBasicParameterValue IDpiBasicParameterItem.InternalValue { get { return m_internalValue; } }
        IDpiBasicParameterValue IDpiBasicParameterItem.ScaledValue { get { return m_scaledValue; } }

        /// <summary>
        /// Wraps an internal value with the given time, default ToString text and its real and
        /// integer views; no owner information is read, since only scaled values get fixed-decimal
        /// text.
        /// </summary>
        public KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime)
        {
            return new KindredData<DpiParameterData>(utcTime,
                internalValue, internalValue.ToString(), internalValue.Value_Real, internalValue.Value_Integer);
        }

        /// <summary>
        /// Chooses the display precision from the current mode: descriptor decimal places in
        /// integer mode and maximum decimals in SI mode, e.g. 3 maximum decimals give the "f3"
        /// format.
        /// </summary>
        public KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);

            if (RefEqualityExtensions.IsNotNull(refFdbkInfo))
            {
                DpiParameterDescriptor refDescriptor = (DpiParameterDescriptor)refFdbkInfo.ReferenceDescriptor;

                byte decimalDigits = refDescriptor.GetDecimalPlaces();

                return new KindredData<DpiParameterData>(utcTime, scaledValue,
                    scaledValue.ToString("f" + decimalDigits.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.CurrentUICulture),
                    scaledValue.Value_Real, scaledValue.Value_Integer);
            }
            else if (RefEqualityExtensions.IsNotNull(siRefFdbkInfo))
            {
                byte decimals = siRefFdbkInfo.ReferenceMaxDecimals;

                return new KindredData<DpiParameterData>(utcTime, scaledValue,
                    scaledValue.ToString("f" + decimals.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.CurrentUICulture),
                    scaledValue.Value_Real, scaledValue.Value_Integer);
            }
            else
            {
                // With no information, no precision is known, so the value's default ToString text
                // is used.
                return new KindredData<DpiParameterData>(utcTime, scaledValue,
                    scaledValue.ToString(), scaledValue.Value_Real, scaledValue.Value_Integer);
            }
        }
        #endregion
    }
}
