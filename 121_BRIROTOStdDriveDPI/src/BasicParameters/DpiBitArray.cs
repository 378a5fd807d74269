/*
 * Stores an 8-, 16- or 32-bit parameter value as a BitVector32 and converts it between bytes,
 * numbers and text. Instances come from the public constructors, from a byte buffer read through a
 * descriptor, or from string parsing. The data type chosen at construction sets the width used
 * when bytes are written, when values are cut down and when bits are printed. Scaling does no
 * arithmetic: ScaleValue and TryUnscaleValue copy the bits into a new instance with the internal
 * flag flipped. That flag then decides whether text is read and written as a decimal number or as
 * binary digits grouped by byte.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Holds data that are bit arrays.
    /// </summary>
    public class DpiBitArray: DpiParameterData
    {
        #region Properties
        /// <summary>
        /// Gets the stored value.
        /// </summary>
        public BitVector32 Value { get; private set; }
        #endregion //Properties

        #region Constructors
        /// <summary>
        /// Creates an instance of <see cref="DpiBitArray"/>.
        /// </summary>
        /// <param name="value">The value of the parameter.</param>
        public DpiBitArray(byte value) : base(DpiParameterType.Bool_8, 1, true, false)
        {
            this.Value = new BitVector32(value);
        }

        /// <summary>
        /// Creates an instance of <see cref="DpiBitArray"/>.
        /// </summary>
        /// <param name="value">The value of the parameter.</param>
        public DpiBitArray(ushort value) : base(DpiParameterType.Bool_16, 2, true, false)
        {
            this.Value = new BitVector32(value);
        }

        /// <summary>
        /// Creates an instance of <see cref="DpiBitArray"/>.
        /// </summary>
        /// <param name="value">The value of the parameter.</param>
        public DpiBitArray(uint value) : base(DpiParameterType.Bool_32, 4, true, false)
        {
            // The unchecked cast keeps the bit pattern of values above int.MaxValue, so 0x80000000
            // is stored with Data equal to int.MinValue rather than overflowing.
            this.Value = new BitVector32(unchecked((int)value));
        }

        /// <summary>
        /// Takes the type and size from the descriptor and reads at startIndex: two or four bytes
        /// through BitConverter, in the platform's byte order, for Bool_16 and Bool_32, and a
        /// single byte for Bool_8 or any other type.
        /// </summary>
        internal DpiBitArray(byte[] data, int startIndex, DpiParameterDescriptor descriptor)
            : base(
                descriptor.ParameterType(),
                descriptor.GetDataSize(),
                true,
                false)
        {
            switch (descriptor.ParameterType())
            {
                case DpiParameterType.Bool_16:
                    this.Value = new BitVector32(BitConverter.ToUInt16(data, startIndex));
                    break;
                case DpiParameterType.Bool_32:
                    this.Value = new BitVector32((int)BitConverter.ToUInt32(data, startIndex));
                    break;
                case DpiParameterType.Bool_8:
                default:
                    this.Value = new BitVector32(data[startIndex]);
                    break;
            }
        }

        /// <summary>
        /// Cuts value down to the width of dataType, so 0x1FF as Bool_8 is stored as 0xFF. The
        /// scale, unscale and parse paths use this constructor to choose the internal flag.
        /// </summary>
        private DpiBitArray(uint value, DpiParameterType dataType, bool isInternal)
            : base(
                dataType,
                DpiParameterData.GetDataSize(dataType),
                isInternal,
                false)
        {
            switch (dataType)
            {
                case DpiParameterType.Bool_16:
                    this.Value = new BitVector32((ushort)value);
                    break;
                case DpiParameterType.Bool_32:
                    this.Value = new BitVector32(unchecked((int)value));
                    break;
                case DpiParameterType.Bool_8:
                default:
                    this.Value = new BitVector32((byte)value);
                    break;
            }
        }
        #endregion //Constructors

        public override DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces)
        {
            // The scale arguments are ignored. The new instance has the same bits and type and is
            // only marked as not internal, and an instance that is already scaled throws.
            if (!IsInternal) { throw new InvalidOperationException("Cannot scale a value that is already scaled"); }
            return new DpiBitArray(unchecked((uint)this.Value.Data), DataType, false);
        }

        public override ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, out DpiParameterData unscaledValue)
        {
            if (IsInternal) { throw new InvalidOperationException("Cannot unscale a value that is already internal"); }
            // Mirrors ScaleValue: it keeps the bits and type, sets the internal flag, and always
            // reports success.
            unscaledValue = new DpiBitArray(unchecked((uint)this.Value.Data), DataType, true); 
            return ResultInfo.GetSuccessResult();
        }
        public override byte[] GetBytesToWrite()
        {
            // Writes exactly the type's width in BitConverter's byte order, matching what the
            // byte-array constructor reads back; on a little-endian machine, Bool_16 value 0x0102
            // gives {0x02, 0x01}.
            switch (DataType)
            {
                case DpiParameterType.Bool_16:
                    return BitConverter.GetBytes(unchecked((ushort)this.Value.Data));
                case DpiParameterType.Bool_32:
                    return BitConverter.GetBytes(unchecked((uint)this.Value.Data));
                case DpiParameterType.Bool_8:
                default:
                    return new [] { unchecked((byte)this.Value.Data) };
            }
        }
        public override uint GetUIntToWrite()
        {
            return unchecked((uint)Value.Data);
        }
        /// <summary>
        /// IsSigned chooses between the raw int reading and the unsigned one, so a Bool_32 with
        /// every bit set gives -1 or 4294967295; Value_Real and Value_Integer follow the same rule.
        /// </summary>
        public override double GetValueAsDouble() { return IsSigned ? Value.Data : unchecked((uint)Value.Data); }

        #region Overrides
        public override int GetHashCode() { return Value.Data; }

	    public override string DebuggerDisplayString { get { return ToString(); } }
	    /// <summary>
	    /// Uses the low 16 bits and maps zero to 1, so the scaler is never zero.
	    /// </summary>
	    protected override ushort GetGeometricScaler() { var retVal =unchecked((ushort)Value.Data); return retVal == 0 ? (ushort)1 : retVal; }
        /// <summary>
        /// Reads the low 16 bits as signed, so 0xFFFF gives -1.
        /// </summary>
        protected override short GetArithmaticScaler() { return unchecked((short)Value.Data); }
        protected override DataUsage DataUsage { get { return DataUsage.Binary; } }
        protected override string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }
        protected override string GetPrintedValue(double value)
        {
            return value.ToString();
        }
        public override double Value_Real { get { return IsSigned ? Value.Data : unchecked((uint)Value.Data); } }
        public override decimal Value_Integer
        {
            get
            {
                return IsSigned
                    ? new decimal(Value.Data)
                    : new decimal(unchecked((uint)Value.Data));
            }
        }
        protected override int Compare(DpiParameterData other)
        {
            // Against an invalid parameter, the sign of the raw int decides the result. Otherwise
            // other must implement IKindredHelper, and the two integer views are compared.
            if (other is DpiInvalid) { return Value.Data.CompareTo(0); }
            return Value_Integer.CompareTo(((IKindredHelper)other).Value_Integer);
        }

        public override string ToString()
        {
            // Internal values print as plain decimal numbers. Scaled ones print as zero-padded
            // binary with a space between bytes, so Bool_16 value 5 gives "00000000 00000101".
            if (IsInternal) { return IsSigned ? Convert.ToString(Value.Data) : Convert.ToString(unchecked((uint)Value.Data)); }
            var value = Convert.ToString(unchecked((uint)Value.Data), 2);
            if (DataType == DpiParameterType.Bool_8) { return value.PadLeft(8, '0'); }
            if (DataType == DpiParameterType.Bool_16) { return value.PadLeft(16, '0').Insert(8, " "); }
            // Spaces are inserted from the right first, so the earlier inserts do not shift
            // positions 16 and 8.
            return value.PadLeft(32, '0').Insert(24, " ").Insert(16, " ").Insert(8, " ");
        }
        public override string ToString(string format, IFormatProvider formatProvider) { return ToString(); }

        public override ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider, out DpiParameterData result)
        {
            // Decimal text is parsed when this instance is internal and binary digits otherwise;
            // the result keeps this instance's data type and flag.
            return IsInternal ? TryCreateInternalFromString(value, formatProvider, out result) : TryCreateScaledFromString(value, formatProvider, out result);
        }
        #endregion //Overrides

        #region Helper Methods
        private ResultInfo TryCreateInternalFromString(string value, IFormatProvider formatProvider, out DpiParameterData result)
        {
            result = new DpiBitArray(0);

            uint tryUInt;
            var success = uint.TryParse(value, NumberStyles.Integer, formatProvider, out tryUInt);
            // The result is built before the checks. On a parse failure it holds 0, and on an
            // out-of-range number it holds the value cut to the type's width (300 as Bool_8
            // becomes 44), so callers should use it only after a success result.
            result = new DpiBitArray(tryUInt, DataType, true);
            if (!success) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnableToParse, string.Format(Properties.Resources.NotValidNumber, value))); }
            // Bool_32 needs no check because uint.TryParse already limits the value to 32 bits.
            if (DataType == DpiParameterType.Bool_8 && tryUInt > byte.MaxValue || DataType == DpiParameterType.Bool_16 && tryUInt > ushort.MaxValue) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.PastRangeNumber_Header, string.Format(Properties.Resources.PastRangeNumber_Message, value))); }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Checks that strValue is binary text of at most 64 digits, spaces ignored, that fits the
        /// width given by code. Signed and unsigned codes share the unsigned limit, so Byte and
        /// SByte both accept up to 255, and codes not listed skip the range check. ulValue is set
        /// even when the range check fails: "1 0000 0000" with TypeCode.Byte yields 256 and a range
        /// error.
        /// </summary>
        public static ResultInfo TryParseBitString(string strValue, TypeCode code, out ulong ulValue)
        {
            ulValue = 0uL;
            var data = strValue.Replace(" ", string.Empty);
            // A non-negative index marks a character other than '0' or '1', and the text is
            // rejected.
            var badChar = data.IndexNotOfAny(new[] { '0', '1' }, StringComparison.Ordinal);
            if (badChar >= 0) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnableToParse, string.Format(Properties.Resources.NotValidBinNumber, strValue))); }

            if (data.Length > 64) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.IllegalValue_Header, string.Format(Properties.Resources.NotValidBinNumber, strValue))); }
            try
            {
                ulValue = Convert.ToUInt64(data, 2);

                switch (code)
                {
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                        if (ulValue <= 255uL) { break; }
                        return new ResultInfo(new ResultInfoErrorText(Properties.Resources.PastRangeNumber_Header, string.Format(Properties.Resources.PastRangeNumber_Message, strValue)));
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        if (ulValue <= 65535uL) { break; }
                        return new ResultInfo(new ResultInfoErrorText(Properties.Resources.PastRangeNumber_Header, string.Format(Properties.Resources.PastRangeNumber_Message, strValue)));
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                        if (ulValue <= uint.MaxValue) { break; }
                        return new ResultInfo(new ResultInfoErrorText(Properties.Resources.PastRangeNumber_Header, string.Format(Properties.Resources.PastRangeNumber_Message, strValue)));
                }
                return ResultInfo.GetSuccessResult();
            }
            catch (Exception ex)
            {
                // Conversion exceptions are returned as a result instead of being thrown.
                return new ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Accepts 1 to 32 binary digits once spaces are removed, so a scaled value's ToString
        /// output parses back to the same bits. Nine digits "100000000" (256) pass the length check
        /// but fail the Bool_8 range check.
        /// </summary>
        private ResultInfo TryCreateScaledFromString(string value, IFormatProvider formatProvider, out DpiParameterData result)
        {
            // This zero value with the current type and flag is what every failure path returns.
            result = new DpiBitArray(0, DataType, IsInternal);

            var data = value.Replace(" ", string.Empty);
            var badChar = data.IndexNotOfAny(new[] { '0', '1' }, StringComparison.Ordinal);
            if (badChar >= 0) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.UnableToParse, string.Format(Properties.Resources.NotValidBinNumber, value))); }
            
            if (data.Length > 32 || data.Length == 0) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.IllegalValue_Header, string.Format(Properties.Resources.NotValidBinNumber, value))); }
            try
            {
                var tryUInt = Convert.ToUInt32(data, 2);

                if (DataType == DpiParameterType.Bool_8 && tryUInt > byte.MaxValue || DataType == DpiParameterType.Bool_16 && tryUInt > ushort.MaxValue) { return new ResultInfo(new ResultInfoErrorText(Properties.Resources.PastRangeNumber_Header, string.Format(Properties.Resources.PastRangeNumber_Message, value))); }
                result = new DpiBitArray(tryUInt, DataType, IsInternal);
                return ResultInfo.GetSuccessResult();
            }
            catch (Exception ex)
            {
                return new ExceptionResult(ex);
            }
        }
        #endregion //Helper Methods
    }
}
