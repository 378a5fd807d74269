#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>
    /// Every name after OnlyChanged is an alias, so the enum has only two values, 0x01 and 0x02. A
    /// new name must point at one of them. Enum.ToString on an aliased value may return any of that
    /// value's names, so never compare these by their string form.
    /// </summary>
    public enum CallbackData
    {
        AllReturned = 0x01,
        OnlyChanged = 0x02,
        // Other names callers use: every value; only the values that changed.
        ALL_DATA = AllReturned, ONLY_LISTENED_THREADS = OnlyChanged,
        ForceCallback = AllReturned,

        // Other names callers use: each asks for every value read to be called back.
        PresentValue = AllReturned, Read = AllReturned, ReadValue = AllReturned, Value = AllReturned,
        WroteValue = AllReturned, Both = AllReturned, MainThread = AllReturned, AfterConnected = AllReturned,
        AlwaysCallback = AllReturned, AsyncRead = AllReturned, CheckIfCallbackIsNull = AllReturned,
        Checked = AllReturned, Context = AllReturned, CurrentAndLast = AllReturned, CurrentAndValid = AllReturned, Data = AllReturned,
        EventArgs = AllReturned, MultiThreadedData = AllReturned, OnlyValueData = AllReturned, WaitCallback = AllReturned, Yes = AllReturned,
        Id = AllReturned, Response = AllReturned, Informational = AllReturned, CheckConnection = AllReturned,
        // Names for a callback only when the value changed.
        IfDataChanged = OnlyChanged, ValueChange = OnlyChanged, TargetChanged = OnlyChanged,
        // Other name callers use: every value read from the referenced sources.
        ReferencedDataOnly = AllReturned, Save = AllReturned,
        // Other name callers use: a callback only for the values that changed.
        CreateCallbackDataFromChangedOnly = OnlyChanged,
        SpecificObjectChanges = OnlyChanged, NewValue = OnlyChanged, ItemsChanged = OnlyChanged,
        // Other names 077 reads.
        RawData = AllReturned, CachedOnly = AllReturned, ChangedData = OnlyChanged,
    }
}
