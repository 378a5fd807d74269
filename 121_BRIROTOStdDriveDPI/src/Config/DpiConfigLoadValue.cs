/*
 * Reads and writes the block data of one configuration instance on a device, routing every
 * synchronous and asynchronous read or write into PerformRead or PerformWrite. Asynchronous calls
 * pack priority, progress task, callback and a completion handler into a ConfigLoadToken and run
 * the worker through ThreadInvoker. Synchronous calls pass a token with no handler and return the
 * worker's result directly. A write is bracketed by two reads of the instance's error count and is
 * reported as failed if the count changes. After a successful read or write, the instance's name
 * value is refreshed from the parsed header and added to the change notification, and Validate
 * decides which parsed load types this instance accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DPI.Config
{
    internal class DpiConfigLoadValue :
        ReadWriteValue2<DpiConfigBlockData, ProgressTask>, IDpiConfigLoadValue
    {
        /// <summary>
        /// The configuration instance that owns this value; its own m_owner is the device that
        /// supplies Translator, Port and the real/virtual flags used below.
        /// </summary>
        private DpiConfigInstance m_owner;
        public IDpiConfigInstance Owner { get { return m_owner; } }
        public bool HeaderDataOnly { get; private set; }
        public DpiConfigLoadValue(DpiConfigInstance owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
            HeaderDataOnly = false;
            // Seeds LastRead with an empty block list stamped DateTime.MinValue, so LastRead holds
            // data before the first device read.
            LastRead = GetFullData(new DpiConfigBlockData(new List<DpiConfigBlock>()), DateTime.MinValue);
        }

        /// <summary>
        /// Always fails and leaves data null, because configuration data is accepted only as blocks
        /// and never parsed from text.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<DpiConfigBlockData> data)
        {
            data = null;
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.ConfigObjectsCannotBeParsedFromAString));
        }

        public override ValidateResponse<DpiConfigBlockData> Validate(DpiConfigBlockData data)
        {
            // Parses every block, from index 0 to Blocks.Count; a parse failure yields only a
            // warning, while the load-type checks below yield errors.
            ResponseMessage<DpiConfigParsedData> result = DpiConfigParsedData.TryParseDataBlocks(data, 0, data.Blocks.Count, false);
            if (!result.ResultInfo.IsSuccess)
                return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Warning, result.ResultInfo.ErrorMessage));
            switch (result.ResponseData.LoadType)
            {
                case DpiConfigLoadType.None:    //no error count or main/header of current cfg instance
                    return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                        new ResultInfoErrorText(Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
                case DpiConfigLoadType.NodeAllInstances:    //header and main are not valid in StorageInstance or are old style config
                    return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                        new ResultInfoErrorText(Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
                // For a storage instance, any load type other than None or NodeAllInstances
                // passes. For any other instance, only RealData on a device that is not virtual
                // and VirtualData on a device that is not real pass; for example, VirtualData on a
                // real device is rejected with the real/virtual message.
                default:
                    // Descriptor is a bit set, so the storage test checks a single flag and
                    // ignores any other bits.
                    bool storage = EnumHelper.IsBitSetUInt32(Owner.Descriptor,
                        DpiConfigInstanceDescriptor.StorageInstance);
                    if (!storage)
                    {
                        switch (result.ResponseData.LoadType)
                        {
                            case DpiConfigLoadType.RealData:
                                if (Owner.Owner.IsVirtualDevice)
                                    return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                                        new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.ConfigRealVirt_Message)));
                                // Leaving the switch here falls through to the accepting return
                                // below.
                                break;
                            case DpiConfigLoadType.VirtualData:
                                if (Owner.Owner.IsRealDevice)
                                    return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                                        new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.ConfigRealVirt_Message)));
                                break;
                            // DualPort and NodeLoad data cannot go into a single non-storage
                            // instance, so both are rejected with the same message.
                            case DpiConfigLoadType.DualPort:
                                return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                                    new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.ConfigInstGetNode_Message)));
                            case DpiConfigLoadType.NodeLoad:
                                return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                                    new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.ConfigInstGetNode_Message)));
                            default:
                                return new ValidateResponse<DpiConfigBlockData>(new ValidateResultInfo(ValidateResult.Error,
                                    new ResultInfoErrorText(Resources.BadConfigBlock_Header, Resources.BadConfigBlock_Message)));
                        }
                    }
                    // Reached for storage instances and for real or virtual data that matches the
                    // device; the data is returned unchanged as the validated value.
                    return new ValidateResponse<DpiConfigBlockData>(data);
            }
        }

        /// <summary>
        /// Supplies a progress task when the caller gives none, so PerformRead and PerformWrite can
        /// always read Cancel and UserToken from it.
        /// </summary>
        protected override ProgressTask GetDefaultExtraData(object userToken)
        {
            return new ProgressTask(null, userToken);
        }

        protected override void AsyncWrite(DpiConfigBlockData data, ProgressTask extraData,
            MessagePriority priority, object userToken, Response<KindredData<DpiConfigBlockData>> callback)
        {
            // Handled is set to WriteHandled, so the finally block of PerformWrite delivers the
            // result to the callback.
            ConfigLoadToken token = new ConfigLoadToken()
                {
                    Priority = priority,
                    ProgressTask = extraData,
                    Callback = callback,
                    UserToken = userToken,
                    Handled = WriteHandled,
                };
            // The worker's return value is discarded on this path; the caller receives the result
            // only through Handled and the callback.
            ThreadInvoker.BeginInvoke(new Func<DpiConfigBlockData, ConfigLoadToken, ResponseMessage<KindredData<DpiConfigBlockData>>>(PerformWrite),
                data, token);
        }

        protected override ResponseMessage<KindredData<DpiConfigBlockData>> SyncWrite(DpiConfigBlockData data, ProgressTask extraData, MessagePriority priority)
        {
            // Handled is null so that PerformWrite does not report completion itself; the base
            // class receives the returned response. UserToken is read from extraData, so extraData
            // must not be null here.
            ConfigLoadToken token = new ConfigLoadToken()
            {
                Priority = priority,
                ProgressTask = extraData,
                Callback = null,
                UserToken = extraData.UserToken,
                Handled = null,
            };
            return PerformWrite(data, token);
        }

        protected override KindredData<DpiConfigBlockData> GetFullData(DpiConfigBlockData data, DateTime timeStamp)
        {
            return new KindredData<DpiConfigBlockData>(timeStamp, data);
        }

        protected override void AsyncRead(ProgressTask extraData, MessagePriority priority, object userToken, Response<KindredData<DpiConfigBlockData>> callback)
        {
            ConfigLoadToken token = new ConfigLoadToken()
            {
                Priority = priority,
                ProgressTask = extraData,
                Callback = callback,
                UserToken = userToken,
                Handled = ReadHandled,
            };
            ThreadInvoker.BeginInvoke(new Func<ConfigLoadToken, ResponseMessage<KindredData<DpiConfigBlockData>>>(PerformRead), token);
        }

        protected override ResponseMessage<KindredData<DpiConfigBlockData>> SyncRead(ProgressTask extraData, MessagePriority priority)
        {
            ConfigLoadToken token = new ConfigLoadToken()
            {
                Priority = priority,
                ProgressTask = extraData,
                Callback = null,
                UserToken = extraData.UserToken,
                Handled = null,
            };
            return PerformRead(token);
        }

        /// <summary>
        /// Carries the call settings from the public read and write entry points to the worker
        /// methods, whether they run on the calling thread or through ThreadInvoker.
        /// </summary>
        private class ConfigLoadToken
        {
            public MessagePriority Priority;
            public ProgressTask ProgressTask;
            public Response<KindredData<DpiConfigBlockData>> Callback;
            public object UserToken;
            /// <summary>
            /// Invoked from the finally block of each worker with the final response and Callback;
            /// it is null on the synchronous paths.
            /// </summary>
            public Action<ResponseMessage<KindredData<DpiConfigBlockData>>,
                        Response<KindredData<DpiConfigBlockData>>> Handled;
        }

        /// <summary>
        /// The response starts as a success with null data stamped with the current time, and every
        /// early return keeps that null data. Cancellation is checked after each device call and
        /// overrides that call's own result.
        /// </summary>
        private ResponseMessage<KindredData<DpiConfigBlockData>> PerformWrite(DpiConfigBlockData data, ConfigLoadToken token)
        {
            ResponseMessage<KindredData<DpiConfigBlockData>> response = 
                new ResponseMessage<KindredData<DpiConfigBlockData>>(
                    token.UserToken, ResultInfo.GetSuccessResult(), new KindredData<DpiConfigBlockData>(DateTime.UtcNow, null), DateTime.UtcNow);
            try
            {
                ResponseMessage<KindredData<ushort>> errorCount = m_owner.ErrorCount.SynchronousRead(token.Priority);
                if (token.ProgressTask.Cancel)
                {
                    response.ResultInfo = ResultInfo.GetCanceledResult();
                    return response;
                }
                ushort errorValue;
                if (!errorCount.ResultInfo.IsSuccess)
                {
                    // A BadConfigData failure is counted as zero errors, so a write can still
                    // replace a bad configuration; any other failure, or a result that is not a
                    // DpiResultInfo, ends the write with that result.
                    if (!(errorCount.ResultInfo is DpiResultInfo) ||
                        ((DpiResultInfo)errorCount.ResultInfo).ErrorCode != DpiError.BadConfigData)
                    {
                        response.ResultInfo = errorCount.ResultInfo;
                        return response;
                    }
                    errorValue = 0;
                }
                else
                {
                    errorValue = errorCount.ResponseData.Value_Data;
                }

                //try to write..
                DpiConfigBlockWriter writer = new DpiConfigBlockWriter(m_owner, token.Priority, token.ProgressTask, data);
                // The writer sends all blocks of data; its result becomes the write result unless
                // a later check replaces it.
                response.ResultInfo = writer.WriteBlocks();

                if (token.ProgressTask.Cancel)
                {
                    response.ResultInfo = ResultInfo.GetCanceledResult();
                    return response;
                }

                // A failed block write is returned before the second error-count read, so the
                // comparison below runs only after every block was written.
                if (!response.ResultInfo.IsSuccess)
                    return response;
                //check error count...
                errorCount = m_owner.ErrorCount.SynchronousRead(token.Priority);
                if (token.ProgressTask.Cancel)
                {
                    response.ResultInfo = ResultInfo.GetCanceledResult();
                    return response;
                }
                ushort newErrorValue;
                if (!errorCount.ResultInfo.IsSuccess)
                {
                    if (!(errorCount.ResultInfo is DpiResultInfo) ||
                        ((DpiResultInfo)errorCount.ResultInfo).ErrorCode != DpiError.BadConfigData)
                    {
                        response.ResultInfo = errorCount.ResultInfo;
                        return response;
                    }
                    newErrorValue = 0;
                }
                else
                {
                    newErrorValue = errorCount.ResponseData.Value_Data;
                }
                // A count that differs before and after, such as 0 then 2, means the device
                // reported new configuration errors. The write is then reported as failed with a
                // hint to check the download, even though the blocks were already sent.
                if (errorValue != newErrorValue)
                {
                    response.ResultInfo = new ResultInfo(
                        new ResultInfoErrorText(
                            Resources.CfgErrorCountDiffWrite_Header, Resources.CfgErrorCountDiffWrite_Message,
                            null, new List<string>()
                            {
                                Resources.ErrorCheckDownloadSolution
                            }
                            ));
                    return response;
                }

                // On success the written data is stamped with the receive time of the second
                // error-count read.
                response.ResponseData = new KindredData<DpiConfigBlockData>(errorCount.ReceiveTimeStamp, data);
                response.ReceiveTimeStamp = errorCount.ReceiveTimeStamp;
                return response;
            }
            finally
            {
                // Runs on every exit from the try block, so an asynchronous caller's callback is
                // reached whether the write succeeded, failed or was cancelled.
                if (token.Handled != null)
                    token.Handled.Invoke(response, token.Callback);
            }
        }

        /// <summary>
        /// Reads the instance's block count, then asks the translator for that many blocks starting
        /// at block 0 for this port, device kind and instance.
        /// </summary>
        private ResponseMessage<KindredData<DpiConfigBlockData>> PerformRead(ConfigLoadToken token)
        {
            ResponseMessage<KindredData<DpiConfigBlockData>> response =
                 new ResponseMessage<KindredData<DpiConfigBlockData>>(
                     token.UserToken, ResultInfo.GetSuccessResult(), new KindredData<DpiConfigBlockData>(DateTime.UtcNow, null), DateTime.UtcNow);
            try
            {
                ResponseMessage<KindredData<ushort>> numBlocks = m_owner.NumberOfBlocks.SynchronousRead(token.Priority);
                if (token.ProgressTask.Cancel)
                {
                    response.ResultInfo = ResultInfo.GetCanceledResult();
                    return response;
                }
                if (!numBlocks.ResultInfo.IsSuccess)
                {
                    response.ResultInfo = numBlocks.ResultInfo;
                    return response;
                }
                // This count sizes the block request that follows.
                ushort numBlocksValue = (ushort)numBlocks.ResponseData;

                //read
                ResponseMessage<List<DpiConfigBlock>> blocks = m_owner.m_owner.Translator.ReadDataBlocks(
                    m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance, 0, numBlocksValue, token.Priority, token.ProgressTask);

                if (token.ProgressTask.Cancel)
                {
                    response.ResultInfo = ResultInfo.GetCanceledResult();
                    return response;
                }
                if (!blocks.ResultInfo.IsSuccess)
                {
                    response.ResultInfo = blocks.ResultInfo;
                    return response;
                }
                // The result carries the receive time of the block-count read rather than that of
                // the block read.
                response.ResponseData = new KindredData<DpiConfigBlockData>(numBlocks.ReceiveTimeStamp, new DpiConfigBlockData(blocks.ResponseData));
                response.ReceiveTimeStamp = numBlocks.ReceiveTimeStamp;
                return response;
            }
            finally
            {
                if (token.Handled != null)
                    token.Handled.Invoke(response, token.Callback);
            }
        }

        /// <summary>
        /// Exposes the base synchronous read, which takes a progress task, as a public method.
        /// </summary>
        public ResponseMessage<KindredData<DpiConfigBlockData>> SynchronousRead(ProgressTask taskData, MessagePriority priority)
        {
            return base.SynchronousRead(taskData, priority);
        }

        /// <summary>
        /// Exposes the base synchronous write, which takes a progress task, as a public method.
        /// </summary>
        public ResponseMessage<KindredData<DpiConfigBlockData>> SynchronousWrite(DpiConfigBlockData data, ProgressTask taskData, MessagePriority priority)
        {
            return base.SynchronousWrite(data, taskData, priority);
        }

        /// <summary>
        /// After a successful read that also parses, the instance name is set from the top-level
        /// header or, failing that, from the first sub-store's header, and the change is added to
        /// the notification.
        /// </summary>
        protected override void OnReadDone(ResponseMessage<KindredData<DpiConfigBlockData>> readResponse,
            Response<KindredData<DpiConfigBlockData>> callback, DataChangingInfo readData)
        {
            if (readResponse.ResultInfo.IsSuccess)
            {
                ResponseMessage<DpiConfigParsedData> dataParsed = Owner.Owner.ConfigHelper.TryParseDataBlocks(readResponse.ResponseData);
                if (dataParsed.ResultInfo.IsSuccess)
                {
                    bool changed = false;
                    if (dataParsed.ResponseData.HeaderBlock1.IsNotNull())
                    {
                        ((DpiNameValue)m_owner.Name).SetLastRead(dataParsed.ResponseData.HeaderBlock1.Name, readResponse.ReceiveTimeStamp);
                        changed = true;
                    }
                    else if (dataParsed.ResponseData.SubDataStores.Count > 0 && dataParsed.ResponseData.SubDataStores[0].HeaderBlock1.IsNotNull())
                    {   //reading multi-port cfg of full device.
                        ((DpiNameValue)m_owner.Name).SetLastRead(dataParsed.ResponseData.SubDataStores[0].HeaderBlock1.Name, readResponse.ReceiveTimeStamp);
                        changed = true;
                    }
                    if (changed)
                    {
                        // Copies the existing change list and appends the name datum, so the base
                        // class reports the name change alongside the block data; if neither
                        // header is present, readData is passed on unchanged.
                        readData = new DataChangingInfo(new List<DataChangingDatum>(readData.UpdateData)
                    {
                        new DataChangingDatum(m_owner.Name.LastRead, m_owner.Name, readResponse.ResultInfo)
                    });
                    }
                }
            }
            base.OnReadDone(readResponse, callback, readData);
        }

        protected override void OnWriteDone(ResponseMessage<KindredData<DpiConfigBlockData>> writeResponse,
            Response<KindredData<DpiConfigBlockData>> callback, DataChangingInfo readData)
        {
            if (writeResponse.ResultInfo.IsSuccess)
            {
                ResponseMessage<DpiConfigParsedData> dataParsed = Owner.Owner.ConfigHelper.TryParseDataBlocks(writeResponse.ResponseData);
                // As on the read path, the name comes from the first header block or, for a full
                // multi-port device, from the first sub-store.
                if (dataParsed.ResultInfo.IsSuccess)
                {
                    bool changed = false;
                    if (dataParsed.ResponseData.HeaderBlock1.IsNotNull())
                    {
                        ((DpiNameValue)m_owner.Name).SetLastRead(dataParsed.ResponseData.HeaderBlock1.Name, writeResponse.ReceiveTimeStamp);
                        changed = true;
                    }
                    else if (dataParsed.ResponseData.SubDataStores.Count > 0 && dataParsed.ResponseData.SubDataStores[0].HeaderBlock1.IsNotNull())
                    {
                        ((DpiNameValue)m_owner.Name).SetLastRead(dataParsed.ResponseData.SubDataStores[0].HeaderBlock1.Name, writeResponse.ReceiveTimeStamp);
                        changed = true;
                    }
                    if (changed)
                    {
                        // As on the read path, the existing changes are copied and the name datum
                        // appended, but here the datum is built with the extra true argument.
                        readData = new DataChangingInfo(new List<DataChangingDatum>(readData.UpdateData)
                    {
                        new DataChangingDatum(m_owner.Name.LastRead, m_owner.Name, true, writeResponse.ResultInfo)
                    });
                    }
                }
            }
            base.OnWriteDone(writeResponse, callback, readData);
        }

        /// <summary>
        /// Replaces LastRead with an empty block list stamped with the given UTC time.
        /// </summary>
        internal void ClearData(DateTime utcTimeStamp)
        {
            LastRead = GetFullData(new DpiConfigBlockData(new List<DpiConfigBlock>()), utcTimeStamp);
        }

        /// <summary>
        /// Stores the given blocks as LastRead without any device access or validation.
        /// </summary>
        internal void SetLastRead(DpiConfigBlockData data, DateTime dateTime)
        {
            LastRead = GetFullData(data, dateTime);
        }

        public object SaveValueAsConfigData(KindredData d)
        {
            // The cast throws InvalidCastException if d does not hold DpiConfigBlockData.
            KindredData<DpiConfigBlockData> typedData = (KindredData<DpiConfigBlockData>)d;
            DpiConfigConfigData cfgData = new DpiConfigConfigData();
            //start
            cfgData.InstanceData = new List<DpiConfigInstanceConfigData>();
            // Pads the list with nulls so that this instance's data lands at index Instance - 1;
            // for example, Instance 3 gives [null, null, data]. An Instance of 1 or less adds no
            // padding, and the data sits at index 0.
            for (int i = 1; i < Owner.Instance; ++i)
                cfgData.InstanceData.Add(null);
            // The padded list is built before UpdateMelvizaData is called with the device.
            cfgData.InstanceData.Add(new DpiConfigInstanceConfigData() { Data = typedData.Value_Data });
            //end
            cfgData.UpdateMelvizaData(Owner.Owner, true);
            return cfgData;
        }
    }
}
