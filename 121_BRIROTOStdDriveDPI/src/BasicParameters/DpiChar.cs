/*
 * Stores a one-byte character parameter and converts it between bytes, numbers and text. The
 * public constructors set the internal flag, and ScaleValue and TryUnscaleValue flip it without
 * changing the character. That flag decides the text form: internal values are read and printed as
 * the character's numeric code, scaled ones as the character itself. Bytes map one to one onto
 * character codes 0 to 255.
 */
using System;
using System.Globalization;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
	/// Holds data that are characters
	/// </summary>
	public class DpiChar : DpiParameterData
    {
        #region Properties
        /// <summary>
        /// Gets or sets the stored value for this instance's <see cref="DpiParameterData.DataType"/>.
        /// </summary>
        public char Value { get; set; }
        #endregion //Properties

        #region Constructors
        /// <summary>
        /// Creates an instance of <see cref="DpiChar"/>.
        /// </summary>
        /// <param name="value">The value of the parameter.</param>
        public DpiChar(char value) : base(DpiParameterType.Char, 1, true, false) { Value = value; }

        /// <summary>
        /// Lets scaling and parsing produce instances with either setting of the internal flag.
        /// </summary>
        private DpiChar(char value, bool isInternal) : base(DpiParameterType.Char, 1, isInternal, false) { Value = value; }

        /// <summary>
        /// Creates an instance of <see cref="DpiChar"/>.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="startIndex">The start index into data.</param>
        public DpiChar(byte[] data, int startIndex) : base(DpiParameterType.Char, 1, true, false) { Value = (char)data[startIndex]; }
        #endregion //Constructors

        public override DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces)
        {
            if (!IsInternal) { throw new InvalidOperationException("Cannot scale a value that is already scaled"); }
            return new DpiChar(Value, false);
        }

        public override ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, out DpiParameterData unscaledValue)
        {
            if (IsInternal) { throw new InvalidOperationException("Cannot unscale a value that is already internal"); }
            unscaledValue = new DpiChar(Value, true);
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The character code is cast to a single byte, and both parse paths keep codes within 0 to
        /// 255.
        /// </summary>
        public override byte[] GetBytesToWrite() { return new[] { (byte)Value }; }
        public override uint GetUIntToWrite() { return (byte)Value; }
        public override double GetValueAsDouble() { return (byte)Value; }

        #region Overrides

        public override int GetHashCode() { return Value; }

	    public override string DebuggerDisplayString { get { return ToString(); } }
	    /// <summary>
	    /// Zero is mapped to 1, so the scaler is never zero.
	    /// </summary>
	    protected override ushort GetGeometricScaler() { return Value == 0 ? (ushort)1 : Value; }
        protected override short GetArithmaticScaler() { return unchecked((short)Value); }
        protected override DataUsage DataUsage { get { return DataUsage.Binary; } }
        protected override string GetPrintedValue(decimal value)
        {
            // The decimal is taken as a character code, so 65 prints as "A".
            return ((char)value).ToString();
        }
        protected override string GetPrintedValue(double value)
        {
            return value.ToString();
        }
        public override double Value_Real { get { return Value; } }
        public override decimal Value_Integer { get { return Value; } }
        protected override int Compare(DpiParameterData other)
        {
            // The result is always from this instance's side: where other's value makes the
            // CompareTo call, the sign is negated. Integer types are cast to DpiInteger, and any
            // type not listed is treated as a DpiChar.
            switch (other.DataType)
            {
                case DpiParameterType.Invalid:
                    return Value.CompareTo('\0');
                case DpiParameterType.Bool_8:
                case DpiParameterType.Bool_16:
                case DpiParameterType.Bool_32:
                    return -((IKindredHelper)other).Value_Integer.CompareTo(Value_Integer);
                case DpiParameterType.Int16:
                case DpiParameterType.Int32:
                case DpiParameterType.Byte:
                    return -(other as DpiInteger).Value.CompareTo((int)Value);
                default:
                    return Value.CompareTo((other as DpiChar).Value);
            }
        }

        public override string ToString() { return ToString(string.Empty, CultureInfo.InvariantCulture); }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            // The character 'A' gives "65" when internal, where format applies to the number, and
            // "A" when scaled.
            return IsInternal ? ((ushort)Value).ToString(format, formatProvider) : Value.ToString(formatProvider);
        }

        public override ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider, out DpiParameterData result)
        {
            return IsInternal ? TryCreateInternalFromString(value, formatProvider, out result) : TryCreateScaledFromString(value, formatProvider, out result);
        }
        #endregion //Overrides

        #region Helper Methods
        private ResultInfo TryCreateInternalFromString(string value, IFormatProvider formatProvider, out DpiParameterData result)
        {
            // This internal space is the result returned on failure.
            result = new DpiChar(' ', true);

            byte tryByte;
            // byte.TryParse limits input to 0 through 255, so "256" fails here with the
            // not-an-integer message and not a range error.
            var success = byte.TryParse(value, NumberStyles.Integer, formatProvider, out tryByte);
            if (!success) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnableToParse, string.Format(Properties.Resources.NotInteger, value))); }
            result = new DpiChar((char)tryByte, true);
            return ResultInfo.GetSuccessResult();
        }

        private ResultInfo TryCreateScaledFromString(string value, IFormatProvider formatProvider, out DpiParameterData result)
        {
            // Failures return an internal space, even though this path builds scaled values on
            // success.
            result = new DpiChar(' ', true);

            // Only exactly one character with a code no higher than 255 is accepted, so "é" (233)
            // passes and "€" is rejected as out of range.
            if (string.IsNullOrEmpty(value)) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.EmptyChar_Header, Properties.Resources.EmptyChar_Message)); }
            if (value.Length > 1) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotChar_Header, string.Format(Properties.Resources.NotChar_Message, value))); }
            if (value[0] > byte.MaxValue) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.PastRangeNumber_Header, string.Format(Properties.Resources.PastRangeNumber_Message, value))); }

            result = new DpiChar(value[0], false);
            return ResultInfo.GetSuccessResult();
        }
        #endregion //Helper Methods
    }
}
