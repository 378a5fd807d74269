/*
 * Rebuilds the Modbus mapping table for the destination controller. It copies mappings from the
 * source server into a new MB_Server, renaming the parent of entries that belonged to the source
 * resource so they point at the new server's resource. It then saves the mappings to XML and adds
 * the server to the destination, reporting a write failure as an error message.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class ModbusMappingConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            MB_Server sourceObject = srcConfig.GetConfigObject(SuperTDBConstants.GUID_MODBUSMAP) as MB_Server;
            if (sourceObject != null)
            {
                MB_Server mbServer = new MB_Server();
                // Starts at the new server's existing count, so only source rows past that index
                // are copied. For example, with 2 rows already present and 5 in the source, rows 2
                // to 4 are inserted at the same positions.
                for (int nIndex = mbServer.MappingTable.Count; nIndex < sourceObject.MappingTable.Count; nIndex++)
                {
                    ModbusServerMapping mbserverMapping = sourceObject.MappingTable[nIndex];
                    string sParentName = mbserverMapping.ParentName;
                    // Only entries owned by the source resource are renamed. Parent names for
                    // other scopes are kept unchanged.
                    if (sParentName == srcConfig.ResourceName)
                    {
                        sParentName = mbServer.Resource.Name;
                    }

                    mbServer.MappingTable.Insert(nIndex, new ModbusServerMapping(mbserverMapping.VariableName, sParentName,
                                            mbserverMapping.VariableDataType, mbserverMapping.MBVarInfo,
                                            mbserverMapping.ModbusAddress, mbserverMapping.VA));
                }

                try
                {
                    MappingUtility.SaveToXMLFile(mbServer, null);
                }
                catch (Exception)
                {
                    outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeErrorModbusFileWrite, MappingUtility.GetXmlFileFullPath()), MessageType.Error));
                }
                // Added whether or not the save succeeded.
                destConfig.CIPObjects.Add(mbServer);
            }

            return outputMsgs;
        }
    }
}
