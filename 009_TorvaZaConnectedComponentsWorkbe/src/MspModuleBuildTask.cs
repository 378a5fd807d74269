namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    using System.Collections.Generic;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using SELDALOR.IOFramework;
    using SELDALOR.Micro800.Globalization;

    /// <summary>
    /// the abstract class for Micro800 built in module IO build tasks and PLC build task
    /// </summary>
    public abstract class MspModuleBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// This list holds the modules already counted in this task instance. It is never cleared,
        /// so each module identity is checked only once per instance.
        /// </summary>
        private IList<IIOModuleEx> validatedModules = new List<IIOModuleEx>();

        /// <summary>
        /// return the error path prefix for each special module. (PLC/Module1/Module2/Module3)
        /// </summary>
        /// <returns>the error path prefix </returns>
        protected abstract string GetErrorPathPrefix();

        /// <summary>
        /// return the feature category for each special module.
        /// </summary>
        /// <returns>the feature category</returns>
        protected abstract System.Guid GetFeatureCategory();

        /// <summary>
        /// whether a module can be supported to a slot in a PLC
        /// </summary>
        /// <param name="module">the info of module</param>
        /// <param name="slotID">the slot to be checked</param>
        /// <param name="errorList">the error list</param>
        /// <returns>true if the slot is supported</returns>
        protected bool ValidateModuleSlot(IIOModuleEx module, int slotID, List<ErrorDesPair> errorList)
        {
            bool isSupportedSlot = module.IsSupportedSlot(slotID);

            if (isSupportedSlot)
            {
                return true;
            }

            ErrorDesPair error = new ErrorDesPair
            {
                errType = CCWBuildErrorType.Error,
                slotID = slotID,
                errorMessage = string.Format(PresentationAndUIRes.ModuleSlotNotValid,
                module.CatalogName, slotID + 1),
            };

            errorList.Add(error);

            return false;
        }

        /// <summary>
        /// whether a module can be supported to multiple slots in a PLC
        /// </summary>
        /// <param name="module">the info of module</param>
        /// <param name="slotID">the slot to be checked</param>
        /// <param name="currInstanceCount">the current instance count of the module</param>
        /// <param name="errorList">the error list</param>
        /// <returns>true if the instance count is within the limit</returns>
        protected bool ValidateModuleInstanceCount(IIOModuleEx module, int slotID, int currInstanceCount,
            List<ErrorDesPair> errorList)
        {
            // Only the first call for a given module identity is checked, so currInstanceCount
            // must already be the total for that module. Later calls with any count return true.
            if (IsModuleInstanceCountChecked(module))
            {
                return true;
            }

            // mark that we have validate this module
            validatedModules.Add(module);

            // A count equal to MaxNumInSlots is allowed, so with a maximum of 2, two instances
            // pass and three fail.
            if (currInstanceCount <= module.MaxNumInSlots)
            {
                return true;
            }

            ErrorDesPair error = new ErrorDesPair
            {
                errType = CCWBuildErrorType.Error,
                slotID = slotID,
                errorMessage = string.Format(PresentationAndUIRes.ModuleInstanceCountExceed,
                module.MaxNumInSlots, module.CatalogName),
            };

            errorList.Add(error);

            return false;
        }

        private bool IsModuleInstanceCountChecked(IIOModuleEx module)
        {
            // Identity is ModuleID, VendorID, ProductType, ProductCode and ModuleRevision
            // together, so the same product at another revision is counted separately.
            IEnumerable<IIOModuleEx> modules = from md in validatedModules
                                               where module.ModuleID == md.ModuleID &&
                                                   module.VendorID == md.VendorID &&
                                                   module.ProductType == md.ProductType &&
                                                   module.ProductCode == md.ProductCode &&
                                                   module.ModuleRevision == md.ModuleRevision
                                               select md;
            return modules.Any();
        }

        /// <summary>
        /// set the unknown module compile status
        /// </summary>
        protected void SetUnknownModuleCompileStatus()
        {
            ICCWBridgeManager bridge = CCWSingleton.Instance.GetCCWBridgeManager();

            bridge.Commit(CCWBridgeManagerConstants.UnknownModuleCompileStatus, true);
        }

        /// <summary>
        /// parse the string just returned from the IIOModule interface to a error format which can be
        /// recoginized 
        /// </summary>
        /// <param name="errorList">the error string list read from the object</param>
        /// <param name="slotID">the slot id</param>
        /// <returns>the parsed error list</returns>
        protected List<ErrorDesPair> GenerateErrorDesPair(List<string> errorList, int slotID)
        {
            List<ErrorDesPair> errorDesPair = new List<ErrorDesPair>();
            if (errorList != null && errorList.Count() > 0)
            {
                ErrorDesPair desPair;
                foreach (string curr in errorList)
                {
                    desPair = new ErrorDesPair();
                    // Entries have the form "message|pageID". Text after a second '|' is dropped,
                    // and the message part is not trimmed.
                    string[] strArray = curr.Split('|');
                    if (strArray != null)
                    {
                        desPair.errorMessage = strArray[0];
                        // If there is no '|', pageID stays null and the error path has no page
                        // part.
                        if (strArray.Count() >= 2) desPair.pageID = strArray[1].Trim();
                    }

                    desPair.slotID = slotID;
                    desPair.errType = CCWBuildErrorType.Error;
                    errorDesPair.Add(desPair);
                }
            }
            return errorDesPair;
        }

        /// <summary>
        /// a method to generate build error format.
        /// </summary>
        /// <param name="errorLists">the error format which from GenerateErrorDesPair method</param>
        /// <returns>the build error list which contained build task information</returns>
        protected List<CCWBuildError> GenerateBuildErrorFormat(List<ErrorDesPair> errorLists)
        {
            List<CCWBuildError> errors = new List<CCWBuildError>();

            if (errorLists == null || errorLists.Count == 0)
            {
                // An empty list is returned instead of null, so callers can add to the result
                // directly.
                return errors;
            }

            Micro800BuildError errorVal;
            foreach (ErrorDesPair errorObj in errorLists)
            {
                errorVal = new Micro800BuildError();
                errorVal.Navigate += NavigateError;
                errorVal.Type = errorObj.errType;
                errorVal.Description = errorObj.errorMessage;
                string errorPath = GetErrorPathPrefix();
                if (errorObj.pageID != null)
                {
                    // For example, prefix "Module", slot 2 and page "General" give
                    // "Module2.General". The slot here is zero-based, unlike the number in the
                    // slot message.
                    errorVal.ErrorPath = string.Format("{0}{1}.{2}", errorPath, errorObj.slotID, errorObj.pageID);
                }
                else
                {
                    errorVal.ErrorPath = string.Format("{0}{1}", errorPath, errorObj.slotID);
                }

                errorVal.FeatureCategory = GetFeatureCategory();
                errors.Add(errorVal);
            }

            return errors;
        }
    }
}
