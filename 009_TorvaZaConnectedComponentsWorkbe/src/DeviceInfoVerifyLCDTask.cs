/*
 * Checks that the LCD variable count written in the generated symbol file does not exceed the
 * controller's MaxLCDVariable, and reports one General-page build error if it does. Execute reads
 * the file folder and resource name from the bridge manager and passes them to VerifyLCDVariables,
 * which parses the count out of the file text. A missing file, a missing marker or a count that
 * does not parse all let the check pass.
 */
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// this build tasks is used to verify the LCD variable count does not exceed the maximum for this catalog. 
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class DeviceInfoVerifyLCDTask:Micro800BuildTask
    {
        #region ICCWBuildTask members

        public DeviceInfoVerifyLCDTask()
            :base()
        {
        }

        /// <summary>
        /// Execute the task
        /// </summary>
        /// <returns>CCW_BuildError list</returns>
        public override List<CCWBuildError> Execute()
        {
            // Without a bridge manager no file location is known, and the list is returned empty.
            List<CCWBuildError> errorList = new List<CCWBuildError>();

            ICCWBridgeManager bridgeManager = BuildTaskHelper.GetBridgeManager();
            if (null != bridgeManager)
            {
                string fileName = bridgeManager.GetValue(CCWBridgeManagerConstants.MapfilePath) as string;
                string resourceName = bridgeManager.GetValue(CCWBridgeManagerConstants.ResourceName) as string;
                string buidErrorMessage = string.Empty;

                if (!VerifyLCDVariables(fileName, resourceName, out buidErrorMessage)) 
                {
                    Micro800BuildError task = new Micro800BuildError();
                    task.Navigate += new System.EventHandler(this.NavigateError);
                    task.Type = CCWBuildErrorType.ERROR;
                    task.Description = buidErrorMessage;
                    task.ErrorPath = "General";
                    task.FeatureCategory = SuperTDBConstants.CAT_General;
                    errorList.Add(task);
                }
            }

            return errorList;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Finds "[MAIN]", then the first "VARIABLE" after it, and the first "[POU]" anywhere in
        /// the file. Between VARIABLE and [POU], the text from the first comma up to the first
        /// newline is parsed as the count. For example, "VARIABLE,42\n" yields 42.
        /// </summary>
        private bool VerifyLCDVariables(string filePath, string resourceName, out string message)
        {
            message = string.Empty;
            string fileName = resourceName + "_SymbolsTarget.xtc"; // i.e. PLCName_SymbolsTarget.xtc
            // The two parts are joined by plain concatenation, so filePath must already end with a
            // directory separator.
            string fullName = filePath + fileName;
            if (!File.Exists(fullName))
            {
                return true;
            }

            string pouContent = File.ReadAllText(fullName);
            int mainIdx = pouContent.IndexOf("[MAIN]");
            if (-1 == mainIdx)
            {
                return true;
            }
            int variableIdx = pouContent.IndexOf("VARIABLE", mainIdx);
            // "[POU]" is searched from the start of the file. If it comes before the VARIABLE
            // marker, or either marker is absent, the check passes.
            int pouIdx = pouContent.IndexOf("[POU]");
            if (-1 == variableIdx || -1 == pouIdx || variableIdx > pouIdx)
            {
                return true;
            }
            int subStringLen = pouIdx - variableIdx;
            string partialContent = pouContent.Substring(variableIdx, subStringLen);
            int commaIdx = partialContent.IndexOf(',');
            int enterIdx = partialContent.IndexOf('\n');
            // If the comma is missing or falls after the first newline, no count can be read and
            // the check passes.
            if (-1 == commaIdx || -1 == enterIdx || commaIdx > enterIdx)
            {
                return true;
            }
            // The slice lies between the comma and the newline. A trailing '\r' from CRLF line
            // endings is accepted, because int.TryParse with default styles allows surrounding
            // whitespace.
            string varCountString = partialContent.Substring(commaIdx + 1, enterIdx - commaIdx - 1);
            int varCount = 0;
            bool parseSucceed = int.TryParse(varCountString, out varCount);
            // Only a count that parses and is strictly greater than MaxLCDVariable fails; a count
            // equal to the maximum passes.
            if (parseSucceed && DeviceInfo.Instance.Controller.MaxLCDVariable < varCount)
            {
                message = DataAndMetadataRes.DeviceInfoMaxLcdVariableMessage;
                return false;
            }

            return true;
        }
        #endregion
    }
}
