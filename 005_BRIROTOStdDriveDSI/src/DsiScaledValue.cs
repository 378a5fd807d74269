using System;
using System.Globalization;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Represents a DSI value with possible scaling.
    /// </summary>
    [Serializable]
    public class DsiScaledValue : BaseMultiTypeValue<DsiScaledValue>
    {
        private double m_value;
        private ushort m_decimalPlaces;

        /// <summary>
        /// The value to display
        /// </summary>
        public double Value
        {
            get { return m_value; }
        }

        /// <summary>
        /// Is the value floating point?
        /// </summary>
        public bool FloatingPointValue
        {
            get { return m_decimalPlaces > 0; }
        }

        /// <summary>
        /// Used only when parsing, where the caller copies the decimal places in afterward; this
        /// constructor leaves them at 0.
        /// </summary>
        private DsiScaledValue(double value, DsiParameterType dataType)
            : base((uint)dataType)
        {
            m_value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiScaledValue"/> class.
        /// </summary>
        public DsiScaledValue(double value, DsiParameterType dataType, ushort divScale)
            : base((uint)dataType)
        {
            // Decimal places are log10 of the divisor, cut toward zero: 100 gives 2 and 50 gives
            // 1. A divisor of 0 gives log10 of negative infinity, whose cast is not defined.
            m_decimalPlaces = (ushort)Math.Log10(divScale);
            m_value = value;
        }

        /// <summary>
        /// Unscales the specified value.
        /// </summary>
        /// <param name="baseScale">The base scale.</param>
        /// <param name="multScale">The mult scale.</param>
        /// <param name="divScale">The div scale.</param>
        /// <param name="offsetScale">The offset scale.</param>
        /// <param name="unscaledValue">The value.</param>
        /// <returns></returns>
        public ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, out DsiInternalValue unscaledValue)
        {
            unscaledValue = null;
            // Only the divisor is applied before the range check; base, multiplier and offset
            // follow in integer arithmetic.
            double scaled = Math.Round(m_value * divScale);
            if ((scaled < Int32.MinValue) ||
                (scaled > Int32.MaxValue))
            {
                // Even on overflow a zero value is handed back, so callers always get a non-null
                // value along with the error.
                unscaledValue = new DsiInternalValue(0, DataType);
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                                                              string.Format(
                                                                  Resources.OutOfRange_Message2,
                                                                  m_value)));

            }
            int unscaled = ((int)scaled);
            // Integer division truncates toward zero: scaled 105 with base 1 and mult 10 gives 10.
            // A base or mult of 0 throws DivideByZeroException.
            unscaled /= (baseScale * multScale);
            // Example: display 1.25 with div 100, base 1, mult 1 and offset 5 gives 125-5=120.
            unscaled -= offsetScale;
            // The value is set before the range checks, so an out-of-range error still returns the
            // computed, unclamped value.
            unscaledValue = new DsiInternalValue(unscaled, DataType);
            if (DataType == DsiParameterType.SignedShort)
            {
                if ((unscaled < short.MinValue) ||
                    (unscaled > short.MaxValue))
                {
                    return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                                                                  string.Format(
                                                                      Resources.OutOfRange_Message2,
                                                                      m_value)));
                }
            }
            else if ((unscaled < ushort.MinValue) ||
                    (unscaled > ushort.MaxValue))
            {
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_OutofRange(),
                                                              string.Format(
                                                                  Resources.OutOfRange_Message2,
                                                                  m_value)));
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Gets the value id (basically the parameter type of the value).
        /// </summary>
        /// <value>The value id.</value>
        public DsiParameterType DataType
        {
            get { return (DsiParameterType)CurrentBaseType; }
        }

        #region Implementation of BaseValue<DsiScaledValue>

        /// <summary>
        /// Converts to string with the specified format and format provider.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns></returns>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return m_value.ToString(format, formatProvider);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return m_value.GetHashCode();
        }

        /// <summary>
        /// Determine if two objects are equal.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        protected override bool Equal(DsiScaledValue other)
        {
            return m_value.Equals(other.m_value);
        }

        /// <summary>
        /// Compare two objects
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        protected override int Compare(DsiScaledValue other)
        {
            return m_value.CompareTo(other.m_value);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Uses the current culture, unlike the format-provider overload, which follows its
            // argument.
            return m_value.ToString("f" + m_decimalPlaces);
        }

        /// <summary>
        /// Tries the create from string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public override ResultInfo TryCreateFromString(string value, out DsiScaledValue result)
        {
            return TryCreateFromString(value, null, out result);
        }

        /// <summary>
        /// Tries the create from string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatProvider"></param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public override ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider,
                                                       out DsiScaledValue result)
        {
            result = null;
            decimal parsed;
            if (!Decimal.TryParse(value, NumberStyles.Number, formatProvider, out parsed))
            {
                return new ResultInfo(CommonStrings.NotANumberError(value));
            }
            // Entry is rounded to this value's decimal places using banker's rounding, so with 1
            // place 0.25 becomes 0.2.
            parsed = Decimal.Round(parsed, m_decimalPlaces);
            // The result keeps this instance's data type and precision, so parsing must be called
            // on a value of the target parameter.
            result = new DsiScaledValue((double)parsed, DataType) { m_decimalPlaces = m_decimalPlaces };
            return ResultInfo.GetSuccessResult();
        }

        #endregion
    }
}
