/*
 * Holds the string keys that callers pass to the bridge manager's GetValue, Commit, Update,
 * Subscribe and Unsubscribe calls, plus a few static properties that carry selected values next to
 * some of those keys. A key only reaches the right host entry when its text matches, and for
 * several entries the text differs from the field name. The static properties are process-wide
 * state: any code can read or overwrite them at any time, and nothing here synchronizes access or
 * ties a property to its key.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// This class stores the constant values that can passed to Get and Set operations
    /// for CCW Bridge Manager. Every constant defined here needs to have a members
    /// appended to this class which says the type of the objects returned It is mandatory
    /// that every constant has its type value appended to this constant class so
    /// that the returned back object can be safely type cast.
    /// </summary>
    public static class CCWBridgeManagerConstants
    {
        #region CCW Bridge Manager Constants And Corresponding Members

        /// <summary>
        /// Callers depend on the text of a key, not on the field name. Editing the string changes
        /// which stored entry every Get, Commit or Subscribe on that key reaches.
        /// </summary>
        public static readonly string ControllerUserName = "ControllerUserName";
        /// <summary>
        /// This value sits beside the DiagnoseSelectedSlot key declared further down. It is 0 until
        /// something assigns it, so slot 0 and a value that was never set cannot be told apart.
        /// </summary>
        public static ushort DiagnoseSelectedSlotValue { get; set; }

        /// <summary>
        /// The key text carries an Acf prefix that the field name lacks. The same applies to
        /// ResourcePrograms, Resources, Configurations, Pous, Projects, Resource and ResourceName.
        /// </summary>
        public static readonly string AllResourceVariables = "AllAcfResourceVariables";
        public static readonly string ResourcePrograms = "AcfResourcePrograms";
        public static readonly string Resources = "AcfResources";
        public static readonly string Configurations = "AcfConfigurations";
        public static readonly string Pous = "AcfPous";
        public static readonly string Projects = "AcfProjects";
        public static readonly string SystemVariables = "SystemVariables";
        public static readonly string UserInterrupts = "UserInterrupts";
        public static readonly string ProjectFolder = "ProjectFolder";
        public static readonly string MapfilePath = "MapfilePath";
        public static readonly string Resource = "AcfResource";
        public static readonly string CCWPostCompile = "CCWPostCompile";
        public static readonly string TargetMemoryUtilization = "TargetMemoryUtilization";
        public static readonly string TargetRMCMemoryUtilization = "TargetRMCMemoryUtilization";
        public static readonly string ControllerPassword = "ControllerPassword";
        public static readonly string ResourceName = "AcfResourceName";
        /// <summary>
        /// The field names say ConfigNode but the key text says OptimusControllerNode. Match stored
        /// entries by the text.
        /// </summary>
        public static readonly string ConfigNode = "OptimusControllerNode";
        public static readonly string ConfigNodeName = "OptimusControllerNodeName";
        public static readonly string DeviceWindowTrackSelection = "DeviceWindowTrackSelection";
        public static readonly string Micro800CamLibraryType = "Micro800CamLibraryType";
        public static readonly string ApplicationObject = "ApplicationObject";
        public static readonly string ModbusCompileStatus = "ModbusCompileStatus";
        public static readonly string DatalogCompileStatus = "DatalogCompileStatus";
        public static readonly string RecipeCompileStatus = "RecipeCompileStatus";
        public static readonly string IsProjectInDownload = "IsProjectInDownload";
        public static readonly string CatalogItemsDependencyList = "CatalogItemsDependencyList";
        public static readonly string MotionToolWindow = "MotionToolWindow";
        public static readonly string ErrorTaskService = "ErrorTaskService";
        public static readonly string DiagnoseToolWindow = "DiagnoseToolWindow";
        public static readonly string MaxDigitalIOConfigurable = "MaxDigitalIOConfigurable";
        public static readonly string CreateEmptySolution = "CreateEmptySolution";
        public static readonly string OpenSolutionFile = "OpenSolutionFile";
        public static readonly string SolutionPath = "SolutionPath";
        public static readonly string AddProjectToSolution = "AddProjectToSolution";
        public static readonly string RemoveAllProjectsInSolution = "RemoveAllProjectsInSolution";
        public static readonly string ProjectList = "ProjectList";
        public static readonly string ProjectNodeNameList = "ProjectNodeNameList";
        public static readonly string CreateProject = "CreateProject";
        public static readonly string OpenProject = "OpenProject";
        public static readonly string CloseProject = "CloseProject";
        public static readonly string ProjectName = "ProjectName";
        public static readonly string DefaultProjectLocation = "DefaultProjectLocation";
        public static readonly string IAcfServiceProviderElement = "IAcfServiceProviderElement";
        public static readonly string UnknownModuleCompileStatus = "UnknownModuleCompileStatus";
        public static readonly string DiagnoseSelectedSlot = "DiagnoseSelectedSlot";
        /// <summary>
        /// This property defaults to DiagnosePortType.None (0) until assigned.
        /// </summary>
        public static DiagnosePortType DiagnoseSelectedPortTypeValue { get; set; }
        /// <summary>
        /// The key text drops the Type suffix: it is "DiagnoseSelectedPort".
        /// </summary>
        public static readonly string DiagnoseSelectedPortType = "DiagnoseSelectedPort";
        public static readonly string DeviceNetDiagnoseSource = "DeviceNetDiagnoseSource";
        /// <summary>
        /// This property defaults to DNETDiagnoseSourceType.Default (0) until assigned.
        /// </summary>
        public static DNETDiagnoseSourceType DeviceNetDiagnoseSourceValue { get; set; }
        public static readonly string DeviceNetDiagnoseSelectedSlot = "DeviceNetDiagnoseSelectedSlot";
        /// <summary>
        /// Like DiagnoseSelectedSlotValue, this value starts at 0, so an unset slot reads as slot
        /// 0.
        /// </summary>
        public static ushort DeviceNetDiagnoseSelectedSlotValue { get; set; }
        public static readonly string AxisMonitorSelectedAxis = "AxisMonitorSelectedAxis";
        /// <summary>
        /// This property is null until assigned, and the same holds for
        /// ControllerDiagnosticSelectedModuleValue.
        /// </summary>
        public static string AxisMonitorSelectedAxisValue { get; set; }
        public static readonly string ControllerDiagnosticSelectedModule = "ControllerDiagnosticSelectedModule";
        public static string ControllerDiagnosticSelectedModuleValue { get; set; }
        #endregion
    }
}
