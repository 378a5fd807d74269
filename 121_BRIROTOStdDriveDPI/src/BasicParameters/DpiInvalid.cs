/*
 * Stands in for a parameter with no valid data: type Invalid, size 0, unsigned, with every
 * conversion yielding 0, 1 or "---" whatever the input. Scaling and unscaling only produce a new
 * invalid value marked scaled or internal, and parsing ignores the text.
 */
using System;

using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
  class DpiInvalid : DpiParameterData
  {
    internal DpiInvalid(Boolean isInternal)
      : base(DpiParameterType.Invalid, 0, isInternal, false)
    {
    }

    public override DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces)
    {
      // All scale factors are ignored and no internal check is made; the result is always marked
      // scaled.
      return new DpiInvalid(false);
    }

    /// <summary>
    /// Unscales to the variable - this cannot fail
    /// </summary>
    /// <param name="baseScale"></param>
    /// <param name="multScale"></param>
    /// <param name="divScale"></param>
    /// <param name="offsetScale"></param>
    /// <param name="decimalPlaces"></param>
    /// <param name="unscaledValue"></param>
    /// <returns></returns>
    public override ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, out DpiParameterData unscaledValue)
    {
      unscaledValue = new DpiInvalid(true);
      return ResultInfo.GetSuccessResult();
    }

    /// <summary>
    /// BitConverter.GetBytes(0) takes an int, so four zero bytes are returned even though the data
    /// size is 0.
    /// </summary>
    public override byte[] GetBytesToWrite() { return BitConverter.GetBytes(0); }

    public override uint GetUIntToWrite()
    {
      return 0;
    }

    public override double GetValueAsDouble() { return 0; }

    public override int GetHashCode()
  {
    return 0;
  }

  public override string DebuggerDisplayString { get { return "---"; } }

    protected override ushort GetGeometricScaler()
    {
      // Returns 1 rather than 0, so the geometric scaler is never zero.
      return 1;
    }

    protected override short GetArithmaticScaler()
    {
      return 0;
    }

    protected override DataUsage DataUsage
    {
      get
      {
        return DataUsage.Display;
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
        return 0.0f;
      }
    }

    public override decimal Value_Integer
    {
      get
      {
        return 0;
      }
    }

    protected override Int32 Compare(DpiParameterData other)
    {
      // Reports equal for any other value, whatever its type.
      return 0;
    }

    public override String ToString()
    {
      return "---";
    }

    public override String ToString(String format, IFormatProvider formatProvider)
    {
      return "---";
    }

    public override ResultInfo TryCreateFromString(String value, IFormatProvider formatProvider, out DpiParameterData result)
    {
      // The text is not parsed; a fresh invalid value carrying this instance's internal flag is
      // returned and the call always succeeds.
      result = new DpiInvalid(this.IsInternal);
      return ResultInfo.GetSuccessResult();
    }
  }
}
