/*
 * Reads and writes the value of one timer instance on a DPI device and turns it into configuration
 * data. The inherited read/write pipeline calls AsyncRead and AsyncWrite, which reach the device
 * through the owning DpiTime's translator; the callbacks unpack the token and pass a timestamped
 * result back to the base class. Storing a changed last-read value marks the owning node dirty.
 * SaveValueAsConfigData places this timer's value into a list at the position given by its
 * instance number.
 */
using System.Collections.Generic;
using System.Diagnostics;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Time
{  
    public class DpiTimerValue : DataModel.BasicReadWrite<DpiTimerValueData>, IDpiTimerValue
    {
        private DpiTimer m_owner;

        public DpiTimerValue(DpiTimer owner)
            :
            base(owner.m_owner)
        {
            m_owner = owner;
        }

        #region IDpiTimerValue Members

        public IDpiTimer Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        #endregion

        #region BasicReadWrite<DpiTimerValueData> Overrides

        /// <summary>
        /// Parsing timer values from text is not supported and always throws.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<DpiTimerValueData> data)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Every value is accepted without checks.
        /// </summary>
        public override ValidateResponse<DpiTimerValueData> Validate(DpiTimerValueData data)
        {
            return new ValidateResponse<DpiTimerValueData>(data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiTimerValueData>> callback)
        {
            byte portNumber = m_owner.m_owner.Port.Number;
            bool isVirtual = m_owner.m_owner.IsVirtualDevice;
            // The read token is doubly wrapped: an UpdateToken with the caller's token and
            // callback, inside a ValueUserToken that also holds this value object, and
            // ReadCallback must unwrap both layers.
            m_owner.m_owner.Translator.ReadTimerValue(portNumber, isVirtual, 
                                                      m_owner.TimerInstance, 
                                                      new ValueUserToken(new UpdateToken<DpiTimerValueData>(userToken, callback), this), priority, 
                                                      ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiTimerValueData> response)
        {
            UpdateToken<DpiTimerValueData> updateToken =
                (UpdateToken<DpiTimerValueData>)(response.UserToken as ValueUserToken).UserToken;

            base.ReadHandled(InterpretRead(updateToken.UserToken, response), updateToken.Callback);
        }

        private ResponseMessage<KindredData<DpiTimerValueData>> InterpretRead(object userToken, ResponseMessage<DpiTimerValueData> response)
        {
            ResponseMessage<KindredData<DpiTimerValueData>> realResponse = new ResponseMessage<KindredData<DpiTimerValueData>>(response);
            realResponse.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
            {
                realResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                realResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetClockOptionsEnableBits_Header, m_owner.Owner.Port.Number);
            }

            return realResponse;
        }

        protected override void AsyncWrite(DpiTimerValueData data, MessagePriority priority, object userToken, Response<KindredData<DpiTimerValueData>> callback)
        {
            byte portNumber = m_owner.m_owner.Port.Number;
            bool isVirtual = m_owner.m_owner.IsVirtualDevice;
            // Writes send the timer type along with the data, and the token is a bare UpdateToken,
            // unlike reads, so WriteCallback casts it directly.
            m_owner.m_owner.Translator.WriteTimerValue(portNumber, isVirtual,
                                                       m_owner.TimerInstance, data, m_owner.TimerType,
                                                       new UpdateToken<DpiTimerValueData>(userToken, callback), priority,
                                                       WriteCallback);
        }

        private void WriteCallback(ResponseMessage<DpiTimerValueData> response)
        {
            UpdateToken<DpiTimerValueData> updateToken = (UpdateToken<DpiTimerValueData>)response.UserToken;
            base.WriteHandled(InterpretWrite(updateToken.UserToken, response), updateToken.Callback);
        }

        private ResponseMessage<KindredData<DpiTimerValueData>> InterpretWrite(object userToken, ResponseMessage<DpiTimerValueData> response)
        {
            ResponseMessage<KindredData<DpiTimerValueData>> realResponse = new ResponseMessage<KindredData<DpiTimerValueData>>(response);
            realResponse.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
            {
                realResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure the error header is replaced with a resource text that includes the
                // owning device's port number.
                realResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetClockOptionsEnableBits_Header, m_owner.Owner.Port.Number);
            }

            return realResponse;
        }

        protected override KindredData<DpiTimerValueData> GetFullData(DpiTimerValueData data, System.DateTime timeStamp)
        {
            // Wraps the value with its timestamp only, with no text or numeric form.
            return new KindredData<DpiTimerValueData>(timeStamp, data);
        }

        #endregion

        internal void SetLastRead(DpiTimerValueData timerValue, System.DateTime dateTime)
        {
            LastRead = GetFullData(timerValue, dateTime);
        }

        #region IReadableValue<DpiTimerValueData> Members

        public override KindredData<DpiTimerValueData> LastRead
        {
            get
            {
                return base.LastRead;
            }
            protected set
            {
                // The dirty check runs before the lock and uses the default equality comparer, so
                // an equal value stores the new timestamp without marking the node dirty.
                if (!EqualityComparer<DpiTimerValueData>.Default.Equals(LastRead.Value_Data, (DpiTimerValueData)value))
                {
                    Owner.Owner.Node.IsDirty = true;
                }
                
                lock (this)
                {
                    base.LastRead = value;
                }
            }
        }

        #endregion

        #region IConfigValue Members

        public object SaveValueAsConfigData(KindredData d)
        {
            KindredData<DpiTimerValueData> data = (KindredData<DpiTimerValueData>)d;

            DpiTimeConfigData timeConfigData =  new DpiTimeConfigData()
            {
                TimerValues = new List<DpiTimerConfigData>()
            };

            int ix;
            // Null entries pad the list so this timer lands at index TimerInstance minus one; for
            // instance 3 the list is null, null, then the value at index 2, and for instance 0 or
            // 1 no padding is added.
            for (ix = 1; ix < Owner.TimerInstance; ix++)
            {
                timeConfigData.TimerValues.Add(null);
            }

            timeConfigData.TimerValues.Add(new DpiTimerConfigData()
                                            {
                                                Day = data.Value_Data.Day,
                                                Hour = data.Value_Data.Hour,
                                                Millisecond = data.Value_Data.Millisecond,
                                                Minute = data.Value_Data.Minute,
                                                Month = data.Value_Data.Month,
                                                Second = data.Value_Data.Second,
                                                Year = data.Value_Data.Year
                                            });

            timeConfigData.UpdateMelvizaData(Owner.Owner, true);
            return timeConfigData;
        }


        #endregion
    }

    internal class ValueUserToken
    {
        /// <summary>
        /// Pairs a caller token with the timer value object that issued the read.
        /// </summary>
        public ValueUserToken(object token, IDpiTimerValue timerValue)
        {
            UserToken = token;
            TimerValue = timerValue;
        }

        public object UserToken { get; private set; }
        public IDpiTimerValue TimerValue { get; private set; }
    }
}
