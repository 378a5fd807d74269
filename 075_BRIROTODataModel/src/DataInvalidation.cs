#region Using Directives

using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    public enum DataInvalidation
    {
        AfterIntervalTick = 0x01, 
        AfterHalfPreviousInterval = 0x02, 
    };
}
