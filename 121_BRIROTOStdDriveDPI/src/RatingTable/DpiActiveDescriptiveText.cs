using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
    /// <summary>
    /// A basic readable value.
    /// </summary>
    /// <remarks>
    /// It is any implimentation of IReadableValue by default.
    /// </remarks>
    internal class DpiActiveDescriptiveText : BasicReadableValue<string>, IDpiActiveDescriptiveText
    {
        /// <summary>
        /// A straight cast version of the base owner.
        /// </summary>
        private DpiRatingTable m_owner;
        /// <summary>
        /// The owner of this value.
        /// </summary>
        public IDpiRatingTable Owner { get { return m_owner; } }

        /// <summary>
        /// A method to set the Lastread object from external code.
        /// </summary>
        internal void SetLastRead(KindredData<string> lastRead)
        {
            // This lets owner code seed the value without a device read.
            LastRead = lastRead;
        }
        /// <summary>
        /// The Basic Data Value constructor.  For plugin assemblies from within
        /// the project DLL
        /// </summary>
        /// <param name="owner">Data Manager object from the service.</param>
        public DpiActiveDescriptiveText(DpiRatingTable owner)
            : base(owner)
        {
            // Kept as the concrete rating table type, for access to Translator and Port.
            m_owner = owner;
        }
        /// <summary>
        /// Callback for gathering the data object from the value.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
        {
            // A null string from the device would throw at ToString.
            return new KindredData<string>(timeStamp, data, data.ToString());
        }
        /// <summary>
        /// Read data from the drive.
        /// Assynchronous version.  Queues a read operation.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
        {
            // The callback unwraps the UpdateToken built here.
            m_owner.Translator.ReadActiveDescriptiveText(m_owner.Port.Number,
                m_owner.IsVirtualDevice, new UpdateToken<string>(userToken, callback), priority,
                new Response<string>(ReadCallback));
        }
        /// <summary>
        /// A wrapper for callback so the correct signature will be passed down
        /// </summary>
        /// <param name="response"></param>
        private void ReadCallback(ResponseMessage<string> response)
        {
            // The cast assumes only the UpdateToken made in AsyncRead comes back.
            var token = (UpdateToken<string>)response.UserToken;
            var finalResponse = new ResponseMessage<KindredData<string>>(response);
            finalResponse.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                // The descriptive text is stored exactly as received, with no trimming.
                finalResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Only the header is replaced; the rest of the error is kept.
                finalResponse.ResultInfo.ErrorMessage.Header = Resources.CantReadActiveDescriptiveText_Header;
            }
            base.ReadHandled(finalResponse, token.Callback);
        }
    }
}
