/*
 * Translates diagnostic-item requests for one drive port into DPI GetBulk messages aimed at the
 * DiagParameters class, reusing the parameter translator it derives from and replacing its message
 * builders and response interpreters. Value reads and both offline full-info reads follow one
 * pattern: send, interpret, and, if the first attempt fails with ParameterNumberNotValid, refresh
 * the item count through GetNumberOfParameters, resend the original message synchronously and
 * interpret it once more with RetryCount 1. Enumeration requests first fetch an instance offset,
 * cache it in m_enumOffset, and add it to every enumeration instance number built later.
 * Definition data from the base is rebuilt with two descriptor flags forced false.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Keeps the base translator's flows but supplies DiagParameters-class messages and
    /// diagnostic-specific decoding in place of the base versions.
    /// </summary>
    internal class DsiDiagnosticsDpiTranslator : DsiParametersDpiTranslator
    {
        /// <summary>
        /// The new instance starts with m_enumOffset at -1, so a clone fetches the enumeration
        /// offset again on its first GetEnumerations call.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiDiagnosticsDpiTranslator();
        }

        protected override string InvalidParamType()
        {
            return Properties.Resources.Parameter_Invalid_Diag_Msg;
        }

        /// <summary>
        /// Requests attribute 2 of instance 0 of the DiagParameters class for the given port.
        /// </summary>
        protected override DpiMessage GetNumParamsMessage(byte portNumber)
        {
            return new DpiMessage
                {
                    Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber),
                    ClassNumber = DpiClassInstance.DiagParameters,
                    InstanceNumber = 0,
                    AttributeNumber = 2,
                    ServiceType = DpiService.GetBulk
                };
        }

        /// <summary>
        /// The item number is used directly as the instance number, with attribute 1. This is the
        /// only builder here that sets Priority; the others leave it at its default.
        /// </summary>
        protected override DpiMessage GetValueMessage(byte portNumber, ushort parameterNumber,
                                                      MessagePriority priority)
        {
            return new DpiMessage
                {
                    Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber),
                    ClassNumber = DpiClassInstance.DiagParameters,
                    InstanceNumber = parameterNumber,
                    AttributeNumber = 1,
                    ServiceType = DpiService.GetBulk,
                    Priority = priority
                };
        }

        /// <summary>
        /// Takes the base message and shifts its instance by the cached offset; for example, offset
        /// 500 and item 3 give instance 503. The ushort addition wraps past 65535, and the offset
        /// is expected to have been loaded by GetEnumerations.
        /// </summary>
        protected override DpiMessage GetEnumerationsMessage(byte portNumber, ushort parameterNumber)
        {
            DpiMessage retVal = base.GetEnumerationsMessage(portNumber, parameterNumber);
            retVal.InstanceNumber += (ushort) m_enumOffset;
            return retVal;
        }

        /// <summary>
        /// Applies the same offset shift as GetEnumerationsMessage to the international enumeration
        /// request.
        /// </summary>
        protected override DpiMessage GetInternationalEnumerationsMessage(byte portNumber, ushort parameterNumber)
        {
            DpiMessage retVal = base.GetInternationalEnumerationsMessage(portNumber, parameterNumber);
            retVal.InstanceNumber += (ushort) m_enumOffset;
            return retVal;
        }

        /// <summary>
        /// Blocks until the reply arrives. A RetryData with RetryCount 0 marks this as the first
        /// attempt, which allows one count refresh and resend if the item number is rejected.
        /// </summary>
        public override ResponseMessage<ushort> GetValue(byte portNumber, ushort parameterNumber,
                                                         MessagePriority priority)
        {
            DpiMessage message = GetValueMessage(portNumber, parameterNumber, priority);

            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretGetValue(response, new RetryData {Port = portNumber});
        }

        /// <summary>
        /// SendMessage carries the RetryData as the client token to GetValueHndlr. Any retry inside
        /// InterpretGetValue is synchronous even on this path, so the handler blocks until the
        /// count refresh and the resend finish.
        /// </summary>
        public override void GetValue(byte portNumber, ushort parameterNumber, object userToken,
                                      MessagePriority priority, Response<ushort> callback)
        {
            DpiMessage message = GetValueMessage(portNumber, parameterNumber, priority);
            SendMessage(userToken, new RetryData {Port = portNumber}, callback, GetValueHndlr,
                        message);
        }

        /// <summary>
        /// Adapts the raw response to the caller's callback by decoding it with the same logic as
        /// the synchronous read.
        /// </summary>
        private void GetValueHndlr(OnlineResponseMessage response, object clientToken,
                                   Response<ushort> callback)
        {
            callback(InterpretGetValue(response, clientToken));
        }

        /// <summary>
        /// Asks InterpretBaseDpi for at least one payload byte and gets back respStart, the index
        /// where the payload begins. The retry path below expects userToken to be a RetryData.
        /// </summary>
        private ResponseMessage<ushort> InterpretGetValue(OnlineResponseMessage response, object userToken)
        {
            int respStart = 0;
            ResponseMessage<ushort> result =
                InterpretBaseDpi<ushort>(response, userToken, 1, ref respStart);
            // If only one byte remains, it is widened to ushort; otherwise two bytes are read. For
            // example, payload [0x05] gives 5, and [0x05, 0x01] gives 261 on a little-endian host.
            if (result.ResultInfo.IsSuccess)
            {
                // diagnostic 0 may only be 1 byte - added fix to INV_PAR_NO
                if (respStart + 2 > response.ResponseData.Length)
                    result.ResponseData = response.ResponseData[respStart];
                else
                    result.ResponseData = BitConverter.ToUInt16(response.ResponseData, respStart);
            }
            else
            {
                // The as-cast yields null when the failure is not DPI-specific, and IsNotNull
                // guards that case. The RetryData cast throws if some other token type arrives.
                var dpiResult = result.ResultInfo as DpiResultInfo;
                var retryData =
                    (RetryData) userToken;
                // The retried interpretation receives RetryCount 1, so this branch cannot fire
                // again and the recursion stops after one resend.
                if (dpiResult.IsNotNull() && dpiResult.ErrorCode == DpiError.ParameterNumberNotValid
                    && retryData.RetryCount == 0)
                {
                    // check for diagnostic logistics update
                    //  either way, go to a get with retryCount incremented (that go is synchronous)
                    ResultInfo getNumRetVal = GetNumberOfParameters(retryData.Port).ResultInfo;
                    // The caller then receives the original ParameterNumberNotValid result, not
                    // the refresh's failure.
                    if (!getNumRetVal.IsSuccess)
                    {
                        // couldn't introduce any new parameters, so nothing more to do
                        return result;
                    }
                    // Resending response.OriginalMessage reuses the same instance, attribute and
                    // priority as the first request.
                    OnlineResponseMessage rtyResponse = SendSynchronous(response.OriginalMessage);
                    return InterpretGetValue(rtyResponse, new RetryData {Port = retryData.Port, RetryCount = 1});
                }
            }
            // Successes and all other failures are returned unchanged.
            return result;
        }

        /// <summary>
        /// This read runs synchronously only and starts with a fresh RetryData, so one retry is
        /// allowed.
        /// </summary>
        protected override ResponseMessage<DpiOfflineFull> OfflineReadFull(byte portNumber,
                                                                           ushort parameterNumber)
        {
            OnlineResponseMessage response = SendSynchronous(MessageOfflineReadFull(portNumber, parameterNumber));

            return InterpretOfflineReadFull(response, new RetryData {Port = portNumber});
        }

        /// <summary>
        /// This is the international counterpart and uses attribute 3, whose reply has a
        /// variable-length tail.
        /// </summary>
        protected override ResponseMessage<DpiOfflineFull> InternationalOfflineReadFull(byte portNumber,
                                                                                        ushort parameterNumber)
        {
            OnlineResponseMessage response = SendSynchronous(
                MessageInternationalOfflineReadFull(portNumber, parameterNumber));

            return InterpretInternationalOfflineFullInfo(response, new RetryData {Port = portNumber});
        }

        /// <summary>
        /// Attribute 0 returns the fixed-layout record that InterpretOfflineReadFull decodes.
        /// </summary>
        private DpiMessage MessageOfflineReadFull(byte portNumber, ushort parameterNumber)
        {
            return new DpiMessage
                {
                    Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber),
                    ClassNumber = DpiClassInstance.DiagParameters,
                    InstanceNumber = parameterNumber,
                    AttributeNumber = 0,
                    ServiceType = DpiService.GetBulk
                };
        }

        private DpiMessage MessageInternationalOfflineReadFull(byte portNumber, ushort parameterNumber)
        {
            return new DpiMessage
                {
                    Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber),
                    ClassNumber = DpiClassInstance.DiagParameters,
                    InstanceNumber = parameterNumber,
                    AttributeNumber = 3, // International Offline ReadFull
                    ServiceType = DpiService.GetBulk
                };
        }

        /// <summary>
        /// The reply must hold at least 56 payload bytes. Five 32-bit words sit at offsets 0 to 19,
        /// units at 24 to 27, four 16-bit fields at 28 to 35, and the name at 40 to 55; bytes 20 to
        /// 23 and 36 to 39 are not read.
        /// </summary>
        private ResponseMessage<DpiOfflineFull> InterpretOfflineReadFull(OnlineResponseMessage response,
                                                                         object userToken)
        {
            int respStart = 0;
            ResultInfo result = DpiMessage.InterpretBaseDpi(response, 56, ref respStart);
            if (!result.IsSuccess)
            {
                // The error code is taken from the response's own ResultInfo. The failure handed
                // back, however, is the one InterpretBaseDpi returned.
                var dpiResult = response.ResultInfo as DpiResultInfo;
                var retryData =
                    (RetryData) userToken;
                bool bRetry = dpiResult.IsNotNull() &&
                              dpiResult.ErrorCode == DpiError.ParameterNumberNotValid &&
                              retryData.RetryCount == 0;
                if (bRetry)
                {
                    // check for diagnostic logistics update
                    //  either way, go to a get with retryCount incremented (that go is synchronous)
                    ResultInfo getNumRetVal = GetNumberOfParameters(retryData.Port).ResultInfo;
                    if (getNumRetVal.IsSuccess)
                    {
                        OnlineResponseMessage rtyResponse = SendSynchronous(response.OriginalMessage);
                        return InterpretOfflineReadFull(rtyResponse, new RetryData {Port = retryData.Port, RetryCount = 1});
                    }
                }
                // A failure with no retry, or a failed count refresh, returns the result info with
                // no record.
                return new ResponseMessage<DpiOfflineFull>(userToken, result);
            }

            byte[] retrieved = response.ResponseData;

            var retVal = new DpiOfflineFull();
            // All offsets are relative to respStart, the payload start that InterpretBaseDpi
            // reported.
            retVal.DpiDescriptor = (DpiParameterDescriptor) BitConverter.ToUInt32(retrieved, respStart);
            retVal.ParameterValue = BitConverter.ToUInt32(retrieved, respStart + 4);

            retVal.Minimum = BitConverter.ToUInt32(retrieved, respStart + 8);
            retVal.Maximum = BitConverter.ToUInt32(retrieved, respStart + 12);
            retVal.Default = BitConverter.ToUInt32(retrieved, respStart + 16);
            retVal.Units = OtherEncoding.WestEurope.GetString(retrieved, respStart + 24, 4); // Issue 48788 - added starting location 24
            retVal.Multiplier = BitConverter.ToUInt16(retrieved, respStart + 28);
            retVal.Divisor = BitConverter.ToUInt16(retrieved, respStart + 30);
            retVal.Base = BitConverter.ToUInt16(retrieved, respStart + 32);
            retVal.Offset = BitConverter.ToInt16(retrieved, respStart + 34);
            // The 16-character name ends exactly at payload byte 56, the minimum length checked
            // above.
            retVal.ParameterName = OtherEncoding.WestEurope.GetString(retrieved, respStart + 40, 16);

            // On success, the response's own ResultInfo is passed through together with its
            // receive timestamp.
            return new ResponseMessage<DpiOfflineFull>(userToken, response.ResultInfo, retVal, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Requires 40 fixed payload bytes and then parses two variable-length strings. Running
        /// offsets are 0 to 19 for the five 32-bit words, 24 to 31 for multiplier, divisor, base
        /// and offset, and 36 to 39 for the extended descriptor; the skipped words are at 20, 22,
        /// 32 and 34.
        /// </summary>
        private ResponseMessage<DpiOfflineFull> InterpretInternationalOfflineFullInfo(
            OnlineResponseMessage response, object userToken)
        {
            int respStart = 0;
            ResponseMessage<ushort> result =
                InterpretBaseDpi<ushort>(response, userToken, 40, ref respStart);
            var retVal = new DpiOfflineFull();
            if (!result.ResultInfo.IsSuccess)
            {
                // The retry rule matches InterpretGetValue, but the error code is checked on the
                // response's ResultInfo rather than on result.
                var dpiResult = response.ResultInfo as DpiResultInfo;
                var retryData =
                    (RetryData) userToken;
                if (dpiResult.IsNotNull()
                    && dpiResult.ErrorCode == DpiError.ParameterNumberNotValid && retryData.RetryCount == 0)
                {
                    // check for diagnostic logistics update
                    //  either way, go to a get with retryCount incremented (that go is synchronous)
                    ResultInfo getNumRetVal = GetNumberOfParameters(retryData.Port).ResultInfo;
                    if (getNumRetVal.IsSuccess)
                    {
                        OnlineResponseMessage rtyResponse = SendSynchronous(response.OriginalMessage);
                        return InterpretInternationalOfflineFullInfo(rtyResponse,
                                                                     new RetryData {Port = retryData.Port, RetryCount = 1});
                    }
                }
                return new ResponseMessage<DpiOfflineFull>(userToken, result.ResultInfo);
            }

            byte[] retrieved = response.ResponseData;

            retVal.DpiDescriptor = (DpiParameterDescriptor) BitConverter.ToUInt32(retrieved, respStart);
            // Each read is followed by advancing respStart by that field's size, so the code order
            // must match the wire order.
            respStart += sizeof (uint);
            retVal.ParameterValue = BitConverter.ToUInt32(response.ResponseData, respStart);
            respStart += sizeof (uint);
            retVal.Minimum = BitConverter.ToUInt32(response.ResponseData, respStart);
            respStart += sizeof (uint);
            retVal.Maximum = BitConverter.ToUInt32(response.ResponseData, respStart);
            respStart += sizeof (uint);
            retVal.Default = BitConverter.ToUInt32(response.ResponseData, respStart);
            respStart += sizeof (uint);
            // Skips the two 16-bit words at payload offsets 20 and 22.
            respStart += sizeof (UInt16);
            respStart += sizeof (UInt16);
            retVal.Multiplier = BitConverter.ToUInt16(retrieved, respStart);
            respStart += sizeof (UInt16);
            retVal.Divisor = BitConverter.ToUInt16(retrieved, respStart);
            respStart += sizeof (UInt16);
            retVal.Base = BitConverter.ToUInt16(retrieved, respStart);
            respStart += sizeof (UInt16);
            retVal.Offset = BitConverter.ToInt16(retrieved, respStart);
            respStart += sizeof (UInt16);
            // Skips the two 16-bit words at payload offsets 32 and 34, leaving respStart at 36 for
            // the extended descriptor.
            respStart += sizeof (UInt16);
            respStart += sizeof (UInt16);
            // The extended descriptor ends at byte 40, which is the minimum length passed to
            // InterpretBaseDpi; the strings that follow are not covered by that check.
            retVal.DpiExtendedDescriptor = (DpiParameterExtendedDescriptor) BitConverter.ToUInt32(retrieved, respStart);
            respStart += sizeof (uint);
            // PullOutStringN advances respStart by reference, so the units string is read from
            // where the name ended. Swapping these two calls would swap the fields.
            ResponseMessage<string> parmNameRslt = DpiCommTranslator.PullOutStringN(retrieved, ref respStart);
            // A string failure replaces the result info, but parsing continues and a partial
            // record is still returned. If both strings fail, the units failure wins because it is
            // assigned last.
            if (!parmNameRslt.ResultInfo.IsSuccess)
            {
                result.ResultInfo = parmNameRslt.ResultInfo;
            }

            ResponseMessage<string> unitsRslt = DpiCommTranslator.PullOutStringN(retrieved, ref respStart);
            if (!unitsRslt.ResultInfo.IsSuccess)
            {
                result.ResultInfo = unitsRslt.ResultInfo;
            }

            retVal.ParameterName = parmNameRslt.ResponseData;
            retVal.Units = unitsRslt.ResponseData;

            return new ResponseMessage<DpiOfflineFull>(userToken, result.ResultInfo, retVal, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Loads the enumeration offset lazily, once per instance, before deferring to the base. A
        /// failed load leaves m_enumOffset at -1, so the next call tries again.
        /// </summary>
        public override ResponseMessage<List<KeyValuePair<byte, string>>> GetEnumerations(byte portNumber,
                                                                                          ushort parameterNumber,
                                                                                          bool unicode,
                                                                                          byte minimumValue,
                                                                                          byte maximumValue,
                                                                                          ProgressTask progressTask)
        {
            if (m_enumOffset < 0)
            {
                // This request is identical to MessageInternationalOfflineReadFull for instance 0;
                // only its first two payload bytes are used.
                var request = new DpiMessage
                    {
                        Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber),
                        ClassNumber = DpiClassInstance.DiagParameters,
                        InstanceNumber = 0,
                        AttributeNumber = 3, // International Offline ReadFull
                        ServiceType = DpiService.GetBulk
                    };

                OnlineResponseMessage response = SendSynchronous(request);
                // A transport-level failure is returned before any payload is examined.
                if (!response.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<KeyValuePair<byte, string>>>(response.ResultInfo);
                }
                int idx = 0;
                // Passes a null token because only the success flag is used, and requires at least
                // two payload bytes.
                ResultInfo baseRes = InterpretBaseDpi<int>(response, null, sizeof (ushort), ref idx).ResultInfo;
                if (!baseRes.IsSuccess)
                {
                    return new ResponseMessage<List<KeyValuePair<byte, string>>>(baseRes);
                }
                // For example, bytes 0xF4 0x01 give 500 on a little-endian host, so later
                // enumeration messages target instance 500 plus the base instance.
                m_enumOffset = BitConverter.ToUInt16(response.ResponseData, idx);
            }
            return base.GetEnumerations(portNumber, parameterNumber, unicode, minimumValue, maximumValue, progressTask);
        }

        /// <summary>
        /// Delegates entirely to the base and leaves the out values as the base set them. On
        /// success it replaces only the descriptor.
        /// </summary>
        public override ResponseMessage<DsiParameterDescriptor> GetDefinitionData(byte portNumber,
                                                                                  ushort parameterNumber,
                                                                                  bool unicode, out string name,
                                                                                  out string units,
                                                                                  out ushort minimum,
                                                                                  out ushort maximum,
                                                                                  out ushort defaultVal)
        {
            ResponseMessage<DsiParameterDescriptor> baseRetVal = base.GetDefinitionData(portNumber, parameterNumber,
                                                                                        unicode, out name, out units,
                                                                                        out minimum, out maximum,
                                                                                        out defaultVal);
            if (baseRetVal.ResultInfo.IsSuccess)
            {
                // Copies the read-only flags, the parameter type and the four scaling values, but
                // passes false for the third and fifth constructor arguments.
                baseRetVal.ResponseData = new DsiParameterDescriptor(baseRetVal.ResponseData.ReadOnly,
                                                                     baseRetVal.ResponseData.ReadOnlyIfRunning,
                                                                     false, baseRetVal.ResponseData.ParameterType,
                                                                     false, baseRetVal.ResponseData.ScaleMultiplier,
                                                                     baseRetVal.ResponseData.ScaleBase,
                                                                     baseRetVal.ResponseData.ScaleDivisor,
                                                                     baseRetVal.ResponseData.ScaleOffset);
            }
            return baseRetVal;
        }

        #region Implementation overrides

        /// <summary>
        /// A value of -1 means the offset has not been loaded yet. Once GetEnumerations sets it, it
        /// holds a ushort value (0 to 65535) and is never reset for this instance.
        /// </summary>
        private int m_enumOffset = -1;

        #endregion

        /// <summary>
        /// Travels as the user token through each send and interpret step. Port is needed for the
        /// count refresh, and RetryCount is 0 on the first attempt and 1 on the single resend.
        /// </summary>
        private class RetryData
        {
            public int RetryCount;
            public byte Port;
        }
    }

    /// <summary>
    /// A field-only holder with no validation or defaults. Its fields match those
    /// InterpretOfflineReadFull fills, with Value in place of ParameterValue.
    /// </summary>
    public class DpiDiagnosticReadFull
    {
        public DpiParameterDescriptor DpiDescriptor;

        public uint Value;

        public uint Minimum;
        public uint Maximum;
        public uint Default;
        public string Units;

        public ushort Multiplier;
        public ushort Divisor;
        public ushort Base;
        /// <summary>
        /// Offset is the only signed numeric field, matching the ToInt16 reads of the offset word
        /// above.
        /// </summary>
        public short Offset;

        public string ParameterName;
    }
}
