/*
 * Presents a datalink whose value is a parameter number, with 0 meaning disabled, on top of an
 * underlying DPI parameter that stores that number. Reads and writes go through the parameter's
 * InternalValue. GetFullValue turns each raw number into a DatalinkValueInfo holding the number
 * and its display text. Asynchronous calls wrap the caller's token and callback in an UpdateToken,
 * which ReadCallback and WriteCallback unwrap after interpreting the response. A successful write
 * may also write the same data to the neighbouring datalink so that a 4-byte parameter fills both
 * slots.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.Comm.Notification;
using ElnoVan;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseComm.Cip;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    class DpiTorrozaValueDatalinkValue : DpiTorrozaDatalinkValue
    {
        public DpiTorrozaValueDatalinkValue(IDpiHostIoClass owner, IDpiParameterInstance parameter,
            bool isToDriveDatalink, int datalinkIndex)
            : base(owner, parameter, isToDriveDatalink, datalinkIndex)
        {
            // Seeds LastRead from the parameter's cached last read value, so the datalink has a
            // display value before any read is issued.
            KindredData<DpiParameterData> dp = Parameter.InternalValue.LastRead;
            LastRead = GetFullData(dp.Value_Data.GetUIntToWrite(), dp.UtcTimeStamp);
        }

        public override List<DatalinkValueInfo> GetLegalValues()
        {
            List<DatalinkValueInfo> returnValue = new List<DatalinkValueInfo>();

            //Add 0 to the beginning
            DatalinkValueInfo disabledResponse = new DatalinkValueInfo(0,
                string.Format("{0} - {1}", 0, Properties.Resources.DefaultDisabledText), Properties.Resources.DefaultDisabledText);
            returnValue.Add(disabledResponse);

            foreach (IDpiParameterInstance param in Parameter.Owner.Parameters.Values)
            {
                // Datalinks written to the drive can only point at writable parameters, so
                // read-only ones are left out of the list for that direction. Entries follow the
                // order of the owner's parameter collection.
                if (IsToDriveDatalink && !param.Descriptor.IsBitSet(DpiParameterDescriptor.Writable))
                    continue;
                //Use full number to ensure uniqueness
                DatalinkValueInfo curResponse = new DatalinkValueInfo(param.Number,
                    string.Format("{0} - {1}", param.Number, param.Name.OfflineValue.Value_Data), param.Name.OfflineValue.Value_Data);
                returnValue.Add(curResponse);
            }
            
            return returnValue;
        }

        public override IDpiBasicParameterItem GetParameter(uint value)
        {
            if (value == 0)
                return null;

            // This check has to come before the ushort cast below. Without it, 70000 would
            // truncate to 4464 and could match an unrelated parameter.
            if (value > ushort.MaxValue)
                return null;     //Out of range of a P/N

            IDpiParameterInstance retParam;
            if (!Parameter.Owner.Parameters.TryGetValue((ushort)value, out retParam))
                return null;

            //Check to ensure that the parameter is writable in case multicasting is running.
            if (IsToDriveDatalink && !retParam.Descriptor.IsBitSet(DpiParameterDescriptor.Writable))
                return null;

            return retParam;
        }

        public override DatalinkValueInfo GetFullValue(uint value)
        {
            if (value == 0)
            {
                return new DatalinkValueInfo(0, "0 - " + Properties.Resources.DefaultDisabledText, Properties.Resources.DefaultDisabledText);
            }

            IDpiBasicParameterItem paramItem = GetParameter(value);

            if (paramItem.IsNull())
            {
                // An unknown number keeps its raw value instead of failing. For example, 9999 with
                // no such parameter shows as 9999 followed by the invalid-response header.
                return new DatalinkValueInfo(value, value.ToString() + " - " + Properties.Resources.InvalidResponse_Header,
                    Properties.Resources.InvalidResponse_Header);
            }

            return new DatalinkValueInfo(paramItem.Number,
    string.Format("{0} - {1}", paramItem.Number, paramItem.Name.OfflineValue.Value_Data), paramItem.Name.OfflineValue.Value_Data);
        }

        private ResponseMessage<KindredData<uint>> InterpretWriteResponse(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            KindredData<uint> returnValue = null;
            if (response.ResultInfo.IsSuccess)
            {
                // returnValue is filled only on success. On failure the message carries a null
                // value with the original ResultInfo.
                returnValue = GetFullData2(response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp);
            }
            // TorrozaDatalinkSize 0 is the only case where a 4-byte parameter occupies two adjacent
            // slots. With any other size the pairing step is skipped.
            if (response.ResultInfo.IsSuccess && Owner.TorrozaDatalinkSize == 0)
            {
                //This is SOLELY for 32 bit parameters.
                IDpiBasicParameterItem param = GetParameter(returnValue.Value_Data);
                if (param.IsNotNull() && param.Descriptor.GetDataSize() == 4)
                {
                    // The partner slot is the next one when this datalink is first in its set and
                    // the previous one otherwise. For example, index 2 pairs with 3 if
                    // IsFirstInSet is true, and with 1 if it is false.
                    int datalinkIndex2 = DatalinkIndex + (IsFirstInSet ? (1) : (-1));
                    if (IsToDriveDatalink)
                    {
                        param = Owner.ToDriveTorrozaDatalinks[datalinkIndex2].Parameter;
                    }
                    else
                    {
                        param = Owner.ToNetworkTorrozaDatalinks[datalinkIndex2].Parameter;
                    }
                    // The partner is written synchronously at immediate priority, even when
                    // reached from WriteCallback. Its ResultInfo replaces the original one, so the
                    // caller sees the partner's outcome while the returned value still comes from
                    // the first write.
                    response.ResultInfo = param.InternalValue.SynchronousWrite(response.ResponseData.Value_Data, MessagePriority.Immediate).ResultInfo;
                }
            }
            return new ResponseMessage<KindredData<uint>>(response.UserToken, response.ResultInfo, returnValue,
                    response.ReceiveTimeStamp);
        }

        private ResponseMessage<KindredData<DatalinkValueInfo>> InterpretResponse(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            KindredData<DatalinkValueInfo> returnValue = null;
            if (response.ResultInfo.IsSuccess)
            {
                returnValue = GetFullData(response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<DatalinkValueInfo>>(response.UserToken, response.ResultInfo, returnValue,
                    response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Builds the typed value for reads. The DatalinkValueInfo is the data, its short text is
        /// the display string, and the raw number is passed for both remaining arguments.
        /// </summary>
        protected override KindredData<DatalinkValueInfo> GetFullData(uint value, DateTime timestamp)
        {
            DatalinkValueInfo parameter = GetFullValue(value);

            return new KindredData<DatalinkValueInfo>(timestamp, parameter,
                parameter.TextEditDisplay, value, value);
        }

        /// <summary>
        /// Works like GetFullData but keeps the raw number as the data, which is the form that
        /// writes, write responses and TryParse use.
        /// </summary>
        protected KindredData<uint> GetFullData2(uint value, DateTime timestamp)
        {
            DatalinkValueInfo parameter = GetFullValue(value);

            return new KindredData<uint>(timestamp, value,
                parameter.TextEditDisplay, value, value);
        }

        private void ReadCallback(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            ResponseMessage<KindredData<DatalinkValueInfo>> interpretedResponse = InterpretResponse(response);

            // The cast holds because BeginRead always passes an UpdateToken<DatalinkValueInfo> as
            // the user token for this callback.
            UpdateToken<DatalinkValueInfo> token = (UpdateToken<DatalinkValueInfo>)response.UserToken;

            // Putting the caller's own token back before invoking their callback hides the wrapper
            // from them.
            interpretedResponse.UserToken = token.UserToken;
            //Invoke the user's callback if they supplied one.
            if (token.Callback.IsNotNull())
            {
                token.Callback(interpretedResponse);    //Ignore return value
            }
        }

        private void WriteCallback(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            ResponseMessage<KindredData<uint>> interpretedResponse = InterpretWriteResponse(response);

            UpdateToken<uint> token = (UpdateToken<uint>)response.UserToken;

            interpretedResponse.UserToken = token.UserToken;
            //Invoke the user's callback if they supplied one.
            if (token.Callback.IsNotNull())
            {
                token.Callback(interpretedResponse);    //Ignore return value
            }
        }

        public override void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DatalinkValueInfo>> callback)
        {
            Parameter.InternalValue.BeginRead(priority,
                new UpdateToken<DatalinkValueInfo>(userToken, callback),
                ReadCallback);
        }

        public override ResponseMessage<KindredData<DatalinkValueInfo>> SynchronousRead(MessagePriority priority)
        {
            ResponseMessage<KindredData<DpiParameterData>> response = Parameter.InternalValue.SynchronousRead(priority);
            return InterpretResponse(response);
        }

        /// <summary>
        /// Events for this datalink are raised through its owning host I/O object.
        /// </summary>
        public override IEventSource EventSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return Owner; }
        }

        public override void BeginWrite(uint data, MessagePriority priority, object userToken,
            Response<KindredData<uint>> callback)
        {
            //Convert data to desired data.
            DpiParameterData dp = DpiParameterData.Create(data, Parameter.Descriptor);
            Parameter.InternalValue.BeginWrite(dp, priority,
                new UpdateToken<uint>(userToken, callback),
                WriteCallback);
        }

        public override ResponseMessage<KindredData<uint>> SynchronousWrite(uint data, MessagePriority priority)
        {
            // Create shapes the number according to the datalink parameter's descriptor, so the
            // stored form follows that parameter's type.
            DpiParameterData dp = DpiParameterData.Create(data, Parameter.Descriptor);
            ResponseMessage<KindredData<DpiParameterData>> response =
                Parameter.InternalValue.SynchronousWrite(dp, priority);
            return InterpretWriteResponse(response);
        }

        public override ResultInfo TryParse(string strData, out KindredData<uint> data)
        {
            data = null;
            uint value;
            if (uint.TryParse(strData, out value))
            {
                // Any number is accepted here without a lookup; an unknown one only gets the
                // invalid-response display text. Range checks are left to Validate.
                data = GetFullData2(value, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                //Look for a parameter name.
                foreach (IDpiParameterInstance parami in Parameter.Owner.Parameters.Values)
                {
                    // Names match without regard to case, and the first matching parameter in
                    // collection order wins.
                    if (string.Equals(strData, parami.Name.OfflineValue.Value_Data, StringComparison.InvariantCultureIgnoreCase))
                    {
                        data = GetFullData2(parami.Number, DateTime.UtcNow);
                        return ResultInfo.GetSuccessResult();
                    }
                }
            }

            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(),
                Properties.Resources.UnableToParse));
        }

        public override ValidateResponse<uint> Validate(uint data)
        {
            if (data > ushort.MaxValue)
            {
                // The error range runs from 1 to the last key in the parameter collection, or to 0
                // when there are none. A value such as 70000 fails here before any lookup.
                int max = Parameter.Owner.Parameters.Count;
                if (max > 0)
                {
                    max = Parameter.Owner.Parameters.Keys[max - 1];
                }
                return new ValidateResponse<uint>(new ValidateResultInfo(ValidateResult.OutOfRange,
                    CommonStrings.OutOfRangeError(data.ToString(), 1.ToString(), max.ToString())));
            }
            IDpiParameterInstance retParam;
            // Zero means disabled and is always accepted.
            if (data == 0)
                return new ValidateResponse<uint>(data);
            // This uses the same filtering as GetParameter. An unknown number, or a read-only
            // parameter on a to-drive datalink, is reported as invalid with an empty detail text.
            if (!Parameter.Owner.Parameters.TryGetValue((ushort)data, out retParam))
            {
                return new ValidateResponse<uint>(new ValidateResultInfo(ValidateResult.InvalidValue,
                    new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Empty)));
            }

            if (IsToDriveDatalink && !retParam.Descriptor.IsBitSet(DpiParameterDescriptor.Writable))
            {
                return new ValidateResponse<uint>(new ValidateResultInfo(ValidateResult.InvalidValue,
                    new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Empty)));
            }

            //We're good
            return new ValidateResponse<uint>(data);
        }

    }
}
