/*
 * Carries the datalog configuration over during a controller change. It finds the source project's
 * datalog object, loads its XML data file from the source project folder into a freshly built
 * manager, saves that manager's configuration, and hands the new object to the destination
 * configuration. A failed load or save becomes an error message but does not stop the object from
 * being added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class DatalogConverter : FeatureConverterBase
    {
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // The message list is a shared field, so it is cleared first to keep messages from an
            // earlier conversion out of this result.
            outputMsgs.Clear();

            // A project without a datalog configuration yields an empty message list and adds
            // nothing to the destination.
            DatalogObject sourceObject = srcConfig.GetConfigObject(SuperTDBConstants.GUID_DatalogConfig) as DatalogObject;
            if (sourceObject != null)
            {
                // The data file name is relative, so it is resolved against the source project's
                // folder.
                string fullpathName = Path.Combine(srcConfig.ProjectPath, sourceObject.DLG_Manager.DATA_XML_FILE);
                DLGRCP_Config mgrConfig = new DLGRCP_Config();
                DLG_Manager manager = new DLG_Manager(mgrConfig);
                DatalogObject runtimeObject = new DatalogObject(manager);
                if (runtimeObject != null)
                {
                    try
                    {
                        runtimeObject.DLG_Manager.GetFromXMLFile(fullpathName);
                        runtimeObject.DLG_Manager.SaveToXMLFile(null);
                    }
                    catch (Exception)
                    {
                        outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeErrorDatalogFileWrite, runtimeObject.DLG_Manager.GetXMLConfigFilePath()), MessageType.Error));
                    }
                    // Runs after the try block, so the destination gets the new object even when
                    // loading or saving threw.
                    destConfig.CIPObjects.Add(runtimeObject);
                }
            }

            return outputMsgs;
        }
    }
}
