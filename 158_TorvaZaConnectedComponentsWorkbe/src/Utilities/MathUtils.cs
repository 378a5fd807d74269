using System;


namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// Provides static methods for performing some common math operations.
    /// </summary>
    public static class MathUtils
    {
        #region RoundToSingle Methods

        /// <summary>
        /// A rounding mode to be used when rounding a value.
        /// </summary>
        public enum RoundingType
        {
            /// <summary>
            /// Round down.
            /// </summary>
            Down = -1,

            /// <summary>
            /// Auto round.
            /// </summary>
            Auto = 0,

            /// <summary>
            /// Round up.
            /// </summary>
            Up = 1
        }

        /// <summary>
        /// Seven is the number of significant digits kept, counted across both sides of the decimal
        /// point, not only digits after it.
        /// </summary>
        private const int SINGLE_PRECISION_DIGITS = 7;

        /// <summary>
        /// Clip value between <b>minimum</b> and <b>maximum</b> values. The minimum and maximum values are included. It
        /// is a run-time error if the <b>minimum</b> is greater than the <b>maximum</b>
        /// </summary>
        /// <typeparam name="T">Value Type.</typeparam>
        /// <param name="value">Value to be clipped.</param>
        /// <param name="minimum">Minimum value.</param>
        /// <param name="maximum">Maximum value.</param>
        /// <returns>Clipped value between minimum and maximum.</returns>
        public static T Clip<T>(this T value, T minimum, T maximum) where T : IComparable<T>
        {
            T clippedValue = value;
            // Null can reach here only for reference or nullable T; a null value is returned
            // unchanged, and a null bound is treated as no bound on that side.
            if (value != null)
            {
                // The minimum is tested first, so if minimum is greater than maximum a value below
                // the minimum comes back as the minimum without any error.
                if (minimum != null && value.CompareTo(minimum) < 0)
                {
                    clippedValue = minimum;
                }
                else if (maximum != null && value.CompareTo(maximum) > 0)
                {
                    clippedValue = maximum;
                }
            }
            return clippedValue;
        }

        /// <summary>
        /// Rounds a number to the given number of digits and returns the result as single precision
        /// value. The number is rounded off to 7 digits after the decimal (single precision value supports 7 digits after the decimal).
        /// </summary>
        /// <param name="value">The double precision value we want rounded.</param>
        /// <returns>Rounded off value.</returns>
        public static float RoundToSingle(double value)
        {
            return RoundValue(value, SINGLE_PRECISION_DIGITS);
        }
        
        /// <summary>
        /// Rounds a number to the given number of digits and returns the result as single precision
        /// value. The number is rounded off to 7 digits after the decimal (single precision value supports 7 digits after the decimal).
        /// </summary>
        /// <param name="value">The double precision value we want rounded.</param>
        /// <param name="mode">The rounding mode used while rounding off the value.</param>
        /// <returns>Rounded off value.</returns>
        public static float RoundToSingle(double value, RoundingType mode)
        {
            return RoundValue(value, SINGLE_PRECISION_DIGITS, mode);
        }

        /// <summary>
        /// Rounds a number to the given number of digits and returns the result as single precision
        /// value.
        /// </summary>
        /// <param name="value">The double precision value we want rounded.</param>
        /// <param name="noOfSignificantDigits">Specifies the significance of the digits that are required.</param>
        /// <param name="mode">The rounding mode used while rounding off the value.</param>
        /// <returns>Rounded off value.</returns>
        private static float RoundValue(double value, int noOfSignificantDigits, RoundingType mode)
        {
            // The offset is half a unit in the last kept digit, signed by mode, so the midpoint
            // rounding below then moves the value up or down. Auto adds zero.
            value = value + GetRoundingNumber(value, noOfSignificantDigits, mode);
            return RoundValue(value, noOfSignificantDigits);
        }

        /// <summary>
        /// Rounds a number to the given number of digits and returns the result as single precision
        /// value.
        /// </summary>
        /// <param name="value">The double precision value we want rounded.</param>
        /// <param name="noOfSignificantDigits">Specifies the significance of the digits that are required.</param>
        /// <returns>Rounded off value.</returns>
        /// <seealso cref="System.Math.Round(Double, Int32, MidpointRounding)"/>
        private static float RoundValue(double value, int noOfSignificantDigits)
        {
            // Zero and infinities pass straight through, which also keeps the digit counting below
            // from working on them.
            if (value == 0 || double.IsInfinity(value))
                return Convert.ToSingle(value);

            // Fractions below 1 count zero digits before the decimal, so they get the full seven
            // decimal places.
            int noOfDigitsBeforeDecimal = GetNoOfDigitsBeforeDecimal(value);
            if (noOfDigitsBeforeDecimal <= noOfSignificantDigits)
            {
                int noOfDigitsAfterDecimal = GetNoOfDigitsAfterDecimal(value);
                if (noOfDigitsAfterDecimal == 0)
                    return Convert.ToSingle(value);
                // For example 123.456789 has 3 digits before the decimal, so 4 places are kept and
                // the result is 123.4568.
                int noOfDecimalPlacesRequired = noOfSignificantDigits - noOfDigitsBeforeDecimal;
                if (noOfDigitsAfterDecimal > noOfDecimalPlacesRequired)
                    return Convert.ToSingle(Math.Round(value, noOfDecimalPlacesRequired, MidpointRounding.AwayFromZero));
            }
            else
            {
                // Above seven integer digits the value is scaled to one digit before the decimal,
                // rounded, then scaled back. 123456789 becomes 1.23456789, then 1.234568, then
                // 123456800.
                double power = Math.Pow(10, noOfDigitsBeforeDecimal -1);
                // Going through the round-trip string of the float keeps the scaled result from
                // picking up binary noise from the float-to-double widening.
                return Convert.ToSingle(ConvertToDouble(RoundValue(value/power, noOfSignificantDigits))*power);
            }

            // Reached when the value already has no more decimal places than allowed.
            return Convert.ToSingle(Math.Round(value, noOfSignificantDigits, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Calculates the number of digits before the decimal in the specified value.
        /// </summary>
        /// <param name="value">The double precision value.</param>
        /// <returns>Num of digits before decimal place.</returns>
        private static int GetNoOfDigitsBeforeDecimal(double value)
        {
            if (value == 0 || double.IsInfinity(value))
                return 0;

            double newValue = Math.Abs(value);
            int noOfDigits = 0;
            // Digits are counted by repeated division, so 999.9 gives 3 and 0.5 gives 0.
            while(newValue >= 1)
            {
                newValue /= 10;
                ++noOfDigits;
            }

            return noOfDigits;
        }

        /// <summary>
        /// Calculates the number of digits after the decimal in the specified value.
        /// </summary>
        /// <param name="value">The double precision value.</param>
        /// <returns>Num of digits after decimal place.</returns>
        private static int GetNoOfDigitsAfterDecimal(double value)
        {
            // This depends on the current culture's decimal separator and on the default double
            // format. In exponent form, such as 1E-08, the count includes the exponent characters
            // and does not give the true number of decimal places.
            string asString = value.ToString();
            int decimalPosition = asString.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            if (decimalPosition == -1)
                return 0;

            return (asString.Length - decimalPosition - 1);
        }

        /// <summary>
        /// Determines whether all the trailing digits from a specific position is zero or otherwise.
        /// </summary>
        /// <param name="value">The double precision value.</param>
        /// <param name="position">The position from which trailing zeroes have to be checked.</param>
        /// <returns>True if trailing digits from the <b>position</b> are zeroes.</returns>
        private static bool AreTrailingDigitsZeroes(double value, int position)
        {
            // This counts every digit character, including those before the decimal point. The
            // position is a 1-based digit count in the formatted string, and a sign or separator
            // at that point also counts as non-zero.
            string asString = value.ToString();
            int digitPosition = 0;
            bool result = true;
            for(int i=0;i<asString.Length;i++)
            {
                if (char.IsDigit(asString[i]))
                    digitPosition++;

                // Once the count reaches the position, the character at that point and every later
                // one must be '0'.
                if (digitPosition >= position && asString[i] != '0')
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the value for rounding off a number to the specified number of significant digits.
        /// </summary>
        /// <param name="value">The double precision value.</param>
        /// <param name="noOfSignificantDigits">Specifies the significance of the digits that are required.</param>
        /// <param name="mode">The rounding mode for which to get a rounding number.</param>
        /// <returns>A value with which to round off.</returns>
        private static double GetRoundingNumber(double value, int noOfSignificantDigits, RoundingType mode)
        {
            int noOfDigitsBeforeDecimal = GetNoOfDigitsBeforeDecimal(value);
            // A value that already fits in the digit budget needs no nudge in either direction.
            if (noOfDigitsBeforeDecimal + GetNoOfDigitsAfterDecimal(value) <= noOfSignificantDigits)
                return 0;

            // Digits past the budget that are all zero would round the same way in any mode, so no
            // offset is added.
            if (AreTrailingDigitsZeroes(value, noOfSignificantDigits + 1))
                return 0;

            // Determine the multiplier
            int multiplier = 0;
            switch(mode)
            {
                case RoundingType.Up:
                    multiplier = 1;
                    break;
                case RoundingType.Down:
                    multiplier = -1;
                    break;
                default:
                    multiplier = 0;
                    break;
            }

            // For example 12.3456789 with Up gives 0.5 × 10^(2−7) = 0.000005, enough to push the
            // seventh digit up once it is rounded.
            double roundingNumber = 0.5 * Math.Pow(10, noOfDigitsBeforeDecimal - noOfSignificantDigits) * multiplier;
            int digits = GetNoOfDigitsBeforeDecimal(value + roundingNumber);
            // If the offset would change the number of integer digits, as with 9999999.9 rounding
            // up, the offset is dropped and plain rounding is used instead.
            if (digits != noOfDigitsBeforeDecimal)
                return 0;

            return roundingNumber;
        }
        #endregion

        /// <summary>
        /// Tests whether two numbers are nearly equal within a specified epsilon.
        /// </summary>
        /// <typeparam name="T">The type of the numeric value such as <b>float</b>, <b>double</b>, <b>int</b>, etc.</typeparam>
        /// <param name="a">The first number to be tested.</param>
        /// <param name="b">The second number to be tested.</param>
        /// <param name="epsilon">The level of closeness to test for.</param>
        public static bool NearlyEqual<T>(T a, T b, double epsilon)
        {
            double first = (double)Convert.ChangeType(a, typeof(double));
            double second = (double)Convert.ChangeType(b, typeof(double));
            double diff = Math.Abs(first - second);
            // This check comes before the arithmetic tests because infinity minus infinity is NaN,
            // and NaN compares false with everything.
            if (first == second) // shortcut, handles infinities
                return true;
            else if (first * second == 0)
                // a or b or both are zero
                return diff < (epsilon * epsilon);
            else
                return diff < epsilon;
        }

        /// <summary>
        /// The "r" format gives the shortest string that round-trips the float, so 0.1f becomes 0.1
        /// rather than 0.100000001490116.
        /// </summary>
        public static double ConvertToDouble(float value)
        {
            try
            {
                return Convert.ToDouble(value.ToString("r"));
            }
            catch
            {
                // If the round-trip string cannot be parsed, the default float format is used
                // instead, which may drop digits.
                return Convert.ToDouble(value.ToString());
            }
        }
    }
}
