namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Provides an interface to get project config file.
    /// </summary>
    public interface IProjectFileOperation
    {
        /// <summary>
        /// Get the full path of the project config file.
        /// </summary>
        /// <param name="fileName">Config file name</param>
        /// <returns>Config file full path,if DwlOrder.txt is not exist return Null.</returns>
        string GetSpecificProjectFile(string fileName);
    }
}
