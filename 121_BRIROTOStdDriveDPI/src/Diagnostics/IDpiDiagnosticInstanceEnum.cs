using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary> An enumerated diagnostic item: each value it takes has a name.</summary>
    public interface IDpiDiagnosticInstanceEnum : IDpiDiagnosticInstance, IDpiBasicParameterItemEnum
    {
    }

    /// <summary> A bit enumeration diagnostic item: each bit has a name.</summary>
    public interface IDpiDiagnosticInstanceBit : IDpiDiagnosticInstance, IDpiBasicParameterItemBit
    {
    }
}
