/*
 * Reads and writes a device's custom time zone settings, the standard and daylight bias, month,
 * week, day and time, through the owner's translator, and turns a value into configuration data
 * for saving. Reads and writes follow one pattern: the caller's token and callback travel inside
 * an UpdateToken, the callback unwraps them, an Interpret method wraps a successful raw response
 * as timestamped data, and ReadHandled or WriteHandled in the base class completes the request.
 * Assigning a differing value to LastRead marks the owner's node dirty. TryParse ignores its text
 * and returns the last read value, and Validate accepts any data unchanged.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;


namespace BRIROTO.StdDrive.DPI.Time
{
    internal class DpiCustomTimeZoneData : BasicReadWrite<DpiTimeZoneData>, IDpiCustomTimeZoneData
    {
        #region Private Members

        /// <summary>
        /// Supplies the translator, port number, virtual-device flag and the node whose dirty flag
        /// is set on change.
        /// </summary>
        private readonly DpiTime m_owner;

        #endregion
        #region Constructors

        public DpiCustomTimeZoneData(DpiTime owner)
            : base(owner)
        {
            m_owner = owner;
        }

        #endregion
        #region Public Methods

        public IDpiTime Owner
        {
            get { return m_owner; }
        }

        protected override KindredData<DpiTimeZoneData> GetFullData(DpiTimeZoneData data, DateTime timeStamp)
        {
            // Unlike many values, the data is stored with its timestamp only and no text form.
            return new KindredData<DpiTimeZoneData>(timeStamp, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken,
                                          Response<KindredData<DpiTimeZoneData>> callback)
        {
            m_owner.Translator.ReadCustomTimeZoneData(m_owner.Port.Number, m_owner.IsVirtualDevice,
                                                      new UpdateToken<DpiTimeZoneData>(userToken, callback),
                                                      priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiTimeZoneData> response)
        {
            UpdateToken<DpiTimeZoneData> tokenInfo =
                (UpdateToken<DpiTimeZoneData>)response.UserToken;
            ReadHandled(InterpretRead(tokenInfo.UserToken, response), tokenInfo.Callback);
        }

        private ResponseMessage<KindredData<DpiTimeZoneData>> InterpretRead(object userToken,
                                                                            ResponseMessage<DpiTimeZoneData> response)
        {
            ResponseMessage<KindredData<DpiTimeZoneData>> interpretedResponse =
                new ResponseMessage<KindredData<DpiTimeZoneData>>(response);
            interpretedResponse.UserToken = userToken;
            // On failure ResponseData stays unset and, unlike the write path, no error header is
            // added.
            if (response.ResultInfo.IsSuccess)
            {
                interpretedResponse.ResponseData = GetFullData(response.ResponseData, 
                                                               response.ReceiveTimeStamp);
            }
            return interpretedResponse;
        }

        protected override void AsyncWrite(DpiTimeZoneData data, MessagePriority priority, object userToken,
                                           Response<KindredData<DpiTimeZoneData>> callback)
        {
            m_owner.Translator.WriteCustomTimeZoneData(m_owner.Port.Number, m_owner.IsVirtualDevice, data,
                                                       new UpdateToken<DpiTimeZoneData>(userToken, callback),
                                                       priority, WriteCallback);
        }

        private void WriteCallback(ResponseMessage<DpiTimeZoneData> response)
        {
            UpdateToken<DpiTimeZoneData> tokenInfo =
                (UpdateToken<DpiTimeZoneData>)response.UserToken;
            WriteHandled(InterpretWrite(tokenInfo.UserToken, response), tokenInfo.Callback);
        }

        private ResponseMessage<KindredData<DpiTimeZoneData>> InterpretWrite(object userToken,
            ResponseMessage<DpiTimeZoneData> response)
        {
            ResponseMessage<KindredData<DpiTimeZoneData>> interpretedResponse =
                new ResponseMessage<KindredData<DpiTimeZoneData>>(response);
            interpretedResponse.UserToken = userToken;
            // A successful write is turned into timestamped data from the data the device response
            // carries.
            if (response.ResultInfo.IsSuccess)
            {
                interpretedResponse.ResponseData = GetFullData(response.ResponseData,
                                                               response.ReceiveTimeStamp);
            }
            else
            {
                // On failure ResponseData stays unset and the header gets this fixed text.
                interpretedResponse.ResultInfo.ErrorMessage.Header = "Can't set parameter instance number.";
            }
            return interpretedResponse;
        }

        public override ResultInfo TryParse(string strData, out KindredData<DpiTimeZoneData> data)
        {
            // strData is never read; the result is LastRead's current value stamped with the
            // current UTC time, and success is always reported.
            data = GetFullData(LastRead, DateTime.UtcNow); 
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<DpiTimeZoneData> Validate(DpiTimeZoneData data)
        {
            // No checks are made: every value, including null, comes back wrapped as it was given.
            return new ValidateResponse<DpiTimeZoneData>(data);
        }

        public override KindredData<DpiTimeZoneData> LastRead
        {
            get { return base.LastRead;}
            protected set
            {
                // The static Equals also copes with a null stored or new value; the dirty flag is
                // set outside the lock, before the store.
                if (!Equals(LastRead.Value_Data, (DpiTimeZoneData)value))
                {
                    // IsDirty is only ever raised here, never cleared, and an equal value leaves
                    // it as it was.
                    Owner.Node.IsDirty = true;
                }

                lock (this)
                {
                    base.LastRead = value;
                }
            }
        }

        /// <summary>
        /// A helper function used to set the last read 
        /// correctly at device files read time.
        /// </summary>
        internal void SetLastRead(DpiTimeZoneData value, DateTime timeStamp)
        {
            // Goes through the overriding setter, so loading a value that differs from the current
            // one also marks the node dirty.
            LastRead = GetFullData(value, timeStamp);
        }

        public object SaveValueAsConfigData(KindredData d)
        {
            // The cast expects the time zone data type; any other KindredData throws
            // InvalidCastException.
            KindredData<DpiTimeZoneData> ftd = (KindredData<DpiTimeZoneData>)d;
            
            // All fourteen time zone fields are copied one to one into the config object; a field
            // added to the data type must be added here too or it is not saved.
            DpiTimeConfigData data = new DpiTimeConfigData
            {
                CustomTimeZoneData = new DpiTimeZoneConfigData
                {
                    DaylightBias = ftd.Value_Data.DaylightBias,
                    DaylightDayOfWeek = ftd.Value_Data.DaylightDayOfWeek,
                    DaylightHour = ftd.Value_Data.DaylightHour,
                    DaylightMinute = ftd.Value_Data.DaylightMinute,
                    DaylightMonth = ftd.Value_Data.DaylightMonth,
                    DaylightSecond = ftd.Value_Data.DaylightSecond,
                    DaylightWeek = ftd.Value_Data.DaylightWeek,
                    StandardBias = ftd.Value_Data.StandardBias,
                    StandardDayOfWeek = ftd.Value_Data.StandardDayOfWeek,
                    StandardHour = ftd.Value_Data.StandardHour,
                    StandardMinute = ftd.Value_Data.StandardMinute,
                    StandardMonth = ftd.Value_Data.StandardMonth,
                    StandardSecond = ftd.Value_Data.StandardSecond,
                    StandardWeek = ftd.Value_Data.StandardWeek
                }
            };
            // Called only after every field is filled, with this object's owner and true, before
            // the data is returned.
            data.UpdateMelvizaData(Owner, true); 
            return data;
        }

        #endregion
    }
}
