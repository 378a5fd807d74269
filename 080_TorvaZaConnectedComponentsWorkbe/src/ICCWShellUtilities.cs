/*
 * Declares the shell operations a caller uses to drive the workbench. These include running build,
 * download, upload, save and debug; opening tool, output and error windows; and querying or
 * editing the controller project's configurations, resources and variables. Many variable queries
 * return a ZalveLia_RESULT status and hand their data back through out parameters, so a caller
 * reads both the status and the outputs. Several lookups come in pairs, with and without an
 * explicit ServiceProvider argument.
 */
using System.Collections.Generic;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Control;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using System;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public interface ICCWShellUtilities
    {
        void ExecuteDownload();
        void ExecuteBuild();
        /// <summary>
        /// customIn and customOut are passed by reference, so the command may read both and replace
        /// either.
        /// </summary>
        void ExecuteShellMenuCommand(string strCommandGuid, int command, ref object customIn, ref object customOut);
        void ExecuteUpload();
        void ExecuteSave();
        /// <summary>
        /// waitBuildToFinish defaults to false, so a call with no argument does not ask to wait for
        /// the build to finish.
        /// </summary>
        void BuildMicro800Project(bool waitBuildToFinish = false);
        /// <summary>
        /// waitCleanToFinish likewise defaults to false when omitted.
        /// </summary>
        void CleanMicro800Project(bool waitCleanToFinish = false);
        IAcfCamProject GetCamProject();
        IEnumerable<IAcfProject> GetCCWProjects();
        /// <summary>
        /// This overload takes the ServiceProvider explicitly instead of leaving the choice to the
        /// implementation.
        /// </summary>
        IEnumerable<IAcfProject> GetCCWProjects(ServiceProvider sp);
        IEnumerable<IAcfConfiguration> GetConfigurations(ServiceProvider sp);
        IAcfResource GetResource();
        IEnumerable<IAcfResource> GetResources(ServiceProvider sp);
        ServiceProvider GetServiceProvider();
        ZalveLia_RESULT RemoveConfiguration(IAcfConfiguration config);
        bool IsCompilationUpToDate();
        bool IsProjectDirty();
        void ExecuteDebug();
        void BringUpErrorListWindow(bool ShowErrors, bool ShowWarnings);
        void BringUpMicro800ToolWindow();
        void BringUpOutputWindow();
        void ActivateGeneralOutputPane();
        void ShowLCDDisplayToolWindow(bool showCommAccess, bool showLCD);
        void ShowCommunicationAccessWindow(bool showCommAccess, bool showLCD);
        /// <summary>
        /// A single entry point serves both directions; the isUpload flag selects between them.
        /// </summary>
        ZalveLia_RESULT ExecuteLogicalValueUploadDownload(bool isUpload);
        object SaveLogicalValue();
        bool RestoreLogicalValue(object logicalValueInfo, string oldscope, string newscope);
        ZalveLia_RESULT ResetDownloadMode();
        string GetMicro800ProjectPath();
        void OpenProgramsEditor(string pouName, bool debug);
        void OpenVariableEditor(string pouName, bool debug);
        void WriteToOutputWindowGeneralPane(string localizedStringToOutput, bool clearWindow);
        void WriteToOutputWindowBuildPane(string localizedStringToOutput, bool clearWindow);
        IEnumerable<VariableInfo> GetGlobalVariableInfo();
        void UpdateGlobalVariables(IEnumerable<VariableInfo> srcVariables, bool removeLcdSupport);
        /// <summary>
        /// Both channel arrays come back through out parameters alongside the returned status.
        /// </summary>
        ZalveLia_RESULT GetEmbeddedIOPorts(out ushort[] allInputChannels, out ushort[] allOutputChannels);
        void SelectMicro800DeviceInTreeview();
        void WriteToStatusBar(string StatusMessage);
        void GenerateOutput(string OutputPaneTitle, List<OutputMessage> Messages, bool ClearOutputPane, string LogFilePath, bool errorListShown);
        void RemoveOutputPane(string Title);
        IMotionZalveLiaUtil MotionUtils { get; }
        ISymbolTableUtils SymbolTableUtils { get; }
        Version GetCAMEngineVersion();
        Version GetCAMProjectVersion(string projectPath);
        IEnumerable<IAcfVariable> GetAllChannelVariables(Func<IAcfVariable, bool> f);
        IEnumerable<IAcfVariable> GetVariables(IAcfResource resource);
        IEnumerable<IAcfVariable> GetGlobalVariables();
        /// <summary>
        /// The three overloads differ only in how many details of the chosen variable they return
        /// through out parameters. C# picks the overload from the out arguments the caller lists.
        /// </summary>
        ZalveLia_RESULT SelectVariableFromDictionary(out string varName, out int acfStandardDatatypeEnum, out int arrayDimension, out bool isUserDefinedType, out bool isComplex);
        ZalveLia_RESULT SelectVariableFromDictionary(out string varName, out string acfVarType);
        ZalveLia_RESULT SelectVariableFromDictionary(out string varName, out string acfVarType, out ushort totalSize, out bool isBasicType, out int dimension);
        ZalveLia_RESULT GetVariableDimension(string varName, out int dimension);
        ZalveLia_RESULT VariableIsComplex(string varName, out bool isComplex);
        ZalveLia_RESULT GetVariableAccessRights(string varName, out ZalveLia_VariableReadWriteAccess accessRights);
        ZalveLia_RESULT VariableIsElementOfStructure(string varName, out bool isElementOfStructure);
        ZalveLia_RESULT VariableDatatypeIsUserDefined(string varName, out bool isUserDefined);
        /// <summary>
        /// Unlike the overload above, this one takes a data type name rather than a variable name
        /// and returns a bool instead of a status.
        /// </summary>
        bool VariableDatatypeIsUserDefined(string acfDataTypeName);
        int GetAcfStandardDataTypeEnum(string dataTypeName);
        int GetVariableStandardDatatypeEnum(string name);
        bool VariableExistsInResource(string name);
        ZalveLia_RESULT ValidateVariableCreation(string varName, string varDataType, out string errorStr);
        ZalveLia_RESULT GetArrayLimitPerDimension(string varName, out List<long> totalLimit);
        ZalveLia_RESULT GetVariableDetails(string varName, out string acfVarType, out ushort totalSize, out bool isBasicType, out int dimension);
        string GenerateVariableName(string VariableName);
        bool IsVariableGlobal(string VariableName);
        IAcfVariable GetAnyAcfVariable(IAcfResource acfResource, string variableName);
        void SetCodeOptimizationEnabled(bool optimize);
        void SetTargetSupportsOptimizedTicCode(bool optimize);
        void EnableDataValueUploadDownload(bool enabled);
        void ClearOutputPane(string title);
        /// <summary>
        /// fImmediateUpdate defaults to false when omitted.
        /// </summary>
        void UpdateCommandUI(bool fImmediateUpdate = false);
        DeviceContext GetCurrentDeviceContext();
        int GetBuildWarningNumber();
        int GetBuildErrorNumber();
        /// <summary>
        /// Registration and unregistration take the same INotifyPropertyChanged owner, and each
        /// returns a bool for whether the call took effect.
        /// </summary>
        bool RegisterToEventListener(INotifyPropertyChanged owner);
        bool UnregisterFromEventListener(INotifyPropertyChanged owner);
        IVsHierarchy GetControllerConfigHierarchy();
        IVsWindowFrame GetToolWindow(Guid toolWindowGuid);
    }
}
