/*
 * Gives one peripheral port instance a readable port-allocation value, fetched asynchronously
 * through the owning port class's translator. AsyncRead passes the caller's token and callback
 * inside an UpdateToken as the translator's user token. ReadCallback recovers them and either
 * builds KindredData from a successful reply or names the port instance in a failure header. It
 * then hands the result, with the original callback, to base.ReadHandled.
 */
using System;
using System.Diagnostics;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    class DpiPortAllocationValue : BasicReadableValue<PortAllocationRead>, IDpiPortAllocationValue
    {
        DpiPeripheralPortInstance m_owner;
        #region IDpiPortAllocationValue implementation

        public IDpiPeripheralPortInstance Owner
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_owner;
            }
        }

        #endregion

        public DpiPortAllocationValue(DpiPeripheralPortInstance owner)
            : base(owner.OwnerObject)
        {
            m_owner = owner;
        }

		protected override KindredData<PortAllocationRead> GetFullData(PortAllocationRead data, DateTime timeStamp)
        {
            // The value's text form is data.ToString(), stamped with the receive time of the
            // reply.
            return new KindredData<PortAllocationRead>(
                timeStamp,
                data,
                data.ToString());
        }

		protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<PortAllocationRead>> callback)
        {            
            this.m_owner.OwnerObject.Translator.ReadInstancePortAllocation(this.m_owner.PortInstance, new UpdateToken<PortAllocationRead>(userToken, callback), priority,
				new Response<PortAllocationRead>(ReadCallback));
        }

		private void ReadCallback(ResponseMessage<PortAllocationRead> response)
        {
			// The cast holds because AsyncRead always sends an UpdateToken; any other token type
			// would throw InvalidCastException.
			UpdateToken<PortAllocationRead> token = (UpdateToken<PortAllocationRead>)response.UserToken;
			ResponseMessage<KindredData<PortAllocationRead>> finalResponse = new ResponseMessage<KindredData<PortAllocationRead>>(response);
            // The caller's own token replaces the wrapper before the response goes back through
            // ReadHandled.
            finalResponse.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                finalResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
				// On failure ResponseData stays unset, and the header is formatted with the port
				// instance number.
				finalResponse.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadInstancePortAllocation_Header, m_owner.PortInstance);
            }

            base.ReadHandled(finalResponse, token.Callback);
        }

    }
}
