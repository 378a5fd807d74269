/*
 * Validates serial port and device-name settings at build time and turns each problem into a build
 * error; both task classes are exported through MEF as ICCWBuildTask. SerialPortBuildTask's
 * constructor looks up a SerialPortObject for each communications channel and keeps it with its
 * channel number. Execute sends each port to the Modbus, ASCII or DF1 validator chosen by its
 * driver. Each validator fills a list of strings shaped "message|channel", and
 * GenerateBuildErrorFormat splits them into Micro800BuildError entries with a navigation path.
 * GeneralBuildTask reports an error when the controller's assigned name matches a project node
 * name, ignoring '*' characters and letter case.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// This class is responsible for providing build-task related to Serial Port configuration data.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class SerialPortBuildTask : Micro800BuildTask
    {
        #region private members
        /// <summary>
        /// One logger shared by all instances, named after the declaring type found by reflection.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Maps each serial port object found to the channel number it was read from. It is filled
        /// only in the constructor, and Execute reads it without refreshing it.
        /// </summary>
        private Dictionary<SerialPortObject, ushort> serialPortObjs;

        /// <summary>
        /// Holds the instance of serial port configuration we are executing the build task for.
        /// </summary>
        private ushort Instance { get; set; }
        #endregion
        #region private methods

        /// <summary>
        /// Delegates to BuildTaskHelper so Execute can bail out before touching any port data.
        /// </summary>
        private bool IsSerialPortSupported()
        {
            return BuildTaskHelper.IsSerialPortSupported();
        }
        #endregion
        #region public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public SerialPortBuildTask() : base()
        {
            //create the dictionary.
            serialPortObjs = new Dictionary<SerialPortObject, ushort>();
            //retrieve all serial port objects and save them to the dictionary, along with the instance of the port.
            for (ushort commsChannel = PPICDConstants.COMMSChannelID_EMBD_SERIAL_1; commsChannel <= PPICDConstants.COMMSChannelID_UNIV_SLOT_MAX; commsChannel++)
            {
                // The loop runs from the embedded serial channel through the last universal slot,
                // inclusive. This condition is true only for channel 4, so that channel is never
                // looked up.
                if (commsChannel > 3 
                    && commsChannel < 5)
                {
                    // Skips the lookup for that channel entirely.
                    continue;
                }

                // The 'as' cast yields null when no serial port object exists for the channel or
                // the object is another type. Such channels are left out of the dictionary and
                // never validated.
                SerialPortObject serialPortObject = BuildTaskHelper.GetCIPObject(
                                                        SuperTDBConstants.GUID_SerialPort, commsChannel) as SerialPortObject;
                if (serialPortObject != null)
                {
                    // Dictionary.Add throws if a key equal to one already stored comes back for
                    // another channel.
                    serialPortObjs.Add(serialPortObject, commsChannel);
                }
            }
        }

        /// <summary>
        /// This override checks the configuration of the protocol (Modbus, ASCII or DF1) set on each serial port.
        /// </summary>
        /// <returns>A list of errors found in building the project related to serial port configuration</returns>
        public override List<CCWBuildError> Execute()
        {
            // When serial ports are unsupported, the result is null rather than an empty list, so
            // callers must handle both.
            if (!IsSerialPortSupported())
            {
                return null;
            }

            // Collects errors from every port, so one build reports all invalid ports at once.
            List<CCWBuildError> buildErrorFormatList = new List<CCWBuildError>();
          
            if (serialPortObjs != null)
            {
                // Each entry pairs a port with its channel, and the channel selects the driver
                // object of the same instance.
                foreach (KeyValuePair<SerialPortObject, ushort> kvp in serialPortObjs)
                {
                    //flag to indicate config data is valid or invalid.
                    bool configValid = true;

                    //error list to capture error messages. 
                    List<string> modbusSLErrorList = null;

                    //We need to determine which library that controls the particular serial port (Load the specific interface) 
                    switch (kvp.Key.ComDriver)
                    {
                        // The driver setting picks which protocol object to fetch and which
                        // validator runs. A driver that matches none of the three cases leaves
                        // configValid true, so that port adds no errors.
                        case SerialPortObject.eComDriver.Modbus:
                            // The Modbus object is fetched with the same channel number as the
                            // serial port; a missing one becomes null, and the validator handles
                            // that.
                            ModbusSerialLinkObject modbusObj = BuildTaskHelper.GetCIPObject(
                                                                    SuperTDBConstants.GUID_Modbus, kvp.Value) as ModbusSerialLinkObject;
                            // All three validators share this out variable despite its Modbus
                            // name; each returns true only when its list is empty.
                            configValid = ValidateModbusSLConfig(modbusObj, kvp.Value, out modbusSLErrorList);
                            break;

                        // ASCII validation also takes the serial port object, because its RTS
                        // checks read fields from the port itself.
                        case SerialPortObject.eComDriver.ASCII:
                            ASCIIComDriverObject asciiObj = BuildTaskHelper.GetCIPObject(
                                                                        SuperTDBConstants.GUID_ASCII, kvp.Value) as ASCIIComDriverObject;
                            // Passes both the port and the ASCII driver object, since checks span
                            // both.
                            configValid = ValidateASCIICharsConfig(kvp.Key, asciiObj, kvp.Value, out modbusSLErrorList);
                            break;

                        // DF1 validation likewise checks RTS delays on the port as well as fields
                        // of the DF1 object.
                        case SerialPortObject.eComDriver.DF1:
                            DF1ComDriverObject dF1Obj = BuildTaskHelper.GetCIPObject(
                                                                        SuperTDBConstants.GUID_DF1, kvp.Value) as DF1ComDriverObject;
                            // Result and error strings come back the same way as for the other
                            // drivers.
                            configValid = ValidateDF1RelatedConfig(kvp.Key, dF1Obj, kvp.Value, out modbusSLErrorList);
                            break;
                    }                    

                    //Generate the error format based on the validation result
                    if (!configValid && modbusSLErrorList != null)
                    {
                        // A false result always means the list has entries, because each validator
                        // returns Count == 0. The null check on the returned list still guards the
                        // AddRange.
                        List<CCWBuildError> results = GenerateBuildErrorFormat(modbusSLErrorList);
                        if (results != null && results.Count > 0)
                        {
                            buildErrorFormatList.AddRange(results);
                        }
                    }
                }
            }

            return buildErrorFormatList;
        }

        private bool ValidateModbusSLConfig(ModbusSerialLinkObject modbusObj, ushort instance, out List<string> modbusSLErrorList)
        {
            // The list is created before anything else, so the out value is never null, even when
            // modbusObj is null.
            modbusSLErrorList = new List<string>();

            //Check if modbusObj is null or not, it should always get correct modbusObj
            if (modbusObj != null)
            {              
                string Error = string.Empty;                
                // The header depends only on the channel, so it is computed once and prefixed to
                // every message for this port.
                string ErrorHeader = GenerateErrorHeader(instance);                

                #region Modbus Encapsulation validation
                //validation for UnitAddress
                if (!SerialPortValidator.VerifyUnitAddress(modbusObj.ModbusRole, modbusObj.UnitAddress))
                {
                    // The message is the header followed by the resource text filled with the
                    // allowed unit address range.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBSLUnitAddressInvalidMessage,
                           PPICDConstants.MBChanelConfigUnitAddressMin.ToString(), PPICDConstants.MBChanelConfigUnitAddressMax.ToString());

                    // Appending "|" and the channel lets GenerateBuildErrorFormat recover which
                    // port the error belongs to. For channel 2 the result is "header+text|2".
                    Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    modbusSLErrorList.Add(Error);
                }

                //validation for ResponseTime
                if (!SerialPortValidator.ValidateResponseTime(modbusObj.ResponseTimer))
                {
                    // Response timer, broadcast pause and gap messages all quote the same
                    // MBUDINTBounds pair as their range.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBResponseTimerOutRangeMessage,
                        PPICDConstants.MBUDINTBounds[0].ToString(), PPICDConstants.MBUDINTBounds[1].ToString());

                    Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    modbusSLErrorList.Add(Error);
                }

                //validation for Delay.BroadcastPause  
                if (!SerialPortValidator.ValidateBroadcastPause(modbusObj.Delay.BroadcastPause))
                {
                    // Each check is independent, so one port can add several messages in one pass.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBBroadcastPauseOutRangeMessage,
                        PPICDConstants.MBUDINTBounds[0].ToString(), PPICDConstants.MBUDINTBounds[1].ToString());

                    Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    modbusSLErrorList.Add(Error);
                }

                //validation for Delay.Gap
                if (!SerialPortValidator.ValidateInterCharTimeout(modbusObj.Delay.Gap))
                {
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBInterCharTimeoutOutRangeMessage,
                        PPICDConstants.MBUDINTBounds[0].ToString(), PPICDConstants.MBUDINTBounds[1].ToString());

                    Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    modbusSLErrorList.Add(Error);
                }

                //validation for Delay.RTSPreDelay
                if (!SerialPortValidator.ValidateRTSPreDelay(modbusObj.Delay.RTSPreDelay))
                {
                    // Unlike the checks above, the bounds are passed without ToString, and a
                    // microsecond unit caption fills a third placeholder.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBRTSPreDelayOutRangeMessage,
                        PPICDConstants.MBUDINTBounds[0], PPICDConstants.MBUDINTBounds[1], PresentationAndUIRes.MicroSecondCaption);

                    Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    modbusSLErrorList.Add(Error);
                }

                //validation for Delay.RTSPostDelay
                if (!SerialPortValidator.ValidateRTSPostDelay(modbusObj.Delay.RTSPostDelay))
                {
                    // Same shape as the pre-delay message, with the post-delay resource text.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBRTSPostDelayOutRangeMessage,
                        PPICDConstants.MBUDINTBounds[0], PPICDConstants.MBUDINTBounds[1], PresentationAndUIRes.MicroSecondCaption);

                    Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    modbusSLErrorList.Add(Error);
                }
                #endregion
            }
            else
            {
                // A missing Modbus object is only logged; the list stays empty and the method
                // reports the config as valid.
                logger_.ErrorFormat("ModbusSerialLinkObject cannot be retrieved in ValidateModbusSLConfig function!");
            }

            // Valid exactly when no message was added.
            return (modbusSLErrorList.Count == 0);
        }

        private bool ValidateASCIICharsConfig(SerialPortObject serialPortObj, ASCIIComDriverObject asciiObj, ushort instance, out List<string> asciiErrorList)
        {
            // Created up front so the out list is never null for the caller.
            asciiErrorList = new List<string>();
            List<string> validateErrorList = null;
            string asciiError = string.Empty;
            // The header is computed before the null check because the RTS checks further down
            // need it even when asciiObj is null.
            string ErrorHeader = GenerateErrorHeader(instance);

            if (asciiObj != null)
            {                
                //validation for NumTermiChars
                if (!SerialPortValidator.ValidateCharNum(asciiObj.NumTermiChars))
                {
                    // Here the "{0}|{1}" format builds the "text|channel" pair itself, and the
                    // header is prefixed to it, giving the same shape as elsewhere.
                    asciiError = ErrorHeader + string.Format("{0}|{1}", DataAndMetadataRes.ASCIINumOfTermCharsError, instance.ToString());
                    asciiErrorList.Add(asciiError);
                }
                else if (!SerialPortValidator.ValidateTermCharConfiguration(asciiObj.TermiChars, PPICDConstants.ASCIICharsNumMaxValue, 
                                                                        instance, ErrorHeader, out validateErrorList))
                {
                    // The terminator characters are checked only when their count is valid,
                    // because of the else-if. The validator receives the header and channel and
                    // builds complete "message|channel" strings, which are copied as-is.
                    asciiErrorList.AddRange(validateErrorList);
                }
                
                //validation for NumAppendChars
                if (!SerialPortValidator.ValidateCharNum(asciiObj.NumAppendChars))
                {
                    // The append-character count and contents follow the same two-step rule as the
                    // terminator characters.
                    asciiError = ErrorHeader + string.Format("{0}|{1}", DataAndMetadataRes.ASCIINumOfAppendCharsError, instance.ToString());
                    asciiErrorList.Add(asciiError);
                }
                else if (!SerialPortValidator.ValidateAppendCharConfiguration(asciiObj.AppendChars, PPICDConstants.ASCIICharsNumMaxValue,
                                                                        instance, ErrorHeader, out validateErrorList))
                {
                    // Messages from the append-character check are added unchanged, just like
                    // those from the terminator check.
                    asciiErrorList.AddRange(validateErrorList);
                }               
            }
            else
            {
                logger_.ErrorFormat("ASCIIComDriverObject cannot be retrieved in ValidateASCIICharsConfig function!");
            }

            if (serialPortObj != null)
            {
                // RTS delays are checked only when the control line is set to Full; any other
                // setting skips both checks.
                if (serialPortObj.ControlLine == SerialPortObject.eControlLine.Full)
                {
                    //validation for RTSOffDelay 
                    if (!SerialPortValidator.ValidateRTSOffDelay(serialPortObj.RTSOffDelay))
                    {
                        // This reuses the Modbus post-delay message text, filled with the RTS-off
                        // bounds and the serial RTS delay unit caption.
                        string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBRTSPostDelayOutRangeMessage,
                            PPICDConstants.RtsOffBounds[0], PPICDConstants.RtsOffBounds[1], PresentationAndUIRes.SerialRTSDelayUnitCaption);

                        asciiError = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                        asciiErrorList.Add(asciiError);
                    }

                    //validation for RTSSendDelay
                    if (!SerialPortValidator.ValidateRTSSendDelay(serialPortObj.RTSSendDelay))
                    {
                        // This reuses the Modbus pre-delay message text, with the RTS send-delay
                        // bounds and unit caption.
                        string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.MBRTSPreDelayOutRangeMessage,
                            PPICDConstants.RtsSendDelayBounds[0].ToString(), PPICDConstants.RtsSendDelayBounds[1].ToString(), PresentationAndUIRes.SerialRTSDelayUnitCaption);

                        asciiError = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                        asciiErrorList.Add(asciiError);
                    }
                }
            }
            else
            {
                // A missing port object is logged, and only the ASCII checks above contribute
                // errors.
                logger_.ErrorFormat("SerialPortObject cannot be retrieved in ValidateASCIICharsConfig function!");
            }
            

            // Errors from the ASCII and port sections both count toward the result.
            return (asciiErrorList.Count == 0);
        }       

        private bool ValidateDF1RelatedConfig(SerialPortObject serialPortObj, DF1ComDriverObject df1Obj, ushort instance, out List<string> df1ErrorList)
        {
            // Like the other validators, the out list starts empty and is never null.
            df1ErrorList = new List<string>();
            string dF1Error = string.Empty;
            string ErrorHeader = GenerateErrorHeader(instance);            

            // Unlike ASCII, DF1 checks the RTS delays whatever the control line setting is.
            if (serialPortObj != null)
            {
                //validation for RTSOffDelay according to CCW-5421
                if (!SerialPortValidator.ValidateRTSOffDelay(serialPortObj.RTSOffDelay))
                {
                    // Uses DF1-specific message text with the RTS-off bounds and delay unit
                    // caption.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1RTSOffDelayOutRangeMessage,
                                    PPICDConstants.RtsOffBounds[0], PPICDConstants.RtsOffBounds[1], PresentationAndUIRes.SerialRTSDelayUnitCaption);

                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }

                //validation for RTSSendDelay according to CCW-5421
                if (!SerialPortValidator.ValidateRTSSendDelay(serialPortObj.RTSSendDelay))
                {
                    // Same pattern for the send delay, with its own bounds.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1RTSSendDelayOutRangeMessage,
                                   PPICDConstants.RtsSendDelayBounds[0], PPICDConstants.RtsSendDelayBounds[1], PresentationAndUIRes.SerialRTSDelayUnitCaption);

                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }
            }
            else
            {
                // Logging a missing port object does not stop the DF1 object checks below.
                logger_.ErrorFormat("SerialPortObject cannot be retrieved in ValidateDF1RelatedConfig function!");
            }

            // The DF1 checks run independently of the port section, so either can contribute
            // errors when the other object is missing.
            if (df1Obj != null)
            {
                //validation for StationAddress
                if (!SerialPortValidator.ValidateStationAddress(df1Obj.StationAddress))
                {
                    // The station address range is quoted from DF1StationAddrBounds in the
                    // message.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1StationAddressOutRangeMessage,
                                            PPICDConstants.DF1StationAddrBounds[0].ToString(), PPICDConstants.DF1StationAddrBounds[1].ToString());

                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }

                //validation for AckTimeout
                if (!SerialPortValidator.ValidateACKTimeout(df1Obj.AckTimeout))
                {
                    // Each remaining DF1 field has its own bounds pair and resource message,
                    // formatted the same way.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1ACKTimeOutRangeMessage, PPICDConstants.DF1AckTimeoutBounds[0].ToString(),
                                                                            PPICDConstants.DF1AckTimeoutBounds[1].ToString());
                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }

                //validation for NakReceiveLimit
                if (!SerialPortValidator.ValidateNAKRetries(df1Obj.NakReceiveLimit))
                {
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1NAKRetiresOutRangeMessage, PPICDConstants.DF1NakRetriesBounds[0].ToString(),
                                                                        PPICDConstants.DF1NakRetriesBounds[1].ToString());
                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }

                //validation for DF1ENQTransmitLimit
                if (!SerialPortValidator.ValidateENQRetries(df1Obj.DF1ENQTransmitLimit))
                {
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1ENQRetriesOutRangeMessage, PPICDConstants.DF1EnqRetriesBounds[0].ToString(),
                                                                        PPICDConstants.DF1EnqRetriesBounds[1].ToString());
                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }

                //validation for TransmitRetries
                if (!SerialPortValidator.ValidateTransRetries(df1Obj.TransmitRetries))
                {
                    // Only the upper bound is converted with ToString here; string.Format still
                    // renders the lower bound as text.
                    string baseErrorMessage = ErrorHeader + string.Format(DataAndMetadataRes.DF1TransmitRetiresOutRangeMessage, PPICDConstants.DF1XmitRetriesBounds[0],
                                                                        PPICDConstants.DF1XmitRetriesBounds[1].ToString());
                    dF1Error = string.Format("{0}|{1}", baseErrorMessage, instance.ToString());
                    df1ErrorList.Add(dF1Error);
                }
            }
            else
            {
                // A missing DF1 object is logged, and only RTS errors, if any, remain in the list.
                logger_.ErrorFormat("DF1ComDriverObject cannot be retrieved in ValidateDF1RelatedConfig function!");
            }


            // Valid only when neither section added a message.
            return (df1ErrorList.Count == 0);
        }

        /// <summary>
        /// This private function is to format the error list, change the ushort index value to selected view later.
        /// </summary>
        /// <param name="errorLists"></param>
        /// <returns></returns>
        private List<CCWBuildError> GenerateBuildErrorFormat(List<string> errorLists)
        {
            // Returns null for a null or empty list; Execute checks for that before using the
            // result.
            if (errorLists == null || errorLists.Count == 0)
            {
                return null;
            }
            List<CCWBuildError> results = new List<CCWBuildError>();
            foreach (string error in errorLists)
            {                
                // Each string becomes its own error entry, so every failed check appears
                // separately in the build output.
                Micro800BuildError modbusSLerror = new Micro800BuildError();
                // Everything after the first '|' is taken as the channel; for "text|6" this gives
                // "6". A '|' inside the message text would therefore split at the wrong place.
                string instance = error.Substring(error.IndexOf('|') + 1);
                ushort instanceValue = Utility.UInt16Parse(instance);
                // Hooks the base class handler so that selecting the error can navigate to the
                // setting.
                modbusSLerror.Navigate += new System.EventHandler(NavigateError);
                modbusSLerror.Type = CCWBuildErrorType.VALIDATION; // All the errors from Serial port build task should be of type
                //'CCWBuildValidationErrorType.VALIDATION' since they are mostly to do with invalid user input.  For non-schema (server-side) builds
                //we can not really handle any scenario where the input was correct on Workbench side but then is rejected on the server due to issues
                //with internal programming.
                modbusSLerror.Description = error.Substring(0, error.IndexOf('|'));
                // Tags every error with the serial port feature so it can be grouped with that
                // configuration.
                modbusSLerror.FeatureCategory = SuperTDBConstants.GUID_SerialPort;
                // The embedded serial channel gets the fixed path "SerialPort"; any other channel
                // is treated as a slot.
                if (instanceValue == PPICDConstants.COMMSChannelID_EMBD_SERIAL_1)
                {
                    modbusSLerror.ErrorPath = "SerialPort";
                }
                else
                {
                    // The slot number is the channel's offset from the first universal slot
                    // channel; a channel two above that minimum gives "Slot2".
                    modbusSLerror.ErrorPath = "Slot" + (instanceValue - PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN);
                }
                results.Add(modbusSLerror);
            }

            return results;
        }
                
        /// <summary>
        /// According to the implementation in PPIC processing, the below part should be same:
        /// For embedded serial port, 'Target' is used instead of 'SerialPort'.
        /// For slot serial port, 'Plugin' is used instead of 'Slot0/Slot1/Slot2/Slot3'
        /// In UI control it reformats the error header into 'Target' and 'Plugin', but in build task we need
        /// to format the error header for all these logic.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        private string GenerateErrorHeader(ushort instance)
        {
            // Universal plug-in channels get the plug-in header and every other channel gets the
            // controller header, matching how the UI labels these ports.
            if (PPICDConstants.IsValidUPCommsChannel(instance))
            {
                return DataAndMetadataRes.BuildTaskPluginSerialPortHeaderCaption;
            }
            else
            {
                return DataAndMetadataRes.BuildTaskControllerSerialPortHeaderCaption;
            }
        }        

        #endregion
    }

    /// <summary>
    /// Build task that rejects a controller whose assigned name duplicates a project node name.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class GeneralBuildTask : Micro800BuildTask
    {
        public GeneralBuildTask()
            : base() { }

        /// <summary>
        /// Wraps one message in a validation error with the fixed "General" path and appends it to
        /// results; an empty message adds nothing.
        /// </summary>
        private void GenerateBuildErrorFormat(string error, ref List<CCWBuildError> results)
        {
            // An empty message is skipped, so no blank error is ever added.
            if (error.Equals(string.Empty))
            {
                return;
            }
            CCWBuildError modbusSLerror = new CCWBuildError();
            modbusSLerror.Navigate += new System.EventHandler(NavigateError);
            modbusSLerror.Type = CCWBuildErrorType.VALIDATION; // All the errors from Serial port build task should be of type
            //'CCWBuildValidationErrorType.VALIDATION' since they are mostly to do with invalid user input.  For non-schema (server-side) builds
            //we can not really handle any scenario where the input was correct on Workbench side but then is rejected on the server due to issues
            //with internal programming.
            modbusSLerror.Description = error;
            modbusSLerror.ErrorPath = "General";//should be 'General' base on UX design
            results.Add(modbusSLerror);
        }

        /// <summary>
        /// Returns an empty list, never null, both when the check cannot run and when it passes.
        /// </summary>
        public override List<CCWBuildError> Execute()
        {            
            // Both the identity object and the bridge manager must exist; without either one the
            // check is skipped.
            IdentityObject identity = DeviceInfo.Instance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
            ICCWBridgeManager bridgeManager = CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManager();
            List<CCWBuildError> results = new List<CCWBuildError>();

            if (identity == null || bridgeManager == null)
            {
                return results;
            }

            // The node names are read from the bridge manager's stored value; if that value is not
            // a List<string>, the cast gives null and the empty-list return follows.
            List<string> projectNodeNameList = CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.ProjectNodeNameList) as List<string>;

            if (projectNodeNameList == null || projectNodeNameList.Count <= 0)
            {
                return results;
            }

            // The list is rewritten in place to remove '*' before the comparison, so a node shown
            // as "Device1*" matches the name "Device1".
            FormatProjectNodeNameList(projectNodeNameList);

            // The comparison ignores case, so "DEVICE1" and "device1" count as the same name and
            // produce one error.
            if (projectNodeNameList.Contains(identity.Assigned_Name, System.StringComparer.OrdinalIgnoreCase))
            {
                GenerateBuildErrorFormat(PresentationAndUIRes.DeviceNameAlreadyExistValidationError, ref results);
            }

            return results;
        }


        /// <summary>
        /// Strips every '*' from each entry; an entry made only of '*' becomes an empty string.
        /// </summary>
        private void FormatProjectNodeNameList(List<string> projectNodeNameList)
        {
            for (int i = 0; i < projectNodeNameList.Count; i++)
            {
                projectNodeNameList[i] = projectNodeNameList[i].Replace("*", string.Empty);
            }
        }

    }
}
