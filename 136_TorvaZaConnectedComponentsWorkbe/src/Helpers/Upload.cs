namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>
    /// Type of controller data to upload
    /// </summary>
    public enum Upload
    {
        /// <summary>
        /// Upload Datalog
        /// </summary>
        Datalog,

        /// <summary>
        /// Upload Select Recipe
        /// </summary>
        Recipe
    }
}
