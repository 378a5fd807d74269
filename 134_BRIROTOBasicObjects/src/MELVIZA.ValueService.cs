using System;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    /// <summary>
    /// Lower numbers are more urgent. Critical is 0.
    /// </summary>
    public enum MessagePriority
    {
        Critical = 0,
        High,
        Normal
    }

    /// <summary>
    /// InternalOnly sits between refusing work and full operation.
    /// </summary>
    public enum CanWork : uint
    {
        UnableToWork = 0,
        InternalOnly = 1,
        DoWork = 2,
    }

    public delegate void OnlineConnStatusCallBack(ConnectionStatusMessage message);

    public delegate void OnlineResponse(OnlineResponseMessage message);

    public delegate void Response(ResponseMessage message);

    public delegate void Response<TData>(ResponseMessage<TData> message);

    public delegate ResultInfo ResultInfoHandler(object sender, EventArgs e);


    public interface IGraphableReal : ITrendable
    {
        string GetPrintedValue(double value);
    }

    public interface IGraphableInteger : ITrendable
    {
        string GetPrintedValue(decimal value);
    }

    /// <summary>
    /// Value that can be read either asynchronously through a callback or synchronously with a
    /// ResponseMessage.
    /// </summary>
    public interface IReadableValue : IChangingValue
    {
        void BeginRead(MessagePriority priority, object userToken, Response callback);
        ResponseMessage SynchronousRead(MessagePriority priority);
        CanWorkResult CanRead();
    }

    public interface IReadableValue<TData> : IReadableValue, IChangingValue<TData> 
    {
        void BeginRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        ResponseMessage<KindredData<TData>> SynchronousRead(MessagePriority priority);
    }

    /// <summary>
    /// Writes go through TryParse, then Validate, then BeginWrite or SynchronousWrite.
    /// </summary>
    public interface IWritableValue<TData> : IUpdateValue
    {
        ResultInfo TryParse(string strData, out KindredData<TData> data);
        ValidateResponse<TData> Validate(TData data);

        void BeginWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, MessagePriority priority);
        CanWorkResult CanWrite();
    }

    public enum ValidateResult
    {
        Valid,
        UnableToParse,
        BeyondMaximum,
        BeyondMinimum,
        InvalidValue,
    }

    public enum CommStatusChange
    {
        CommLoss,
        CommReestablish
    };
}
