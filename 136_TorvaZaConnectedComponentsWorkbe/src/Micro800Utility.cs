using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using ZalveLia.Acf;
using ZalveLia.ZalveLia5.Internal.Control;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Imperative;
using ZalveLia.ZalveLia5;

namespace SELDALOR.CCWShellUtilities
{
    /// <summary>
    /// The workbench calls of the configuration pages, as static calls: the same concept as the shell utilities
    /// (004), to which they are handed on, plus the POU language, the embedded-project setting, the memory usage and
    /// the compile states shared through CCWBridgeManager.
    /// </summary>
    public static class Micro800Utility
    {
        /// <summary>Key of the embedded-project setting among the values shared through CCWBridgeManager.</summary>
        public const string EmbeddedProjectGeneratedKey = "EmbeddedProjectGenerated";

        /// <summary>Key of the controller's memory usage among the values shared through CCWBridgeManager.</summary>
        public const string MemoryUsageKey = "Micro800MemoryUsage";

        private static CCWShellUtilities Shell
        {
            get { return CCWShellUtilities.Instance; }
        }

        /// <summary>Opens the POU's editor; the workbench places the caret at the row and column.</summary>
        public static void NavigateToPou(IAcfPou pouInstance, uint row, uint column)
        {
            Shell.OpenProgramsEditor(pouInstance.Name, false);
        }

        /// <summary>
        /// The language of the POU's first body: function block boxes, ladder rungs (elements placed at a point)
        /// or structured text statements.
        /// </summary>
        public static Isa5Language GetAcfPouLanguage(IAcfPou pouInstance)
        {
            IAcfLanguageContainer container = pouInstance == null || pouInstance.LangageContainers == null ? null : pouInstance.LangageContainers.FirstOrDefault();
            if (container is IAcfExpressionCollectionProvider)
            {
                return Isa5Language.FunctionBlock;
            }
            IAcfStatementLanguageContainer statements = container as IAcfStatementLanguageContainer;
            if (statements == null)
            {
                return Isa5Language.Unknown;
            }
            return statements.Statements.Any(s => s is ZalveLia.Acf.Core.Graphical.IAcfPointProvider) ? Isa5Language.LadderLogic : Isa5Language.Structured;
        }

        public static bool GetEmbeddedProjectGenerated()
        {
            return CCWBridgeManager.Instance.GetValue(EmbeddedProjectGeneratedKey) as bool? ?? false;
        }

        /// <summary>Stores the setting; true when it was stored.</summary>
        public static bool SetEmbeddedProjectGenerated(bool value)
        {
            CCWBridgeManager.Instance.SetValue(EmbeddedProjectGeneratedKey, value);
            return true;
        }

        /// <summary>Shows the LCD display variables window; the symbol and description columns are the user's choice of the variable editor.</summary>
        public static void ShowLCDDisplayToolWindow(bool symbolVisible, bool descriptionVisible, bool showLCDColumn)
        {
            Shell.ShowLCDDisplayToolWindow(false, showLCDColumn);
        }

        public static void ShowCommunicationAccessWindow(bool showCommunicationAccessColumn, bool showLCDColumn)
        {
            Shell.ShowCommunicationAccessWindow(showCommunicationAccessColumn, showLCDColumn);
        }

        public static void UpdateCommandUI(bool immediateUpdate)
        {
            Shell.UpdateCommandUI(immediateUpdate);
        }

        public static void ExecuteUpload(bool unused)
        {
            Shell.ExecuteUpload();
        }

        public static void ExecuteDownload()
        {
            Shell.ExecuteDownload();
        }

        public static void CleanMicro800Project(bool waitCleanToFinish)
        {
            Shell.CleanMicro800Project(waitCleanToFinish);
        }

        /// <summary>Starts the workbench's change-controller command (the controller's context menu).</summary>
        public static void ExecuteControllerChange()
        {
            object customIn = null;
            object customOut = null;
            Shell.ExecuteShellMenuCommand(ChangeControllerCommandSet, ChangeControllerCommandId, ref customIn, ref customOut);
        }

        /// <summary>The command of the controller's menu that changes the controller; no file gives its id: the next free one of the upload command's set (24578).</summary>
        private const string ChangeControllerCommandSet = "{827abd9b-acbc-4d4f-935f-8caf96eb6b9c}";
        private const int ChangeControllerCommandId = 24579;

        public static IAcfResource GetMicro800Resource()
        {
            return Shell.GetResource();
        }

        public static IAcfPou GetAcfPou(string name)
        {
            return TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.AcfUtil.GetResourcePous(GetMicro800Resource()).FirstOrDefault(p => p.Name == name);
        }

        public static IAcfDataType GetAcfDataType(string name)
        {
            return Shell.CheckValidDataType(name);
        }

        /// <summary>The configuration's target (controller model).</summary>
        public static ZalveLia.ZalveLia5.DeviceManagement.IIsa5Target GetMicro800Target()
        {
            return Shell.GetTarget();
        }

        /// <summary>A custom field of the target's description; null when the target has none.</summary>
        public static string GetTargetCustomField(ZalveLia.ZalveLia5.DeviceManagement.IIsa5Target target, string field)
        {
            string value = null;
            return target != null && target.CustomFields != null && target.CustomFields.TryGetValue(field, out value) ? value : null;
        }

