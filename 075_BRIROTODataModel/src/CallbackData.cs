#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    public enum CallbackData
    {
        AllReturned = 0x01,
        OnlyChanged = 0x02,
    }
}
