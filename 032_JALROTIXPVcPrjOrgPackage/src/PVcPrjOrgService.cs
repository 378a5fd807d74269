/*
 * Manages one design-time application inside a Visual Studio shell: creating, opening, saving,
 * exporting, closing, renaming and changing its platform, and passing screen, tag, validation and
 * modification events on to subscribers. Most operations look up their services through
 * Package.GetGlobalService on each call and continue only while every step returns true. The goto
 * EXIT blocks then restore the cursor and show a single failure box. State shared across calls is
 * the cached PVcApplication, the m_IsAppOpen flag, the shell environment (Standalone or
 * CCWEmbedded) and a dirty flag that limits dirty events. Creating or opening runs
 * CloseApplication first; an application file is unpacked by AppController into a temp area that
 * CleanupDirectory later clears, and saving packs it back into a .cha file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Framework.UDO;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcFileTransferLibrary;
using JALROTIX.PVcFileTransferLibrary.Enumerations;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces.Events;
using JALROTIX.PVcRecipePackage;
using JALROTIX.PVcReportViewerLibrary;
using JALROTIX.PVcScreenEditorPackage;
using JALROTIX.PVcSettingsPackage;
using JALROTIX.PVcTagEditorPackage;
using JALROTIX.PVcAlarmPackage;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.CommonLibrary.Runtime.AlarmManager;
using EnvDTE;
using EnvDTE80;

namespace JALROTIX.PVcPrjOrgPackage
{
    /// <summary>
    /// Implements both service interfaces on one instance. Every interface method is explicit, so
    /// internal calls first cast this to IPVcPrjOrgService (the svcPrjOrg locals) to reach them.
    /// </summary>
    internal class PVcPrjOrgService : IPVcPrjOrgService, SPVcPrjOrgService
    {
        /// <summary>
        /// True from a successful create or open until CloseApplication unloads the application.
        /// Most editor, save and query methods return early while it is false.
        /// </summary>
        private bool m_IsAppOpen;
        /// <summary>
        /// Reused across create and open: GetApplication is handed this object to fill rather than
        /// returning a new one, and later steps read its Platform and write StartupScreen and Path.
        /// </summary>
        private PVcApplication m_Application;
        private PVcPrjOrgPackagePackage m_Package;
        /// <summary>
        /// Frame stored by the public OpenScreenEditor so that CloseApplicationUI can close it; it
        /// is cleared only when that close returns zero.
        /// </summary>
        private IVsWindowFrame m_ScreenEditorWnd;
        /// <summary>
        /// Shared by SaveAsApplication and ExportApplication. Its FileOk handler, wired in the
        /// constructor, validates and truncates the chosen name for both.
        /// </summary>
        private SaveFileDialog m_SaveFileDialog = new SaveFileDialog();
        /// <summary>
        /// Project folder used in CCWEmbedded when a caller passes an empty path. Initialize sets
        /// it, and an empty argument there leaves the stored folder unchanged.
        /// </summary>
        private string m_CCWProjectFolder = string.Empty;
        private PVcShellEnvironment m_PVcShellEnvironment;
        /// <summary>
        /// Guards OpenTagEditor so that the address double-click handler is added to the tag editor
        /// only once per service instance.
        /// </summary>
        private bool m_bTagEditorEventSubscribed = false;
        private IPVcGlobalDataService m_GlobalDataSvc;
        /// <summary>
        /// Starts true, so no dirty event is raised until a successful save sets it to false.
        /// OnAppModified then raises one event and sets it back to true.
        /// </summary>
        private bool m_bIsAppModified = true;
        /// <summary>
        /// A plain flag written by SetPVcContext and returned by GetPVcContext; nothing else in
        /// this class reads it.
        /// </summary>
        private bool m_PVcContext = false;
        private PVcProjectOrganizerEventPublisher m_PVcProjectOrganizerEventPublisher;
        /// <summary>
        /// Filled in the constructor with one entry per value that Enum.GetValues returns for
        /// PVcNodeHierarchy. UpdateNodeHierarchy and GetNodeHierarchy rely on that when they call
        /// Single.
        /// </summary>
        private List<PVcNodeHierarchyInfo> m_PVcNodeHierarchyInfoList = new List<PVcNodeHierarchyInfo>();

        /// <summary>
        /// Starts in Standalone; SetPVcShellEnvironment switches the environment later. Event
        /// subscriptions are made only for services already registered when this runs, and this
        /// class never removes them.
        /// </summary>
        public PVcPrjOrgService(PVcPrjOrgPackagePackage package)
        {
            m_Package = package;
            m_PVcShellEnvironment = PVcShellEnvironment.Standalone;
            m_PVcProjectOrganizerEventPublisher = new PVcProjectOrganizerEventPublisher();
            // The bridge service object is cast to different interfaces throughout this class
            // (event publisher, screen manager, application manager, system info). A null cast
            // result silently skips this whole group of subscriptions.
            IPVcEventPublisher svcEventPublisher = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (svcEventPublisher != null)
            {
                EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs> appScreenNumberChangedHandler = new EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(OnScreenNumberChanged);
                svcEventPublisher.SubscribePVcScreenManagerEvent<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(PVcScreenManagerEventType.ScreenNumberChanged, appScreenNumberChangedHandler);
                EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs> appScreenNameChangedHandler = new EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(OnScreenNameChanged);
                svcEventPublisher.SubscribePVcScreenManagerEvent<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(PVcScreenManagerEventType.ScreenNameChanged, appScreenNameChangedHandler);
                EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs> appScreenDeletedHandler = new EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(OnScreenDeleted);
                svcEventPublisher.SubscribePVcScreenManagerEvent<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(PVcScreenManagerEventType.ScreenDeleted, appScreenDeletedHandler);
                EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs> appScreenAddedHandler = new EventHandler<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(OnScreenAdded);
                svcEventPublisher.SubscribePVcScreenManagerEvent<JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs>(PVcScreenManagerEventType.ScreenAdded, appScreenAddedHandler);
                // Invalid and modified notifications go to OnAppInvalid and OnAppModified, which
                // update m_Application.Validity and the dirty throttle.
                EventHandler<EventArgs> appInvalidHandler = OnAppInvalid;
                svcEventPublisher.SubscribePVcApplicationManagerEvent<EventArgs>(PVcApplicationManagerEventType.PVcAppInvalidEvent, appInvalidHandler);
                EventHandler<EventArgs> appModifiedHandler = OnAppModified;
                svcEventPublisher.SubscribePVcApplicationManagerEvent<EventArgs>(PVcApplicationManagerEventType.PVcAppModifiedEvent, appModifiedHandler);
            }
            IValidationUIService svcValidationUI = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
            if (svcValidationUI != null)
            {
                EventHandler<EventArgs> appValidationCompleteHandler = new EventHandler<EventArgs>(OnValidationComplete);
                svcValidationUI.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationCompleteEvent, appValidationCompleteHandler);
            }
            m_GlobalDataSvc = Package.GetGlobalService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;
            // The application object is created even when the global data service lookup returned
            // null. m_GlobalDataSvc is dereferenced later, during create and open.
            m_Application = new PVcApplication(m_GlobalDataSvc);
            // The FileOk handler runs before the dialog closes, so an invalid name cancels the OK
            // and leaves the dialog open for another choice.
            m_SaveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(OnSaveFileDialog_FileOk);

            // Builds the node list consumed by Single in UpdateNodeHierarchy and GetNodeHierarchy.
            // Each entry starts with only its node type set by the constructor call.
            foreach(PVcNodeHierarchy nodeHier in Enum.GetValues(typeof(PVcNodeHierarchy)))
            {
                m_PVcNodeHierarchyInfoList.Add(new PVcNodeHierarchyInfo(nodeHier));
            }
        }

        #region IPVcPrjOrgService Members

        void IPVcPrjOrgService.ShowPVcProjectOrganizer(bool bShow)
        {
            // Passing bShow as the create flag means hiding never creates a tool window that does
            // not exist yet. The null checks then return quietly.
            ToolWindowPane toolWindow = m_Package.FindToolWindow(typeof(ProjectOrganizerToolWindow), 0, bShow);
            if ((null == toolWindow) || (null == toolWindow.Frame))
            {
                return;
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)toolWindow.Frame;

            if (bShow)
            {
                // ThrowOnFailure turns a failing HRESULT from Show or Hide into an exception for
                // the caller.
                ErrorHandler.ThrowOnFailure(windowFrame.Show());
            }
            else
            {
                ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        void IPVcPrjOrgService.ShowPVcDeviceToolbox(bool bShow)
        {
            // Uses the same create-only-when-showing rule as the organizer window, applied to the
            // device toolbox.
            ToolWindowPane toolWindow = m_Package.FindToolWindow(typeof(DeviceToolboxToolWindow), 0, bShow);
            if ((null == toolWindow) || (null == toolWindow.Frame))
            {
                return;
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)toolWindow.Frame;

            if (bShow)
            {
                ErrorHandler.ThrowOnFailure(windowFrame.Show());
            }
            else
            {
                ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        void IPVcPrjOrgService.SetPVcShellEnvironment(PVcShellEnvironment environment)
        {
            m_PVcShellEnvironment = environment;

            // Only the CCWEmbedded case writes the global flag; switching back to Standalone
            // leaves it true.
            if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
            {
                JALROTIX.CommonLibrary.Designtime.SystemInfo.m_bCCW = true;
            }
        }

        PVcShellEnvironment IPVcPrjOrgService.GetPVcShellEnvironment()
        {
            return m_PVcShellEnvironment;
        }

        /// <summary>
        /// Builds a fresh wrapper for each PlatformList entry. It always returns true, with an
        /// empty list when no platforms are listed.
        /// </summary>
        bool IPVcPrjOrgService.GetPlatformInfoList(out List<PlatformInfo> platformInfoList)
        {
            platformInfoList = new List<PlatformInfo>();

            foreach (Platform plat in PlatformList.Items)
            {
                platformInfoList.Add(new PlatformInfo(plat));
            }
            return true;
        }

        bool IPVcPrjOrgService.GetCurrentApplicationInfo(out ApplicationInfo applicationInfo)
        {
            applicationInfo = null;

            // With no application open it yields false and applicationInfo stays null, so callers
            // must check the result before using the info.
            if (m_IsAppOpen == false)
            {
                return false;
            }

            applicationInfo = new ApplicationInfo(m_Application);
            return true;    
        }

        /// <summary>
        /// Returns the cached object whether or not an application is open; check IsApplicationOpen
        /// first when the contents matter.
        /// </summary>
        PVcApplication IPVcPrjOrgService.GetCurrentApplicationInfo()
        {
            return m_Application;
        }

        /// <summary>
        /// Returns false with a null list when the screen manager is missing or the screen list
        /// cannot be read. On success the list is sorted by screen number.
        /// </summary>
        bool IPVcPrjOrgService.GetScreenInfoList(out List<ScreenInfo> screenTreeNodeInfoList)
        {
            bool bResult = false;
            screenTreeNodeInfoList = null;

            if (m_Application == null)
            {
                return false;
            }

            IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            if (svcScreenManager != null)
            {
                List<JALROTIX.CommonLibrary.Runtime.Device> screens;
                bResult = svcScreenManager.GetScreens(out screens);
                if (bResult == false)
                {
                    return false;
                }
                screenTreeNodeInfoList = new List<ScreenInfo>();
                // Each Device supplies only the id; the name and number come from a second
                // GetScreen call per screen.
                foreach (JALROTIX.CommonLibrary.Runtime.Device screenInfo in screens)
                {
                    ScreenInfo screenTreeInfo = new ScreenInfo();
                    int screenNumber;
                    string screenName;
                    bResult = svcScreenManager.GetScreen(screenInfo.Id, out screenName, out screenNumber);
                    if (bResult == false)
                    {
                        // A failed lookup stops the loop. The partly built list is still left in
                        // the out parameter while false is returned.
                        break;
                    }
                    screenTreeInfo.Id = screenInfo.Id;
                    screenTreeInfo.Name = screenName;
                    screenTreeInfo.ScreenNum = screenNumber;
                    screenTreeNodeInfoList.Add(screenTreeInfo);
                }
                if (bResult == false)
                {
                    return false;
                }
                // Example: screens numbered 3, 1, 2 in the manager's order come back as 1, 2, 3.
                screenTreeNodeInfoList.Sort(ScreenInfo.CompareScreenByScreenNum);
            }
            return bResult;
        }

        /// <summary>
        /// Returns true both on success and when the user cancels the close prompt or the
        /// orientation dialog. False means a step failed and the error box was shown.
        /// </summary>
        bool IPVcPrjOrgService.CreateNewApplication(string platformName)
        {
            bool bResult = false;
            int appId;
            System.Windows.Forms.Cursor currentCursor;
            bool bAppClose=true;
            OrientationDialog dlg;
            
            currentCursor = System.Windows.Forms.Cursor.Current;

            IPVcPrjOrgService svcPrjOrg = this;
            // An open application must be closed first. Its Cancel answer makes CloseApplication
            // return false, which this method turns into a silent true.
            if (m_IsAppOpen == true)
            {
                bAppClose = svcPrjOrg.CloseApplication();
            }

            if (bAppClose == false)
            {
                bResult = true; // User cancelled
                goto EXIT;
            }

            Cursor.Current = Cursors.WaitCursor;
            
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (svcAppManager != null)
            {
                Platform platform = PlatformList.FindPlatform(platformName);
                // currentPlatform is updated before the null check, so an unknown name leaves it
                // null and then takes the failure path.
                PlatformList.currentPlatform = platform;
                if (null == platform)
                {
                    goto EXIT;
                }

                // Platforms without orientation support skip the dialog and keep whatever
                // Orientation m_Application already holds from earlier use.
                if(platform.PlatformCapabilities.SupportsOrientation == true)
                  {
                      dlg = new OrientationDialog();
                      if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                      {
                          bResult = true;
                          goto EXIT;
                      }
                      else
                      {
                          m_Application.Orientation = dlg.Orientation;
                      }
                  }

                // The manager is given the orientation-specific platform name, landscape or
                // portrait, not the display name.
                if (m_Application.Orientation == PlatformOrientation.Landscape)
                {
                    bResult = svcAppManager.SetPlatformType(platform.PlatformName.PlatformNameLandscape);
                }
                else
                {
                    bResult = svcAppManager.SetPlatformType(platform.PlatformName.PlatformNamePortrait);
                }
          
                if (bResult == true)
                {
                    bResult = svcAppManager.CreateNewApplication(out appId);
                    if (bResult == true)
                    {
                        // Fills m_Application for the new id. Later steps read its Platform and
                        // write StartupScreen into it.
                        bResult = svcAppManager.GetApplication(appId, m_Application);
                        if (bResult == true)
                        {
                            // A new application starts marked invalid until OnValidationComplete
                            // reports a valid result.
                            m_Application.Validity = false;

                            bResult = svcAppManager.GetMonitorSize(ref m_Application);
                            if (bResult == true)
                            {
                                IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
                                if (svcScreenManager != null)
                                {
                                    int startupScreen = 0;

                                    bResult = svcScreenManager.GetStartupScreen(out startupScreen);
                                    if (svcScreenManager != null)
                                    {
                                        m_Application.StartupScreen = startupScreen;

                                        if (m_PVcShellEnvironment == PVcShellEnvironment.Standalone)
                                        {
                                            svcPrjOrg.ShowPVcProjectOrganizer(true);
                                        }
                                        // The monochrome palette is used whenever the platform
                                        // does not support colors.
                                        ColorPalette.IsMono = !m_Application.Platform.PlatformCapabilities.SupportsColors;

                                        // From here on the application counts as open. A later
                                        // failure reaches EXIT, which closes editor windows but
                                        // does not clear this flag.
                                        m_IsAppOpen = true;
                                        m_GlobalDataSvc.InitializeGlobalDataService();
                                        

                                        if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
                                        {
                                            // Initialize default comm settings for CCW Embedded
                                            ISettingsService settingsSvc = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
                                            if (settingsSvc != null)
                                            {
                                                // Default communications are set up only in the
                                                // embedded environment, using a fixed identifier
                                                // string.
                                                settingsSvc.InitializeDefaultComms("allenbradley_micro800_serial");
                                            }
                                        }
                                        // Opens the screen editor if needed and shows the startup
                                        // screen. A failure here sends the method to the error
                                        // path.
                                        bResult = svcPrjOrg.ShowStartupScreen();
                                        if (bResult == true)
                                        {
                                            if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
                                            {
                                                // Launch settings editor for CCW Embedded
                                                bResult = svcPrjOrg.OpenSettingsEditor();
                                                if (bResult == false)
                                                {
                                                    goto EXIT;
                                                }
                                            }
                                            // Subscribers get the created event only after the
                                            // startup screen and, in CCWEmbedded, the settings
                                            // editor have opened.
                                            m_PVcProjectOrganizerEventPublisher.FirePVcApplicationCreatedEvent();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        // Every path ends here. The saved cursor is restored, and on false the editors are closed
        // and one generic failure box is shown.
        EXIT:

            System.Windows.Forms.Cursor.Current = currentCursor;
            if (bResult == false)
            {
                CloseApplicationUI();
                MessageBox.Show(PVcPrjOrgPkgStrRes.FailedCreateApp, PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return bResult;
        }

        /// <summary>
        /// Returns true when it is fine to proceed (closed, nothing open, or no application
        /// manager). Returns false when the user cancelled or a step failed.
        /// </summary>
        bool IPVcPrjOrgService.CloseApplication()
        {
            bool bResult = true;

            IPVcPrjOrgService svcPrjOrg = this;

            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (svcAppManager == null)
            {
                // Without the application manager nothing can be queried, so the call reports
                // success. It returns before the output pane is cleared.
                return bResult;
            }

            if (m_IsAppOpen == true)
            {
                bool bIsModified;
                // A failing modification query returns false immediately, and callers treat that
                // like a cancel.
                bResult = svcAppManager.IsApplicationModified(out bIsModified);
                if (bResult == false) // Error
                {
                    return bResult;
                }
                
                ISettingsService svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
                if (svcSettings != null)
                {
                    bool bIsCommsModified = svcSettings.IsCommsModified();
                    // Unsaved communications settings count as modifications, so a change that
                    // touches only comms still prompts.
                    bIsModified = (bIsModified || bIsCommsModified);
                }

                if (bIsModified == true)
                {
                    // Only Standalone asks the user. In CCWEmbedded no prompt is shown and bResult
                    // keeps the true from the query, so closing goes ahead without a project save.
                    if (m_PVcShellEnvironment == PVcShellEnvironment.Standalone)
                    {
                        string msg = String.Format(PVcPrjOrgPkgStrRes.SaveAppMsgBoxMessage, m_Application.NewApplicationName);
                        string title = PVcPrjOrgPkgStrRes.SaveAppMsgBoxTitle;
                        DialogResult result = MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                        if (result == DialogResult.Yes)
                        {
                            // User chose Yes; save the current application
                            // Proceed to close only if the save succeeded
                            bResult = svcPrjOrg.SaveApplication();
                        }
                        else if (result == DialogResult.No)
                        {   // User chose No, do not save, close
                            bResult = true;
                        }
                        else if (result == DialogResult.Cancel)
                        {
                            // User chose cancel
                            bResult = false;
                        }
                    }
                }
                else
                {
                    bResult = true; // No app modifications, OK to close
                }
                if (bResult == true)
                {
                    bool bAppPreviouslySaved = false;
                    bool bIsTempApp = false;
                    // The out value decides below whether the temp root and its chma files are
                    // kept.
                    bAppPreviouslySaved = svcAppManager.IsApplicationPreviouslySaved(out bIsTempApp);

                    // The runtime copy is saved under the current Name even when the user answered
                    // No. No .cha file is packed here; only SaveApplication and SaveAsApplication
                    // do that.
                    if (!svcAppManager.SaveApplication(m_Application.Name))
                        {
                            bResult = false;
                        }

                         // Clean up runtime application (*.chr)
                        JALROTIX.PVcBridgePackage.Interfaces.IPVcAlarmManager svcAlarm = Package.GetGlobalService(typeof(SPVcBridgeServices)) as JALROTIX.PVcBridgePackage.Interfaces.IPVcAlarmManager;
                        // Each alarm spec's TriggerAddress is set to an empty string before
                        // unloading. Without the alarm service, or if the specs cannot be read,
                        // this step is skipped.
                        if (null != svcAlarm)
                        {
                            List<AlarmConfigSpec> alarmSpecs;
                            if (svcAlarm.GetAlarmConfigSpecs(out alarmSpecs))
                            {
                                foreach (AlarmConfigSpec alarmSpec in alarmSpecs)
                                {
                                    svcAlarm.SetAlarmConfigSpecProperty(alarmSpec.Id, "TriggerAddress", "");
                                }
                            }
                        }
                        // The unload result replaces bResult, so it alone decides whether the
                        // cleanup below runs.
                        bResult = svcAppManager.UnloadApplication();
                   

                    if (bResult == true)
                    {
                        // Example: with the out value true, the temp root and any files whose
                        // extension contains chma survive. With false, everything is deleted
                        // except AlertRepository files, and the root goes too once it is empty.
                        if (bIsTempApp)
                        {
                            CleanupDirectory(m_Application.GetCurrentApplicationTempPath(), false);
                        }
                        else
                        {
                            CleanupDirectory(m_Application.GetCurrentApplicationTempPath(), true);
                        }
                        m_IsAppOpen = false;
                        // Cleanup editors
                        CloseApplicationUI();

                        // Subscribers hear of the close only after the flag is cleared and the
                        // editors are closed.
                        m_PVcProjectOrganizerEventPublisher.FirePVcApplicationClosedEvent();
                    }
                }
            }
            // Runs on every path past the manager check and clears the download output pane, even
            // when no application was open.
            IVsOutputWindow svVsOutputWindow = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            WriteToOutputWindowGeneralPane(svVsOutputWindow, "", true);

            return bResult;
        }

        bool IPVcPrjOrgService.IsApplicationOpen()
        {
            return m_IsAppOpen;
        }

        /// <summary>
        /// Empty name and path make the two-argument overload fall back to a file dialog in
        /// Standalone, or to m_CCWProjectFolder in CCWEmbedded.
        /// </summary>
        bool IPVcPrjOrgService.OpenApplication()
        {
            IPVcPrjOrgService svcPrjOrg = this;
            return svcPrjOrg.OpenApplication(string.Empty, string.Empty);
        }

        /// <summary>
        /// Uses the same result convention as CreateNewApplication: true for success or a user
        /// cancel, false after the error box. A file newer than the installed version returns false
        /// early with its own message instead.
        /// </summary>
        bool IPVcPrjOrgService.OpenApplication(string applicationName, string projectPath)
        {
            bool bResult = false;
            System.Windows.Forms.Cursor currentCursor;
            currentCursor = System.Windows.Forms.Cursor.Current;
            bool bDoOpen = true;
            // cha holds the application name without its extension and path holds its folder; both
            // feed AppUnPackFile and the later name lookups.
            string cha = string.Empty;
            string path = string.Empty;
            
            IPVcPrjOrgService svcPrjOrg = this;
            if (m_IsAppOpen == true)
            {
                bDoOpen = svcPrjOrg.CloseApplication();
            }

            if (bDoOpen == false)
            {
                bResult = true; // User canceled
                goto EXIT;
            }

            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (svcAppManager != null)
            {
                if (m_PVcShellEnvironment == PVcShellEnvironment.Standalone)
                {
                    // Either argument being empty in Standalone triggers the dialog. Example:
                    // choosing App.cha in folder D gives cha App and path D.
                    if ((projectPath == string.Empty) || (applicationName == string.Empty))
                    {
                        // Display open dialog 
                        OpenFileDialog openPvcFileDialog = new OpenFileDialog();
                        openPvcFileDialog.Filter = PVcPrjOrgPkgStrRes.PVcFileDialogFilter;
                        
                        if ((DialogResult.OK == openPvcFileDialog.ShowDialog()))
                        {
                            //Strip extension from the path before putting in cha.
                            string filePath = openPvcFileDialog.FileName;
                            cha = Path.GetFileNameWithoutExtension(filePath);
                            path = Path.GetDirectoryName(filePath);
                        }
                        else
                        {
                            bResult = true; // User cancelled
                            goto EXIT;
                        }
                    }
                    else
                    {
                        cha = applicationName;
                        path = projectPath;
                    }
                }
                else
                {
                    // CCWEmbedded never shows a dialog. A missing name, or a missing folder with
                    // no stored folder, goes to EXIT with false and the error box.
                    if (projectPath == string.Empty)
                    {
                        projectPath = m_CCWProjectFolder;
                    }
                    if ((projectPath != string.Empty) && (applicationName != string.Empty))
                    {
                        cha = applicationName;
                        path = projectPath;
                    }
                    else
                    {
                        goto EXIT;
                    }
                }

                // Change cursor to wait
                Cursor.Current = Cursors.WaitCursor;

                // Inflate the CHA file
                AppController appController = new AppController();
                // The named .cha must be unpacked from path before the manager can find the
                // application by name.
                bResult = appController.AppUnPackFile(cha, path);
                if (bResult == true)
                {
                    int appId;
                    bResult = svcAppManager.GetApplicationIdFromName(cha, out appId);
                    if (bResult == true)
                    {
                        bResult = svcAppManager.GetApplication(appId, m_Application);
                        if (bResult == true)
                        {
                            Platform unpackedPlatform = null;
                            // Sets the global current platform to the one named in the file's
                            // platform display name; it becomes null when that name is not
                            // installed.
                            unpackedPlatform = PlatformList.FindPlatform(m_Application.Platform.PlatformName.PlatformDisplayName);
                            PlatformList.currentPlatform = unpackedPlatform;

                            IPVcSystemInfo svcSystemInfo = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;
                            if (svcSystemInfo != null)
                            {
                                // CompareVersions is true when the file's major.minor is newer
                                // than the installed one. Example: a file with major 6 and minor 1
                                // against installed 6 and 0 is refused, while 6.0 against 6.0
                                // opens.
                                if (CompareVersions(m_Application.Version, svcSystemInfo.GetPlatformVersion((int)AppVersionEnum.DETECT_PVCDSPREVERSION)))
                                {
                                    string msg = String.Format(PVcPrjOrgPkgStrRes.IncompatibleAppVersion, 
                                        m_Application.Name, svcSystemInfo.GetPlatformVersion((int)AppVersionEnum.DETECT_PVCDSPREVERSION));
                                    MessageBox.Show(msg, PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    // Returns without going through EXIT, so the generic failure
                                    // box is not added on top of this message.
                                    return false;
                                }
                            }
                            
                            if (m_Application.Orientation == PlatformOrientation.Landscape)
                            {
                                bResult = svcAppManager.SetPlatformType(m_Application.Platform.PlatformName.PlatformNameLandscape);
                            }
                            else
                            {
                                bResult = svcAppManager.SetPlatformType(m_Application.Platform.PlatformName.PlatformNamePortrait);
                            }
                            if (bResult == true)
                            {
                                bResult = svcAppManager.GetMonitorSize(ref m_Application);
                                if (bResult == true)
                                {   
                                    // We need to logout before we open the app
                                    if (m_Application.SecuredDesign == true)
                                    {
                                        // A secured design is first locked for exclusive access. A
                                        // failed lock means someone else holds it, and the open
                                        // fails.
                                        bool bStatusResult = svcAppManager.SetApplicationStatus(appId, JALROTIX.CommonLibrary.Runtime.ApplicationStatusEnum.AppExclusive);
                                        if (bStatusResult == false)
                                        {
                                            // cannot lock the app and accessed by someone else
                                            bResult = false;
                                            goto EXIT;
                                        }

                                        bResult = false;
                                        ISettingsService settingSvc = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
                                        if (settingSvc != null)
                                        {
                                            // Authentication needs the settings service. Without
                                            // it bResult stays false and the open fails at EXIT.
                                            bResult = settingSvc.Authenticate(appId);
                                            if (bResult == false)
                                            {
                                                // A cancelled login releases the exclusive status
                                                // back to open and ends as a silent true, like any
                                                // other user cancel.
                                                svcAppManager.SetApplicationStatus(appId, JALROTIX.CommonLibrary.Runtime.ApplicationStatusEnum.AppOpen);

                                                // User cancelled login
                                                bResult = true;
                                                goto EXIT;
                                            }
                                        }
                                    }
                                    
                                    // Opens the unpacked application for editing. appId is
                                    // replaced by the id this call returns.
                                    bResult = svcAppManager.OpenExistingApplication(cha, out appId);
                                    if (bResult == true)
                                    {
                                        IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
                                        if (svcScreenManager != null)
                                        {
                                            int startupScreen = 0;

                                            bResult = svcScreenManager.GetStartupScreen(out startupScreen);
                                            if (bResult == true)
                                            {
                                                m_Application.StartupScreen = startupScreen;
                                                // Path is recorded only after a successful open, so
                                                // later saves pack back into the folder the file
                                                // came from.
                                                m_Application.Path = path;

                                                if (m_PVcShellEnvironment == PVcShellEnvironment.Standalone)
                                                {
                                                    svcPrjOrg.ShowPVcProjectOrganizer(true);
                                                }
                                                ColorPalette.IsMono = !m_Application.Platform.PlatformCapabilities.SupportsColors;

                                                // As in CreateNewApplication, the flag is set before
                                                // the remaining steps. A failure after it closes
                                                // editors without clearing the flag.
                                                m_IsAppOpen = true;
                                                m_GlobalDataSvc.InitializeGlobalDataService();
                                                
                                                bool bValidity = false;
                                                bResult = svcAppManager.IsApplicationValid(out bValidity);
                                                if (bResult == true)
                                                {
                                                    // Validity comes from the manager for an existing
                                                    // file, whereas a new application starts invalid.
                                                    m_Application.Validity = bValidity;

                                                    bResult = svcPrjOrg.ShowStartupScreen();
                                                    if (bResult == true)
                                                    {
                                                        if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
                                                        {
                                                            // Launch settings editor for CCW Embedded
                                                            bResult = svcPrjOrg.OpenSettingsEditor();
                                                            if (bResult == false)
                                                            {
                                                                goto EXIT;
                                                            }
                                                        }

                                                        // The same created event is raised for opening an
                                                        // existing file as for creating a new one.
                                                        m_PVcProjectOrganizerEventPublisher.FirePVcApplicationCreatedEvent();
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

        EXIT:

            System.Windows.Forms.Cursor.Current = currentCursor;
            if (bResult == false)
            {
                CloseApplicationUI();
                MessageBox.Show(PVcPrjOrgPkgStrRes.FailedOpenApp, PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return bResult;
        }

        /// <summary>
        /// Passing an empty path means CCWEmbedded uses m_CCWProjectFolder; Standalone never reads
        /// the argument.
        /// </summary>
        bool IPVcPrjOrgService.SaveApplication()
        {
            IPVcPrjOrgService svcPrjOrg = this;
            return svcPrjOrg.SaveApplication(string.Empty);
        }
        
        /// <summary>
        /// Returns true when nothing is open or the save succeeds; false shows the failure box. Any
        /// true result clears m_bIsAppModified, so the next edit raises a dirty event again.
        /// </summary>
        bool IPVcPrjOrgService.SaveApplication(string projectPath)
        {
            bool bResult = false;
            System.Windows.Forms.Cursor currentCursor;
            currentCursor = System.Windows.Forms.Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            IPVcPrjOrgService svcPrjOrg = this;
            ISettingsService svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;

            // If any of the services is missing, bResult stays false and the failure box is shown.
            if ((svcAppManager != null)
                && (svcPrjOrg != null)
                && (svcSettings != null))
            {
                if (m_IsAppOpen == false)
                {
                    bResult = true; // Saved; nothing to do
                    goto EXIT;
                }

                // Save to a path last "open'd" or "save'd" if this is a CCW Embedded application.
                if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
                {
                    if (projectPath == string.Empty)
                    {
                        projectPath = m_CCWProjectFolder;
                    }
                    // Embedded saves always target the project folder. With neither an argument
                    // nor a stored folder, the save fails.
                    if (projectPath != string.Empty)
                    {
                        m_Application.Path = projectPath;
                    }
                    else
                    {
                        goto EXIT;
                    }
                }

                // Was this previously opened or did we create it 
                bool bIsTempApp = false;
                // A failing query ends in the error path. Its out value chooses below between
                // saving in place and going through Save As.
                bResult = svcAppManager.IsApplicationPreviouslySaved(out bIsTempApp);
                if (bResult == true)
                {
                    bool bRenamed = false;
                    // RenameApplication only changes NewApplicationName. The save under the new
                    // name and the removal of the old files happen here.
                    if (m_Application.Name != m_Application.NewApplicationName)
                    {
                        bRenamed = true;
                    }

                    // Save comms
                    bool bCommsModified = svcSettings.IsCommsModified();
                    // Comms are written to the runtime first, and a failure there aborts before
                    // any application save.
                    if (bCommsModified == true)
                    {
                        bResult = svcSettings.SaveCommsToRuntime();
                        if (bResult == false)
                        {
                            goto EXIT;
                        }
                    }
                    // The save goes straight through when the out value is true or the environment
                    // is embedded; otherwise the user picks a file through Save As.
                    if ((bIsTempApp == true) || (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded))
                    {
                        // We know the directory exists..But does the path exist?
                        bResult = Directory.Exists(m_Application.Path);
                        if (bResult == true)
                        {
                            bResult = svcAppManager.SaveApplication(m_Application.NewApplicationName);
                            if (bResult == true)
                            {
                                // Example: Path D and NewApplicationName Pump give D combined with
                                // Pump.cha as the packed file.
                                string appPath = Path.Combine(m_Application.Path, m_Application.NewApplicationName + ".cha");
                                AppController appController = new AppController();
                                bResult = appController.AppPackFile(m_Application.NewApplicationName, appPath);
                                if (bResult == true)
                                {
                                    if (bRenamed == true)
                                    {
                                        // Deletes the old-named .cha and its temp folder, then
                                        // adopts the new name. DeleteApplication returns true only
                                        // when that temp subfolder was found and cleaned.
                                        // Otherwise no saved event fires and the failure box
                                        // appears, though Name is still updated.
                                        bResult = DeleteApplication(m_Application.Name, m_Application.Path);
                                        m_Application.Name = m_Application.NewApplicationName;
                                    }
                                    if (bResult == true)
                                    {
                                        m_PVcProjectOrganizerEventPublisher.FirePVcApplicationSavedEvent();
                                    }
                                    System.Windows.Forms.Cursor.Current = currentCursor;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Falls back to the dialog-driven Save As, which refuses CCWEmbedded; that
                        // environment never reaches this branch because of the condition above.
                        svcPrjOrg.SaveAsApplication();
                    }
                }
            }

        EXIT:

            System.Windows.Forms.Cursor.Current = currentCursor;
            if (bResult == false)
            {
                MessageBox.Show(PVcPrjOrgPkgStrRes.FailedSaveApp, PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                m_bIsAppModified = false;
            }

            return bResult;
        }

        /// <summary>
        /// Not available in CCWEmbedded. Elsewhere, true means saved or cancelled, and false shows
        /// the failure box.
        /// </summary>
        bool IPVcPrjOrgService.SaveAsApplication()
        {
            // Not availabe in Embedded scenario
            if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
            {
                return false;
            }
            
            bool bResult = false;
            System.Windows.Forms.Cursor currentCursor;
            currentCursor = System.Windows.Forms.Cursor.Current;
            string name = string.Empty;
            string path = string.Empty;
            string filePath = string.Empty;

            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            IPVcPrjOrgService svcPrjOrg = this;
            ISettingsService svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;

            if ((svcAppManager != null)
                && (svcPrjOrg != null)
                && (svcSettings != null))
            {
                if (m_IsAppOpen == false)
                {
                    bResult = true; // Saved; nothing to do
                    goto EXIT;
                }

                // Save comms
                bool bCommsModified = svcSettings.IsCommsModified();
                // Unsaved comms are pushed to the runtime before the dialog opens; a failure skips
                // the dialog and shows the error box.
                if (bCommsModified == true)
                {
                    bResult = svcSettings.SaveCommsToRuntime();
                    if (bResult == false)
                    {
                        goto EXIT;
                    }
                }

                string chaFileName = m_Application.NewApplicationName;
                m_SaveFileDialog.Filter = PVcPrjOrgPkgStrRes.PVcFileDialogFilter;
                // The dialog is seeded with NewApplicationName, so a pending rename appears as the
                // suggested file name.
                m_SaveFileDialog.FileName = chaFileName;
                if (m_SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Change cursor to wait
                    Cursor.Current = Cursors.WaitCursor;

                    // Example: a chosen path D with Tank.cha gives name Tank and folder D. The
                    // runtime copy is saved as Tank and packed to that exact path.
                    filePath = m_SaveFileDialog.FileName.Trim();
                    name = Path.GetFileNameWithoutExtension(filePath);
                    path = Path.GetDirectoryName(filePath);
                    bResult = svcAppManager.SaveApplication(name);
                    if (bResult == true)
                    {
                        // Pack the cha file
                        AppController appController = new AppController();
                        bResult = appController.AppPackFile(name, filePath);
                        if (bResult == true)
                        {
                            // Afterwards Name, NewApplicationName and Path all point to the new
                            // file, so IsApplicationRenamed reports false.
                            m_Application.Name = name;
                            m_Application.NewApplicationName = m_Application.Name;
                            m_Application.Path = path;

                            if (bResult == true)
                            {
                                m_PVcProjectOrganizerEventPublisher.FirePVcApplicationSavedEvent();
                            }
                        }
                    }
                }
                else
                {
                    // Cancelling counts as success, so no error box appears and the dirty flag is
                    // cleared at EXIT.
                    bResult = true; // User cancelled
                }
            }
        EXIT:

            System.Windows.Forms.Cursor.Current = currentCursor;

            if (bResult == false)
            {
                MessageBox.Show(PVcPrjOrgPkgStrRes.FailedSaveApp, PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                m_bIsAppModified = false;
            }
            return bResult;
        }

        /// <summary>
        /// Returns false when the validation UI service is unavailable, otherwise its Validate
        /// result. m_Application.Validity is updated separately by OnValidationComplete.
        /// </summary>
        bool IPVcPrjOrgService.ValidateApplication()
        {
            bool bResult = false;
            
            IValidationUIService svcValidationUI = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
            if (svcValidationUI == null)
            {
                return false;
            }
            bResult = svcValidationUI.Validate();
            return bResult;
        }

        /// <summary>
        /// Only offered outside Standalone. It packs the current application into a chosen file
        /// without changing its recorded name, path or dirty flag, and without raising the saved
        /// event.
        /// </summary>
        bool IPVcPrjOrgService.ExportApplication()
        {
            if (m_PVcShellEnvironment == PVcShellEnvironment.Standalone)
            {
                return false;
            }
            
            bool bResult = false;
            string name = string.Empty;
            string path = string.Empty;
            string filePath = string.Empty;

            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            IPVcPrjOrgService svcPrjOrg = this;
            ISettingsService svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;

            if ((svcAppManager == null)
                || (svcPrjOrg == null)
                || (svcSettings == null))
            {
                return false;
            }

            if (m_IsAppOpen == false)
            {
                return false;
            }

            // Save comms
            bool bCommsModified = svcSettings.IsCommsModified();
            if (bCommsModified == true)
            {
                bResult = svcSettings.SaveCommsToRuntime();
                if (bResult == false)
                {
                    return false;
                }
            }

            string chaFileName = m_Application.NewApplicationName;
            m_SaveFileDialog.Filter = PVcPrjOrgPkgStrRes.PVcFileDialogFilter;
            m_SaveFileDialog.FileName = chaFileName;
            if (m_SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filePath = m_SaveFileDialog.FileName;
                name = Path.GetFileNameWithoutExtension(filePath);
                path = Path.GetDirectoryName(filePath);

                // Unsaved edits are first saved to the runtime under the current Name rather than
                // NewApplicationName, so a pending rename is not applied to the export.
                if (svcPrjOrg.IsApplicationModified() == true)
                {
                    System.Windows.Forms.Cursor currentCursor;
                    currentCursor = System.Windows.Forms.Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    bResult = svcAppManager.SaveApplication(m_Application.Name);

                    System.Windows.Forms.Cursor.Current = currentCursor;

                    if (bResult == false)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            // Pack the cha file
            AppController appController = new AppController();
            // The packed application is the one under the current Name, while the file path is
            // whatever the dialog returned.
            bResult = appController.AppPackFile(m_Application.Name, filePath);
            
            return bResult;
        }

        /// <summary>
        /// Only records the new name and marks the application modified; files change at the next
        /// save. It always returns true.
        /// </summary>
        bool IPVcPrjOrgService.RenameApplication(string newApplicationName)
        {
            // Example: with a MaxAppNameLength of N, a name of N+3 characters keeps its first N
            // characters and the user is warned.
            if (newApplicationName.Length > JALROTIX.CommonLibrary.Runtime.ApplicationManager.PVcApplication.MaxAppNameLength)
            {
                string msg = String.Format(JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Name, JALROTIX.CommonLibrary.Runtime.ApplicationManager.PVcApplication.MaxAppNameLength);
                newApplicationName = newApplicationName.Substring(0, JALROTIX.CommonLibrary.Runtime.ApplicationManager.PVcApplication.MaxAppNameLength);
                MessageBox.Show(msg, JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            m_Application.NewApplicationName = newApplicationName;
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (svcAppManager != null)
            {
                svcAppManager.SetApplicationModified(true); // so we can save at a later time.
            }
            return true;
        }
        
        /// <summary>
        /// Returns false when no application is open or the tag editor service is missing;
        /// otherwise it opens the editor and returns true.
        /// </summary>
        bool IPVcPrjOrgService.OpenTagEditor()
        {
            if (m_IsAppOpen == false)
            {
                return false;
            }
            
            ITagEditorService svcPVcTagEditor = Package.GetGlobalService(typeof(STagEditorService)) as ITagEditorService;
            if (svcPVcTagEditor == null)
            {
                return false;
            }
            
            svcPVcTagEditor.OpenTagEditor();
            // The flag makes repeated opens share one subscription. Without it, each open would
            // add another handler and every double-click would be forwarded several times.
            if ((m_bTagEditorEventSubscribed == false))
            {
                m_bTagEditorEventSubscribed = true;
                EventHandler<JALROTIX.CommonLibrary.Designtime.Events.TagEventArgs> tagDoubelClickedHandler = new EventHandler<JALROTIX.CommonLibrary.Designtime.Events.TagEventArgs>(OnTagAddressDoubleClicked);
                svcPVcTagEditor.SubscribePVcTagEditorEvent<JALROTIX.CommonLibrary.Designtime.Events.TagEventArgs>(PVcTagEditorEventType.AddressDoubleClicked, tagDoubelClickedHandler);
            }
            return true;
        }

        /// <summary>
        /// Follows the same guard as the other editor openers: no open application or no service
        /// gives false, and otherwise the editor opens and true is returned.
        /// </summary>
        bool IPVcPrjOrgService.OpenRecipeEditor()
        {
            if (m_IsAppOpen == false)
            {
                return false;
            }

            IRecipeService recipeSvc = Package.GetGlobalService(typeof(SRecipeService)) as IRecipeService;
            if (recipeSvc == null)
            {
                return false;
            }

            recipeSvc.OpenRecipeEditor();

            return true;
        }

        bool IPVcPrjOrgService.OpenAlarmEditor()
        {
            if (m_IsAppOpen == false)
            {
                return false;
            }
            
            IAlarmService alarmSvc = Package.GetGlobalService(typeof(SAlarmService)) as IAlarmService;
            if (alarmSvc == null)
            {
                return false;
            }
            alarmSvc.OpenAlarmEditor();
            return true;
        }

        /// <summary>
        /// Opens the settings editor. Create and open call this in CCWEmbedded, so a false here
        /// fails those operations.
        /// </summary>
        bool IPVcPrjOrgService.OpenSettingsEditor()
        {
            if (m_IsAppOpen == false)
            {
                return false;
            }
            
            ISettingsService settingsSvc = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (settingsSvc == null)
            {
                return false;
            }
            settingsSvc.OpenSettings();
            return true;
        }
        /// <summary>
        /// Same guard as OpenSettingsEditor, but opens the screen settings view of the settings
        /// service.
        /// </summary>
        bool IPVcPrjOrgService.OpenScreenSettingsEditor()
        {
            if (m_IsAppOpen == false)
            {
                return false;
            }

            ISettingsService settingsSvc = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (settingsSvc == null)
            {
                return false;
            }
            settingsSvc.OpenScreenSettings();
            return true;
        }

        /// <summary>
        /// Opens the screen editor document when no EditorPane frame exists, otherwise brings that
        /// frame forward. It returns true even if opening fails.
        /// </summary>
        bool IPVcPrjOrgService.OpenScreenEditor()
        {
            if (m_IsAppOpen == false)
            {
                return false;
            }
            if (false == IsEditorOpen())
            {
                OpenScreenEditor();
            }
            else
            {   
                ShowScreenEditor();
            }
            return true;
        }

        /// <summary>
        /// True only when both the startup number lookup and ShowScreen succeed. Create and open
        /// rely on this to decide whether the load finished.
        /// </summary>
        bool IPVcPrjOrgService.ShowStartupScreen()
        {
            bool bResult = false;
            int screenNum = 0;
            IPVcPrjOrgService svcPrjOrg = this;

            bResult = svcPrjOrg.GetStartupScreenNumber(out screenNum);
            if (bResult)
            {
                bResult = svcPrjOrg.ShowScreen(screenNum);
            }
            return bResult;
        }

        /// <summary>
        /// Opens the editor if no EditorPane frame is open, asks it to show the screen, then brings
        /// the frame forward. Missing services or any failed step give false.
        /// </summary>
        bool IPVcPrjOrgService.ShowScreen(int screenNum)
        {
            bool bResult = false;
            IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            IScreenEditorService screenEditorSvc = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
            
            if (screenEditorSvc == null || svcScreenManager == null)
            {
                return bResult;
            }

            bool bEditOpen = IsEditorOpen();
            if (false == bEditOpen)
            {   
                bResult = OpenScreenEditor();
                if (false == bResult)
                {
                    return false;
                }
            }

            bResult = screenEditorSvc.ShowScreen(screenNum);
            if (false == bResult )
            {
                return false;
            }
            
            ShowScreenEditor();
            
            return bResult;
        }

        /// <summary>
        /// Returns the screen manager's result; the id returned by CreateScreen is not passed back
        /// to the caller.
        /// </summary>
        bool IPVcPrjOrgService.CreateNewScreen()
        {
            bool bResult = false;
            IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            if (svcScreenManager == null)
            {
                return false;
            }

            int screenId = 0;
            bResult = svcScreenManager.CreateScreen(out screenId);
            if (bResult == false)
            {
                return false;
            }

            return bResult;
        }

        /// <summary>
        /// The cached StartupScreen changes only when the manager accepts the number.
        /// </summary>
        bool IPVcPrjOrgService.SetStartupScreen(int screenNum)
        {
            bool bResult = false;
            IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            if (svcScreenManager != null)
            {
                bResult = svcScreenManager.SetStartupScreen(screenNum);
                if (bResult == true)
                {
                    m_Application.StartupScreen = screenNum;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Reads the live value from the screen manager instead of the cached
        /// m_Application.StartupScreen; returns false with 0 when the manager is missing.
        /// </summary>
        bool IPVcPrjOrgService.GetStartupScreenNumber(out int screenNum)
        {
            bool bResult = false;
            screenNum = 0;
            IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            if (svcScreenManager != null)
            {
                bResult = svcScreenManager.GetStartupScreen(out screenNum);
            }
            return bResult;
        }

        bool IPVcPrjOrgService.GetCurrentScreenNumber(out int screenNum)
        {
            bool bResult = false;
            screenNum = 0;
            IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
            if (svcScreenManager != null)
            {
                bResult = svcScreenManager.GetCurrentScreenNumber(out screenNum);
            }
            return bResult;
        }

        /// <summary>
        /// ShowScreen opens the editor when it can, so the screen manager branch is reached only
        /// when no editor is open after that call.
        /// </summary>
        bool IPVcPrjOrgService.SetScreenName(int screenNum, string screenName)
        {
            bool bResult = false;
            IPVcPrjOrgService svcPrjOrg = this;
            svcPrjOrg.ShowScreen(screenNum); // Bring the screen into view
            
            if (IsEditorOpen())
            {   
                IScreenEditorService screenEditorSvc = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (screenEditorSvc == null)
                {
                    return false;
                }
                
                bResult = screenEditorSvc.SetScreenName(screenNum, screenName);
            }
            else
            {   
                IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
                if (svcScreenManager != null)
                {
                    int screenId = 0;
                    string oldName = string.Empty;
                    bResult = svcScreenManager.GetScreenByNumber(screenNum, out screenId, out oldName);
                    if (bResult == true)
                    {
                        // Screen names use the application-name length limit; a longer name is cut
                        // to that length and the user is warned, as in RenameApplication.
                        if (screenName.Length > JALROTIX.CommonLibrary.Runtime.ApplicationManager.PVcApplication.MaxAppNameLength)
                        {
                            string msg = String.Format(JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Name, JALROTIX.CommonLibrary.Runtime.ApplicationManager.PVcApplication.MaxAppNameLength);
                            screenName = screenName.Substring(0, JALROTIX.CommonLibrary.Runtime.ApplicationManager.PVcApplication.MaxAppNameLength);
                            MessageBox.Show(msg, JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        // The name is written as a property of the screen meta object, keyed by
                        // the id found for the number.
                        bResult = svcScreenManager.SetScreenProperty(screenId, "Name", screenName, typeof(JALROTIX.PanelDeviceLibrary.MetaObjects.ScreenMetaObject));
                    }
                }
            }
            
            return bResult;
        }

        /// <summary>
        /// Deletes through the open editor when there is one, otherwise through the screen manager
        /// by id, number and name.
        /// </summary>
        bool IPVcPrjOrgService.DeleteScreen(int deleteScreenNum)
        {
            bool bResult = false;

            if (IsEditorOpen())
            {
                string screenName = string.Empty;
                IScreenEditorService screenEditorSvc = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (screenEditorSvc == null)
                {
                    return false;
                }
                bResult = screenEditorSvc.DeleteScreen(deleteScreenNum);
            }
            else
            {   
                IPVcScreenManager svcScreenManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcScreenManager;
                if (svcScreenManager != null)
                {
                    int deleteScreenId = 0;
                    string deleteScreenName = string.Empty;
                    bResult = svcScreenManager.GetScreenByNumber(deleteScreenNum, out deleteScreenId, out deleteScreenName);
                    if (bResult == true)
                    {
                        bResult = svcScreenManager.DeleteScreen(deleteScreenId, deleteScreenNum, deleteScreenName);
                    }
                }
            }

            // Deleting can change the startup screen, so the cache is refreshed. A failed refresh
            // makes the method return false even though the delete succeeded.
            if (bResult == true)
            {
                int startupScreen = 0;
                IPVcPrjOrgService svcPrjOrg = this;
                bResult = svcPrjOrg.GetStartupScreenNumber(out startupScreen);
                if (bResult == true)
                {
                    m_Application.StartupScreen = startupScreen;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Clears the whole temp area without deleting its root, keeping files whose extension
        /// contains chma.
        /// </summary>
        bool IPVcPrjOrgService.CleanupApplicationTempDirectory()
        {
            return CleanupDirectory(PVcApplication.GetApplicationTempPath(), false);
        }

        /// <summary>
        /// Adds handler to the publisher event that matches eventType. When the handler cannot be
        /// cast to that event's delegate type, or the type has no case, nothing is added and no
        /// error is raised.
        /// </summary>
        void IPVcPrjOrgService.SubscribePVcProjectOrganizerEvent<T>(PVcProjectOrganizerEventType eventType, EventHandler<T> handler)
        {
            switch (eventType)
            {
                case PVcProjectOrganizerEventType.PVcApplicationCreated:
                    EventHandler<System.EventArgs> PVcApplicationCreatedHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationCreatedHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationCreatedEvent += PVcApplicationCreatedHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenNameChanged:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenNameChangedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenNameChangedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenNameChangedEvent += PVcScreenNameChangedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenNumberChanged:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenNumberChangedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenNumberChangedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenNumberChangedEvent += PVcScreenNumberChangedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenAdded:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenAddedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenAddedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenAddedEvent += PVcScreenAddedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenDeleted:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenDeletedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenDeletedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenDeletedEvent += PVcScreenDeletedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcApplicationClosed:
                    EventHandler<System.EventArgs> PVcApplicationClosedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationClosedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationClosedEvent += PVcApplicationClosedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.CCWHMINodeAdded:
                    EventHandler<System.EventArgs> CCWHMINodeAddedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (CCWHMINodeAddedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.CCWHMINodeAddedEvent += CCWHMINodeAddedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.CCWHMINodeRemoved:
                    EventHandler<System.EventArgs> CCWHMINodeRemovedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (CCWHMINodeRemovedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.CCWHMINodeRemovedEvent += CCWHMINodeRemovedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcApplicationSaved:
                    EventHandler<System.EventArgs> PVcApplicationSavedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationSavedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationSavedEvent += PVcApplicationSavedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.TagAddressDoubleClicked:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcTagEventArgs> TagAddressDoubleClickedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcTagEventArgs>;
                    if (TagAddressDoubleClickedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.TagAddressDoubleClickedEvent += TagAddressDoubleClickedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcValidityChanged:
                    EventHandler<System.EventArgs> PVcValidityChangedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcValidityChangedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcValidityChangedEvent += PVcValidityChangedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcApplicationDirty:
                    EventHandler<System.EventArgs> PVcApplicationDirtyEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationDirtyEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationDirtyEvent += PVcApplicationDirtyEventHandler;
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors the subscribe method. Removal needs a delegate equal to the one added; otherwise
        /// the -= leaves the event unchanged.
        /// </summary>
        void IPVcPrjOrgService.UnsubscribePVcProjectOrganizerEvent<T>(PVcProjectOrganizerEventType eventType, EventHandler<T> handler)
        {
            switch (eventType)
            {
                case PVcProjectOrganizerEventType.PVcApplicationCreated:
                    EventHandler<System.EventArgs> PVcApplicationCreatedHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationCreatedHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationCreatedEvent -= PVcApplicationCreatedHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenNameChanged:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenNameChangedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenNameChangedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenNameChangedEvent -= PVcScreenNameChangedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenNumberChanged:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenNumberChangedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenNumberChangedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenNumberChangedEvent -= PVcScreenNumberChangedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenAdded:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenAddedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenAddedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenAddedEvent -= PVcScreenAddedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcScreenDeleted:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs> PVcScreenDeletedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcScreenEventArgs>;
                    if (PVcScreenDeletedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcScreenDeletedEvent -= PVcScreenDeletedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcApplicationClosed:
                    EventHandler<System.EventArgs> PVcApplicationClosedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationClosedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationClosedEvent -= PVcApplicationClosedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.CCWHMINodeAdded:
                    EventHandler<System.EventArgs> CCWHMINodeAddedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (CCWHMINodeAddedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.CCWHMINodeAddedEvent -= CCWHMINodeAddedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.CCWHMINodeRemoved:
                    EventHandler<System.EventArgs> CCWHMINodeRemovedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (CCWHMINodeRemovedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.CCWHMINodeRemovedEvent -= CCWHMINodeRemovedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcApplicationSaved:
                    EventHandler<System.EventArgs> PVcApplicationSavedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationSavedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationSavedEvent -= PVcApplicationSavedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.TagAddressDoubleClicked:
                    EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcTagEventArgs> TagAddressDoubleClickedEventHandler = handler as EventHandler<JALROTIX.PVcPrjOrgPackage.Interfaces.Events.PVcTagEventArgs>;
                    if (TagAddressDoubleClickedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.TagAddressDoubleClickedEvent -= TagAddressDoubleClickedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcValidityChanged:
                    EventHandler<System.EventArgs> PVcValidityChangedEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcValidityChangedEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcValidityChangedEvent -= PVcValidityChangedEventHandler;
                    }
                    break;
                case PVcProjectOrganizerEventType.PVcApplicationDirty:
                    EventHandler<System.EventArgs> PVcApplicationDirtyEventHandler = handler as EventHandler<System.EventArgs>;
                    if (PVcApplicationDirtyEventHandler != null)
                    {
                        m_PVcProjectOrganizerEventPublisher.PVcApplicationDirtyEvent -= PVcApplicationDirtyEventHandler;
                    }
                    break;
            }
        }

        /// <summary>
        /// Standalone ignores the path and does nothing. CCWEmbedded stores a non-empty path as the
        /// project folder and wipes the temp area. It always returns true.
        /// </summary>
        bool IPVcPrjOrgService.Initialize(string projectPath)
        {
            if (m_PVcShellEnvironment == PVcShellEnvironment.CCWEmbedded)
            {
                // Update CCWProject directory, if supplied
                if (projectPath != string.Empty)
                {
                    m_CCWProjectFolder = projectPath;
                }

                IPVcPrjOrgService svcPrjOrg = this;
                svcPrjOrg.CleanupApplicationTempDirectory();
            }
            return true;
        }

        /// <summary>
        /// Returns true whenever the tag editor service exists; the setter itself reports no
        /// result.
        /// </summary>
        bool IPVcPrjOrgService.SetTagValue(int tagId, string tagDataType, string tagAddress)
        {
            ITagEditorService svcPVcTagEditor = Package.GetGlobalService(typeof(STagEditorService)) as ITagEditorService;
            if (svcPVcTagEditor != null)
            {
                svcPVcTagEditor.SetTagValue(tagId, tagDataType, tagAddress);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the tool window identified by the GUID with the given flag value and shows it
        /// without taking focus. Nothing happens when no frame comes back.
        /// </summary>
        void IPVcPrjOrgService.ShowPropertyBrowser()
        {
            IVsUIShell svcUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
            Guid propertyBrowserGuid = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
            const uint FindToolWindowFlags = 0x00080000;
            IVsWindowFrame props;
            svcUIShell.FindToolWindow(FindToolWindowFlags, ref propertyBrowserGuid, out props);
            if (props != null)
            {
                props.ShowNoActivate();
            }
        }

        /// <summary>
        /// False when a service is missing, no application is open or the query fails. Otherwise
        /// true when either the application or its comms settings are modified.
        /// </summary>
        bool IPVcPrjOrgService.IsApplicationModified()
        {
            bool bResult = false;
            bool bModified = false;
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            ISettingsService svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (svcAppManager == null || svcSettings == null)
            {
                return false;
            }

            if (m_IsAppOpen == false)
            {
                return false;
            }

            bResult = svcAppManager.IsApplicationModified(out bModified);
            if (bResult == false) // Error
            {
                return false;
            }

            bool bIsCommsModified = svcSettings.IsCommsModified();
            bModified = (bModified || bIsCommsModified);

            return bModified;
        }

        /// <summary>
        /// False when the manager is missing, no application is open or the query fails; otherwise
        /// the manager's validity.
        /// </summary>
        bool IPVcPrjOrgService.IsApplicationValid()
        {
            bool bValid = false;
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;

            if (svcAppManager == null)
            {
                return false;
            }

            if (m_IsAppOpen == false)
            {
                return false;
            }
            
            if (svcAppManager.IsApplicationValid(out bValid) == false)
            {
                return false;
            }

            return bValid;
        }

        /// <summary>
        /// True unless the file's major.minor is newer than the installed version, the rule
        /// OpenApplication applies; a file with the same major.minor can be opened.
        /// </summary>
        bool IPVcPrjOrgService.CanOpenApplication(string applicationName, string projectPath, out string maxSupportedVersion)
        {
            // This function is designed to be called for non-standalone scenarios (like Project change)

            bool bResult = false;
            bool bIsAppSupported = false;
            // maxSupportedVersion stays empty unless the file's properties were read and the
            // system info service is available.
            maxSupportedVersion = string.Empty;
            ApplicationInfo applicationInfo;
            IPVcPrjOrgService svcPrjOrg = this;
            // While an application is open, only the same file is read; another file gives false,
            // so it is not reported as supported.
            bResult = svcPrjOrg.GetCHAFileProperties(applicationName, projectPath, out applicationInfo);
            // For a closed application, reading the properties unpacks the file to the temp area
            // and removes that copy again.
            if (bResult == true)
            {
                IPVcSystemInfo svcSystemInfo = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;
                if (svcSystemInfo != null)
                {
                    maxSupportedVersion = svcSystemInfo.GetPlatformVersion((int)AppVersionEnum.DETECT_PVCDSPREVERSION);
                    if (!CompareVersions(applicationInfo.Version, svcSystemInfo.GetPlatformVersion((int)AppVersionEnum.DETECT_PVCDSPREVERSION)))
                    {
                        // We support this version of the application
                        bIsAppSupported = true;
                    }
                }
            }
            return bIsAppSupported;
        }

        /// <summary>
        /// True while a rename is pending, that is, between RenameApplication and the next save
        /// that adopts the name.
        /// </summary>
        bool IPVcPrjOrgService.IsApplicationRenamed()
        {
            return (m_Application.Name != m_Application.NewApplicationName);
        }

        /// <summary>
        /// Collects report data from each editor service and shows it through a report viewer
        /// created in a separate AppDomain. Any exception is swallowed, so a failure shows nothing.
        /// The cursor ends as Default, not its earlier value.
        /// </summary>
        void IPVcPrjOrgService.GenerateApplicationReport()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                IPVcPrjOrgService svcPrjOrg = this;

                if (null == svcPrjOrg)
                {
                    return; // Shouldn't happen
                }

                // Get tag report
                List<ExternalTagReportData> externalTags = null;
                List<MemoryTagReportData> memoryTags = null;
                List<GlobalConnReportData> globalTags = null;

                svcPrjOrg.GetTagReportData(out externalTags, out memoryTags, out globalTags);

                // Note: This needs to be done after the Tags getdata as the screen might change with respect to the startup screen.
                svcPrjOrg.OpenScreenEditor();

                // Get screen report
                List<ScreenReportData> screenData = null;
                svcPrjOrg.GetScreenReportData(out screenData);
                
                // Get application Info
                ApplicationInfo applicationInfo;
                // With no application open, applicationInfo is null and the next line throws. The
                // catch below swallows that, so no report is shown.
                svcPrjOrg.GetCurrentApplicationInfo(out applicationInfo);
                ApplicationReportData applicationData = new ApplicationReportData();
                applicationData.Name = applicationInfo.Name;
                applicationData.Platform = applicationInfo.PlatformInfo.PlatformDisplayName;
                applicationData.Version = applicationInfo.Version;
                
                // Get Comms report
                CommsReportData commsReportData = null;
                ReportSettings commsPVcReportSettings = new ReportSettings();
                ReportSettings commsContReportSettings = new ReportSettings();
                svcPrjOrg.GetCommsReportData(out commsReportData, ref commsPVcReportSettings, ref commsContReportSettings);
                
                // Get Language Report
                CultureInfo dtCultureInfo = CultureInfo.CurrentUICulture;
                string applicationLanguage;
                string startupLanguage;
                List<LanguageReportData> languageReportData;
                svcPrjOrg.GetLanguageReportData(out applicationLanguage, out startupLanguage, out languageReportData);
                LanguageReportHeader languageHeader = new LanguageReportHeader();
                languageHeader.AppLanguage = applicationLanguage;
                // The design-time language is the current UI culture's native name, independent of
                // the application's own languages.
                languageHeader.DTLanguage = dtCultureInfo.NativeName;
                languageHeader.StartupLanguage = startupLanguage;

                //Get Settings Report
                List<SettingsReportData> settingsReportData;
                svcPrjOrg.GetSettingsReportData(out settingsReportData);

                // Security Report
                List<SecurityReportData> securityReportData;
                System.Data.DataTable reportRightsData;
                ReportSettings reportSecuritySettings = new ReportSettings();
                svcPrjOrg.GetSecurityReportData(out securityReportData, out reportRightsData, ref reportSecuritySettings);

                // Alarm Report
                List<AlarmGlobalData> globalAlarms;
                List<AlarmReportData> alarms;
                svcPrjOrg.GetAlarmReportData(out globalAlarms, out alarms);

                // Recipe Report
                List<RecipeReportData> recipeReportData;
                System.Data.DataTable recipeReportDataSet;
                ReportSettings reportRecipeSettings = new ReportSettings();
                svcPrjOrg.GetRecipeReportData(out recipeReportData, out recipeReportDataSet, ref reportRecipeSettings);

                // Create App-Domain for report viewer.
                System.Reflection.Assembly exe = System.Reflection.Assembly.GetExecutingAssembly();
                // A new GUID makes each sandbox domain name unique across repeated reports.
                string domainName = exe.FullName + ": Sandbox " + Guid.NewGuid();
                AppDomainSetup ads = new AppDomainSetup();
                // The sandbox resolves assemblies from this assembly's folder, and is granted the
                // FullTrust named permission set built next.
                ads.ApplicationBase = Path.GetDirectoryName(exe.Location);

                // The permissions granted to the report viewer.
                System.Security.NamedPermissionSet ps = System.Security.Policy.PolicyLevel.CreateAppDomainLevel().GetNamedPermissionSet("FullTrust");

                // Creates a new application domain, using the Setup information from the current domain
                AppDomain sandbox = AppDomain.CreateDomain(domainName, null, ads, ps, new System.Security.Policy.StrongName[0]);
                        
                // Load the report viewer class into the new application domain. 
                string AssemblyName = typeof(JALROTIX.PVcReportViewerLibrary.PVcReportViewerLib).Assembly.FullName;
                string AssemblyClassName = typeof(JALROTIX.PVcReportViewerLibrary.PVcReportViewerLib).FullName;
                // CreateInstanceAndUnwrap returns a proxy, so all ShowReport arguments below are
                // marshalled into the sandbox domain.
                PVcReportViewerLib rv = (PVcReportViewerLib)sandbox.CreateInstanceAndUnwrap(AssemblyName, AssemblyClassName);

                // Generate the report
                rv.ShowReport(screenData, externalTags, memoryTags, globalTags, applicationData, commsReportData, languageHeader, languageReportData, globalAlarms, alarms, settingsReportData, recipeReportData, recipeReportDataSet, securityReportData, reportRightsData,
                    commsPVcReportSettings, commsContReportSettings, reportSecuritySettings, reportRecipeSettings);

                // Unload the Domain
                System.AppDomain.Unload(sandbox);
            }
            catch (Exception)
            {
                // Suppress Exception
            }
            finally
            {
                // Runs on every path, including the early return and swallowed exceptions.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Registry.GetValue returns the empty-string default when the value is missing but null
        /// when the key itself does not exist, so versionString can be null.
        /// </summary>
        void IPVcPrjOrgService.GetSoftwareVersion(out string versionString)
        {
            versionString = (string)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\AB\\MVR\\VERSION", "VersionString", string.Empty));
        }

        /// <summary>
        /// Like the other report getters below, it sets its outputs to null first and leaves them
        /// null when its service is missing.
        /// </summary>
        void IPVcPrjOrgService.GetTagReportData(out List<ExternalTagReportData> externalTags, out List<MemoryTagReportData> memoryTags, out List<GlobalConnReportData> globalTags)
        {
            externalTags = null;
            memoryTags = null;
            globalTags = null;
            
            ITagEditorService svcTagEditorPane = Package.GetGlobalService(typeof(STagEditorService)) as ITagEditorService;
            if (svcTagEditorPane != null)
            {
                svcTagEditorPane.GetTagReportData(out externalTags, out memoryTags, out globalTags);
            }
        }

        void IPVcPrjOrgService.GetScreenReportData(out List<ScreenReportData> screenData)
        {
            screenData = null;

            IScreenEditorService svcScreenEditorPane = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
            if (svcScreenEditorPane != null)
            {
                svcScreenEditorPane.GetScreenReportData(out screenData);
            }

        }

        /// <summary>
        /// The ReportSettings objects are passed by ref so the settings service can fill or replace
        /// them for the report viewer.
        /// </summary>
        void IPVcPrjOrgService.GetCommsReportData(out CommsReportData commsReportData, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings)
        {
            commsReportData = null;
            
            ISettingsService svcSettingsPane = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (svcSettingsPane != null)
            {
                svcSettingsPane.GetCommsReportData(out commsReportData, ref pvcReportSettings, ref contReportSettings);
            }
        }

        void IPVcPrjOrgService.GetLanguageReportData(out string appLang, out string startupLang, out List<LanguageReportData> langReportdata)
        {
            appLang = string.Empty;
            startupLang = string.Empty;
            langReportdata = null;

            ISettingsService svcSettingsPane = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (svcSettingsPane != null)
            {
                svcSettingsPane.GetLanguageReportData(out appLang, out startupLang, out langReportdata);
            }
        }

        void IPVcPrjOrgService.GetSettingsReportData(out List<SettingsReportData> settingData)
        {
            settingData = null;

            ISettingsService svcSettingsPane = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (svcSettingsPane != null)
            {
                svcSettingsPane.GetSettingsReportData(out settingData);
            }
        }

        void IPVcPrjOrgService.GetSecurityReportData(out List<SecurityReportData> securityData, out System.Data.DataTable rightsTable, ref ReportSettings reportSettings)
        {
            securityData = null;
            rightsTable = null;

            ISettingsService svcSettingsPane = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (svcSettingsPane != null)
            {
                svcSettingsPane.GetSecurityReportData(out securityData, out rightsTable, ref reportSettings);
            }
        }

        void IPVcPrjOrgService.GetAlarmReportData(out List<AlarmGlobalData> globalData, out List<AlarmReportData> alarms)
        {
            globalData = null;
            alarms = null;

            IAlarmService svcAlarmPane = Package.GetGlobalService(typeof(SAlarmService)) as IAlarmService;
            if (svcAlarmPane != null)
            {
                svcAlarmPane.GetAlarmReportData(out globalData, out alarms);
            }
        }

        void IPVcPrjOrgService.GetRecipeReportData(out List<RecipeReportData> ingredients, out System.Data.DataTable datasets, ref ReportSettings reportSettings)
        {
            ingredients = null;
            datasets = null;

            IRecipeService svcRecipePane = Package.GetGlobalService(typeof(SRecipeService)) as IRecipeService;
            if (svcRecipePane != null)
            {
                svcRecipePane.GetRecipeReportData(out ingredients, out datasets, ref reportSettings);
            }
        }

        /// <summary>
        /// Shows the catalog dialog. OK with a non-empty catalog that matches an installed platform
        /// continues with the orientation-specific name; anything else returns false.
        /// </summary>
        bool IPVcPrjOrgService.ChangePVcCatalog(string projectPath)
        {
            bool bResult = false;
            IPVcPrjOrgService svcPrjOrg = this;
            ChangeCatalogDialog dlg = new ChangeCatalogDialog();

            if ((dlg.ShowDialog() == DialogResult.OK) && (dlg.m_NewCatalog != string.Empty))
            {
                Platform plat = PlatformList.FindPlatform(dlg.m_NewCatalog);
                if (plat != null)
                {
                    string catalog = string.Empty;
                    if (dlg.m_NewOrientation == PlatformOrientation.Landscape)
                    {
                        catalog = plat.PlatformName.PlatformNameLandscape;
                    }
                    else
                    {
                        catalog = plat.PlatformName.PlatformNamePortrait;
                    }
                    bResult = svcPrjOrg.ChangePVcCatalog(catalog, projectPath, dlg.m_NewAppName);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Converts the open application to another platform: save pending work, switch the
        /// platform type, convert when needed, save, close, then reopen under the new type. Returns
        /// false at the first failed step and true once the reopen succeeds.
        /// </summary>
        bool IPVcPrjOrgService.ChangePVcCatalog(string newCatalog, string projectPath, string ChangeDlgAppName)
        {
            bool bResult = false;
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            
            if (svcAppManager == null)
            {
                return false;
            }

            IPVcPrjOrgService svcPrjOrg = this;

            if (svcPrjOrg.IsApplicationModified() == true)
            {
                string msg = String.Format(PVcPrjOrgPkgStrRes.SaveAppMsgBoxMessage, m_Application.NewApplicationName);
                string title = PVcPrjOrgPkgStrRes.SaveAppMsgBoxTitle;
                // OK saves to projectPath first; Cancel aborts the change.
                DialogResult result = MessageBox.Show(PVcPrjOrgPkgStrRes.ChangeCatalogSavePrompt, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result == DialogResult.OK)
                {
                    bResult = svcPrjOrg.SaveApplication(projectPath);
                    if (bResult == false)
                    {
                        return false; // error saving
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    return false; // cancelled by user
                }
            }

            // Rechecked after the prompt; if anything is still unsaved, the change is refused.
            if (svcPrjOrg.IsApplicationModified() == true)
            {
                return false; // Cannot change catalog since application is still dirty
            }

            // Change the catalog
            Platform plat = PlatformList.FindPlatform(newCatalog);
            if (plat == null)
            {
                return false; // platform not found
            }

            // Rename to new name if the name is different
            if (ChangeDlgAppName != m_Application.Name)
            { 
                // Only the pending name changes here; the save that follows renames the files.
                svcPrjOrg.RenameApplication(ChangeDlgAppName);
            }

            bResult = svcAppManager.SetPlatformType(newCatalog);  // Set new platfrom
            if (bResult == false)
            {
                return false;
            }
            // Only potential as of 4.0. In future other platform types may require conversion
            // Convert project if Studio 5000 Catalogs
            if (plat.PlatformType == PlatformTypeEnum.CCWPlatformAlbTwoCatalog ||
                plat.PlatformType == PlatformTypeEnum.CCWPlatformRSGoCatalog ||
                plat.PlatformType == PlatformTypeEnum.CCWPlatformPersistentMicro)
            {
                IRecipeService recipeSvc = Package.GetGlobalService(typeof(SRecipeService)) as IRecipeService;
                if (recipeSvc != null)
                {
                    List<string> tagList = new List<string>();
                    // Conversion runs only for the three listed platform types, and is given an
                    // empty tag list.
                    recipeSvc.ConvertProject(this, tagList);
                }
            }
            
            // The application is marked modified; a failure here stops before design security is
            // touched.
            bResult = svcAppManager.SetApplicationModified(true); // set the application modified so that we save it at a later time
            if (bResult == false)
            {
                return false;
            }

            bool requiresResave = false;

            IPVcSecurityManager svcSecurityManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager;

            if (null == svcSecurityManager)
            {
                return false;
            }
            
            // Temporarily disable design environment security since the type of 
            // project file is changing
            if (m_Application.SecuredDesign == true)
            {
                // Design security is switched off for the session until the reopened application
                // is saved again. Each failure path below switches it back on before returning
                // false.
                svcSecurityManager.SetSecuritySessionProperty("DesignEnvironmentSecure", false);
                requiresResave = true;
            }

            bResult = svcPrjOrg.SaveApplication(projectPath);
            if (false == bResult)
            {
                if (requiresResave)
                {
                    svcSecurityManager.SetSecuritySessionProperty("DesignEnvironmentSecure", true);
                }
                return false;
            }
        
            // Name and path are copied before closing because the reopen needs them after the
            // application is unloaded.
            string name = m_Application.Name;
            string path = m_Application.Path;

            // Close CHA.
            bResult = svcPrjOrg.CloseApplication();
            // A close that fails or is cancelled restores security and stops; the application
            // stays open with the new platform type already saved.
            if (false == bResult)
            {
                if (requiresResave)
                {
                    svcSecurityManager.SetSecuritySessionProperty("DesignEnvironmentSecure", true);
                }
                return false;
            }

            // Open CHA with new platform type after conversion
            bResult = svcPrjOrg.OpenApplication(name, path);
            // The reopen unpacks the just-saved .cha and sets the platform type recorded in it; a
            // failure restores security and returns false.
            if (false == bResult)
            {
                if (requiresResave)
                {
                    svcSecurityManager.SetSecuritySessionProperty("DesignEnvironmentSecure", true);
                }
                return false;
            }

            // Restore design environment security for the app that opened
            if (requiresResave)
            {
                svcSecurityManager.SetSecuritySessionProperty("DesignEnvironmentSecure", true);
                // The reopen reloaded m_Application from the file, so SecuredDesign is set again
                // before the final save.
                m_Application.SecuredDesign = true;
                bResult = svcPrjOrg.SaveApplication(projectPath);
            }

            return true;
        }

        /// <summary>
        /// Gives an empty list when no application is open. Example: installed platforms of Series
        /// 0, 1 and 2 give all three names for an application of Series 0 or 2, but only the Series
        /// 1 and 2 names for Series 1.
        /// </summary>
        void IPVcPrjOrgService.GetChangePVcCatalogList(out List<string> changeCatalogList)
        {
            changeCatalogList = new List<string>();

            //  If no application is open return an empty list.
            if (!m_IsAppOpen)
            {
                return;
            }

            // Get list of installed platforms
            IPVcPrjOrgService svc = this;
            List<PlatformInfo> platformInfoList;
            svc.GetPlatformInfoList(out platformInfoList);

            // If original project is "Logix5000" project, the installed platforms will include
            // "Logix5000" and "Logix5000Embedded". Filter out Logix5000Embedded. Conversely if
            // the original project is "Logix5000Embedded" software will not include option to
            // convert to a "Logix5000 project.
            if (m_Application.Platform.Series == 1)
            {
                changeCatalogList.AddRange(platformInfoList.Where(x => x.Series != 0).Select(y => y.PlatformDisplayName));
            }
            else
            {
                changeCatalogList.AddRange(platformInfoList.Select(x=>x.PlatformDisplayName));
            }
        }

        void IPVcPrjOrgService.DownloadApplicationToPvc(string projectPath, System.Windows.Forms.IWin32Window parentWindow)
        {
            var applicationToDownload = string.Empty;
            var projectPathToDownload = string.Empty;
            
            IPVcPrjOrgService svcPrjOrg = this;
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (null != svcPrjOrg)
            {
                if (svcPrjOrg.IsApplicationModified())
                {
                    var msg = string.Format(PVcPrjOrgPkgStrRes.SaveAppMsgBoxMessage, m_Application.NewApplicationName);
                    string title = PVcPrjOrgPkgStrRes.SaveAppMsgBoxTitle;
                    DialogResult result = MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    // Yes saves first and downloads under the new name; No downloads the name
                    // already on disk.
                    if (result == DialogResult.Yes)
                    {
                        applicationToDownload = m_Application.NewApplicationName;
                        svcPrjOrg.SaveApplication(projectPath);
                    }
                    else if (result == DialogResult.No)
                    {
                        // Use application name already on disk and on workspace, don't bother saving changes
                        applicationToDownload = m_Application.Name;
                    }



                    bool isSavedPreviously = false;
                    if (svcAppManager != null)
                    {
                        // A false out value means there is no saved file yet, so the user is told
                        // to save and nothing is downloaded.
                        svcAppManager.IsApplicationPreviouslySaved(out isSavedPreviously);
                    }


                    if (!isSavedPreviously)
                    {
                        MessageBox.Show(PVcPrjOrgPkgStrRes.DownloadSavePrompt, PVcPrjOrgPkgStrRes.SaveAppMsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    

                }
                else
                {
                    // Without unsaved changes the download uses NewApplicationName, which equals
                    // Name unless a rename is pending.
                    applicationToDownload = m_Application.NewApplicationName;
                }

                // The download reads from the folder last recorded by open or save.
                projectPathToDownload = m_Application.Path;

                // Activate the Output tool window, so that the progress can show
                ActivateOutputWindow();

                // Get the Output window, which will be needed by the long-running work (PVcDownload)
                IVsOutputWindow outputWindow = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;

                // Create Download window and download the app file
                JALROTIX.PVcFileTransferLibrary.PVcDownloadWindow pvcDownloadWindow = new PVcDownloadWindow();

                // If no installed platform has this display name, the call ends without opening a
                // download window.
                var platform = PlatformList.FindPlatform(m_Application.Platform.PlatformName.PlatformDisplayName);
                if (platform == null)
                {
                    return;
                }

                // Platforms with this capability get a window that also takes the parent window;
                // others use the basic window.
                if (platform.PlatformCapabilities.SupportsFenleRo)
                {
                    pvcDownloadWindow.DisplayFenleRoWindow(projectPathToDownload, applicationToDownload,
                                                      outputWindow, parentWindow);
                }
                else
                {
                    pvcDownloadWindow.DisplayWindow(projectPathToDownload, applicationToDownload,
                                                          outputWindow);
                }
                
            }
        }

        void IPVcPrjOrgService.SetApplicationSecure(bool bSecure)
        {
            m_Application.SecuredDesign = bSecure;
        }

        /// <summary>
        /// Returns true only when properties were read. In the closed-application branch appInfo is
        /// always set, even on failure, from an unfilled PVcApplication, so callers must check the
        /// return value.
        /// </summary>
        bool IPVcPrjOrgService.GetCHAFileProperties(string applicationName, string projectPath, out ApplicationInfo appInfo)
        {
            bool result = false;
            PVcApplication pvcInvisibleApp = new PVcApplication(m_GlobalDataSvc);
            appInfo = null;

            // While an application is open, no other file is unpacked. Info is only returned when
            // the same file is asked for; another file gives false with no info.
            if(m_IsAppOpen == true)
            {
                // Example: with application Pump open from folder D, a request for Pump in D
                // returns its info. A request for Pump in E, or for Tank, returns false with null
                // info.
                string currentCHA = Path.Combine(m_Application.Path, m_Application.Name);
                string selectedCHA = Path.Combine(projectPath, applicationName);
                
                if ((m_Application.Name == applicationName) && (currentCHA == selectedCHA)) // Its the same CHA
                {   
                    appInfo = new ApplicationInfo(m_Application);
                }

                return (appInfo != null);
            }
     
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            if (svcAppManager != null)
            {
                AppController appController = new AppController();
                result = appController.AppUnPackFile(applicationName, projectPath);
                if (result == true)
                {
                    int appId;
                    result = svcAppManager.GetApplicationIdFromName(applicationName, out appId);
                    if (result == true)
                    {
                        result = svcAppManager.GetApplication(appId, pvcInvisibleApp);
                    }
                }
            }
            // Cleanup unpack temp location
            string directoryName = Path.Combine(PVcApplication.GetApplicationTempPath(), applicationName);
            // The temp copy under the application's name is removed whether or not the unpack
            // succeeded.
            CleanupDirectory(directoryName, true);

            appInfo = new ApplicationInfo(pvcInvisibleApp);
          
            return result;
        }

        void IPVcPrjOrgService.SetPVcContext(bool bPvcContext)
        {
            m_PVcContext = bPvcContext;
        }

        bool IPVcPrjOrgService.GetPVcContext()
        {
            return m_PVcContext;
        }

        void IPVcPrjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy nodeType, IVsHierarchy hierarchy, uint itemId)
        {
            // Single throws InvalidOperationException if the list has no entry for nodeType; the
            // constructor adds one per enum value.
            var nodeInfo = m_PVcNodeHierarchyInfoList.Single(x => x.NodeType == nodeType);

            nodeInfo.Hierarchy = hierarchy;
            nodeInfo.ItemId = itemId;
            if (nodeType == PVcNodeHierarchy.ScreenFolder)
            {
                // Selecting the screen folder node is also reported to the screen editor, which
                // tracks that node.
                IScreenEditorService svcScreenEditor = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (svcScreenEditor != null)
                {
                    svcScreenEditor.TrackNodeSelection(hierarchy, itemId);
                }
            }
        }

        void IPVcPrjOrgService.GetNodeHierarchy(PVcNodeHierarchy nodeType, out IVsHierarchy hierarchy, out uint itemId)
        {
            var nodeInfo = m_PVcNodeHierarchyInfoList.Single(x => x.NodeType == nodeType);

            hierarchy = nodeInfo.Hierarchy;
            itemId = nodeInfo.ItemId;
        }

        #endregion

        #region Standalone

        /// <summary>
        /// Renumbering can move the startup screen, so the cached number is refreshed before
        /// subscribers hear of the change.
        /// </summary>
        private void OnScreenNumberChanged(object sender, JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs args)
        {
            bool bResult = false;
            IPVcPrjOrgService svcPrjOrg = this;
            int startupScreen = 0;

            bResult = svcPrjOrg.GetStartupScreenNumber(out startupScreen);
            if (bResult)
            {
                m_Application.StartupScreen = startupScreen;
            }

            m_PVcProjectOrganizerEventPublisher.FirePVcScreenNumberChangedEvent(args.Id, args.Number, args.Name);
        }

        /// <summary>
        /// Forwards the id, number and name unchanged as the organizer's own screen-name event.
        /// </summary>
        private void OnScreenNameChanged(object sender, JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs args)
        {
            m_PVcProjectOrganizerEventPublisher.FirePVcScreenNameChangedEvent(args.Id, args.Number, args.Name);
        }

        private void OnScreenDeleted(object sender, JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs args)
        {
            // If the editor is open, show the startup screen which was just changed to on-disk.
            IPVcPrjOrgService svcPrjOrg = this;
            if (IsEditorOpen())
            {
                svcPrjOrg.ShowStartupScreen();
            }

            // Subscribers are told of the deletion after the editor, if open, has switched to the
            // startup screen.
            m_PVcProjectOrganizerEventPublisher.FirePVcScreenDeletedEvent(args.Id, args.Number, args.Name);
        }

        /// <summary>
        /// A newly added screen is shown at once, opening the editor if needed, before subscribers
        /// are told.
        /// </summary>
        private void OnScreenAdded(object sender, JALROTIX.CommonLibrary.Designtime.Events.ScreenEventArgs args)
        {
            IPVcPrjOrgService svcPrjOrg = this;
            svcPrjOrg.ShowScreen(args.Number);
            m_PVcProjectOrganizerEventPublisher.FirePVcScreenAddedEvent(args.Id, args.Number, args.Name);
        }

        private void OnTagAddressDoubleClicked(object sender, JALROTIX.CommonLibrary.Designtime.Events.TagEventArgs args)
        {
            m_PVcProjectOrganizerEventPublisher.FireTagAddressDoubleClickedEvent(args.Id, args.Name);
        }
        
        /// <summary>
        /// Stores the manager's validity; the changed event fires only when it differs from the
        /// cached value. Example: cached false and result true fires once, and a later true result
        /// fires nothing.
        /// </summary>
        private void OnValidationComplete(object sender, EventArgs args)
        {
            IPVcApplicationManager svcAppManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
            bool bValid;
            bool bApplyAppType;
            bool bResult;
            if (svcAppManager != null)
            {
                bValid = false;
                bApplyAppType = false;
                bResult = svcAppManager.IsApplicationValid(out bValid);
                if (bResult)
                {
                    if (m_Application.Validity != bValid)
                    {
                        bApplyAppType = true;
                    }
                    m_Application.Validity = bValid;
                    if (bApplyAppType)
                    {
                        m_PVcProjectOrganizerEventPublisher.FirePVcValidityChangedEvent();
                    }
                }
            }

            // Refresh the property browser since validations clear the IsValid flags
            IVsUIShell svcUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
            if (svcUIShell != null)
            {
                svcUIShell.RefreshPropertyBrowser(0);
            }
        }

        /// <summary>
        /// Always fires the validity event, even when the application was already invalid.
        /// </summary>
        private void OnAppInvalid(object sender, EventArgs args)
        {
            m_Application.Validity = false;

            // Refresh the property browser since the edit will invalidate the app
            IVsUIShell svcUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
            if (svcUIShell != null)
            {
                svcUIShell.RefreshPropertyBrowser(0);
            }
            
            m_PVcProjectOrganizerEventPublisher.FirePVcValidityChangedEvent();
        }

        private void OnAppModified(object sender, EventArgs args)
        {
            // Consolidate dirty events to be not more than once.
            if (m_bIsAppModified == false)
            {
                // The saves set the flag to false; until then, further modifications raise no more
                // dirty events.
                m_PVcProjectOrganizerEventPublisher.FirePVcApplicationDirtyEvent();
                m_bIsAppModified = true;
            }
        }

        /// <summary>
        /// Cancels the OK when the name cannot be extracted or fails IsValidAppName. An overlong
        /// valid name is truncated instead, and the dialog closes with it.
        /// </summary>
        private void OnSaveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool bValid = true;
            string name = string.Empty;

            try
            {
                name = Path.GetFileNameWithoutExtension(m_SaveFileDialog.FileName);
            }
            catch(Exception ex)
            {
                // Path has illegal characters 
                bValid = false;
            }
            if (bValid == true)
            {
                // Validate the name and trim it at 50 chars if it's too long
                name = name.Trim();
                bValid = PVcApplication.IsValidAppName(name);
                if ((bValid == true) && (name.Length > PVcApplication.MaxAppNameLength))
                {
                    string msg = String.Format(JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Name, PVcApplication.MaxAppNameLength);
                    name = name.Substring(0, PVcApplication.MaxAppNameLength);
                    // FileName becomes the truncated name with the .cha extension, which is what
                    // the save methods then read.
                    m_SaveFileDialog.FileName = name + ".cha"; // Rename it
                    MessageBox.Show(msg, JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            if (bValid == false)
            {
                MessageBox.Show(PVcPrjOrgPkgStrRes.InvalidAppNameMessage, PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        #endregion

        /// <summary>
        /// Removes applicationName.cha from projectPath, clearing read-only first, and the matching
        /// temp subfolder. Returns true only when that subfolder was found and fully cleaned; a
        /// missing subfolder or any exception gives false.
        /// </summary>
        public bool DeleteApplication(string applicationName, string projectPath)
        {
            bool bResult = false;
            string tempPath = string.Empty;
            
            //This deletes the applicaiton stored on the disk, it is not used to clear temp contents
            try
            {
                //Cleaning Cha file
                DirectoryInfo dirInfo = new DirectoryInfo(projectPath);

                foreach (FileInfo fileInfo in dirInfo.GetFiles())
                {
                    if (fileInfo.Name == (applicationName + ".cha"))
                    {
                        fileInfo.IsReadOnly = false;
                        fileInfo.Delete();
                        break;
                    }
                }

                //Cleanning /Temp folders
                tempPath = PVcApplication.GetApplicationTempPath();
                DirectoryInfo tempDirInfo = new DirectoryInfo(tempPath);

                foreach (DirectoryInfo tempSubDirInfo in tempDirInfo.GetDirectories())
                {
                    if (tempSubDirInfo.Name == (applicationName))
                    {
                        bResult = CleanupDirectory(tempSubDirInfo.FullName, true);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                string msg = ex.Message;
            }
            return bResult;
        }

        /// <summary>
        /// Opens the screen editor document through the shell with a specific logical view. Only a
        /// zero return with a frame counts, and that frame is kept for CloseApplicationUI.
        /// </summary>
        public bool OpenScreenEditor()
        {
            bool bResult = false;

            IVsUIShellOpenDocument svcUIShell = (IVsUIShellOpenDocument)Package.GetGlobalService(typeof(IVsUIShellOpenDocument));
            string PhysName = PVcPrjOrgPkgStrRes.ScreenEditorDocName;
            Guid LogView = new Guid("{03074034-32e5-409d-b240-15195bf023b8}");
            string Caption = null;
            Guid LogViewID = VSConstants.LOGVIEWID_Primary;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider vsServiceProvider;
            IVsUIHierarchy vsHierarchy;
            uint pitemId;
            IVsWindowFrame windowFrame;

            int ret = svcUIShell.OpenDocumentViaProjectWithSpecific(PhysName,
                                                                    (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_DoOpen,
                                                                    ref LogView,
                                                                    Caption,
                                                                    ref LogViewID,
                                                                    out vsServiceProvider,
                                                                    out vsHierarchy,
                                                                    out pitemId,
                                                                    out windowFrame);
            if (0 == ret)
            {
                if (windowFrame != null)
                {
                    windowFrame.Show();
                    m_ScreenEditorWnd = windowFrame;
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Scans the open document frames and stops at the first whose DocData is an EditorPane;
        /// any such pane counts as the screen editor.
        /// </summary>
        public bool IsEditorOpen()
        {
            bool bFound = false;

            IVsUIShell svcUIShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
            IEnumWindowFrames windowFrameEnum;
            svcUIShell.GetDocumentWindowEnum(out windowFrameEnum);

            IVsWindowFrame[] windowFrame = new IVsWindowFrame[1];
            uint pcount;
            // Next returns zero while it fetches the requested count; a fetched count other than
            // one also ends the scan.
            while (0 == windowFrameEnum.Next(1, windowFrame, out pcount))
            {
                if (1 != pcount)
                {
                    break;
                }

                IVsWindowFrame frame = windowFrame[0];
                object pvar = null;
                frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocData, out pvar);

                EditorPane pane = pvar as EditorPane;
                if (pane != null)
                {
                    bFound = true;
                    break;
                }
            }
            windowFrame = null;
            return bFound;
        }

        /// <summary>
        /// Closes every editor tied to the application. The whole sequence shares one try, so an
        /// exception in one step skips all later steps and is swallowed.
        /// </summary>
        private void CloseApplicationUI()
        {
            try
            {
                if (m_ScreenEditorWnd != null)
                {
                    // The frame reference is dropped only when the close returns zero; otherwise a
                    // later call tries again with the same frame.
                    if (0 == m_ScreenEditorWnd.CloseFrame(0x00010100))
                    {
                        m_ScreenEditorWnd = null;
                    }
                }

                ITagEditorService svcTagEditor = Package.GetGlobalService(typeof(STagEditorService)) as ITagEditorService;
                if (svcTagEditor != null)
                {
                    svcTagEditor.CloseTagEditor();
                }

                ISettingsService svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
                if (svcSettings != null)
                {
                    svcSettings.CloseSettings();
                }

                svcSettings = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
                if (svcSettings != null)
                {
                    svcSettings.CloseScreenSettings();
                }
                
                // Close Recipes
                IRecipeService recipeSvc = Package.GetGlobalService(typeof(SRecipeService)) as IRecipeService;
                if (recipeSvc != null)
                {
                    recipeSvc.CloseRecipeEditor();
                }

              IAlarmService alarmSvc = Package.GetGlobalService(typeof(SAlarmService)) as IAlarmService;
                if (alarmSvc != null)
                {
                    alarmSvc.CloseAlarmEditor();
                }

                IScreenEditorService screenEditorService = Package.GetGlobalService(typeof(SScreenEditorService)) as IScreenEditorService;
                if (null != screenEditorService)
                {
                    // The UDO library window is hidden rather than closed.
                    screenEditorService.ShowUDOLib(false);
                }

                // Close validation results
                IValidationUIService svcValidationUI = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
                if (svcValidationUI != null)
                {
                    svcValidationUI.ClearValidationResults();
                    svcValidationUI.CloseValidationResults();
                }
            }
            catch (Exception ex)
            {
                // Suppress Exception
            }
        }

        /// <summary>
        /// Brings the first EditorPane document frame forward; does nothing when none is open.
        /// </summary>
        private void ShowScreenEditor()
        {
            IVsUIShell svcUIShell = (IVsUIShell) Package.GetGlobalService(typeof (SVsUIShell));
            IEnumWindowFrames windowFrameEnum;
            svcUIShell.GetDocumentWindowEnum(out windowFrameEnum);

            IVsWindowFrame[] windowFrame = new IVsWindowFrame[1];
            uint pcount;
            while (0 == windowFrameEnum.Next(1, windowFrame, out pcount))
            {
                if (1 != pcount)
                {
                    break;
                }

                IVsWindowFrame frame = windowFrame[0];
                object pvar = null;
                frame.GetProperty((int) __VSFPROPID.VSFPROPID_DocData, out pvar);

                EditorPane pane = pvar as EditorPane;
                if (pane != null)
                {
                    frame.Show();
                    break;
                }
            }
            windowFrame = null;
        }

        /// <summary>
        /// Deletes a folder tree bottom-up. Subfolders are always removed in full. At the top
        /// level, bDeleteRoot false keeps the folder and any files whose extension contains chma.
        /// Files whose path contains the two AlertRepository names are never deleted.
        /// </summary>
        private bool CleanupDirectory(string path, bool bDeleteRoot)
        {
            bool bResult = true;
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);

                foreach (DirectoryInfo subDir in dir.GetDirectories())
                {
                    // Results from subfolders are not combined; only an exception at this level
                    // makes the return false.
                    CleanupDirectory(subDir.FullName, true);
                }
                foreach (FileInfo file in dir.GetFiles())
                {
                    //if is AlertRepository continue
                    if (file.FullName.Contains("AlertRepository.cdx") || file.FullName.Contains("AlertRepository.dbf"))
                    {
                        continue;
                    }
                    if (file.Extension.Contains("chma") == false || bDeleteRoot == true)
                    {
                        file.IsReadOnly = false;
                        // Each deleted file adds a 50 ms pause. Example: 200 files cost at least
                        // 10 seconds.
                        file.Delete();
                        // Delay to make sure everything is deleted.
                        System.Threading.Thread.Sleep(50);
                    }
                }
                // Delete root folder to make sure everything is deleted.
                if (dir.GetFiles().Count() == 0 && bDeleteRoot == true)
                {
                    // Only a folder with no files left is deleted, so a kept AlertRepository file
                    // leaves it in place.
                    dir.Delete();
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message; // Suppress Exception
                // Any IO or access error stops the cleanup at that point and reports false.
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// True only when ver1's major.minor is strictly newer than ver2's. Returns false when the
        /// system info service is missing.
        /// </summary>
        private bool CompareVersions(string ver1, string ver2)
        {
            // ver1 is bigger than ver2 return true, else false
            IPVcSystemInfo svcSystemInfo = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSystemInfo;
            if (svcSystemInfo != null)
            {
                uint ver1Major = 0;
                uint ver1Minor = 0;
                uint ver2Major = 0;
                uint ver2Minor = 0;

                string[] ver1Parts = ver1.Split('.');
                // The part indexes come from VersionInfoEnum minus one. A missing part throws
                // IndexOutOfRangeException and a non-numeric part throws FormatException to the
                // caller.
                ver1Major = Convert.ToUInt32(ver1Parts[(uint)VersionInfoEnum.VER_MAJOR - 1]);
                ver1Minor = Convert.ToUInt32(ver1Parts[(uint)VersionInfoEnum.VER_MINOR - 1]);

                string[] ver2Parts = ver2.Split('.');
                ver2Major = Convert.ToUInt32(ver2Parts[(uint)VersionInfoEnum.VER_MAJOR - 1]);
                ver2Minor = Convert.ToUInt32(ver2Parts[(uint)VersionInfoEnum.VER_MINOR - 1]);
                
                // Example: majors 5 and 5 with minors 2 and 1 give true. Equal pairs, or a lower
                // major whatever the minors, give false.
                if (ver1Major > ver2Major ||
                   ((ver1Major == ver2Major) && (ver1Minor > ver2Minor)))
                    return true;
            }

            return false;
        }
        
        private void ActivateOutputWindow()
        {
            // The DTE object is cast to DTE2 to reach ToolWindows.OutputWindow; the output
            // window's parent window is the one activated.
            var dte = (EnvDTE80.DTE2) Package.GetGlobalService(typeof(SDTE));
            
            if (dte != null)
            {
                try
                {
                    var outputWindow = dte.ToolWindows.OutputWindow;
                    if (outputWindow != null)
                    {
                        outputWindow.Parent.Activate();
                    }
                }
                catch (System.Runtime.InteropServices.COMException comEx)
                {
                    // This occurs when activating a window "too early" in the Studio lifecycle.
                    // Do not interrupt the flow.
                }
            }
        }

        /// <summary>
        /// Writes to the pane identified by GuidPVcDownloadOutputWindowPane. CloseApplication calls
        /// it with an empty string and clearWindow true to empty that pane.
        /// </summary>
        public void WriteToOutputWindowGeneralPane(IVsOutputWindow iVsOutputWindow, string localizedStringToOutput, bool clearWindow)
        {
            OutputToWindowPane(PVcGuid.GuidPVcDownloadOutputWindowPane, iVsOutputWindow, localizedStringToOutput,
                               clearWindow);
        }

        /// <summary>
        /// Fetches the pane, creating it when missing, then activates it, optionally clears it, and
        /// writes the text. Returns quietly when the output window or the pane is unavailable.
        /// </summary>
        internal static void OutputToWindowPane(Guid guid, IVsOutputWindow iVsOutputWindow, string localizedStringToOutput,
                                               bool clearWindow)
        {

            #region Parameter Check

            if (null == iVsOutputWindow)
            {
                return;
            }

            #endregion Parameter Check


            // Retrieve the IVsOutputWindowPane reference for the General window pane.
            IVsOutputWindowPane pane = null;
            // CreatePane is passed 1 and 1 for its initially-visible and clear-with-solution
            // arguments, and the pane's caption comes from GraphicTerminal.
            if (ErrorHandler.Failed(iVsOutputWindow.GetPane(ref guid, out pane)))
            {
                // Create a new window pane
                if (ErrorHandler.Succeeded(iVsOutputWindow.CreatePane(ref guid, PVcPrjOrgPkgStrRes.GraphicTerminal,
                                                                      1, 1)))
                {
                    // Now try to retrieve the new pane
                    iVsOutputWindow.GetPane(ref guid, out pane);
                }
            }

            if (null == pane)
            {
                return;
            }

            // Bring the pane into view.
            pane.Activate();

            if (clearWindow)
            {
                // Clear the contents of the window pane
                pane.Clear();
            }

            // A null string still activates and clears the pane; only the write is skipped.
            if (null == localizedStringToOutput)
            {
                return;
            }

            // Send the message to the output window pane
            pane.OutputString(localizedStringToOutput);
        }

    }
}
