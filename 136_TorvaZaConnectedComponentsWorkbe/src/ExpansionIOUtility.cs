using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Rules on expansion I/O modules shared by the expansion presenter and view models.
    /// </summary>
    public static class ExpansionIOUtility
    {
        /// <summary>
        /// Whether a module of the given product type is an expansion power supply: the one kind of expansion module
        /// that is neither discrete I/O, analog I/O nor a communications adapter (the generic product type), so it
        /// has no input or output data.
        /// </summary>
        public static bool IsExpansionPowerSupply(ushort productType)
        {
            return productType == (ushort)ProductType.Generic;
        }
    }
}
