namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Tracks the connection and an exclusive permission that callers request before acting on the
    /// target and release afterward.
    /// </summary>
    public interface IConnectionManager
    {
        /// <summary>
        /// Gets whether or not we are connected to a Logix target.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Gets whether or not we have the connection permission.
        /// </summary>
        bool HasConnPermission { get; }

        /// <summary>
        /// Requests connection permission.
        /// </summary>
        bool RequestConnPermission();

        /// <summary>
        /// Releases connection permission.
        /// </summary>
        void ReleaseConnPermission();
    }
}
