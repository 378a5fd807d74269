/*
 * Chooses and runs a revision-change strategy for a universal port module. Strategies sit in a
 * list sorted by priority key, and the first one whose condition accepts the vendor and physical
 * ID is used. The constructor registers only the default strategy, under the key int.MaxValue.
 * After a strategy runs, UPRevisionChanged is raised with the request. IsSupport answers
 * separately, by counting the module's elements in SuperTDB.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class UPRevisionChanger : IUPRevisionChanger
    {
        /// <summary>
        /// SortedList enumerates keys in ascending order, so a lower key is tried first. Any key
        /// added below int.MaxValue would be tried before the default.
        /// </summary>
        private SortedList<int, IUPChangeRevisionStrategyEntity> _changeRevisionStrategies = new SortedList<int, IUPChangeRevisionStrategyEntity>();

        public delegate void UPRevisionChangedHandler(object obj, UPRevisionChangedEventArg eventArg);
        public event UPRevisionChangedHandler UPRevisionChanged;

        private void OnUPRevisionChanged(UPChangeRevisionRequest request)
        {
            if (UPRevisionChanged != null)
            {
                UPRevisionChangedEventArg eventArg = new UPRevisionChangedEventArg(request);
                UPRevisionChanged(this, eventArg);
            }
        }

        internal UPRevisionChanger()
        {
            _changeRevisionStrategies.Add(int.MaxValue, GetDefalutChangeRevsionStrategyEntity());
        }

        private IUPChangeRevisionStrategyEntity GetDefalutChangeRevsionStrategyEntity()
        {
            return new UPChangeRevisionStrategyEntity(
                new DefaultChangeRevisionStrategySelectCondition(),
                new UPDefaultChangeRevisionStrategy()
            );
        }

        /// <summary>
        /// Returns false without raising the event when no condition matches. Otherwise the event
        /// fires after the strategy runs, whatever the strategy returned.
        /// </summary>
        public bool ChangeRevision(UPChangeRevisionRequest request)
        {
            bool retVal = false;
            IChangeRevisionStrategy changeRevisionStrategy = GetRightChangeRevsionStrategy(request.VenderID, request.PhysicalID);
            if (FindChangeRevsionStrategy(changeRevisionStrategy))
            {
                retVal = ExecuteChangeRevision(request, changeRevisionStrategy);
                OnUPRevisionChanged(request);
            }
            return retVal;
        }

        private bool ExecuteChangeRevision(UPChangeRevisionRequest request, IChangeRevisionStrategy changeRevisionStrategy)
        {
            return changeRevisionStrategy.ChangeRevision(request);
        }

        private bool FindChangeRevsionStrategy(IChangeRevisionStrategy changeRevisionStrategy)
        {
            return changeRevisionStrategy != null;
        }

        /// <summary>
        /// Returns the first matching strategy in key order, or null when no condition accepts the
        /// IDs.
        /// </summary>
        private IChangeRevisionStrategy GetRightChangeRevsionStrategy(ushort venderID, ushort physicalID)
        {
            foreach (KeyValuePair<int, IUPChangeRevisionStrategyEntity> keyValuePair in _changeRevisionStrategies)
            {
                IUPChangeRevisionStrategyEntity entity = keyValuePair.Value;
                if (entity.Condition.IsSuitableCondition(venderID, physicalID))
                    return entity.Strategy;
            }
            return null;
        }

        /// <summary>
        /// True only when SuperTDB lists more than one element for the module: two elements give
        /// true, one or none give false.
        /// </summary>
        public bool IsSupport(ushort venderID, ushort physicalID)
        {
            return GetUPElementsFromTDB(venderID, physicalID).Count() > 1;
        }

        /// <summary>
        /// Virtual, so a subclass can supply the elements from somewhere other than SuperTDB.
        /// </summary>
        protected virtual IEnumerable<XElement> GetUPElementsFromTDB(ushort venderID, ushort physicalID)
        {
            return SuperTDB.Instance.GetUPElements(venderID, physicalID);
        }
    }
}
