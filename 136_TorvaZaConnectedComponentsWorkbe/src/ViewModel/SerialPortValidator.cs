using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using static TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.ModbusSerialLinkObject;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    /// <summary>
    /// implements static methods for input valiation
    /// </summary>
    public static class SerialPortValidator
    {
        /// <summary>
        /// validate number of charactors
        /// </summary>
        /// <param name="charNum">number of charactors</param>
        /// <returns>validate result</returns>
        public static bool ValidateCharNum(int charNum)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.ASCIICharsNumMinValue,
                PPICDConstants.ASCIICharsNumMaxValue, charNum))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate termimate character configuration
        /// </summary>
        /// <param name="charConfig">byte array contains configuration</param>
        /// <param name="numChars">number of charactors</param>
        /// <param name="instance">configuration ID</param>
        /// <param name="errorHeader">customized error header</param>
        /// <param name="errorInfo">error information</param>
        /// <returns>validate result</returns>
        public static bool ValidateTermCharConfiguration(byte[] charConfig, int numChars, ushort instance,
            string errorHeader, out List<string> errorInfo)
        {
            // A new list is assigned even on success, so callers never get null.
            errorInfo = new List<string>();
            string tempErrorInfo = string.Empty;

            // check parameters' value
            for (int index = 0; index < numChars; ++index)
            {
                if (!Validators.ValidateValueRange(PPICDConstants.ASCIICharsMinValue,
                        PPICDConstants.ASCIICharsMaxValue, charConfig[index]))
                {
                    string errorDesc = errorHeader + string.Format(DataAndMetadataRes.ASCIINumOfTermCharsError,
                            PPICDConstants.ASCIICharsMinValue.ToString(),
                            PPICDConstants.ASCIICharsMaxValue.ToString());
                    // Each entry has the form "description|instance" so the caller can split off
                    // the configuration ID.
                    tempErrorInfo = string.Format("{0}|{1}", errorDesc, instance.ToString());
                    errorInfo.Add(tempErrorInfo);
                }
            }

            // check reserved-value logic
            if (numChars >= 2 && charConfig[0] == PPICDConstants.ReservedAppendAndTermChars
                && charConfig[1] != PPICDConstants.ReservedAppendAndTermChars)
            {
                // This error can be added on top of the range errors for the same configuration.
                string errorDesc = errorHeader + DataAndMetadataRes.ASCIITermCharFiledInvalidInputErrorInfo;
                tempErrorInfo = string.Format("{0}|{1}", errorDesc, instance.ToString());
                errorInfo.Add(tempErrorInfo);
            }

            return errorInfo.Count == 0;
        }

        /// <summary>
        /// Applies the same reserved-pair rule with no length guard, so charConfig needs at least
        /// two bytes.
        /// </summary>
        public static bool ValidateFirstChar(byte[] charConfig)
        {
            // check reserved-value logic
            if (charConfig[0] == PPICDConstants.ReservedAppendAndTermChars
                && charConfig[1] != PPICDConstants.ReservedAppendAndTermChars)
            {
                return false;
            }                   
            return true;
        }

        public static bool ValidateAppendCharConfiguration(byte[] charConfig, int numChars, ushort instance,
            string errorHeader, out List<string> errorInfo)
        {
            errorInfo = new List<string>();
            string tempErrorInfo = string.Empty;

            // check parameters' value
            for (int index = 0; index < numChars; ++index)
            {
                if (!Validators.ValidateValueRange(PPICDConstants.ASCIICharsMinValue,
                        PPICDConstants.ASCIICharsMaxValue, charConfig[index]))
                {
                    // Same check as for terminator characters, but with the append-character error
                    // text.
                    string errorDesc = errorHeader + string.Format(DataAndMetadataRes.ASCIINumOfAppendCharsError,
                            PPICDConstants.ASCIICharsMinValue.ToString(),
                            PPICDConstants.ASCIICharsMaxValue.ToString());
                    tempErrorInfo = string.Format("{0}|{1}", errorDesc, instance.ToString());
                    errorInfo.Add(tempErrorInfo);
                }
            }

            // check reserved-value logic
            if (numChars >= 2 && charConfig[0] == PPICDConstants.ReservedAppendAndTermChars
                && charConfig[1] != PPICDConstants.ReservedAppendAndTermChars)
            {
                string errorDesc = errorHeader + DataAndMetadataRes.ASCIIAppendCharFiledInvalidInputErrorInfo;
                tempErrorInfo = string.Format("{0}|{1}", errorDesc, instance.ToString());
                errorInfo.Add(tempErrorInfo);
            }
            return errorInfo.Count == 0;
        }

        /// <summary>
        /// validate DF1 RTS off delay value
        /// </summary>
        /// <param name="rtsOffDelay">RTS off delay</param>
        /// <returns>validate result</returns>
        public static bool ValidateRTSOffDelay(ushort rtsOffDelay)
        {
            bool retVal = true;
            // Each bounds array holds the minimum at index 0 and the maximum at index 1.
            if (!Validators.ValidateValueRange(PPICDConstants.RtsOffBounds[0],
                PPICDConstants.RtsOffBounds[1], rtsOffDelay))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate DF1 RTS send delay value
        /// </summary>
        /// <param name="rtsSendDelay">RTS send delay</param>
        /// <returns>validate result</returns>
        public static bool ValidateRTSSendDelay(ushort rtsSendDelay)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.RtsSendDelayBounds[0],
                PPICDConstants.RtsSendDelayBounds[1], rtsSendDelay))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate DF1 station address value
        /// </summary>
        /// <param name="stationAddress">DF1 station address</param>
        /// <returns>validate result</returns>
        public static bool ValidateStationAddress(ushort stationAddress)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.DF1StationAddrBounds[0],
                PPICDConstants.DF1StationAddrBounds[1], stationAddress))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate DF1 ACK timeout value
        /// </summary>
        /// <param name="ackTimeout">DF1 ACK timeout</param>
        /// <returns>validate result</returns>
        public static bool ValidateACKTimeout(uint ackTimeout)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.DF1AckTimeoutBounds[0],
                PPICDConstants.DF1AckTimeoutBounds[1], ackTimeout))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate display value of transmit retries
        /// </summary>
        /// <param name="transRetries">DF1 transmit retries</param>
        /// <returns>validate result</returns>
        public static bool ValidateTransRetries(byte transRetries)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.DF1XmitRetriesBounds[0],
                PPICDConstants.DF1XmitRetriesBounds[1], transRetries))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate display value of DF1 ENQ retries
        /// </summary>
        /// <param name="enqRetries">DF1 ENQ retries</param>
        /// <returns>validate result</returns>
        public static bool ValidateENQRetries(byte enqRetries)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.DF1EnqRetriesBounds[0],
                PPICDConstants.DF1EnqRetriesBounds[1], enqRetries))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate display value of DF1 NAK retries
        /// </summary>
        /// <param name="nakRetries">DF1 NAK retries</param>
        /// <returns>validate result</returns>
        public static bool ValidateNAKRetries(byte nakRetries)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.DF1NakRetriesBounds[0],
                PPICDConstants.DF1NakRetriesBounds[1], nakRetries))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// verify unit address
        /// </summary>
        /// <returns>verification result</returns>
        public static bool VerifyUnitAddress(eModbusRole modbusRole, byte unitAddress)
        {
            // For a Client role the unit address is not checked. For other roles it must lie
            // between the minimum and the maximum, both included.
            return (modbusRole == eModbusRole.Client) ? true :
               ((unitAddress < PPICDConstants.MBChanelConfigUnitAddressMin || unitAddress > PPICDConstants.MBChanelConfigUnitAddressMax) ? false : true);
        }

        /// <summary>
        /// validate response timeout value
        /// </summary>
        /// <param name="responseTime">response timeout</param>
        /// <returns>validate result</returns>
        public static bool ValidateResponseTime(uint responseTime)
        {
            bool retVal = true;
            // Response time, broadcast pause, inter-character timeout, RTS delays and inter-frame
            // delay all share the same bounds.
            if (!Validators.ValidateValueRange(PPICDConstants.MBUDINTBounds[0],
                PPICDConstants.MBUDINTBounds[1], responseTime))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate multicast wait value
        /// </summary>
        /// <param name="broadcastPause">multicast wait</param>
        /// <returns>validate result</returns>
        public static bool ValidateBroadcastPause(uint broadcastPause)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.MBUDINTBounds[0],
                PPICDConstants.MBUDINTBounds[1], broadcastPause))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate inter-char timeout
        /// </summary>
        /// <param name="interCharTimeout">inter char timeout</param>
        /// <returns>validate result</returns>
        public static bool ValidateInterCharTimeout(uint interCharTimeout)
        {
            bool retVal = true;
            if (!Validators.ValidateValueRange(PPICDConstants.MBUDINTBounds[0],
                PPICDConstants.MBUDINTBounds[1], interCharTimeout))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// validate RTS pre-delay
        /// </summary>
        /// <param name="rtsPreDelay">RTS pre-delay</param>
        /// <returns>validate result</returns>
        public static bool ValidateRTSPreDelay(uint rtsPreDelay)
        {
            bool ret = true;
            if(!Validators.ValidateValueRange(PPICDConstants.MBUDINTBounds[0], PPICDConstants.MBUDINTBounds[1],rtsPreDelay))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// validate RTS post-delay
        /// </summary>
        /// <param name="rtsPostDelay">RTS post-delay</param>
        /// <returns>validate result</returns>
        public static bool ValidateRTSPostDelay(uint rtsPostDelay)
        {
            bool ret = true;
            if (!Validators.ValidateValueRange(PPICDConstants.MBUDINTBounds[0], PPICDConstants.MBUDINTBounds[1], rtsPostDelay))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// validate inter-frame delay
        /// </summary>
        /// <param name="interFrameDelay">inter-frame delay</param>
        /// <returns>validate result</returns>
        public static bool ValidateInterFrameDelay(uint interFrameDelay)
        {
            bool ret = true;
            if (!Validators.ValidateValueRange(PPICDConstants.MBUDINTBounds[0], PPICDConstants.MBUDINTBounds[1], interFrameDelay))
            {
                ret = false;
            }
            return ret;
        }
    }
}
