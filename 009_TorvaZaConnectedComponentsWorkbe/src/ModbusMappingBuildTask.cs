/*
 * Validates the Modbus mapping table when the controller supports Modbus mapping, and turns each
 * validation message into its own build error. The constructor fetches the mapping object once.
 * Execute runs MBMappingValidator.Compile on it and converts the returned messages through
 * GenerateBuildErrorFormat.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Logger;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Reflection;


namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// build task for Modbus Mapping.
    /// </summary>

    [Export(typeof(ICCWBuildTask))]
    public class ModbusMappingBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Fetched once in the constructor. When it is null, Execute returns an empty list without
        /// validating.
        /// </summary>
        private MB_Server mbMapTable;

        private bool IsModbusMappingSupported()
        {
            return BuildTaskHelper.IsSupportModbusMapping();
        }

        public ModbusMappingBuildTask()
            : base()
        {
            this.mbMapTable = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_MODBUSMAP) as MB_Server;
        }

        /// <summary>
        /// Returns null, not an empty list, when the message list is null or empty. Otherwise it
        /// returns one error per message, in the same order.
        /// </summary>
        private List<CCWBuildError> GenerateBuildErrorFormat(List<string> errorList)
        {
            if(errorList == null || errorList.Count == 0)
            {
                return null;
            }

            List<CCWBuildError> ccwBuildErrors = new List<CCWBuildError>();
            foreach (string error in errorList)
            {
                Micro800BuildError task = new Micro800BuildError();
                task.Navigate += new System.EventHandler(this.NavigateError);
                task.Type = CCWBuildErrorType.ERROR;
                task.Description = error;
                task.ErrorPath = "ModbusMapping";
                // The category here is the Modbus map GUID constant, not a CAT_ constant as in the
                // other tasks.
                task.FeatureCategory = SuperTDBConstants.GUID_MODBUSMAP;
                ccwBuildErrors.Add(task);
            }

            return ccwBuildErrors;
        }

        public override List<CCWBuildError> Execute()
        {
            if (IsModbusMappingSupported() == false)
            {
                // When Modbus mapping is not supported, the result is null rather than an empty
                // list, so callers must accept null.
                return null;
            }

            List<CCWBuildError> buildErrorList = new List<CCWBuildError>();
            List<string> inValidList = null;

            if (mbMapTable != null)
            {
                MBMappingValidator validator = new MBMappingValidator(mbMapTable);
                
                bool compileResult = validator.Compile(out inValidList);
                if (compileResult == false)
                {
                    // If Compile reports failure but yields no messages, the assignment here
                    // leaves Execute returning null.
                    buildErrorList = GenerateBuildErrorFormat(inValidList);
                }
            }

            return buildErrorList;
        }

        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
