using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary> An enumerated parameter instance: each value it takes has a name.</summary>
    public interface IDpiParameterInstanceEnum : IDpiParameterInstance, IDpiBasicParameterItemEnum
    {
    }
}
