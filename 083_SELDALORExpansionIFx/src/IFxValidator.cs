/*
 * Checks one channel's four alarm thresholds inside a raw configuration byte array. Each channel
 * owns a 2-byte word at ChannelID*2. Its first byte holds the input range in the upper four bits,
 * and its second byte holds the enable flag in bit 7 and the input format in the low three bits.
 * The four 16-bit alarms sit at OffsetOfAlarm + 2*ChannelID in consecutive blocks of
 * 2*ChannelCount bytes, ordered HH, H, LL, L. Format and range codes pick a cell in two bound
 * tables, and an alarm equal to its bound counts as disabled. Validate checks the enable pairings
 * first and then ranges and ordering.
 */
using System;
using System.Collections.Generic;
using SELDALOR.Logger;

namespace SELDALOR.Expansion.IFx
{
  public class IFxValidator
  {
    /// <summary>
    /// Raw InputFormat codes that CalcRawValueToUnit scales; any other code is shown as the raw
    /// number.
    /// </summary>
    private const int EngineerUnitFormat = 1;
    private const int PercentUnitFormat = 3;
    /// <summary>
    /// Upper nibble of the first config byte; for example, byte 0x35 gives range code 3.
    /// </summary>
    private const byte InputRangeMask = 240;
    private const byte InputFormatMask = 7;
    private const ushort AlarmValueMask = 65535;
    private const byte ChannelEanbleMask = 128;
    /// <summary>
    /// CalcRawValueToUnit divides engineering values by 1000 and percent values by 100 for display.
    /// </summary>
    private const ushort EngineerIncreaseConvertUnit = 1000;
    private const double EngineerDecreaseConvertUnit = 0.001;
    private const ushort PercentIncreaseConvertUnit = 100;
    private const double PercentDecreaseConvertUnit = 0.01;
    private int ChannelID;
    private int ChannelCount;
    private byte OffsetOfAlarm;
    private string PageID;
    private byte[] ConfigData;
    /// <summary>
    /// Rows are format indexes 0 to 2 and columns are range indexes 0 to 3. The min table also
    /// gives the disabled value for L and LL, and the max table does the same for HH and H.
    /// </summary>
    private short[,] minLLAValueRange;
    private short[,] maxHHAValueRange;
        private static CCWLogger logger_ = CCWLogger.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

 private int ConfigWordOffset
    {
      get
      {
        return ChannelID * 2;
      }
    }

    private int InputRangeOffset
    {
      get
      {
        return ConfigWordOffset;
      }
    }

    private byte InputRange
    {
      get
      {
        // Shifting right by 4 moves the masked nibble down to a code from 0 to 15.
        return (byte) ((ConfigData[InputRangeOffset] & InputRangeMask) >> 4);
      }
    }

    private int InputFormatOffset
    {
      get
      {
        return ConfigWordOffset + 1;
      }
    }

    private byte InputFormat
    {
      get
      {
        return (byte) (ConfigData[InputFormatOffset] & InputFormatMask);
      }
    }

    private int ChannelEnableOffset
    {
      get
      {
        return ConfigWordOffset + 1;
      }
    }

    private bool ChannelEnable
    {
      get
      {
        return (ConfigData[ChannelEnableOffset] & ChannelEanbleMask) != 0;
      }
    }

    private int HHAlarmOffset
    {
      get
      {
        return ChannelID * 2 + OffsetOfAlarm;
      }
    }

    private short HHAlarm
    {
      get
      {
        // BitConverter reads the two bytes in the machine's byte order as a signed value from
        // -32768 to 32767.
        return BitConverter.ToInt16(ConfigData, HHAlarmOffset);
      }
    }

    private int HAlarmOffset
    {
      get
      {
        // The blocks go HH, H, LL, L: LAlarmOffset builds on LLAlarmOffset, which builds on this
        // one. With offset 10 and 4 channels, channel 1 has HH at 12, H at 20, LL at 28 and L at
        // 36.
        return HHAlarmOffset + 2 * ChannelCount;
      }
    }

    private short HAlarm
    {
      get
      {
        return BitConverter.ToInt16(ConfigData, HAlarmOffset);
      }
    }

    private int LAlarmOffset
    {
      get
      {
        return LLAlarmOffset + 2 * ChannelCount;
      }
    }

    private short LAlarm
    {
      get
      {
        return BitConverter.ToInt16(ConfigData, LAlarmOffset);
      }
    }

    private int LLAlarmOffset
    {
      get
      {
        return HAlarmOffset + 2 * ChannelCount;
      }
    }

    private short LLAlarm
    {
      get
      {
        return BitConverter.ToInt16(ConfigData, LLAlarmOffset);
      }
    }

    private bool IsHHAlarmDisabled
    {
      get
      {
        // An alarm set exactly to its bound is treated as off. It skips its own range check and is
        // ignored in its neighbours' ordering checks.
        if (HHAlarm == maxHHAValueRange[InputFormatIndex, InputRangeIndex])
          return true;
        return false;
      }
    }

