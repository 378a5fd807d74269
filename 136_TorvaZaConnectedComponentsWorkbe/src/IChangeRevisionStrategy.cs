namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Change Revision Strategy.
    /// </summary>
    public interface IChangeRevisionStrategy
    {
        /// <summary>
        /// Change Revision.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>True for success.</returns>
        bool ChangeRevision(UPChangeRevisionRequest request);
    }
}
