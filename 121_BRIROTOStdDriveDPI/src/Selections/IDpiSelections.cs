namespace BRIROTO.StdDrive.DPI.Selections
{
    /// <summary> The selections module of a DPI device.</summary>
    [System.Runtime.InteropServices.Guid(DpiSelections.IDpiSelectionsGuid)]
    public interface IDpiSelections : IDpiModuleData
    {
    }
}
