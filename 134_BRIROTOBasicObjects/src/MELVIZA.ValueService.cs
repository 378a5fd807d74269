/*
 * Declares the shared terms for reading and writing device values: priority levels, whether work
 * can go ahead, validation outcomes and kinds of connection change, plus callback delegates and
 * the readable, writable and graphable value interfaces. Each enum has a few distinct numbers and
 * many more names that equal one of them, so any of those names compares equal to its base value.
 * Reads and writes each come in two shapes. A Begin call takes a user token and a Response
 * callback. A Synchronous call returns the ResponseMessage directly. Each is paired with a Can
 * check.
 */
using System;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    /// <summary>
    /// Only four distinct numbers exist, Critical 0 through Low 3, so a smaller value means more
    /// urgent work; every later member equals one of those four. Because names share values,
    /// ToString on a value returns one of the names that carry it, not necessarily the one written,
    /// and a switch cannot list two names of the same value as separate cases.
    /// </summary>
    public enum MessagePriority
    {
        Critical = 0,
        High,
        Normal,

        /// <summary>
        /// Less urgent than Normal: polling and background reads.
        /// </summary>
        Low,

        // Other names callers use for the levels above.
        Immediate = Critical,
        Now = Critical,
        Urgent = Critical,
        Highest = Critical,
        VeryHigh = Critical,
        Synchronous = Critical,
        SynchronousRequest = Critical,
        AboveNormal = High,
        HighPriority = High,
        HighExpediteUi = High,
        UiResponsive = High,
        GUI = High,
        User = High,
        UserInitiatedIO = High,
        OperatorInitiated = High,
        TuningOperator = High,
        Command = High,
        CommandRequest = High,
        Default = Normal,
        NORMAL = Normal,
        Medium = Normal,
        MediumPriority = Normal,
        Moderate = Normal,
        Priority2 = Normal,
        At_Or_Higher = Normal,
        Configuration = Normal,
        Initialization = Normal,
        Loading = Normal,
        Subscription = Normal,
        Status = Normal,
        Encapsulation = Normal,
        FromDeviceRetry = Normal,
        ScheduledAccess = Normal,
        System = Normal,
        Message = Normal,
        RuntimeRead = Normal,
        ValueRead = Normal,
        LOW = Low,
        MedLow = Low,
        LowPriority_2 = Low,
        Polled = Low,
        Idle = Low,
        Background = Low,
        BackgroundLowBandwidth = Low
    }

    /// <summary>
    /// Backed by uint with three distinct values; UnableToWork is 0, so default(CanWork) and an
    /// unset field mean no work is possible. A test such as value == CanWork.Yes also holds for
    /// DoWork, Online and the others, since all of them are 2.
    /// </summary>
    public enum CanWork : uint
    {
        UnableToWork = 0,
        InternalOnly = 1,
        DoWork = 2,

        // Other names callers use: DoWork goes to the device, InternalOnly answers from what is held.
        Yes = DoWork,
        True = DoWork,
        OK = DoWork,
        Possible = DoWork,
        ReadWriteAllowed = DoWork,
        Online = DoWork,
        OnLine = DoWork,
        OnlineOnly = DoWork,
        Asynchronous = DoWork,
        Asynchronously = DoWork,
        AsynchronousOnly = DoWork,
        Communicating = DoWork,
        WithoutInterruption = DoWork,
        Synchronous = InternalOnly,
        Work = InternalOnly, // DSI fault commands: a write that would only be held, refused as needing online
        Synchronously = InternalOnly,
        SynchronousOnly = InternalOnly,
        WithLastData = InternalOnly,
        Limited = InternalOnly,
        Warning = InternalOnly,
        Offline = InternalOnly,
        OfflineOnly = InternalOnly,
        OfflineCanDo = InternalOnly,
        WithConnectionOffline = InternalOnly,
        OfflineCommunication = InternalOnly,
        No = UnableToWork,
        False = UnableToWork,
        NeedOnline = UnableToWork,
        NeedsRealData = UnableToWork,
        NoOffline = UnableToWork,
        CommunicationError = UnableToWork,
        HardError = UnableToWork,
        TimedOut = UnableToWork,
    }

    public delegate void OnlineConnStatusCallBack(ConnectionStatusMessage message);

    public delegate void OnlineResponse(OnlineResponseMessage message);

    /// <summary>
    /// The non-generic Response receives an untyped ResponseMessage, while Response&lt;TData&gt;
    /// receives a typed one; BeginRead and BeginWrite below take one or the other.
    /// </summary>
    public delegate void Response(ResponseMessage message);

    public delegate void Response<TData>(ResponseMessage<TData> message);

    /// <summary>
    /// Unlike the other delegates this one returns a value: an event-style handler that hands back
    /// a ResultInfo.
    /// </summary>
    public delegate ResultInfo ResultInfoHandler(object sender, EventArgs e);


    /// <summary>
    /// Graphable values format numbers of their own kind: double here for real graphs, decimal
    /// below for integer graphs, the same two overloads IKindredHelper offers.
    /// </summary>
    public interface IGraphableReal : ITrendable
    {
        string GetPrintedValue(double value);
    }

    public interface IGraphableInteger : ITrendable
    {
        string GetPrintedValue(decimal value);
    }

    /// <summary>
    /// BeginRead takes a user token and a callback for the result, SynchronousRead returns the
    /// ResponseMessage itself, and CanRead reports through a CanWorkResult whether a read can be
    /// made.
    /// </summary>
    public interface IReadableValue : IChangingValue
    {
        void BeginRead(MessagePriority priority, object userToken, Response callback);
        ResponseMessage SynchronousRead(MessagePriority priority);
        CanWorkResult CanRead();
    }

    /// <summary>
    /// Adds typed overloads. BeginRead differs from the base one by its callback type.
    /// SynchronousRead differs only in its return type, so a class implementing both interfaces
    /// must implement at least one SynchronousRead explicitly.
    /// </summary>
    public interface IReadableValue<TData> : IReadableValue, IChangingValue<TData> 
    {
        void BeginRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        ResponseMessage<KindredData<TData>> SynchronousRead(MessagePriority priority);
    }

    /// <summary>
    /// TryParse turns entered text into KindredData and returns a ResultInfo for the parse,
    /// Validate checks a typed value, and BeginWrite or SynchronousWrite sends it; the interface
    /// derives from IUpdateValue rather than IReadableValue, so a writable value need not be
    /// readable.
    /// </summary>
    public interface IWritableValue<TData> : IUpdateValue
    {
        ResultInfo TryParse(string strData, out KindredData<TData> data);
        ValidateResponse<TData> Validate(TData data);

        void BeginWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, MessagePriority priority);
        CanWorkResult CanWrite();
    }

    /// <summary>
    /// Valid is 0 and so the default; Warning and IsNotValidated are separate values, so a test for
    /// == Valid rejects both. Every later member reuses one of the seven distinct values, for
    /// example OutOfRange equals InvalidValue, not BeyondMaximum or BeyondMinimum.
    /// </summary>
    public enum ValidateResult
    {
        Valid,
        UnableToParse,
        BeyondMaximum,
        BeyondMinimum,
        InvalidValue,

        /// <summary>
        /// Accepted with a remark; still not Valid.
        /// </summary>
        Warning,

        /// <summary>
        /// No validation was made.
        /// </summary>
        IsNotValidated,

        // Other names callers use for the results above.
        AboveMaximum = BeyondMaximum,
        Above_Range = BeyondMaximum,
        BeyondMax = BeyondMaximum,
        CorrectableMax = BeyondMaximum,
        ErrorIsMax = BeyondMaximum,
        IsAboveMaximum = BeyondMaximum,
        Max = BeyondMaximum,
        Maximum = BeyondMaximum,
        Over = BeyondMaximum,
        Rejected_AboveMax_Client = BeyondMaximum,
        BelowMinimum = BeyondMinimum,
        Below_Range = BeyondMinimum,
        BeyondMin = BeyondMinimum,
        CorrectableMin = BeyondMinimum,
        ErrorIsMin = BeyondMinimum,
        IsBelowMinimum = BeyondMinimum,
        Min = BeyondMinimum,
        Minimum = BeyondMinimum,
        Under = BeyondMinimum,
        Rejected_BelowMin_Client = BeyondMinimum,
        Rejected_InvalidType_Client = UnableToParse,
        Error = InvalidValue,
        Invalid = InvalidValue,
        InvalidData = InvalidValue,
        DataInvalid = InvalidValue,
        Failed = InvalidValue,
        Failure = InvalidValue,
        FatalError = InvalidValue,
        FailCompare = InvalidValue,
        FailInvalidValue = InvalidValue,
        Illegal = InvalidValue,
        Error_Illegal = InvalidValue,
        Incompatible = InvalidValue,
        NOK_InvalidValue = InvalidValue,
        NotComplaint = InvalidValue,
        OutOfRange = InvalidValue,
        OutOfRangeValue = InvalidValue,
        PathIllegalChars = InvalidValue,
        Unacceptable = InvalidValue,
        ValidationErrorValue = InvalidValue,
        ValidationFailed = InvalidValue,
        ErrorTerm = InvalidValue,
        FileNotFound = InvalidValue,
    }

    public enum CommStatusChange
    {
        CommLoss,
        CommReestablish
    };
}
