/*
 * Writes a one-byte process command to a DPI process display through the owner's translator.
 * AsyncWrite wraps the caller's token and callback in an UpdateToken, WriteCallback unwraps them
 * when the reply comes, and InterpretWrite turns the reply into a time-stamped KindredData before
 * WriteHandled passes it on. Text input goes through TryParse, and Validate accepts every byte.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using log4net;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    class DpiProcessCommand : BasicWritableValue<byte>, IDpiProcessCommand
    {
        internal DpiProcessDisplay m_owner;

        public DpiProcessCommand( DpiProcessDisplay owner ) : base( owner )
        {
            m_owner = owner;
        }

        public IDpiProcessDisplay Owner { get { return m_owner; } }

        protected override void AsyncWrite(byte data, MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            // The owner's port number and virtual-device flag choose the target device.
            m_owner.Translator.WriteProcessCommand(m_owner.Port.Number,
                                                   m_owner.IsVirtualDevice,
                                                   data,
                                                   new UpdateToken<byte>(userToken, callback),
                                                   priority,
                                                   WriteCallback);
        }

        private void WriteCallback(ResponseMessage<byte> response)
        {
            // The cast expects the UpdateToken built in AsyncWrite to come back as the response's
            // user token.
            var updateToken = (UpdateToken<byte>)response.UserToken;
            WriteHandled(InterpretWrite( updateToken.UserToken, response ), updateToken.Callback);
        }

        ResponseMessage<KindredData<byte>> InterpretWrite(object userToken, ResponseMessage<byte> response)
        {
            // The new message is built from the translator's response; the caller's original token
            // is restored on it.
            ResponseMessage<KindredData<byte>> kindredResponse = new ResponseMessage<KindredData<byte>>(response);
            kindredResponse.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
            {
                kindredResponse.ResponseData = GetFullData( response.ResponseData, response.ReceiveTimeStamp );
            }
            else
            {
                // On failure only the error header is set, and ResponseData stays unset.
                kindredResponse.ResultInfo.ErrorMessage.Header = "Can't set process command";
            }
            return kindredResponse;
        }


        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            return new KindredData<byte>(timeStamp, data);
        }

        public override ResultInfo TryParse(string strData, out KindredData<byte> data)
        {
            byte value;
            // byte.TryParse accepts 0 to 255 only: "300" or "-1" fail, which leaves data null and
            // returns an error result.
            if (byte.TryParse(strData, out value))
            {
                data = GetFullData(value, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            data = null;
            return new ResultInfo( new ResultInfoErrorText());
        }

        public override ValidateResponse<byte> Validate(byte data)
        {
            // No range check: every byte is a valid command here.
            return new ValidateResponse<byte>(data);
        }
    }
}
