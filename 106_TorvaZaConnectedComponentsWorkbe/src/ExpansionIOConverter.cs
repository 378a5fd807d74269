/*
 * Carries expansion I/O modules over, slot by slot, from a source configuration to the working
 * controller. For each occupied source slot it resolves the catalogue module. Slots past the new
 * controller's count get a warning. The remaining modules are added through ExpansionIOPresenter,
 * and the source data element is copied into each module that was added. A module the presenter
 * refuses is reported as a warning instead of being added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class ExpansionIOConverter : FeatureConverterBase
    {
        public ExpansionIOConverter()
        {
        }

        #region IFeatureConverter Members

        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            // If either the source or the new controller has no expansion slots, there is nothing
            // to map, so the method returns at once with no messages.
            if (srcConfig.TDBInfo.NumNEO == 0 || SuperTDB.Instance.NumNEO == 0)
            {
                return outputMsgs;
            }

            ExpansionIOConfig srcConfigObject = srcConfig.GetConfigObject(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
            ExpansionIOConfig destConfigObject = DeviceInfo.Instance.FindObject<ExpansionIOConfig>(SuperTDBConstants.GUID_ExpansionIOConfig);

            // Slots are numbered from 1 up to the source count. For example, with 4 source slots
            // and 2 on the new controller, slots 1 and 2 are converted and slots 3 and 4 each get
            // a delete warning.
            for (int i = 1; i <= srcConfig.TDBInfo.NumNEO; i++)
            {
                IOObjectExpansion srcIOExpansion = srcConfigObject.FindModule((uint)i) as IOObjectExpansion;
                // An empty slot, or an object that is not an IOObjectExpansion, gives null and is
                // skipped without a message.
                if (srcIOExpansion != null)
                {
                    IIOModule srcModule = GetIOModule(srcIOExpansion);

                    if (i > SuperTDB.Instance.NumNEO)
                    {
                        outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeExpansionIOFeatureDeleteModuleWarning, srcModule.CatalogName, i), MessageType.Warning));

                        continue;
                    }

                    // If the add is refused, AddExpansionIO has already recorded the warning, and
                    // the data element is not copied.
                    bool addIOStatus = AddExpansionIO(srcModule, i);
                    if (addIOStatus)
                    {
                        // The lookup runs after the add, so it finds the module that
                        // AddOrReplaceExpansionIO has just placed in that slot.
                        IOObjectExpansion destIOExpansion = destConfigObject.FindModule((uint)i) as IOObjectExpansion;
                        destIOExpansion.SetDataElement(srcIOExpansion.DataElement);
                    }
                }
            }

            return outputMsgs;
        }

        #endregion

        /// <summary>
        /// Resolves the catalogue module from the four identity numbers in the source module's
        /// config element, using the I/O module keeper service and null as the first argument.
        /// </summary>
        private IIOModule GetIOModule(IOObjectExpansion exp)
        {
            ushort VendorID = exp.ConfigElement.VendorID;
            ushort ProductType = exp.ConfigElement.ProductType;
            ushort ProductCode = exp.ConfigElement.ProductCode;
            ushort SeriesRev = exp.ConfigElement.SeriesRev;

            IModuleKeeper moduleKeeper = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper) as IModuleKeeper;
            
            return moduleKeeper.IOModuleMgr.GetIOModule(null, VendorID, ProductType, ProductCode, SeriesRev);
        }

        private bool AddExpansionIO(IIOModule module, int slot)
        {
            bool result = false;

            // Some IO module (ex : 2085-IF8)  do not support add operation during runtime.

            IdentifiedValue catalogIDValue = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetValueFromString(module.CatalogName);

            // After calling GetValueFromString(), the retrieved Index value might be -1, need to make it reflect slot before calling FormatExpasnionIOConfigData(),
            // otherwise, the formatted data's slot number might be incorrect.
            catalogIDValue.Index = slot - 1;

            // The formatted data uses the 1-based slot, while catalogIDValue.Index is 0-based; for
            // example, slot 3 gives Index 2.
            IDictionary<string, object> data = ExpansionIOPresenter.Instance.FormatExpasnionIOConfigData(module, (uint)slot);

            string errorInfo;
            // The add is made only if the presenter allows it for this module identity and index;
            // errorInfo is not used, and a generic warning is added instead.
            if (ExpansionIOPresenter.Instance.AllowAddOrReplaceExpansionIO(false, module.VendorID, module.ProductType, module.ProductCode, module.ModuleRevision, catalogIDValue.Index, null, out errorInfo))
            {
                ExpansionIOPresenter.Instance.AddOrReplaceExpansionIO(catalogIDValue, this, data);
                result = true;
            }
            else
            {
                outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeExpansionIOFeatureModuleNotSupportWarning, module.CatalogName, slot), MessageType.Warning));
            }

            return result;
        }
    }
}
