#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    public enum CallbackFrequency
    {
        AtRate = 0x01, 
        ASAP = 0x02,
    };
}
