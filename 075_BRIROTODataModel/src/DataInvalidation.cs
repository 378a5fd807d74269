#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>
    /// The enum has only two values, 0x01 and 0x02, and every other name aliases one of them.
    /// CurrentAndLast and Yes also exist in CallbackData with another meaning. The same name in the
    /// two enums is a different type, and the two are not interchangeable.
    /// </summary>
    public enum DataInvalidation
    {
        AfterIntervalTick = 0x01, 
        AfterHalfPreviousInterval = 0x02, 
        // Other name callers use: invalidate on the interval tick only.
        INVALIDATE_ONLY = AfterIntervalTick,
        // Other name callers use: data read half an interval before the tick still counts.
        SoftInvalidation = AfterHalfPreviousInterval,

        // Other names callers use: data read before the interval tick is stale.
        CurrentAndLast = AfterIntervalTick, Expired = AfterIntervalTick, HardReadWrite = AfterIntervalTick,
        InvalidateOnGetReadRequest = AfterIntervalTick, Invalidates = AfterIntervalTick, OnByDataInvalidation = AfterIntervalTick,
        OnWriteComplete = AfterIntervalTick, Parameter = AfterIntervalTick, Yes = AfterIntervalTick,
        // Other name callers use: the referenced data is checked at each interval tick.
        ReferencedDataCheck = AfterIntervalTick,
        // Other name callers use: data read within half an interval is taken from the cache.
        UseCache = AfterHalfPreviousInterval,
        // Other name callers use: every value is invalidated at the interval tick.
        All = AfterIntervalTick,
        // Other name callers use: the current value is read at each interval tick.
        ReadCurrent = AfterIntervalTick, Main = AfterIntervalTick,
        // Other names 077 reads.
        MarkedInvalid = AfterIntervalTick, InvalidateCache = AfterIntervalTick, OfflineOnlyInvalidData = AfterHalfPreviousInterval,
    };
}