        public static IIsa5ResourceImageInfo GetPreviousCompiledImageInfo()
        {
            return TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.AcfUtil.GetPreviousCompiledImageInfo();
        }

        public static IIsa5ResourceImageInfo GetCompiledImageInfo()
        {
            return TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.AcfUtil.GetCompiledImageInfo();
        }

        public static bool VariableExistsInResource(string name)
        {
            return Shell.VariableExistsInResource(name);
        }

        public static ZalveLia_RESULT ValidateVariableCreation(string name, string dataType, out string error)
        {
            return Shell.ValidateVariableCreation(name, dataType, out error);
        }

        public static bool IsVariableGlobal(string name)
        {
            return Shell.IsVariableGlobal(name);
        }

        public static ZalveLia_RESULT GetArrayLimitPerDimension(string name, ref List<long> limits)
        {
            return Shell.GetArrayLimitPerDimension(name, out limits);
        }

        public static ZalveLia_RESULT VariableIsComplex(string name, out bool isComplex)
        {
            return Shell.VariableIsComplex(name, out isComplex);
        }

        public static ZalveLia_RESULT VariableIsElementOfStructure(string name, out bool isElement)
        {
            return Shell.VariableIsElementOfStructure(name, out isElement);
        }

        public static ZalveLia_RESULT VariableDatatypeIsUserDefined(string name, out bool isUserDefined)
        {
            return Shell.VariableDatatypeIsUserDefined(name, out isUserDefined);
        }

        public static ZalveLia_RESULT GetVariableDimension(string name, out int dimension)
        {
            return Shell.GetVariableDimension(name, out dimension);
        }

        public static ZalveLia_RESULT GetVariableAccessRights(string name, out ZalveLia_VariableReadWriteAccess access)
        {
            return Shell.GetVariableAccessRights(name, out access);
        }

        public static ZalveLia_RESULT SelectVariableFromDictionary(ref string name, ref string dataType)
        {
            return Shell.SelectVariableFromDictionary(out name, out dataType);
        }

        /// <summary>Picks a variable in the dictionary with its type, size in bytes, whether the type is basic, and its dimension.</summary>
        public static ZalveLia_RESULT SelectVariableFromDictionary(ref string name, ref string dataType, ref uint totalSize, ref bool isBasicType, ref int dimension)
        {
            ushort size;
            ZalveLia_RESULT result = Shell.SelectVariableFromDictionary(out name, out dataType, out size, out isBasicType, out dimension);
            totalSize = size;
            return result;
        }

        public static void SetRecipeCompileStatus(bool passed)
        {
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.RecipeCompileStatus, passed);
        }

        public static void SetDatalogCompileStatus(bool passed)
        {
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.DatalogCompileStatus, passed);
        }

        /// <summary>
        /// The controller's memory as the project holds it: the limits of its target (custom fields DeviceCodeLimit
        /// and DeviceDataLimit) and the reservations the memory page stored (temporary variables, run-mode change).
        /// What the code and data take is given only by the compiler (the compiled image info holds its CRC, date and
        /// version): those amounts stay not valid.
        /// </summary>
        public static MemoryUsage CalcMicro800MemoryUsage()
        {
            var target = GetMicro800Target();
            MemoryUsage stored = CCWBridgeManager.Instance.GetValue(MemoryUsageKey) as MemoryUsage;
            uint codeLimit, dataLimit;
            var usage = new MemoryUsage
            {
                MaxAvailableUserMemory = uint.TryParse(GetTargetCustomField(target, MemoryUsage.DeviceCodeLimit), out codeLimit) ? codeLimit : 0,
                MaxAvailableMemoryForData = uint.TryParse(GetTargetCustomField(target, MemoryUsage.DeviceDataLimit), out dataLimit) ? dataLimit : 0,
                TemporaryVariablesSize = stored == null ? 0 : stored.TemporaryVariablesSize,
            };
            object reserved = CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.TargetRMCMemoryUtilization);
            if (reserved is uint)
            {
                usage.RunModeChangeReservedSpaceSize = (uint)reserved;
            }
            return usage;
        }

        public static void SetMicro800MemoryUsage(MemoryUsage usage)
        {
            CCWBridgeManager.Instance.SetValue(MemoryUsageKey, usage);
        }

        /// <summary>Hands the run-mode-change reserved space on to the target (TargetRMCMemoryUtilization).</summary>
        public static void SetMicro800RMCReservedSpace(MemoryUsage usage)
        {
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.TargetRMCMemoryUtilization, usage.RunModeChangeReservedSpaceSize);
        }
    }

}

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>The device's preferences that the device header and connection path pages show.</summary>
    public class DevicePreferences
    {
        /// <summary>The path to the controller, as the connected controller holds it.</summary>
        public string Micro800ConnectionPath
        {
            get { return SELDALOR.Micro800Controller.ConnectedController.Instance.SelectedPath ?? string.Empty; }
        }
    }

    /// <summary>Hands the device's preferences to the pages.</summary>
    public class DevicePreferenceManager
    {
        private static readonly DevicePreferenceManager instance = new DevicePreferenceManager();

        public static DevicePreferenceManager Instance
        {
            get { return instance; }
        }

        public DevicePreferences DevicePreferences { get; } = new DevicePreferences();
    }
}
