/*
 * Combined access values are sums of reading 1, writing 2 and hidden 4, so all three give 7.
 */
namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>
    /// AccessTypeEnum
    /// </summary>
    public enum AccessTypeEnum
    {
        MvDE_Reading = 1,
        MvDE_Writing = 2,
        MvDE_ReadingWriting = 3,
        MvDE_Hidden = 4,
        MvDE_ReadingHidden = 5,
        MvDE_WritingHidden = 6,
        MvDE_ReadingWritingHidden = 7,
    }
}
