/*
 * Serves DPI parameter requests from the CSF port data that CsfFileConnection.ParseCsfPort
 * resolves from a port number, implementing both parameter translator interfaces on top of
 * CsfTranslator. Parameter values come from the parsed port's CalculateParameters, and
 * configuration bytes come from its parsed config data blocks. Asynchronous members hand results
 * to the caller's callback through ThreadInvoker.BeginInvoke with the caller's user token
 * attached, while synchronous members return the ResponseMessage directly. Password reads and
 * writes report success without storing anything, and most other members throw
 * NotSupportedException.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using System;
    using System.Collections.Generic;
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using BRIROTO.StdDrive.DPI.Config;
    using BRIROTO.StdDrive.DPI.Properties;
    using ElnoVan;
    using BRIROTO.DataModel;

    /// <summary>
    /// Interfaces methods of <see cref="DpiParameterTranslator"/> to <see cref="DpiBasicParameterTranslator"/> 
    /// and <see cref="DpiParameterTranlator2"/>.
    /// </summary>
    internal class DpiParameterCsfTranslator : CsfTranslator, IDpiParameterTranslator, IDpiBasicParameterTranslator
    {
        /// <summary>
        /// The exception is thrown straight to the caller rather than reported through the
        /// callback, so a caller must catch NotSupportedException around the call itself.
        /// </summary>
        public void ReadValue(byte portNumber, bool virtualPort, ushort instance, object userToken, DpiParameterDescriptor descriptor, MessagePriority priority, Response<DpiParameterData> callback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike ReadValue, this reports the failure asynchronously: the callback receives a
        /// message built from a NotSupportedException and carrying the caller's user token, and
        /// nothing is thrown to the caller.
        /// </summary>
        public void WriteValue(byte portNumber, bool virtualPort, ushort instance, DpiParameterData value, object userToken, MessagePriority priority, Response<DpiParameterData> callback)
        {
            ResponseMessage<DpiParameterData> message = new ResponseMessage<DpiParameterData>(new NotSupportedException());
            message.UserToken = userToken;
            ThreadInvoker.BeginInvoke(callback, message);
        }

        /// <summary>
        /// This class declares no fields, so a new instance is all there is to return.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiParameterCsfTranslator();
        }

        #region IDpiBasicParameterTranslator Members

        /// <summary>
        /// Thrown synchronously, as with the other members that return a ResponseMessage directly.
        /// </summary>
        public ResponseMessage<ushort> ReadNumberInstances(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every call reports success with a password of 0. No port data is read, and only the user
        /// token and callback are used.
        /// </summary>
        public void ReadWriteProtectPassword(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow));
        }

        /// <summary>
        /// The given value is echoed back as a successful result but is not kept, so a later
        /// ReadWriteProtectPassword still reports 0.
        /// </summary>
        public void WriteWriteProtectPassword(byte portNumber, bool virtualPort, ushort data, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> clientCallback)
        {
            ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), data, DateTime.UtcNow));
        }

        public void WriteNVSCommand(byte portNumber, bool virtualPort, NVSWriteCommand cmd, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<NVSWriteCommand> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadNVSParameterChecksum(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadNVSLinkChecksum(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> callback)
        {
           throw new NotSupportedException();
        }

        public void ReadFirstParProcessingError(byte portNumber, bool virtualPort, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<ushort> callback)
        {
            throw new NotSupportedException();
        }

        public void WriteLinkCommand(byte portNumber, bool virtualPort, LinkCommand cmd, object userToken, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.Response<LinkCommand> callback)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDpiParameterTranlator2 Members

        /// <summary>
        /// Reports UInt16.MaxValue (65535) with a success result and a null user token, whatever
        /// port is passed.
        /// </summary>
        public ResponseMessage<ushort> ReadMaximumPasswordValue(byte portNumber, bool virtualPort)
        {
            return new ResponseMessage<ushort>(null, ResultInfo.GetSuccessResult(), UInt16.MaxValue, DateTime.UtcNow);
        }

        public ResponseMessage<ushort> ReadNumberSIDatalinks(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }

        public void ReadDatalinksFromNet(byte portNumber, bool virtualPort, ushort numberDatalinks, object userToken, MessagePriority priority, Response<List<ushort>> callback)
        {
            throw new NotSupportedException();
        }

        public void ReadDatalinksToNet(byte portNumber, bool virtualPort, ushort numberDatalinks, object userToken, MessagePriority priority, Response<List<ushort>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> ReadDisabledText(byte portNumber, bool virtualPort)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<DpiOfflineFull> ReadOfflineReadFull(byte portNumber, bool virtualPort, ushort instance)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<DpiOfflineFull>> ReadAllOfflineFullWExtDesc(byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resolves the port first. If that fails, its ResultInfo is forwarded to the callback with
        /// the user token, and the early return keeps CalculateParameters from running without port
        /// info.
        /// </summary>
        public void ReadOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiOnlineFull> callback)
        {
            ResponseMessage<ICsfPortInfo> portResponse = CsfFileConnection.ParseCsfPort(portNumber);
            if (!portResponse.ResultInfo.IsSuccess)
            {
                ResponseMessage<DpiOnlineFull> portFailure = new ResponseMessage<DpiOnlineFull>(portResponse.ResultInfo);
                portFailure.UserToken = userToken;
                ThreadInvoker.BeginInvoke(callback, portFailure);
                return;
            }

            // CalculateParameters yields a map from parameter number to value. A failure is
            // forwarded to the callback the same way as a port failure.
            ResponseMessage<SortedList<ushort, uint>> paramResponse = portResponse.ResponseData.CalculateParameters();
            if (!paramResponse.ResultInfo.IsSuccess)
            {
                ResponseMessage<DpiOnlineFull> paramFailure = new ResponseMessage<DpiOnlineFull>(paramResponse.ResultInfo);
                paramFailure.UserToken = userToken;
                ThreadInvoker.BeginInvoke(callback, paramFailure);
                return;
            }

            ResponseMessage<DpiOnlineFull> output = new ResponseMessage<DpiOnlineFull>();
            output.UserToken = userToken;
            // An instance that is missing from the map still gets a result, holding a default
            // DpiOnlineFull, rather than an error. For example, with the map {1: 100, 2: 0},
            // instance 1 yields ParameterValue 100 and instance 5 yields a default object.
            if (paramResponse.ResponseData.ContainsKey(instance))
            {
                output.ResponseData = new DpiOnlineFull { ParameterValue = paramResponse.ResponseData[instance] };
            }
            else
            {
                output.ResponseData = new DpiOnlineFull();
            }

            // Delivered through ThreadInvoker.BeginInvoke, the same way as the two failure paths.
            ThreadInvoker.BeginInvoke(callback, output);
        }

        public ResponseMessage<List<DpiOnlineFull>> ReadOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters, MessagePriority priority, ProgressTask progressTask)
        {
            List<DpiOnlineFull> output = new List<DpiOnlineFull>();
            foreach (ushort parameterNumber in parameters)
            {
            }
            return new ResponseMessage<List<DpiOnlineFull>>(output, DateTime.UtcNow);
        }

        /// <summary>
        /// Builds a map from parameter number to raw configuration bytes, taken from the config
        /// data pieces of the parsed port.
        /// </summary>
        public ResponseMessage<SortedList<ushort, byte[]>> ReadAllConfigData(byte portNumber, bool virtualPort)
        {
            ResponseMessage<SortedList<ushort, byte[]>> results = new ResponseMessage<SortedList<ushort, byte[]>>();
            results.ResponseData = new SortedList<ushort, byte[]>();
            ResponseMessage<ICsfPortInfo> portResponse = CsfFileConnection.ParseCsfPort(portNumber);
            
            // The results object prepared above is dropped here, and the port's ResultInfo is
            // returned in a new message.
            if (!portResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, byte[]>>(portResponse.ResultInfo);
            }

            // The config data blocks must be parsed before ConfigData is enumerated. A parse
            // failure is returned as its ResultInfo.
            ResultInfo parseInfo = portResponse.ResponseData.ParsedData.TryParseConfigDataBlocks();
            if (!parseInfo.IsSuccess)
            {
                return new ResponseMessage<SortedList<ushort, byte[]>>(parseInfo);
            }

            foreach (DpiConfigDataPiece piece in portResponse.ResponseData.ParsedData.ConfigData)
            {
                // Only pieces with class number 3 and attribute number 9 are kept, and each is
                // keyed by its instance number. For example, a piece at class 3, instance 5,
                // attribute 9 is stored under 5, while a piece at class 4 with the same instance
                // and attribute is skipped.
                if (piece.Location.ClassNumber == 3)
                {
                    if (piece.Location.AttributeNumber == 9)
                    {
                        ushort parameterNumber = piece.Location.InstanceNumber;
                        // Copying into a new array keeps the returned bytes separate from
                        // piece.Data, so a caller that edits the array does not change the parsed
                        // data.
                        byte[] data = new byte[piece.Data.Count];
                        piece.Data.CopyTo(data, 0);
                        // When two matching pieces share an instance number, the first one is
                        // kept. Without this check, SortedList.Add would throw ArgumentException
                        // on the duplicate key.
                        if (!results.ResponseData.ContainsKey(parameterNumber))
                        {
                            results.ResponseData.Add(parameterNumber, data);
                        }
                    }
                }
            }
            // If no piece matches, this is the message created at the top, holding an empty list.
            return results;
        }

        /// <summary>
        /// Reads each requested link in order through the synchronous ReadLink and stops at the
        /// first failure. That failure's result is returned, and the links already read are
        /// discarded.
        /// </summary>
        public ResponseMessage<List<ushort>> ReadLinks(byte portNumber, bool virtualPort, List<ushort> parsToRead, ProgressTask progressTask, MessagePriority priority)
        {
            List<ushort> output = new List<ushort>();
            for (ushort i = 0; i < parsToRead.Count; i++)
            {
                // The 1.0 factor forces floating-point division, which integer division would
                // collapse to 0. For example, with 4 parameters, step i = 2 reports 0.5, and the
                // text names the parameter about to be read.
                progressTask.UpdateCompletion(
                    1.0 * i / parsToRead.Count,
                    string.Format(Resources.UploadingParameter, parsToRead[i]));
                ResponseMessage<ushort> response = this.ReadLink(portNumber, virtualPort, parsToRead[i], priority);
                if (!response.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<ushort>>(response);
                }
                output.Add(response.ResponseData);
            }
            // Progress is set to complete only after every link succeeds. On an early return it
            // stays at the fraction reached before the failing parameter.
            progressTask.UpdateCompletion(1.0, String.Empty);
            return new ResponseMessage<List<ushort>>(output, DateTime.UtcNow);
        }

        public ResponseMessage<ushort> ReadLink(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void ReadLink(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            throw new NotSupportedException();
        }

        public void WriteLink(byte portNumber, bool virtualPort, ushort instance, ushort value, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<LinkDefault> ReadDpiLinkDefault(byte portNumber, bool virtualPort, ushort instance)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<InternationalParmText> ReadOfflineInternationalParmText(byte portNumber, bool virtualPort, ushort instance)
        {
            throw new NotSupportedException();
        }

        public void ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<DpiOnlineFull> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<DpiOnlineFull>> ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters, MessagePriority priority, ProgressTask progressTask)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<DpiOfflineFull>> ReadAllIntnlOfflineReadFull(byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<uint> ReadBitEnumMask(byte portNumber, bool virtualPort, ushort instance)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<string> ReadZeroText(byte portNumber, bool virtualPort, ushort instance)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<KeyValuePair<byte, string>>> ReadIntnlEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<ushort>> ReadIndirectList(byte portNumber, bool virtualPort, ushort instance, ProgressTask progressTask)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
