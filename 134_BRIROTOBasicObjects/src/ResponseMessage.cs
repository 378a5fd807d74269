using System;
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    /// <summary>
    /// A class for all communications not requiring a result, Ex: CommStatusChangeResult
    /// </summary>
    [DebuggerStepThrough]
    public class ResponseMessage : EventArgs
    {
        public ResponseMessage(object userToken, ResultInfo resultInfo, DateTime receiveTimeStamp)
        {
            UserToken = userToken;
            ResultInfo = resultInfo;
            ReceiveTimeStamp = receiveTimeStamp;
        }

        // The form 118 calls: a result with no user token.
        public ResponseMessage(ResultInfo resultInfo, DateTime responseTime = default(DateTime)) : this(null, resultInfo, responseTime) { }

        public ResultInfo ResultInfo { get; set; }
        public object UserToken { get; set; }

        /// <summary>
        /// Provides the time that the message was received, which is more accurate than the events time
        /// </summary>
        public DateTime ReceiveTimeStamp { get; set; }
    }
}
