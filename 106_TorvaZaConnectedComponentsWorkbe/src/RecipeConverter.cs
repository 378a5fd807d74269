/*
 * Rebuilds the recipe configuration for the destination controller. The recipe data XML is read
 * from the source project folder into a newly built recipe object, and that object is saved again.
 * The object is then added to destConfig, so, unlike the converters that edit the working objects,
 * this one adds to the destination configuration. A load or save failure adds an error message,
 * but the object is still added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.BridgedObjects;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class RecipeConverter : FeatureConverterBase  
    {
        public RecipeConverter()
        {
        }

        #region IFeatureConverter Members

        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            outputMsgs.Clear();

            RecipeObject srcObject = srcConfig.GetConfigObject(SuperTDBConstants.GUID_RecipeConfig) as RecipeObject;
    
            if (srcObject != null)
            {
                // The file name comes from the source's recipe manager and is resolved against the
                // source configuration's ProjectPath.
                string dataFile = Path.Combine(srcConfig.ProjectPath, srcObject.RCP_Manager.DATA_XML_FILE);
                // A fresh config, manager and object chain is built, so no recipe state from the
                // source object is shared with the destination.
                DLGRCP_Config destRecipeConfig = new DLGRCP_Config();
                RCP_Manager destRecipeManager = new RCP_Manager(destRecipeConfig);
                RecipeObject destObject = new RecipeObject(destRecipeManager);

                if (destObject != null)
                {
                    try
                    {
                        destObject.RCP_Manager.GetFromXMLFile(dataFile);
                        // Loading and saving sit in one try block, so a failure in either one
                        // produces the same error message.
                        destObject.RCP_Manager.SaveToXMLFile(null);
                    }
                    catch (Exception)
                    {
                        // The error names the destination manager's XML config path, not the data
                        // file that was read.
                        outputMsgs.Add(new OutputMessage(string.Format(PresentationAndUIRes.ControllerChangeErrorRecipeFileWrite, destObject.RCP_Manager.GetXMLConfigFilePath()), MessageType.Error));
                    }

                    // This line is reached even after a caught failure, so the destination always
                    // receives the recipe object, possibly with partial data.
                    destConfig.CIPObjects.Add(destObject);
                }
            }

            return outputMsgs;
        }

        #endregion
    }
}
