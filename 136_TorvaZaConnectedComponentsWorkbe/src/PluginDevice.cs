namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Enumeration for Plugin device constants
    /// </summary>
    public enum PluginDevice : ushort
    {
        /// <summary>
        /// IF2
        /// </summary>
        IF2 = 96,

        /// <summary>
        /// IF4
        /// </summary>
        IF4 = 98,

        /// <summary>
        /// OF2
        /// </summary>
        OF2 = 100,

        /// <summary>
        /// TC2
        /// </summary>
        TC2 = 102,

        /// <summary>
        /// RTD2
        /// </summary>
        RTD2 = 104,

        /// <summary>
        /// Trimpot 6 Channels
        /// </summary>
        Trimpot6 = 72
    }
}
