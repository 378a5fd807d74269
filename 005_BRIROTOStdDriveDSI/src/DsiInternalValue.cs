/*
 * Wraps a 16-bit drive parameter word as a comparable, parseable value whose signedness depends on
 * its DsiParameterType. The public constructor reinterprets raw bits, while the string parser
 * range-checks text before using the internal constructor. ScaleValue turns the stored integer
 * into a DsiScaledValue. Equality, formatting, parsing and scaling all branch on the type code
 * that the base class stores.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;


namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    public sealed class DsiInternalValue : BaseMultiTypeValue<DsiInternalValue>
    {
        #region Fields
        /// <summary>
        /// Holds the word widened to int, so it lies in -32768..32767 for SignedShort and 0..65535
        /// for the other accepted types.
        /// </summary>
        private int m_value;
        #endregion

        #region Constructor/Destructor
        public DsiInternalValue(ushort data, DsiParameterType dataType)
            : base((uint)dataType)
        {
            if (dataType == DsiParameterType.SignedShort)
            {
                // Casting to short reinterprets the raw bits, so 0xFFFF is stored as -1 rather
                // than 65535.
                m_value = (short)data;
            }
            else if (dataType == DsiParameterType.BitEnum || dataType == DsiParameterType.Boolean || dataType == DsiParameterType.UnsignedShort || dataType == DsiParameterType.ValueEnum)
            {
                m_value = data;
            }
            else
            {
                // Any other parameter type is rejected, so no instance built here carries an
                // unhandled type.
                throw new ArgumentOutOfRangeException("dataType");
            }
        }

        /// <summary>
        /// Stores the value without a range check, so callers must bound it first, as
        /// TryCreateFromString does.
        /// </summary>
        internal DsiInternalValue(int value, DsiParameterType dataType)
            : base((uint)dataType)
        {
            m_value = value;
        }
        #endregion

        #region Methods
        protected override bool Equal(DsiInternalValue other)
        {
            // Only the stored number takes part in this comparison, not DataType.
            return m_value.Equals(other.m_value);
        }

        protected override int Compare(DsiInternalValue other)
        {
            return m_value.CompareTo(other.m_value);
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            // Casting back to the declared width makes a signed value print with its sign, so -1
            // prints as "-1".
            return (DataType == DsiParameterType.SignedShort) ? ((short)m_value).ToString(format, formatProvider) : ((ushort)m_value).ToString(format, formatProvider);
        }

        public override int GetHashCode()
        {
            return m_value;
        }

        public override string ToString()
        {
            // Prints the int directly and ignores format and culture.
            return m_value.ToString();
        }

        public override ResultInfo TryCreateFromString(string value, out DsiInternalValue result)
        {
            return TryCreateFromString(value, null, out result);
        }

        public override ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider, out DsiInternalValue result)
        {
            // Result stays null on every failure path, so callers must check the returned
            // ResultInfo first.
            result = null;
            int intValue;
            // Parsing into int first lets input like "70000" get a range error instead of a parse
            // error.
            if (!int.TryParse(value, System.Globalization.NumberStyles.Integer, formatProvider, out intValue))
            {
                return new ResultInfo(CommonStrings.NotANumberError(value));
            }

            if (DataType == DsiParameterType.SignedShort)
            {
                if (intValue < short.MinValue || intValue > short.MaxValue)
                {
                    return new ResultInfo(CommonStrings.OutOfRangeError(value, short.MinValue.ToString(), short.MaxValue.ToString()));
                }

                result = new DsiInternalValue(intValue, DataType);
            }
            else
            {
                // All non-signed types accept the full 0..65535 range, so "-1" is rejected here.
                if (intValue < ushort.MinValue || intValue > ushort.MaxValue)
                {
                    return new ResultInfo(CommonStrings.OutOfRangeError(value, ushort.MinValue.ToString(), ushort.MaxValue.ToString()));
                }

                result = new DsiInternalValue(intValue, DataType);
            }

            return ResultInfo.GetSuccessResult();
        }

        public DsiScaledValue ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale)
        {
            if (DataType == DsiParameterType.SignedShort)
            {
                short signedValue = (short)m_value;
                // The sum and products are computed in long, and only the final division is done in
                // double. For example, value 100, offset -10, base 2, mult 5 and div 4 gives
                // (90*2*5)/4 = 225.0. A divScale of 0 yields infinity or NaN rather than an
                // exception.
                double scaledValue = ((long)signedValue + offsetScale) * baseScale * multScale / (double)divScale;

                return new DsiScaledValue(scaledValue, DataType, divScale);
            }
            else
            {
                ushort unsignedValue = (ushort)m_value;
                // Uses the same formula on the unsigned reading, so the word 65535 with offset 0,
                // base 1, mult 1 and div 1 gives 65535.0, while the signed branch would give -1.0.
                double scaledValue = ((long)unsignedValue + offsetScale) * baseScale * multScale / (double)divScale;

                return new DsiScaledValue(scaledValue, DataType, divScale);
            }
        }
        #endregion

        #region Properties
        public int Value
        {
            get
            {
                return m_value;
            }
        }
        public DsiParameterType DataType
        {
            get
            {
                // Reads the type code back from the base class, where the constructors stored it
                // as a uint.
                return (DsiParameterType)CurrentBaseType;
            }
        }
        #endregion
    }
}
