using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ExpansionIORoot
{
    /// <summary>
    /// Base class for all expansion IO skip counter views/models.
    /// </summary>
    public class ExpansionSkipCounterViewModelBase : CCWViewModelBase
    {
        /// <summary>
        /// Scan buffer attribute is set by once. Module number is 9.
        /// </summary>
        protected const int ModuleNumber = 9;

        /// <summary>
        /// Maximum expansion scan cycle(1 to 41).
        /// </summary>
        protected const int MaxScanCycle = 40;
        
        /// <summary>
        /// Not available value
        /// </summary>
        protected const string NotAvailbleValue = "--";

        /// <summary>
        /// Determine if given module support skip counter controls.
        /// </summary>
        /// <param name="productType">Product type of module.</param>
        /// <returns>Is given module support skip counter.</returns>
        protected bool IsModuleSupportSkipCounter(ushort productType)
        {
            // Every product type except an expansion power supply counts as supporting the skip
            // counter.
            return !ExpansionIOUtility.IsExpansionPowerSupply(productType);
        }

        /// <summary>
        /// Get module catalog ID.
        /// </summary>
        /// <param name="configElement">Expansion IO config element.</param>
        /// <returns>Module catalog id.</returns>
        protected string GetModuleCatalogId(ExpansionIOConfigElement configElement)
        {
            // A null element gives the same unknown module text as an unsupported module, so
            // callers always get a non-null string when the resource exists.
            if (configElement == null)
            {
                return PresentationAndUIRes.CatalogMgrUnknownModule;
            }

            ushort vendor = configElement.VendorID;
            ushort product = configElement.ProductType;
            ushort code = configElement.ProductCode;
            ushort major = configElement.SeriesRev;

            // The catalog is resolved only when the module keeper service exists and the manager
            // says the exact vendor, product, code and series revision are supported; otherwise
            // the unknown module text is returned.
            SELDALOR.IOFramework.IModuleKeeper keeper = CCWSingletons.CCWSingleton.Instance.GetServiceProvider(CCWSingletons.CCWSingleton.Provider_IOModuleKeeper) as SELDALOR.IOFramework.IModuleKeeper;
            if (keeper != null)
            {
                SELDALOR.IOFramework.IIOModuleManager manager = keeper.IOModuleMgr;
                if (manager != null && manager.IsModuleSupported(null, vendor, product, code, major))
                {
                    return manager.GetModuleCatalogFromModuleProfile(null, vendor, product, code);
                }
            }

            return PresentationAndUIRes.CatalogMgrUnknownModule;
        }
    }
}
