/*
 * Builds and sends the DPI messages for the fault object on a drive port, and turns the replies
 * into typed responses. All requests use class 19. Instance 0 with attribute 2 gives the buffer
 * size, and instance 0 with attribute 3 takes fault commands. A fault's own instance with
 * attribute 0 returns its data. The size read is synchronous. Commands and fault reads are
 * asynchronous: each request goes out through SendMessage with a handler that interprets the raw
 * reply and then calls the caller's callback. On Unicode devices, a fault read sends a second,
 * synchronous request for the fault's text.
 */
using System;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiFaultsDpiTranslator : DsiCommTranslator, IDsiFaultsTranslator
    {
        #region Member Vars

        /// <summary>
        /// Null until Unicode is first read, and cached after that.
        /// </summary>
        private bool? m_unicode;

        #endregion

        #region Properties

        protected override Translator CloneWithoutData()
        {
            return new DsiFaultsDpiTranslator();
        }

        /// <summary>
        /// Reads DeviceInfo.Unicode from the owner the first time and then returns the cached
        /// value, so later changes to DeviceInfo are not seen. The Owner cast throws if the owner
        /// does not implement IDsiModuleData.
        /// </summary>
        private bool Unicode
        {
            get
            {
                if (m_unicode.HasValue == false)
                {
                    m_unicode = ((IDsiModuleData)Owner).DeviceInfo.Unicode;
                }

                return m_unicode.Value;
            }
        }

        #endregion

        #region Size of Faults

        /// <summary>
        /// Blocks until the reply arrives. InterpretBaseDpi is told to expect 2 data bytes. On
        /// success, those bytes at readStart are decoded as a ushort. On failure, the interpreted
        /// error result is returned without that decoding.
        /// </summary>
        public ResponseMessage<ushort> ReadSizeOfFaultBuffer(byte portNumber)
        {
            int readStart = 0;
            DpiMessage request = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SimpleDataAlphanumeric, true, portNumber),
                ClassNumber = 19,
                InstanceNumber = 0,
                AttributeNumber = 2, // Fault object-- number of records that fit in current buffer size
                ServiceType = DpiService.GetAttributeSingle,
            };

            var response = SendSynchronous(request);
            var interpreted = InterpretBaseDpi<ushort>(response, null, 2, ref readStart);

            if (interpreted.ResultInfo.IsSuccess)
            {
                interpreted.ResponseData = BitConverter.ToUInt16(response.ResponseData, readStart);
            }

            return interpreted;
        }

        #endregion

        #region Fault Services

        /// <summary>
        /// Sends a one-byte command value to attribute 3 and reports the result as a bool through
        /// InterpretWriteFault. ClearFaultQueue and ResetDevice follow the same pattern with other
        /// byte values.
        /// </summary>
        public void ClearFaults(byte portNumber, object userToken, MessagePriority priority, Response<bool> callback)
        {
            byte[] serviceData = new byte[] { 1 };

            DpiMessage message = GetWriteFaultMessage(portNumber, serviceData, priority);

            SendMessage(userToken, null, callback, WriteFaultHndlr, message);
        }

        public void ClearFaultQueue(byte portNumber, object userToken, MessagePriority priority, Response<bool> callback)
        {
            byte[] serviceData = new byte[] { 2 };

            DpiMessage message = GetWriteFaultMessage(portNumber, serviceData, priority);

            SendMessage(userToken, null, callback, WriteFaultHndlr, message);
        }

        public void ResetDevice(byte portNumber, object userToken, MessagePriority priority, Response<bool> callback)
        {
            byte[] serviceData = new byte[] { 3 };

            DpiMessage message = GetWriteFaultMessage(portNumber, serviceData, priority);

            SendMessage(userToken, null, callback, WriteFaultHndlr, message);
        }

        /// <summary>
        /// Sends the enum's value as a single byte, keeping only the low byte. The service itself
        /// goes along as the message token, so ExecuteFaultHndlr can report which command ran.
        /// </summary>
        public void ExecuteFaultService(byte portNumber, DsiFaultService service, object userToken, MessagePriority priority, Response<DsiFaultService> callback)
        {
            byte[] serviceData = new byte[] { (byte)service };

            DpiMessage message = GetWriteFaultMessage(portNumber, serviceData, priority);

            SendMessage(userToken, service, callback, ExecuteFaultHndlr, message);
        }

        /// <summary>
        /// Shared by every fault command. Only the payload byte differs between commands.
        /// </summary>
        private DpiMessage GetWriteFaultMessage(byte portNumber, byte[] serviceData, MessagePriority priority)
        {
            return new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SimpleDataAlphanumeric, true, portNumber),
                ClassNumber = 19,
                InstanceNumber = 0,
                AttributeNumber = 3, // Fault command, write
                ServiceData = serviceData,
                ServiceType = DpiService.SetAttributeSingle,
                Priority = priority,
            };
        }

        /// <summary>
        /// The caller's token is restored from clientToken, and the service that was executed is
        /// recovered from the message's own token.
        /// </summary>
        private void ExecuteFaultHndlr(OnlineResponseMessage response, object clientToken, Response<DsiFaultService> callback)
        {
            ResponseMessage<DsiFaultService> resp = new ResponseMessage<DsiFaultService>(response);

            resp.UserToken = clientToken;
            resp.ResponseData = (DsiFaultService)response.UserToken;

            // For a reset, a DPI error code outside the listed set is replaced with success. The
            // listed codes, and results that are not a DpiResultInfo, are passed on unchanged.
            // Other services pass their result on untouched.
            if (resp.ResponseData == DsiFaultService.ResetDevice)
            {
                DpiResultInfo dpiResultInfo = resp.ResultInfo as DpiResultInfo;
                if (dpiResultInfo.IsNotNull())
                {
                    switch (dpiResultInfo.ErrorCode)
                    {
                        case DpiError.AccessDenied:
                        case DpiError.BadAddress:
                        case DpiError.BadInstance:
                        case DpiError.DataExceedsBuffer:
                        case DpiError.DataTooSmall:
                        case DpiError.DatabaseFileError:
                        case DpiError.DeviceNotInFault:
                        case DpiError.ExecutionActive:
                        case DpiError.InvalidValue:
                        case DpiError.NotSupported:
                        case DpiError.ParameterWriteFailure:
                        case DpiError.ReadOnly:
                        case DpiError.TransmitQueueLimit:
                        case DpiError.ObjectStateConflict:
                            break;
                        default:
                            resp.ResultInfo = ResultInfo.GetSuccessResult();
                            break;
                    }
                }
            }

            callback(resp);
        }

        private void WriteFaultHndlr(OnlineResponseMessage response, object clientToken, Response<bool> callback)
        {
            callback(InterpretWriteFault(response, clientToken));
        }

        /// <summary>
        /// ResponseData keeps the success state from before the remapping below. For example, a DPI
        /// error outside the listed set yields ResponseData false together with a success
        /// ResultInfo.
        /// </summary>
        private ResponseMessage<bool> InterpretWriteFault(OnlineResponseMessage response, object userToken)
        {
            bool success = response.ResultInfo.IsSuccess;

            ResponseMessage<bool> resp = new ResponseMessage<bool>();
            resp.ResponseData = success;
            resp.ResultInfo = response.ResultInfo;

            // The same list of codes as in ExecuteFaultHndlr, but here it applies to every command
            // sent through this path, not only to resets.
            DpiResultInfo dpiResultInfo = resp.ResultInfo as DpiResultInfo;
            if (dpiResultInfo.IsNotNull())
            {
                switch (dpiResultInfo.ErrorCode)
                {
                    case DpiError.AccessDenied:
                    case DpiError.BadAddress:
                    case DpiError.BadInstance:
                    case DpiError.DataExceedsBuffer:
                    case DpiError.DataTooSmall:
                    case DpiError.DatabaseFileError:
                    case DpiError.DeviceNotInFault:
                    case DpiError.ExecutionActive:
                    case DpiError.InvalidValue:
                    case DpiError.NotSupported:
                    case DpiError.ParameterWriteFailure:
                    case DpiError.ReadOnly:
                    case DpiError.TransmitQueueLimit:
                    case DpiError.ObjectStateConflict:
                        break;
                    default:
                        resp.ResultInfo = ResultInfo.GetSuccessResult();
                        break;
                }
            }

            return resp;
        }
        #endregion

        #region Fault Data

        /// <summary>
        /// The fault's number becomes the instance number, so fault 1 reads instance 1 of class 19.
        /// </summary>
        public void ReadFaultData(byte port, IDsiFault faultToReadFor, object userToken, MessagePriority priority, Response<DsiFaultData> callback)
        {
            DpiMessage message = GetReadFaultMessage(port, faultToReadFor.FaultNumber, priority);

            SendMessage(userToken, null, callback, ReadFaultDataHndlr, message);
        }

        private void ReadFaultDataHndlr(OnlineResponseMessage response, object clientToken, Response<DsiFaultData> callback)
        {
            callback(InterpretReadFaultData(response, clientToken));
        }

        /// <summary>
        /// The reply must hold at least 32 bytes from readStart onward. Anything shorter is
        /// returned as the error result from InterpretBaseDpi.
        /// </summary>
        private ResponseMessage<DsiFaultData> InterpretReadFaultData(OnlineResponseMessage response, object userToken)
        {
            int readStart = 0;
            var interpreted = InterpretBaseDpi<int>(response,
                                                    null,
                                                    -1,
                                                    ref readStart);

            if (!interpreted.ResultInfo.IsSuccess
                || (readStart + 32) > response.ResponseData.Length)
            {
                return new ResponseMessage<DsiFaultData>(userToken, interpreted.ResultInfo);
            }

            // The code is the UInt16 at readStart, and the text is 16 bytes starting 4 bytes
            // later. For example, with readStart 0 the code comes from bytes 0–1 and the text from
            // bytes 4–19. These are decoded with the WestEurope encoding.
            DsiFaultData faultData = new DsiFaultData(
                                            (DsiFaultCode)BitConverter.ToUInt16(response.ResponseData, readStart),
                                            OtherEncoding.WestEurope.GetString(response.ResponseData, readStart + 4, 16));

            // On Unicode devices, the 16-byte text is replaced by attribute 2 of the same
            // instance. That value is read synchronously at the original priority. If that read
            // fails, the whole fault read fails, even though the code was already decoded.
            if (Unicode)
            {
                DpiMessage origMessage = (DpiMessage)response.OriginalMessage;
                DpiMessage request = new DpiMessage
                    {
                        Path = origMessage.Path,
                        ClassNumber = 19,
                        InstanceNumber = origMessage.InstanceNumber,
                        AttributeNumber = 2,
                        ServiceType = DpiService.GetAttributeSingle,
                        Priority = origMessage.Priority,
                    };

                var unicodeResponse = SendSynchronous(request);
                var actualTextResp = InterpretStringNRead(unicodeResponse, userToken);
                if (!actualTextResp.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<DsiFaultData>(userToken, actualTextResp.ResultInfo);
                }

                faultData = new DsiFaultData(faultData.Code, actualTextResp.ResponseData);
            }

            // The timestamp comes from the first reply, even when the text came from the second
            // read.
            return new ResponseMessage<DsiFaultData>(userToken, faultData, response.ReceiveTimeStamp);
        }

        private DpiMessage GetReadFaultMessage(byte port, ushort faultNumber, MessagePriority priority)
        {
            return new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SimpleDataAlphanumeric, true, port),
                ClassNumber = 19,
                InstanceNumber = faultNumber,
                AttributeNumber = 0,
                ServiceType = DpiService.GetAttributeSingle,
                Priority = priority,
            };
        }

        #endregion
    }
}
