/*
 * Builds the recipe configuration as an exported build task. Execute checks that recipes are
 * supported, gets the recipe manager from the device's recipe config object, stores it in a field
 * and then calls Compile. Compile clears any earlier VA file, runs ValidateVariables, and writes a
 * new VA file only when every check passed. ValidateVariables takes each recipe set and each of
 * its variables through a chain of shell and symbol-table checks, marks failed sets and variables
 * invalid, and resolves a virtual address for each variable that passes. Failure messages become
 * recipe-scoped error entries for the build output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    [Export(typeof(ICCWBuildTask))]
    public class RecipeBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Shared by all instances and created on first use by the Logger property.
        /// </summary>
        private static CCWLogger logger;

        /// <summary>
        /// Set by Execute. Compile and ValidateVariables use it without a null check, so Execute
        /// must have set it first.
        /// </summary>
        private RCP_Manager RCP_Manager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // Names the logger after RecipeBuildTask, the type that declares this getter.
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        
        public RecipeBuildTask()
        {
        }

        /// <summary>
        /// Turns the message strings into Micro800BuildError entries, errors first and then
        /// warnings. Each entry has the path "Recipe", the recipe feature category and
        /// NavigateError as its navigation handler. It returns null only when both lists are null
        /// or empty, so a caller can get null rather than an empty list.
        /// </summary>
        private List<CCWBuildError> GenerateBuildErrorFormat(List<String> errorList, List<string> warnList)
        {
            List<CCWBuildError> buildErrorList = null;

            #region Error Message
            if (errorList == null
                || errorList.Count == 0)
            {
                if (warnList == null
                    || warnList.Count == 0)
                {
                    return null;
                }
            }

            buildErrorList = new List<CCWBuildError>();

            foreach (String errorMessage in errorList)
            {
                // Created as a Micro800BuildError so that the cast below can set the feature
                // category.
                CCWBuildError buildError = new Micro800BuildError();
                buildError.Navigate += new EventHandler(this.NavigateError);
                buildError.Type = CCWBuildErrorType.Error;
                buildError.Description = errorMessage;
                buildError.ErrorPath = "Recipe";
                (buildError as Micro800BuildError).FeatureCategory = SuperTDBConstants.CAT_Recipe;

                buildErrorList.Add(buildError);
            }

            foreach (string warningMessage in warnList)
            {
                CCWBuildError buildWarn = new Micro800BuildError();
                buildWarn.Navigate += new EventHandler(this.NavigateError);
                buildWarn.Type = CCWBuildErrorType.Warning;
                buildWarn.Description = warningMessage;
                buildWarn.ErrorPath = "Recipe";
                (buildWarn as Micro800BuildError).FeatureCategory = SuperTDBConstants.CAT_Recipe;
                buildErrorList.Add(buildWarn);
            }

            #endregion

            return buildErrorList;
        }

        /// <summary>
        /// Returns null when recipes are unsupported or when the recipe config object or its
        /// manager is missing. It returns an empty list when Compile succeeds. When Compile fails,
        /// the result comes from GenerateBuildErrorFormat. That result can also be null when no
        /// message was produced, for example when validation passes but the config file is not up
        /// to date.
        /// </summary>
        public override List<CCWBuildError> Execute()
        {
            if (!BuildTaskHelper.IsSupportRecipe())
            {
                return null;
            }

            ICIPConfigObject obj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_RecipeConfig, 0xFFFF);

            if (null != obj)
            {
                RecipeObject RCPobj = obj as RecipeObject;
                RCP_Manager = RCPobj.RCP_Manager;
                if (null == RCP_Manager)
                {
                    //Log it
                    Logger.DebugFormat("Failed to get RCP_Manager.");
                    return null;
                }
            }
            else
            {
                return null;
            }

            List<CCWBuildError> buildErrList = new List<CCWBuildError>();

            List<String> errList = null;
            List<String> warnList = null;
            // bFlag is false both when validation fails and when the config file is not up to
            // date.
            bool bFlag = Compile(out errList, out warnList);
            if (!bFlag)
            {
                buildErrList = GenerateBuildErrorFormat(errList, warnList);
            }

            return buildErrList;
        }

        /// <summary>
        /// Returns true only if validation and the VA file write both succeeded and the manager
        /// reports the config file up to date. warnList is always left empty here; errList holds
        /// the validation messages plus any write-failure message.
        /// </summary>
        public bool Compile(out List<String> errList, out List<String> warnList)
        {
            bool validation = true;
            warnList = new List<string>();

            // Removes the VA file from an earlier build before validating, so a build that fails
            // validation leaves no VA file behind.
            RCP_Manager.DeleteVAFile();

            if (ValidateVariables(out errList))
            {
                if (!RCP_Manager.WriteVAFile(true))
                {
                    errList.Add(String.Format(DataAndMetadataRes.RecipeWriteDLGFileFailMessage));
                    // Deleted again so that a failed write also leaves no VA file.
                    RCP_Manager.DeleteVAFile();
                    validation = false;
                }
            }
            else
            {
                validation = false;
            }

            // This short-circuits, so IsConfigFileUpToDate is only asked when validation passed.
            bool isUpToDate = validation && RCP_Manager.IsConfigFileUpToDate();

            // The bridge manager is given validation, not isUpToDate, so a passing build with an
            // out-of-date config file still passes true here.
            RCP_Manager.SetBridgeManagerCompileStatus(validation);

            return isUpToDate;
        }

        /// <summary>
        /// Maps a resolver flag to a localized message; success and any flag not listed in the
        /// switch return null. The unresolved case names the variable, or "Unknown" when no name is
        /// given.
        /// </summary>
        private String GetVAResolverErrorMessage(VAResolverErrorFlag errorFlag, string varName = null)
         {
            if (errorFlag != VAResolverErrorFlag.VAResolver_Success)
            {
                switch (errorFlag)
                {
                    case VAResolverErrorFlag.VAResolver_ST_Missing:
                        return DataAndMetadataRes.VAResolverSymbolTableNotExistMessage;
                    case VAResolverErrorFlag.VAResolver_Invalid_Argument:
                    case VAResolverErrorFlag.VAResolver_Metadata_Missing:
                    case VAResolverErrorFlag.VAResolver_OVWrite_FailedVA:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;
                    case VAResolverErrorFlag.VAResolver_UnResolved:
                        if (!String.IsNullOrEmpty(varName))
                        {
                            return String.Format(DataAndMetadataRes.VAResolverAddressCannotResolvedMessage, varName);
                        }
                        else
                        {
                            return String.Format(DataAndMetadataRes.VAResolverAddressCannotResolvedMessage, "Unknown");
                        }
                }
            }
            return null;
        }

        private bool ValidateVariableDataTypeUnChanged(ICCWShellUtilities ccwShellUtils, DLGRCP_VarVA varVA, DLGRCP_Set setVA)
        {
            if (ccwShellUtils == null)
            {
                return false;
            }
            // Compares the data type saved in the recipe with the type the shell now reports for
            // the variable's name, mapped through DLGRCP_Helper; any difference fails the check.
            int variableDatatpyeEnum = ccwShellUtils.GetVariableStandardDatatypeEnum(varVA.Name);
            if (varVA.VarDataType != DLGRCP_Helper.GetDLGRCPDatatype(variableDatatpyeEnum))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks both the variable and its whole set invalid with the same message and clears the
        /// overall result. A later failure in the same set overwrites the set's message, so the set
        /// keeps the last one.
        /// </summary>
        private void InvalidateBuildObjects(string errorMsg, DLGRCP_Set rcpSet, DLGRCP_VarVA rcpVar,
            ref bool validation)
        {
            validation = false;
            rcpVar.Valid = false;
            rcpSet.Valid = false;
            rcpVar.ErrorMsg = errorMsg;
            rcpSet.ErrorMsg = errorMsg;
        }

        /// <summary>
        /// Returns false with an empty errList when the recipe config or a shell interface is
        /// missing; those early returns skip VAResolverEnd and SaveToXMLFile. Otherwise every
        /// variable is checked, errors accumulate instead of stopping the loop, and the result is
        /// false if any check failed.
        /// </summary>
        private bool ValidateVariables(out List<String> errList)
        {
            errList = new List<String>();
            bool validation = true;

            DLGRCP_Config recipeConfig = RCP_Manager.RecipeConfig;

            if (recipeConfig == null)
            {
                Logger.DebugFormat("Failed to get DLGRCP_Config.");
                return false;
            }

            ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.
                GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtilities == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                return false;
            }

            ISymbolTableUtils symbolTableUtils = ccwShellUtilities.SymbolTableUtils;
            if (symbolTableUtils == null)
            {
                Logger.Error("Failed to get ISymbolTableUtils interface!");
                return false;
            }


            VAResolverErrorFlag vaResolverReturn = VAResolverErrorFlag.VAResolver_Success;
            // VAResolverBegin and VAResolverEnd bracket all address lookups, and End is called
            // even when Begin failed.
            vaResolverReturn = symbolTableUtils.VAResolverBegin();
            if (vaResolverReturn != VAResolverErrorFlag.VAResolver_Success)
            {
                validation = false;
                errList.Add(GetVAResolverErrorMessage(vaResolverReturn));
            }
            else
            {
                if (recipeConfig.DLGRCP_Set != null)
                {

                    // More than 10 sets is reported as an error, but each set is still validated.
                    if (recipeConfig.DLGRCP_Set.Count > 10)
                    {
                        errList.Add(DataAndMetadataRes.RecipeBuildRecipeListExceedMaximumMessage);
                        validation = false;
                    }

                    foreach (DLGRCP_Set listObj in recipeConfig.DLGRCP_Set)
                    {
                        // Reset before checking so that flags from an earlier build do not carry
                        // over; stringTypeCount likewise starts again at zero for each set.
                        listObj.ErrorMsg = String.Empty;
                        listObj.Valid = true;
                        int stringTypeCount = 0;
                        // A set with more than 128 variables gets one error, and none of its
                        // variables are checked or resolved.
                        if (listObj.DLGRCP_VarVA.Count > 128)
                        {
                            errList.Add(String.Format(DataAndMetadataRes.RecipeBuildVariableExceedMaximumRecipeListMessage, listObj.Name));
                            validation = false;
                        }
                        else
                        {
                            foreach (DLGRCP_VarVA varObj in listObj.DLGRCP_VarVA)
                            {
                                varObj.ErrorMsg = String.Empty;
                                varObj.Valid = true;

                                // The count is taken before any check, so it includes STRING
                                // variables that fail a later check.
                                if (String.Equals(varObj.ISaDataType, "STRING", StringComparison.OrdinalIgnoreCase))
                                {
                                    stringTypeCount++;
                                }
                                // The checks run in a fixed chain and the first failure wins:
                                // existence, unchanged data type, not complex, not a structure
                                // element, not a user-defined type, a dimension of at most 3, the
                                // string limit, read-write access, and then address resolution.
                                // The first six failures all report the same not-exist message.
                                if (!ccwShellUtilities.VariableExistsInResource(varObj.Name))
                                {
                                    string errMsg = String.Format(DataAndMetadataRes.RecipeBuildVariableNotExistMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                    errList.Add(errMsg);
                                    InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                }
                                else if (!ValidateVariableDataTypeUnChanged(ccwShellUtilities, varObj, listObj))
                                {
                                    string errMsg = String.Format(DataAndMetadataRes.RecipeBuildVariableNotExistMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                    errList.Add(errMsg);
                                    InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);

                                }
                                else
                                {
                                    ZalveLia_RESULT itfResult = ZalveLia_RESULT.ZalveLia_NO_ERROR;
                                    bool isComplex = false;
                                    itfResult = ccwShellUtilities.VariableIsComplex(varObj.Name, out isComplex);
                                    // A non-success result from the shell counts as a failure
                                    // here, just as a complex variable does; the next checks in
                                    // the chain treat their results the same way.
                                    if ((isComplex) || (itfResult != ZalveLia_RESULT.ZalveLia_NO_ERROR))
                                    {
                                        string errMsg = String.Format(DataAndMetadataRes.RecipeBuildVariableNotExistMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                        errList.Add(errMsg);
                                        InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                    }
                                    else
                                    {
                                        bool isElementOfStructure = false;
                                        itfResult = ccwShellUtilities.VariableIsElementOfStructure(varObj.Name, out isElementOfStructure);
                                        if ((isElementOfStructure) || (itfResult != ZalveLia_RESULT.ZalveLia_NO_ERROR))
                                        {
                                            string errMsg = String.Format(DataAndMetadataRes.RecipeBuildVariableNotExistMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                            errList.Add(errMsg);
                                            InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                        }
                                        else
                                        {
                                            bool isUserDefined = false;
                                            itfResult = ccwShellUtilities.VariableDatatypeIsUserDefined(varObj.Name, out isUserDefined);
                                            if ((isUserDefined) || (itfResult != ZalveLia_RESULT.ZalveLia_NO_ERROR))
                                            {
                                                string errMsg = String.Format(DataAndMetadataRes.RecipeBuildVariableNotExistMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                                errList.Add(errMsg);
                                                InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                            }
                                            else
                                            {
                                                int dim = 0;
                                                itfResult = ccwShellUtilities.GetVariableDimension(varObj.Name, out dim);

                                                // Example: a variable with dimension 4 fails here,
                                                // while dimensions 0 to 3 pass.
                                                if ((dim > 3) || (itfResult != ZalveLia_RESULT.ZalveLia_NO_ERROR))
                                                {
                                                    string errMsg = String.Format(DataAndMetadataRes.RecipeBuildVariableNotExistMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                                    errList.Add(errMsg);
                                                    InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                                }
                                                else if (stringTypeCount > 4)
                                                {
                                                    // Reached once the set has counted five STRING
                                                    // variables so far. From then on, every later
                                                    // variable that passes the earlier checks fails here
                                                    // whatever its own type. For example, the fifth
                                                    // STRING variable fails, and so does an INT placed
                                                    // after it.
                                                    string errMsg = String.Format(DataAndMetadataRes.RecipeBuildStringTypeLimitExceededMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                                    errList.Add(errMsg);
                                                    InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                                }
                                                else
                                                {
                                                    ZalveLia_VariableReadWriteAccess varAccessRights;
                                                    varAccessRights = ZalveLia_VariableReadWriteAccess.Read;
                                                    itfResult = ccwShellUtilities.GetVariableAccessRights(varObj.Name, out varAccessRights);
                                                    // Only Read combined with Write passes; read-only
                                                    // and write-only variables fail.
                                                    if (varAccessRights != (ZalveLia_VariableReadWriteAccess.Write | ZalveLia_VariableReadWriteAccess.Read))
                                                    {
                                                        string errMsg = String.Format(DataAndMetadataRes.RecipeInvalidAccessRightsMessage, varObj.Name, varObj.ISaDataType, listObj.Name);
                                                        errList.Add(errMsg);
                                                        InvalidateBuildObjects(errMsg, listObj, varObj, ref validation);
                                                    }
                                                    else
                                                    {

                                                        UInt32 vaValue = 0;
                                                        // The address is looked up under the name that
                                                        // DLGRCP_Helper generates from the variable name,
                                                        // not under the raw name.
                                                        string fullName = DLGRCP_Helper.GenerateVariableName(varObj.Name);
                                                        vaResolverReturn = symbolTableUtils.VAResolverGetVA(fullName, ref vaValue);
                                                        if (vaResolverReturn == VAResolverErrorFlag.VAResolver_Success)
                                                        {
                                                            varObj.VirtualAddress = (UInt16)vaValue;
                                                        }
                                                        else
                                                        {
                                                            string errorMessage = GetVAResolverErrorMessage(vaResolverReturn, varObj.Name);
                                                            errList.Add(errorMessage);
                                                            InvalidateBuildObjects(errorMessage, listObj, varObj, ref validation);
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
                }
                else
                {
                    Logger.DebugFormat("Failed to get DLGRCP_Set.");
                }
            }
            symbolTableUtils.VAResolverEnd();

            // Saves the recipe config whether or not validation passed, as long as the config and
            // the shell interfaces were found.
            RCP_Manager.SaveToXMLFile();
            return validation;
        }
    }
}
