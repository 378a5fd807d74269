#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    public enum CallbackData
    {
        AllReturned = 0x01,
        OnlyChanged = 0x02,

        // Other names callers use: each asks for every value read to be called back.
        PresentValue = AllReturned, Read = AllReturned, ReadValue = AllReturned, Value = AllReturned,
        WroteValue = AllReturned, Both = AllReturned, MainThread = AllReturned, AfterConnected = AllReturned,
        AlwaysCallback = AllReturned, AsyncRead = AllReturned, CheckIfCallbackIsNull = AllReturned,
    }
}
