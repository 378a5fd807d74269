namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>An expansion power supply in an expansion slot: a module with no I/O of its own.</summary>
    [Serializable]
    public class PowerSupplyObjectExpansion : IOObjectExpansion
    {
        public PowerSupplyObjectExpansion()
        {
        }

        public PowerSupplyObjectExpansion(IDictionary<String, Object> configData)
            : base(configData)
        {
        }
    }
}
