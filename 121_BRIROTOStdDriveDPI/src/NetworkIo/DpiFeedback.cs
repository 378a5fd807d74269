namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using BRIROTO.StdDrive.DPI.PeripheralPorts;
    using ElnoVan;
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// The feedback portion of a <see cref="DpiNetworkIo"/>.
    /// </summary>
    internal partial class DpiFeedback :
        IDpiFeedback
    {
        #region Private Fields

        // The IO module this belongs to.
        DpiNetworkIo m_owner;
        // The internal i.e. raw value converted from drive feedback
        DpiFeedbackValue m_internalValue;
        // The scaled i.e. converted using reference/feedback factors for presentation to user
        DpiFeedbackValue m_scaledValue;
        // The actual minimum internal value.
        DpiFeedbackValue m_minimumInternalValue;
        // The actual minimum scaled value.
        DpiFeedbackValue m_minimumScaledValue;
        // The actual maximum internal value.
        DpiFeedbackValue m_maximumInternalValue;
        // The actual maximum scaled value.
        DpiFeedbackValue m_maximumScaledValue;
        // The feedback units.
        DpiFeedbackUnits m_units;

        #endregion

        #region Public Properties

        /// <summary>
        /// Specifies the owner.
        /// </summary>
        public IDpiNetworkIo Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// Reflects the internal value of the feedback.
        /// </summary>
        public IDpiFeedbackValue InternalValue
        {
            [DebuggerStepThrough]
            get { return m_internalValue; }
        }

        /// <summary>
        /// Reflects the scaled value of the feedback.
        /// </summary>
        public IDpiFeedbackValue ScaledValue
        {
            [DebuggerStepThrough]
            get { return m_scaledValue; }
        }

        /// <summary>
        /// Reflects the minimum internal value of the feedback.
        /// </summary>
        public IDpiFeedbackValue MinimumInternalData
        {
            [DebuggerStepThrough]
            get { return m_minimumInternalValue; }
        }

        /// <summary>
        /// Reflects the maximum internal value of the feedback.
        /// </summary>
        public IDpiFeedbackValue MaximumInternalData
        {
            [DebuggerStepThrough]
            get { return m_maximumInternalValue; }
        }

        /// <summary>
        /// Reflects the minimum scaled value of the feedback.
        /// </summary>
        public IDpiFeedbackValue MinimumScaledData
        {
            [DebuggerStepThrough]
            get { return m_minimumScaledValue; }
        }

        /// <summary>
        /// Reflects the maximum scaled value of the feedback.
        /// </summary>
        public IDpiFeedbackValue MaximumScaledData
        {
            [DebuggerStepThrough]
            get { return m_maximumScaledValue; }
        }

        /// <summary>
        /// Reflects the units of the feedback.
        /// </summary>
        public IDpiFeedbackUnits Units
        {
            [DebuggerStepThrough]
            get { return m_units; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="DpiFeedback"/> class.
        /// </summary>
        /// <param name="owner">The module this feedback belongs to.</param>
        public DpiFeedback(DpiNetworkIo owner)
        {
            // Each feedback is made of value objects that all point back here; the flag passed to
            // each marks whether it holds internal (true) or scaled (false) data.
            m_owner = owner;

            m_internalValue = new DpiFeedbackValue(this, true);
            m_scaledValue = new DpiFeedbackValue(this, false);
            m_minimumInternalValue = new DpiFeedbackValue(this, true);
            m_minimumScaledValue = new DpiFeedbackValue(this, false);
            m_maximumInternalValue = new DpiFeedbackValue(this, true);
            m_maximumScaledValue = new DpiFeedbackValue(this, false);
            m_units = new DpiFeedbackUnits(this);
        }

        #endregion

        #region Public Methods

        public void Initialize()
        {
            // The current values follow the node's status feedback, while the limit values follow
            // the reference/feedback definition, so the node and definition must exist before this
            // is called.
            m_internalValue.Initialize(m_owner.Node.StatusFeedback);
            m_scaledValue.Initialize(m_owner.Node.StatusFeedback);
            m_minimumInternalValue.Initialize(m_owner.RefFdbkDefinition);
            m_minimumScaledValue.Initialize(m_owner.RefFdbkDefinition);
            m_maximumInternalValue.Initialize(m_owner.RefFdbkDefinition);
            m_maximumScaledValue.Initialize(m_owner.RefFdbkDefinition);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Integer path: the raw 32-bit word is interpreted through the feedback descriptor and
        /// then scaled with base, multiplier, divisor and offset from the drive.
        /// </summary>
        internal void GetFeedbackValues(UInt32 value, DateTime timestamp, BRIROTO.StdDrive.DPI.PeripheralPorts.ReferenceAndFeedbackInformation refFdbkInfo, out KindredData<DpiParameterData> internalData, out KindredData<DpiParameterData> scaledData)
        {
            DpiParameterDescriptor desc = (DpiParameterDescriptor)refFdbkInfo.FeedbackDescriptor;
            // The descriptor is cast again rather than reusing desc; both refer to the same value.
            DpiParameterData intData = DpiParameterData.Create(value, (DpiParameterDescriptor)refFdbkInfo.FeedbackDescriptor);
            DpiParameterData extData;
            // The decimal places come from the descriptor, so the scaled text always shows exactly
            // that many digits after the point.
            byte decPlaces = desc.GetDecimalPlaces();
            extData = intData.ScaleValue(refFdbkInfo.FeedbackBase, refFdbkInfo.FeedbackMultiplier, refFdbkInfo.FeedbackDivisor, refFdbkInfo.FeedbackOffset, decPlaces);
            internalData = new KindredData<DpiParameterData>(timestamp, intData, intData.ToString(), ((IKindredHelper)intData).Value_Real, ((IKindredHelper)intData).Value_Integer);
            // The scaled text uses the current UI culture for the user, while the format string
            // itself is built with the invariant culture so it always reads like "f2".
            scaledData = new KindredData<DpiParameterData>(timestamp, extData, extData.ToString("f" + decPlaces.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentUICulture), ((IKindredHelper)extData).Value_Real, ((IKindredHelper)extData).Value_Integer);
        }

        /// <summary>
        /// Floating-point path: the feedback is already a real number, so scaling uses identity
        /// factors (base 1, multiplier 1, divisor 1, offset 0) and only rounds to the significant
        /// digits and maximum decimals.
        /// </summary>
        internal void GetFeedbackValues(float value, DateTime timestamp, SIReferenceAndFeedbackInformation siRefFdbkInfo,
            out KindredData<DpiParameterData> internalData, out KindredData<DpiParameterData> scaledData)
        {
            DpiParameterData intData = new DpiReal(value);
            DpiParameterData extData;
            extData = ((DpiReal)intData).ScaleValue(1, 1, 1, 0, siRefFdbkInfo.FeedbackSignificantDigits, siRefFdbkInfo.FeedbackMaxDecimals);
            internalData = new KindredData<DpiParameterData>(timestamp, intData, intData.ToString(), ((IKindredHelper)intData).Value_Real, ((IKindredHelper)intData).Value_Integer);
            scaledData = new KindredData<DpiParameterData>(timestamp, extData, extData.ToString("f" + siRefFdbkInfo.FeedbackMaxDecimals.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentUICulture), ((IKindredHelper)extData).Value_Real, ((IKindredHelper)extData).Value_Integer);
        }

        /// <summary>
        /// Picks the integer or floating-point path from whichever scaling information the owner
        /// returns, preferring the integer information when both exist.
        /// </summary>
        internal void GetFeedbackValues(UInt32 value, DateTime timestamp, out KindredData<DpiParameterData> internalData, out KindredData<DpiParameterData> scaledData)
        {
            ReferenceAndFeedbackInformation refFdbkInfo;
            SIReferenceAndFeedbackInformation siRefFdbkInfo;
            m_owner.GetRefFdbkInformation(out refFdbkInfo, out siRefFdbkInfo);
            if (!ReferenceEquals(refFdbkInfo, null))
                GetFeedbackValues(value, timestamp, refFdbkInfo, out internalData, out scaledData);
            else if (!ReferenceEquals(siRefFdbkInfo, null))
                GetFeedbackValues(BitConvert.ToSingle(value), timestamp, siRefFdbkInfo, out internalData, out scaledData);
            else
            {
                // With no scaling information both outputs are null, and callers must treat null
                // as "no value".
                internalData = null;
                scaledData = null;
            }
        }

        /// <summary>
        /// Stores a freshly read feedback word; each value is updated only when conversion produced
        /// data, so the last good value is kept when no scaling information exists.
        /// </summary>
        internal void UpdateLastRead(UInt32 data, DateTime timestamp)
        {
            KindredData<DpiParameterData> intData, extData;
            GetFeedbackValues(data, timestamp, out intData, out extData);
            if (!ReferenceEquals(intData, null))
                m_internalValue.SetLastRead(intData);
            if (!ReferenceEquals(extData, null))
                m_scaledValue.SetLastRead(extData);
        }

        #endregion
    }
}
