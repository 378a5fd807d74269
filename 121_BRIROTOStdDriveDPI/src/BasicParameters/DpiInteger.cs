/*
 * Represents an integer drive parameter of 1, 2 or 4 bytes. Its value lives in a System.Decimal
 * that the nested CustomDecimal struct overlays, so the decimal's scale byte, sign bit and low 64
 * mantissa bits can be read and written directly. A value is either internal (the raw register
 * number) or scaled (the display form). ScaleValue goes from internal to scaled: it applies
 * offset, base, multiplier and divisor, then sets the decimal places. TryUnscaleValue reverses
 * this from the mantissa, truncating and range checking against the declared width. Values leave
 * the class through the mantissa's low 32 bits, not the decimal value, and string parsing keeps
 * the instance's internal or scaled state.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
   public class DpiInteger : DpiParameterData
   {
      /// <summary>
      /// For a scaled value with mantissa 1234 and two decimal places this reads 12.34, the number
      /// with its decimal point applied.
      /// </summary>
      public decimal Value { get { return m_value.m_value; } }     // When importing this data this must be a signed value regardless of src type

      /// <summary>
      /// All state is held here: its scale byte gives the number of decimal places and its mantissa
      /// is what gets written to the device.
      /// </summary>
      private CustomDecimal m_value;

      #region Constructors

      /// <summary>
      /// Keeps the numeric value but re-expresses it with the descriptor's decimal places, so 12.3
      /// at two places becomes 12.30. Extra digits are truncated, so 12.345 becomes 12.34. The
      /// result is a scaled, non-internal value.
      /// </summary>
      public static DpiInteger GetScaledValue(decimal value, DpiParameterDescriptor descriptor)
      {
         bool isSigned = descriptor.IsBitSet(DpiParameterDescriptor.SignType);
         CustomDecimal scaledValue = new CustomDecimal(value);
         decimal outValue;
         scaledValue.ResetScaling(DpiParameterExtensions.GetDecimalPlaces(descriptor), out outValue);
         return new DpiInteger(outValue, DpiParameterExtensions.ParameterType(descriptor), isSigned);
      }

      /// <summary>
      /// Treats value as a raw 32-bit register, reinterpreted as two's complement when the
      /// descriptor is signed, so 0xFFFFFFFF becomes -1. SetScaling then only places the decimal
      /// point, so 1234 at two places gives 12.34. The result is scaled.
      /// </summary>
      public static DpiInteger GetScaledValue(uint value, DpiParameterDescriptor descriptor)
      {
         bool isSigned = descriptor.IsBitSet(DpiParameterDescriptor.SignType);
         long longValue = value;
         if (isSigned)
         {
            longValue = (int)value;
         }

         CustomDecimal scaledValue = new CustomDecimal(longValue);
         decimal outValue;
         outValue = scaledValue.SetScaling(DpiParameterExtensions.GetDecimalPlaces(descriptor)).m_value;
         return new DpiInteger(outValue, DpiParameterExtensions.ParameterType(descriptor), isSigned);
      }

      public DpiInteger(long value, DpiParameterDescriptor descriptor)
        : base(DpiParameterExtensions.ParameterType(descriptor), DpiParameterExtensions.GetDataSize(descriptor), true, descriptor.IsBitSet(DpiParameterDescriptor.SignType))
      {
         // Only Byte, Int16 and Int32 descriptors are accepted; any other type throws
         // ArgumentException.
         switch (DpiParameterExtensions.ParameterType(descriptor))
         {
            case DpiParameterType.Byte:
            case DpiParameterType.Int16:
            case DpiParameterType.Int32:
               break;
            default:
               throw new ArgumentException("Must have integer data type");
         }
         // The magnitude goes into the mantissa with scale 0 and the sign into the sign bit, so -5
         // is stored as 5 plus the flag; long.MinValue makes Math.Abs throw OverflowException.
         m_value = new CustomDecimal((ulong)Math.Abs(value), 0, (value < 0));
      }

      /// <summary>
      /// Each CLR-typed constructor takes the parameter type, byte size and signedness from its
      /// argument's own type and marks the value internal.
      /// </summary>
      public DpiInteger(int value)
          : base(DpiParameterType.Int32, 4, true, true)
      {
         m_value = new CustomDecimal(value);
      }

      public DpiInteger(short value)
          : base(DpiParameterType.Int16, 2, true, true)
      {
         m_value = new CustomDecimal(value);
      }

      public DpiInteger(sbyte value)
          : base(DpiParameterType.Byte, 1, true, true)
      {
         m_value = new CustomDecimal(value);
      }

      public DpiInteger(byte value)
          : base(DpiParameterType.Byte, 1, true, false)
      {
         m_value = new CustomDecimal(value);
      }

      public DpiInteger(ushort value)
          : base(DpiParameterType.Int16, 2, true, false)
      {
         m_value = new CustomDecimal(value);
      }

      public DpiInteger(uint value)
          : base(DpiParameterType.Int32, 4, true, false)
      {
         m_value = new CustomDecimal(value);
      }

      // Reading parameters
      internal DpiInteger(byte[] data, int startIndex, DpiParameterDescriptor descriptor)
        : base(DpiParameterExtensions.ParameterType(descriptor), DpiParameterExtensions.GetDataSize(descriptor), true, descriptor.IsBitSet(DpiParameterDescriptor.SignType))
      {
         // Decodes with BitConverter in machine byte order; the descriptor's type picks the width
         // and its sign bit picks signed or unsigned, so byte 0xFF reads as 255 unsigned or -1
         // signed.
         DpiParameterType paramType = DpiParameterExtensions.ParameterType(descriptor);
         bool isSigned = descriptor.IsBitSet(DpiParameterDescriptor.SignType);

         if (paramType == DpiParameterType.Byte)
         {
            if (isSigned)
            {
               m_value = new CustomDecimal((sbyte)data[startIndex]);
            }
            else
            {
               m_value = new CustomDecimal(data[startIndex]);
            }
         }
         else if (paramType == DpiParameterType.Int16)
         {
            if (isSigned)
            {
               m_value = new CustomDecimal(BitConverter.ToInt16(data, startIndex));
            }
            else
            {
               m_value = new CustomDecimal(BitConverter.ToUInt16(data, startIndex));
            }
         }
         else
         {
            // Any type other than Byte or Int16 is read as four bytes.
            if (isSigned)
            {
               m_value = new CustomDecimal(BitConverter.ToInt32(data, startIndex));
            }
            else
            {
               m_value = new CustomDecimal(BitConverter.ToUInt32(data, startIndex));
            }
         }
      }

      /// <summary>
      /// Wraps an already built CustomDecimal unchanged, keeping its scale; scaling and parsing use
      /// it and choose isInternal themselves.
      /// </summary>
      private DpiInteger(CustomDecimal value, DpiParameterType dataType, bool isInternal, bool isSigned)
          : base(dataType, GetDataSize(dataType), isInternal, isSigned)
      {
         m_value = value;
      }

      /// <summary>
      /// Always creates a scaled, non-internal value that keeps the decimal's own scale.
      /// </summary>
      public DpiInteger(decimal value, DpiParameterType dataType, bool isSigned)
          : base(dataType, GetDataSize(dataType), false, isSigned)
      {
         m_value = new CustomDecimal(value);
      }

      #endregion

      public override DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces)
      {
         // Only internal values can be scaled, so scaling a result a second time throws.
         if (!IsInternal) { throw new InvalidOperationException("Cannot scale a value that is already scaled"); }
         // Internal to display, for example Value 100, offset 0, base 1, mult 3, div 2 gives 150;
         // a divScale of 0 throws DivideByZeroException.
         decimal unscaled = (Value + offsetScale) * baseScale * multScale / divScale;
         // Rounding (ties to even) leaves an integer with scale 0, so SetScaling can place the
         // decimal point by count: 150 at one place becomes 15.0.
         unscaled = Math.Round(unscaled);

         // Wrap the value in the decimal now
         CustomDecimal scaledValue = new CustomDecimal(unscaled);
         scaledValue = scaledValue.SetScaling(decimalPlaces);

         return new DpiInteger(scaledValue, DataType, false, IsSigned);
      }

      /// <summary>
      /// True when value lies outside the CLR range for the width and signedness; any type other
      /// than Byte or Int16 uses 32-bit limits, so 300 is past range for an unsigned Byte and -1
      /// for any unsigned type.
      /// </summary>
      private static bool IsPastRange(decimal value, DpiParameterType dataType, bool isSigned)
      {
         // Create the result and decide how to fill it out
         if (dataType == DpiParameterType.Byte)
         {
            if (isSigned)
            {
               if (value < sbyte.MinValue || value > sbyte.MaxValue) { return true; }
            }
            else
            {
               if (value < byte.MinValue || value > byte.MaxValue) { return true; }
            }
         }
         else if (dataType == DpiParameterType.Int16)
         {
            if (isSigned)
            {
               if (value < short.MinValue || value > short.MaxValue) {return true;}
            }
            else
            {
               if (value < ushort.MinValue || value > ushort.MaxValue) { return true; }
            }
         }
         else
         {
            if (isSigned)
            {
               if (value < int.MinValue || value > int.MaxValue) { return true; }
            }
            else
            {
               if (value < uint.MinValue || value > uint.MaxValue) { return true; }
            }
         }
         return false;
      }

      public override ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, out DpiParameterData unscaledValue)
      {
         // Only scaled values can be unscaled.
         if (IsInternal) { throw new InvalidOperationException("Cannot unscale a value that is already internal"); }

         // SetScaling(0) drops the decimal point and yields the mantissa, undoing ScaleValue's
         // SetScaling: 15.0 becomes 150.
         decimal v = m_value.SetScaling(0).m_value;

         // unscaledvalue = value * divscale/multscale/basescale - offsetscale;
         v = v * divScale / multScale / baseScale - offsetScale;
         // Continuing the example, 150 * 2 / 3 / 1 - 0 = 100; truncation toward zero removes any
         // fraction the division leaves.
         v = Math.Truncate(v);

         bool IsInPointType = IsPastRange(v, DataType, IsSigned);
         // On failure the out value is an internal zero, and the message shows the scaled Value,
         // not the unscaled result.
         if (IsInPointType)
         {
            unscaledValue = new DpiInteger(new CustomDecimal(0), DataType, true, IsSigned);
            return new ResultInfo(new ResultInfoErrorText(Resources.PastRangeNumber_Header, string.Format(Resources.PastRangeNumber_Message, Value)));
         }

         unscaledValue = new DpiInteger(new CustomDecimal(v), DataType, true, IsSigned);

         return ResultInfo.GetSuccessResult();
      }

      #region Translation Functions

      public override byte[] GetBytesToWrite()
      {
         // Only the low 32 mantissa bits are written and the decimal point is ignored, so a scaled
         // 12.34 writes 1234. Negatives are negated and then truncated to the width, giving two's
         // complement: -1 as Byte gives 0xFF.
         if (DataType == DpiParameterType.Byte)
         {
            if (m_value.IsNegative) { return new byte[] { (byte)-m_value.lo }; }
            return new byte[] { (byte)m_value.lo };
         }
         else if (DataType == DpiParameterType.Int16)
         {
            if (m_value.IsNegative) { return BitConverter.GetBytes((short)-m_value.lo); }
            return BitConverter.GetBytes((ushort)m_value.lo);
         }
         if (m_value.IsNegative) { return BitConverter.GetBytes((int)(-m_value.lo)); }
         return BitConverter.GetBytes(m_value.lo);
      }

      public override uint GetUIntToWrite()
      {
         // Same 32-bit two's complement form as the Int32 bytes: -1 gives 0xFFFFFFFF.
         if (m_value.IsNegative) { return (uint)(-m_value.lo); }
         return m_value.lo;
      }

      public override double GetValueAsDouble()
      {
         return (double)Value;
      }

      public override int GetHashCode()
      {
         return Value.GetHashCode();
      }

      public override string DebuggerDisplayString { get { return ToString(); } }
      #endregion

      #region Protected Implementation Overrides
      protected override ushort GetGeometricScaler()
      {
         // Low 16 mantissa bits; the negation of a negative wraps, so -1 gives 65535.
         ushort wValue;
         if (m_value.IsNegative) { wValue = (ushort)-m_value.lo; }
         else { wValue = (ushort)m_value.lo; }

         // Zero is replaced by 1, after logging, so the geometric scaler is never zero.
         if (wValue == 0)
         {
            if (Logger.IsInfoEnabled)
            {
               Logger.Info("Geometric scaling information for value is 0");
            }
            wValue = 1;
         }
         return wValue;
      }

      protected override short GetArithmaticScaler()
      {
         // Low 16 mantissa bits as a signed short; inside the Int16 range this is the value
         // itself, so -5 gives -5.
         if (m_value.IsNegative) { return (short)-m_value.lo; }
         return (short)m_value.lo;
      }

      protected override DataUsage DataUsage
      {
         get
         {
            // Goes by the stored scale, not the value, so 12.0 kept with one decimal place counts
            // as Real.
            if (m_value.exponent == 0) { return DataUsage.Integer; }
            return DataUsage.Real;
         }
      }

      protected override string GetPrintedValue(decimal value)
      {
         return value.ToString();
      }

      protected override string GetPrintedValue(double value)
      {
         return value.ToString();
      }

      public override double Value_Real
      {
         get
         {
            return (double)m_value.m_value;
         }
      }

      public override decimal Value_Integer
      {
         get
         {
            // Signed low 32 mantissa bits without the decimal point: 12.34 gives 1234, unlike
            // Value.
            if (m_value.IsNegative) { return -m_value.lo; }
            return m_value.lo;
         }
      }

      protected override int Compare(DpiParameterData other)
      {
         // Bool types compare against their integer value and Invalid compares as zero; every
         // other type is cast with as to DpiInteger and compared by Value.
         switch (other.DataType)
         {
            case DpiParameterType.Bool_8:
            case DpiParameterType.Bool_16:
            case DpiParameterType.Bool_32:
               return Value.CompareTo(((IKindredHelper)other).Value_Integer);
            case DpiParameterType.Invalid:
               return Value.CompareTo(0);
            default:
               return Value.CompareTo((other as DpiInteger).Value);
         }
      }

      public override String ToString()
      {
         return Value.ToString();
      }

      public override String ToString(String format, IFormatProvider formatProvider)
      {
         return Value.ToString(format, formatProvider);
      }

      public override ResultInfo TryCreateFromString(String value, IFormatProvider formatProvider, out DpiParameterData result)
      {
         // The new value keeps this instance's internal or scaled state.
         if (IsInternal)
         {
            return TryCreateInternalFromString(value, formatProvider, out result);
         }
         else
         {
            return TryCreateScaledFromString(value, formatProvider, out result);
         }
      }

      /// <summary>
      /// The field offsets follow System.Decimal's layout. top is the flags word and exponent its
      /// scale byte. hi holds the upper 32 mantissa bits, and lo and mid the lower 64, which
      /// lowerLong reads as one ulong on little-endian hardware.
      /// </summary>
      [StructLayout(LayoutKind.Explicit)]
      struct CustomDecimal
      {
         [FieldOffset(0)]
         public decimal m_value;

         [FieldOffset(0)]
         public UInt32 top;

         [FieldOffset(2)]
         public Byte exponent;                // Decimal places after which the scaling starts

         [FieldOffset(4)]
         public UInt32 hi;

         [FieldOffset(8)]
         public UInt32 lo;

         [FieldOffset(12)]
         public UInt32 mid;

         [FieldOffset(8)]
         public ulong lowerLong;

         public Boolean IsNegative
         {
            [DebuggerStepThrough]
            get { return ((top & (0x1 << 31)) != 0); }
            private set
            {
               if (value == false) { top = top & 0x7fffffff; }
               else { top = top | ((UInt32)0x1 << 31); }
            }
         }

         public CustomDecimal(decimal value)
         {
            top = 0;          // Immediately overwritten
            exponent = 0;    // Immediately overwritten
            hi = 0;           // Immediately overwritten
            lo = 0;           // Immediately overwritten
            mid = 0;          // Immediately overwritten
            lowerLong = 0;    // Immediately overwritten

            // Every field must be assigned before a struct constructor ends; m_value is written
            // last so its bytes overwrite the zeros in all overlapping fields.
            m_value = value;
         }

         public CustomDecimal(ulong value, byte decimalPlaces, bool isNegative)
         {
            top = 0;            // Initialize the upper ints to be zero
            hi = 0;             // Initialize the upper ints to be zero
            lo = 0;             // Initialize just to get rid of initialization warnings
            mid = 0;            // Initialize just to get rid of initialization warnings
            m_value = 0;        // Initialize just to get rid of initialization warnings
            // Order matters: m_value = 0 must come first or it would wipe lowerLong, exponent and
            // the sign. hi stays zero, so magnitudes are limited to a ulong. Example: (150, 1,
            // true) gives -15.0.
            lowerLong = value;
            exponent = decimalPlaces;
            IsNegative = isNegative;
         }

         public CustomDecimal SetScaling(byte decimalPlaces)
         {
            CustomDecimal retValue = new CustomDecimal(m_value);
            // Only the scale byte changes, so the value moves by powers of ten and keeps its sign:
            // 1234 at two places reads 12.34, and 12.34 at zero places reads 1234.
            retValue.exponent = decimalPlaces;          // The shift here does it all;
            return retValue;
         }

         internal bool ResetScaling(Byte decimalPlaces, out decimal dValue)
         {
            // Keeps the value but changes the scale by multiplying the low 64 mantissa bits by
            // 10^shift in double arithmetic. 1.5 to two places becomes 150 at scale 2, i.e. 1.50.
            // 1.567 to one place gives 15.67, truncated to 15, i.e. 1.5. Both paths return true.
            int shift = decimalPlaces - exponent;
            if (shift == 0)
            {
               dValue = m_value;
               return true;
            }

            ulong shiftedValue = (ulong)(lowerLong * Math.Pow(10.0F, shift));
            dValue = new CustomDecimal(shiftedValue, decimalPlaces, IsNegative).m_value;
            return true;
         }

      }
      #endregion

      #region Helper Functions
      private ResultInfo TryCreateInternalFromString(String value, IFormatProvider formatProvider, out DpiParameterData result)
      {
         // The out value starts as an internal zero, so callers get a value even when parsing
         // fails.
         result = new DpiInteger(new CustomDecimal(0), DataType, true, IsSigned);

         decimal intValue;
         // NumberStyles.Integer rejects decimal points, group separators and exponents, so "1.5"
         // fails to parse.
         bool didParse = decimal.TryParse(value, NumberStyles.Integer, formatProvider, out intValue);
         if (!didParse)
         {
            return new ResultInfo(new ResultInfoErrorText(Resources.UnableToParse, String.Format(Resources.NotInteger, value)));
         }

         // Same limits as IsPastRange, so "300" for an unsigned Byte is refused.
         bool IsInPointType = IsPastRange(intValue, DataType, IsSigned);
         if (IsInPointType)
         {
            return new ResultInfo(new ResultInfoErrorText(Resources.PastRangeNumber_Header, String.Format(Resources.PastRangeNumber_Message, value)));
         }
         result = new DpiInteger(new CustomDecimal(intValue), DataType, true, IsSigned);
         return ResultInfo.GetSuccessResult();
      }

      private ResultInfo TryCreateScaledFromString(String value, IFormatProvider formatProvider, out DpiParameterData result)
      {
         // The out value starts as a scaled zero.
         result = new DpiInteger(new CustomDecimal(0), DataType, false, IsSigned);

         decimal floatValue;
         bool didParse = decimal.TryParse(value, NumberStyles.Float, formatProvider, out floatValue);
         // Retries with the invariant culture so a period decimal separator still parses when the
         // given culture uses a comma.
         if (!didParse) { didParse = decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue); }
         if (!didParse)
         {
            return new ResultInfo(new ResultInfoErrorText(Resources.UnableToParse, String.Format(Resources.NotValidNumber, value)));
         }

         CustomDecimal scaledValue = new CustomDecimal(floatValue);
         // Forces the parsed number to this instance's decimal places: with two places "1.5"
         // becomes 1.50 and "1.567" becomes 1.56.
         didParse = scaledValue.ResetScaling(m_value.exponent, out floatValue);
         if (!didParse)
         {
            return new ResultInfo(new ResultInfoErrorText(Resources.PastRangeNumber_Header, String.Format(Resources.PastRangeNumber_Message, value)));
         }
         result = new DpiInteger(new CustomDecimal(floatValue), DataType, false, IsSigned);
         return ResultInfo.GetSuccessResult();
      }

      #endregion
   }
}
