/*
 * Pairs a selection condition with the strategy that runs when that condition accepts a module's
 * vendor and physical ID.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    internal class UPChangeRevisionStrategyEntity : IUPChangeRevisionStrategyEntity
    {
        internal UPChangeRevisionStrategyEntity(IChangeRevisionStrategySelectCondition condition, IChangeRevisionStrategy strategy)
        {
            Condition = condition;
            Strategy = strategy;
        }

        public IChangeRevisionStrategySelectCondition Condition { get; private set; }

        public IChangeRevisionStrategy Strategy { get; private set; }
    }
}
