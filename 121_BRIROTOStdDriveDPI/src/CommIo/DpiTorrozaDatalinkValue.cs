/*
 * Wraps a drive parameter whose number selects a datalink source, turning the raw uint into a
 * DatalinkValueInfo (number plus display text) that is cached as LastRead. The base constructor
 * seeds that cache from the parameter's last read value. UpdateValue rebuilds the cache under a
 * lock through the subclass's GetFullData and then raises a data-read notification on the owner,
 * which is cast to DataManager. The untyped read calls adapt to the typed ones, and CanRead and
 * CanWrite defer to the parameter's internal value. The 700S to-network subclass resolves numbers
 * against the owning parameter set and lists the candidate link sources.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    abstract class DpiTorrozaDatalinkValue : IDpiTorrozaDatalinkValue, IUpdatable
    {
        protected abstract KindredData<DatalinkValueInfo> GetFullData(uint value, DateTime timestamp);

        public abstract List<DatalinkValueInfo> GetLegalValues();

        public abstract DatalinkValueInfo GetFullValue(uint value);

        public abstract IDpiBasicParameterItem GetParameter(uint datalinkValue);

        public virtual KindredData<DatalinkValueInfo> LastRead { get; protected set; }
        KindredData IChangingValue.LastRead => LastRead;

        public abstract void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DatalinkValueInfo>> callback);

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            // A null callback stays null. Otherwise the untyped callback is wrapped, so a typed
            // result reaches it as its base response type.
            BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<DatalinkValueInfo>>(r => callback(r)));
        }

        public abstract ResponseMessage<KindredData<DatalinkValueInfo>> SynchronousRead(MessagePriority priority);

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        /// <summary>
        /// Readability is decided entirely by the wrapped parameter's internal value, not by the
        /// datalink itself.
        /// </summary>
        public virtual CanWorkResult CanRead()
        {
            return Parameter.InternalValue.CanRead();
        }

        public abstract IEventSource EventSource { get; }

        public abstract void BeginWrite(uint data, MessagePriority priority, object userToken, Response<KindredData<uint>> callback);

        public abstract ResponseMessage<KindredData<uint>> SynchronousWrite(uint data, MessagePriority priority);

        public virtual CanWorkResult CanWrite()
        {
            return Parameter.InternalValue.CanWrite();
        }

        public abstract ResultInfo TryParse(string strData, out KindredData<uint> data);

        public abstract ValidateResponse<uint> Validate(uint data);

        public bool IsToDriveDatalink { get; private set; }
        public bool IsFirstInSet { get; private set; }
        public int DatalinkIndex { get; private set; }

        public DpiTorrozaDatalinkValue(IDpiHostIoClass owner, IDpiParameterInstance parameter, bool isToDriveDatalink, int datalinkIndex)
        {
            Owner = owner;
            Parameter = parameter;
            IsToDriveDatalink = isToDriveDatalink;
            DatalinkIndex = datalinkIndex;
            // Datalinks come in pairs by index: even indexes (0, 2, …) are first in their set and
            // odd ones (1, 3, …) are second.
            IsFirstInSet = ((datalinkIndex & 1) == 0);

            // Subclass overrides of GetFullData, GetFullValue and LastRead run from here before
            // the subclass constructor body. They may only rely on Owner, Parameter and the flags
            // assigned above.
            var lastRead = parameter.InternalValue.LastRead;
            UpdateValue(lastRead.Value_Data.GetUIntToWrite(), lastRead.UtcTimeStamp);
        }

        public void UpdateValue(uint value, DateTime timestamp)
        {
            KindredData<DatalinkValueInfo> lastRead;
            
            // Computing and storing under one lock keeps a concurrent UpdateValue from storing an
            // older value after a newer one. The event is raised outside the lock, using the local
            // copy.
            lock (this)
            {
                lastRead = GetFullData(value, timestamp);
                LastRead = lastRead;
            }
            
            ((DataManager) Owner).FireDataRead(new DataChangingDatum(lastRead, this, ResultInfo.GetSuccessResult()));
        }

        public IDpiHostIoClass Owner { get; private set; }
        public IDpiParameterInstance Parameter { get; private set; }

        private ResponseMessage<KindredData<uint>> ConvertResponse(ResponseMessage<KindredData<DatalinkValueInfo>> response)
        {
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<KindredData<uint>>(response);
            }

            var data = response.ResponseData;
            var kd = new KindredData<uint>(data.UtcTimeStamp, data.Value_Data.Value, data.Value_String, data.Value_Real,
                                           data.Value_Integer);
            return new ResponseMessage<KindredData<uint>>(response.UserToken, response.ResultInfo, kd, response.ReceiveTimeStamp);
        }
    }

    class DpiTorroza700SToNetDatalink : DpiTorrozaDatalinkValue, IDpiTorroza700SDatalinkValue
    {
        /// <summary>
        /// Kept so EventSource can return the owner under its 700S interface; it is assigned only
        /// after the base constructor has already run UpdateValue.
        /// </summary>
        private IDpiHostIoTorroza700SClass m_owner;
        private IDpiParameterInstanceBit m_intRealParam;
        private uint m_intRealMask;

        public DpiTorroza700SToNetDatalink(IDpiHostIoTorroza700SClass owner, IDpiParameterInstanceBit intRealParam, uint intRealMask, IDpiParameterInstance intInst, IDpiParameterInstance realInst, int datalinkIndex)
            : base(owner, intInst, false, datalinkIndex)
        {
            m_owner = owner;
            // ParameterInt is the same instance the base stores as Parameter, so GetLegalValues
            // and GetFullValue search the same parameter set.
            ParameterInt = intInst;
            ParameterReal = realInst;

            m_intRealParam = intRealParam;
            m_intRealMask = intRealMask;
        }

        protected override KindredData<DatalinkValueInfo> GetFullData(uint value, DateTime timestamp)
        {
            DatalinkValueInfo lastValue = GetFullValue(value);
            // The raw number is stored as both the real and the integer view, and the display text
            // comes from the resolved info.
            return new KindredData<DatalinkValueInfo>(timestamp, lastValue, lastValue.TextEditDisplay, value, value);
        }

        public override List<DatalinkValueInfo> GetLegalValues()
        {
            return GetLegalValues(null);
        }

        public override DatalinkValueInfo GetFullValue(uint value)
        {
            // Zero means the link is disabled. Numbers above 65535 cannot name a parameter and are
            // shown as invalid, for example 70000 → "70000 - " plus the invalid header.
            if (value == 0U )
            {
                return new DatalinkValueInfo(0U, "0 - " + Properties.Resources.DefaultDisabledText, Properties.Resources.DefaultDisabledText);
            }
            else if(value > UInt16.MaxValue)
            {
                return new DatalinkValueInfo(value, value.ToString() + " - " + Properties.Resources.InvalidResponse_Header, Properties.Resources.InvalidResponse_Header);
            }
            else
            {
                IDpiParameterInstance param;
                // The cast keeps every bit because the value is at most UInt16.MaxValue. A number
                // with no matching parameter falls through to the invalid entry below.
                if (Parameter.Owner.Parameters.TryGetValue((ushort) value, out param))
                {
                    // A to-drive datalink only accepts a parameter whose descriptor has the
                    // Writable bit; any other found parameter is reported as invalid.
                    if (!IsToDriveDatalink || param.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable))
                    {
                        return new DatalinkValueInfo(param.Number, param.Number.ToString() + " - " + param.Name.OfflineValue.Value_Data, param.Name.OfflineValue.Value_Data);
                    }
                }
                return new DatalinkValueInfo(value, value.ToString() + " - " + Properties.Resources.InvalidResponse_Header, Properties.Resources.InvalidResponse_Header);
            }
        }

        public override void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DatalinkValueInfo>> callback)
        {
            throw new NotImplementedException();
        }

        public override ResponseMessage<KindredData<DatalinkValueInfo>> SynchronousRead(MessagePriority priority)
        {
            throw new NotImplementedException();
        }

        public override IEventSource EventSource
        {
            get { return m_owner; }
        }

        public override void BeginWrite(uint data, MessagePriority priority, object userToken, Response<KindredData<uint>> callback)
        {
            throw new NotImplementedException();
        }

        public override ResponseMessage<KindredData<uint>> SynchronousWrite(uint data, MessagePriority priority)
        {
            throw new NotImplementedException();
        }

        public override ResultInfo TryParse(string strData, out KindredData<uint> data)
        {
            throw new NotImplementedException();
        }

        public override ValidateResponse<uint> Validate(uint data)
        {
            throw new NotImplementedException();
        }

        public IDpiParameterInstance ParameterInt { get; private set; }
        public IDpiParameterInstance ParameterReal { get; private set; }

        /// <summary>
        /// intType null lists every link source, true drops Single (floating point) parameters, and
        /// false keeps only Single ones. The disabled zero entry always comes first.
        /// </summary>
        public List<DatalinkValueInfo> GetLegalValues(bool? intType)
        {
            var toRet = new List<DatalinkValueInfo>();
            toRet.Add(GetFullValue(0));
            foreach (var param in ParameterInt.Owner.Parameters.Values)
            {
                // Parameters flagged NotALinkSource are never offered, whatever intType is.
                if (!param.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotALinkSource))
                {
                    if (param.Descriptor.ParameterType() == DpiParameterType.Single && (intType == true))
                        continue;
                    else if (param.Descriptor.ParameterType() != DpiParameterType.Single && (intType == false))
                        continue;
                    toRet.Add(GetFullValue(param.Number));
                }
            }
            return toRet;
        }

        public override IDpiBasicParameterItem GetParameter(uint datalinkValue)
        {
            throw new NotImplementedException();
        }
    }
}
