namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Change revision strategy entity.
    /// </summary>
    public interface IUPChangeRevisionStrategyEntity
    {
        /// <summary>
        /// Gets the condition.
        /// </summary>
        IChangeRevisionStrategySelectCondition Condition
        {
            // The condition decides whether Strategy applies to a module, given its vendor and
            // physical IDs.
            get;
        }

        /// <summary>
        /// Gets the strategy.
        /// </summary>
        IChangeRevisionStrategy Strategy
        {
            get;
        }
    }
}
