using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// One domain's value of a parameter. It can be read, written, stored in configuration, graphed
    /// and trended.
    /// </summary>
    public interface IDpiBasicParameterValue : IReadableValue<DpiParameterData>, IWritableValue<DpiParameterData>, IConfigValue, IGraphableReal, IGraphableInteger, ITrendable
    {
        /// <summary>
        /// This object owns continuous synchronous polling objects.
        /// </summary>
        IDpiBasicParameterItem Owner { get; }
    }
}
