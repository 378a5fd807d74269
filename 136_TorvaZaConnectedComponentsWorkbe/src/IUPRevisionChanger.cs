namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// IUPRevisionChanger
    /// </summary>
    public interface IUPRevisionChanger
    {
        /// <summary>
        /// Change Revision
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>True for success.</returns>
        bool ChangeRevision(UPChangeRevisionRequest request);

        /// <summary>
        /// Is Support.
        /// </summary>
        /// <param name="venderID">VenderID.</param>
        /// <param name="physicalID">PhysicalID.</param>
        /// <returns>True for support.</returns>
        bool IsSupport(ushort venderID, ushort physicalID);
    }
}
