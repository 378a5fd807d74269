#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>
    /// The enum has only two values, 0x01 and 0x02, and every further name is an alias of one of
    /// them. ToString may return any alias, so compare values, not names.
    /// </summary>
    public enum CallbackFrequency
    {
        AtRate = 0x01, 
        ASAP = 0x02,
        // Other name callers use: once every interval.
        EVERYTIME = AtRate, EveryTime = AtRate, Each = AtRate,
        Reporting = AtRate,

        // Other names callers use: once each interval.
        EveryInterval = AtRate, HalfOfTimeout = AtRate,
        // Other names callers use: as soon as values arrive.
        Always = ASAP, CallbackImmediatelyAndOnce = ASAP, ChangesOnly = ASAP, FirstAndChanges = ASAP, IfValueChanges = ASAP,
        SkipTimedEvents = ASAP, UpdateOnlyIfDataAvailable = ASAP,
        // Other name callers use: once every update interval.
        EveryUpdate = AtRate,
        // Other name callers use: a read is called back as soon as its value changes.
        ReadOnlyOnChange = ASAP,
        AllChanges = ASAP,
        // Other names 077 reads.
        FrequencyBased = AtRate, AnyChange = ASAP,
    };
}
