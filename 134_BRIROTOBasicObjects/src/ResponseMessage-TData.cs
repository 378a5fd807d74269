/*
 * A typed response that adds a ResponseData payload to ResponseMessage, with constructors for
 * success, failure, exception and rewrapping cases. It also defines ValidateResponse, whose
 * ResultInfo is typed as ValidateResultInfo. Constructors without a data argument leave
 * ResponseData at default(TData). Apart from the rewrapping one, those constructors stamp
 * DateTime.UtcNow, while constructors that take data use the timestamp they are given.
 */
using System;
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    [DebuggerStepThrough]
    public class ResponseMessage<TData> : ResponseMessage
    {
        #region Constructors

        /// <summary>
        /// A success with no user token; receiveTimeStamp is kept as given.
        /// </summary>
        public ResponseMessage(TData responseData, DateTime receiveTimeStamp)
            : base(null, ResultInfo.GetSuccessResult(), receiveTimeStamp)
        {
            ResponseData = responseData;
        }

        public ResponseMessage(object userToken, TData responseData, DateTime receiveTimeStamp)
            : base(userToken, ResultInfo.GetSuccessResult(), receiveTimeStamp)
        {
            ResponseData = responseData;
        }

        public ResponseMessage(ResultInfo resultInfo)
            : base(null, resultInfo, DateTime.UtcNow)
        {
            ResponseData = default(TData);
        }

        public ResponseMessage(object userToken, ResultInfo resultInfo)
            : base(userToken, resultInfo, DateTime.UtcNow)
        {
            ResponseData = default(TData);
        }

        /// <summary>
        /// Wraps the exception in an ExceptionResult instead of rethrowing it.
        /// </summary>
        public ResponseMessage(Exception e)
            : base(null, new ExceptionResult(e), DateTime.UtcNow)
        {
            ResponseData = default(TData);
        }

        public ResponseMessage(object userToken, Exception e)
            : base(userToken, new ExceptionResult(e), DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Keeps the message's token, result and timestamp but not its data, because an untyped
        /// message has none.
        /// </summary>
        public ResponseMessage(ResponseMessage message)
            : base(message.UserToken, message.ResultInfo, message.ReceiveTimeStamp)
        {
            ResponseData = default(TData);
        }

        public ResponseMessage(ResponseMessage message, TData successData)
            : base(message.UserToken, message.ResultInfo, message.ReceiveTimeStamp)
        {
            // The data is kept only when the wrapped result succeeded; for example, a failed
            // message with successData 5 yields default(TData).
            ResponseData = message.ResultInfo.IsSuccess ? successData : default(TData);
        }

        public ResponseMessage()
            : base(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow)
        {
            ResponseData = default(TData);
        }

        public ResponseMessage(object userToken, ResultInfo resultInfo, TData responseData, DateTime receiveTimeStamp)
            : base(userToken, resultInfo, receiveTimeStamp)
        {
            ResponseData = responseData;
        }

        /// <summary>
        /// Upcasts the payload: OtherData derives from TData, so a response with derived data
        /// becomes one with base data, keeping the same token, result, data and timestamp.
        /// </summary>
        public static ResponseMessage<TData> Copy<OtherData>(ResponseMessage<OtherData> message) where OtherData : TData
        {
            return new ResponseMessage<TData>(message.UserToken, message.ResultInfo, message.ResponseData, message.ReceiveTimeStamp);
        }

        #endregion

        public TData ResponseData { get; set; }
    }

    public class ValidateResponse<TData> : ResponseMessage<TData>
    {

        /// <summary>
        /// Success built with ValidateResultInfo.GetSuccessResult, so the ResultInfo property below
        /// reads back as a ValidateResultInfo rather than null.
        /// </summary>
        public ValidateResponse(TData data)
            : base(null, ValidateResultInfo.GetSuccessResult(), data, DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Uses the base constructor that takes only a result, so the data is default(TData).
        /// </summary>
        public ValidateResponse(ValidateResultInfo errorResult)
            : base(errorResult)
        {
        }

        public ValidateResponse(TData data, ValidateResultInfo result)
            : base(null, result, data, DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Hides the base property; reading it yields null if a result of another type was stored
        /// through a base reference.
        /// </summary>
        public new ValidateResultInfo ResultInfo
        {
            [DebuggerStepThrough]
            get => base.ResultInfo as ValidateResultInfo;
            [DebuggerStepThrough]
            set => base.ResultInfo = value;
        }
    }
}
