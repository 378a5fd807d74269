using System;
using System.Globalization;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
   /// <summary>
   /// Holds a drive parameter as a single-precision float. It is always 4 bytes and reports itself
   /// as unsigned.
   /// </summary>
   public class DpiReal : DpiParameterData
   {
      public float Value { get; private set; }     // When importing this data this must be a signed value regardless of src type

      #region Constructors

      public DpiReal(float value)
          : base(DpiParameterType.Single, 4, true, false)         // Real numbers sign for real number is handled, real numbers are only signed
      {
         this.Value = value;
      }

      public DpiReal(float value, Boolean isInternal)
          : base(DpiParameterType.Single, 4, isInternal, false)         // Real numbers sign for real number is handled, real numbers are only signed
      {
         this.Value = value;
      }
      // Reading parameters
      public DpiReal(byte[] data, int startIndex)
          : base(DpiParameterType.Single, 4, true, false)        // Real numbers sign for real number is handled, real numbers are only signed
      {
         this.Value = BitConverter.ToSingle(data, startIndex);
      }

      #endregion

      public override DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces)
      {
         if (!IsInternal) { throw new InvalidOperationException("Cannot scale a value that is already scaled"); }

         // Same formula as the integer form, but computed in float with no rounding. decimalPlaces
         // is ignored.
         Single unscaled = (Value + offsetScale) * baseScale * multScale / divScale;
         // Wrap the value in the decimal now
         return new DpiReal(unscaled, false);
      }

      public DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, byte fpMaxDecimals)
      {
         if (!IsInternal) { throw new InvalidOperationException("Cannot scale a value that is already scaled"); }

         Single unscaled = (Value + offsetScale) * baseScale * multScale / divScale;

         // The real number comes in with an exponent for decimal places.  The special case is it comes in as zero - since real numbers are not supposed to have zero decimals
         //   thus, we will apply the sensible rule of adjusting this automatically to 1 decimal place so that a valid functional result will come out.
         if (decimalPlaces == 0) { decimalPlaces = 1; }

         unscaled = (float)Math2.Round(unscaled, decimalPlaces, fpMaxDecimals);

         // Wrap the value in the decimal now
         return new DpiReal(unscaled, false);
      }

      public override ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, out DpiParameterData unscaledValue)
      {
         if (IsInternal) { throw new InvalidOperationException("Cannot unscale a value that is already internal"); }
         // Inverse formula with no range check, so this never fails. Float division by zero gives
         // infinity instead of throwing.
         Single unscaled = this.Value * divScale / multScale / baseScale - offsetScale;

         unscaledValue = new DpiReal(unscaled, true);

         return ResultInfo.GetSuccessResult();
      }

      #region Translation Functions

      public override byte[] GetBytesToWrite() { return BitConverter.GetBytes(this.Value); }

      public override uint GetUIntToWrite()
      {
         return BitConvert.ToUInt32(Value);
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
         // The float is truncated to ushort, and zero is replaced by 1 for the same reason as in
         // DpiInteger.
         ushort wValue = (ushort)Value;

         if (wValue == 0)
         {
            wValue = 1;
         }

         return wValue;
      }

      protected override short GetArithmaticScaler()
      {
         return (short)Value;
      }

      protected override DataUsage DataUsage
      {
         get
         {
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
            return Value;
         }
      }

      public override decimal Value_Integer
      {
         get
         {
            return (long)Value;
         }
      }

      protected override Int32 Compare(DpiParameterData other)
      {
         switch (other.DataType)
         {
            case DpiParameterType.Bool_8:
            case DpiParameterType.Bool_16:
            case DpiParameterType.Bool_32:
               return ((double)Value).CompareTo((double)((IKindredHelper)other).Value_Integer);
            case DpiParameterType.Byte:
            case DpiParameterType.Int16:
            case DpiParameterType.Int32:
               // Compares as double so integer and float values of the same magnitude order
               // correctly. The cast assumes the other value is a DpiInteger.
               return ((double)Value).CompareTo((double)(other as DpiInteger).Value);
            case DpiParameterType.Char:
               return Value.CompareTo((other as DpiChar).Value);
            case DpiParameterType.Invalid:
               return Value.CompareTo(0);
            case DpiParameterType.Single:
            default:
               return Value.CompareTo((other as DpiReal).Value);
         }
      }

      public override String ToString() { return ToString(String.Empty, CultureInfo.CurrentUICulture); }

      public override String ToString(String format, IFormatProvider formatProvider)
      {
         return Value.ToString(format, formatProvider);
      }


      public override ResultInfo TryCreateFromString(String value, IFormatProvider formatProvider, out DpiParameterData result)
      {
         result = new DpiReal(0, true);

         float floatValue;
         // Tries the caller's culture first, with no exponent, then invariant culture with
         // exponent notation allowed.
         bool didParse = float.TryParse(value, NumberStyles.Number, formatProvider, out floatValue);
         if (!didParse) { didParse = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue); }
         if (!didParse)
         {
            return new ResultInfo(new ResultInfoErrorText(Resources.UnableToParse, String.Format(Resources.NotValidNumber, value)));
         }

         result = new DpiReal(floatValue, IsInternal);
         return ResultInfo.GetSuccessResult();
      }
      #endregion
   }
}
