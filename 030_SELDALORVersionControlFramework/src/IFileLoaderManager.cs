/*
 * Contract for resolving a file loader from a version string.
 */
namespace SELDALOR.VersionControlFramework
{
    public interface IFileLoaderManager
    {
        IFileLoader GetFileLoader(string loaderVersion);
    }
}
