namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Change revision strategy condition.
    /// </summary>
    public interface IChangeRevisionStrategySelectCondition
    {
        /// <summary>
        /// Is suitable condition.
        /// </summary>
        /// <param name="venderID">Module's venderID.</param>
        /// <param name="physicalID">Module's physicalID.</param>
        /// <returns>True for condition is satisfied.</returns>
        bool IsSuitableCondition(ushort venderID, ushort physicalID);
    }
}
