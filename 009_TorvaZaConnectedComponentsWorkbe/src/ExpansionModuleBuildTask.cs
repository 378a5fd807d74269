/*
 * Validates the expansion I/O module setup during a build and turns each failure into a build
 * error. Execute skips all checks when the controller lacks expansion support or when the
 * expansion config object or its module collection is missing. Otherwise it runs three groups of
 * checks and keeps the errors from each, even when an earlier group fails: module count and
 * contiguous slot numbering, each module's configuration data together with an unknown-module
 * lookup, and slot and instance-count rules. Every group reads the same expansionIOConfig object
 * fetched once per instance and asks the I/O module manager for module definitions. Errors are
 * gathered as ErrorDesPair items with 0-based slot indexes before GenerateBuildErrorFormat
 * converts them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using SELDALOR.IOFramework;
using System.Reflection;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;


namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Exported through MEF under the ICCWBuildTask contract, so composition can discover this task
    /// alongside other build tasks.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class ExpansionModuleBuildTask : MspModuleBuildTask
    {
        /// <summary>
        /// The logger
        /// </summary>
        private static CCWLogger logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Fetched once when the instance is created; it is null when no object exists for that
        /// GUID or it is not an ExpansionIOConfig, which HasEpmInConfigurationData checks before
        /// any validator dereferences it.
        /// </summary>
        private ExpansionIOConfig expansionIOConfig = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;

        /// <summary>
        /// Execute Build task that includes the validation logic
        /// </summary>
        /// <returns>list of build error objects</returns>
        public override List<CCWBuildError> Execute()
        {
            // Returned empty when checks are skipped, meaning the build gets no expansion errors.
            List<CCWBuildError> ccwErrorList = new List<CCWBuildError>();

            // Is EPM module supported by current controller, return true or false
            if (!IsEpmSupportedByCurrController())
            {
                return ccwErrorList;    // not support expansion module, return empty error list
            }

            // Is there any EPM in configuration data, return true or false
            if (!HasEpmInConfigurationData())
            {
                return ccwErrorList;    // no expansion module in config data, return empty error list
            }

            // Reused for every check; each validator assigns a fresh list through its out
            // parameter, so one check's errors never carry into the next.
            List<ErrorDesPair> errorList = null;

            // Expansion module number validation
            if (!ValidateEpmNumAndContinuous(out errorList))
            {
                ccwErrorList.AddRange(GenerateBuildErrorFormat(errorList));
            }

            // Validate expansion module configuration data
            if (!ValidateEpmConfiguration(out errorList))
            {
                ccwErrorList.AddRange(GenerateBuildErrorFormat(errorList));
            }

            // Validate module slot number not overlapping
            if (!ValidateModuleSlotAndInstanceCount(out errorList))
            {
                ccwErrorList.AddRange(GenerateBuildErrorFormat(errorList));
            }

            return ccwErrorList;
        }

        /// <summary>
        /// Fixed prefix handed to the base class for this task's error paths.
        /// </summary>
        protected override string GetErrorPathPrefix()
        {
            return "ExpansionIO";
        }

        /// <summary>
        /// Ties this task to the expansion I/O feature category for the base class.
        /// </summary>
        protected override Guid GetFeatureCategory()
        {
            return SuperTDBConstants.CAT_ExpansionIO;
        }

        /// <summary>
        /// Gets a value indicating whether expansion module is supported by current controller.
        /// </summary>
        /// <returns>True if expansion module supported by current controller, otherwise false</returns>
        private bool IsEpmSupportedByCurrController()
        {
            return BuildTaskHelper.IsSupportExpModule();
        }

        /// <summary>
        /// Gets a value indicating whether there is expansion module in configuration data
        /// </summary>
        /// <returns>True if there is expansion module in configuration data, otherwise false</returns>
        private bool HasEpmInConfigurationData()
        {
            // Either guard failing makes Execute return with no errors, and the later validators
            // depend on both being non-null.
            if (expansionIOConfig == null)
            {
                return false;
            }

            // No module definition, module slot is of empty
            if (expansionIOConfig.ExpansionIOConfigs == null)
            {
                return false;
            }

            return true;
        }

        private bool ValidateEpmNumAndContinuous(out List<ErrorDesPair> expModuleErrorList)
        { 
            expModuleErrorList = new List<ErrorDesPair>();

            bool isPassed = true;
            
            // Expansion module number validation
            ErrorDesPair tmpErrorDes;
            // errorDes is always assigned, but it is only recorded when the count check fails.
            bool isNumPassed = ValidateEpmNumber(out tmpErrorDes);
            if (!isNumPassed)
            {
                expModuleErrorList.Add(tmpErrorDes);
                isPassed = false;
            }

            // Expansion module must be continuously configured, otherwise must report compile error
            List<ErrorDesPair> continuousErrorDesList = null;
            // Runs even when the count check failed, so one build can report both problems.
            bool isContinuousPassed = ValidateEpmsContinuity(out continuousErrorDesList);
            if (!isContinuousPassed)
            {
                expModuleErrorList.AddRange(continuousErrorDesList);
                isPassed = false;
            }

            return isPassed;
        }

        /// <summary>
        /// Validate expansion module configuration data
        /// </summary>
        /// <param name="expModuleErrorList">output validation error list </param>
        /// <returns>Returns true if expansion module configuration data passed to validation, otherwise false</returns>
        private bool ValidateEpmConfiguration(out List<ErrorDesPair> expModuleErrorList)
        {
            expModuleErrorList = new List<ErrorDesPair>();
            bool isPassed = true;
            
            // validate  each expansion module configuration data
            List<ErrorDesPair> innerErrorDesPairList = null;
            bool isConfigPassed = ValidateAllEpmsConfig(out innerErrorDesPairList);
            if (!isConfigPassed)
            {
                expModuleErrorList.AddRange(innerErrorDesPairList);
                isPassed = false;
            }

            return isPassed;
        }

        private bool ValidateModuleSlotAndInstanceCount(out List<ErrorDesPair> errorList)
        {
            errorList = new List<ErrorDesPair>();
            bool isPassed = true;
            IIOModuleManager ioModuleManager =  BuildTaskHelper.GetIOModuleManager();            
            // Entries that are not IOObjectExpansion, that lack an ExpansionIOConfigElement, or
            // that the manager cannot resolve are skipped here without error; unresolvable modules
            // are reported by ValidateUnknownModule instead.
            foreach (IOObject ioObject in expansionIOConfig.ExpansionIOConfigs)
            {
                IOObjectExpansion expansionObject = ioObject as IOObjectExpansion;
                if (expansionObject != null)
                {
                    ExpansionIOConfigElement expansionModuleConfig = expansionObject.GetConfigElement() as ExpansionIOConfigElement;
                    if (expansionModuleConfig != null)
                    {
                        IIOModuleEx expansionModule = ioModuleManager.GetIOModule(null, expansionModuleConfig.VendorID, expansionModuleConfig.ProductType,
                            expansionModuleConfig.ProductCode, expansionModuleConfig.SeriesRev) as IIOModuleEx;
                        if (expansionModule != null)
                        {
                            // GetSlotID is 1-based while the error records use 0-based indexes, so
                            // slot 1 becomes index 0.
                            int currSlotIndex = expansionObject.GetSlotID() - 1;

                            // Validate slot of module being with some starting slot
                            if (!ValidateModuleSlot(expansionModule, currSlotIndex, errorList))
                            {
                                isPassed = false;
                            }

                            // Counts configured modules that share this module's vendor, type,
                            // code and revision, so the instance-count rule can compare it with
                            // the module's allowed limit.
                            int moduleInstanceCount = this.expansionIOConfig.GetModuleCount(
                                expansionModule.VendorID, expansionModule.ProductType, expansionModule.ProductCode, expansionModule.ModuleRevision);

                            // Validate module instance count
                            if (!this.ValidateModuleInstanceCount(expansionModule, currSlotIndex, moduleInstanceCount, errorList))
                            {
                                isPassed = false;
                            }                            
                        }
                    }
                }
            }
            return isPassed;
        }

        private bool ValidateEpmNumber(out ErrorDesPair errorDes)
        {
            errorDes = new ErrorDesPair();

            // Compares the configured count with the controller maximum; for example, with a limit
            // of 4 and 5 modules configured, the error is attached to the last allowed index, 3.
            if (expansionIOConfig.ExpansionIOConfigs.Count > BuildTaskHelper.GetNEONum())
            {
                errorDes.errorMessage = string.Format(
                    PresentationAndUIRes.ExpansionIONumExceedMessage,
                    SuperTDB.Instance.NumNEO
                    );
                errorDes.slotID = BuildTaskHelper.GetNEONum() - 1;
                return false;
            }
            return true;
        }  
      
        private bool ValidateEpmsContinuity(out List<ErrorDesPair> errorDesList)
        {
            errorDesList = new List<ErrorDesPair>();
            bool isPassed = true;
            
            // With modules numbered without gaps, slots 1 through Count must all exist; for
            // example, modules at slots 1, 2 and 4 give Count 3, slot 3 is missing, and an error
            // is added at index 2. Each missing slot in that range adds its own error.
            for (int i = 0; i < expansionIOConfig.ExpansionIOConfigs.Count; i++)
            {
                // The direct cast throws if FindModule returns an object of another type; a null
                // result is the gap being tested.
                IOObjectExpansion ioObj = (IOObjectExpansion)expansionIOConfig.FindModule((uint)(i + 1));
                if (ioObj == null)
                {
                    ErrorDesPair errorDes = new ErrorDesPair()
                    {
                        errorMessage = PresentationAndUIRes.ExpansionIOConfigNotContiguousMessage,
                        slotID = i
                    };
                    errorDesList.Add(errorDes);
                    isPassed = false;
                }
            }
            return isPassed;
        }

        private bool ValidateAllEpmsConfig(out List<ErrorDesPair> errorDesList)
        {
            errorDesList = new List<ErrorDesPair>();
            bool isPassed = true;
            
            IIOModuleManager ioModuleManager = BuildTaskHelper.GetIOModuleManager();

            // Walks up to the controller maximum instead of the configured count, so a module
            // placed beyond the contiguous range is still validated, and empty slots are skipped.
            for (int i = 0; i < BuildTaskHelper.GetNEONum(); i++)
            {
                // get current expansion io object from configuration data
                IOObjectExpansion expansioIOObj = expansionIOConfig.FindModule((uint)(i + 1)) as IOObjectExpansion;
                if (expansioIOObj != null)
                {
                    List<ErrorDesPair> innerErrorDesList = null;
                    bool isExpPassed = ValidateSingleEpmConfig(ioModuleManager, expansioIOObj, out innerErrorDesList);
                    if (!isExpPassed)
                    {
                        errorDesList.AddRange(innerErrorDesList);
                        isPassed = false;
                    }
                }
            }
            return isPassed;
        }
        
        private bool ValidateSingleEpmConfig(IIOModuleManager ioModuleManager, IOObjectExpansion expansionIOObj, out List<ErrorDesPair> errorDesList)
        {
            // The list is assigned before the null check so callers always receive a non-null
            // list.
            errorDesList = new List<ErrorDesPair>();
            if (expansionIOObj == null)
            {
                return true;
            }

            ExpansionIOConfigElement expnConfigElem = expansionIOObj.GetConfigElement() as ExpansionIOConfigElement;
            ExpansionIODataElement expnDataElem = expansionIOObj.GetDataElement() as ExpansionIODataElement;
            // 0-based index used for configuration-data errors; the unknown-module check below
            // takes the 1-based slot and converts it itself.
            int slotID = expansionIOObj.GetSlotID() - 1;

            bool isPassed = true;
             
            // validate module configuration data
            if (expnConfigElem != null && expnDataElem != null)
            {
                List<string> parameterList = null;
                // On failure the manager returns the names of the parameters that failed, and
                // GenerateErrorDesPair turns them into errors at this slot.
                bool isValidated = ioModuleManager.ValidateModuleConfigData(null, expnConfigElem.VendorID, expnConfigElem.ProductType, expnConfigElem.ProductCode,
                    expnConfigElem.SeriesRev, expnDataElem.Data, out parameterList);
                if (!isValidated)
                {
                    errorDesList.AddRange(GenerateErrorDesPair(parameterList, slotID));
                    isPassed = false;
                }
            }

            // validate each unknown module
            List<ErrorDesPair> innerErrorDesList = null;
            // Runs independently of the data check, so an unsupported module can produce both data
            // errors and an unknown-module error.
            if (expnConfigElem != null && !ValidateUnknownModule(expnConfigElem, expansionIOObj.GetSlotID(), out innerErrorDesList))
            {
                SetUnknownModuleCompileStatus(); // Set compile status flag
                errorDesList.AddRange(innerErrorDesList);
                isPassed = false;
            }
            return isPassed;
         }
 
        /// <summary>
        /// Reports a module whose vendor, type, code and revision the manager does not support;
        /// slotID arrives 1-based, so slot 2 shows as 2 in the message and is stored as index 1.
        /// </summary>
        private bool ValidateUnknownModule(ExpansionIOConfigElement expnConfigElem, int slotID, out List<ErrorDesPair> errorDesList)
        {
            errorDesList = new List<ErrorDesPair>();
            if (expnConfigElem == null)
            {
                return true;
            }

            bool isPassed = true;
            IIOModuleManager ioModuleManager = BuildTaskHelper.GetIOModuleManager();
            if (!ioModuleManager.IsModuleSupported(
                            null,
                            expnConfigElem.VendorID,
                            expnConfigElem.ProductType,
                            expnConfigElem.ProductCode,
                            expnConfigElem.SeriesRev))
            {
                isPassed = false;
                // This is the only error in this class that sets errType explicitly; the others
                // keep the enum's default value.
                ErrorDesPair errorDes = new ErrorDesPair()
                {
                    errorMessage = string.Format(
                            DataAndMetadataRes.ExpansionUnknownModuleMessage,
                            slotID),
                    slotID = slotID - 1,
                    errType = CCWBuildErrorType.Error
                };
                errorDesList.Add(errorDes);
            }
            return isPassed;
        }
       

    }

    /// <summary>
    /// Value type carrying one validation result: the 0-based slot it belongs to, its message, a
    /// page ID and a severity. Copies are independent, so the out parameters and list adds hold
    /// separate values.
    /// </summary>
    public struct ErrorDesPair
    {
        /// <summary>
        /// slot index being of 0 based
        /// </summary>
        public int slotID;
        public string errorMessage;
        public string pageID;
        public CCWBuildErrorType errType;
    }

    /// <summary>
    /// Handler signature for error-navigation events that carry ErrorNavigationEventArgs.
    /// </summary>
    public delegate void ErrorNavigationEventHandler(object sender, ErrorNavigationEventArgs args);
}