    private bool IsHAlarmDisabled
    {
      get
      {
        if (HAlarm == maxHHAValueRange[InputFormatIndex, InputRangeIndex])
          return true;
        return false;
      }
    }

    private bool IsLAlarmDisabled
    {
      get
      {
        if (LAlarm == minLLAValueRange[InputFormatIndex, InputRangeIndex])
          return true;
        return false;
      }
    }

    private bool IsLLAlarmDisabled
    {
      get
      {
        if (LLAlarm == minLLAValueRange[InputFormatIndex, InputRangeIndex])
          return true;
        return false;
      }
    }

    private byte InputFormatIndex
    {
      get
      {
        // Formats 0, 1 and 2 map to rows 0, 1 and 2, and format 3 also maps to row 2, so formats 2
        // and 3 share bounds. Formats 4 to 7 land past the table, and Validate skips the channel.
        if (InputFormat == PercentUnitFormat)
          return (byte) ((uint) InputFormat - 1U);
        return InputFormat;
      }
    }

    private byte InputRangeIndex
    {
      get
      {
        // Range codes 1 to 4 give columns 0 to 3. Code 0 wraps through uint to 255, and codes
        // above 4 exceed the table; both let Validate pass the channel without checks.
        return (byte) ((uint) InputRange - 1U);
      }
    }

    public IFxValidator(byte[] configData, int channelNum, int channelCount, byte offsetOfAlarm, string pageID)
    {
      // The tables are built per instance. Row 0 spans the whole short range, so for that format
      // the min/max checks can never fail and only the ordering and enable checks apply.
      minLLAValueRange = new short[3, 4]
      {
        { short.MinValue, short.MinValue, short.MinValue, short.MinValue },
        { 0, 3200, -10500, -500 },
        { 0, -500, 0, -500 }
      };
      maxHHAValueRange = new short[3, 4]
      {
        { short.MaxValue, short.MaxValue, short.MaxValue, short.MaxValue },
        { 21000, 21000, 10500, 10500 },
        { 10500, 10625, 0, 10500 }
      };
      ChannelID = channelNum;
      ChannelCount = channelCount;
      PageID = pageID;
      // Rejects a null buffer at construction, so every later accessor can index ConfigData
      // directly.
      if (configData != null)
        ConfigData = configData;
      else
        throw new ArgumentNullException("Configuration Data is null!");
      OffsetOfAlarm = offsetOfAlarm;
    }

    /// <summary>
    /// A disabled channel, or one whose format or range code has no row or column in the bound
    /// tables, always passes. Messages are returned as "message|pageID".
    /// </summary>
    public bool Validate(out List<string> errorList)
    {
      // errorList is non-null on every return, including the early pass.
      errorList = new List<string>();
      if (!ChannelEnable || InputFormatIndex >= maxHHAValueRange.GetLength(0) || InputRangeIndex >= maxHHAValueRange.GetLength(1))
        return true;
      string errDes = string.Empty;
      // All six checks share errDes. Each one clears it first, and a failure's text is copied into
      // the list before the next call overwrites it.
      bool hAlarmEnableValid = true & ValidateHAlarmEnableSetting(ref errDes);
      if (!hAlarmEnableValid)
        errorList.Add(GenerateNavigatePath(errDes));
      bool lAlarmEnableValid = true & ValidateLAlarmEnableSetting(ref errDes);
      if (!lAlarmEnableValid)
        errorList.Add(GenerateNavigatePath(errDes));
      // HH is range-checked only when the HH/H pairing passed, and LL likewise only when the LL/L
      // pairing passed. A failed pairing therefore yields one message for that alarm, not two.
      if (hAlarmEnableValid && !ValidateHHAlarmRange(ref errDes))
        errorList.Add(GenerateNavigatePath(errDes));
      if (!ValidateHAlarmRange(ref errDes))
        errorList.Add(GenerateNavigatePath(errDes));
      if (!ValidateLAlarmRange(ref errDes))
        errorList.Add(GenerateNavigatePath(errDes));
      if (lAlarmEnableValid && !ValidateLLAlarmRange(ref errDes))
        errorList.Add(GenerateNavigatePath(errDes));
      if (errorList.Count != 0)
        return false;
      return true;
    }

