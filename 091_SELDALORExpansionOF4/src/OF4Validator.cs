/*
 * Checks the output clamp settings of one channel in a four-channel configuration byte array
 * against limits chosen by that channel's unit and range codes, and returns error strings for any
 * clamp that fails. The constructor binds the array, channel number and page ID, and the
 * properties decode fields from the channel's ten-byte block on every read, so UpdateConfigData
 * changes what later checks see. Validate skips disabled or unmapped channels, then runs the high-
 * and low-clamp checks and tags each failure message with the page ID. Limit values in messages
 * are converted from raw counts to engineering or percent units.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SELDALOR.Logger;

namespace SELDALOR.Expansion.OF4
{
    public class OF4Validator
    {    
        #region Variables

        /// <summary>
        /// These masks apply to byte 1 of a channel block: bit 7 enables the channel, bits 4-6 hold
        /// the unit code and bits 0-2 hold the range code.
        /// </summary>
        private const Byte ChannelEanbleMask = 0x80;
        private const Byte OutputUnitMask = 0x70;
        private const Byte MinMaxOutputValueMask = 0x7;

        /// <summary>
        /// High clamp enable is bit 7 of byte 0, while low clamp enable is bit 3 of byte 1, sharing
        /// that byte with the fields above.
        /// </summary>
        private const Byte EnableHighClampMask = 0x80;
        private const Byte EnableLowClampMask = 0x08;

        private const Int32 ChannelNum = 4;
        
        private const Int32 EngineerUnitFormatIndex = 1;
        private const Int32 PercentUnitFormatIndex = 2;

        /// <summary>
        /// Raw counts per display unit are 1000 for engineering and 100 for percent, and the
        /// reciprocals turn a remainder into a fraction.
        /// </summary>
        private const UInt16 EngineerIncreaseConvertUnit = 1000;
        private const Double EngineerDecreaseConvertUnit = 1 / (Double)EngineerIncreaseConvertUnit;
        private const UInt16 PercentIncreaseConvertUnit = 100;
        private const Double PercentDecreaseConvertUnit = 1 / (Double)PercentIncreaseConvertUnit;

        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        //minLAValueRange and maxHAValueRange use 2 dimension arrays, the first dimension only have 3 elements, the second dimension only have 4 elements.
        //The first dimension is the output format index, the second dimension is the output range index.
        private Int16[,] minLAValueRange = { { -32768, -32768, -32768, -32768 }, { 0, 3200, -10500, 0 }, { 0, -500, 0, 0 } };
        /// <summary>
        /// Row 0 is the full Int16 range used for unit code 0. For example, row 2, column 1 allows
        /// -500 to 10625 raw, shown as -5 to 106.25 percent.
        /// </summary>
        private Int16[,] maxHAValueRange = { { 32767, 32767, 32767, 32767 }, { 21000, 21000, 10500, 10500 }, { 10500, 10625, 0, 10500 } };
        
        private Int32 ChannelID;
        /// <summary>
        /// The array is held by reference, not copied, so changes made to it by its owner show up
        /// in later checks.
        /// </summary>
        private Byte[] ConfigData;
        private String PageID;

        #endregion

        #region Properties

        private Int32 ChannelCount { get { return ChannelNum; } }
        /// <summary>
        /// Each channel owns a ten-byte block, so channel 2 starts at byte 20, with its low clamp
        /// at bytes 26-27 and its high clamp at bytes 28-29.
        /// </summary>
        private Int32 ConfigWordOffset { get { return ChannelID * 10; } }

        private Int32 ChannelEnableOffset { get { return ConfigWordOffset + 1; } }
        private Boolean ChannelEnable { get { return ((ConfigData[ChannelEnableOffset] & ChannelEanbleMask) == 0) ? false : true; } }

        private Int32 OutputUnitOffset { get { return ConfigWordOffset + 1; } }
        private Byte OutputUnitValue { get { return (Byte)(ConfigData[OutputUnitOffset] & OutputUnitMask); } }

        private Int32 MinMaxOutputValueOffset { get { return ConfigWordOffset + 1; } }
        private Byte MinMaxOutputValue { get { return (Byte)(ConfigData[MinMaxOutputValueOffset] & MinMaxOutputValueMask); } }

        private Int32 EnableHighClampOffset { get { return ConfigWordOffset; } }
        private Boolean EnableHighClampValue { get { return ((ConfigData[EnableHighClampOffset] & EnableHighClampMask) == 0) ? false : true; } }
        private Int32 HighClampOffset { get { return ConfigWordOffset + 8; } }
        /// <summary>
        /// The value is read in the machine's byte order via BitConverter, which throws if the
        /// block runs past the end of the array.
        /// </summary>
        private Int16 HighClampValue { get { return BitConverter.ToInt16(ConfigData, HighClampOffset); } }

        private Int32 EnableLowClampOffset { get { return ConfigWordOffset + 1; } }
        private Boolean EnableLowClampValue { get { return ((ConfigData[EnableLowClampOffset] & EnableLowClampMask) == 0) ? false : true; } }
        private Int32 LowClampOffset { get { return ConfigWordOffset + 6; } }
        private Int16 LowClampValue { get { return BitConverter.ToInt16(ConfigData, LowClampOffset); } }

        //OutFormatIndex: Define the output format, 0-NA, 1-Eng., 2-Percentage.
        private Byte OutputFormatIndex
        {
            get
            {
                // Bits 4-6 are shifted down to 0-7, and unit code 3 folds onto 2, so codes 2 and 3
                // both select the percent row; for example, byte 1 = 0xB2 gives unit 3 and format
                // 2. Codes above 3 stay as they are and make Validate skip the channel.
                Byte outUnitValue =  (Byte)(OutputUnitValue>>4);
                return (outUnitValue==3)?(Byte)(outUnitValue-1):outUnitValue;
            }
        }

        //OutMinMaxRangeIndex: Define the MinMax Output Range index, 0 to 3.
        private Byte OutputRangeIndex { get { return (Byte)(MinMaxOutputValue - 1); } }

        #endregion
        
        #region Constructors, Desconstructors

        /// <summary>
        /// Only a null array is rejected; the channel number and page ID are stored without checks.
        /// </summary>
        public OF4Validator(Byte[] configData, Int32 channelNum, String pageID)
        {
            // Save Channel number and pageID;
            ChannelID = channelNum;
            PageID = pageID;

            if (configData != null)
            {
                ConfigData = configData;
            }
            else
            {
                throw new ArgumentNullException("Configuration Data is null!");
            }
        }
        #endregion
        
        #region Public Methods

        public Boolean Validate(out List<String> errorList)
        {
            // A range code of 0 wraps the byte subtraction to 255, and codes 5-7 give 4-6, all
            // past the four columns, so the guard below returns true with an empty list.
            errorList = new List<String>();

            // If channel disabled, or its unit or range code has no row or column in the clamp
            // range tables, there is nothing to validate against.
            if (!ChannelEnable || OutputFormatIndex >= maxHAValueRange.GetLength(0) || OutputRangeIndex >= maxHAValueRange.GetLength(1)) return true;

            // Validation output clamp.
            String errDes = String.Empty;
            // Both checks always run, and each resets errDes itself. When both clamps are enabled
            // and high is below low, each check reports the crossing, giving two entries.
            if (!ValidateHClampRange(ref errDes))
            {
                errorList.Add(GenerateNavigatePath(errDes));
            }
            if (!ValidateLClampRange(ref errDes))
            {
                errorList.Add(GenerateNavigatePath(errDes));
            }

            return (errorList.Count == 0);
        }

        /// <summary>
        /// The format and range indexes must fall inside the tables, which Validate checks first; a
        /// direct call with other codes throws IndexOutOfRangeException. The checks run in the
        /// order max, min, then crossing, and only the first failure is reported.
        /// </summary>
        public Boolean ValidateHClampRange(ref String errDes)
        {
            errDes = String.Empty;

            // If high clamp checkbox not checked, no need to validate.
            if (!EnableHighClampValue) return true;

            if (HighClampValue > maxHAValueRange[OutputFormatIndex, OutputRangeIndex])
            {
                errDes = String.Format(OF4Resources.OF4HClampOutMaxRangeMessage, CalcRawValueToUnit(maxHAValueRange[OutputFormatIndex, OutputRangeIndex]));
                return false;
            }
            if (HighClampValue < minLAValueRange[OutputFormatIndex, OutputRangeIndex])
            {
                errDes = String.Format(OF4Resources.OF4HClampUnderMinRangeMessage, CalcRawValueToUnit(minLAValueRange[OutputFormatIndex, OutputRangeIndex]));
                return false;
            }
            // The crossing is tested only when the low clamp is enabled, and equal clamp values
            // pass.
            if (EnableLowClampValue && (HighClampValue < LowClampValue))
            {
                errDes = OF4Resources.OF4HClampUnderLClampMessage;
                return false;
            }

            return true;            
        }

        public Boolean ValidateLClampRange(ref String errDes)
        {
            errDes = String.Empty;

            // If low clamp checkbox not checked, no need to validate.
            if (!EnableLowClampValue) return true;
            
            if (LowClampValue > maxHAValueRange[OutputFormatIndex, OutputRangeIndex])
            {    
                errDes = String.Format(OF4Resources.OF4LClampOutMaxRangeMessage, CalcRawValueToUnit(maxHAValueRange[OutputFormatIndex, OutputRangeIndex]));
                return false;
            }
            if (LowClampValue < minLAValueRange[OutputFormatIndex, OutputRangeIndex])
            {
                errDes = String.Format(OF4Resources.OF4LClampUnderMinRangeMessage, CalcRawValueToUnit(minLAValueRange[OutputFormatIndex, OutputRangeIndex]));
                return false;
            }
            // This mirrors the high clamp's crossing test; equal values pass.
            if (EnableHighClampValue && (LowClampValue > HighClampValue)) 
            {
                errDes = OF4Resources.OF4LClampOverHClampMessage;
                return false;
            }

            return true;            
        }
        
        /// <summary>
        /// The new array replaces the one the properties read, while the channel number and page ID
        /// stay the same.
        /// </summary>
        public void UpdateConfigData(Byte[] configData)
        {
            if (configData != null)
            {
                ConfigData = configData;
            }
            else
            {
                throw new ArgumentNullException("Configuration Data is null!");
            }            
        }

        #endregion

        #region Private Methods

        private String GenerateNavigatePath(String errorMsg)
        {
             // The page ID follows the message after a bar; for page "P1" the result is the
             // message followed by "|P1".
             return String.Format("{0}|{1}", errorMsg, PageID);
        }

        /// <summary>
        /// Format 0 returns the raw value unchanged, while formats 1 and 2 split it into whole
        /// units and a remainder scaled back to a fraction.
        /// </summary>
        private Decimal CalcRawValueToUnit(Int32 inputValue)
        {
            Decimal outputValue = inputValue;
            if(OutputFormatIndex == EngineerUnitFormatIndex)
            {
                // Division truncates toward zero and the remainder keeps the sign, so -10500 gives
                // -10 and -500, which sum to -10.5, and 21000 gives 21.
                Int32 engInt = inputValue / EngineerIncreaseConvertUnit;
                Int32 engDec = inputValue % EngineerIncreaseConvertUnit;
                outputValue = (Decimal)(engInt + engDec * EngineerDecreaseConvertUnit);
            }
            else if(OutputFormatIndex == PercentUnitFormatIndex)
            {
                // The same split by 100 turns 10625 into 106 and 25, shown as 106.25.
                Int32 engInt = inputValue / PercentIncreaseConvertUnit;
                Int32 engDec = inputValue % PercentIncreaseConvertUnit;
                outputValue = (Decimal)(engInt + engDec * PercentDecreaseConvertUnit);
            }
            
            return outputValue;
        }
        
        #endregion
    }
}
