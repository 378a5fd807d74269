/*
 * Changing value of a parameter item, graphable and trendable, linked back to the item that owns
 * it.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    public interface IDpiBasicParameterOnOffInfo<TData> : IChangingValue<TData>, IGraphableReal, IGraphableInteger, ITrendable
    {
        IDpiBasicParameterItem Owner { get; }
    }
}
