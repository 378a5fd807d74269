/*
 * Reads and writes a Guid signature for the drive's ADC configuration through the owner's
 * Translator, and tracks whether the cached signature is valid. Each request wraps the caller's
 * token and callback in an UpdateToken. The matching callback unwraps it, turns the raw Guid into
 * KindredData, and passes it to ReadHandled or WriteHandled. A value stored in LastRead marks the
 * signature valid. When that value changed after the last NVS CRC read, the setter also
 * invalidates that checksum and flags the node dirty. Initialize must run once the owner's
 * extended support bits are known, because read and write are refused while support is false.
 */
using System;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    internal class DpiAdcConfigSignatureValue : BasicReadWrite<Guid>, IDpiAdcConfigSignatureValue
    {
        DpiDeviceInfoClass m_owner = null;
        
        /// <summary>
        /// Stays false until Initialize runs, so CanRead and CanWrite refuse access before then.
        /// </summary>
        bool m_isSupported = false;

        /// <summary>
        /// While this is false, SetInvalidSignature leaves IsValid unchanged.
        /// </summary>
        internal bool InitDone = false;

        public DpiAdcConfigSignatureValue(DpiDeviceInfoClass owner)
            : base(owner)
        {
            m_owner = owner;
            
            // Starts invalid, so the first write creates a new Guid rather than reusing LastRead.
            IsValid = false; 
        }

        public void Initialize()
        {
            m_isSupported = EnumHelper.IsBitSetUInt64(m_owner.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.AdcConfigSignature);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<Guid>> callback)
        {
            // The UpdateToken carries the caller's token and callback through the Translator, so
            // ReadCallback can route the result back to the right caller.
            m_owner.Translator.ReadAdcCfgSig(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<Guid>(userToken, callback), priority,
                new Response<Guid>(ReadCallback));
        }

        private void ReadCallback(ResponseMessage<Guid> response)
        {
            UpdateToken<Guid> userToken = (UpdateToken<Guid>)response.UserToken;
            ReadHandled(InterpretRead(userToken.UserToken, response), userToken.Callback);
        }

        protected override void AsyncWrite(Guid data, MessagePriority priority, object userToken, Response<KindredData<Guid>> callback)
        {
            // The data argument is never sent: IsValid decides between the last read signature and
            // a fresh Guid. Locking on this, as the LastRead setter and SetInvalidSignature do,
            // keeps IsValid and LastRead consistent with each other while the choice is made.
            lock (this)
            {
                // Whether it is a new signature OR we are sending changes to a firmware that does not 
                // support data verification, keep the signature same. Ideally, we just need to skip 
                // sending the signature.
                if (IsValid)
                {
                    // Throw away the generated signature and keep the current signature same.
                    data = LastRead.Value_Data;
                }
                else
                {
                    // It is a new signature generated for the very first time.
                    data = Guid.NewGuid();
                }    
            }
            m_owner.Translator.WriteAdcCfgSig(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<Guid>(userToken, callback), priority,
                new Response<Guid>(WriteCallback));
        }

        private void WriteCallback(ResponseMessage<Guid> response)
        {
            UpdateToken<Guid> userToken = (UpdateToken<Guid>)response.UserToken;
            WriteHandled(InterpretWrite(userToken.UserToken, response), userToken.Callback);
        }

        protected override KindredData<Guid> GetFullData(Guid data, DateTime timeStamp)
        {
            // The text form is the Guid's default hyphenated string, and no numeric form is
            // supplied.
            return new KindredData<Guid>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// strData is not parsed. Any input, including null or empty, yields success with a newly
        /// generated Guid stamped with the current UTC time.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<Guid> data)
        {
            Guid signature = Guid.NewGuid();
            data = new KindredData<Guid>(DateTime.UtcNow, signature, signature.ToString());
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Accepts every Guid; the response only wraps the given value.
        /// </summary>
        public override ValidateResponse<Guid> Validate(Guid data)
        {
            ValidateResponse<Guid> response = new ValidateResponse<Guid>(data);

            // Do nothing
            return response;
        }

        public IDpiDeviceInfoClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// True if the functionality is supported
        /// </summary>
        public bool IsSupported
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_isSupported; }
        }

        /// <summary>
        /// True if this Signature is valid.
        /// </summary>
        public bool IsValid { get; private set; }

        public DataUsage DataUsage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return DataUsage.Info; }
        }

        public IReadableValue ReadSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this; }
        }

        /// <summary>
        /// Support is checked before the base rules, so an unsupported drive gets the not-supported
        /// message ahead of any other reason.
        /// </summary>
        public override CanWorkResult CanRead()
        {
            if (!m_isSupported)
            {
                return new CanWorkResult(new ResultInfoErrorText(Resources.NotSupported_Header,
                    Resources.AdcSigNotSupport_Msg));
            }
            return base.CanRead();
        }

        public override CanWorkResult CanWrite()
        {
            if (!m_isSupported)
            {
                return new CanWorkResult(new ResultInfoErrorText(Resources.NotSupported_Header,
                       Resources.AdcSigNotSupport_Msg));
            }
            return base.CanWrite();
        }

        /// <summary>
        /// Marks the signature invalid so the next write generates a new Guid instead of resending
        /// LastRead.
        /// </summary>
        internal void SetInvalidSignature()
        {
            lock (this)
            {
                if (InitDone)
                {
                    IsValid = false;
                }                
            }
        }

        public override KindredData<Guid> LastRead
        {
            get
            {
                return base.LastRead;
            }
            // The comparison must see the previous value, so it runs before base.LastRead is
            // replaced. A different signature newer than the last NVS CRC read means the stored
            // checksum no longer matches, so the checksum is invalidated and the node is flagged
            // as changed.
            protected set
            {
                // Field update order is important here, do not change this order
                if (base.LastRead.Value_Data != value
                    && value.UtcTimeStamp > Owner.NvsCrc.LastRead.UtcTimeStamp)
                {
                    (Owner.NvsCrc as DpiNvsCrcValue).SetInvalidChecksum();
                    Owner.Node.IsDirty = true;
                }

                lock (this)
                {
                    base.LastRead = value;
                    // Every stored value, whether it comes from a read or a write reply, marks the
                    // signature valid, inside the same lock that AsyncWrite uses.
                    IsValid = true;
                }
            }
        }


        /// <summary>
        /// On success the Guid and its receive time become KindredData. On failure ResponseData
        /// stays unset and the error header names the port number.
        /// </summary>
        private ResponseMessage<KindredData<Guid>> InterpretRead(object userToken, ResponseMessage<Guid> response)
        {
            ResponseMessage<KindredData<Guid>> retVal = new ResponseMessage<KindredData<Guid>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                retVal.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetAdcSig_Header, m_owner.Port.Number);
            }
            return retVal;
        }

        /// <summary>
        /// Same conversion as InterpretRead, applied to write replies, with the write-failure
        /// header.
        /// </summary>
        private ResponseMessage<KindredData<Guid>> InterpretWrite(object userToken, ResponseMessage<Guid> response)
        {
            ResponseMessage<KindredData<Guid>> retVal = new ResponseMessage<KindredData<Guid>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                retVal.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantSetAdcSig_Header, m_owner.Port.Number);
            }
            return retVal;
        }

        /// <summary>
        /// The LastRead setter always sets IsValid to true, so clearing it has to come after the
        /// assignment. This lets a caller load a known signature while keeping it marked invalid.
        /// </summary>
        internal void SetLastRead(Guid signature, DateTime timestamp, bool isValid)
        {
            LastRead = GetFullData(signature, timestamp);

            if (!isValid)
                IsValid = false;
        }

        /// <summary>
        /// Returns null for any input, so this value contributes no configuration data.
        /// </summary>
        public object SaveValueAsConfigData(KindredData data)
        {
            return null;
        }
    }
}
