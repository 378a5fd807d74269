/*
 * Handles one slot: it takes the custom I/O module at slotIndex from the source I/O configuration
 * and adds it to the working I/O configuration through AddUPModule. If the source config, the
 * module in that slot or the working config is missing, it stops early. It never adds messages, so
 * the result is always empty.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class UPMIOConverter : FeatureConverterBase 
    {
        public UPMIOConverter()
        {
        }

        #region IFeatureConverter Members

        public override List<OutputMessage> Convert(ControllerFeature feature, int slotIndex, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            IOConfig srcIOConfig = srcConfig.GetConfigObject(SuperTDBConstants.GUID_IOConfig) as IOConfig;

            if (srcIOConfig == null)
            {
                return outputMsgs;
            }

            // FindModule is asked only for the IO_Custom type at this slot; a module of any other
            // kind there gives null, and the method returns.
            IOObjectUP srcUPModule = srcIOConfig.FindModule(IOObjectStructureElement.eIOType.IO_Custom, slotIndex) as IOObjectUP;

            if (srcUPModule == null)
            {
                return outputMsgs;
            }

            IOConfig destIOConfig = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_IOConfig) as IOConfig;

            if (destIOConfig == null)
            {
                return outputMsgs;
            }

            // The source module object itself is passed to AddUPModule.
            destIOConfig.AddUPModule(srcUPModule);

            return outputMsgs;
        }

        #endregion
    }
}
