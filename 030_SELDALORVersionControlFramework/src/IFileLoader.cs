namespace SELDALOR.VersionControlFramework
{
    /// <summary>
    /// Marker of a versioned file loader; FileLoaderExportAttribute exports a class under this
    /// contract and FileLoaderManager picks it by category and version.
    /// </summary>
    public interface IFileLoader
    {
    }
}
