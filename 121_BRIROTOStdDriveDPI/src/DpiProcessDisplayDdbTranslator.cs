/*
 * Serves process display reads for a DPI port from the port data held in the DDB. Writes, the bar
 * graph position read and the process variable percentage read all return a not-supported result.
 * Each read first resolves the port through ParseDdbPort and returns that result as its own
 * failure when it is not successful. Otherwise it copies a field or an instance out of
 * ProcessDisplayData and stamps the response with DateTime.UtcNow. Each callback overload runs its
 * synchronous counterpart on the calling thread, attaches the user token and hands the result to
 * ThreadInvoker.BeginInvoke for delivery to clientCallback; the international reads delegate to
 * the standard reads.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.ProcessDisplay;
using ElnoVan;
using CipRecords = BRIROTO.StdDrive.DPI.Properties.Resources;

namespace BRIROTO.StdDrive.DPI
{
    internal class DpiProcessDisplayDdbTranslator : DdbTranslator, IDpiProcessDisplayTranslator
    {
        #region IDpiProcessDisplayTranslator Members

        /// <summary>
        /// Returns a failed response built from the NotSupported header and message resources; none
        /// of the port or data arguments are examined.
        /// </summary>
        public ResponseMessage<byte> WriteProcessCommand(byte portNumber, bool virtualPort, byte data, MessagePriority priority)
        {
            return new ResponseMessage<byte>(
                    new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header,
                                                           CipRecords.NotSupported_Message)));
        }

        /// <summary>
        /// Gives the same not-supported result as the synchronous overload, but the userToken goes
        /// into the response constructor so the caller can match the callback to its request.
        /// </summary>
        public void WriteProcessCommand(byte portNumber, bool virtualPort, byte data, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<byte>(userToken, new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header, CipRecords.NotSupported_Message))));
        }

        /// <summary>
        /// Reports how many process display instances the port's DDB data declares.
        /// </summary>
        public ResponseMessage<byte> ReadProcessDisplayCount(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            bool retVal;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(portNumber, virtualPort, out retVal);

            // A failed port lookup is rewrapped as a byte response, so the caller sees the
            // original error text instead of a count.
            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<byte>(ddbPort);
            }

            // The instance count is narrowed to byte by an explicit cast to fit the return type.
            var vReturn = (byte) ddbPort.ResponseData.ProcessDisplayData.nNumberOfInstances;

            return new ResponseMessage<byte>(vReturn, DateTime.UtcNow);
        }


        public void ReadProcessDisplayCount(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            // The read completes before the callback is queued; the token is set afterwards
            // because the synchronous overload takes no token.
            ResponseMessage<byte> result = ReadProcessDisplayCount(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, result);
        }


        /// <summary>
        /// Reads the scale factor limit from the DDB data and casts it to short; a failed port
        /// lookup is passed through as in ReadProcessDisplayCount.
        /// </summary>
        public ResponseMessage<short> ReadScaleFactorLimits(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            bool retVal;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(portNumber, virtualPort, out retVal);

            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<short>(ddbPort);
            }
            var vReturn = (short)ddbPort.ResponseData.ProcessDisplayData.nScaleLimit;
            return new ResponseMessage<short>(vReturn, DateTime.UtcNow);
        }

        public void ReadScaleFactorLimits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<short> clientCallback)
        {
            // Follows the same pattern as the count callback: synchronous read, then the token is
            // attached, then delivery through ThreadInvoker.
            ResponseMessage<short> result = ReadScaleFactorLimits(portNumber, virtualPort, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, result);
        }


        /// <summary>
        /// Reads each instance in turn at MessagePriority.High and collects the results into one
        /// list.
        /// </summary>
        public ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllFullInfo(byte portNumber, bool virtualPort, byte numberOfProcessDisplays,
                                                                                ProgressTask progressTask)
        {
            var returnValues = new List<DpiProcessDisplayFullAllInfo>();
            // Instances are numbered from 1: with numberOfProcessDisplays = 3 the loop reads
            // instances 1, 2 and 3, and with 0 it reads none and returns an empty list. The ushort
            // counter cannot wrap because the bound is a byte.
            for (ushort i = 1; i <= numberOfProcessDisplays; i++)
            {
                ResponseMessage<DpiProcessDisplayFullAllInfo> data = ReadFullAllInfo(portNumber, virtualPort, i, MessagePriority.High);
                // The first failing instance ends the read and its error is returned; instances
                // already read are discarded.
                if (!data.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<DpiProcessDisplayFullAllInfo>>(data);
                }
                returnValues.Add(data.ResponseData);
            }
            return new ResponseMessage<List<DpiProcessDisplayFullAllInfo>>(returnValues, DateTime.UtcNow);
        }

        /// <summary>
        /// Looks up one instance by number in the port's processDisplayInstances dictionary and
        /// converts it to the client type.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            bool retVal;
            ResponseMessage<IDdbPortInfo> ddbPort = ParseDdbPort(portNumber, virtualPort, out retVal);

            if (!ddbPort.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiProcessDisplayFullAllInfo>(ddbPort);
            }

            DpiProcessDisplayFullAllInfo data = null;

            SProcessDisplayInstance val;
            // An instance number missing from the dictionary gives a failed result with an empty
            // ResultInfoErrorText, not a success carrying null data.
            if (ddbPort.ResponseData.ProcessDisplayData.processDisplayInstances.TryGetValue(instance, out val))
            {
                data = ConvertSProcessDisplayInstanceToFull(val);
            }
            else
            {
                return new ResponseMessage<DpiProcessDisplayFullAllInfo>(new ResultInfo(new ResultInfoErrorText()));
            }

            return new ResponseMessage<DpiProcessDisplayFullAllInfo>(data, DateTime.UtcNow);
        }

        public void ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            // The read completes on the calling thread; only delivery of the result goes through
            // ThreadInvoker.
            ResponseMessage<DpiProcessDisplayFullAllInfo> result = ReadFullAllInfo(portNumber, virtualPort, instance, priority);
            result.UserToken = userToken;
            ThreadInvoker.BeginInvoke(clientCallback, result);
        }

        /// <summary>
        /// Copies only the custom text, parameter number and scale factor. The numeric fields are
        /// cast to ushort and short to fit DpiProcessDisplayFullAllInfo.
        /// </summary>
        private DpiProcessDisplayFullAllInfo ConvertSProcessDisplayInstanceToFull(SProcessDisplayInstance pdInfo)
        {
            return new DpiProcessDisplayFullAllInfo()
            {
                CustomTextString = pdInfo.strCustomText,
                ParameterNumber = (ushort)pdInfo.nParameterNumber,
                ScalingFactorValue = (short)pdInfo.nScaleFactor
                                             };
        }

        /// <summary>
        /// Writing instance data is not supported from the DDB; the synchronous and callback
        /// overloads both return the not-supported result.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> WriteFullAllInfo(byte portNumber, bool virtualPort, ushort instance, DpiProcessDisplayFullAllInfo data, MessagePriority priority)
        {
            return new ResponseMessage<DpiProcessDisplayFullAllInfo>(
                new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header,
                                                        CipRecords.NotSupported_Message)));
        }

        public void WriteFullAllInfo(byte portNumber, bool virtualPort, ushort instance, DpiProcessDisplayFullAllInfo data, object userToken, MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<DpiProcessDisplayFullAllInfo>(userToken, new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header, CipRecords.NotSupported_Message))));
        }

        #endregion

        #region Obsolete


        /// <summary>
        /// Both overloads of this read, and of ReadProcessVariablePercentage, return the same
        /// not-supported result as the writes.
        /// </summary>
        public ResponseMessage<byte> ReadBarGraphPosition(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            return new ResponseMessage<byte>(
                 new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header,
                                                        CipRecords.NotSupported_Message)));
        }

        public void ReadBarGraphPosition(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<byte>(userToken, new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header, CipRecords.NotSupported_Message))));
        }

        public ResponseMessage<ushort> ReadProcessVariablePercentage(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            return new ResponseMessage<ushort>(
                  new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header,
                                                         CipRecords.NotSupported_Message)));
        }

        public void ReadProcessVariablePercentage(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<ushort> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<ushort>(userToken, new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header, CipRecords.NotSupported_Message))));
        }
        #endregion Obsolete

        #region International Read and Write

        /// <summary>
        /// Delegates to ReadAllFullInfo, so the international and standard bulk reads return
        /// identical lists.
        /// </summary>
        public ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllIntnlFullInfo(byte portNumber, bool virtualPort, byte numberOfProcessDisplays, ProgressTask progressTask)
        {
            return this.ReadAllFullInfo(portNumber, virtualPort, numberOfProcessDisplays, progressTask);
        }

        /// <summary>
        /// Reads the full data of the process display instance from the DDB
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> ReadInternationalReadFull(byte portNumber, bool virtualPort,
                                                                                      ushort instance, MessagePriority priority)
        {
            return this.ReadFullAllInfo(portNumber, virtualPort, instance, priority);
        }


        /// <summary>
        /// Delegates to the callback overload of ReadFullAllInfo, which performs the read and
        /// queues the callback.
        /// </summary>
        public void ReadInternationalReadFull(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            this.ReadFullAllInfo(portNumber, virtualPort, instance, userToken, priority, clientCallback);
        }

        /// <summary>
        /// International writes are answered with not-supported just like the standard writes.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> WriteInternationalReadFull(byte portNumber, bool virtualPort,
                                                                                       ushort instance, DpiProcessDisplayFullAllInfo data, MessagePriority priority)
        {
            return new ResponseMessage<DpiProcessDisplayFullAllInfo>(
                 new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header,
                                                        CipRecords.NotSupported_Message)));
        }

        public void WriteInternationalReadFull(byte portNumber, bool virtualPort, ushort instance, DpiProcessDisplayFullAllInfo data, object userToken, MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<DpiProcessDisplayFullAllInfo>(userToken, new ResultInfo(new ResultInfoErrorText(CipRecords.NotSupported_Header, CipRecords.NotSupported_Message))));
        }
        #endregion


        /// <summary>
        /// This class declares no fields of its own, so a new instance is all that needs creating.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiProcessDisplayDdbTranslator();
        }
    }
}
