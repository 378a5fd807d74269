/*
 * Exposes a datalink whose number is an indirect reference to a parameter on the owner's node,
 * resolving each number through DpiIndirect for its display text and name. LastRead is overridden
 * so every store also refreshes a DpiIndirect-typed copy served through the generic IChangingValue
 * interface. The legal values are the zero entry plus, for each port with available references,
 * the listed parameter numbers looked up in both the module's parameter class and its diagnostic
 * class. Validation of an indirect value defers to the wrapped parameter's own validation.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    class DpiTorrozaReferenceDatalinkValue : DpiTorrozaDatalinkValue, IDpiTorrozaReferenceDatalinkValue
    {
        public DpiTorrozaReferenceDatalinkValue(IDpiHostIoClass owner, IDpiParameterInstance parameter, bool toDriveDatalink, int datalinkIndex) : base(owner, parameter, toDriveDatalink, datalinkIndex)
        {
            var lastRead = parameter.InternalValue.LastRead;
            // Recomputes the same value the base constructor already stored and assigns it
            // directly. This assignment raises no data-read notification.
            LastRead = GetFullData(lastRead.Value_Data.GetUIntToWrite(), lastRead.UtcTimeStamp);
        }

        protected override KindredData<DatalinkValueInfo> GetFullData(uint value, DateTime timestamp)
        {
            DatalinkValueInfo lastValue = GetFullValue(value);
            return new KindredData<DatalinkValueInfo>(timestamp, lastValue, lastValue.TextEditDisplay, value, value);
        }

        public override List<DatalinkValueInfo> GetLegalValues()
        {
            var toRet = new List<DatalinkValueInfo>();

            // Entry zero uses the parameter's own text for zero instead of a generic disabled
            // label.
            var non = new DpiIndirect(Owner.Node, 0, false, Parameter.GetTextForZero());
            toRet.Add(new DatalinkValueInfo(0, "0 - " + non, non.ToString()));
            foreach (var cpt in Parameter.GetAllAvailableReferences())
            {
                var port = Owner.Node.GetPort(cpt.Key);
                // Port 0 takes its real module and every other port its virtual one.
                var module = port.Number == 0 ? port.Real : port.Virtual;     
                var paramRef = module.Data_GetValue<IDpiParameterClass>();
                foreach (var iter in cpt.Value.Parameters)
                {
                    var indVal = new DpiIndirect(paramRef.Parameters[iter]);
                    toRet.Add(new DatalinkValueInfo(indVal.InternalValue.Value_Data.GetUIntToWrite(), indVal.ToString(), indVal.ParameterItem.Name.OfflineValue.Value_Data));
                }

                var paramRefDiag = module.Data_GetValue<IDpiDiagnosticClass>();
                // The same parameter numbers are looked up again in the diagnostic class, so each
                // listed number contributes one parameter entry and one diagnostic entry.
                foreach (var iter in cpt.Value.Parameters)
                {
                    var indVal = new DpiIndirect(paramRefDiag.Parameters[iter]);
                    toRet.Add(new DatalinkValueInfo(indVal.InternalValue.Value_Data.GetUIntToWrite(), indVal.ToString(), indVal.ParameterItem.Name.OfflineValue.Value_Data));
                }
            }
            return toRet;
        }

        public override DatalinkValueInfo GetFullValue(uint value)
        {
            var indVal = new DpiIndirect(Owner.Node, value, false, Parameter.GetTextForZero());
            if (value == 0)
            {
                return new DatalinkValueInfo(0, "0 - " + indVal, indVal.ToString());
            }

            // The stored number is read back from the resolved DpiIndirect rather than taken from
            // the argument.
            return new DatalinkValueInfo(indVal.InternalValue.Value_Data.GetUIntToWrite(), indVal.ToString(), indVal.ParameterItem.Name.OfflineValue.Value_Data);
        }

        public override IDpiBasicParameterItem GetParameter(uint datalinkValue)
        {
            // The zero text is left empty because only the resolved parameter item is returned.
            var indVal = new DpiIndirect(Owner.Node, datalinkValue, false, String.Empty);
            return indVal.ParameterItem;
        }

        public override void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DatalinkValueInfo>> callback)
        {
            throw new NotImplementedException();
        }

        public override ResponseMessage<KindredData<DatalinkValueInfo>> SynchronousRead(MessagePriority priority)
        {
            throw new NotImplementedException();
        }

        public override IEventSource EventSource => Owner;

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

        /// <summary>
        /// Narrows the base Parameter by casting, so the instance passed to the constructor has to
        /// implement IDpiParameterInstanceExtParRef. The LastRead setter relies on this cast even
        /// during base construction.
        /// </summary>
        public new IDpiParameterInstanceExtParRef Parameter => (IDpiParameterInstanceExtParRef)base.Parameter;

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DpiIndirect>> callback)
        {
            throw new NotImplementedException();
        }

        ResponseMessage<KindredData<DpiIndirect>> IReadableValue<DpiIndirect>.SynchronousRead(MessagePriority priority)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every store, including the one made by the base UpdateValue, rebuilds m_indLastRead from
        /// the new number. This keeps the two last-read views in step, sharing timestamp, text and
        /// numeric views.
        /// </summary>
        public override KindredData<DatalinkValueInfo> LastRead
        {
            get { return base.LastRead; }
            protected set
            {
                base.LastRead = value;
                
                var indVal = new DpiIndirect(Owner.Node, value.Value_Data.Value, false, Parameter.GetTextForZero());
                m_indLastRead = new KindredData<DpiIndirect>(value.UtcTimeStamp, indVal, value.Value_String, value.Value_Real, value.Value_Integer);
            }
        }

        private KindredData<DpiIndirect> m_indLastRead;
        KindredData<DpiIndirect> IChangingValue<DpiIndirect>.LastRead => m_indLastRead;

        public void BeginWrite(DpiIndirect data, MessagePriority priority, object userToken, Response<KindredData<DpiIndirect>> callback)
        {
            throw new NotImplementedException();
        }

        public ResponseMessage<KindredData<DpiIndirect>> SynchronousWrite(DpiIndirect data, MessagePriority priority)
        {
            throw new NotImplementedException();
        }

        public ResultInfo TryParse(string strData, out KindredData<DpiIndirect> data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A failed check returns only its result info. On success the input reference is returned
        /// unchanged.
        /// </summary>
        public ValidateResponse<DpiIndirect> Validate(DpiIndirect data)
        {
            var res = Parameter.InternalValue.Validate(data.InternalValue.Value_Data);
            if(!res.ResultInfo.IsSuccess)
                return new ValidateResponse<DpiIndirect>(res.ResultInfo);
            return new ValidateResponse<DpiIndirect>(data);
        }
    }
}
