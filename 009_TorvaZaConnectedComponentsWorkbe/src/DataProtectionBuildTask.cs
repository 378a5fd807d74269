/*
 * Checks the protected-variable list of the controller's data-protection configuration at build
 * time and reports problems as build errors. Execute returns null unless the controller supports
 * data protection and a DataProtectionConfig object is found. It stores that object in the
 * DataProtectionConfig property, and Compile then runs ValidateVariables on it. Any messages are
 * turned into command-navigation build errors. ValidateVariables opens a virtual-address resolver
 * session, checks each protected variable against the project, writes Valid, ErrorMsg and
 * VirtualAddress back onto that variable, and then closes the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.Reflection;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell.Interop;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DataProtection;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Data Protection build task
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class DataProtectionBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Logger for the class
        /// </summary>
        private static SELDALOR.Logger.CCWLogger logger = null;

        /// <summary>
        /// Gets the logger instance for the class
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // The logger is created on first use and then shared by every instance. Inside
                    // this getter the declaring type is DataProtectionBuildTask.
                    logger = SELDALOR.Logger.CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        /// <summary>
        /// Max number of protected variables
        /// </summary>
        private const int MAX_VARIABLE_COUNT = 60 ;

        /// <summary>
        /// Max dimension size support
        /// </summary>
        private const int MAX_ARRAY_DIMENSION_SUPPORT = 3;

        /// <summary>
        /// Gets the data protection config data
        /// </summary>
        private DataProtectionConfig DataProtectionConfig { get; set; }

        /// <summary>
        /// DataProtectionBuildTask constructor
        /// </summary>
        public DataProtectionBuildTask() : base()
        {
        }

        /// <summary>
        /// Generate the CCWBuildError list from the compile results
        /// </summary>
        /// <param name="errorList"></param>
        /// <param name="warnList"></param>
        /// <returns></returns>
        private List<CCWBuildError> GenerateBuildErrorFormat(List<string> errorList, List<string> warnList)
        {
            // A null or empty message list gives null, not an empty list. So when Compile fails
            // without any message, for example because the shell utilities service is missing,
            // Execute returns null.
            if (null == errorList || errorList.Count <= 0)
            {
                return null;
            }
            List<CCWBuildError> buildEList = new List<CCWBuildError>();
            foreach (string err in errorList)
            {
                BuildErrorNavigationViaCommand navCommand = new BuildErrorNavigationViaCommand();
                navCommand.Navigate += new EventHandler(this.NavigateError);
                navCommand.Type = CCWBuildErrorType.BUILD_ERROR;
                navCommand.Description = err;
                // Every message gets the same command name and ID, so navigating from any of these
                // entries runs the same command. The entries differ only in their description
                // text.
                navCommand.CommandName = "{39D28AF3-E975-4B34-BBE0-7F6FB0E9149A}";
                navCommand.CommandID = 0x1216;
                buildEList.Add(navCommand);
            }

            return buildEList;
        }


        /// <summary>
        /// override the execute method
        /// this function will be called after generation
        /// </summary>
        /// <returns>the build errors, or null if none</returns>
        public override List<CCWBuildError> Execute()
        {
            if (!BuildTaskHelper.IsSupportDataProtection())
            {
                return null;
            }

            // Looks up the configuration object with instance argument 0xffff. If no object is
            // found, or it is not a DataProtectionConfig, the task reports nothing.
            DataProtectionConfig dataProtection = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_DataProtectionConfig, 0xffff) as DataProtectionConfig;
            if (dataProtection != null)
            {
                // ValidateVariables reads this property. If Compile is called before Execute has
                // set it, validation fails with an empty message list.
                DataProtectionConfig = dataProtection;
            }
            else
            {
                return null;
            }

            List<CCWBuildError> errList = new List<CCWBuildError>();

            List<string> errorList = null;
            List<string> warnList = null;
            // When compilation succeeds, errList stays the empty list made above and is returned
            // empty.
            bool compileRes = Compile(out errorList, out warnList);
            if (!compileRes)
            {
                errList = this.GenerateBuildErrorFormat(errorList, warnList);
            }

            return errList;
        }

        /// <summary>
        /// validate Data protection variables
        /// </summary>
        /// <param name="errList"></param>
        /// <param name="warnList"></param>
        /// <returns></returns>
        public bool Compile(out List<string> errList, out List<string> warnList)
        {
            var result = true;
            // The warning list is always returned empty, and ValidateVariables alone decides the
            // result.
            warnList = new List<string>();
            if (!ValidateVariables(out errList))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gets the error message for a VA resolver error flag
        /// </summary>
        private string GetVAResolverErrorMessage(VAResolverErrorFlag errorFlag, string varName = null)
        {
            // RESOLVER_OK gives null, and so does any flag that no case below handles.
            if (errorFlag != VAResolverErrorFlag.RESOLVER_OK)
            {
                switch (errorFlag)
                {
                    // Symbol Table non-exist.
                    case VAResolverErrorFlag.RESOLVER_SYMAP_NOT_EXIST:
                        return DataAndMetadataRes.VAResolverSymbolTableNotExistMessage;

                    // General failure
                    case VAResolverErrorFlag.RESOLVER_GENERAL_FAIL:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;
                    // Internal error: 
                    case VAResolverErrorFlag.RESOLVER_INTERNAL_ERROR:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;
                    //Warning: DESTROY_API() called without Create_API()
                    case VAResolverErrorFlag.RESOLVER_DESTORY_API_WARNING:
                        return DataAndMetadataRes.VAResolverGeneralFailMessage;

                    // Only this flag uses the variable name. Without a name the message names
                    // "Unknown", which is what happens when the call after VAResolverBegin passes
                    // no name.
                    case VAResolverErrorFlag.RESOLVER_CAN_NOT_RESOLVE:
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
        /// Invalidate a protected variable and set its error message
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="protectedVAR"></param>
        /// <param name="validation"></param>
        private void InvalidateBuildObjects(string errorMsg, ProtectedVariable protectedVAR, ref bool validation)
        {
            // Clears the caller's overall result through ref and leaves the failure reason on the
            // variable object itself, so the shared config shows which entries failed.
            validation = false;
            protectedVAR.Valid = false;
            protectedVAR.ErrorMsg = errorMsg;
        }


        /// <summary>
        /// validate variables
        /// </summary>
        /// <param name="errList"></param>
        /// <returns></returns>
        private bool ValidateVariables(out  List<string> errList)
        {
            errList = new List<string>();
            bool validation = true;
            // These early returns all happen before VAResolverBegin, so no resolver session is
            // open that would need VAResolverEnd.
            if (DataProtectionConfig == null)
            {
                Logger.DebugFormat("Failed to get data protection Config.");
                return false;
            }

            ICCWShellUtilities ccwShellUtilities = CCWSingletons.CCWSingleton.Instance.GetServiceProvider(CCWSingletons.CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtilities == null)
            {
                Logger.Error("Failed to get ICCWShellUtilities interface!");
                return false;
            }

            ISymbolTableUtils symbolTableUtils = ccwShellUtilities.SymbolTableUtils;
            if (null == symbolTableUtils)
            {
                Logger.Error("Failed to get ISymbolTableUtils interface!");
                return false;
            }

            // Ask ZalveLia 5 libs if the symbol addr can be found in the mapping file.
            var res = VAResolverErrorFlag.RESOLVER_OK;
            // We can just so a vaResolver start before end-, no matter in BUILD or in Intellisense.
            res = symbolTableUtils.VAResolverBegin();
            // If the session cannot start, the only error is the message for this flag and no
            // variable is checked. VAResolverEnd is still called below.
            if (res != VAResolverErrorFlag.RESOLVER_OK)
            {
                validation = false;
                errList.Add(GetVAResolverErrorMessage(res));
            }
            else
            {
                if (null != DataProtectionConfig && DataProtectionConfig.VarList != null)
                {
                    // Exceeding the limit adds one error but does not stop the loop. For example,
                    // 61 variables give the limit error plus any per-variable errors.
                    if (DataProtectionConfig.VarList.Count > MAX_VARIABLE_COUNT)
                    {
                        var errMsg = PresentationAndUIRes.DataProtectionMaxLimitExceedError;
                        errList.Add(errMsg);
                        validation = false;
                    }
                    foreach (ProtectedVariable var in DataProtectionConfig.VarList)
                    {
                        // The per-variable state is reset first so results from an earlier build
                        // do not remain on variables that now pass.
                        var.ErrorMsg = string.Empty;
                        var.Valid = true;

                        // variable exists
                        if (!ccwShellUtilities.VariableExistsInResource(var.Name))
                        {
                            var errMsg = string.Format(DataAndMetadataRes.DataProtectionVariableNotExistMessage, var.Name, var.DataType);
                            errList.Add(errMsg);
                            InvalidateBuildObjects(errMsg, var, ref validation);
                        }
                        else
                        {
                            bool isUserDefined = false;
                            int arrayLevel = 0;
                            var dataType = string.Empty;
                            ushort size = 0;

                            // The checks below form one chain, and the first failing check is the
                            // only error reported for that variable.
                            ccwShellUtilities.GetVariableDetails(var.Name, out dataType, out size, out isUserDefined, out arrayLevel);
                            // Validate Data Type change
                            if (!var.DataType.Equals(dataType))
                            {
                                var errMsg = string.Format(PresentationAndUIRes.DataProtectionDataTypeChangedError, var.Name, var.DataType, dataType);
                                errList.Add(errMsg);
                                InvalidateBuildObjects(errMsg, var, ref validation);
                            }
                            else if (!var.TotalSize.Equals(size))
                            {
                                var errMsg = string.Format(PresentationAndUIRes.DataProtectionSizeChangedError, var.Name);
                                errList.Add(errMsg);
                                InvalidateBuildObjects(errMsg, var, ref validation);
                            }
                            else if (!var.Dimensions.Count.Equals(arrayLevel))
                            {
                                var errMsg = string.Format(PresentationAndUIRes.DataProtectionDimensionChangedError, var.Name);
                                errList.Add(errMsg);
                                InvalidateBuildObjects(errMsg, var, ref validation);
                            }
                            else if (false == isUserDefined)
                            {
                                var errMsg = string.Format(PresentationAndUIRes.DataProtectionUserDefinedDataTypeError, var.Name);
                                errList.Add(errMsg);
                                InvalidateBuildObjects(errMsg, var, ref validation);
                            }
                            else if (arrayLevel > MAX_ARRAY_DIMENSION_SUPPORT)
                            {
                                var errMsg = string.Format(PresentationAndUIRes.DataProtectionInvalidArrayDimesnionError, var.Name);
                                errList.Add(errMsg);
                                InvalidateBuildObjects(errMsg, var, ref validation);
                            }
                            else
                            {
                                var isStructure = false;
                                // If this lookup itself fails, the result is only logged. The
                                // variable stays Valid with no address assigned, and the overall
                                // result is not changed.
                                if (ccwShellUtilities.VariableIsElementOfStructure(var.Name, out isStructure) != ZalveLia_RESULT.ISG_OK)
                                {
                                    Logger.ErrorFormat("Data Protection: Failed to check variable '{0}' is structure!", var.Name);
                                }
                                // not support structure
                                else if (isStructure)
                                {
                                    var errMsg = string.Format(PresentationAndUIRes.DataProtectionStructureNotSupportedError, var.Name);
                                    errList.Add(errMsg);
                                    InvalidateBuildObjects(errMsg, var, ref validation);
                                }
                                // not support sub element
                                else if ((var.Name.Contains('.')) || (var.Name.Contains('[') && var.Name.Contains(']')))
                                {
                                    var errMsg = string.Format(PresentationAndUIRes.DataProtectionSubElementNotSupportedError, var.Name);
                                    errList.Add(errMsg);
                                    InvalidateBuildObjects(errMsg, var, ref validation);
                                }
                                else
                                {
                                    // normal variable
                                    var tableItemName = ccwShellUtilities.GenerateVariableName(var.Name);
                                    var resolvedAddr = 0u;
                                    // res is reused here, and a failure is reported under this
                                    // variable's name through GetVAResolverErrorMessage.
                                    res = symbolTableUtils.VAResolverGetVA(tableItemName, ref resolvedAddr);
                                    if (res != VAResolverErrorFlag.RESOLVER_OK)
                                    {
                                        var errMsg = GetVAResolverErrorMessage(res, var.Name);
                                        errList.Add(errMsg);
                                        InvalidateBuildObjects(errMsg, var, ref validation);
                                    }
                                    else
                                    {
                                        // assign virtual address
                                        var.VirtualAddress = (ushort)resolvedAddr;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When VarList is null, this log is the only effect and the overall result
                    // stays true.
                    Logger.DebugFormat("Failed to get Data Protection Config.");
                }

            }

            // Assure that a VaResolverEnd() is called at every end of every exit point.
            symbolTableUtils.VAResolverEnd();

            // False means at least one check above failed. errList then holds a message for each
            // failure, except when the structure lookup failed, which is only logged.
            return validation;
        }
    }
}
