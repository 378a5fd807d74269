/*
 * Builds the datalog part of a Micro800 project. It finds the datalog configuration object, checks
 * each logged variable in each data set against the project's symbols, writes the resolved file
 * and turns any error and warning strings into build errors. Execute sets the DLG_Manager field
 * before it calls Compile. Compile, ValidateVariables and the error helpers all read that field,
 * so Compile depends on Execute having run first. ValidateVariables also resets and then sets the
 * Valid and ErrorMsg flags on every set and variable it checks, and saves the configuration
 * whether or not validation passed.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Reflection;
    using Micro800DeviceDetailsDataModel.DLGRCP;
    using Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using SELDALOR.Logger;
    using SELDALOR.Micro800.Globalization;

    /// <summary>
    /// Datalog build task class.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class DatalogBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Logger instance variable.
        /// </summary>
        private static CCWLogger logger;

        /// <summary>
        /// DLG_Manager instance variable.
        /// </summary>
        private DLG_Manager DLG_Manager;

        /// <summary>
        /// Gets the Logger instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                // The logger is created lazily on first use and cached in the static field. Every
                // instance of the task shares it.
                if (logger == null)
                {
                    // GetCurrentMethod here is the property getter, so DeclaringType is
                    // DatalogBuildTask and the logger is named after this class.
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DatalogBuildTask class.
        /// </summary>
        public DatalogBuildTask()
            : base()
        {
        }

        /// <summary>
        /// A method to generate error format.
        /// </summary>
        /// <param name="errorList">error list</param>
        /// <param name="warnList">warning list</param>
        /// <returns>Error format list</returns>
        private List<CCWBuildError> GenerateBuildErrorFormat(List<string> errorList, List<string> warnList)
        {
            // Returns null only when both lists are null or empty. If either list has entries, a
            // list of build errors is built.
            if (errorList == null || errorList.Count == 0)
            {
                if (warnList == null || warnList.Count == 0)
                {
                    return null;
                }
            }

            List<CCWBuildError> errors = new List<CCWBuildError>();
            Micro800BuildError err;
            // Each error string becomes one Error entry and each warning string one Warning entry.
            // Errors come first, and all entries share the "Datalog" path and the datalog feature
            // category.
            foreach (string errorMsg in errorList)
            {
                err = new Micro800BuildError();
                // The navigation handler is attached to each entry so that selecting it in the
                // error list can lead back to the datalog feature.
                err.Navigate += new System.EventHandler(NavigateError);
                err.Type = CCWBuildErrorType.Error;
                err.Description = errorMsg;
                err.ErrorPath = "Datalog";
                err.FeatureCategory = SuperTDBConstants.CAT_Datalog;
                errors.Add(err);
            }

            foreach (string warningMsg in warnList)
            {
                err = new Micro800BuildError();
                err.Navigate += new System.EventHandler(NavigateError);
                err.Type = CCWBuildErrorType.Warning;
                err.Description = warningMsg;
                err.ErrorPath = "Datalog";
                err.FeatureCategory = SuperTDBConstants.CAT_Datalog;
                errors.Add(err);
            }

            return errors;
        }

        /// <summary>
        /// Executes this build task.
        /// </summary>
        /// <remarks>
        /// Implemented from ICCWBuildTask
        /// </remarks>
        /// <returns>List of errors</returns>
        public override List<CCWBuildError> Execute()
        {
            // Verify if datalog is supported.
            if (!BuildTaskHelper.IsSupportDatalog())
            {
                // A null result, rather than an empty list, is returned whenever the task does
                // nothing: datalog is not supported, the config object is missing, or it has no
                // manager.
                return null;
            }

            // ushort.MaxValue is passed as the second lookup argument alongside the datalog config
            // GUID.
            ICIPConfigObject cipObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_DatalogConfig, ushort.MaxValue);
            if (cipObj != null)
            {
                DatalogObject datalogObj = cipObj as DatalogObject;
                // The manager is stored in a field because Compile, ValidateVariables and the
                // error helpers all use it after this point.
                DLG_Manager = datalogObj.DLG_Manager;
                if (DLG_Manager == null)
                {
                    Logger.DebugFormat("Failed to get DLG_Manager.");
                    return null;
                }
            }
            else
            {
                return null;
            }

            List<CCWBuildError> errorList = new List<CCWBuildError>();
            List<string> errList = null;
            List<string> warnList = null;
            // Compile fills both out lists even when it fails, so they can go straight into the
            // error formatter.
            bool compileResult = Compile(out errList, out warnList);
            if (!compileResult)
            {
                // When compiling fails, the empty list created above is replaced. If the failure
                // left no error or warning strings, for example when only the up-to-date check
                // failed, this replacement is null.
                errorList = GenerateBuildErrorFormat(errList, warnList);
            }

            // On success an empty list is returned, which is different from the null returned when
            // datalog is skipped.
            return errorList;
        }

        /// <summary>
        /// A method to compile the datalog.
        /// </summary>
        /// <param name="errList">out error lists</param>
        /// <param name="warnList">out warning lists</param>
        /// <returns>true if compile succeeded</returns>
        public bool Compile(out List<string> errList, out List<string> warnList)
        {
            // Tracks whether validation and the file write both succeeded. It is kept apart from
            // the final result, which also needs the up-to-date check.
            bool validationResult = true;
            // Warnings are never added here, so the list always comes back empty.
            warnList = new List<string>();

            // Delete the existing DLGRCP xml file.
            DLG_Manager.DeleteVAFile();

            // Validate variables
            if (ValidateVariables(out errList))
            {
                // Run datalog build task
                if (!DLG_Manager.WriteVAFile(true))
                {
                    // The write-failure message is appended after any validation messages, and the
                    // file is deleted again so that no partly written file remains.
                    errList.Add(string.Format(DataAndMetadataRes.DatalogWriteDLGFileFailMessage));

                    // Delete the existing DLGRCP xml file.
                    DLG_Manager.DeleteVAFile();
                    validationResult = false;
                }
            }
            else
            {
                // When validation fails, the file deleted at the start is not rewritten. A failed
                // build therefore leaves no DLGRCP file.
                validationResult = false;
            }

            // Check to see if config file is up to date.
            bool buildResult = validationResult ? DLG_Manager.IsConfigFileUpToDate() : false;

            // Set CCWCompileStatus based on build result.
            DLG_Manager.SetBridgeManagerCompileStatus(validationResult);
            // The bridge compile status receives validationResult, but the method returns
            // buildResult. The returned value can be false while the status is true, when
            // validation passed but the config file is not up to date.
            return buildResult;
        }

        /// <summary>
        /// Gets the error message for the given VAResolver error flag.
        /// </summary>
        /// <param name="errorFlag">VAResolver error flag</param>
        /// <param name="varName">variable name</param>
        /// <returns>The error message, or null if there is no error.</returns>
        private string GetVAResolverErrorMessage(VAResolverErrorFlag errorFlag, string varName = null)
        {
            // None produces null, and so does any flag not named in the switch, because control
            // falls out of the switch to the final return.
            if (errorFlag != VAResolverErrorFlag.None)
            {
                switch (errorFlag)
                {
                    case VAResolverErrorFlag.ErrSymTableNotExist:
                        // A missing symbol table has its own message. The general,
                        // uninitialised-handle and library failures all share the general message.
                        return DataAndMetadataRes.VAResolverSymbolTableNotExistMessage;
                    case VAResolverErrorFlag.ErrGeneral:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;
                    case VAResolverErrorFlag.ErrHandleNotInit:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;
                    case VAResolverErrorFlag.ErrLibFailure:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;
                    case VAResolverErrorFlag.ErrNotPersistent:
                        // Only a non-persistent variable gets a message naming the variable. With
                        // a null or empty name, the literal "Unknown" is put into the message
                        // instead.
                        if (!string.IsNullOrEmpty(varName))
                        {
                            return string.Format(DataAndMetadataRes.VAResolverAddressCannotResolvedMessage, varName);
                        }
                        else
                        {
                            return string.Format(DataAndMetadataRes.VAResolverAddressCannotResolvedMessage, "Unknown");
                        }

                }
            }
            return null;
        }

        /// <summary>
        /// Validates the variable data type.
        /// </summary>
        /// <param name="ccwShellUtils">shell utilities</param>
        /// <param name="varVA">the logged variable</param>
        /// <param name="setVA">the data set holding the variable</param>
        /// <returns>True if the data type is unchanged; otherwise false.</returns>
        private bool ValidateVariableDataTypeUnChanged(ICCWShellUtilities ccwShellUtils, DLGRCP_VarVA varVA, DLGRCP_Set setVA)
        {
            // A missing utilities service counts as a changed type, so the caller reports the
            // variable as failed.
            if (ccwShellUtils == null)
            {
                return false;
            }

            // Check if the variable data type changed.
            int newDataTypeEnum = ccwShellUtils.GetVariableStandardDatatypeEnum(varVA.Name);
            // The type saved in the datalog entry is compared with the variable's current standard
            // type after it is converted to the DLGRCP type set. Any mismatch means the variable
            // was retyped since it was added.
            if (varVA.VarDataType != DLGRCP_Helper.GetDLGRCPDatatype(newDataTypeEnum))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks the data set and the variable as invalid with the given error message.
        /// </summary>
        /// <param name="errorMsg">the error message</param>
        /// <param name="dlgSet">the data set</param>
        /// <param name="dlgVar">the variable</param>
        /// <param name="validation">the validation result, set to false</param>
        private void InvalidateBuildObjects(string errorMsg, DLGRCP_Set dlgSet, DLGRCP_VarVA dlgVar, ref bool validation)
        {
            // Each failure clears the overall result and marks both the variable and its set
            // invalid. A set with several failing variables keeps only the last variable's
            // message.
            validation = false;
            dlgVar.Valid = false;
            dlgSet.Valid = false;
            dlgVar.ErrorMsg = errorMsg;
            dlgSet.ErrorMsg = errorMsg;
        }

        /// <summary>
        /// Validates all variables that going to be logged.
        /// </summary>
        /// <param name="errList">out error list</param>
        /// <returns>True if all variables are valid; otherwise return false.</returns>
        private bool ValidateVariables(out List<string> errList)
        {
            // The error list is created before any early return, so callers always get a non-null
            // list.
            errList = new List<string>();
            bool validation = true;
            DLGRCP_Config dlgConfig = DLG_Manager.DatalogConfig;
            // A missing config, shell service or symbol table service ends validation with false
            // and adds nothing to the error list.
            if (dlgConfig == null)
            {
                Logger.DebugFormat("Failed to get DLGRCP_Config.");
                return false;
            }

            ICCWShellUtilities ccwShellUtils =
                CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtils == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                return false;
            }

            ISymbolTableUtils vaUtils = ccwShellUtils.SymbolTableUtils;
            if (vaUtils == null)
            {
                Logger.Error("Failed to get ISymbolTableUtils interface!");
                return false;
            }

            VAResolverErrorFlag vaResultFlag = VAResolverErrorFlag.None;

            // Initialize the symbol table.
            vaResultFlag = vaUtils.VAResolverBegin();
            if (vaResultFlag != VAResolverErrorFlag.None)
            {
                // First time try to create the symbol table.
                validation = false;
                errList.Add(GetVAResolverErrorMessage(vaResultFlag));
                return validation;
            }

            if (dlgConfig.DLGRCP_Set != null)
            {
                // More than 10 data sets records an error, but each set is still checked below so
                // that its variables also get flags and messages.
                if (dlgConfig.DLGRCP_Set.Count > 10)
                {
                    errList.Add(DataAndMetadataRes.DatalogBuildDataSetExceedMaximumMessage);
                    validation = false;
                }

                foreach (DLGRCP_Set dlgSet in dlgConfig.DLGRCP_Set)
                {
                    // Flags are reset at the start of each set so that results from a previous
                    // build do not carry over.
                    dlgSet.ErrorMsg = string.Empty;
                    dlgSet.Valid = true;

                    // Reset the string count.
                    int stringCount = 0;
                    // A set with more than 128 variables gets one error, and its variables are
                    // skipped. Their Valid and ErrorMsg values stay as they were.
                    if (dlgSet.DLGRCP_VarVA.Count > 128)
                    {
                        errList.Add(string.Format(DataAndMetadataRes.DatalogBuildDataSetVariableExceedMaximumRecipeListMessage,
                            dlgSet.Name));
                        validation = false;
                    }
                    else
                    {
                        foreach (DLGRCP_VarVA dlgVar in dlgSet.DLGRCP_VarVA)
                        {
                            dlgVar.ErrorMsg = string.Empty;
                            dlgVar.Valid = true;
                            // STRING variables are counted as they are visited, whether or not
                            // they pass the checks below. The string limit further down compares
                            // against this running count for the set.
                            if (string.Equals(dlgVar.ISaDataType, "STRING", StringComparison.OrdinalIgnoreCase))
                            {
                                stringCount++;
                            }

                            // Checks run in a fixed order and the first one to fail invalidates
                            // the variable. In order they cover existence, an unchanged type, not
                            // complex, not a structure element, not user-defined, at most 3
                            // dimensions and the string limit. Only a variable that passes all of
                            // them gets an address lookup.
                            if (!ccwShellUtils.VariableExistsInResource(dlgVar.Name))
                            {
                                string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildVariableNotExistMessage,
                                    dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                errList.Add(errorMsg);
                                InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                            }
                            else if (!ValidateVariableDataTypeUnChanged(ccwShellUtils, dlgVar, dlgSet))
                            {
                                string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildVariableNotExistMessage,
                                    dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                errList.Add(errorMsg);
                                InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                            }
                            else
                            {
                                ZalveLia_RESULT hr = ZalveLia_RESULT.SR_NoError;
                                bool isComplex = false;
                                hr = ccwShellUtils.VariableIsComplex(dlgVar.Name, out isComplex);
                                // A non-success result from the shell call is treated like a
                                // positive answer, so a query that cannot be answered also fails
                                // the variable.
                                if (isComplex || hr != ZalveLia_RESULT.SR_NoError)
                                {
                                    string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildVariableNotExistMessage,
                                        dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                    errList.Add(errorMsg);
                                    InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                                }
                                else
                                {
                                    bool isElementOfStructure = false;
                                    hr = ccwShellUtils.VariableIsElementOfStructure(dlgVar.Name, out isElementOfStructure);
                                    if (isElementOfStructure || hr != ZalveLia_RESULT.SR_NoError)
                                    {
                                        string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildVariableNotExistMessage,
                                            dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                        errList.Add(errorMsg);
                                        InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                                    }
                                    else
                                    {
                                        // Check if the variable data type is a user defined data type.
                                        bool isTypeUserDefined = false;
                                        hr = ccwShellUtils.VariableDatatypeIsUserDefined(dlgVar.Name, out isTypeUserDefined);
                                        if (isTypeUserDefined || hr != ZalveLia_RESULT.SR_NoError)
                                        {
                                            string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildVariableNotExistMessage,
                                                dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                            errList.Add(errorMsg);
                                            InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                                        }
                                        else
                                        {
                                            // Check if the variable is an array more than 3 dimensions.   
                                            int dimensions = 0;
                                            hr = ccwShellUtils.GetVariableDimension(dlgVar.Name, out dimensions);
                                            if (dimensions > 3 || hr != ZalveLia_RESULT.SR_NoError)
                                            {
                                                string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildVariableNotExistMessage,
                                                    dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                                errList.Add(errorMsg);
                                                InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                                            }
                                            else if (stringCount > 4)
                                            {
                                                string errorMsg = string.Format(DataAndMetadataRes.DatalogBuildStringTypeLimitExceededMessage,
                                          dlgVar.Name, dlgVar.ISaDataType, dlgSet.Name);
                                                errList.Add(errorMsg);
                                                InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                                            }
                                            else
                                            {
                                                // Get Virtual Address using Symbol Table API.
                                                uint VirtualAddress = 0;
                                                // The helper is used to generate the name passed to
                                                // the symbol table lookup.
                                                string nonArrayVarName = DLGRCP_Helper.GenerateVariableName(dlgVar.Name);
                                                vaResultFlag = vaUtils.VAResolverGetVA(nonArrayVarName, ref VirtualAddress);

                                                if (vaResultFlag == VAResolverErrorFlag.None)
                                                {
                                                    // The resolved address is stored on the variable as
                                                    // an unsigned 16-bit value.
                                                    dlgVar.VirtualAddress = (ushort)VirtualAddress;
                                                }
                                                else
                                                {
                                                    // The variable's name is passed so that a
                                                    // non-persistent variable gets a message naming it.
                                                    string errorMsg = GetVAResolverErrorMessage(vaResultFlag, dlgVar.Name);
                                                    errList.Add(errorMsg);
                                                    InvalidateBuildObjects(errorMsg, dlgSet, dlgVar, ref validation);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A config with no set list is only logged, and validation stays true.
                Logger.DebugFormat("Failed to get DLGRCP_Set.");
            }

            // The resolver session opened above is closed once every set has been processed.
            vaUtils.VAResolverEnd();

            // Save to xml file
            DLG_Manager.SaveToXMLFile(null);
            
            return validation;
        }
    }
}
