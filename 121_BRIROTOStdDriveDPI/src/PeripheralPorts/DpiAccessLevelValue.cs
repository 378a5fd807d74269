/*
 * Represents one peripheral port's access level as a byte that can be read from and written to the
 * device through the owner object's Translator, and keeps the latest value in LastRead. AsyncRead
 * and AsyncWrite wrap the caller's token and callback in an UpdateToken. The matching callback
 * unwraps that token, turns the raw byte into KindredData or sets an error header, and passes the
 * result to ReadHandled or WriteHandled. The same byte also serves offline configuration:
 * GetConfigId keys it, GetConfigPart exports LastRead, ApplyValue and OfflineReset set LastRead
 * without a device call, and SaveValueAsConfigData builds a DpiPeripheralPortsConfigData holding
 * it.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Controller;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    class DpiAccessLevelValue : BasicReadWrite<Byte>, IDpiAccessLevelValue
    {
        /// <summary>
        /// Exposes the owning port instance through its interface, while m_owner keeps the concrete
        /// type so the class can reach OwnerObject and its Translator.
        /// </summary>
        public IDpiPeripheralPortInstance Owner { [System.Diagnostics.DebuggerStepThrough]get { return m_owner; } }

        private DpiPeripheralPortInstance m_owner;
        /// <summary>
        /// Value that ApplyValue and OfflineReset put into LastRead when no configured value
        /// applies.
        /// </summary>
        private Byte m_defaultValue;

        public DpiAccessLevelValue(DpiPeripheralPortInstance owner) : base(owner.OwnerObject)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Stores a value supplied by the caller as LastRead with the given time stamp, without
        /// reading the device, and returns the same object.
        /// </summary>
        public KindredData<byte> SetValue(DateTime timeStamp, byte accessLevel)
        {
            var data = GetFullData(accessLevel, timeStamp);
            LastRead = data;
            return data;
        }

        public override ResultInfo TryParse(string strData, out KindredData<byte> data)
        {
            data = new KindredData<byte>(0, strData);
            return ResultInfo.GetSuccessResult();
        }


        public override ValidateResponse<byte> Validate(byte data)
        {
            return new ValidateResponse<byte>(data);
        }

        protected override void AsyncWrite(byte data, MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            // The translator's callback receives only the response, so the caller's user token and
            // callback travel inside an UpdateToken for WriteCallback to restore.
            m_owner.OwnerObject.Translator.WriteInstanceAccessLevel(m_owner.PortInstance, data,
                                                           new UpdateToken<byte>(userToken, callback),
                                                           priority, WriteCallback);
        }

        private void WriteCallback(ResponseMessage<byte> response)
        {
            // The cast holds because AsyncWrite always passes an UpdateToken as the user token.
            var token = (UpdateToken<byte>)response.UserToken;
            var translated = new ResponseMessage<KindredData<byte>>(response)
                                 {
                                     UserToken = token.UserToken
                                 };

            if (response.ResultInfo.IsSuccess)
            {
                // On success the raw byte is wrapped with the time stamp at which the response was
                // received.
                translated.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure the response's result info is kept, and only its header is replaced
                // with text that names this port instance.
                translated.ResultInfo.ErrorMessage.Header = string.Format 
                    (Resources.CantWriteInstanceAccessLevel_Header, m_owner.PortInstance);
            }

            WriteHandled(translated, token.Callback);
        }

        protected override void OnWriteDone(ResponseMessage<KindredData<byte>> writeResponse, Response<KindredData<byte>> callback, DataChangingInfo readData)
        {
            if (writeResponse.ResponseData != null)
            {
                // Only port instance 1 passes a written value on to the owner object's
                // SyncAccessLevel, and only when WriteCallback set ResponseData, which it does
                // only on success.
                if (Owner.PortInstance == 1)
                {
                    m_owner.OwnerObject.SyncAccessLevel(writeResponse.ResponseData, this);
                }
            }
            
            base.OnWriteDone(writeResponse, callback, readData);
        }

        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            // The display text is the byte's decimal form, so 12 becomes "12".
            return new KindredData<byte>(timeStamp, data, data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            m_owner.OwnerObject.Translator.ReadInstanceAccessLevel(m_owner.PortInstance,
                                                                  new UpdateToken<byte>(userToken, callback),
                                                                  priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<byte> response)
        {
            var token = (UpdateToken<byte>)response.UserToken;
            var translated = new ResponseMessage<KindredData<byte>>(response)
            {
                UserToken = token.UserToken
            };

            if (response.ResultInfo.IsSuccess)
            {
                translated.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                translated.ResultInfo.ErrorMessage.Header = string.Format
                    (Resources.CantReadInstanceAccessLevel_Header, m_owner.PortInstance);
            }

            ReadHandled(translated, token.Callback);
        }

        public DpiConfigId GetConfigId()
        {
            // The config key is taken from the read message the translator builds for this port
            // instance. As a result, GetConfigPart and ApplyValue use one shared id per port.
            return (DpiConfigId)DpiPeripheralPortsDpiTranslator.MessageReadAccessLevel(m_owner.PortInstance,MessagePriority.LOW);
        }

        public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            // Exports the byte in LastRead together with the progress text and the error header
            // for this port instance.
            return new DpiConfigDataPiece(GetConfigId(), LastRead.Value_Data, 
                Resources.DownloadingAccessLevel, string.Format(Resources.CantWriteInstanceAccessLevel_Header, m_owner.PortInstance));
        }

        public ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData)
        {
            var id = GetConfigId();
            DpiConfigDataPiece piece;
            // Only the first byte of a stored piece is used. If there is no piece and reset is
            // false, LastRead stays unchanged, and the method reports success in every case.
            if (parsedData.TryGetDataPiece(id, out piece))
            {
                LastRead = GetFullData(piece.Data[0],parsedData.UtcTimeStamp);
            }
            else if (resetToDefaultByDefault)
            {
                LastRead = GetFullData(m_defaultValue, parsedData.UtcTimeStamp);
            }
            return ResultInfo.GetSuccessResult();
        }

        public void OfflineReset(DateTime utcTimeStamp)
        {
            LastRead = GetFullData(m_defaultValue, utcTimeStamp);
        }

        public object SaveValueAsConfigData(KindredData d)
        {
            var commandData = (KindredData<Byte>)d;
            var pd = new DpiPeripheralPortsConfigData();
            pd.PeripheralPortItems = new System.Collections.Generic.List<DpiPeripheralPortItemConfigData>();
            // Adds null placeholders so the new item ends up at index PortInstance − 1. For
            // PortInstance 3, two nulls are added and the item goes to index 2. For PortInstance
            // 1, no padding is added.
            for (int i = 1; i < Owner.PortInstance; i++)
            {
                pd.PeripheralPortItems.Add(null);
            }
            pd.PeripheralPortItems.Add(new DpiPeripheralPortItemConfigData()
                {
                    Instance = Owner.PortInstance,
                    AccessLevel = commandData.Value_Data
                });
            pd.UpdateMelvizaData(Owner.Owner, true);
            return pd;
        }
    }
}