    public bool ValidateHHAlarmRange(ref string errDes)
    {
      errDes = string.Empty;
      if (IsHHAlarmDisabled)
        return true;
      if (HHAlarm > maxHHAValueRange[InputFormatIndex, InputRangeIndex])
      {
        // The bound is shown in display units. For format 1 and range code 1, the max 21000 prints
        // as 21.
        errDes = string.Format(IFxResources.IFxHHAlarmOutMaxRangeMessage, CalcRawValueToUnit(maxHHAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      if (HHAlarm < minLLAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxHHAlarmOutMinRangeMessage, CalcRawValueToUnit(minLLAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      // An HH below an active H fails; if H is off, HH only has to stay inside the bounds.
      if (HHAlarm < HAlarm && !IsHAlarmDisabled)
      {
        errDes = IFxResources.IFxHHAarmUnderHAlarm;
        return false;
      }
      return true;
    }

    public bool ValidateHAlarmRange(ref string errDes)
    {
      errDes = string.Empty;
      if (IsHAlarmDisabled)
        return true;
      if (HAlarm > maxHHAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxHAlarmOutMaxRangeMessage, CalcRawValueToUnit(maxHHAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      if (HAlarm < minLLAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxHAlarmOutMinRangeMessage, CalcRawValueToUnit(minLLAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      // H must sit at or between any active L and HH, so an equal value passes.
      if (!IsHHAlarmDisabled && HAlarm > HHAlarm)
      {
        errDes = IFxResources.IFxHAlarmOverHHAlarm;
        return false;
      }
      if (!IsLAlarmDisabled && HAlarm < LAlarm)
      {
        errDes = IFxResources.IFxHAlarmUnderLAlarm;
        return false;
      }
      return true;
    }

    public bool ValidateLAlarmRange(ref string errDes)
    {
      errDes = string.Empty;
      if (IsLAlarmDisabled)
        return true;
      if (LAlarm > maxHHAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxLAlarmOutMaxRangeMessage, CalcRawValueToUnit(maxHHAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      if (LAlarm < minLLAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxLAlarmOutMinRangeMessage, CalcRawValueToUnit(minLLAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      // L has to stay at or under an active H and at or above an active LL.
      if (!IsHAlarmDisabled && LAlarm > HAlarm)
      {
        errDes = IFxResources.IFxLAlarmOverHAlarm;
        return false;
      }
      if (!IsLLAlarmDisabled && LAlarm < LLAlarm)
      {
        errDes = IFxResources.IFxLAlarmUnderLLAlarm;
        return false;
      }
      return true;
    }

    public bool ValidateLLAlarmRange(ref string errDes)
    {
      errDes = string.Empty;
      if (IsLLAlarmDisabled)
        return true;
      if (LLAlarm > maxHHAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxLLAlarmOutMaxRangeMessage, CalcRawValueToUnit(maxHHAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      if (LLAlarm < minLLAValueRange[InputFormatIndex, InputRangeIndex])
      {
        errDes = string.Format(IFxResources.IFxLLAlarmOutMinRangeMessage, CalcRawValueToUnit(minLLAValueRange[InputFormatIndex, InputRangeIndex]));
        return false;
      }
      // LL fails only when it exceeds an active L; equal values pass.
      if (LLAlarm > LAlarm && !IsLAlarmDisabled)
      {
        errDes = IFxResources.IFxLLAlarmOverLAlarm;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Replaces the buffer so the same validator can re-check new data. Channel, count, offset and
    /// page ID are kept, and null is rejected as in the constructor.
    /// </summary>
    public void UpdateConfigData(byte[] configData)
    {
      if (configData != null)
        ConfigData = configData;
      else
        throw new ArgumentNullException("Configuration Data is null!");
    }

    private string GenerateNavigatePath(string errorMsg)
    {
      // The page managers pass these strings on unchanged inside their channel-prefixed messages.
      return string.Format("{0}|{1}", errorMsg, PageID);
    }

    public bool ValidateHAlarmEnableSetting(ref string errDes)
    {
      errDes = string.Empty;
      // Fails when HH is active while H holds its disabled value. The message includes the channel
      // number.
      if (!IsHHAlarmDisabled && IsHAlarmDisabled)
      {
        errDes = string.Format(IFxResources.IFxHHAEnableMessage, ChannelID.ToString());
        return false;
      }
      return true;
    }

    public bool ValidateLAlarmEnableSetting(ref string errDes)
    {
      errDes = string.Empty;
      // The low-side mirror: fails when LL is active but L is off.
      if (!IsLLAlarmDisabled && IsLAlarmDisabled)
      {
        errDes = string.Format(IFxResources.IFxLLAEnableMessage, ChannelID.ToString());
        return false;
      }
      return true;
    }

    private decimal CalcRawValueToUnit(int inputValue)
    {
      // Format 1 example: 21000 gives 21 + 0 = 21, and -10500 gives -10 + (-500 × 0.001) = -10.5,
      // because integer division and remainder keep the dividend's sign. Format 3 example: 10625
      // gives 106 + 25 × 0.01 = 106.25. The sum is computed in double before it becomes decimal,
      // and other formats return inputValue unchanged.
      decimal unitValue = inputValue;
      if (InputFormat == EngineerUnitFormat)
      {
        int wholeUnits = inputValue / EngineerIncreaseConvertUnit;
        int fraction = inputValue % EngineerIncreaseConvertUnit;
        unitValue = (Decimal) (wholeUnits + fraction * EngineerDecreaseConvertUnit);
      }
      else if (InputFormat == PercentUnitFormat)
      {
        int wholeUnits = inputValue / PercentIncreaseConvertUnit;
        int fraction = inputValue % PercentIncreaseConvertUnit;
        unitValue = (Decimal) (wholeUnits + fraction * PercentDecreaseConvertUnit);
      }
      return unitValue;
    }
  }
}
