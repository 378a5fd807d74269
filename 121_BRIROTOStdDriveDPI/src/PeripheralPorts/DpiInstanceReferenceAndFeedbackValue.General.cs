/*
 * Gives one peripheral port instance a readable reference-and-feedback value, fetched
 * asynchronously through the owning port class's translator. AsyncRead wraps the caller's token
 * and callback in an UpdateToken and sends that as the translator's user token. ReadCallback
 * unwraps it, turns a successful reply into KindredData or labels a failure with the port instance
 * number, then passes the result and the original callback to base.ReadHandled.
 */
using System;
using System.Diagnostics;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    class DpiInstanceReferenceAndFeedbackValue : BasicReadableValue<ReferenceAndFeedbackInformation>, IDpiInstanceReferenceAndFeedbackValue
    {
        DpiPeripheralPortInstance m_owner;
        #region IDpiInstanceReferenceAndFeedbackValue implementation

        public IDpiPeripheralPortInstance Owner
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_owner;
            }
        }

        #endregion

        /// <summary>
        /// The base class receives the owner's port class, so both owner and its OwnerObject must
        /// already be set when this runs.
        /// </summary>
        public DpiInstanceReferenceAndFeedbackValue(DpiPeripheralPortInstance owner)
            : base(owner.OwnerObject)
        {
            m_owner = owner;
        }

        protected override KindredData<ReferenceAndFeedbackInformation> GetFullData(ReferenceAndFeedbackInformation data, DateTime timeStamp)
        {
            // The display text of the value is simply data.ToString(), and the reply's receive
            // timestamp becomes the data timestamp.
            return new KindredData<ReferenceAndFeedbackInformation>(
                timeStamp,
                data,
                data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<ReferenceAndFeedbackInformation>> callback)
        {            
            this.m_owner.OwnerObject.Translator.ReadInstanceReferenceAndFeedbackInformation(this.m_owner.PortInstance, new UpdateToken<ReferenceAndFeedbackInformation>(userToken, callback), priority,
                new Response<ReferenceAndFeedbackInformation>(ReadCallback));
        }

        private void ReadCallback(ResponseMessage<ReferenceAndFeedbackInformation> response)
        {
            // The cast holds because AsyncRead always sends an UpdateToken; any other user token
            // type here would throw InvalidCastException.
            UpdateToken<ReferenceAndFeedbackInformation> token = (UpdateToken<ReferenceAndFeedbackInformation>)response.UserToken;
            ResponseMessage<KindredData<ReferenceAndFeedbackInformation>> finalResponse = new ResponseMessage<KindredData<ReferenceAndFeedbackInformation>>(response);
            finalResponse.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                finalResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure no data is set, and the error header names the port instance, so for
                // instance 3 the resource text is formatted with 3.
                finalResponse.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadInstanceReferenceAndFeedbackInformation_Header, m_owner.PortInstance);
            }

            base.ReadHandled(finalResponse, token.Callback);
        }
    }
}
