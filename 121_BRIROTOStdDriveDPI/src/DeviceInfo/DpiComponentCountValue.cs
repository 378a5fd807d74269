/*
 * Reads the drive's component count as a single byte through the owner's Translator and keeps the
 * owner's component list in step with it. AsyncRead sends the request with the caller's token and
 * callback wrapped in an UpdateToken. ReadCallback unwraps it, InterpretRead turns the byte into
 * KindredData, and ReadHandled delivers it. Storing a LastRead then calls UpdateComponentList on
 * the owner with the new count.
 */
using System;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    internal class DpiComponentCountValue : BasicReadableValue<byte>, IDpiComponentCountValue
    {
        DpiDeviceInfoClass m_owner = null;
        
        public DpiComponentCountValue(DpiDeviceInfoClass owner)
            : base(owner)
        {
            m_owner = owner;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            m_owner.Translator.ReadNumberOfComponents(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<byte>(userToken, callback), priority,
                new Response<byte>(ReadCallback));
        }

        private void ReadCallback(ResponseMessage<byte> response)
        {
            UpdateToken<byte> userToken = (UpdateToken<byte>)response.UserToken;
            ReadHandled(InterpretRead(userToken.UserToken, response), userToken.Callback);
        }

        public IDpiDeviceInfoClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// Prints the plain decimal digits with no unit or formatting.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public DataUsage DataUsage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return DataUsage.Document; }
        }

        public IReadableValue ReadSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this; }
        }

        /// <summary>
        /// The setter is public here. Each assignment first stores the value and then asks the
        /// owner to rebuild its component list from the count, so the list follows every stored
        /// value.
        /// </summary>
        public override KindredData<byte> LastRead
        {
            get
            {
                return base.LastRead;
            }
            set
            {
                base.LastRead = value;  
                m_owner.UpdateComponentList((byte)value);
            }
        }

        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            // The count is kept both as text and as a decimal, so a count of 3 gives the string 3
            // and the number 3.
            return new KindredData<byte>(timeStamp, data, data.ToString(), (decimal)data);
        }

        /// <summary>
        /// On success the byte becomes KindredData stamped with its receive time. On failure no
        /// data is set and the error header is formatted with the port number.
        /// </summary>
        private ResponseMessage<KindredData<byte>> InterpretRead(object userToken, ResponseMessage<byte> response)
        {
            ResponseMessage<KindredData<byte>> retVal = new ResponseMessage<KindredData<byte>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                retVal.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetComponentCount_Header, m_owner.Port.Number);
            }
            return retVal;
        }
    }
}
