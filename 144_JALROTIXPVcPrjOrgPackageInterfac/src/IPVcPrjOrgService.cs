using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.PVcReportViewerLibrary;
using Microsoft.VisualStudio.Shell.Interop;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces
{
    /// <summary>Service id of the project organizer service.</summary>
    [Guid("2C5D8E1F-6A3B-4C7D-9E0F-1A2B3C4D5E6F")]
    [ComVisible(true)]
    public interface SPVcPrjOrgService
    {
    }

    /// <summary>
    /// The project organizer: the open application, its screens, the editors and the commands
    /// the shell and the other packages call.
    /// </summary>
    public interface IPVcPrjOrgService
    {
        void ShowPVcProjectOrganizer(bool bShow);
        void ShowPVcDeviceToolbox(bool bShow);
        void SetPVcShellEnvironment(PVcShellEnvironment environment);
        PVcShellEnvironment GetPVcShellEnvironment();
        bool GetPlatformInfoList(out List<PlatformInfo> platformInfoList);
        bool GetCurrentApplicationInfo(out ApplicationInfo applicationInfo);
        /// <summary>
        /// This overload differs from the one above only by its parameter list, because C# cannot
        /// tell overloads apart by return type alone.
        /// </summary>
        PVcApplication GetCurrentApplicationInfo();
        bool GetScreenInfoList(out List<ScreenInfo> screenTreeNodeInfoList);
        bool CreateNewApplication(string platformName);
        bool CloseApplication();
        bool IsApplicationOpen();
        bool OpenApplication();
        bool OpenApplication(string applicationName, string projectPath);
        bool SaveApplication();
        bool SaveApplication(string projectPath);
        bool SaveAsApplication();
        bool ValidateApplication();
        bool ExportApplication();
        bool RenameApplication(string newApplicationName);
        bool OpenTagEditor();
        bool OpenRecipeEditor();
        bool OpenAlarmEditor();
        bool OpenSettingsEditor();
        bool OpenScreenSettingsEditor();
        bool OpenScreenEditor();
        bool ShowStartupScreen();
        bool ShowScreen(int screenNum);
        bool CreateNewScreen();
        bool SetStartupScreen(int screenNum);
        bool GetStartupScreenNumber(out int screenNum);
        bool GetCurrentScreenNumber(out int screenNum);
        bool SetScreenName(int screenNum, string screenName);
        bool DeleteScreen(int deleteScreenNum);
        bool CleanupApplicationTempDirectory();
        /// <summary>
        /// T must match the event's argument type in the publisher: PVcScreenEventArgs for the
        /// screen events, PVcTagEventArgs for TagAddressDoubleClicked, and EventArgs for the rest.
        /// </summary>
        void SubscribePVcProjectOrganizerEvent<T>(PVcProjectOrganizerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcProjectOrganizerEvent<T>(PVcProjectOrganizerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        bool Initialize(string projectPath);
        bool SetTagValue(int tagId, string tagDataType, string tagAddress);
        void ShowPropertyBrowser();
        bool IsApplicationModified();
        bool IsApplicationValid();
        bool CanOpenApplication(string applicationName, string projectPath, out string maxSupportedVersion);
        bool IsApplicationRenamed();
        void GenerateApplicationReport();
        void GetSoftwareVersion(out string versionString);
        void GetTagReportData(out List<ExternalTagReportData> externalTags, out List<MemoryTagReportData> memoryTags, out List<GlobalConnReportData> globalTags);
        void GetScreenReportData(out List<ScreenReportData> screenData);
        void GetCommsReportData(out CommsReportData commsReportData, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings);
        void GetLanguageReportData(out string appLang, out string startupLang, out List<LanguageReportData> langReportdata);
        void GetSettingsReportData(out List<SettingsReportData> settingData);
        void GetSecurityReportData(out List<SecurityReportData> securityData, out System.Data.DataTable rightsTable, ref ReportSettings reportSettings);
        void GetAlarmReportData(out List<AlarmGlobalData> globalData, out List<AlarmReportData> alarms);
        void GetRecipeReportData(out List<RecipeReportData> ingredients, out System.Data.DataTable datasets, ref ReportSettings reportSettings);
        bool ChangePVcCatalog(string projectPath);
        bool ChangePVcCatalog(string newCatalog, string projectPath, string ChangeDlgAppName);
        void GetChangePVcCatalogList(out List<string> changeCatalogList);
        void DownloadApplicationToPvc(string projectPath, System.Windows.Forms.IWin32Window parentWindow);
        void SetApplicationSecure(bool bSecure);
        bool GetCHAFileProperties(string applicationName, string projectPath, out ApplicationInfo appInfo);
        void SetPVcContext(bool bPvcContext);
        bool GetPVcContext();
        void UpdateNodeHierarchy(PVcNodeHierarchy nodeType, IVsHierarchy hierarchy, uint itemId);
        void GetNodeHierarchy(PVcNodeHierarchy nodeType, out IVsHierarchy hierarchy, out uint itemId);
    }

    /// <summary>Shell the designer runs in.</summary>
    public enum PVcShellEnvironment
    {
        /// <summary>
        /// Values follow declaration order, so inserting a member shifts every later value.
        /// </summary>
        VisualStudio,
        Standalone,
        DesignStation,
        CCW,
        CCWEmbedded,
        CodeComposerEssentialMode,
        DesigntimeStudioMode,
        DEVICEEDITOR,
        GenericPVc,
        PVc,
        PVcCCW,
        System,
        Vsx,
    }

    /// <summary>Nodes of the shell's project hierarchy that the organizer keeps.</summary>
    public enum PVcNodeHierarchy
    {
        /// <summary>
        /// Values follow declaration order, so inserting a member shifts every later value.
        /// </summary>
        SLN_HIERARCHY,
        PVcImSolution,
        PVcServerHierarchy,
        Template,
        RuntimeProjectHierarchy,
        MemoryProjectHierarchy,
        PVcNode,
        PVcScreenNode,
        PVcScreenNodeHierarchy,
        PVcScreensNodeHierarchy,
        II_SREENSFOLDER,
        II_STARTUPSCRN,
        ScreenFolder,
        UserDefinedControls,
        AcfToPvcPrjOrg,
        DataTag,
        RecipeHierarchy,
    }

    /// <summary>Events of the project organizer.</summary>
    public enum PVcProjectOrganizerEventType
    {
        /// <summary>
        /// The distinct values run in declaration order from 0 (PVcApplicationCreated) to 12
        /// (EVENT_SAVE_COMMUNICATION_CHANGED).
        /// </summary>
        PVcApplicationCreated,
        PVcApplicationClosed,
        PVcApplicationSaved,
        PVcApplicationDirty,
        PVcValidityChanged,
        PVcScreenAdded,
        PVcScreenDeleted,
        PVcScreenNameChanged,
        PVcScreenNumberChanged,
        TagAddressDoubleClicked,
        CCWHMINodeAdded,
        CCWHMINodeRemoved,
        EVENT_SAVE_COMMUNICATION_CHANGED,
        /// <summary>
        /// Every name from here on is an alias for an earlier value and adds no new event. A switch
        /// may name each value only once, and ToString on an aliased value may return any of its
        /// names.
        /// </summary>
        ApplicationClosed = PVcApplicationClosed,
        ApplicationClosedEvent = PVcApplicationClosed,
        ApplicationCreated = PVcApplicationCreated,
        ApplicationSaved = PVcApplicationSaved,
        ApplicationSavedEvent = PVcApplicationSaved,
        Close = PVcApplicationClosed,
        Create = PVcApplicationCreated,
        EVENT_PROJECT_CLOSED = PVcApplicationClosed,
        NewApplicationCreated = PVcApplicationCreated,
        OnApplicaionClosed = PVcApplicationClosed,
        OnApplicationClosed = PVcApplicationClosed,
        OnApplicationOpen = PVcApplicationCreated,
        OnApplicationSaved = PVcApplicationSaved,
        PVcAppDirtyChanged = PVcApplicationDirty,
        PVcAppValidityChanged = PVcValidityChanged,
        PVcProjectClosed = PVcApplicationClosed,
        PVcProjectCreated = PVcApplicationCreated,
        PVcProjectOrganizerClosed = PVcApplicationClosed,
        PVcProjectOrganizerSaved = PVcApplicationSaved,
        PVcProjectSaved = PVcApplicationSaved,
        ProjectClose = PVcApplicationClosed,
        ProjectSave = PVcApplicationSaved,
        ScreenAdded = PVcScreenAdded,
        ScreenDeleted = PVcScreenDeleted,
        ScreenNameChanged = PVcScreenNameChanged,
        ScreenNumberChanged = PVcScreenNumberChanged,
        /// <summary>
        /// A member added after this one without an explicit value takes 9 + 1 = 10, the value of
        /// CCWHMINodeAdded. Give a new event an explicit value, or declare it before the aliases.
        /// </summary>
        PVcTagAssignment = TagAddressDoubleClicked,
    }

    /// <summary>A screen of the open application as the project tree lists it.</summary>
    public class ScreenInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int ScreenNum { get; set; }
        /// <summary>The text of the screen's node in the project organizer: number and name.</summary>
        public string DisplayName
        {
            // For ScreenNum 3 and Name "Main" this gives "3 - Main". A null Name gives "3 - ".
            get { return ScreenNum + " - " + Name; }
        }

        /// <summary>
        /// Fits Comparison&lt;ScreenInfo&gt;, for example for List.Sort. It orders by number only,
        /// and equal numbers compare as 0, so List.Sort does not keep their order. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public static int CompareScreenByScreenNum(ScreenInfo x, ScreenInfo y)
        {
            return x.ScreenNum.CompareTo(y.ScreenNum);
        }
    }
}
