/*
 * Checks trimpot limits and values against fixed inclusive ranges, and holds a motion HSC record
 * whose slot number is packed into its axis ID. Each validator returns true with an empty message,
 * or false with a message that quotes the allowed range or names the limit in conflict.
 */
using System;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public static class TrimpotValidation
    {
        public static bool ValidateLowerLimit(ushort lowerLimit,out String errorMessage)
        {
            bool bValid = true;
            errorMessage = string.Empty;
            // LowerLimit holds the minimum at index 0 and the maximum at index 1; UpperLimit and
            // TrimPotValue use the same layout.
            if (!ValidateRange(lowerLimit, PPICDConstants.LowerLimit[0], PPICDConstants.LowerLimit[1]))
            {
                bValid = false;
                errorMessage = String.Format(DataAndMetadataRes.TrimpotLowerLimitOutRangeMessage, 
                                             PPICDConstants.LowerLimit[0], PPICDConstants.LowerLimit[1]);  
            }
            return bValid;
        }

        public static bool ValidateUpperLimit(ushort upperLimit, out String errorMessage)
        {
            bool bValid = true;
            errorMessage = string.Empty;
            if (!ValidateRange(upperLimit, PPICDConstants.UpperLimit[0], PPICDConstants.UpperLimit[1]))
            {
                bValid = false;
                errorMessage = String.Format(DataAndMetadataRes.TrimpotUpperLimitOutRangeMessage, 
                                             PPICDConstants.UpperLimit[0], PPICDConstants.UpperLimit[1]);  
            }
            return bValid;
        }

        public static bool ValidateLimitsMixture(ushort lowerLimit, ushort upperLimit, bool verifyLower, out String errorMessage)
        {
            bool bValid = true;
            errorMessage = string.Empty;
            // Equal limits are valid; verifyLower picks which side the message blames, the lower
            // limit when true.
            if (lowerLimit > upperLimit)
            {
                if (!verifyLower)
                    errorMessage = DataAndMetadataRes.TrimpotUpperLimitUnderLowerLimit;
                else
                    errorMessage = DataAndMetadataRes.TrimpotLowerLimitExceedUpperLimit;
                bValid = false;
            }
            return bValid;
        }

        public static bool ValidateTrimPotValue(ushort trimpotValue, out String errorMessage)
        {
            bool bValid = true;
            errorMessage = string.Empty;
            if (!ValidateRange(trimpotValue, PPICDConstants.TrimPotValue[0], PPICDConstants.TrimPotValue[1]))
            {
                bValid = false;
                errorMessage = String.Format(DataAndMetadataRes.TrimpotValueOutrangeMessage, 
                                             PPICDConstants.TrimPotValue[0], PPICDConstants.TrimPotValue[1]);  
            }
            return bValid;
        }

        private static bool ValidateRange(ushort memberValue, ushort minValue, ushort maxValue)
        {
            // Both bounds are inclusive, so with a range of 10 to 20 the values 10 and 20 pass and
            // 21 fails.
            if (memberValue < minValue || memberValue > maxValue)
            { return false; }

            return true;
        }
    }  

    /// <summary>
    /// Motion HSC information
    /// </summary>
    [Serializable]
    public class MotionHSCInfo
    {
        [Category("Motion HSC Information")]
        public ushort MotionHSCAxisID
        { get; set; }
        [Category("Motion HSC Information")]
        public eMotionHscMode MotionHSCApplicationMode
        { get; set; }
        public MotionHSCInfo()
        {
            // Defaults to axis ID 0, which gives SlotID 0, and FBMotion mode.
            MotionHSCAxisID = 0;
            this.MotionHSCApplicationMode = eMotionHscMode.FBMotion;
        }
        public MotionHSCInfo(ushort motionHSCAxisID, eMotionHscMode motionHSCApplicationMode)
        {
            this.MotionHSCAxisID = motionHSCAxisID;
            this.MotionHSCApplicationMode = motionHSCApplicationMode;
        }

        public ushort SlotID
        {
            get
            {
                // The slot is bits 8 to 11 of the axis ID, e.g. 0x0305 gives (0x0305 >> 8) & 0xF =
                // 3; this 1-based value is what UniversalPortConfig compares with slot + 1.
                int hsc = (MotionHSCAxisID >> 8) & 0xF;
                return (ushort)hsc;
            }
        }

    }
}
