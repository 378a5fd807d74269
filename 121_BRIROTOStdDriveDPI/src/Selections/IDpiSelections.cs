namespace BRIROTO.StdDrive.DPI.Selections
{
    /// <summary> The selections module of a DPI device.</summary>
    public interface IDpiSelections : IDpiModuleData
    {
    }
}
